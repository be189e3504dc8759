/*
 * Defines an action step that lets an agent holding the SMTP-out admin tab right either postpone
 * or drop a queued outgoing mail message. The four settings are field references, not literal
 * values. Execute resolves each one through the form's inputs and results, checks the message ID
 * against the tenant's SMTP messages, and then dispatches on the resolved mode to SmtpOutDelay or
 * SmtpOutRemove. Encode and Decode write and read the same four settings as named parameters. The
 * nested wrapper carries them to and from the editor, trimming them in Validate before it builds a
 * fresh step.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Sample;

using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using static SolriVan.Shared.iService.Objects.Forms;
using FM.WebSync.Server;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class AdminSmtpOut : Base, Action.IActionStep
  {
    #region private

    public static ActionsActionAdminSmtpOut wrapperType;

    /// <summary>
    /// Each setting names a form field that is resolved only at execution time through
    /// Forms.FormInputFinalize. mode must resolve to "delay" or "remove", and minutesField must
    /// resolve to an integer.
    /// </summary>
    public string mode;
    public string messageIDField;
    public string minutesField;
    public string resultName;

    #endregion

    #region public

    // IActionStep

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      // The context carries the method name, so an exception reported through ierror is attributed
      // to Encode.
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // The output is a block between the $step(AdminSmtpOut)$ and $endstep$ markers, with one
        // named parameter per setting; Decode reads the same four names back.
        encoded.AppendLine("$step(AdminSmtpOut)$");

        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "messageIDField", messageIDField);
        EncodeParameter(encoded, "minutesField", minutesField);
        EncodeParameter(encoded, "resultName", resultName);

        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception exception)
      {
        // Exceptions are not rethrown; whatever ExceptionError returns becomes the method's
        // result.
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameEncode = "Encode";

    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        var parameters = new List<string>();
        var values = new List<string>();

        // The base Decode overload fills two parallel lists, and the loop below reads them by the
        // same index.
        Decode(encoded, parameters, values);

        for (int index = 0, total = parameters.Count; index < total; index++)
        {
          string parameter = parameters[index];
          string value = values[index];

          // Names are matched with Compare.Comp and unknown names are skipped. A repeated name
          // leaves its last value, and a setting absent from the text keeps its current value.
          if (Compare.Comp(parameter, "mode"))
            mode = value;
          else if (Compare.Comp(parameter, "messageIDField"))
            messageIDField = value;
          else if (Compare.Comp(parameter, "minutesField"))
            minutesField = value;
          else if (Compare.Comp(parameter, "resultName"))
            resultName = value;
        }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameDecode = "Decode";

    // Step

    public static bool SmtpCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSmtpCanModify);
      try
      {
        // Access is refused when there is no calling agent, when that contact has no agentInfo, or
        // when the rights list lacks the tenant's Tab.Admin.SmtpOut right. A refusal goes through
        // UserError, so callers must also test HaveUserError.
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminSmtpOut.right))
          return ierror.UserError(context, "Access denied (Tab.Admin.SmtpOut).");
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameSmtpCanModify = "SmtpCanModify";

    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Alert Admin");
      try
      {
        // An earlier user error in the block makes the step return success without acting, leaving
        // that error as the outcome.
        if (ierror.HaveUserError())
          return true;

        // Get form build data.
        StringTable<string> results = block.MakeValue<StringTable<string>>("results");
        StringTable<string> inputs = block.MakeValue<StringTable<string>>("inputs");
        var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        // The rights check can record a user error and still return true; the HaveUserError test
        // after it turns that case into a quiet stop.
        if (!SmtpCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context))
          return false;

        // User error if rights are off.
        if (ierror.HaveUserError())
          return true;

        // Compute parameters.

        string messageID = null;
        // The message ID and the minutes are both resolved before the mode, so a failure resolving
        // minutes ends the step even when the mode turns out to be remove.
        if (!Forms.FormInputFinalize(messageIDField, inputs, results, ref messageID, ierror, context))
          return false;

        int minutes = 0;
        if (!Forms.FormInputFinalizeInt(minutesField, inputs, results, ref minutes, ierror, context))
          return false;

        bool didMatch = false;
        // The message ID must match one of the tenant's SMTP messages before either action runs;
        // no match is a user error that quotes the ID.
        if (!context.tenant.smtpMessages.CheckSmtpMessageID(messageID, ref didMatch, ierror, context))
          return false;
        if (!didMatch)
          return ierror.UserError(context, "Invalid Smtp message ID: {0}", messageID);

        string mode = null;
        // this.mode is the field reference, and the local mode is its resolved value, which the
        // branches below compare against "delay" and "remove".
        if (!Forms.FormInputFinalize(this.mode, inputs, results, ref mode, ierror, context))
          return false;

        // Process.

        if (Compare.Comp(mode, "delay"))
          return SmtpOutDelay(block, messageID, minutes, ierror, context);
        else if (Compare.Comp(mode, "remove"))
          return SmtpOutRemove(block, messageID, ierror, context);

        // Any other resolved mode ends here as a user error.
        return ierror.UserError(context, "Invalid mode for alerts admin.");
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameExecute = "Execute";


    public bool SmtpOutDelay(FormMaker.Block block, string messageID, int delay, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSmtpOutDelay, "Delay");
      try
      {
        // Zero and negative amounts are refused; for example, a minutes field that resolves to 0
        // never reaches the database.
        if (delay < 1)
          return ierror.UserError(context, "Invalid delay amount specified.");

        // Delay the message by the given number of minutes.
        using (Invocation invocation =  iServiceSmtpOutDelay.Invoke(context.connection, messageID.StringID(), delay, Time.CurrentTime(), ierror, context))
        {
          // A null invocation is returned as failure with no further report here.
          if (invocation == null)
            return false;

          bool read = invocation.Read();
          if (!read)
            return ierror.InternalError(context, "No date result returned from database.");

          // The first column of the procedure's row is the new send time. It is saved under
          // resultName as a round-trip "o" string after conversion to UTC, so the saved text ends
          // in Z.
          DateTime delayTime = (DateTime)invocation.GetValue(0);
          StringTable<string> results = block.MakeValue<StringTable<string>>("results");
          if (!SaveResult(resultName, delayTime.ToUniversalTime().ToString("o"), results, ierror, context))
            return false;
        }
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameSmtpOutDelay = "SmtpOutDelay";

    public bool SmtpOutRemove(FormMaker.Block block, string messageID, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSmtpOutRemove, "Remove");
      try
      {
        // Remove the alert immediately.
        if (!iServiceSmtpOutSent.NoResult(context.connection, messageID.StringID(), Time.CurrentTime(), ierror, context))
          return false;

        FormMaker.AdminSmtpOut.SmtpOutList smtpOutList = new FormMaker.AdminSmtpOut.SmtpOutList();
        smtpOutList.messageID = messageID;
        // The entry carries only the message ID and isDeleted. It is serialized to JSON and
        // published on the channel "/smtpout/" plus the tenant ID, and only after the database
        // call has succeeded.
        smtpOutList.isDeleted = true;

        // Publish the request.
        WebSyncServer.Publish("/smtpout/" + context.tenant.tenantID, FM.Json.Serialize(smtpOutList));

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameSmtpOutRemove = "SmtpOutRemove";

    #endregion

    #region actions

    /// <summary>
    /// Editor-side mirror of the step's four settings: Wrap copies them from an existing step, and
    /// Validate turns edited values back into a new step.
    /// </summary>
    public class ActionsActionAdminSmtpOut
    {
      public string mode;
      public string messageIDField;
      public string minutesField;
      public string resultName;

      public bool Wrap(AdminSmtpOut step, IError ierror, Context context)
      {
        this.mode = step.mode;
        this.messageIDField = step.messageIDField;
        this.minutesField = step.minutesField;
        this.resultName = step.resultName;
        return true;
      }

      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          // Each setting is trimmed; the null-conditional operator lets a missing value reach
          // NotNull instead of throwing.
          mode = (mode?.Trim()).NotNull();
          messageIDField = (messageIDField?.Trim()).NotNull();
          minutesField = (minutesField?.Trim()).NotNull();
          resultName = (resultName?.Trim()).NotNull();

          // Return newly created step for accumulations in the calling Action object.
          AdminSmtpOut newStep = new AdminSmtpOut();
          newStep.mode= mode;
          newStep.messageIDField = messageIDField;
          newStep.minutesField = minutesField;
          newStep.resultName = resultName;

          // The new step is handed back through createdStep, while this wrapper keeps its trimmed
          // values.
          createdStep = newStep;
          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }

      static string nameValidate = "Validate";

    }

    #endregion

    #region ngHtml

    /// <summary>
    /// memberName matches the template id adminSmtpOut.html, and stepParam matches the
    /// $step(AdminSmtpOut)$ marker that Encode writes.
    /// </summary>
    public static string memberName = "adminSmtpOut";
    public static string stepParam = "AdminSmtpOut";

    /// <summary>
    /// The editor template binds its inputs to step.mode, step.messageIDField, step.minutesField
    /// and step.resultName, the same names as the wrapper's fields.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminSmtpOut.html"">
    <div class=""row formstep box-bg-white action-step-admin-smtpout"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin SMTP Out</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Message ID'""><input iservice-id=""alertID"" type=""text"" value="""" class=""form-control"" ng-model=""step.messageIDField""></step-input-6>
        <step-input-6 label=""'Minutes'""><input iservice-id=""minutes"" type=""text"" value="""" class=""form-control"" ng-model=""step.minutesField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
    #endregion

  }
}
