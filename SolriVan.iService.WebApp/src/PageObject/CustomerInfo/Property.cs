/*
 * Lets a user view and edit a customer's property groups as nested page objects: a group lays its
 * Property rows out in two columns plus an optional logins block, each Property holds one or more
 * PropertyValue editors, and each editor asks its container which input control to use.
 * SetProperties and SetProperty load service data and rebuild the children. On postback, Page_Load
 * rebuilds the same children from counts kept in view state, so child IDs built from ID plus an
 * index must come out the same on every request. Rendering collects HTML in a StringBuilder,
 * flushes it with WriteHtml at each point where child content sits, and then renders the children.
 * AssembleValues walks the tree back to collect SetProperty entries and logins for the service.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Policy;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Sample;
namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    /// <summary>
    /// One property row: a name cell, its value editors in spot[0], and an add button for
    /// multi-valued properties. It answers the IContainer questions for its editors from the stored
    /// definition.
    /// </summary>
    public class Property : PageObjectComplex, PropertyValue.IContainer
    {
        /// <summary>
        /// Kept across postbacks. numValues sets how many editors Page_Load recreates, and
        /// propertyDefinition is what every IContainer query and CreateValue read.
        /// </summary>
        [Serializable]
        protected class ViewState
        {
            public int numValues = 0;
            public SampleProxy.iService.Property propertyDefinition = null;
        }
        /// <summary>
        /// Editors in creation order; an editor's position in the list is the index in its ID.
        /// </summary>
        public List<PropertyValue> values = new List<PropertyValue>();
        public Button addValue = null;
        private ViewStateVar<ViewState> viewState = null;
        protected ViewState state = null;
        public Property(string ID, PageCommon Page)
            : base(ID, Page, 1)
        {
        }
        /// <summary>
        /// Order matters: state must be restored before CreateValue runs, because CreateValue reads
        /// propertyDefinition to configure each editor.
        /// </summary>
        public override void Page_Load()
        {
            base.Page_Load();
            viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
            state = viewState.Get().KeepNotNull();
            // Set stores the very object that the rest of the class changes, so a state created
            // here on the first request is the one that is saved.
            viewState.Set(state);
            // The button is created on every load, so its Add_Click handler is attached again on
            // each postback.
            addValue = new Button(ID + "Add", this, "+", null, "Add", Add_Click);
            // The editors are recreated with the same IDs as on the last request, so their
            // controls take up their earlier values again.
            for (int i = 0; i < state.numValues; ++i)
            {
                CreateValue();
            }
        }
        public void Page_Render()
        {
            if (!IsVisible())
            {
                return;
            }
            StringBuilder str = new StringBuilder();
            AppendLine(str, "<div class=\"contact-property\">");
            AppendLine(str, "    <table><tr>");
            FormatLine(str, @"        <td class=""property-name"">{0}</td>", HttpUtility.HtmlEncode(state.propertyDefinition.name));
            AppendLine(str, @"        <td class=""property-values"">");
            // This first flush ends at the opening of the values cell; the editors shown in
            // spot[0] fall between it and the next flush.
            WriteHtml(ref str);
            AppendLine(str, "        </td>");
            // The add button appears only when more than one value is allowed and the property is
            // editable, which matches the guard in Add_Click.
            if (AllowMultiple() && !IsReadOnly())
            {
                AppendLine(str, @"        <td class=""property-add-value"">");
                FormatLine(str, @"            {0}", addValue.HtmlAjax(true));
                AppendLine(str, "        </td>");
            }
            AppendLine(str, "    </tr></table>");
            AppendLine(str, "</div>");
            WriteHtml(ref str);
            // Each child editor renders its own fragment after the frame's HTML is written.
            foreach (PropertyValue value in values)
            {
                value.Page_Render();
            }
        }
        /// <summary>
        /// Null fields are replaced with non-null ones first, so the loop below can index
        /// property.value safely.
        /// </summary>
        public void SetProperty(SampleProxy.iService.Property property)
        {
            property.name = property.name.KeepNotNull();
            property.propertyID = property.propertyID.KeepNotNull();
            property.value = property.value.KeepNotNull();
            state.propertyDefinition = property;
            spot[0].Controls.Clear();
            values.Clear();
            // Removes stored view state under the editor ID prefix, because the new editors reuse
            // the IDs _Value0, _Value1 and so on of the ones cleared just above.
            Page.ClearViewState(ID + "_Value");
            // With allowMultiple and 3 values this gives 3; with allowMultiple and 0 values it
            // gives 1 blank editor; for a single-valued property with 3 values it gives 1, and
            // only value[0] is used.
            state.numValues = Math.Max(1, property.allowMultiple ? property.value.Length : 1);
            for (int i = 0; i < state.numValues; ++i)
            {
                PropertyValue value = CreateValue();
                SampleProxy.iService.PropertyValue datum = i < property.value.Length ? property.value[i] : new SampleProxy.iService.PropertyValue();
                value.SetValue(datum);
            }
        }
        /// <summary>
        /// Page_Load must run before Configure, because Page_Load is where the editor's controls
        /// are created.
        /// </summary>
        private PropertyValue CreateValue()
        {
            int index = values.Count;
            PropertyValue value = new PropertyValue(ID + "_Value" + index, Page, this);
            values.Add(value);
            value.Page_Load();
            value.Show(true, spot[0].Controls);
            value.Configure(state.propertyDefinition.valueChoice, state.propertyDefinition.descriptionChoice);
            return value;
        }
        protected void Add_Click()
        {
            SampleProxy.iService.Property def = state.propertyDefinition;
            if (def == null || !def.allowMultiple)
            {
                return;
            }
            PropertyValue value = CreateValue();
            // The count is raised so the next postback's Page_Load recreates this editor too.
            state.numValues++;
            SampleProxy.iService.PropertyValue datum = new SampleProxy.iService.PropertyValue();
            datum.value = "";
            // The first description choice, when there is one, is placed in the description field;
            // with no choices it is empty.
            datum.description = state.propertyDefinition.descriptionChoice != null && state.propertyDefinition.descriptionChoice.Length != 0 ? state.propertyDefinition.descriptionChoice[0] : "";
            value.SetValue(datum);
            Update();
        }
        /// <summary>
        /// This and the four queries below return false while no definition is set.
        /// </summary>
        public bool AllowMultiple()
        {
            if (state.propertyDefinition == null)
            {
                return false;
            }
            return state.propertyDefinition.allowMultiple;
        }
        public bool HasDescriptions()
        {
            if (state.propertyDefinition == null)
            {
                return false;
            }
            return state.propertyDefinition.hasDescriptions;
        }
        public bool IsMultiLine()
        {
            if (state.propertyDefinition == null)
            {
                return false;
            }
            return state.propertyDefinition.isMultiLine;
        }
        public bool IsReadOnly()
        {
            if (state.propertyDefinition == null)
            {
                return false;
            }
            return state.propertyDefinition.isReadOnly;
        }
        public bool IsDate()
        {
            if (state.propertyDefinition == null)
            {
                return false;
            }
            return state.propertyDefinition.isDate;
        }
        /// <summary>
        /// Adds one SetProperty per editable property. It adds nothing when no definition is set or
        /// the property is read-only.
        /// </summary>
        public void AssembleValues(List<SampleProxy.iService.SetProperty> properties)
        {
            if (state.propertyDefinition == null)
            {
                return;
            }
            if (state.propertyDefinition.isReadOnly)
            {
                return;
            }
            List<SampleProxy.iService.PropertyValue> newValues = new List<SampleProxy.iService.PropertyValue>();
            for (int v = 0; v < values.Count; ++v)
            {
                PropertyValue value = values[v];
                string str = value.GetValue().KeepNotNull();
                string desc = value.GetDescription();
                var valueDate = value.GetValueDate();
                // Blank entries are dropped: a date editor with no date picked, or a text value
                // that is empty after null is turned into "".
                if (state.propertyDefinition.isDate && !valueDate.HasValue)
                {
                    continue;
                }
                if (!state.propertyDefinition.isDate && str.Length < 1)
                {
                    continue;
                }
                SampleProxy.iService.PropertyValue newValue = new SampleProxy.iService.PropertyValue();
                // For date properties the picked date is sent, as the value and as the date.
                newValue.value = state.propertyDefinition.isDate ? valueDate.Value.ToString("yyyy-MM-dd") : str.ToString();
                newValue.valueDateUtc = state.propertyDefinition.isDate ? newValue.value : null;
                // The description is sent only when the definition has descriptions; otherwise it
                // is null.
                newValue.description = state.propertyDefinition.hasDescriptions ? desc : null;
                newValues.Add(newValue);
            }
            // This is added even when every value was dropped, so clearing all editors sends an
            // empty value array for this propertyID.
            SampleProxy.iService.SetProperty prop = new SampleProxy.iService.SetProperty();
            prop.propertyID = state.propertyDefinition.propertyID;
            prop.value = newValues.ToArray();
            properties.Add(prop);
        }
    }
    /// <summary>
    /// One titled group of properties. spot[0] and spot[1] are the left and right columns, and
    /// spot[2] holds the logins.
    /// </summary>
    public class PropertyGroup : PageObjectComplex
    {
        [Serializable]
        public class ViewState
        {
            public bool isLastGroup = false;
            public string groupName = null;
            public int numProperties = 0;
            /// <summary>
            /// How many of the first properties go in the left column; the rest go right.
            /// ComputeColumnSplit sets it.
            /// </summary>
            public int numOnLeft = 0;
            public bool haveLogins = false;
        }
        private ViewStateVar<ViewState> viewState = null;
        private ViewState state = null;
        public List<Property> properties = new List<Property>();
        public PropertyLogins logins = null;

        public PropertyGroup(string ID, PageCommon Page)
            : base(ID, Page, 3)
        {
        }
        /// <summary>
        /// Properties are recreated in index order, so CreateProperty places them in the same
        /// columns as before.
        /// </summary>
        public override void Page_Load()
        {
            base.Page_Load();
            viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
            state = viewState.Get().KeepNotNull();
            viewState.Set(state);
            for (int i = 0; i < state.numProperties; ++i)
            {
                CreateProperty();
            }
            if (state.haveLogins)
            {
                CreateLogins();
            }
        }
        public void Page_Render(bool showHeader)
        {
            if (!IsVisible())
            {
                return;
            }
            StringBuilder str = new StringBuilder();
            AppendLine(str, "<div class=\"property-group\">");
            if (showHeader)
            {
                FormatLine(str, @"    <div class=""property-group-name"">{0}</div>", HttpUtility.HtmlEncode(state.groupName));
            }
            AppendLine(str, @"    <table><tr>");
            AppendLine(str, @"        <td class=""property-column property-column-left"">");
            // The three flushes mark where the left column, the right column and the logins spot
            // are inserted.
            WriteHtml(ref str);
            AppendLine(str, @"        </td>");
            AppendLine(str, @"        <td class=""property-column"">");
            WriteHtml(ref str);
            AppendLine(str, @"        </td>");
            AppendLine(str, @"    </tr></table>");
            if (logins != null)
            {
                AppendLine(str, @"    <div class=""property-group-logins"">");
                FormatLine(str, @"    <div class=""property-group-name"">Logins:</div>");
            }
            WriteHtml(ref str);
            if (logins != null)
            {
                AppendLine(str, @"    </div>");
            }
            if (!state.isLastGroup)
            {
                AppendLine(str, "    <hr />");
            }
            AppendLine(str, "</div>");
            WriteHtml(ref str);
            foreach (Property property in properties)
            {
                property.Page_Render();
            }
            if (logins != null)
            {
                logins.Page_Render();
            }
        }
        /// <summary>
        /// Placement depends on numOnLeft, so ComputeColumnSplit must run before the first call on
        /// a fresh load.
        /// </summary>
        private Property CreateProperty()
        {
            int index = properties.Count;
            Property property = AllocProperty(index);
            PlaceHolder placeholder = (index < state.numOnLeft) ? spot[0] : spot[1];
            property.Page_Load();
            properties.Add(property);
            property.Show(true, placeholder.Controls);
            return property;
        }
        private void CreateLogins()
        {
            logins = new PropertyLogins(ID + "Logins", Page);
            logins.Page_Load();
            state.haveLogins = true;
            logins.Show(true, spot[2].Controls);
        }
        /// <summary>
        /// Virtual, so a subclass can supply a Property subtype. The ID pattern must stay stable
        /// across requests.
        /// </summary>
        protected virtual Property AllocProperty(int index)
        {
            return new Property(ID + "_Property" + index, Page);
        }
        /// <summary>
        /// The logins list is created only if this group has logins; otherwise the caller's
        /// reference is left as it was.
        /// </summary>
        public void AssembleValues(List<SampleProxy.iService.SetProperty> properties, ref List<SampleProxy.iService.PropertyLogin> logins)
        {
            foreach (Property property in this.properties)
            {
                property.AssembleValues(properties);
            }
            if (this.logins != null)
            {
                logins = logins.KeepNotNull();
                this.logins.AssembleValues(logins);
            }
        }
        public void IsLastGroup(bool isLastGroup)
        {
            state.isLastGroup = isLastGroup;
        }
        /// <summary>
        /// All three spots and the child lists are emptied before rebuilding, so no editor from an
        /// earlier group remains.
        /// </summary>
        public void SetProperties(SampleProxy.iService.PropertyGroup properties)
        {
            properties.name = properties.name.KeepNotNull();
            properties.property = properties.property.KeepNotNull();
            properties.login = properties.login.KeepNotNull();
            state.groupName = properties.name;
            spot[0].Controls.Clear();
            spot[1].Controls.Clear();
            spot[2].Controls.Clear();
            this.properties.Clear();
            logins = null;
            state.numProperties = properties.property.Length;
            state.haveLogins = properties.login.Length > 0;
            if (state.numProperties > 0)
            {
                // Runs before any CreateProperty call, because CreateProperty reads numOnLeft to
                // choose a column.
                ComputeColumnSplit(properties.property);
                foreach (SampleProxy.iService.Property property in properties.property)
                {
                    Property p = CreateProperty();
                    p.SetProperty(property);
                }
            }
            if (state.haveLogins)
            {
                CreateLogins();
                logins.SetProperty(properties.login);
            }
        }
        /// <summary>
        /// Each property weighs 3 if multi-line or 1 otherwise, times its value count with a
        /// minimum of one. numOnLeft grows while the left/right imbalance does not get worse. For
        /// weights 3,1,1,1 the total is 6: after the first property the imbalance is 0, then 2, so
        /// one property goes left. Ties go left: for 1,2,1 the imbalance is 2 at both one and two
        /// properties, so two go left.
        /// </summary>
        private void ComputeColumnSplit(SampleProxy.iService.Property[] properties)
        {
            int numTotal = 0;
            foreach(var property in properties)
            {
                // Null values are replaced with an empty array in the caller's data, so the two
                // passes and SetProperty see the same lengths.
                property.value = property.value.KeepNotNull();
                numTotal += (property.isMultiLine ? 3 : 1) * Math.Max(property.value.Length, 1);
            }
            int numRunning = 0;
            int score = numTotal;
            state.numOnLeft = 0;
            foreach (var property in properties)
            {
                numRunning += (property.isMultiLine ? 3 : 1) * Math.Max(property.value.Length, 1);
                int newScore = Math.Abs(numRunning - (numTotal - numRunning));
                if (newScore <= score)
                {
                    score = newScore;
                    state.numOnLeft += 1;
                }
            }
        }
    }
    /// <summary>
    /// One editable value. All six controls are created, but only the one that suits the
    /// container's settings is rendered and read back.
    /// </summary>
    public class PropertyValue : PageObjectSimple
    {
        public interface IContainer
        {
            bool AllowMultiple();
            bool HasDescriptions();
            bool IsMultiLine();
            bool IsReadOnly();
            bool IsDate();
        }
        public IContainer container;
        public Dropdown<string> descriptionChoice;
        public TextBox description;
        public Dropdown<string> valueChoice;
        public TextBox value;
        public TextArea valueMultiline;
        public DatePicker valueDate;
        public PropertyValue(string ID, PageCommon Page, IContainer container)
            : base(ID, Page)
        {
            this.container = container;
        }
        /// <summary>
        /// All controls are built on every load, whatever the property's type, so each of them can
        /// post back its value.
        /// </summary>
        public override void Page_Load()
        {
            base.Page_Load();
            descriptionChoice = new Dropdown<string>(ID + "DescChoice", this, "property-description");
            description = new TextBox(ID + "Desc", this, "", "property-description");
            valueChoice = new Dropdown<string>(ID + "ValueChoice", this, "property-value");
            value = new TextBox(ID + "Value", this, "", "property-value");
            valueMultiline = new TextArea(ID + "ValueMultiline", this, "", "property-value");
            valueDate = new DatePicker(ID + "ValueDate", this, null, "value-date");
        }
        public void Page_Render()
        {
            if (!IsVisible())
            {
                return;
            }
            StringBuilder str = new StringBuilder();
            // A description cell is shown only when the container allows multiple values and has
            // descriptions.
            bool forMultiple = container.AllowMultiple() && container.HasDescriptions();
            bool isEnabled = !container.IsReadOnly();
            AppendLine(str, "<div class=\"property-value\">");
            AppendLine(str, "    <table><tr>");
            if (forMultiple)
            {
                // The dropdown is used when it has data and the property is editable; otherwise
                // the plain text box is shown.
                FormatLine(str, @"        <td class=""property-value-desc"">{0}</td>", descriptionChoice.Get() != null && !container.IsReadOnly() ? descriptionChoice.Html(isEnabled) : description.Html(isEnabled));
            }
            string tdCssClass = @" class=""property-value-value"
                + (forMultiple ? "" : " property-value-value-no-description") + @"""";
            FormatLine(str, @"        <td{0}>", tdCssClass);
            // Control priority: date picker, then the value dropdown if it has data, then the
            // multi-line area, then the single-line box. GetValue must follow the same order.
            if (container.IsDate())
            {
                FormatLine(str, @"{0}", valueDate.Html(isEnabled));
            }
            else if (valueChoice.Get() != null)
            {
                FormatLine(str, @"{0}", valueChoice.Html(isEnabled));
            }
            else if (container.IsMultiLine())
            {
                FormatLine(str, @"{0}", valueMultiline.Html(isEnabled));
            }
            else
            {
                FormatLine(str, @"{0}", value.Html(isEnabled));
            }
            AppendLine(str, "</td>");
            AppendLine(str, "    </tr></table>");
            AppendLine(str, "</div>");
            html.Text = str.ToString();
        }
        /// <summary>
        /// A blank entry is added to the value choices so "no value" can be picked. The current
        /// selection is added back when it is missing, so a choice from an earlier request stays in
        /// the list.
        /// </summary>
        public void Configure(string[] valueChoices, string[] descriptionChoices)
        {
            if (valueChoices != null && valueChoices.Length != 0)
            {
                valueChoices = valueChoices.AddIfNotPresent("");
                if (valueChoice.Selected().KeepNotNull().Length > 0)
                {
                    valueChoices = valueChoices.AddIfNotPresent(valueChoice.Selected());
                }
            }
            if (descriptionChoices != null && descriptionChoices.Length != 0)
            {
                if (descriptionChoice.Selected().KeepNotNull().Length > 0)
                {
                    descriptionChoices = descriptionChoices.AddIfNotPresent(descriptionChoice.Selected());
                }
            }
            valueChoice.SetData(valueChoices);
            descriptionChoice.SetData(descriptionChoices);
        }
        /// <summary>
        /// Every control gets the value, so whichever one is rendered shows it.
        /// </summary>
        public void SetValue(SampleProxy.iService.PropertyValue value)
        {
            this.value.Set(value.value);
            valueMultiline.Set(value.value);
            valueDate.Set(CompareID.ToUtcDate(value.valueDateUtc));
            if (valueChoice.Get() != null)
            {
                valueChoice.EnsureExistsAndSelect(value.value.KeepNotNull(), "*invalid* ");
            }
            description.Set(value.description);
            string[] descriptions = descriptionChoice.Get();
            if (descriptions != null && value.description.KeepNotNull().Length > 0)
            {
                descriptionChoice.EnsureExistsAndSelect(value.description.KeepNotNull(), "*invalid* ");
            }
            else if (descriptions != null && descriptions.Length > 0)
            {
                descriptionChoice.Select(descriptions[0]);
            }
        }
        /// <summary>
        /// The date picker is not read here; date values come from GetValueDate.
        /// </summary>
        public string GetValue()
        {
            return valueChoice.Get() != null ? valueChoice.Selected() : (!container.IsMultiLine() ? value.Get() : valueMultiline.Get());
        }
        public DateTime? GetValueDate()
        {
            return (container.IsDate() && valueDate.HasValue()) ? valueDate.Get() : new DateTime?();
        }
        public string GetDescription()
        {
            // Returns null when the container does not allow multiple values, even if the property
            // has descriptions.
            return container.AllowMultiple() ? (descriptionChoice.Get() != null ? descriptionChoice.Selected() : description.Get()) : null;
        }
    }
}
