/*
 * Runs the Find Answers page: a topic table with a recursive checkbox on the left, and on the
 * right a create panel, a search panel and the answer list. The create panel is shown only with
 * the "Tab.FindAnswers.Create" right. The selected topic, the displayed article and the last
 * result count are kept in a serializable ViewState object. On a first, non-postback load, these
 * values are seeded from the topicID, recursive and articleID request parameters.
 * Page_LoadComplete loads the topics, settles the selection and then has the answer list fetch
 * articles through GetAnswers. GetAnswers runs either the search panel's query or a plain topic
 * filter. URLs are built by handing QueryParameters to the parent container, and AddOptions turns
 * them back into query-string options. Create, search, login and logout events reset the lists.
 */
using System.Collections.Generic;
using System.Text;
using SampleProxy;
using SampleProxy.iService;
using Sample;

namespace SolriVan.iService.WebApp.PageObject.FindAnswers
{
  // Main panel for Find Answers tab.
  public class Main : PageObjectDynamic, Table<FindAnswersTopicList>.IContainer, AnswerList.IContainer, Create.IContainer, Search.IContainer, Login.ILoginEvent
  {
    #region Support
    //==========================================================================================
    public class QueryParameters
    {
      /// <summary>
      /// Topic to select; an empty or null value is left out of the URL by AddOptions.
      /// </summary>
      public string topicID;
      public bool recursive;
      /// <summary>
      /// Left null by the two-argument constructor, so no articleID option is written for such
      /// links.
      /// </summary>
      public string articleID;

      public QueryParameters(string topicID, bool recursive)
      {
        this.topicID = topicID;
        this.recursive = recursive;
      }


      public QueryParameters(string topicID, bool recursive, string articleID)
      {
        this.topicID = topicID;
        this.recursive = recursive;
        this.articleID = articleID;
      }
    }
    #endregion

    #region IContainer
    //==========================================================================================
    public interface IContainer
    {
      //----------------------------------------------------------------
      string MakeURL(List<object> arguments);
    }
    #endregion

    // Constants.
    public static readonly string parameterTopicID = "topicID";
    /// <summary>
    /// These names are read by RequestParam in Page_Load and written by AddOptions, so both sides
    /// must match.
    /// </summary>
    public static readonly string parameterRecursive = "recursive";
    public static readonly string parameterArticleID = "articleID";
    /// <summary>
    /// Page size for both query paths and for TotalPageCount.
    /// </summary>
    public static readonly int articlesPerPage = 25;

    // Parent container.
    Main.IContainer container;

    //State saved between hits.
    ViewStateVar<ViewState> viewState;
    /// <summary>
    /// The same instance given to viewState.Set in Page_Load, so later methods change its fields in
    /// place without calling Set again.
    /// </summary>
    ViewState state;

    /// <summary>
    /// Marked serializable so it can be stored as a view state value.
    /// </summary>
    [System.Serializable]
    class ViewState
    {
      //----------------------------------------------------------
      public string selectedTopicID;
      public string displayArticleID;
      /// <summary>
      /// Set by each GetAnswers call and read by TotalPageCount.
      /// </summary>
      public int resultCount;
    };

    // Sub panel elements.
    public Table<FindAnswersTopicList> panelTopics;
    public AnswerList answerList;
    public Create create;
    public Search panelSearch;
    public CheckBox recursive;
    
    //==========================================================================================
    public Main(string ID, PageCommon Page, Main.IContainer container) : base(ID, Page)
    {
      this.container = container;
    }
    
    //==========================================================================================
    public override void Page_Load()
    {
      base.Page_Load();
      // The default is null; the saved value passes through KeepNotNull and is stored back, so
      // state and viewState share one object.
      viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
      state = viewState.Get().KeepNotNull();
      viewState.Set(state);

      //--------------------------------------
      // Create widgets.
      recursive = new CheckBox(ID + "Recursive", this, true, "Include All Sub-Topics", "Recursive", Recursive_Check, false);
      // Two columns, Topic and Count, bound to the name and messageCount fields. clearListTopics
      // is the key that ResetLists later uses to drop this list.
      panelTopics = new Table<FindAnswersTopicList>(ID + "_Topics", Page, this, new string[] { "Topic", "Count" }, new string[] { "name", "messageCount" }, 0, PageCommon.clearListTopics);
      answerList = new AnswerList(ID + "_Answers", Page, this);
      create = new Create(ID + "_Create", Page, this);
      panelSearch = new Search(ID + "_Search", Page, this);

      // Set css class for row.
      panelTopics.SetGetItemRowCssClass(GetItemRowCssClass);

      // Let all this stuff load itself.
      if (!Page.IsPostBack)
      {
        // Client onbound parameters.
        // Don't change things on INIT.
        state.selectedTopicID = Page.RequestParam(parameterTopicID);
        // The recursive parameter is applied to the checkbox itself rather than stored in state.
        Page.RequestParam(parameterRecursive, recursive);
        // An articleID that is blank after trimming becomes null, so the "lost article" check
        // below skips it.
        state.displayArticleID = Page.RequestParam(parameterArticleID).TrimOrNull();
      }
      // Sub panels load after the request parameters have been copied into state.
      panelTopics.Page_Load();
      answerList.Page_Load();
      create.Page_Load();
      panelSearch.Page_Load();
    }

    //==========================================================================================
    public void Page_LoadComplete()
    {

      // If you aren't loading items for this tab, don't do any work. 
      // Note: If you don't do this it might really thrash the server.
      if (IsVisible())
      {
        AddPlaceholder();
        panelTopics.Show(true, LastSpot());
        // Topics must be loaded before the checks below, which depend on HaveItem and GetFirst.
        panelTopics.LoadItems(null);

        // Forget about the selected topic if we didn't load it.
        if (state.selectedTopicID != null && !panelTopics.HaveItem(state.selectedTopicID))
        {
          // A topic ID from the URL that is not in the loaded list is dropped, so it cannot reach
          // the proxy or GetItem.
          state.selectedTopicID = null;
        }

        // Select the first item it there are items and nothing otherwise selected.
        if (state.selectedTopicID == null || state.selectedTopicID.Length < 1)
        {
          // With nothing selected, the first topic is used. Its result goes through KeepNotNull
          // before topicID is read, to cover an empty list.
          state.selectedTopicID = panelTopics.GetFirst().KeepNotNull().topicID;
        }

        // Only show the create button if you have clearance - The server must then also check security.
        if (Page.accessRights.Has("Tab.FindAnswers.Create"))
        {
          AddPlaceholder();
          create.Show(true, LastSpot());
        }

        AddPlaceholder();
        panelSearch.Show(true, LastSpot());

        AddPlaceholder();
        answerList.Show(true, LastSpot());
        // Articles are fetched only after the topic selection above is settled, since GetAnswers
        // reads state.selectedTopicID.
        answerList.GetArticlesNow();

        // It may be that the article to display was lost.
        if (state.displayArticleID != null && !answerList.HaveArticle(state.displayArticleID))
        {
          // A requested article that is not in the fetched page is forgotten, so nothing tries to
          // display it.
          state.displayArticleID = null;
        }
      }
      // Sub panel LoadComplete calls run even when this page is hidden; each sub panel decides for
      // itself what to do.
      base.Page_LoadComplete();
      answerList.Page_LoadComplete();
      create.Page_LoadComplete();
      panelSearch.Page_LoadComplete();
    }

    //=====================================================================================
    // This is where you generate the HTML for this panel.
    public void Page_Render()
    {
      if (!IsVisible()) return;

      var html = new StringBuilder();
      AppendLine(html, "<div class=\"main-page find-answers\">");
      AppendLine(html, "    <table class=\"find-answers\">");
      AppendLine(html, "        <tr>");
      AppendLine(html, "            <td class=\"topic-list\">");
      WriteHtml(ref html);
      // The checkbox link carries the opposite of the current recursive value, so following it
      // toggles the setting.
      FormatLine(html, "                {0}", recursive.Html(true, MakeURL(!recursive.Get())));
      AppendLine(html, "            </td>");
      AppendLine(html, "            <td class=\"answer-list\">");

      // Only show the create button if you have clearance - The server must then also check security.
      if (Page.accessRights.Has("Tab.FindAnswers.Create"))
      {
        WriteHtml(ref html);
      }
      AppendLine(html, "                <div class=\"search-box\">");
      WriteHtml(ref html);
      AppendLine(html, "                </div>");
        AppendLine(html, "                <div class=\"answers\">");
        WriteHtml(ref html);
        AppendLine(html, "                </div>");
        AppendLine(html, "            </td>");
      AppendLine(html, "        </tr>");
      AppendLine(html, "    </table>");
      AppendLine(html, "</div>");
      WriteHtml(ref html);

      // Let sub_panels render any html they need to provide.
      panelTopics.Page_Render();
      answerList.Page_Render();
      create.Page_Render();
      panelSearch.Page_Render();
    }

    //==========================================================================================
    public string MakeURL()
    {
      // Link to the current topic with the current recursive setting and no article.
      var arguments = new List<object> { new QueryParameters(state.selectedTopicID, recursive.Get()) };
      return container.MakeURL(arguments);
    }
    //==========================================================================================
    public void AddOptions(List<string> options, params object[] arguments)
    {
      foreach (var arg in arguments)
      {
        if (arg is QueryParameters)
        {
          var p = arg as QueryParameters;
          // Options use the form name=value, for example topicID=12; empty topic IDs are skipped.
          if (p.topicID != null && p.topicID != "")
          {
            options.Add(string.Format("{0}={1}", parameterTopicID, p.topicID));
          }
          // Only a false value is written, as "recursive=False". A URL without it leaves the
          // checkbox at the value it was constructed with, which is true.
          if (p.recursive != true)
          {
            options.Add(string.Format("{0}={1}", parameterRecursive, p.recursive));
          }
          if (p.articleID != null && p.articleID != "")
          {
            options.Add(string.Format("{0}={1}", parameterArticleID, p.articleID));
          }
        }
      }
      // Every argument is also offered to the answer list and the search panel; Search.AddOptions
      // adds nothing.
      answerList.AddOptions(options, arguments);
      panelSearch.AddOptions(options, arguments);
    }

    //==========================================================================================
    protected void Recursive_Check()
    {
      // Topic counts depend on the recursive flag, so the topic list is reset and the answers are
      // cleared when it changes.
      Page.ResetLists(PageCommon.clearListTopics, null);
      answerList.Clear();
    }

    //==========================================================================================
    public string MakeURL(bool recursive)
    {
      var arguments = new List<object> { new QueryParameters(state.selectedTopicID, recursive) };
      return container.MakeURL(arguments);
    }

    #region Table<FindAnswersTopicList>.IContainer
    //==========================================================================================
    public FindAnswersTopicList[] GetItems()
    {
      // Topics are requested for "en" with the current recursive flag, which affects the counts
      // shown.
      return Page.proxy.FindAnswersGetTopics("en", recursive.Get()).KeepNotNull();
    }

    //==========================================================================================
    public string MakeURL(FindAnswersTopicList item)
    {
      // A topic row link keeps the current recursive setting and drops any displayed article.
      var arguments = new List<object> { new QueryParameters(item.topicID, recursive.Get()) };
      return container.MakeURL(arguments);
    }

    //==========================================================================================
    public string ItemID(FindAnswersTopicList item)
    {
      return item.topicID;
    }

    //==========================================================================================
    public string ParentID(FindAnswersTopicList item)
    {
      return item.parentID;
    }

    //==========================================================================================
    public bool IsSelected(FindAnswersTopicList item)
    {
      // Marks the row whose topicID matches the stored selection.
      return item.topicID.Comp(state.selectedTopicID);
    }
    #endregion

    //==========================================================================================
    public string GetItemRowCssClass(FindAnswersTopicList item)
    {
      // A visibility of "x" gives the CSS class "visibility-x"; a null visibility gives an empty
      // class.
      if (item.visibility != null)
      {
        return "visibility-" + item.visibility;
      }
      return "";
    }

    #region AnswerList.IContainer
    //==========================================================================================
    public int TotalPageCount()
    {
      // Ceiling division with a minimum of one. A resultCount of 0 gives 1, 25 gives 1, and 26
      // gives (26+24)/25 = 2.
      return System.Math.Max(1, (state.resultCount + (articlesPerPage - 1)) / articlesPerPage);
    }

    //==========================================================================================
    public string DisplayArticleID()
    {
      return state.displayArticleID;
    }

    //==========================================================================================
    public void DisplayNone()
    {
      state.displayArticleID = null;
    }

    //==========================================================================================
    public string MakeURL(List<object> arguments)
    {
      // Adds the current topic parameters to the caller's list, which is changed in place, and
      // passes it up.
      arguments.Add(new QueryParameters(state.selectedTopicID, recursive.Get()));
      return container.MakeURL(arguments);
    }

    //==========================================================================================
    public string MakeURL(string articleID)
    {
      var arguments = new List<object>();
      // Article link: the current topic and recursive flag plus the article to display.
      arguments.Add(new QueryParameters(state.selectedTopicID, recursive.Get(), articleID));
      return container.MakeURL(arguments);
    }

    //==========================================================================================
    public MessageSearchResultList[] GetAnswers(ref int pageNumber, ThreadSortColumn[] sortOrder, bool useCached)
    {
      // Find the selected topic in the panel_Topics.
      var topic = (state.selectedTopicID.Empty() ? null : panelTopics.GetItem(state.selectedTopicID));
      if (topic == null)
      {
        return new MessageSearchResultList[0];
      }

      // Get the list of topics to search in.
      FindAnswersTopicList[] topicList = null;
      if (recursive.Get())
      {
        // In recursive mode, the selected topic's subtree from the table is searched.
        topicList = panelTopics.GetTree(state.selectedTopicID).KeepNotNull();
      }

      // Fall back to just the selected topic.
      topicList = topicList.KeepNotNull<FindAnswersTopicList[]>(new[] { topic });


      // Get the articles.
      var articles = new MessageSearchResult();
      // Once the search panel has been submitted, its term-plus-topic query is used instead of the
      // plain topic filter.
      if (panelSearch.requestSubmitted.Get())
      {
        // Search for the the search term within the selected topics.
        // Search up to 25 articles from the selected page number and return the page number.  
        articles = panelSearch.GetAnswers(topicList, pageNumber, articlesPerPage, sortOrder, useCached);
      }
      else
      {
        // One find-answer field per topic, all in a single group, matching the topic group the
        // search panel builds.
        var fields = new List<SearchParameterField>();
        foreach (var topic0 in topicList)
        {
          var field = new SearchParameterField();
          field.fieldID = "find-answer";
          field.searchString = topic0.topicID;
          field.where = "entire";
          fields.Add(field);
        }
        var group = new SearchGroup();
        group.field = fields.ToArray();
        var advanced = new SearchAdvancedParameter();
        advanced.group = new[] { group };
        // Unlike the search path, this call passes displayArticleID to the proxy.
        articles = Page.proxy.FindAnswersSearch(advanced, articlesPerPage, pageNumber, sortOrder, useCached, state.displayArticleID).KeepNotNull();
      }

      // Remember the result Count.
      state.resultCount = articles.resultCount;
      // The server might/should fix the page number.
      pageNumber = articles.pageNumber;
      return articles.result;
    }
    #endregion

    #region Create.IContainer
    //==========================================================================================
    public string GetSegmentID()
    {
      // The selected topic is looked up again and passed through KeepNotNull before segmentID is
      // read.
      return panelTopics.GetItem(state.selectedTopicID).KeepNotNull().segmentID;
    }

    //==========================================================================================
    public string GetTopicID()
    {
      // Returns the table item's topicID, not the stored selection string, after the same lookup.
      return panelTopics.GetItem(state.selectedTopicID).KeepNotNull().topicID;
    }

    //==========================================================================================
    public void ActionDone()
    {
      // Be (and stay) on the current page.
      // Nothing about the current state of this tab changes.
      Page.ResetLists(PageCommon.clearListTopics, null);
      // After a create, the topic counts and answers are out of date, so both are reset while the
      // selected topic and article stay in state.
      answerList.Clear();
      Update();
    }
    #endregion

    #region Search.IContainer
    //==========================================================================================
    public void ClearResults()
    {
      // The user just submitted a new search.
      answerList.Clear();
      // A new search invalidates the cached answer list.
      Update();
    }
    #endregion

    #region Login.ILoginEvent
    //==========================================================================================
    public void UserLogout()
    {
      // Login state can change what the proxy returns, so logout and login make the same reset as
      // ActionDone.
      Page.ResetLists(PageCommon.clearListTopics, null);
      answerList.Clear();
      Update();
    }

    //==========================================================================================
    public void UserLogin()
    {
      // Same reset as logout.
      Page.ResetLists(PageCommon.clearListTopics, null);
      answerList.Clear();
      Update();
    }
    #endregion
  }
}
