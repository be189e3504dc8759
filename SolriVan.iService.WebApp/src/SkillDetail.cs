/*
 * Edits one existing skill's name, its interaction property (picked from a dropdown) and that
 * property's value, for whichever item the container reports as selected. Page_Load only builds
 * the controls. Page_LoadComplete fills the dropdown once and loads the skill's details, but only
 * while the panel is visible and a view-state flag says the details are not loaded yet. Save_Click
 * sends the form fields to the proxy's modify call. On success it notifies the container and
 * clears the flag, so the next load-complete refetches the saved values.
 */
using System.Text;
using Sample;
using SampleProxy.iService;
using SolriVan.iService.WebApp;

namespace SolriVan.iService.WebApp
{
	namespace PageObject
	{
		namespace Admin
		{
			public class SkillDetail : PageObjectSimple
			{
				/// <summary>
				/// Implemented by the owning panel, which supplies the ID of the skill being edited
				/// and is notified after a successful save.
				/// </summary>
				public interface IContainer
				{
					string SelectedItemID();
					string SelectedSkillName();
					void ItemModified();
				}

				public IContainer container;
				public TextBox name;
				public Dropdown<InteractionPropertyDefinitionsList> property;
				public TextBox value;
				public Button save;
				/// <summary>
				/// Kept in view state so the fields are filled from the server once per selection
				/// rather than on every postback.
				/// </summary>
				public ViewStateVar<bool> gotDetails;

				public SkillDetail (string ID, PageCommon Page, IContainer container) :
					base (ID, Page)
				{
					this.container = container;
				}

				public override void Page_Load ()
				{
					base.Page_Load ();

					gotDetails = new ViewStateVar<bool> (	ID + "GotDetails",
																false,
																Page);
					name = new TextBox (	ID + "Name",
												this,
												"",
												null);
					value = new TextBox (	ID + "Value",
												this,
												"",
												null);
					property = new Dropdown<InteractionPropertyDefinitionsList> (	ID + "Property",
																							this,
																							null,
																							"propertyID",
																							"name",
																							PageCommon.clearListInteractionProperties);

					save = new Button (	ID + "Save",
												this,
												"Save",
												null,
												"Save",
												Save_Click);
				}

				public void Page_LoadComplete ()
				{
					if (IsVisible ()) {
						// A null dropdown value means its data is not loaded yet. A blank-ID "--
						// None --" entry goes in first, so a skill can have no property, and the
						// proxy's property list is appended after it.
						if (property.Get () == null) {
							property.SetData (	property.Alloc ("", "-- None --"));

							property.AddData (Page.proxy.SkillsGetProperties (true).KeepNotNull ());
						}
						// Details are loaded only after the dropdown has data, because GetDetails
						// selects the skill's property in it.
						if (!gotDetails.Get ())
							GetDetails ();
					}
				}

				public void Page_Render ()
				{
					if (!IsVisible ())
						return;

					StringBuilder html = new StringBuilder ();

					PageObject.AppendLine (html, "<div class=\"property-block\">");
					PageObject.FormatLine (html, "    Skill Name: {0}<br />",
												name.Html (true));
					PageObject.FormatLine (html, "    Interaction Property: {0}<br />",
												property.Html (true));
					PageObject.FormatLine (html, "    Property Value: {0}<br />",
												value.Html (true));
					PageObject.AppendLine (html, "    <div class=\"save-button\">");
					PageObject.FormatLine (html, "        {0}",
												save.HtmlPost (true));
					PageObject.AppendLine (html, "    </div>");

					PageObject.AppendLine (html, "</div>");

					this.html.Text = html.ToString ();
				}

				public void Save_Click ()
				{
					// The result object is built from the form rather than fetched, so the modify
					// call gets exactly the three values the user sees.
					SkillsGetByIDResult item = new SkillsGetByIDResult ();

					item.name = name.Get ();
					item.propertyID = property.Selected ();
					item.propertyValue = value.Get ();

					BoolWithErrorsResult modifyResult = Page.proxy.SkillsModify (	container.SelectedItemID (),
																						item);
					if (!modifyResult.success)
						Page.ShowErrors (modifyResult.errors);
					else {
						container.ItemModified ();

						// Clearing the flag makes the next visible Page_LoadComplete reload the
						// stored values through GetDetails.
						gotDetails.Set (false);
					}
				}

				public void GetDetails ()
				{
					SkillsGetByIDResult item =	Page.proxy.SkillsGetByID (container.SelectedItemID ());

					item.name = item.name.KeepNotNull ();
					item.propertyID = item.propertyID.KeepNotNull ();
					item.propertyValue = item.propertyValue.KeepNotNull ();

					name.Set (item.name);
					property.EnsureExistsAndSelect (item.propertyID,
																"Interaction Property ");
					value.Set (item.propertyValue);

					gotDetails.Set (true);
				}

				/// <summary>
				/// Clearing the flag is enough: the next visible Page_LoadComplete calls GetDetails
				/// with whatever ID the container then reports.
				/// </summary>
				public void SelectedItemChanged ()
				{
					gotDetails.Set (false);
				}

			}
		}
	}
}
