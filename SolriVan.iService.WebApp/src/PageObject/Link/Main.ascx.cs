/*
 * Records mass-mailing link clicks and redirects the visitor to the returned URL. Once loading
 * completes and the control is visible, it reads the request parameters, reports the click through
 * the page proxy and redirects, possibly appending the parameters. Visitors who are not logged in
 * and are not redirected see the login panel.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Reflection;
using System.Web.Security;
using Sample;
using Pointer = Sample.Pointer;

namespace SolriVan.iService.WebApp.PageObject.Link
{
	public class Main : PageObjectDynamic
	{
		string mailingListName = null;

		public Main(string ID, PageCommon Page) : base(ID, Page) { }
		
		public override void Page_Load() {
			base.Page_Load();
		}

		public void Page_LoadComplete() {
			if ( IsVisible() ) {
				string id = Pointer.KeepNotNull(Page.Request.Params["id"]).Trim();
				string contact = Pointer.KeepNotNull(Page.Request.Params["contact"]).Trim();
				string value = Pointer.KeepNotNull(Page.Request.Params["value"]).Trim();
				string hash = Pointer.KeepNotNull(Page.Request.Params["hash"]).Trim();
				// The proxy is called only when id or hash is non-empty.
				if ( id.Length > 0 || hash.Length > 0 ) {
					SampleProxy.iService.MassMailingLinkClickResult result = Pointer.KeepNotNull( Page.proxy.MassMailingLinkClick(id, contact, value, hash) );
					result.urlRedirect = Pointer.KeepNotNull(result.urlRedirect);
					if ( result.success && result.urlRedirect.Length > 0 ) {
						if ( result.addLinkParams ) {
							// For example, "p?a=1" with id 5 becomes "p?a=1&linkID=5&contactID=…".
							result.urlRedirect = String.Format("{0}{1}linkID={2}&contactID={3}&value={4}&hash={5}", result.urlRedirect, result.urlRedirect.Contains("?") ? "&" : "?", id, contact, value, hash);
						}
						DoRedirect(result.urlRedirect);
					}
					
				}

				if ( !Page.loggedIn.isLoggedIn ) {
					Page.panelLogin.ShowLogin();
				}
			}
			base.Page_LoadComplete();
		}

		private void DoRedirect(string url) {
			// The length check protects Substring. For example, "unsubscribe:news" sets
			// mailingListName to "news" and the URL to "f/unsubscribe?name=news".
			if ( url.Length >= 12 && Compare.Comp("unsubscribe:", url.Substring(0, 12)) ) {
				mailingListName = url.Substring(12);
				url = String.Format("f/unsubscribe?name={0}", mailingListName);
			}
			// Passing true ends the response, so the login check in Page_LoadComplete is skipped.
			Page.Response.Redirect(url, true);
		}

		public void Page_Render() {
			if( !IsVisible() ) { return; }
			StringBuilder sb = new StringBuilder();

			AppendLine(sb as StringBuilder, "<div class=\"link-main\">");
			AppendLine(sb as StringBuilder, "</div>");

			WriteHtml(ref sb);
		}


    }
}
