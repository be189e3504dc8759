/*
 * Creates a ticket through AgentEmailCreate with the TICKET action, addressed to a customer
 * address picked in the From list and carrying an agent ID that the container supplies for
 * assignment. Page_Load adds the Create button after the base load. LoadComplete_Menu fills the
 * From list before the base menu load runs. Create_Click gathers IDs and answer values from the
 * container, sends one request and shows the errors; the fields are cleared and the container is
 * told only when the request succeeds. Of the header fields, only From is shown.
 */
namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    using SampleProxy.iService;
    using System.Text;

    /// <summary>
    /// Panel that creates a ticket; the customer address shows in From, and the ticket can be
    /// assigned to an agent.
    /// </summary>
    public class ActionTicket : MessageQueue.MessageAction
    {
        protected Button saveTicket;
        protected IContainer container;

        /// <summary>
        /// An upcast, since ActionTicket.IContainer extends MessageAction.IContainer; the field
        /// keeps the wider type for GetCustomerEmails and GetAssignToAgent.
        /// </summary>
        public ActionTicket(string ID, PageCommon Page, IContainer container) : base(ID, Page, (MessageQueue.MessageAction.IContainer) container)
        {
            this.container = container;
        }

        private void Create_Click()
        {
            AgentEmailCreateDetails details = new AgentEmailCreateDetails();
            base.UploadAttachments(details);
            details.contactID = this.container.SelectedContactID(this);
            details.inResponseToID = this.container.InResponseTo(this);
            details.segmentID = this.container.GetSegmentID(this);
            details.topicID = this.container.GetTopicID(this);
            details.mailboxID = null;
            // Replying to an existing message sends no segment, as in the other action panels.
            if ((details.inResponseToID != null) && (details.inResponseToID.Length > 0))
            {
                details.segmentID = null;
            }
            details.subject = this.subject.Get();
            details.bodyHtml = this.bodyHtml.Get();
            details.note = this.notes.Get();
            // In this panel the customer's address is picked in the From list and sent as the
            // destination.
            details.destEmail = this.from.Selected();
            details.property = this.container.AssembleAnswerValues(this);
            // The assignee comes from the container, not from a control on this panel, so this
            // panel never picks the agent itself.
            details.assignToAgentID = this.container.GetAssignToAgent(this);
            details.action = AgentEmailAction.TICKET;
            BoolWithErrorsResult result = base.Page.proxy.AgentEmailCreate(details);
            base.Page.ShowErrors(result.errors);
            // No Update is called, so after a send this panel does not redraw itself, unlike the
            // e-mail panel.
            if (result.success)
            {
                this.ClearFields();
                this.container.ActionDone(this);
            }
        }

        /// <summary>
        /// Filled only while empty so the agent's pick survives postbacks; it preselects the
        /// selected contact.
        /// </summary>
        public override void LoadComplete_Menu()
        {
            if (from.Get() == null)
            {
                // The selected contact ID is the initial selection; EnsureSomethingSelected picks
                // some entry if that ID is not among the returned addresses.
                from.SetData(container.GetCustomerEmails(this), new string[] { container.SelectedContactID(this) });
                from.EnsureSomethingSelected();
            }
            // The base runs last, after From has been filled.
            base.LoadComplete_Menu();
        }

        public override void Page_Load()
        {
            base.Page_Load();
            this.saveTicket = new Button(this.ID + "Create", this, "Create Ticket", "ticket-button", "Create", new EventFunc(this.Create_Click));
        }

        public override void RenderMenus(ref StringBuilder html)
        {
            AppendLine(html, "    <div class=\"menu\">");
            FormatLine(html, "        <div class=\"root private\">", new object[0]);
            // The single button reuses the "root private" wrapper class of the note panel's
            // private button.
            FormatLine(html, "            {0}", new object[] { this.saveTicket.HtmlImage(true, null) });
            AppendLine(html, "        </div>");
            AppendLine(html, "    </div>");
        }

        protected override bool ShouldShowBCC() => 
            false;

        protected override bool ShouldShowCC() => 
            false;

        /// <summary>
        /// From is the only header row shown; it holds the customer's addresses rather than a
        /// mailbox.
        /// </summary>
        protected override bool ShouldShowFrom() => 
            true;

        protected override bool ShouldShowTo() => 
            false;

        protected override void RenderFromData(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", new object[] { base.RenderHeaderLineLabel("From:") });
            FormatLine(html, "            <td class=\"data\">{0}</td>", new object[] { this.from.Html(true, null) });
        }

        protected override void RenderSubject(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", new object[] { base.RenderHeaderLineLabel("Subject:") });
            FormatLine(html, "            <td class=\"data\">{0}</td>", new object[] { this.subject.Html(true) });
        }

        public interface IContainer : MessageQueue.MessageAction.IContainer
        {
            string SelectedContactID(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            string InResponseTo(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            string[] GetCustomerEmails(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            string GetTopicID(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            /// <summary>
            /// Added beyond the note panel's interface, together with GetCustomerEmails, to fill
            /// the From list and the assignee.
            /// </summary>
            string GetAssignToAgent(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            void ActionDone(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            SetProperty[] AssembleAnswerValues(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
        }
    }
}
