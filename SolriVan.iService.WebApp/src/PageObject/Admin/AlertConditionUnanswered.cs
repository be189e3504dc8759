/*
 * Edits an alert condition that fires on unanswered interactions: an age in minutes and a set of
 * topics. Page_Load creates the controls, the topic list is fetched from the proxy only while none
 * is stored, Page_Render writes HTML only while visible, and LoadData and SaveData move values
 * between the controls and the condition objects.
 */
using SampleProxy.iService;
using System.Text;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
	public class AlertConditionUnanswered : PageObjectDynamic
	{
		public TextBox ageMinutes;
		public CheckboxList<TopicsList> topics;
		public ViewStateVar<string> conditionID;

		public AlertConditionUnanswered(string ID, PageCommon Page) : base(ID, Page)
		{
		}

		public override void Page_Load()
		{
			base.Page_Load();
			conditionID = new ViewStateVar<string>(ID + "ID", "", Page);
			// The default of 1440 minutes equals 24 hours.
			ageMinutes = new TextBox(ID + "Age", this, "1440", "age-minutes-textbox");
			topics = new CheckboxList<TopicsList>(ID + "Topics", this, "topics", "topicID", "name", "parentID", PageCommon.clearListTopics);
		}

		public void Page_LoadComplete()
		{
			if (IsVisible()) {
				LoadTopicList();
			}
			base.Page_LoadComplete();
		}

		private void LoadTopicList()
		{
			// The stored list is reused on later requests. LoadData also calls this so that Check
			// has topics to mark.
			if (topics.DataGet() == null) {
				topics.DataSet(Sample.Pointer.KeepNotNull(Page.proxy.AlertsGetTopics()));
			}
		}

		public void Page_Render()
		{
			if (!IsVisible()) {
				return;
			}
			StringBuilder sb = new StringBuilder();
			AppendLine(sb, "<div class=\"condition-unanswered\">");
			AppendLine(sb, "    Check for unanswered interactions:<br />");
			FormatLine(sb, "    Age (Minutes): {0}<br />", ageMinutes.Html(true));
			FormatLine(sb, "    In Topics:<br />{0}", topics.Html(true));
			AppendLine(sb, "</div>");
			WriteHtml(ref sb);
		}

		internal AlertsCondition SaveData()
		{
			int ageMin = 0;
			// A non-numeric age such as "abc" shows an error and returns null, so callers must
			// treat null as a failed save.
			if (!int.TryParse(ageMinutes.Get(), out ageMin)) {
				Page.ShowErrors("Invalid unanswered interaction age: {0}", ageMinutes.Get());
				return null;
			}
			AlertsCondition condition = new AlertsCondition();
			condition.unanswered = new AlertsConditionUnanswered();
			condition.unanswered.ageMinutes = ageMin;
			condition.unanswered.topicID = topics.Checked();
			return condition;
		}

		internal void LoadData(AlertsConditionUnanswered condition)
		{
			LoadTopicList();
			conditionID.Set(condition.conditionID);
			ageMinutes.Set(condition.ageMinutes.ToString());
			topics.Check(condition.topicID);
		}
	}
}
