/*
 * Runs the admin panel that lists a segment's filters, opens a form for a new filter or shows the
 * selected filter's details, and handles deletion in two steps. Page_Load builds the controls and
 * child panels and reads state held in view state. Page_LoadComplete decides which panels are
 * shown and reserves their spots. Page_Render then writes this panel's markup around those spots
 * and has each child render itself. The list, new and detail panels call back into this class
 * through their container interfaces, and the host supplies URL building and the selected segment.
 */
using System;
using System.Collections.Generic;

namespace SolriVan.iService.WebApp.PageObject.Admin {
    public class FilterFilter : PageObjectDynamic, FilterFilterDetail.IContainer, FilterFilterNew.IContainer, Table<SampleProxy.iService.FiltersList>.IContainer {
        /// <summary>
        /// Query-string key used both to read the initial selection and to write it back into URLs
        /// in AddOptions.
        /// </summary>
        public static readonly string parameterItemID = "filterID";
        /// <summary>
        /// Sentinel value of the filterID parameter that opens the new-filter form instead of
        /// selecting a filter.
        /// </summary>
        public static readonly string optionNewItem = "new";
        public FilterFilter.IContainer container;
        public Button newItem;
        public Button deleteEffect;
        public Button deleteConfirm;
        public ViewStateVar<string> selectedItemID;
        public ViewStateVar<bool> showNew;
        /// <summary>
        /// Result of the last delete-effect query; while it is non-null, Page_Render shows the
        /// confirmation block, so it persists across postbacks until New_Click clears it.
        /// </summary>
        public ViewStateVar<SampleProxy.iService.FiltersDeleteEffectResult> deleteEffects;

        public Table<SampleProxy.iService.FiltersList> panelList;
        public FilterFilterDetail panelDetails;
        public FilterFilterNew panelNew;

        public FilterFilter(string ID, PageCommon Page, FilterFilter.IContainer container) : 
                base(ID, Page) {
            this.container = container;
        }

        public override void Page_Load() {
            base.Page_Load();
            selectedItemID = new ViewStateVar<string>(ID+"SelectedID", null, Page);
            showNew = new ViewStateVar<bool>(ID+"ShowNew", false, Page);
            deleteEffects = new ViewStateVar<SampleProxy.iService.FiltersDeleteEffectResult>(ID + "DeleteEffects", null, Page);
            newItem = new Button(ID+"New", this, "New Filter", "new", "New", New_Click);
            deleteEffect = new Button(ID+"Delete", this, "Delete Filter...", "delete-effect", "DeleteEffect", DeleteEffect_Click);
            deleteConfirm = new Button(ID+"Confirm", this, "Confirm Deletion", "delete-confirm", "DeleteConfirm", DeleteConfirm_Click);
            panelDetails = new FilterFilterDetail(ID+"_Details", Page, this);
            panelNew = new FilterFilterNew(ID+"_New", Page, this);
            // Columns pair the header "Filter Name" with field "name" and "ID" with "filterID";
            // clearListFilterGroups is the same list key that ResetLists clears after adds and
            // edits.
            panelList = new Table<SampleProxy.iService.FiltersList>(ID+"_List", Page, this, new string[] { "Filter Name", "ID" }, new string[] { "name", "filterID" }, 0, PageCommon.clearListFilterGroups);
            // Only a first request seeds the selection from the URL; postbacks keep the values
            // already held in view state.
            if(! Page.IsPostBack) {
                selectedItemID.Set(Page.RequestParam(parameterItemID));
                // For example, a request with filterID=new makes showNew true and opens the
                // new-filter form.
                showNew.Set(Compare.Comp(selectedItemID.Get(), optionNewItem));
            }
            panelDetails.Page_Load();
            panelNew.Page_Load();
            panelList.Page_Load();
        }

        public void Page_LoadComplete() {
            if(IsVisible()) {
                panelList.LoadItems(container.SelectedSegmentID());
                if(panelList.HaveAny()) {
                    AddPlaceholder();
                    panelList.Show(true, LastSpot());
                } else
                    panelList.Show(false, null);
                // Drops a selection that is not among the filters just loaded for the segment, so
                // the delete button and details panel are not offered for it.
                if(selectedItemID.Get() != null && !panelList.HaveItem(selectedItemID.Get()))
                    selectedItemID.Set(null);
                // The new form and the details panel are exclusive. With showNew set, details stay
                // hidden even when a filter is selected.
                if(showNew.Get()) {
                    AddPlaceholder();
                    panelNew.Show(true, LastSpot());
                    panelDetails.Show(false, null);
                } else {  // show one or the other, never both:
                    panelNew.Show(false, null);
                    // This also covers a selection cleared above, which HaveItem does not find, so
                    // details are hidden.
                    if(panelList.HaveItem(selectedItemID.Get())) {
                        AddPlaceholder();
                        panelDetails.Show(true, LastSpot());
                    } else
                        panelDetails.Show(false, null);
                }
            }
            base.Page_LoadComplete();
            panelDetails.Page_LoadComplete();
            panelNew.Page_LoadComplete();
        }

        /// <summary>
        /// The WriteHtml calls fall where the list, new and detail panels sit, in the same order
        /// and under matching conditions as the AddPlaceholder calls in Page_LoadComplete.
        /// </summary>
        public void Page_Render() {
            if(! IsVisible())
                return;
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            AppendLine(text, "<div class=\"admin-object admin-filter-filter\">");
            if(panelList.IsVisible())
                WriteHtml(ref text);
            else
                AppendLine(text, "    <div class=\"empty-list\">No Filters</div>");
            if(showNew.Get())
                WriteHtml(ref text);
            else {
                // MakeURL(true) gives the new button a URL whose filterID is "new".
                FormatLine(text, "    <div class=\"new-button\">{0}", newItem.HtmlPost(MakeURL(true), true));
                // The delete button is offered only when a filter ID is selected.
                if(Sample.Pointer.KeepNotNull(selectedItemID.Get()).Length > 0)
                    FormatLine(text, "        {0}", deleteEffect.HtmlAjax(true));
                AppendLine(text, "    </div>");
                if(deleteEffects.Get() != null) {
                    AppendLine(text, "    <div class=\"delete-effects\">");
                    AppendLine(text, "        <p class=\"header\">Deleting this will affect the following:</p>");
                    AppendLine(text, "        <div class=\"item-list\">Topics that use this filter.  These topics will be set to have no filter:<br /><ul>");
                    // These Length checks rely on DeleteEffect_Click having passed each effect
                    // array through KeepNotNull before storing it.
                    if(deleteEffects.Get().topic.Length < 1)
                        AppendLine(text, "            <li>None</li>");
                    else
                        foreach(SampleProxy.iService.TopicsList effect in deleteEffects.Get().topic)
                            FormatLine(text, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", System.Web.HttpUtility.HtmlEncode(effect.name), System.Web.HttpUtility.HtmlEncode(String.Format("admin#/segment/{0}/topic/{1}", effect.segmentID, effect.topicID)));
                    AppendLine(text, "        </ul></div>");
                    AppendLine(text, "        <div class=\"item-list\">Mailboxes that use this filter.  These mailboxes will be set to have no filter:<br /><ul>");
                    if(deleteEffects.Get().mailbox.Length < 1)
                        AppendLine(text, "            <li>None</li>");
                    else
                        foreach(SampleProxy.iService.MailboxesList effect in deleteEffects.Get().mailbox)
                            FormatLine(text, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", System.Web.HttpUtility.HtmlEncode(effect.name), System.Web.HttpUtility.HtmlEncode(String.Format("admin#/segment/{0}/mailbox/{1}", effect.segmentID, effect.mailboxID)));
                    AppendLine(text, "        </ul></div>");
                    AppendLine(text, "        <div class=\"item-list\">Filter groups that use this filter.  The filter will be removed from these filter groups:<br /><ul>");
                    if(deleteEffects.Get().filterGroup.Length < 1)
                        AppendLine(text, "            <li>None</li>");
                    else
                        foreach(SampleProxy.iService.FiltersGroupsList effect in deleteEffects.Get().filterGroup)
                            FormatLine(text, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", System.Web.HttpUtility.HtmlEncode(effect.name), System.Web.HttpUtility.HtmlEncode(String.Format("Admin.aspx?segmentID={0}&segtab=filter&filterTab=group&groupID={1}", effect.segmentID, effect.filterID)));
                    AppendLine(text, "        </ul></div>");
                    AppendLine(text, "        <p class=\"warning\">Deletion is immediate and irrevocable upon confirmation.</p>");
                    FormatLine(text, "        <p class=\"confirm\">{0}</p>", deleteConfirm.HtmlPost(true));
                    AppendLine(text, "    </div>");
                }
                if(panelDetails.IsVisible())
                    WriteHtml(ref text);
            }
            AppendLine(text, "</div>");
            WriteHtml(ref text);
            panelNew.Page_Render();
            panelList.Page_Render();
            panelDetails.Page_Render();
        }

        /// <summary>
        /// Opening the form discards any pending delete confirmation and moves focus to the new
        /// name box.
        /// </summary>
        public void New_Click() {
            showNew.Set(true);
            deleteEffects.Set(null);
            panelNew.name.takeFocus = true;
        }

        /// <summary>
        /// Fetches what deleting the selected filter would touch and replaces each result array
        /// that might be null, so Page_Render can read Length and iterate. Storing the result in
        /// view state keeps the confirmation block shown on later postbacks.
        /// </summary>
        public void DeleteEffect_Click() {
            SampleProxy.iService.FiltersDeleteEffectResult effectList = Sample.Pointer.KeepNotNull(Page.proxy.FiltersDeleteEffect(selectedItemID.Get()));
            effectList.alert = Sample.Pointer.KeepNotNull(effectList.alert);
            effectList.filter = Sample.Pointer.KeepNotNull(effectList.filter);
            effectList.filterGroup = Sample.Pointer.KeepNotNull(effectList.filterGroup);
            effectList.mailbox = Sample.Pointer.KeepNotNull(effectList.mailbox);
            effectList.topic = Sample.Pointer.KeepNotNull(effectList.topic);
            deleteEffects.Set(effectList);
            Update();
        }

        public void DeleteConfirm_Click() {
            // On success, the redirect passes a QueryParameters with an empty itemID, which
            // AddOptions skips, so that entry adds no filterID option. On failure, the errors are
            // shown and the effect list is queried again.
            SampleProxy.iService.BoolWithErrorsResult r = Sample.Pointer.KeepNotNull(Page.proxy.FiltersDeleteConfirm(selectedItemID.Get()));
            if(r.success)
                Page.Response.Redirect(container.MakeURL(Sample.Array.Make<object>(new QueryParameters("", this))), true);
            else {
                Page.ShowErrors(r.errors);
                DeleteEffect_Click();
            }
        }
        #region Table Container:
        /// <summary>
        /// Table callbacks: rows come from the selected segment's filters and are keyed and matched
        /// by filterID. The rows have no parents.
        /// </summary>
        public SampleProxy.iService.FiltersList[] GetItems() {
            return Page.proxy.FiltersGetAll(container.SelectedSegmentID());
        }
        public string MakeURL(SampleProxy.iService.FiltersList item) {
            // Each row's URL carries that row's own filterID in place of the current selection.
            List<object> args = Sample.Array.Make<object>(new QueryParameters(item.filterID, this));
            return container.MakeURL(args);
        }
        public string ItemID(SampleProxy.iService.FiltersList item) {
            return item.filterID;
        }
        public string ParentID(SampleProxy.iService.FiltersList item) {
            return null;
        }
        public bool IsSelected(SampleProxy.iService.FiltersList item) {
            return Compare.Comp(item.filterID, selectedItemID.Get());
        }
        #endregion
        #region FilterFilterNew Container:
        public void CancelNewItem() {
            showNew.Set(false);
        }
        /// <summary>
        /// Closes the form, refreshes the cached lists and marks the details stale, then selects
        /// the new filter. The next Page_LoadComplete therefore shows its details and reloads them
        /// from the server.
        /// </summary>
        public void ItemAdded(string itemID) {
            showNew.Set(false);
            Page.ResetLists(PageCommon.clearListFilterGroups, container.SelectedSegmentID());
            panelDetails.SelectedItemChanged();
            selectedItemID.Set(itemID);
        }
        #endregion
        #region FilterFilterDetail Container:
        /// <summary>
        /// For example, true yields filterID=new, while false keeps the current selection, as used
        /// by the new form's cancel link.
        /// </summary>
        public string MakeURL(bool showNewItem) {
            return container.MakeURL(Sample.Array.Make<object>(new QueryParameters(showNewItem ? optionNewItem : selectedItemID.Get(), this)));
        }
        public string SelectedItemID() {
            return selectedItemID.Get();
        }
        /// <summary>
        /// After a save, the cached filter lists are cleared so the table and names reflect the
        /// change.
        /// </summary>
        public void ItemModified() {
            Page.ResetLists(PageCommon.clearListFilterGroups, container.SelectedSegmentID());
        }
        #endregion
        #region Container Functions:
        /// <summary>
        /// Adds one "filterID=&lt;id&gt;" option for each QueryParameters owned by this panel that
        /// has a non-empty ID. Entries from other panels and other argument types are ignored. For
        /// example, QueryParameters("42", this) adds "filterID=42".
        /// </summary>
        public void AddOptions(List<string> options, params object[] arguments) {
            foreach(object parameters in arguments) {
                QueryParameters p = parameters as QueryParameters;
                if(p != null && p.panel == this && p.itemID != "")
                    options.Add(String.Format("{0}={1}", parameterItemID, p.itemID));
            }
        }
        /// <summary>
        /// Appends the current selection so that URLs built through this panel keep this panel's
        /// filter selected.
        /// </summary>
        public string MakeURL(List<object> arguments) {
            arguments.Add(new QueryParameters(selectedItemID.Get(), this));
            return container.MakeURL(arguments);
        }
        public string SelectedSegmentID() {
            return container.SelectedSegmentID();
        }
        #endregion
        /// <summary>
        /// Pairs an item ID with the panel that owns it, so AddOptions uses only its own entries.
        /// An empty itemID, the default, contributes no option.
        /// </summary>
        public class QueryParameters {
            public string itemID = "";
            public FilterFilter panel;
            public QueryParameters(string itemID, FilterFilter panel) {
                this.itemID = itemID;
                this.panel = panel;
            }
        }
        public interface IContainer {
            string MakeURL(List<object> arguments);
            string SelectedSegmentID();
        }
    }
}
