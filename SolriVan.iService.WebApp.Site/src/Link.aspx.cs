/*
 * Hosts the Link.Main panel under the message queue tab, creating it in Page_Load with only the
 * "_" ID and this page. It then shows the panel at load-complete and renders it at pre-render,
 * without any login check. The page contributes no options.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SolriVan.iService.WebApp.Site
{
	public class Link : WebAppPage 
	{
		public WebApp.PageObject.Link.Main panelMain;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected ScriptManager ScriptManager1;
		protected UpdatePanel UpdatePanel1;
		protected PlaceHolder PlaceHolderMain;

		public Link() : base(NavTop.NavTopTab.MessageQueue)
		{
		}

		public override void Page_InitComplete(Object sender, EventArgs args)
		{
			ID = "_";
			base.Page_InitComplete(sender, args);
		}

		public override void Page_Load(Object sender, EventArgs args)
		{
			base.Page_Load (sender, args);
			
			// Unlike the other panels here, this one is built without a container argument.
			panelMain = new WebApp.PageObject.Link.Main("_", this);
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
