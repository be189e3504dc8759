// Stand-in for Exchange Web Services (EWS) and the cloud sign-in service's token endpoint, which
// can't be had on this machine. An HttpListener on 127.0.0.1 holds one mailbox in memory (its
// Inbox and the messages sent through it) and answers only what the mailbox code
// (006 MessageParse/Ews.cs) calls:
//   POST /{tenant}/oauth2/v2.0/token   OAuth 2.0 client credentials (app ID and secret) -> token
//   POST /EWS/Exchange.asmx            FindItem (Inbox IDs), GetItem (MIME), DeleteItem, CreateItem
//                                      (SendOnly), signed in by Basic username/password, or by a
//                                      token acting for the mailbox (ExchangeImpersonation)
// Alone: mono EwsStandIn.exe <port> <user> <password> <appID> <secret> <tenantID> [message files]
// holds the files in the Inbox, writes each message sent through it to standard output, and stops
// when standard input closes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace EwsStandIn
{
	public class EwsServer : IDisposable
	{
		static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace m = "http://schemas.microsoft.com/exchange/services/2006/messages";
		static readonly XNamespace t = "http://schemas.microsoft.com/exchange/services/2006/types";

		/// <summary>http://127.0.0.1:port; EWS is at url + "/EWS/Exchange.asmx".</summary>
		public readonly string url;
		/// <summary>Inbox: item ID to MIME text.</summary>
		public readonly Dictionary<string, string> inbox = new Dictionary<string, string>();
		public readonly List<string> sent = new List<string>();
		public TextWriter log;
		readonly string userName, password, appID, secret, tenantID;
		readonly HashSet<string> tokens = new HashSet<string>();
		readonly HttpListener listener = new HttpListener();

		/// <summary>Port 0 takes any free port.</summary>
		public EwsServer(int port, string userName, string password, string appID, string secret, string tenantID)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			url = "http://127.0.0.1:" + port;
			this.userName = userName;
			this.password = password;
			this.appID = appID;
			this.secret = secret;
			this.tenantID = tenantID;
			listener.Prefixes.Add(url + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public static void Main(string[] args)
		{
			using (EwsServer server = new EwsServer(int.Parse(args[0]), args[1], args[2], args[3], args[4], args[5]) { log = Console.Out })
			{
				foreach (string file in args.Skip(6))
					server.Deliver(File.ReadAllText(file));
				Console.WriteLine("EWS stand-in: {0}/EWS/Exchange.asmx, token {0}/{1}/oauth2/v2.0/token, {2} in the Inbox", server.url, args[5], server.inbox.Count);
				Console.In.ReadToEnd();
			}
		}

		public void Deliver(string mime)
		{
			lock (this)
				inbox.Add(Guid.NewGuid().ToString("N"), mime);
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch
				{
					return;
				}
				try
				{
					lock (this)
						Answer(context);
				}
				catch (Exception e)
				{
					Reply(context, 500, "text/plain", e.Message);
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			string path = context.Request.Url.AbsolutePath;
			if (path == "/" + tenantID + "/oauth2/v2.0/token")
			{
				NameValueCollection form = HttpUtility.ParseQueryString(body);
				// Only the grant type, client ID and secret are checked here; the scope parameter
				// is ignored, although the real v2.0 token endpoint requires it for client
				// credentials.
				if (form["grant_type"] != "client_credentials" || form["client_id"] != appID || form["client_secret"] != secret)
				{
					Reply(context, 401, "application/json", "{\"error\":\"invalid_client\",\"error_description\":\"Invalid client ID or secret.\"}");
					return;
				}
				string token = Guid.NewGuid().ToString("N");
				// Tokens stay valid until the server is disposed, and the expires_in of 3599
				// seconds is only reported; the real Microsoft identity platform refuses a token
				// once it has expired.
				tokens.Add(token);
				Reply(context, 200, "application/json", "{\"token_type\":\"Bearer\",\"expires_in\":3599,\"access_token\":\"" + token + "\"}");
				return;
			}
			if (path != "/EWS/Exchange.asmx")
			{
				Reply(context, 404, "text/plain", "Not found: " + path);
				return;
			}

			XDocument request = XDocument.Parse(body);
			string authorization = context.Request.Headers["Authorization"] ?? "";
			string actAs = (string)request.Descendants(t + "ExchangeImpersonation").Descendants(t + "SmtpAddress").FirstOrDefault();
			if (authorization != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password))
				&& !(authorization.StartsWith("Bearer ") && tokens.Contains(authorization.Substring(7)) && actAs == userName))
			{
				context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"EWS\"");
				Reply(context, 401, "text/plain", "Unauthorized");
				return;
			}

			XElement operation = request.Descendants(soap + "Body").Elements().First();
			string name = operation.Name.LocalName;
			List<string> ids = operation.Descendants(t + "ItemId").Select(e => (string)e.Attribute("Id")).ToList();
			StringBuilder messages = new StringBuilder();
			switch (name)
			{
				// Every Inbox item comes back in one answer with IncludesLastItemInRange true,
				// whatever paging or item shape the request asks for; real EWS returns at most the
				// page that was requested.
				case "FindItem" when (string)operation.Descendants(t + "DistinguishedFolderId").Single().Attribute("Id") == "inbox":
					messages.Append(Message(name, true, "<m:RootFolder TotalItemsInView=\"" + inbox.Count + "\" IncludesLastItemInRange=\"true\"><t:Items>"
						+ string.Concat(inbox.Keys.Select(id => "<t:Message><t:ItemId Id=\"" + id + "\"/></t:Message>")) + "</t:Items></m:RootFolder>"));
					break;
				case "GetItem" when (string)operation.Descendants(t + "IncludeMimeContent").SingleOrDefault() == "true":
					foreach (string id in ids)
						messages.Append(Message(name, inbox.ContainsKey(id), inbox.ContainsKey(id) ? "<m:Items><t:Message><t:MimeContent CharacterSet=\"UTF-8\">"
							+ Convert.ToBase64String(Encoding.UTF8.GetBytes(inbox[id])) + "</t:MimeContent><t:ItemId Id=\"" + id + "\"/></t:Message></m:Items>" : ""));
					break;
				case "DeleteItem":
					// The item is removed outright whatever DeleteType the request names; real EWS
					// moves it to Deleted Items when MoveToDeletedItems is asked for.
					foreach (string id in ids)
						messages.Append(Message(name, inbox.Remove(id), ""));
					break;
				case "CreateItem" when (string)operation.Attribute("MessageDisposition") == "SendOnly":
					foreach (XElement mime in operation.Descendants(t + "MimeContent"))
					{
						sent.Add(Encoding.UTF8.GetString(Convert.FromBase64String(mime.Value)));
						if (log != null)
							log.WriteLine("Sent:\n{0}", sent.Last());
						messages.Append(Message(name, true, "<m:Items/>"));
					}
					break;
				default:
					Reply(context, 500, "text/xml; charset=utf-8", Envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>The stand-in does not answer this request: " + name + "</faultstring></soap:Fault>"));
					return;
			}
			Reply(context, 200, "text/xml; charset=utf-8", Envelope("<m:" + name + "Response><m:ResponseMessages>" + messages + "</m:ResponseMessages></m:" + name + "Response>"));
		}

		static string Message(string operation, bool found, string content)
		{
			return found
				? "<m:" + operation + "ResponseMessage ResponseClass=\"Success\"><m:ResponseCode>NoError</m:ResponseCode>" + content + "</m:" + operation + "ResponseMessage>"
				: "<m:" + operation + "ResponseMessage ResponseClass=\"Error\"><m:MessageText>The specified object was not found in the store.</m:MessageText><m:ResponseCode>ErrorItemNotFound</m:ResponseCode></m:" + operation + "ResponseMessage>";
		}

		static string Envelope(string body)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + soap + "\" xmlns:m=\"" + m + "\" xmlns:t=\"" + t + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
		}

		static void Reply(HttpListenerContext context, int status, string contentType, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = data.Length;
			context.Response.OutputStream.Write(data, 0, data.Length);
			context.Response.Close();
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
