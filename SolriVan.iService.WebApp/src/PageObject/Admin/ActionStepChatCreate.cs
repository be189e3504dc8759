/*
 * Edits one "create chat" action step: it builds seven input controls, renders them as an HTML
 * block, and copies their values to and from an ActionsActionChatCreate record. Page_Load assigns
 * every control field, so it has to run before Page_Render, SaveData or LoadData, which all read
 * those fields. SaveData returns a fresh ActionsActionStep with only chatCreate filled, and
 * LoadData takes that inner chatCreate record back, so a saved step round-trips through
 * step.chatCreate.
 */
using System.Web.UI.HtmlControls;
using SampleProxy;
using SampleProxy.iService;
using Sample;
using System.Web;
using System.Web.UI;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepChatCreate : PageObjectDynamic
    {
        /// <summary>
        /// The ActionStep panel that created this editor, kept as passed to the constructor.
        /// </summary>
        public ActionStep container;
        public TextBox contactID;
        public TextArea bodyHtml;
        public TextBox subject;
        public TextBox topicID;
        public TextBox resultIDName;
        public TextBox resultGuidName;
        public TextBox groupName;

        public ActionStepChatCreate(string ID, PageCommon Page, ActionStep container)
            : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();

            // Each control ID is the panel ID plus a fixed suffix, which keeps several chat-create
            // steps on one page apart; for example panel ID "Step2" gives "Step2ContactID" and
            // "Step2BodyHtml".
            contactID = new TextBox(ID + "ContactID", this, "", "contact-id");
            bodyHtml = new TextArea(ID + "BodyHtml", this, "", "body htmleditor");
            subject = new TextBox(ID + "Subject", this, "", "subject");
            topicID = new TextBox(ID + "TopicID", this, "", "topic-id");
            resultIDName = new TextBox(ID + "ResultIDName", this, "", "result-id-name");
            resultGuidName = new TextBox(ID + "ResultGuidName", this, "", "result-name");
            groupName = new TextBox(ID + "GroupName", this, "", "group-name");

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

            AppendLine(html, "<div class=\"action-step-chatcreate\">");
            FormatLine(html, "    <h4>Create Chat</h4>");
            FormatLine(html, "    Contact ID: {0}<br />", contactID.Html(true));
            // The placeholders are out of order: {1} is filled from the second argument, subject,
            // so the Subject label shows the subject box and Topic ID shows topicID.
            FormatLine(html, "    Subject: {1} &nbsp; &nbsp; Topic ID: {0}<br />", topicID.Html(true), subject.Html(true));
            FormatLine(html, "    Body: <br />");
            // The body goes through HtmlEditor rather than Html, which matches the "htmleditor"
            // class given to this text area in Page_Load.
            FormatLine(html, "    {0}<br />", bodyHtml.HtmlEditor(true));
            FormatLine(html, "    Property Group: {0} *Specified with $input ... -group'xxx'$<br />", groupName.Html(true));
            FormatLine(html, "    Result ID Name: {0}  (ID of the created chat interaction.)<br />", resultIDName.Html(true));
            FormatLine(html, "    Result GUID Name: {0}  (Security GUID of the created chat interaction.)<br />", resultGuidName.Html(true));
            AppendLine(html, "</div>");
            WriteHtml(ref html);
        }

        public ActionsActionStep SaveData()
        {
            // Only chatCreate is set on the new step; every other member of ActionsActionStep
            // keeps its default.
            ActionsActionStep step = new ActionsActionStep();
            step.chatCreate = new ActionsActionChatCreate();
            step.chatCreate.contactID = contactID.Get();
            step.chatCreate.topicID = topicID.Get();
            step.chatCreate.subject = subject.Get();
            step.chatCreate.bodyHtml = bodyHtml.Get();
            step.chatCreate.resultGuidName = resultGuidName.Get();
            step.chatCreate.resultIDName = resultIDName.Get();
            step.chatCreate.groupName = groupName.Get();
            return step;
        }
        /// <summary>
        /// Reads each property of step directly, so a null record throws, as does calling this
        /// before Page_Load has created the controls.
        /// </summary>
        public void LoadData(ActionsActionChatCreate step)
        {
            contactID.Set(step.contactID);
            topicID.Set(step.topicID);
            subject.Set(step.subject);
            bodyHtml.Set(step.bodyHtml);
            resultGuidName.Set(step.resultGuidName);
            resultIDName.Set(step.resultIDName);
            groupName.Set(step.groupName);
        }
    }
}
