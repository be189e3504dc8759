/*
 * Runs one web-service call for a tenant through a fixed pipeline. WebServiceFunction creates a
 * fresh error report and calls DoWorkMaster, which resolves the tenant from master data, runs the
 * optional masterWorkFunc and then retries DoWorkTenant when a deadlock is reported. DoWorkTenant
 * opens the tenant connection, and CallWebService then loads the website and session, picks the
 * authenticated or anonymous path, loads access rights, opens a transaction, runs DoWork or
 * DoAnon, and commits or rolls back. HelperBase implements IError itself and passes itself down as
 * ierror, so errors from every layer land in error_ and in the result. The WebServiceHelper
 * subclasses store the work delegates and their typed arguments before calling the base
 * WebServiceFunction, because DoWork and DoAnon read those fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Transactions;
using System.Xml.Schema;
using System.Xml.Serialization;

using Microsoft.SqlServer.Server;
  
using SolriVan.Shared;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Database;

using SolriVan.iService.WebService.Services;

using IsolationLevel = System.Data.IsolationLevel;
using Tenant = SolriVan.Shared.iService.Objects.Tenant;

namespace SolriVan.iService.WebService
{
	#pragma warning disable 1591

	/// <summary>
	/// Global switch read by CallWebService before it begins, commits or rolls back a transaction;
	/// when false the work runs with none of these calls.
	/// </summary>
	public static class HelperOptions
	{
		public static bool	useTransactions = true;			// Turned off for stress tests.
	}

	/// <summary>
	/// Holds the per-call state that the pipeline stages share; domainURL may be rewritten by
	/// DoWorkMaster before CallWebService uses it.
	/// </summary>
	public class Helper<ResultImpl, ServiceImpl> where ResultImpl : ServiceResult, IWebServiceResult, new()
	{
		public ServiceImpl		serviceImpl;
		/// <summary>
		/// Each helper instance owns one result object, built through the new() constraint, and
		/// every stage writes into it.
		/// </summary>
		public ResultImpl		result = new ResultImpl();
		public string			domainURL;
		public string			tenantID;
		public string			ipAddress;
		/// <summary>
		/// Its Session is passed through KeepNotNull in WebServiceFunction before CallWebService
		/// reads Session.sessionGuid.
		/// </summary>
		public ISessionOwner	sessionID;
	}

	/// <summary>
	/// Because this class is an IError, passing `this` as ierror makes lower layers report into
	/// error_ and into result.
	/// </summary>
	public abstract class HelperBase<ResultImpl, ServiceImpl> : Helper<ResultImpl, ServiceImpl>, IError
		where ResultImpl : ServiceResult, IWebServiceResult, new()
	{
		private static string nameWebServiceFunctionMaybeAnonymous = typeof(HelperBase<ResultImpl, ServiceImpl>).Namespace + ".WebServiceFunction";
		private static string nameDoWorkMasterDomain = typeof(HelperBase<ResultImpl, ServiceImpl>).Namespace + ".DoWorkMasterDomain";
		private static string nameDoWorkTenant = typeof(HelperBase<ResultImpl, ServiceImpl>).Namespace + ".DoWorkTenant";
		private static string nameCallWebService = typeof(HelperBase<ResultImpl, ServiceImpl>).Namespace + ".CallWebService";

		public abstract bool DoWork(IError ierror, Context caller = null);
		public abstract bool DoAnon(IError ierror, Context caller = null);

		public Report			error_;
		public bool				userError = false;
		public bool				internalError = false;

		public HelperBase(ServiceImpl serviceImpl, ISessionOwner sessionID, string domainURL, string ipAddress)
		{
			this.serviceImpl = serviceImpl;
			this.sessionID = sessionID;
			this.domainURL = domainURL;
			this.ipAddress = ipAddress;
		}

		protected bool WebServiceFunction(VerifySessionFunc verifySession, string tenantID, string logFileName, Context caller = null)
		{
			// Entry point. Returns whether DoWorkMaster succeeded; on failure it also adds a user
			// error with a timestamp and the report text.
			Context context = new Context(caller, ref nameWebServiceFunctionMaybeAnonymous);
			
			// The report must exist before any work runs: UserError, InternalError, ExceptionError
			// and Trace all write to error_.
			error_ = Report.CreateReport(caller);

			sessionID.Session = Sample.Pointer.KeepNotNull(sessionID.Session);

			// A null tenantID makes DoWorkMaster look the tenant up by domainURL instead.
			this.tenantID = tenantID;

			bool success = DoWorkMaster(verifySession, this, context);

			if (!success)
			{
				result.Initialize(false, this, context);
				// The "u" format gives the universal sortable time; error_.Display() adds every
				// message gathered during the call.
				UserError(context, "At: {0}\r\n{1}", System.DateTime.Now.ToString("u"), error_.Display());
			}

			// Clean runs on both the success and the failure path, before any logging.
			result.Clean();

			// A call can succeed yet carry recorded errors, for example from a deadlocked attempt
			// that a retry got past; such logs go to the name with ".successfulretry" appended, so
			// "calls" becomes "calls.successfulretry".
			if (logFileName != null && error_.HasError())
			{
				// Prefers the resolved tenant's ID, since the tenantID parameter is null when the
				// tenant was found by domain.
				tenantID = (result != null && result.tenant != null && result.tenant.tenantID != null) ? result.tenant.tenantID : tenantID;

				error_.Trace(context, "Tenant ID: {0}", tenantID);

				if (success) logFileName += ".successfulretry";
				
				SolriVan.Shared.Log.LogToFile(error_, logFileName);
			}

			return success;
		}

		public delegate bool MasterWorkFunc(Shared.Database.Connection connection, Tenant tenant, IError ierror, Context caller = null);

		public MasterWorkFunc masterWorkFunc;

		public bool DoWorkMaster(VerifySessionFunc verifySession, IError ierror, Context caller = null)
		{
			Context context = new Context(caller, ref nameDoWorkMasterDomain);
			try
			{
				using(MasterData.MasterLock masterLock = new MasterData.MasterLock())
				{
					Shared.Database.Connection connection = null;

					if (!masterLock.master.GetConnection(ref connection, ierror, context)) return false;

					using (connection)
					{
						// Refreshes master data before the tenant maps are read, so the lookups
						// below see current entries.
						if (!masterLock.master.CheckRefresh(connection, true, ierror, context)) return false;

						if (tenantID != null)
						{
							result.tenant = masterLock.master.tenantsByID.Get(tenantID);
						}
						else
						{
							result.tenant = masterLock.master.tenantsByDomain[domainURL];
						}

						// No tenant matched: success with nothing done, and no DoWork or DoAnon is
						// called.
						if (result.tenant == null) return true;

						// Scope locals and context fields published here are read by later stages
						// and by the work delegates.
						result.scope.SetLocal<Tenant>("tenant", result.tenant);
						context.tenant = result.tenant;

						result.scope.SetLocal<string>("domainURL", domainURL);
						result.scope.SetLocal<string>("ipAddress", ipAddress);

						// A new LoadCache for each call, so cached loads are not carried over from
						// a previous call on the same Tenant object.
						result.tenant.cache = new LoadCache();

						// Best effort at figuring out which domain name has the same object as result.tenant:

						if (tenantID != null)
						{
							// Reverse lookup by object identity: the first domain key whose value
							// is the same Tenant reference replaces domainURL, which
							// GetWebsiteIDForDomain later uses. If none matches, the constructor's
							// domainURL stays.
							foreach (KeyValuePair<string, Tenant> p in masterLock.master.tenantsByDomain)
							{
								if (p.Value == result.tenant)
								{
									domainURL = p.Key;
									break;
								}
							}
						}

						// Optional hook that runs with the master connection, before that
						// connection is disposed; returning false aborts the call before any
						// tenant work.
						if (masterWorkFunc != null)
						{
							if (!masterWorkFunc(connection, result.tenant, ierror, context)) return false;
						}
					}

					// Now we are doing the tenant work.
				
					// Retry up to 4 times to get around SQL Server deadlocks.

					bool succeeded = false;

					// Attempts 0 to 3. Only a failure that set error_.isDeadlockError is retried;
					// any other failure ends the loop. Example: attempt 0 deadlocks and attempt 1
					// succeeds, so the method returns true after tracing the retry; four deadlocks
					// in a row return false.
					for (int attempt = 0; attempt < 4; attempt++)
					{
						if (attempt > 0)
						{
							ierror.Trace(context, "Attempting retry of web service call.");

							// Drops objects loaded by the failed attempt, so the retry reloads
							// them from the database.
							result.tenant.ClearObjects();
						}

						// Clears the previous attempt's user error and result errors, so they do
						// not leak into the next attempt's result.
						ClearUserError();

						if (DoWorkTenant(verifySession, attempt, ierror, context))
						{
							if (attempt > 0) ierror.Trace(context, "Retry of web service call was a success.");
							succeeded = true;
							break;
						}

						error_.Trace(context, "Attempt {0} at web service failed.", attempt);

						if (!error_.isDeadlockError) break;
						
						// Reset so that the next attempt's failure is judged only on its own
						// deadlock flag.
						error_.isDeadlockError = false;

						error_.Trace(context, "Deadlock detected by SQL server in try number {0}.", attempt);
					}

					return succeeded;
				}
			}
			catch (Exception e)
			{
				// HelperBase.ExceptionError always returns false, so an exception fails the whole
				// call without retrying.
				return ierror.ExceptionError(context, e);
			}
		}
		
		private bool DoWorkTenant(VerifySessionFunc verifySession, int tryNumber, IError ierror, Context caller = null)
		{
			// Opens the tenant connection and publishes it on both the scope and the context;
			// GetSession and the later steps read context.connection and context.tenant.
			Context context = new Context(caller, ref nameDoWorkTenant);
			try
			{
				Shared.Database.Connection connection = null;

				if (!result.tenant.GetConnection(ref connection, ierror, context)) return false;

				using (connection)
				{
					result.scope.SetLocal<Shared.Database.Connection>("connection", connection);
					context.connection = connection;
					context.tenant = result.tenant;

					if (!CallWebService(verifySession, ierror, context)) return false;

					// A user error counts as success at this level but skips SendAllAgentUpdates.
					if (ierror.HaveUserError()) return true;

					if (!Chats.SendAllAgentUpdates(ierror, context)) return false;

					return true;
				}
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		public delegate bool VerifySessionFunc(Session session, string ipAddress, IError ierror, Context caller = null);

		private bool CallWebService(VerifySessionFunc verifySession, IError ierror, Context caller = null)
		{
			// Chooses between the authenticated and the anonymous path and wraps the chosen work
			// in a transaction when HelperOptions.useTransactions is set.
			Context context = new Context(caller, ref nameCallWebService); 
			try
			{
				Session session = null;

				// Uses domainURL as possibly rewritten by DoWorkMaster's reverse lookup.
				if (!result.tenant.websites.GetWebsiteIDForDomain(domainURL, ref result.websiteID, ierror, context)) return false;

				result.scope.SetLocal<string>("websiteID", result.websiteID);

				// A null session guid or an unknown guid yields a null session with success, which
				// leads to the anonymous path below.
				if (!SessionManager.GetSession(sessionID.Session.sessionGuid, ref session, ierror, context)) return false;

				bool success = false;

				// A failed verifySession is not an error: the call falls through to the anonymous
				// branch. The authenticated branch also needs a session with a contact.
				if ((verifySession == null || verifySession(session, ipAddress, ierror, context)) && session != null && session.contact != null)
				{
					using (SubContext subContext = new SubContext(context, string.Format("Contact {0}", session.contact.contactID)))
					{
						result.callingAgent = session.contact;
						result.scope.SetLocal<Shared.iService.Objects.Contact>("callingAgent", result.callingAgent);

						result.scope.SetLocal<string>("sessionID", sessionID.Session.sessionGuid);

						// Refreshes the connection's view for the calling contact before its agent
						// data is read.
						if (!context.connection.CheckRefresh(ierror, context, result.callingAgent)) return false;

						if (result.callingAgent.agentInfo != null)
						{
							if (!result.callingAgent.LoadSessionInfo(ierror, context)) return false;

							// Pings the stored session when it is inactive or its last activity is
							// more than 30 seconds old; for example, a last activity at 10:00:00
							// checked at 10:00:31 triggers the ping.
							if (!result.callingAgent.agentInfo.session.isActive || result.callingAgent.agentInfo.session.lastActivity.AddSeconds(30) < System.DateTime.Now)
							{
								string sessionGuid = null;

								if (!Procedures.iServiceContactsSessionsPing.SingleResultString(context.connection, CompareID.StringID(result.callingAgent), Sample.Time.CurrentTime(), CompareID.StringID(result.callingAgent), ref sessionGuid, ierror, context)) return false;

								result.callingAgent.agentInfo.session = null; // Better forget about it.
							}
						}

						result.accessRights = new AccessRights.Right.List();

						if (!result.tenant.contactTypes.GetAccessRights(result.callingAgent, result.accessRights, ierror, context)) return false;
						result.scope.SetLocal<AccessRights.Right.List>("accessRights", result.accessRights);

						// The transaction starts only after access rights are loaded, so only
						// DoWork runs inside it.
						if (HelperOptions.useTransactions && !context.connection.WantTransaction(ierror, context)) return false;

						// Both flags are reset just before the work runs, so only errors raised by
						// the work itself count.
						internalError = userError = false;
					
						success = DoWork(ierror, context);
					}
				}
				else
				{
					using (SubContext subContext = new SubContext(context, "Anonymous"))
					{
						result.accessRights = new AccessRights.Right.List();
						// Anonymous callers receive the rights of the anonymous contact type.
						if (!result.tenant.contactTypes.GetAccessRights(ContactType.contactTypeAnonymous, result.accessRights, ierror, context)) return false;
						result.scope.SetLocal<AccessRights.Right.List>("accessRights", result.accessRights);

						if (HelperOptions.useTransactions && !context.connection.WantTransaction(ierror, context)) return false;
						
						internalError = userError = false;

						success = DoAnon(ierror, context);
					}
				}

				// A failed commit turns success false, and the next line then rolls back.
				if (success && HelperOptions.useTransactions && !context.connection.CommitTransaction(ierror, context)) { success = false; }

				// If the rollback fails the method returns false; otherwise it returns the
				// unchanged success value.
				if (!success && HelperOptions.useTransactions && !context.connection.RollbackTransaction(ierror, context)) return false;
				
				return success;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		public bool UserError(Context context, string messageFormat, params object[] messageParams)
		{
			error_.Trace(context, "User Error: {0}", string.Format(messageFormat, messageParams));

			userError = true;

			result.Initialize(true, this, context);

			result.AddResultError(context, messageFormat, messageParams);

			string message;

			try
			{
				message = string.Format(messageFormat, messageParams);
			}
			catch
			{
				message = messageFormat;
			}

			result.GotUserError(message);

			return true;
		}

		public bool HaveUserError()
		{
			return userError;
		}

		public void ClearUserError()
		{
			userError = false;
			result.ClearResultErrors();
		}

		public bool HaveDeadlockError()
		{
			return error_.isDeadlockError;
		}

		public bool InternalError(Context context, string messageFormat, params object[] messageParams)
		{
			error_.Error(context, messageFormat, messageParams);

			if (!internalError)
			{
				result.AddResultError(context, "Internal error. Check server logs.");
				internalError = true;
			}

			result.Initialize(false, this, context);

			return false;
		}

		public bool ExceptionError(Context context, Exception e)
		{
			error_.Error(context, e);

			if (!internalError)
			{
				result.AddResultError(context, "Internal error. Check server logs.");
				internalError = true;
			}

			result.Initialize(false, this, context);

			return false;
		}

		public void Trace(Context context, string messageFormat, params object[] messageParams)
		{
			error_.Trace(context, messageFormat, messageParams);
		}
	}

	/// <summary>
	/// Variant without extra arguments; its delegate receives the helper typed as HelperBase.
	/// </summary>
	public class WebServiceHelper<ResultImpl, ServiceImpl> : HelperBase<ResultImpl, ServiceImpl>
		where ResultImpl : ServiceResult, IWebServiceResult, new()
	{
		//==============  For regularly authenticated contacts:  ==============

		public delegate bool WorkFunc(HelperBase<ResultImpl, ServiceImpl> webService, IError ierror, Context caller = null);

		private WorkFunc workFunc;

		public WebServiceHelper(ServiceImpl serviceImpl, ISessionOwner sessionID, string domainURL, string ipAddress)
			: base(serviceImpl, sessionID, domainURL, ipAddress)
		{
		}

		public override bool DoWork(IError ierror, Context caller = null)
		{
			return workFunc(this, ierror, caller);
		}

		public override bool DoAnon(IError ierror, Context caller = null)
		{
			return workFuncAnonymous(this, ierror, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, VerifySessionFunc verifySession, string logFileName, Context caller = null)
		{
			this.workFunc = workFunc;

			// This overload uses the same delegate for both the authenticated and the anonymous
			// path.
			workFuncAnonymous = workFunc;

			// Passes a null tenantID, so the tenant is always found by domainURL.
			return base.WebServiceFunction(verifySession, null, logFileName, caller);
		}

		//==============  For anonymous contacts:  ==============

		private WorkFunc workFuncAnonymous;

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string logFileName, Context caller = null)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;

			return base.WebServiceFunction(verifySession, null, logFileName, caller);
		}
	}

	/// <summary>
	/// Variant that carries one typed argument; the delegate and the argument must be stored before
	/// the base call, because DoWork and DoAnon read them.
	/// </summary>
	public class WebServiceHelper<ResultImpl, ServiceImpl, A> : HelperBase<ResultImpl, ServiceImpl>
		where ResultImpl : ServiceResult, IWebServiceResult, new()
	{
		public delegate bool WorkFunc(A a, Helper<ResultImpl, ServiceImpl> webService, IError ierror, Context caller = null);

		private WorkFunc workFunc;
		private WorkFunc workFuncAnonymous;

		private A a;

		public WebServiceHelper(ServiceImpl serviceImpl, ISessionOwner sessionID, string domainURL, string ipAddress)
			: base(serviceImpl, sessionID, domainURL, ipAddress)
		{
		}

		public override bool DoWork(IError ierror, Context caller = null)
		{
			return workFunc(a, this, ierror, caller);
		}

		public override bool DoAnon(IError ierror, Context caller = null)
		{
			return workFuncAnonymous(a, this, ierror, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, VerifySessionFunc verifySession, string logFileName, Context caller, A a)
		{
			// The single-delegate overload passes workFunc for both paths.
			return WebServiceFunction(workFunc, workFunc, verifySession, logFileName, caller, a);
		}

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string logFileName, Context caller, A a)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;

			this.a = a;

			return WebServiceFunction(verifySession, null, logFileName, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string tenantID, string logFileName, Context caller, A a)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;

			this.a = a;

			// This overload lets the caller choose the tenant by ID; DoWorkMaster then derives
			// domainURL from the master domain map.
			return base.WebServiceFunction(verifySession, tenantID, logFileName, caller);
		}
	}

	/// <summary>
	/// Same pattern as the one-argument variant, with two stored arguments.
	/// </summary>
	public class WebServiceHelper<ResultImpl, ServiceImpl, A, B> : HelperBase<ResultImpl, ServiceImpl>
		where ResultImpl : ServiceResult, IWebServiceResult, new()
	{
		public delegate bool WorkFunc(A a, B b, Helper<ResultImpl, ServiceImpl> webService, IError ierror, Context caller = null);

		private WorkFunc workFunc;
		private WorkFunc workFuncAnonymous;

		private A a;
		private B b;

		public WebServiceHelper(ServiceImpl serviceImpl, ISessionOwner sessionID, string domainURL, string ipAddress)
		: base(serviceImpl, sessionID, domainURL, ipAddress)
		{
		}

		public override bool DoWork(IError ierror, Context caller = null)
		{
			return workFunc(a, b, this, ierror, caller);
		}

		public override bool DoAnon(IError ierror, Context caller = null)
		{
			return workFuncAnonymous(a, b, this, ierror, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b)
		{
			return WebServiceFunction(workFunc, workFunc, verifySession, logFileName, caller, a, b);
		}

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;

			this.a = a;
			this.b = b;

			return WebServiceFunction(verifySession, null, logFileName, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string tenantID, string logFileName, Context caller, A a, B b)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;

			this.a = a;
			this.b = b;

			return WebServiceFunction(verifySession, tenantID, logFileName, caller);
		}
	}

	/// <summary>
	/// Same pattern with three stored arguments.
	/// </summary>
	public class WebServiceHelper<ResultImpl, ServiceImpl, A, B, C> : HelperBase<ResultImpl, ServiceImpl>
		where ResultImpl : ServiceResult, IWebServiceResult, new()
	{
		public delegate bool WorkFunc(A a, B b, C c, Helper<ResultImpl, ServiceImpl> webService, IError ierror, Context caller = null);

		private WorkFunc workFunc;
		private WorkFunc workFuncAnonymous;

		private A a;
		private B b;
		private C c;

		public WebServiceHelper(ServiceImpl serviceImpl, ISessionOwner sessionID, string domainURL, string ipAddress)
			: base(serviceImpl, sessionID, domainURL, ipAddress)
		{
		}

		public override bool DoWork(IError ierror, Context caller = null)
		{
			return workFunc(a, b, c, this, ierror, caller);
		}

		public override bool DoAnon(IError ierror, Context caller = null)
		{
			return workFuncAnonymous(a, b, c, this, ierror, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b, C c)
		{
			return WebServiceFunction(workFunc, workFunc, verifySession, logFileName, caller, a, b, c);
		}

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b, C c)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;

			this.a = a;
			this.b = b;
			this.c = c;

			return WebServiceFunction(verifySession, null, logFileName, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string tenantID, string logFileName, Context caller, A a, B b, C c)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;

			this.a = a;
			this.b = b;
			this.c = c;

			return WebServiceFunction(verifySession, tenantID, logFileName, caller);
		}
	}

	/// <summary>
	/// Same pattern with four stored arguments; only the lookup by domain is offered here.
	/// </summary>
	public class WebServiceHelper<ResultImpl, ServiceImpl, A, B, C, D> : HelperBase<ResultImpl, ServiceImpl>
		where ResultImpl : ServiceResult, IWebServiceResult, new()
	{
		public delegate bool WorkFunc(A a, B b, C c, D d, Helper<ResultImpl, ServiceImpl> webService, IError ierror, Context caller = null);

		private WorkFunc workFunc;
		private WorkFunc workFuncAnonymous;

		private A a;
		private B b;
		private C c;
		private D d;

		public WebServiceHelper(ServiceImpl serviceImpl, ISessionOwner sessionID, string domainURL, string ipAddress)
			: base(serviceImpl, sessionID, domainURL, ipAddress)
		{
		}

		public override bool DoWork(IError ierror, Context caller = null)
		{
			return workFunc(a, b, c, d, this, ierror, caller);
		}

		public override bool DoAnon(IError ierror, Context caller = null)
		{
			return workFuncAnonymous(a, b, c, d, this, ierror, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b, C c, D d)
		{
			return WebServiceFunction(workFunc, workFunc, verifySession, logFileName, caller, a, b, c, d);
		}

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b, C c, D d)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;

			this.a = a;
			this.b = b;
			this.c = c;
			this.d = d;

			return WebServiceFunction(verifySession, null, logFileName, caller);
		}
	}
}
