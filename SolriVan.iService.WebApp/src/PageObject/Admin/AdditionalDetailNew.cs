/*
 * Shows a form for naming a new additional detail, with Create and Cancel buttons that report back
 * to the container through IContainer. Create_Click asks the server to add the detail and, on
 * success, hands the new ID to ItemAdded and clears the name box; on failure it shows the server's
 * errors and keeps the typed name. Cancel posts to the container's URL without the new-item option
 * and calls CancelNewItem.
 */
using System.Web.UI.HtmlControls;
using SampleProxy;
using SampleProxy.iService;
using Sample;
using System.Web;
using System.Web.UI;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class AdditionalDetailNew : PageObjectSimple
    {
        public interface IContainer
        {
            void CancelNewItem();
            void ItemAdded(string itemID);
            string MakeURL(bool showNewItem);
        }

        public AdditionalDetailNew.IContainer container;

        public TextBox name;

        public Button create;
        public Button cancel;

        public AdditionalDetailNew(string ID, PageCommon Page, AdditionalDetailNew.IContainer container)
            : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();
            name = new TextBox(ID + "Name", this, "", null);

            create = new Button(ID + "Create", this, "Create", null, "Create", Create_Click);
            cancel = new Button(ID + "Cancel", this, "Cancel", null, "Cancel", Cancel_Click);

            // Pressing Enter in the name box is routed to the Create button.
            name.enterButton = create;
        }
        public void Page_LoadComplete()
        {
            IsVisible();
        }
        public void Page_Render()
        {
            if (!IsVisible())
                return;
            System.Text.StringBuilder html = new System.Text.StringBuilder();

            AppendLine(html, "<div class=\"property-block admin-new-object\">");
            AppendLine(html, "    <h2>New Additional Detail</h2>");
            AppendLine(html, "    Additional Detail Name:<br />");
            FormatLine(html, "    {0}<br />", name.Html(true));
            // Cancel posts to MakeURL(false), the URL for the current selection, so the page no
            // longer carries the new-item option.
            FormatLine(html, "    {0} {1}", create.HtmlPost(true), cancel.HtmlPost(container.MakeURL(false), true));
            AppendLine(html, "</div>");
            this.html.Text = html.ToString();
        }
        public void Create_Click()
        {
            BoolWithErrorsResult result = Page.proxy.AdditionalDetailsAdd(name.Get());
            if (!result.success)
            {
                Page.ShowErrors(result.errors);
                return;
            }
            // result.result holds the new detail's ID, which the container then selects.
            container.ItemAdded(result.result);
            name.Set("");
        }

        public void Cancel_Click()
        {
            container.CancelNewItem();
        }
    }
}
