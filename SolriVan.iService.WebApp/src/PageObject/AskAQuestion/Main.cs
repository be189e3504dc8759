/*
 * Runs the ask-a-question page: the visitor picks a topic from a dropdown, then fills in an
 * ActionAskAQuestion panel whose property fields come from that topic, and after a successful send
 * sees a thank-you message. Three flags kept in view state drive this. isPicked shows the panel,
 * gotProperties keeps the topic's properties from being fetched again, and sentQuestion switches
 * to the thank-you view. Main is the panel's container and answers its topic, segment and
 * answer-value questions from the dropdown selection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using SampleProxy.iService;
using Sample;
using FM;
using System.Web.UI.WebControls;
using SolriVan.iService.WebApp.PageObject.MyAccount;
using SolriVan.iService.WebApp.PageObject.MessageQueue;
using Shared;

namespace SolriVan.iService.WebApp.PageObject.AskAQuestion
{
    public class Main : PageObjectDynamic, ActionAskAQuestion.IContainer
    {
        [System.Serializable]
		public class ViewState
		{
			public bool sentQuestion;
			public bool isPicked;
			public bool gotProperties;
			public ViewState() {}
		}

		public static readonly string parameterTopicID = "topicID";
		public IContainer container;
		public ActionAskAQuestion panelQuestion;
		private ViewStateVar<ViewState> viewState;
		private ViewState state;

		public Dropdown<TopicsList> topics;

		public Main(string ID, PageCommon Page, IContainer container) : base(ID, Page)
		{
			this.container = container;
		}

        public override void Page_Load()
		{
			base.Page_Load();
			this.viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
			this.state = Pointer.KeepNotNull<ViewState>(this.viewState.Get());
			this.viewState.Set(state);
			this.topics = new Dropdown<TopicsList>
                (
                    ID + "Topics", 
                    this, 
                    "topics", 
                    "topicID", 
                    "name", 
                    PageCommon.clearListTopics, 
                    "SelectTopic", Topic_Select, 
                    true
                );
            this.panelQuestion = new ActionAskAQuestion(ID + "_Question", Page, this);
			// Visitors who are neither logged in nor granted the ask-a-question right get the
			// login panel; DrawPageContent still hides the content from anyone without the right.
			if (!Page.loggedIn.isLoggedIn && !Page.accessRights.Has("Tab.Top.AskAQuestion"))
			{
				Page.panelLogin.ShowLogin();
			}
			this.panelQuestion.Page_Load();
		}

		private bool ShouldShowLogin()
		{
			return (!Page.loggedIn.isLoggedIn) && (!Page.accessRights.Has("Tab.Top.AskAQuestion"));
		}

		private bool DrawPageContent()
		{
			return IsVisible() && Page.accessRights.Has("Tab.Top.AskAQuestion");
		}

		public void Page_LoadComplete()
		{
			if (DrawPageContent() && !state.sentQuestion)
			{
				if (topics.Get() == null)
				{
					// The list is built once per view state: a prompt entry keyed "inst", then
					// every topic from the proxy.
					this.topics.SetData(this.topics.Alloc("inst", "-- Select A Topic --"));
					this.topics.AddData(Pointer.KeepNotNull<TopicsList>(Page.proxy.WebsitesGetAllTopics()));
				}
				// On the first request a topicID query parameter preselects that topic, as if the
				// user had picked it; IDs not in the list are ignored.
				if (!Page.IsPostBack)
				{
					string selTopic = Page.RequestParam(parameterTopicID);
					if (this.topics.FindItem(selTopic) != null)
					{
						this.topics.Select(selTopic);
						Topic_Select();
					}
				}
				if (state.isPicked)
				{
					this.AddPlaceholder();
					this.panelQuestion.Show(true, LastSpot());
					// Properties are fetched for the selected topic once after each pick;
					// Topic_Select clears the flag so a new topic gets its own fields.
					if (!state.gotProperties)
					{
                        this.panelQuestion.GetProperties().ShowProperties(Pointer.KeepNotNull<PropertyGroup>(Page.proxy.AgentEmailGetProperties(this.topics.Selected(), true)));
                        state.gotProperties = true;
					}
				}
			}
			base.Page_LoadComplete();
			panelQuestion.Page_LoadComplete();
		}

		public void Page_Render()
		{
			if (!this.DrawPageContent())
				return;
			StringBuilder html = new StringBuilder();
			AppendLine(html, "<div class=\"main-page ask-a-question\">");
			if (!state.sentQuestion)
			{
				FormatLine(html, "Please pick the topic of your question:<br />{0}", this.topics.Html(true, "parentID"));
				if (state.isPicked)
				{
					AppendLine(html, "    <div class=\"ticket\">");
					WriteHtml(ref html);
					AppendLine(html, "    </div>");
				}
			}
			else
			{
                AppendLine(html ,"Thank you.  Your question has been received. <br />");
                AppendLine(html, "<a href=\"AskAQuestion.aspx\">Ask another question.</a>");
			}
			AppendLine(html, "</div>");
			WriteHtml(ref html);
			this.panelQuestion.Page_Render();
		}

		public void AddOptions(List<string> options, params object[] arguments)
		{
		}

		private void Topic_Select()
		{
			// The prompt entry is dropped once a real topic is chosen.
			this.topics.RemoveItem("inst", "parentID");
			this.state.isPicked = true;
			this.state.gotProperties = false;
			this.Update();
		}

		public string GetTopicID(MessageAction panel)
		{
			return topics.Selected();
		}

		public void ActionDone(MessageAction panel)
		{
			panel.ClearFields();
			this.state.sentQuestion = true;
			this.Update();
		}

		public bool ShowPropertyGroupHeader()
		{
			return false;
		}

		public string GetSegmentID(MessageAction panel)
		{
			return Pointer.KeepNotNull<TopicsList>(this.topics.FindItem(this.topics.Selected())).segmentID;
		}

		public SetProperty[] AssembleAnswerValues(MessageAction panel)
		{
			return panel.GetProperties().AssembleValues();
		}

		public void UserLogin()
		{
			// Login resets all three flags and the selection, so the page starts over at the topic
			// choice.
			state.sentQuestion = false;
			state.isPicked = false;
			state.gotProperties = false;

			topics.Select(null);
			panelQuestion.UserLogin();
		}

		public bool ShowStockResponses()
		{
			return false;
		}

		public interface IContainer
		{
		}
    }
}
