/*
 * Lets an action step create, modify or delete a tenant's mass mailing. It follows the same
 * encode, decode, wrap and execute pattern as the mass list step, with a parameter naming the
 * mailing's ID. Execute resolves the ID, details and mode, trims the ID fields, and dispatches by
 * mode after an access check on the same Tab.Admin.Mailings right. Unlike lists, add only creates
 * the mailing by name and saves its ID. Modify requires an existing list and message, checks the
 * mailbox, and checks the message topic's segment against the mailbox before changing anything.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using Sample;
using static SolriVan.Shared.iService.Objects.AccessRights;
using SolriVan.Shared.iService.Objects.FormMaker;


namespace SolriVan.Shared.iService.Objects.ActionSteps
  {
  /// <summary>
  /// Implements Action.IActionStep, so the engine drives it through Encode, Decode and Execute; the
  /// helpers come from Base.
  /// </summary>
  public class AdminMassMailings : Base, Action.IActionStep
    {
    // The names "without" any group prefix that this module uses.
    public static string memberName = "adminMassMailings";

    /// <summary>
    /// Same text as the step name in the "$step(...)$" header written by Encode.
    /// </summary>
    public static string stepParam = "AdminMassMailings";

    // The parameters of your action step.
    public string mode;
    /// <summary>
    /// Names the input or earlier result that holds the mailing ID; it is not the ID itself.
    /// </summary>
    public string massmailingIDField;
    public string detailsField;
    /// <summary>
    /// Only MassMailingsAdd reads this, to save the created mailing's ID for later steps.
    /// </summary>
    public string resultName;

    private static string nameEncode;

    /// <summary>
    /// Writes the header, the four name and value entries through Base.EncodeParameter, and
    /// "$endstep$". Exceptions come back as the return value of ierror.ExceptionError.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameEncode);
      try
        {
        encoded.AppendLine("$step(AdminMassMailings)$");

        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "massmailingIDField", massmailingIDField);
        EncodeParameter(encoded, "detailsField", detailsField);
        EncodeParameter(encoded, "resultName", resultName);

        encoded.AppendLine("$endstep$");

        return true;
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }

    private static string nameDecode;

    /// <summary>
    /// Reads the parallel name and value lists from Base.Decode by index. Unrecognised names are
    /// skipped, missing ones leave fields unchanged, and a repeated name keeps its last value.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameDecode);
      try
        {
        List<string> parameters = new List<string>();
        List<string> arguments = new List<string>();
        Decode(encoded, parameters, arguments);
        int count = parameters.Count;
        for (int i = 0; i < count; ++i)
          {
          string parameter = parameters[i];
          string argument = arguments[i];
          if (Compare.Comp(parameter, "mode"))
            mode = argument;
          else if (Compare.Comp(parameter, "massmailingIDField"))
            massmailingIDField = argument;
          else if (Compare.Comp(parameter, "detailsField"))
            detailsField = argument;
          else if (Compare.Comp(parameter, "resultName"))
            resultName = argument;
          }
        return true;
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }

    /// <summary>
    /// Editable copy of the four parameters, filled by Wrap and turned back into a step by
    /// Validate.
    /// </summary>
    public class ActionsActionAdminMassMailings
      {
      public string mode;
      public string massmailingIDField;
      public string detailsField;
      public string resultName;

      public bool Wrap(AdminMassMailings step, IError ierror, Context context)
        {
        mode = step.mode;
        massmailingIDField = step.massmailingIDField;
        detailsField = step.detailsField;
        resultName = step.resultName;
        return true;
        }

      private static string nameValidate;

      /// <summary>
      /// Null becomes empty and surrounding spaces are removed ("  new " becomes "new"). The
      /// cleaned values are kept in this wrapper and copied into a new AdminMassMailings returned
      /// through createdStep.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
        {
        Context context = new Context(caller, ref nameValidate);
        try
          {
          mode = SolriVan.String.NotNull(mode).Trim();
          massmailingIDField = SolriVan.String.NotNull(massmailingIDField).Trim();
          detailsField = SolriVan.String.NotNull(detailsField).Trim();
          resultName = SolriVan.String.NotNull(resultName).Trim();

          AdminMassMailings step = new AdminMassMailings();
          step.mode = mode;
          step.massmailingIDField = massmailingIDField;
          step.detailsField = detailsField;
          step.resultName = resultName;
          createdStep = step;

          return true;
          }
        catch (System.Exception e)
          { return ierror.ExceptionError(context, e); }
        }
      }

    public static ActionsActionAdminMassMailings wrapperType;

    private static string nameMassMailingCanModify;

    /// <summary>
    /// Uses the same rightTabAdminMailings right as the list step. A missing agent, a contact
    /// without agentInfo, or a missing right produces the UserError result, so callers also check
    /// HaveUserError.
    /// </summary>
    public static bool MassMailingCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameMassMailingCanModify);
      try
        {
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminMailings.right))
          return ierror.UserError(context, "Access denied (Tab.Admin.Mailings).");

        return true;
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }

    private static string nameExecute;

    // Run a step.
    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
      {
      // Child contexts created by Add, Modify and Delete add their own mode label under this one.
      Context context = new Context(caller, ref nameExecute, "Mass Mailing Admin");
      try
        {
        // If a previous step earlier in the activity has already encountered
        // a User Error, just allow the activity to expeditiously wind-down
        // without this step's processing.
        if (ierror.HaveUserError())
          return true;

        // Map results from earlier steps.
        StringTable<string> results = block.MakeValue<StringTable<string>>("results");

        // Map "inputs" and "files" from POST (identified by the <input name="*")
        StringTable<string> inputs = block.MakeValue<StringTable<string>>("inputs");

        // Get the mass mailing ID.
        string massmailingID = null;
        // Read for every mode; "new" ignores it and creates a fresh mailing.
        if (!Forms.FormInputFinalize(massmailingIDField, inputs, results, ref massmailingID, ierror, context))
          return false;

        // Get the mass mailing details.
        MassMailingMailing.MassMailingMailingGetByIDResult details = null;
        // Typed details, deserialized from the input or result named by detailsField.
        if (!Forms.FormInputFinalizeObj<MassMailingMailing.MassMailingMailingGetByIDResult>(detailsField, inputs, results, ref details, ierror, context))
          return false;
        details = Pointer.KeepNotNull(details);
        // The ID from massmailingIDField replaces any mailingID inside the details object.
        details.mailingID = massmailingID;

        // Trim the string typed fields.
        details.name = SolriVan.String.NotNull(details.name).Trim();
        // Only null-guarded and not trimmed, unlike the name and the ID fields below.
        details.description = SolriVan.String.NotNull(details.description);

        // The three IDs are trimmed so that the EmptyID checks in modify treat whitespace-only
        // values as blank.
        details.listID = SolriVan.String.NotNull(details.listID).Trim();
        details.messageID = SolriVan.String.NotNull(details.messageID).Trim();
        details.mailboxID = SolriVan.String.NotNull(details.mailboxID).Trim();

        // Get the "mode" field.
        string mode = null;
        // The local holds the resolved mode; anything other than new, modify or delete ends in the
        // user error below.
        if (!Forms.FormInputFinalize(this.mode, inputs, results, ref mode, ierror, context))
          return false;

        // Call more specific functions for "mode"s of new and modify.
        if (Compare.Comp(mode, "new"))
          return MassMailingsAdd(block, details, ierror, context);
        else if (Compare.Comp(mode, "modify"))
          return MassMailingsModify(block, massmailingID, details, ierror, context);
        else if (Compare.Comp(mode, "delete"))
          return MassMailingsDelete(block, massmailingID, ierror, context);

        // Invalid form mode.
        return ierror.UserError(context, "Invalid mode for mass mailing mailing admin.");
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }

    private static string nameMassMailingsAdd;

    /// <summary>
    /// Only details.name is used. The list, message, mailbox and description are not applied at
    /// creation, and modify is not called, so they stay unset until a modify run sets them.
    /// </summary>
    public bool MassMailingsAdd(Block block, MassMailingMailing.MassMailingMailingGetByIDResult details, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameMassMailingsAdd, "New");
      try
        {
        StringTable<string> results = block.MakeValue<StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        Right.List accessRights = block.MakeValue<Right.List>("accessRights");

        // Hard failures return false; a recorded user error stops the step with true on the next
        // check.
        if (!MassMailingCanModify(callingAgent, accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        // The name was trimmed in Execute, so whitespace-only names are rejected here.
        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "Mailing name can not be blank.");

        // Called after the name check and just before the mailing is created.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.massMailing))
          return false;

        MassMailingMailing massmailingObj = null;
        if (!context.tenant.massMailing.CreateMailing(details.name, ref massmailingObj, ierror, context))
          return false;

        // Save the result if there is a name for it.
        if (!SaveResult(this.resultName, massmailingObj.mailingID, results, ierror, context))
          return false;

        // Unlike the list step, add ends here after saving the result.
        return true;
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }

    private static string nameMassMailingsModify;

    /// <summary>
    /// Checks run in order: rights, the mailing exists, name, list, message, mailbox, then topic
    /// and mailbox segment. Each lookup separates a false failure from a null result, which becomes
    /// a user error showing the ID. All five fields are written together only after every check
    /// passes.
    /// </summary>
    public bool MassMailingsModify(Block block, string massmailingID, MassMailingMailing.MassMailingMailingGetByIDResult details, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameMassMailingsModify, "Modify");
      try
        {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        Right.List accessRights = block.MakeValue<Right.List>("accessRights");
        StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

        if (!MassMailingCanModify(callingAgent, accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        MassMailingMailing massmailingMailing = null;
        if (!context.tenant.massMailing.LookForMassMailing(massmailingID, ref massmailingMailing, ierror, context))
          return false;
        if (massmailingMailing == null)
          return ierror.UserError(context, "Invalid mass mailing mailing ID specified: {0}", massmailingID);

        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "Mailing name must not be blank.");

        // A mailing must name a list, and that list must exist in the tenant's mass mailing store.
        if (CompareID.EmptyID(details.listID))
          return ierror.UserError(context, "Must specify a mailing list.");
        MassMailingList massmailingList = null;
        if (!context.tenant.massMailing.LookForMassList(details.listID, ref massmailingList, ierror, context))
          return false;
        if (massmailingList == null)
          return ierror.UserError(context, "Invalid mailing list ID specified: {0}", details.listID);
        
        // Likewise the message is required and must exist; its topicID is used further down.
        if (CompareID.EmptyID(details.messageID))
          return ierror.UserError(context, "Must specify a message.");
        MassMailingMessage massmailingMessage = null;
        if (!context.tenant.massMailing.LookForMassMessage(details.messageID, ref massmailingMessage, ierror, context))
          return false;
        if (massmailingMessage == null)
          return ierror.UserError(context, "Invalid mailing message ID specified: {0}", details.messageID);
        
        // The mailbox has no EmptyID check of its own here; this call is its only check, and a
        // user error it records stops the step at the next line.
        if (!Mailboxes.ValidateMailboxID(details.mailboxID, false, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // Runs only when the message has a topic. The topic and the mailbox go to
        // ValidateSameSegmentOfTopicMailbox along with the labels used in its messages; messages
        // without a topic skip this check.
        if (CompareID.NotEmpty(massmailingMessage.topicID))
          {
          if (!Segments.ValidateSameSegmentOfTopicMailbox(
            massmailingMessage.topicID, "Message's topic", details.mailboxID, "selected mailbox", ierror, context))
            {
            return false;
            }
          }
        if (ierror.HaveUserError())
          return true;
          
        // A single call writes name, description, list, message and mailbox, so nothing is changed
        // if any earlier check failed.
        if (!massmailingMailing.Modify(details.name, details.description, details.listID, details.messageID, details.mailboxID, ierror, context))
          return false;

        return true;
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }

    private static string nameMassMailingsDelete;

    /// <summary>
    /// Needs only the rights, the calling agent and the ID; the details are not consulted.
    /// </summary>
    public bool MassMailingsDelete(Block block, string massmailingID, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameMassMailingsDelete, "Delete");
      try
        {
        Right.List accessRights = block.MakeValue<Right.List>("accessRights");

        if (!MassMailingCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        MassMailingMailing massmailingObj = null;
        if (!context.tenant.massMailing.LookForMassMailing(massmailingID, ref massmailingObj, ierror, context))
          return false;
        if (massmailingObj == null)
          return ierror.UserError(context, "Invalid mass mailing mailing ID specified: {0}", massmailingID);

        if (!context.tenant.massMailing.DeleteMailing(massmailingObj, ierror, context))
          return false;

        return true;
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }


    /// <summary>
    /// AngularJS template with id memberName plus ".html". Its inputs bind to step.mode,
    /// step.massmailingIDField, step.detailsField and step.resultName, matching the encoded
    /// parameters.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminMassMailings.html"">
    <div class=""row formstep box-bg-white action-step-admin-massmailings"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Mass Mailing</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Mass Mailing ID'""><input iservice-id=""massmailingID"" type=""text"" value="""" class=""form-control"" ng-model=""step.massmailingIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
    }
  }
