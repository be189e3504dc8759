/*
 * Defines two workflow action steps that let admin pages create, modify or delete mass mailing
 * messages and mass mailing campaigns, one class for each kind. Each class pairs a wrapper, which
 * copies and trims the editable settings and builds a fresh step, with Encode and Decode methods
 * that store the settings as named parameters. At run time Execute resolves the ID, details and
 * mode fields against the block's inputs and results and dispatches on mode. Every branch first
 * checks the caller's Tab.Admin.Mailings right. "new" creates a record with only its name, saves
 * its ID under resultName and then applies the remaining details through the same Modify path that
 * "modify" uses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  #pragma warning disable 1591

  /// <summary>
  /// Step for editing or creating mass mailing messages (used by admin pages).
  /// </summary>
  /// <remarks><para>
  /// Results:
  /// <list type="bullet">
  /// <item><term><c>messageID</c></term> <description>Contains message ID for message created or modify (optionally stored to nominated variable; will be an empty string for future-added fields)</description></item>
  /// </list>
  /// </para></remarks>
  public class AdminMassMessages : Base, Action.IActionStep
  {
    // Step wrapper for actions.

    public static ActionsActionAdminMassMessages wrapperType = null;
    /// <summary>
    /// Editable view of an AdminMassMessages step: Wrap copies a step's settings into it, and
    /// Validate turns the edited settings back into a new step.
    /// </summary>
    public class ActionsActionAdminMassMessages
    {
      public string mode;
      public string massmessageIDField;
      public string detailsField;
      public string resultName;

      /// <summary>
      /// Copies the four settings as they stand, with no trimming or checks, and always returns
      /// true.
      /// </summary>
      public bool Wrap(AdminMassMessages step, IError ierror, Context context)
      {
        mode = step.mode;
        massmessageIDField = step.massmessageIDField;
        detailsField = step.detailsField;
        resultName = step.resultName;
        return true;
      }

      private static string nameValidate = "Admin Mass Mailing Messages ActionsActionAdminMassMessages Validate";
      /// <summary>
      /// Normalizes the wrapper's own fields and then builds a new AdminMassMessages from them,
      /// returned through createdStep; any exception is handed to ierror.ExceptionError and its
      /// result returned.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          // Each setting goes through String.NotNull and is trimmed, so the new step holds field
          // names without surrounding spaces.
          mode = SolriVan.String.NotNull(mode).Trim();
          massmessageIDField = SolriVan.String.NotNull(massmessageIDField).Trim();
          detailsField = SolriVan.String.NotNull(detailsField).Trim();
          resultName = SolriVan.String.NotNull(resultName).Trim();

          // A new step object is built rather than changing the wrapped one, so the caller
          // receives it only through createdStep.
          AdminMassMessages step = new AdminMassMessages();
          step.mode = mode;
          step.massmessageIDField = massmessageIDField;
          step.detailsField = detailsField;
          step.resultName = resultName;
          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    // Step members.

    public string mode;
    /// <summary>
    /// Name of the form field whose finalized value is the mass mailing message ID used by modify
    /// and delete.
    /// </summary>
    public string massmessageIDField;
    /// <summary>
    /// Name of the form field whose finalized value is a MassMailingMessageGetByIDResult holding
    /// the message's name, subject, bodies, topic and other details.
    /// </summary>
    public string detailsField;
    /// <summary>
    /// Variable name under which a newly created message's ID is saved by Base.SaveResult in
    /// MassMessagesAdd.
    /// </summary>
    public string resultName;

    private static string nameEncode = "Admin Mass Mailing Messages Encode";
    /// <summary>
    /// Writes the step as a "$step(AdminMassMessages)$" header line, one encoded parameter for each
    /// setting and a "$endstep$" line; the parameter names must match the codes that Decode tests.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(AdminMassMessages)$");
        Base.EncodeParameter(encoded, "mode", mode);
        Base.EncodeParameter(encoded, "massmessageIDField", massmessageIDField);
        Base.EncodeParameter(encoded, "detailsField", detailsField);
        Base.EncodeParameter(encoded, "resultName", resultName);
        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameDecode = "Admin Mass Mailing Messages Decode";
    /// <summary>
    /// Reads back what Encode wrote: Base.Decode splits the text into parallel lists of parameter
    /// codes and values, and each known code sets its field.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> parameterCodes = new List<string>();
        List<string> parameterValues = new List<string>();
        Base.Decode(encoded, parameterCodes, parameterValues);
        // Codes that match none of the four names are skipped, settings that are absent keep their
        // current values, and if a code repeats, the later value wins.
        for (int at = 0, count = parameterCodes.Count; at < count; ++at)
        {
          string parameterCode = parameterCodes[at];
          string parameterValue = parameterValues[at];
          if (Compare.Comp(parameterCode, "mode"))
          {
            mode = parameterValue;
          }
          else if (Compare.Comp(parameterCode, "massmessageIDField"))
          {
            massmessageIDField = parameterValue;
          }
          else if (Compare.Comp(parameterCode, "detailsField"))
          {
            detailsField = parameterValue;
          }
          else if (Compare.Comp(parameterCode, "resultName"))
          {
            resultName = parameterValue;
          }
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameMassMessageCanModify = "Admin Mass Mailing Messages CanModify";
    #pragma warning disable 0219
    /// <summary>
    /// Shared permission gate for add, modify and delete: the caller must be a contact with
    /// agentInfo, and accessRights must hold the tenant's rightTabAdminMailings right.
    /// </summary>
    public static bool MassMessageCanModify(
      Contact callingAgent,
      AccessRights.Right.List accessRights,
      IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassMessageCanModify);
      try
      {

        // Any one failed condition records the "Access denied" user error through ierror and
        // returns its result, so callers also check HaveUserError after a call that passes.
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminMailings.right))
          return ierror.UserError(context, "Access denied (Tab.Admin.Mailings).");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #pragma warning restore 0219

    public static string memberName = "adminMassMessages";
    public static string stepParam = "AdminMassMessages";
    /// <summary>
    /// AngularJS template for the step editor; its ng-model paths step.mode,
    /// step.massmessageIDField, step.detailsField and step.resultName use the same names as the
    /// step and wrapper fields.
    /// </summary>
    public static string ngActionStepPartial =
      @"
  <script type=""text/ng-template"" id=""adminMassMessages.html"">
    <div class=""row formstep box-bg-white action-step-admin-massmessages"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Mass Mailing Message</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Mass Mailing Message ID'""><input iservice-id=""massmessageID"" type=""text"" value="""" class=""form-control"" ng-model=""step.massmessageIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    private static string nameExecute = "Admin Mass Mailing Messages Execute";
    /// <summary>
    /// Resolves the ID, details and mode fields, normalizes the details, then hands off to add,
    /// modify or delete according to the resolved mode.
    /// </summary>
    public bool Execute(Block block,
      string descriptionCode,
      IError ierror,
      Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Mass Mailing Message Admin");
      try
      {
        // When a user error is already pending, the step does nothing and returns true, leaving
        // that error in ierror.
        if (ierror.HaveUserError())
          return true;

        // Fetch things from form.

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");

        string massmessageID = null;
        // The message ID is taken from the form through massmessageIDField; a false return from
        // Forms stops the step at once.
        if (!Forms.FormInputFinalize(
            massmessageIDField, inputs, results,
            ref massmessageID,
            ierror, context))
          return false;

        MassMailingMessage.MassMailingMessageGetByIDResult details = null;
        // The details object is read from the form through detailsField as a
        // MassMailingMessageGetByIDResult.
        if (!Forms.FormInputFinalizeObj<MassMailingMessage.MassMailingMessageGetByIDResult>(
          detailsField, inputs, results, ref details,
          ierror, context))
          return false;

        // Missing details are replaced by a non-null object, so the field normalization below can
        // dereference it.
        details = Sample.Pointer.KeepNotNull(details);
        // The resolved form ID replaces any ID carried inside the details; for "new" it goes
        // unused, because MassMessagesAdd works with the ID of the message it creates.
        details.messageID = massmessageID;

        details.body = Sample.Pointer.KeepNotNull(details.body);
        details.bodyHtml = Sample.Pointer.KeepNotNull(details.bodyHtml);
        details.name = Sample.Pointer.KeepNotNull(details.name).Trim();
        details.description = Sample.Pointer.TrimOrNull(details.description);
        details.topicID = Sample.Pointer.KeepNotNull(details.topicID);
        details.subject = Sample.Pointer.KeepNotNull(details.subject).Trim();

        // Line endings are made uniform as CRLF: "a\nb\r\nc" becomes "a\nb\nc" and then
        // "a\r\nb\r\nc". Without the first Replace, an existing "\r\n" would become "\r\r\n". A
        // lone "\r" is left as is.
        details.body = details.body.Replace("\r\n", "\n").Replace("\n", "\r\n");
        details.bodyHtml = details.bodyHtml.Replace("\r\n", "\n").Replace("\n", "\r\n");

        // Extract additional local variables.

        string mode = null;
        // The mode setting is itself a field reference, resolved through the form like the ID and
        // details.
        if (!Forms.FormInputFinalize(this.mode, inputs, results, ref mode, ierror, context))
          return false;

        // Only "new", "modify" and "delete" are acted on; the new branch returns before the
        // if/else-if pair below is reached.
        if (Compare.Comp(mode, "new"))
        {
          return MassMessagesAdd(block, details, ierror, context);
        }
        if (Compare.Comp(mode, "modify"))
        {
          return MassMessagesModify(block, massmessageID, details, ierror, context);
        }
        else if (Compare.Comp(mode, "delete"))
        {
          return MassMessagesDelete(block, massmessageID, ierror, context);
        }

        // Reached when the resolved mode matches none of the three names, including an empty mode.
        return ierror.UserError(context, "Invalid mode for mass mailing messages admin.");
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameMassMessagesAdd = "Admin Mass Mailing Messages Add";
    /// <summary>
    /// Creates a message with the given name, saves its new ID under resultName, then passes the
    /// rest of the details to MassMessagesModify for the same checks and update used by "modify".
    /// </summary>
    public bool MassMessagesAdd(Block block, MassMailingMessage.MassMailingMessageGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassMessagesAdd, "New");
      try
      {
        // Fetch things from block.

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");

        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        // Permission is checked before anything is created; Modify checks it again when it runs.
        if (!MassMessageCanModify(callingAgent, accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        // Execute has already trimmed the name and made it non-null, so a name of only spaces
        // arrives here as "" and is refused.
        if (details.name == "")
          return ierror.UserError(context, "Message name can not be blank.");

        // Create it

        if (!context.connection.CheckRefresh(ierror, context,
          context.tenant.massMailing))
          return false;

        MassMailingMessage message = null;
        // CreateMessage is given only the name and returns the new message through the ref
        // parameter; subject, bodies, topic and the other details are applied later by Modify.
        if (!context.tenant.massMailing.CreateMessage(
          details.name,
          ref message,
          ierror, context))
          return false;

        // The ID is saved before Modify runs, so it is already in results even when a later check
        // in Modify reports a user error.
        if (!Base.SaveResult(resultName, message.messageID, results, ierror, context))
          return false;

        // The new message's own ID is passed in, not the ID read from the form.
        return MassMessagesModify(block, message.messageID, details, ierror, context);
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameMassMessagesModify = "Admin Mass Mailing Messages Modify";
    /// <summary>
    /// Checks permission, looks up the message by ID, validates name and topic, then writes all
    /// editable fields in one massmessage.Modify call.
    /// </summary>
    public bool MassMessagesModify(Block block, string massmessageID, MassMailingMessage.MassMailingMessageGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassMessagesModify, "Modify");
      try
      {
        // Fetch things from block.

        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

        if (!MassMessageCanModify(callingAgent, accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        // Validate mass mailing message ID.

        MassMailingMessage massmessage = null;
        // A lookup that fails returns false, while an ID that simply is not found leaves
        // massmessage null and is reported as a user error below.
        if (!context.tenant.massMailing.LookForMassMessage(massmessageID, ref massmessage, ierror, context))
          return false;

        if (massmessage == null)
          return ierror.UserError(context, "Invalid mass mailing message ID specified: {0}", massmessageID);

        // Validation.

        {
          // Name length counts after the trim in Execute, so a name of only spaces is rejected.
          if (details.name.Length < 1)
            return ierror.UserError(context, "Message name must not be blank.");

          // The topic ID is checked through Topics.ValidateTopicID with false as its second
          // argument; a user error raised there is caught by the HaveUserError check that follows.
          if (!Topics.ValidateTopicID(details.topicID, false, ierror, context))
            return false;

          if (ierror.HaveUserError())
            return true;

        }

        // addRefNum passes through unchanged from the form details, since Execute does not
        // normalize it.
        if (!massmessage.Modify(
          details.name,
          details.description,
          details.subject,
          details.addRefNum,
          details.body,
          details.bodyHtml,
          details.topicID,
          ierror, context))
          return false;

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameMassMessagesDelete = "Admin Mass Mailing Messages Delete";
    /// <summary>
    /// Deletes a message only if no campaign uses it. First every mailing that refers to it is
    /// re-saved with null in its fourth Modify argument, then the message itself is deleted.
    /// </summary>
    public bool MassMessagesDelete(Block block, string massmessageID, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassMessagesDelete, "Delete");
      try
      {
        // Fetch things from block.

        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        if (!MassMessageCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        // Validate mass mailing message ID.

        MassMailingMessage massmessage = null;
        if (!context.tenant.massMailing.LookForMassMessage(massmessageID, ref massmessage, ierror, context))
          return false;

        if (massmessage == null)
          return ierror.UserError(context, "Invalid mass mailing message ID specified: {0}", massmessageID);

        // Check that no campaign references the message.

        {
          MassMailingMessage.MassMailingMessageDeleteEffectResult effect = new MassMailingMessage.MassMailingMessageDeleteEffectResult();
          // effect.For fills campaignIDs and mailingIDs for this message; a false return stops the
          // delete before anything changes.
          if (!effect.For(massmessage, ierror, context))
            return false;

          // Only the first referencing campaign ID is named in the error, and nothing has been
          // changed at this point.
          if (effect.campaignIDs.Count > 0)
            return ierror.UserError(context, "Message is reference by Campaign ID {0} and cannot be deleted.", effect.campaignIDs[0]);

          // Remove from references in mailings.

          if (!context.connection.CheckRefresh(ierror, context,
            context.tenant.massMailing))
            return false;

          // Mailings are modified one by one, so a failure partway leaves the earlier mailings
          // already changed and the message not deleted.
          foreach (string mailingID in effect.mailingIDs)
          {
            MassMailingMailing mailing = context.tenant.massMailing.mailingsByID.Get(mailingID);
            // Each mailing ID reported by the effect must exist in the tenant's mailingsByID; a
            // missing one stops the delete as an internal error.
            if (mailing == null)
              return ierror.InternalError(context, "Invalid mailing ID read from database: {0}", mailingID);

            if (!context.connection.CheckRefresh(ierror, context,
              mailing))
              return false;

            // The mailing's own name, description, list and mailbox are passed back unchanged, so
            // null in the fourth argument is the only value that changes.
            if (!mailing.Modify(
              mailing.name,
              mailing.description,
              mailing.listID,
              null,
              mailing.mailboxID,
              ierror, context))
              return false;
          }
        }

        // Delete it.

        if (!context.tenant.massMailing.DeleteMessage(massmessage, ierror, context))
          return false;

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
  }

  /// <summary>
  /// Step for editing or creating mass mailing campaigns (used by admin pages).
  /// </summary>
  /// <remarks><para>
  /// Results:
  /// <list type="bullet">
  /// <item><term><c>campaignID</c></term> <description>Contains mass mailing campaign ID for campaign created (optionally stored to nominated variable)</description></item>
  /// </list>
  /// </para></remarks>
  public class AdminMassCampaigns : Base, Action.IActionStep
  {
    // Step wrapper for actions.

    public static ActionsActionAdminMassCampaigns wrapperType = null;
    /// <summary>
    /// Editable view of an AdminMassCampaigns step, working like the messages wrapper: Wrap copies
    /// the settings in and Validate builds a new step from them.
    /// </summary>
    public class ActionsActionAdminMassCampaigns
    {
      public string mode;
      public string masscampaignIDField;
      public string detailsField;
      public string resultName;

      public bool Wrap(AdminMassCampaigns step, IError ierror, Context context)
      {
        mode = step.mode;
        masscampaignIDField = step.masscampaignIDField;
        detailsField = step.detailsField;
        resultName = step.resultName;
        return true;
      }

      private static string nameValidate = "Admin Mass Mailing Campaigns ActionsActionAdminMassCampaigns Validate";
      /// <summary>
      /// Each setting is passed through String.NotNull and trimmed, and a new AdminMassCampaigns is
      /// returned through createdStep; any exception goes to ierror.ExceptionError.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          mode = SolriVan.String.NotNull(mode).Trim();
          masscampaignIDField = SolriVan.String.NotNull(masscampaignIDField).Trim();
          detailsField = SolriVan.String.NotNull(detailsField).Trim();
          resultName = SolriVan.String.NotNull(resultName).Trim();

          AdminMassCampaigns step = new AdminMassCampaigns();
          step.mode = mode;
          step.masscampaignIDField = masscampaignIDField;
          step.detailsField = detailsField;
          step.resultName = resultName;
          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    // Step members.

    public string mode;
    /// <summary>
    /// Name of the form field whose finalized value is the campaign ID used by modify and delete.
    /// </summary>
    public string masscampaignIDField;
    /// <summary>
    /// Name of the form field whose finalized value is a MassMailingCampaignGetByIDResult holding
    /// name, description, shown flag, segment IDs and events.
    /// </summary>
    public string detailsField;
    public string resultName;

    private static string nameEncode = "Admin Mass Mailing Campaigns Encode";
    /// <summary>
    /// Writes the "$step(AdminMassCampaigns)$" block with the four named parameters; Decode matches
    /// on the same names.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(AdminMassCampaigns)$");
        Base.EncodeParameter(encoded, "mode", mode);
        Base.EncodeParameter(encoded, "masscampaignIDField", masscampaignIDField);
        Base.EncodeParameter(encoded, "detailsField", detailsField);
        Base.EncodeParameter(encoded, "resultName", resultName);
        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameDecode = "Admin Mass Mailing Campaigns Decode";
    /// <summary>
    /// Restores settings from the encoded block by parameter name; unknown codes are ignored,
    /// absent ones keep their values, and a repeated code keeps its last value.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> parameterCodes = new List<string>();
        List<string> parameterValues = new List<string>();
        Base.Decode(encoded, parameterCodes, parameterValues);
        for (int at = 0, count = parameterCodes.Count; at < count; ++at)
        {
          string parameterCode = parameterCodes[at];
          string parameterValue = parameterValues[at];
          if (Compare.Comp(parameterCode, "mode"))
          {
            mode = parameterValue;
          }
          else if (Compare.Comp(parameterCode, "masscampaignIDField"))
          {
            masscampaignIDField = parameterValue;
          }
          else if (Compare.Comp(parameterCode, "detailsField"))
          {
            detailsField = parameterValue;
          }
          else if (Compare.Comp(parameterCode, "resultName"))
          {
            resultName = parameterValue;
          }
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameMassCampaignCanModify = "Admin Mass Mailing Campaigns CanModify";
    #pragma warning disable 0219
    /// <summary>
    /// Applies the same gate as MassMessageCanModify: a contact with agentInfo and the tenant's
    /// rightTabAdminMailings right.
    /// </summary>
    public static bool MassCampaignCanModify(
      Contact callingAgent,
      AccessRights.Right.List accessRights,
      IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassCampaignCanModify);
      try
      {
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminMailings.right))
          return ierror.UserError(context, "Access denied (Tab.Admin.Mailings).");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #pragma warning restore 0219

    public static string memberName = "adminMassCampaigns";
    public static string stepParam = "AdminMassCampaigns";
    /// <summary>
    /// AngularJS editor template whose ng-model paths step.mode, step.masscampaignIDField,
    /// step.detailsField and step.resultName use the same names as the step and wrapper fields.
    /// </summary>
    public static string ngActionStepPartial =
      @"
  <script type=""text/ng-template"" id=""adminMassCampaigns.html"">
    <div class=""row formstep box-bg-white action-step-admin-masscampaigns"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Mass Mailing Campaign</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Mass Mailing Campaign ID'""><input iservice-id=""masscampaignID"" type=""text"" value="""" class=""form-control"" ng-model=""step.masscampaignIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    private static string nameExecute = "Admin Mass Mailing Campaigns Execute";
    /// <summary>
    /// Resolves the ID, details and mode fields from the form, normalizes the details and
    /// dispatches on mode to add, modify or delete the campaign.
    /// </summary>
    public bool Execute(Block block,
      string descriptionCode,
      IError ierror,
      Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Mass Mailing Campaign Admin");
      try
      {
        if (ierror.HaveUserError())
          return true;

        // Fetch things from form.

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");

        string masscampaignID = null;
        if (!Forms.FormInputFinalize(
            masscampaignIDField, inputs, results,
            ref masscampaignID,
            ierror, context))
          return false;

        MassMailingCampaign.MassMailingCampaignGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj<MassMailingCampaign.MassMailingCampaignGetByIDResult>(
          detailsField, inputs, results, ref details,
          ierror, context))
          return false;

        // Missing details become a non-null object, and the ID resolved from the form replaces any
        // campaign ID inside them.
        details = Sample.Pointer.KeepNotNull(details);
        details.campaignID = masscampaignID;

        // The name is trimmed, so a name of only spaces counts as blank in the EmptyID checks of
        // add and modify.
        details.name = SolriVan.String.NotNull(details.name).Trim();
        details.description = SolriVan.String.NotNull(details.description);

        // Segment IDs and events are passed through String.NotNull, so Modify can count segmentIDs
        // and loop over events.
        details.segmentIDs = SolriVan.String.NotNull<string>(details.segmentIDs);
        details.events = SolriVan.String.NotNull<MassMailingCampaign.MassMailingCampaignEvent>(details.events);

        // Extract additional local variables.

        string mode = null;
        if (!Forms.FormInputFinalize(this.mode, inputs, results, ref mode, ierror, context))
          return false;

        // "new", "modify" and "delete" are the only modes handled; any other value, including an
        // empty one, falls through to the user error.
        if (Compare.Comp(mode, "new"))
        {
          return MassCampaignsAdd(block, details, ierror, context);
        }
        if (Compare.Comp(mode, "modify"))
        {
          return MassCampaignsModify(block, masscampaignID, details, ierror, context);
        }
        else if (Compare.Comp(mode, "delete"))
        {
          return MassCampaignsDelete(block, masscampaignID, ierror, context);
        }

        return ierror.UserError(context, "Invalid mode for mass mailing campaign admin.");
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameMassCampaignsAdd = "Admin Mass Mailing Campaigns Add";
    /// <summary>
    /// Checks permission, name and segments, creates a campaign with only its name, saves the new
    /// ID under resultName, then applies all details through MassCampaignsModify.
    /// </summary>
    public bool MassCampaignsAdd(Block block, MassMailingCampaign.MassMailingCampaignGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassCampaignsAdd, "New");
      try
      {
        // Fetch things from block.

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");

        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        if (!MassCampaignCanModify(callingAgent, accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        // The name goes through CompareID.EmptyID here, the same test that MassCampaignsModify
        // applies.
        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "Campaign name can not be blank.");

        // The segments are checked as modify checks them before the campaign is created, so that
        // a campaign modify refuses is not left behind without segments.
        if (!context.tenant.segments.ValidateSegmentIDs(details.segmentIDs, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // Create it

        if (!context.connection.CheckRefresh(ierror, context,
          context.tenant.massMailing))
          return false;

        MassMailingCampaign masscampaign = null;
        // The new campaign is returned through the ref parameter, and its campaignID is used both
        // for the saved result and for Modify.
        if (!context.tenant.massMailing.CreateCampaign(
          details.name,
          ref masscampaign,
          ierror, context))
          return false;

        if (!Base.SaveResult(resultName, masscampaign.campaignID, results, ierror, context))
          return false;

        // Modify validates segments again through its helper and checks events, then stores them.
        return MassCampaignsModify(block, masscampaign.campaignID, details, ierror, context);
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameMassCampaignsModify = "Admin Mass Mailing Campaigns Modify";
    /// <summary>
    /// Validates the name, the segment list and every event first. Only then does it commit segment
    /// additions and removals and store the name, description, shown flag and events sorted by day
    /// offset.
    /// </summary>
    public bool MassCampaignsModify(Block block, string masscampaignID, MassMailingCampaign.MassMailingCampaignGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassCampaignsModify, "Modify");
      try
      {
        // Fetch things from block.

        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

        if (!MassCampaignCanModify(callingAgent, accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        // Validate mass mailing campaign ID.

        MassMailingCampaign masscampaign = null;
        // A failed lookup returns false; an unknown ID leaves masscampaign null and becomes a user
        // error.
        if (!context.tenant.massMailing.LookForMassCampaign(masscampaignID, ref masscampaign, ierror, context))
          return false;

        if (masscampaign == null)
          return ierror.UserError(context, "Invalid mass mailing campaign ID specified: {0}", masscampaignID);

        // Name.

        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "Campaign name must not be blank.");

        // Segments validation.

        ModifyIDList.IsValidID isValidID = delegate(string ID, ref bool valid)
        {
          // Validity callback for the segment helper: an ID is valid when LookForSegment finds a
          // segment, and a failed lookup returns false to the helper.
          Segment segment = null;
          if (!context.tenant.segments.LookForSegment(ID, ref segment, ierror, context))
            return false;

          valid = segment != null;
          return true;
        };

        // Add and remove callbacks that the helper calls during Commit to bring masscampaign's
        // segments in line with the requested list.
        ModifyIDList.AddItem addItem = delegate(string ID) { return masscampaign.AddSegment(ID, ierror, context); };

        ModifyIDList.RemoveItem removeItem = delegate(string ID) { return masscampaign.RemoveSegment(ID, ierror, context); };

        // The helper is given masscampaign.segmentIDs as the current list, so Validate can check
        // the requested IDs against it with the callbacks.
        ModifyIDList.Helper helper = new ModifyIDList.Helper(
          "segment ID",
          masscampaign.segmentIDs,
          isValidID, addItem, removeItem);

        // Validate runs before the events are checked, and Commit runs only after they all pass,
        // so a bad event leaves the campaign's segments unchanged.
        if (!helper.Validate(details.segmentIDs, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        // An empty segment list is refused after helper validation, so a campaign always keeps at
        // least one segment.
        if (details.segmentIDs.Count < 1)
          return ierror.UserError(context, "Must include at least one segment.");

        // Events validation.

        List<MassMailingCampaign.Event> events = new List<MassMailingCampaign.Event>();

        // Each form event is trimmed, parsed and checked, then copied into a
        // MassMailingCampaign.Event; the first invalid event ends the whole modify with a user
        // error.
        foreach (MassMailingCampaign.MassMailingCampaignEvent detailsEvent in details.events)
        {
          detailsEvent.dayOffset = Sample.Pointer.KeepNotNull(detailsEvent.dayOffset).Trim();
          detailsEvent.mailboxID = Sample.Pointer.KeepNotNull(detailsEvent.mailboxID).Trim();
          detailsEvent.messageID = Sample.Pointer.KeepNotNull(detailsEvent.messageID).Trim();

          int dayOffset;
          // The offset must be a whole number of zero or more: "7" and a trimmed " 3 " pass, while
          // "-1", "" and "1.5" are refused.
          if (!int.TryParse(detailsEvent.dayOffset, out dayOffset) || dayOffset < 0)
            return ierror.UserError(context, "Invalid day offset specified: {0}", detailsEvent.dayOffset);

          // valid is filled by the CanBeAccessed calls through ref, first for the message and then
          // for the mailbox.
          bool valid = false;

          if (CompareID.EmptyID(detailsEvent.messageID))
            return ierror.UserError(context, "Must select message for every campaign event.");

          // The message must be accessible to callingAgent given the segment IDs from the block's
          // accessibleSegmentIDs value.
          if (!MassMailingMessage.CanBeAccessed(detailsEvent.messageID, callingAgent, accessibleSegmentIDs, ref valid, ierror, context))
            return false;

          if (!valid)
            return ierror.UserError(context, "Invalid mass mailing message ID: {0}", detailsEvent.messageID);

          if (CompareID.EmptyID(detailsEvent.mailboxID))
            return ierror.UserError(context, "Must select mailbox for every campaign event.");

          // The mailbox goes through the same access check as the message, with the same agent and
          // segment set.
          if (!Mailbox.CanBeAccessed(detailsEvent.mailboxID, callingAgent, accessibleSegmentIDs, ref valid, ierror, context))
            return false;

          if (!valid)
            return ierror.UserError(context, "Invalid mailbox ID: {0}", detailsEvent.mailboxID);

          // The parsed integer offset is stored, not the string from the form.
          MassMailingCampaign.Event evt = new MassMailingCampaign.Event();
          evt.dayOffset = dayOffset;
          evt.mailboxID = detailsEvent.mailboxID;
          evt.messageID = detailsEvent.messageID;
          events.Add(evt);
        }

        MassMailingCampaign.Event[] eventsA = events.ToArray();

        // Bubble sort into ascending dayOffset. Offsets 5, 0, 3 become 0, 5, 3 and then 0, 3, 5 in
        // the first pass, and the second pass makes no swap. Swaps happen only on strictly greater
        // values, so events with equal offsets keep their input order.
        for (int s = eventsA.Length - 1; s > 0; --s)
        {
          for (int t = 0; t < s; ++t)
          {
            if (eventsA[t].dayOffset > eventsA[t + 1].dayOffset)
            {
              MassMailingCampaign.Event temp = eventsA[t];
              eventsA[t] = eventsA[t + 1];
              eventsA[t + 1] = temp;
            }
          }
        }

        // Segment additions and removals are applied here, after every check above has passed and
        // before the campaign fields are written.
        if (!helper.Commit(ierror, context))
          return false;

        // The sorted array replaces the campaign's events along with name, description and shown.
        if (!masscampaign.Modify(details.name, details.description, details.shown, eventsA, ierror, context))
          return false;

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    private static string nameMassCampaignsDelete = "Admin Mass Mailing Campaigns Delete";
    /// <summary>
    /// Checks permission, looks up the campaign and deletes it, with no check for references like
    /// the one used for messages.
    /// </summary>
    public bool MassCampaignsDelete(Block block, string masscampaignID, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassCampaignsDelete, "Delete");
      try
      {
        // Fetch things from block.

        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        if (!MassCampaignCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        // Validate mass mailing campaign ID.

        MassMailingCampaign masscampaign = null;
        // A failed lookup returns false, and an unknown ID is reported as a user error before any
        // delete is attempted.
        if (!context.tenant.massMailing.LookForMassCampaign(masscampaignID, ref masscampaign, ierror, context))
          return false;

        if (masscampaign == null)
          return ierror.UserError(context, "Invalid mass mailing campaign ID specified: {0}", masscampaignID);

        // Delete it.

        if (!context.tenant.massMailing.DeleteCampaign(masscampaign, ierror, context))
          return false;

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
  }

  #pragma warning restore 1591
}
