/*
 * Builds the admin screen for segments: a list of segments, a form for a new segment, and, for the
 * selected segment, a details form with Auto Responses and Filters tabs. The selected tab and
 * segment ID live in view state. On the first request they are seeded from the query string, and
 * postbacks keep them after that. Page_Load creates the controls and child panels,
 * Page_LoadComplete checks the selection against the loaded list and decides which panels are
 * visible, and Page_Render writes the HTML. URLs are built by adding QueryParameters objects to an
 * argument list and passing it up to the container, and AddOptions turns those objects back into
 * query options.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolriVan.Shared;
using Sample;
using SampleProxy.iService;
using Reflection = SolriVan.Shared.Reflection;


namespace SolriVan.iService.WebApp.PageObject.Admin
{
	//////////////////////////////////////////////
	//////////// Segment
	//////////////////////////////////////////////
	public class Segment : PageObjectDynamic, SegmentDetail.IContainer, SegmentNew.IContainer, AutoResponse.IContainer, Filter.IContainer, Table<SegmentsList>.IContainer
	{
		/// <summary>
		/// Query-string names that Page_Load reads on the first request and AddOptions writes back
		/// when URLs are built.
		/// </summary>
		public static readonly string parameterSegmentID = "segmentID";
		public static readonly string parameterTab = "segtab";
		/// <summary>
		/// AddOptions writes the member name through string.Format, so a URL for the filter tab
		/// carries segtab=filter.
		/// </summary>
		public enum Tab { detail, auto, filter }
		/// <summary>
		/// Owner that turns the collected argument objects into a URL; every MakeURL overload here
		/// ends in a call to it.
		/// </summary>
		public Segment.IContainer container;
		public SegmentDetail panelDetails;
		public AutoResponse panelAutoResponse;
		public Filter panelFilter;
		public SegmentNew panelNew;
		public Table<SegmentsList> panelList;
		/// <summary>
		/// Persisted under ID+"Tab" with Tab.detail as the default, and shared by the three tab
		/// buttons built in Page_Load.
		/// </summary>
		public ViewStateVar<Tab> selectedTab;
		public ViewStateVar<string> selectedItemID;
		public ButtonTab<Tab> tabDetails;
		public ButtonTab<Tab> tabAutoResponse;
		public ButtonTab<Tab> tabStockResponses;
		public ButtonTab<Tab> tabFilters;
		public Button newItem;

		/// <summary>
		/// Carries one segment's tab and item ID through a URL-building argument list until
		/// AddOptions reads it.
		/// </summary>
		public class QueryParameters
		{
			public Segment.Tab tab;
			public string itemID;

			public QueryParameters(Segment.Tab tab, string itemID)
			{
				this.tab = tab;
				// Trimming here decides what AddOptions sees: an ID of "  " becomes "" and then
				// produces no segmentID option.
				this.itemID = itemID.KeepNotNull().Trim();
			}
		}

		public interface IContainer
		{
			string MakeURL(List<object> arguments);
		}

		public Segment(string ID, PageCommon Page, Segment.IContainer container) : base(ID, Page)
		{
			this.container = container;
		}

		public override void Page_Load()
		{
			base.Page_Load();

			// The view-state variables are created before the tab buttons because each ButtonTab
			// is handed selectedTab to read and set.
			selectedTab = new ViewStateVar<Tab>(ID + "Tab", Tab.detail, Page);
			selectedItemID = new ViewStateVar<string>(ID + "SelectedID", "", Page);

			tabDetails = new ButtonTab<Tab>(ID + "Details", this, "Details", "Details", selectedTab, "Tab.Segments.Details", Tab.detail);
			tabAutoResponse = new ButtonTab<Tab>(ID + "AutoResponse", this, "Auto Responses", "AutoResponse", selectedTab, "Tab.Segments.AutoResponse", Tab.auto);
			tabFilters = new ButtonTab<Tab>(ID + "Filters", this, "Filters", "Filters", selectedTab, "Tab.Segments.Filters", Tab.filter);
			newItem = new Button(ID + "New", this, "New Segment", "new", "New", New_Click);
			panelNew = new SegmentNew(ID + "_New", Page, this);
			panelDetails = new SegmentDetail(ID + "_Details", Page, this);
			panelAutoResponse = new AutoResponse(ID + "_Responses", Page, this);
			panelList = new Table<SegmentsList>(ID + "_List", Page, this, new string[] { "Segment Name", "Standard" }, new string[] { "name", "isStandard" }, 0, PageCommon.clearListSegments);
			panelFilter = new Filter(ID + "_Filter", Page, this);

			// The query string seeds the selection only on the first request; on postbacks the
			// view-state values set by the user's clicks take precedence.
			if (!Page.IsPostBack)
			{
				selectedTab.Set(Reflection.ParseEnum<Tab>(Page.RequestParam(parameterTab)));
				selectedItemID.Set(Page.RequestParam(parameterSegmentID));
			}

			// A logged-out user gets the login panel, and both Page_LoadComplete and Page_Render
			// skip all segment content in that case.
			if (!Page.loggedIn.isLoggedIn)
			{
				Page.panelLogin.ShowLogin();
			}

			// Child panels are loaded after this panel's view-state variables exist, because they
			// call back into SelectedItemID and MakeURL.
			panelDetails.Page_Load();
			panelAutoResponse.Page_Load();
			panelNew.Page_Load();
			panelFilter.Page_Load();
			panelList.Page_Load();
		}
		bool showingDetails;

		public void Page_LoadComplete()
		{
			SegmentsList item;

			if (Page.loggedIn.isLoggedIn && IsVisible())
			{

				// The list is loaded first so that the selected ID can be checked against it
				// below.
				panelList.LoadItems();
				if (panelList.HaveAny())
				{
					// Each visible child gets a fresh placeholder through AddPlaceholder, and
					// LastSpot passes that position to Show.
					AddPlaceholder();
					panelList.Show(true, LastSpot());
				}
				else
					panelList.Show(false);

				// A stale ID, for example segmentID=X after X was deleted, is cleared and is not
				// replaced. The first segment is chosen only when no ID was given at all, so a
				// stale link shows the list with no details.
				if (selectedItemID.Get() != null && selectedItemID.Get().Length > 0)
				{
					if (!panelList.HaveItem(selectedItemID.Get()))
					{
						selectedItemID.Set(null);
					}
				}
				else if (panelList.HaveAny())
				{
					selectedItemID.Set(panelList.GetFirst().KeepNotNull().segmentID);
				}

				// The new-segment form is hidden in every case on this path.
				panelNew.Show(false);

				// Stored in a field because Page_Render repeats the same check to decide whether
				// to draw the tabs.
				showingDetails = panelList.HaveItem(selectedItemID.Get());

				if (showingDetails)
				{
					AddPlaceholder();
					item = panelList.GetItem(selectedItemID.Get());
					// Non-standard segments may only use the details tab. A request with
					// segtab=filter for such a segment falls back to Tab.detail, which matches the
					// tabs Page_Render offers.
					if (!item.isStandard)
					{
						if (selectedTab.Get() == Tab.auto || selectedTab.Get() == Tab.filter)
							selectedTab.Set(Tab.detail);
					}
				}

				// The three tab values are distinct, so at most one of these panels is shown, and
				// none is shown when no valid segment is selected.
				panelDetails.Show(showingDetails && selectedTab.Get() == Tab.detail, LastSpot());
				panelAutoResponse.Show(showingDetails && selectedTab.Get() == Tab.auto, LastSpot());
				panelFilter.Show(showingDetails && selectedTab.Get() == Tab.filter, LastSpot());
			}
			base.Page_LoadComplete();
			panelDetails.Page_LoadComplete();
			panelAutoResponse.Page_LoadComplete();
			panelFilter.Page_LoadComplete();
			panelNew.Page_LoadComplete();

		}

		public void Page_Render()
		{
			SegmentsList item;
			StringBuilder sb = new StringBuilder();

			// Render nothing for logged-out users or when this panel is hidden, mirroring the
			// guard in Page_LoadComplete.
			if (!Page.loggedIn.isLoggedIn || !IsVisible())
				return;

			AppendLine(sb, "<div class=\"admin-object admin-segment\">");

			if (panelList.IsVisible())
				WriteHtml(ref sb);
			else
				AppendLine(sb, "    <div class=\"empty-list\">No Segments</div>");

			// The new-segment button posts to a URL that keeps the current tab and item.
			FormatLine(sb, "    <div class=\"new-button\">{0}</div>",
				newItem.HtmlPost(MakeURL(true), true));

			// The tabs are drawn only when a valid segment is selected. Auto Responses and Filters
			// appear only for standard segments, the same rule Page_LoadComplete enforces on
			// selectedTab.
			if (showingDetails)
			{
				item = panelList.GetItem(selectedItemID.Get());
				RenderTabs1Open(ref sb, "admin-segment-tabs");
				FormatLine(sb, "{0}", tabDetails.HtmlPageTab(MakeURL(Tab.detail), selectedTab.Get()));

				if (item.isStandard)
				{
					FormatLine(sb, "{0}", tabAutoResponse.HtmlPageTab(MakeURL(Tab.auto), selectedTab.Get()));
					FormatLine(sb, "{0}", tabFilters.HtmlPageTab(MakeURL(Tab.filter), selectedTab.Get()));
				}
				RenderTabs23Close(ref sb, "admin-segment-main-content");
			}

			WriteHtml(ref sb);
			// Children render after this panel's own markup; each renders only if its Show call
			// made it visible.
			panelDetails.Page_Render();
			panelAutoResponse.Page_Render();
			panelFilter.Page_Render();
			panelNew.Page_Render();
			panelList.Page_Render();
		}

		/// <summary>
		/// Turns Segment.QueryParameters arguments into query options. For example, (Tab.auto,
		/// "42") yields segmentID=42 and segtab=auto. An empty ID adds no option, and Tab.detail is
		/// left out because it is the default.
		/// </summary>
		public void AddOptions(List<string> options, params object[] arguments)
		{
			foreach (object argument in arguments)
			{
				QueryParameters paramsX = argument as Segment.QueryParameters;
				if (paramsX != null)
				{
					if (paramsX.itemID != null && paramsX.itemID != "")
						options.Add(string.Format("{0}={1}", parameterSegmentID, paramsX.itemID));
					if (paramsX.tab != Tab.detail)
						options.Add(string.Format("{0}={1}", parameterTab, paramsX.tab));
				}
			}
			// Every argument is also passed to the auto-response and filter panels so they can add
			// their own options to the same URL.
			panelAutoResponse.AddOptions(options, arguments);
			panelFilter.AddOptions(options, arguments);
		}

		protected void New_Click()
		{
		}
		///////////////////////////////////////////////
		/// <summary>implementation of SegmentDetail.IContainer</summary>
		///////////////////////////////////////////////
		public string SelectedItemID()
		{
			return selectedItemID.Get();
		}

		public void ItemModified()
		{
			// Clears lists keyed by clearListSegments, the key the segment table and the parent
			// dropdown were created with, so they reload the edited data.
			Page.ResetLists(PageCommon.clearListSegments);
		}

		public string MakeURL(List<object> arguments)
		{
			// Child panels call this with their own arguments, and the current tab and segment are
			// added so the resulting URL keeps this panel's state.
			arguments.Add(new Segment.QueryParameters(selectedTab.Get(), selectedItemID.Get()));
			return container.MakeURL(arguments);
		}

		//////////////////////////////////////////////////
		///  implementation of AutoResponse.IContainer
		//////////////////////////////////////////////////

		public string SelectedSegmentID()
		{
			return selectedItemID.Get();
		}
		//////////////////////////////////////////////////////
		///  implementation of SegmentNew.IContainer
		//////////////////////////////////////////////////////
		public void CancelNewItem()
		{
			selectedTab.Set(Segment.Tab.detail);
		}
		/// <summary>
		/// Switches to the details tab, refreshes the segment lists, and marks the details stale
		/// before selecting the new ID, so the next Page_LoadComplete loads the new segment's
		/// fields.
		/// </summary>
		public void ItemAdded(string itemID)
		{
			selectedTab.Set(Segment.Tab.detail);
			Page.ResetLists(PageCommon.clearListSegments);
			panelDetails.SelectedItemChanged();
			selectedItemID.Set(itemID);
		}
		public string MakeURL(bool showNewItem)
		{
			// Builds a URL that keeps the current tab and segment.
			return container.MakeURL(Array.Make<object>(new QueryParameters(selectedTab.Get(), selectedItemID.Get())));
		}

		/// <summary>
		/// Keeps the current segment but targets the given tab; the tab buttons in Page_Render use
		/// this.
		/// </summary>
		public string MakeURL(Tab whichTab)
		{
			return container.MakeURL(Array.Make<object>(new Segment.QueryParameters(whichTab, selectedItemID.Get())));
		}

		/////////////////////////////////////////////////
		///  implementation of Table<SegmentsList>.IContainer
		/////////////////////////////////////////////////
		public SegmentsList[] GetItems()
		{
			return Page.proxy.SegmentsGetAll();
		}

		public string ItemID(SegmentsList item)
		{
			return item.segmentID;
		}

		public string ParentID(SegmentsList item)
		{
			return item.parentID;
		}

		public string MakeURL(SegmentsList item)
		{
			// Row links keep the current tab and switch to the row's segment.
			return container.MakeURL(Array.Make<object>(new QueryParameters(selectedTab.Get(), item.segmentID)));
		}

		public bool IsSelected(SegmentsList item)
		{
			return Compare.Comp(item.segmentID, selectedItemID.Get());
		}

		public void ResetStockResponseLists()
		{
			// Clears stock-response lists scoped by "Seg" plus the segment ID, so only that
			// segment's cached lists are refreshed.
			Page.ResetLists(PageCommon.clearListStockResponses, "Seg" + SelectedSegmentID());
		}
	}
	//////////////////////////////////////////////
	//////////// SegmentDetail
	//////////////////////////////////////////////
	public class SegmentDetail : PageObjectSimple
	{
		/// <summary>
		/// Supplies the segment being edited and is told after edits so that lists can be
		/// refreshed.
		/// </summary>
		public IContainer container;

		public TextBox name;
		public TextArea description;
		public Dropdown<SegmentsList> parent;
		public CheckBox isStandard;
		public CheckBox queueAllSameContact;
		public Button save;
		public Dropdown<AutoResponsesList> agentNotify;
		public Dropdown<AutoResponsesList> acknowledge;
		public Dropdown<AutoResponsesList> contactCreation;
		public Dropdown<AutoResponsesList> articleNotify;
		public Dropdown<ServiceLevelsList> serviceLevel;

		/// <summary>
		/// Whether the fields have been filled from the server for the current selection;
		/// SelectedItemChanged resets it to force a reload.
		/// </summary>
		public ViewStateVar<bool> gotDetails;
		/// <summary>
		/// The standard flag as last loaded from the server, not the checkbox state. Ticking the
		/// checkbox therefore does not reveal the extra fields until the details are loaded again.
		/// </summary>
		public ViewStateVar<bool> wasStandard;

		public interface IContainer
		{
			string SelectedItemID();
			void ItemModified();
		}


		public SegmentDetail(string ID, PageCommon Page, IContainer container) : base(ID, Page)
		{
			this.container = container;
		}

		public override void Page_Load()
		{
			base.Page_Load();

			gotDetails = new ViewStateVar<bool>(ID + "GotDetails", false, Page);
			wasStandard = new ViewStateVar<bool>(ID + "WasStandard", false, Page);

			name = new TextBox(ID + "Name", this, "", "small");
			description = new TextArea(ID + "Description", this, "", "wide");
			parent = new Dropdown<SegmentsList>(ID + "Parent", this, "small", "segmentID", "name", PageCommon.clearListSegments);
			queueAllSameContact = new CheckBox(ID + "QueueAllSameContact", this, false, "Queue all unassigned interactions for same contact with Get Next.");
			isStandard = new CheckBox(ID + "Standard", this, false, "Standard Segment");
			agentNotify = new Dropdown<AutoResponsesList>(ID + "AgentNotify", this, "agent-notify-list", "responseID", "name", PageCommon.clearListAutoResponses);
			articleNotify = new Dropdown<AutoResponsesList>(ID + "ArticleNotify", this, "article-notify-list", "responseID", "name", PageCommon.clearListAutoResponses);
			acknowledge = new Dropdown<AutoResponsesList>(ID + "Acknowledge", this, "acknowledge-list", "responseID", "name", PageCommon.clearListAutoResponses);
			contactCreation = new Dropdown<AutoResponsesList>(ID + "ContactCreation", this, "contact-creation-list", "responseID", "name", PageCommon.clearListAutoResponses);
			serviceLevel = new Dropdown<ServiceLevelsList>(ID + "ServiceLevel", this, "service-level-list", "serviceLevelID", "name", PageCommon.clearListServiceLevels);
			save = new Button(ID + "Save", this, "Save", null, "Save", Save_Click);
		}

		public void Page_LoadComplete()
		{
			// Hidden details panels skip every proxy call below.
			if (!IsVisible())
				return;

			// Each dropdown is populated only while Get() returns null. Each starts with a "--
			// None --" entry whose value is empty.
			if (parent.Get() == null)
			{
				parent.SetData(parent.Alloc("", "-- None --"));
				var items = Page.proxy.SegmentsGetAll();
				// AddDataWithout receives the edited segment's ID and the parent field name, so
				// the parent choices are built relative to the segment being edited.
				parent.AddDataWithout(items.KeepNotNull(), container.SelectedItemID(), "parentID");
			}

			if (agentNotify.Get() == null)
			{
				// The auto-response dropdowns are filtered by a response type string and the
				// selected segment, so each lists only responses of its kind.
				agentNotify.SetData(agentNotify.Alloc("", "-- None --"), container.SelectedItemID());
				agentNotify.AddData(Page.proxy.AutoResponsesFiltered(Proxy.AutoResponsesFilter(Util.Strings("AgentNotification"), container.SelectedItemID(), null, null, false)).KeepNotNull());
			}

			if (articleNotify.Get() == null)
			{
				articleNotify.SetData(articleNotify.Alloc("", "-- None --"), container.SelectedItemID());
				articleNotify.AddData(Page.proxy.AutoResponsesFiltered(Proxy.AutoResponsesFilter(Util.Strings("ArticleNotification"), container.SelectedItemID(), null, null, false)).KeepNotNull());
			}

			if (contactCreation.Get() == null)
			{
				contactCreation.SetData(contactCreation.Alloc("", "-- None --"), container.SelectedItemID());
				contactCreation.AddData(Page.proxy.AutoResponsesFiltered(Proxy.AutoResponsesFilter(Util.Strings("AccountCreation"), container.SelectedItemID(), null, null, false)).KeepNotNull());
			}

			if (acknowledge.Get() == null)
			{
				acknowledge.SetData(acknowledge.Alloc("", "-- None --"), container.SelectedItemID());
				acknowledge.AddData(Page.proxy.AutoResponsesFiltered(Proxy.AutoResponsesFilter(Util.Strings("TopicAutoResponse"), container.SelectedItemID(), null, null, false)).KeepNotNull());
			}

			if (serviceLevel.Get() == null)
			{
				serviceLevel.SetData(serviceLevel.Alloc("", "-- None --"));
				// Service levels are loaded without any segment filter.
				serviceLevel.AddData(Page.proxy.TopicsGetServiceLevels().KeepNotNull());
			}

			// Details are loaded after the dropdowns are filled, so GetDetails selects stored IDs
			// among the populated options.
			if (!gotDetails.Get())
				GetDetails();
		}

		public void Page_Render()
		{
			StringBuilder sb = new StringBuilder();

			if (!IsVisible())
				return;

			AppendLine(sb, "<div class=\"admin-details property-block admin-segment-details\">");
			FormatLine(sb, "    Name:<br />{0}<br />", name.Html(true));
			FormatLine(sb, "    Description:<br />{0}<br />", description.Html(true));
			FormatLine(sb, "    Parent:<br />{0}<br />", parent.Html(true, "parentID"));
			FormatLine(sb, "    {0}<br />", isStandard.Html(true));
			// The extra settings are shown only for segments that were standard when loaded.
			if (wasStandard.Get())
			{
				FormatLine(sb, "    {0}<br />", queueAllSameContact.Html(true));
				FormatLine(sb, "    Segment Default Topic Auto Response: {0}<br />", acknowledge.Html(true));
				FormatLine(sb, "    Segment Default Account Creation Message: {0}<br />", contactCreation.Html(true));
				FormatLine(sb, "    Segment Default Agent Notification Message: {0}<br />", agentNotify.Html(true));
				FormatLine(sb, "    Segment Default Find Answer Article Notification Message: {0}<br />", articleNotify.Html(true));
				FormatLine(sb, "    Segment Default Service Level: {0}<br />", serviceLevel.Html(true));
			}
			AppendLine(sb, "    <div class=\"save-button\">");
			FormatLine(sb, "        {0}", save.HtmlPost(true));
			AppendLine(sb, "    </div>");
			AppendLine(sb, "</div>");
			html.Text = sb.ToString();
		}

		public void Save_Click()
		{
		}

		public void GetDetails()
		{
			// Copies every stored field of the selected segment into the controls. The trailing
			// text passed to EnsureExistsAndSelect is the label prefix for an ID that is not among
			// the options.
			var segment = Page.proxy.SegmentsGetByID(container.SelectedItemID());

			name.Set(segment.name);
			description.Set(segment.description);
			parent.Select(segment.parentID);
			isStandard.Set(segment.isStandard);
			queueAllSameContact.Set(segment.queueAllSameContact);
			acknowledge.EnsureExistsAndSelect(segment.responseIDAck, "Response ID: ");
			agentNotify.EnsureExistsAndSelect(segment.responseIDNotify, "Response ID: ");
			articleNotify.EnsureExistsAndSelect(segment.responseIDArticle, "Response ID: ");
			contactCreation.EnsureExistsAndSelect(segment.responseIDCreate, "Response ID: ");
			serviceLevel.EnsureExistsAndSelect(segment.servicelevelID, "Service Level ID: ");
			// Set last, together with gotDetails, so that later postbacks keep the user's edits
			// instead of reloading them.
			wasStandard.Set(segment.isStandard);
			gotDetails.Set(true);
		}

		public void SelectedItemChanged()
		{
			// Only clears the flag; the reload happens in the next Page_LoadComplete, and only if
			// the panel is visible then.
			gotDetails.Set(false);
		}
	}
	//////////////////////////////////////////////
	//////////// SegmentNew
	//////////////////////////////////////////////
	public class SegmentNew : PageObjectSimple
	{
		/// <summary>
		/// Lets the new-segment form report a cancel or a created ID and build its cancel URL.
		/// </summary>
		public interface IContainer
		{
			void CancelNewItem();
			void ItemAdded(string itemID);
			string MakeURL(bool showNewItem);
		}
		public IContainer container;

		public TextBox name;
		public Button create;
		public Button cancel;

		public SegmentNew(string ID, PageCommon Page, IContainer container) : base(ID, Page)
		{
			this.container = container;
		}

		public override void Page_Load()
		{
			base.Page_Load();

			name = new TextBox(ID + "Name", this, "", null);
			create = new Button(ID + "Create", this, "Create", null, "Create", Create_Click);
			cancel = new Button(ID + "Cancel", this, "Cancel", null, "Cancel", Cancel_Click);
			// Pressing Enter in the name box triggers the Create button.
			name.enterButton = create;
		}

		public void Page_LoadComplete()
		{
			if (!IsVisible())
				return;
		}

		public void Page_Render()
		{
			StringBuilder sb = new StringBuilder();

			if (!IsVisible())
				return;

			AppendLine(sb, "<div class=\"property-block admin-new-object\">");
			AppendLine(sb, "    <h2>New Segment</h2>");
			AppendLine(sb, "    Segment Name:<br />");
			FormatLine(sb, "    {0}<br />", name.Html(true));
			FormatLine(sb, "    {0} {1}",
				create.HtmlPost(true),
				cancel.HtmlPost(container.MakeURL(false), true));
			AppendLine(sb, "</div>");
			html.Text = sb.ToString();
		}

		public void Create_Click()
		{
		}

		public void Cancel_Click()
		{
			// The container responds by resetting the tab to details.
			container.CancelNewItem();
		}
	}

}
