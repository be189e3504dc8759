/*
 * Edits a "chat end" action step: two text boxes for the chat interaction ID and the chat GUID,
 * rendered as a small HTML block and copied to and from an ActionsActionChatEnd record. Page_Load
 * creates both boxes, so it must run before Page_Render, SaveData or LoadData. SaveData wraps the
 * values in a new ActionsActionStep with only chatEnd set, and LoadData takes that inner record
 * back.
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
    public class ActionStepChatEnd : PageObjectDynamic
    {
        public ActionStep container;
        public TextBox chatGuid;
        public TextBox interactionID;

        public ActionStepChatEnd(string ID, PageCommon Page, ActionStep container)
            : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();
            chatGuid = new TextBox(ID + "ChatGuid", this, "", "contact-id");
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

            AppendLine(html, "<div class=\"action-step-chatend\">");
            FormatLine(html, "    <h4>Chat End</h4>");
            // The interaction ID is shown above the GUID, the reverse of the order the boxes are
            // created in Page_Load.
            FormatLine(html, "    Chat Interaction ID: {0}<br />", interactionID.Html(true));
            FormatLine(html, "    Chat Guid: {0}<br />", chatGuid.Html(true));
            AppendLine(html, "</div>");
            WriteHtml(ref html);
        }

        public ActionsActionStep SaveData()
        {
            ActionsActionStep step = new ActionsActionStep();
            // Only chatEnd is filled on the returned step; the other step-type members stay at
            // their defaults.
            step.chatEnd = new ActionsActionChatEnd();
            step.chatEnd.interactionID = interactionID.Get();
            step.chatEnd.chatGuid = chatGuid.Get();
            return step;
        }
        /// <summary>
        /// Expects the inner chatEnd record that SaveData produces; a null record throws.
        /// </summary>
        public void LoadData(ActionsActionChatEnd step)
        {
            interactionID.Set(step.interactionID);
            chatGuid.Set(step.chatGuid);
        }
    }
}
