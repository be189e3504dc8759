/*
 * A form for adding a skill by name. Create sends the name to the proxy's add call. On success it
 * hands the new ID to the container and empties the box; on failure it shows the returned errors
 * on the page. Cancel only tells the container, and nothing is rendered while the panel is hidden.
 */
using System.Text;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp
{
	namespace PageObject
	{
		namespace Admin
		{
			public class SkillNew : PageObjectSimple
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

				public SkillNew (string ID, PageCommon Page, IContainer container) :
					base (ID, Page)
				{
					this.container = container;
				}

				public override void Page_Load ()
				{
					base.Page_Load ();

					name = new TextBox (	ID + "Name",
												this,
												"",
												null);

					create = new Button (	ID + "Create",
												this,
												"Create",
												null,
												"Create",
												Create_Click);
					cancel = new Button (	ID + "Cancel",
												this,
												"Cancel",
												null,
												"Cancel",
												Cancel_Click);

					// Pressing Enter in the name box triggers the Create button.
					name.enterButton = this.create;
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
					PageObject.AppendLine (html, "    <h2>New Skill</h2>");
					PageObject.AppendLine (html, "    Skill Name:<br />");
					PageObject.FormatLine (html, "    {0}<br />",
												name.Html (true));
					// Create posts back to this panel, while Cancel's link uses the container's
					// URL built with showNewItem false.
					PageObject.FormatLine (html, "    {0} {1}",
												create.HtmlPost (true),
												cancel.HtmlPost (container.MakeURL (false),
																	true));

					PageObject.AppendLine (html, "</div>");
					this.html.Text = html.ToString ();
				}

				public void Create_Click ()
				{
					// The name is passed as typed; the returned success flag decides between
					// showing errors and reporting the new item.
					BoolWithErrorsResult addResult = Page.proxy.SkillsAdd (name.Get ());

					if (!addResult.success)
						Page.ShowErrors (addResult.errors);
					else {
						container.ItemAdded (addResult.result);

						// The box is emptied only after a successful add, so a rejected name stays
						// in place for correction.
						name.Set ("");
					}
				}

				public void Cancel_Click ()
				{
					container.CancelNewItem ();
				}

			}
		}
	}
}
