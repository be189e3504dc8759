/*
 * Lets the agent pick a segment and a topic, and optionally shows a ticket-assignment panel. It
 * acts as the data source for its topic Table, which lists the topics of the selected segment.
 * Page_LoadComplete loads segments once, reloads topics, drops a stored topic no longer in the
 * list, and defaults to the first topic. Segment and topic changes clear the dependent lists and
 * the selected topic or agent dropdown, report the change to the host IContainer, and redraw. A
 * topic click arrives as a "Topic_<id>" callback, which InvokeCallback routes to Topic_Select.
 */
namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    using Sample;
    using SampleProxy.iService;
    using System;
    using System.Text;

    public class ActionOptions : PageObjectDynamic, Table<TopicsList>.IContainer, TicketAssign.IContainer
    {
        private IContainer container;
        public Dropdown<SegmentsList> segments;
        public TicketAssign ticketAssign;
        protected Table<TopicsList> topicSelectList;
        /// <summary>
        /// Selected topic ID, stored in view state so it lasts across postbacks; an empty string
        /// means none.
        /// </summary>
        public ViewStateVar<string> selectedTopic;

        public ActionOptions(string ID, PageCommon Page, IContainer container) : base(ID, Page)
        {
            this.container = container;
        }

        public string GetSelectedTopic() => 
            this.selectedTopic.Get();

        /// <summary>
        /// An empty segment selection yields an empty array without calling the service.
        /// </summary>
        public TopicsList[] GetItems()
        {
            string segmentID = Pointer.KeepNotNull(this.segments.Selected());
            if (segmentID.Length <= 0)
            {
                return new TopicsList[0];
            }
            return Pointer.KeepNotNull(base.Page.proxy.TopicsGetAll(segmentID, false));
        }

        public bool IsSelected(TopicsList item) => 
            Compare.Comp(item.topicID, this.selectedTopic.Get());

        public string ItemID(TopicsList item) => 
            item.topicID;

        /// <summary>
        /// The link raises an AJAX callback named "Topic_" plus the topic ID, which InvokeCallback
        /// decodes.
        /// </summary>
        public string MakeURL(TopicsList item) => 
            ("javascript:" + Javascript.AjaxToObj("'", this.PanelID, this.ID, "Topic_" + item.topicID));

        public string ParentID(TopicsList item) => 
            item.parentID;

        public void Page_LoadComplete()
        {
            // The panel's own lists are filled only while it is visible; the ticket panel's load
            // step still runs below in every case.
            if (this.IsVisible())
            {
                // Segments are fetched once; loading them also clears cached topic lists so that
                // topics match the newly selected segment.
                if (this.segments.Get() == null)
                {
                    this.segments.SetData(Pointer.KeepNotNull(base.Page.proxy.AgentsGetSegments()), new string[0]);
                    this.segments.EnsureSomethingSelected();
                    base.Page.ResetLists(new ClearData(PageCommon.clearListTopics), null);
                }
                this.topicSelectList.LoadItems(this.segments.Selected());
                base.AddPlaceholder();
                this.topicSelectList.Show(true, this.LastSpot());
                // A stored topic that is missing from the current segment's list is discarded.
                if ((Pointer.KeepNotNull(this.selectedTopic.Get()).Length > 0) && (this.topicSelectList.GetItem(this.selectedTopic.Get()) == null))
                {
                    this.selectedTopic.Set("");
                }
                // With no topic chosen, the first topic in the list becomes the selection.
                if (Pointer.KeepNotNull(this.selectedTopic.Get()).Length < 1)
                {
                    this.selectedTopic.Set(Pointer.KeepNotNull(Pointer.KeepNotNull(this.topicSelectList.GetFirst()).topicID));
                }
                if (this.container.ShowTicketAssign(this))
                {
                    base.AddPlaceholder();
                    this.ticketAssign.Show(true, this.LastSpot());
                }
            }
            this.ticketAssign.Page_LoadComplete();
            base.Page_LoadComplete();
        }

        public void Page_Render()
        {
            if (this.IsVisible())
            {
                StringBuilder html = new StringBuilder();
                FormatLine(html, "            <div class=\"action-options\">", new object[0]);
                FormatLine(html, "                <div class=\"action-segment\">Choose Segment:<br/>{0}</div>", new object[] { this.segments.Html(true, "parentID") });
                AppendLine(html, "                <div class=\"select-topic menu\">Choose Topic:");
                // The menu caption shows the selected topic's name, or "Select A Topic..." when
                // that ID is not in the list.
                TopicsList item = this.topicSelectList.GetItem(this.selectedTopic.Get());
                string content = "Select A Topic...";
                if (item != null)
                {
                    content = item.name;
                }
                MenuRoot.StartText(html, "blue", "topic", content, this.ID);
                AppendLine(html, "         <div class=\"item odd first-item\">");
                AppendLine(html, "             <div class=\"select-topic-list\">");
                this.WriteHtml(ref html);
                AppendLine(html, "             </div>");
                AppendLine(html, "         </div>");
                MenuRoot.End(html);
                AppendLine(html, "                </div>");
                if (this.container.ShowTicketAssign(this))
                {
                    this.WriteHtml(ref html);
                }
                AppendLine(html, "            </div>");
                this.WriteHtml(ref html);
                this.topicSelectList.Page_Render();
                this.ticketAssign.Page_Render();
            }
        }

        public override void Page_Load()
        {
            base.Page_Load();
            this.selectedTopic = new ViewStateVar<string>(this.ID + "Topic", "", base.Page);
            this.segments = new Dropdown<SegmentsList>(this.ID + "Segments", this, "segments-dropdown", "segmentID", "name", new ClearData<SegmentsList>(PageCommon.clearListSegments), "SegmentSelect", new EventFunc(this.Segment_Select), true);
            this.topicSelectList = new Table<TopicsList>(this.ID + "_Topics", base.Page, this, null, new string[] { "name" }, 0, new ClearData<TopicsList>(PageCommon.clearListTopics));
            this.ticketAssign = new TicketAssign(this.ID + "_TicketAssign", base.Page, this);
            this.topicSelectList.Page_Load();
            this.ticketAssign.Page_Load();
        }

        /// <summary>
        /// Clears the segments, cached topics, topic selection and ticket panel, so that the next
        /// load fetches everything again.
        /// </summary>
        public void Reset()
        {
            this.segments.SetData(null, new string[0]);
            base.Page.ResetLists(new ClearData(PageCommon.clearListTopics), null);
            this.selectedTopic.Set("");
            this.ticketAssign.Reset();
        }

        /// <summary>
        /// Changing segment clears the topic and agent lists and the chosen topic before the host
        /// is told, so nothing from the old segment carries over.
        /// </summary>
        protected void Segment_Select()
        {
            base.Page.ResetLists(new ClearData(PageCommon.clearListTopics), null);
            this.selectedTopic.Set("");
            base.Page.ResetLists(new ClearData(PageCommon.clearListAgents), null);
            this.container.ChangedSegment(this, this.segments.Selected());
            this.Update();
        }

        public override void InvokeCallback(string eventString)
        {
            if (eventString.StartsWith("Topic_"))
            {
                // Strips the six-character "Topic_" prefix; for example "Topic_42" becomes "42".
                this.Topic_Select(eventString.Substring(6));
            }
            else
            {
                base.InvokeCallback(eventString);
            }
        }

        protected void Topic_Select(string topicID)
        {
            this.selectedTopic.Set(topicID);
            this.container.ChangedTopic(this, topicID);
            // The assign-to-agent dropdown is emptied after a topic change so that it is rebuilt
            // for the new topic.
            this.ticketAssign.assignToAgent.SetData(null, new string[0]);
            this.Update();
        }

        /// <summary>
        /// The host receives segment and topic changes and decides whether the ticket-assignment
        /// panel appears.
        /// </summary>
        public interface IContainer
        {
            void ChangedSegment(ActionOptions panel, string segmentID);
            void ChangedTopic(ActionOptions panel, string topicID);
            bool ShowTicketAssign(ActionOptions panel);
        }
    }
}
