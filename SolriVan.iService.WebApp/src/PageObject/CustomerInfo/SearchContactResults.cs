/*
 * Shows contact search results as a page panel: a paged, sortable HTML table with optional per-row
 * checkboxes. The current rows, sort order and result counts are kept in view state between
 * requests. The host supplies the search parameters and each contact's link through IContainer. On
 * load the panel rebuilds its state, page links, sort buttons and checkboxes. The header and page
 * handlers change the sort or page, drop the stored rows and call Update, so Page_LoadComplete
 * fetches again through GetResults before Page_Render writes the table.
 */
namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using SolriVan.Shared;
    using Sample;

    public class SearchContactResults : PageObjectDynamic
    {
        /// <summary>
        /// Host callback used for the search parameters in GetResults and for each contact's link
        /// in Page_Render.
        /// </summary>
        private IContainer container;

        /// <summary>
        /// Stored under ID + "State"; state is the instance restored from it in Page_Load.
        /// </summary>
        private ViewStateVar<ViewState> viewState;
        private ViewState state;

        /// <summary>
        /// Decides whether rows get a CheckBox in Data.Contact.Page_Load, whether an extra check
        /// column is rendered, and whether SelectedContactIDs and ClearData touch view state.
        /// </summary>
        public bool haveCheckboxes;

        /// <summary>
        /// Both constructors overwrite this default; it must be positive because GetResults divides
        /// by it.
        /// </summary>
        private int numResultsPerPage = 20;

        public PageLinks resultPageLinks;
        public Button headerName;
        public Button headerEmail;
        public Button headerCompany;
        public Button headerAddress;
        public Button headerPhone;

        /// <summary>
        /// Filled by ColumnSort.MakeLabels in Page_LoadComplete; Page_Render reads it by every
        /// forward and reverse column value.
        /// </summary>
        public Hashtable<SampleProxy.iService.ContactSortColumn, string> sortMessages = new Hashtable<SampleProxy.iService.ContactSortColumn, string>();

        /// <summary>
        /// Set in Page_Load when rows were restored from view state; GetResults then runs in
        /// Page_LoadComplete only if those rows have since been cleared.
        /// </summary>
        public bool doSearchNow;

        /// <summary>
        /// Set to true by the sort and page handlers and passed as the last argument of the service
        /// search call.
        /// </summary>
        protected bool useCached;

        public SearchContactResults(
            string ID,
            PageCommon Page,
            int numResultsPerPage,
            IContainer container
            )
            : base(ID, Page)
        {
            this.container = container;
            this.numResultsPerPage = numResultsPerPage;
        }

        public SearchContactResults(
            string ID,
            PageCommon Page,
            int numResultsPerPage,
            bool haveCheckboxes,
            IContainer container
            )
            : base(ID, Page)
        {
            this.container = container;
            this.numResultsPerPage = numResultsPerPage;
            this.haveCheckboxes = haveCheckboxes;
        }

        /// <summary>
        /// Implemented by the page hosting the panel.
        /// </summary>
        public interface IContainer
        {
            string MakeURLContact(string contactID);
            SampleProxy.iService.SearchAdvancedParameter GetSearchParameter(SearchContactResults panel);
        }

        [Serializable]
        private class ViewState
        {
            public Data data;
            public int pageCount;
            public SampleProxy.iService.ContactSortColumn[] sortOrder;
            public int resultCount;
            public int maxResultCount;
        }

        [Serializable]
        public class Data
        {
            public Contact[] contacts;
            public int totalCount;
            public int maxCount;

            public void Page_Load(SearchContactResults owner)
            {
                foreach (Contact item in contacts.KeepNotNull())
                {
                    item.Page_Load(owner);
                }
            }

            [Serializable]
            public class Contact
            {
                public SampleProxy.iService.CustomerInfoSearchResultList contact;

                [NonSerialized]
                public CheckBox select;

                /// <summary>
                /// Replaces the service object's string fields in place with their KeepNotNull
                /// results before Page_Render HTML-encodes them.
                /// </summary>
                public Contact(SampleProxy.iService.CustomerInfoSearchResultList contact)
                {
                    this.contact = contact;
                    contact.address = contact.address.KeepNotNull();
                    contact.companyID = contact.companyID.KeepNotNull();
                    contact.companyName = contact.companyName.KeepNotNull();
                    contact.contactID = contact.contactID.KeepNotNull();
                    contact.email = contact.email.KeepNotNull();
                    contact.name = contact.name.KeepNotNull();
                    contact.phoneNumber = contact.phoneNumber.KeepNotNull();
                }

                public void Page_Load(SearchContactResults owner)
                {
                    if (owner.haveCheckboxes)
                    {
                        // The checkbox ID is the panel ID plus "Select" plus the contact ID, the
                        // key format that SelectedContactIDs and ClearData scan for; ID "Res" and
                        // contact "42" give "ResSelect42".
                        select = new CheckBox(owner.ID + "Select" + contact.contactID, owner, false);
                    }
                }
            }
        }

        public override void Page_Load()
        {
            base.Page_Load();

            viewState = new ViewStateVar<ViewState>(this.ID + "State", null, this.Page);
            // Set is called at once with whatever state now refers to, including when Get returned
            // nothing.
            state = viewState.Get().KeepNotNull();
            viewState.Set(state);

            // The "Page_" prefix matches the event string that MakeURL builds for each page link.
            resultPageLinks = new PageLinks(
                this.ID + "PageLinks",
                this,
                "page",
                null,
                "Page_",
                Page_Click);

            headerName = new Button(ID + "SortName", this, "Name", "name", "SortName", Sort_Name);
            headerEmail = new Button(ID + "SortEmail", this, "Email", "email", "SortEmail", Sort_Email);
            headerCompany = new Button(ID + "SortCompany", this, "Company", "company", "SortCompany", Sort_Company);
            headerAddress = new Button(ID + "SortAddress", this, "Address", "address", "SortAddress", Sort_Address);
            headerPhone = new Button(ID + "SortPhone", this, "Phone", "phone", "SortPhone", Sort_Phone);

            // Only rows restored from an earlier request enable a new search here.
            if (state.data != null)
            {
                doSearchNow = true;
            }

            // Recreates the non-serialized checkboxes for the restored rows.
            state.data.KeepNotNull().Page_Load(this);
        }

        public void Page_LoadComplete()
        {
            if (IsVisible())
            {
                PrepareSearch();
                // Fetches only when rows existed at load, or another caller set doSearchNow, and a
                // sort or page handler has since cleared them; otherwise the restored rows are
                // rendered unchanged.
                if (doSearchNow && state.data == null)
                {
                    GetResults();
                }

                ColumnSort.MakeLabels(state.sortOrder.KeepNotNull(), sortMessages);
            }

            base.Page_LoadComplete();
        }

        private void PrepareSearch()
        {
            // On the first search no sort order exists, so the email sort is applied; ChangeSort
            // also clears state.data and calls Update.
            if (state.sortOrder == null)
            {
                var oldUseCached = useCached; // If we only prepare for the real search, don't tell it to use its cache
                ChangeSort(SampleProxy.iService.ContactSortColumn.EMAIL, SampleProxy.iService.ContactSortColumn.EMAIL_REVERSE);
                useCached = oldUseCached;
            }
        }

        public void GetResults()
        {
            PrepareSearch();

            var param = container.GetSearchParameter(this).KeepNotNull();

            // The page number is reduced by one, so page 1 is requested as index 0.
            var result = Page.proxy.CustomerInfoSearchAdvanced(
                param,
                numResultsPerPage,
                resultPageLinks.pageNumber.Get() - 1,
                state.sortOrder,
                useCached
                );

            // The null fallbacks let the error list and result rows be read and looped over
            // without checks.
            result = result.KeepNotNull();
            result.errors = result.errors.KeepNotNull();
            result.result = result.result.KeepNotNull();

            // Errors are shown, and the counts and rows are still taken from the result.
            Page.ShowErrors(result.errors);

            // Rounds the page count up: 45 results at 20 per page gives (45 + 19) / 20 = 3 pages,
            // and 0 results gives 0 pages.
            state.pageCount = ((result.resultCount + (numResultsPerPage - 1)) / numResultsPerPage);
            state.resultCount = result.resultCount;
            state.maxResultCount = result.maxResultCount;

            List<Data.Contact> list = new List<Data.Contact>();
            foreach (var item in result.result)
            {
                Data.Contact contactNew = new Data.Contact(item);
                contactNew.Page_Load(this);
                list.Add(contactNew);
            }

            // An existing Data object is reused, and its rows and counts are replaced.
            Data data = state.data.KeepNotNull();
            data.contacts = list.ToArray();
            data.totalCount = result.resultCount;
            data.maxCount = result.maxResultCount;

            state.data = data;
        }

        public void Page_Render()
        {
            if (!IsVisible())
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            PageObject.AppendLine(sb, "<div class=\"contact-search-results\">");

            if (state.data != null)
            {
                // Shown when the service reports a maxResultCount above resultCount; resultCount
                // fills the {0} in the message.
                if (state.maxResultCount > state.resultCount)
                {
                    PageObject.FormatLine(sb, "<div class=\"limited-results\">"
                        + "Your search criteria returned more than {0} results. "
                        + "Please narrow your search for a more accurate listing."
                        + "</div>", state.resultCount);
                }
                PageObject.FormatLine(sb, "    {0}", resultPageLinks.Html(state.pageCount, MakeURL));
                PageObject.AppendLine(sb, "    <table class=\"contacts\">");
                PageObject.AppendLine(sb, "        <tr class=\"header\">");

                if (haveCheckboxes)
                {
                    PageObject.AppendLine(sb, "            <td class=\"check\">&nbsp;</td>");
                }
                // Each header cell holds the sort button followed by the label for the forward
                // sort and the label for the reverse sort.
                PageObject.FormatLine(sb, "            <td class=\"name\">{0} {1}{2}</td>", headerName.HtmlLinkAjax(true), sortMessages[SampleProxy.iService.ContactSortColumn.NAME], sortMessages[SampleProxy.iService.ContactSortColumn.NAME_REVERSE]);
                PageObject.FormatLine(sb, "            <td class=\"email\">{0} {1}{2}</td>", headerEmail.HtmlLinkAjax(true), sortMessages[SampleProxy.iService.ContactSortColumn.EMAIL], sortMessages[SampleProxy.iService.ContactSortColumn.EMAIL_REVERSE]);
                PageObject.FormatLine(sb, "            <td class=\"company\">{0} {1}{2}</td>", headerCompany.HtmlLinkAjax(true), sortMessages[SampleProxy.iService.ContactSortColumn.COMPANY], sortMessages[SampleProxy.iService.ContactSortColumn.COMPANY_REVERSE]);
                PageObject.FormatLine(sb, "            <td class=\"address\">{0} {1}{2}</td>", headerAddress.HtmlLinkAjax(true), sortMessages[SampleProxy.iService.ContactSortColumn.ADDRESS], sortMessages[SampleProxy.iService.ContactSortColumn.ADDRESS_REVERSE]);
                PageObject.FormatLine(sb, "            <td class=\"phone\">{0} {1}{2}</td>", headerPhone.HtmlLinkAjax(true), sortMessages[SampleProxy.iService.ContactSortColumn.PHONE], sortMessages[SampleProxy.iService.ContactSortColumn.PHONE_REVERSE]);
                PageObject.AppendLine(sb, "        </tr>");

                if ((state.data != null) && (state.data.contacts.Length > 0))
                {
                    // even starts false, so the first row gets "odd" and the classes then
                    // alternate.
                    bool even = false;
                    foreach (var item in state.data.contacts)
                    {
                        PageObject.AppendLine(sb, "        <tr class=\"contact\">");

                        string evenOdd = (even) ? "even" : "odd";
                        if (haveCheckboxes)
                        {
                            PageObject.FormatLine(sb, "            <td class=\"check left {1}\">{0}</td>", item.select.Html(true), evenOdd);
                        }
                        // The name cell gets the "left" class only without a checkbox column,
                        // because it is then the leftmost cell.
                        PageObject.FormatLine(sb, "            <td class=\"name {3} {1}\"><a href=\"{2}\">{0}</a></td>", SolriVan.Shared.Text.HtmlEncodeInsertSpaces(item.contact.name), evenOdd, this.container.MakeURLContact(item.contact.contactID), haveCheckboxes ? "" : "left");
                        PageObject.FormatLine(sb, "            <td class=\"email {1}\">{0}</td>", SolriVan.Shared.Text.HtmlEncodeInsertSpaces(item.contact.email), evenOdd);
                        PageObject.FormatLine(sb, "            <td class=\"company {1}\">{0}</td>", SolriVan.Shared.Text.HtmlEncodeInsertSpaces(item.contact.companyName), evenOdd);
                        PageObject.FormatLine(sb, "            <td class=\"address {1}\">{0}</td>", SolriVan.Shared.Text.HtmlEncodeInsertSpaces(item.contact.address), evenOdd);
                        PageObject.FormatLine(sb, "            <td class=\"phone right {1}\">{0}</td>", SolriVan.Shared.Text.HtmlEncodeInsertSpaces(item.contact.phoneNumber), evenOdd);

                        PageObject.AppendLine(sb, "        </tr>");

                        even = !even;
                    }
                }
                else
                {
                    // The colspan of 5 covers the five data columns; with checkboxes, a blank
                    // check cell is added in front so the row still lines up.
                    PageObject.FormatLine(sb, "        <tr class=\"contact\">{0}<td colspan=\"5\" class=\"contact{1} odd name right\">No Contacts</td></tr>", (haveCheckboxes) ? "<td class=\"message left odd check\">&nbsp;</td>" : "", (!haveCheckboxes) ? " left" : "");
                }

                PageObject.AppendLine(sb, "    </table>");
            }

            PageObject.AppendLine(sb, "</div>");

            // The markup goes out only after the panel is found visible; an invisible panel writes
            // nothing.
            WriteHtml(ref sb);
        }

        /// <summary>
        /// The pageNumber argument is not read; GetResults takes the page from
        /// resultPageLinks.pageNumber.
        /// </summary>
        private void Page_Click(int pageNumber)
        {
            state.data = null;
            useCached = true;
            Update();
        }

        /// <summary>
        /// Each header handler passes its column's forward and reverse values to ChangeSort.
        /// </summary>
        protected void Sort_Name()
        {
            ChangeSort(SampleProxy.iService.ContactSortColumn.NAME, SampleProxy.iService.ContactSortColumn.NAME_REVERSE);
        }

        protected void Sort_Email()
        {
            ChangeSort(SampleProxy.iService.ContactSortColumn.EMAIL, SampleProxy.iService.ContactSortColumn.EMAIL_REVERSE);
        }

        protected void Sort_Company()
        {
            ChangeSort(SampleProxy.iService.ContactSortColumn.COMPANY, SampleProxy.iService.ContactSortColumn.COMPANY_REVERSE);
        }
        protected void Sort_Address()
        {
            ChangeSort(SampleProxy.iService.ContactSortColumn.ADDRESS, SampleProxy.iService.ContactSortColumn.ADDRESS_REVERSE);
        }
        protected void Sort_Phone()
        {
            ChangeSort(SampleProxy.iService.ContactSortColumn.PHONE, SampleProxy.iService.ContactSortColumn.PHONE_REVERSE);
        }

        /// <summary>
        /// ColumnSort.ModifySort gets the old order and both column values; clearing state.data
        /// makes Page_LoadComplete fetch again with the new order.
        /// </summary>
        private void ChangeSort(SampleProxy.iService.ContactSortColumn sort, SampleProxy.iService.ContactSortColumn reverse)
        {
            state.sortOrder = ColumnSort.ModifySort(state.sortOrder, sort, reverse);
            state.data = null;
            useCached = true;
            Update();
        }

        /// <summary>
        /// Builds a javascript: AJAX call that sends "Page_" plus the page number to this panel;
        /// the pageLinks and eventString arguments are not read.
        /// </summary>
        public string MakeURL(PageLinks pageLinks, int resultPageNumber, string eventString)
        {
            return string.Format("javascript:{0};",
                Javascript.AjaxToObj(
                    this.PanelID,
                    this.ID,
                    "Page_" + resultPageNumber.ToString()));
        }

        public string[] SelectedContactIDs()
        {
            List<string> selected = new List<string>();

            if (haveCheckboxes)
            {
                string prefix = ID + "Select";
                // Scans the page view state instead of the row checkboxes, and returns IDs only
                // for keys whose stored value is boolean true.
                foreach (string key in Page.ViewState.Keys)
                {
                    // Keys ending in "Visible" are skipped even when they carry the checkbox
                    // prefix.
                    if (!key.StartsWith(prefix) || key.EndsWith("Visible"))
                    {
                        continue;
                    }

                    object value = Page.ViewState[key];
                    if ((value is bool) && (bool)value)
                    {
                        // Stripping the prefix gives back the contact ID: with prefix "ResSelect",
                        // the key "ResSelect42" yields "42".
                        selected.Add(key.Substring(prefix.Length));
                    }
                }
            }

            return selected.ToArray();
        }

        internal bool HaveData()
        {
            // Gives no null fallback, unlike GetData, so callers can tell whether any rows are
            // stored.
            return (state.data != null);
        }

        internal Data GetData()
        {
            return state.data.KeepNotNull();
        }

        internal void ClearData()
        {
            // Besides clearing the rows, every view-state entry with the checkbox prefix is
            // nulled, including the "Visible" keys that SelectedContactIDs skips.
            state.data = null;

            if (haveCheckboxes)
            {
                string prefix = ID + "Select";
                foreach (string key in Page.ViewState.Keys)
                {
                    if (!key.StartsWith(prefix))
                    {
                        continue;
                    }

                    Page.ViewState[key] = null;
                }
            }
        }
    }
}
