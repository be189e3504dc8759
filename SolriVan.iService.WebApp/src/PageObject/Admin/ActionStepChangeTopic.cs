/*
 * Edits a "change interaction topic" action step with two linked dropdowns, one for the segment
 * and one for the topic. When the step is visible, Page_LoadComplete fills the segment list if it
 * is empty and forces a selection. It then fills the topic list for the selected segment. Picking
 * a different segment empties the topic list, so the next null check refills it for the new
 * segment. SaveData and LoadData move the two selections to and from an
 * ActionsActionStep.changeTopic.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Sample;
using SampleProxy.iService;
using MatchList = System.Collections.Generic.List<System.Collections.Generic.Dictionary <string,object>>;

namespace SolriVan.iService.WebApp.PageObject.Admin {
	public class ActionStepChangeTopic : PageObjectDynamic {

		public ActionStep			container;

		public Dropdown<SegmentsList>	segment;
		public Dropdown<TopicsList>	  	topic;


		public ActionStepChangeTopic(string ID,PageCommon Page,ActionStep container) : base(ID,Page)
		{
			this.container = container;
		}

		public override void Page_Load ()
		{
			base.Page_Load();
			// Only the segment dropdown gets a change handler (Segment_Select), because the topic
			// list depends on which segment is chosen.
			segment			= new Dropdown<SegmentsList>	(ID+"Segment",this,"segment-list","segmentID","name",PageCommon.clearListSegments,"SegmentPick",new EventFunc(Segment_Select),true);
			topic   		= new Dropdown<TopicsList>		(ID+"Topic",this,"topic-list","topicID","name",PageCommon.clearListTopics);
		}

		public void Page_LoadComplete ()
		{
			if (IsVisible()) {
				if (segment.Get() == null)	{
					segment.SetData(Page.proxy.SegmentsGetAll().KeepNotNull());
					segment.EnsureSomethingSelected();
				}
				string	segmentID	= segment.Selected();
				// Topics are fetched only when the list is empty and a segment ID is present, so
				// an empty segment selection leaves the topic list unloaded.
				if (topic.Get() == null && segmentID.KeepNotNull().Length > 0) {
					topic.SetData(Page.proxy.TopicsGetAll(segmentID,false).KeepNotNull(),segmentID);
				}
			}
			base.Page_LoadComplete();
		}

		public void Page_Render ()
		{
			if (!IsVisible()) return;
			StringBuilder	sb = new StringBuilder();
			AppendLine   (sb,"<div class=\"action-step-changetopic\">");
			FormatLine   (sb,"    <h4>Change Interaction Topic</h4>");
			FormatLine	 (sb,"    Segment: {0}<br />",segment.Html (true,"parentID"));
			FormatLine	 (sb,"    Topic: {0}",		topic.Html (true,"parentID"));
			AppendLine   (sb,"</div>");
			WriteHtml(ref sb);
		}

		private void Segment_Select ()
		{
			// Setting the data to null is what makes the Get() == null test in Page_LoadComplete
			// reload topics for the new segment.
			topic.SetData(null);
			Update();
		}

		public ActionsActionStep SaveData ()
		{
			ActionsActionStep	  step = new ActionsActionStep();
			step.changeTopic		   = new ActionsActionChangeTopic();
			// The container's segment limit takes precedence; the dropdown selection is used only
			// when the container gives no limit.
			step.changeTopic.segmentID = container.LimitSegmentID().KeepNotNull(segment.Selected());
			step.changeTopic.topicID   = topic.Selected();
			return(step);
		}

		public void LoadData (ActionsActionChangeTopic step)
		{
			// The topic is selected before the segment.
			topic.Select(step.topicID);
			segment.Select(step.segmentID);
		}

	} // class end

} // namespace end
