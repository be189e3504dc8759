/*
 * Defines an action step that lets a workflow create, change or delete a mass mailing criteria. It
 * has the same shape as the departments step: four configured field references that a nested
 * wrapper copies and trims, Encode and Decode between $step(AdminMassCriterias)$ and $endstep$,
 * and Execute resolving the ID, a details object and the mode before dispatching to
 * MassCriteriasAdd, MassCriteriasModify or MassCriteriasDelete. MassCriteriaCanModify gates all
 * three on the mailings-tab right. Adding creates a criteria from its name only and then runs the
 * modify path, which sets segments, description and search fields.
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
// MassCriteriaCanModify
// Execute
// MassCriteriasAdd
// MassCriteriasModify
// MassCriteriasDelete
// ============================================================================

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class AdminMassCriterias : Base, Action.IActionStep
  {
    #region members
    public static AdminMassCriterias.ActionsActionAdminMassCriterias wrapperType = null;
    /// <summary>
    /// These four strings hold configured field references, not resolved values; Execute resolves
    /// them per run, and resultName names the results entry that receives a new criteria's ID.
    /// </summary>
    public string mode;
    public string masscriteriaIDField;
    public string detailsField;
    public string resultName;
    /// <summary>
    /// memberName matches the template id adminMassCriterias.html and stepParam matches the
    /// $step(...)$ header Encode writes; keep each aligned with its partner.
    /// </summary>
    public static string memberName = "adminMassCriterias";
    public static string stepParam = "AdminMassCriterias";
    /// <summary>
    /// The ng-model paths repeat the C# field names, including the lowercase masscriteriaIDField,
    /// so a field rename needs the template changed too.
    /// </summary>
    public static string ngActionStepPartial =
        @"
  <script type=""text/ng-template"" id=""adminMassCriterias.html"">
    <div class=""row formstep box-bg-white action-step-admin-masslists"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Mass Mailing Critiera</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Mass Mailing Criteria ID'""><input iservice-id=""masscriteriaID"" type=""text"" value="""" class=""form-control"" ng-model=""step.masscriteriaIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// Editable copy of the step's settings: Wrap fills it from an existing step and Validate
    /// returns a trimmed new step through createdStep.
    /// </summary>
    public class ActionsActionAdminMassCriterias
    {
      public string mode;
      public string masscriteriaIDField;
      public string detailsField;
      public string resultName;

      //---------------------------------------------------------------------------
      public bool Wrap(AdminMassCriterias step, IError ierror, Context context)
      {
        this.mode = step.mode;
        this.masscriteriaIDField = step.masscriteriaIDField;
        this.detailsField = step.detailsField;
        this.resultName = step.resultName;
        return true;
      }

      //---------------------------------------------------------------------------
      private static string nameValidate = "AdminMassCriterias.ActionsActionAdminMassCriterias.Validate";
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          // Trimming means stray spaces from the editor never reach the resolve calls in Execute.
          this.mode = String.NotNull(this.mode).Trim();
          this.masscriteriaIDField = String.NotNull(this.masscriteriaIDField).Trim();
          this.detailsField = String.NotNull(this.detailsField).Trim();
          this.resultName = String.NotNull(this.resultName).Trim();

          AdminMassCriterias step = new AdminMassCriterias();
          step.mode = this.mode;
          step.masscriteriaIDField = this.masscriteriaIDField;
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
    private static string nameEncode = "AdminMassCriterias.Encode";
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // The header must match stepParam and the parameter names must match those Decode compares
        // against, or the settings are lost on a round trip.
        encoded.AppendLine("$step(AdminMassCriterias)$");
        AdminMassCriterias.EncodeParameter(encoded, "mode", mode);
        AdminMassCriterias.EncodeParameter(encoded, "masscriteriaIDField", masscriteriaIDField);
        AdminMassCriterias.EncodeParameter(encoded, "detailsField", detailsField);
        AdminMassCriterias.EncodeParameter(encoded, "resultName", resultName);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region Decode
    private static string nameDecode = "AdminMassCriterias.Decode";
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> names = new List<string>();
        List<string> values = new List<string>();
        // The shared Decode fills parallel lists, so values[i] belongs to names[i]; unknown names
        // are skipped below and absent ones leave their field unchanged.
        AdminMassCriterias.Decode(encoded, names, values);
        int i, l;
        for (i = 0, l = names.Count; i < l; ++i)
        {
          string name = names[i];
          string value = values[i];
          if (Compare.Comp(name, "mode")) this.mode = value;
          else if (Compare.Comp(name, "masscriteriaIDField")) this.masscriteriaIDField = value;
          else if (Compare.Comp(name, "detailsField")) this.detailsField = value;
          else if (Compare.Comp(name, "resultName")) this.resultName = value;
        }
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region MassCriteriaCanModify
    private static string nameMassCriteriaCanModify = "AdminMassCriterias.MassCriteriaCanModify";
    /// <summary>
    /// Passes only with a calling agent that has agentInfo and holds the tenant's mailings-tab
    /// right; otherwise records an access-denied user error. The add, modify and delete paths each
    /// call it first.
    /// </summary>
    public static bool MassCriteriaCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassCriteriaCanModify);
      try
      {
        // verify agent has needed right
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminMailings.right))
          return ierror.UserError(context, "Access denied (Tab.Admin.Mailings).");

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region Execute
    private static string nameExecute = "AdminMassCriterias.Execute";
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Mass Mailing Criteria Admin");
      try
      {
        //build the result and input name tables
        if (ierror.HaveUserError())
          return true;
        // The results table here is the same one MassCriteriasAdd later writes to through
        // SaveResult.
        Sample.StringTable<string> resultNames = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputNames = block.MakeValue<Sample.StringTable<string>>("inputs");
        string masscriteriaID = null;

        // Resolution order is ID, details, mode; any failure returns false at once, even for new,
        // which does not use the resolved ID.
        if (!Forms.FormInputFinalize(masscriteriaIDField, inputNames, resultNames, ref masscriteriaID, ierror, context))
          return false;

        MassMailingCriteria.MassMailingCriteriaGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj(detailsField, inputNames, resultNames, ref details, ierror, context))
          return false;

        // server side validation, below (in Admin functions)
        details = Sample.Pointer.KeepNotNull(details);
        // The resolved ID is copied into details; for new this stays the configured value, not the
        // ID of the criteria created later, which the add path passes separately.
        details.criteriaID = masscriteriaID;
        details.name = String.NotNull(details.name).Trim();
        details.description = String.NotNull(details.description).Trim();
        details.segmentIDs = String.NotNull(details.segmentIDs);

        // Example: a mode of modify sends masscriteriaID and details to MassCriteriasModify;
        // delete uses only the ID; any other value, empty included, ends as a user error below.
        string inputMode = null; // should be new, modify, or delete
        if (!Forms.FormInputFinalize(this.mode, inputNames, resultNames, ref inputMode, ierror, context))
          return false;

        // if new
        if (Compare.Comp(inputMode, "new"))
          return MassCriteriasAdd(block, details, ierror, context);

        // if modify
        if (Compare.Comp(inputMode, "modify"))
          return MassCriteriasModify(block, masscriteriaID, details, ierror, context);

        // if delete
        if (Compare.Comp(inputMode, "delete"))
          return MassCriteriasDelete(block, masscriteriaID, ierror, context);

        return ierror.UserError(context, "Invalid mode for mass mailing list admin.");

      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region MassCriteriasAdd
    private static string nameMassCriteriasAdd = "AdminMassCriterias.MassCriteriasAdd";
    /// <summary>
    /// Checks the right, requires a non-blank name, validates the requested segments, creates the
    /// criteria from the name alone, records its ID under resultName, then runs MassCriteriasModify
    /// on the new ID.
    /// </summary>
    public bool MassCriteriasAdd(FormMaker.Block block, MassMailingCriteria.MassMailingCriteriaGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassCriteriasAdd, "New");
      try
      {
        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        if (!AdminMassCriterias.MassCriteriaCanModify(callingAgent, accessRights, ierror, context))
          return false;
        // A user error already recorded stops the work but returns true; the caller finds it in
        // ierror.
        if (ierror.HaveUserError())
          return true;

        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "Criteria name can not be blank.");

        // The segments are checked as modify checks them before the criteria is created, so that
        // a criteria modify refuses is not left behind without segments.
        if (!context.tenant.segments.ValidateSegmentIDs(details.segmentIDs, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // Reached only after all validation has passed, immediately before CreateCriteria works on
        // the same massMailing collection.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.massMailing))
          return false;

        MassMailingCriteria criteria = null;
        // Creation takes only the name; description, fields and segments are set by the modify
        // call that follows.
        if (!context.tenant.massMailing.CreateCriteria(details.name, ref criteria, ierror, context))
          return false;

        // save result if wanted, above
        if (!SaveResult(this.resultName, criteria.criteriaID, results, ierror, context))
          return false;

        // created, now the act of creation does not set any details, complete initial modification, with new ID 
        return MassCriteriasModify(block, criteria.criteriaID, details, ierror, context);
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region MassCriteriasModify
    private static string nameMassCriteriasModify = "AdminMassCriterias.MassCriteriasModify";
    /// <summary>
    /// Requires the right and an existing criteria, checks the name, the segment list and the
    /// search fields, then commits the segment changes before writing name, description and fields.
    /// </summary>
    public bool MassCriteriasModify(FormMaker.Block block, string masscriteriaID, MassMailingCriteria.MassMailingCriteriaGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassCriteriasModify, "Modify");
      try
      {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        // The caller's grantable segments; here they feed only the SearchParam used to check the
        // search fields.
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        if (!AdminMassCriterias.MassCriteriaCanModify(callingAgent, accessRights, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // get the mass criteria
        MassMailingCriteria masscriteria = null;
        // A false return is a lookup failure; an ID that finds nothing comes back as null and is
        // turned into a user error next.
        if (!context.tenant.massMailing.LookForMassCriteria(masscriteriaID, ref masscriteria, ierror, context))
          return false;
        if (masscriteria == null)
          return ierror.UserError(context, "Invalid mass mailing list ID specified: {0}", masscriteriaID);

        // perform server validation (client validation has already happened)
        // rules
        // - cannot be blank
        if (CompareID.EmptyID(details.name))
          return ierror.UserError(context, "Criteria name must not be blank.");

        // handle added/removed segments
        ModifyIDList.IsValidID isValid = delegate (string ID, ref bool valid)
        {
          // Separates a failed lookup, which returns false, from an unknown segment, which sets
          // valid to false and still returns true.
          Segment segment = null;
          if (!context.tenant.segments.LookForSegment(ID, ref segment, ierror, context))
            return false;
          valid = segment != null;
          return true;
        };
        // The closures capture masscriteria, ierror and context, so whenever the helper calls them
        // they act on the criteria found above.
        ModifyIDList.AddItem add = delegate (string ID) { return masscriteria.AddSegment(ID, ierror, context); };
        ModifyIDList.RemoveItem remove = delegate (string ID) { return masscriteria.RemoveSegment(ID, ierror, context); };
        ModifyIDList.Helper helper = new ModifyIDList.Helper("segment ID", masscriteria.segmentIDs, isValid, add, remove);
        if (!helper.Validate(details.segmentIDs, ierror, context))
          return false;
        // The at-least-one-segment rule just below is checked on the requested list after the
        // helper has validated it, so an empty request is refused before anything is committed.
        if (ierror.HaveUserError())
          return true;

        // server validate, explain the error well (user errors can include html like b, or br, and should)
        if (details.segmentIDs.Count < 1)
          return ierror.UserError(context, "Must include at least one segment.");

        // validate the search fields
        ContactSearch.SearchParam searchParam = new ContactSearch.SearchParam(callingAgent, accessibleSegmentIDs);
        // The fields are converted against a SearchParam built from the caller and the caller's
        // accessible segments; a failure or user error here stops before any write.
        if (!Search.ConvertSearchParameter(details.fields, searchParam, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // save
        if (!helper.Commit(ierror, context))
          return false;

        // Segments are committed before name, description and fields, the opposite order from the
        // departments step, so if this call fails the segment changes are already applied.
        if (!masscriteria.Modify(details.name, details.description, details.fields,
          ierror, context))
          return false;

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

    #region MassCriteriasDelete
    private static string nameMassCriteriasDelete = "AdminMassCriterias.MassCriteriasDelete";
    /// <summary>
    /// Needs the same right as add and modify; an unknown ID becomes a user error, and removal goes
    /// through the tenant's massMailing collection rather than a method on the criteria.
    /// </summary>
    public bool MassCriteriasDelete(FormMaker.Block block, string masscriteriaID, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameMassCriteriasDelete, "Delete");
      try
      {
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        if (!AdminMassCriterias.MassCriteriaCanModify(callingAgent, accessRights, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        MassMailingCriteria criteria = null;
        if (!context.tenant.massMailing.LookForMassCriteria(masscriteriaID, ref criteria, ierror, context))
          return false;
        if (criteria == null)
          return ierror.UserError(context, "Invalid mass mailing list ID specified: {0}", masscriteriaID);

        if (!context.tenant.massMailing.DeleteCriteria(criteria, ierror, context))
          return false;

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    #endregion

  } // SolriVan.Shared.iService.Objects.ActionSteps.AdminMassCriterias
} // SolriVan.Shared.iService.Objects.ActionSteps
