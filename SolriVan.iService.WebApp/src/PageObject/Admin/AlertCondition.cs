/*
 * Edits a single alert condition inside the alert editor: the user first picks a condition type,
 * then edits that type's own panel. The chosen type and a numeric ID given by the parent are kept
 * in view state, and Page_Load rebuilds the type-specific panel from the stored type on every
 * request. Page_LoadComplete adds a placeholder for that panel only once a type is chosen, and
 * Page_Render writes the type picker or the placeholder to match. SaveData and LoadData pass
 * condition data between the proxy objects and the type panel, and Delete_Click asks the parent to
 * remove this condition.
 */
using FM;
using System.Text;

namespace SolriVan.iService.WebApp.PageObject.Admin {
    public class AlertCondition : PageObjectDynamic {
        /// <summary>
        /// none means no type has been picked yet, so the picker is shown instead of a type panel.
        /// </summary>
        public enum Type { none, unanswered };
        /// <summary>
        /// Display names for the selectable types, used both to fill the picker and to map a picked
        /// name back to a Type.
        /// </summary>
        public static Sample.Hashtable<Type, string> typeNames = new Sample.Hashtable<Type, string>(
          Type.unanswered, "Unanswered");

        public IContainer container;

        public Button reorderUp;
        public Button reorderDown;
        public Button delete;
        public Dropdown<string> typePicker;
        public Button selectType;
        public ViewStateVar<Type> type;
        /// <summary>
        /// Number assigned by the parent, used to rebuild this panel under the same control ID and
        /// to remove its entry when the condition is deleted.
        /// </summary>
        public ViewStateVar<int> integerID;

        public AlertConditionUnanswered panelUnanswered;

        public AlertCondition(string ID, PageCommon Page, IContainer container) : base(ID, Page) {
            this.container = container;
        }

        override public void Page_Load() {
            base.Page_Load();
            type = new ViewStateVar<Type>(ID + "Type", AlertCondition.Type.none, Page);
            integerID = new ViewStateVar<int>(ID + "IntegerID", 0, Page);
            reorderUp = new Button(ID + "Up", this, "Up", "reorder-up-button", "Up",
              new EventFunc(Up_Click));
            reorderDown = new Button(ID + "Down", this, "Down", "reorder-down-button", "Down",
              new EventFunc(Down_Click));
            delete = new Button(ID + "Delete", this, "Delete", "delete-button", "Delete",
              new EventFunc(Delete_Click));
            typePicker = new Dropdown<string>(ID + "TypePick", this, "type");
            selectType = new Button(ID + "Select", this, "Select Type", "select-button", "Select",
              new EventFunc(Select_Click));
            // Recreates the type panel from the stored type so that a condition chosen on an
            // earlier request still exists on this one.
            CreatePanel();
        }

        public void Page_LoadComplete() {
            if (IsVisible()) {
                // Fills the picker only while it has no data and then makes sure some entry is
                // selected.
                if (typePicker.Get() == null) {
                    typePicker.SetData(typeNames.SortedItems(), new string[] { });
                    typePicker.EnsureSomethingSelected();
                }
                // Reserves a spot for the type panel only after a type has been chosen;
                // Page_Render writes a matching WriteHtml in the same case.
                if (type.Get() != Type.none) {
                    AddPlaceholder();
                    if (panelUnanswered != null) {
                        panelUnanswered.Show(true, LastSpot());
                    }
                }
            }
            base.Page_LoadComplete();
            if (panelUnanswered != null) {
                panelUnanswered.Page_LoadComplete();
            }
        }

        public void Page_Render() {
            if (!IsVisible()) { return; }
            StringBuilder stb = new StringBuilder();
            AppendLine(stb, "<div class=\"condition\">");
            AppendLine(stb, "    <table class=\"condition\"><tr class=\"condition\">" +
              "<td class=\"condition-left\">");
            if (type.Get() == Type.none) {
                FormatLine(stb, "    Pick Type: {0} {1}",
                  typePicker.Html(true), selectType.HtmlAjax(true));
            } else {
                WriteHtml(ref stb);
            }
            AppendLine(stb, "    </td><td class=\"condition-right\">");
            FormatLine(stb, "        {0}{1}{2}", reorderUp.HtmlAjax(false),
              reorderDown.HtmlAjax(false), delete.HtmlAjax(true));
            AppendLine(stb, "    </td></tr></table>");
            AppendLine(stb, "</div>");
            WriteHtml(ref stb);
            if (panelUnanswered != null) {
                panelUnanswered.Page_Render();
            }
        }

        public void Up_Click() { }

        public void Down_Click() { }

        public void Select_Click() {
            // A condition's type can be chosen only once; later clicks are ignored.
            if (type.Get() != Type.none) { return; }
            type.Set(SelectedType());
            CreatePanel();
            Update();
        }

        private Type SelectedType() {
            foreach (System.Collections.Generic.KeyValuePair<Type, string> kvp in typeNames) {
                // Looks up the Type whose display name equals the picked entry and returns none
                // when nothing matches.
                if (Compare.Comp(kvp.Value, typePicker.Selected())) {
                    return kvp.Key;
                }
            }
            return Type.none;
        }

        public void Delete_Click() {
            container.Delete(this);
        }

        private void CreatePanel() {
            Type newType = type.Get();
            if (newType == Type.unanswered) {
                panelUnanswered = new AlertConditionUnanswered(ID + "_Unanswered", Page);
                panelUnanswered.Page_Load();
            }
        }

        /// <summary>
        /// Returns null while no type panel exists, and the parent leaves such conditions out of
        /// the saved alert.
        /// </summary>
        internal SampleProxy.iService.AlertsCondition SaveData() {
            if (panelUnanswered != null) {
                return panelUnanswered.SaveData();
            }
            return null;
        }

        internal void LoadData(SampleProxy.iService.AlertsCondition condition) {
            // Only the unanswered kind of condition is loaded; a condition without it leaves this
            // panel at type none.
            if (condition.unanswered != null) {
                type.Set(Type.unanswered);
                CreatePanel();
                panelUnanswered.LoadData(condition.unanswered);
            }
        }

        public interface IContainer {
            void Delete(AlertCondition condition);
        }
    }
}
