/*
 * Runs a workflow action step that creates, modifies or deletes an auto response from values
 * resolved at run time. The nested wrapper copies and trims the four configured field expressions
 * and builds a fresh step from them. Encode writes those same four fields between step markers,
 * and Decode reads them back by parameter name. Execute resolves the response ID, the details
 * object and the mode from the block's inputs and earlier results, normalizes the details, and
 * dispatches on the mode. Add creates the response and hands it to Modify, which applies access
 * checks, list names, rename and content; Delete clears references and then removes the response.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SolriVan;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Objects.Action;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  /// <summary>
  /// Workflow step that creates, modifies or deletes an automatic e-mail response inside a segment,
  /// chosen by the resolved mode value.
  /// </summary>
  public class AdminAutoresponses : Base, IActionStep
  {
    // Wrapper.
    public class ActionsActionAdminAutoresponses
    {
      /// <summary>
      /// Each of these four fields holds a field expression, not a final value; Execute resolves
      /// them against the block's inputs and results.
      /// </summary>
      public string                             mode;
      public string                             notificationIDField;
      public string                             detailsField;
      public string                             resultName;
      /// <summary>
      /// Static so one name string is shared by every wrapper; it is passed by ref into the Context
      /// to label errors raised during validation.
      /// </summary>
      static string                             nameValidate = "Action.Actions.Action.AdminAutoresponses.Validate";
      /// <summary>
      /// Copies the configured expressions as they are, with no trimming or checking; Validate does
      /// the normalizing.
      /// </summary>
      public bool Wrap(AdminAutoresponses step, IError ierror, Context context)
      {
        this.mode                      = step.mode;
        this.notificationIDField       = step.notificationIDField;
        this.detailsField              = step.detailsField;
        this.resultName        = step.resultName;
        return true;
      }
      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          // Null becomes an empty string before trimming, so a missing field ends up as an empty
          // expression rather than null and Trim cannot throw.
          this.mode                      = String.NotNull(this.mode).Trim();
          this.notificationIDField       = String.NotNull(this.notificationIDField).Trim();
          this.detailsField              = String.NotNull(this.detailsField).Trim();
          this.resultName        = String.NotNull(this.resultName).Trim();

          // A new step is built instead of reusing the wrapper, so the created step holds only the
          // trimmed values.
          AdminAutoresponses step = new AdminAutoresponses();
          step.mode                      = this.mode;
          step.notificationIDField       = this.notificationIDField;
          step.detailsField              = this.detailsField;
          step.resultName        = this.resultName;
          createdStep = step;

          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }
    /// <summary>
    /// memberName matches the template id "adminAutoresponses.html", and stepParam matches the name
    /// written in the encoded step marker.
    /// </summary>
    public static ActionsActionAdminAutoresponses wrapperType = null;
    
    public string mode;
    public string notificationIDField;
    public string detailsField;

    public string resultName;

    public static string memberName = "adminAutoresponses";
    public static string stepParam = "AdminAutoresponses";
    static string nameEncode = "Action.ActionSteps.AdminAutoresponses.Encode";
    /// <summary>
    /// Output is a start marker line, one parameter entry per field in a fixed order, and an end
    /// marker line, which Decode matches by name rather than by position.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        encoded.AppendLine("$step(AdminAutoresponses)$");
        EncodeParameter(encoded, "mode",                mode);
        EncodeParameter(encoded, "notificationIDField", notificationIDField);
        EncodeParameter(encoded, "detailsField",        detailsField);
        EncodeParameter(encoded, "resultName",  resultName);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    static string nameDecode = "Action.ActionSteps.AdminAutoresponses.Decode";
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        List<string> parameters = new List<string>();
        List<string> values = new List<string>();
        // The base Decode splits the text into parallel name and value lists, so index i of one
        // list pairs with index i of the other.
        Decode(encoded, parameters, values);
        for(int i = 0, iEnd = parameters.Count; i < iEnd; i++)
        {
          string param = parameters[i];
          string value = values[i];
          // Unknown parameter names fall through every check and are ignored, and a parameter that
          // appears twice keeps its last value.
          if (Compare.Comp(param, "mode")) { mode = value; continue; }
          if (Compare.Comp(param, "notificationIDField")) { notificationIDField = value; continue; }
          if (Compare.Comp(param, "detailsField")) { detailsField = value; continue; }
          if (Compare.Comp(param, "resultName")) { resultName = value; continue; }
        }

        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    /// <summary>
    /// The ng-model bindings must use the same names as the public fields (step.mode,
    /// step.notificationIDField and so on) for the editor to fill and save them.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminAutoresponses.html"">
    <div class=""row formstep box-bg-white action-step-admin-autoresponses"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Auto Response</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Auto Response ID'""><input iservice-id=""responseID"" type=""text"" value="""" class=""form-control"" ng-model=""step.notificationIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    static string nameAutoresponseCanModify = "Action.ActionSteps.AdminAutoresponses.AutoresponseCanModify";
    /// <summary>
    /// Access is keyed on the segments admin tab right, not on a separate auto-response right.
    /// </summary>
    public static bool AutoresponseCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameAutoresponseCanModify);

      try
      {
        // The null checks run first and short-circuit, so a missing caller or a contact without
        // agent info becomes an access-denied user error rather than a null reference exception.
        if (null == callingAgent || null == callingAgent.agentInfo || !accessRights.Has(context.tenant.accessRights.rightTabAdminSegments.right)) return ierror.UserError(context, "Access denied (Tab.Admin.Segments).");
        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    static string nameExecute = "Action.ActionSteps.AdminAutoresponses.Execute";
    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      // The extra label is attached to this context so errors raised under it can be identified as
      // coming from auto-response admin.
      Context context = new Context(caller, ref nameExecute, "Autoresponse Admin");

      try
      {
        // A pending user error from an earlier step makes this step return true without doing
        // anything; false is kept for hard failures.
        if (ierror.HaveUserError()) return true;

        Sample.StringTable<string> resultValues = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs       = block.MakeValue<Sample.StringTable<string>>("inputs" );

        string responseID = null;
        // The ID is resolved for every mode, even though "new" does not use it.
        if (!Forms.FormInputFinalize(notificationIDField, inputs, resultValues, ref responseID, ierror, context)) return false;

        AutoResponses.AutoResponsesGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj<AutoResponses.AutoResponsesGetByIDResult>(detailsField, inputs, resultValues, ref details, ierror, context)) return false;
        // Line endings in the body are first reduced to "\n" and then expanded, so "a\r\nb\nc"
        // becomes "a\r\nb\r\nc" with no doubled "\r".
        details                                     = Sample.Pointer.KeepNotNull(details);
        // Only the segment ID and name are trimmed; description, subject and body keep their
        // whitespace and are only made non-null.
        details.segmentID                           = String.NotNull(details.segmentID     ).Trim();
        details.name                                = String.NotNull(details.name          ).Trim();
        details.description                         = String.NotNull(details.description   );
        details.subject                             = String.NotNull(details.subject       );
        details.bodyHtml                            = String.NotNull(details.bodyHtml      );
        details.bodyHtml                            = details.bodyHtml.Replace("\r\n", "\n").Replace("\n", "\r\n");

        string mode              = null;
        // Mode is resolved after the details are normalized, so the details are ready for
        // whichever branch runs.
        if (!Forms.FormInputFinalize(this.mode, inputs, resultValues, ref mode, ierror, context)) return false;

        // Each mode uses different inputs: "new" ignores the resolved ID, "modify" uses both, and
        // "delete" ignores the details. Any other mode, including an empty one, reaches the user
        // error below.
        if (Compare.Comp(mode, "new")) return AutoresponsesAdd(block, details, ierror, context);
        if (Compare.Comp(mode, "modify")) return AutoresponsesModify(block, responseID, details, ierror, context);
        if (Compare.Comp(mode, "delete")) return AutoresponsesDelete(block, responseID, ierror, context);

        return ierror.UserError(context, "Invalid mode for notifications admin.");
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    static string nameAutoresponsesAdd = "Action.ActionSteps.AdminAutoresponses.AutoresponsesAdd";
    /// <summary>
    /// Loads the target segment and checks that the agent may modify it before creating the
    /// response, then hands the details to AutoresponsesModify.
    /// </summary>
    public bool AutoresponsesAdd(
      Block block, AutoResponses.AutoResponsesGetByIDResult details,
      IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameAutoresponsesAdd, "New");

      try
      {
        Sample.StringTable<string> resultValues = block.MakeValue<Sample.StringTable<string>>("results");

        Contact                  callingAgent     = block.GetLocal<Contact                 >("callingAgent"            );
        AccessRights.Right.List  accessRights     = block.MakeValue<AccessRights.Right.List>("accessRights"            );
        Sample.StringSet         accessSegmentIDs = block.MakeValue<Sample.StringSet       >("accessibleSegmentIDs"    );

        Segment segment = null;
        // LoadSegment makes a missing or unloadable segment a failure here, before the rights
        // check runs.
        if (!context.tenant.segments.LoadSegment(details.segmentID, ref segment, ierror, context)) return false;
        if (!AdminSegments.SegmentCanModify(callingAgent, accessRights, details.segmentID, accessSegmentIDs, ierror, context)) return false;
        // SegmentCanModify may record a user error and still return true; that case stops the step
        // quietly.
        if (ierror.HaveUserError()) return true;

        // Because Execute already trimmed the name, a name made only of spaces is rejected here as
        // blank.
        if (CompareID.EmptyID(details.name)) return ierror.UserError(context, "Notification name can not be blank.");

        // The name must be unique within the segment; null means no existing response is excluded
        // from the check.
        if (!AutoResponses.ValidateUniqueName(details.segmentID, details.name, null, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        AutoResponse autoResponse = null;
        // Only segment and name are set when the response is created; description, subject, body,
        // noReply and list names are applied by the modify call below.
        if (!context.tenant.autoResponses.CreateAutoResponse(details.segmentID, details.name, ref autoResponse, ierror, context)) return false;
        // The new ID is stored before modify runs, so it stays available even if applying the
        // details fails.
        if (!SaveResult(resultName, autoResponse.responseID, resultValues, ierror, context)) return false;

        // Modify repeats the ID, segment and rights checks on the new response before applying the
        // rest of the details.
        return AutoresponsesModify(block, autoResponse.responseID, details, ierror, context);
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    static string nameAutoresponsesModify = "Action.ActionSteps.AdminAutoresponses.AutoresponsesModify";
    /// <summary>
    /// Both the requested segment and the response's current segment must be modifiable by the
    /// agent, so a response cannot be moved into or out of a segment the agent cannot access.
    /// </summary>
    public bool AutoresponsesModify(
      Block block, string responseID, AutoResponses.AutoResponsesGetByIDResult details,
      IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameAutoresponsesModify, "Modify");

      try
      {
        Contact                      callingAgent     = block.GetLocal<Contact                 >("callingAgent"         );
        AccessRights.Right.List      accessRights     = block.MakeValue<AccessRights.Right.List>("accessRights"         );
        Sample.StringSet             accessSegmentIDs = block.MakeValue<Sample.StringSet       >("accessibleSegmentIDs" );

        AutoResponse response = null;
        // The resolved response is needed here because the rename, list-name callbacks and content
        // update below all act on it.
        if (!AutoResponses.ValidateAutoResponseID(responseID, false, ref response, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        Segment segment = null;
        // LookForSegment gives null for an unknown segment ID, which is turned into a user error
        // that shows the ID.
        if (!context.tenant.segments.LookForSegment(details.segmentID, ref segment, ierror, context)) return false;
        if (null == segment) return ierror.UserError(context, "Invalid or missing segment ID: {0}", details.segmentID);
        // Example: an agent who may modify segment B but not segment A, and who asks to move a
        // response from A to B, passes this check but fails the next one.
        if (!AdminSegments.SegmentCanModify(callingAgent, accessRights, details.segmentID, accessSegmentIDs, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;
        if (!AdminSegments.SegmentCanModify(callingAgent, accessRights, response.segmentID, accessSegmentIDs, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        // The name was trimmed in Execute, so whitespace-only names also end up here.
        if (details.name == "") return ierror.UserError(context, "Auto response name can not be blank.");

        // List-name changes are first validated as a whole and only committed after the rename, so
        // invalid list input leaves the response unchanged.
        ModifyIDList.AddItem fAdd = (string value) => { return response.AddListName(value, ierror, context); };
        ModifyIDList.RemoveItem fRemove = (string value) => { return response.RemoveListName(value, ierror, context); };
        // The helper compares the response's current list names with the requested ones and
        // applies the difference through the add and remove callbacks.
        ModifyIDList.Helper modifyIDHelper = new ModifyIDList.Helper("response list name", response.listNames, null, fAdd, fRemove);
        if (!modifyIDHelper.Validate(details.listNames, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        // Uniqueness is checked only when the name changes, and the response's own ID is excluded
        // so it does not conflict with itself.
        if (response.name.CompareTo(details.name) != 0)
        {
          if (!AutoResponses.ValidateUniqueName(response.segmentID, details.name, response.responseID, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;

          // Rename runs only when the name differs under CompareTo, so a change in letter case
          // alone still counts as a rename.
          if (!response.Rename(details.name, ierror, context)) return false;
        }
          
        if (!modifyIDHelper.Commit(ierror, context)) return false;

        // Content is applied last, after any rename and list-name changes have succeeded; the body
        // passed here already has the normalized line endings.
        if (!response.Modify(details.description, details.subject, details.bodyHtml, details.noReply, ierror, context)) return false;

        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    static string nameAutoresponsesDelete = "Action.ActionSteps.AdminAutoresponses.AutoresponsesDelete";
    /// <summary>
    /// Clears every reference from topics, segment defaults and websites before deleting the
    /// response; alert references are not cleared and instead block the delete.
    /// </summary>
    public bool AutoresponsesDelete(
      Block block, string responseID,
      IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameAutoresponsesDelete, "Delete");

      try
      {
        AccessRights.Right.List  accessRights     = block.MakeValue<AccessRights.Right.List>("accessRights"         );

        // Delete checks the segments admin tab right first, and then the rights on the response's
        // own segment, unlike add and modify, which check only the segment rights.
        if (!AutoresponseCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        AutoResponse response = null;
        if (!context.tenant.autoResponses.LookForAutoResponse(responseID, ref response, ierror, context)) return false;
        // An unknown ID is a user error that shows the ID that was given.
        if (null == response) return ierror.UserError(context, "Invalid response ID '{0}' specified.", responseID);
        if (!AdminSegments.SegmentCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, response.segmentID, block.MakeValue<Sample.StringSet>("accessibleSegmentIDs"), ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        AutoResponses.AutoResponsesDeleteEffectResult effects = new AutoResponses.AutoResponsesDeleteEffectResult();
        // The effects result collects every alert, topic, segment and website that still refers to
        // the response.
        if (!effects.For(response, ierror, context)) return false;

        // The alert check comes before any clearing, so a blocked delete leaves topics, segments
        // and websites unchanged.
        if (effects.alerts.Count > 0) return ierror.UserError(context, "All alerts using the auto response must be manually changed.");
        foreach (Topics.TopicsList item in effects.topics)
        {
          Topic topic = null;
          if (!context.tenant.topics.LoadTopic(item.topicID, ref topic, ierror, context)) return false;

          // A topic can reference the response as its auto response, its agent notification, or
          // both; each match is cleared with its own Modify call, keeping all other fields.
          if (CompareID.SameID(topic.autoResponseID, responseID)) if (!topic.Modify(topic.name, null, false, topic.agentNotifyID, topic.neverAgentNotify, topic.aaqFilterID, topic.isDeleted, topic.isPublic, topic.serviceLevelID, ierror, context)) return false;
          if (CompareID.SameID(topic.agentNotifyID  , responseID)) if (!topic.Modify(topic.name, topic.autoResponseID, topic.neverAutoResponse, null, false, topic.aaqFilterID, topic.isDeleted, topic.isPublic, topic.serviceLevelID, ierror, context)) return false;
        }
        foreach (Segments.SegmentsList item in effects.segments)
        {
          Segment segment = null;
          if (!context.tenant.segments.LoadSegment(item.segmentID, ref segment, ierror, context)) return false;
          // Each of the four segment defaults is cleared separately, so one segment may be updated
          // up to four times.
          if (CompareID.SameID(segment.defaultResponseIDAcknowledgment     , responseID)) if (!segment.SetDefaultAcknowledge(null, ierror, context)) return false;
          if (CompareID.SameID(segment.defaultResponseIDAgentNotify        , responseID)) if (!segment.SetDefaultAgentNotify(null, ierror, context)) return false;
          if (CompareID.SameID(segment.defaultResponseIDArticleNotify      , responseID)) if (!segment.SetDefaultArticleNotify(null, ierror, context)) return false;
          if (CompareID.SameID(segment.defaultResponseIDContactCreation    , responseID)) if (!segment.SetDefaultContactCreation(null, ierror, context)) return false;
        }
        foreach (Websites.WebsitesList item in effects.websites)
        {
          Website website = null;
          if (!context.tenant.websites.LoadWebsite(item.websiteID, ref website, ierror, context)) return false;
          // Every listed website is rewritten with null in that parameter position while all of
          // its other settings are kept.
          if (!website.ModifyWebsite(website.name, website.style, website.alsoUseDefaultCSS, website.resetMailboxID, null, website.rootUrl, website.spamPolicyUrl, website.placeholders, ierror, context)) return false;
        }
        // The response is deleted only after every listed topic, segment and website reference has
        // been cleared.
        if (!context.tenant.autoResponses.Delete(responseID, ierror, context)) return false;
        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }
  }
}
