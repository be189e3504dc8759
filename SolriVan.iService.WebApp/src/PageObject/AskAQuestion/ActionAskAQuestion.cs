/*
 * Provides the question form for the ask-a-question page: a MessageAction panel that shows only
 * subject, sender and body, with one submit button drawn after the fields. The sender comes from a
 * dropdown of the customer's addresses when logged in, or from two typed addresses that must match
 * otherwise. Submit_Click builds an AgentEmailCreateDetails from the fields plus the topic and
 * answer values asked of the container. It sends that through the proxy and, on success, clears
 * the form and reports back through IContainer.ActionDone.
 */
using System;
using System.Text;
using System.Web;
using SampleProxy.iService;
using Sample;
using System.Web.UI.WebControls;
using SolriVan.iService.WebApp.PageObject.MyAccount;
using SolriVan.iService.WebApp.PageObject.MessageQueue;
using SolriVan;

namespace SolriVan.iService.WebApp.PageObject.AskAQuestion
{
    public class ActionAskAQuestion : MessageAction
    {
        /// <summary>
        /// Supplies what the panel cannot know itself: the topic of the question, the property
        /// answers to send, and a callback once the question is accepted.
        /// </summary>
        public interface IContainer : MessageAction.IContainer
        {
            string GetTopicID(MessageAction panel);
            void ActionDone(MessageAction panel);
            SetProperty[] AssembleAnswerValues(MessageAction panel);
        }

        protected IContainer container;
        protected Button submitQuestion;
        protected TextBox fromAddress;
        protected TextBox fromConfirm;

        public ActionAskAQuestion(string ID, PageCommon Page, IContainer container)
            : base(ID, Page, container)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();
            this.submitQuestion = new Button(ID + "Submit", this, "Submit Question", "submit-button", "Submit", Submit_Click);
            this.fromAddress = new TextBox(ID + "FromAddress", this, "", "from entry");
            this.fromConfirm = new TextBox(ID + "FromConfirm", this, "", "from-confirm entry");
        }

        public override void LoadComplete_Menu()
        {
            // The address list is filled only while it has no data, so the customer's emails are
            // fetched once and the selection survives postbacks.
            if (Page.loggedIn.isLoggedIn && this.from.Get() == null)
            {
                this.from.SetData(MyAccount.Main.GetCustomerEmails(Page), new string[] { Page.loggedIn.contactID });
                this.from.EnsureSomethingSelected();
            }
            base.LoadComplete_Menu();
        }

        public override void RenderMenus(ref StringBuilder html)
        {
            AppendLine(html, "    <div class=\"menu\">");
            FormatLine(html, "        <div class=\"root private\">");
            FormatLine(html, "            {0}", this.submitQuestion.HtmlImage(true));
            AppendLine(html, "        </div>");
            AppendLine(html, "    </div>");
        }

        /// <summary>
        /// Of the address lines only the sender is shown; To, CC and BCC stay hidden for questions.
        /// </summary>
        protected override bool ShouldShowBCC()
        {
            return false;
        }
        protected override bool ShouldShowCC()
        {
            return false;
        }
        protected override bool ShouldShowTo()
        {
            return false;
        }
        protected override bool ShouldShowFrom()
        {
            return true;
        }
        protected override bool ShowMenusAtEnd()
        {
            return true;
        }

        protected override void RenderSubject(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", RenderHeaderLineLabel("Subject:"));
            FormatLine(html, "            <td class=\"data\">{0}</td>", this.subject.Html(true));
        }
        protected override void RenderFromData(ref StringBuilder html)
        {
            // Logged-in users pick a known address; anonymous users type one twice, and
            // Submit_Click checks the two against each other.
            if (Page.loggedIn.isLoggedIn)
            {
                FormatLine(html, "            {0}", RenderHeaderLineLabel("From:"));
                FormatLine(html, "            <td class=\"data\">{0}</td>", from.Html(true));
            }
            else
            {
                FormatLine(html, "            {0}", RenderHeaderLineLabel("From:"));
                FormatLine(html, "            <td class=\"data\">");
                FormatLine(html, "                Please enter your email address.  The answer to your question will be sent to the specified address.<br />");
                FormatLine(html, "                {0}<br />", this.fromAddress.Html(true));
                FormatLine(html, "                Confirm email address:<br />{0}", this.fromConfirm.Html(true));
                FormatLine(html, "            </td>");
            }
        }
        protected override void RenderBody(ref StringBuilder html)
        {
            AppendLine(html, "    <div class=\"body\">");
            AppendLine(html, "        Enter the body of your question:<br />");
            FormatLine(html, "        <div class=\"no-preview\">{0}</div>", bodyHtml.HtmlEditor(true));
            AppendLine(html, "    </div>");
        }

        private void Submit_Click()
        {
            AgentEmailCreateDetails sendInformation = new AgentEmailCreateDetails();
            // This runs before the address check below, so it happens even when submission then
            // stops on a mismatch.
            UploadAttachments(sendInformation);
            sendInformation.contactID = Page.loggedIn.contactID;
            sendInformation.inResponseToID = null;
            sendInformation.segmentID = null;
            sendInformation.topicID = container.GetTopicID(this);
            sendInformation.mailboxID = null;
            sendInformation.magic = state.submitMagic;
            sendInformation.subject = subject.Get();
            sendInformation.bodyHtml = bodyHtml.Get();
            sendInformation.note = null;
            if (Page.loggedIn.isLoggedIn)
            {
                sendInformation.destEmail = from.Selected();
            }
            else
            {
                // Both entries are trimmed and lowercased before comparing, so entries that differ
                // only in case or surrounding spaces match, and the lowercase form is what gets
                // sent.
                string email = fromAddress.Get().Trim().ToLower();
                if (!Compare.Comp(email, fromConfirm.Get().Trim().ToLower()))
                {
                    // A mismatch shows an error and returns without calling the proxy.
                    Page.ShowErrors(new string[] { "Email addresses do not match." });
                    return;
                }
                else
                {
                    sendInformation.destEmail = email;
                }
            }
            sendInformation.property = this.container.AssembleAnswerValues(this);
            sendInformation.action = AgentEmailAction.ASK_A_QUESTION;
            BoolWithErrorsResult result = Page.proxy.AskAQuestionSubmit(sendInformation);
            // Errors are shown whatever the outcome; only a successful result clears the form and
            // tells the container.
            Page.ShowErrors(result.errors);
            if (result.success)
            {
                ClearFields();
                container.ActionDone(this);
            }
        }

        /// <summary>
        /// Clears the typed addresses because after login the sender comes from the address
        /// dropdown instead.
        /// </summary>
        internal void UserLogin()
        {
            this.fromAddress.Set("");
            this.fromConfirm.Set("");
        }
    }
}
