/*
 * Lets a user build a contact search from one to five rows; the rows are recreated from view state
 * on each request and converted to and from service SearchGroup arrays. Each row gets a numeric ID
 * from fieldIDs/maxFieldID that is kept when other rows are removed, while its position is passed
 * separately and reset through SetIndex. The row count also travels in the "num" query parameter:
 * it is read only on a non-postback request and written by AddOptions from the QueryParameters
 * created in AddArguments. Any row whose isAndNotOr flag is set ends the current group, both when
 * groups are split out and when the "and" link is rendered.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Policy;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Sample;
namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    public class SearchContactFields : PageObjectDynamic, SearchContactField.IContainer
    {
        public static readonly int maxSearchFields = 5;
        public static readonly string parameterNumFields = "num";

        public class QueryParameters
        {
            public SearchContactFields panel;
            public int numFields;
            public QueryParameters(SearchContactFields panel, int numFields)
            {
                this.panel = panel;
                this.numFields = numFields;
            }
        }
        [Serializable]
        private class ViewState
        {
            /// <summary>
            /// The next row ID to hand out. It only increases, so a removed row's ID is not reused.
            /// </summary>
            public int maxFieldID = 0;
            /// <summary>
            /// Cached search field list from the service, loaded in Page_LoadComplete while it is
            /// null.
            /// </summary>
            public SampleProxy.iService.SearchFieldList[] fieldList = null;
            public int numFields = 1;
            public List<int> fieldIDs = new List<int>();
        }
        private ViewStateVar<ViewState> viewState = null;
        private ViewState state = null;
        private Button submitButton;
        public List<SearchContactField> searchFields = new List<SearchContactField>();

        public SearchContactFields(string ID, PageCommon Page, Button submitButton)
            : base(ID, Page)
        {
            this.submitButton = submitButton;
        }
        public override void Page_Load()
        {
            base.Page_Load();
            viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
            state = viewState.Get().KeepNotNull();
            viewState.Set(state);
            // The query-string count is honoured only on a non-postback request; after that the
            // count comes from view state.
            if (!Page.IsPostBack)
            {
                Page.RequestParam(parameterNumFields, ref state.numFields);
            }
            // Clamped to 1..5, so num=9 gives 5 and num=0 gives 1.
            state.numFields = Math.Min(maxSearchFields, Math.Max(1, state.numFields));
            for (int i = 0; i < state.numFields; ++i)
            {
                CreateField(i);
            }
        }
        public void Page_LoadComplete()
        {
            if (IsVisible())
            {
                if (state.fieldList == null)
                {
                    state.fieldList = Page.proxy.CustomerInfoGetSearchFields().KeepNotNull();
                }
                foreach (var searchField in searchFields)
                {
                    // A new placeholder is added for each row while the panel is visible, before
                    // the base completion runs.
                    AddPlaceholder();
                    searchField.Show(true, LastSpot());
                }
            }
            base.Page_LoadComplete();
            foreach (var searchField in searchFields)
            {
                searchField.Page_LoadComplete();
            }
        }
        public void Page_Render(bool enabled)
        {
            if (!IsVisible())
            {
                return;
            }
            StringBuilder str = new StringBuilder();

            AppendLine(str, @"<div class=""search-fields"">");
            AppendLine(str, @"<div><table class=""component header field-label""><tr>");
            AppendLine(str, @"    <td class=""search-where"">");
            FormatLine(str, @"        <div class=""search-where"">{0}</div>", "SEARCH WHERE:");
            AppendLine(str, @"    </td>");
            AppendLine(str, @"    <td class=""search-field"">");
            FormatLine(str, @"        <div class=""search-field"">{0}</div>", "IN FIELD:");
            AppendLine(str, @"    </td>");
            AppendLine(str, @"    <td class=""search-for"">");
            FormatLine(str, @"        <div class=""search-for"">{0}</div>", "SEARCH FOR:");
            AppendLine(str, @"    </td>");
            AppendLine(str, @"</tr></table></div>");

            // Passed by reference so each row can change whether the group div is opened before
            // the next row and closed after this one.
            bool write_group = true;
            for (int i = 0; i < searchFields.Count; ++i)
            {
                if (write_group)
                {
                    AppendLine(str, @"<div class=""search-field-group"">");
                }
                WriteHtml(ref str);
                // The second flag is true only for the last row while fewer than five exist; the
                // third is true when more than one row exists.
                searchFields[i].Page_Render(enabled, i == searchFields.Count - 1 && searchFields.Count < maxSearchFields, NumFields() > 1, ref write_group);
                if (write_group)
                {
                    AppendLine(str, @"</div>");
                }
                // An "and" link follows each row that ends a group, except the last row.
                if (i < NumFields() - 1 && searchFields[i].isAndNotOr.Get())
                {
                    FormatLine(str, @"<div class=""search-and"">{0}</div>", searchFields[i].operation.HtmlLinkAjax(enabled));
                }
            }

            AppendLine(str, "</div>");
            WriteHtml(ref str);
        }
        public bool UserRequestedResults()
        {
            return !Page.IsPostBack && Page.Request.Params[SearchContactFields.parameterNumFields] != null;
        }
        /// <summary>
        /// A position already in fieldIDs keeps its stored ID. A new position gets maxFieldID: with
        /// fieldIDs [0,2] and maxFieldID 3, index 2 becomes "_Field3".
        /// </summary>
        private void CreateField(int index)
        {
            string fieldIDString = "";
            if (index < state.fieldIDs.Count)
            {
                fieldIDString = state.fieldIDs[index].ToString();
            }
            else
            {
                int id = state.maxFieldID;

                fieldIDString = id.ToString();
                state.fieldIDs.Insert(state.fieldIDs.Count, id);
                state.maxFieldID += 1;
            }

            SearchContactField searchField = new SearchContactField(ID + "_Field" + fieldIDString, index, Page, this, submitButton);
            searchFields.Add(searchField);
            searchField.Page_Load();
        }
        public void AddOptions(List<string> options, params object[] arguments)
        {
            foreach (var arg in arguments)
            {
                QueryParameters q = arg as QueryParameters;
                // Only QueryParameters made by this panel set the count; the rest are passed on to
                // the rows.
                if (q != null && q.panel == this)
                {
                    options.Add(string.Format("{0}={1}", parameterNumFields, (object)q.numFields));
                }
            }
            foreach (var searchField in searchFields)
            {
                searchField.AddOptions(options, arguments);
            }
        }
        public SampleProxy.iService.SearchFieldList[] FieldList
        {
            get { return state.fieldList; }
            set { state.fieldList = value; }
        }
        public void AddField()
        {
            if (state.numFields >= maxSearchFields)
            {
                return;
            }

            CreateField(state.numFields);
            state.numFields += 1;

            Update();
        }
        /// <summary>
        /// At least one row is always kept. fieldIDs is removed at the same position so it stays
        /// aligned with searchFields.
        /// </summary>
        public void RemoveField(SearchContactField panel)
        {
            if (searchFields.Count < 2)
            {
                return;
            }
            for (int i = 0; i < searchFields.Count; ++i)
            {
                if (searchFields[i] == panel)
                {
                    searchFields.RemoveAt(i);
                    state.fieldIDs.RemoveAt(i);
                    state.numFields = searchFields.Count;
                    break;
                }
            }
            for (int i = 0; i < searchFields.Count; ++i)
            {
                searchFields[i].SetIndex(i);
            }

            Update();
        }
        public void AddArguments(List<object> arguments)
        {
            arguments.Add(new QueryParameters(this, state.numFields));
            foreach (var searchField in searchFields)
            {
                searchField.AddArguments(arguments);
            }
        }
        /// <summary>
        /// Fills rows in order, up to five. Every row's flag is cleared, then set on the last row
        /// of each group. Groups [[a,b],[c]] give rows a,b,c with flags false,true,true. Extra rows
        /// are then removed, but the last remaining row keeps its previous contents when no data
        /// was given.
        /// </summary>
        public void SetSearchGroups(SampleProxy.iService.SearchGroup[] groups)
        {
            int i = 0;
            foreach (var group in groups.KeepNotNull())
            {
                SearchContactField searchField = null;
                foreach (var datum in group.field)
                {
                    if (i >= maxSearchFields)
                    {
                        break;
                    }
                    if (searchFields.Count <= i)
                    {
                        AddField();
                    }
                    searchField = searchFields[i];
                    searchField.where.Select(datum.where.ToString());
                    searchField.field.Select(datum.fieldID);
                    searchField.searchString.Set(datum.searchString);
                    searchField.isAndNotOr.Set(false);
                    i++;
                }
                if (searchField != null)
                {
                    searchField.isAndNotOr.Set(true);
                }
            }
            while (state.numFields > i && state.numFields > 1)
            {
                RemoveField(searchFields[state.numFields - 1]);
            }
        }
        /// <summary>
        /// Does the reverse of SetSearchGroups: each flagged row closes a group, and any rows after
        /// the last flagged row form a final group.
        /// </summary>
        public void GetSearchGroups(List<SampleProxy.iService.SearchGroup> groups)
        {
            SampleProxy.iService.SearchGroup group = null;
            List<SampleProxy.iService.SearchParameterField> fields = new List<SampleProxy.iService.SearchParameterField>();
            foreach (var searchField in searchFields)
            {
                SampleProxy.iService.SearchParameterField field = new SampleProxy.iService.SearchParameterField();

                field.fieldID = searchField.field.Selected();
                field.searchString = searchField.searchString.Get();
                field.where = searchField.where.Selected();
                fields.Add(field);
                if (searchField.isAndNotOr.Get())
                {
                    group = new SampleProxy.iService.SearchGroup();
                    group.field = fields.ToArray();
                    fields.Clear();
                    groups.Add(group);
                }
            }
            if (fields.Count > 0)
            {
                group = new SampleProxy.iService.SearchGroup();
                group.field = fields.ToArray();
                groups.Add(group);
            }
        }
        public int NumFields()
        {
            return searchFields.Count;
        }
    }
}
