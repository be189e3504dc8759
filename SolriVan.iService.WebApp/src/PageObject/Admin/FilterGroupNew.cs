/*
 * Form for naming and creating a new filter group in the container's segment. Create calls the
 * service, shows errors on failure and on success hands the new ID to the container; Cancel only
 * asks the container to close the form.
 */
using System.Text;
using SolriVan.Shared;
using SampleProxy.iService;
using Sample;

//========================================
namespace SolriVan.iService.WebApp.PageObject.Admin
{
//========================================
public class FilterGroupNew : PageObjectSimple
{
//========================================
public interface IContainer
//========================================
{
	string SelectedSegmentID();
	void CancelNewItem();
	void ItemAdded(string itemID);
	string MakeURL(bool showNewItem);
}
//========================================

public IContainer container;

public TextBox name;
public Button create;
public Button cancel;

public FilterGroupNew(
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

	name = new TextBox(ID + "Name", this, "", null);
	create = new Button(
		ID + "Create",
		this,
		"Create",
		null,
		"Create",
		Create_Click
	);
	cancel = new Button(
		ID + "Cancel",
		this,
		"Cancel",
		null,
		"Cancel",
		Cancel_Click
	);

	// The create button is attached to the name box as its enter button.
	name.enterButton = create;
}

public void Page_LoadComplete()
{
	IsVisible();
}

public void Page_Render()
{
	if (!IsVisible()) return;

	StringBuilder o = new StringBuilder();

	AppendLine(o, "<div class=\"property-block admin-new-object\">");
	AppendLine(o, "    <h2>New Filter Group</h2>");
	AppendLine(o, "    Filter Group Name:<br />");
	FormatLine(o, "    {0}<br />", name.Html(true));
	// Cancel posts to a URL built with showNewItem false, so the groupID=new option is not carried
	// back.
	FormatLine(o, "    {0} {1}", create.HtmlPost(true), cancel.HtmlPost(container.MakeURL(false), true));
	AppendLine(o, "</div>");

	html.Text = o.ToString();
}

public void Create_Click()
{
	BoolWithErrorsResult result = Page.proxy.FiltersGroupsAdd(
		name.Get(),
		container.SelectedSegmentID()
	);

	if (!result.success)
	{
		Page.ShowErrors(result.errors);
		return;
	}

	// result.result carries the new group's ID; the name box is cleared afterwards so the next new
	// form starts blank.
	container.ItemAdded(result.result);
	name.Set("");
}

public void Cancel_Click()
{
	container.CancelNewItem();
}
//========================================
}
//========================================
}
//========================================
