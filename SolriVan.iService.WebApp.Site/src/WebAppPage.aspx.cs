/*
 * Base page for the site's WebApp pages: it passes the nav tab to PageCommon and holds the session
 * ID exposed through ISessionOwner. It also offers AgentLogin_Click, which signs in the
 * Windows-authenticated user through a login object that is given this page.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SolriVan.iService.WebApp.Site
{
	public class WebAppPage : PageCommon, WebService.ISessionOwner, WebApp.PageObject.Login.ILoginAgent
	{
		private WebService.SessionID ourSessionID = null;

		public WebAppPage(NavTop.NavTopTab tab) : base(tab)
		{
		}

		private static string nameAgentLogin_Click;
		public void AgentLogin_Click(ref string message)
		{
			Shared.Context filter = new Shared.Context(null, ref nameAgentLogin_Click);
			Shared.IError error = new Shared.UserErrorImpl(Shared.Report.CreateReport(filter));

			string windowsUserName = User.Identity.Name;
			message = "";

			if (User.Identity.IsAuthenticated && windowsUserName != null)
			{
				message = "NTLM Authenticated (" + windowsUserName + ")";
				WebService.Services.Login.Login login;
				login = new WebService.Services.Login.Login(Sample.Proxy.RequestHost(Request.Url, Request.Headers), this, Request.UserHostAddress);
				// Success needs the login call to return true and a non-empty session GUID
				// afterwards. The GUID then goes into the sid cookie, and the message reads, for
				// example, "NTLM Authenticated (DOMAIN\name) - Success".
				if (!login.LoginWindowsUser(windowsUserName, error, filter) || Session == null || Session.sessionGuid == null || Session.sessionGuid == "")
				{
					message += " - User Name Unrecognized";
				}
				else
				{
					Response.Cookies["sid"].Value = Session.sessionGuid;
					message += " - Success";
				}
			}
			else
			{
				message = "No NTLM Authentication";
			}
		}
		public WebService.SessionID Session
		{
			get
			{
				return ourSessionID;
			}
			set
			{
				ourSessionID = value;
			}
		}
	}
}
