/*
 * Runs a form action step that creates, modifies or deletes a filter, chosen by a mode resolved at
 * run time. Encode and Decode convert the step's four field settings to and from the $step$ text
 * form. The nested wrapper class trims those settings and builds a new step from them. Execute
 * resolves a filter ID, a details object and the mode from the block's inputs and results tables,
 * sanitizes the details and dispatches to one of three handlers. FiltersAdd creates the filter,
 * stores its ID under resultName, then hands off to FiltersModify so every other setting passes
 * through the same checks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using SolriVan;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects.ActionSteps {
/// <summary>
/// Each public field holds the name of a form input or result, not the value itself. Execute
/// resolves mode, filterIDField and detailsField through Forms.FormInputFinalize, and resultName
/// names the results entry that receives a new filter's ID.
/// </summary>
public class AdminFilters : Base, Action.IActionStep {
  // Step includes encode/decode functions

  public string mode;
  public string filterIDField;
  public string detailsField;
  public string resultName;

  public static ActionsActionAdminFilters wrapperType;
  /// <summary>
  /// memberName matches the template id adminFilters.html, and stepParam matches the name in the
  /// $step(AdminFilters)$ header that Encode writes.
  /// </summary>
  public static string memberName = "adminFilters";
  public static string stepParam = "AdminFilters";
  /// <summary>
  /// Angular template for editing the step; each input's ng-model binds to the step field of the
  /// same name, so the four text boxes edit mode, filterIDField, detailsField and resultName
  /// directly.
  /// </summary>
  public static string ngActionStepPartial =
@"
  <script type=""text/ng-template"" id=""adminFilters.html"">
    <div class=""row formstep box-bg-white action-step-admin-filters"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Filters</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Filter ID'""><input iservice-id=""filterID"" type=""text"" value="""" class=""form-control"" ng-model=""step.filterIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

  /// <summary>
  /// Each of these is passed by ref to the Context created in the matching method below.
  /// </summary>
  private static string nameEncode;
  private static string nameDecode;
  private static string nameFilterCanModify;
  private static string nameExecute;
  private static string nameFiltersAdd;
  private static string nameFiltersModify;
  private static string nameFiltersDelete;

#region Encode/decode
  public bool Encode(StringBuilder encoded, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameEncode);
    try {
      // The header line and the $endstep$ line bracket the parameters, and the header uses the
      // same name as stepParam.
      encoded.AppendLine("$step(AdminFilters)$");
      // Parameters are written in a fixed order, but Decode matches them by name, so their order
      // does not matter when reading back.
      EncodeParameter(encoded,"mode",mode);
      EncodeParameter(encoded,"filterIDField",filterIDField);
      EncodeParameter(encoded,"detailsField",detailsField);
      EncodeParameter(encoded,"resultName",resultName);
      encoded.AppendLine("$endstep$");
      return true;
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
  public bool Decode(string encoded, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameDecode);
    try {
      List<string> names = new List<string>();
      List<string> values = new List<string>();
      // Fills names and values as parallel lists, so index i of each belongs to the same
      // parameter.
      Decode(encoded,names,values);
      for (int i = 0, count = names.Count; i < count; ++i) {
        string paramName = names[i];
        string paramValue = values[i];
        // Unknown names are skipped and a repeated name overwrites the earlier value; a field
        // absent from the text keeps whatever it held before.
        if (paramName.Comp("mode")) {
          mode = paramValue;
        } else if (paramName.Comp("filterIDField")) {
          filterIDField = paramValue;
        } else if (paramName.Comp("detailsField")) {
          detailsField = paramValue;
        } else if (paramName.Comp("resultName")) {
          resultName = paramValue;
        }
      }
      return true;
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
#endregion

#region Accessors
  public bool FilterCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameFilterCanModify);
    try {
      // Access needs a non-null calling agent that has agentInfo, plus the Tab.Admin.Segments
      // right; a contact without agentInfo is denied even when the rights list holds the right.
      if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminSegments.right)) {
        return ierror.UserError(context,"Access denied (Tab.Admin.Segments).");
      }
      return true;
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
#endregion

#region Execute
  public bool Execute(SolriVan.Shared.iService.Objects.FormMaker.Block block, string descriptionCode, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameExecute,"Filter Admin");
    try {
      // When a user error is already recorded, the step returns true without resolving any input,
      // so that error stays the outcome.
      if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
        return true;
      }
      // Both tables come from the block, and FormInputFinalize reads each field setting against
      // them; this is how values left by earlier steps reach this one.
      Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
      Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
      string filterID = null;
      // filterID may stay null or empty here; only the modify and delete paths use it, and both
      // check it through Filters.ValidateFilterID.
      if (!Forms.FormInputFinalize(filterIDField,inputs,results,ref filterID,ierror,context)) {
        return false;
      }
      Filters.FiltersGetByIDResult details = null;
      // The details arrive as a whole Filters.FiltersGetByIDResult object; the delete path ignores
      // it, but it is still resolved and sanitized first.
      if (!Forms.FormInputFinalizeObj<Filters.FiltersGetByIDResult>(detailsField,inputs,results,ref details,ierror,context)) {
        return false;
      }
      // Input sanitization -
      details = details.NotNull();
      details.segmentID = details.segmentID.NotNull();          // validated later
      details.name = details.name.NotNull().Trim();
      details.description = details.description.NotNull();     // could have leading/trailing spaces
      details.expression = details.expression.NotNull();        // could have leading/trailing spaces
      details.childIDs = details.childIDs.NotNull();
      // Input sanitization - /

      string userMode = null;
      if (!Forms.FormInputFinalize(mode,inputs,results,ref userMode,ierror,context)) {
        return false;
      }
      // Mode is compared against new, modify and delete in turn; any other value, including an
      // empty one, ends in the invalid-mode user error below.
      if (userMode.Comp("new")) {
        return FiltersAdd(block,details,ierror,context);
      } else if (userMode.Comp("modify")) {
        return FiltersModify(block,filterID,details,ierror,context);
      } else if (userMode.Comp("delete")) {
        return FiltersDelete(block,filterID,ierror,context);
      }
      return ierror.UserError(context,"Invalid mode for filter admin.");
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
  /// <summary>
  /// Creation sets only the name, the group flag and the segment. The rest of details is applied by
  /// the FiltersModify call at the end, which repeats the rights check and skips its rename branch
  /// because the new filter already carries details.name.
  /// </summary>
  public bool FiltersAdd(SolriVan.Shared.iService.Objects.FormMaker.Block block, Filters.FiltersGetByIDResult details, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameFiltersAdd,"New");
    try {
      Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
      Contact callingAgent = block.GetLocal<Contact>("callingAgent");
      AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
      Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
      // Rights checks
      if (!FilterCanModify(callingAgent,accessRights,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
        return true;
      }
      // Check/initialize segmentID
      if (!Segments.ValidateSegmentID(details.segmentID,false,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
        return true;
      }
      // Segment access is checked only after ValidateSegmentID, so an unknown segment ID is
      // reported as invalid rather than as access denied.
      if (!accessibleSegmentIDs.Has(details.segmentID)) {
        return ierror.UserError(context,"Access denied to segment.");
      }
      if (details.name.Empty()) {
        return ierror.UserError(context,"Filter name can not be blank.");
      }
      // The name must be unique within the target segment, and this is checked before anything is
      // created.
      if (!Filters.ValidateUniqueName(details.segmentID,details.name,null,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
        return true;
      }
      SolriVan.Shared.iService.Objects.Filter filter = null;
      if (!context.tenant.filters.CreateFilter(details.name,details.isGroup,details.segmentID,ref filter,ierror,context)) {
        return false;
      }
      // A null filter with no error from CreateFilter ends the step as success without saving a
      // result.
      if (filter == null || ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
        return true;
      }
      // The new ID is stored under resultName before the details are applied, so it is already in
      // results even if the following modify fails.
      if (!SaveResult(resultName,filter.filterID,results,ierror,context)) {
        return false;
      }
      return FiltersModify(block,filter.filterID,details,ierror,context);
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
  /// <summary>
  /// Applies details to an existing filter. Rights, filter ID and segment access are checked first,
  /// then an optional rename. After that it takes either the group path, which sets children, or
  /// the plain path, which sets the expression and action.
  /// </summary>
  public bool FiltersModify(SolriVan.Shared.iService.Objects.FormMaker.Block block, string filterID, Filters.FiltersGetByIDResult details, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameFiltersModify,"Modify");
    try {
      Contact callingAgent = block.GetLocal<Contact>("callingAgent");
      AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
      Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
      // Rights checks
      if (!FilterCanModify(callingAgent,accessRights,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
        return true;
      }
      // Get/check filterID
      SolriVan.Shared.iService.Objects.Filter filter = null;
      if (!Filters.ValidateFilterID(filterID,false,ref filter,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
        return true;
      }
      // Check segmentID (pre-validated)
      if (!accessibleSegmentIDs.Has(filter.segmentID)) {
        return ierror.UserError(context,"Access denied to segment.");
      }
      if (details.name.Empty()) {
        return ierror.UserError(context,"Filter name can not be blank.");
      }
      // Rename
      if (!filter.name.Comp(details.name)) {
        if (!Filters.ValidateUniqueName(filter.segmentID,details.name,null,ierror,context)) {
          return false;
        }
        if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
          return true;
        }
        if (!filter.Rename(details.name,ierror,context)) {
          return false;
        }
      }
      // The stored isGroup flag picks the path; details.isGroup is used only when creating.
      if (filter.isGroup) {
        // Group
        List<string> validChildIDs = new List<string>();
        // Each child ID is resolved and rejected if it is unknown, repeats an accepted filter, or
        // would form a cycle. For example, with group A containing B, editing B to add A fails
        // because A.Contains(B) is true.
        foreach (string childID in details.childIDs) {
          SolriVan.Shared.iService.Objects.Filter childFilter = null;
          if (!context.tenant.filters.LookForFilter(childID,ref childFilter,ierror,context)) {
            return false;
          }
          if (childFilter == null) {
            return ierror.UserError(context,"Specified child filter ID '{0}' is invalid.",childID);
          }
          // Duplicates are found by the resolved filterID, so two entries that look up the same
          // filter count as a repeat.
          if (validChildIDs.Contains(childFilter.filterID)) {
            return ierror.UserError(context,"Child filter '{0}' was specified more than once.",childFilter.name);
          }
          bool contains = false;
          if (!childFilter.Contains(filter,ref contains,ierror,context)) {
            return false;
          }
          // ReferenceEquals catches a filter listed as its own child; contains catches any deeper
          // path back to it.
          if (ReferenceEquals(childFilter,filter) || contains) {
            return ierror.UserError(context,"Can not directly or indirectly add a filter as it's own child.");
          }
          validChildIDs.Add(childFilter.filterID);
        }
        // For groups the expression is null and every match flag is false, with only
        // runAllChildren taken from details. SetChildren then receives the validated IDs in the
        // order given.
        if (!filter.Modify(details.description,null,false,false,false,false,false,false,details.runAllChildren,ierror,context)) {
          return false;
        }
        if (!filter.SetChildren(validChildIDs,ierror,context)) {
          return false;
        }
      } else {
        // Non group
        try {
          // Constructing a Regex only tests that the expression parses; an invalid pattern throws
          // ArgumentException, which is reported as a user error with its message before anything
          // is written.
          Regex validate = new Regex(details.expression);
        }
        catch (ArgumentException e) {
          return ierror.UserError(context,"Invalid filter expression: {0}",e.Message);
        }
        // The helper is validated before filter.Modify, so an invalid action leaves the filter
        // unchanged; the action itself is written afterwards through filter.ModifyAction.
        Action.ModifyHelper actionHelper = new Action.ModifyHelper(details.action,new Action.ModifyHelper.SetActionFunc(filter.ModifyAction));
        if (!actionHelper.Validate(ierror,context)) {
          return false;
        }
        if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
          return true;
        }
        if (!filter.Modify(details.description,details.expression,details.matchSubject,details.matchBody,details.matchTo,details.matchFrom,details.matchContactProperty,details.matchAttachments,false,ierror,context)) {
          return false;
        }
        if (!actionHelper.Modify(ierror,context)) {
          return false;
        }
      }
      return true;
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
  /// <summary>
  /// Requires the same right and segment access as modify before tenant.filters.Delete removes the
  /// filter.
  /// </summary>
  public bool FiltersDelete(SolriVan.Shared.iService.Objects.FormMaker.Block block, string filterID, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameFiltersDelete,"Delete");
    try {
      Tenant tenant = block.GetLocal<Tenant>("tenant");
      AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
      Contact callingAgent = block.GetLocal<Contact>("callingAgent");
      Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
      if (!FilterCanModify(callingAgent,accessRights,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
        return true;
      }
      SolriVan.Shared.iService.Objects.Filter filter = null;
      if (!Filters.ValidateFilterID(filterID,false,ref filter,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space up front for any UserErrorEx
        return true;
      }
      // Check segmentID (pre-validated)
      if (!accessibleSegmentIDs.Has(filter.segmentID)) {
        return ierror.UserError(context,"Access denied to segment.");
      }
      if (!tenant.filters.Delete(filterID,ierror,context)) {
        return false;
      }
      return true;
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
#endregion

#region Validate
  /// <summary>
  /// Editor-side copy of the step settings: Wrap copies a step's four fields in, and Validate
  /// normalizes them and builds a fresh AdminFilters as the created step.
  /// </summary>
  public class ActionsActionAdminFilters {
    public string mode;
    public string filterIDField;
    public string detailsField;
    public string resultName;

    public bool Wrap(AdminFilters step, IError ierror, Context context) {
      mode = step.mode;
      filterIDField = step.filterIDField;
      detailsField = step.detailsField;
      resultName = step.resultName;
      return true;
    }
    private static string nameValidate;
    public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller) {
      Context context = new Context(caller,ref nameValidate);
      try {
        // Null becomes empty and spaces are trimmed, so a setting of ' modify ' is stored as
        // 'modify'.
        mode = mode.NotNull().Trim();
        filterIDField = filterIDField.NotNull().Trim();
        detailsField = detailsField.NotNull().Trim();
        resultName = resultName.NotNull().Trim();
        AdminFilters step = new AdminFilters();
        step.mode = mode;
        step.filterIDField = filterIDField;
        step.detailsField = detailsField;
        step.resultName = resultName;
        createdStep = step;
        return true;
      }
      catch (Exception e) {
        return ierror.ExceptionError(context,e);
      }
    }
  }
#endregion
}
}
