/*
 * Sets up the site when the application starts. It maps each public URL to Form.aspx with route
 * data tokens that carry a fixed form ID and a root path. It also starts two background threads,
 * one for agent logout and one for interaction purging. At application end it sets each process's
 * static quit flag and waits up to five seconds for both threads to stop before aborting them.
 */
using System;
using System.Runtime;
using System.Threading;
using System.Web;
using System.Web.Routing;
using SolriVan.Shared;
using SolriVan.Shared.iService.Processes;

namespace SolriVan.iService.WebApp.Site
{
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// These are static so Application_End can reach the threads started in Application_Start.
		/// </summary>
		public static Thread agentLogoutThread;
		public static Thread interactionPurgeThread;

		protected void Application_Start(object sender, EventArgs e)
		{
			// The last argument is the data token dictionary, which Form.DisplayForm reads for Id
			// and rootPath; "f/{Id}" instead takes the ID from the URL and uses the root path
			// "../".
			RouteTable.Routes.MapPageRoute("default", "default", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "webapp" } });
			RouteTable.Routes.MapPageRoute("customerinfo", "customer-info", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "customer-info" } });
			RouteTable.Routes.MapPageRoute("messagequeue", "messagequeue", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "messagequeue" } });
			RouteTable.Routes.MapPageRoute("manage", "manage", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "manage" } });
			RouteTable.Routes.MapPageRoute("findanswers", "findanswers", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "findanswers" } });
			RouteTable.Routes.MapPageRoute("myaccount", "myaccount", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "myaccount" } });
			RouteTable.Routes.MapPageRoute("admin", "admin", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "admin" } });
			RouteTable.Routes.MapPageRoute("oauth", "oauth", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "oauth" } });
			RouteTable.Routes.MapPageRoute("f", "f/{Id}", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "../" } });
			// extrapath catches any deeper segments so Form.DisplayForm can add one "../" per
			// segment to the root path.
			RouteTable.Routes.MapPageRoute("fwithextra", "f/{Id}/{*extrapath}", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "../" } });
			RouteTable.Routes.MapPageRoute("vueapp", "app", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "vueapp" } });
			// Both app routes serve the same "vueapp" form, with or without a trailing path.
			RouteTable.Routes.MapPageRoute("vueappwithpath", "app/{*extrapath}", "~/Form.aspx", false, null, null, new RouteValueDictionary { { "rootPath", "" }, { "Id", "vueapp" } });

			//startup the Agent logout thread
			AgentLogout agentLogoutProcess = new AgentLogout();
			agentLogoutThread = new Thread(new ThreadStart(agentLogoutProcess.AgentLogoutThreadMain));
			agentLogoutThread.Name = "Agent Logout";
			agentLogoutThread.Start();

			//startup the Interaction purge thread
			InteractionPurge interactionPurge = new InteractionPurge();
			interactionPurgeThread = new Thread(new ThreadStart(interactionPurge.InteractionPurgeThreadMain));
			interactionPurgeThread.Name = "Interaction Purge";
			interactionPurgeThread.Start();
		}

		protected void Session_Start(object sender, EventArgs e)
		{
		}

		protected void Application_BeginRequest(object sender, EventArgs e)
		{
		}

		protected void Application_AuthenticateRequest(object sender, EventArgs e)
		{
		}

		protected void Application_Error(object sender, EventArgs e)
		{
		}

		protected void Session_End(object sender, EventArgs e)
		{
		}

		protected void Application_End(object sender, EventArgs e)
		{
			//wait on the Agent logout and Interaction purge threads so they don't linger after the application exits
			AgentLogout.quit = true;
			InteractionPurge.quit = true;
			DateTime abort = DateTime.Now.AddSeconds(5);
			// The loop runs while either thread is still alive; once five seconds pass, both
			// threads are aborted and the wait ends.
			while ((!agentLogoutThread.IsAlive && !interactionPurgeThread.IsAlive) == false)
			{
				if (DateTime.Now >= abort)
				{
					agentLogoutThread.Abort();
					interactionPurgeThread.Abort();
					break;
				}
			}
		}
	}
}
