/*
 * Shows a small form for entering a new alert's name and creating it through the service proxy. On
 * success it hands the new alert's ID to its container and clears the name box. Cancel tells the
 * container to close the form, and the Cancel button posts to the container's URL without the
 * "new" option.
 */
using FM;
using System.Text;

namespace SolriVan.iService.WebApp.PageObject.Admin {
    public class AlertNew : PageObjectSimple {
        public IContainer container;

        public TextBox name;
        public Button create;
        public Button cancel;

        public AlertNew(string ID, PageCommon Page, IContainer container) : base(ID, Page) {
            this.container = container;
        }

        override public void Page_Load() {
            base.Page_Load();
            name = new TextBox(ID + "Name", this, "", null);
            create = new Button(ID + "Create", this, "Create", null, "Create",
              new EventFunc(Create_Click));
            cancel = new Button(ID + "Cancel", this, "Cancel", null, "Cancel",
              new EventFunc(Cancel_Click));
            // Ties the create button to the name box as its enter button.
            name.enterButton = create;
        }

        public void Page_LoadComplete() {
            IsVisible();
        }

        public void Page_Render() {
            if (!IsVisible()) { return; }
            StringBuilder stb = new StringBuilder();
            AppendLine(stb, "<div class=\"property-block admin-new-object\">");
            AppendLine(stb, "    <h2>New Alert</h2>");
            AppendLine(stb, "    Alert Name:<br />");
            FormatLine(stb, "    {0}<br />", name.Html(true));
            FormatLine(stb, "    {0} {1}", create.HtmlPost(true),
              cancel.HtmlPost(container.MakeURL(false), true));
            AppendLine(stb, "</div>");
            // This panel has no child panels, so all of its markup is written at once to its own
            // html control.
            html.Text = stb.ToString();
        }

        public void Create_Click() {
            // result.result holds the new alert's ID, which the container then selects.
            var result = Page.proxy.AlertsAdd(name.Get());
            if (!result.success) {
                Page.ShowErrors(result.errors);
                return;
            }
            container.ItemAdded(result.result);
            // Clears the name so the form is empty when it is opened again.
            name.Set("");
        }

        public void Cancel_Click() {
            container.CancelNewItem();
        }

        public interface IContainer {
            void CancelNewItem();

            void ItemAdded(string itemID);

            string MakeURL(bool showNewItem);
        }
    }
}
