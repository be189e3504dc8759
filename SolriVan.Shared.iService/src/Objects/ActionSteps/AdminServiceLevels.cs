/*
 * Creates, modifies or deletes a tenant's service levels as one configurable action step. The
 * nested wrapper carries the step's four settings for editing and builds a fresh step from them.
 * Encode and Decode turn those settings into the `$step(...)$` text form and back. Execute
 * resolves the mode, the service level ID and the details object from the block's inputs and
 * results, then hands off to the add, modify or delete routine. Add creates a level by name and
 * then reuses Modify to apply the rest of the details, and every routine checks access and
 * refreshes tenant caches before looking anything up.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SolriVan;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using static SolriVan.Shared.iService.Objects.Action;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  /// <summary>
  /// The four public string fields are not literal values but references that Execute resolves
  /// through Forms.FormInputFinalize against the block's inputs and earlier results, so the same
  /// step can act on values produced at run time.
  /// </summary>
  public class AdminServiceLevels : Base, IActionStep
  {
    // Wrapper.
    public class ActionsActionAdminServiceLevels
    {
      /// <summary>
      /// Mirrors the step's public fields one-to-one; adding a setting to the step needs a matching
      /// field here and in Wrap and Validate.
      /// </summary>
      public string                             mode;
      public string                             servicelevelIDField;
      public string                             detailsField;
      public string                     resultName;
      static string                             nameValidate = "Action.Actions.Action.AdminServiceLevels.Validate";
      /// <summary>
      /// Copies the step's settings into the wrapper unchanged and cannot fail.
      /// </summary>
      public bool Wrap(AdminServiceLevels step, IError ierror, Context context)
      {
        this.mode                      = step.mode;
        this.servicelevelIDField       = step.servicelevelIDField;
        this.detailsField              = step.detailsField;
        this.resultName        = step.resultName;
        return true;
      }
      /// <summary>
      /// Each setting is passed through String.NotNull and trimmed, then copied into a newly built
      /// step instead of editing the one that was wrapped. createdStep is assigned only after all
      /// four are set, so an exception leaves the caller's reference untouched and is reported
      /// through ierror.
      /// </summary>
      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          this.mode                      = String.NotNull(this.mode).Trim();
          this.servicelevelIDField       = String.NotNull(this.servicelevelIDField).Trim();
          this.detailsField              = String.NotNull(this.detailsField).Trim();
          this.resultName        = String.NotNull(this.resultName).Trim();

          AdminServiceLevels step = new AdminServiceLevels();
          step.mode                      = this.mode;
          step.servicelevelIDField       = this.servicelevelIDField;
          step.detailsField              = this.detailsField;
          step.resultName        = this.resultName;
          createdStep = step;

          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }
    public static ActionsActionAdminServiceLevels wrapperType = null;
    
    public string mode;
    public string servicelevelIDField;
    public string detailsField;

    public string resultName;

    /// <summary>
    /// memberName matches the template id `adminServiceLevels.html` below, and stepParam matches
    /// the tag Encode writes, so both must change together with them.
    /// </summary>
    public static string memberName = "adminServiceLevels";
    public static string stepParam = "AdminServiceLevels";
    static string nameEncode = "Action.ActionSteps.AdminServiceLevels.Encode";
    /// <summary>
    /// Writes the header tag, the four parameters in a fixed order, and the end tag. The parameter
    /// names used here are the ones Decode matches, so a rename must be made in both places.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        encoded.AppendLine("$step(AdminServiceLevels)$");
        EncodeParameter(encoded, "mode",                mode);
        EncodeParameter(encoded, "servicelevelIDField", servicelevelIDField);
        EncodeParameter(encoded, "detailsField",        detailsField);
        EncodeParameter(encoded, "resultName",  resultName);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    static string nameDecode = "Action.ActionSteps.AdminServiceLevels.Decode";
    /// <summary>
    /// The base Decode overload splits the text into parallel name and value lists, and the loop
    /// reads values[i] for every name. Unknown names are skipped, parameters that are absent leave
    /// their field as it was, and a name that repeats ends up with its last value.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        List<string> parameters = new List<string>();
        List<string> values = new List<string>();
        Decode(encoded, parameters, values);
        for(int i = 0, iEnd = parameters.Count; i < iEnd; i++)
        {
          string param = parameters[i];
          string value = values[i];
          if (Compare.Comp(param, "mode")) { mode = value; continue; }
          if (Compare.Comp(param, "servicelevelIDField")) { servicelevelIDField = value; continue; }
          if (Compare.Comp(param, "detailsField")) { detailsField = value; continue; }
          if (Compare.Comp(param, "resultName")) { resultName = value; continue; }
        }

        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    /// <summary>
    /// The ng-model bindings point straight at the public field names (step.mode and so on), so
    /// renaming a field also breaks the editor form.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminServiceLevels.html"">
    <div class=""row formstep box-bg-white action-step-admin-servicelevels"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Service Level</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Service Level ID'""><input iservice-id=""servicelevelID"" type=""text"" value="""" class=""form-control"" ng-model=""step.servicelevelIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    static string nameCanServiceLevel = "Action.ActionSteps.AdminServiceLevels.CanServiceLevel";
    /// <summary>
    /// Access is refused if there is no calling agent, if the agent has no agentInfo, or if the
    /// rights list lacks the tenant's Admin Service Levels tab right. Callers test the return value
    /// and then HaveUserError, so a refusal stops the operation either way.
    /// </summary>
    public static bool CanServiceLevel(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameCanServiceLevel);

      try
      {
        if (null == callingAgent || null == callingAgent.agentInfo || !accessRights.Has(context.tenant.accessRights.rightTabAdminServiceLevels.right)) return ierror.UserError(context, "Access denied (Tab.Admin.ServiceLevels).");
        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    static string nameExecute = "Action.ActionSteps.AdminServiceLevels.Execute";
    /// <summary>
    /// Returns true at once if a user error is already recorded, so a step that failed earlier
    /// never leads to a change here. The mode is resolved last and is matched only against "new",
    /// "modify" and "delete". For example, a mode that resolves to "delete" goes to
    /// ServiceLevelsDelete with the resolved ID, and the details are ignored.
    /// </summary>
    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Service Level Admin");

      try
      {
        if (ierror.HaveUserError()) return true;

        Sample.StringTable<string> resultValues = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs       = block.MakeValue<Sample.StringTable<string>>("inputs" );

        string servicelevelID = null;
        if (!Forms.FormInputFinalize(servicelevelIDField, inputs, resultValues, ref servicelevelID, ierror, context)) return false;

        ServiceLevels.ServiceLevelsGetByIDResult details = null;
        // The details object comes from a form input or earlier result, like the scalar fields,
        // and is then normalized so the routines below can compare it directly.
        if (!Forms.FormInputFinalizeObj<ServiceLevels.ServiceLevelsGetByIDResult>(detailsField, inputs, resultValues, ref details, ierror, context)) return false;
        details                       = String.NotNull(details);
        // Names are trimmed here, so a name given as "  " becomes "" and is later rejected as
        // blank by Add and Modify.
        details.name                  = String.NotNull(details.name     ).Trim();
        // The property IDs use TrimOrNull rather than NotNull because Modify treats a null ID as
        // "no property" and looks up every ID that is not null.
        details.intPropertyID         = String.TrimOrNull(details.intPropertyID);
        details.intPropertyValue      = String.NotNull(details.intPropertyValue).Trim();
        details.contactPropertyID     = String.TrimOrNull(details.contactPropertyID);
        details.contactPropertyValue  = String.NotNull(details.contactPropertyValue).Trim();

        string mode              = null;
        if (!Forms.FormInputFinalize(this.mode, inputs, resultValues, ref mode, ierror, context)) return false;

        if (Compare.Comp(mode, "new")) return ServiceLevelsAdd(block, details, ierror, context);
        if (Compare.Comp(mode, "modify")) return ServiceLevelsModify(block, servicelevelID, details, ierror, context);
        if (Compare.Comp(mode, "delete")) return ServiceLevelsDelete(block, servicelevelID, ierror, context);

        return ierror.UserError(context, "Invalid mode for service level admin.");
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    static string nameServiceLevelsAdd = "Action.ActionSteps.AdminServiceLevels.ServiceLevelsAdd";
    /// <summary>
    /// The level is created with just its name; the ID is saved under resultName and Modify then
    /// applies the property link, value and minutes. The ID is saved before Modify runs, so it is
    /// already recorded if Modify then reports an error.
    /// </summary>
    public bool ServiceLevelsAdd(
      Block block, ServiceLevels.ServiceLevelsGetByIDResult details,
      IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameServiceLevelsAdd, "New");

      try
      {
        Sample.StringTable<string> resultValues = block.MakeValue<Sample.StringTable<string>>("results");

        Contact                  callingAgent     = block.GetLocal<Contact                 >("callingAgent"            );
        AccessRights.Right.List  accessRights     = block.MakeValue<AccessRights.Right.List>("accessRights"            );
        // accessSegmentIDs is fetched but not used in this method.
        Sample.StringSet         accessSegmentIDs = block.MakeValue<Sample.StringSet       >("accessibleSegmentIDs"    );

        if (!CanServiceLevel(callingAgent, accessRights, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        if (details.name == "") return ierror.UserError(context, "Service level name can not be blank.");

        // Refreshing the cached service levels first makes the name index reflect current data
        // before the duplicate-name check.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.serviceLevels)) return false;
        if (null != context.tenant.serviceLevels.serviceLevelsByName[details.name]) return ierror.UserError(context, "Specified name '{0}' is already being used for another service level.", details.name);

        ServiceLevel serviceLevel = null;
        if (!context.tenant.serviceLevels.CreateServiceLevel(details.name, ref serviceLevel, ierror, context)) return false;
        if (!SaveResult(resultName, serviceLevel.serviceLevelID, resultValues, ierror, context)) return false;

        return ServiceLevelsModify(block, serviceLevel.serviceLevelID, details, ierror, context);
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    static string nameServiceLevelsModify = "Action.ActionSteps.AdminServiceLevels.ServiceLevelsModify";
    /// <summary>
    /// Also serves as the second half of ServiceLevelsAdd, so its checks run again for a newly
    /// created level. Optional interaction or contact property IDs are turned into definitions, and
    /// each one is looked up only when supplied.
    /// </summary>
    public bool ServiceLevelsModify(
      Block block, string servicelevelID, ServiceLevels.ServiceLevelsGetByIDResult details,
      IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameServiceLevelsModify, "Modify");

      try
      {
        Contact                      callingAgent     = block.GetLocal<Contact                 >("callingAgent"         );
        AccessRights.Right.List      accessRights     = block.MakeValue<AccessRights.Right.List>("accessRights"         );
        Sample.StringSet             accessSegmentIDs = block.MakeValue<Sample.StringSet       >("accessibleSegmentIDs" );

        if (!CanServiceLevel(callingAgent, accessRights, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        if (details.name == "") return ierror.UserError(context, "Service level name can not be blank.");

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.serviceLevels)) return false;
        ServiceLevel serviceLevel = context.tenant.serviceLevels.serviceLevelsByID.Get(servicelevelID);
        if (null == serviceLevel) return ierror.UserError(context, "Invalid service level ID '{0}' specified.", servicelevelID);

        InteractionPropertyDefinition intPropertyDefinition = null;
        if (null != details.intPropertyID)
        {
          // Each definition cache is refreshed only when its ID is supplied, so a level with no
          // property link skips both refreshes.
          if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionPropertyDefinitions)) return false;
          intPropertyDefinition = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(details.intPropertyID);
          if (null == intPropertyDefinition) return ierror.UserError(context, "Invalid interaction property ID specified: {0}", details.intPropertyID);
        }

        ContactPropertyDefinition contactPropertyDefinition = null;
        if (null != details.contactPropertyID)
        {
          if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) return false;
          contactPropertyDefinition = context.tenant.contactPropertyDefinitions.definitionsByID.Get(details.contactPropertyID);
          if (null == contactPropertyDefinition) return ierror.UserError(context, "Invalid contact property ID specified: {0}", details.contactPropertyID);
        }

        // A service level can be tied to at most one property kind. Supplying valid interaction
        // and contact property IDs together is rejected, while one ID with the other null passes.
        if (null != intPropertyDefinition && null != contactPropertyDefinition) return ierror.UserError(context, "Interaction property and contact property can not both be used.");

        // The name-conflict check runs only when the name differs. A lookup by the new name may
        // still return this same level, which is not treated as a conflict.
        if (CompareID.DiffID(serviceLevel.name, details.name))
        {
          ServiceLevel conflict = context.tenant.serviceLevels.serviceLevelsByName[details.name];
          if (serviceLevel != conflict && null != conflict) return ierror.UserError(context, "Specified name '{0}' is already being used for another service level.", details.name);
        }

        // Every detail is passed in one call, including minutes, which is taken from details
        // without the normalization applied to the text members.
        if (!serviceLevel.Modify(details.name, intPropertyDefinition, details.intPropertyValue, contactPropertyDefinition, details.contactPropertyValue, details.minutes, ierror, context)) return false;
        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    static string nameServiceLevelsDelete = "Action.ActionSteps.AdminServiceLevels.ServiceLevelsDelete";
    /// <summary>
    /// Deletion is refused while any topic or segment still refers to the level; the references are
    /// found through a stored procedure keyed by the level's string ID.
    /// </summary>
    public bool ServiceLevelsDelete(
      Block block, string servicelevelID,
      IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameServiceLevelsDelete, "Delete");

      try
      {
        AccessRights.Right.List  accessRights     = block.MakeValue<AccessRights.Right.List>("accessRights"         );

        if (!CanServiceLevel(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.serviceLevels)) return false;
        ServiceLevel serviceLevel = context.tenant.serviceLevels.serviceLevelsByID.Get(servicelevelID);
        if (null == serviceLevel) return ierror.UserError(context, "Invalid service level ID '{0}' specified.", servicelevelID);

        Sample.StringSet foundSegmentIDs = new Sample.StringSet();
        Sample.StringSet foundTopicIDs = new Sample.StringSet();

        // The procedure returns two result sets, first the topic IDs and then the segment IDs; a
        // missing second set is treated as an internal error.
        using (Invocation iServiceServiceLevelsDeleteEffects = SolriVan.Shared.iService.Database.Procedures.iServiceServiceLevelsDeleteEffects.Invoke(context.connection, CompareID.StringID(serviceLevel), ierror, context))
        {
          // A using statement accepts a null resource, so returning here disposes nothing.
          if (null == iServiceServiceLevelsDeleteEffects) return false;
          while(iServiceServiceLevelsDeleteEffects.Read())
          {
            string topicID = iServiceServiceLevelsDeleteEffects.GetString(0);
            foundTopicIDs.Add(topicID);
          }
          // NextResult moves the reader to the segment set; without it, the second loop would read
          // nothing.
          if (!iServiceServiceLevelsDeleteEffects.NextResult()) return ierror.InternalError(context, "No segment ID result set found.");
          while(iServiceServiceLevelsDeleteEffects.Read())
          {
            string segmentID = iServiceServiceLevelsDeleteEffects.GetString(0);
            foundSegmentIDs.Add(segmentID);
          }
        }

        // For example, one referencing topic and no segments is enough to refuse the delete and
        // keep the level.
        if (foundSegmentIDs.Count > 0 || foundTopicIDs.Count > 0) return ierror.UserError(context, "Can't delete service level because it is still referenced.");
        
        // Runs only after both result sets are fully read and the invocation is disposed at the
        // end of the using block.
        if (!serviceLevel.Delete(ierror, context)) return false;
        return true;
      }
      catch (Exception exception) { return ierror.ExceptionError(context, exception); }
    }
  }
}
