/*
 * Displays or submits a server-side form for every route that maps here, and for CorsHandler
 * through the static DisplayForm. DisplayForm works out the form ID and merges request values into
 * one parameter table. For POST it calls FormsSubmit, and for GET it calls FormsDisplay. It writes
 * the returned body and headers, or a small HTML fallback listing the URL, verb and errors, and
 * then ends the response itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SolriVan.iService.WebApp.Site
{
	public class Form : System.Web.UI.Page, WebService.ISessionOwner
	{
		private WebService.SessionID ourSessionID = null;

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

		public void Page_Load(Object sender, EventArgs args)
		{
			DisplayForm(Response, Request, RouteData, null);
		}

		public static void DisplayForm(HttpResponse Response, HttpRequest Request, System.Web.Routing.RouteData RouteData, string urlID)
		{
			//working variables
			SampleProxy.iService.iService proxy = Sample.Proxy.SetupProxy(Request.Url, Request.UserHostAddress, Request.Headers, Request.Cookies);

			//clear out the response
			Response.Clear();

			//get the formID request type
			string formID = String.NotNull(Request.Params["formID"]).Trim();
			// The form ID comes first from the route's Id value, then the route's Id data token,
			// then the formID request parameter, then urlID; for example, the "default" route
			// supplies the token "webapp".
			if (RouteData != null)
			{
				string dataID = String.NotNullString(RouteData.Values["Id"]);
				dataID = CompareID.EmptyID(dataID) ? String.NotNullString(RouteData.DataTokens["Id"]) : dataID;
				if (CompareID.NotEmpty(dataID))
					formID = dataID;
			}
			formID = CompareID.EmptyID(formID) ? String.NotNull(urlID) : formID;

			//concat all the parameters together from various places: cookies < get params < post parameters
			Sample.StringTable<string> parameters = new Sample.StringTable<string>();
			if (RouteData != null)
			{
				string rootPath = String.NotNullString(RouteData.DataTokens["rootPath"]);
				string extrapath = String.NotNullString(RouteData.Values["extrapath"]);
				if (CompareID.DiffID(extrapath, ""))
				{
					// One "../" is added per extra path segment so relative links reach the site
					// root: /f/myform/a/b has token "../" and extrapath "a/b", giving "../../../".
					foreach (var word in extrapath.Split(new char[] { '/' }))
						rootPath += "../";
				}
				// A trailing slash adds one more level, as the browser treats the path as a
				// directory.
				if (Request.Path.EndsWith("/"))
					rootPath += "../";
				parameters["rootPath"] = rootPath;
			}
			// Later sources overwrite earlier ones with the same key, so a form field beats a
			// query value, which beats a cookie.
			foreach (string key in Request.Cookies.AllKeys)
				parameters[key] = Request.Cookies[key].Value;
			foreach (string key in Request.QueryString.AllKeys)
				parameters[key] = Request.QueryString[key];
			foreach (string key in Request.Form.AllKeys)
				if (key != null)
					parameters[key] = Request.Form[key];
			foreach (var type in String.NotNull(Request.ContentType).Split(new char[] { ';' }))
			{
				// The body is read only for a content-type part equal to application/json;
				// "application/json; charset=utf-8" splits into two parts and matches on the
				// first.
				if (CompareID.DiffID(type, "application/json") == false)
				{
					try
					{
						byte[] data = new byte[Request.InputStream.Length];
						Request.InputStream.Read(data, 0, (int)Request.InputStream.Length);
						string text = Request.ContentEncoding.GetString(data);
						// Only a top-level JSON object adds values. Strings are stored as they
						// are, null becomes "", and numbers, arrays and nested objects are
						// re-serialized to JSON text. Any read or parse failure is swallowed, and
						// the other parameters are kept.
						Object o = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Object>(text);
						if (o is Dictionary<string, Object>)
						{
							Dictionary<string, Object> dictionary = o as Dictionary<string, Object>;
							foreach (var key in dictionary.Keys)
							{
								Object original = dictionary[key];
								string value = "";
								if (original != null)
								{
									if (original is string)
										value = original as string;
									else
									{
										var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
										// The limit is raised to four times the serializer's
										// default so large nested values still serialize.
										serializer.MaxJsonLength = serializer.MaxJsonLength * 4;
										value = serializer.Serialize(original);
									}
								}
								parameters[key] = value;
							}
						}
					}
					catch
					{
					}
					// The body is read at most once, after the first JSON part.
					break;
				}
			}
			//display the request and all its parameters
			var display  = "";
			// Verbs other than POST and GET, such as an OPTIONS preflight from CorsHandler, match
			// neither branch, and an empty body is written.
			if (Compare.Comp(Request.RequestType, "post"))
			{
				//post parameters
				var submit = proxy.FormsSubmit(formID, parameters.ToProxy(), Sample.Proxy.GetUploads(Request.Files, parameters));
				//check sid cookie
				if (submit.success && proxy.SessionIDValue != null && proxy.SessionIDValue.sessionGuid != null)
					Response.Cookies["sid"].Value = proxy.SessionIDValue.sessionGuid;

				//formatting
				if (submit.redisplayData != null)
				{
					//if success, then check the redirect
					if (submit.success && !Compare.Empty(submit.redisplayData.successRedirectUrl))
						Response.Redirect(submit.redisplayData.successRedirectUrl);

					//complete display
					if (!Compare.Empty(submit.redisplayData.body))
					{
						// Service headers are copied only along with a non-empty body; otherwise
						// SubmitEmpty builds the fallback page.
						display = submit.redisplayData.body;
						foreach (SampleProxy.iService.FormsHeader header in Sample.Pointer.KeepNotNull(submit.redisplayData.headers))
							Response.AddHeader(header.name, header.value);
					}
					else
						display = SubmitEmpty(submit, Request);
				}
				else
					display = SubmitEmpty(submit, Request);
			}
			else if (Compare.Comp(Request.RequestType, "get"))
			{
				var result = proxy.FormsDisplay(formID, parameters.ToProxy());
				if (!Compare.Empty(result.body))
				{
					display = result.body;
					foreach (SampleProxy.iService.FormsHeader header in Sample.Pointer.KeepNotNull(result.headers))
						Response.AddHeader(header.name, header.value);
				}
				else
					display = DisplayEmpty(result, Request);
			}
			//output
			Response.Output.Write(display);
			Response.Flush();
			Response.End();
		}

		private static string SubmitEmpty(SampleProxy.iService.FormsSubmitResult submit, HttpRequest Request)
		{
			string display =
					"<html><body>" +
						"<div>iService form submission " + (submit.success ? "success." : "failure!") + "</div>" +
						FormDebug(submit.errors, Request) +
					"</body></html>";
			return display;
		}

		private static string DisplayEmpty(SampleProxy.iService.FormsDisplayResult display, HttpRequest Request)
		{
			string display2 =
					"<html><body>" +
						"<div>This iService form is empty!</div>" +
						FormDebug(display.errors, Request) +
					"</body></html>";
			return display2;
		}

		/// <summary>
		/// The raw URL and each error are HTML-encoded before they are placed in the markup.
		/// </summary>
		private static string FormDebug(string[] errors, HttpRequest Request)
		{
			string debug = string.Format(@"
<div>Requested URL: {0}</div>
<div>Verb: {1}</div>", HttpUtility.HtmlEncode(Request.RawUrl), Request.RequestType);
			foreach (string error in Sample.Pointer.KeepNotNull(errors))
				debug += "<pre>" + HttpUtility.HtmlEncode(error) + "</pre>";
			return debug;
		}
	}
}
