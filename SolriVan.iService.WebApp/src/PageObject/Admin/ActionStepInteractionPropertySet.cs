/*
 * Edits an action step that sets an interaction property. It offers a dropdown of property
 * definitions from every segment, plus value, date, description and add-to-existing controls.
 * Page_Load creates the controls. Page_LoadComplete fills the dropdown on a visible load while it
 * holds no data, and Page_Render shows only the inputs the selected definition supports. SaveData
 * reads the controls into an ActionsActionInteractionPropertySet and LoadData writes one back.
 * Page_Load must run before LoadData, since LoadData uses the controls it creates.
 */
using System.Text;
using Sample;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepInteractionPropertySet : PageObjectDynamic
    {
        public Dropdown<InteractionPropertyDefinitionsList> properties;
        public CheckBox doAdd;
        public TextBox value;
        public TextBox description;
        public DatePicker valueDate;

        public ActionStepInteractionPropertySet(string ID, PageCommon Page)
            : base(ID, Page) { }

        public override void Page_Load()
        {
            base.Page_Load();

            // Property_Select is passed to the dropdown as its callback. It calls Update only when
            // the new selection matches a loaded definition.
            properties = new Dropdown<InteractionPropertyDefinitionsList>(ID + "Property", this,
                "property-list", "propertyID", "name", PageCommon.clearListInteractionProperties, "PropertyPick", Property_Select, true);
            doAdd = new CheckBox(ID + "DoAdd", this, false, "Add To Existing Values");
            value = new TextBox(ID + "Value", this, "", "value-textbox");
            description = new TextBox(ID + "Description", this, "", "description-textbox");
            valueDate = new DatePicker(ID + "Date", this, null, "value-date");
        }

        public void Page_LoadComplete()
        {
            if (IsVisible())
            {
                // A null Get is treated as "not loaded yet", so the proxy queries run only while
                // the dropdown is empty.
                if (properties.Get() == null)
                {
                    foreach (SegmentsList s in Page.proxy.SegmentsGetAll().KeepNotNull())
                    {
                        InteractionPropertyDefinitionsList[] l = Page.proxy.InteractionPropertyDefinitionsGetAll(s.segmentID).KeepNotNull();

                        // Prefixing the segment name tells apart same-named definitions from
                        // different segments, e.g. "Billing -- Status". Sorting is done per
                        // segment before AddData, so each segment's block is alphabetical while
                        // the blocks keep the order SegmentsGetAll returns.
                        foreach (InteractionPropertyDefinitionsList p in l)
                            p.name = s.name + " -- " + p.name;

                        System.Array.Sort(l, CompareProperty);
                        properties.AddData(l);
                    }

                    // This runs only when something is already selected, such as a propertyID set
                    // by LoadData before the list was filled.
                    if (properties.Selected().KeepNotNull().Length > 0)
                        properties.EnsureExistsAndSelect(properties.Selected(), "Interaction Property ");

                    properties.EnsureSomethingSelected();
                }
            }

            base.Page_LoadComplete();
        }

        public void Page_Render()
        {
            if (!IsVisible())
                return;

            StringBuilder sb = new StringBuilder();
            AppendLine(sb, "<div class=\"action-step-interactionpropertyset\">");
            FormatLine(sb, "    <h4>Set Interaction Property</h4>");
            FormatLine(sb, "    Property: {0}<br />", properties.Html());

            // The flags of this definition decide which of the inputs below are written.
            InteractionPropertyDefinitionsList prop = properties.FindItem(properties.Selected()).KeepNotNull();

            if (prop.allowMultiple)
                FormatLine(sb, "    {0}<br />", doAdd.Html());

            // The text box gets false only for a date definition with a date picked. For example,
            // isDate true with a date set gives !true || !true = false, and any other case gives
            // true.
            FormatLine(sb, "    Value:<br />{0}", value.Html(!prop.isDate || !valueDate.HasValue()));

            if (prop.isDate)
                FormatLine(sb, "    Specific Date:{0}", valueDate.Html());

            AppendLine(sb, "    <br />");

            if (prop.hasDescriptions)
                FormatLine(sb, "    Description:<br />{0}<br />", description.Html());

            AppendLine(sb, "</div>");
            WriteHtml(ref sb);
        }

        private void Property_Select()
        {
            // A selection that matches no loaded definition is ignored, so Update runs only for a
            // real pick.
            if (properties.FindItem(properties.Selected()) == null)
                return;

            Update();
        }

        public int CompareProperty(InteractionPropertyDefinitionsList x, InteractionPropertyDefinitionsList y)
        {
            // Orders by the segment-prefixed name using string.CompareTo, which compares by the
            // current culture.
            return x.name.KeepNotNull().CompareTo(y.name.KeepNotNull());
        }

        // ------------------------------------------------------------------------------

        public ActionsActionStep SaveData()
        {
            ActionsActionStep result = new ActionsActionStep();
            result.interactionPropertySet = new ActionsActionInteractionPropertySet();
            result.interactionPropertySet.propertyID = properties.Selected();
            result.interactionPropertySet.doAdd = doAdd.Get();
            // A date property with a specific date picked saves that date, as "yyyy-MM-dd".
            result.interactionPropertySet.value = properties.FindItem(properties.Selected()).KeepNotNull().isDate && valueDate.HasValue() ? valueDate.Get().Value.ToString("yyyy-MM-dd") : value.Get();
            result.interactionPropertySet.description = description.Get();
            return result;
        }

        public void LoadData(ActionsActionInteractionPropertySet step)
        {
            properties.Select(step.propertyID);
            doAdd.Set(step.doAdd);
            // The raw value stays in the text box even when it also parses as a date.
            value.Set(step.value);
            // A value in the form the date picker saves is shown in the picker again.
            System.DateTime date;
            // A null format provider makes TryParseExact use the current culture.
            valueDate.Set(System.DateTime.TryParseExact(step.value, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out date) ? date : (System.DateTime?)null);
            description.Set(step.description);
        }
    }
}
