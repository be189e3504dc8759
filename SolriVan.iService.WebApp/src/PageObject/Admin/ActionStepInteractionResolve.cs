/*
 * Shows a fixed admin panel for a resolve-interaction action step and saves it as an empty
 * interactionResolve entry. Page_Render writes its HTML only when IsVisible returns true. The step
 * has no settings, so LoadData has nothing to restore and SaveData sets only the
 * interactionResolve member of a new ActionsActionStep.
 */
using System.Text;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepInteractionResolve : PageObjectDynamic
    {
        public ActionStepInteractionResolve(string ID, PageCommon Page)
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
            AppendLine(sb, "<div class=\"action-step-interactionresolve\">");
            FormatLine(sb, "    <h4>Resolve Interaction</h4>");
            FormatLine(sb, "    Interaction will be set to Resolved status.");
            AppendLine(sb, "</div>");
            WriteHtml(ref sb);
        }

        // ------------------------------------------------------------------------------

        public ActionsActionStep SaveData()
        {
            ActionsActionStep result = new ActionsActionStep();
            // Only interactionResolve is assigned, so no other member of the saved step is set by
            // this code.
            result.interactionResolve = new ActionsActionInteractionResolve();
            return result;
        }

        public void LoadData(ActionsActionInteractionResolve step)
        {
        }
    }
}
