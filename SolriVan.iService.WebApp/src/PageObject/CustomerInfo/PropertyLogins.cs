/*
 * Edits a variable-length list of property logins as rows of PropertyLoginValue children placed in
 * spot[0], with a "+" button that adds a row by postback. The row count is kept in view state so
 * Page_Load can rebuild the same rows before posted values are read. SetProperty replaces every
 * row from data, and AssembleValues collects the rows' values back into a list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Sample;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    public class PropertyLogins : PageObjectComplex
    {
        public Button               addValue;

        /// <summary>
        /// Row count kept in view state. Page_Load recreates exactly this many rows, so any code
        /// that adds or removes rows must update it.
        /// </summary>
        public ViewStateVar<int>    numValues;

        public List<PropertyLoginValue> values = new List<PropertyLoginValue>();

        public PropertyLogins(string ID, PageCommon Page) : base(ID, Page, 1)
        {
        }

        public override void Page_Load()
        {
            base.Page_Load();
            this.numValues = new ViewStateVar<int>(ID + "NumValues", 0, Page);
            this.addValue = new Button(ID + "Add", this, "+", null, "Add", new EventFunc(this.Add_Click));
            // Rebuilding the rows on every request gives each row the same ID it had when it was
            // rendered, so its posted value and events bind again.
            for (int i = 0; i < this.numValues.Get(); i++)
            {
                CreateValue();
            }
        }

        public void Page_Render()
        {
            if (!this.IsVisible())
            {
                return;
            }

            StringBuilder html = new StringBuilder();

            PageObject.AppendLine(html, "<div class=\"contact-property-login\">");

            PageObject.AppendLine(html, "    <table><tr>");

                PageObject.AppendLine(html, "        <td class=\"property-login-values\">");
                WriteHtml(ref html);
                PageObject.AppendLine(html, "        </td>");

                // add
                PageObject.AppendLine(html, "        <td class=\"property-add-value\">");
                    PageObject.FormatLine(html, "            {0}", this.addValue.HtmlAjax(true));
                PageObject.AppendLine(html, "        </td>");

            PageObject.AppendLine(html, "    </tr></table>");

            PageObject.AppendLine(html, "</div>");

            // The first WriteHtml sits inside the values cell and this one follows the closing
            // div. The rows then render themselves in the loop below.
            this.WriteHtml(ref html);

            foreach (PropertyLoginValue propertyLoginValue in this.values)
            {
                propertyLoginValue.Page_Render();
            }
        }

        public void SetProperty(PropertyLogin[] logins)
        {
            // Pointer.KeepNotNull is applied before Length is read.
            logins = Pointer.KeepNotNull(logins);

            this.spot[0].Controls.Clear();

            values.Clear();
            // At least one row is always kept: no logins give one blank PropertyLogin row, and
            // three logins give three rows.
            this.numValues.Set(Math.Max(1, logins.Length));

            for (int i = 0; i < this.numValues.Get(); i++)
            {
                // CreateValue numbers rows by values.Count, so clearing values above restarts the
                // IDs at _Value0.
                PropertyLoginValue value = CreateValue();

                value.SetValue(i < logins.Length ? logins[i] : new PropertyLogin());
            }
        }

        private PropertyLoginValue CreateValue()
        {
            // The ID index comes from the current row count, so the third row gets ID + "_Value2".
            // That is the same name Page_Load produces when it rebuilds the rows in order.
            int num = values.Count;
            PropertyLoginValue value = new PropertyLoginValue(this.ID + "_Value" + num.ToString(), Page);
            values.Add(value);

            value.Page_Load();
            value.Show(true, this.spot[0].Controls);
            return value;
        }

        protected void Add_Click()
        {
            PropertyLoginValue value = CreateValue();

            // Raising the count makes the next Page_Load recreate this new row.
            this.numValues.Set(this.numValues.Get() + 1);

            // A new row starts with an empty name and the type "Email".
            PropertyLogin login = new PropertyLogin();
            login.name = "";
            login.type = "Email";
            value.SetValue(login);
            
            Update();
        }
        public void AssembleValues(List<PropertyLogin> logins)
        {
            // Rows whose GetValue returns null are skipped. The rest are appended to the caller's
            // list in row order.
            for (int i = 0; i < values.Count; i++)
            {
                PropertyLogin login = values[i].GetValue();
                if (login != null)
                {
                    logins.Add(login);
                }
            }
        }
    }
}
