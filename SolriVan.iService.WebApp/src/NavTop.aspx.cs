/*
 * Builds the top navigation markup and greeting for a page. The constructor records which tab is
 * selected. ShowTabs must then run to fill the public fields: it sets the login and logout flags,
 * builds a table of three tabs and sets the greeting. It calls GenerateTabHTML once per tab, which
 * drops any tab the page's access rights don't grant.
 */
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SolriVan.iService.WebApp
{
	public class NavTop
	{
		public enum NavTopTab
		{
			Default, CustomerInfo, MessageQueue, FindAnswers, AskAQuestion, MyAccount, Admin, None, Blank, Home, Compose
		}
		public NavTopTab whichTab;
		public bool showLogout;
    public string tabsHtml = "{0}";
    public bool showLogin = true;
		public string helloMessage = "";

		public NavTop(NavTopTab whichTab)
		{
			this.whichTab = whichTab;
		}

    public void ShowTabs(PageCommon page)
    {
			// The Blank tab hides both login and logout; otherwise exactly one shows, depending on
			// login state.
			showLogin = !(page.loggedIn.isLoggedIn || whichTab == NavTopTab.Blank);
			showLogout = page.loggedIn.isLoggedIn && whichTab != NavTopTab.Blank;

			tabsHtml = @"
  <table class=""nav-buttons""><tr>" 
    + GenerateTabHTML(page, whichTab == NavTopTab.CustomerInfo, "cust-info", "custinfo", "cust-info-search", "Tab.Top.CustomerInfo", "Customer Info", "tabCustomerInfo") 
    + GenerateTabHTML(page, whichTab == NavTopTab.MessageQueue, "message-queue", "messagequeue", "messagequeue-myqueue", "Tab.Top.MessageQueue", "Message Queue", "tabMessageQueue")
    + GenerateTabHTML(page, whichTab == NavTopTab.FindAnswers, "find-answers", "findanswers", "find-answers", "Tab.Top.FindAnswers", "Find Answers", "tabFindAnswers")
    + @"
  </tr></table>
";
	// For Blank, the table built above is discarded, so no tabs render.
	if(whichTab == NavTopTab.Blank) tabsHtml = "";

      // The contact name is HTML-encoded; an empty name gives an empty greeting.
      helloMessage = page.loggedIn.contactName.Length > 0 && whichTab != NavTopTab.Blank ? "Hello, " + HttpUtility.HtmlEncode(page.loggedIn.contactName) + "!" : "";
    }

    public string GenerateTabHTML(PageCommon page, bool selected, string tabClass, string tabID, string tabUrl, string rightName, string imgAlt, string id)
    {
      // A missing right returns an empty string, so that tab's cell is left out of the row.
      if (!(page.accessRights.Has(rightName))) return "";
      // The link is rootPath followed by the tabUrls entry, and the anchor gets class "on" only
      // when selected.
      return string.Format(@"
    <td class=""{0}""><a{5} id=""{6}"" href=""{3}{2}""><img alt=""{4}"" src=""{3}images/nothing.png"" /></a></td>", tabClass, tabID, page.tabUrls[tabUrl], page.rootPath, imgAlt, !selected ? @" class=""off""" : @" class=""on""", id);
    }
	}
}
