/*
 * Hosts the FindAnswers.Main panel for the find-answers tab, creating it in Page_Load, showing it
 * at load-complete and rendering it at pre-render. Unlike the admin page, it shows the panel
 * whatever the login state. It relays the ILoginEvent login and logout callbacks straight to the
 * panel.
 */
using System;
using System.Collections.Generic;

namespace SolriVan.iService.WebApp.Site
{
	public class FindAnswers : WebAppPage, WebApp.PageObject.FindAnswers.Main.IContainer, PageObject.Login.ILoginEvent
	{
		public WebApp.PageObject.FindAnswers.Main panelMain;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.ScriptManager ScriptManager1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderMain;

		public FindAnswers() : base(NavTop.NavTopTab.FindAnswers)
		{
		}

		public override void Page_InitComplete(Object sender, EventArgs args)
		{
			ID = "_";
			base.Page_InitComplete(sender, args);
		}

		public override void Page_Load(Object sender, EventArgs args)
		{
			base.Page_Load(sender, args);

			panelMain = new WebApp.PageObject.FindAnswers.Main("_", this, this);
			panelMain.Page_Load();
		}

		public override void Page_LoadComplete(Object sender, EventArgs args)
		{
			base.Page_LoadComplete(sender, args);

			//show all or show main (depending on login status)
			panelMain.Show(true, PlaceHolderMain.Controls);
			panelMain.Page_LoadComplete();
		}

		public void Page_PreRender(Object sender, EventArgs e)
		{
			base.Page_PreRender(sender, e);

			panelMain.Page_Render();
		}

		public override void AddOptions(List<string> options, params Object[] arguments)
		{
			// panelMain is assigned only in Page_Load, so option requests must arrive after that
			// step.
			panelMain.AddOptions(options, arguments);
		}

		public void UserLogout()
		{
			panelMain.UserLogout();
		}

		public void UserLogin()
		{
			panelMain.UserLogin();
		}

		string WebApp.PageObject.FindAnswers.Main.IContainer.MakeURL(List<object> arguments)
		{
			return MakeURL(arguments);
		}
	}
}
