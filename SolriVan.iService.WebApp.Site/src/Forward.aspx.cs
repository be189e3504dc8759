/*
 * Hosts the Forward.Main panel under the compose tab, creating it in Page_Load. It always shows
 * the panel at load-complete and renders it at pre-render, with no login check on this page. The
 * page is the panel's container and contributes no extra options.
 */
using System;
using System.Collections.Generic;

namespace SolriVan.iService.WebApp.Site
{
	public class Forward : WebAppPage, WebApp.PageObject.Forward.Main.IContainer
	{
		public WebApp.PageObject.Forward.Main panelMain;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.ScriptManager ScriptManager1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderMain;

		public Forward() : base(NavTop.NavTopTab.Compose)
		{
		}

		public override void Page_InitComplete(Object sender, EventArgs args)
		{
			// This matches the "_" ID given to the panel when it is created.
			ID = "_";
			base.Page_InitComplete(sender, args);
		}

		public override void Page_Load(Object sender, EventArgs args)
		{
			base.Page_Load(sender, args);

			panelMain = new WebApp.PageObject.Forward.Main("_", this, this);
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
		}
	}
}
