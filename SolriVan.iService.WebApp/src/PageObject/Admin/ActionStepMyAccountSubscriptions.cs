/*
 * Shows a fixed admin panel for a my-account-subscriptions action step and saves it as an empty
 * myAccountSubscriptions entry. Page_Render writes its HTML only when IsVisible returns true. The
 * step carries no settings, so SaveData only creates the member and LoadData restores nothing.
 */
using System.Text;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepMyAccountSubscriptions : PageObjectDynamic
    {
        public ActionStepMyAccountSubscriptions(string ID, PageCommon Page)
            : base(ID, Page) { }

        public override void Page_Load()
        {
            base.Page_Load();
        }

        public void Page_LoadComplete()
        {
            IsVisible();

            base.Page_LoadComplete();
        }

        public void Page_Render()
        {
            if (!IsVisible())
                return;

            StringBuilder sb = new StringBuilder();
            AppendLine(sb, "<div class=\"action-step-myaccountsubscriptions\">");
            FormatLine(sb, "    <h4>My Account Subscriptions</h4>");
            FormatLine(sb, "    Subscriptions will be set for logged in user or user targeted with $link myaccount$.");
            AppendLine(sb, "</div>");
            WriteHtml(ref sb);
        }

        // ------------------------------------------------------------------------------

        public ActionsActionStep SaveData()
        {
            ActionsActionStep result = new ActionsActionStep();
            // Only myAccountSubscriptions is assigned, so no other member of the saved step is set
            // by this code.
            result.myAccountSubscriptions = new ActionsActionMyAccountSubscriptions();
            return result;
        }

        /// <summary>
        /// There is nothing to restore, because SaveData stores no values for this kind of step.
        /// </summary>
        public void LoadData(ActionsActionMyAccountSubscriptions step)
        {
        }

    }
}
