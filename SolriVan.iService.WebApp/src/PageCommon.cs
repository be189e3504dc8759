/*
 * Base page for the web app, built around the ASP.NET page lifecycle. InitComplete configures the
 * service proxy, reads the sid cookie and time zone, checks the login and loads tab URLs. Load
 * creates the top-nav and login panels and prefixes asset URLs with the route's rootPath.
 * LoadComplete sends a posted event to the page object it names, and PreRender builds the head and
 * footer markup. Named callbacks registered by set and subset are fired by ResetLists. Page-state
 * strings go out to the client and come back as base64 pairs in __JSTATE__, and lists read from
 * the service are kept in one view-state object across postbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security.AntiXss;
using System.Web.Routing;
using Sample;
using SampleProxy.iService;
using SolriVan.Shared;

namespace SolriVan.iService.WebApp
{
	public class PageCommon : System.Web.UI.Page
	{
		/// <summary>
		/// Set names for ClearRegister and ResetLists; each becomes the first part of a key such as
		/// "Skill-sub-".
		/// </summary>
		public static readonly string clearListSkills = "Skill";
		public static readonly string clearListSegments = "Segment";
		public static readonly string clearListRights = "Right";
		public static readonly string clearListAgents = "Agent";
		public static readonly string clearListForms = "Form";
		public static readonly string clearListAlerts = "Alert";
		public static readonly string clearListAdditionalDetails = "AdditionalDetail";
		public static readonly string clearListDepartments = "Dept";
		public static readonly string clearListContactTypes = "ConType";
		public static readonly string clearListMailingLists = "MailList";
		public static readonly string clearListMailingCriteria = "MailCriteria";
		public static readonly string clearListMailingMessages = "MailMsg";
		public static readonly string clearListMailingMailings = "MailMail";
		public static readonly string clearListMailingCampaigns = "MailCamp";
		public static readonly string clearListAutoResponses = "AutoResp";
		public static readonly string clearListInteractionProperties = "IntProp";
		public static readonly string clearListContactProperties = "ContProp";
		public static readonly string clearListTopics = "Topic";
		public static readonly string clearListMailboxes = "Mailbox";
		public static readonly string clearListMailboxErrors = "MailboxError";
		public static readonly string clearListFilterGroups = "Filter";
		public static readonly string clearListStockResponses = "Stock";
		public static readonly string clearListEmailAddresses = "Emails";
		public static readonly string clearListWebsites = "Website";
		public static readonly string clearListServiceLevels = "ServiceLevel";

		/// <summary>
		/// Callback run by ResetLists for a matching set and subset.
		/// </summary>
		public delegate void ClearListFunc();
		/// <summary>
		/// Returns the string that PageStateWrite saves under its key.
		/// </summary>
		public delegate string EncodePageState(); 

		public NavTop navTop;
		public string sessionID;
		public SolriVan.iService.WebApp.PageObject.TopNav panelTopNav;
		public SolriVan.iService.WebApp.PageObject.Login panelLogin;
		/// <summary>
		/// The constructor stores this same object back into view state, so the Accessible*
		/// properties fill its fields in place and the values last across postbacks.
		/// </summary>
		private ViewStateVar<ViewStateData> viewState;
		private ViewStateData state;

		public class ClearSet
		{
			public string name;
			List<ClearListFunc> list = new List<ClearListFunc>();
		}
		/// <summary>
		/// Keys have the form "set-subset-", and several callbacks can share one key.
		/// </summary>
		MultiList<string, ClearListFunc> clearSets = new MultiList<string, ClearListFunc>();
		public void ClearRegister(string setName, string subsetName, ClearListFunc callback)
		{
			// ClearRegister("Skill", "A", f) stores f under "Skill-A-"; with an empty subset the
			// key is "Skill--", the general key that ResetLists also fires when a subset is named.
			clearSets.Add(setName.NotNull() + "-" + subsetName.NotNull() + "-", callback);
		}
		public void ResetLists(string setName, string subsetName = null)
		{
			// The trailing dash stops "Mailbox" from matching "MailboxError-". With subset null
			// the prefix "Skill-" matches every subset of the set, including the general
			// "Skill--".
			var prefix = setName + "-" + (subsetName == null ? "" : subsetName + "-");
			foreach (var key in clearSets.Keys)
			{
				if (key.StartsWith(prefix))
				{
					foreach (var func in clearSets.Get(key))
						func();
				}
			}
			// ALSO reset general versions if the subset was specified
			if (subsetName != null)
			{
				// For ResetLists("Skill", "A") the "Skill-A-" callbacks run first, then the
				// "Skill--" ones; with no subset those already ran in the loop above.
				var key = setName + "-" + "-";
				foreach (var func in clearSets.Get(key))
					func();
			}
		}

		public SampleProxy.iService.iService proxy = new SampleProxy.iService.iService();
		/// <summary>
		/// Both offsets start as the server's offset for DateTime's default value. AdjustTimeZone
		/// subtracts the server's offset for the time being adjusted, so daylight saving is used.
		/// </summary>
		public System.TimeSpan serverTimeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(default(DateTime));
		public System.TimeSpan userTimeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(default(DateTime));

		/// <summary>
		/// When false, the top-nav and login panels are never created or run, and ShowErrors
		/// returns at once.
		/// </summary>
		public bool haveCommonObjects = true;

		public LoginLoggedInResult loggedIn = new LoginLoggedInResult();
		public StringSet accessRights = new StringSet();
		/// <summary>
		/// HTML of the errors shown last, each encoded and ended by "&lt;br /&gt;"; ShowErrors
		/// refreshes the panels only when this changes.
		/// </summary>
		public string errorsEncoded = "";
		/// <summary>
		/// Entries here take precedence over request parameters in RequestParam and are returned
		/// untrimmed.
		/// </summary>
		public StringTable<string> extraParams = new StringTable<string>();

		public PageObject.PageObject.List allObjects = new PageObject.PageObject.List();
		public string rootPath = "";
		public string styleSheet = @"<link rel=""stylesheet"" href=""css/iService.css"" />
<link rel=""stylesheet"" href=""css/common.css"" />";
		public string utilCSS = @"<link rel=""stylesheet"" type=""text/css"" href=""https://ajax.googleapis.com/ajax/libs/jqueryui/1.8.15/themes/redmond/jquery-ui.css"" />	
<link rel=""stylesheet"" type=""text/css"" href=""cleditor/jquery.cleditor.css"" />";
		public string head = "";
		public string bodyAttributes = "";
		public string footerHtml = "";
		public string iServiceUtilJS = @"<script src=""js/fm.js""></script>
<script src=""js/fm.websync.js""></script>
<script src=""js/jstz.min.js""></script>
<script src=""js/jquery.min.js""></script>
<script src=""ckeditor/ckeditor.js""></script>
<script src=""cleditor/jquery.cleditor.min.js""></script>";
		public string cdnJS = @"<script src=""js/jquery-ui.min.js""></script>
<script src=""js/angular.min.js""></script>
<script src=""js/angular-sanitize.min.js""></script>
<script src=""js/angular-route.min.js""></script>
<script src=""js/angular-animate.min.js""></script>
<script src=""js/moment.min.js""></script>
<script src=""js/angular-moment.min.js""></script>
<script src=""js/select.min.js""></script>
<script src=""js/ui-bootstrap-tpls.min.js""></script>
<script src=""js/jquery.cookie.js""></script>";
		/// <summary>
		/// Both script URLs carry the "v=" tag from FileVersionTag, so the URLs change whenever the
		/// version string does.
		/// </summary>
		public string iServiceJS = string.Format(@"<script src=""js/iService.util.js?{0}""></script>
<script src=""js/iService.js?{1}""></script>", FileVersionTag(), FileVersionTag());
		public string iServiceAngularJS = "";
		public string pageJS = "";
		public string tenantID = "";

		/// <summary>
		/// Keys of pageState decide which entries PageStateWrite considers.
		/// </summary>
		public StringTable<object> pageState = new StringTable<object>();
		/// <summary>
		/// Strings decoded from the request by PageStateRead.
		/// </summary>
		public StringTable<string> pageStateEncoded = new StringTable<string>();
		/// <summary>
		/// Per-key functions whose output PageStateWrite base64-encodes.
		/// </summary>
		public StringTable<EncodePageState> pageStateEncoders = new StringTable<EncodePageState>();
		/// <summary>
		/// HTML-encoded result of the last PageStateWrite.
		/// </summary>
		public string pageStateAll = "";
		public StringTable<string> tabUrls = new StringTable<string>();

		public PageCommon(NavTop.NavTopTab whichTab)
		{
			navTop = new NavTop(whichTab);
			// ID + "State" names the view-state entry. The object from KeepNotNull is stored back
			// so that it is the one saved with the page.
			viewState = new ViewStateVar<ViewStateData>(ID + "State", null, Page);
			state = viewState.Get().KeepNotNull();
			viewState.Set(state);
		}

		public PageCommon Page
		{
			get { return this; }
		}

		/// <summary>
		/// Only the keys of pageState are listed, so an encoder whose key is not in pageState is
		/// never written.
		/// </summary>
		public ICollection PageStateKeys
		{
			get
			{
				return pageState.Keys;
			}
		}

		public void PageStateNull(string key)
		{
			pageState.Remove(key);
			pageStateEncoded.Remove(key);
			pageStateEncoders.Remove(key);
		}

		public void PageStateWrite()
		{
			var res = new StringBuilder();

			string separator = "";

			// The table is rebuilt empty, so strings read from the request are dropped once the
			// page writes its state.
			pageStateEncoded = new StringTable<string>();

			List<string> keys = new List<string>();
			foreach (string key in PageStateKeys)
				keys.Add(key);
			// Sorting makes the pair order the same on every write for the same keys.
			keys.Sort((l, r) => l.CompareTo(r));

			foreach (var key in keys)
			{
				EncodePageState encoder = pageStateEncoders[key];
				if (encoder != null)
				{
					var value = encoder();
					var bytes = Encoding.UTF8.GetBytes(value);
					var encval = Convert.ToBase64String(bytes);
					// A key "tab" whose encoder returns "ab" gives "tab:YWI=", and later pairs are
					// joined with commas. Base64 output has no ':' or ',', so PageStateRead can
					// split the pairs back as long as keys contain neither.
					res.AppendFormat("{2}{0}:{1}", key, encval, separator);
					separator = ",";
				}
			}

			pageStateAll = HttpUtility.HtmlEncode(res.ToString());
		}
		public void PageStateRead()
		{
			// The HttpRequest indexer looks in the query string, form, cookies and server
			// variables.
			var pageStateString = Page.Request["__JSTATE__"];

			if (pageStateString == null)
				return;

			var pairs = pageStateString.Split(',');
			foreach (var pair in pairs)
			{
				var split = pair.Split(':');
				// A pair without exactly one colon is skipped; a value that is not valid base64
				// makes FromBase64String throw.
				if (split.Length == 2)
				{
					var bytes = Convert.FromBase64String(split[1]);
					var encoded = Encoding.UTF8.GetString(bytes);
					pageStateEncoded[split[0]] = encoded;
				}
			}
		}

		/// <summary>
		/// Makes the protected StateBag public so ViewStateVar can reach it through the page.
		/// </summary>
		public StateBag ViewState
		{
			get { return base.ViewState; }
		}


		public virtual void Page_Load(object sender, System.EventArgs args)
		{
			if (haveCommonObjects)
			{
				// The panels are created again on every request, under the IDs "Nav" and "Login".
				panelTopNav = new SolriVan.iService.WebApp.PageObject.TopNav("Nav", this);
				panelLogin = new SolriVan.iService.WebApp.PageObject.Login("Login", this);

				panelTopNav.Page_Load();
				panelLogin.Page_Load();
			}

			// Pages reached through a route with a rootPath data token get that prefix on their
			// asset URLs.
			rootPath = (RouteData.DataTokens["rootPath"]).NotNullString();
			MakeRelative(ref styleSheet);
			MakeRelative(ref utilCSS);
			MakeRelative(ref iServiceUtilJS);
			MakeRelative(ref cdnJS);
			MakeRelative(ref iServiceJS);
			MakeRelative(ref iServiceAngularJS);

			Response.AddHeader("X-XSS-Protection", "0");
		}

		/// <summary>
		/// With rootPath "../", src="js/fm.js" becomes src="../js/fm.js". Only these four
		/// double-quoted prefixes are rewritten, so absolute URLs such as the CDN theme link stay
		/// as they are.
		/// </summary>
		private void MakeRelative(ref string item)
		{
			item = item
				.Replace("href=\"css/", "href=\"" + rootPath + "css/")
				.Replace("href=\"cleditor/", "href=\"" + rootPath + "cleditor/")
				.Replace("src=\"js/", "src=\"" + rootPath + "js/")
				.Replace("src=\"cleditor/", "src=\"" + rootPath + "cleditor/")
			;
		}

		public virtual void Page_InitComplete(object sender, System.EventArgs args)
		{
			SetupSession();
			SetupUrls();
		}

		public virtual void Page_LoadComplete(object sender, System.EventArgs args)
		{
			// __EVENTOBJECT__ names a registered page object. An unknown ID returns at once and
			// skips the panel work below.
			string objectID = Page.Request.Form["__EVENTOBJECT__"].KeepNotNull();
			if (objectID != "")
			{
				PageObject.PageObject target = allObjects.Get(objectID);
				if (target == null)
					return;

				// The posted __EVENTNAME__ selects which of the target's callbacks runs.
				target.InvokeCallback(Page.Request.Form["__EVENTNAME__"].KeepNotNull());
			}

			if (haveCommonObjects)
			{
				// The panels are only attached when the page has a PlaceHolderMain control, but
				// their LoadComplete still runs.
				var holder = this.FindControl("PlaceHolderMain") as PlaceHolder;
				if (holder != null)
				{
					panelTopNav.Show(true, holder.Controls);
					panelLogin.Show(true, holder.Controls);
				}

				panelTopNav.Page_LoadComplete();
				panelLogin.Page_LoadComplete();
			}
		}

		public void Page_PreRender(object sender, System.EventArgs e)
		{
			if (haveCommonObjects)
			{
				navTop.ShowTabs(this);
				panelTopNav.Page_Render();
				panelLogin.Page_Render();
			}

			// The tenant ID is JavaScript-string encoded so that it stays inside its quoted
			// literal.
			footerHtml = string.Format(@"
<script type=""text/javascript"">o2o.tenantID = '{2}';</script>
<div class=""copyright ng-cloak"">
  © 2008-2018 Example Helpdesk Ltd. All rights reserved.<br />
  Powered by <a href=""http://www.helpdesk-product.example/"" target=""_blank"">iService</a> 
  <span class=""version-number"">Version: {0}</span> {1}
</div>",
			 GetVersionString(), GetSpamPolicy(), HttpUtility.JavaScriptStringEncode(tenantID));

			// The o2o object is declared here, ahead of the scripts that use it. postDone clears a
			// named callback before calling it, so a second postDone with the same name does
			// nothing.
			head = @"
<meta http-equiv=""X-UA-Compatible"" content=""IE=edge"" />
<meta http-equiv=""Content-Security-Policy"" content=""script-src 'self' https://ajax.googleapis.com https://cdn.ckeditor.com https://cdnjs.cloudflare.com 'unsafe-inline' 'unsafe-eval'"">
<script type=""text/javascript"">
var o2o = {
  textData: {}
};
</script>
<!--[if IE]>
<script type=""text/javascript"">
  o2o.isIE = true;
</script>
<![endif]-->
<!--[if lte IE 8]>
<script type=""text/javascript"">
  o2o.isIE8 = true;
</script>
<![endif]-->
<script type=""text/javascript"">
  var postDoneCallbacks = {};
  function postDone(name, data) { var callback = postDoneCallbacks[name]; postDoneCallbacks[name] = null; if (callback) callback(data); }
  var rootPath = '" + HttpUtility.JavaScriptStringEncode(rootPath) + "';" +
@"</script>";
		}

		/// <summary>
		/// The keys are copied first, because PageStateNull removes keys from the collection that
		/// PageStateKeys returns.
		/// </summary>
		public void ClearPageState(string prefix)
		{
			foreach (string key in new ArrayList(PageStateKeys))
			{
				if (key.StartsWith(prefix))
				{
					PageStateNull(key);
				}
			}
		}

		/// <summary>
		/// Matching entries are set to null rather than removed.
		/// </summary>
		public void ClearViewState(string prefix)
		{
			foreach (string key in ViewState.Keys)
			{
				if (key.StartsWith(prefix))
				{
					ViewState[key] = null;
				}
			}
		}

		public static string FileVersionTag()
		{
			// The version string is URL-encoded so that any spaces or symbols stay valid in a
			// query string.
			return "v=" + System.Web.HttpUtility.UrlEncode(GetVersionString());
		}

		public static string GetVersionString()
		{
			// Finds a loaded assembly whose full name contains the web reference name. When none
			// is found the result is empty and the tag is just "v=".
			foreach (var assembly in Thread.GetDomain().GetAssemblies())
			{
				if (assembly.FullName.IndexOf("SolriVan.iService.WebApp.WebReference") != -1)
					return Sample.Reflection.PrettyVersionString(assembly);
			}
			return "";
		}

		private string GetSpamPolicy()
		{
			// The policy link appears only for a non-empty URL, which is attribute-encoded into
			// href.
			if (loggedIn.spamPolicyUrl != null && loggedIn.spamPolicyUrl.Length > 0)
			{
				return string.Format(@"<div class=""spam-policy""><a href=""{0}"" target=""_blank"" rel=""noopener"">Anti-Spam Policy</a></div>", HttpUtility.HtmlAttributeEncode(loggedIn.spamPolicyUrl));
			}
			return "";
		}

		public void SetupSession()
		{
			// The proxy has to be configured first, because CheckLogin calls the service.
			SetupProxy();

			if (Request.Cookies["sid"] != null) {
				sessionID = Request.Cookies["sid"].Value;
			}
			sessionID = sessionID.KeepNotNull();

			// The session guid is sent to the service only when the sid cookie gave a non-empty
			// value.
			if (sessionID != "")
			{
				proxy.SessionIDValue = new SessionID();
				proxy.SessionIDValue.sessionGuid = sessionID;
			}

            SetupTimeZone();

            CheckLogin(sessionID);
		}

		public void SetupUrls()
		{
			try
			{
				// The "urls" form body is read as a JSON object of string pairs. If the call or
				// the parse fails, tabUrls stays as it was and the defaults below fill it in.
				var result = proxy.FormsDisplay("urls", null);
				var serializer = new JavaScriptSerializer();
				var dict = serializer.Deserialize<Dictionary<string, string>>(result.body);
                tabUrls = new StringTable<string>(dict);
			}
			catch { }

			// Each of these six keys gets a default page when it is missing or empty.
			if (tabUrls["messagequeue-myqueue"].Empty())
			    tabUrls["messagequeue-myqueue"] = "messagequeue";
			if (tabUrls["cust-info-search"].Empty())
			    tabUrls["cust-info-search"] = "customer-info";
			if (tabUrls["find-answers"].Empty())
				tabUrls["find-answers"] = "FindAnswers.aspx";
			if (tabUrls["ask-a-question"].Empty())
				tabUrls["ask-a-question"] = "AskAQuestion.aspx";
			if (tabUrls["my-account"].Empty())
				tabUrls["my-account"] = "MyAccount.aspx";
			if (tabUrls["admin-segments"].Empty())
				tabUrls["admin-segments"] = "Admin.aspx";
		}

		public void CheckLogin(string sessionID)
		{
			// Each field goes through KeepNotNull before the loops and the serializer below read
			// it.
			loggedIn = proxy.LoginLoggedIn().KeepNotNull();
			loggedIn.contactName = loggedIn.contactName.KeepNotNull();
			loggedIn.accessRights = loggedIn.accessRights.KeepNotNull();
			loggedIn.chats = loggedIn.chats.KeepNotNull();
			loggedIn.accessibleSegments = loggedIn.accessibleSegments.KeepNotNull();

			tenantID = loggedIn.tenantID;

			if (loggedIn.isLoggedIn)
			{
				// The sid cookie is written back only for a logged-in session.
				Response.Cookies["sid"].Value = sessionID;
			}

			// Rights are rebuilt from the login result on every call.
			accessRights.Clear();
			foreach (string s in loggedIn.accessRights)
			{
				accessRights.Add(s);
			}

			loggedIn.styleSheet = loggedIn.styleSheet.KeepNotNull().Trim();
			// With alsoUseDefaultCSS, the custom sheet link is appended after the default links;
			// otherwise it replaces them.
			if (loggedIn.styleSheet.Length > 0)
			{
				var frontLink = @"<link rel=""stylesheet"" href=""" + HttpUtility.HtmlAttributeEncode(loggedIn.styleSheet) + @""" />";
				if (loggedIn.alsoUseDefaultCSS)
				{
					styleSheet += "\r\n" + frontLink;
				}
				else
				{
					styleSheet = frontLink;
				}
			}

			var newChats = new List<InteractionList>();
			// Only chats whose status is "ChatInProgress" are kept.
			foreach (var conversation in loggedIn.chats)
				if (Compare.Comp(conversation.status, "ChatInProgress"))
					newChats.Add(conversation);

			loggedIn.chats = newChats.ToArray();

			// Serialization happens after the chat filter, so the client receives the trimmed
			// list; accessRights becomes an object keyed by right name for quick lookups.
			Page.pageJS += @"
o2o.loggedIn = " + new JavaScriptSerializer().Serialize(Page.loggedIn) +
@";
iservice.ProcessLogin(o2o.loggedIn);
o2o.accessRights = {};
for (var i=0, len=o2o.loggedIn.accessRights.length; i < len; i++) {
  o2o.accessRights[o2o.loggedIn.accessRights[i]] = true;
}";
		}

		protected void SetupTimeZone()
		{
			// A posted __TZO__ field is preferred; the tzo cookie is used only when the field is
			// empty.
			string tzo = String.NotNull(Request.Form["__TZO__"]);
			if (tzo.Length < 1 && Request.Cookies["tzo"] != null)
				tzo = String.NotNull(Request.Cookies["tzo"].Value);

			if (tzo.Length > 0)
			{
				Match m = Sample.Regex.timeZoneRegex.Match(tzo);

				int hours, minutes;

				if (Int32.TryParse(m.Groups["hours"].Value, out hours) &&
					Int32.TryParse(m.Groups["minutes"].Value, out minutes))
				{
					// With sign "-", hours 5 and minutes 30, both are negated, giving an offset of
					// -330 minutes.
					if (Compare.Comp("-", m.Groups["sign"].Value))
					{
						hours = -hours;
						minutes = -minutes;
					}

					this.userTimeZoneOffset = new System.TimeSpan(0, hours * 60 + minutes, 0);

					// The cookie is saved only after a successful parse, so the offset is
					// remembered for later requests.
					Response.Cookies["tzo"].Value = tzo;
				}
			}
		}

		public DateTime AdjustTimeZone(DateTime time)
		{
			try
			{
				// Takes off the server's offset for this time, which allows for daylight saving,
				// and adds the user's offset. 12:00 with a server offset of +2h and a user offset
				// of -5h gives 05:00. If the arithmetic throws, the time is returned unchanged.
				return time - TimeZone.CurrentTimeZone.GetUtcOffset(time) + userTimeZoneOffset;
			}
			catch
			{
				return time;
			}
		}

		protected void SetupProxy()
		{
			// The service URL comes from the asmxUrl app setting; a timeout of -1 means the client
			// waits without limit.
			proxy.Url = System.Web.Configuration.WebConfigurationManager.AppSettings["asmxUrl"];
			proxy.Timeout = -1;

			proxy.UserSpecifiedDomainURLValue = new UserSpecifiedDomainURL();
			proxy.UserSpecifiedHostAddressValue = new UserSpecifiedHostAddress();

			// The request host and the client address are sent to the service as header values.
			proxy.UserSpecifiedDomainURLValue.url = Sample.Proxy.RequestHost(HttpContext.Current.Request.Url, HttpContext.Current.Request.Headers);
			proxy.UserSpecifiedHostAddressValue.address = Request.UserHostAddress;
		}

		public void ShowErrors(params string[] errors)
		{
			if (!haveCommonObjects)
				return;

			string temp = null;
			// With no errors, temp stays null. Comparing through String.NotNull makes null equal
			// "", so the panels refresh only when the list of errors actually changes.
			FormErrors(ref temp, errors);

			if (!Compare.Comp(String.NotNull(temp), String.NotNull(errorsEncoded)))
			{
				errorsEncoded = temp;

				panelTopNav.Update();

				var updatePanel = this.FindControl("UpdatePanel1") as UpdatePanel;
				updatePanel.Update();
			}
		}

		public void FormErrors(ref string errorsEncoded, params string[] errors)
		{
			if (errors != null && errors.Length > 0)
			{
				// Errors are appended to the existing text: "a<b" and "x" give "a&lt;b<br />x<br
				// />".
				errorsEncoded = String.NotNull(errorsEncoded);
				foreach (string error in errors)
					errorsEncoded += Server.HtmlEncode(error) + "<br />";
			}
		}

		public string RequestParam(string paramName)
		{
			// Request values are trimmed, and a missing parameter gives "".
			return this.extraParams.ContainsKey(paramName)
						 ? this.extraParams[paramName]
						 : String.NotNull(Request.Params[paramName]).Trim();
		}

		public void RequestParam(string paramName, PageObject.CheckBox checkbox)
		{
			string txt = RequestParam(paramName);
			// Empty text leaves the checkbox as it is. Text other than "true" or "false" (any
			// case) sets it to false, because TryParse then yields false.
			if (txt.Length < 1)
				return;

			bool newVal;
			bool.TryParse(txt, out newVal);
			checkbox.Set(newVal);
		}

		public void RequestParam(string paramName, ViewStateVar<bool> var)
		{
			string txt = RequestParam(paramName);
			if (txt.Length < 1)
				return;

			bool newVal;
			bool.TryParse(txt, out newVal);
			var.Set(newVal);
		}

		public void RequestParam(string paramName, ViewStateVar<int> var)
		{
			// Text that is not an integer leaves the variable unchanged.
			int newVal = 0;
			if (Int32.TryParse(RequestParam(paramName), out newVal))
				var.Set(newVal);
		}

		public void RequestParam(string paramName, ref int var)
		{
			int newVal = 0;
			if (Int32.TryParse(RequestParam(paramName), out newVal))
				var = newVal;
		}

		public void FormParam(string paramName, ViewStateVar<string> var)
		{
			// Only a posted field overwrites the value; an empty string still counts as posted.
			var temp = Request.Form[paramName];
			if (temp != null)
				var.Set(temp);
		}

		public void FormParam(string paramName, ref string var)
		{
			var temp = Request.Form[paramName];
			if (temp != null)
				var = temp;
		}

		public void FormParam<T>(string paramName, ViewStateVar<T> var) where T : struct
		{
			var temp = Request.Form[paramName];
			if (temp != null)
			{
				T newOption = SolriVan.Shared.Reflection.ParseEnum<T>(temp);
				var.Set(newOption);
			}
		}

		// Checkbox...
		public void FormParam(string paramName, ViewStateVar<bool> var)
		{
			// Browsers leave unchecked checkboxes out of a post. A missing field on a postback
			// therefore means unchecked, while on a first request the value is left alone.
			var temp = Request.Form[paramName];
			if (temp != null)
			{
				// "on" in any case means checked; any other posted value means unchecked.
				if (string.Compare(temp, "on", true) == 0)
					var.Set(true);
				else
					var.Set(false);
			}
			else
			{
				if (this.IsPostBack)
					var.Set(false);
			}
		}

		/// <summary>
		/// Subclasses append "name=value" strings built from the arguments; the base class adds
		/// none.
		/// </summary>
		public virtual void AddOptions(List<string> options, params object[] arguments)
		{ }

		public string MakeURL(List<object> arguments)
		{
			List<string> options = new List<string>();
			AddOptions(options, arguments.ToArray());

			// Options ["a=1", "b=2"] give "/Page.aspx?a=1&b=2". Options are joined exactly as
			// given, with no encoding here.
			string res = Page.Request.Path;
			if (options.Count > 0)
				res += '?' + options[0];

			for (int i = 1; i < options.Count; i++)
				res += '&' + options[i];

			return res;
		}


		/// <summary>
		/// A null subset clears every subset of each set listed. Sets not named here, such as Form,
		/// MailboxError and ServiceLevel, are left alone.
		/// </summary>
		internal void ResetAllLists()
		{
			ResetLists(clearListRights, null);
			ResetLists(clearListAgents, null);
			ResetLists(clearListAlerts, null);
			ResetLists(clearListAdditionalDetails, null);
			ResetLists(clearListAutoResponses, null);
			ResetLists(clearListContactProperties, null);
			ResetLists(clearListContactTypes, null);
			ResetLists(clearListDepartments, null);
			ResetLists(clearListEmailAddresses, null);
			ResetLists(clearListFilterGroups, null);
			ResetLists(clearListInteractionProperties, null);
			ResetLists(clearListMailboxes, null);
			ResetLists(clearListMailingLists, null);
			ResetLists(clearListMailingCriteria, null);
			ResetLists(clearListMailingCampaigns, null);
			ResetLists(clearListMailingMailings, null);
			ResetLists(clearListMailingMessages, null);
			ResetLists(clearListSegments, null);
			ResetLists(clearListSkills, null);
			ResetLists(clearListStockResponses, null);
			ResetLists(clearListTopics, null);
			ResetLists(clearListWebsites, null);
		}
		/// <summary>
		/// Adds obj only when its ID parses as an Int32, so "12" is kept while "abc" or null is
		/// dropped.
		/// </summary>
		void CheckIntegerID<T>(List<T> list, T obj, string ID)
		{
			int number;
			if (Int32.TryParse(ID, out number))
				list.Add(obj);
		}

		/// <summary>
		/// Filled only by the AccessibleContactProperties getter, so ContactPropertyOwner finds
		/// nothing until that getter has run.
		/// </summary>
		Hashtable<Property, PropertyGroup> contactPropertyOwner = new Hashtable<Property, PropertyGroup>();
		public PropertyGroup ContactPropertyOwner(Property property)
		{
			return contactPropertyOwner[property];
		}
		Property[] accessibleContactProperties;
		public Property[] AccessibleContactProperties
		{
			get
			{
				// Cached in a field for this request only, unlike the groups, which live in view
				// state.
				if (accessibleContactProperties != null)
					return accessibleContactProperties;

				PropertyGroup[] groups = AccessibleContactPropertyGroups;

				var allProperties = new List<Property>();
				foreach (PropertyGroup group in groups)
				{
					var temp = new List<Property>();
					foreach (Property property in group.property.KeepNotNull())
					{
						CheckIntegerID(temp, property, property.propertyID);
						// The owner is recorded for each property, including those the ID check
						// drops.
						contactPropertyOwner.Add(property, group);
					}

					// Properties are sorted by name within each group, while the groups keep the
					// order the service returned.
					temp.Sort(delegate(Property left, Property right)
					{ return String.NotNull(left.name).CompareTo(String.NotNull(right.name)); });

					allProperties.AddRange(temp);
				}

				this.accessibleContactProperties = allProperties.ToArray();
				return accessibleContactProperties;
			}
		}

		public PropertyGroup[] AccessibleContactPropertyGroups
		{
			get
			{
				// Held in view state through state, so the service is called once across
				// postbacks.
				if (state.accessibleContactPropertyGroups != null)
					return state.accessibleContactPropertyGroups;

				var ret = proxy.CustomerInfoGetDetails(loggedIn.contactID).KeepNotNull();

				state.accessibleContactPropertyGroups = ret.group.KeepNotNull();
				return state.accessibleContactPropertyGroups;
			}
		}

		public InteractionPropertyDefinitionsList[] AccessibleInteractionProperties
		{
			get
			{
				if (state.accessibleInteractionProperties != null)
					return state.accessibleInteractionProperties;

				// Same caching as the groups: fetched once, filtered to integer IDs, then kept in
				// view state.
				var temp = proxy.SkillsGetProperties(false).KeepNotNull();
				var res = new List<InteractionPropertyDefinitionsList>();
				foreach (var property in temp)
					CheckIntegerID(res, property, property.propertyID);
				state.accessibleInteractionProperties = res.ToArray();
				return state.accessibleInteractionProperties;
			}
		}

		public MassMailingListList[] AccessibleMailingLists
		{
			get
			{
				if (state.accessibleMailingLists != null)
					return state.accessibleMailingLists;

				var temp = proxy.MassMailingListGetAll().KeepNotNull();
				var res = new List<MassMailingListList>();
				foreach (var eachList in temp)
					CheckIntegerID(res, eachList, eachList.listID);
				state.accessibleMailingLists = res.ToArray();
				return state.accessibleMailingLists;
			}
		}

		public MassMailingCampaignList[] AccessibleCampaigns
		{
			get
			{
				if (state.accessibleCampaigns != null)
					return state.accessibleCampaigns;

				var temp = proxy.MassMailingCampaignGetAll().KeepNotNull();
				var res = new List<MassMailingCampaignList>();
				foreach (var eachList in temp)
					CheckIntegerID(res, eachList, eachList.campaignID);
				state.accessibleCampaigns = res.ToArray();
				return state.accessibleCampaigns;
			}
		}

		/// <summary>
		/// Builds a help link that opens url in a new tab, with the sprite image loaded from
		/// rootPath.
		/// </summary>
		public static string HelpHtml(string url, string rootPath)
		{
			return string.Format(@"<a class=""help-link img-link"" href=""{0}"" target=""_blank"" rel=""noopener""><img class=""sprite"" src=""" + rootPath + @"images/blank.gif"" alt=""Help"" title=""Help"" /></a>",
						  url);
		}

		/// <summary>
		/// Serializable because it is saved into view state with the page.
		/// </summary>
		[Serializable]
		public class ViewStateData
		{
			public PropertyGroup[] accessibleContactPropertyGroups;
			public InteractionPropertyDefinitionsList[] accessibleInteractionProperties;
			public MassMailingListList[] accessibleMailingLists;
			public MassMailingCampaignList[] accessibleCampaigns;
		}
	}
}
