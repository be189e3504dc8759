/*
 * Offers a collapsible picker of stock responses for composing an answer. A toggle button flips a
 * view-state flag that shows the dropdown, a body preview and two insert links. The insert links
 * run client-side script against the dropdown or the preview and the answer text area named by the
 * container, and they have no server handler. The dropdown is filled on demand, with sign-offs
 * first and then the stock responses for the container's segment. Choosing an entry copies its
 * body into the preview.
 */
using System;
using System.Text;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.MessageQueue
{
    public class StockResponse : PageObjectSimple
    {
        public interface IContainer
        {
            string GetAnswerTextAreaID();

            string GetSegmentID();
        }

        private IContainer          container;
        protected Button            stockResponse;
        private Button              insertVariable;
        private Button              insertText;
        private Dropdown<VariablePicker.Stock> stockResponses;
        private TextArea            bodyHtml;
        /// <summary>
        /// Whether the picker is expanded. It is kept in view state so the choice survives
        /// postbacks, and it starts collapsed.
        /// </summary>
        protected ViewStateVar<bool>    showStockResponses;

        public StockResponse(string ID, PageCommon Page, IContainer container) : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();

            this.showStockResponses = new ViewStateVar<bool>(ID + "ShowStockResponses", false, Page);

            // These buttons have null event functions, so they act only through the script
            // attached in Page_Render.
            this.insertVariable = new Button(ID + "Insert", this, "Insert Variable", "button-insert", "Insert", null);
            this.insertText = new Button(ID + "InsertText", this, "Insert Text", "button-insert", "InsertText", null);
            // A change of selection posts back to StockResponse_Select, which refreshes the
            // preview.
            this.stockResponses = new Dropdown<VariablePicker.Stock>(ID + "StockResponses", this, "stock-responses", "ID", "Name", PageCommon.clearListStockResponses, "ResponseSelect", new EventFunc(this.StockResponse_Select), true);
            this.bodyHtml = new TextArea(ID + "Body", this, "", "stock-response-body");

            this.stockResponse = new Button(ID + "StockResponse", this, "Stock Responses", "stock-responses-button", "StockResponses", new EventFunc(this.StockResponses_Click));
        }

        public void Page_LoadComplete()
        {
            // Loads only when the control is visible and the dropdown has no data, so a hidden
            // picker never queries the proxy.
            if (this.IsVisible() && this.stockResponses.Get() == null)
            {
                VariablePicker.StockGroup stockResponses = null;
                VariablePicker.StockGroup signOffs = null;
                // Both groups are filled through the ref parameters, and their responses lists are
                // read directly after this call.
                VariablePicker.GetStockResponses(this.Page.proxy, this.container.GetSegmentID(), ref stockResponses, ref signOffs);
                // Sign-offs go in first and stock responses are appended after them, so sign-offs
                // head the list. The second argument tags the data with the logged-in contact ID
                // and the segment ID, prefixed "Con" and "Seg".
                this.stockResponses.SetData(signOffs.responses.ToArray(), new string[] { "Con" + this.Page.loggedIn.contactID, "Seg" + this.container.GetSegmentID() });
                this.stockResponses.AddData(stockResponses.responses.ToArray());
                this.stockResponses.EnsureSomethingSelected();
                // Fills the preview from whatever EnsureSomethingSelected picked, so the preview
                // matches the dropdown on first display.
                this.GetStockResponse();
            }
        }

        public void Page_Render()
        {
            if (!this.IsVisible())
            {
                return;
            }

            StringBuilder html = new StringBuilder();

            PageObject.AppendLine(html, "<div class=\"stock-response\">");

            PageObject.FormatLine(html, "    {0}<br />", this.stockResponse.HtmlImage(true, true));
            // When collapsed, only the toggle button is output.
            if (this.showStockResponses.Get())
            {
                PageObject.FormatLine(html, "    {0}<br />", this.stockResponses.Html(true));
                PageObject.FormatLine(html, "    <table><tr><td>{0}</td><td class=\"actions\">{1}<br/>{2}</td></tr></table>",
                    this.bodyHtml.Html(true),
                    this.insertVariable.HtmlLinkJavascript(true, String.Format("o2o.insertStockResponse('{0}', '{1}')", this.stockResponses.ID, this.container.GetAnswerTextAreaID())),
                    this.insertText.HtmlLinkJavascript(true, String.Format("o2o.insertStockResponseText('{0}', '{1}')", this.bodyHtml.ID, this.container.GetAnswerTextAreaID())));
            }

            PageObject.AppendLine(html, "</div>");

            this.html.Text = html.ToString();
        }

        /// <summary>
        /// Empties the list, the selection and the preview. Page_LoadComplete reloads the list
        /// whenever the dropdown's Get() returns null while the control is visible.
        /// </summary>
        public void Reset()
        {
            this.stockResponses.SetData(null, new string[] { });
            this.stockResponses.Select(null);
            this.bodyHtml.Set("");
        }

        protected void StockResponses_Click()
        {
            // Each click flips the flag, for example from collapsed to expanded, and Update
            // re-renders the control.
            this.showStockResponses.Set(!this.showStockResponses.Get());
            this.Update();
        }

        private void StockResponse_Select()
        {
            this.GetStockResponse();
            this.Update();
        }

        private void GetStockResponse()
        {
            VariablePicker.Stock current = this.stockResponses.SelectedItem();
            // With no selection the preview is cleared rather than keeping the previous body.
            if (current == null)
            {
                this.bodyHtml.Set("");
            }
            else
            {
                this.bodyHtml.Set(current.bodyHtml);
            }
        }
    }
}
