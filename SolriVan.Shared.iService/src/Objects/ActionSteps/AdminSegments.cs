/*
 * Implements an action step that creates, modifies or checks tenant segments using values resolved
 * at run time, with modes "new", "modify" and "delete". The nested wrapper class carries the four
 * field strings between the Angular template and the step. Its Validate trims them and builds a
 * fresh step, while Encode and Decode move the same four strings to and from the
 * $step(AdminSegments)$ text form. Execute resolves the fields against the block's inputs and
 * results, normalizes the details object, and dispatches on mode. SegmentsAdd ends by calling
 * SegmentsModify on the new segment, and every branch starts with one of the static
 * SegmentCanModify rights checks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps {
  public class AdminSegments : Base, Action.IActionStep {

    /// <summary>
    /// memberName matches the template id "adminSegments.html" below, and stepParam matches the
    /// step name that Encode writes.
    /// </summary>
    public static string memberName = "adminSegments";
    public static string stepParam = "AdminSegments";
    /// <summary>
    /// Each ng-model binds to step.mode, step.segmentIDField, step.detailsField or step.resultName,
    /// which are the wrapper's field names. Renaming either side breaks the link between form and
    /// step.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminSegments.html"">
    <div class=""row formstep box-bg-white action-step-admin-segments"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Segment</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Segment ID'""><input iservice-id=""segmentID"" type=""text"" value="""" class=""form-control"" ng-model=""step.segmentIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    public static ActionsActionAdminSegments wrapperType = null;
    /// <summary>
    /// Plain carrier of the step's four strings for the editor. Wrap fills it from a step, and
    /// Validate turns it back into a new step.
    /// </summary>
    public class ActionsActionAdminSegments {
      public string mode;
      public string segmentIDField;
      public string detailsField;
      public string resultName;
      /// <summary>
      /// Copies the raw values unchanged, with no trimming, and always reports success.
      /// </summary>
      public bool Wrap(AdminSegments step, IError ierror, Context context) {
        mode=step.mode;
        segmentIDField=step.segmentIDField;
        detailsField=step.detailsField;
        resultName=step.resultName;
        return true;
      }

      static private string nameValidate = "AdminSegments.ActionsActionAdminSegments.Validate";
      /// <summary>
      /// Null fields become empty strings before trimming, so " new " is stored as "new" and a
      /// missing mode as "". The trimmed values are written back into the wrapper as well as copied
      /// into the newly created step returned through createdStep.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameValidate);
        try {
          mode = String.NotNull(mode).Trim();
          segmentIDField = String.NotNull(segmentIDField).Trim();
          detailsField = String.NotNull(detailsField).Trim();
          resultName = String.NotNull(resultName).Trim();

          AdminSegments createStep = new AdminSegments();
          createStep.mode=mode;
          createStep.segmentIDField=segmentIDField;
          createStep.detailsField=detailsField;
          createStep.resultName=resultName;
          createdStep = createStep;
          return true;

        } catch (Exception e) {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    /// <summary>
    /// These hold the unresolved field expressions as entered. Execute resolves them through
    /// Forms.FormInputFinalize on each run and never overwrites them.
    /// </summary>
    public string mode;
    public string segmentIDField;
    public string detailsField;
    public string resultName;

    static private string nameEncode = "AdminSegments.Encode";
    /// <summary>
    /// Writes a start marker, one name/value parameter per field and an end marker. Decode matches
    /// parameters by name, so their order here is not significant.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameEncode);
      try {
        encoded.AppendLine("$step(AdminSegments)$");
        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "segmentIDField", segmentIDField);
        EncodeParameter(encoded, "detailsField", detailsField);
        EncodeParameter(encoded, "resultName", resultName);
        encoded.AppendLine("$endstep$");
        return true;

      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameDecode = "AdminSegments.Decode";
    /// <summary>
    /// The base Decode splits the text into parallel name and value lists. Unknown names are
    /// ignored, a repeated name lets its last value win, and an absent name leaves the field as it
    /// was.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameDecode);
      try {
        List<string> parameterNames = new List<string>();
        List<string> parameterValues = new List<string>();
        Decode(encoded, parameterNames, parameterValues);
        for (int i = 0, iSize = parameterNames.Count; i<iSize; ++i) {
          string param = parameterNames[i];
          string value = parameterValues[i];
          if (Compare.Comp(param, "mode")) {
            mode=value;
          } else if (Compare.Comp(param, "segmentIDField")) {
            segmentIDField=value;
          } else if (Compare.Comp(param, "detailsField")) {
            detailsField=value;
          } else if (Compare.Comp(param, "resultName")) {
            resultName=value;
          }
        }
        return true;

      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameSegmentCanModify = "AdminSegments.SegmentCanModify";
    /// <summary>
    /// Fails with a user error when there is no calling agent, the contact has no agentInfo, or the
    /// rights list lacks the tenant's Tab.Admin.Segments right looked up through the context.
    /// </summary>
    static public bool SegmentCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameSegmentCanModify);
      try {
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminSegments.right)) {
          return ierror.UserError(context, "Access denied to administer segments (Tab.Admin.Segments).");
        }
        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameSegmentCanModify2 = "AdminSegments.SegmentCanModify";
    /// <summary>
    /// Adds a per-segment check to the rights check: a non-empty segment ID must be in the caller's
    /// accessible set.
    /// </summary>
    static public bool SegmentCanModify(Contact callingAgent, AccessRights.Right.List accessRights, string segmentID, Sample.StringSet accessibleSegmentIDs, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameSegmentCanModify2);
      try {
        // A false return is an unexpected failure and is passed up unchanged. A refused rights
        // check is recorded as a user error, which the next test catches.
        if (!SegmentCanModify(callingAgent, accessRights, ierror, context)) {
          return false;
        }
        if (ierror.HaveUserError()) {
          return true;
        }
        // An empty segment ID skips the membership check entirely.
        if (CompareID.NotEmpty(segmentID) && !accessibleSegmentIDs.Has(segmentID)) {
          string segName = null;
          // The segment's name is fetched so the message shows a readable name rather than the raw
          // ID.
          if (!context.tenant.segments.GetSegmentName(segmentID, ref segName, ierror, context)) {
            return false;
          }
          return ierror.UserError(context, "Access denied to segment '{0}'.", segName);
        }
        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameExecute = "AdminSegments.Execute";
    /// <summary>
    /// Entry point for the step. It resolves the segment ID, details and mode from the block,
    /// normalizes the details, then routes to the add, modify or delete path.
    /// </summary>
    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameExecute, "Segment Admin");
      try {
        // A user error from an earlier step makes this step a no-op that still reports success.
        if (ierror.HaveUserError()) { return true; }
        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs"); 

        string segmentIDField2 = null;
        // The resolved ID goes into a local, leaving the stored field expression intact so the
        // step can run again with other inputs.
        if (!Forms.FormInputFinalize(this.segmentIDField, inputs, results, ref segmentIDField2, ierror, context)) {
          return false;
        }
        Segments.SegmentsGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj(detailsField, inputs, results, ref details, ierror, context)) {
          return false;
        }
        // The lines below dereference details, so it must be non-null from here on.
        details = Sample.Pointer.KeepNotNull(details);
        details.name = String.NotNull(details.name).Trim();
        // Converting "\r\n" to "\n" first and then every "\n" to "\r\n" gives uniform CRLF
        // endings. For example, "a\nb\r\nc" becomes "a\r\nb\r\nc", and existing CRLFs are not
        // doubled into "\r\r\n".
        details.description = String.NotNull(details.description).Replace("\r\n", "\n").Replace("\n", "\r\n");
        details.parentID = String.NotNull(details.parentID).Trim();
        // Optional IDs go through TrimOrNull, unlike name and parentID, so SegmentsModify's
        // NotEmpty tests can treat a blank value as "none given".
        details.responseIDCreate = String.TrimOrNull(details.responseIDCreate);
        details.responseIDNotify = String.TrimOrNull(details.responseIDNotify);
        details.responseIDAck = String.TrimOrNull(details.responseIDAck);
        details.responseIDArticle = String.TrimOrNull(details.responseIDArticle);
        details.servicelevelID = String.TrimOrNull(details.servicelevelID);
        details.mailboxID = String.TrimOrNull(details.mailboxID);
        string cmode = null;
        if (!Forms.FormInputFinalize(mode, inputs, results, ref cmode, ierror, context)) {
          return false;
        }
        if (Compare.Comp(cmode, "new")) {
          return SegmentsAdd(block, details, ierror, context);
        } else if (Compare.Comp(cmode, "modify")) {
          return SegmentsModify(block, segmentIDField2, details, ierror, context);
        } else if (Compare.Comp(cmode, "delete")) {
          return SegmentsDelete(block, segmentIDField2, ierror, context);
        } else {
          return ierror.UserError(context, "Invalid mode for segments admin.");
        }
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameSegmentsAdd = "AdminSegments.SegmentsAdd";
    /// <summary>
    /// Validates the name and parent, creates the segment, stores its ID under resultName, then
    /// hands off to SegmentsModify to apply the remaining settings.
    /// </summary>
    public bool SegmentsAdd(Block block, Segments.SegmentsGetByIDResult details, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameSegmentsAdd, "New");
      try {

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

        if (!SegmentCanModify(callingAgent, accessRights, ierror, context)) {
          return false;
        }
        if (ierror.HaveUserError()) { return true; }

        if (CompareID.EmptyID(details.name)) {
          return ierror.UserError(context, "Segment name can not be blank.");
        }
        // A null exclusion ID is passed because no segment exists yet whose own name could be
        // excluded from the uniqueness check.
        if (!Segments.ValidateUniqueName(details.name, null, ierror, context)) {
          return false;
        }
        if (ierror.HaveUserError()) { return true; }
        string hiddenSegmentID = null;
        if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context)) {
          return false;
        }
        // An empty parent defaults to the hidden segment, so the new segment sits at top level.
        if (CompareID.EmptyID(details.parentID)) {
          details.parentID = hiddenSegmentID;
        }
        if (!Segments.ValidateSegmentID(details.parentID, false, ierror, context)) {
          return false;
        }
        if (ierror.HaveUserError()) { return true; }
        // The hidden segment is accepted as a parent even when the caller cannot access it. Any
        // other parent must be in the caller's accessible set.
        if (CompareID.DiffID(details.parentID, hiddenSegmentID) && !accessibleSegmentIDs.Has(details.parentID)) {
          return ierror.UserError(context, "Cannot modify specified parent segment: {0}", details.parentID);
        }
        Segment newSegment = null;
        if (!context.tenant.segments.CreateSegment(details.name, details.parentID, details.description,
            details.isStandard, ref newSegment, ierror, context)) {
          return false;
        }
        // Adding the new ID to the shared accessible set lets the SegmentsModify call below pass
        // its membership checks on this segment.
        if (newSegment != null) {
          accessibleSegmentIDs.Add(newSegment.segmentID);
        }
        // Stores the new ID in results under resultName, the name the form's hint says other steps
        // can reference.
        if (!SaveResult(resultName, newSegment.segmentID, results, ierror, context)) {
          return false;
        }

        // CreateSegment takes only name, parent, description and isStandard. The service level,
        // auto-responses and mailbox are applied by this call, which repeats the validation.
        return SegmentsModify(block, newSegment.segmentID, details, ierror, context);

      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameSegmentsModify = "AdminSegments.SegmentsModify";
    /// <summary>
    /// Checks access, validates every input, and only then writes. A rejected input therefore stops
    /// before the segment is changed.
    /// </summary>
    public bool SegmentsModify(Block block, string segmentID, Segments.SegmentsGetByIDResult details, IError ierror, Context caller) {

      Context context = new Context(caller, ref nameSegmentsModify, "Modify");
      try {

        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

        if (!SegmentCanModify(callingAgent, accessRights, segmentID, accessibleSegmentIDs, ierror, context)) {
          return false;
        }
        if (ierror.HaveUserError()) { return true; }

        Segment segment = null;
        if (!context.tenant.segments.LookForSegment(segmentID, ref segment, ierror, context)) {
          return false;
        }
        if (segment == null) {
          return ierror.UserError(context, "Invalid segment ID '{0}' specified.", segmentID);
        }
        // Repeats the access check against the ID of the segment actually found. This also covers
        // an empty segmentID, which SegmentCanModify lets through.
        if (!accessibleSegmentIDs.Has(segment.segmentID)) {
          return ierror.UserError(context, "Access denied to segment.");
        }

        if (CompareID.EmptyID(details.name)) {
          return ierror.UserError(context, "Tenant name can not be blank.");
        }
        // Passing segmentID excludes this segment from the uniqueness test, so keeping its current
        // name is not a clash.
        if (!Segments.ValidateUniqueName(details.name, segmentID, ierror, context)) {
          return false;
        }
        if (ierror.HaveUserError()) { return true; }

        if (CompareID.EmptyID(details.parentID)) { // Default to make it top level, after hidden.
          if (!context.tenant.segments.GetHiddenSegmentID(ref details.parentID, ierror, context)) {
            return false;
          }
        }
        if (!Segments.ValidateSegmentID(details.parentID, false, ierror, context)) {
          return false;
        }
        if (ierror.HaveUserError()) { return true; }
        // The hidden segment and the segment's current parent are allowed even when not in the
        // caller's accessible set.
        string hiddenSegmentID = null;
        string currentParentID = null;
        if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context) ||
            !context.tenant.segments.GetSegmentParentID(segmentID, ref currentParentID, ierror, context)) {
          return false;
        }
        // The new parent must be the hidden segment, the current parent, or a segment in the
        // caller's accessible set. This lets a caller keep a parent it cannot otherwise see.
        if (CompareID.DiffID(details.parentID, hiddenSegmentID) && CompareID.DiffID(details.parentID, currentParentID) && !accessibleSegmentIDs.Has(details.parentID)) {
          return ierror.UserError(context, "Cannot modify specified parent segment: {0}", details.parentID);
        }
        // Walks up the chain from the proposed parent until an empty parent ID is reached. For a
        // tree A > B > C, moving A under C visits C, then B, then A, which matches, so the move is
        // rejected as a cycle.
        string segmentIDIter = details.parentID;
        while (CompareID.NotEmpty(segmentIDIter)) {
          if (CompareID.SameID(segmentIDIter, segmentID)) {
            return ierror.UserError(context, "Can't parent segment to itself or it's children.");
          }
          if (!context.tenant.segments.GetSegmentParentID(segmentIDIter, ref segmentIDIter, ierror, context)) {
            return false;
          }
        }
        if (!AutoResponses.ValidateAutoResponseID(details.responseIDArticle, true, ierror, context)) { return false; }
        if (!AutoResponses.ValidateAutoResponseID(details.responseIDCreate, true, ierror, context)) { return false; }
        if (!AutoResponses.ValidateAutoResponseID(details.responseIDNotify, true, ierror, context)) { return false; }
        if (!AutoResponses.ValidateAutoResponseID(details.responseIDAck, true, ierror, context)) { return false; }
        if (ierror.HaveUserError()) { return true; }

        // The service level is optional, but a non-empty ID must name an existing service level.
        if (CompareID.NotEmpty(details.servicelevelID)) {
          ServiceLevel sl = null;
          if (!context.tenant.serviceLevels.LookForServicelevel(details.servicelevelID, ref sl, ierror, context)) {
            return false;
          }
          if (sl == null) {
            return ierror.UserError(context, "Invalid default service level ID specified: {0}", details.servicelevelID);
          }
        }
        if (CompareID.NotEmpty(details.mailboxID)) {
          Mailbox mb = null;
          if (!context.tenant.mailboxes.LookForMailbox(details.mailboxID, ref mb, ierror, context)) {
            return false;
          }
          // The default mailbox must exist and belong to this same segment.
          if (mb == null || CompareID.DiffID(mb.segmentID, segment.segmentID)) {
            return ierror.UserError(context, "Invalid default mailbox specified: {0}", details.mailboxID);
          }
        }
        
        // Modify writes the core fields before the four auto-response defaults and the mailbox are
        // set. Each call stops the sequence on failure.
        if (!segment.Modify(details.name, details.parentID, details.description, details.isStandard,
            details.servicelevelID, details.queueAllSameContact, ierror, context)) {
          return false;
        }
        if (!segment.SetDefaultAcknowledge(details.responseIDAck, ierror, context) ||
            !segment.SetDefaultAgentNotify(details.responseIDNotify, ierror, context) ||
            !segment.SetDefaultArticleNotify(details.responseIDArticle, ierror, context) ||
            !segment.SetDefaultContactCreation(details.responseIDCreate, ierror, context)) {
          return false;
        }
        if (!segment.SetDefaultMailbox(details.mailboxID, ierror, context)) {
          return false;
        }
        return true;

      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameSegmentsDelete = "AdminSegments.SegmentsDelete";
    /// <summary>
    /// Checks the caller's rights on the segment and that the segment exists, reporting an unknown
    /// ID as a user error.
    /// </summary>
    public bool SegmentsDelete(Block block, string segmentID, IError ierror, Context caller) {

      Context context = new Context(caller, ref nameSegmentsDelete, "Delete");
      try {
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        if (!SegmentCanModify(callingAgent, accessRights, segmentID, accessibleSegmentIDs, ierror, context)) {
          return false;
        }
        if (ierror.HaveUserError()) { return true; }

        Segment segment = null;
        if (!context.tenant.segments.LookForSegment(segmentID, ref segment, ierror, context)) {
          return false;
        }
        if (segment == null) {
          return ierror.UserError(context, "Invalid segment ID '{0}' specified.", segmentID);
        }

        return true;

      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

  }
}
