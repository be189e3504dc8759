using SampleProxy.iService;
using Sample;


namespace SolriVan.iService.WebApp.PageObject.MessageQueue
{
  public class ForwardToSegment : PageObjectSimple
  {
    #region IContainer
    //==========================================================================================
    public interface IContainer
    {
      void ForwardSegment_Click(string segmentID, string mailboxID);
    }
    #endregion


    IContainer container;

    //==========================================================================================
    protected Button forward;                                   // Button
    protected Dropdown<SegmentsList> segments;           // Dropdown
    protected Dropdown<MailboxesList> mailboxes;         // Dropdown
    protected ViewStateVar<bool> opened;
    //==========================================================================================

    public bool justUpdated;    // Lets the PageObject know whether it needs to update.

    //==========================================================================================
    public ForwardToSegment(string ID, PageCommon Page, IContainer container) : base(ID, Page)
    {
      this.container = container;
    }


    //==========================================================================================
    public override void Page_Load()
    {
      base.Page_Load();
      opened = new ViewStateVar<bool>(ID + "Opened", false, Page);
      forward = new Button(ID + "Forward", this, "Forward To Segment...", "forward-segment", "Forward", Forward_Click);
      segments = new Dropdown<SegmentsList>(ID + "Segments", this, "combo-in-menu", "segmentID", "name", PageCommon.clearListSegments, "Segment", Segment_Select, true);
      mailboxes = new Dropdown<MailboxesList>(ID + "Mailboxes", this, "combo-in-menu", "mailboxID", "name", PageCommon.clearListMailboxes, "Mailbox", Mailbox_Select, true);
    }
    //=====================================================================================
    public void Page_LoadComplete()
    {
      if (opened.Get())
      {
        // The segment list is fetched only while the form is open and has no cached data, because
        // it is expensive to load.
        if (segments.Get() == null)
        {
          // Load the first part of the list.
          segments.SetData(segments.Alloc("inst", "-- Select A Segment --"));

          //***************************************************
          // EXPENSIVE!! Only Do this when the field is about
          // to be rendered.  Don't do work we don't display.
          //***************************************************
          segments.AddData(Page.proxy.SegmentsGetAll().KeepNotNull());

          // select the pointer
          segments.Select("inst");
          // Until a segment is chosen, the mailbox list holds only a prompt row.
          mailboxes.SetData(mailboxes.Alloc("inst", "-- Select A Segment --"));
        }
        
        // Since the change to the segment might have ocurred since the last update
        // it is necessary to repeat this step outside of the if above.
        if (HaveSelectedSegment() && mailboxes.Get() == null)
        {
          // Since there was a change, update the Mailbox menu.
          mailboxes.SetData(mailboxes.Alloc("inst", "-- Select A Mailbox --"), segments.Selected());
          //-----------------------------------------------
          mailboxes.AddData(mailboxes.Alloc("", "-- Default Mailbox --"));
          mailboxes.AddData(Page.proxy.MailboxesGetAll(segments.Selected()).KeepNotNull());
          //-----------------------------------------------
          mailboxes.Select("inst");
        }
      }
    }

    //==========================================================================================
    public void Page_Render()
    {
      if (!IsVisible()) return;

      var text = new System.Text.StringBuilder();
      if (!opened.Get())
      {
        FormatLine(text, "{0}", forward.HtmlLinkAjax());
      }
      else
      {
        // The segment list is rendered with "parentID", the same key passed when the prompt is
        // removed in Segment_Select.
        FormatLine(text, "Forward To Segment<br />{0}", segments.Html(true, "parentID"));

        // 'Forward Now' - Shown after a segment has been selected. It doesn't matter if
        // mailbox came back as '0'.
        if (HaveSelectedSegment())
        {
          FormatLine(text, "<br />{0}", mailboxes.Html());

          // 'Forward Now' - Shown after at least one item was selected.
          if (!mailboxes.Selected().Comp("inst"))
          {
            forward.SetText("Forward Now");
            FormatLine(text, "<br />{0}", forward.HtmlLinkPost());
          }
        }
      }
      html.Text = text.ToString();
    }

    //==========================================================================================
    bool HaveSelectedSegment()
    {
      return !segments.Selected().Comp("inst");
    }
    //==========================================================================================
    void Segment_Select()
    {
      // Item was selected
      segments.RemoveItem("inst", "parentID");
      // Clearing the mailboxes forces them to reload for the newly chosen segment.
      mailboxes.SetData(null);

      // Make sure we have a valid item selected.
      segments.EnsureSomethingSelected();
      Update();
      justUpdated = true;
    }

    //==========================================================================================
    void Mailbox_Select()
    {
      // Item was selected
      mailboxes.RemoveItem("inst");

      // Make sure we have a valid item selected.
      mailboxes.EnsureSomethingSelected();
      Update();
      justUpdated = true;
    }


    //==========================================================================================
    void Forward_Click()
    {
      // The first click only opens the form; the next click forwards the message to the chosen
      // segment and mailbox.
      if (!opened.Get())
      {
        opened.Set(true);
        justUpdated = true;
        Update();
        return;
      }
      container.ForwardSegment_Click(segments.Selected(), mailboxes.Selected());
    }
  }
}
