/*
 * Collects a name for a new filter. Create sends the name with FiltersAdd for the container's
 * segment and, on success, passes the returned ID to the container and empties the box. A failure
 * shows the errors and keeps the typed name. Cancel tells the container to close the form, and its
 * link points back to the current selection.
 */
namespace SolriVan.iService.WebApp.PageObject.Admin {
    public class FilterFilterNew : PageObjectSimple {
        public FilterFilterNew.IContainer container;
        public TextBox name;
        public Button create;
        public Button cancel;

        public FilterFilterNew(string ID, PageCommon Page, FilterFilterNew.IContainer container)
                : base(ID, Page) {
            this.container = container;
        }

        public override void Page_Load() {
            base.Page_Load();
            name = new TextBox(ID+"Name", this, "", null);
            create = new Button(ID+"Create", this, "Create", null, "Create", Create_Click);
            cancel = new Button(ID+"Cancel", this, "Cancel", null, "Cancel", Cancel_Click);
            // Ties the name box to the create button as its enter-key button.
            name.enterButton = create;
        }

        public void Page_LoadComplete() {
            IsVisible();
        }

        public void Page_Render() {
            if(! IsVisible())
                return;
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            AppendLine(text, "<div class=\"property-block admin-new-object\">");
            AppendLine(text, "    <h2>New Filter</h2>");
            AppendLine(text, "    Filter Name:<br />");
            FormatLine(text, "    {0}<br />", name.Html(true));
            // The cancel button gets a URL from MakeURL(false), which points at the current
            // selection rather than the new form.
            FormatLine(text, "    {0} {1}", create.HtmlPost(true), cancel.HtmlPost(container.MakeURL(false), true));
            AppendLine(text, "</div>");
            // This panel has no child panels, so its markup is assigned directly rather than
            // written around placeholders.
            html.Text = text.ToString();
        }

        public void Create_Click() {
            SampleProxy.iService.BoolWithErrorsResult r = Page.proxy.FiltersAdd(name.Get(), container.SelectedSegmentID());
            if(! r.success) {
                Page.ShowErrors(r.errors);
                return;
            }
            // The service returns the new filter's ID in r.result, and the container selects it.
            container.ItemAdded(r.result);
            name.Set("");
        }

        public void Cancel_Click() {
            container.CancelNewItem();
        }

        public interface IContainer {
            string SelectedSegmentID();
            void CancelNewItem();
            void ItemAdded(string itemID);
            string MakeURL(bool showNewItem);
        }
    }
}
