/*
 * Runs a form action step that creates, modifies or deletes an interaction property definition,
 * chosen by a mode resolved at run time. Encode and Decode convert the four field settings to and
 * from the $step$ text form, and the nested wrapper trims them into a new step. Execute resolves
 * the definition ID, a details object and the mode from the block's inputs and results tables,
 * sanitizes the details and dispatches. InteractionPropertiesAdd creates a bare definition,
 * records its ID under resultName and passes it to InteractionPropertiesModify, which validates
 * purpose, type and description type before renaming and writing. The delete path refuses while
 * certain references remain and updates the others before deleting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects.ActionSteps {
/// <summary>
/// Each public field names a form input or result to resolve, not the value itself; resultName
/// names where a new definition's ID is stored.
/// </summary>
public class AdminInteractionProperties : Base, Action.IActionStep {
  // Step includes encode/decode functions

  public string mode;
  public string definitionIDField;
  public string detailsField;
  public string resultName;

  public static ActionsActionAdminInteractionProperties wrapperType;
  /// <summary>
  /// memberName matches the template id adminInteractionProperties.html, and stepParam matches the
  /// name in the header that Encode writes.
  /// </summary>
  public static string memberName = "adminInteractionProperties";
  public static string stepParam = "AdminInteractionProperties";
  /// <summary>
  /// Template whose inputs bind through ng-model to the step fields of the same names; the
  /// Interaction Property ID box edits definitionIDField.
  /// </summary>
  public static string ngActionStepPartial =
@"
  <script type=""text/ng-template"" id=""adminInteractionProperties.html"">
    <div class=""row formstep box-bg-white action-step-admin-interactionproperties"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Interaction Property</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Interaction Property ID'""><input iservice-id=""definitionID"" type=""text"" value="""" class=""form-control"" ng-model=""step.definitionIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

  /// <summary>
  /// Each is passed by ref to the Context of the matching method below.
  /// </summary>
  private static string nameEncode;
  private static string nameDecode;
  private static string nameCanInteractionProperty;
  private static string nameExecute;
  private static string nameInteractionPropertiesAdd;
  private static string nameInteractionPropertiesModify;
  private static string nameInteractionPropertiesDelete;

#region Encode/decode
  public bool Encode(StringBuilder encoded, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameEncode);
    try {
      // Writes a header, one line per parameter through EncodeParameter, then the end marker.
      encoded.AppendLine("$step(AdminInteractionProperties)$");
      EncodeParameter(encoded,"mode",mode);
      EncodeParameter(encoded,"definitionIDField",definitionIDField);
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
      // names and values come back as parallel lists, read together by index.
      Decode(encoded,names,values);
      for (int i = 0, count = names.Count; i < count; ++i) {
        string paramName = names[i];
        string paramValue = values[i];
        // Matching is by name; unknown names are ignored, a repeated name keeps the last value,
        // and absent names leave their field unchanged.
        if (paramName.Comp("mode")) {
          mode = paramValue;
        } else if (paramName.Comp("definitionIDField")) {
          definitionIDField = paramValue;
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
  /// <summary>
  /// Static, so it needs no step instance. It denies access when there is no calling agent, when
  /// the agent has no agentInfo, or when the Tab.Admin.InteractionProperties right is missing.
  /// </summary>
  public static bool CanInteractionProperty(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameCanInteractionProperty);
    try {
      if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminInteractionProperties.right)) {
        return ierror.UserError(context,"Access denied (Tab.Admin.InteractionProperties).");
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
    Context context = new Context(caller,ref nameExecute,"Interaction Property Admin");
    try {
      if (ierror.HaveUserError()) { // <-- borrow space for any UserErrorEx
        return true;
      }
      // Field settings are resolved against these block tables, which is how values from earlier
      // steps reach this one.
      Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
      Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
      string definitionID = null;
      if (!Forms.FormInputFinalize(definitionIDField,inputs,results,ref definitionID,ierror,context)) {
        return false;
      }
      // details is resolved for every mode, including delete, which does not use it.
      InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetByIDResult details = null;
      if (!Forms.FormInputFinalizeObj<InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetByIDResult>(detailsField,inputs,results,ref details,ierror,context)) {
        return false;
      }
      // Input sanitization -
      details = details.NotNull();
      details.name = details.name.NotNull().Trim();
      details.type = details.type.TrimOrNull();
      details.typeDescription = details.typeDescription.NotNull().Trim();
      details.purpose = details.purpose.NotNull().Trim();
      // Input sanitization - /

      string userMode = null;
      if (!Forms.FormInputFinalize(mode,inputs,results,ref userMode,ierror,context)) {
        return false;
      }
      // Any mode other than new, modify or delete, including an empty one, gives the invalid-mode
      // error.
      if (userMode.Comp("new")) {
        return InteractionPropertiesAdd(block,details,ierror,context);
      } else if (userMode.Comp("modify")) {
        return InteractionPropertiesModify(block,definitionID,details,ierror,context);
      } else if (userMode.Comp("delete")) {
        return InteractionPropertiesDelete(block,definitionID,ierror,context);
      }
      return ierror.UserError(context,"Invalid mode for interaction property admin.");
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
  /// <summary>
  /// Creation runs in this order: right check, segment write permission for details.segmentID,
  /// blank name, name collision, segment ID validity, then CreateProperty with all four flags
  /// false. Every other attribute is applied by the InteractionPropertiesModify call at the end.
  /// </summary>
  public bool InteractionPropertiesAdd(SolriVan.Shared.iService.Objects.FormMaker.Block block, InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetByIDResult details, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameInteractionPropertiesAdd,"New");
    try {
      Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
      Contact callingAgent = block.GetLocal<Contact>("callingAgent");
      AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
      Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
      // Rights checks
      if (!CanInteractionProperty(callingAgent,accessRights,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space for any UserErrorEx
        return true;
      }
      // SegmentCanModify runs before ValidateSegmentID, so the permission check sees the raw
      // segment ID from details.
      if (!AdminSegments.SegmentCanModify(callingAgent,accessRights,details.segmentID,accessibleSegmentIDs,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space for any UserErrorEx
        return true;
      }
      if (details.name.EmptyID()) {
        return ierror.UserError(context,"Property definition name can not be blank.");
      }
      if (!context.connection.CheckRefresh(ierror,context,context.tenant.interactionPropertyDefinitions)) {
        return false;
      }
      // definitionsByName is keyed by name alone, not by segment, so a name already used in any
      // segment is refused.
      if (context.tenant.interactionPropertyDefinitions.definitionsByName[details.name] != null) {
        return ierror.UserError(context,"Property definition name '{0}' is already in use.",details.name);
      }
      if (!Segments.ValidateSegmentID(details.segmentID,false,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space for any UserErrorEx
        return true;
      }
      InteractionPropertyDefinition definition = null;
      if (!context.tenant.interactionPropertyDefinitions.CreateProperty(
            details.name,details.segmentID,
            false,false,false,false,
            ref definition,
            ierror,context)) {
        return false;
      }
      // The new ID is saved before the details are applied, so it stays in results even when the
      // following modify rejects a purpose or type.
      if (!SaveResult(resultName,definition.propertyID,results,ierror,context)) {
        return false;
      }
      // The definition now carries details.name, so the modify pass skips its rename branch but
      // still runs its purpose and type checks. A purpose or type it rejects leaves the new
      // definition with its initial settings.
      return InteractionPropertiesModify(block,definition.propertyID,details,ierror,context);
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
  /// <summary>
  /// Loads the definition by ID from the refreshed cache and checks write permission on its stored
  /// segment. It then validates purpose, type and description type, renames if needed, and writes
  /// all attributes in one Modify call.
  /// </summary>
  public bool InteractionPropertiesModify(SolriVan.Shared.iService.Objects.FormMaker.Block block, string definitionID, InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetByIDResult details, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameInteractionPropertiesModify,"Modify");
    try {
      Contact callingAgent = block.GetLocal<Contact>("callingAgent");
      AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
      Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
      // Rights checks
      if (!CanInteractionProperty(callingAgent,accessRights,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space for any UserErrorEx
        return true;
      }
      // Get/check definitionID
      if (!context.connection.CheckRefresh(ierror,context,context.tenant.interactionPropertyDefinitions)) {
        return false;
      }
      // An unknown ID makes Get return null, which is reported as a user error naming that ID.
      InteractionPropertyDefinition definition = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(definitionID);
      if (definition == null) {
        return ierror.UserError(context,"Invalid interaction property ID: {0}",definitionID);
      }
      // Permission uses definition.segmentID rather than details.segmentID; Modify takes no
      // segment, so this path never moves a definition between segments.
      if (!AdminSegments.SegmentCanModify(callingAgent,accessRights,definition.segmentID,accessibleSegmentIDs,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space for any UserErrorEx
        return true;
      }
      if (details.name == "") {
        return ierror.UserError(context,"Property definition name can not be blank.");
      }
      // Allowed region, type...
      if (details.purpose.DiffID(InteractionPropertyDefinition.typePropertyTypeAnswer) &&
          details.purpose.DiffID(InteractionPropertyDefinition.typePropertyTypeFindAnswer) &&
          details.purpose.DiffID(InteractionPropertyDefinition.typePropertyTypeQuestion) &&
          details.purpose.DiffID(InteractionPropertyDefinition.typePropertyTypeThread)) {
        return ierror.UserError(context,"Invalid purpose specified: {0}",details.purpose);
      }
      // Check/initialize type
      AdditionalDetail detailType = null;
      ContactPropertyDefinition contactPropertyDefinitionType = null;
      string propertyType = null;
      // A type string is either 'detail' followed by a detail ID, 'property' followed by a contact
      // property definition ID, or a key of Properties.sqlTypes. For example, 'detailX7' validates
      // detail ID 'X7' through Substring(6), and 'propertyP2' looks up 'P2' through Substring(8).
      if (details.type.StartsWith("detail")) {
        if (!Lists.ValidateDetailID(details.type.Substring(6),false,ref detailType,ierror,context)) {
          return false;
        }
        if (ierror.HaveUserError()) { // <-- borrow space for any UserErrorEx
          return true;
        }
      } else if (details.type.StartsWith("property")) {
        string typePropertyID = details.type.Substring(8);
        if (!context.connection.CheckRefresh(ierror,context,context.tenant.contactPropertyDefinitions)) {
          return false;
        }
        // Each branch fills at most one of detailType, contactPropertyDefinitionType and
        // propertyType; the others stay null and reach Modify that way.
        contactPropertyDefinitionType = context.tenant.contactPropertyDefinitions.definitionsByID.Get(typePropertyID);
        if (contactPropertyDefinitionType == null) {
          return ierror.UserError(context,"Invalid type specified: {0}",details.type);
        }
      } else if (Properties.sqlTypes[details.type] != null) {
        propertyType = details.type;
      } else {
        return ierror.UserError(context,"Invalid type specified: {0}",details.type);
      }
      // Check/initialize typeDescription
      AdditionalDetail descriptionDetailType = null;
      // typeDescription is checked only when hasDescriptions is set. It must be 'detail' plus a
      // valid detail ID or match 'text' through Comp, and descriptionDetailType stays null in the
      // text case.
      if (details.hasDescriptions) {
        if (details.typeDescription.StartsWith("detail")) {
          if (!Lists.ValidateDetailID(details.typeDescription.Substring(6),false,ref descriptionDetailType,ierror,context)) {
            return false;
          }
          if (ierror.HaveUserError()) { // <-- borrow space for any UserErrorEx
            return true;
          }
        } else if (!details.typeDescription.Comp("text")) {
          return ierror.UserError(context,"Invalid description type specified: {0}",details.typeDescription);
        }
      }
      // Rename...
      if (definition.name.CompareTo(details.name) != 0) {
        InteractionPropertyDefinition conflictedDefinition = context.tenant.interactionPropertyDefinitions.definitionsByName[details.name];
        // A hit on this same definition is not a conflict; a hit on any other definition refuses
        // the name, whatever its segment.
        if (!ReferenceEquals(conflictedDefinition,definition) && conflictedDefinition != null) {
          return ierror.UserError(context,"Name {0} is already in use, possibly in another segment.",details.name);
        }
        if (!definition.Rename(details.name,ierror,context)) {
          return false;
        }
      }
      // Writes...
      if (!definition.Modify(detailType.GetID(),contactPropertyDefinitionType,propertyType,details.isMultiLine,details.isShared,details.allowMultiple,details.hasDescriptions,descriptionDetailType.GetID(),details.isOwnerViewable,details.isOwnerEditable,details.purpose,details.isRequired,ierror,context)) {
        return false;
      }
      return true;
    }
    catch (Exception e) {
      return ierror.ExceptionError(context,e);
    }
  }
  /// <summary>
  /// Deletion is refused while alerts, filters or service levels still reference the definition.
  /// Otherwise each affected skill and topic is updated, and only then is the definition deleted
  /// through iServiceInteractionsPropertyDefinitionsDelete.
  /// </summary>
  public bool InteractionPropertiesDelete(SolriVan.Shared.iService.Objects.FormMaker.Block block, string definitionID, IError ierror, Context caller) {
    Context context = new Context(caller,ref nameInteractionPropertiesDelete,"Delete");
    try {
      AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
      if (!CanInteractionProperty(block.GetLocal<Contact>("callingAgent"),accessRights,ierror,context)) {
        return false;
      }
      if (ierror.HaveUserError()) { // <-- borrow space for any UserErrorEx
        return true;
      }
      // Get/check definitionID
      if (!context.connection.CheckRefresh(ierror,context,context.tenant.interactionPropertyDefinitions)) {
        return false;
      }
      InteractionPropertyDefinition definition = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(definitionID);
      if (definition == null) {
        return ierror.UserError(context,"Invalid interaction property ID: {0}",definitionID);
      }
      // For fills the effect lists for this definition, and the three blocking checks run before
      // any write, so a refused delete changes nothing.
      InteractionPropertyDefinitions.InteractionPropertyDefinitionsDeleteEffectResult deleteEffects = new InteractionPropertyDefinitions.InteractionPropertyDefinitionsDeleteEffectResult();
      if (!deleteEffects.For(definition,ierror,context)) {
        return false;
      }
      if (deleteEffects.alerts.Count > 0) {
        return ierror.UserError(context,"Alerts with actions that reference this property must be modified before the property can be deleted.");
      }
      if (deleteEffects.filters.Count > 0) {
        return ierror.UserError(context,"Filters with actions that reference this property must be modified before the property can be deleted.");
      }
      if (deleteEffects.serviceLevels.Count > 0) {
        return ierror.UserError(context,"Service Levels that reference this property must be modified before the property can be deleted.");
      }
      // Each referencing skill is refreshed and saved again with its own name and null for the
      // other two arguments. A skill ID missing from the skills cache is reported as an internal
      // error, since the ID came from the database.
      foreach (Skills.SkillsList skillsListItem in deleteEffects.skills) {
        Skill skill = context.tenant.skills.skillsByID.Get(skillsListItem.skillID);
        if (skill == null) {
          return ierror.InternalError(context,"Invalid skill ID read from database: {0}",skillsListItem.skillID);
        }
        if (!context.connection.CheckRefresh(ierror,context,skill)) {
          return false;
        }
        if (!skill.Modify(skill.name,null,null,ierror,context)) {
          return false;
        }
      }
      // Each referencing topic is loaded and its properties are loaded before RemoveProperty is
      // called with this definition's ID.
      foreach (Topics.TopicsList topicsListItem in deleteEffects.topics) {
        Topic topic = null;
        if (!context.tenant.topics.LoadTopic(topicsListItem.topicID,ref topic,ierror,context)) {
          return false;
        }
        if (!topic.LoadProperties(ierror,context)) {
          return false;
        }
        if (!topic.RemoveProperty(definition.propertyID,ierror,context)) {
          return false;
        }
      }
      // The definition is deleted by its StringID form only after every skill and topic update has
      // succeeded; any failure before this returns early.
      if (!iServiceInteractionsPropertyDefinitionsDelete.NoResult(context.connection,definition.StringID(),ierror,context)) {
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
  /// Wrap copies a step's four settings in, and Validate turns null into empty, trims each setting
  /// and builds a fresh AdminInteractionProperties assigned to createdStep; for example, ' new '
  /// becomes 'new'.
  /// </summary>
  public class ActionsActionAdminInteractionProperties {
    public string mode;
    public string definitionIDField;
    public string detailsField;
    public string resultName;

    public bool Wrap(AdminInteractionProperties step, IError ierror, Context context) {
      mode = step.mode;
      definitionIDField = step.definitionIDField;
      detailsField = step.detailsField;
      resultName = step.resultName;
      return true;
    }
    private static string nameValidate;
    public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller) {
      Context context = new Context(caller,ref nameValidate);
      try {
        mode = mode.NotNull().Trim();
        definitionIDField = definitionIDField.NotNull().Trim();
        detailsField = detailsField.NotNull().Trim();
        resultName = resultName.NotNull().Trim();
        AdminInteractionProperties step = new AdminInteractionProperties();
        step.mode = mode;
        step.definitionIDField = definitionIDField;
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
