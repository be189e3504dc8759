using System.Collections.Generic;
using System.Text;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.FindAnswers
{
  // This is the 'SEARCH TOPICS' tab of the Find Answers panel.
  public class Search : PageObjectDynamic
  {
    #region IContainer
    //==========================================================================================
    public interface IContainer
    {
      void ClearResults();
    }
    #endregion    

    // Parent container.
    Search.IContainer container;

    // Sub panel elements.
    public ButtonTab<Tab> tabSearch;
    public TextBox term;
    public Button search;

    // In account, see if the user typed in a search. clicked or pressed enter.
    // Only then should the list of matching topics be dispalyed.
    public ViewStateVar<bool> requestSubmitted;
    
    //==========================================================================================
    public Search(string ID, PageCommon Page, Search.IContainer container) : base(ID, Page)
    {
      this.container = container;
    }
    
    //==========================================================================================
    public override void Page_Load()
    {
      base.Page_Load();
      requestSubmitted = new ViewStateVar<bool>(ID + "Submitted", false, Page);

      //--------------------------------------
      // Create widgets.
      tabSearch = new ButtonTab<Tab>(ID + "Tab", this, "Topic Search", null, Tab.search);
      term = new TextBox(ID + "Term", this, "", "search-term");
      search = new Button(ID + "Search", this, "Search", "search-button", "Search", Search_Click);

      // Connect textbox and buttons.
      term.enterButton = search;
    }

    //=====================================================================================
    public void Page_LoadComplete()
    {
      // This is called for its side effect only; the result is ignored.
      IsVisible();
      base.Page_LoadComplete();
    }

    //=====================================================================================
    // This is where you generate the HTML for this panel.
    public void Page_Render()
    {
      if (!IsVisible()) return;

      var html = new StringBuilder();
      AppendLine(html, "<div class=\"search\">");
      RenderTabs12Open(ref html, null, null, tabSearch.HtmlPageTab(null, Tab.search));
      AppendLine(html, "    <div class=\"field-label\">SEARCH TERM</div>");
      FormatLine(html, "    {0}", term.Html());
      // Make sure to focus in on the term in the wehb page.
      Page.bodyAttributes = string.Format("onload=\"javascript:variablePicker.element('{0}').focus();\"", term.ID);
      FormatLine(html, "    <div class=\"search-button\">{0}</div>", search.HtmlImage());
      RenderTabs3Close(ref html);
      AppendLine(html, "</div>");
      WriteHtml(ref html);
    }

    //==========================================================================================
    protected void Search_Click()
    {
      requestSubmitted.Set(true);

      // Tell the 'Answers' tab to reset.
      container.ClearResults();
    }


    //==========================================================================================
    public void AddOptions(List<string> options, params object[] arguments)
    {
      // Don't save any search parameters.
    }

    //==========================================================================================
    public MessageSearchResult GetAnswers(FindAnswersTopicList[] topics, int pageNumber, int articlesPerPage, ThreadSortColumn[] sortOrder, bool useCached)
    {
      var advanced = new SearchAdvancedParameter();

      //-------------------------------------------------------
      // Search for all terms, any field, in any of the selected topics.
      var groups = new List<SearchGroup>();
      var fields = new List<SearchParameterField>();
      foreach (var topic0 in topics)
      {
        var field = new SearchParameterField();
        field.fieldID = "find-answer";
        field.searchString = topic0.topicID;
        field.where = "entire";
        fields.Add(field);
      }
      var groupTopics = new SearchGroup();
      groupTopics.field = fields.ToArray();

      groups.Add(groupTopics);

      //-------------------------------------------------------
      // Search terms anywhere in the subject, body or note.
      var field1 = new SearchParameterField();
      field1.fieldID = "subject";
      field1.searchString = term.Get();
      field1.where = "anywhere";
      var field2 = new SearchParameterField();
      field2.fieldID = "body";
      field2.searchString = term.Get();
      field2.where = "anywhere";
      var field3 = new SearchParameterField();
      field3.fieldID = "note";
      field3.searchString = term.Get();
      field3.where = "anywhere";

      var group1 = new SearchGroup();
      group1.field = new[] { field1, field2, field3 };

      groups.Add(group1);

      //-------------------------------------------------------
      // AND the groups together.
      advanced.group = groups.ToArray();

      // A null article ID is passed, so searches never pin a displayed article.
      return Page.proxy.FindAnswersSearch(advanced, articlesPerPage, pageNumber, sortOrder, useCached, null).KeepNotNull();
    }

    #region Tab
    //==========================================================================================
    public enum Tab
    {
      search
    }
    #endregion    
  }
}
