/*
 * Signs an agent in from the Windows identity and sets up the session, then redirects to
 * messagequeue on success or to Default.aspx otherwise; the login message is discarded.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SolriVan.iService.WebApp.Site
{
	public class Agent : WebAppPage
	{
		public Agent() : base(NavTop.NavTopTab.MessageQueue)
		{
		}

		public override void Page_Load(Object sender, EventArgs args)
		{
			base.Page_Load(sender, args);
			SetupProxy();

			string message = "";
			AgentLogin_Click(ref message);
			Page.SetupSession();

			if (Page.loggedIn.isLoggedIn)
			{
				Response.Redirect("messagequeue", false);
			}
			else
			{
				Response.Redirect("Default.aspx", true);
			}
		}
	}
}
