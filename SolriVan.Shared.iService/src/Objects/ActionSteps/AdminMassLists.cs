/*
 * Lets an action step create, modify or delete a tenant's mass mailing list. Encode and Decode
 * turn the step's four string parameters into a "$step(AdminMassLists)$" text block and back. The
 * nested wrapper copies those parameters out for editing, and its Validate trims them into a fresh
 * step. At run time Execute resolves the list ID, the details object and the mode from form inputs
 * or earlier results, then dispatches to add, modify or delete, each of which checks the calling
 * agent's Tab.Admin.Mailings right first. Add creates the list by name and then hands it to
 * modify, which applies segments, name, description and the shown flag.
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
  /// Implements Action.IActionStep, so the activity engine encodes, decodes and executes it, and it
  /// gets EncodeParameter, Decode and SaveResult from Base.
  /// </summary>
  public class AdminMassLists : Base, Action.IActionStep
    {
    // The names "without" any group prefix that this module uses.
    public static string memberName = "adminMassLists";

    /// <summary>
    /// Same text as the step name Encode writes inside the "$step(...)$" header line.
    /// </summary>
    public static string stepParam = "AdminMassLists";

    // The parameters of your action step.
    public string mode;
    /// <summary>
    /// Does not hold the list ID itself: it names the form input or earlier result that Execute
    /// reads the ID from through Forms.FormInputFinalize.
    /// </summary>
    public string masslistIDField;
    /// <summary>
    /// Names the input or result holding the list details; Execute reads it as a
    /// MassMailingListGetByIDResult object.
    /// </summary>
    public string detailsField;
    /// <summary>
    /// Only MassListsAdd uses this, to store the new list's ID; modify and delete store no result.
    /// </summary>
    public string resultName;

    /// <summary>
    /// One static slot per method, shared by all instances and handed by ref to each Context that
    /// method creates.
    /// </summary>
    private static string nameEncode;

    /// <summary>
    /// Writes the header line, one entry per parameter through Base.EncodeParameter, then
    /// "$endstep$". Decode reads the same four names back. Any exception becomes the return value
    /// of ierror.ExceptionError instead of propagating.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameEncode);
      try
        {
        encoded.AppendLine("$step(AdminMassLists)$");

        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "masslistIDField", masslistIDField);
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
    /// Base.Decode splits the block into parallel name and value lists, which are read by the same
    /// index. Names are matched with Compare.Comp. Unknown names are ignored, a name that is absent
    /// leaves its field unchanged, and if a name appears twice the later value wins.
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
          else if (Compare.Comp(parameter, "masslistIDField"))
            masslistIDField = argument;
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
    /// Editable copy of the step's four parameters: Wrap fills it from an existing step, and
    /// Validate turns it back into a new step.
    /// </summary>
    public class ActionsActionAdminMassLists
      {
      public string mode;
      public string masslistIDField;
      public string detailsField;
      public string resultName;

      /// <summary>
      /// Copies the values as they are, with no trimming or checks, and always returns true.
      /// </summary>
      public bool Wrap(AdminMassLists step, IError ierror, Context context)
        {
        mode = step.mode;
        masslistIDField = step.masslistIDField;
        detailsField = step.detailsField;
        resultName = step.resultName;
        return true;
        }

      private static string nameValidate;

      /// <summary>
      /// Replaces null with an empty string and trims each parameter (" Lists " becomes "Lists").
      /// It writes the cleaned values both into this wrapper and into a new AdminMassLists, which
      /// is returned through createdStep.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
        {
        Context context = new Context(caller, ref nameValidate);
        try
          {
          mode = SolriVan.String.NotNull(mode).Trim();
          masslistIDField = SolriVan.String.NotNull(masslistIDField).Trim();
          detailsField = SolriVan.String.NotNull(detailsField).Trim();
          resultName = SolriVan.String.NotNull(resultName).Trim();

          AdminMassLists step = new AdminMassLists();
          step.mode = mode;
          step.masslistIDField = masslistIDField;
          step.detailsField = detailsField;
          step.resultName = resultName;
          createdStep = step;

          return true;
          }
        catch (System.Exception e)
          { return ierror.ExceptionError(context, e); }
        }
      }

    public static ActionsActionAdminMassLists wrapperType;

    private static string nameMassListCanModify;

    /// <summary>
    /// Shared by all three modes. Access is denied when there is no calling agent, when the contact
    /// has no agentInfo, or when the rights list lacks the tenant's rightTabAdminMailings right.
    /// The result is whatever ierror.UserError returns, so callers must also check HaveUserError
    /// afterwards.
    /// </summary>
    public static bool MassListCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameMassListCanModify);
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
      // The extra text labels this context; Add, Modify and Delete each create a child context
      // labelled with their own mode.
      Context context = new Context(caller, ref nameExecute, "Mass Mailing List Admin");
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

        // Get the mass mailing list ID.
        string masslistID = null;
        // Resolved for every mode, but "new" ignores it and uses the ID of the list it creates
        // instead.
        if (!Forms.FormInputFinalize(masslistIDField, inputs, results, ref masslistID, ierror, context))
          return false;

        // Get the mass mailing list details.
        MassMailingList.MassMailingListGetByIDResult details = null;
        // Deserializes the details into the typed result object, taken from the input or result
        // named by detailsField.
        if (!Forms.FormInputFinalizeObj<MassMailingList.MassMailingListGetByIDResult>(detailsField, inputs, results, ref details, ierror, context))
          return false;
        details = Pointer.KeepNotNull(details);
        // The ID read from masslistIDField overrides any listID carried inside the details object.
        details.listID = masslistID;

        // Trim the string typed fields.
        details.name = SolriVan.String.NotNull(details.name).Trim();
        // The description is only null-guarded and keeps its spaces. segmentIDs goes through
        // NotNull as well, because MassListsModify reads its Count and validates it.
        details.description = SolriVan.String.NotNull(details.description);
        details.segmentIDs = SolriVan.String.NotNull(details.segmentIDs);

        // Get the "mode" field.
        string mode = null;
        // this.mode names where the mode comes from; the local holds the resolved value. Any value
        // other than new, modify or delete, including an empty one, falls through to the user
        // error below.
        if (!Forms.FormInputFinalize(this.mode, inputs, results, ref mode, ierror, context))
          return false;

        // Call more specific functions for "mode"s of new and modify.
        if (Compare.Comp(mode, "new"))
          return MassListsAdd(block, details, ierror, context);
        else if (Compare.Comp(mode, "modify"))
          return MassListsModify(block, masslistID, details, ierror, context);
        else if (Compare.Comp(mode, "delete"))
          return MassListsDelete(block, masslistID, ierror, context);

        // Invalid form mode.
        return ierror.UserError(context, "Invalid mode for mass mailing list admin.");
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }

    private static string nameMassListsAdd;

    /// <summary>
    /// Order: rights, a non-blank name, the segment IDs, CheckRefresh, CreateList, saving the new
    /// ID as a result, and then the full modify. Every input check happens before CreateList, so a
    /// rejected request creates nothing.
    /// </summary>
    public bool MassListsAdd(Block block, MassMailingList.MassMailingListGetByIDResult details, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameMassListsAdd, "New");
      try
        {
        StringTable<string> results = block.MakeValue<StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        Right.List accessRights = block.MakeValue<Right.List>("accessRights");

        if (!MassListCanModify(callingAgent, accessRights, ierror, context))
          return false;

        // False from a check means a hard failure. True with a recorded user error means stop
        // quietly, so the step returns true without doing the work.
        if (ierror.HaveUserError())
          return true;

        // Execute has already trimmed the name, so a name made only of spaces counts as blank
        // here.
        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "List name can not be blank.");

        // The segments are checked as modify checks them before the list is created, so that a
        // list modify refuses is not left behind without segments.
        if (!context.tenant.segments.ValidateSegmentIDs(details.segmentIDs, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.massMailing))
          return false;

        MassMailingList massmailingObj = null;
        // Only the name is passed at creation; description, shown flag and segments are applied by
        // the MassListsModify call at the end.
        if (!context.tenant.massMailing.CreateList(details.name, ref massmailingObj, ierror, context))
          return false;

        // Save the result if there is a name for it.
        if (!SaveResult(this.resultName, massmailingObj.listID, results, ierror, context))
          return false;

        // Passes the new list's ID, so modify repeats the rights and name checks on it. If modify
        // fails at this point, the list and its saved result already exist.
        return MassListsModify(block, massmailingObj.listID, details, ierror, context);
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }

    private static string nameMassListsModify;

    /// <summary>
    /// Looks up the list, checks the name, updates the segment set through ModifyIDList.Helper, and
    /// only then changes name, description and shown. Add also reaches this method, right after
    /// creating the list.
    /// </summary>
    public bool MassListsModify(Block block, string masslistID, MassMailingList.MassMailingListGetByIDResult details, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameMassListsModify, "Modify");
      try
        {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        Right.List accessRights = block.MakeValue<Right.List>("accessRights");
        StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

        if (!MassListCanModify(callingAgent, accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        MassMailingList massmailingObj = null;
        // A false return is a lookup failure. A true return with a null object means no list has
        // that ID, which is reported as a user error showing the ID.
        if (!context.tenant.massMailing.LookForMassList(masslistID, ref massmailingObj, ierror, context))
          return false;
        if (massmailingObj == null)
          return ierror.UserError(context, "Invalid mass mailing list ID specified: {0}", masslistID);

        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "List name must not be blank.");

        // A segment ID is valid only if the tenant can find that segment. A failed lookup returns
        // false, which is distinct from "not valid".
        ModifyIDList.IsValidID isValidID = delegate (string ID, ref bool valid)
          {
          Segment segment = null;
          if (!context.tenant.segments.LookForSegment(ID, ref segment, ierror, context))
            return false;
          valid = segment != null;
          return true;
          };
        // The add and remove callbacks act directly on this list object.
        ModifyIDList.AddItem addItem = delegate (string ID)
          {
          return massmailingObj.AddSegment(ID, ierror, context);
          };
        ModifyIDList.RemoveItem removeItem = delegate (string ID)
          {
          return massmailingObj.RemoveSegment(ID, ierror, context);
          };
        // The helper is built over the list's current segmentIDs with the three callbacks above.
        // It is validated against the requested IDs and committed only after validation leaves no
        // user error and at least one segment is requested.
        ModifyIDList.Helper msgs = new ModifyIDList.Helper("segment ID", massmailingObj.segmentIDs,
          isValidID, addItem, removeItem);
        if (!msgs.Validate(details.segmentIDs, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;
        // The empty-request check runs before Commit, so a request with no segments changes
        // nothing on the list.
        if (details.segmentIDs.Count < 1)
          return ierror.UserError(context, "Must include at least one segment.");
        if (!msgs.Commit(ierror, context))
          return false;

        // Runs after the segment changes are committed, so a failure here leaves those changes in
        // place.
        if (!massmailingObj.Modify(details.name, details.description, details.shown, ierror, context))
          return false;

        return true;
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }

    private static string nameMassListsDelete;

    /// <summary>
    /// Needs only the rights list, the calling agent and the ID; the details object is not used for
    /// delete.
    /// </summary>
    public bool MassListsDelete(Block block, string masslistID, IError ierror, Context caller)
      {
      Context context = new Context(caller, ref nameMassListsDelete, "Delete");
      try
        {
        Right.List accessRights = block.MakeValue<Right.List>("accessRights");

        if (!MassListCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        MassMailingList massmailingObj = null;
        if (!context.tenant.massMailing.LookForMassList(masslistID, ref massmailingObj, ierror, context))
          return false;
        if (massmailingObj == null)
          return ierror.UserError(context, "Invalid mass mailing list ID specified: {0}", masslistID);

        if (!context.tenant.massMailing.DeleteList(massmailingObj, ierror, context))
          return false;

        return true;
        }
      catch (System.Exception e)
        { return ierror.ExceptionError(context, e); }
      }


    /// <summary>
    /// AngularJS template whose id is memberName plus ".html". Its four inputs bind through
    /// ng-model to step.mode, step.masslistIDField, step.detailsField and step.resultName, the same
    /// fields Encode writes.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminMassLists.html"">
    <div class=""row formstep box-bg-white action-step-admin-masslists"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Mass Mailing List</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Mass Mailing List ID'""><input iservice-id=""masslistID"" type=""text"" value="""" class=""form-control"" ng-model=""step.masslistIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
    }
  }
