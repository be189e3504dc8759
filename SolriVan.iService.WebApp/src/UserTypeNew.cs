/*
 * A form for adding a user type by name. Create sends the name to the proxy's ContactTypesAdd
 * call. On success the new ID goes to the container and the box is emptied; on failure the errors
 * are shown on the page. Cancel only notifies the container, which in UserType hides this form.
 */
using System.Text;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp
{
	namespace PageObject
	{
		namespace Admin
		{
			public class UserTypeNew : PageObjectSimple
			{
				public interface IContainer
				{
					void CancelNewItem ();
					void ItemAdded (string itemID);
					string MakeURL (bool showNewItem);
				}

				public IContainer container;
				public TextBox name;
				public Button create;
				public Button cancel;

				public UserTypeNew (string ID, PageCommon Page, IContainer container) :
					base (ID, Page)
				{
					this.container = container;
				}

				public override void Page_Load ()
				{
					base.Page_Load ();

					this.name = new TextBox (	ID + "Name",
												this,
												"",
												null);

					this.create = new Button (	ID + "Create",
												this,
												"Create",
												null,
												"Create",
												Create_Click);
					this.cancel = new Button (	ID + "Cancel",
												this,
												"Cancel",
												null,
												"Cancel",
												Cancel_Click);

					// Pressing Enter in the name box triggers the Create button.
					this.name.enterButton = create;
				}

				public void Page_LoadComplete ()
				{
					if (!IsVisible ()) {
						// we need to still register events, so don't return now
					}
				}

				public void Page_Render ()
				{
					if (!IsVisible ())
						return;

					StringBuilder html = new StringBuilder ();

					PageObject.AppendLine (html, "<div class=\"property-block admin-new-object\">");
					PageObject.AppendLine (html, "    <h2>New User Type</h2>");
					PageObject.AppendLine (html, "    User Type Name:<br />");
					PageObject.FormatLine (html, "    {0}<br />",
													this.name.Html (true));
					// Create posts back to this panel, while Cancel's link uses the container's
					// URL built with showNewItem false, which in UserType carries the current
					// selection.
					PageObject.FormatLine (html, "    {0} {1}",
													this.create.HtmlPost (true),
													this.cancel.HtmlPost (	this.container.MakeURL (false),
																			true));

					PageObject.AppendLine (html, "</div>");
					this.html.Text = html.ToString ();
				}

				public void Create_Click ()
				{
					BoolWithErrorsResult addResult = Page.proxy.ContactTypesAdd (this.name.Get ());

					if (!addResult.success)
						Page.ShowErrors (addResult.errors);
					else {
						// The container receives the new ID from the add result; UserType then
						// hides this form and selects that item.
						this.container.ItemAdded (addResult.result);

						// The box is emptied only after a successful add, so a rejected name stays
						// in place for correction.
						this.name.Set ("");
					}
				}

				public void Cancel_Click ()
				{
					this.container.CancelNewItem ();
				}

			}
		}
	}
}
