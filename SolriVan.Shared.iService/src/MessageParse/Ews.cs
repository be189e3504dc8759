namespace SolriVan.Shared.iService.MessageParse
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Security;
	using System.Security.Authentication;
	using System.Text;
	using System.Web.Configuration;
	using System.Web.Script.Serialization;
	using System.Xml;
	using System.Xml.Linq;

	/// <summary>
	/// The few Exchange Web Services calls of the mailbox protocols "ews" and "ews-oauth", as SOAP
	/// over HttpWebRequest: list the Inbox, read an item's MIME, delete items, send a message from
	/// MIME. "ews" signs in at the mailbox's EWS URL with the username and password (Basic);
	/// "ews-oauth" gets an application token for the tenant (OAuth 2.0 client credentials) and acts
	/// for the mailbox address in the username by impersonation. A server that does not answer
	/// throws WebException, a refused sign-in AuthenticationException, an error answer EwsException.
	/// </summary>
	public class Ews
	{
		/// <summary>
		/// The site's setting "ewsOAuthServer": when set, "ews-oauth" gets its token from
		/// {server}/{tenant}/oauth2/v2.0/token and calls {server}/EWS/Exchange.asmx instead of the
		/// cloud service.
		/// </summary>
		public static string oAuthServer = WebConfigurationManager.AppSettings["ewsOAuthServer"];

		public class EwsException : Exception
		{
			public EwsException(string message) : base(message) { }
		}

		static readonly XNamespace m = "http://schemas.microsoft.com/exchange/services/2006/messages";
		static readonly XNamespace t = "http://schemas.microsoft.com/exchange/services/2006/types";

		public string url;
		private bool oauth;
		private string userName;
		private string authorization;
		private string ewsAppID;
		private string ewsSecret;
		private string ewsTenantID;

		public Ews(string protocol, string server, string userName, string password, string ewsAppID, string ewsSecret, string ewsTenantID)
		{
			this.userName = userName;
			this.ewsAppID = ewsAppID;
			this.ewsSecret = ewsSecret;
			this.ewsTenantID = ewsTenantID;
			if (protocol.SameID("ews"))
			{
				url = server;
				authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
			}
			else
			{
				oauth = true;
				url = (oAuthServer ?? "https://outlook.office365.com") + "/EWS/Exchange.asmx";
			}
		}

		/// <summary>
		/// The IDs of the Inbox items.
		/// </summary>
		public List<string> FindInbox()
		{
			return Call("<m:FindItem Traversal=\"Shallow\"><m:ItemShape><t:BaseShape>IdOnly</t:BaseShape></m:ItemShape>"
				+ "<m:ParentFolderIds><t:DistinguishedFolderId Id=\"inbox\"/></m:ParentFolderIds></m:FindItem>")
				.Descendants(t + "ItemId").Select(e => (string)e.Attribute("Id")).ToList();
		}

		/// <summary>
		/// The item's whole message (MIME).
		/// </summary>
		public byte[] GetMime(string id)
		{
			return Convert.FromBase64String((string)Call("<m:GetItem><m:ItemShape><t:BaseShape>IdOnly</t:BaseShape><t:IncludeMimeContent>true</t:IncludeMimeContent></m:ItemShape>"
				+ "<m:ItemIds>" + ItemId(id) + "</m:ItemIds></m:GetItem>").Descendants(t + "MimeContent").First());
		}

		public void Delete(IEnumerable<string> ids)
		{
			Call("<m:DeleteItem DeleteType=\"HardDelete\"><m:ItemIds>" + string.Concat(ids.Select(ItemId)) + "</m:ItemIds></m:DeleteItem>");
		}

		/// <summary>
		/// Sends a message; its recipients are taken from its headers (To, Cc, Bcc).
		/// </summary>
		public void Send(byte[] mime)
		{
			Call("<m:CreateItem MessageDisposition=\"SendOnly\"><m:Items><t:Message><t:MimeContent CharacterSet=\"UTF-8\">" + Convert.ToBase64String(mime) + "</t:MimeContent></t:Message></m:Items></m:CreateItem>");
		}

		private static string ItemId(string id)
		{
			return "<t:ItemId Id=\"" + SecurityElement.Escape(id) + "\"/>";
		}

		/// <summary>
		/// Sends one SOAP request; "ews-oauth" first gets its token.
		/// </summary>
		private XDocument Call(string body)
		{
			string answer;
			HttpStatusCode status;
			string impersonation = "";
			if (oauth)
			{
				if (authorization == null)
				{
					status = Post((oAuthServer ?? "https://login.microsoftonline.com") + "/" + Uri.EscapeDataString(ewsTenantID) + "/oauth2/v2.0/token", "application/x-www-form-urlencoded",
						"grant_type=client_credentials&scope=" + Uri.EscapeDataString("https://outlook.office365.com/.default") + "&client_id=" + Uri.EscapeDataString(ewsAppID ?? "") + "&client_secret=" + Uri.EscapeDataString(ewsSecret ?? ""), null, out answer);
					if (status != HttpStatusCode.OK)
						throw new AuthenticationException(string.Format("token request refused ({0}): {1}", (int)status, answer));
					authorization = "Bearer " + new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer)["access_token"];
				}
				impersonation = "<t:ExchangeImpersonation><t:ConnectingSID><t:SmtpAddress>" + SecurityElement.Escape(userName) + "</t:SmtpAddress></t:ConnectingSID></t:ExchangeImpersonation>";
			}
			status = Post(url, "text/xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:m=\"" + m + "\" xmlns:t=\"" + t + "\">"
				+ "<soap:Header><t:RequestServerVersion Version=\"Exchange2013_SP1\"/>" + impersonation + "</soap:Header><soap:Body>" + body + "</soap:Body></soap:Envelope>", authorization, out answer);
			if (status == HttpStatusCode.Unauthorized)
				throw new AuthenticationException("sign-in refused (401)");
			XDocument document;
			try
			{
				document = XDocument.Parse(answer);
			}
			catch (XmlException)
			{
				throw new EwsException(string.Format("HTTP {0} {1}", (int)status, status));
			}
			XElement error = document.Descendants().FirstOrDefault(e => (string)e.Attribute("ResponseClass") == "Error");
			if (error != null)
				throw new EwsException((string)error.Element(m + "MessageText") ?? (string)error.Element(m + "ResponseCode"));
			if (status != HttpStatusCode.OK)
				throw new EwsException((string)document.Descendants("faultstring").FirstOrDefault() ?? string.Format("HTTP {0} {1}", (int)status, status));
			return document;
		}

		/// <summary>
		/// Posts to url; returns the answer's status and text. A server that does not answer throws
		/// WebException naming the url.
		/// </summary>
		private HttpStatusCode Post(string url, string contentType, string body, string authorization, out string answer)
		{
			HttpWebResponse response;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = "POST";
				request.ContentType = contentType;
				if (authorization != null)
					request.Headers["Authorization"] = authorization;
				if (authorization != null && oauth)
					request.Headers["X-AnchorMailbox"] = userName;
				byte[] data = Encoding.UTF8.GetBytes(body);
				using (Stream stream = request.GetRequestStream())
					stream.Write(data, 0, data.Length);
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				response = (HttpWebResponse)e.Response;
			}
			catch (Exception e) when (e is WebException || e is UriFormatException)
			{
				throw new WebException(url + ": " + e.Message, e);
			}
			using (response)
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			{
				answer = reader.ReadToEnd();
				return response.StatusCode;
			}
		}
	}
}
