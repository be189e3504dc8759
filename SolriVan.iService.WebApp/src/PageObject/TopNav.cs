/*
 * Renders the top navigation bar as raw HTML. After the base load, rendering stops if IsVisible
 * returns false. Otherwise it builds the broadcast banner, the error banner and the logo bar in a
 * StringBuilder and assigns the result to html.Text.
 */
using System.Text;

using Sample;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject
{
	public class TopNav: PageObjectSimple
	{
		public TopNav(string ID, PageCommon Page): base(ID, Page) { }
		
		public override void Page_Load() {
			base.Page_Load();
		}
		
		public void Page_LoadComplete() {
			IsVisible();
		}
		
		public void Page_Render() {
			if (!IsVisible())
				return;
			
			StringBuilder sb = new StringBuilder();
			
			FormatLine(sb, "<div id=\"broadcast\" class=\"broadcast ng-cloak\">{0}</div>", Page.loggedIn.KeepNotNull().broadcastMessage.KeepNotNull());
			FormatLine(sb, "<div id=\"error-messages\" class=\"error-messages ng-cloak\">{0}</div>", Page.errorsEncoded);

			AppendLine(sb, "<div id=\"logobar\" ng-controller=\"ControllerLogoBar\" class=\"ng-cloak\">");
			AppendLine(sb, "    <div class=\"logo-image\"><a id=\"tabDefault\" href=\"" + Page.tabUrls["default"] + "\"><img alt=\"iService Home Page\" src=\"images/nothing.png\" /></a></div>");
			// tabsHtml is placed inside the logo bar div as markup that is already formed.
			FormatLine(sb, "    {0}", Page.navTop.tabsHtml);
			AppendLine(sb, "</div>");
			
			// The page only gets the markup through html.Text.
			html.Text = sb.ToString();
		}
	}
}
