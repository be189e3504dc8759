// Tests of 007, the site: the 010 proxy against the served iService.asmx (and its WSDL), the pages
// and the *.api handler as nginx + fastcgi-mono-server4 serve them on 127.0.0.1:8080 (started by
// SolriVan.iService.WebApp.Site/hosting/start.sh; tests/run.sh starts it), and Global's routes and
// background threads in-process. No SQL Server exists, so every service call ends in the error the
// service reports when the master database cannot be reached.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web.Routing;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using SolriVan.iService.WebApp.Site;
using SolriVan.Shared.iService.Processes;
using Xunit;
using Asmx = SolriVan.iService.WebService.Site.iService;
using File = System.IO.File;

namespace Enterprise.Tests
{
    public class SiteTests
    {
        const string Site = "http://127.0.0.1:8080/";
        const string NS = "http://zendatra.com/iService";
        const string Unreachable = "Internal error. Check server logs.";

        // The service writes its reports to iService.asmx.<Method>.log beside the asmx.
        static string SiteDir([CallerFilePath] string here = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "../../SolriVan.iService.WebApp.Site"));
        }

        static HttpWebResponse Request(string path, string method = "GET", string content = null, string contentType = "application/json")
        {
            var request = (HttpWebRequest)WebRequest.Create(Site + path);
            request.Method = method;
            request.AllowAutoRedirect = false;
            request.Proxy = null;
            request.Timeout = request.ReadWriteTimeout = 120000;
            if (content != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(content);
                request.ContentType = contentType;
                using (var stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            try { return (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { return (HttpWebResponse)e.Response; }
        }

        static string Body(HttpWebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        // The report the service hands back: the generic text, then the report's tree down to the
        // tenant lookup by domain and the master connection that failed.
        static void AssertMasterUnreachable(IEnumerable<string> errors)
        {
            Assert.Contains(Unreachable, errors);
            Assert.Contains(errors, e => e.StartsWith("At: ") && e.Contains("DoWorkMasterDomain") && e.Contains("Master.GetConnection"));
        }

        // Job: a call from the 010 proxy goes through the .asmx, Master and the tenant lookup and
        // comes back as the result type with the unreachable-master report (no SOAP fault).
        [Fact]
        public void ProxyCallsComeBackWithTheUnreachableMasterReport()
        {
            var proxy = new SampleProxy.iService.iService { Url = Site + "iService.asmx", Timeout = 120000, Proxy = null };
            proxy.UserSpecifiedDomainURLValue = new SampleProxy.iService.UserSpecifiedDomainURL { url = "localhost" };

            var login = proxy.LoginContact("someone@example.com", "secret");
            Assert.False(login.success);
            AssertMasterUnreachable(login.errors);
            Assert.Null(proxy.SessionIDValue?.sessionGuid);

            var campaigns = proxy.MailProcessorCampaigns("tenant", Guid.NewGuid().ToString(), 1000);
            Assert.Equal(0, campaigns.numRecipients);
            Assert.Contains(Unreachable, campaigns.errors);
            Assert.Contains(campaigns.errors, e => e.Contains("Master.GetConnection"));

            // TopicsGetAll has no errors list: the client gets no topics, the report goes to the log.
            string log = Path.Combine(SiteDir(), "iService.asmx.TopicsGetAll.log");
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;
            var topics = proxy.TopicsGetAll("", false);
            Assert.True(topics == null || topics.Length == 0);
            string added = File.ReadAllText(log).Substring((int)before);
            Assert.Contains("Topics.TopicsGetAll", added);
            Assert.Contains("Master.GetConnection", added);
        }

        // Job: the served WSDL names every [WebMethod] of the asmx under the project's namespace,
        // and every 010 proxy method is an operation of it with the same action, namespace and
        // parameter names.
        [Fact]
        public void WsdlAndProxyAgreeOnEveryMethod()
        {
            XNamespace wsdl = "http://schemas.xmlsoap.org/wsdl/", soap = "http://schemas.xmlsoap.org/wsdl/soap/", xs = "http://www.w3.org/2001/XMLSchema";
            XDocument doc = XDocument.Parse(Body(Request("iService.asmx?wsdl")));
            Assert.Equal(NS, (string)doc.Root.Attribute("targetNamespace"));
            Dictionary<string, string> actions = doc.Root.Elements(wsdl + "binding").Where(b => b.Element(soap + "binding") != null)
                .Elements(wsdl + "operation").ToDictionary(o => (string)o.Attribute("name"), o => (string)o.Element(soap + "operation").Attribute("soapAction"));
            Dictionary<string, XElement> elements = doc.Root.Element(wsdl + "types").Elements(xs + "schema")
                .Where(s => (string)s.Attribute("targetNamespace") == NS).Elements(xs + "element").ToDictionary(e => (string)e.Attribute("name"));

            Assert.Equal(NS, typeof(Asmx).GetCustomAttribute<WebServiceAttribute>().Namespace);
            MethodInfo[] webMethods = typeof(Asmx).GetMethods().Where(m => m.GetCustomAttribute<WebMethodAttribute>() != null).ToArray();
            Assert.Equal(webMethods.Length, actions.Count);
            foreach (MethodInfo method in webMethods)
            {
                Assert.Equal(NS + "/" + method.Name, actions[method.Name]);
                Assert.True(elements.ContainsKey(method.Name) && elements.ContainsKey(method.Name + "Response"), method.Name);
            }

            Assert.Equal(NS, typeof(SampleProxy.iService.iService).GetCustomAttribute<WebServiceBindingAttribute>().Namespace);
            var missing = new List<string>();
            foreach (MethodInfo method in typeof(SampleProxy.iService.iService).GetMethods())
            {
                var soapMethod = method.GetCustomAttribute<SoapDocumentMethodAttribute>();
                if (soapMethod == null)
                    continue;
                Assert.Equal(NS + "/" + method.Name, soapMethod.Action);
                Assert.Equal(NS, soapMethod.RequestNamespace);
                Assert.Equal(NS, soapMethod.ResponseNamespace);
                if (!actions.ContainsKey(method.Name))
                {
                    missing.Add(method.Name);
                    continue;
                }
                string[] wireParameters = elements[method.Name].Descendants(xs + "element").Select(e => (string)e.Attribute("name")).ToArray();
                Assert.Equal(wireParameters, method.GetParameters().Select(p => p.Name).ToArray());
            }
            // The first commit's proxy has SmtpOutRecent, which its service never had (no caller).
            Assert.Equal(new[] { "SmtpOutRecent" }, missing);
        }

        // Job: the site's pages answer, each with what its code and markup put in it.
        [Fact]
        public void PagesAnswer()
        {
            using (HttpWebResponse root = Request(""))
            {
                Assert.Equal(HttpStatusCode.Found, root.StatusCode);
                Assert.EndsWith("/default", root.Headers["Location"]);
            }

            // The "default" route hands the form "webapp" to Form.aspx, which relays FormsDisplay.
            string form = Body(Request("default"));
            Assert.Contains("<div>This iService form is empty!</div>", form);
            Assert.Contains("<div>Requested URL: /default</div>", form);
            Assert.Contains("<pre>" + Unreachable + "</pre>", form);

            // Admin requires a login: without one only the top bar and the login box show.
            HttpWebResponse adminResponse = Request("Admin.aspx");
            Assert.Equal("SAMEORIGIN", adminResponse.Headers["X-Frame-Options"]);
            string admin = Body(adminResponse);
            foreach (string part in new[] { "id=\"form1\"", "name=\"__EVENTOBJECT__\"", "name=\"__EVENTNAME__\"", "name=\"__TZO__\"",
                                             "id=\"UpdatePanel1\"", "id=\"Nav__Updater\"", "id=\"Login__Updater\"", "id=\"LoginName\"", "\"isLoggedIn\":false" })
                Assert.Contains(part, admin);
            Assert.DoesNotContain("id=\"___Updater\"", admin);
            // the jQuery it links is served (start.sh installs it from npm)
            Assert.Contains("<script src=\"js/jquery.min.js\"></script>", admin);
            Assert.StartsWith("/*! jQuery v3.7.1 ", Body(Request("js/jquery.min.js")));

            string answers = Body(Request("FindAnswers.aspx"));
            foreach (string part in new[] { "id=\"___Updater\"", "id=\"__Topics__Updater\"", "id=\"__Search__Updater\"", "id=\"__Answers__Updater\"", "No answers" })
                Assert.Contains(part, answers);

            string forward = Body(Request("Forward.aspx?id=x"));
            Assert.Contains("<div class=\"main-page forward-external\">", forward);
            Assert.Contains("The specified message identifier is unrecognized or out of date.", forward);

            // Link without an id reports no click and opens the login box (with its cancel link).
            string link = Body(Request("Link.aspx"));
            Assert.Contains("<div class=\"link-main\">", link);
            Assert.Contains("Cancel Login", link);

            // File without an attachment sends nothing.
            HttpWebResponse fileResponse = Request("File.aspx");
            Assert.Equal(HttpStatusCode.OK, fileResponse.StatusCode);
            Assert.Null(fileResponse.Headers["Content-Disposition"]);
            Assert.Equal("", Body(fileResponse));
        }

        // Job: sign-out. The page script gives the signed-in bar's logout cell a link posting Login's
        // Logout event; that post reaches Logout_Click, which calls LoginLogout and drops the sid cookie.
        [Fact]
        public void LogoutPostReachesLoginLogout()
        {
            string script = Body(Request("js/iService.js"));
            Assert.Contains("querySelectorAll('td.logout-button')", script);
            Assert.Contains("o2o.postbackToObj(\\'Login\\', \\'Logout\\')", script);
            string log = Path.Combine(SiteDir(), "iService.asmx.LoginLogout.log");
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;
            HttpWebResponse response = Request("Admin.aspx", "POST", "__EVENTOBJECT__=Login&__EVENTNAME__=Logout", "application/x-www-form-urlencoded");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Matches("sid=;.*expires=", response.Headers["Set-Cookie"]);
            Body(response);
            Assert.Contains("Login.Login:LoginLogout", File.ReadAllText(log).Substring((int)before));
        }

        // Job: "<any path>/<name>.api" is a form with open CORS headers; GET relays FormsDisplay,
        // POST (here a JSON body) relays FormsSubmit, any other verb (a CORS preflight) calls
        // nothing and writes an empty body. (Form.DisplayForm's form-ID and parameter rules are
        // seen by the service only, before the master fails, so they cannot be observed here.)
        [Fact]
        public void ApiUrlsAreFormsWithOpenCors()
        {
            foreach (string verb in new[] { "GET", "POST", "OPTIONS" })
            {
                HttpWebResponse response = Request("x/y.api", verb, verb == "POST" ? "{\"a\":\"1\",\"b\":{\"c\":2}}" : null);
                Assert.Equal("*", response.Headers["Access-Control-Allow-Origin"]);
                Assert.Equal("POST, GET, OPTIONS", response.Headers["Access-Control-Allow-Methods"]);
                Assert.Equal("*", response.Headers["Access-Control-Allow-Headers"]);
                string body = Body(response);
                if (verb == "OPTIONS")
                {
                    Assert.Equal("", body);
                    continue;
                }
                Assert.Contains(verb == "GET" ? "<div>This iService form is empty!</div>" : "<div>iService form submission failure!</div>", body);
                Assert.Contains("<div>Requested URL: /x/y.api</div>", body);
                Assert.Contains("<div>Verb: " + verb + "</div>", body);
                Assert.Contains("<pre>" + Unreachable + "</pre>", body);
                Assert.Contains(verb == "GET" ? "Forms.FormsDisplay" : "Forms.FormsSubmit", body);
            }
        }

        // Job: Application_Start maps the 12 routes to Form.aspx with their form ID and rootPath
        // and starts the two background threads; Application_End stops them without hanging.
        [Fact]
        public void ApplicationStartsRoutesAndThreadsAndEndStopsThem()
        {
            var global = new Global();
            MethodInfo start = typeof(Global).GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo end = typeof(Global).GetMethod("Application_End", BindingFlags.Instance | BindingFlags.NonPublic);
            try
            {
                start.Invoke(global, new object[] { null, EventArgs.Empty });
                var expected = new[]
                {
                    new[] { "default", "default", "webapp", "" }, new[] { "customerinfo", "customer-info", "customer-info", "" },
                    new[] { "messagequeue", "messagequeue", "messagequeue", "" }, new[] { "manage", "manage", "manage", "" },
                    new[] { "findanswers", "findanswers", "findanswers", "" }, new[] { "myaccount", "myaccount", "myaccount", "" },
                    new[] { "admin", "admin", "admin", "" }, new[] { "oauth", "oauth", "oauth", "" },
                    new[] { "f", "f/{Id}", null, "../" }, new[] { "fwithextra", "f/{Id}/{*extrapath}", null, "../" },
                    new[] { "vueapp", "app", "vueapp", "" }, new[] { "vueappwithpath", "app/{*extrapath}", "vueapp", "" },
                };
                Assert.Equal(expected.Length, RouteTable.Routes.Count);
                foreach (string[] e in expected)
                {
                    var route = (Route)RouteTable.Routes[e[0]];
                    Assert.Equal(e[1], route.Url);
                    Assert.Equal(e[2], route.DataTokens["Id"]);
                    Assert.Equal(e[3], route.DataTokens["rootPath"]);
                    Assert.Equal("~/Form.aspx", ((PageRouteHandler)route.RouteHandler).VirtualPath);
                }
                Assert.Equal("Agent Logout", Global.agentLogoutThread.Name);
                Assert.Equal("Interaction Purge", Global.interactionPurgeThread.Name);
                Assert.True(Global.agentLogoutThread.IsAlive && Global.interactionPurgeThread.IsAlive);

                var watch = Stopwatch.StartNew();
                end.Invoke(global, new object[] { null, EventArgs.Empty });
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(8), watch.Elapsed.ToString());
                Assert.True(Global.agentLogoutThread.Join(10000) && Global.interactionPurgeThread.Join(10000));
            }
            finally
            {
                RouteTable.Routes.Clear();
                AgentLogout.quit = false;
                InteractionPurge.quit = false;
            }
        }
    }
}
