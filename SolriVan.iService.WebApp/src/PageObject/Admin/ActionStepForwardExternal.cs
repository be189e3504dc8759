/*
 * Shows a fixed admin panel for a forward-to-external action step and turns it into an empty
 * forward-external entry on save. Page_Render writes its HTML only when IsVisible returns true.
 * SaveData sets just the forwardExternal member of a new ActionsActionStep, and that member
 * carries no settings.
 */
using System.Text;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepForwardExternal : PageObjectDynamic
    {
        public ActionStepForwardExternal(string ID, PageCommon Page)
            : base(ID, Page) { }

        public override void Page_Load()
        {
            base.Page_Load();
        }

        public void Page_LoadComplete()
        {
            IsVisible();

            base.Page_LoadComplete();
        }

        public void Page_Render()
        {
            if (!IsVisible())
                return;

            StringBuilder sb = new StringBuilder();
            AppendLine(sb, "<div class=\"action-step-forwardexternal\">");
            FormatLine(sb, "    <h4>Forward To External</h4>");
            FormatLine(sb, "    Interaction will be answerable with f/forward-external by external agents.");
            AppendLine(sb, "</div>");
            WriteHtml(ref sb);
        }

        // ------------------------------------------------------------------------------

        public ActionsActionStep SaveData()
        {
            ActionsActionStep result = new ActionsActionStep();
            // Only forwardExternal is assigned here, so no other member of the saved step is set
            // by this code.
            result.forwardExternal = new ActionsActionForwardExternal();
            return result;
        }

        /// <summary>
        /// There is nothing to restore, because SaveData stores no values for this kind of step.
        /// </summary>
        public void LoadData(ActionsActionForwardExternal step)
        {

        }
    }
}
