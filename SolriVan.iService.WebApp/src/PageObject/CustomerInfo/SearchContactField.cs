/*
 * Represents one row of a multi-row contact search: a where choice, a field, the search text, add
 * and remove links, and an And/Or toggle linking it to the next row. Each row's URL parameter
 * names carry its index, so several rows fit in one query string, and on the first request the row
 * reads its values from them. AddArguments snapshots the row into a QueryParameters, and
 * AddOptions writes a snapshot with the same index back out as query options. Adding rows,
 * removing rows and the shared field list are left to the container through IContainer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using SampleProxy.iService;
using Sample;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Data;
using SolriVan.iService.WebApp.PageObject.MyAccount;
using SolriVan.iService.WebApp.PageObject.MessageQueue;
using SolriVan;

namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    public class SearchContactField : PageObjectSimple
    {
        public static readonly string optionOperationOR = "OR";
        public IContainer container;
        /// <summary>
        /// true means this row is joined to the next one by And, false by Or.
        /// </summary>
        public ViewStateVar<bool> isAndNotOr;
        public Dropdown<SearchFieldList> field;
        public TextBox searchString;
        public Dropdown<string> where;
        public Button remove;
        public Button add;
        public Button operation;
        public int ourIndex;
        Button submitButton;
        public string parameterWhere = "where";
        public string parameterField = "field";
        public string parameterString = "s";
        public string parameterOperation = "op";

        /// <summary>
        /// The index is part of the parameter names; SetIndex renames them when the row moves.
        /// </summary>
        public SearchContactField(string ID, int ourIndex, PageCommon Page, IContainer container, Button submitButton)
            : base(ID, Page)
        {
            this.container = container;
            this.submitButton = submitButton;
            SetIndex(ourIndex);
        }

        /// <summary>
        /// Names the parameters after the index, e.g. "field1"; the constructor calls it, and
        /// RemoveField again for the rows that move up.
        /// </summary>
        public void SetIndex(int ourIndex)
        {
            this.ourIndex = ourIndex;
            parameterField = "field" + ourIndex.ToString();
            parameterString = "s" + ourIndex.ToString();
            parameterWhere = "where" + ourIndex.ToString();
            parameterOperation = "op" + ourIndex.ToString();
        }

        public override void Page_Load()
        {
            base.Page_Load();
            this.isAndNotOr = new ViewStateVar<bool>(this.ID + "IsAnd", false, Page);
            // The field dropdown reads and writes its item list through the container, so all rows
            // share one FieldList.
            this.field = new Dropdown<SearchFieldList>(ID + "Field", this, "field", "fieldID", "name", () => { return container.FieldList; }, (SearchFieldList[] value) => { container.FieldList = value; });
            this.searchString = new TextBox(ID + "Search", this, "", "search");
            this.where = new Dropdown<string>(ID + "Where", this, "where");
            this.remove = new Button(ID + "Remove", this, "Remove Field", "remove", "Remove", Remove_Click);
            this.add = new Button(ID + "Add", this, "Add Field", "add", "Add", Add_Click);
            this.operation = new Button(ID + "Operation", this, "Or", null, "Operation", Operation_Click);
            if (!Page.IsPostBack)
            {
                this.field.Select(Page.RequestParam(parameterField));
                this.where.Select(Page.RequestParam(parameterWhere));
                this.searchString.Set(Page.RequestParam(parameterString));
                // Rows default to And: only an op value of OR gives Or, so with no op parameter
                // the comparison fails and isAndNotOr becomes true; e.g. op1=OR makes row 1 an Or
                // row.
                this.isAndNotOr.Set(!Compare.Comp(optionOperationOR, Page.RequestParam(parameterOperation)));
            }
            // The search box is tied to the submit button passed in by the container.
            this.searchString.enterButton = submitButton;
        }

        public void Page_LoadComplete()
        {
            if (IsVisible())
            {
                // The four where choices are set once per view state, with anywhere selected by
                // default.
                if (this.where.Get() == null)
                {
                    this.where.SetData(new string[] { "anywhere", "start", "end", "entire" });
                    this.where.Select("anywhere");
                }
                this.field.EnsureSomethingSelected();
                this.operation.SetText(this.isAndNotOr.Get() ? "And" : "Or");
            }
        }

        public void Page_Render(bool enabled, bool showAddButton, bool showRemoveButton, ref bool firstInGroup)
        {
            if (!IsVisible())
                return;
            StringBuilder html = new StringBuilder();
            AppendLine(html, "<div><table class=\"component\"><tr>");
            AppendLine(html, "    <td class=\"search-where\">");
            FormatLine(html, "        <div class=\"search-where\">{0}</div>", this.where.Html(enabled));
            AppendLine(html, "    </td>");
            AppendLine(html, "    <td class=\"search-field\">");
            FormatLine(html, "        <div class=\"search-field\">{0}</div>", this.field.Html(enabled));
            FormatLine(html, "        <div class=\"field-add\">");
            if (showAddButton)
            {
                FormatLine(html, "{0}", add.HtmlLinkAjax(enabled));
                if (showRemoveButton)
                    AppendLine(html, " | ");
            }
            if (showRemoveButton)
            {
                FormatLine(html, "{0}", remove.HtmlLinkAjax(enabled));
            }
            FormatLine(html, "        </div>");
            AppendLine(html, "    </td>");
            AppendLine(html, "    <td class=\"search-for\">");
            FormatLine(html, "        <div class=\"search-for\">{0}</div>", this.searchString.Html(enabled));
            // The toggle link appears only on rows that are not last and are currently in Or mode.
            if (ourIndex < container.NumFields() - 1 && !this.isAndNotOr.Get())
            {
                FormatLine(html, "<div class=\"search-or\">{0}</div>", operation.HtmlLinkAjax(enabled));
            }
            AppendLine(html, "    </td>");
            AppendLine(html, "</tr></table></div>");
            this.html.Text = html.ToString();

            // Tells the caller whether the next row starts a new group: true after the last row or
            // after an And row. Example with three rows: row 0 in Or mode gives false, so row 1
            // joins its group, and row 2 always gives true.
            firstInGroup = ourIndex >= container.NumFields() - 1 || this.isAndNotOr.Get();
        }

        protected void Remove_Click()
        {
            this.container.RemoveField(this);
            this.Update();
        }
        protected void Operation_Click()
        {
            // The container is refreshed rather than this row alone, because the toggle changes
            // the firstInGroup value this row passes on for the next row.
            this.isAndNotOr.Set(!this.isAndNotOr.Get());
            ((PageObject)this.container).Update();
        }
        protected void Add_Click()
        {
            this.container.AddField();
            this.Update();
        }

        public void AddOptions(List<string> options, params object[] arguments)
        {
            foreach (var it in arguments)
            {
                var query = it as QueryParameters;
                // Only the snapshot made for this row's index is written; the others belong to
                // other rows.
                if (query != null && query.ourIndex == ourIndex)
                {
                    // anywhere is the default and is left out of the URL; of the values written,
                    // only the search text is URL-encoded.
                    if (query.where != "anywhere")
                        options.Add(String.Format("{0}={1}", this.parameterWhere, query.where));
                    options.Add(String.Format("{0}={1}", this.parameterField, query.fieldID));
                    options.Add(String.Format("{0}={1}", this.parameterString, HttpUtility.UrlEncode(query.searchString)));
                    // op=OR is written only for Or rows that are not last, judged by the owner's
                    // current index and the container's current row count.
                    if (!query.isAndNotOr && (query.owner.ourIndex < query.owner.container.NumFields() - 1))
                    {
                        options.Add(String.Format("{0}={1}", this.parameterOperation, optionOperationOR));
                    }
                }
            }
        }

        public void AddArguments(List<object> arguments)
        {
            // The snapshot records the index as it is now, and AddOptions matches on it.
            arguments.Add(new QueryParameters(this, ourIndex, where.Selected(), field.Selected(), searchString.Get(), isAndNotOr.Get()));
        }

        public class QueryParameters
        {
            public SearchContactField owner;
            public int ourIndex;
            public string where;
            public string fieldID;
            public string searchString;
            public bool isAndNotOr;

            public QueryParameters(SearchContactField owner, int ourIndex, string where, string fieldID, string searchString, bool isAndNotOr)
            {
                this.owner = owner;
                this.ourIndex = ourIndex;
                this.where = where;
                this.fieldID = fieldID;
                this.searchString = searchString;
                this.isAndNotOr = isAndNotOr;
            }
        }

        public interface IContainer
        {
            /// <summary>
            /// Shared item list behind every row's field dropdown.
            /// </summary>
            SearchFieldList[] FieldList { get; set; }
            void AddField();
            void RemoveField(SearchContactField field);
            int NumFields();
        }
    }
}
