/*
 * A two-step "Forward To External Agent" control. The first click on the forward link only sets
 * the opened flag; after that the control shows an email box and a notification dropdown.
 * Page_LoadComplete fills the dropdown once it is opened and still empty. It adds a "-- Select A
 * Notification --" entry keyed "inst", then the container topic's AgentNotification auto
 * responses, de-duplicated by responseID and sorted by name. Choosing a notification removes the
 * "inst" entry, which lets Page_Render show "Forward Now". A second click builds a Forward.aspx
 * URL in the current page's folder and passes the address, the chosen response ID and that URL to
 * the container.
 */
using System;
using System.Collections.Generic;
using SampleProxy;
using SampleProxy.iService;
using Sample;


namespace SolriVan.iService.WebApp.PageObject.MessageQueue
{
  public class ForwardToExternal : PageObjectSimple
  {
    #region IContainer
    //==========================================================================================
    public interface IContainer
    {
      void ForwardExternal_Click(string agentAddress, string notifyID, string forwardURL);
      /// <summary>
      /// The topic used to filter which notifications are offered.
      /// </summary>
      string GetTopicID();
    }
    #endregion


    IContainer container;

    //================================================================
    protected Button forward;                                   // Button
    protected TextBox agentAddress;                             // TextBox
    protected Dropdown<AutoResponsesList> notifications;        // Dropdown
    /// <summary>
    /// Stays false until the first forward click, so the proxy query is not made for a closed
    /// control.
    /// </summary>
    protected ViewStateVar<bool> opened;
    //================================================================

    public bool justUpdated;    // Lets the PageObject know whether it needs to update.

    //==========================================================================================
    public ForwardToExternal(string ID, PageCommon Page, IContainer container) : base(ID, Page)
    {
      this.container = container;
    }


    //==========================================================================================
    public override void Page_Load()
    {
      base.Page_Load();
      opened = new ViewStateVar<bool>(ID + "Opened", false, Page);
      forward = new Button(ID + "Forward", this, "Forward To External Agent...", "forward-external", "Forward", Forward_Click);
      agentAddress = new TextBox(ID + "Address", this, "", "agent-address");
      // clearListAutoResponses is the list key this dropdown's data is grouped under.
      notifications = new Dropdown<AutoResponsesList>(ID + "Notifications", this, "notifications", "responseID", "name", PageCommon.clearListAutoResponses, "NotifySelect", Notify_Select, true);
    }
    //=====================================================================================
    public void Page_LoadComplete()
    {
      // Data is loaded only when the control is open and the dropdown holds nothing yet.
      if (opened.Get() && notifications.Get() == null)
      {
        notifications.SetData(notifications.Alloc("inst", "-- Select A Notification --"));

        var filtered = new List<AutoResponsesList>();
        var added = new StringSet();

        var autos = Page.proxy.AutoResponsesFiltered(Proxy.AutoResponsesFilter(Util.Strings("AgentNotification"), null, container.GetTopicID(), null, true)).KeepNotNull();
        foreach (var resp in autos)
        {
          // Null names and IDs are replaced before being used as the set key and the sort key.
          resp.name = resp.name.KeepNotNull();
          resp.responseID = resp.responseID.KeepNotNull();
          // If two responses share a responseID, only the first one returned is kept.
          if (!added.Has(resp.responseID))
          {
            filtered.Add(resp);
            added.Add(resp.responseID);
          }
        }

        autos = filtered.ToArray();
        // Sorted by name with culture-sensitive string.Compare; the "inst" entry was added earlier
        // and stays first.
        System.Array.Sort(autos, (left, right) =>
        {
          return string.Compare(left.name, right.name);
        });

        notifications.AddData(autos);
        //-----------------------------------------------
        notifications.Select("inst");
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
        FormatLine(text, "Forward To External Agent<br />Email Address: {0}", agentAddress.Html());
        FormatLine(text, "<br />{0}", notifications.Html());

        // 'Forward Now' - Shown after at least one item was selected.
        if (!notifications.Selected().Comp("inst"))
        {
          // The same button is relabelled, so the second click goes to the send path of
          // Forward_Click.
          forward.SetText("Forward Now");
          FormatLine(text, "<br />{0}", forward.HtmlLinkPost());
        }
      }
      // Output goes into the html control's Text rather than through WriteHtml.
      html.Text = text.ToString();
    }

    //==========================================================================================
    void Notify_Select()
    {
      // Removing "inst" stops the placeholder being reselected and makes Render show the "Forward
      // Now" link.
      notifications.RemoveItem("inst");
      notifications.EnsureSomethingSelected();
      Update();
      justUpdated = true;
    }

    //==========================================================================================
    void Forward_Click()
    {
      // The first click only opens the form; nothing is forwarded yet.
      if (!opened.Get())
      {
        opened.Set(true);
        justUpdated = true;
        Update();
        return;
      }
      string urlPage = Page.Request.Url.ToString();
      // The URL is cut just after ".aspx", matched case-insensitively, which drops any query
      // string. For example, "/app/Queue.aspx?x=1" becomes "/app/Queue.aspx".
      var lastIndex = urlPage.IndexOf(".aspx", StringComparison.OrdinalIgnoreCase);
      if (lastIndex != -1)
      {
        urlPage = urlPage.Substring(0, lastIndex + ".aspx".Length);
      }

      // The URL is then cut after its last slash, so "/app/Queue.aspx" becomes "/app/", the folder
      // that Forward.aspx is appended to.
      lastIndex = urlPage.LastIndexOf("/");
      if (lastIndex != -1)
      {
        urlPage = urlPage.Substring(0, lastIndex + 1);
      }

      // Tell the server to put the message ID in the buildURL portion.
      urlPage = urlPage + "Forward.aspx?id=$value -forwardexternal(guid)$";
      // Passes the typed address, the selected responseID and the built URL; the address is not
      // checked here.
      container.ForwardExternal_Click(agentAddress.Get(), notifications.Selected(), urlPage);
    }
  }
}
