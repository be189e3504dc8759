/*
 * Static session functions built on stored procedures. GetSession reads a session row by guid and
 * resolves its contact, using context.connection and context.tenant, which the caller must set
 * first, as DoWorkTenant does. CreateSession reuses an existing session for the same contact and
 * IP address and otherwise stores a new guid. VerifySession accepts a session only when it has a
 * guid and its stored IP address matches the request's exactly.
 */
using System;
using System.Transactions;

using SolriVan.Shared;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Database;

namespace SolriVan.iService.WebService
{
	#pragma warning disable 1591

	public static class SessionManager
	{
		private static string nameGetSession = typeof(SessionManager).Namespace + ".GetSession";
		private static string nameCreateSession = typeof(SessionManager).Namespace + ".CreateSession";
		private static string nameVerifySession = typeof(SessionManager).Namespace + ".VerifySession";

		public static void Reset()
		{
		}

		public static bool GetSession(string sessionID, ref Session session, IError ierror, Context caller = null)
		{
			Context context = new Context(caller, ref nameGetSession);
			try
			{
				// A null guid is success with a null session; CallWebService then takes the
				// anonymous path.
				if (sessionID == null) { session = null; return true; }

				string contactID = null;

				using (Shared.Database.Invocation invocation = Procedures.iServiceSessionsGet.Invoke(context.connection, sessionID, ierror, context))
				{
					if (invocation == null) return false;
					// No row for the guid is also success with a null session, not an error.
					if (!invocation.Read()) { session = null; return true; }

					session = new Session();

					session.sessionGuid = sessionID;
					session.tenant = context.tenant;
					// Column 0 holds the contact ID and column 1 holds the IP address recorded for
					// the session.
					contactID = invocation.GetString(0);
					session.ipAddress = invocation.GetString(1);
				}

				if (!context.tenant.contacts.LookForContact(contactID, ref session.contact, ierror, context)) return false;

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		public static bool CreateSession(Shared.iService.Objects.Contact contact, string domainURL, string ipAddress, SessionID sessionID, IError ierror, Context caller = null)
		{
			Context context = new Context(caller, ref nameCreateSession);
			try
			{
				// An existing session for the same contact and IP address is reused; a new guid is
				// generated and stored only when the lookup leaves sessionGuid null.
				if (!Procedures.iServiceSessionsFind.FirstOrNoResultString(context.connection, CompareID.StringID(contact), ipAddress, ref sessionID.sessionGuid, ierror, context)) return false;
				if (sessionID.sessionGuid != null) return true;

				string sessionGuid = System.Guid.NewGuid().ToString();

				if (!Procedures.iServiceSessionsAdd.NoResult(context.connection, sessionGuid, CompareID.StringID(contact), ipAddress, ierror, context)) return false;

				sessionID.sessionGuid = sessionGuid;

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		public static bool VerifySession(Session session, string ipAddress, IError ierror, Context caller = null)
		{
			Context context = new Context(caller, ref nameVerifySession);
			try
			{
				if (session == null || session.sessionGuid == null) return false;

				// Ordinal comparison: a request from any other IP address fails verification,
				// which in CallWebService means the anonymous path.
				if (!string.Equals(session.ipAddress, ipAddress, StringComparison.Ordinal)) return false;
				
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
