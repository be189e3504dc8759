/*
 * Creates, modifies or deletes a contact property definition as an action step, with the choice
 * made at run time by a mode value. It follows the same pattern as the alert admin step. A nested
 * wrapper copies and trims the four settings, Encode and Decode carry them between
 * $step(AdminContactProperties)$ and $endstep$ lines, and Execute resolves the definition ID, a
 * details object and the mode before it dispatches. Adding checks segment rights and name
 * uniqueness, creates the definition in the details' segment, saves its ID as a result, and then
 * runs the modify path. Modify and delete refuse definitions owned by the hidden segment, and
 * delete first re-points referencing definitions to a text type.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using Sample;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.FormMaker;


namespace SolriVan.Shared.iService.Objects.ActionSteps
{
public class AdminContactProperties : Base, Action.IActionStep
{
	public static ActionsActionAdminContactProperties wrapperType;
	public string mode;
	/// <summary>
	/// Like mode and detailsField, this field names a form input or result; Execute resolves it
	/// through Forms.FormInputFinalize to get the definition ID.
	/// </summary>
	public string definitionIDField;
	public string detailsField;
	/// <summary>
	/// Key under which ContactPropertiesAdd stores the new definition's ID, so later steps can
	/// refer to it.
	/// </summary>
	public string resultName;

/// <summary>
/// Editable copy of the four settings: Wrap fills it from a step, and Validate builds a new
/// AdminContactProperties from it.
/// </summary>
public class ActionsActionAdminContactProperties
{
	public string mode;
	public string definitionIDField;
	public string detailsField;
	public string resultName;

	static string nameValidate;
	public bool Wrap(AdminContactProperties step, IError ierror, Context context)
				{
		mode = step.mode;
		definitionIDField = step.definitionIDField;
		detailsField = step.detailsField;
		resultName = step.resultName;
		return true;
	}
	public bool Validate(Action.ModifyHelper helper, out Action.IActionStep createdStep, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameValidate);
		createdStep = null;
		try {
			// Null settings become empty strings and spaces are trimmed; the values themselves are
			// not otherwise checked.
			mode = String.NotNull(mode).Trim();
			definitionIDField = String.NotNull(definitionIDField).Trim();
			detailsField = String.NotNull(detailsField).Trim();
			resultName = String.NotNull(resultName).Trim();

			AdminContactProperties step = new AdminContactProperties();
			step.mode = mode;
			step.definitionIDField = definitionIDField;
			step.detailsField = detailsField;
			step.resultName = resultName;
			createdStep = step;


			return true;
		}
		catch (Exception e){
						return ierror.ExceptionError(context, e);
		}
	}
}
	/// <summary>
	/// memberName matches the template id adminContactProperties.html, and stepParam matches the
	/// tag that Encode writes.
	/// </summary>
	public static string memberName = "adminContactProperties";
	public static string stepParam = "AdminContactProperties";
	/// <summary>
	/// Editor template: each input binds through ng-model to the step property of the same name,
	/// and &amp;#36; renders as a dollar sign in the hint.
	/// </summary>
	public static string ngActionStepPartial =@"
  <script type=""text/ng-template"" id=""adminContactProperties.html"">
    <div class=""row formstep box-bg-white action-step-admin-contactproperties"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Contact Property</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Contact Property ID'""><input iservice-id=""definitionID"" type=""text"" value="""" class=""form-control"" ng-model=""step.definitionIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
	static string nameEncode;
	public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameEncode);
		try {
			encoded.AppendLine("$step(AdminContactProperties)$");
			EncodeParameter(encoded, "mode", mode);
			EncodeParameter(encoded, "definitionIDField", definitionIDField);
			EncodeParameter(encoded, "detailsField", detailsField);
			EncodeParameter(encoded, "resultName", resultName);

			encoded.AppendLine("$endstep$");
			return true;
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}
	}

	static string nameDecode;
	public bool Decode(string encoded, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameDecode);

		try {
			List<string> names = new List<string>();
			List<string> values = new List<string>();

			// Names are matched with Compare.Comp; unknown names are skipped, and an absent name
			// leaves its field unchanged.
			Decode(encoded, names, values);
			int stop = names.Count;
			for (int ind = 0; ind < stop; ind++) {
				string name = names[ind];
				string value = values[ind];
				if (Compare.Comp(name, "mode")) {
					mode = value;
				}
				else if (Compare.Comp(name, "definitionIDField")) {
					definitionIDField = value;
				}
				else if (Compare.Comp(name, "detailsField")) {
					detailsField = value;
				}
				else if (Compare.Comp(name, "resultName")) {
					resultName = value;
				}
			}

			return true;
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}

	}

	static string nameCanContactProperty;
	/// <summary>
	/// Records a user error when there is no calling agent, the agent has no agentInfo, or the
	/// rights list lacks the tenant's Tab.Admin.ContactProperties right; callers then check
	/// HaveUserError.
	/// </summary>
	public static bool CanContactProperty(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameCanContactProperty);
		try {
			if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminContactProperties.right)) {
				return ierror.UserError(context, "Access denied (Tab.Admin.ContactProperties).");
			}
			return true;
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}
	}

	static string nameExecute;
	public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameExecute, "Contact Property Admin");
		try {

			// A user error recorded earlier stops the step without action by returning true; the
			// paths below follow the same convention after each check.
			if (ierror.HaveUserError()) {
				return true;
			}

			StringTable<string> results = block.MakeValue<StringTable<string>>("results");
			StringTable<string> inputs = block.MakeValue<StringTable<string>>("inputs");

			string definitionID = null;
			if (!Forms.FormInputFinalize(definitionIDField, inputs, results, ref definitionID, ierror, context)) {
				return false;
			}

			ContactPropertyDefinitions.ContactPropertyDefinitionsGetByIDResult cpdd = null;
			if (!Forms.FormInputFinalizeObj(detailsField, inputs, results, ref cpdd, ierror, context)) {
				return false;
			}
			cpdd = String.NotNull(cpdd);

			// name, typeDescription and purpose are made non-null and trimmed; type and
			// tenantDefaultValue go through String.TrimOrNull instead.
			cpdd.name = String.NotNull(cpdd.name).Trim();
			cpdd.type = String.TrimOrNull(cpdd.type);
			cpdd.typeDescription = String.NotNull(cpdd.typeDescription).Trim();
			cpdd.purpose = String.NotNull(cpdd.purpose).Trim();
			cpdd.tenantDefaultValue = String.TrimOrNull(cpdd.tenantDefaultValue);

			string smode = null;
			if (!Forms.FormInputFinalize(mode, inputs, results, ref smode, ierror, context)) {
				return false;
			}
			// Any mode other than new, modify or delete, including an empty one, ends in the
			// invalid-mode user error.
			if (Compare.Comp(smode, "new")) {
				return ContactPropertiesAdd(block, cpdd, ierror, context);
			}
			else if (Compare.Comp(smode, "modify")) {
				return ContactPropertiesModify(block, definitionID, cpdd, ierror, context);
			}
			else if (Compare.Comp(smode, "delete")) {
				return ContactPropertiesDelete(block, definitionID, ierror, context);
			}

			return ierror.UserError(context, "Invalid mode for contact property admin.");
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}
	}

	static string nameContactPropertiesAdd;
	/// <summary>
	/// Rights come first, then the blank-name and clash checks, then segment validation. The
	/// definition is then created with only its name and segment, its ID is saved, and
	/// ContactPropertiesModify applies type, purpose and the remaining settings.
	/// </summary>
	public bool ContactPropertiesAdd(Block block, ContactPropertyDefinitions.ContactPropertyDefinitionsGetByIDResult details, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameContactPropertiesAdd, "New");
		try {

			StringTable<string> results = block.MakeValue<StringTable<string>>("results");
			Contact callingAgent = block.GetLocal<Contact>("callingAgent");
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

			if (!CanContactProperty(callingAgent, accessRights, ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}
			// Creating a definition needs the segment right as well; delete checks only the contact
			// property right.
			if (!AdminSegments.SegmentCanModify(callingAgent, accessRights, details.segmentID, accessibleSegmentIDs, ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}

			// CompareID.EmptyID decides blankness here, while the modify path tests for an exactly
			// empty string.
			if (CompareID.EmptyID(details.name)) {
				return ierror.UserError(context, "Property definition name can not be blank.");
			}

			if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) {
				return false;
			}

			// The clash lookup covers all of the tenant's definitions by name, in any segment; the
			// collection was refreshed just above.
			ContactPropertyDefinition oldProperty = context.tenant.contactPropertyDefinitions.definitionsByName[details.name];
			if (oldProperty != null) {
				return ierror.UserError(context, "Property definition name '{0}' is already in use.", details.name);
			}

			if (!Segments.ValidateSegmentID(details.segmentID, false, ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}

			ContactPropertyDefinition property = null;
			// The four false flags are fixed at creation; ContactPropertiesModify later sets the
			// flags that details carries.
			if (!context.tenant.contactPropertyDefinitions.CreateProperty(details.name, details.segmentID, false, false, false, false, ref property, ierror, context)) {
				return false;
			}
			if (!SaveResult(this.resultName, property.propertyID, results, ierror, context)) {
				return false;
			}

			// The newly created definition's ID is passed on, not the ID input resolved in
			// Execute.
			return ContactPropertiesModify(block, property.propertyID, details, ierror, context);
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}
	}
	static string nameContactPropertiesModify;
	/// <summary>
	/// The segment right is checked against the definition's current ownerSegmentID, and
	/// details.segmentID is not used on this path. Purpose, type and description type are validated
	/// before anything is written. After that, a rename is applied if the name changed, followed by
	/// a single property.Modify with all the settings.
	/// </summary>
	public bool ContactPropertiesModify(Block block, string definitionID, ContactPropertyDefinitions.ContactPropertyDefinitionsGetByIDResult details, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameContactPropertiesModify, "Modify");
		try {

			Contact callingAgent = block.GetLocal<Contact>("callingAgent");
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

			if (!CanContactProperty(callingAgent, accessRights, ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}

			if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) {
				return false;
			}
			ContactPropertyDefinition property = context.tenant.contactPropertyDefinitions.definitionsByID.Get(definitionID);
			if (property == null) {
				return ierror.UserError(context, "Invalid interaction property ID: {0}", definitionID);
			}
			if (!AdminSegments.SegmentCanModify(callingAgent, accessRights, property.ownerSegmentID, accessibleSegmentIDs, ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}


			// Purpose must match Agent or Contact under CompareID.SameID; for example, Contact
			// gives agentSetting false, and agentSetting is what Modify receives.
			bool agentSetting = CompareID.SameID(details.purpose, "Agent");
			bool contactSetting = CompareID.SameID(details.purpose, "Contact");
			if (!agentSetting && !contactSetting) {
				return ierror.UserError(context, "Purpose '{0}' is invalid. Must be 'Agent', or 'Contact'", details.purpose);
			}

			string hiddenSegmentID = null;
			if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context)) {
				return false;
			}
			// Definitions owned by the tenant's hidden segment are the standard ones and cannot be
			// changed through this step.
			if (CompareID.SameID(property.ownerSegmentID, hiddenSegmentID)) {
				return ierror.UserError(context, "Can not modify a standard contact property definition.");
			}
			if (details.name == "") {
				return ierror.UserError(context, "Property definition name can not be blank.");
			}

			AdditionalDetail typeDetail = null;
			ContactPropertyDefinition typeProperty = null;
			string typeDataType = null;
			// The type string selects one of three kinds. A detail prefix followed by an ID
			// (detail7 gives 7) sets typeDetail, and a property prefix followed by a definition ID
			// (property42 gives 42) sets typeProperty. Any other value must be a key of
			// Properties.sqlTypes and is used as typeDataType. At most one of the three is set.
			if (details.type.StartsWith("detail")) {
				if (!Lists.ValidateDetailID(details.type.Substring("detail".Length), false, ref typeDetail, ierror, context)) {
					return false;
				}
				if (ierror.HaveUserError()) {
					return true;
				}
			}
			else if (details.type.StartsWith("property")) {
				string id = details.type.Substring("property".Length);
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) {
					return false;
				}
				typeProperty = context.tenant.contactPropertyDefinitions.definitionsByID.Get(id);
				// The referenced definition must exist and must not be the one being modified, so
				// a definition cannot use itself as its type.
				if (typeProperty == null || typeProperty == property) {
					return ierror.UserError(context, "Invalid type specified: {0}", details.type);
				}
			}
			else {
				string tmpDecode = Properties.sqlTypes[details.type];
				if (tmpDecode == null) {
					return ierror.UserError(context, "Invalid type specified: {0}", details.type);
				}
				typeDataType = details.type;
			}

			AdditionalDetail descriptionDetailType = null;
			// The description type is checked only when hasDescriptions is set: text is accepted
			// without a detail, a detail-prefixed value must name a valid detail, and anything
			// else is refused.
			if (details.hasDescriptions) {
				if (details.typeDescription.StartsWith("detail")) {
					if (!Lists.ValidateDetailID(details.typeDescription.Substring("detail".Length), false, ref descriptionDetailType, ierror, context)) {
						return false;
					}
					if (ierror.HaveUserError()) {
						return true;
					}
				}
				else if (!Compare.Comp(details.typeDescription, "text")) {
					return ierror.UserError(context, "Invalid description type specified: {0}", details.typeDescription);
				}
			}

			// The clash check and rename run only when the name changes; on a clash, the message
			// names the segment that owns the other definition, looked up through GetSegmentName.
			if (property.name.CompareTo(details.name) != 0) {
				ContactPropertyDefinition other = context.tenant.contactPropertyDefinitions.definitionsByName[details.name];
				if (other != property && other != null) {
					string otherSegmentName = null;
					if (!context.tenant.segments.GetSegmentName(other.ownerSegmentID, ref otherSegmentName, ierror, context)) {
						return false;
					}
					return ierror.UserError(context, "Name {0} is already in use, in segment {1}.", details.name, otherSegmentName);
				}
				if (!property.Rename(details.name, ierror, context)) {
					return false;
				}
			}


			// Arguments are positional. CompareID.GetID turns whichever of typeDetail,
			// typeProperty and descriptionDetailType was set into an ID, and agentSetting fills
			// the agent flag.
			if (!property.Modify(
					CompareID.GetID(typeDetail), CompareID.GetID(typeProperty), typeDataType,
					details.isMultiLine,
					details.isShared,
					details.allowMultiple,
					details.hasDescriptions,
					CompareID.GetID(descriptionDetailType),
					details.isOwnerViewable,
					details.isOwnerEditable,
					agentSetting,
					details.tenantDefaultValue,
					ierror, context
			)) {
				return false;
			}

			return true;
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}
	}

	static string nameContactPropertiesDelete;
	/// <summary>
	/// All checks run before any change: rights, existence, the standard-definition guard and
	/// service-level use. After that, definitions that reference this one are reset to text, its
	/// values are deleted, and the definition itself is removed last.
	/// </summary>
	public bool ContactPropertiesDelete(Block block, string definitionID, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameContactPropertiesDelete, "Delete");
		try {
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			if (!CanContactProperty(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}

			if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) {
				return false;
			}
			ContactPropertyDefinition property = context.tenant.contactPropertyDefinitions.definitionsByID.Get(definitionID);
			if (property == null) {
				return ierror.UserError(context, "Invalid interaction property ID: {0}", definitionID);
			}


			string hiddenSegmentID = null;
			if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context)) {
				return false;
			}
			if (CompareID.SameID(property.ownerSegmentID, hiddenSegmentID)) {
				return ierror.UserError(context, "Can not delete a standard contact property definition.");
			}

			StringSet inr = new StringSet();
			// Any service level that references the definition blocks the delete, which stops with
			// a user error before anything is changed.
			if (!context.tenant.serviceLevels.ThatReference(property, inr, ierror, context)) {
				return false;
			}
			if (inr.Count > 0) {
				return ierror.UserError(context, "Can not delete Contact Property because it is used in a Service Level.");
			}

			ContactPropertyDefinition.List referencingProperties = new ContactPropertyDefinition.List();
			if (!context.tenant.contactPropertyDefinitions.ReferencedBy(property, ref referencingProperties, ierror, context)) {
				return false;
			}
			// Each contact definition that references this one is refreshed and rewritten with a
			// text type and null detail and property IDs, keeping its other settings.
			foreach (ContactPropertyDefinition rcp in referencingProperties.Values) {
				if (!context.connection.CheckRefresh(ierror, context, rcp)) {
					return false;
				}
				if (!rcp.Modify(
					null,
					null,
					"text",
					rcp.isMultiLine,
					rcp.isShared,
					rcp.allowMultiple,
					rcp.hasDescriptions,
					rcp.descriptionDetailTypeID,
					rcp.isOwnerViewable,
					rcp.isOwnerEditable,
					rcp.isAgentSetting,
					rcp.tenantDefaultValue,
					ierror, context
				)) {
					return false;
				}
			}

			InteractionPropertyDefinition.List referencingInteractionProperties = new InteractionPropertyDefinition.List();
			if (!context.tenant.interactionPropertyDefinitions.ReferencedBy(property, ref referencingInteractionProperties, ierror, context)) {
				return false;
			}
			// Interaction property definitions that reference it are reset in the same way,
			// keeping their purpose and isRequired values.
			foreach (InteractionPropertyDefinition ir in referencingInteractionProperties.Values) {
				if (!context.connection.CheckRefresh(ierror, context, ir)) {
					return false;
				}
				if (!ir.Modify(
					null,
					null,
					"text",
					ir.isMultiLine,
					ir.isShared,
					ir.allowMultiple,
					ir.hasDescriptions,
					ir.descriptionDetailTypeID,
					ir.isOwnerViewable,
					ir.isOwnerEditable,
					ir.purpose,
					ir.isRequired,
					ierror, context
				)) {
					return false;
				}
			}

			// The definition's stored values are deleted before the definition itself is removed
			// from the collection.
			if (!property.DeleteAllValues(ierror, context)) {
				return false;
			}

			if (!context.tenant.contactPropertyDefinitions.Delete(property, ierror, context)) {
				return false;
			}

			return true;
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}
	}

}
}
