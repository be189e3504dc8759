/*
 * Shows a "Create Answer" button. Clicking it toggles a view state flag that opens an AnswerEdit
 * editor inside a tab frame with a Cancel link. The showCreate flag drives both phases:
 * Page_LoadComplete shows the editor only when this panel is visible and the flag is set, and
 * Page_Render writes either the button or the open frame. When the editor saves, it calls back
 * into Save_Click. That method sends the collected details to the proxy's FindAnswersCreate and
 * shows any errors. On success it closes the form, tells the parent through ActionDone and clears
 * the editor. Segment and topic IDs are passed through from the parent container.
 */
using SampleProxy.iService;
using Sample;

namespace SolriVan.iService.WebApp.PageObject.FindAnswers
{
  // 'Create' tab - Shown to Find Answer Admins.
  public class Create : PageObjectDynamic, AnswerEdit.IContainer, MessageQueue.MessageAction.IContainer
  {
    #region IContainer
    //==========================================================================================
    public interface IContainer
    {
      /// <summary>
      /// Supplies the segment ID that GetSegmentID hands to message actions; Main reads it from its
      /// selected topic.
      /// </summary>
      string GetSegmentID();
      string GetTopicID();
      /// <summary>
      /// Called only after a successful save, so the parent can reload its topic and answer lists.
      /// </summary>
      void ActionDone();
    }
    #endregion    

    // Parent container.
    Create.IContainer container;

    // Sub panel elements.
    public ButtonTab<Tab> tabCreate;
    /// <summary>
    /// The create button and the tab share the same ID + "Create" string; the button's click runs
    /// Create_Click.
    /// </summary>
    public Button createAnswer;
    public Button cancel;
    public AnswerEdit answerEdit;

    /// <summary>
    /// True while the create form is open. It starts false, so a fresh page shows only the button.
    /// </summary>
    public ViewStateVar<bool> showCreate;
    
    //==========================================================================================
    public Create(string ID, PageCommon Page, Create.IContainer container) : base(ID, Page)
    {
      this.container = container;
    }
    
    //==========================================================================================
    public override void Page_Load()
    {
      base.Page_Load();
      // Created in Page_Load rather than the constructor, using the Page passed in; the key is ID
      // + "Show".
      showCreate = new ViewStateVar<bool>(ID + "Show", false, Page);

      //--------------------------------------
      // Create widgets.
      tabCreate = new ButtonTab<Tab>(ID + "Create", this, "Create Answer", null, Tab.create);
      createAnswer = new Button(ID + "Create", this, "Create Answer", "create-button", "Create", Create_Click);
      cancel = new Button(ID + "Cancel", this, "Cancel", "cancel-button", "Cancel", Cancel_Click);
      // The editor gets this object as its container, so its callbacks (GetTopicID, Save_Click,
      // ShowPropertyGroupHeader, ShowStockResponses) come back here.
      answerEdit = new AnswerEdit(ID + "_Edit", Page, this);

      //---------------------------------------
      // Let all this stuff load itself.
      answerEdit.Page_Load();
    }

    //=====================================================================================
    public void Page_LoadComplete()
    {
      // If you aren't loading items for this tab, don't do any work. 
      // Note: If you don't do this it might really thrash the server.
      if (IsVisible() && showCreate.Get())
      {
        // A placeholder is added and LastSpot is passed to Show, the same pairing Main uses for
        // each of its sub panels.
        AddPlaceholder();
        answerEdit.Show(true, LastSpot());
      }
      // Base and editor LoadComplete run whether or not the form is open; only the editor's Show
      // depends on the flag.
      base.Page_LoadComplete();
      answerEdit.Page_LoadComplete();
    }

    //=====================================================================================
    // This is where you generate the HTML for this panel.
    public void Page_Render()
    {
      if (!IsVisible()) return;

      var html = new System.Text.StringBuilder();
      AppendLine(html, "<div class=\"answer-create\">");
      if (!showCreate.Get())
      {
        // Closed state: only the create button image is written.
        FormatLine(html, "    {0}", createAnswer.HtmlImage(true, true));
      }
      else
      {
        // Open state: the tab frame is opened and the buffered markup is flushed before the cancel
        // link is added.
        RenderTabs12Open(ref html, null, null, tabCreate.HtmlPageTab(null, Tab.create));
        WriteHtml(ref html);
        FormatLine(html, "    {0}", cancel.HtmlLinkAjax(true));
        RenderTabs3Close(ref html);
      }
      AppendLine(html, "</div>");
      WriteHtml(ref html);

      // The editor renders after this panel's wrapper markup has been written.
      answerEdit.Page_Render();
    }

    //==========================================================================================
    protected void Create_Click()
    {
      // Toggles rather than sets, so a second click on the button closes the form again.
      showCreate.Set(!showCreate.Get());
      Update();
    }
    //==========================================================================================
    void Cancel_Click()
    {
      // Don't save anything.  Just forget it.
      showCreate.Set(false);
      // Cancel only closes the form; the editor fields are not cleared here, unlike after a save.
      Update();
    }
    
    #region MessageQueue.MessageAction.IContainer
    //==========================================================================================
    public string GetSegmentID(MessageQueue.MessageAction panel)
    {
      // The panel argument is ignored; the value comes straight from the parent.
      return container.GetSegmentID();
    }
    #endregion

    #region IContainer
    //==========================================================================================
    public string GetTopicID(AnswerEdit panel)
    {
      return container.GetTopicID();
    }

    //==========================================================================================
    public void Save_Click(AnswerEdit panel)
    {
      var pars = new FindAnswersSetDetails();
      panel.GetDetails(pars);
      // Errors from the result are shown before the success check, so they appear whether or not
      // the create worked.
      var result = Page.proxy.FindAnswersCreate(pars).KeepNotNull();
      Page.ShowErrors(result.errors);
      // On failure the form stays open with its fields intact, so the user can correct them and
      // save again.
      if (!result.success)
      {
        return;
      }
      showCreate.Set(false);

      // Tell the container that we have finished.  It should update the list.
      container.ActionDone();
      // Fields are cleared only after a successful save, so the next open starts empty.
      answerEdit.ClearFields();
      Update();
    }
    #endregion

    //==========================================================================================
    public bool ShowPropertyGroupHeader()
    {
      // The editor asks this; the create form always shows the property group header.
      return true;
    }

    //==========================================================================================
    public bool ShowStockResponses()
    {
      // Stock responses are never offered when creating an answer.
      return false;
    }

    #region Tab
    //==========================================================================================
    public enum Tab
    {
      create
    }
    #endregion
  }
}
