/*
 * Renders a customer's interaction history as a paged table of threads whose rows expand into
 * messages, and each message can show its details, a status audit and one action panel (answer,
 * agent email, note or ticket). The host passed in as IContainer supplies threads, children,
 * details and status history. The serializable ViewState keeps threads, page count, sort order and
 * each message's flags between requests, and Page_Load rebuilds the messageByID, threadsByID and
 * messageByAction lookups and the non-serialized panels from it. Page_Load must run before
 * Page_LoadComplete, which fetches the first page on demand and loads details for shown messages,
 * and Page_Render then writes the HTML. Clicks come back through InvokeCallback as prefixed event
 * strings carrying an interaction ID, and the handlers toggle state and call Update, while the
 * class also acts as container for MessageInfo and the action panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using Sample;
using SampleProxy.iService;
using Shared;
using SolriVan.Shared;
using iSvc = SampleProxy.iService;
using SolriVan.iService.WebApp.PageObject;
using SolriVan.iService.WebApp.PageObject.CustomerInfo;
using SolriVan.iService.WebApp.PageObject.MessageQueue;

namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    public class History :
        PageObjectDynamic,
        MessageInfo.IContainer,
        MessageInfo.IEditProperties,
        MessageInfo.IAssignToAgent,
        ActionNote.IContainer,
        MessageAction.IContainer,
        ActionTicket.IContainer,
        ActionEmail.IContainer,
        MessageAnswer.IContainer
    {
        /// <summary>
        /// Page size passed to GetThreads, both here and in ViewState.UpdateThreads, and used to
        /// work out pageCount from the total.
        /// </summary>
        public static readonly int numResultsPerPage = 100;

        /// <summary>
        /// Which action panel a message has open; None means the message shows its action buttons
        /// instead. The value is kept in view state so CreateActions can rebuild the matching panel
        /// on later requests.
        /// </summary>
        public enum Action
        {
            None,
            Answer,
            AgentEmail,
            CreateNote,
            CreateTicket,
        };
        /// <summary>
        /// Host-supplied data source. GetThreads receives a zero-based page number, the sort order
        /// and the useCached flag, GetChildren returns the replies under one thread root, and the
        /// other members feed the contact ID, message details, audit records and customer email
        /// addresses to the panels.
        /// </summary>
        public interface IContainer
        {
            string SelectedContactID();
            InteractionHistoryGetThreadsResult GetThreads(History panel, int numResultsPerPage, int pageNumber,
                ThreadSortColumn[] sort, bool useCached);
            InteractionHistoryGetThreadsResult GetChildren(History panel, string threadRootID);
            InteractionHistoryGetDetailsResult GetInteractionDetails(string interactionID);
            StatusAuditRecord[] GetStatusHistory(string interactionID);
            string[] GetCustomerEmails();
        }
        /// <summary>
        /// Set once in the constructor; every read of threads, children, details and status history
        /// goes through it.
        /// </summary>
        IContainer container;

        /// <summary>
        /// Per-panel state kept between requests through ViewStateVar. Fields marked NonSerialized
        /// are left out when it is serialized, so the null checks in CreateInfo and CreateActions
        /// rebuild them when they are absent.
        /// </summary>
        [Serializable]
        public class ViewState
        {
            /// <summary>
            /// One top-level interaction and, once loaded, its messages: messages[0] is the root
            /// interaction itself and the rest are its children in the order GetChildren returns
            /// them, reversed in place when the sort is toggled.
            /// </summary>
            [Serializable]
            public class ThreadRoot
            {
                public InteractionHistoryInteraction interaction;
                /// <summary>
                /// Toggled by Thread_Click; only expanded threads get their messages rendered and
                /// their panels placed.
                /// </summary>
                public bool expanded;
                /// <summary>
                /// Toggled by Sort_Click; while true the header link offers "Oldest First".
                /// </summary>
                public bool newestFirst;
                /// <summary>
                /// Null until the thread is first expanded, and set back to null by
                /// ViewState.UpdateThreads for collapsed threads.
                /// </summary>
                public Message[] messages;

                /// <summary>
                /// Re-registers this thread and each loaded message in the owner's lookup tables
                /// after the state is restored, because those tables live on the History instance
                /// and start empty on every request.
                /// </summary>
                public void Page_Load(History owner)
                {
                    owner.threadsByID[interaction.interactionID] = this;
                    foreach (Message m in messages.KeepNotNull())
                        m.Page_Load(owner,this);
                }

                /// <summary>
                /// retrieve list of messages from web service if not already loaded, up to the most recent response
                /// </summary>
                /// <param name="owner"></param>
                public void GetMessages(History owner)
                {
                    // Loads only when messages is null, so re-expanding a thread reuses what was
                    // already fetched. The root interaction goes first, followed by each child
                    // from GetChildren; the new Message objects are registered in messageByID when
                    // Page_Load next runs over the state.
                    if (messages == null)
                    {
                        // The local list shadows the field of the same name; the field is only
                        // assigned once the list is complete.
                        List<Message> messages = new List<Message>();
                        messages.Add(new Message(interaction));

                        foreach (InteractionHistoryInteraction h in owner.container.GetChildren(owner,interaction.interactionID).
                            KeepNotNull().thread.KeepNotNull())
                        {
                            messages.Add(new Message(h));
                        }
                        this.messages = messages.ToArray();
                    }
                }

                /// <summary>
                /// Unlike GetMessages, this refetches the children on every call. It reuses the
                /// Message already registered in messageByID for each ID so that showDetails,
                /// action and loaded details survive, with a fresh Message built from the
                /// interaction handed to KeepNotNull for an ID with no entry. The root's audit is
                /// left as it is while each child's audit is cleared.
                /// </summary>
                internal void UpdateThread(History owner)
                {
                    List<Message> messages = new List<Message>();
                    Message message = null;
                    message = owner.messageByID[interaction.interactionID].KeepNotNull(new Message(interaction));
                    messages.Add(message);

                    foreach (InteractionHistoryInteraction h in owner.container.GetChildren(owner,interaction.interactionID).
                        KeepNotNull().thread.KeepNotNull())
                    {
                        message = owner.messageByID[h.interactionID].KeepNotNull(new Message(h));
                        message.statusHistory = null;//always refresh
                        messages.Add(message);
                    }
                    // The array is replaced wholesale, so children that GetChildren no longer
                    // returns drop out of the thread.
                    this.messages = messages.ToArray();
                }
            }
            
            /// <summary>
            /// One row of a thread: the interaction summary plus its display flags, lazily loaded
            /// details and audit, the open action and its panel. The buttons, MessageInfo, the
            /// action panel and the back-reference to its thread are not serialized.
            /// </summary>
            [Serializable]
            public class Message
            {
                /// <summary>
                /// Set by Page_Load; ActionDone and SelectedInteractionChanged use it to refresh
                /// the owning thread.
                /// </summary>
                [NonSerialized]
                public ThreadRoot thread;
                
                public InteractionHistoryInteraction interaction;
                /// <summary>
                /// Toggled by Child_Click, and set for the root when a thread is expanded. Only
                /// messages with this flag get panels and details and have their body and action
                /// rows rendered.
                /// </summary>
                public bool showDetails;
                /// <summary>
                /// Fetched in Page_LoadComplete on first show. It is set to null to force a reload,
                /// as after a successful property save or when an unsent response is cleared.
                /// </summary>
                public InteractionHistoryGetDetailsResult messageDetails;
                [NonSerialized]
                public MessageInfo messageInfo;
                /// <summary>
                /// Toggled by Audit_Click; statusHistory is fetched only while this is true.
                /// </summary>
                public bool showAudit;
                public StatusAuditRecord[] statusHistory;
                [NonSerialized]
                public Button cancel,audit,createNote,createTicket,agentEmail,answer;
                public Action action;
                [NonSerialized]
                public MessageAction actionPanel;
                /// <summary>
                /// Answer-form data loaded by MessageQueueGetDetails while the Answer action is
                /// open; GetReCC, QuestionStatus and the unsent-response cleanup read it.
                /// </summary>
                public MessageQueueGetDetailsResult answerData;

                public Message(InteractionHistoryInteraction interaction)
                {
                    this.interaction = interaction;
                }

                /// <summary>
                /// Runs when the state is restored. It attaches the thread back-reference,
                /// registers the message by ID and, for messages showing details, rebuilds
                /// MessageInfo, the buttons and any open action panel.
                /// </summary>
                public void Page_Load(History owner,ThreadRoot thread)
                {
                    this.thread = thread;
                    owner.messageByID[interaction.interactionID] = this;
                    if (showDetails)
                    {
                        CreateInfo(owner);
                        CreateActions(owner);
                    }
                }

                /// <summary>
                /// Builds the MessageInfo panel once per request and then makes sure the buttons
                /// and action panel exist. Its control ID joins the owner ID, "_Info" and the
                /// interaction ID, so each message's panel is distinct.
                /// </summary>
                public void CreateInfo(History owner)
                {
                    if (messageInfo == null)
                    {
                        messageInfo = new MessageInfo(owner.ID + "_Info" + interaction.interactionID, owner.Page,owner);
                        messageInfo.Page_Load();
                    }
                    CreateActions(owner);
                }

                /// <summary>
                /// Builds the six buttons once, keyed on cancel being null, and the action panel
                /// once, keyed on actionPanel being null. The panel type follows action: note,
                /// ticket, agent email or answer. With None no panel is made and the "B" property
                /// group is removed from MessageInfo. Because an existing panel is kept, a newly
                /// chosen action gets its panel only when actionPanel is null, which Cancel_Click
                /// and ActionDone ensure by clearing it.
                /// </summary>
                public void CreateActions(History owner)
                {
                    if (cancel == null)
                    {
                        // Event strings such as "Cancel_" plus the interaction ID match the
                        // prefixes InvokeCallback dispatches on.
                        cancel = new Button(owner.ID + "Cancel" + interaction.interactionID, owner, "Cancel action",
                            "cancel-button", "Cancel_" + interaction.interactionID);
                        audit = new Button(owner.ID + "Audit" + interaction.interactionID, owner, "Audit",
                            "status-history", "Audit_" + interaction.interactionID);
                        createNote = new Button(owner.ID + "Note" + interaction.interactionID, owner, "Create Note",
                            "note-button", "Note_" + interaction.interactionID);
                        createTicket = new Button(owner.ID + "Ticket" + interaction.interactionID, owner, "Create Ticket",
                            "ticket-button", "Ticket_" + interaction.interactionID);
                        agentEmail = new Button(owner.ID + "AgentEmail" + interaction.interactionID, owner, "Agent Email",
                            "email-button", "Email_" + interaction.interactionID);
                        answer = new Button(owner.ID + "Answer" + interaction.interactionID, owner, "Answer",
                            "answer-button", "Answer_" + interaction.interactionID);
                    }
                    if (actionPanel == null)
                    {
                        if (action == History.Action.CreateNote)
                            actionPanel = new ActionNote(owner.ID + "_Action" + interaction.interactionID,
                                owner.Page, owner);
                        else if (action == History.Action.CreateTicket)
                            actionPanel = new ActionTicket(owner.ID + "_Action" + interaction.interactionID,
                                owner.Page, owner);
                        else if (action == History.Action.AgentEmail)
                            actionPanel = new ActionEmail(owner.ID + "_Action" + interaction.interactionID,
                                owner.Page, owner);
                        else if (action == History.Action.Answer)
                            actionPanel = new MessageAnswer(owner.ID + "_Action" + interaction.interactionID, owner.Page, owner);
                        if (actionPanel != null)
                        {
                            // Registers the panel so the MessageAction container callbacks, which
                            // receive only the panel, can find this Message through
                            // messageByAction.
                            owner.messageByAction[actionPanel] = this;
                            actionPanel.Page_Load();
                        }
                        else if (messageInfo != null)
                            messageInfo.RemoveProperties("B");
                    }
                }
            }

            /// <summary>
            /// Threads of the current page, null until the first fetch. Page_Click and
            /// ViewNewContact set it back to null, which triggers a fresh fetch in
            /// Page_LoadComplete.
            /// </summary>
            public ThreadRoot[] threads;
            /// <summary>
            /// Number of pages, worked out from totalCount in Page_LoadComplete; the page links are
            /// shown only when it exceeds 1.
            /// </summary>
            public int pageCount;
            /// <summary>
            /// Sent with every GetThreads call; it starts with date order.
            /// </summary>
            public ThreadSortColumn[] sortOrder = new ThreadSortColumn[] { ThreadSortColumn.DATE };

            /// <summary>
            /// Rebuilds the per-request lookups by loading every thread.
            /// </summary>
            public void Page_Load(History owner)
            {
                foreach (ThreadRoot t in threads.KeepNotNull())
                    t.Page_Load(owner);
            }

            /// <summary>
            /// Refreshes the current page from the service without losing state. A thread already
            /// in threadsByID keeps its object and flags, while a new one is created, registered
            /// and loaded. Collapsed threads then drop their messages and expanded ones refetch
            /// theirs through UpdateThread. pageCount is left as it was.
            /// </summary>
            internal void UpdateThreads(History owner)
            {
                List<ThreadRoot> threads = new List<ThreadRoot>();
                // The page links count from one while GetThreads takes a zero-based page, so page
                // 1 is requested as 0.
                InteractionHistoryInteraction[] interactions = owner.container.GetThreads(owner,numResultsPerPage,
                    owner.pageLinks.pageNumber.Get() - 1, owner.state.sortOrder, owner.useCached).KeepNotNull().thread;
                foreach (InteractionHistoryInteraction i in interactions.KeepNotNull())
                {
                    // Reuses the thread object registered by Page_Load, so its expanded and sort
                    // flags carry over.
                    ThreadRoot thread = owner.threadsByID[i.interactionID];
                    if (thread == null)
                    {
                        thread = new ThreadRoot();
                        thread.interaction = i;
                        owner.threadsByID.Add(i.interactionID, thread);
                        thread.Page_Load(owner);
                    }
                    threads.Add(thread);
                }
                // Threads no longer returned fall out of the page's list, though their threadsByID
                // entries stay.
                this.threads = threads.ToArray();
                foreach (ThreadRoot thread in this.threads)
                {
                    if (!thread.expanded)
                        thread.messages = null;//unload data to conserve memory
                    else
                        thread.UpdateThread(owner);
                }
            }
        }
        /// <summary>
        /// Wraps the stored ViewState under the key ID + "State"; created in Page_Load.
        /// </summary>
        private ViewStateVar<ViewState> viewState;
        /// <summary>
        /// Working state used by all handlers; it is set in Page_Load from the stored value through
        /// KeepNotNull and handed back to viewState.Set.
        /// </summary>
        private ViewState state;


        /// <summary>
        /// Paging control created in Page_Load. Its pageNumber is read for every GetThreads call,
        /// and it renders the links in Page_Render.
        /// </summary>
        public PageLinks pageLinks;

        /// <summary>
        /// Only stores the container; the controls and state are built later in Page_Load.
        /// </summary>
        public History(string ID, PageCommon Page,IContainer container)
            : base(ID, Page)
        {
            this.container = container;
        }

        /// <summary>
        /// Passed to GetThreads; it is false by default and set only by Page_Click.
        /// </summary>
        private bool useCached;
        /// <summary>
        /// Must run before Page_LoadComplete and any callback. It restores or creates the ViewState
        /// and stores it back, then creates the page links, whose "Page_" events go to Page_Click,
        /// and finally rebuilds the lookup tables and panels from the restored threads.
        /// </summary>
        public override void Page_Load()
        {
            base.Page_Load();
            viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
            state = viewState.Get().KeepNotNull();
            viewState.Set(state);

            pageLinks = new PageLinks(ID + "PageLinks", this, "page", null, "Page_", Page_Click);

            state.Page_Load(this);

        }

        /// <summary>
        /// Lookup from interaction ID to Message, rebuilt on each request by Page_Load. Every click
        /// handler that receives an ID uses it, and a null result is treated as not found.
        /// </summary>
        public Hashtable<string, ViewState.Message> messageByID = new Hashtable<string, ViewState.Message>();
        /// <summary>
        /// Lookup from root interaction ID to thread, used by ViewState.UpdateThreads to keep
        /// existing thread objects.
        /// </summary>
        public Hashtable<string, ViewState.ThreadRoot> threadsByID = new Hashtable<string, ViewState.ThreadRoot>();
        /// <summary>
        /// Lookup from an open action panel to its Message, filled by CreateActions; the
        /// MessageAction container methods start from it.
        /// </summary>
        public Hashtable<MessageAction, ViewState.Message> messageByAction = new Hashtable<MessageAction, ViewState.Message>();
        /// <summary>
        /// When false, the action buttons row is left out and the info cell spans two rows instead
        /// of three.
        /// </summary>
        public bool showActions = true;

        /// <summary>
        /// Does nothing but the base call while hidden. Otherwise it fetches the current page once,
        /// then for every shown message in an expanded thread loads what is missing (details,
        /// audit, answer data) and places its info and action panels. Each of these is fetched only
        /// while null, so repeated calls reuse them.
        /// </summary>
        public void Page_LoadComplete()
        {
            if (IsVisible())
            {
                if (state.threads == null)
                //it's new, get from web service
                {
                    List<ViewState.ThreadRoot> threads = new List<ViewState.ThreadRoot>();
                    InteractionHistoryGetThreadsResult results = container.GetThreads(this,numResultsPerPage,
                        pageLinks.pageNumber.Get() - 1, state.sortOrder, useCached).KeepNotNull();
                    foreach (InteractionHistoryInteraction h in results.thread.KeepNotNull())
                    {
                        ViewState.ThreadRoot t = new ViewState.ThreadRoot();
                        t.interaction = h;
                        threads.Add(t);
                        threadsByID.Add(h.interactionID, t);
                        t.Page_Load(this);
                    }
                    state.threads = threads.ToArray();
                    // Rounds up. A totalCount of 250 gives (250 + 99) / 100 = 3, a totalCount of
                    // 100 gives 1, and a totalCount of 0 gives 0, which hides the page links.
                    state.pageCount = (results.totalCount + (numResultsPerPage - 1)) / numResultsPerPage;
                }

                //load the data for expanded threads, load their child messages and load the data for expanded
                //messages.
                foreach (ViewState.ThreadRoot t in state.threads.KeepNotNull())
                {
                    // Collapsed threads are skipped entirely, so their messages get no panels.
                    if (t.expanded)
                    {
                        foreach (ViewState.Message m in t.messages.KeepNotNull())
                        {
                            if (m.showDetails)
                            {
                                // Makes sure MessageInfo, the buttons and any action panel exist
                                // before they are used below, which covers messages shown after
                                // Page_Load ran.
                                m.CreateInfo(this);

                                if (m.messageDetails == null)
                                {
                                    m.messageDetails = container.GetInteractionDetails(m.interaction.interactionID).KeepNotNull();

                                    // Filters the attachment list against the HTML body through
                                    // RemoveInlineImageAttachments before it is shown.
                                    m.messageDetails.attachment = RemoveInlineImageAttachments(m.messageDetails.attachment, m.messageDetails.bodyHtml);

                                    // Property group "A" holds the message's own properties. It is
                                    // shown here only right after a fetch, so a save that nulls
                                    // messageDetails makes it reappear with fresh values.
                                    m.messageInfo.ShowProperties("A", m.messageDetails.propertyGroup, "Message Properties",m.messageDetails.canModifyProperties);
                                }
                                if (m.showAudit)
                                {
                                    if (m.statusHistory == null)
                                        m.statusHistory = container.GetStatusHistory(m.interaction.interactionID).KeepNotNull();
                                }
                                // Answer data is fetched once. MessageQueueGetDetails fills
                                // answerData through the ref argument and receives the action
                                // panel built by CreateActions above.
                                if (m.action == Action.Answer)
                                {
                                    if (m.answerData == null)
                                    {
                                        string error=null;
                                        SolriVan.iService.WebApp.PageObject.
                                            MessageQueue.MessageAnswer.MessageQueueGetDetails(Page, m.interaction.interactionID,
                                            m.actionPanel, m.messageInfo, ref m.answerData, ref error);
                                    }
                                }
                                // Each panel gets its own placeholder and is shown at LastSpot, so
                                // the info panel comes before the action panel in control order.
                                AddPlaceholder();
                                m.messageInfo.Show(true, LastSpot());//adds itself after placeholder
                                if (m.action != Action.None)
                                {
                                    AddPlaceholder();
                                    m.actionPanel.Show(true, LastSpot());
                                    m.actionPanel.Page_LoadComplete();
                                }
                                // The action panel completes its load before MessageInfo does.
                                m.messageInfo.Page_LoadComplete();
                            }
                        }
                    }
                }
            }
            base.Page_LoadComplete();
        }

        /// <summary>
        /// Writes nothing while hidden. Otherwise it builds the whole table in one StringBuilder:
        /// optional page links, a header row, then one row per thread with alternating even and odd
        /// classes, or a single "No Interactions" row.
        /// </summary>
        public void Page_Render()
        {
            if(!IsVisible())
                return;

            StringBuilder html = new StringBuilder();

            html.AppendLine("<div class=\"interaction-history\">");

            //page label
            if (state.pageCount > 1)
            {
                // MakeURL supplies the javascript URL that each page link uses.
                html.FormatLine("{0}",
                    pageLinks.Html(state.pageCount, new PageLinks.MakeURL(MakeURL)));
            }

            html.AppendLine(     "    <table class=\"history\">");

            // The header's colspans total six columns, matching the six cells of each thread row,
            // each message row and the empty row.
            html.AppendLine(     "        <tr class=\"header\"><td colspan=\"3\">Subject</td><td>Type</td><td colspan=\"2\">Date</td></tr>");

            if (state.threads != null && state.threads.Length > 0)
            {
                bool even = true;
                foreach (ViewState.ThreadRoot t in state.threads)
                {
                    RenderThread(t, even,ref html);
                    even = !even;
                }
            }
            else
                html.AppendLine(     "        <tr><td colspan=\"3\" class=\"even\">No Interactions</td>" +
                                     "<td class=\"type even\">&nbsp;</td><td class=\"date even\">&nbsp;</td>" +
                                     "<td class=\"info even\">&nbsp;</td></tr>");

            html.AppendLine(     "    </table>");
            html.AppendLine(     "</div>");

            WriteHtml(ref html);
        }

        /// <summary>
        /// Turns an event string into a javascript: URL that posts it back to this object through
        /// AjaxToObj, where InvokeCallback receives it.
        /// </summary>
        public string MakeURL(PageLinks pageLinks, int resultPageNumber, string eventString)
        {
            return string.Format("javascript:{0};", 
                Javascript.AjaxToObj(PanelID,ID,eventString));
        }

        /// <summary>
        /// Writes the thread's header row and, when the thread is expanded, its messages. The first
        /// and last cells both carry the "Thread_" click that toggles expansion. When expanded, the
        /// type cell is blanked and the date cell becomes the sort link.
        /// </summary>
        private void RenderThread(ViewState.ThreadRoot thread, bool even,ref StringBuilder html)
        {
            string cleven = even ? "even" : "odd";
            string click = string.Format(" onclick=\"javascript:{0};\"", 
                Javascript.AjaxToObj(PanelID,ID,"Thread_" + thread.interaction.interactionID));
            // Turns the type into a CSS class; for example "Web Form" becomes "web-form".
            string type = thread.interaction.interactionType.ToLower().Replace(" ", "-");

            //main row
            html.FormatLine("<tr class=\"subject interaction-type {0}\">", type);
            html.FormatLine("    <td class=\"{0} button root clickable border\"{1}>", cleven, click);
            if (!thread.expanded)
                html.AppendLine("        <div class=\"expand sprite\" title=\"Expand\"></div>");
            else
                html.AppendLine("        <div class=\"collapse sprite\" title=\"Collapse\"></div>");

            html.AppendLine("    </td>");
            html.FormatLine("    <td class=\"{1} subject border\" colspan=\"2\">{0}</td>",
                HttpUtility.HtmlEncode(thread.interaction.subject),cleven);
            html.FormatLine("    <td class=\"{1} type border\">{0}</td>", thread.expanded ? "&nbsp;" : thread.interaction.interactionType, cleven);
            if (thread.expanded)
            {
                // The link names the order a click switches to, so it reads "Oldest First" while
                // newestFirst is true.
                string sort = thread.newestFirst ? "Oldest First" : "Newest First";
                string url = string.Format("<a href=\"javascript:{1};\">{0}</a>", sort, 
                    Javascript.AjaxToObj(PanelID,ID,"Sort_" + thread.interaction.interactionID));
                html.FormatLine("    <td class=\"{0} sort border\">{1}</td>", cleven, url);
            }
            else
                html.FormatLine("    <td class=\"{1} date border\">{0}</td>", Page.AdjustTimeZone(thread.interaction.date), cleven);

            html.FormatLine("    <td class=\"{0} info clickable border\"{1}>&nbsp;</td>", cleven, click);
            html.AppendLine("</tr>");

            //add child rows, if expanded.  Child rows will turn themselves to messages when data is loaded.
            if (thread.expanded)
            {
                // Messages alternate starting opposite to the thread row: under an even thread the
                // first message is odd and the next even.
                bool even2 = !even;
                foreach (ViewState.Message child in thread.messages)
                {
                    // The thread's own parity is passed as well, so each message's indent cell
                    // matches the thread row.
                    RenderMessage(child, even,even2,ref html);
                    even2 = !even2;
                }
            }
        }

        /// <summary>
        /// Writes a message's summary row and, when details are shown, a body row and optionally an
        /// actions row. The first cell is an indent in the thread's colour, and the button and info
        /// cells carry the "Child_" click that toggles details.
        /// </summary>
        private void RenderMessage(ViewState.Message message, bool threadEven, bool childEven, ref StringBuilder html)
        {
            string cleven = childEven ? "even" : "odd";
            string click = string.Format(" onclick=\"javascript:{0};\"", 
                Javascript.AjaxToObj(PanelID,ID,"Child_" + message.interaction.interactionID));
            string type = message.interaction.interactionType.ToLower().Replace(" ", "-");

            //main row
            html.FormatLine("<tr class=\"subject interaction-type {0}\">", type);
            html.FormatLine("    <td class=\"{0} space border\">&nbsp;</td>", threadEven ? "even" : "odd");
            html.FormatLine("    <td class=\"{0} button child clickable border\"{1}>", cleven, click);

            if (!message.showDetails)
                html.AppendLine("        <div class=\"expand sprite\" title=\"Show Details\"></div>");
            else
                html.AppendLine("        <div class=\"collapse sprite\" title=\"Hide Details\"></div>");

            html.AppendLine("    </td>");
            html.FormatLine("    <td class=\"{1} subject border\">{0}</td>", HttpUtility.HtmlEncode(message.interaction.subject), cleven);
            html.FormatLine("    <td class=\"{1} type border\">{0}</td>", message.interaction.interactionType,cleven);
            html.FormatLine("    <td class=\"{1} date border\">{0}</td>", Page.AdjustTimeZone(message.interaction.date), cleven);
            if (message.showDetails)
            {//info panel takes whole cell
                // The info panel spans the summary, body and actions rows, or only two rows when
                // showActions is off.
                html.FormatLine("    <td class=\"{0} info info-data border\" rowspan=\"{1}\">",
                    cleven, showActions ? "3" : "2");
                // The HTML built so far is written before MessageInfo renders itself, keeping the
                // cell's opening tag ahead of the panel's output.
                WriteHtml(ref html);
                message.messageInfo.Page_Render();
                html.AppendLine("    </td>");
            }
            else//clicks on info panel to expand message's details
                html.FormatLine("    <td class=\"{0} info clickable border\"{1}>&nbsp;</td>", cleven, click);
            html.AppendLine("</tr>");

            //details row
            if (message.showDetails)
            {
                //message body area
                html.AppendLine("<tr>");
                html.FormatLine("    <td class=\"{0} space border\">&nbsp;</td>", threadEven ? "even" : "odd");
                // These five cells, plus the info cell spanning down from the summary row, make up
                // the six columns.
                html.AppendLine("    <td class=\"details border\" colspan=\"4\">");
                // An open action panel takes the place of the message body in the details cell.
                if (message.action != Action.None)
                {
                    WriteHtml(ref html);
                    message.actionPanel.Page_Render();
                }
                else
                {
                    // Falls back to a plain-text version of bodyHtml when the plain body is empty.
                    string body = message.messageDetails.body;
                    if (Compare.Empty(body))
                        body = SolriVan.Shared.Message.CreatePlainBody(message.messageDetails.bodyHtml);
                    html.FormatLine("        {0}",
                        FormSubmitter.HtmlTextAreaWebApp(true, "details-body", null, body));
                    // Agent notes appear only when they are not empty.
                    if (message.messageDetails.note != null && message.messageDetails.note.Length > 0)
                        html.FormatLine("        Agent Notes:<br/>{0}",
                            FormSubmitter.HtmlTextAreaWebApp(true, "details-note", null, message.messageDetails.note));
                }
                html.AppendLine("    </td>");
                html.AppendLine("</tr>");

                //action buttons row
                if (showActions)
                {
                    html.AppendLine("<tr>");
                    html.FormatLine("    <td class=\"{0} space border\">&nbsp;</td>", threadEven ? "even" : "odd");
                    html.AppendLine("    <td class=\"actions border\" colspan=\"4\">");
                    RenderActionsElement(message,ref html);
                    html.AppendLine("    </td>");
                    html.AppendLine("</tr>");
                }
            }
        }

        /// <summary>
        /// Writes the action menu and the audit block. With no action open, only the buttons whose
        /// capability flag in messageDetails is true are listed, joined by " -- ". For example,
        /// canAnswer and canCreateNote alone give "Take Action: Answer -- Create Note". With an
        /// action open, only Cancel is offered.
        /// </summary>
        private void RenderActionsElement(ViewState.Message message, ref StringBuilder html)
        {
            html.AppendLine("        <table class=\"history-details-actions-menu\">");
            html.AppendLine("            <tr class=\"history-details-actions-menu\">");
            if (message.action == Action.None)
            {
                List<Button> buttons = new List<Button>();
                buttons.AddIf(message.answer, message.messageDetails.canAnswer);
                buttons.AddIf(message.agentEmail, message.messageDetails.canAgentEmail);
                buttons.AddIf(message.createNote, message.messageDetails.canCreateNote);
                buttons.AddIf(message.createTicket, message.messageDetails.canCreateTicket);
                if (buttons.Count > 0)
                {
                    string actionLinks = "Take Action: ";
                    actionLinks += buttons[0].HtmlLinkAjax(true);
                    for(int i=1; i<buttons.Count; i++)
                        actionLinks += " -- " + buttons[i].HtmlLinkAjax(true);
                    html.FormatLine("                <td class=\"take-action\">{0}</td>", actionLinks);
                }
                else
                    html.AppendLine("                <td class=\"take-action\"></td>");
            }
            else
                html.FormatLine("                <td class=\"take-action\">{0}</td>", message.cancel.HtmlLinkAjax(true));
            // One audit button serves both states; its text is set to "Show Audit" here, or to
            // "Hide Audit" in the audit block, before it is written.
            if (!message.showAudit)
            {
                html.AppendLine("                <td class=\"audit\">");
                message.audit.SetText("Show Audit");
                html.FormatLine("                    {0}", message.audit.HtmlLinkAjax(true));
                html.AppendLine("                </td>");
            }
            html.AppendLine("            </tr>");
            html.AppendLine("        </table>");

            //audit history display
            if (message.showAudit)
            {
                html.AppendLine("        <div class=\"history-details-audit\">");
                message.audit.SetText("Hide Audit");
                html.FormatLine("            <div class=\"audit-hide\">{0}</div>", message.audit.HtmlLinkAjax(true));
                if (message.statusHistory != null && message.statusHistory.Length > 0)
                {
                    html.AppendLine("            <table class=\"history-details-audit\">");
                    html.AppendLine("                <tr class=\"audit-header\">");
                    html.AppendLine("                    <td class=\"audit-time\">Time</td>");
                    html.AppendLine("                    <td class=\"audit-modifier\">Modifier</td>");
                    html.AppendLine("                    <td class=\"audit-status\">Status</td>");
                    html.AppendLine("                    <td class=\"audit-action\">Action</td>");
                    html.AppendLine("                    <td class=\"audit-assigned-to\">Assigned To</td>");
                    html.AppendLine("                    <td class=\"audit-topic\">Topic</td>");
                    html.AppendLine("                </tr>");
                    // Audit rows alternate, starting with the odd class.
                    bool even = false;
                    foreach (StatusAuditRecord record in message.statusHistory)
                    {
                        string cleven = even ? "audit-record-even" : "audit-record-odd";
                        html.FormatLine("               <tr class=\"audit-record {0}\">", cleven);
                        html.FormatLine("                   <td class=\"audit-time {1}\">{0}</td>",
                            Page.AdjustTimeZone(record.timeStamp), cleven);
                        html.FormatLine("                   <td class=\"audit-modifier {1}\">{0}</td>",
                            Text.HtmlEncodeInsertSpaces(record.modifierName), cleven);
                        html.FormatLine("                   <td class=\"audit-status {1}\">{0}</td>",
                            Text.HtmlEncodeInsertSpaces(record.statusName), cleven);
                        html.FormatLine("                   <td class=\"audit-action {1}\">{0}</td>",
                            Text.HtmlEncodeInsertSpaces(record.action), cleven);
                        html.FormatLine("                   <td class=\"audit-assigned-to {1}\">{0}</td>",
                            Text.HtmlEncodeInsertSpaces(record.assignedToName), cleven);
                        html.FormatLine("                   <td class=\"audit-topic {1}\">{0}</td>",
                            Text.HtmlEncodeInsertSpaces(record.topicName), cleven);
                        html.AppendLine("               </tr>");
                        even = !even;
                    }
                    html.AppendLine("            </table>");
                }
                else
                    html.AppendLine("            <div class=\"audit-empty\">No Status History</div>");

                html.AppendLine("        </div>");
            }
        }

        /// <summary>
        /// Routes postback event strings by prefix to the handlers and passes the rest of the
        /// string as the interaction ID. Each Substring length equals its prefix length, so
        /// "Ticket_42" gives "42". A string with no matching prefix gets only the base handling.
        /// </summary>
        public override void InvokeCallback(string eventString)
        {
            base.InvokeCallback(eventString);
            if (eventString.StartsWith("Thread_"))
                Thread_Click(eventString.Substring(7));
            else if (eventString.StartsWith("Sort_"))
                Sort_Click(eventString.Substring(5));
            else if (eventString.StartsWith("Child_"))
                Child_Click(eventString.Substring(6));
            else if (eventString.StartsWith("Audit_"))
                Audit_Click(eventString.Substring(6));
            else if (eventString.StartsWith("Cancel_"))
                Cancel_Click(eventString.Substring(7));
            else if (eventString.StartsWith("Note_"))
                CreateNote_Click(eventString.Substring(5));
            else if (eventString.StartsWith("Ticket_"))
                CreateTicket_Click(eventString.Substring(7));
            else if (eventString.StartsWith("Email_"))
                AgentEmail_Click(eventString.Substring(6));
            else if (eventString.StartsWith("Answer_"))
                Answer_Click(eventString.Substring(7));
        }

        /// <summary>
        /// Clearing threads makes the next Page_LoadComplete fetch the page given by
        /// pageLinks.pageNumber, with useCached set, before Update.
        /// </summary>
        protected void Page_Click(int pageNumber)
        {
            //update
            state.threads = null;
            useCached = true;
            Update();
        }

        /// <summary>
        /// Drops the threads and both ID lookups, so the next Page_LoadComplete starts over with a
        /// fresh fetch.
        /// </summary>
        public void ViewNewContact()
        {
            state.threads = null;
            messageByID.Clear();
            threadsByID.Clear();
        }

        /// <summary>
        /// Refreshes the loaded page in place. Before the first fetch there is nothing to refresh,
        /// and Page_LoadComplete fetches anyway.
        /// </summary>
        public void UpdateThreads()
        {
            if (state.threads == null)//none retrieved yet
                return;
            
            state.UpdateThreads(this);
        }

        /// <summary>
        /// Toggles the details of the message with this ID and refreshes; unknown IDs are ignored.
        /// </summary>
        private void Child_Click(string interactionID)
        {
            //find the message containing this child message, toggle its expanded state
            ViewState.Message message = messageByID[interactionID];
            if (message != null)
            {
                message.showDetails = !message.showDetails;
                Update();
            }
        }

        /// <summary>
        /// Finds the thread by ID, flips newestFirst and reverses the loaded messages in place by
        /// swapping from both ends: with five messages, 0 swaps with 4, 1 swaps with 3 and 2 stays.
        /// A thread whose messages are not loaded only flips the flag. The loop stops at the first
        /// match.
        /// </summary>
        protected void Sort_Click(string interactionID)
        {
            foreach (ViewState.ThreadRoot root in state.threads.KeepNotNull())
            {
                if (Compare.Comp(interactionID, root.interaction.interactionID))
                {
                    //toggle its sort order
                    root.newestFirst = !root.newestFirst;
                    //reverse the order of the child messages
                    if (root.messages != null)
                    {
                        for (int i = 0, j = root.messages.Length - 1; i < j; i++, j--)
                        {
                            ViewState.Message temp = root.messages[i];
                            root.messages[i] = root.messages[j];
                            root.messages[j] = temp;
                        }
                    }
                    //update
                    Update();
                    return;
                }
            }
        }

        /// <summary>
        /// Finds the thread, flips expanded and, when expanding, loads its messages if needed and
        /// opens the first message's details, so the root interaction is shown at once. Collapsing
        /// keeps the loaded messages.
        /// </summary>
        protected void Thread_Click(string interactionID)
        {
            foreach (ViewState.ThreadRoot root in state.threads.KeepNotNull())
            {
                if (Compare.Comp(interactionID, root.interaction.interactionID))
                {
                    //toggle its expanded state
                    root.expanded = !root.expanded;

                    //get messages from web service if not already loaded, up to the most recent response
                    if (root.expanded)
                    {
                        root.GetMessages(this);
                        if (root.messages != null && root.messages.Length > 0)
                            root.messages[0].showDetails = true;
                    }
                    //update
                    Update();
                    return;
                }
            }
        }

        /// <summary>
        /// Flips showAudit; Page_LoadComplete fetches the audit records while the flag is set.
        /// </summary>
        public void Audit_Click(string interactionID)
        {
            ViewState.Message message = messageByID[interactionID];
            if (message == null)
                return;
            message.showAudit = !message.showAudit;
            Update();
        }

        /// <summary>
        /// Closes the open action. With action None and no panel, CreateActions builds none and
        /// removes the "B" property group, so the message returns to its action buttons.
        /// </summary>
        public void Cancel_Click(string interactionID)
        {
            ViewState.Message message = messageByID[interactionID];
            if (message == null)
                return;
            message.action = Action.None;
            message.actionPanel = null;
            message.CreateActions(this);
            Update();
        }

        /// <summary>
        /// Opens the note panel, which CreateActions builds because actionPanel is null while no
        /// action is open. messageDetails must already be loaded, as it is for a message whose
        /// buttons were rendered. The body is quoted into the panel, and the note's properties are
        /// shown as group "B".
        /// </summary>
        public void CreateNote_Click(string interactionID)
        {
            ViewState.Message message = messageByID[interactionID];
            if (message == null)
                return;
            message.action = Action.CreateNote;
            message.CreateActions(this);
            message.actionPanel.SetQuoteBodyHtml(message.messageDetails.bodyHtml, message.messageDetails.body,
                "You", Page.AdjustTimeZone(message.interaction.date));
            message.messageInfo.ShowProperties("B", Page.proxy.AgentEmailGetProperties(message.messageDetails.topicID, 
                false).KeepNotNull(), "Note Properties", false);
            Update();
        }

        /// <summary>
        /// Follows the same steps as CreateNote_Click with the ticket panel;
        /// AgentEmailGetProperties gets true here, where the note and email handlers pass false.
        /// </summary>
        public void CreateTicket_Click(string interactionID)
        {
            ViewState.Message message = messageByID[interactionID];
            if (message == null)
                return;
            message.action = Action.CreateTicket;
            message.CreateActions(this);
            message.actionPanel.SetQuoteBodyHtml(message.messageDetails.bodyHtml, message.messageDetails.body,
                "You", Page.AdjustTimeZone(message.interaction.date));
            message.messageInfo.ShowProperties("B", Page.proxy.AgentEmailGetProperties(message.messageDetails.topicID, 
                true).KeepNotNull(), "Ticket Properties", false);
            Update();
        }

        /// <summary>
        /// Follows the same steps for the agent email panel, with its properties titled "Email
        /// Properties".
        /// </summary>
        public void AgentEmail_Click(string interactionID)
        {
            ViewState.Message message = messageByID[interactionID];
            if (message == null)
                return;
            message.action = Action.AgentEmail;
            message.CreateActions(this);
            message.actionPanel.SetQuoteBodyHtml(message.messageDetails.bodyHtml, message.messageDetails.body,
                "You", Page.AdjustTimeZone(message.interaction.date));
            message.messageInfo.ShowProperties("B", Page.proxy.AgentEmailGetProperties(message.messageDetails.topicID, 
                false).KeepNotNull(), "Email Properties", false);
            Update();
        }

        /// <summary>
        /// Only sets the action. The answer panel is built by CreateActions the next time
        /// CreateInfo runs for this message, and Page_LoadComplete then loads answerData for it.
        /// </summary>
        public void Answer_Click(string interactionID)
        {
            ViewState.Message message = messageByID[interactionID];
            if (message == null)
                return;
            message.action = Action.Answer;
            Update();
        }

        //MessageInfo.IContainer

        public string SelectedInteractionID(MessageInfo messageInfo)
        {
            // Returns the interaction ID of the message owning this MessageInfo, or an empty
            // string when no message owns it; GetReferenceNumber returns the same value.
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return message.interaction.interactionID;
            else
                return "";
        }
        public string GetReferenceNumber(MessageInfo messageInfo)
        {
            return SelectedInteractionID(messageInfo);
        }
        public AttachmentList[] GetAttachments(MessageInfo messageInfo)
        {
            // These getters read messageDetails through KeepNotNull and return null when no
            // message owns the panel.
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return message.messageDetails.KeepNotNull().attachment;
            else
                return null;
        }
        public string GetInteractionSegment(MessageInfo messageInfo)
        {
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return message.messageDetails.KeepNotNull().segmentName;
            else
                return null;
        }
        public string GetInteractionTopic(MessageInfo messageInfo)
        {
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return message.messageDetails.KeepNotNull().topicName;
            else
                return null;
        }
        public string GetInteractionTopicID(MessageInfo messageInfo)
        {
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return message.messageDetails.KeepNotNull().topicID;
            else
                return null;
        }
        public string GetInteractionOperator(MessageInfo messageInfo)
        {
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return message.messageDetails.KeepNotNull().operatorName;
            else
                return null;
        }
        public string GetInteractionStatus(MessageInfo messageInfo)
        {
            ViewState.Message message = GetMessage(messageInfo);
            // The status comes from the interaction summary, so it is available without details.
            if (message != null)
                return message.interaction.status.ToString();
            else
                return null;
        }
        public string GetAddressFrom(MessageInfo messageInfo)
        {
            ViewState.Message message = GetMessage(messageInfo);
            // The address getters read messageDetails directly.
            if (message != null)
                return message.messageDetails.fromAddress;
            else
                return null;
        }
        public string GetAddressTo(MessageInfo messageInfo)
        {
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return message.messageDetails.toAddress;
            else
                return null;
        }
        public string GetAddressCC(MessageInfo messageInfo)
        {
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return message.messageDetails.ccAddress;
            else
                return null;
        }
        public string GetAddressBCC(MessageInfo messageInfo)
        {
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return message.messageDetails.bccAddress;
            else
                return null;
        }

        //MessageInfo.IEditProperties
        public iSvc.PropertyGroup[] EditableProperties(MessageInfo messageInfo)
        {
            // Editable property groups are fetched fresh from the proxy for the interaction rather
            // than taken from messageDetails.
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                return Page.proxy.InteractionHistoryGetProperties(message.interaction.interactionID);
            else
                return null;
        }

        public void EditPropertiesCancel(MessageInfo messageInfo)
        {
            // Redisplays group "A" from the cached details, discarding any edits.
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
                message.messageInfo.ShowProperties("A",
                    message.messageDetails.propertyGroup, "Message Properties",message.messageDetails.canModifyProperties);
        }

        /// <summary>
        /// Saves the group "A" values. On success the details are dropped, so the next
        /// Page_LoadComplete refetches them and shows the group again. On failure the errors are
        /// shown and also encoded into errorsEncoded. The panel refreshes either way, and false is
        /// returned when no message owns the panel.
        /// </summary>
        public bool EditPropertiesSave(MessageInfo messageInfo, ref string errorsEncoded)
        {
            ViewState.Message message = GetMessage(messageInfo);
            if (message != null)
            {
                BoolWithErrorsResult result = Page.proxy.InteractionHistorySetProperties(message.interaction.interactionID,
                    messageInfo.AssembleValues("A")).KeepNotNull();
                if (result.success)
                    message.messageDetails = null;//force it to be re-loaded
                else
                {
                    Page.ShowErrors(result.errors);
                    Page.FormErrors(ref errorsEncoded, result.errors);
                }
                Update();
                return result.success;
            }
            return false;
        }

        /// <summary>
        /// Searches linearly through every loaded message of every thread, matching by reference.
        /// Messages of threads whose messages are not loaded cannot match.
        /// </summary>
        private ViewState.Message GetMessage(MessageInfo messageInfo)
        {
            foreach (ViewState.ThreadRoot t in state.threads.KeepNotNull())
                foreach (ViewState.Message m in t.messages.KeepNotNull())
                    if (m.messageInfo == messageInfo)
                        return m;
            return null;
        }

        //ActionNote.IContainer
        //ActionTicket.IContainer
        //ActionEmail.IContainer
        public string SelectedContactID(MessageAction panel)
        {
            // The contact comes from the host rather than from the message.
            return container.SelectedContactID();
        }
        public string InResponseTo(MessageAction panel)
        {
            // Ties the reply to the interaction of the message the panel belongs to.
            ViewState.Message message = messageByAction[panel];
            if (message == null)
                return null;
            return message.interaction.interactionID;
        }
        public string GetSegmentID(MessageAction panel)
        {
            ViewState.Message message = messageByAction[panel];
            // Null when the panel is unknown or the details are not loaded yet.
            if (message == null || message.messageDetails == null)
                return null;
            return message.messageDetails.segmentID;
        }
        public string GetTopicID(MessageAction panel)
        {
            ViewState.Message message = messageByAction[panel];
            if (message == null || message.messageDetails == null)
                return null;
            return message.messageDetails.topicID;
        }
        public string GetReCC(MessageAction panel)
        {
            ViewState.Message message = messageByAction[panel];
            // Returns an empty string rather than null when no answer data is loaded.
            if (message == null || message.answerData == null)
                return "";
            return message.answerData.reCC;
        }
        /// <summary>
        /// Called when an action panel finishes. It closes the action, drops its panel and group
        /// "B", and refetches the thread's children through UpdateThread. If the answer data named
        /// an unsent response, that message's cached details, audit and answer data are cleared so
        /// they reload.
        /// </summary>
        public void ActionDone(MessageAction panel)
        {
            ViewState.Message message = messageByAction[panel];
            if (message != null)
            {
                message.action = Action.None;
                message.actionPanel = null;
                message.messageInfo.RemoveProperties("B");
                message.thread.UpdateThread(this);

                //clear cached unsent response from thread
                if (message.answerData != null && message.answerData.unsentResponseID.KeepNotNull().Length>0)
                {
                    ViewState.Message unsent = messageByID[message.answerData.unsentResponseID];
                    if (unsent != null)
                    {
                        unsent.answerData = null;
                        unsent.messageDetails = null;//messages are cached
                        unsent.statusHistory = null;
                    }
                }
                Update();
            }
        }
        public string[] GetCustomerEmails(MessageAction panel)
        {
            return container.GetCustomerEmails();
        }
        public string GetAssignToAgent(MessageAction panel)
        {
            ViewState.Message message = messageByAction[panel];
            if (message != null && message.messageInfo != null)
                return message.messageInfo.GetAssignToAgent();
            return null;
        }
        /// <summary>
        /// Filters the auto responses to the "SecureMessageNotification" type and this panel's
        /// topic.
        /// </summary>
        public AutoResponsesList[] GetNotifications(MessageAction panel)//security notifications, not customer managed ones
        {
            return Page.proxy.AutoResponsesFiltered(Proxy.AutoResponsesFilter(Util.Strings(new string[] { "SecureMessageNotification" }), null,
                GetTopicID(panel), null, false)).KeepNotNull();
        }
        public AgentsList[] GetReassignAgents(MessageAction panel)
        {
            // Agents for reassignment are looked up per interaction, and an unknown panel gets an
            // empty array.
            ViewState.Message message = messageByAction[panel];
            if (message != null)
                return Page.proxy.MessageQueueGetAgents(message.interaction.interactionID);
            return new AgentsList[0];
        }
        public string QuestionStatus(MessageAction panel)
        {
            ViewState.Message message = messageByAction[panel];
            // Falls back to "Open" when no answer data is loaded.
            if (message != null && message.answerData != null)
                return message.answerData.status;
            else
                return "Open";
        }

        //ActionTicket.IContainer
        public bool ShowTicketAssign(MessageInfo messageInfo)
        {
            // True only for the message whose open action is a ticket.
            ViewState.Message message = GetMessage(messageInfo);
            return message != null && message.action == Action.CreateTicket;
        }

        //MessageAnswer.IContainer
        public MessageQueueAnswer CreateAnswer(MessageAction panel)
        {
            // Starts an answer with the message's group "A" property values and isMassUpdate set
            // to false; an unknown panel gets an empty answer.
            ViewState.Message message = messageByAction[panel];
            if (message != null)
                return new MessageQueueAnswer {
                    messageProperty = message.messageInfo.AssembleValues("A"),
                    isMassUpdate = false,
                };
            return new MessageQueueAnswer { };
        }
        public BoolWithErrorsResult SendAnswer(MessageQueueAnswer answer, MessageAction panel)
        {
            ViewState.Message message = messageByAction[panel];
            if (message != null)
            {
                // The HTML body passes through String.Clean before it is sent.
                answer.bodyHtml = String.Clean(answer.bodyHtml);
                BoolWithErrorsResult result = Page.proxy.MessageQueueAnswerMyQueue(message.interaction.interactionID,
                    answer);
                // Errors are shown and the panel refreshed whether or not the send succeeded, and
                // the result goes back to the panel.
                Page.ShowErrors(result.errors);
                Update();
                return result;
            }
            return new BoolWithErrorsResult { };
        }
        /// <summary>
        /// Drops the message's cached audit and refetches its thread's children. It then clears the
        /// cached details, audit and answer data of the unsent response named in answerData, as
        /// ActionDone does, but leaves the action open.
        /// </summary>
        public void SelectedInteractionChanged(MessageAction panel)//Pulldown of unsent responses
        {
            ViewState.Message message = messageByAction[panel];
            if (message != null)
            {
                message.statusHistory = null;
                message.thread.UpdateThread(this);
                //clear cached unsent response from thread
                if (message.answerData != null && message.answerData.unsentResponseID.KeepNotNull().Length>0)
                {
                    ViewState.Message unsent = messageByID[message.answerData.unsentResponseID];
                    if (unsent != null)
                    {
                        unsent.answerData = null;
                        unsent.messageDetails = null;//messages are cached
                        unsent.statusHistory = null;
                    }
                }
                Update();
            }
        }
        public void AnswerReset(MessageAction panel)//canned response signature button
        {
            ViewState.Message message = messageByAction[panel];
            // Only drops the cached audit so that it reloads.
            if (message != null)
            {
                message.statusHistory = null;
                Update();
            }
        }
        public bool ShowPropertyGroupHeader() { return true; }
        /// <summary>
        /// Answer-specific property values come from group "B", unlike CreateAnswer, which uses
        /// "A".
        /// </summary>
        public SetProperty[] AssembleAnswerValues(MessageAction panel)
        {
            ViewState.Message message = messageByAction[panel];
            if (message != null && message.messageInfo != null)
                return message.messageInfo.AssembleValues("B");
            return null;
        }
        public bool ShowStockResponses() { return true; }
    }
}
