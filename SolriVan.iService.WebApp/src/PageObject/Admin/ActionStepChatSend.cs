/*
 * Edits a "chat send message" action step: the chat interaction ID, the chat GUID and an HTML
 * message body. Page_Load creates the three controls; Page_Render lays them out and shows the
 * message through the HTML editor; SaveData packs them into a new ActionsActionStep whose chatSend
 * member holds an ActionsActionChatSend, and LoadData unpacks that record back into the controls.
 * Page_Load has to run first because the other methods read the fields it assigns.
 */
using System;
using System.Web.UI.HtmlControls;
using SampleProxy;
using SampleProxy.iService;
using Sample;
using System.Web;
using System.Web.UI;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepChatSend : PageObjectDynamic
    {
        public ActionStep container;
        public TextBox chatGuid;
        public TextArea messageHtml;
        public TextBox interactionID; 

        public ActionStepChatSend(string ID, PageCommon Page, ActionStep container)
            : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();
            chatGuid = new TextBox(ID + "ChatGuid", this, "", "contact-id");
            // A TextArea rather than a TextBox because Page_Render shows it through HtmlEditor
            // instead of plain Html.
            messageHtml = new TextArea(ID + "MessageHtml", this, "", "body htmleditor");
            interactionID = new TextBox(ID + "InteractionID", this, "", "subject");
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

            AppendLine(html, "<div class=\"action-step-chatsend\">");
            FormatLine(html, "    <h4>Chat Send Message</h4>");
            FormatLine(html, "    Chat Interaction ID: {0}<br />", interactionID.Html(true));
            FormatLine(html, "    Chat Guid: {0}<br />", chatGuid.Html(true));
            FormatLine(html, "    Message: <br />");
            FormatLine(html, "    {0}<br />", messageHtml.HtmlEditor(true));
            AppendLine(html, "</div>");
            WriteHtml(ref html);
        }

        public ActionsActionStep SaveData()
        {
            ActionsActionStep step = new ActionsActionStep();
            // Only chatSend is set, and all three values are copied as the raw strings the
            // controls return, with no checks here.
            step.chatSend = new ActionsActionChatSend();
            step.chatSend.interactionID = interactionID.Get();
            step.chatSend.chatGuid = chatGuid.Get();
            step.chatSend.messageHtml = messageHtml.Get();
            return step;
        }
        /// <summary>
        /// Takes the inner chatSend record, the same object SaveData places on the step; a null
        /// record throws.
        /// </summary>
        public void LoadData(ActionsActionChatSend step)
        {
            interactionID.Set(step.interactionID);
            chatGuid.Set(step.chatGuid);
            messageHtml.Set(step.messageHtml);
        }
    }
}
