/*
 * Builds the e-mail reply panel of the message queue: it fills the recipient, sending mailbox and
 * notification dropdowns, renders the send menu, and posts the message to the service. Page_Load
 * creates the controls and wires the plain "Send" callback and the secure-send button.
 * LoadComplete_Menu fills each dropdown only while its data is empty, so selections survive
 * postbacks. Both send handlers build an AgentEmailCreateDetails from the form and from the host
 * IContainer, call AgentEmailCreate, show any errors, and on success clear the form and tell the
 * host the action is done. SegmentChanged empties the mailbox list so it is rebuilt for the new
 * segment.
 */
namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    using Sample;
    using SampleProxy.iService;
    using System;
    using System.Text;

    /// <summary>
    /// Adds sending controls to the shared message form of MessageQueue.MessageAction; contact,
    /// segment, topic and answer values come from the host through IContainer.
    /// </summary>
    public class ActionEmail : MessageQueue.MessageAction
    {
        /// <summary>
        /// Callback event name that RenderMenus attaches to the main send menu and Page_Load binds
        /// to SendEmail_Click.
        /// </summary>
        public static readonly string eventSend = "Send";
        protected Button sendSecure;
        public Dropdown<AutoResponsesList> notifications;
        public Dropdown<MailboxesList> fromMailboxes;
        protected CheckBox expectReply;
        protected CheckBox suppressRefNum;
        protected IContainer container;

        /// <summary>
        /// The base class is given the same host object, cast to its own container interface.
        /// </summary>
        public ActionEmail(string ID, PageCommon Page, IContainer container) : base(ID, Page, (MessageQueue.MessageAction.IContainer) container)
        {
            this.container = container;
        }

        public override void LoadComplete_Menu()
        {
            // Each list is loaded only while its data is empty, so earlier data and choices are
            // kept across postbacks.
            if (to.Get() == null)
            {
                // Fills the To list with the customer's addresses and passes the selected contact
                // ID with them.
                to.SetData(container.GetCustomerEmails(this), new string[] { container.SelectedContactID(this) });
                to.EnsureSomethingSelected();
            }
            if (fromMailboxes.Get() == null)
            {
                // The mailbox list is scoped to the host's current segment.
                string segment = Pointer.KeepNotNull(container.GetSegmentID(this));
                // Begins the list with a "-- Default Mailbox --" entry whose ID is the empty
                // string, then appends the segment's mailboxes and selects that default entry.
                fromMailboxes.SetData(fromMailboxes.Alloc("", "-- Default Mailbox --"), new string[] { segment });
                fromMailboxes.AddData(Pointer.KeepNotNull(Page.proxy.MailboxesGetAll(segment)));
                fromMailboxes.Select("");
            }
            if (notifications.Get() == null)
            {
                // Notifications are only loaded here; the secure-send link depends on this list
                // not being empty.
                AutoResponsesList[] items = Pointer.KeepNotNull(container.GetNotifications(this));
                notifications.SetData(items, new string[0]);
                notifications.EnsureSomethingSelected();
            }
        }

        /// <summary>
        /// Plain send: it uses the mailbox chosen in From, sends no notification, and sets action
        /// SEND_EMAIL.
        /// </summary>
        private void SendEmail_Click()
        {
            AgentEmailCreateDetails details = new AgentEmailCreateDetails();
            // Attachments are uploaded into the details before any other field is set.
            base.UploadAttachments(details);
            details.contactID = this.container.SelectedContactID(this);
            details.inResponseToID = this.container.InResponseTo(this);
            details.segmentID = this.container.GetSegmentID(this);
            details.topicID = this.container.GetTopicID(this);
            details.mailboxID = this.fromMailboxes.Selected();
            // A reply, meaning any non-empty inResponseToID, is sent without a segment ID; only a
            // new message carries one.
            if ((details.inResponseToID != null) && (details.inResponseToID.Length > 0))
            {
                details.segmentID = null;
            }
            details.destEmail = this.to.Selected();
            details.cc = this.cc.Get();
            details.bcc = this.bcc.Get();
            details.subject = this.subject.Get();
            details.bodyHtml = this.bodyHtml.Get();
            details.note = this.notes.Get();
            // Example: if the agent lacks "Tab.MessageQueue.SuppressRef", this is true whatever
            // the checkbox says; with the right and the box checked it is !true || !true = false.
            details.addSubjectRefNum = new bool?(!base.Page.accessRights.Has("Tab.MessageQueue.SuppressRef") || !this.suppressRefNum.Get());
            details.expectingResponse = this.expectReply.Get();
            details.property = this.container.AssembleAnswerValues(this);
            details.action = AgentEmailAction.SEND_EMAIL;
            BoolWithErrorsResult result = base.Page.proxy.AgentEmailCreate(details);
            base.Page.ShowErrors(result.errors);
            // The form is cleared and the host notified only on success; after a failure the
            // entered data stays so the agent can retry.
            if (result.success)
            {
                this.ClearFields();
                this.container.ActionDone(this);
            }
            // The panel is redrawn in both cases so that errors or the cleared form appear.
            this.Update();
        }

        /// <summary>
        /// Secure send: like SendEmail_Click, but it sends no mailbox, adds the chosen
        /// notification, and sets action SEND_SECURE.
        /// </summary>
        private void SendSecure_Click()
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
            details.destEmail = this.to.Selected();
            details.cc = this.cc.Get();
            details.bcc = this.bcc.Get();
            details.subject = this.subject.Get();
            details.bodyHtml = this.bodyHtml.Get();
            details.note = this.notes.Get();
            details.expectingResponse = this.expectReply.Get();
            details.addSubjectRefNum = new bool?(!base.Page.accessRights.Has("Tab.MessageQueue.SuppressRef") || !this.suppressRefNum.Get());
            details.notificationID = this.notifications.Selected();
            details.property = this.container.AssembleAnswerValues(this);
            details.action = AgentEmailAction.SEND_SECURE;
            BoolWithErrorsResult result = base.Page.proxy.AgentEmailCreate(details);
            base.Page.ShowErrors(result.errors);
            if (result.success)
            {
                this.ClearFields();
                this.container.ActionDone(this);
            }
            this.Update();
        }

        /// <summary>
        /// Each control ID is prefixed with the panel ID so that several panels on one page do not
        /// collide.
        /// </summary>
        public override void Page_Load()
        {
            base.Page_Load();
            this.sendSecure = new Button(this.ID + "SendSecure", this, "Send Secure (with Notification):", null, "SendSecure", new EventFunc(this.SendSecure_Click));
            this.notifications = new Dropdown<AutoResponsesList>(this.ID + "Notifications", this, "combo-in-menu", "responseID", "name", new ClearData<AutoResponsesList>(PageCommon.clearListAutoResponses));
            this.expectReply = new CheckBox(this.ID + "ExpectReply", this, false, "Expect Customer Reply");
            this.suppressRefNum = new CheckBox(this.ID + "SuppressRefNum", this, false, "Suppress Reference Number");
            this.fromMailboxes = new Dropdown<MailboxesList>(this.ID + "Mailboxes", this, "combo-in-menu", "mailboxID", "name", new ClearData<MailboxesList>(PageCommon.clearListMailboxes));
            base.AddCallback(eventSend, new EventFunc(this.SendEmail_Click));
        }

        public override void RenderMenus(ref StringBuilder html)
        {
            AppendLine(html, "    <div class=\"menu\">");
            // When there are no notifications, the secure-send link and its dropdown are rendered
            // disabled.
            bool enabled = Pointer.KeepNotNull(this.notifications.Get()).Length != 0;
            MenuRoot.Start(ref html, "blue", "send", "Send To Customer", eventSend, "Send Options...", this, false);
            AppendLine(html, "        <div class=\"item first-item odd\">");
            FormatLine(html, "            {0}<br />{1}", new object[] { this.sendSecure.HtmlLinkPost(enabled), this.notifications.Html(enabled, null) });
            AppendLine(html, "        </div>");
            AppendLine(html, "        <div class=\"item even\">");
            FormatLine(html, "            {0}", new object[] { this.expectReply.Html(true, null) });
            AppendLine(html, "        </div>");
            // The suppress checkbox is shown only to agents holding the same right that the send
            // handlers check.
            if (base.Page.accessRights.Has("Tab.MessageQueue.SuppressRef"))
            {
                AppendLine(html, "        <div class=\"item odd\">");
                FormatLine(html, "            {0}", new object[] { this.suppressRefNum.Html(true, null) });
                AppendLine(html, "        </div>");
            }
            MenuRoot.End(html);
            AppendLine(html, "    </div>");
        }

        protected override void RenderFromData(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", new object[] { base.RenderHeaderLineLabel("From:") });
            FormatLine(html, "            <td class=\"data\">{0}</td>", new object[] { this.fromMailboxes.Html(true, null) });
        }

        protected override void RenderSubject(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", new object[] { base.RenderHeaderLineLabel("Subject:") });
            FormatLine(html, "            <td class=\"data\">{0}</td>", new object[] { this.subject.Html(true) });
        }

        /// <summary>
        /// Clears the mailbox data so that LoadComplete_Menu reloads it for the new segment, then
        /// runs the base class's segment handling.
        /// </summary>
        public void SegmentChanged()
        {
            this.fromMailboxes.SetData(null, new string[0]);
            base.SegmentChanged();
        }

        /// <summary>
        /// Host callbacks that supply the message's context and receive ActionDone after a
        /// successful send.
        /// </summary>
        public interface IContainer : MessageQueue.MessageAction.IContainer
        {
            AutoResponsesList[] GetNotifications(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            string SelectedContactID(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            string[] GetCustomerEmails(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            string InResponseTo(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            string GetTopicID(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            void ActionDone(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
            SetProperty[] AssembleAnswerValues(SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction panel);
        }
    }
}
