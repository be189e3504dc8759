/*
 * Edits one filter group's name, description, run-all flag and an ordered list of included filter
 * groups, chosen by moving entries between an available and an included listbox. Server data is
 * copied into the controls only while the gotDetails view-state flag is false. After that, add,
 * remove and reorder clicks change only the listboxes until Save_Click sends everything back.
 * SelectedItemChanged, a successful save and the list-reset callback registered in Page_Load each
 * clear the flag, forcing a fresh load in the next Page_LoadComplete.
 */
using System;
using System.Text;
using SolriVan.Shared;
using SampleProxy.iService;
using Sample;

//========================================
namespace SolriVan.iService.WebApp.PageObject.Admin
{
//========================================
public class FilterGroupDetail : PageObjectSimple
{
//========================================
public interface IContainer
//========================================
{
	string SelectedItemID();
	string SelectedSegmentID();
	void ItemModified();
}
//========================================

public IContainer container;

public TextBox name;
public TextBox description;
public Listbox<FiltersGroupsList> included;
public Listbox<FiltersGroupsList> available;
public Button add;
public Button remove;
public Button up;
public Button down;
public Button save;
public CheckBox runAllChildren;

/// <summary>
/// True once the controls hold the server's data; keeps unsaved listbox edits from being
/// overwritten on later postbacks.
/// </summary>
public ViewStateVar<bool> gotDetails;

public FilterGroupDetail(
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

	gotDetails = new ViewStateVar<bool>(ID + "GotDetails", false, Page);

	name = new TextBox(ID + "Name", this, "", "name");
	description = new TextBox(ID + "Description", this, "", "description");
	included = new Listbox<FiltersGroupsList>(
		ID + "Included",
		this,
		6,
		"included",
		"filterID",
		"name"
	);
	available = new Listbox<FiltersGroupsList>(
		ID + "Available",
		this,
		6,
		"available",
		"filterID",
		"name"
	);
	add = new Button(
		ID + "Add",
		this,
		"<< Add",
		"add-button",
		"Add",
		Add_Click
	);
	remove = new Button(
		ID + "Remove",
		this,
		"Remove >>",
		"remove-button",
		"Remove",
		Remove_Click
	);
	up = new Button(
		ID + "Up",
		this,
		"Up",
		"up-button",
		"Up",
		Up_Click
	);
	down = new Button(
		ID + "Down",
		this,
		"Down",
		"down-button",
		"Down",
		Down_Click
	);
	save = new Button(
		ID + "Save",
		this,
		"Save",
		"save-button",
		"Save",
		Save_Click
	);
	runAllChildren = new CheckBox(ID + "RunAll", this, false, "Always Run All Filters");

	// Clears gotDetails whenever the segment's filter-group lists are reset, such as after an add
	// or a save.
	Page.ClearRegister(
		PageCommon.clearListFilterGroups,
		container.SelectedSegmentID(),
		delegate() 
		{ 
			gotDetails.Set(false);
		}
	);
}

public void Page_LoadComplete()
{
	// Hidden editors make no service calls.
	if (!IsVisible())
		return;

	if (!gotDetails.Get())
	{
		// Current listbox selections are captured so they survive the reload below.
		string[] availableSelected = available.Selected();
		string[] includedSelected = included.Selected();

		FiltersGroupsList[] items = Page.proxy.FiltersGroupsGetAllChildren(container.SelectedSegmentID());
		System.Array.Sort(items, FiltersGroupsCompare);

		available.SetData(items);
		// Selecting and then removing the edited group's own ID keeps a group from being offered
		// as a member of itself.
		available.Select(container.SelectedItemID());
		available.RemoveSelected();

		// Included is emptied before it is refilled, so earlier entries do not linger.
		included.SetData(null);

		FiltersGroupsGetByIDResult item =
			Pointer.KeepNotNull(Page.proxy.FiltersGroupsGetByID(container.SelectedItemID()));
		// Moves the group's current members, listed in item.filterID, from available to included.
		available.TransferTo(included, item.filterID, "Filter ");

		available.Select(availableSelected);
		included.Select(includedSelected);

		name.Set(item.name);
		description.Set(item.description);
		runAllChildren.Set(item.runAllChildren);

		// Later postbacks keep the user's edits until the flag is cleared again.
		gotDetails.Set(true);
	}
}

public void Page_Render()
{
	if (!IsVisible()) return;

	StringBuilder o = new StringBuilder();

	AppendLine(o, "<div class=\"admin-details property-block\">");
	FormatLine(o, "    Name:<br />{0}<br />", name.Html(true));
	FormatLine(o, "    Description:<br />{0}<br />", description.Html(true));
	AppendLine(o, "    <table class=\"admin-filter-group\"><tr>");
	AppendLine(o, "        <td class=\"left\">");
	AppendLine(o, "            Included Filters:<br />");
	FormatLine(o, "            {0}<br />", included.Html(true));
	FormatLine(o, "            Reorder:{0}{1}", up.HtmlAjax(true), down.HtmlAjax(true));
	AppendLine(o, "        </td>");
	AppendLine(o, "        <td class=\"center\">");
	FormatLine(o, "            {0}<br /><br />{1}", add.HtmlAjax(true), remove.HtmlAjax(true));
	AppendLine(o, "        </td>");
	AppendLine(o, "        <td class=\"right\">");
	AppendLine(o, "            Available Filters:<br />");
	FormatLine(o, "            {0}<br />", available.Html(true));
	AppendLine(o, "        </td>");
	AppendLine(o, "    </tr></table>");
	FormatLine(o, "    {0}", runAllChildren.Html(true));
	AppendLine(o, "    <div class=\"save-button\">");
	FormatLine(o, "        {0}", save.HtmlPost(true));
	AppendLine(o, "    </div>");
	AppendLine(o, "</div>");

	html.Text = o.ToString();
}


/// <summary>
/// Names are passed through KeepNotNull before comparing, so groups with a null name can still be
/// sorted.
/// </summary>
public int FiltersGroupsCompare(FiltersGroupsList x, FiltersGroupsList y)
{
	return Pointer.KeepNotNull(x.name).CompareTo(Pointer.KeepNotNull(y.name));
}

public void Save_Click()
{
	FiltersGroupsGetByIDResult gfg = new FiltersGroupsGetByIDResult();
		gfg.name = name.Get();
		gfg.description = description.Get();
		gfg.runAllChildren = runAllChildren.Get();
		// Member IDs come from the included listbox, whose order the Up and Down buttons change.
		gfg.filterID = included.IDs();
	BoolWithErrorsResult result =
		Page.proxy.FiltersGroupsModify(container.SelectedItemID(), gfg);

	// On failure the flag stays set, so the user's unsaved edits remain in the form.
	if (!result.success)
	{
		Page.ShowErrors(result.errors);
		return;
	}
	// After a save, the container's list reset and the cleared flag both make the next load reread
	// the group from the service.
	container.ItemModified();

	gotDetails.Set(false);
}


public void Add_Click()
{
	available.TransferSelected(included);
}

public void Remove_Click()
{
	included.TransferSelected(available);
}

public void Up_Click()
{
	included.ShiftSelectedUp();
}

public void Down_Click()
{
	included.ShiftSelectedDown();
}



public void SelectedItemChanged()
{
	gotDetails.Set(false);
}
//========================================
}
//========================================
}
//========================================
