/*
 * Redirects every request to the "default" route, which Global maps to Form.aspx with form ID
 * "webapp".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SolriVan.iService.WebApp.Site
{
	public class Default : System.Web.UI.Page
	{
		public void Page_Load(Object sender, EventArgs args)
		{
			Response.Redirect("./default", endResponse: true);
		}
	}
}
