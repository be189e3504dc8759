/*
 * Shows an Assign To Agent dropdown whose agents come from the container's selected topic,
 * defaulting to the logged-in agent when that agent is in the list.
 */
using System.Text;
using System.Web;
using SampleProxy.iService;
using Sample;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Data;
using SolriVan.iService.WebApp.PageObject.MyAccount;
using SolriVan.iService.WebApp.PageObject.MessageQueue;
using SolriVan;

namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    public class TicketAssign : PageObjectSimple
    {
        public IContainer container;
        public Dropdown<AgentsList> assignToAgent;

        public TicketAssign(string ID, PageCommon Page, IContainer container) : base (ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();
            assignToAgent = new Dropdown<AgentsList>(ID + "AssignToAgent", this, "assign-dropdown", "contactID", "emailAddress", PageCommon.clearListAgents);
        }


        public void Page_LoadComplete()
        {
            if (IsVisible() && assignToAgent.Get() == null)
            {
                // Filled only while empty: a "-- None --" entry with an empty ID, then the topic's
                // agents; Select("") below falls back to that entry.
                assignToAgent.SetData(assignToAgent.Alloc("", "-- None --"));
                assignToAgent.AddData(Pointer.KeepNotNull<AgentsList>(Page.proxy.MessageQueueSuperviseGetAgents(container.GetSelectedTopic())));
                if (assignToAgent.FindItem(Page.loggedIn.contactID) != null)
                {
                    assignToAgent.Select(Page.loggedIn.contactID);
                }
                else
                {
                    assignToAgent.Select("");
                }
            }
        }

        public void Page_Render()
        {
            if (!IsVisible())
                return;
            StringBuilder html = new StringBuilder();
            FormatLine(html, "            <div class=\"action-assign\">Assign To Agent:<br />{0}</div>", assignToAgent.Html(true));
            this.html.Text = html.ToString();
        }

        internal void Reset()
        {
            // Clearing data and selection makes the next Page_LoadComplete fetch the agents again,
            // e.g. after the selected topic changes.
            assignToAgent.SetData(null);
            assignToAgent.Select(null);
        }

        public interface IContainer
        {
            string GetSelectedTopic();
        }
    }
}
