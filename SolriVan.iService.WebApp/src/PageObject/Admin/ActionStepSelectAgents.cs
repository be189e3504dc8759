/*
 * Edits a select-agents action step as a checkbox list of all agents, shown by email address and
 * keyed by contactID. Page_Load creates the list. LoadAgentList fills it from the proxy once,
 * either on a visible LoadComplete or from LoadData. SaveData stores the checked contact IDs in
 * agentID, and LoadData checks them again.
 */
using System.Text;
using Sample;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class ActionStepSelectAgents : PageObjectDynamic
    {
        public CheckboxList<AgentsList> agents;

        public ActionStepSelectAgents(string ID, PageCommon Page)
            : base(ID, Page) { }

        public override void Page_Load()
        {
            base.Page_Load();
            // The agents list is created on every Page_Load, so LoadData must come after
            // Page_Load.
            agents = new CheckboxList<AgentsList>(ID + "Agents", this, "agents-list", "contactID", "emailAddress", null, PageCommon.clearListAgents);
        }

        public void Page_LoadComplete()
        {
            if (IsVisible())
                LoadAgentList();

            base.Page_LoadComplete();
        }

        public void Page_Render()
        {
            if (!IsVisible())
                return;

            StringBuilder sb = new StringBuilder();
            AppendLine(sb, "<div class=\"action-step-selectagents\">");
            FormatLine(sb, "    <h4>Select Agents</h4>");
            FormatLine(sb, "    {0}", agents.Html());
            AppendLine(sb, "</div>");
            WriteHtml(ref sb);
        }

        private void LoadAgentList()
        {
            // A null Get is treated as "not loaded yet", so AgentsGetAll is called at most once
            // while data is present.
            if (agents.Get() != null) // only load once
                return;

            agents.SetData(Page.proxy.AgentsGetAll().KeepNotNull());
        }

        // ------------------------------------------------------------------------------

        public ActionsActionStep SaveData()
        {
            ActionsActionStep result = new ActionsActionStep();
            result.selectAgents = new ActionsActionSelectAgents();
            result.selectAgents.agentID = agents.Checked();
            return result;
        }

        public void LoadData(ActionsActionSelectAgents step)
        {
            // Loading first makes the agents exist before Check marks the saved IDs, even if
            // LoadData runs before Page_LoadComplete.
            LoadAgentList();
            agents.Check(step.agentID);
        }
    }
}
