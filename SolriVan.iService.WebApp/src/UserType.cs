/*
 * The admin panel for user types, which the proxy calls contact types: a table of all of them, a
 * detail editor for the selected one, and a form for a new one. It is the container for all three
 * children, so they call back into it for the selected ID, for URLs and to report changes. Two
 * values persist in view state: the selected ID and whether the new form is shown. On the first
 * request both come from the userTypeID request parameter, and the value "new" opens the form.
 * Page_Load builds the children, Page_LoadComplete decides which ones are visible and where, and
 * Page_Render writes this panel's html and then each child's.
 */
using Sample;
using System.Collections.Generic;
using System.Text;

namespace SolriVan.iService.WebApp
{
	using PageObject;
	using SampleProxy.iService;

	namespace PageObject
	{
		namespace Admin
		{
			public class UserType : PageObjectDynamic, UserTypeDetail.IContainer, UserTypeNew.IContainer, Table<SampleProxy.iService.ContactTypesList>.IContainer
			{
				/// <summary>
				/// Pairs an item ID with the panel that created it, so AddOptions can pick out only
				/// its own entries from the arguments passed along the MakeURL chain.
				/// </summary>
				public class QueryParameters
				{
					public UserType panel;
					public string itemID = "";

					public QueryParameters (string itemID, UserType panel)
					{
						this.itemID = itemID;
						this.panel = panel;
					}
				}

				public interface IContainer
				{
					string MakeURL (List<object> arguments);
				}

				/// <summary>
				/// The query-string key for the selected user type. Its value optionNewItem means
				/// "show the new form" rather than an item ID.
				/// </summary>
				public static readonly string parameterItemID = "userTypeID";
				public static readonly string optionNewItem = "new";

				public IContainer container;
				public Button newItem;
				public ViewStateVar<string> selectedItemID;
				public ViewStateVar<bool> showNew;
				public Table<SampleProxy.iService.ContactTypesList> panelList;
				public UserTypeDetail panelDetails;
				public UserTypeNew panelNew;

				public UserType (string ID, PageCommon Page, IContainer container) :
					base (ID, Page)
				{
					this.container = container;
				}

				public override void Page_Load ()
				{
					base.Page_Load ();

					this.selectedItemID = new ViewStateVar<string> (	ID + "SelectedID",
																			null,
																			Page);
					this.showNew = new ViewStateVar<bool> (	ID + "ShowNew",
																false,
																Page);
					this.newItem = new Button (	ID + "New",
													this,
													"New User Type",
													"new",
													"New",
													New_Click);
					this.panelDetails = new UserTypeDetail (	ID + "_Details",
																Page,
																this);
					this.panelNew = new UserTypeNew (	ID + "_New",
																Page,
																this);
					this.panelList = new Table<ContactTypesList> (	ID + "_List",
																			Page,
																			this,
																			new string[] {	"User Type Name" },
																			new string[] {	"name" },
																			0,
																			PageCommon.clearListContactTypes);

					// Request parameters are read only on the first request; on postbacks the
					// view-state values win. For example, userTypeID=new stores "new" and, if Comp
					// matches it with optionNewItem, turns showNew on.
					if (!Page.IsPostBack) {
						this.selectedItemID.Set (Page.RequestParam (parameterItemID));
						this.showNew.Set (this.selectedItemID.Get ().Comp (optionNewItem));
					}

					// The children load after this panel's view-state variables exist, because
					// their callbacks read them.
					this.panelDetails.Page_Load ();
					this.panelNew.Page_Load ();
					this.panelList.Page_Load ();
				}

				public void Page_LoadComplete ()
				{
					if (IsVisible ()) {
						// Each child that is shown gets a fresh placeholder, and LastSpot hands it
						// that spot, so list, new form and details take positions in that order.
						this.panelList.LoadItems (null);

						if (this.panelList.HaveAny ()) {
							this.AddPlaceholder ();
							
							this.panelList.Show (true, LastSpot ());
						}
						else
							this.panelList.Show (false, null);

						// A stored ID that the freshly loaded list does not contain is cleared, so
						// the details panel never opens for it.
						if (this.selectedItemID.Get () != null) {
							if (!this.panelList.HaveItem (this.selectedItemID.Get ()))
								this.selectedItemID.Set (null);
						}

						// The new form and the details editor are exclusive; when showNew is set,
						// the form wins and the details are hidden.
						if (this.showNew.Get ()) {
							this.AddPlaceholder ();
							
							this.panelNew.Show (true, LastSpot ());

							this.panelDetails.Show (false, null);
						}
						else {
							this.panelNew.Show (false, null);

							if (this.panelList.HaveItem (this.selectedItemID.Get ())) {
								this.AddPlaceholder ();

								this.panelDetails.Show (true, LastSpot ());
							}
							else
								this.panelDetails.Show (false, null);
						}
					}

					base.Page_LoadComplete ();
					this.panelDetails.Page_LoadComplete ();
					this.panelNew.Page_LoadComplete ();
				}

				public void Page_Render ()
				{
					if (!IsVisible ())
						return;

					StringBuilder html = new StringBuilder ();

					PageObject.AppendLine (html, "<div class=\"admin-object admin-user-type\">");
					if (this.panelList.IsVisible ())
						WriteHtml (ref html);
					else
						PageObject.AppendLine (html, "    <div class=\"empty-list\">No User Types</div>");
					// While the new form is hidden, the New button is rendered with a URL built by
					// MakeURL(true), which carries optionNewItem.
					if (this.showNew.Get ())
						WriteHtml (ref html);
					else {
						PageObject.FormatLine (html, "    <div class=\"new-button\">{0}</div>",
													this.newItem.HtmlPost (this.MakeURL (true), true));
						if (this.panelDetails.IsVisible ())
							WriteHtml (ref html);
					}
					PageObject.AppendLine (html, "</div>");

					WriteHtml (ref html);

					this.panelNew.Page_Render ();
					this.panelList.Page_Render ();
					this.panelDetails.Page_Render ();
				}

				public void New_Click ()
				{
					this.showNew.Set (true);

					// Focus goes to the new form's name box when it appears.
					this.panelNew.name.takeFocus = true;
				}

				/// <summary>
				/// This method and the four after it are the callbacks the Table uses to fetch
				/// rows, build row links and mark the selected row.
				/// </summary>
				public ContactTypesList [] GetItems ()
				{
					return this.Page.proxy.ContactTypesGetAll ();
				}

				public string MakeURL (ContactTypesList item)
				{
					List<object> arguments = Array.Make<object> (	new UserType.QueryParameters (	item.typeID,
																							this));

					return this.container.MakeURL (arguments);
				}

				public string ItemID (ContactTypesList item)
				{
					return item.typeID;
				}

				public string ParentID (ContactTypesList item)
				{
					// Every user type is top-level, so no row has a parent.
					return null;
				}

				public bool IsSelected (ContactTypesList item)
				{
					return item.typeID.Comp (this.selectedItemID.Get ());
				}

				public void CancelNewItem ()
				{
					this.showNew.Set (false);
				}

				/// <summary>
				/// The order matters: hide the form, clear the cached contact-type list so the
				/// table reloads with the new entry, make the details refetch, then select the new
				/// ID so Page_LoadComplete opens it.
				/// </summary>
				public void ItemAdded (string itemID)
				{
					this.showNew.Set (false);

					this.Page.ResetLists (PageCommon.clearListContactTypes);

					this.panelDetails.SelectedItemChanged ();

					this.selectedItemID.Set (itemID);
				}

				public string MakeURL (bool showNewItem)
				{
					// With showNewItem true the URL carries "new"; otherwise it carries the
					// current selection, which may be null.
					return this.container.MakeURL (Array.Make<object> (new UserType.QueryParameters (	showNewItem ? optionNewItem : this.selectedItemID.Get (),
																								this)));
				}

				public string SelectedItemID ()
				{
					return this.selectedItemID.Get ();
				}

				public void ItemModified ()
				{
					this.Page.ResetLists (PageCommon.clearListContactTypes);
				}

				/// <summary>
				/// Adds "userTypeID=&lt;id&gt;" for each QueryParameters this panel created whose
				/// ID is not empty. For example, itemID "7" yields "userTypeID=7", while "" adds
				/// nothing.
				/// </summary>
				public void AddOptions (List<string> options, params object[] arguments)
				{
					foreach (object argument in arguments) {
						QueryParameters queryParameters = argument as QueryParameters;

						if ((queryParameters != null)
							&& (queryParameters.panel == this)
							&& (queryParameters.itemID != "")) {
							options.Add (string.Format ("{0}={1}",
															parameterItemID,
															queryParameters.itemID));
						}
					}
				}

				/// <summary>
				/// Used by nested objects: their arguments get this panel's current selection
				/// appended before being passed up, so their links keep the same user type
				/// selected. The caller's list is changed in place.
				/// </summary>
				public string MakeURL(List<object> arguments)
				{
					arguments.Add (new UserType.QueryParameters (	this.selectedItemID.Get (),
																	this));

					return this.container.MakeURL (arguments);
				}

			}
		}
	}
}
