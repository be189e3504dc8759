namespace SolriVan.iService.WebApp.PageObject.Admin {
    using System.Text;
    using Sample;
    using SampleProxy.iService;

    /// <summary>
    /// just a collection point for the name
    /// </summary>
    public class AutoResponseNew : PageObjectSimple {
        public IContainer container;
        public TextBox name;
        public Button create;
        public Button cancel;

        /// <summary>
        /// just a collection point for the name
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Page"></param>
        /// <param name="container"></param>
        public AutoResponseNew(string ID, PageCommon Page, IContainer container) : base(ID, Page) {
            this.container = container;
        }

        public override void Page_Load() {
            base.Page_Load();

            name   = new TextBox(ID + "Name", this, "", null);
            create = new Button( ID + "Create", this, "Create", null, "Create", Create_Click);
            cancel = new Button( ID + "Cancel", this, "Cancel", null, "Cancel", Cancel_Click);

            // Pressing Enter in the name box triggers Create.
            name.enterButton = create;
        }

        public void Page_LoadComplete() {
            if (!IsVisible()) return;
        }
        
        /// <summary>
        /// build the html
        /// </summary>
        public void Page_Render() {
            if (!IsVisible()) return;

            StringBuilder builder = new StringBuilder();
            AppendLine(builder, "<div class=\"property-block admin-new-object\">");
            AppendLine(builder, "    <h2>New Auto Response</h2>");
            AppendLine(builder, "    Auto Response Name:<br />");
            FormatLine(builder, "    {0}<br />", name.Html(true));
            // Cancel posts to a URL built with showNewItem false, which keeps the current
            // selection.
            FormatLine(builder, "    {0} {1}", create.HtmlPost(true), cancel.HtmlPost(container.MakeURL(false), true));
            AppendLine(builder, "</div>");
            html.Text = builder.ToString();
        }

        public void Create_Click() {
            BoolWithErrorsResult result = Page.proxy.AutoResponsesAdd(name.Get(), container.SelectedSegmentID());
            if (!result.success) {
                Page.ShowErrors(result.errors);
                return;
            }
            // Hands over the new ID from result.result so the container selects the new item and
            // refreshes its list; the name box is then cleared for the next use.
            this.container.ItemAdded(result.result);
            this.name.Set("");
        }

        public void Cancel_Click() {
            container.CancelNewItem();
        }

        #region container Members
        /// <summary>
        /// container for this page object
        /// </summary>
        public interface IContainer {
            /// <summary>
            /// Get the selected segment frag
            /// </summary>
            /// <returns></returns>
            string SelectedSegmentID();
            /// <summary>
            /// cancel and go back to the list
            /// </summary>
            void CancelNewItem();
            /// <summary>
            /// The item was added to the list select it and get the list from the server.
            /// </summary>
            /// <param name="itemID"></param>
            void ItemAdded(string itemID);
            /// <summary>
            /// make a url for forcing a new item
            /// </summary>
            /// <param name="showNewItem"></param>
            /// <returns></returns>
            string MakeURL(bool showNewItem);
        }
        #endregion

    }
}
