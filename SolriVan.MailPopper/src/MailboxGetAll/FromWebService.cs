/*
 * Has a tenant's web service fetch mail for all of that tenant's mailboxes as one batch tagged
 * with a fresh marker. Run opens the master database, stores the marker for the tenant and
 * disposes the connection. It then picks the service URL, sets a client timeout and calls the
 * service with the same marker and the mailbox interval in milliseconds. The number of messages
 * read is added to messageCount, and every failure goes to ierror, whose result Run returns.
 */
using System;
using System.Diagnostics;
using System.Net;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.MailPopper.MailboxGetAll
{
	public class FromWebService
	{
		/// <summary>
		/// When non-null, this is used instead of the tenantWebServiceUrl passed to Run.
		/// </summary>
		public string webServiceUrl;
		static string nameRun;
		/// <summary>
		/// Returns true also on a request timeout, leaving messageCount unchanged. The count is
		/// added to, never reset.
		/// </summary>
		public bool Run(
			string serverNameDatabase,
			string masterDatabaseName,
			string userNameDatabase,
			string passwordDatabase,
			string tenantID,
			string tenantWebServiceUrl,
			string tenantDatabaseName,
			ref int messageCount,
			IError ierror = null,
			Context caller = null
		)
		{
			Context context = new Context(caller, ref nameRun);
			try
			{
				Master masterDatabase = new Master(serverNameDatabase, masterDatabaseName, userNameDatabase, passwordDatabase);
				string guidSet = Magic.GetMagicGuid();

				Connection masterConnection = null;
				if (!masterDatabase.GetConnection(ref masterConnection, ierror, context))
					return false;

				using (masterConnection)
				{
					if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMailboxGetAllGuidSet.NoResult(masterConnection, CompareID.StringID(tenantID), guidSet, ierror, context))
						return false;
				}

				SampleProxy.iService.iService serviceProxy = new SampleProxy.iService.iService();
				if (webServiceUrl == null && tenantWebServiceUrl == null)
					return ierror.InternalError(context, "Web service URL not set in master database for tenant: {0}", tenantDatabaseName);

				serviceProxy.Url = webServiceUrl == null
					? tenantWebServiceUrl
					: webServiceUrl;

				// The client waits 60 s longer than the budget sent to the service, so 120 s gives
				// 180000 ms; under a debugger, -1 means no limit.
				serviceProxy.Timeout =
					Debugger.IsAttached
					? -1
					: (RuntimeOptions.threadIntervalSecondsMailbox * 1000) + 60000;

				try
				{
					SampleProxy.iService.MailProcessorGetMailboxResult result = serviceProxy.MailProcessorGetMailboxAll(tenantID, guidSet, RuntimeOptions.threadIntervalSecondsMailbox * 1000);
					messageCount += result.numRead;
				}
				catch (WebException exception)
				{
					if (exception.Status != WebExceptionStatus.Timeout)
						return ierror.ExceptionError(context, exception);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}
	}
}
