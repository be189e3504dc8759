/*
 * Edits a "send auto response" step with dropdowns for segment, auto response and mailbox. The
 * segment comes from the container's limit when one is set, or else from the segment dropdown. The
 * auto-response list is built by merging one filtered query per list name from
 * container.AutoResponseLists(). The mailbox list holds the segment's mailboxes. When either list
 * ends up empty, a single placeholder with an empty ID is selected. Changing the segment clears
 * both dependent lists so they are rebuilt, and SaveData records the effective segment with both
 * selections.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Sample;
using SampleProxy.iService;
using MatchList = System.Collections.Generic.List<System.Collections.Generic.Dictionary <string,object>>;
using static SolriVan.iService.WebApp.Util;

namespace SolriVan.iService.WebApp.PageObject.Admin {
	public class ActionStepSendAutoResponse : PageObjectDynamic {

		public ActionStep			container;

		public Dropdown<SegmentsList>			segment;
		public Dropdown<AutoResponsesList>		autoResponse;
		public Dropdown<MailboxesList>			mailbox;

		public ActionStepSendAutoResponse(string ID,PageCommon Page,ActionStep container) : base(ID,Page)
		{
			this.container = container;
		}

		public override void Page_Load ()
		{
			base.Page_Load();
			segment			= new Dropdown<SegmentsList>		(ID+"Segment",this,"segment-list","segmentID","name",PageCommon.clearListSegments,"SegmentPick",new EventFunc(Segment_Select),true);
			autoResponse   	= new Dropdown<AutoResponsesList>	(ID+"AutoResponse",this,"autoresponse-list","responseID","name",PageCommon.clearListAutoResponses);
			mailbox  		= new Dropdown<MailboxesList>		(ID+"Mailbox",this,"mailbox-list","mailboxID","name",PageCommon.clearListMailboxes);
		}

		public void Page_LoadComplete ()
		{
			if (IsVisible()) {
				string	segmentID	= container.LimitSegmentID();
				if (segmentID == null) {
					if (segment.Get() == null)	{
						segment.SetData(Page.proxy.SegmentsGetAll().KeepNotNull());
						segment.EnsureSomethingSelected();
					}
					segmentID	= segment.Selected();
					// Without a segment limit, the auto-response list is cleared on every pass, so
					// it is always rebuilt for the currently selected segment.
					autoResponse.SetData(null);
				}
				if (autoResponse.Get() == null && segmentID.KeepNotNull().Length > 0) {
					// The list starts as an empty array tied to the segment, and each name from
					// AutoResponseLists adds the results of its own filtered query.
					autoResponse.SetData(new AutoResponsesList[0],segmentID);
					foreach (string lists in container.AutoResponseLists().KeepNotNull()) {
						autoResponse.AddData(Page.proxy.AutoResponsesFiltered(Proxy.AutoResponsesFilter(Strings(lists),segmentID,null,null,false)).KeepNotNull());
					}
					// A non-empty current selection goes to EnsureExistsAndSelect with a "Response
					// ID: " label, so an ID that the queries did not return can still be kept.
					if (CompareID.NotEmpty(autoResponse.Selected())) {
						autoResponse.EnsureExistsAndSelect(autoResponse.Selected(),"Response ID: ");
					}
					autoResponse.EnsureSomethingSelected();
					// If nothing was found, the list becomes one "-- No auto responses exist --"
					// entry with ID "", and SaveData then stores an empty autoResponseID.
					if (autoResponse.Get().KeepNotNull().Length < 1) {
						autoResponse.SetData(autoResponse.Alloc("","-- No auto responses exist --"));
						autoResponse.Select("");
					}
				}
				if (mailbox.Get() == null && segmentID.KeepNotNull().Length > 0) {
					mailbox.SetData(Page.proxy.MailboxesGetAll(segmentID).KeepNotNull(),segmentID);
					mailbox.EnsureSomethingSelected();
					// This uses the same empty-list placeholder as auto responses, so mailboxID
					// saves as "" when the segment has no mailboxes.
					if (mailbox.Get().KeepNotNull().Length < 1) {
						mailbox.SetData(mailbox.Alloc("","-- No mailboxes exist --"));
						mailbox.Select("");
					}
				}
			}
			base.Page_LoadComplete();
		}

		public void Page_Render ()
		{
			if (!IsVisible()) return;
			StringBuilder	sb = new StringBuilder();
			AppendLine   (sb,"<div class=\"action-step-sendautoresponse\">");
			FormatLine   (sb,"    <h4>Send Auto Response</h4>");
			if (container.LimitSegmentID() == null) {
				FormatLine(sb,"    Segment: {0}<br />",segment.Html(true,"parentID"));
			}
			FormatLine	 (sb,"    Auto Response: {0}<br />",autoResponse.Html(true));
			FormatLine	 (sb,"    Mailbox: {0}<br />",mailbox.Html(true));
			AppendLine   (sb,"</div>");
			WriteHtml(ref sb);
		}

		private void Segment_Select ()
		{
			autoResponse.SetData(null);
			mailbox.SetData(null);
			Update();
		}

		public ActionsActionStep SaveData ()
		{
			ActionsActionStep	  step = new ActionsActionStep();
			step.sendAutoResponse		 	= new ActionsActionSendAutoResponse();
			// The segment limit wins over the dropdown, matching how Page_LoadComplete chose which
			// segment to query.
			step.sendAutoResponse.segmentID = container.LimitSegmentID().KeepNotNull(segment.Selected());
			step.sendAutoResponse.autoResponseID = autoResponse.Selected();
			step.sendAutoResponse.mailboxID = mailbox.Selected();
			return(step);
		}

		public void LoadData (ActionsActionSendAutoResponse step)
		{
			// The segment is selected first, then the auto response and mailbox.
			segment.Select(step.segmentID);
			autoResponse.Select(step.autoResponseID);
			mailbox.Select(step.mailboxID);
		}

	} // class end

} // namespace end
