/*
 * Edits a "round robin assignment" step with a department dropdown and a dropdown of agent-setting
 * contact properties. Neither list depends on a segment, and neither has a change handler. When
 * the step is visible, each list is fetched from the proxy only while it is still empty. No
 * selection is forced, so a saved ID can be whatever the dropdown currently reports. SaveData
 * writes the chosen property ID into agentSettingID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Sample;
using SampleProxy.iService;
using MatchList = System.Collections.Generic.List<System.Collections.Generic.Dictionary <string,object>>;

namespace SolriVan.iService.WebApp.PageObject.Admin {
	public class ActionStepRoundRobin : PageObjectDynamic {
		
		public ActionStep			container;

		public Dropdown<DepartmentsList>	department;
		public Dropdown<ContactPropertyDefinitionsList>	contactProperty;


		public ActionStepRoundRobin(string ID,PageCommon Page,ActionStep container) : base(ID,Page)
		{
			this.container = container;
		}

		public override void Page_Load ()
		{
			base.Page_Load();
			department			= new Dropdown<DepartmentsList>				(ID+"Department",this,"department-list","departmentID","name",PageCommon.clearListDepartments);
			contactProperty		= new Dropdown<ContactPropertyDefinitionsList>	(ID+"ContactProperty",this,"contactproperty-list","propertyID","name",PageCommon.clearListContactProperties);
		}

		public void Page_LoadComplete ()
		{
			if (IsVisible()) {
				if (department.Get() == null) {
					department.SetData(Page.proxy.DepartmentsGetAll().KeepNotNull());
				}
				if (contactProperty.Get() == null) {
					// Only contact property definitions returned as agent settings are offered for
					// the availability choice.
					contactProperty.SetData(Page.proxy.ContactPropertyDefinitionsGetAgentSettings().KeepNotNull());
				}
			}
			base.Page_LoadComplete();
		}

		public void Page_Render ()
		{
			if (!IsVisible()) return;
			StringBuilder	sb = new StringBuilder();
			AppendLine   (sb,"<div class=\"action-step-roundrobin\">");
			FormatLine   (sb,"    <h4>Round Robin Assignment</h4>");
			FormatLine	 (sb,"    Department: {0}<br />",department.Html(true));
			FormatLine	 (sb,"    Agent Setting for Availability: {0}",contactProperty.Html(true));
			AppendLine   (sb,"</div>");
			WriteHtml(ref sb);
		}

		public ActionsActionStep SaveData ()
		{
			ActionsActionStep	  step = new ActionsActionStep();
			step.roundRobin		   = new ActionsActionRoundRobin();
			step.roundRobin.departmentID = department.Selected();
			// The contactProperty dropdown feeds the agentSettingID field; LoadData reverses this
			// mapping.
			step.roundRobin.agentSettingID = contactProperty.Selected();
			return(step);
		}

		public void LoadData (ActionsActionRoundRobin step)
		{
			department.Select(step.departmentID);
			contactProperty.Select(step.agentSettingID);
		}

	} // class end

} // namespace end
