/*
 * Shows a paged, sortable table of knowledge-base answers in a tabbed panel, where a row can
 * expand into the full article with rating stars, subscribe links and, for users with the modify
 * right, edit, delete and subscriber-list controls. The answer list and the sort order live in a
 * serializable view-state object: Page_Load restores it and rebuilds the nested panels,
 * Page_LoadComplete fetches the current page from the container and each expanded article's
 * details from the proxy, and Page_Render writes the HTML. Ajax events reach InvokeCallback as a
 * prefix plus an interaction ID, change an answer's mode or call the proxy, and then request a
 * redraw. Setting state.data to null is how sorting, paging and Clear force a fresh fetch at the
 * next load completion. The class is also the container for the nested edit, options and
 * subscriber panels, and maps each panel back to its answer through three lookup tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Web;
using SampleProxy.iService;
using Sample;
using SolriVan.Shared;
using SolriVan.iService.WebApp.PageObject.MessageQueue;
using SolriVan.iService.WebApp.PageObject.CustomerInfo;

namespace SolriVan.iService.WebApp.PageObject.FindAnswers
{
	public class AnswerList : PageObjectDynamic, AnswerEdit.IContainer, MessageAction.IContainer, ActionOptions.IContainer, SearchContactResults.IContainer
	{
		/// <summary>
		/// Supplies the answer rows and the URLs for AnswerList, and is told when the selected
		/// article should be dropped or when an action changed the list.
		/// </summary>
		public interface IContainer
		{
			int TotalPageCount();
			string DisplayArticleID();
			void DisplayNone();
			string MakeURL(List<Object> arguments);
			string MakeURL(string articleID);
			/// <summary>
			/// pageNumber is zero-based and passed by ref, so the implementation may change it.
			/// GetArticlesNow copies any change back into the one-based page links.
			/// </summary>
			MessageSearchResultList[] GetAnswers(ref int pageNumber, ThreadSortColumn[] sortOrder, bool useCached);
			void ActionDone();
		}

		/// <summary>
		/// The whole per-panel state that survives between requests. Setting data to null marks the
		/// list as stale.
		/// </summary>
		[Serializable]
		public class ViewState
		{
			/// <summary>
			/// Null until the first fetch. It is set back to null whenever the page, the sort or
			/// Clear means the rows must be fetched again.
			/// </summary>
			public Data data;
			/// <summary>
			/// Null until GetArticlesNow applies the default date sort. It holds the sort columns
			/// in priority order and drives both the fetch and the header labels.
			/// </summary>
			public ThreadSortColumn[] sortOrder;
		}

		public enum Tab { list };
		/// <summary>
		/// Keyed by ID + "State", so several lists on one page keep separate state.
		/// </summary>
		ViewStateVar<ViewState> viewState;
		ViewState state;

		IContainer container;
		public ButtonTab<Tab>	tabList;
		public PageLinks		resultsPageLinks;

		public Button headerSubject;
		public Button headerRating;
		public Button headerDate;
		public Button headerCount;
		public Button headerTopic;

		/// <summary>
		/// Header suffixes such as "- ASC" or "- DESC 2", keyed by sort column. Page_LoadComplete
		/// fills it and Page_Render reads both the forward and reverse key of each column.
		/// </summary>
		public Hashtable<ThreadSortColumn, string> sortLabels = new Hashtable<ThreadSortColumn, string>();

		public AnswerList(string ID, PageCommon Page, IContainer container) : base(ID, Page)
		{
			this.container = container;
		}

		public override void Page_Load()
		{
			base.Page_Load();
			// The state is read before any control is built, because the nested panels rebuilt at
			// the end of this method depend on it.
			viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
			// Storing the same non-null object back means later changes to state are made on the
			// object the view-state variable holds.
			state = Pointer.KeepNotNull(viewState.Get());
			viewState.Set(state);

            resultsPageLinks = new PageLinks(ID + "PageLinks", this, "page", null, "Page_", this.Page_Click);

			tabList = new ButtonTab<Tab>(ID + "TabList", this, "Answers", null, Tab.list);

			// Each header button calls a Sort_ handler, and the handler changes the sort order and
			// clears the data.
			headerSubject = new Button(ID + "SortSubject", this, "Subject", "subject", "SortSubject", this.Sort_Subject);
			headerRating = new Button(ID + "SortRating", this, "Rating", "rating", "SortRatng", this.Sort_Rating);
			headerDate = new Button(ID + "SortDate", this, "Date", "date", "SortDate", this.Sort_Date);
			headerCount = new Button(ID + "SortCount", this, "Viewed", "count", "SortCount", this.Sort_Count);
			headerTopic = new Button(ID + "SortTopic", this, "Topic", "topic", "SortTopic", this.Sort_Topic);

			// The answers came from view state, but their nested panels did not, so the answers
			// rebuild them here for the modes they were left in.
			if (state.data != null)
			{
				state.data.Page_Load(this);
			}
		}

		/// <summary>
		/// Fills state.data only when it is null, so calling this more than once in a request does
		/// not fetch twice.
		/// </summary>
		public void GetArticlesNow()
		{
			// The first fetch with no sort chosen asks ColumnSort for a date-based order.
			// ChangeSort also clears data and requests a redraw, and the null check below then
			// refetches.
			if (state.sortOrder == null)
			{
				ChangeSort(ThreadSortColumn.DATE_REVERSE, ThreadSortColumn.DATE);
			}

			if (state.data == null)
			{
				// The page links count from 1 and the container from 0. For example, link page 3
				// is sent as 2, and if the container moves it to 1 the link is set to 2.
				int pageNumber = resultsPageLinks.pageNumber.Get() - 1;
				MessageSearchResultList[] results = Pointer.KeepNotNull(container.GetAnswers(ref pageNumber, state.sortOrder, useCached));
				if (pageNumber != resultsPageLinks.pageNumber.Get() - 1)
				{
					resultsPageLinks.pageNumber.Set(pageNumber + 1);
				}

				state.data = new Data();
				List<Data.Answer> answers = new List<Data.Answer>();
				foreach (MessageSearchResultList result in Pointer.KeepNotNull(results))
				{
					Data.Answer answer = new Data.Answer(result);
					answers.Add(answer);
					answer.Page_Load(this);
					// The row whose ID matches the container's selected article starts expanded,
					// so its details are fetched in Page_LoadComplete.
					if (Compare.Comp(result.interactionID, container.DisplayArticleID()))
					{
						answer.showDetails = true;
					}
				}
				state.data.answers = answers.ToArray();
			}
		}

		/// <summary>
		/// Runs all data work before rendering: fetch the list, add the selected article if it is
		/// not on this page, fetch details for expanded rows, then build the sort labels.
		/// </summary>
		public void Page_LoadComplete()
		{
			if (IsVisible())
			{
				if (state.data == null)
				{
					GetArticlesNow();
				}

				// When the selected article is not among the current rows, a placeholder answer
				// holding only its ID is made the display entry. Its details are fetched next, and
				// it is dropped again if the fetch returns an empty ID.
				if (state.data != null && state.data.display == null && container.DisplayArticleID() != null && !HaveArticle(container.DisplayArticleID()))
				{
					MessageSearchResultList msg = new MessageSearchResultList();
					msg.interactionID = container.DisplayArticleID();
					state.data.display = new Data.Answer(msg);
					state.data.display.showDetails = true;
				}

				if (state.data != null)
				{
					state.data.Page_LoadComplete(this);
				}

				// Builds one label per sort column. Forward columns count as ascending and any
				// other column as descending. For example, the order [DATE_REVERSE, SUBJECT] gives
				// "- DESC 1" for DATE_REVERSE and "- ASC 2" for SUBJECT. With a single column no
				// number is added.
				ThreadSortColumn[] sortOrder = Pointer.KeepNotNull(state.sortOrder);
				for (int i = 0; i < sortOrder.Length; ++i)
				{
					ThreadSortColumn column = sortOrder[i];
					bool ascending = column == ThreadSortColumn.DATE
						|| column == ThreadSortColumn.FROM
						|| column == ThreadSortColumn.SUBJECT
						|| column == ThreadSortColumn.RATING
						|| column == ThreadSortColumn.TOPIC
						|| column == ThreadSortColumn.COUNT;
					string label = ascending ? "- ASC" : "- DESC";
					if (sortOrder.Length > 1)
					{
						label = label + " " + (i + 1).ToString();
					}
					sortLabels[column] = label;
				}
			}
			base.Page_LoadComplete();
		}

		/// <summary>
		/// Compares the ID with each listed answer but not with the display entry, so an article
		/// shown only as the display entry still counts as missing.
		/// </summary>
		public bool HaveArticle(string articleID)
		{
			foreach (Data.Answer answer in Pointer.KeepNotNull(Pointer.KeepNotNull(state.data).answers))
			{
				if (Compare.Comp(articleID, answer.answer.interactionID)) return true;
			}
			return false;
		}

		/// <summary>
		/// Draws nothing when hidden. Otherwise Page_LoadComplete must already have filled
		/// state.data.
		/// </summary>
		public void Page_Render()
		{
			if (!IsVisible()) return;

			Data data = Pointer.KeepNotNull(state.data);

			StringBuilder html = new StringBuilder();

			PageObject.AppendLine(html, "<div class=\"answer-list\">");

			RenderTabs12Open(ref html, null, null, tabList.HtmlPageTab(null, Tab.list));
			PageObject.AppendLine(html, resultsPageLinks.Html(container.TotalPageCount(), this.MakeURL));
			PageObject.AppendLine(html, "    <table class=\"answers\">");

			PageObject.AppendLine(html, "        <tr class=\"header\">");
			// Each header cell appends the labels of both the forward and the reverse column. At
			// most one of the pair should be in the sort order, so only that one's label normally
			// appears.
			PageObject.FormatLine(html, "            <td class=\"subject\">{0} {1}{2}</td>" , headerSubject.HtmlLinkAjax(true), sortLabels[ThreadSortColumn.SUBJECT], sortLabels[ThreadSortColumn.SUBJECT_REVERSE]);
			PageObject.FormatLine(html, "            <td class=\"date\">{0} {1}{2}</td>"    , headerDate.HtmlLinkAjax(true),    sortLabels[ThreadSortColumn.DATE],    sortLabels[ThreadSortColumn.DATE_REVERSE]);
			PageObject.FormatLine(html, "            <td class=\"rating\">{0} {1}{2}</td>"  , headerRating.HtmlLinkAjax(true),  sortLabels[ThreadSortColumn.RATING],  sortLabels[ThreadSortColumn.RATING_REVERSE]);
			PageObject.FormatLine(html, "            <td class=\"count\">{0} {1}{2}</td>"   , headerCount.HtmlLinkAjax(true),   sortLabels[ThreadSortColumn.COUNT],   sortLabels[ThreadSortColumn.COUNT_REVERSE]);
			PageObject.FormatLine(html, "            <td class=\"topic\">{0} {1}{2}</td>"   , headerTopic.HtmlLinkAjax(true),   sortLabels[ThreadSortColumn.TOPIC],   sortLabels[ThreadSortColumn.TOPIC_REVERSE]);
			PageObject.AppendLine(html, "        </tr>");

			// An empty page still renders when a display entry exists. A null answers array always
			// shows "No answers".
			if (data.answers != null && (data.answers.Length > 0 || data.display != null))
			{
				// The display entry comes first and always uses the even style. The rows after it
				// alternate starting with odd.
				if (data.display != null)
				{
					RenderAnswer(data.display, true, ref html);
				}

				bool even = false;
				foreach (Data.Answer answer in data.answers)
				{
					RenderAnswer(answer, even, ref html);
					even = !even;
				}
			}
			else
			{
				PageObject.AppendLine(html, "        <tr class=\"answer\"><td colspan=\"5\" class=\"answer odd subject\">No answers</td></tr>");
			}

			PageObject.AppendLine(html, "    </table>");
			RenderTabs3Close(ref html);
			PageObject.AppendLine(html, "</div>");
			WriteHtml(ref html);
		}

		/// <summary>
		/// A zero rating means none was given. The "#.0" pattern keeps one decimal and drops a
		/// leading zero, so 3.5 gives "3.5" and 0.5 gives ".5".
		/// </summary>
		string RatingToString(float rating)
		{
			if (rating == 0.0f) return "None";
			return rating.ToString("#.0");
		}

		/// <summary>
		/// A collapsed row gets five cells: the subject links to the container's article URL, and
		/// the other cells send an "Answer_" event that toggles the row. An expanded row with
		/// details gets one five-column cell whose content depends on the answer's mode.
		/// </summary>
		void RenderAnswer(Data.Answer answer, bool even, ref StringBuilder html)
		{
			string evenClass = (even ? "even" : "odd");
			string onclick = String.Format(" onclick=\"javascript:{0}\"", Javascript.AjaxToObj(PanelID, ID, "Answer_" + answer.answer.interactionID));

			PageObject.FormatLine(html, "<tr class=\"answer{0}\">", answer.answer.isPublicAnswer ? " answer-public" : " answer-private");
			// If details were requested but not yet fetched, the collapsed form is drawn instead.
			if (!answer.showDetails || answer.answerDetails == null)
			{
				PageObject.FormatLine(html, "    <td class=\"answer {0} subject\"><a href=\"{2}\">{1}</a></td>", evenClass, HttpUtility.HtmlEncode(answer.answer.subject), container.MakeURL(answer.answer.interactionID));
				PageObject.FormatLine(html, "    <td class=\"answer {0} date clickable\"{2}>{1}</td>", evenClass, Page.AdjustTimeZone(answer.answer.date), onclick);
				PageObject.FormatLine(html, "    <td class=\"answer {0} rating clickable\"{2}>{1}</td>", evenClass, this.RatingToString(answer.answer.rating), onclick);
				PageObject.FormatLine(html, "    <td class=\"answer {0} count clickable\"{2}>{1}</td>", evenClass, answer.answer.viewCount, onclick);
				PageObject.FormatLine(html, "    <td class=\"answer {0} topic clickable\"{2}>{1}</td>", evenClass, HttpUtility.HtmlEncode(answer.answer.topicName), onclick);
			}
			else
			{
				PageObject.AppendLine(html, "    <td colspan=\"5\" class=\"answer\">");

				PageObject.AppendLine(html, "    <div class=\"find-answers-article-container\">");
				if (answer.mode == Data.Answer.Mode.subscribers)
				{
					this.RenderSubscribers(answer, onclick, ref html);
				}
				else if (answer.mode == Data.Answer.Mode.editing)
				{
					this.RenderEditing(answer, ref html);
				}
				else
				{
					// Normal and deleting modes both show the article. Deleting adds its
					// confirmation in the admin block below.
					this.RenderDetails(answer, onclick, ref html);
				}

				this.RenderAdmin(answer, ref html);
				PageObject.AppendLine(html, "    </div></td>");
			}
			PageObject.AppendLine(html, "</tr>");
		}

		/// <summary>
		/// Shown only with the "Tab.FindAnswers.Modify" right. The buttons send "Confirm_",
		/// "Cancel_", "Edit_", "Delete_" or "ShowSub_" plus the interaction ID, and InvokeCallback
		/// parses these back.
		/// </summary>
		void RenderAdmin(Data.Answer answer, ref StringBuilder html)
		{
			if (Page.accessRights.Has("Tab.FindAnswers.Modify"))
			{
				PageObject.AppendLine(html, "        <div class=\"admin\">");
				if (answer.mode == Data.Answer.Mode.deleting)
				{
					PageObject.AppendLine(html, "    <div class=\"delete-effects\">");
					PageObject.AppendLine(html, "        <p class=\"warning\">Deletion is immediate and irrevocable upon confirmation.</p>");
					PageObject.FormatLine(html, "        <p class=\"confirm\">{0} {1}</p>", Button.HtmlAjax(true, "Confirm Delete"     , "confirm-button", this.PanelID, this.ID, "Confirm_" + answer.answer.interactionID.ToString())
														 , Button.HtmlAjax(true, "Cancel"             , "cancel-button" , this.PanelID, this.ID, "Cancel_" + answer.answer.interactionID.ToString()));
					PageObject.AppendLine(html, "    </div>");
				}
				else if (answer.mode == Data.Answer.Mode.editing)
				{
					PageObject.FormatLine(html, "{0}", Button.HtmlAjax(true, "Cancel Edit"       , "cancel-button" , this.PanelID, this.ID, "Cancel_" + answer.answer.interactionID.ToString()));
				}
				else
				{
					PageObject.AppendLine(html, "<div class=\"actions\">");
					PageObject.FormatLine(html, "{0}", Button.HtmlAjax(true, "Edit Article"       , "edit-button"   , this.PanelID, this.ID, "Edit_"   + answer.answer.interactionID.ToString()));
					PageObject.FormatLine(html, "{0}", Button.HtmlAjax(true, "Delete Article"     , "delete-button" , this.PanelID, this.ID, "Delete_" + answer.answer.interactionID.ToString()));
					// The subscriber toggle needs a further right. Its caption follows the current
					// mode, but in subscribers mode this branch is not reached, so only "Show
					// Subscribers" is drawn here.
					if (Page.accessRights.Has("Tab.FindAnswers.Subscribe.Notify"))
					{
						PageObject.FormatLine(html, "{0}", Button.HtmlAjax(true, answer.mode == Data.Answer.Mode.subscribers ? "Hide Subscribers" : "Show Subscribers"
																		   , "show-subscribers-button", this.PanelID, this.ID, "ShowSub_" + answer.answer.interactionID.ToString()));
					}
					PageObject.AppendLine(html, "</div>");
				}
				PageObject.AppendLine(html, "        </div>");
			}
		}

		/// <summary>
		/// The subscriber count comes from the nested search panel's data, which the panel filled
		/// during its own load completion.
		/// </summary>
		void RenderSubscribers(Data.Answer answer, string onclick, ref StringBuilder html)
		{
			PageObject.AppendLine(html, "<div class=\"article-subscribers\">");

			PageObject.FormatLine(html, "    <div class=\"subject {0}\">", answer.answerDetails.isPublic ? "subject-public" : "subject-private");
			PageObject.FormatLine(html, "        <span class=\"label\">{0}</span>", HttpUtility.HtmlEncode("Article Selected >>"));
			PageObject.FormatLine(html, "        <span class=\"subject\">{0}</span>", HttpUtility.HtmlEncode(answer.answerDetails.subject));
			PageObject.AppendLine(html, "    </div>");

			PageObject.AppendLine(html, "    <div class=\"subscriber-list\">");
			int count = answer.panelSubscriberList.GetData().maxCount;
			PageObject.FormatLine(html, "        Number of contacts subscribed: <span class=\"count\">{0}</span>", count);
			PageObject.FormatLine(html, "        <p>{0}</p>", Button.HtmlPost(true, "Send Notification To Subscribers",  "notify-button"   , this.ID, ID + "Notify" + answer.answer.interactionID, "Notify_" + answer.answer.interactionID));
			if (answer.notifyResult != null)
			{
				PageObject.FormatLine(html, "    <div class=\"error-messages\">{0}</div>", answer.notifyResult);
			}
			// The markup built so far is written out here, before the closing tags, and the nested
			// subscriber panel renders on its own after them.
			WriteHtml(ref html);
			PageObject.AppendLine(html, "    </div>");

			PageObject.AppendLine(html, "</div>");

			answer.panelSubscriberList.Page_Render();
		}

		/// <summary>
		/// The two WriteHtml calls split the markup at the edit cell and the options cell. The two
		/// nested panels, shown at placeholders during load completion, render after this.
		/// </summary>
		void RenderEditing(Data.Answer answer, ref StringBuilder html)
		{
			PageObject.AppendLine(html, "<div class=\"article-edit\">");
			PageObject.AppendLine(html, "        <table class=\"article-edit\"><tr class=\"article-edit\">");
			PageObject.AppendLine(html, "            <td class=\"article-edit\">");
			WriteHtml(ref html);
			PageObject.AppendLine(html, "            </td>");

			PageObject.AppendLine(html, "            <td class=\"action-options\">");
			WriteHtml(ref html);
			PageObject.AppendLine(html, "            </td>");
			PageObject.AppendLine(html, "        </td></table>");
			PageObject.AppendLine(html, "</div>");

			answer.panelEdit.Page_Render();
			answer.panelOptions.Page_Render();
		}

		void RenderDetails(Data.Answer answer, string onclick, ref StringBuilder html)
		{
			PageObject.AppendLine(html, "<div class=\"find-answer-details\">");

			// The subject bar carries the same toggle onclick as the collapsed row, so clicking it
			// collapses the article.
			PageObject.FormatLine(html, "    <div class=\"subject clickable {1}\"{0}>", onclick, answer.answerDetails.isPublic ? "subject-public" : "subject-private");
			PageObject.FormatLine(html, "        <span class=\"label\">{0}</span>", HttpUtility.HtmlEncode("Article Selected >>"));
			PageObject.FormatLine(html, "        <span class=\"subject\">{0}</span>", HttpUtility.HtmlEncode(answer.answerDetails.subject));
			PageObject.AppendLine(html, "    </div>");

			PageObject.AppendLine(html, "    <div class=\"body\">");
			PageObject.AppendLine(html, "        <div class=\"question\">");
			PageObject.AppendLine(html, "            <span class=\"body-label\">Question:</span><br />");
			RenderDetailsBody(answer.answerDetails.questionHtml, ref html);
			PageObject.AppendLine(html, "        </div>");

			PageObject.AppendLine(html, "        <div class=\"answer\">");
			PageObject.AppendLine(html, "            <span class=\"body-label\">Answer:</span><br />");
			RenderDetailsBody(answer.answerDetails.answerHtml, ref html);
			PageObject.AppendLine(html, "        </div>");
			PageObject.AppendLine(html, "    </div>");

			PageObject.AppendLine(html, "    <div class=\"details\">");
			PageObject.AppendLine(html, "        <table class=\"details\">");
			PageObject.AppendLine(html, "            <tr class=\"label\"><td>Article Details</td><td>Subscribe and Rate this article</td></tr>");
			PageObject.AppendLine(html, "            <tr><td class=\"properties\">");
			PageObject.AppendLine(html, "                <table class=\"properties\">");
			RenderDetailProperty("Article ID:"     , answer.answer.interactionID, "article-id", html);
			// The update date goes through the page's time-zone adjustment like the row date, and
			// its text is HTML-encoded along with the other property values.
			RenderDetailProperty("Date Updated:"   , Page.AdjustTimeZone(answer.answerDetails.timeStamp).ToString(), "update-date", html);
			RenderDetailProperty("# Views:"        , answer.answerDetails.viewCount.ToString(), "view-count", html);
			RenderDetailProperty("Article Creator:", answer.answerDetails.creatorName, "creator-name", html);
			RenderDetailProperty("Article Topic:"  , answer.answerDetails.topicName, "topic-name", html);
			RenderAttachments(answer, html);
			PageObject.AppendLine(html, "                </table>");
			PageObject.AppendLine(html, "            </td>");

			PageObject.AppendLine(html, "            <td class=\"feedback\"><div class=\"feedback\"><div class=\"border\"></div>");
			RenderFeedback(answer, html);
			RenderSubscribe(answer, html);
			PageObject.AppendLine(html, "            </div><td></tr>");
			PageObject.AppendLine(html, "        </table>");
			PageObject.AppendLine(html, "    </div>");

			PageObject.AppendLine(html, "</div>");
		}

		/// <summary>
		/// An existing subscription is only reported. Otherwise a guest sees a login link, and a
		/// logged-in user sees the subscribe link only with the subscribe right.
		/// </summary>
		void RenderSubscribe(Data.Answer answer, StringBuilder html)
		{
			if (answer.answerDetails.isSubscribed)
			{
				PageObject.AppendLine(html, "» You are subscribed to receive updates for this article.");
			}
			else if (!Page.loggedIn.isLoggedIn || Page.accessRights.Has("Tab.FindAnswers.Subscribe"))
			{
				if (Page.loggedIn.isLoggedIn)
				{
					PageObject.FormatLine(html, "» {0}", Button.HtmlLink(true, true, "Email me when this article changes!"
																		 , "subscribe-button", this.PanelID, this.ID, "Subscribe_" + answer.answerDetails.interactionID.ToString()));
				}
				else
				{
					PageObject.FormatLine(html, "» {0}", Button.HtmlLink(true, true, "Login to subscribe to this article."
																		 , "subscribe-button", this.PanelID, this.ID, "OpenLogin"));
				}
			}
		}

		void RenderAttachments(Data.Answer answer, StringBuilder html)
		{
			// The attachment markup comes straight from the file page helper with "<br />" between
			// entries. It is not encoded here.
			PageObject.FormatLine(html, "<tr><td class=\"property-label attachments\">Attachments:</td><td class=\"property-value attachments\">{0}</td></tr>"
				, WebApp.Pages.File.MakeAttachmentHtml(answer.answerDetails.attachment, answer.answer.interactionID, "<br />"));
		}

		void RenderDetailProperty(string label, string value, string cssClass, StringBuilder html)
		{
			// Both label and value are HTML-encoded, and the CSS class goes on both cells.
			PageObject.FormatLine(html, "<tr><td class=\"property-label {2}\">{0}</td><td class=\"property-value {2}\">{1}</td></tr>"
				, HttpUtility.HtmlEncode(label)
				, HttpUtility.HtmlEncode(value)
				, cssClass);
		}

		/// <summary>
		/// The body is inserted as HTML without encoding. It was normalized and its inline image
		/// references rewritten when the details were fetched.
		/// </summary>
		void RenderDetailsBody(string bodyHtml, ref StringBuilder html)
		{
			PageObject.FormatLine(html, "{0}", bodyHtml);
		}

		/// <summary>
		/// The caller's own earlier rating is used when it is positive; otherwise the rating
		/// recorded for the IP address is used. With a rating of 3, stars 1 to 3 are "on" and 4 and
		/// 5 are "off".
		/// </summary>
		void RenderFeedback(Data.Answer answer, StringBuilder html)
		{
			PageObject.AppendLine(html, "<span class=\"legend\">Not Helpful ---------&gt; Very Helpful</span><br />");
			int rating = answer.answerDetails.feedbackCaller > 0 ? answer.answerDetails.feedbackCaller : answer.answerDetails.feedbackIPAddress;
			PageObject.AppendLine(html, "<div class=\"stars\">");
			// Every star's mouse handlers get all five element IDs, so the script can restyle the
			// whole row at once.
			string[] starID = new string[] { this.ID + "_" + answer.answerDetails.interactionID + "_Star1"
										    ,this.ID + "_" + answer.answerDetails.interactionID + "_Star2"
											,this.ID + "_" + answer.answerDetails.interactionID + "_Star3"
											,this.ID + "_" + answer.answerDetails.interactionID + "_Star4"
											,this.ID + "_" + answer.answerDetails.interactionID + "_Star5"
		                                   };
			for (int i = 0; i < 5; ++i)
			{
				// Sent as, for example, "Feedback3-ID". InvokeCallback reads the digit at index 8
				// and takes the ID from index 10.
				string feedbackEvent = "Feedback" + (i+1).ToString() + "-" + answer.answerDetails.interactionID;
				string onclick = String.Format(" onclick=\"javascript:{0}\"", Javascript.AjaxToObj(this.PanelID, this.ID, feedbackEvent));
				string cssClass = "feedback-star " + (i < rating ? "feedback-star-on" : "feedback-star-off");
				string title = String.Format("{0} Star{1}", i+1, SolriVan.Shared.Text.Plural(i+1));
				// Hovering previews i+1 stars, and leaving the star restores the stored rating.
				string onMouseOver = String.Format(" onmouseover=\"javascript:o2o.feedbackShow('feedback{0}', '{1}_SPAN', '{2}_SPAN', '{3}_SPAN', '{4}_SPAN', '{5}_SPAN');\"", i + 1, starID[0], starID[1], starID[2], starID[3], starID[4]);
				string onMouseOut  = String.Format(" onmouseout=\"javascript:o2o.feedbackRestore('feedback{0}', '{1}_SPAN', '{2}_SPAN', '{3}_SPAN', '{4}_SPAN', '{5}_SPAN');\"", rating, starID[0], starID[1], starID[2], starID[3], starID[4]);

				PageObject.FormatLine(html, "{0}", Button.HtmlImage(true, onclick, onMouseOver, onMouseOut, cssClass, starID[i], title, Page.rootPath));
			}
			PageObject.FormatLine(html, "&nbsp; &nbsp; Average Rating: {0}", answer.answerDetails.ratingAverage == 0.0 ? "None" : answer.answerDetails.ratingAverage.ToString("#.0"));
			PageObject.AppendLine(html, "</div>");
		}

		/// <summary>
		/// Each event is a fixed prefix followed by an interaction ID. The Substring offsets equal
		/// the prefix lengths, for example 7 for "Answer_" and 10 for "Subscribe_". The first
		/// prefix that matches wins.
		/// </summary>
		public override void InvokeCallback(string eventString)
		{
			base.InvokeCallback(eventString);

			if (eventString.StartsWith("Answer_"))
			{
				string interactionID = eventString.Substring(7);
				this.Answer_Click(interactionID);
				return;
			}
			if (eventString.StartsWith("Delete_"))
			{
				string interactionID = eventString.Substring(7);
				this.Delete_Click(interactionID);
				return;
			}
			if (eventString.StartsWith("Edit_"))
			{
				string interactionID = eventString.Substring(5);
				this.Edit_Click(interactionID);
				return;
			}
			if (eventString.StartsWith("Cancel_"))
			{
				string interactionID = eventString.Substring(7);
				this.Cancel_Click(interactionID);
				return;
			}
			if (eventString.StartsWith("Confirm_"))
			{
				string interactionID = eventString.Substring(8);
				this.ConfirmDelete_Click(interactionID);
				return;
			}
			if (eventString.StartsWith("Notify_"))
			{
				string interactionID = eventString.Substring(7);
				this.NotifySubscribers_Click(interactionID);
				return;
			}
			if (eventString.StartsWith("ShowSub_"))
			{
				string interactionID = eventString.Substring(8);
				this.ShowSubscribers_Click(interactionID);
				return;
			}
			if (eventString.StartsWith("Subscribe_"))
			{
				string interactionID = eventString.Substring(10);
				this.Subscribe_Click(interactionID);
				return;
			}
			// Length over 10 makes sure there is a digit, the separator and at least one ID
			// character. Any digit other than 1 to 5 gives 0 and the event is ignored.
			if (eventString.StartsWith("Feedback") && eventString.Length > 10)
			{
				int rating = eventString[8] == '5' ? 5 : (eventString[8] == '4' ? 4 : (eventString[8] == '3' ? 3 : (eventString[8] == '2' ? 2 : (eventString[8] == '1' ? 1 : 0))));
				if (rating == 0) return;
				string interactionID = eventString.Substring(10);
				this.Feedback_Click(interactionID, rating);
				return;
			}
			// The only event without an ID. It comes from the guest's subscribe link and opens the
			// page's login panel with focus on the name field.
			if (Compare.Comp("OpenLogin", eventString))
			{
				Page.panelLogin.ShowLogin();
				Page.panelLogin.loginName.takeFocus = true;
				return;
			}
		}

		void ConfirmDelete_Click(string ID)
		{
			Data.Answer answer = this.FindAnswer(ID);
			if (answer == null) return;
			this.Update();
		}

		/// <summary>
		/// Toggles between normal and subscribers mode. Entering subscribers mode builds the nested
		/// search panel and asks it to search at once.
		/// </summary>
		void ShowSubscribers_Click(string ID)
		{
			Data.Answer answer = this.FindAnswer(ID);
			if (answer == null) return;
			answer.mode = (answer.mode == Data.Answer.Mode.subscribers ? Data.Answer.Mode.normal : Data.Answer.Mode.subscribers);
			if (answer.mode == Data.Answer.Mode.subscribers)
			{
				answer.StartShowingSubscribers(this);
			}
			this.Update();
		}

		/// <summary>
		/// Stores the outcome text on the answer, so it shows under the subscriber list on the next
		/// render. On failure it holds the page's encoded error text.
		/// </summary>
		void NotifySubscribers_Click(string ID)
		{
			Data.Answer answer = this.FindAnswer(ID);
			if (answer == null) return;
			BoolWithErrorsResult results = Pointer.KeepNotNull(Page.proxy.FindAnswersSendUpdateNotification(answer.answer.interactionID));
			Page.ShowErrors(results.errors);
			if (results.success)
			{
				answer.notifyResult = "Notification processed. Number of contacts: " + results.result;
			}
			else
			{
				answer.notifyResult = Page.errorsEncoded;
			}
			this.Update();
		}

		/// <summary>
		/// On success only the local flag is set, so the subscribed message shows without fetching
		/// the details again.
		/// </summary>
		void Subscribe_Click(string ID)
		{
			Data.Answer answer = this.FindAnswer(ID);
			if (answer == null) return;
			BoolWithErrorsResult results = Pointer.KeepNotNull(Page.proxy.FindAnswersSubscribe(answer.answer.interactionID));
			Page.ShowErrors(results.errors);
			if (results.success)
			{
				answer.answerDetails.isSubscribed = true;
			}
			this.Update();
		}

		/// <summary>
		/// StartEditing reads answerDetails. The Edit button is drawn only on an expanded row, and
		/// an expanded row is drawn only once its details exist.
		/// </summary>
		void Edit_Click(string ID)
		{
			Data.Answer answer = this.FindAnswer(ID);
			if (answer == null) return;
			answer.StartEditing(this);
			this.Update();
		}

		void Delete_Click(string ID)
		{
			Data.Answer answer = this.FindAnswer(ID);
			if (answer == null) return;
			answer.mode = Data.Answer.Mode.deleting;
			this.Update();
		}

		/// <summary>
		/// Clearing the details makes the next load completion fetch them again, so cancelling an
		/// edit or delete shows the server's copy.
		/// </summary>
		void Cancel_Click(string ID)
		{
			Data.Answer answer = this.FindAnswer(ID);
			if (answer == null) return;
			answer.mode = Data.Answer.Mode.normal;
			answer.answerDetails = null;
			this.Update();
		}

		/// <summary>
		/// A successful rating clears the details, so the new average and the caller's rating are
		/// fetched on the next load. On failure only the errors are shown.
		/// </summary>
		void Feedback_Click(string ID, int rating)
		{
			Data.Answer answer = this.FindAnswer(ID);
			if (answer == null) return;
			BoolWithErrorsResult results = Pointer.KeepNotNull(Page.proxy.FindAnswersSubmitFeedback(answer.answer.interactionID, rating));
			if (results.success)
			{
				answer.answerDetails = null;
			}
			else
			{
				Page.ShowErrors(results.errors);
			}
			this.Update();
		}

		protected bool useCached; //Determines if the cached version of the list is used instead of recreating the list from the server

		/// <summary>
		/// Clears the selected article and the data so GetArticlesNow fetches the page that the
		/// page links now point to.
		/// </summary>
		protected void Page_Click(int pageNumber)
		{
			container.DisplayNone();
			state.data = null;
			useCached = true;
		}

		protected void Sort_Subject()
		{
			ChangeSort(ThreadSortColumn.SUBJECT, ThreadSortColumn.SUBJECT_REVERSE);
			useCached = true;
		}

		/// <summary>
		/// Passes the reverse column as the primary, unlike subject, date and topic. Count does the
		/// same.
		/// </summary>
		protected void Sort_Rating()
		{
			this.ChangeSort(ThreadSortColumn.RATING_REVERSE, ThreadSortColumn.RATING);
			useCached = true;
		}

		protected void Sort_Date()
		{
			this.ChangeSort(ThreadSortColumn.DATE, ThreadSortColumn.DATE_REVERSE);
			useCached = true;
		}

		protected void Sort_Count()
		{
			this.ChangeSort(ThreadSortColumn.COUNT_REVERSE, ThreadSortColumn.COUNT);
			useCached = true;
		}

		protected void Sort_Topic()
		{
			this.ChangeSort(ThreadSortColumn.TOPIC, ThreadSortColumn.TOPIC_REVERSE);
			useCached = true;
		}

		/// <summary>
		/// ColumnSort decides how the new column merges into the existing order. Clearing data
		/// forces a refetch in the new order.
		/// </summary>
		void ChangeSort(ThreadSortColumn sort, ThreadSortColumn reverse)
		{
			state.sortOrder = ColumnSort.ModifySort<ThreadSortColumn>(state.sortOrder, sort, reverse);
			state.data = null;
			this.Update();
		}

		/// <summary>
		/// Goes back to page 1 and clears the data, so the next load completion fetches again.
		/// </summary>
		public void Clear()
		{
			state.data = null;
			resultsPageLinks.pageNumber.Set(1);
			this.Update();
		}

		/// <summary>
		/// Looks at the display entry first and then the list. Returns null when the ID is in
		/// neither, and every event handler ignores that case.
		/// </summary>
		Data.Answer FindAnswer(string answerID)
		{
			Data data = Pointer.KeepNotNull(state.data);
			if (data.display != null && Compare.Comp(data.display.answer.interactionID, answerID))
			{
				return data.display;
			}
			foreach (Data.Answer answer in Pointer.KeepNotNull(data.answers))
			{
				if (Compare.Comp(answerID, answer.answer.interactionID)) return answer;
			}
			return null;
		}

		/// <summary>
		/// Only one listed row stays expanded. The display entry is left as it is when a listed row
		/// is toggled.
		/// </summary>
		protected void Answer_Click(string answerID)
		{
			Data.Answer answer = this.FindAnswer(answerID);
			if (answer == null) return;
			answer.showDetails = !answer.showDetails;
			foreach (Data.Answer other in Pointer.KeepNotNull(state.data.answers))
			{
				if (other != answer) other.showDetails = false;
			}
			this.Update();
		}

		/// <summary>
		/// Serializable so it can sit in view state. The nested panels are NonSerialized and are
		/// rebuilt from mode on each load.
		/// </summary>
		[Serializable]
		public class Data
		{
			[Serializable]
			public class Answer
			{
				public enum Mode { normal, editing, deleting, subscribers };

				/// <summary>
				/// The search row. When details are fetched its date, subject, topic, view count
				/// and rating are refreshed from them, so the collapsed row shows current values.
				/// </summary>
				public MessageSearchResultList           answer;
				public bool                              showDetails;
				/// <summary>
				/// Null until fetched for an expanded row. Handlers set it back to null to force a
				/// refetch.
				/// </summary>
				public FindAnswersGetDetailsResult       answerDetails;
				public Mode                              mode;
				[NonSerialized] public AnswerEdit        panelEdit;
				[NonSerialized] public ActionOptions     panelOptions;
				[NonSerialized] public SearchContactResults panelSubscriberList;
				/// <summary>
				/// Text shown under the subscriber list after a notification. It is already HTML,
				/// not encoded again.
				/// </summary>
				public string                            notifyResult;

				public Answer(MessageSearchResultList answer)
				{
					this.answer = answer;
				}

				/// <summary>
				/// Rebuilds only the panels the current mode needs, using the same IDs as before,
				/// so their own state can be found again.
				/// </summary>
				public void Page_Load(AnswerList owner)
				{
					if (mode == Mode.editing) CreateEdit(owner);
					if (mode == Mode.subscribers) CreateSubscribers(owner);
				}

				/// <summary>
				/// Returns an empty array when there are no attachments.
				/// </summary>
				public string[] AttachmentIDList(AttachmentList[] attachments)
				{
					List<string> result = new List<string>();
					foreach (AttachmentList attach in Pointer.KeepNotNull(attachments))
					{
						result.Add(attach.attachmentID);
					}
					return result.ToArray();
				}

				/// <summary>
				/// Details are fetched once per stale state. Null strings are replaced and the
				/// creator name trimmed, so later rendering and comparisons need no null checks.
				/// </summary>
				public void Page_LoadComplete(AnswerList owner)
				{
					if (this.showDetails)
					{
						if (this.answerDetails == null)
						{
							this.answerDetails = Pointer.KeepNotNull(owner.Page.proxy.FindAnswersGetDetails(this.answer.interactionID));
							this.answerDetails.interactionID = Pointer.KeepNotNull(this.answerDetails.interactionID);
							this.answerDetails.subject       = Pointer.KeepNotNull(this.answerDetails.subject);
							this.answerDetails.answerHtml    = Pointer.KeepNotNull(this.answerDetails.answerHtml);
							this.answerDetails.questionHtml  = Pointer.KeepNotNull(this.answerDetails.questionHtml);
							this.answerDetails.segmentID     = Pointer.KeepNotNull(this.answerDetails.segmentID);
							this.answerDetails.topicID       = Pointer.KeepNotNull(this.answerDetails.topicID);
							this.answerDetails.creatorName   = Pointer.KeepNotNull(this.answerDetails.creatorName).Trim();
							// Line endings are collapsed to LF first and then expanded, so
							// existing CRLF pairs are not doubled. For example, "a\r\nb\nc"
							// becomes "a\r\nb\r\nc".
							this.answerDetails.answerHtml    = Pointer.KeepNotNull(this.answerDetails.answerHtml).Replace("\r\n", "\n").Replace("\n", "\r\n");
							this.answerDetails.questionHtml  = Pointer.KeepNotNull(this.answerDetails.questionHtml).Replace("\r\n", "\n").Replace("\n", "\r\n");

							this.answerDetails.answerHtml    = PageObject.AlterInlineImageReferences(this.answerDetails.answerHtml, this.answerDetails.attachment);
							this.answerDetails.questionHtml  = PageObject.AlterInlineImageReferences(this.answerDetails.questionHtml, this.answerDetails.attachment);

							this.answer.date                  = this.answerDetails.timeStamp;
							this.answer.subject               = this.answerDetails.subject;
							this.answer.topicName             = this.answerDetails.topicName;
							this.answer.viewCount             = this.answerDetails.viewCount;
							this.answer.rating                = this.answerDetails.ratingAverage;
						}

						if (this.mode == Mode.editing)
						{							
							// Each nested panel is shown at a placeholder added just before it.
							// The order of placeholders decides where the edit and options panels
							// appear.
							owner.AddPlaceholder();
							this.panelEdit.Show(true, owner.LastSpot());
							owner.AddPlaceholder();
							this.panelOptions.Show(true, owner.LastSpot());
							this.panelEdit.Page_LoadComplete();
							this.panelOptions.Page_LoadComplete();
						}

						if (this.mode == Mode.subscribers)
						{
							owner.AddPlaceholder();
							this.panelSubscriberList.Show(true, owner.LastSpot());
							this.panelSubscriberList.Page_LoadComplete();
						}
					}
				}

				/// <summary>
				/// Does nothing if already editing, so the editor content set from the details is
				/// not overwritten on a repeat click.
				/// </summary>
				public void StartEditing(AnswerList owner)
				{
					if (this.mode != Mode.editing)
					{
						this.mode = Mode.editing;
						this.CreateEdit(owner);
						this.panelEdit.ShowMessage(this.answerDetails);
						// The segment list is reset to empty data before the article's segment is
						// selected. The topic is then preset from the details.
						this.panelOptions.segments.SetData(null, new string[] { });
						this.panelOptions.segments.Select(this.answerDetails.segmentID);
						this.panelOptions.selectedTopic.Set(this.answerDetails.topicID);
					}
				}

				/// <summary>
				/// Panel IDs include the interaction ID, so each answer gets distinct panels. They
				/// are registered in the owner's tables so container callbacks such as Save_Click
				/// can find the answer.
				/// </summary>
				void CreateEdit(AnswerList owner)
				{
					panelEdit    = new AnswerEdit(owner.ID + "_Edit" + answer.interactionID.ToString()     , owner.Page, owner);
					panelOptions = new ActionOptions(owner.ID + "_Options" + answer.interactionID.ToString(), owner.Page, owner);
					owner.editOwner.Add(panelEdit, this);
					owner.optionsOwner.Add(panelOptions, this);
					panelEdit.Page_Load();
					panelOptions.Page_Load();
				}

				public void StartShowingSubscribers(AnswerList owner)
				{
					this.mode = Mode.subscribers;
					this.CreateSubscribers(owner);
					this.panelSubscriberList.doSearchNow = true;
				}

				/// <summary>
				/// Lists 10 contacts per page. The search itself is built by GetSearchParameter,
				/// which finds this answer through resultsOwner.
				/// </summary>
				void CreateSubscribers(AnswerList owner)
				{
					this.panelSubscriberList = new SearchContactResults(owner.ID + "_List" + answer.interactionID.ToString(), owner.Page, 10, owner);
					owner.resultsOwner.Add(this.panelSubscriberList, this);
					this.panelSubscriberList.Page_Load();
				}
			}

			/// <summary>
			/// The current page of rows, in the order the container returned them.
			/// </summary>
			public Answer[] answers;
			/// <summary>
			/// An article selected by the container but not on the current page. It is drawn above
			/// the list.
			/// </summary>
			public Answer display;

			public void Page_Load(AnswerList owner)
			{
				foreach (Answer msg in Pointer.KeepNotNull(answers))
				{
					msg.Page_Load(owner);
				}
				if (display != null) display.Page_Load(owner);
			}

			public void Page_LoadComplete(AnswerList owner)
			{
				foreach (Answer msg in Pointer.KeepNotNull(answers))
				{
					msg.Page_LoadComplete(owner);
				}
				if (display != null)
				{
					display.Page_LoadComplete(owner);
					// A details fetch that returns an empty ID means the article was not found, so
					// the display entry is dropped.
					if (display.showDetails && display.answerDetails != null && display.answerDetails.interactionID.Length < 1) display = null;
				}
			}
		}

		public void AddOptions(List<string> options, params object[] arguments)
		{
			resultsPageLinks.AddOptions(options, arguments);
		}

		/// <summary>
		/// These tables map each nested panel back to its answer, so the container callbacks below
		/// can act on that answer. A lookup that finds no answer returns early in each of them.
		/// </summary>
		public Hashtable<ActionOptions, Data.Answer> optionsOwner = new Hashtable<ActionOptions, Data.Answer>();
		public Hashtable<MessageAction, Data.Answer> editOwner    = new Hashtable<MessageAction, Data.Answer>();
		public Hashtable<SearchContactResults, Data.Answer> resultsOwner = new Hashtable<SearchContactResults, Data.Answer>();

		/// <summary>
		/// Builds a javascript postback URL whose target carries the page-link arguments through
		/// the container's URL builder.
		/// </summary>
		public string MakeURL(PageLinks pageLinks, int pageNumber, string eventString)
		{
			List<object> arguments = Sample.Array.Make<object>();
			pageLinks.AddArguments(pageNumber, arguments);
			return String.Format("javascript:{0};", Javascript.PostbackToObjUrl(ID, eventString, container.MakeURL(arguments)));
		}

		/// <summary>
		/// Returns an empty string when the panel has no answer or its options panel is missing.
		/// </summary>
		public string GetTopicID(AnswerEdit panel)
		{
			Data.Answer answer = editOwner[panel];
			if (answer == null) return "";
			if (answer.panelOptions == null) return "";
			return answer.panelOptions.selectedTopic.Get();
		}

		public bool ShowPropertyGroupHeader()
		{
			return false;
		}

		public string GetSegmentID(MessageAction panel)
		{
			Data.Answer answer = editOwner[panel];
			if (answer == null) return "";
			if (answer.panelOptions == null) return "";
			return answer.panelOptions.segments.Selected();
		}

		/// <summary>
		/// Saves the edited fields through the proxy. It stays in edit mode when the save fails. A
		/// changed topic notifies the container, and after any successful save the answer returns
		/// to normal mode and its details are fetched again.
		/// </summary>
		public void Save_Click(AnswerEdit panel)
		{
			Data.Answer answer = editOwner[panel];
			if (answer == null || answer.answerDetails == null) return;

			FindAnswersSetDetails details = new FindAnswersSetDetails();
			panel.GetDetails(details);

			BoolWithErrorsResult result = Pointer.KeepNotNull(Page.proxy.FindAnswersSetDetails(answer.answer.interactionID, details));

			Page.ShowErrors(result.errors);
			if (!result.success) return;

			if (!Compare.Comp(answer.answerDetails.topicID, details.topicID))
			{
				container.ActionDone();
			}

			answer.mode = Data.Answer.Mode.normal;
			answer.answerDetails = null;
			this.Update();
		}

		public void ChangedSegment(ActionOptions panel, string segmentID)
		{
			Data.Answer answer = optionsOwner[panel];
			if (answer == null) return;
		}

		public void ChangedTopic(ActionOptions panel, string topicID)
		{
		}

		public bool ShowTicketAssign(ActionOptions panel)
		{
			return false;
		}

		public string MakeURLContact(string contactID)
		{
			return CustomerInfo.Contact.MakeUrlContactSubscriptions(Page, contactID);
		}

		/// <summary>
		/// Builds a search with one group and one field that matches contacts whose "subscribed"
		/// value fully equals "article-" plus the interaction ID.
		/// </summary>
		public SearchAdvancedParameter GetSearchParameter(SearchContactResults panel)
		{
			Data.Answer answer = resultsOwner[panel];
			if (answer == null) return null;
			SearchAdvancedParameter param = new SearchAdvancedParameter();

			param.group = new SearchGroup[1] { new SearchGroup() };
			SearchParameterField fieldParam = new SearchParameterField();

			fieldParam.fieldID = "subscribed";
			fieldParam.where = "entire";
			fieldParam.searchString = "article-" + answer.answer.interactionID;

			param.group[0].field = new SearchParameterField[1] { fieldParam };

			return param;
		}

		public bool ShowStockResponses()
		{
			return false;
		}
	}
}
