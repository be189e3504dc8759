/*
 * Edits a "chat get next" action step, whose one setting is the name under which the assigned chat
 * interaction's ID is stored. Page_Load creates that text box, Page_Render shows it with a short
 * hint when the panel is visible, and SaveData and LoadData copy its text to and from
 * ActionsActionChatGetNext.
 */
using System.Web.UI.HtmlControls;
using SampleProxy;
using SampleProxy.iService;
using Sample;
using System.Web;
using System.Web.UI;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepChatGetNext : PageObjectDynamic
    {
        public ActionStep container;
        public TextBox resultName;

        public ActionStepChatGetNext(string ID, PageCommon Page, ActionStep container)
            : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();

            // The box ID is the panel ID plus "ResultName", for example "Step4ResultName", so
            // several such steps on one page stay distinct.
            resultName = new TextBox(ID + "ResultName", this, "", "result-name");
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
            System.Text.StringBuilder html = new System.Text.StringBuilder();

            AppendLine(html, "<div class=\"action-step-chatgetnext\">");
            FormatLine(html, "    <h4>Chat Get Next</h4>");
            FormatLine(html, "    Result Name: {0}  (ID of the assigned chat interaction.)<br />", resultName.Html(true));
            AppendLine(html, "</div>");
            WriteHtml(ref html);
        }

        public ActionsActionStep SaveData()
        {
            ActionsActionStep step = new ActionsActionStep();
            // The returned step carries only chatGetNext; LoadData later receives that same inner
            // record.
            step.chatGetNext = new ActionsActionChatGetNext();
            step.chatGetNext.resultName = resultName.Get(); 
            return step;
        }
        public void LoadData(ActionsActionChatGetNext step)
        {
            resultName.Set(step.resultName); 
        }
    }
}
