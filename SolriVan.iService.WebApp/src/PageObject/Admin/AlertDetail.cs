/*
 * Edits the selected alert's name, enabled flag, check frequency, list of conditions and action,
 * and saves them through the service proxy. The child condition panels are listed in view state by
 * numeric ID, and Page_Load recreates one condition panel per stored ID on every request, so the
 * same set exists on each postback. Details are fetched from the server once per selection and
 * then kept in the controls until a save or a change of selection clears the gotDetails flag.
 * Placeholders added in Page_LoadComplete are matched by WriteHtml calls in Page_Render: one for
 * the conditions block when there are any, then one for the action.
 */
using FM;
using System.Collections.Generic;
using System.Text;

namespace SolriVan.iService.WebApp.PageObject.Admin {
    public class AlertDetail : PageObjectDynamic, AlertCondition.IContainer, Action.IActionLimitAutoResponse {
        public IContainer container;

        public TextBox name;
        public CheckBox enabled;
        public TextBox frequency;
        public Dropdown<string> unit;
        public Dropdown<string> operation;
        public Button addCondition;
        public Button save;
        public ViewStateVar<bool> gotDetails;

        /// <summary>
        /// IDs of the condition panels present on this page, kept in view state so Page_Load can
        /// rebuild them.
        /// </summary>
        public ViewStateVar<List<int>> conditionIDs;
        /// <summary>
        /// Highest condition ID handed out so far. It only grows, so IDs are never reused: with
        /// conditions 1, 2 and 3, deleting 2 and adding one gives 4.
        /// </summary>
        public ViewStateVar<int> greatestID;

        /// <summary>
        /// Minutes per frequency unit; for example, 2 with the hours unit is 2 × 60 = 120 minutes.
        /// </summary>
        public static Sample.StringTable<int> unitMinutes =
          new Sample.StringTable<int>("minutes", 1, "hours", 60, "days", 1440);
        /// <summary>
        /// Maps the chosen operation to isAndNotOr: AND is true and OR is false.
        /// </summary>
        public static Sample.StringTable<bool> operationFlag =
          new Sample.StringTable<bool>("AND", true, "OR", false);

        public List<AlertCondition> conditions = new List<AlertCondition>();
        public Action panelAction;

        public AlertDetail(string ID, PageCommon Page, IContainer container) : base(ID, Page) {
            this.container = container;
        }

        override public void Page_Load() {
            base.Page_Load();
            gotDetails = new ViewStateVar<bool>(ID + "GotDetails", false, Page);
            conditionIDs = new ViewStateVar<List<int>>(ID + "ConditionIDs",
                new List<int>(), Page);
            greatestID = new ViewStateVar<int>(ID + "GreatestID", 0, Page);
            name = new TextBox(ID + "Name", this, "", "small");
            enabled = new CheckBox(ID + "Enabled", this, false, "Enabled");
            frequency = new TextBox(ID + "Frequency", this, "5", "frequency");
            operation = new Dropdown<string>(ID + "Operation", this, "operation");
            unit = new Dropdown<string>(ID + "Unit", this, "unit");
            addCondition = new Button(ID + "AddCondition", this, "Add Condition", "add-condition",
              "AddCondition", new EventFunc(this.AddCondition_Click));
            save = new Button(ID + "Save", this, "Save", null, "Save", new EventFunc(Save_Click));
            panelAction = new Action(ID + "_Action", Page, this);
            // Each stored ID becomes a control ID such as <ID>_Cond4, so the panel lines up with
            // its state from the previous request.
            foreach (int id in conditionIDs.Get()) {
                CreateCondition(id);
            }
            panelAction.Page_Load();
        }

        public void Page_LoadComplete() {
            if (IsVisible()) {
                if (operation.Get() == null) {
                    operation.SetData(new string[] { "AND", "OR" }, new string[] { });
                    operation.Select("AND");
                }
                if (unit.Get() == null) {
                    unit.SetData(new string[] { "Minutes", "Hours", "Days" }, new string[] { });
                    unit.Select("Minutes");
                }
                // Loads the server copy only when the flag is clear, so edits made by the user are
                // not overwritten on every postback.
                if (!gotDetails.Get()) {
                    GetDetails();
                }
                if (conditions.Count > 0) {
                    AddPlaceholder();
                    // Every condition is shown in the same placeholder, in list order.
                    foreach (AlertCondition condition in conditions) {
                        condition.Show(true, LastSpot());
                    }
                }
                AddPlaceholder();
                panelAction.Show(true, LastSpot());
            }
            base.Page_LoadComplete();
            foreach (AlertCondition condition in conditions) {
                condition.Page_LoadComplete();
            }
            panelAction.Page_LoadComplete();
        }

        public void Page_Render() {
            if (!IsVisible()) { return; }
            StringBuilder stb = new StringBuilder();
            AppendLine(stb, "<div class=\"admin-details property-block\">");
            FormatLine(stb, "    Alert Name: {0}<br />", name.Html(true));
            FormatLine(stb, "    Frequency: {0}{1}<br />",
              frequency.Html(true), unit.Html(true));
            FormatLine(stb, "    {0}<br />", enabled.Html(true));
            AppendLine(stb, "    <div class=\"conditions-label\">Conditions:</div>");
            AppendLine(stb, "    <div class=\"conditions\">");
            if (conditions.Count > 0) {
                WriteHtml(ref stb);
                // The AND/OR choice only appears once there are at least two conditions to
                // combine.
                if (conditions.Count > 1) {
                    FormatLine(stb, "        <div class=\"operation\">Operation: {0}</div>",
                      operation.Html(true));
                }
            } else {
                AppendLine(stb, "        No Conditions.<br />");
            }
            FormatLine(stb, "        {0}", addCondition.HtmlAjax(true));
            AppendLine(stb, "    </div>");
            AppendLine(stb, "    <div class=\"action-label\">Action:</div>");
            AppendLine(stb, "    <div class=\"alert-action\">");
            WriteHtml(ref stb);
            AppendLine(stb, "    </div>");
            AppendLine(stb, "    <div class=\"save-button\">");
            FormatLine(stb, "        {0}", save.HtmlPost(true));
            AppendLine(stb, "    </div>");
            AppendLine(stb, "</div>");
            WriteHtml(ref stb);
            foreach (AlertCondition condition in conditions) {
                condition.Page_Render();
            }
            panelAction.Page_Render();
        }

        private AlertCondition CreateCondition(int conditionID) {
            AlertCondition condition = new AlertCondition(ID + "_Cond" + conditionID,
              Page, this);
            conditions.Add(condition);
            condition.Page_Load();
            return condition;
        }

        public void AddCondition_Click() {
            // Takes the next ID after the greatest one handed out, creates its panel, and records
            // it in both the ID list and the greatest-ID counter before rebuilding the view with
            // Update.
            int newID = greatestID.Get() + 1;
            CreateCondition(newID).integerID.Set(newID);
            conditionIDs.Get().Add(newID);
            greatestID.Set(newID);
            Update();
        }

        public void Save_Click() {
            int minutes = 0;
            // Passes the chosen unit's minutes factor together with the frequency text, and stops
            // with an error if the frequency text cannot be read as a number.
            if (!frequency.GetFloat(unitMinutes[unit.Selected()], ref minutes)) {
                Page.ShowErrors(new string[] {
                    "Frequency must be a number."
                });
                return;
            }
            SampleProxy.iService.AlertsGetByIDResult data =
              new SampleProxy.iService.AlertsGetByIDResult();
            data.name = name.Get();
            data.enabled = enabled.Get();
            data.isAndNotOr = operationFlag[operation.Selected()];
            data.frequencyMinutes = minutes;
            data.condition = SaveConditions();
            data.action = panelAction.SaveAction();
            // Collecting conditions and the action can report errors to the page; any reported
            // error stops the save before the server is called.
            if (Page.errorsEncoded.Length > 0) { return; }
            var result = Page.proxy.AlertsModify(container.SelectedItemID(), data);
            if (!result.success) {
                Page.ShowErrors(result.errors);
                return;
            }
            // On success the alert list is refreshed and the editor reloads from the server on the
            // next load.
            container.ItemModified();
            gotDetails.Set(false);
        }

        private SampleProxy.iService.AlertsCondition[] SaveConditions() {
            List<SampleProxy.iService.AlertsCondition> conds =
              new List<SampleProxy.iService.AlertsCondition>();
            foreach (AlertCondition cond in conditions) {
                SampleProxy.iService.AlertsCondition saved = cond.SaveData();
                if (saved != null) {
                    conds.Add(saved);
                }
            }
            return conds.ToArray();
        }

        /// <summary>
        /// Fetches the selected alert and passes the nullable parts through KeepNotNull before they
        /// are read, including the action's steps.
        /// </summary>
        public void GetDetails() {
            var result = Page.proxy.AlertsGetByID(container.SelectedItemID());
            result.condition = Sample.Pointer.KeepNotNull<SampleProxy.iService.AlertsCondition>(
              result.condition);
            result.name = Sample.Pointer.KeepNotNull(result.name);
            result.action = Sample.Pointer.KeepNotNull<SampleProxy.iService.ActionsAction>(
              result.action);
            result.action.step = Sample.Pointer.KeepNotNull<SampleProxy.iService.ActionsActionStep>(
              result.action.step);
            name.Set(result.name);
            // The server stores frequency in minutes, so the value is shown as is and the unit is
            // set to minutes.
            frequency.Set(result.frequencyMinutes.ToString());
            unit.Select("minutes");
            operation.Select(result.isAndNotOr ? "AND" : "OR");
            enabled.Set(result.enabled);
            LoadConditions(result.condition);
            panelAction.LoadAction(result.action);
            gotDetails.Set(true);
        }

        private void LoadConditions(SampleProxy.iService.AlertsCondition[] alertsCondition) {
            // Clears both the panel list and the stored IDs before rebuilding from the server
            // data; greatestID is not reset, so the new panels take fresh IDs.
            conditions.Clear();
            conditionIDs.Get().Clear();
            foreach (SampleProxy.iService.AlertsCondition condition in alertsCondition) {
                int newID = greatestID.Get() + 1;
                AlertCondition panel = CreateCondition(newID);
                panel.integerID.Set(newID);
                conditionIDs.Get().Add(newID);
                panel.LoadData(condition);
                greatestID.Set(newID);
            }
        }

        public void SelectedItemChanged() {
            gotDetails.Set(false);
        }

        /// <summary>
        /// Called by a condition's Delete button. It removes the panel and its stored ID so the
        /// panel is not recreated on the next request.
        /// </summary>
        public void Delete(AlertCondition condition) {
            conditions.Remove(condition);
            conditionIDs.Get().Remove(condition.integerID.Get());
            Update();
        }

        /// <summary>
        /// Returns the single auto-response list name the action panel offers for alerts.
        /// </summary>
        public string[] AutoResponseLists() {
            return new string[] { "Alert" };
        }

        public interface IContainer {
            string SelectedItemID();

            void ItemModified();
        }
    }
}
