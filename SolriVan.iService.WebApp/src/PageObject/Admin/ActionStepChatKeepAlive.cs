/*
 * Edits a "keep chat alive" action step whose only setting is a chat GUID. Page_Load builds the
 * text box, Page_Render emits it inside a titled block when the panel is visible, and SaveData and
 * LoadData move the GUID between the box and an ActionsActionChatKeepAlive record wrapped in an
 * ActionsActionStep.
 */
using System.Web.UI.HtmlControls;
using SampleProxy;
using SampleProxy.iService;
using Sample;
using System.Web;
using System.Web.UI;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepChatKeepAlive : PageObjectDynamic
    {
        public ActionStep container;
        public TextBox chatGuid;

        public ActionStepChatKeepAlive(string ID, PageCommon Page, ActionStep container)
            : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();
            // Prefixing with the panel ID, as in "Step5ChatGuid", keeps this box apart from the
            // ChatGuid boxes of other step panels on the page.
            chatGuid = new TextBox(ID + "ChatGuid", this, "", "chat-guid");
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
            System.Text.StringBuilder html = new System.Text.StringBuilder();

            AppendLine(html, "<div class=\"action-step-chatkeepalive\">");
            FormatLine(html, "    <h4>Keep Chat Alive</h4>");
            FormatLine(html, "    Chat GIUD: {0}<br />", chatGuid.Html(true));
            AppendLine(html, "</div>");
            WriteHtml(ref html);
        }

        public ActionsActionStep SaveData()
        {
            ActionsActionStep step = new ActionsActionStep();
            // Only chatKeepAlive is set on the new step.
            step.chatKeepAlive = new ActionsActionChatKeepAlive();
            step.chatKeepAlive.chatGuid = chatGuid.Get(); 
            return step;
        }
        public void LoadData(ActionsActionChatKeepAlive step)
        {
            chatGuid.Set(step.chatGuid); 
        }
    }
}
