/*
 * Drives the admin section for alerts: a list of existing alerts, a form for creating one, and an
 * editor for the selected one. The selected alert ID and whether the create form is open are kept
 * in view state. On the first request they are seeded from the alertID query parameter. Page_Load
 * builds the controls and child panels, Page_LoadComplete decides which panels show and reserves a
 * placeholder for each, and Page_Render writes the wrapper markup around those placeholders. The
 * child panels call back through the container interfaces to read the selection, report added or
 * changed alerts, and build URLs that carry the selected ID up to the outer container.
 */
using FM;
using System.Collections.Generic;
using System.Text;

namespace SolriVan.iService.WebApp.PageObject.Admin {
    public class Alert : PageObjectDynamic, AlertDetail.IContainer, AlertNew.IContainer,
      Table<SampleProxy.iService.AlertsList>.IContainer {
        /// <summary>
        /// Outer container that finally turns the collected query arguments into a URL.
        /// </summary>
        public IContainer container;

        public static readonly string parameterItemID = "alertID";
        /// <summary>
        /// Query value that opens the create form instead of selecting an alert.
        /// </summary>
        public static readonly string optionNewItem = "new";

        public Button newItem;
        public ViewStateVar<string> selectedItemID;
        public ViewStateVar<bool> showNew;
        public Table<SampleProxy.iService.AlertsList> panelList;
        public AlertDetail panelDetails;
        public AlertNew panelNew;

        public Alert(string ID, PageCommon Page, IContainer container) : base(ID, Page) {
            this.container = container;
        }

        override public void Page_Load() {
            base.Page_Load();
            // View-state variables are recreated on every request, so their keys must stay the
            // same between requests for values to survive postbacks.
            selectedItemID = new ViewStateVar<string>(ID + "SelectedID", null, Page);
            showNew = new ViewStateVar<bool>(ID + "ShowNew", false, Page);
            newItem = new Button(ID + "New", this, "New Alert", "new", "New",
              new EventFunc(this.New_Click));
            panelDetails = new AlertDetail(ID + "_Details", Page, this);
            panelNew = new AlertNew(ID + "_New", Page, this);
            panelList = new Table<SampleProxy.iService.AlertsList>(ID + "_List", Page, this,
                new string[] { "Alert Name", "Enabled" }, new string[] { "name", "enabled" },
                0, PageCommon.clearListAlerts);
            // Only the first request reads the URL. For example, ?alertID=new sets the selection
            // to "new" and opens the create form; postbacks keep whatever view state holds.
            if (!Page.IsPostBack) {
                selectedItemID.Set(Page.RequestParam(parameterItemID));
                showNew.Set(Compare.Comp(selectedItemID.Get(), optionNewItem));
            }
            panelDetails.Page_Load();
            panelNew.Page_Load();
            panelList.Page_Load();
        }

        public void Page_LoadComplete() {
            if (IsVisible()) {
                panelList.LoadItems(null);
                if (panelList.HaveAny()) {
                    AddPlaceholder();
                    panelList.Show(true, LastSpot());
                } else {
                    panelList.Show(false, null);
                }
                // Drops a selection that no longer matches a listed alert, such as a deleted one
                // or the "new" option value, unless an alert has that ID.
                if (selectedItemID.Get() != null && !panelList.HaveItem(selectedItemID.Get())) {
                    selectedItemID.Set(null);
                }
                // The create form and the detail editor are never shown together; the create form
                // wins while showNew is set.
                if (showNew.Get()) {
                    AddPlaceholder();
                    panelNew.Show(true, LastSpot());
                    panelDetails.Show(false, null);
                } else {
                    panelNew.Show(false, null);
                    if (panelList.HaveItem(selectedItemID.Get())) {
                        AddPlaceholder();
                        panelDetails.Show(true, LastSpot());
                    } else {
                        panelDetails.Show(false, null);
                    }
                }
            }
            base.Page_LoadComplete();
            panelDetails.Page_LoadComplete();
            panelNew.Page_LoadComplete();
        }

        public void Page_Render() {
            if (!IsVisible()) { return; }
            StringBuilder stb = new StringBuilder();
            AppendLine(stb, "<div class=\"admin-object admin-alert\">");
            // These WriteHtml calls use the same conditions and order as the AddPlaceholder calls
            // in Page_LoadComplete, so keep the two in step when adding or moving panels.
            if (panelList.IsVisible()) {
                WriteHtml(ref stb);
            } else {
                AppendLine(stb, "    <div class=\"empty-list\">No Alerts</div>");
            }
            if (showNew.Get()) {
                WriteHtml(ref stb);
            } else {
                // The New button posts to the URL built with showNewItem true, so the request
                // carries alertID=new.
                FormatLine(stb, "    <div class=\"new-button\">{0}</div>",
                  newItem.HtmlPost(MakeURL(true), true));
                if (panelDetails.IsVisible()) {
                    WriteHtml(ref stb);
                }
            }
            AppendLine(stb, "</div>");
            WriteHtml(ref stb);
            panelNew.Page_Render();
            panelList.Page_Render();
            panelDetails.Page_Render();
        }

        public void New_Click() {
            showNew.Set(true);
            // Asks the create form's name box to take focus when it is next shown.
            panelNew.name.takeFocus = true;
        }

        public SampleProxy.iService.AlertsList[] GetItems() {
            return Page.proxy.AlertsGetAll();
        }

        public string MakeURL(SampleProxy.iService.AlertsList item) {
            // Builds a URL that selects this list item by wrapping its ID in this panel's own
            // query parameters.
            List<object> stuff = Sample.Array.Make<object>(
              new QueryParameters(item.alertID, this));
            return container.MakeURL(stuff);
        }

        public string ItemID(SampleProxy.iService.AlertsList item) {
            return item.alertID;
        }

        public string ParentID(SampleProxy.iService.AlertsList item) {
            return null;
        }

        public bool IsSelected(SampleProxy.iService.AlertsList item) {
            return Compare.Comp(item.alertID, selectedItemID.Get());
        }

        public void CancelNewItem() {
            showNew.Set(false);
        }

        /// <summary>
        /// Called by the create form after the server accepts a new alert. It closes the form,
        /// clears the cached alert list so the new one appears, makes the editor reload, and
        /// selects the new ID.
        /// </summary>
        public void ItemAdded(string itemID) {
            showNew.Set(false);
            Page.ResetLists(PageCommon.clearListAlerts, null);
            panelDetails.SelectedItemChanged();
            selectedItemID.Set(itemID);
        }

        public string MakeURL(bool showNewItem) {
            // While the create form is open the URL carries "new"; otherwise it carries the
            // current selection, which may be null.
            return container.MakeURL(Sample.Array.Make<object>(new QueryParameters(
              showNewItem ? optionNewItem : selectedItemID.Get(), this)));
        }

        public string SelectedItemID() {
            return selectedItemID.Get();
        }

        public void ItemModified() {
            Page.ResetLists(PageCommon.clearListAlerts, null);
        }

        /// <summary>
        /// Adds alertID=&lt;id&gt; only for parameter objects created by this panel instance and
        /// skips an empty ID; other arguments are ignored so other panels can add their own
        /// options.
        /// </summary>
        new public void AddOptions(List<string> options, params object[] arguments) {
            foreach (object arg in arguments) {
                QueryParameters parameters = arg as QueryParameters;
                if (parameters != null) {
                    if (parameters.panel == this && parameters.itemID != "") {
                        options.Add(string.Format("{0}={1}", parameterItemID, parameters.itemID));
                    }
                }
            }
        }

        /// <summary>
        /// Adds this panel's selection to the arguments gathered by a child and passes the whole
        /// list on to the outer container.
        /// </summary>
        new public string MakeURL(List<object> arguments) {
            arguments.Add(new QueryParameters(selectedItemID.Get(), this));
            return container.MakeURL(arguments);
        }

        /// <summary>
        /// Query values for one Alert panel, matched by reference in AddOptions so each panel
        /// writes only its own ID.
        /// </summary>
        public class QueryParameters {
            public Alert panel;
            public string itemID = "";

            public QueryParameters(string itemID, Alert panel) {
                this.itemID = itemID;
                this.panel = panel;
            }
        }

        public interface IContainer {
            string MakeURL(List<object> arguments);
        }
    }
}
