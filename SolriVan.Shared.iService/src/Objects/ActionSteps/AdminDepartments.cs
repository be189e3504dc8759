/*
 * Defines an action step that lets a workflow create, change or delete a department. The step
 * holds four configured field references; the nested wrapper copies them out and, when validating,
 * trims them into a fresh step, while Encode and Decode write and read them as named parameters
 * between $step(AdminDepartments)$ and $endstep$. At run time Execute resolves the department ID,
 * a details object and the mode from the block's inputs and results, then dispatches to
 * DepartmentsAdd, DepartmentsModify or DepartmentsDelete. Each of those checks the calling agent's
 * right through DepartmentCanModify first, and adding finishes by running the modify path on the
 * newly created department.
 */
using System;
using System.Web;
using System.Text;
using System.Net.Mail;
using System.Windows.Forms;
using System.Collections.Generic;

using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;


// STEP
// ==================================
// name
// wrapperType
// members
// Encode
// Decode
// DepartmentCanModify
// Execute
// DepartmentsAdd
// DepartmentsModify
// DepartmentsDelete
// ============================================================================

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class AdminDepartments : Base, Action.IActionStep
  {
    #region members
    public static AdminDepartments.ActionsActionAdminDepartments wrapperType = null;
    /// <summary>
    /// These four strings hold what the step was configured with, not resolved values; Execute
    /// passes each to Forms.FormInputFinalize to get the value for the current run, while
    /// resultName names the results entry that receives a new department's ID.
    /// </summary>
    public string mode;
    public string departmentIDField;
    public string detailsField;
    public string resultName;
    /// <summary>
    /// memberName matches the template id adminDepartments.html and stepParam matches the name
    /// Encode writes into the $step(...)$ header, so keep each aligned with its partner when
    /// renaming.
    /// </summary>
    public static string memberName = "adminDepartments";
    public static string stepParam = "AdminDepartments";
    /// <summary>
    /// Angular template for editing the step; its ng-model paths repeat the C# field names
    /// (step.mode, step.departmentIDField, step.detailsField, step.resultName), so a field rename
    /// needs the template changed too.
    /// </summary>
    public static string ngActionStepPartial =
        @"
  <script type=""text/ng-template"" id=""adminDepartments.html"">
    <div class=""row formstep box-bg-white action-step-admin-departments"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Department</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Department ID'""><input iservice-id=""departmentID"" type=""text"" value="""" class=""form-control"" ng-model=""step.departmentIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// Editable copy of the step's settings: Wrap fills it from an existing step and Validate turns
    /// it back into a new step through createdStep.
    /// </summary>
    public class ActionsActionAdminDepartments
    {
      public string mode;
      public string departmentIDField;
      public string detailsField;
      public string resultName;

      //---------------------------------------------------------------------------
      public bool Wrap(AdminDepartments step, IError ierror, Context context)
      {
        this.mode = step.mode;
        this.departmentIDField = step.departmentIDField;
        this.detailsField = step.detailsField;
        this.resultName = step.resultName;
        return true;
      }

      //---------------------------------------------------------------------------
      private static string nameValidate = "AdminDepartments.ActionsActionAdminDepartments.Validate";
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          // Trimming here means stray spaces typed in the editor never reach the resolve calls in
          // Execute, and the wrapper keeps the trimmed values as well.
          this.mode = String.NotNull(this.mode).Trim();
          this.departmentIDField = String.NotNull(this.departmentIDField).Trim();
          this.detailsField = String.NotNull(this.detailsField).Trim();
          this.resultName = String.NotNull(this.resultName).Trim();

          // A new step object is built rather than the wrapper being handed back, so createdStep
          // is the result the caller receives.
          AdminDepartments step = new AdminDepartments();
          step.mode = this.mode;
          step.departmentIDField = this.departmentIDField;
          step.detailsField = this.detailsField;
          step.resultName = this.resultName;
          createdStep = step;
          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }
    #endregion

    #region Encode
    private static string nameEncode = "AdminDepartments.Encode";
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // The header text must match stepParam and the four parameter names must match the names
        // Decode compares against, or a round trip through Encode and Decode loses the settings.
        encoded.AppendLine("$step(AdminDepartments)$");
        AdminDepartments.EncodeParameter(encoded, "mode", mode);
        AdminDepartments.EncodeParameter(encoded, "departmentIDField", departmentIDField);
        AdminDepartments.EncodeParameter(encoded, "detailsField", detailsField);
        AdminDepartments.EncodeParameter(encoded, "resultName", resultName);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region Decode
    private static string nameDecode = "AdminDepartments.Decode";
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> names = new List<string>();
        List<string> values = new List<string>();
        // The shared Decode splits the text into parallel name and value lists, so values[i]
        // belongs to names[i].
        AdminDepartments.Decode(encoded, names, values);
        int i, l;
        for (i = 0, l = names.Count; i < l; ++i)
        {
          string name = names[i];
          string value = values[i];
          // Names matching none of the four fields are ignored, and a field whose name is absent
          // keeps whatever value it had before Decode was called.
          if (Compare.Comp(name, "mode")) this.mode = value;
          else if (Compare.Comp(name, "departmentIDField")) this.departmentIDField = value;
          else if (Compare.Comp(name, "detailsField")) this.detailsField = value;
          else if (Compare.Comp(name, "resultName")) this.resultName = value;
        }
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region DepartmentCanModify
    private static string nameDepartmentCanModify = "AdminDepartments.DepartmentCanModify";
    /// <summary>
    /// Passes only when there is a calling agent, that agent has agentInfo, and accessRights
    /// contains the tenant's departments-tab right; otherwise it records an access-denied user
    /// error. The add, modify and delete paths each call it first, so choosing a different mode
    /// does not get around it.
    /// </summary>
    public static bool DepartmentCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDepartmentCanModify);
      try
      {
        // verify agent has needed right
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminDepartments.right))
          return ierror.UserError(context, "Access denied (Tab.Admin.Departments).");

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region Execute
    private static string nameExecute = "AdminDepartments.Execute";
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Department Admin");
      try
      {
        //build the result and input name tables
        if (ierror.HaveUserError())
          return true;
        // Both tables come from the block; the results table is the same one DepartmentsAdd later
        // writes to through SaveResult.
        Sample.StringTable<string> resultNames = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputNames = block.MakeValue<Sample.StringTable<string>>("inputs");
        string departmentID = null;

        // Resolution order is ID, details, mode, and a failure in any returns false at once, so a
        // bad ID field stops the step even when the mode turns out to be new, which never uses the
        // ID.
        if (!Forms.FormInputFinalize(this.departmentIDField, inputNames, resultNames, ref departmentID, ierror, context))
          return false;

        Departments.DepartmentsGetByIDResult details = null;
        // FormInputFinalizeObj fills a typed details object rather than a string; its name,
        // segmentIDs and skillIDs drive the add and modify paths.
        if (!Forms.FormInputFinalizeObj(this.detailsField, inputNames, resultNames, ref details, ierror, context))
          return false;

        // server side validation, below (in Admin functions)
        details = Sample.Pointer.KeepNotNull(details);
        // The name is trimmed so a name of only spaces is caught by the blank check later, and
        // both ID lists are normalized before the ModifyIDList helpers read them.
        details.name = String.NotNull(details.name).Trim();
        details.segmentIDs = String.NotNull(details.segmentIDs);
        details.skillIDs = String.NotNull(details.skillIDs);

        // Example: if the mode resolves to delete, departmentID goes to DepartmentsDelete and
        // details is not used; for new, departmentID is not used and the add path works with the
        // ID of the department it creates.
        string inputMode = null; // should be new, modify, or delete
        if (!Forms.FormInputFinalize(this.mode, inputNames, resultNames, ref inputMode, ierror, context))
          return false;

        // if new
        if (Compare.Comp(inputMode, "new"))
          return DepartmentsAdd(block, details, ierror, context);

        // if modify
        if (Compare.Comp(inputMode, "modify"))
          return DepartmentsModify(block, departmentID, details, ierror, context);

        // if delete
        if (Compare.Comp(inputMode, "delete"))
          return DepartmentsDelete(block, departmentID, ierror, context);

        // Any mode other than the three, including an empty one, ends as a user error with nothing
        // changed.
        return ierror.UserError(context, "Invalid mode for departments admin.");

      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region DepartmentsAdd
    private static string nameDepartmentsAdd = "AdminDepartments.DepartmentsAdd";
    /// <summary>
    /// Checks the right, requires a non-blank name that passes the uniqueness check, creates the
    /// department from the name alone, records its ID under resultName, then hands off to
    /// DepartmentsModify to apply the name, skills and segments.
    /// </summary>
    public bool DepartmentsAdd(FormMaker.Block block, Departments.DepartmentsGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDepartmentsAdd, "New");
      try
      {
        // Fetched before creation so SaveResult can publish the new ID for other steps to
        // reference.
        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        if (!AdminDepartments.DepartmentCanModify(callingAgent, accessRights, ierror, context))
          return false;
        // A user error already recorded, here from the access check, stops the work but returns
        // true; the caller learns of it from ierror rather than from a false result.
        if (ierror.HaveUserError())
          return true;

        // perform server validation (client validation has already happened)
        // rules
        // - cannot be blank
        // - cannot conflict with existing
        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "Department name can not be blank.");
        // null is passed for the ID because the department does not exist yet; the modify path
        // passes the department's own ID in this slot.
        if (!Departments.ValidateUniqueName(details.name, null, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        //  Department creation
        Department department = null;
        // Creation takes only the name; skills and segments are applied by the DepartmentsModify
        // call at the end.
        if (!context.tenant.departments.CreateDepartment(details.name, ref department, ierror, context))
          return false;

        // save result if wanted, above
        if (!SaveResult(this.resultName, department.departmentID, results, ierror, context))
          return false;

        // created, now the act of creation does not set any dtails, complete initial modification
        return DepartmentsModify(block, department.departmentID, details, ierror, context);
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region DepartmentsModify
    private static string nameDepartmentsModify = "AdminDepartments.DepartmentsModify";
    /// <summary>
    /// Requires the right and an existing department, validates the name, the skill list and the
    /// segment list, refuses segments outside accessibleSegmentIDs, and only then writes the name,
    /// skills and segments in that order.
    /// </summary>
    public bool DepartmentsModify(FormMaker.Block block, string departmentID, Departments.DepartmentsGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDepartmentsModify, "Modify");
      try
      {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        // The segment IDs the caller may grant; consulted only in the access loop below.
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        if (!AdminDepartments.DepartmentCanModify(callingAgent, accessRights, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // get the department
        Department department = null;
        // A false return is a lookup failure; an ID that finds nothing shows up as a null
        // department, handled next.
        if (!context.tenant.departments.LookForDepartment(departmentID, ref department, ierror, context))
          return false;
        if (department == null)
          return ierror.UserError(context, "Invalid department ID '{0}' specified.", departmentID);

        // perform server validation (client validation has already happened)
        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "Department name can not be blank.");
        // Unlike the add path, the department's own ID is passed to the uniqueness check.
        if (!Departments.ValidateUniqueName(details.name, departmentID, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // handle added/removed skills
        ModifyIDList.IsValidID isValidSkill = delegate (string ID, ref bool valid)
        {
          // The validity callback separates a failed lookup, which returns false, from an unknown
          // skill, which sets valid to false and still returns true.
          Skill skill = null;
          if (!context.tenant.skills.GetSkill(ID, ref skill, ierror, context))
            return false;
          valid = skill != null;
          return true;
        };
        // These closures capture department, ierror and context, so whenever the helper calls them
        // they act on the department looked up above.
        ModifyIDList.AddItem addSkill = delegate (string ID) { return department.AddSkill(ID, ierror, context); };
        ModifyIDList.RemoveItem removeSkill = delegate (string ID) { return department.RemoveSkill(ID, ierror, context); };
        // The helper is given the department's current skillIDs plus the callbacks; Validate
        // checks the requested details.skillIDs before Commit is called further down.
        ModifyIDList.Helper skillHelper = new ModifyIDList.Helper("skill ID", department.skillIDs, isValidSkill, addSkill, removeSkill);
        if (!skillHelper.Validate(details.skillIDs, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // handle added/removed segment IDs
        ModifyIDList.IsValidID isValidSegment = delegate (string ID, ref bool valid)
        {
          Segment segment = null;
          if (!context.tenant.segments.LookForSegment(ID, ref segment, ierror, context))
            return false;
          valid = segment != null;
          return true;
        };
        // Segment changes, unlike skill changes, also pass the calling agent to the department.
        ModifyIDList.AddItem addSegment = delegate (string ID) { return department.AddSegment(callingAgent, ID, ierror, context); };
        ModifyIDList.RemoveItem removeSegment = delegate (string ID) { return department.RemoveSegment(callingAgent, ID, ierror, context); };
        ModifyIDList.Helper segmentHelper = new ModifyIDList.Helper("segment ID", department.segmentIDs, isValidSegment, addSegment, removeSegment);
        if (!segmentHelper.Validate(details.segmentIDs, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // This check runs before the name or either list is written, so a refused segment leaves
        // the department as it was.
        foreach (string segmentID in segmentHelper.addItemIDs.Values)
          if (!accessibleSegmentIDs.Has(segmentID))
            return ierror.UserError(context, "Can not grant access to segment ID: {0}", segmentID);

        // The name is written before the ID lists are committed, so if a commit below fails the
        // new name stays in place.
        if (!department.Modify(details.name, ierror, context))
          return false;

        // save
        if (!skillHelper.Commit(ierror, context))
          return false;

        if (!segmentHelper.Commit(ierror, context))
          return false;

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region DepartmentsDelete
    private static string nameDepartmentsDelete = "AdminDepartments.DepartmentsDelete";
    /// <summary>
    /// Needs the same right as add and modify; an unknown ID becomes a user error, and the
    /// department object performs its own delete.
    /// </summary>
    public bool DepartmentsDelete(FormMaker.Block block, string departmentID, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDepartmentsDelete, "Delete");
      try
      {
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        if (!AdminDepartments.DepartmentCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // get the department
        Department department = null;
        if (!context.tenant.departments.LookForDepartment(departmentID, ref department, ierror, context))
          return false;
        if (department == null)
          return ierror.UserError(context, "Invalid department ID '{0}' specified.", departmentID);

        // delete
        if (!department.Delete(ierror, context))
          return false;

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

  } // SolriVan.Shared.iService.Objects.ActionSteps.AdminDepartments
} // SolriVan.Shared.iService.Objects.ActionSteps
