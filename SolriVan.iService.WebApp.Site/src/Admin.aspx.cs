/*
 * Serves the admin area to signed-in users by building one Admin.Main panel per request and
 * driving it through the page lifecycle. InitComplete fixes the control ID, and Load copies route
 * values into Page.extraParams and loads the panel. LoadComplete and PreRender show and render the
 * panel only when Page.loggedIn reports a login. RequireLogin always answers true, and AddOptions
 * and MakeURL forward to the panel and to the base page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SolriVan.iService.WebApp.Site
{
	public class Admin : WebAppPage, WebApp.PageObject.Admin.Main.IContainer, WebApp.PageObject.Login.ILoginBehavior
	{
		public WebApp.PageObject.Admin.Main panelMain;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected ScriptManager ScriptManager1;
		protected UpdatePanel UpdatePanel1;
		protected PlaceHolder PlaceHolderMain;

		public Admin() : base(NavTop.NavTopTab.Admin)
		{
		}

		public override void Page_InitComplete(Object sender, EventArgs args)
		{
			// The same "_" is passed as the panel's ID in Page_Load, and it is set before the base
			// call runs.
			ID = "_";
			base.Page_InitComplete(sender, args);
		}

		public override void Page_Load(Object sender, EventArgs args)
		{
			base.Page_Load(sender, args);

			string extra = RouteData.Values["admin"] as string;
			if (CompareID.NotEmpty(extra))
			{
				Page.extraParams["admin"] = extra;
				string extraid = RouteData.Values["Id"] as string;
				// formID is set only for the form sub-page: admin value "form" with Id "42" yields
				// extraParams admin=form and formID=42, while any other admin value ignores Id.
				if (CompareID.NotEmpty(extraid) && Compare.Comp(extra, "form"))
					Page.extraParams["formID"] = extraid;
			}

			panelMain = new WebApp.PageObject.Admin.Main("_", this, this);
			panelMain.Page_Load();
			Response.AddHeader("X-Frame-Options", "SAMEORIGIN");
		}
		public override void Page_LoadComplete(Object sender, EventArgs args)
		{
			base.Page_LoadComplete(sender, args);

			//show all or show main (depending on login status)
			if (Page.loggedIn.isLoggedIn)
			{
				panelMain.Show(true, PlaceHolderMain.Controls);
				panelMain.Page_LoadComplete();
			}
		}

		public void Page_PreRender(Object sender, EventArgs e)
		{
			base.Page_PreRender(sender, e);

			if (Page.loggedIn.isLoggedIn)
				panelMain.Page_Render();
		}

		public override void AddOptions(List<string> options, params Object[] arguments)
		{
			// panelMain is assigned only in Page_Load, so this must not be called before that
			// step.
			panelMain.AddOptions(options, arguments);
		}

		public bool RequireLogin()
		{
			return true;
		}

		string WebApp.PageObject.Admin.Main.IContainer.MakeURL(List<object> arguments)
		{
			return MakeURL(arguments);
		}
	}
}
