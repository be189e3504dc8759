/*
 * Lets a signed-in user change their password. Page_Load creates two password fields and a Save
 * button wired to Save_Click. Page_Render writes their markup into html.Text while the object is
 * visible. Save_Click checks that the two entries match, then sends a single "password" property
 * update through the page's proxy. Both outcomes are reported through the page's ShowErrors.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;

using SolriVan.Shared;
using System.Net.Mail;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.MyAccount
{
    public class Password : PageObjectSimple
    {
        public TextBox confirmPassword;
        public TextBox newPassword;

        public Button save;

        public Password(string ID, PageCommon Page) : base(ID, Page)
        {
        }

        public override void Page_Load()
        {
            base.Page_Load();

            // Control IDs are this object's ID plus a fixed suffix, so ID "pw" gives
            // "pwNewPassword" and "pwPasswordVerify".
            newPassword = new TextBox(this.ID + "NewPassword", this);
            confirmPassword = new TextBox(this.ID + "PasswordVerify", this);
            save = new Button(this.ID + "Save", this, "Save", null, "Save", Save_Click);
        }

        public void Page_Render()
        {
            // When hidden, html.Text is left as it was.
            if (!this.IsVisible()) return;

            StringBuilder sb = new StringBuilder();
            
            AppendLine(sb, "<div class=\"property-block\">");
            FormatLine(sb, "    New Password: {0}<br />", newPassword.HtmlPassword());
            FormatLine(sb, "    Verify New Password: {0}<br />", confirmPassword.HtmlPassword());
            AppendLine(sb, "    <div class=\"save-button\">");
            FormatLine(sb, "        {0}", save.HtmlPost());
            AppendLine(sb, "    </div>");
            AppendLine(sb, "</div>");

            this.html.Text = sb.ToString();
        }

        public void Save_Click()
        {
            // Any difference between the two entries, including letter case, stops here before the
            // service is called.
            if (String.Compare(this.newPassword.Get(), this.confirmPassword.Get()) != 0)
            {
                this.Page.ShowErrors("passwords don't match");
                return;
            }

            // One property with one empty value slot; the next line fills in the new password.
            SetProperty[] propsToUpdate = { new SetProperty() { propertyID = "password", value = new PropertyValue[] { new PropertyValue() } } };
            propsToUpdate[0].value[0].value = newPassword.Get();

            CustomerInfoSetDetailsResult result = Page.proxy.MyAccountSetDetails(propsToUpdate);
        
            // A null or empty errors array counts as success.
            if (result.errors == null || result.errors.Length < 1)
            {
                // With no errors, the success message goes into the errors array so ShowErrors can
                // display it. The fields are cleared here on success; HtmlPassword empties them on
                // every render, so a failed entry is typed again.
                result.errors = new string[] { "Password successfully changed" };
                newPassword.Set("");
                confirmPassword.Set("");
            }

            // On failure, the service's own error strings are shown unchanged.
            this.Page.ShowErrors(result.errors);
        }
    }
}
