/*
 * Answers cross-origin form requests by adding permissive CORS headers and passing the request to
 * Form.DisplayForm without route data.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SolriVan.iService.WebApp.Site
{
	public class CorsHandler : IHttpHandler
	{
		#region IHttpHandler Members

		bool IHttpHandler.IsReusable
		{
			get { return false; }
		}

		void IHttpHandler.ProcessRequest(HttpContext context)
		{
			var Request  = context.Request;
			var Response = context.Response;
			var urlExtra = Request.Url.Segments;
			var urlExt   = urlExtra.Length > 0 ? urlExtra[urlExtra.Length - 1] : "";
			// A last segment "orders.api" gives "webapp-api-orders"; any other ending gives an
			// empty ID.
			var urlID    = urlExt.EndsWith(".api") ? "webapp-api-" + urlExt.Substring(0, urlExt.Length - 4) : "";

			Response.AddHeader("Access-Control-Allow-Origin", "*");
			Response.AddHeader("Access-Control-Allow-Methods", "POST, GET, OPTIONS");
			Response.AddHeader("Access-Control-Allow-Headers", "*");

			Form.DisplayForm(Response, Request, null, urlID);
		}

		#endregion
	}
}
