/*
 * Edits a "run filter" action step made of an optional segment dropdown and a dropdown of filters
 * and filter groups for that segment. If the container limits the step to a segment, that segment
 * is used, and the segment dropdown is neither loaded nor rendered. Otherwise the segment list is
 * loaded, a selection is forced, and its value picks the filters to fetch. Changing the segment
 * clears the filter list so it is refetched. Render adds a "View" link for the selected filter.
 * Only the filter ID is saved and restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Sample;
using SampleProxy.iService;
using MatchList = System.Collections.Generic.List<System.Collections.Generic.Dictionary <string,object>>;

namespace SolriVan.iService.WebApp.PageObject.Admin {
	public class ActionStepFilter : PageObjectDynamic {

		public ActionStep			container;

		public Dropdown<SegmentsList>			 segment;
		public Dropdown<FiltersGroupsList>		  filter;

		public ActionStepFilter(string ID,PageCommon Page,ActionStep container) : base(ID,Page)
		{
			this.container = container;
		}

		public override void Page_Load ()
		{
			base.Page_Load();
			segment			= new Dropdown<SegmentsList>			(ID+"Segment",this,"segment-list","segmentID","name",PageCommon.clearListSegments,"SegmentPick",new EventFunc(Segment_Select),true);
			filter			= new Dropdown<FiltersGroupsList>		(ID+"Filter",this,"filter-list","filterID","name",PageCommon.clearListFilterGroups,"FilterSelect",new EventFunc(Filter_Selected),true);
		}

		public void Page_LoadComplete ()
		{
			if (IsVisible()) {
				// A non-null limit from the container bypasses the segment dropdown entirely.
				string	segmentID	= container.LimitSegmentID();
				if (segmentID == null) {
					if (segment.Get() == null)	{
						segment.SetData(Page.proxy.SegmentsGetAll().KeepNotNull());
						segment.EnsureSomethingSelected();
					}
					segmentID	= segment.Selected();
				}
				// The filter list is keyed by the segment ID it was loaded for, and a filter is
				// forced to be selected so SaveData has a value.
				if (filter.Get() == null && segmentID.KeepNotNull().Length > 0) {
					filter.SetData(Page.proxy.FiltersGroupsGetAllChildren(segmentID).KeepNotNull(),segmentID);
					filter.EnsureSomethingSelected();
				}
			}
			base.Page_LoadComplete();
		}

		public void Page_Render ()
		{
			if (!IsVisible()) return;
			StringBuilder	sb = new StringBuilder();
			AppendLine   (sb,"<div class=\"action-step-filter\">");
			FormatLine   (sb,"    <h4>Run Filter</h4>");
			if (container.LimitSegmentID() == null) {
				FormatLine(sb,"    Segment: {0}<br />",segment.Html(true,"parentID"));
			}
			FiltersGroupsList	filterItem	= filter.SelectedItem();
			// The link is omitted when nothing is selected or the ID is empty. For example, a
			// group with filterID "7" in segment "3" gives
			// Admin.aspx?segmentID=3&segtab=filter&filterTab=group&groupID=7; a plain filter uses
			// filter&filterID instead.
			string		filterLink			= filterItem == null || filterItem.filterID == null || filterItem.filterID.Length < 1 ? "" : 
						String.Format("&nbsp;&nbsp;<a target=\"_blank\" href=\"Admin.aspx?segmentID={0}&segtab=filter&filterTab={1}={2}\">View</a>",
										filterItem.segmentID,filterItem.isGroup ? "group&groupID" : "filter&filterID",filterItem.filterID);
			FormatLine	 (sb,"    Filter: {0}{1}",filter.Html(true),filterLink);
			AppendLine   (sb,"</div>");
			WriteHtml(ref sb);
		}

		private void Segment_Select ()
		{
			filter.SetData(null);
			Update();
		}

		/// <summary>
		/// Selecting a filter only calls Update, which lets the View link follow the new selection.
		/// </summary>
		private void Filter_Selected ()
		{
			Update();
		}

		public ActionsActionStep SaveData ()
		{
			// The segment is not saved, only the filter ID.
			ActionsActionStep	  step = new ActionsActionStep();
			step.filter		 		= new ActionsActionFilter();
			step.filter.filterID 	= filter.Selected();
			return(step);
		}

		public void LoadData (ActionsActionFilter step)
		{
			filter.Select(step.filterID);
		}

	} // class end

} // namespace end
