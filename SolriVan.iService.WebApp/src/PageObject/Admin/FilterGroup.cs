/*
 * Admin panel for the filter groups of the selected segment. It combines a list table, a new-group
 * form, a details editor and a two-step delete: the first step fetches and lists what deletion
 * would affect, and the second confirms it. The selected group ID and the new-form flag live in
 * view state, are seeded from the groupID query parameter on first load, and decide in
 * Page_LoadComplete which child panels are shown. The class is the container for all three child
 * panels and answers their URL, selection and change callbacks. It passes URL building up to its
 * own container with a QueryParameters entry that AddOptions turns into a groupID option.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using SolriVan.Shared;
using SampleProxy.iService;
using Sample;

//========================================
namespace SolriVan.iService.WebApp.PageObject.Admin
{
//========================================
public class FilterGroup : PageObjectDynamic, FilterGroupDetail.IContainer, FilterGroupNew.IContainer, Table<FiltersGroupsList>.IContainer
{
//========================================
static public readonly string parameterItemID = "groupID";
/// <summary>
/// Reserved groupID value that opens the new-group form instead of selecting a group.
/// </summary>
static public readonly string optionNewItem = "new";

/// <summary>
/// Carries a group ID for URL building; AddOptions reads only entries whose panel is this instance,
/// so entries made by another FilterGroup are ignored.
/// </summary>
public class QueryParameters
{
//====================================
	public FilterGroup panel;
	public string itemID = "";

	public QueryParameters(
		string itemID,
		FilterGroup panel
	)
	{
		this.itemID = itemID;
		this.panel = panel;
	}
}

public IContainer container;

public Button newItem;
public Button deleteEffect;
public Button deleteConfirm;
public ViewStateVar<string> selectedItemID;
public ViewStateVar<bool> showNew;
/// <summary>
/// Set by DeleteEffect_Click and cleared by New_Click; while non-null and the new form is hidden,
/// Page_Render shows the affected-items summary and the confirm button.
/// </summary>
public ViewStateVar<FiltersDeleteEffectResult> deleteEffects;

public Table<FiltersGroupsList> panelList;
public FilterGroupDetail panelDetails;
public FilterGroupNew panelNew;


public FilterGroup(
	string ID,
	PageCommon Page,
	IContainer container
) : base(ID, Page)
{
	this.container = container;
}


public override void Page_Load()
{
	base.Page_Load();

	// Keys are prefixed with the panel ID so each instance keeps its own view-state values.
	selectedItemID = new ViewStateVar<string>(ID + "SelectedID", null, Page);
	showNew = new ViewStateVar<bool>(ID + "ShowNew", false, Page);
	deleteEffects = new ViewStateVar<FiltersDeleteEffectResult>(ID + "DeleteEffects", null, Page);

	newItem = new Button(
		ID + "New",
		this,
		"New Filter Group",
		"new",
		"New",
		New_Click
	);
	deleteEffect = new Button(
		ID + "Delete",
		this,
		"Delete Filter Group...",
		"delete-effect",
		"DeleteEffect",
		DeleteEffect_Click
	);
	deleteConfirm = new Button(
		ID + "Confirm",
		this,
		"Confirm Deletion",
		"delete-confirm",
		"DeleteConfirm",
		DeleteConfirm_Click
	);

	panelNew = new FilterGroupNew(
		ID + "_New",
		Page,
		this
	);
	panelList = new Table<FiltersGroupsList>(
		ID + "_List",
		Page,
		this,
		new string[] {"Group Name", "ID"},
		new string[] {"name", "filterID"},
		0,
		PageCommon.clearListFilterGroups
	);
	panelDetails = new FilterGroupDetail(
		ID + "_Details",
		Page,
		this
	);

	// Only the first request reads the query string; on postbacks the view-state values win.
	// Example: groupID=new sets selectedItemID to "new" and showNew to true, and Page_LoadComplete
	// then clears that selection unless a listed group has that ID.
	if (!Page.IsPostBack)
	{
		selectedItemID.Set(Page.RequestParam(parameterItemID));
		showNew.Set(Sample.Compare.Comp(selectedItemID.Get(), optionNewItem));
	}

	// Children load after this panel's state is seeded, so they can query SelectedItemID and
	// SelectedSegmentID.
	panelDetails.Page_Load();
	panelNew.Page_Load();
	panelList.Page_Load();
}

public void Page_LoadComplete()
{
	if (IsVisible())
	{
		// The list is reloaded from the service for the current segment on every request where
		// this panel is visible.
		panelList.LoadItems(container.SelectedSegmentID());

		if (panelList.HaveAny())
		{
			AddPlaceholder();
			panelList.Show(true, LastSpot());
		}
		else
			panelList.Show(false, null);

		// Drops a selection that is not in the current list, such as a deleted group or one from
		// another segment, so the details panel and the delete button do not act on a stale ID.
		if (selectedItemID.Get() != null && !panelList.HaveItem(selectedItemID.Get()))
			selectedItemID.Set(null);

		// The new form and the details editor are never shown together; the new form takes
		// precedence.
		if (showNew.Get())
		{
			AddPlaceholder();
			panelNew.Show(true, LastSpot());
			panelDetails.Show(false, null);
		}
		else
		{
			panelNew.Show(false, null);
			if (panelList.HaveItem(selectedItemID.Get()))
			{
				AddPlaceholder();
				panelDetails.Show(true, LastSpot());
			}
			else
				panelDetails.Show(false, null);
		}
	}

	// Children's Page_LoadComplete runs after Show, which matters because FilterGroupDetail only
	// fetches data when it is visible.
	base.Page_LoadComplete();

	panelDetails.Page_LoadComplete();
	panelNew.Page_LoadComplete();
}


public void Page_Render()
{
	if (!IsVisible()) return;

	StringBuilder o = new StringBuilder();

	AppendLine(o, "<div class=\"admin-object admin-filter-group\">");

	// Each WriteHtml here sits at the same point, and under the same condition, as an
	// AddPlaceholder in Page_LoadComplete: list first, then the new form, otherwise details.
	if (panelList.IsVisible())
		WriteHtml(ref o);
	else
		AppendLine(o, "    <div class=\"empty-list\">No Filter Groups</div>");

	if (showNew.Get())
		WriteHtml(ref o);
	else
	{
		FormatLine(o, "    <div class=\"new-button\">{0}", newItem.HtmlPost(MakeURL(true), true));
		// The delete button appears only when a group is selected.
		if (Pointer.KeepNotNull(selectedItemID.Get()).Length > 0)
			FormatLine(o, "        {0}", deleteEffect.HtmlAjax(true));
		AppendLine(o, "    </div>");

		if (deleteEffects.Get() != null)
		{
			AppendLine(o, "    <div class=\"delete-effects\">");
			AppendLine(o, "        <p class=\"header\">Deleting this will affect the following:</p>");

			AppendLine(o, "        <div class=\"item-list\">Topics that use this filter.  These topics will be set to have no filter:<br /><ul>");
			// The Length checks rely on DeleteEffect_Click having replaced null arrays with
			// non-null ones.
			if (deleteEffects.Get().topic.Length < 1)
				AppendLine(o, "            <li>None</li>");
			else
				foreach (TopicsList item in deleteEffects.Get().topic)
					FormatLine(o, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", WebUtility.HtmlEncode(item.name), WebUtility.HtmlEncode(string.Format("Admin.aspx?segmentID={0}&segtab=topic&topicID={1}", Uri.EscapeDataString(Pointer.KeepNotNull(item.segmentID)), Uri.EscapeDataString(Pointer.KeepNotNull(item.topicID)))));
			AppendLine(o, "        </ul></div>");

			AppendLine(o, "        <div class=\"item-list\">Mailboxes that use this filter.  These mailboxes will be set to have no filter:<br /><ul>");
			if (deleteEffects.Get().mailbox.Length < 1)
				AppendLine(o, "            <li>None</li>");
			else
				foreach (MailboxesList item in deleteEffects.Get().mailbox)
					FormatLine(o, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", WebUtility.HtmlEncode(item.name), WebUtility.HtmlEncode(string.Format("Admin.aspx?segmentID={0}&segtab=mailbox&mailboxID={1}", item.segmentID, item.mailboxID)));
			AppendLine(o, "        </ul></div>");

			AppendLine(o, "        <div class=\"item-list\">Filter groups that use this filter.  The filter will be removed from these filter groups:<br /><ul>");
			if (deleteEffects.Get().filterGroup.Length < 1)
				AppendLine(o, "            <li>None</li>");
			else
				foreach (FiltersGroupsList item in deleteEffects.Get().filterGroup)
					FormatLine(o, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", WebUtility.HtmlEncode(item.name), WebUtility.HtmlEncode(string.Format("Admin.aspx?segmentID={0}&segtab=filter&filterTab=group&groupID={1}", item.segmentID, item.filterID)));
			AppendLine(o, "        </ul></div>");

			AppendLine(o, "        <div class=\"item-list\">Filters with actions that use this filter.  The filter action step will be removed from the action of these filters:<br /><ul>");
			if (deleteEffects.Get().filter.Length < 1)
				AppendLine(o, "            <li>None</li>");
			else
				foreach (FiltersList item in deleteEffects.Get().filter)
					FormatLine(o, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", WebUtility.HtmlEncode(item.name), WebUtility.HtmlEncode(string.Format("Admin.aspx?segmentID={0}&segtab=filter&filterID={1}", item.segmentID, item.filterID)));
			AppendLine(o, "        </ul></div>");

			AppendLine(o, "        <div class=\"item-list\">Alerts with actions that use this filter.  The filter action step will be removed from the action of these alerts:<br /><ul>");
			if (deleteEffects.Get().alert.Length < 1)
				AppendLine(o, "            <li>None</li>");
			else
				foreach (AlertsList item in deleteEffects.Get().alert)
					FormatLine(o, "            <li><a href=\"{1}\" target=\"_blank\">{0}</a></li>", WebUtility.HtmlEncode(item.name), WebUtility.HtmlEncode(string.Format("Admin.aspx?admin=alert&alertID={0}", item.alertID)));
			AppendLine(o, "        </ul></div>");

			AppendLine(o, "        <p class=\"warning\">Deletion is immediate and irrevocable upon confirmation.</p>");

			FormatLine(o, "        <p class=\"confirm\">{0}</p>", deleteConfirm.HtmlPost(true));

			AppendLine(o, "    </div>");
		}

		if (panelDetails.IsVisible())
			WriteHtml(ref o);
	}

	AppendLine(o, "</div>");

	// Writes the closing markup; the children render their own HTML afterwards.
	WriteHtml(ref o);

	panelNew.Page_Render();
	panelDetails.Page_Render();
	panelList.Page_Render();
}

public void New_Click()
{
	showNew.Set(true);
	// Opening the new form hides any pending delete summary.
	deleteEffects.Set(null);
	panelNew.name.takeFocus = true;
}


public void DeleteEffect_Click()
{
	// Asks the service what deleting the selected group would touch. A null result and each null
	// list are replaced with non-null values so the Length checks in Page_Render work on empty
	// results.
	FiltersDeleteEffectResult result = Pointer.KeepNotNull(Page.proxy.FiltersDeleteEffect(selectedItemID.Get()));
		result.alert = Pointer.KeepNotNull(result.alert);
		result.filter = Pointer.KeepNotNull(result.filter);
		result.filterGroup = Pointer.KeepNotNull(result.filterGroup);
		result.mailbox = Pointer.KeepNotNull(result.mailbox);
		result.topic = Pointer.KeepNotNull(result.topic);

	deleteEffects.Set(result);
	Update();
}

public void DeleteConfirm_Click()
{
	// On success the redirect carries an empty ID, which AddOptions skips, so the page reopens
	// with no group selected.
	BoolWithErrorsResult result = Pointer.KeepNotNull(Page.proxy.FiltersDeleteConfirm(selectedItemID.Get()));

	if (result.success)
		Page.Response.Redirect(
			container.MakeURL(
				Sample.Array.Make<object>(
					new QueryParameters(
						"",
						this
					)
				)
			),
			true
		);
	else
	{
		// The effect list is fetched again so the summary stays open and matches the current
		// server state.
		Page.ShowErrors(result.errors);
		DeleteEffect_Click();
	}
}

#region List Table IContainer Implementation

	public FiltersGroupsList[] GetItems()
	{
		return Page.proxy.FiltersGroupsGetAll(container.SelectedSegmentID());
	}

	/// <summary>
	/// Builds the link for a row by asking the container for a URL that carries that group's ID.
	/// </summary>
	public string MakeURL(FiltersGroupsList item)
	{
		var a = Sample.Array.Make<object>(
			new QueryParameters(
				item.filterID,
				this
			)
		);

		return container.MakeURL(a);
	}

	public string ItemID(FiltersGroupsList item)
	{
		return item.filterID;
	}

	public string ParentID(FiltersGroupsList item)
	{
		return null;
	}

	/// <summary>
	/// Marks the row whose filterID matches the current selection.
	/// </summary>
	public bool IsSelected(FiltersGroupsList item)
	{
		return Sample.Compare.Comp(item.filterID, selectedItemID.Get());
	}
#endregion

#region New Filter Group IContainer Implementation

	public void CancelNewItem()
	{
		showNew.Set(false);
	}

	/// <summary>
	/// Hides the form and clears cached group lists for the segment, which also fires
	/// FilterGroupDetail's registered callback. It then forces a detail reload and selects the new
	/// group so the next Page_LoadComplete shows it.
	/// </summary>
	public void ItemAdded(string itemID)
	{
		showNew.Set(false);
		Page.ResetLists(PageCommon.clearListFilterGroups, container.SelectedSegmentID());
		panelDetails.SelectedItemChanged();
		selectedItemID.Set(itemID);
	}
#endregion

#region Filter Group Details IContainer Implementation

	/// <summary>
	/// Example: true yields groupID=new; false keeps the current selection in the URL.
	/// </summary>
	public string MakeURL(bool showNewItem)
	{
		var a = Sample.Array.Make<object>(
			new QueryParameters(
				showNewItem ? optionNewItem : selectedItemID.Get(),
				this
			)
		);

		return container.MakeURL(a);
	}

	/// <summary>
	/// Example: a QueryParameters("abc", this) argument adds "groupID=abc"; entries with an empty
	/// ID or another panel add nothing.
	/// </summary>
	public void AddOptions(List<string> options, params object[] arguments)
	{
		foreach (object item in arguments)
		{
			QueryParameters p = item as QueryParameters;
			if (p != null && p.panel == this && p.itemID != "")
				options.Add(string.Format("{0}={1}", parameterItemID, p.itemID));
		}
	}

	public string SelectedItemID()
	{
		return selectedItemID.Get();
	}
#endregion

#region IContainer Implementation

	public string MakeURL(List<object> arguments)
	{
		return container.MakeURL(arguments);
	}

	public string SelectedSegmentID()
	{
		return container.SelectedSegmentID();
	}

	/// <summary>
	/// Called by FilterGroupDetail after a successful save; resetting the lists makes the table and
	/// the editor reload.
	/// </summary>
	public void ItemModified()
	{
		Page.ResetLists(PageCommon.clearListFilterGroups, container.SelectedSegmentID());
	}
#endregion

//========================================
public interface IContainer
//========================================
{
string MakeURL(List<object> arguments);
string SelectedSegmentID();
}
//========================================
}
//========================================
}
//========================================
