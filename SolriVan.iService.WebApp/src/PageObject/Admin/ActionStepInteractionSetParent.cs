/*
 * Edits a "change interaction parent" action step: a dropdown that picks an interaction property,
 * plus a nested Action editor for the action run once a parent is found. Page_Load builds the
 * dropdown and the nested Action, passing this panel as its container. Page_LoadComplete fills the
 * dropdown from each segment's property definitions and reserves the spot where the nested editor
 * appears, and Page_Render writes markup around that spot. The segment and auto-response queries
 * the nested Action can make through its interfaces are forwarded to the owning ActionStep, and
 * SaveData and LoadData map the property ID and nested action to and from
 * ActionsActionInteractionSetParent.
 */
using System;
using System.Web.UI.HtmlControls;
using SampleProxy;
using SampleProxy.iService;
using Sample;
using System.Web;
using System.Web.UI;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepInteractionSetParent : PageObjectDynamic, Action.IActionLimitAutoResponse, Action.IActionLimitSegment
    {
        /// <summary>
        /// Owning step; GetSegmentID and AutoResponseLists forward to it.
        /// </summary>
        ActionStep owner;
        public Dropdown<InteractionPropertyDefinitionsList> properties;
        public Action panelAction;

        public ActionStepInteractionSetParent(string ID, PageCommon Page, ActionStep owner)
            : base(ID, Page)
        {
            this.owner = owner;
        }

        public override void Page_Load()
        {
            base.Page_Load();
            properties = new Dropdown<InteractionPropertyDefinitionsList>(ID + "Property", this, "property-list", "propertyID", "name", PageCommon.clearListInteractionProperties);
            // The nested Action gets this panel as its container, and its Page_Load is run from
            // here right after it is created.
            panelAction = new Action(ID + "_Action", Page, this);
            panelAction.Page_Load();
        }

        public void Page_LoadComplete()
        {
            if (IsVisible())
            {
                // The dropdown is filled only while Get() returns null; otherwise the data it
                // already holds is reused and the proxy is not called.
                if (properties.Get() == null)
                {
                    foreach (SegmentsList segment in Pointer.KeepNotNull(Page.proxy.SegmentsGetAll()))
                    {
                        InteractionPropertyDefinitionsList[] list = Pointer.KeepNotNull(Page.proxy.InteractionPropertyDefinitionsGetAll(segment.segmentID));
                        foreach (InteractionPropertyDefinitionsList item in list)
                        {
                            // Each name is prefixed with its segment so equal property names in
                            // different segments can be told apart, e.g. segment "Sales" with
                            // property "Region" shows as "Sales -- Region".
                            item.name = segment.name + " -- " + item.name;
                        }
                        // Sorting happens per segment before appending, so segments keep the order
                        // SegmentsGetAll returns while properties are ordered by CompareProperty
                        // within each one.
                        System.Array.Sort(list, CompareProperty);
                        properties.AddData(list);
                    }
                    // A property ID that is already selected, such as one restored through
                    // LoadData, goes to EnsureExistsAndSelect with a label prefix;
                    // EnsureSomethingSelected then runs in either case.
                    if (Pointer.KeepNotNull(properties.Selected()).Length > 0)
                    {
                        properties.EnsureExistsAndSelect(properties.Selected(), "Interaction Property ");
                    }
                    properties.EnsureSomethingSelected();
                }

                // This placeholder is the spot the nested Action is shown in; the first WriteHtml
                // in Page_Render flushes the markup that belongs in front of it.
                AddPlaceholder();
                {
                    panelAction.Show(true, LastSpot());
                }
            }
            // This panel completes before the nested Action, so the Show call above has already
            // been made when the Action finishes its own load.
            base.Page_LoadComplete();
            panelAction.Page_LoadComplete();
        }

        public void Page_Render()
        {
            if (!IsVisible())
                return;
            System.Text.StringBuilder html = new System.Text.StringBuilder();

            AppendLine(html, "<div class=\"action-step-interactionsetparent\">");
            FormatLine(html, "    <h4>Change Interaction Parent</h4>");
            FormatLine(html, "    Property: {0}<br />The interaction with the lowest reference number having the same value for the chosen property as the target interaction will become the new parent.  The topic of the target interaction will be set to match the new parent.<br />", properties.Html(true));
            Pointer.KeepNotNull(properties.FindItem(properties.Selected()));
            AppendLine(html, "    <div class=\"change-action\">");
            AppendLine(html, "        Action run when parent is found:");
            // Flushes everything up to the label so it lands before the nested Action's spot; the
            // closing tags go out with the second WriteHtml.
            WriteHtml(ref html);
            AppendLine(html, "    </div>");
            AppendLine(html, "</div>");

            WriteHtml(ref html);

            // The nested Action renders after this panel's markup, into the spot reserved for it
            // in Page_LoadComplete.
            panelAction.Page_Render();
        }
        /// <summary>
        /// Compares the prefixed display names with string.CompareTo, which is culture-sensitive;
        /// for example "Sales -- Age" comes before "Sales -- Region".
        /// </summary>
        public int CompareProperty(InteractionPropertyDefinitionsList x, InteractionPropertyDefinitionsList y)
        {
            return Pointer.KeepNotNull(x.name).CompareTo(Pointer.KeepNotNull(y.name));
        }
        public ActionsActionStep SaveData()
        {
            ActionsActionStep step = new ActionsActionStep();
            step.interactionSetParent = new ActionsActionInteractionSetParent();
            step.interactionSetParent.propertyID = properties.Selected();
            // The nested action is saved through the Action panel and stored as changeAction, next
            // to the selected property ID.
            step.interactionSetParent.changeAction = panelAction.SaveAction();
            return step;
        }
        public void LoadData(ActionsActionInteractionSetParent step)
        {
            properties.Select(step.propertyID);
            panelAction.LoadAction(step.changeAction);
        }



        /// <summary>
        /// Answers the nested Action's segment query by forwarding to the owning step.
        /// </summary>
        public string GetSegmentID()
        {
            return owner.LimitSegmentID();
        }

        /// <summary>
        /// Answers the nested Action's auto-response query by forwarding to the owning step.
        /// </summary>
        public string[] AutoResponseLists()
        {
            return owner.AutoResponseLists(); 
 
        }
    }
}
