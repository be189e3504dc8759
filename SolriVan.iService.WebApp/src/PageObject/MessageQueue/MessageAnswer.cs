/*
 * Drives the answer panel for a queued message. Page_Load builds its buttons, agent and mailbox
 * dropdowns, topic table and three sub-menus. Page_LoadComplete and LoadComplete_Menu fill lists
 * only when they are empty, and RenderMenus writes the menu bar. Each action follows the same
 * path: get a fresh MessageQueueAnswer from the container, attach uploads, copy body, note and
 * subject, set an action code and its extra fields, add the container's answer values, and submit
 * through container.SendAnswer. On success a handler either finishes the item (ActionDone plus
 * ClearFields) or keeps it loaded (AnswerReset). Mailboxes, customer addresses and topics come
 * straight from Page.proxy, while agents, notifications, answer values and submission go through
 * the container.
 */
using System;
using System.Text;
using Sample;
using SampleProxy;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.MessageQueue
{
    /// <summary>
    /// Also acts as its own row source for the topic table (GetItems, ItemID, ParentID, IsSelected,
    /// MakeURL). It is the container object passed to the forward and send sub-menus.
    /// </summary>
    public class MessageAnswer :
        MessageAction,
        Table<TopicsList>.IContainer,
        ForwardToSegment.IContainer,
        ForwardToExternal.IContainer,
        SendMenu.IContainer
    {
        /// <summary>
        /// Host contract. The panel never builds or submits an answer itself. It asks the host to
        /// create a MessageQueueAnswer and send it, then reports back through
        /// SelectedInteractionChanged, ActionDone or AnswerReset.
        /// </summary>
        public interface IContainer :
            MessageAction.IContainer
        {
            AgentsList[] GetReassignAgents(MessageAction panel);
            AutoResponsesList[] GetNotifications(MessageAction panel);
            string GetTopicID(MessageAction panel);
            string GetReCC(MessageAction panel);
            MessageQueueAnswer CreateAnswer(MessageAction panel);
            BoolWithErrorsResult SendAnswer(MessageQueueAnswer answer, MessageAction panel);
            void SelectedInteractionChanged(MessageAction panel);
            void ActionDone(MessageAction panel);
            void AnswerReset(MessageAction panel);
            SetProperty[] AssembleAnswerValues(MessageAction panel);
            string QuestionStatus(MessageAction panel);
        }

        /// <summary>
        /// Event names registered with AddCallback in Page_Load. They are passed to MenuRoot.Start
        /// as the root actions of the send and save menus.
        /// </summary>
        public static readonly string eventSend = "Send";
        public static readonly string eventSave = "Save";

        /// <summary>
        /// Hides the base field with the richer interface type. The constructor stores the value
        /// here so the members declared on this IContainer can be called without casts.
        /// </summary>
        protected new IContainer container;

        protected Button saveNotePrivate;
        protected Button saveNotePublic;
        protected Button saveResolve;
        protected Button loadAgents;
        protected Button assignTo;
        protected Button unqueue;
        /// <summary>
        /// Kept in view state, so once "Forward To Agent..." has been clicked, later postbacks show
        /// the agent dropdown instead of the load link. Save_Click and ChangeTopic_Click reset it
        /// to false.
        /// </summary>
        protected ViewStateVar<bool> openedAgentForward;
        protected Dropdown<AgentsList> agents;

        protected Button markAsSpam;

        protected Button submitForApproval;
        protected Button reject;

        protected Button replyAll;
        protected Dropdown<MailboxesList> fromMailboxes;

        /// <summary>
        /// Set from the shown message in ShowMessage. Page_LoadComplete reads it to fill the To
        /// list with the customer's login addresses.
        /// </summary>
        private ViewStateVar<string> customerID;
        protected Table<TopicsList> topicChangeList;

        protected ForwardToSegment menuForwardToSegment;
        protected ForwardToExternal menuForwardToExternal;
        protected SendMenu menuSend;
        /// <summary>
        /// Set only by LoadAgents_Click. RenderForwardMenu ORs it with the two forward sub-menus'
        /// justUpdated flags.
        /// </summary>
        protected bool menuForwardToAgentJustUpdated;

        /// <summary>
        /// Uses `as`, so a container that is not a PageObject yields null rather than throwing.
        /// </summary>
        public override PageObject GetContainer()
        {
            return container as PageObject;
        }

        public MessageAnswer(string ID, PageCommon Page, IContainer container)
            : base(
            ID,
            Page,
            container)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();

            // Every view-state key and control ID is prefixed with this panel's ID, which keeps
            // them distinct for each panel instance on the page.
            customerID = new ViewStateVar<string>(ID + "CustomerID", null, Page);
            openedAgentForward = new ViewStateVar<bool>(ID + "OpenedAgentForward", false, Page);

            saveNotePrivate = new Button(
                ID + "SaveNotePrivate",
                this,
                "Save Private Note",
                null,
                "SaveNotePrivate",
                SaveNotePrivate_Click);
            saveNotePublic = new Button(
                ID + "SaveNotePublic",
                this,
                "Save Public Note",
                null,
                "SaveNotePublic",
                SaveNotePublic_Click);
            saveResolve = new Button(
                ID + "SaveResolve",
                this,
                "Save And Resolve",
                null,
                "SaveResolve",
                SaveResolve_Click);
            loadAgents = new Button(
                ID + "LoadAgents",
                this,
                "Forward To Agent...",
                null,
                "LoadAgents",
                LoadAgents_Click);
            assignTo = new Button(
                ID + "AssignTo",
                this,
                "Assign To Selected Agent",
                null,
                "AssignTo",
                ForwardAssign_Click);
            unqueue = new Button(
                ID + "Unqueue",
                this,
                "Remove From My Queue",
                "unqueue-button",
                "Unqueue",
                Unqueue_Click);
            // Starts without data. LoadComplete_Menu fills it only after the forward-to-agent load
            // link has been used.
            agents = new Dropdown<AgentsList>(
                ID + "Agents",
                this,
                "combo-in-menu",
                "contactID",
                "emailAddress",
                PageCommon.clearListAgents);

            markAsSpam = new Button(
                ID + "MarkAsSpam",
                this,
                "Mark As Spam",
                "spam-button",
                "MarkAsSpam",
                MarkAsSpam_Click);

            submitForApproval = new Button(
                ID + "SubmitForApproval",
                this,
                "Submit For Approval",
                "submit-for-approval-button",
                "SubmitForApproval",
                SubmitForApproval_Click);
            reject = new Button(
                ID + "Reject",
                this,
                "Return Answer To Agent",
                "reject-button",
                "Reject",
                Reject_Click);

            replyAll = new Button(
                ID + "ReplyAll",
                this,
                "Reply All:",
                "replyall-button",
                "ReplyAll",
                ReplyAll_Click);
            // Refilled in Page_LoadComplete whenever its data is null, and ClearFields sets it to
            // null.
            fromMailboxes = new Dropdown<MailboxesList>(
                ID + "FromMailboxes",
                this,
                "combo-in-menu",
                "mailboxID",
                "name",
                PageCommon.clearListMailboxes);

            // Send and Save have no Button of their own. They are reached through these named
            // callbacks, whose names are handed to MenuRoot.Start.
            AddCallback(
                eventSend,
                Send_Click);
            AddCallback(
                eventSave,
                Save_Click);

            // Rows come from this object's GetItems. Each row link posts back
            // "ChangeTopic_<topicID>", which InvokeCallback routes to ChangeTopic_Click.
            topicChangeList = new Table<TopicsList>(
                ID + "_Topics",
                Page,
                this,
                null,
                new string[]
                {
                    "name",
                },
                0,
                PageCommon.clearListTopics);

            menuForwardToSegment = new ForwardToSegment(
                ID + "_ForwardToSegment",
                Page,
                this);
            menuForwardToExternal = new ForwardToExternal(
                ID + "_ForwardToExternal",
                Page,
                this);
            menuSend = new SendMenu(
                ID + "_Send",
                Page,
                this);

            topicChangeList.Page_Load();
            menuForwardToSegment.Page_Load();
            menuForwardToExternal.Page_Load();
            menuSend.Page_Load();
        }

        /// <summary>
        /// Lists are filled only while the panel is visible and only when they are empty, so a list
        /// that already has data is not fetched again.
        /// </summary>
        public override void Page_LoadComplete()
        {
            base.Page_LoadComplete();

            // Fill out email choices of customer.
            if (IsVisible())
            {
                // Needs both an empty To list and a customer ID; ShowMessage supplies the ID.
                if (to.Get() == null
                    && customerID.Get() != null)
                {
                    GetCustomerEmailAddresses();
                }

                // Fill out mailboxes.
                if (fromMailboxes.Get() == null)
                {
                    // The default entry with value "" is added first and selected, so it is the
                    // sender mailbox choice until the user picks another. The segment ID also goes
                    // to SetData.
                    string segmentID = container.GetSegmentID(this).KeepNotNull();
                    fromMailboxes.SetData(
                        fromMailboxes.Alloc("", "-- Default Mailbox --"),
                        segmentID);
                    fromMailboxes.AddData(
                        Page.proxy.MailboxesGetAll(segmentID).KeepNotNull());
                    fromMailboxes.Select("");
                }
            }
        }

        /// <summary>
        /// Scans the customer's property groups for the first property with ID "login". It adds
        /// each of that property's values to the To list, ensures a valid entry is selected, and
        /// returns, so later groups are not examined. If no login property exists, the To list is
        /// left unchanged and no selection is forced.
        /// </summary>
        private void GetCustomerEmailAddresses()
        {
            foreach (PropertyGroup group in
                Page.proxy.CustomerInfoGetDetails(
                    customerID.Get()).KeepNotNull().group.KeepNotNull())
            {
                foreach (Property property in
                    group.property.KeepNotNull())
                {
                    if (property.propertyID == "login")
                    {
                        foreach (PropertyValue value in
                            property.value.KeepNotNull())
                        {
                            to.AddData(
                                value.value);
                        }
                        to.EnsureSomethingValidSelected();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Placeholders are reserved in the same order, and under the same access-right check, as
        /// the WriteHtml calls in RenderMenus and RenderForwardMenu: send menu, forward to segment,
        /// forward to external, topic table. The two sequences correspond, so keep them aligned
        /// when adding or moving a menu.
        /// </summary>
        public override void LoadComplete_Menu()
        {
            // Agents are fetched only after the load link was clicked and while the list is still
            // empty. The logged-in agent is preselected.
            if (openedAgentForward.Get()
                && agents.Get() == null)
            {
                AgentsList[] a = container.GetReassignAgents(this).KeepNotNull();
                agents.SetData(
                    a);
                agents.Select(
                    Page.loggedIn.contactID);
            }

            if (Page.accessRights.Has("Tab.MessageQueue.Send"))
            {
                AddPlaceholder();
                menuSend.Show(
                    true,
                    LastSpot());
            }

            AddPlaceholder();
            menuForwardToSegment.Show(
                true,
                LastSpot());

            AddPlaceholder();
            menuForwardToExternal.Show(
                true,
                LastSpot());

            AddPlaceholder();
            // The topic table is reloaded for the current segment each time this runs.
            topicChangeList.LoadItems(
                container.GetSegmentID(this));
            topicChangeList.Show(
                true,
                LastSpot());

            // Menus must come from first to last level.
            menuForwardToSegment.Page_LoadComplete();
            menuForwardToExternal.Page_LoadComplete();
            menuSend.Page_LoadComplete();
        }

        /// <summary>
        /// A hidden panel renders nothing at all, including its topic table and sub-menus.
        /// </summary>
        public override void Page_Render()
        {
            if (!IsVisible())
            {
                return;
            }

            base.Page_Render();

            topicChangeList.Page_Render();
            menuForwardToSegment.Page_Render();
            menuForwardToExternal.Page_Render();
            menuSend.Page_Render();
        }

        /// <summary>
        /// Users with Tab.MessageQueue.Send get a send menu whose root reads Approve when the
        /// question status is "Pending" (with a separate reject button), and Send To Customer
        /// otherwise. Users without that right get only the Submit For Approval button. The
        /// forward, save, change-topic and spam parts follow for everyone.
        /// </summary>
        public override void RenderMenus(ref StringBuilder html)
        {
            AppendLine(html, "    <div class=\"menu\">");

            if (Page.accessRights.Has("Tab.MessageQueue.Send"))
            {
                if (container.QuestionStatus(this)
                    == "Pending")
                {
                    MenuRoot.Start(
                        ref html,
                        "blue",
                        "approve",
                        "Approve",
                        eventSend,
                        "Send Options...",
                        this,
                        menuSend.justUpdated);
                }
                else
                {
                    MenuRoot.Start(
                        ref html,
                        "blue",
                        "send",
                        "Send To Customer",
                        eventSend,
                        "Send Options...",
                        this,
                        menuSend.justUpdated);
                }
                // Matches the first placeholder reserved in LoadComplete_Menu, the send menu.
                WriteHtml(ref html);
                MenuRoot.End(html);

                // QuestionStatus is queried a second time, so the reject button appears only for
                // pending answers.
                if (container.QuestionStatus(this)
                    == "Pending")
                {
                    FormatLine(html, "        <div class=\"root reject\">");
                    FormatLine(html, "            {0}", reject.HtmlImage(true));
                    AppendLine(html, "        </div>");
                }
            }
            else
            {
                FormatLine(html, "        <div class=\"root submit\">");
                FormatLine(html, "            {0}", submitForApproval.HtmlImage(true));
                AppendLine(html, "        </div>");
            }

            RenderForwardMenu(ref html);

            // The root runs eventSave (Save_Click, a plain draft save) with justUpdated fixed at
            // false. The three links below cover private note, public note and save-and-resolve.
            MenuRoot.Start(
                ref html,
                "red",
                "save",
                "Save Draft",
                eventSave,
                "Save Options...",
                this,
                false);
            AppendLine(html, "         <div class=\"item odd first-item\">");
            FormatLine(html, "             {0}", saveNotePrivate.HtmlLink(true));
            AppendLine(html, "         </div>");
            AppendLine(html, "         <div class=\"item even\">");
            FormatLine(html, "             {0}", saveNotePublic.HtmlLink(true));
            AppendLine(html, "         </div>");
            AppendLine(html, "         <div class=\"item odd\">");
            FormatLine(html, "             {0}", saveResolve.HtmlLink(true));
            AppendLine(html, "         </div>");
            MenuRoot.End(html);

            MenuRoot.StartPlain(
                ref html,
                "blue",
                "topic",
                "Change Topic...",
                ID,
                false);
            AppendLine(html, "         <div class=\"item odd first-item\">");
            AppendLine(html, "             <div class=\"change-topic-list\">");
            // Matches the topic-table placeholder, the last one reserved in LoadComplete_Menu.
            WriteHtml(ref html);
            AppendLine(html, "             </div>");
            AppendLine(html, "         </div>");
            MenuRoot.End(html);

            FormatLine(html, "        <div class=\"root spam\">");
            FormatLine(html, "            {0}", markAsSpam.HtmlImage(true));
            AppendLine(html, "        </div>");

            AppendLine(html, "    </div>");
        }

        /// <summary>
        /// The root is flagged as just updated when the segment menu, the external menu or the
        /// agent loader changed during this request.
        /// </summary>
        private void RenderForwardMenu(ref StringBuilder html)
        {
            MenuRoot.StartPlain(
                ref html,
                "green",
                "forward",
                "Forward...",
                ID,
                menuForwardToSegment.justUpdated
                || menuForwardToExternal.justUpdated
                || menuForwardToAgentJustUpdated);
            AppendLine(html, "        <div class=\"item first-item odd\">");
            // Before loading, only the Ajax load link is shown. Afterwards the dropdown appears,
            // and the assign link is passed true only when the agent list has at least one entry.
            if (openedAgentForward.Get())
            {
                FormatLine(
                    html,
                    "            {0}<br />{1}",
                    agents.Html(true),
                    assignTo.HtmlLink(
                        agents.Get().KeepNotNull().Length > 0));
            }
            else
            {
                FormatLine(html, "            {0}", loadAgents.HtmlLinkAjax(true));
            }
            AppendLine(html, "        </div>");
            AppendLine(html, "        <div class=\"item even\">");
            FormatLine(html, "            {0}", unqueue.HtmlLink(true));
            AppendLine(html, "        </div>");
            AppendLine(html, "        <div class=\"item odd\">");
            // These two WriteHtml calls match the forward-to-segment and forward-to-external
            // placeholders, in that order.
            WriteHtml(ref html);
            AppendLine(html, "        </div>");
            AppendLine(html, "        <div class=\"item even\">");
            WriteHtml(ref html);
            AppendLine(html, "        </div>");
            MenuRoot.End(html);
        }

        protected override void RenderFromData(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", RenderHeaderLineLabel("From:"));
            FormatLine(html, "            <td class=\"data\">{0}</td>",
                fromMailboxes.Html(true));
        }

        /// <summary>
        /// When the container reports reply-all recipients, the CC label becomes the Reply All
        /// link; clicking it runs ReplyAll_Click.
        /// </summary>
        protected override string RenderCCLabel()
        {
            if (container.GetReCC(this).KeepNotNull().Length > 0)
            {
                return RenderHeaderLineLabel(replyAll.HtmlLinkAjax(true));
            }
            return RenderHeaderLineLabel("CC:");
        }

        /// <summary>
        /// Copies the container's reply-all recipients into CC. An empty value leaves the current
        /// CC unchanged.
        /// </summary>
        private void ReplyAll_Click()
        {
            string reCC = container.GetReCC(this).KeepNotNull();
            if (reCC.Length > 0)
            {
                cc.Set(reCC);
            }
        }

        public AutoResponsesList[] GetSecureSendNotifications()
        {
            return container.GetNotifications(this);
        }


        /// <summary>
        /// After the base shows the message, the topic list is reset. The customer ID is stored so
        /// the next Page_LoadComplete can fill the To addresses.
        /// </summary>
        public override void ShowMessage(MessageQueueGetDetailsResult message, ref string bodyHtmlWithContentIDs)
        {
            base.ShowMessage(message, ref bodyHtmlWithContentIDs);

            Page.ResetLists(
                PageCommon.clearListTopics,
                null);

            customerID.Set(message.customerID);
        }

        /// <summary>
        /// Handles postbacks named "ChangeTopic_&lt;id&gt;". The value 12 is the length of
        /// "ChangeTopic_", so "ChangeTopic_42" yields topic ID "42". Any other event goes to the
        /// base implementation.
        /// </summary>
        public override void InvokeCallback(string eventString)
        {
            if (eventString.StartsWith("ChangeTopic_"))
            {
                string topicID = eventString.Substring(12);
                ChangeTopic_Click(topicID);
            }
            else
            {
                base.InvokeCallback(eventString);
            }
        }

        /// <summary>
        /// Submits the draft with CHANGE_TOPIC and the chosen ID without checking the result. It
        /// then tells the container the selection changed.
        /// </summary>
        private void ChangeTopic_Click(string topicID)
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = MessageQueueAnswerAction.CHANGE_TOPIC;
            answer.changeTopicID = topicID;
            answer.answerProperty = container.AssembleAnswerValues(this);
            container.SendAnswer(answer, this);
            container.SelectedInteractionChanged(this);

            // Don't lose click on "Forward To Agent..." button.
            agents.SetData(null);
            openedAgentForward.Set(false);
        }

        /// <summary>
        /// On success the fields are cleared before the container is told the action is done; the
        /// other finishing handlers call them in the opposite order.
        /// </summary>
        private void MarkAsSpam_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = MessageQueueAnswerAction.MARK_AS_SPAM;
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                ClearFields();
                container.ActionDone(this);
            }
        }

        /// <summary>
        /// NOSEND stores the draft and its result is not checked. The agent-forward state is reset
        /// before SelectedInteractionChanged runs.
        /// </summary>
        private void Save_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = MessageQueueAnswerAction.NOSEND;
            answer.answerProperty = container.AssembleAnswerValues(this);
            container.SendAnswer(answer, this);

            // Don't lose click on "Forward To Agent..." button.
            agents.SetData(null);
            openedAgentForward.Set(false);

            container.SelectedInteractionChanged(this);
        }

        /// <summary>
        /// On success only AnswerReset runs, and the fields are not cleared here. The public-note
        /// variant below differs only in its action code.
        /// </summary>
        private void SaveNotePrivate_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = MessageQueueAnswerAction.NOSEND_MAKE_NOTE_PRIVATE;
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                container.AnswerReset(this);
            }
        }

        private void SaveNotePublic_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = MessageQueueAnswerAction.NOSEND_MAKE_NOTE_PUBLIC;
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                container.AnswerReset(this);
            }
        }

        /// <summary>
        /// On success the item is finished: ActionDone first, then ClearFields.
        /// </summary>
        private void SaveResolve_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = MessageQueueAnswerAction.NOSEND_SAVE_RESOLVE;
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                container.ActionDone(this);
                ClearFields();
            }
        }

        /// <summary>
        /// Same finishing steps as SaveResolve_Click, using the UNQUEUE action.
        /// </summary>
        private void Unqueue_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = MessageQueueAnswerAction.UNQUEUE;
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                container.ActionDone(this);
                ClearFields();
            }
        }

        /// <summary>
        /// Submits nothing. It sets the view-state flag and marks the forward menu as updated, and
        /// LoadComplete_Menu then fetches the agent list.
        /// </summary>
        private void LoadAgents_Click()
        {
            openedAgentForward.Set(true);
            menuForwardToAgentJustUpdated = true;
            Update();
        }

        /// <summary>
        /// Submits UNQUEUE_REASSIGN with the agent chosen in the dropdown that LoadComplete_Menu
        /// filled.
        /// </summary>
        private void ForwardAssign_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = MessageQueueAnswerAction.UNQUEUE_REASSIGN;
            answer.reassignAgentID = agents.Selected();
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                container.ActionDone(this);
                ClearFields();
            }
        }

        /// <summary>
        /// Public entry that takes the target segment and mailbox and sets both forward fields
        /// alongside the usual draft fields.
        /// </summary>
        public void ForwardSegment_Click(string segmentID, string mailboxID)
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = MessageQueueAnswerAction.FORWARD_TO_SEGMENT;
            answer.forwardMailboxID = mailboxID;
            answer.forwardSegmentID = segmentID;
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                container.ActionDone(this);
                ClearFields();
            }
        }

        /// <summary>
        /// Copies the sender mailbox and recipients, then picks the action. leaveOpen wins over
        /// expectReply, so with both set the action is SEND_LEAVE_OPEN, and with neither set it is
        /// SEND_RESOLVE.
        /// </summary>
        private void Send_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();

            answer.mailboxID = fromMailboxes.Selected();
            answer.destEmail = to.Selected();
            answer.destCC = cc.Get();
            answer.destBCC = bcc.Get();
            if (menuSend.leaveOpen.Get())
            {
                answer.action =
                    MessageQueueAnswerAction.SEND_LEAVE_OPEN;
            }
            else if (menuSend.expectReply.Get())
            {
                answer.action =
                    MessageQueueAnswerAction.SEND_RESOLVE_EXPECT_REPLY;
            }
            else
            {
                answer.action =
                    MessageQueueAnswerAction.SEND_RESOLVE;
            }
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                // After a leave-open send the flag goes back to false, so the next send resolves
                // by default, and the item stays loaded instead of being finished.
                if (menuSend.leaveOpen.Get())
                {
                    menuSend.leaveOpen.Set(false);

                    // "Leave Open".
                    container.AnswerReset(this);
                }
                else
                {
                    container.ActionDone(this);
                    ClearFields();
                }
            }
        }

        /// <summary>
        /// Copies the same addressing fields as Send_Click but always uses SEND_RESOLVE, whatever
        /// the send-menu options are.
        /// </summary>
        private void SubmitForApproval_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.mailboxID = fromMailboxes.Selected();
            answer.destEmail = to.Selected();
            answer.destCC = cc.Get();
            answer.destBCC = bcc.Get();
            answer.action = MessageQueueAnswerAction.SEND_RESOLVE;
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                container.ActionDone(this);
                ClearFields();
            }
        }

        /// <summary>
        /// Also copies the addressing fields; the action is QA_REJECT.
        /// </summary>
        private void Reject_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.mailboxID = fromMailboxes.Selected();
            answer.destEmail = to.Selected();
            answer.destCC = cc.Get();
            answer.destBCC = bcc.Get();
            answer.action = MessageQueueAnswerAction.QA_REJECT;
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                container.ActionDone(this);
                ClearFields();
            }
        }

        /// <summary>
        /// Unlike Send_Click, sets no CC or BCC and adds the notification picked in the send menu.
        /// expectReply chooses between the two secure-resolve actions.
        /// </summary>
        public void SendSecure_Click()
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();

            answer.mailboxID = fromMailboxes.Selected();
            answer.destEmail = to.Selected();
            answer.notificationID = menuSend.notifications.Selected();
            if (menuSend.expectReply.Get())
            {
                answer.action =
                    MessageQueueAnswerAction.RESOLVE_RESPONSE_IN_MYACCOUNT_SEND_NOTIFY_EXPECT_REPLY;
            }
            else
            {
                answer.action =
                    MessageQueueAnswerAction.RESOLVE_RESPONSE_IN_MYACCOUNT_SEND_NOTIFY;
            }
            answer.answerProperty = container.AssembleAnswerValues(this);
            if (container.SendAnswer(answer, this).success)
            {
                container.ActionDone(this);
                ClearFields();
            }
        }

        /// <summary>
        /// Uses the normal submission path with CHECK_FINALIZED_HTML or CHECK_FINALIZED_TEXT to get
        /// the finalized draft. It returns the result text on success and a fixed error string
        /// otherwise, and calls SelectedInteractionChanged in both cases.
        /// </summary>
        public override string GetPreview(bool isHtmlNotPlain)
        {
            MessageQueueAnswer answer = container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml = bodyHtml.Get();
            answer.note = notes.Get();
            answer.subject = subject.Get();
            answer.action = isHtmlNotPlain
                ? MessageQueueAnswerAction.CHECK_FINALIZED_HTML
                : MessageQueueAnswerAction.CHECK_FINALIZED_TEXT;
            answer.answerProperty = container.AssembleAnswerValues(this);
            BoolWithErrorsResult answerResult = container.SendAnswer(answer, this);
            container.SelectedInteractionChanged(this);

            if (answerResult.success)
            {
                return answerResult.result;
            }
            return "-- Error Finalizing Draft --";
        }

        /// <summary>
        /// Row source for topicChangeList: every topic of the current segment.
        /// </summary>
        public TopicsList[] GetItems()
        {
            return Page.proxy.TopicsGetAll(
                container.GetSegmentID(this),
                false).KeepNotNull();
        }

        /// <summary>
        /// Builds the event string that InvokeCallback strips back to the topic ID.
        /// </summary>
        public string MakeURL(TopicsList item)
        {
            return String.Format(
                "javascript:{0};",
                Javascript.PostbackToObj(ID, "ChangeTopic_" + item.topicID));
        }

        public string ItemID(TopicsList item)
        {
            return item.topicID;
        }

        public string ParentID(TopicsList item)
        {
            return item.parentID;
        }

        /// <summary>
        /// Marks the row whose ID matches the topic the container reports for this panel.
        /// </summary>
        public bool IsSelected(TopicsList item)
        {
            return Compare.Comp(item.topicID, container.GetTopicID(this));
        }

        /// <summary>
        /// Static loader for an action panel. It fetches and sanitizes the message details, fills
        /// the info panel's property groups, and passes the details to the given panel's
        /// ShowMessage.
        /// </summary>
        public static void MessageQueueGetDetails(
            PageCommon Page,
            string interactionID,
            MessageAction actionPanel,
            MessageInfo infoPanel,
            ref MessageQueueGetDetailsResult details,
            ref string bodyHtmlWithContentIDs)
        {
            details = Page.proxy.MessageQueueGetDetails(
                interactionID).KeepNotNull();
            MessageAction.SanitizeDetails(details);

            // When the interaction and thread IDs do not compare equal, the thread's properties
            // appear as group "R" before the interaction's group "A"; otherwise only "A" is shown.
            // Group "B" with the answer properties is shown in both cases.
            if (!Compare.Comp(details.interactionID, details.threadID))
            {
                infoPanel.ShowProperties(
                    "R", details.threadPropertyGroup, String.Format(
                        "Interaction Properties ({0})",
                        details.threadType));
                infoPanel.ShowProperties(
                    "A",
                    details.propertyGroup,
                    String.Format(
                        "Interaction Properties ({0})",
                        details.interactionType));
            }
            else
            {
                infoPanel.ShowProperties(
                    "A",
                    details.propertyGroup,
                    String.Format(
                        "Interaction Properties ({0})",
                        details.interactionType));
            }
            infoPanel.ShowProperties(
                "B",
                details.responsePropertyGroup,
                "Interaction Properties (Answer)");

            actionPanel.ShowMessage(details, ref bodyHtmlWithContentIDs);
        }

        /// <summary>
        /// Submits FORWARD_EXTERNAL with the given address and notification ID, finishing the item
        /// on success.
        /// </summary>
        public void ForwardExternal_Click(
            string agentAddress,
            string notifyID,
            string forwardURL)
        {
            MessageQueueAnswer answer =
                container.CreateAnswer(this);
            UploadAttachments(answer);
            answer.bodyHtml =
                bodyHtml.Get();
            answer.note =
                notes.Get();
            answer.subject =
                subject.Get();
            answer.action =
                MessageQueueAnswerAction.FORWARD_EXTERNAL;
            answer.forwardExternalAddress = agentAddress;
            answer.notificationID = notifyID;
            answer.answerProperty =
                container.AssembleAnswerValues(this);
            if (container.SendAnswer(
                answer,
                this).success)
            {
                container.ActionDone(this);
                ClearFields();
            }
        }

        /// <summary>
        /// Dropping the mailbox data makes the next Page_LoadComplete, when the panel is visible,
        /// rebuild the list with the default entry selected.
        /// </summary>
        public override void ClearFields()
        {
            base.ClearFields();

            fromMailboxes.SetData(
                null);
        }

        /// <summary>
        /// Public passthrough to the topic ID the container reports for this panel.
        /// </summary>
        public string GetTopicID()
        {
            return container.GetTopicID(this);
        }
    }
}
