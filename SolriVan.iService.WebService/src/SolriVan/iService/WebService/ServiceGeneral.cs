/*
 * Defines the Session record, a list of sessions keyed by sessionGuid, and the SOAP header classes
 * that carry the session guid, a user-specified domain URL and a host address.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.iService.WebService
{
	#pragma warning disable 1591

	public class Session
	{
		public string			sessionGuid = "";
		public Tenant			tenant;
		public Shared.iService.Objects.Contact		contact;
		public string			ipAddress;

		public class List : ByIDList<Session>
		{
			/// <summary>
			/// The list is keyed by sessionGuid, so two sessions with the same guid share one key.
			/// </summary>
			public override string GetID(Session obj)
			{
				return obj.sessionGuid;
			}
		}
	}

	public class SessionID : SoapHeader
	{
		public string	sessionGuid;

		public SessionID() {}
	}

	public class 	UserSpecifiedDomainURL : SoapHeader { public string url; }
	public class 	UserSpecifiedHostAddress : SoapHeader { public string address; }
}
