/*
 * Creates, modifies or deletes a tenant alert as an action step, with the choice made at run time
 * by a mode value. The nested wrapper class copies the four step settings out of a step, and its
 * Validate trims them into a new step. Encode and Decode carry the same four named parameters
 * between $step(AdminAlerts)$ and $endstep$ lines. Execute resolves the alert ID, a details object
 * and the mode from the block's inputs and results, then calls the add, modify or delete path.
 * Adding creates the alert by name, saves its ID under the result name, and then runs the modify
 * path to apply the remaining details.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using Sample;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.AlertConditions;
using SolriVan.Shared.iService.Objects.FormMaker;


namespace SolriVan.Shared.iService.Objects.ActionSteps
{
public class AdminAlerts : Base, Action.IActionStep
{
	public static ActionsActionAdminAlerts wrapperType;
	/// <summary>
	/// mode, alertIDField and detailsField are not used as literal values: Execute passes each one
	/// through Forms.FormInputFinalize (or FormInputFinalizeObj) with the block's inputs and
	/// results tables to get the value it acts on.
	/// </summary>
	public string mode;
	public string alertIDField;
	public string detailsField;
	/// <summary>
	/// Key under which AlertsAdd stores the new alert's ID through SaveResult, so later steps can
	/// refer to it.
	/// </summary>
	public string resultName;

/// <summary>
/// Editable copy of the step's four settings: Wrap fills it from an existing step, and Validate
/// builds a fresh AdminAlerts from it.
/// </summary>
public class ActionsActionAdminAlerts
{
	public string mode;
	public string alertIDField;
	public string detailsField;
	public string resultName;

	static string nameValidate;
	public bool Wrap(AdminAlerts step, IError ierror, Context context)
				{
		mode = step.mode;
		alertIDField = step.alertIDField;
		detailsField = step.detailsField;
		resultName = step.resultName;
		return true;
	}
	public bool Validate(Action.ModifyHelper helper, out Action.IActionStep createdStep, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameValidate);
		createdStep = null;
		try {
			// Null settings become empty strings and surrounding spaces are dropped, so the built
			// step never holds null; no other checks are made on the values here.
			mode = String.NotNull(mode).Trim();
			alertIDField = String.NotNull(alertIDField).Trim();
			detailsField = String.NotNull(detailsField).Trim();
			resultName = String.NotNull(resultName).Trim();

			AdminAlerts step = new AdminAlerts();
			step.mode = mode;
			step.alertIDField = alertIDField;
			step.detailsField = detailsField;
			step.resultName = resultName;
			// createdStep is assigned only after every field is copied, so if an exception is
			// thrown it keeps the null set above.
			createdStep = step;


			return true;
		}
		catch (Exception e){
						return ierror.ExceptionError(context, e);
		}
	}
}
	/// <summary>
	/// memberName matches the ng-template id adminAlerts.html below, and stepParam matches the tag
	/// that Encode writes.
	/// </summary>
	public static string memberName = "adminAlerts";
	public static string stepParam = "AdminAlerts";
	/// <summary>
	/// Editor template: each input binds through ng-model to the step property of the same name,
	/// and &amp;#36; is the HTML entity for a dollar sign, so the hint shows the $result ...$
	/// syntax.
	/// </summary>
	public static string ngActionStepPartial =@"
  <script type=""text/ng-template"" id=""adminAlerts.html"">
    <div class=""row formstep box-bg-white action-step-admin-alerts"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Alert</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Alert ID'""><input iservice-id=""alertID"" type=""text"" value="""" class=""form-control"" ng-model=""step.alertIDField""></step-input-6>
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
			encoded.AppendLine("$step(AdminAlerts)$");
			EncodeParameter(encoded, "mode", mode);
			EncodeParameter(encoded, "alertIDField", alertIDField);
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

			// The base Decode fills parallel name and value lists; names are matched with
			// Compare.Comp, unknown names are skipped, a field absent from the text keeps its
			// current value, and a repeated name leaves its last value.
			Decode(encoded, names, values);
			int stop = names.Count;
			for (int ind = 0; ind < stop; ind++) {
				string name = names[ind];
				string value = values[ind];
				if (Compare.Comp(name, "mode")) {
					mode = value;
				}
				else if (Compare.Comp(name, "alertIDField")) {
					alertIDField = value;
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

	static string nameAlertCanModify;
	/// <summary>
	/// Records a user error when there is no calling agent, the agent has no agentInfo, or the
	/// rights list lacks the tenant's Tab.Admin.Alerts right; callers follow it with a
	/// HaveUserError check and stop with true if a user error was recorded.
	/// </summary>
	public static bool AlertCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameAlertCanModify);
		try {
			if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminAlerts.right)) {
				return ierror.UserError(context, "Access denied (Tab.Admin.Alerts).");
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
		Context context = new Context(caller, ref nameExecute, "Alert Admin");
		try {

			// A user error recorded earlier in the run stops this step without action by returning
			// true; the helper methods below follow the same convention after each check.
			if (ierror.HaveUserError()) {
				return true;
			}

			StringTable<string> results = block.MakeValue<StringTable<string>>("results");
			StringTable<string> inputs = block.MakeValue<StringTable<string>>("inputs");

			string alertID = null;
			// The alert ID is resolved for every mode, even though the new mode does not use it.
			if (!Forms.FormInputFinalize(alertIDField, inputs, results, ref alertID, ierror, context)) {
				return false;
			}

			Alerts.AlertsGetByIDResult admd = null;
			if (!Forms.FormInputFinalizeObj(detailsField, inputs, results, ref admd, ierror, context)) {
				return false;
			}
			admd = admd.KeepNotNull();

			// The name is trimmed, so a name made only of spaces reaches the blank-name checks;
			// action and topicIDs are only guarded against null.
			admd.name = String.NotNull(admd.name).Trim();
			admd.action = String.NotNull(admd.action);
			admd.topicIDs = String.NotNull(admd.topicIDs);

			string smode = null;
			if (!Forms.FormInputFinalize(mode, inputs, results, ref smode, ierror, context)) {
				return false;
			}
			// Any mode value other than new, modify or delete, including an empty one, falls
			// through to the invalid-mode user error.
			if (Compare.Comp(smode, "new")) {
				return AlertsAdd(block, admd, ierror, context);
			}
			else if (Compare.Comp(smode, "modify")) {
				return AlertsModify(block, alertID, admd, ierror, context);
			}
			else if (Compare.Comp(smode, "delete")) {
				return AlertsDelete(block, alertID, ierror, context);
			}

			return ierror.UserError(context, "Invalid mode for alerts admin.");
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}
	}

	static string nameAlertsAdd;
	/// <summary>
	/// The name is checked for blank and for a clash after the alert collection is refreshed; the
	/// alert is then created with only its name, its ID is saved to results, and AlertsModify
	/// applies the rest of the details and repeats the rights check.
	/// </summary>
	public bool AlertsAdd(Block block, Alerts.AlertsGetByIDResult details, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameAlertsAdd, "New");
		try {

			StringTable<string> results = block.MakeValue<StringTable<string>>("results");
			Contact callingAgent = block.GetLocal<Contact>("callingAgent");
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

			if (!AlertCanModify(callingAgent, accessRights, ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}

			if (CompareID.EmptyID(details.name)) {
				return ierror.UserError(context, "Alert name can not be blank.");
			}

			// The refresh runs before alertsByName is read, so the clash lookup uses the refreshed
			// collection.
			if (!context.connection.CheckRefresh(ierror, context, context.tenant.alerts)) {
				return false;
			}

			Alert oldAlert = context.tenant.alerts.alertsByName[details.name];
			if (oldAlert != null) {
				return ierror.UserError(context, "Alert name '{0}' is already in use.", details.name);
			}

			Alert alert = null;
			if (!context.tenant.alerts.CreateAlert(details.name, ref alert, ierror, context)) {
				return false;
			}
			if (!SaveResult(this.resultName, alert.alertID, results, ierror, context)) {
				return false;
			}

			// The ID of the newly created alert is passed on, not the alert ID input resolved in
			// Execute.
			return AlertsModify(block, alert.alertID, details, ierror, context);
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}
	}
	static string nameAlertsModify;
	/// <summary>
	/// Looks up the alert by ID and rejects a name that is empty or already used by another alert.
	/// It then checks the age range and topics and validates the action, and only after that writes
	/// the settings, the condition and the action, in that order.
	/// </summary>
	public bool AlertsModify(Block block, string alertID, Alerts.AlertsGetByIDResult details, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameAlertsModify, "Modify");
		try {

			Contact callingAgent = block.GetLocal<Contact>("callingAgent");
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

			if (!AlertCanModify(callingAgent, accessRights, ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}

			if (!context.connection.CheckRefresh(ierror, context, context.tenant.alerts)) {
				return false;
			}
			Alert alert = context.tenant.alerts.alertsByID.Get(alertID);
			if (alert == null) {
				return ierror.UserError(context, "Invalid alert ID specified: {0}", alertID);
			}

			// The alert itself is refreshed before its current name is compared with the new one.
			if (!context.connection.CheckRefresh(ierror, context, alert)) {
				return false;
			}
			// Only an exactly empty name is rejected here; Execute has already trimmed the name.
			if (details.name == "") {
				return ierror.UserError(context, "Alert name can not be blank.");
			}
			// The clash lookup runs only when the name changes, and finding this same alert under
			// the new name is allowed.
			if (alert.name.CompareTo(details.name) != 0) {
				Alert other = context.tenant.alerts.alertsByName[details.name];
				if (other != alert && other != null) {
					return ierror.UserError(context, "Alert name '{0}' is already in use.", details.name);
				}
			}


			// The conditions are passed as a one-item list that holds a new Unanswered condition,
			// filled from ageMinutes and topicIDs below.
			Unanswered condition = new Unanswered(alert, null);

			List<Alert.ICondition> conditions = new List<Alert.ICondition>();
			conditions.Add(condition);

			// The allowed range runs from 0 to 1000000 inclusive: 1440 is accepted, while -1 or
			// 1000001 gives a user error.
			if (details.ageMinutes < 0 || details.ageMinutes > 1000000) {
				return ierror.UserError(context, "Invalid unanswered interaction age: {0}", details.ageMinutes);
			}
			condition.ageMinutes = details.ageMinutes;

			// Each topic ID is validated before it is added, and the first invalid one stops the
			// loop before anything is written.
			foreach (string topicID in details.topicIDs) {
				if (!Topics.ValidateTopicID(topicID, false, ierror, context)) {
					return false;
				}
				if (ierror.HaveUserError()) {
					return true;
				}
				condition.topicIDs.Add(topicID);
			}

			// The helper wraps the action text and alert.SetAction; Validate runs now, but Modify
			// runs last, after the alert's settings and conditions are saved.
			Action.ModifyHelper actionHelper = new Action.ModifyHelper(details.action, alert.SetAction);
			if (!actionHelper.Validate(ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}

			if (!alert.Modify(details.name, details.frequencyMinutes, false, details.enabled, ierror, context)) {
				return false;
			}
			if (!alert.Modify(conditions, ierror, context)) {
				return false;
			}
			if (!actionHelper.Modify(ierror, context)) {
				return false;
			}
			return true;
		}
		catch(Exception e) {
			return ierror.ExceptionError(context, e);
		}
	}

	static string nameAlertsDelete;
	public bool AlertsDelete(Block block, string alertID, IError ierror, Context caller)
				{
		Context context = new Context(caller, ref nameAlertsDelete, "Delete");
		try {
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			if (!AlertCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context)) {
				return false;
			}
			if (ierror.HaveUserError()) {
				return true;
			}

			if (!context.connection.CheckRefresh(ierror, context, context.tenant.alerts)) {
				return false;
			}
			// An unknown ID gives a user error that names it, before tenant.alerts.Delete is
			// called.
			Alert alert = context.tenant.alerts.alertsByID.Get(alertID);
			if (alert == null) {
				return ierror.UserError(context, "Invalid alert ID specified: {0}", alertID);
			}

			if (!context.tenant.alerts.Delete(alertID, ierror, context)) {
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
