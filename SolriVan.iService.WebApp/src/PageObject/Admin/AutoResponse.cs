/*
 * Shows the admin area for auto responses: a list of them for the selected segment, a detail
 * editor for the chosen one, a form for adding one, and a two-step delete. Page_Load builds the
 * buttons, view-state values and child panels, then passes the load down. Page_LoadComplete
 * decides which panels are shown and gives each one a placeholder. Page_Render writes the
 * surrounding markup in the same order, then lets each child render itself. The child panels and
 * the table call back through the container interfaces for the segment, the selection, URLs and
 * list resets. URLs pass upward through the parent container, with this panel adding its own
 * responseID option.
 */
namespace SolriVan.iService.WebApp.PageObject.Admin {
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Sample;

    /// <summary>
    /// Displays the list of autoresponses and the auto response details and new autoresponses.
    /// </summary>
    public class AutoResponse : PageObjectDynamic, AutoResponseDetail.IContainer, AutoResponseNew.IContainer, Table<SampleProxy.iService.AutoResponsesList>.IContainer {
        /// <summary>
        /// container parent
        /// </summary>
        public IContainer container;

        /// <summary>
        /// parameter for the query string
        /// </summary>
        public static readonly string parameterItemID = "responseID";
        /// <summary>
        /// parameter used to indicate a new item
        /// </summary>
        public static readonly string optionNewItem = "new";

        public Button newItem;
        public Button deleteEffect;
        public Button deleteConfirm;
        /// <summary>
        /// Holds the selected auto response ID across postbacks; it holds optionNewItem when the
        /// request asked for the new form.
        /// </summary>
        public ViewStateVar<string> selectedItemID;
        public ViewStateVar<bool> showNew;
        /// <summary>
        /// Holds the delete-effects result fetched by DeleteEffect_Click across postbacks; a
        /// non-null value makes Page_Render show the delete-effects block.
        /// </summary>
        public ViewStateVar<SampleProxy.iService.AutoResponsesDeleteEffectResult> deleteEffects;
        public Table<SampleProxy.iService.AutoResponsesList> panelList;
        public AutoResponseDetail panelDetails;
        public AutoResponseNew panelNew;

        /// <summary>
        /// panel for the autoresponses
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Page"></param>
        /// <param name="container"></param>
        public AutoResponse(string ID, PageCommon Page, IContainer container) : base(ID, Page) {
            this.container = container;
        }

        public override void Page_Load() {
            base.Page_Load();

            // These objects are rebuilt on every request, and the view-state keys built from ID
            // carry their values between postbacks.
            this.selectedItemID = new ViewStateVar<string>(ID + "SelectedID", null, Page);
            this.showNew = new ViewStateVar<bool>(ID + "ShowNew", false, Page);
            this.deleteEffects = new ViewStateVar<SampleProxy.iService.AutoResponsesDeleteEffectResult>(ID + "DeleteEffects", null, Page);
            newItem = new Button(ID + "New", this, "New Auto Response", "new", "New", New_Click);
            deleteEffect = new Button(ID + "Delete", this, "Delete Auto Response...", "delete-effect", "DeleteEffect", DeleteEffect_Click);
            deleteConfirm = new Button(ID + "Confirm", this, "Confirm Deletion", "delete-confirm", "DeleteConfirm", DeleteConfirm_Click);
            panelDetails = new AutoResponseDetail(ID + "_Details", Page, this);
            panelNew = new AutoResponseNew(ID + "_New", Page, this);
            // The table shows one column headed "Auto Response Name" and bound to the "name"
            // field, and is given PageCommon.clearListAutoResponses, the same key that ItemAdded
            // and ItemModified pass to Page.ResetLists.
            panelList = new Table<SampleProxy.iService.AutoResponsesList>(ID + "_List", Page, this, new string[] { "Auto Response Name" }, new string[] { "name" }, 0, PageCommon.clearListAutoResponses);

            // On a first load the selection comes from the query string; on postbacks the
            // view-state value is kept, so only this object's own handlers change it.
            if (!Page.IsPostBack) {
                // only a post back from this object can set the selected item.
                this.selectedItemID.Set(Page.RequestParam(AutoResponse.parameterItemID));
                // A request with responseID=new opens the new-item form; "new" is also stored as
                // the selected ID, and Page_LoadComplete clears it unless the list has an item
                // with that ID.
                this.showNew.Set(Compare.Comp(this.selectedItemID.Get(), AutoResponse.optionNewItem));
            }

            // pass it down
            panelDetails.Page_Load();
            panelNew.Page_Load();
            panelList.Page_Load();
        }

        /// <summary>
        /// tell all the child panels to load the items
        /// </summary>
        public void Page_LoadComplete() {
            // Visibility decisions are made here rather than in Page_Load, after any click
            // handlers have had the chance to change showNew or the selection.
            if (IsVisible()) {
                panelList.LoadItems(container.SelectedSegmentID());
                if (panelList.HaveAny()) {
                    // Each panel that is shown gets its own placeholder, in order: list first,
                    // then the new form or the details; Page_Render flushes its markup with
                    // WriteHtml under the same conditions.
                    AddPlaceholder();
                    panelList.Show(true, LastSpot());
                }
                else {
                    panelList.Show(false, null);
                }
                // Drops a selection that is not in the segment's current list, for example a
                // deleted item or an ID from another segment, so the details panel and delete
                // button are not offered for it.
                if (this.selectedItemID.Get() != null && !panelList.HaveItem(this.selectedItemID.Get())) {
                    this.selectedItemID.Set(null);
                }
                // The new form and the details panel never show together; the new form wins while
                // showNew is set.
                if (showNew.Get()) {
                    AddPlaceholder();
                    panelNew.Show(true, LastSpot());
                    panelDetails.Show(false, null);
                }
                else {
                    panelNew.Show(false, null);
                    if (panelList.HaveItem(this.selectedItemID.Get())) {
                        AddPlaceholder();
                        panelDetails.Show(true, LastSpot());
                    }
                    else {
                        panelDetails.Show(false, null);
                    }
                }
            }
            
            // Children complete after this object has chosen their visibility, so the details
            // panel only fetches data when it is actually shown.
            base.Page_LoadComplete();
            panelDetails.Page_LoadComplete();
            panelNew.Page_LoadComplete();
        }

        /// <summary>
        /// build the html and pass the page through
        /// </summary>
        public void Page_Render() {
            // When hidden, this object writes nothing, and its children's Page_Render is not
            // called either.
            if (!this.IsVisible()) {
                return;
            }

            StringBuilder builder = new StringBuilder();
            
            // add the top part and then see if there are active emails at all
            AppendLine(builder, "<div class=\"admin-object admin-response\">");
            if (panelList.IsVisible()) {
                // Flushes the markup built so far at the list panel's place; this must stay in
                // step with the list placeholder added in Page_LoadComplete.
                WriteHtml(ref builder);
            }
            else {
                AppendLine(builder, "    <div class=\"empty-list\">No Auto Responses</div>");
            }
            // show the new panel or a new item button
            if (showNew.Get()) {
                // When the new form is shown, the markup so far is flushed at its placeholder and
                // no new or delete buttons are written.
                WriteHtml(ref builder);
            }
            else {
                FormatLine(builder, "    <div class=\"new-button\">{0}", newItem.HtmlPost(MakeURL(true), true));
                // The delete button appears only when a selection exists; KeepNotNull lets a null
                // selection count as empty.
                if (selectedItemID.Get().KeepNotNull().Length > 0) {
                    FormatLine(builder, "        {0}", deleteEffect.HtmlPost(true));
                }
                AppendLine(builder, "    </div>");
                // The block lists every alert, topic, segment and website that refers to this
                // response, each as a link opening in a new window, with names and URLs
                // HTML-encoded.
                if (deleteEffects.Get() != null) {
                    AppendLine(builder, "    <div class=\"delete-effects\">");
                    AppendLine(builder, "        <p class=\"header\">Deleting this will affect the following:</p>");
                    AppendLine(builder, "        <div class=\"item-list\">Alerts that have an action that uses this auto response:<br /><ul>");
                    if (deleteEffects.Get().alert.Length < 1) AppendLine(builder, "            <li>None</li>");
                    else foreach (var alert in deleteEffects.Get().alert) {
                        FormatLine(builder, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", System.Web.HttpUtility.HtmlEncode(alert.name), System.Web.HttpUtility.HtmlEncode(string.Format("Admin.aspx?admin=alert&alertID={0}", alert.alertID)));
                    }
                    AppendLine(builder, "        </ul></div>");
                    // While any alert uses this response, only the alert list and a warning are
                    // shown and the confirm button is held back. Topics, segments and websites
                    // only lose the reference, so they are listed together with the confirm
                    // button.
                    if (deleteEffects.Get().alert.Length != 0) {
                        AppendLine(builder, "        <p class=\"warning\">Deletion cannot proceed until the alerts have been altered.</p>");
                        AppendLine(builder, "    </div>");
                    }
                    else {
                        AppendLine(builder, "        <div class=\"item-list\">Topics that use this auto response.  These topics will use the segment default auto acknowledgment or agent notification:<br /><ul>");
                        if (deleteEffects.Get().topic.Length < 1) AppendLine(builder, "            <li>None</li>");
                        else foreach (var topic in deleteEffects.Get().topic) {
                            FormatLine(builder, "            <li><a href=\"{2}\" target=\"_blank\">{0} - {1}</a></li>", System.Web.HttpUtility.HtmlEncode(topic.segmentName), System.Web.HttpUtility.HtmlEncode(topic.name), System.Web.HttpUtility.HtmlEncode(string.Format("admin#/segment/{0}/topic/{1}", topic.segmentID, topic.topicID)));
                        }
                        AppendLine(builder, "        </ul></div>");
                        AppendLine(builder, "        <div class=\"item-list\">Segments that use this as one of the default auto responses.  These segments will have no default auto response:<br /><ul>");
                        if (deleteEffects.Get().segment.Length < 1) AppendLine(builder, "            <li>None</li>");
                        else foreach (var segment in deleteEffects.Get().segment) {
                            FormatLine(builder, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", System.Web.HttpUtility.HtmlEncode(segment.name), System.Web.HttpUtility.HtmlEncode(string.Format("admin#/segment/{0}", segment.segmentID)));
                        }
                        AppendLine(builder, "        </ul></div>");
                        AppendLine(builder, "        <div class=\"item-list\">Websites that use this as the password reset notification.  These websites will have password reset disabled:<br /><ul>");
                        if (deleteEffects.Get().website.Length < 1) AppendLine(builder, "            <li>None</li>");
                        else foreach (var website in deleteEffects.Get().website) {
                            FormatLine(builder, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", System.Web.HttpUtility.HtmlEncode(website.name), System.Web.HttpUtility.HtmlEncode(string.Format("admin#/website/{0}", website.websiteID)));
                        }
                        AppendLine(builder, "        </ul></div>");
                        AppendLine(builder, "        <p class=\"warning\">Deletion is immediate and irrevocable upon confirmation.</p>");
                        FormatLine(builder, "        <p class=\"confirm\">{0}</p>", deleteConfirm.HtmlPost(true));
                        AppendLine(builder, "    </div>");
                    }
                }
                
                // Flushes at the details placeholder only when Page_LoadComplete showed the
                // details panel.
                if (panelDetails.IsVisible()) WriteHtml(ref builder);
            }
            AppendLine(builder, "</div>");
            // The closing tag goes out in a final flush, after every placeholder.
            WriteHtml(ref builder);

            panelNew.Page_Render();
            panelList.Page_Render();
            panelDetails.Page_Render();
        }

        public void New_Click() {
            // Clearing deleteEffects hides any pending delete confirmation once the new form
            // opens.
            this.showNew.Set(true);
            this.deleteEffects.Set(null);
            panelNew.name.takeFocus = true;
        }

        public void DeleteEffect_Click() {
            // Each array in the result goes through KeepNotNull, so Page_Render can read .Length
            // on every list without null checks.
            SampleProxy.iService.AutoResponsesDeleteEffectResult result = Page.proxy.AutoResponsesDeleteEffect(selectedItemID.Get()).KeepNotNull();
            result.alert = result.alert.KeepNotNull();
            result.topic = result.topic.KeepNotNull();
            result.segment = result.segment.KeepNotNull();
            result.website = result.website.KeepNotNull();
            this.deleteEffects.Set(result);
        }

        public void DeleteConfirm_Click() {
            // On success the redirect carries an empty item ID, which AddOptions leaves out, so
            // the page reloads with no selection; Redirect with true ends the current response.
            SampleProxy.iService.BoolWithErrorsResult result = Page.proxy.AutoResponsesDeleteConfirm(selectedItemID.Get()).KeepNotNull();
            if (result.success) {
                Page.Response.Redirect(container.MakeURL(new List<object> { new QueryParameters("", this) }), true);
            }
            else {
                Page.ShowErrors(result.errors);
                // After a failed delete the effects are fetched again, so the block shows the
                // references as they stand now next to the errors.
                DeleteEffect_Click();
            }
        }

        #region IContainer Members

        /// <summary>
        /// gets all the items
        /// </summary>
        /// <returns></returns>
        public SampleProxy.iService.AutoResponsesList[] GetItems() {
            // The table's items are limited to the segment chosen in the parent container.
            return Page.proxy.AutoResponsesGetAll(container.SelectedSegmentID());
        }

        /// <summary>
        /// makes a URL for the item to select it
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public string MakeURL(SampleProxy.iService.AutoResponsesList item) {
            // Builds the item's link by tagging its responseID with this panel and letting the
            // parent add the other query options.
            List<object> arguments = new List<object> { new QueryParameters(item.responseID, this) };
            return container.MakeURL(arguments);
        }

        /// <summary>
        /// gets the id of the item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public string ItemID(SampleProxy.iService.AutoResponsesList item) {
            return item.responseID;
        }

        /// <summary>
        /// gets the parent id of the item (null == unused).
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public string ParentID(SampleProxy.iService.AutoResponsesList item) {
            // Returning null keeps the table flat, with no parent grouping.
            return null;
        }

        /// <summary>
        /// check if it is highligted
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool IsSelected(SampleProxy.iService.AutoResponsesList item) {
            return Compare.Comp(item.responseID, selectedItemID.Get());
        }

        /// <summary>
        /// cancels the new item form
        /// </summary>
        public void CancelNewItem() {
            this.showNew.Set(false);
        }

        /// <summary>
        /// get rid of the new item form and select the new item
        /// </summary>
        /// <param name="itemID"></param>
        public void ItemAdded(string itemID) {
            // Order matters: the cached list is cleared so the new item appears, the details panel
            // is told to fetch again, and then the new ID is selected for the next
            // Page_LoadComplete.
            this.showNew.Set(false);
            Page.ResetLists(PageCommon.clearListAutoResponses, container.SelectedSegmentID());
            panelDetails.SelectedItemChanged();
            this.selectedItemID.Set(itemID);
        }

        /// <summary>
        /// make a url for force showing the new panel
        /// </summary>
        /// <param name="showNewItem"></param>
        /// <returns></returns>
        public string MakeURL(bool showNewItem) {
            // true gives a URL with responseID=new; false keeps the current selection, which the
            // new form's cancel button uses.
            return container.MakeURL(new List<object> { new QueryParameters(showNewItem ? optionNewItem : this.selectedItemID.Get(), this) });
        }

        /// <summary>
        /// Gets the selected item ID
        /// </summary>
        /// <returns></returns>
        public string SelectedItemID() {
            return this.selectedItemID.Get();
        }

        /// <summary>
        /// tell the container to update its lists
        /// </summary>
        public void ItemModified() {
            // Clears the cached list after a save so a renamed response shows its new name.
            Page.ResetLists(PageCommon.clearListAutoResponses, container.SelectedSegmentID());
        }

        /// <summary>
        /// gets the id of the currently selected segment
        /// </summary>
        /// <returns></returns>
        public string SelectedSegmentID() {
            return container.SelectedSegmentID();
        }

        #endregion

        #region container Members

        /// <summary>
        /// container for this page object
        /// </summary>
        public interface IContainer {
            /// <summary>
            /// make a url for the autoresponse
            /// </summary>
            /// <param name="arguments"></param>
            /// <returns></returns>
            string MakeURL(List<object> arguments);
            /// <summary>
            /// gets the id of the currently selected segment
            /// </summary>
            /// <returns></returns>
            string SelectedSegmentID();
        }

        #endregion

        #region IContainer Members


        /// <summary>
        /// Only parameters made by this panel with a non-empty ID add an option. For example, a
        /// QueryParameters("42", this) adds "responseID=42", while one with "" adds nothing.
        /// </summary>
        public void AddOptions(List<string> options, params object[] arguments) {
            foreach (var arg in arguments) {
                QueryParameters args = arg as QueryParameters;
                if (args != null && args.panel == this && args.itemID != "") {
                    options.Add(string.Format("{0}={1}", parameterItemID, args.itemID));
                }
            }
        }

        public string MakeURL(List<object> arguments) {
            // Appends the current selection to links built for the child panels, so following them
            // keeps this response selected; the list passed in is modified.
            arguments.Add(new QueryParameters(selectedItemID.Get(), this));
            return container.MakeURL(arguments);
        }

        #endregion

        /// <summary>
        /// Pairs an item ID with the panel that owns it, so that AddOptions in a shared argument
        /// list handles only its own entries.
        /// </summary>
        public class QueryParameters {
            public AutoResponse panel;
            public string itemID = "";
            public QueryParameters(string itemID, AutoResponse panel) {
                this.itemID = itemID;
                this.panel = panel;
            }
        }
    }}
