/*
 * Saves the composed subject, body and notes through AgentEmailCreate as either a private or a
 * public note, chosen by which of two buttons the agent clicks. Page_Load builds both buttons
 * after the base load, each wired to its own handler, and RenderMenus draws them as image buttons.
 * Each handler takes the contact, reply, segment and topic IDs plus answer values from the
 * container, sends one request, shows the returned errors and, only on success, clears the fields
 * and calls ActionDone on the container.
 */
namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    using SampleProxy.iService;
    using System.Text;

    /// <summary>
    /// Panel that saves the text as a private or public note instead of sending it; To, From, CC
    /// and BCC are hidden.
    /// </summary>
    public class ActionNote : MessageQueue.MessageAction
    {
        protected Button savePrivate;
        protected Button savePublic;
        protected IContainer container;

        /// <summary>
        /// The cast is an upcast, since this panel's IContainer extends MessageAction.IContainer,
        /// so it cannot fail; the same object is also kept in the field for the members the base
        /// interface lacks.
        /// </summary>
        public ActionNote(string ID, PageCommon Page, IContainer container) : base(ID, Page, (MessageQueue.MessageAction.IContainer) container)
        {
            this.container = container;
        }

        /// <summary>
        /// Same request as Public_Click apart from the action; no recipients or mailbox are set.
        /// </summary>
        private void Private_Click()
        {
            AgentEmailCreateDetails details = new AgentEmailCreateDetails();
            base.UploadAttachments(details);
            details.contactID = this.container.SelectedContactID(this);
            details.inResponseToID = this.container.InResponseTo(this);
            details.segmentID = this.container.GetSegmentID(this);
            details.topicID = this.container.GetTopicID(this);
            // The mailbox is set to null outright, and destEmail, cc and bcc are never assigned by
            // either handler.
            details.mailboxID = null;
            // With a message being answered the segment is left to the server, as in the other
            // action panels.
            if ((details.inResponseToID != null) && (details.inResponseToID.Length > 0))
            {
                details.segmentID = null;
            }
            details.subject = this.subject.Get();
            details.bodyHtml = this.bodyHtml.Get();
            details.note = this.notes.Get();
            details.property = this.container.AssembleAnswerValues(this);
            details.action = AgentEmailAction.NOTE_PRIVATE;
            BoolWithErrorsResult result = base.Page.proxy.AgentEmailCreate(details);
            // Errors are shown on every outcome, so messages the server returns alongside a
            // success still appear.
            base.Page.ShowErrors(result.errors);
            // Unlike the e-mail panel, no Update is called here, so errors show without this panel
            // redrawing itself.
            if (result.success)
            {
                // On failure the draft stays in place for the agent to retry; ActionDone lets the
                // container react only after the note is stored.
                this.ClearFields();
                this.container.ActionDone(this);
            }
        }

        /// <summary>
        /// Same steps as Private_Click with NOTE_PUBLIC as the action, so a change to the fields
        /// sent in one handler has to be made in the other as well.
        /// </summary>
        private void Public_Click()
        {
            AgentEmailCreateDetails details = new AgentEmailCreateDetails();
            base.UploadAttachments(details);
            details.contactID = this.container.SelectedContactID(this);
            details.inResponseToID = this.container.InResponseTo(this);
            details.segmentID = this.container.GetSegmentID(this);
            details.topicID = this.container.GetTopicID(this);
            details.mailboxID = null;
            if ((details.inResponseToID != null) && (details.inResponseToID.Length > 0))
            {
                details.segmentID = null;
            }
            details.subject = this.subject.Get();
            details.bodyHtml = this.bodyHtml.Get();
            details.note = this.notes.Get();
            details.property = this.container.AssembleAnswerValues(this);
            details.action = AgentEmailAction.NOTE_PUBLIC;
            BoolWithErrorsResult result = base.Page.proxy.AgentEmailCreate(details);
            base.Page.ShowErrors(result.errors);
            if (result.success)
            {
                this.ClearFields();
                this.container.ActionDone(this);
            }
        }

        public override void Page_Load()
        {
            base.Page_Load();
            // Buttons are rebuilt on every load after the base, with IDs derived from this panel's
            // ID, so a posted click finds its handler.
            this.savePrivate = new Button(this.ID + "Private", this, "Save Private Note", "private-button", "Private", new EventFunc(this.Private_Click));
            this.savePublic = new Button(this.ID + "Public", this, "Save Public Note", "public-button", "Public", new EventFunc(this.Public_Click));
        }

        public override void RenderMenus(ref StringBuilder html)
        {
            // Unlike the e-mail panel there is no drop-down menu; both buttons are drawn directly
            // and always enabled.
            AppendLine(html, "    <div class=\"menu\">");
            FormatLine(html, "        <div class=\"root private\">", new object[0]);
            FormatLine(html, "            {0}", new object[] { this.savePrivate.HtmlImage(true, null) });
            AppendLine(html, "        </div>");
            FormatLine(html, "        <div class=\"root public\">", new object[0]);
            FormatLine(html, "            {0}", new object[] { this.savePublic.HtmlImage(true, null) });
            AppendLine(html, "        </div>");
            AppendLine(html, "    </div>");
        }

        protected override bool ShouldShowBCC() => 
            false;

        protected override bool ShouldShowCC() => 
            false;

        protected override bool ShouldShowFrom() => 
            false;

        protected override bool ShouldShowTo() => 
            false;

        protected override void RenderSubject(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", new object[] { base.RenderHeaderLineLabel("Subject:") });
            FormatLine(html, "            <td class=\"data\">{0}</td>", new object[] { this.subject.Html(true) });
        }

        /// <summary>
        /// GetSegmentID, called by both handlers, comes from the inherited
        /// MessageAction.IContainer; no customer e-mail list is needed because no recipient is
        /// picked.
        /// </summary>
        public interface IContainer : MessageQueue.MessageAction.IContainer
        {
            string SelectedContactID(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            string InResponseTo(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            string GetTopicID(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            void ActionDone(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            SetProperty[] AssembleAnswerValues(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
        }
    }
}
