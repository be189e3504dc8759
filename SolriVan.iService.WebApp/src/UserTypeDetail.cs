/*
 * Edits the selected user type's name and the access rights it grants, shown as a checkbox list.
 * When visible after load, it fills the checkbox list with every access right once and fetches the
 * type's details unless a view-state flag says they are already loaded. Save sends the name and
 * the checked right IDs to the proxy's modify call. On success it notifies the container and
 * clears the flag so the saved values reload. The container calls SelectedItemChanged to force a
 * refetch for a new selection.
 */
using System.Text;
using Sample;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp
{
	namespace PageObject
	{
		namespace Admin
		{
			public class UserTypeDetail : PageObjectSimple
			{
				public interface IContainer
				{
					string SelectedItemID ();
					void ItemModified ();
				}

				public IContainer container;
				public TextBox name;
				public CheckboxList<AccessRightsList> rights;
				public Button save;
				/// <summary>
				/// Kept in view state so the form is filled from the server once per selection
				/// instead of on every postback.
				/// </summary>
				public ViewStateVar<bool> gotDetails;

				public UserTypeDetail (string ID, PageCommon Page, IContainer container) :
					base (ID, Page)
				{
					this.container = container;
				}

				public override void Page_Load ()
				{
					base.Page_Load ();

					this.gotDetails = new ViewStateVar<bool> (	this.ID + "GotDetails",
																	false,
																	Page);
					this.name = new TextBox (	this.ID + "Name",
													this,
													"",
													"small");
					this.rights = new CheckboxList<AccessRightsList> (	this.ID + "Rights",
																							this,
																							"user-type-rights",
																							"rightID",
																							"name",
																							null,
																							PageCommon.clearListRights);
					this.save = new Button (	this.ID + "Save",
												this,
												"Save",
												null,
												"Save",
												Save_Click);
				}

				public void Page_LoadComplete ()
				{
					if (!IsVisible ())
						return;

					// A null value means the checkbox list has no data yet, so every access right
					// is loaded once.
					if (this.rights.Get () == null) {
						this.rights.SetData (Page.proxy.AccessRightsGetAll ().KeepNotNull ());
					}

					// Details load after the checkbox list has its data, since GetDetails ticks
					// entries in it.
					if (!this.gotDetails.Get ())
						GetDetails ();
				}

				public void Page_Render ()
				{
					if (!IsVisible ())
						return;

					StringBuilder html = new StringBuilder ();

					PageObject.AppendLine (html, "<div class=\"property-block\">");
					PageObject.FormatLine (html, "  Name: {0}<br />",
												this.name.Html (true));
					PageObject.AppendLine (html, "  Access Rights:<br />");
					PageObject.FormatLine (html, "  {0}",
												this.rights.Html (true));

					PageObject.AppendLine(html, "<div class=\"save-button\">");
					PageObject.FormatLine (html, "    {0}",
												this.save.HtmlPost (true));
					PageObject.AppendLine(html, "</div>");
					
					PageObject.AppendLine (html, "</div>");

					this.html.Text = html.ToString ();
				}

				public void Save_Click ()
				{
					ContactTypesGetByIDResult item = new ContactTypesGetByIDResult ();

					item.name = this.name.Get ();
					// The type's rights are replaced by the IDs of the boxes ticked at save time.
					item.rightID = this.rights.Checked ();

					BoolWithErrorsResult modifyResult = Page.proxy.ContactTypesModify (	this.container.SelectedItemID (),
																						item);
					if (!modifyResult.success)
						Page.ShowErrors (modifyResult.errors);
					else {
						this.container.ItemModified ();

						// Clearing the flag makes the next visible Page_LoadComplete reload the
						// stored name and rights.
						this.gotDetails.Set (false);
					}
				}

				public void GetDetails ()
				{
					// The item is fetched by the container's current selection, and its rightID
					// list decides which boxes are ticked.
					ContactTypesGetByIDResult item =	Page.proxy.ContactTypesGetByID (	this.container.SelectedItemID ());

					this.name.Set (item.name);
					this.rights.Check (item.rightID);

					this.gotDetails.Set (true);
				}

				public void SelectedItemChanged ()
				{
					// Clearing the flag makes the next visible Page_LoadComplete call GetDetails
					// for whatever ID the container then reports.
					this.gotDetails.Set (false);
				}

			}
		}
	}
}
