namespace SolriVan.iService.WebApp.PageObject
{
    public abstract class PageObject : System.Web.UI.ITemplate
    {
        /** UNIQUE IDENTIFIER */ public string ID;
        /** WEBSITE WE DISPLAY IN */ private PageCommon page;
        /** INSIDE OUR CONTROL IS A PANEL ALONE. WE USE THIS PANEL TO UPDATE OUR CONTENT */ private System.Web.UI.UpdatePanel updatePanel;
        private bool visible = false;
        private bool shown = false;
        /** SET TO TRUE IF CALLING FROM WITHIN A CALLBACK AND WE ARE THE ONES PERFORMING AN UPDATE */ public bool isUpdating = false;

        /** POINT THE CONTROL AT ITS 'CONTROLS' COLLECTION, AND IT WILL ADD ITS UPDATEPANEL AND ANY OTHER REQUIRED COMPONENTS */ public abstract void InstantiateIn(System.Web.UI.Control container);

        /** OVERRIDE: RETURN PARENT. THE GENERIC VERSION BELOW WALKS UP THE PARENTS */
        public virtual PageObject GetContainer()
        {
            return null;
        }
        public T GetContainer<T>() where T:class
        {
            // Walks up from the immediate container, not from this object. The result is the
            // nearest ancestor of type T.
            for (var check = GetContainer(); check != null; check = check.GetContainer())
                if (check is T)
                    return check as T;
            return null;
        }

        /** ONLY PLACE WHERE WE USE EVENTS. CONTROLS REGISTER EVENTS WITH US */
        public delegate void EventFunc();
        public delegate void EventFunc<T>(T eventName);
        public Sample.Hashtable<string, EventFunc> events = new Sample.Hashtable<string, EventFunc>();
        public Sample.Hashtable<string, EventFunc<string>> prefixEvents = new Sample.Hashtable<string, EventFunc<string>>();

        /** A LIST OF ALL INSTANCES IN OUR SYSTEM, WE CAN INDEX THIS BY NAME */
        public class List : SolriVan.Shared.iService.Objects.ByIDList<PageObject>
        {
            public override string GetID(PageObject obj){ return obj.ID; }
        }

        public PageObject(string ID, PageCommon Page)
        {
            this.ID = ID;
            this.page = Page;
            Page.allObjects.Add(this);
        }
        public virtual void Page_Load()
        {
            updatePanel = new System.Web.UI.UpdatePanel();
            updatePanel.ID = ID + "__Updater";
            // Conditional mode means the panel refreshes in a partial postback only when Update()
            // is called, or when a control inside it posts back.
            updatePanel.UpdateMode = System.Web.UI.UpdatePanelUpdateMode.Conditional;
            updatePanel.Page = Page;
        }

        /// <summary>
        /// Reads updatePanel, so it is only valid after Page_Load has run. Before that, updatePanel
        /// is null.
        /// </summary>
        public string PanelID {get{ return this.updatePanel.UniqueID; }} 
        public System.Web.UI.UpdatePanel UpdatePanel {get{ return this.updatePanel; }}

        public void AddCallback(string eventString, EventFunc eventFunc)
        {
            events.Add(eventString, eventFunc);
        }
        public void AddCallbackPrefix(string eventStringPrefix, EventFunc<string> eventFunc)
        {
            prefixEvents.Add(eventStringPrefix, eventFunc);
        }
        public virtual void InvokeCallback(string eventString)
        {
            // An exact match takes priority. Prefixes are only tried when no handler is registered
            // under the full string.
            var e = events[eventString];
            if (e != null)
                e.Invoke();
            else // WE CAN USE PARAMETERED CALLBACKS BY SPECIFING A PREFIX. THIS CHECKS FOR THEM
                foreach (string prefix in prefixEvents.Keys)
                    if (eventString.StartsWith(prefix))
                    {
                        // Only the first matching prefix runs, in the order the keys come out of
                        // the table. The text after the prefix is passed on, so "Sort_3" with
                        // prefix "Sort_" passes "3".
                        prefixEvents[prefix].Invoke(eventString.Substring(prefix.Length));
                        return;
                    }
        }

        /** USED BY CALLERS TO SET OUR POSITION */
        public bool IsVisible()
        {
            return visible;
        }

        public void Show(bool showIt, System.Web.UI.ControlCollection spot = null)
        {
            visible = showIt;
            // A second Show(true) after a first show returns early and leaves the panel in place.
            // Show(false) still updates visible, and it marks shown even though nothing is added.
            if (shown && showIt)
            {
                // This occurred once, and is invalid.
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return;
            }
            shown = true;
            if (showIt)
            {
                // The panel builds its content from this object's InstantiateIn. ContentTemplate
                // has to be set before the panel is added to the page's controls.
                updatePanel.ContentTemplate = this;
                spot.Add(updatePanel);
            }
        }
        public PageCommon Page
        {
            get
            {
                return page;
            }
        }

        /** WE USE THIS TO UPDATE OUR CONTENT AFTER A CALLBACK */
        public void Update()
        {
            isUpdating = true;
            this.updatePanel.Update();
        }
        public static void AppendLine(System.Text.StringBuilder html, string line) // SAVE TYPING SOME TEXT, KEEPS pointers SAFE
        {
            html.AppendLine(Sample.Pointer.KeepNotNull(line));
        }
        public static void FormatLine(System.Text.StringBuilder html, string line, params object[] parameters)
        {
            html.AppendLine(string.Format(line, parameters));
        }

        public static string AlterInlineImageReferences(string html, SampleProxy.iService.AttachmentList[] attachments)
        {
            if (html == null) // CALLER SUPPORT
                return null;

            // Replaces cid: references with links to File.aspx. Attachments with an empty
            // contentID are skipped.
            foreach (SampleProxy.iService.AttachmentList attachment in Sample.Pointer.KeepNotNull(attachments))
            {
                if (attachment.contentID != null && attachment.contentID.Length >= 1)
                {
                    string before = "src=\"cid:" + attachment.contentID + "\"";
                    // For example, contentID "a1", interaction 5 and file 9 turn src="cid:a1" into
                    // src="File.aspx?interactionID=5&fileID=9".
                    string after = "src=\"File.aspx?interactionID=" + attachment.interactionID + "&fileID=" + attachment.attachmentID + "\"";
                    html = html.Replace(before, after);
                }
            }
            return html;
        }

        public static SampleProxy.iService.AttachmentList[] RemoveInlineImageAttachments(SampleProxy.iService.AttachmentList[] detailsAttachment, string detailsBodyHtml)
        {
            System.Collections.Generic.List<SampleProxy.iService.AttachmentList> removingItems = new System.Collections.Generic.List<SampleProxy.iService.AttachmentList>();
            foreach (SampleProxy.iService.AttachmentList attach in Sample.Pointer.KeepNotNull(detailsAttachment))
            {
                // Attachments with no contentID are always kept in the result.
                if (Compare.Empty(attach.contentID) == false)
                {
                    string find = "src=\"cid:" + attach.contentID + "\"";
                    // An attachment whose cid is referenced inside the body is left out of the
                    // result. A null body keeps every attachment.
                    if (detailsBodyHtml != null && detailsBodyHtml.IndexOf(find) != -1)
                        continue;
                }

                removingItems.Add(attach);
            }
            return removingItems.ToArray();
        }

        /// <summary>
        /// Reverses AlterInlineImageReferences so the html refers to cid: again. It records each
        /// attachment that has a contentID in foundIDs, whether or not a replacement actually
        /// happened.
        /// </summary>
        public static string RestoreInlineImageReferences(string html, SampleProxy.iService.AttachmentList[] attachments, System.Collections.Generic.List<string> foundIDs)
        {
            foreach (SampleProxy.iService.AttachmentList attachment in Sample.Pointer.KeepNotNull(attachments))
            {
                if (attachment.contentID != null && attachment.contentID.Length >= 1)
                {
                    string before = "src=\"File.aspx?interactionID=" + attachment.interactionID + "&fileID=" + attachment.attachmentID + "\"";
                    string after = "src=\"cid:" + attachment.contentID + "\"";
                    html = Sample.Pointer.KeepNotNull(html).Replace(before, after);
                    // Also matches the form where the HTML encoder has written the ampersand in
                    // the query string as &amp;.
                    before = "src=\"File.aspx?interactionID=" + attachment.interactionID + "&amp;fileID=" + attachment.attachmentID + "\"";
                    html = html.Replace(before, after);
                    Sample.Pointer.KeepNotNull(foundIDs).Add(attachment.attachmentID);
                }
            }
            return html;
        }
    }

    /** A PageObject THAT IS FAMILIAR WITH EASE OF USE. */
    public abstract class PageObjectComplex : PageObject
    {
        /** TO LAY US OUT IN HTML, THIS OBJECT PROVIDES SPOTS FOR CALLER INPUT */
        protected System.Collections.Generic.List<System.Web.UI.LiteralControl> html = new System.Collections.Generic.List<System.Web.UI.LiteralControl>();
        protected System.Collections.Generic.List<System.Web.UI.WebControls.PlaceHolder> spot = new System.Collections.Generic.List<System.Web.UI.WebControls.PlaceHolder>();

        /** TRACKS ACTIVITY DURING InstantiateIn TO MAKE A SENSE OF THE HTML AS LAID OUT IN A CALLER'S INITIAL SetNumPlaceholders CALL */
        private int nextHtmlIndex;

        /** CONSTRUCTOR REQUIRES A NUMBER OF PLACEHOLDERS AS A HINT FOR LATER */
        public PageObjectComplex(string ID, PageCommon Page, int numPlaceHolders) : base(ID, Page) 
        {
            SetNumPlaceholders(numPlaceHolders); 
        }

        /** WE PROVIDE THIS IMPLEMENTATION FOR OUR CHILDREN TO MAKE EASY USE OF OUR HTML/SPOT COLLECTIONS */
        public sealed override void InstantiateIn(System.Web.UI.Control container)
        {
            // Interleaves literal and placeholder pairs by index. Each html[i] is the markup
            // written before spot[i], so the order of adds is the order of output.
            for (int i = 0; i < spot.Count; ++i)
            {
                container.Controls.Add(html[i]);
                container.Controls.Add(spot[i]); // I.E. IF AN HTML CONTROL [PlaceHolder ID="happy" /] IS FIRST, WE ADD HTML[0] AND SPOT[0] TO REPRESENT INSERTING [literal]spotForHappy[/literal] IN ITS PLACE
            }
            // Adds the trailing literal, so html must hold one more entry than spot. With zero
            // spots this still adds html[0], and it fails only if html is empty.
            container.Controls.Add(html[html.Count - 1]); // ADD THE FINAL HTML WE HAVE. WE EXPECT ONE MORE HTML THAN WE HAVE SPOTS.
        }

        /** SETS THE NUMBER OF LAID OUT PlaceHolders WE SHALL FIND */
        public void SetNumPlaceholders(int num)
        {
            // OUR HTML NEEDS TO APPEAR BEFORE/AFTER EACH TAG, SO WE GIVE IT A PLACE TO BE. THE CALLER DOESN'T CONCERN THEMSELVES WITH THIS DETAIL
            for (int i = 0; i < num; ++i)
            {
                html.Add(new System.Web.UI.LiteralControl());
                html[html.Count - 1].Page = Page;
                spot.Add(new System.Web.UI.WebControls.PlaceHolder());
                spot[spot.Count - 1].Page = Page;
            }
            // The extra literal comes after the last placeholder. For example, num = 2 gives html
            // of length 3 and spot of length 2.
            html.Add(new System.Web.UI.LiteralControl());
            html[html.Count - 1].Page = Page;
        }

        /** ADD WHATEVER WE'VE BEEN BUILDING WITH AppendLine, keep track of it for use by our InstantiateIn */
        public void WriteHtml(ref System.Text.StringBuilder html)
        {
            this.html[nextHtmlIndex].Text = html.ToString();
            // Each WriteHtml fills the next literal in sequence. Writing more times than there are
            // literals runs past the end of the list. Writing fewer leaves the later literals
            // empty.
            nextHtmlIndex++;        // WHEN INSTANTIATING, WE ARE FOLLOWING ALONG NEXT TO THE PLACEHOLDERS WE MADE IN SetNumPlaceholders, SO WITH EVERY WRITEHTML WE MOVE OUR MARK
            // Hands the caller a fresh builder through the ref parameter, so text appended after
            // this call goes into the next literal.
            html = new System.Text.StringBuilder();
        }
    }

    /** A PageObjectComplex THAT ADDS ITS PLACEHOLDERS AS IT GOES AND SHOWS ITSELF WHEN LOADING COMPLETES */
    public abstract class PageObjectDynamic : PageObjectComplex
    {
        private bool shown;
        private System.Web.UI.ControlCollection ourSpot;

        public PageObjectDynamic(string ID, PageCommon Page) : base(ID, Page, 0) { }

        public new bool IsVisible()
        {
            return shown;
        }
        /** WE ONLY REMEMBER WHERE TO SHOW, THE ACTUAL SHOW HAPPENS IN Page_LoadComplete */
        public new void Show(bool showIt, System.Web.UI.ControlCollection spot)
        {
            // Only records the request. base.Show runs in Page_LoadComplete, which holds the panel
            // back until the whole page has loaded.
            shown = showIt;
            ourSpot = spot;
        }
        public void Page_LoadComplete()
        {
            // Passes the remembered visibility and control collection to the base Show. If Show
            // was never called, this runs with false and a null collection.
            base.Show(shown, ourSpot);
        }

        /// <summary>
        /// Adds one spot and one literal together, so the count of literals stays one more than the
        /// count of spots. The new placeholder gets no Page assignment here, unlike in
        /// SetNumPlaceholders.
        /// </summary>
        public void AddPlaceholder()
        {
            spot.Add(new System.Web.UI.WebControls.PlaceHolder());
            html.Add(new System.Web.UI.LiteralControl());
            html[html.Count - 1].Page = Page;
        }
        public System.Web.UI.ControlCollection LastSpot()
        {
            if (spot.Count > 0)
                return spot[spot.Count - 1].Controls;
            return null;
        }

        /** TABBED PANEL HELPERS: OPEN THE TAB ROW, THEN THE BODY, THEN CLOSE */
        protected void RenderTabs1Open(ref System.Text.StringBuilder html, string tabClass)
        {
            FormatLine(html, "    <div class=\"{0}panel-tabs ng-cloak\">", tabClass == null ? "" : tabClass + " ");
            AppendLine(html, "        <table><tr>");
        }
        protected void RenderTabs2Body(ref System.Text.StringBuilder html, string contentClass)
        {
            AppendLine(html, "        </tr></table>");
            AppendLine(html, "    </div>");
            AppendLine(html, "    <div class=\"tabbed-body panel-border\">");
            AppendLine(html, "        <div class=\"tabbed-body-margin\">");
            FormatLine(html, "            <div class=\"tabbed-body-content{0}\">", contentClass == null ? "" : " " + contentClass);
        }
        protected void RenderTabs12Open(ref System.Text.StringBuilder html, string tabClass, string contentClass, params string[] tabsHtml)
        {
            FormatLine(html, "    <div class=\"{0}panel-tabs ng-cloak\">", tabClass == null ? "" : tabClass + " ");
            AppendLine(html, "        <table><tr>");
            foreach (string tab in tabsHtml)
                AppendLine(html, tab);
            AppendLine(html, "        </tr></table>");
            AppendLine(html, "    </div>");
            AppendLine(html, "    <div class=\"tabbed-body panel-border\">");
            AppendLine(html, "        <div class=\"tabbed-body-margin\">");
            FormatLine(html, "            <div class=\"tabbed-body-content{0}\">", contentClass == null ? "" : " " + contentClass);
        }
        protected void RenderTabs3Close(ref System.Text.StringBuilder html)
        {
            AppendLine(html, "            </div>");
            AppendLine(html, "        </div>");
            AppendLine(html, "    </div>");
        }
        /** CLOSES THE TAB ROW, OPENS THE BODY, LEAVES A SPOT FOR THE BODY CONTENT AND CLOSES AGAIN */
        protected void RenderTabs23Close(ref System.Text.StringBuilder html, string contentClass)
        {
            AppendLine(html, "        </tr></table>");
            AppendLine(html, "    </div>");
            AppendLine(html, "    <div class=\"tabbed-body panel-border\">");
            AppendLine(html, "        <div class=\"tabbed-body-margin\">");
            FormatLine(html, "            <div class=\"tabbed-body-content{0}\">", contentClass == null ? "" : " " + contentClass);
            // Writes the text so far into the current literal. A placeholder added by the caller
            // sits between this call and the closing divs that follow.
            WriteHtml(ref html);
            AppendLine(html, "            </div>");
            AppendLine(html, "        </div>");
            AppendLine(html, "    </div>");
        }
    }

    /** A PageObject THAT IS NOT FAMILIAR WITH HTML. YOU MUST ADD ALL ITS HTML MANUALLY, NO HTML/SPOT ASSISTANT */
    public abstract class PageObjectSimple : PageObject
    {
        // GIVE OUR PARENT OUR HTML. BY NOT PROVIDING A PLACEHOLDER, WE JUST ADD OUR HTML ALL IN ONE CHUNK, WHERE WE'RE CALLED
        public System.Web.UI.LiteralControl html = new System.Web.UI.LiteralControl();

        /** CONSTUCTOR ASSIGNS OUR HTML AN OBJECT TO READ WHEN REFERENCED LATER, IT'S LIKE A DATA-BINDING */
        public PageObjectSimple(string ID, PageCommon Page) : base(ID, Page) { html.Page = Page; }

        /** THE HTML WE SHALL ADD LOWER ON IN THE TREE */
        public sealed override void InstantiateIn(System.Web.UI.Control container)
        {
            if (container.Controls.Contains(html) == false)
                container.Controls.Add(html);
        }
    }

    /// <summary>
    /// A sortable table that can display a tree of rows. Rows are built once in LoadItems and kept
    /// in view state, so they survive postbacks until a registered clear sets them back to null.
    /// </summary>
    public class Table<T> : PageObjectSimple where T:class
    {
        /** TO USE THE TABLE, YOU MUST CREATE A CONTAINER OBJECT, AND IMPLEMENT THIS IN A WAY THAT THE TABLE CAN USE TO LOAD/DISPLAY/SERIALIZE ITEMS */
        public interface IContainer
        {
            T[] GetItems();
            string MakeURL(T item);
            string ItemID(T item);
            string ParentID(T item);
            bool IsSelected(T item);
        };

        public delegate string GetItemRowCssClass(T item);
        public Table<T>.IContainer container;
        public string[] columnNames;
        public string[] columnFieldNames;
        public int linkFieldIndex;                    // WE CAN USE ANY COLUMN FIELD AS THE HYPERLINK COLUMN.

        public Table(string ID, PageCommon Page, Table<T>.IContainer container, string[] columnNames, string[] columnFieldNames, int linkFieldIndex, string clearSet) : base(ID, Page)
        {
            this.container = container;
            this.columnFieldNames = columnFieldNames;
            this.columnNames = columnNames;
            this.linkFieldIndex = linkFieldIndex;
            this.clearSet = clearSet;
        }
            
        /* LETS THE CALLER ADD A CSS CLASS TO A ROW, i.e. TO MARK SELECTED CUSTOMERS */
        public GetItemRowCssClass getItemRowCssClass;
        public void SetGetItemRowCssClass(GetItemRowCssClass getItemRowCssClass) { this.getItemRowCssClass = getItemRowCssClass; }

        /** HOLDS OUR SORTING STATE FOR VIEW STATE */
        [System.Serializable]
        private class ViewState
        {
            public Row[] rows = null;
            public int[] sortOrder = new int[]{0};
            public string[] subsets = new string[0];
        }

        /** WE CAN CLEAR ONE OR MORE OF OUR SUBSETS */
        private void SetClearSubSets(params string[] clearSubsets)
        {
            state.subsets = clearSubsets;

            // With no subsets the clear is registered for the whole set. Otherwise it is
            // registered once per subset, and any of them resets the rows.
            if (clearSubsets.Length < 1)
                Page.ClearRegister(clearSet, /* NO SUBSET */ null, () => { state.rows = null; });

            foreach (var subset in state.subsets)
                Page.ClearRegister(clearSet, subset, () => { state.rows = null; });
        }
        /** OUR PARENT INGROUP */
        private string clearSet;

        private ViewStateVar<ViewState> viewState;
        private ViewState state;
        public override void Page_Load()
        {
            base.Page_Load();
            viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
            // Restores the saved state, or creates a new one, and stores the same instance again
            // so that later changes to state are the ones kept.
            this.state = Sample.Pointer.KeepNotNull(viewState.Get());
            viewState.Set(state);

            // Clears registered before the postback are registered again here, because the
            // registration is not held in view state.
            SetClearSubSets(state.subsets);
        }
        
        /** WE RENDER OUR TABLE SINCE WE HAVE NO INPUTS, WE DON'T HAVE CALLBACKS, SO THE ORDER MAKES NO DIFFERENCE */
        public void Page_Render()
        {
            if (IsVisible() == false)
                return;
            
            var html = new System.Text.StringBuilder();
            AppendLine(html, "<div class=\"item-table\">");
            AppendLine(html, "    <table class=\"item-table\">");
            if (columnNames != null)
            {
                AppendLine(html, "        <tr class=\"item-table-header\">");
                AppendLine(html, "            <td class=\"expand border\">&nbsp;</td>");
                for (int i = 0; i < columnFieldNames.Length; i++)
                {
                    // The sort links are built from columnFieldNames.Length, so columnNames needs
                    // at least that many entries.
                    string sort = Button.HtmlLink(true, true, columnNames[i], null, PanelID, ID, "Sort_" + i);
                    FormatLine(html, "            <td class=\"{0} border\">{1}</td>", columnFieldNames[i].ToLower(), sort); // i.e. <td class="lastname border">SORT_TEXT</td>
                }
                AppendLine(html, "        </tr>");
            }
            Row[] rows = Sample.Pointer.KeepNotNull(state.rows);
            // The colspan adds one for the expand column, so three fields give colspan 4.
            if (rows.Length == 0)
                FormatLine(html, "<tr class=\"empty\"><td class=\"empty border\" colspan=\"{0}\">{1}</td></tr>", (columnFieldNames.Length + /* EXTRA COLUMN */ 1).ToString(), "None");
            else
            {
                System.Reflection.PropertyInfo[] propertyInfo = new System.Reflection.PropertyInfo[columnFieldNames.Length];
                for (int i = 0; i < columnFieldNames.Length; i++) 
                    propertyInfo[i] = typeof(T).GetProperty(columnFieldNames[i]);
                bool isEven = false;
                foreach (var row in rows)
                    RenderItem(html, row, 0, ref isEven, propertyInfo);
            }
            AppendLine(html, "    </table>");
            AppendLine(html, "</div>");
            this.html.Text = html.ToString();
        }
        /** RECURSIVE FUNCTION CALLED BY Page_Render ABOVE, HELPS RENDER OUR TABLE. NOTE WE CAN CALL INTO OUR INTERFACE HERE */
        private void RenderItem(System.Text.StringBuilder html, Row row, int level, ref bool isEven, System.Reflection.PropertyInfo[] propertyInfo)
        {
            string itemClass = container.IsSelected(row.item) ? "item-table-selected" : (isEven ? "item-table-even" : "item-table-odd");
            // A row has an onclick only when it has children. The callback "Item_<id>" toggles
            // expanded in Item_Click.
            string onclick = (row.children != null && row.children.Length != 0) ? string.Format(" onclick=\"javascript:{0};\"", Javascript.AjaxToObj(PanelID, ID, "Item_" + container.ItemID(row.item))) : "";
            FormatLine(html, "        <tr class=\"item-table-item {0}{1}\">", itemClass, getItemRowCssClass != null ? " "+getItemRowCssClass(row.item) : "");
            AppendLine(html, "            <td class=\"expand border\">");
            // Top-level rows keep their button in the header-aligned expand column. Nested rows
            // place it inside the indent wrappers of the first cell.
            if (level == 0 && row.children != null && row.children.Length != 0)
                FormatLine(html, "                <div class=\"button sprite {0}\"{1}></div>", row.expanded ? "collapse" : "expand", onclick);
            AppendLine(html, "            </td>");
            // THE COLUMN ABOVE HOLDS THE [+][-] EXPAND/CONTRACT BUTTONS
            for (int i = 0; i < propertyInfo.Length; i++)
            {
                string itemValue = "";
                if (propertyInfo[i] != null)
                {
                    var val = propertyInfo[i].GetValue(row.item, null);
                    if (val != null)
                        itemValue = val.ToString();
                }
                if (i == linkFieldIndex)
                    itemValue = string.Format("<a href=\"{1}\">{0}</a>", SolriVan.Shared.Text.HtmlEncodeInsertSpaces(itemValue), container.MakeURL(row.item));
                else
                    itemValue = SolriVan.Shared.Text.HtmlEncodeInsertSpaces(itemValue);
                // The first cell of a row at depth level is wrapped in that many nested tables to
                // indent it. The closing loop below emits the same number of closing tags.
                for (int j = 0; i == 0 && j < level; j++)
                {
                    FormatLine(html, "        <td{0}>", j == 0 ? " class=\"border\"" : "");
                    AppendLine(html, "            <table><tr>");
                    AppendLine(html, "                <td class=\"expand\">");
                    if (j == level - 1 && row.children != null && row.children.Length != 0)
                        FormatLine(html, "                    <div class=\"button sprite {0}\"{1}></div>", row.expanded ? "collapse" : "expand", onclick);
                    AppendLine(html, "                </td>");
                }
                FormatLine(html, "            <td class=\"{0}{2}\">{1}</td>", columnFieldNames[i].ToLower(), itemValue, (level == 0 || i > 0) ? " border" : "");
                for (int j = 0; i == 0 && j < level; j++)
                    AppendLine(html, "        </tr></table></td>");
            }
            AppendLine(html, "        </tr>");
            // Alternates the even/odd classes through every rendered row, including child rows, in
            // the order they are shown.
            isEven = !isEven;
            if (row.expanded && row.children != null && row.children.Length > 0)
                foreach (var childRow in row.children)
                    RenderItem(html, childRow, level + 1, ref isEven, propertyInfo);
        }

        public override void InvokeCallback(string eventString)
        {
            // Registered handlers run first. The built-in Item_ and Sort_ events are then handled
            // even if a handler matched the same string.
            base.InvokeCallback(eventString);
            if (eventString.StartsWith("Item_"))
            {
                var itemID = eventString.Substring("Item_".Length);
                Item_Click(itemID);
                return;
            }
            if (eventString.StartsWith("Sort_"))
            {
                var columnIndex = 0;
                // A Sort_ suffix that is not a number is ignored.
                if (int.TryParse(eventString.Substring("Sort_".Length), out columnIndex) == false)
                    return;
                Sort_Click(columnIndex);
                return;
            }
        }
        /** USER PRESSED HYPERLINK TO CHANGE THE SORT ORDER */
        private void Sort_Click(int columnIndex)
        {
            // Codes at 1000000 and above mark a descending sort on column (code - 1000000). Lower
            // codes are ascending. For example, 1000002 means column 2, descending.
            state.sortOrder = SolriVan.Shared.ColumnSort.ModifySort(state.sortOrder, columnIndex, columnIndex + 1000000);
            SortRows(Sample.Pointer.KeepNotNull(state.rows));
            Update(); // RE-ORDER IS A CHANGE
        }
        /** CALLERS CAN ASK US TO RE-SORT OUR DATA, FOR EXAMPLE TO BRING THE SELECTED ROW TO THE TOP */
        public void Resort()
        {
            SortRows(Sample.Pointer.KeepNotNull(state.rows));
            Update(); // RE-ORDER IS A CHANGE
        }

        /** USER HAS CLICKED HYPERLINK TO EXPAND/CONTRACT A GROUP OF SUBITEMS */
        private void Item_Click(string itemID)
        {
            var row = GetRow(itemID);
            if (row != null)
            {
                row.expanded = !row.expanded;
                Update();
            }
        }

        /** USERS OF OUR CONTAINER OBJECT CAN ASK FOR INFORMATION ABOUT THE STATE OF OUR TABLE SO THEY CAN MAKE OTHER SITES CONSISTENT! */
        public bool HaveItem(string itemID)
        {
            var rows = Sample.Pointer.KeepNotNull(state.rows);
            return HaveItem(itemID, rows);
        }

        private bool HaveItem(string itemID, Row[] items) // RECURSIVE HELPER FUNCTION SO CONTAINER OBJECT FEELS NO BURDEN
        {
            foreach (var row in Sample.Pointer.KeepNotNull(items))
            {
                if (Compare.Comp(itemID, container.ItemID(row.item)))
                    return true;
                else if (HaveItem(itemID, row.children))
                    return true;
            }
            return false;
        }

        public bool HaveAny()
        {
            var rows = Sample.Pointer.KeepNotNull(state.rows);
            return rows.Length != 0;
        }

        public T GetFirst()
        {
            var rows = Sample.Pointer.KeepNotNull(state.rows);
            if (rows.Length < 1)
                return null;
            return rows[0].item;
        }

        /** LOAD OUR DATA INTO OUR VIEW STATE */
        public void LoadItems(string clearSubset = null)
        {
            // Data loads only once. It reloads only after a registered clear sets rows back to
            // null.
            if (state.rows != null) // WE ARE ALREADY FILLED
                return;
            var items = Sample.Pointer.KeepNotNull(container.GetItems());
            var childMap = new Sample.Hashtable<string, System.Collections.Generic.List<Row>>();
            var rootRows = new System.Collections.Generic.List<Row>();
            foreach (var item in items)
            {
                var row = new Row(item);
                string parentID = container.ParentID(item);
                // Items with no parent ID become root rows. An item whose parent ID matches no
                // loaded item is never shown.
                if (parentID == null || parentID.Length < 1)
                    rootRows.Add(row);
                else
                {
                    var childs = childMap[parentID];
                    if (childs == null)
                    {
                        childs = new System.Collections.Generic.List<Row>();
                        childMap[parentID] = childs;
                    }
                    childs.Add(row);
                }
            }
            var rows = rootRows.ToArray();
            // Roots are sorted before their children are attached. AddChildren sorts each child
            // list itself.
            SortRows(rows);
            AddChildren(rows, childMap);
            state.rows = rows;

            SetClearSubSets(clearSubset);
        }

        private void AddChildren(Row[] rows, Sample.Hashtable<string, System.Collections.Generic.List<Row>> childMap)
        {
            foreach (var row in rows)
            {
                string itemID = container.ItemID(row.item);
                // Two items that each list the other as parent are never reached. An item that
                // lists itself as parent recurses without end.
                var childs = childMap[itemID];
                if (childs != null && childs.Count > 0)
                {
                    row.children = childs.ToArray();
                    SortRows(row.children);
                    AddChildren(row.children, childMap);
                }
            }
        }

        /** SORT ROWS ACCORDING TO USER SELECTION */
        private void SortRows(Row[] rows)
        {
            int[] so = state.sortOrder;
            var sortProperties = new System.Reflection.PropertyInfo[so.Length];
            var isSortGreater = new bool[sortProperties.Length];
            for (int i = 0; i < so.Length; i++)
            {
                // Decodes the sort order stored by ModifySort. A column index outside
                // columnFieldNames throws here.
                if (so[i] >= 1000000)
                {
                    isSortGreater[i] = false;
                    sortProperties[i] = typeof(T).GetProperty(columnFieldNames[so[i] - 1000000]);
                }
                else
                {
                    isSortGreater[i] = true;
                    sortProperties[i] = typeof(T).GetProperty(columnFieldNames[so[i]]);
                }
            }
            SortRows(rows, sortProperties, isSortGreater);
        }

        private class CompareProperties : System.Collections.Generic.IComparer<Row>
        {
            public System.Reflection.PropertyInfo[] properties;
            public bool[] isSortGreater;
            public CompareProperties(System.Reflection.PropertyInfo[] properties, bool[] isSortGreater)
            {
                this.properties = properties;
                this.isSortGreater = isSortGreater;
            }
            public int Compare(Row x, Row y)
            {
                for (int i = 0; i < Sample.Pointer.KeepNotNull(properties).Length; i++)
                {
                    var prop = properties[i];
                    if (prop == null)
                        continue;
                    object xVal = prop.GetValue(x.item, null);
                    object yVal = prop.GetValue(y.item, null);
                    // Nulls sort first in ascending order and last in descending order. Two nulls
                    // fall through to the next sort key.
                    if (xVal == null)
                    {
                        if (yVal != null)
                            return isSortGreater[i] ? -1 : 1;
                    }
                    else if (yVal == null)
                        return isSortGreater[i] ? 1 : -1;
                    else
                    {
                        int comp = 0;
                        // Int properties compare numerically. Everything else compares as text,
                        // ignoring case, so 10 comes before 9 for non-int numbers.
                        if (prop.PropertyType.Equals(typeof(int)))
                            comp = ((int)xVal).CompareTo((int)yVal);
                        else
                            comp = System.String.Compare(xVal.ToString(), yVal.ToString(), /* IGNORE CASE */ true);
                        if (comp != 0)
                            return (comp < 0 ? -1 : 1) * (isSortGreater[i] ? 1 : -1);
                    }
                }
                return 0;
            }
        };

        /** RECURSIVE HELPER FUNCTION SORTS ROWs BY sortProperties AND THEN APPLIES THE SAME ORDER TO ALL CHILD ROWs */
        private void SortRows(Row[] rows, System.Reflection.PropertyInfo[] sortProperties, bool[] isSortGreater)
        {
            System.Array.Sort(rows, new CompareProperties(sortProperties, isSortGreater));
            foreach (var row in rows)
            {
                if (row.children != null && row.children.Length != 0)
                    SortRows(row.children, sortProperties, isSortGreater);
            }
        }

        /** ROWS CAN BE DEFINED IN A TREE, SO WE ALLOW THE CALLER TO NEED EASE OF USE REQUIREMENTS FILTERED THROUGH US */
        public T GetItem(string itemID)
        {
            var row = GetRow(itemID);
            if (row != null)
                return row.item;
            return null;
        }
        public T[] GetRootItems()
        {
            var items = new System.Collections.Generic.List<T>();
            foreach (var row in Sample.Pointer.KeepNotNull(state.rows))
                items.Add(row.item);
            return items.ToArray();
        }
        public T[] GetTree(string itemID)
        {
            var items = new System.Collections.Generic.List<T>();
            // Returns the chosen row and all its descendants, in the order Set.RemoveAny yields
            // them. This is not display order.
            var open = new Sample.Set<Row>();
            var first = GetRow(itemID);
            if (first == null)
                return new T[0];
            open.Add(first);

            while (open.Count > 0)
            {
                var row = open.RemoveAny();
                items.Add(row.item);
                foreach (var child in Sample.Pointer.KeepNotNull(row.children))
                    open.Add(child);
            }
            return items.ToArray();
        }

        /** HELPER FUNCTIONS TO LOCATE ROW */
        private Row GetRow(string itemID)
        {
            var rows = Sample.Pointer.KeepNotNull(state.rows);
            return GetRow(itemID, rows);
        }
        private Row GetRow(string itemID, Row[] items) // RECURSIVE HELPER FUNCTION SO CONTAINER OBJECT FEELS NO BURDEN
        {
            foreach (var row in Sample.Pointer.KeepNotNull(items))
            {
                if (Compare.Comp(itemID, container.ItemID(row.item)))
                    return row;
                var db = GetRow(itemID, row.children);
                if (db != null)
                    return db;
            }
            return null;
        }

        public void AddRow(T item)
        {
            var row = new Row(item);
            var newrows = new System.Collections.Generic.List<Row>(Sample.Pointer.KeepNotNull(state.rows));
            // The new row is appended without sorting and without parent linkage, and it stays
            // where it is until the next Resort.
            newrows.Add(row);
            state.rows = newrows.ToArray();
            Update();
        }

        /** A ROW HOLDS A ROW IN A TABLE, THEORETICALLY SUPPORTING TREES */
        [System.Serializable]
        public class Row
        {
            public Row(T item)
            {
                this.item = item;
            }
            /** T IN OUR CONTAINER THAT WE DISPLAY */
            public T item;
            /** CHILD ROWS TO DISPLAY BELOW US */
            public Row[] children;
            /** TRUE IF OUR CHILD ROWS ARE DISPLAYED */
            public bool expanded = true;
        };
    };


    public class Form : PageObjectDynamic
    {
        public interface IContainer
        {
            string GetFormID(Form form);
            void FormCancel(Form form);
            void FormOK(Form form, Sample.StringTable<string> inputs);
        }

        public Form(string ID, PageCommon Page, IContainer container)
        : base(ID, Page)
        {
            this.container = container;
        }
        private static readonly string eventCancel = "Cancel", eventOK = "OK";

        private IContainer container;

        [System.Serializable] public class ViewState
        {
            public string html;
        }
        private ViewStateVar<ViewState> viewState;
        private ViewState state;
        public override void Page_Load()
        {
            base.Page_Load();
            viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
            state = Sample.Pointer.KeepNotNull(viewState.Get());
            viewState.Set(state);
        }
        public void Page_LoadComplete()
        {       
            // The server form is fetched only once. Its html is kept in view state for the
            // postbacks that follow.
            if (IsVisible() && state.html == null)
            {
                var formsDisplay = Page.proxy.FormsDisplay(container.GetFormID(this), null);
                formsDisplay = Sample.Pointer.KeepNotNull(formsDisplay);
                formsDisplay.body = Sample.Pointer.KeepNotNull(formsDisplay.body);
                state.html = formsDisplay.body;
            }
            base.Page_LoadComplete();
        }
        public void Page_Render()
        {
            if (IsVisible() == false)
                return;
            var html = new System.Text.StringBuilder();
            AppendLine(html, "<div class=\"user-form\">");
            AppendLine(html, state.html);

            // Submit posts the form so that its inputs reach Request.Form. Cancel is a link and
            // sends no inputs.
            FormatLine(html, "    {0} &nbsp; {1}", Button.HtmlPost(true, "Submit", "button-ok", ID, ID, eventOK), Button.HtmlLink(true, false, "Cancel", "button-cancel", ID, ID, eventCancel));
            AppendLine(html, "</div>");
            WriteHtml(ref html);
        }
        public override void InvokeCallback(string eventString)
        {
            if (Compare.Comp(eventString, eventCancel))
            {
                container.FormCancel(this);
                return;
            }
            if (Compare.Comp(eventString, eventOK))
            {
                // Update runs after the container handles the data, so changes the container makes
                // to this form are refreshed.
                container.FormOK(this, GetData());
                Update();
                return;
            }
            base.InvokeCallback(eventString);
        }
        private Sample.StringTable<string> GetData()
        {
            var data = new Sample.StringTable<string>();
            foreach (string key in Page.Request.Form.AllKeys)
            {
                // Skips keys starting with "__", which the framework uses for its hidden fields
                // such as view state. Every other posted field on the page is included.
                if (key != null && key.Length >= 1 && key.StartsWith("__") == false)
                    data[key] = Page.Request.Form[key];
            }
            return data;
        }
        public void Clear()
        {
            // Only view-state keys that begin with ID + "ContactProperty" are reset.
            var prefix = ID + "ContactProperty";
            foreach (string key in Page.ViewState.Keys)
                if (key.StartsWith(prefix))
                    Page.ViewState[key] = null;
        }
    }
}
