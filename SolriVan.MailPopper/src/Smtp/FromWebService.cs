/*
 * Asks a tenant's remote service to send queued SMTP mail and adds the reported sent and failed
 * counts to the caller's totals. Run stores a fresh GUID for the tenant in the master database,
 * then passes that GUID to the service, so the service is called only if the database step
 * succeeds. The service URL is the instance field when it is set, otherwise the tenant's value. A
 * timed-out call still returns true with both counts unchanged; any other failure goes through
 * ierror and returns false.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Web.Services.Protocols;
using SolriVan.MailPopper.Smtp;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.MailPopper.Smtp
{
	public class FromWebService
	{
		public string webServiceUrl;
		static string nameRun;
		public bool Run(
			string serverNameDatabase,
			string masterDatabaseName,
			string userNameDatabase,
			string passwordDatabase,
			string tenantID,
			string tenantWebServiceUrl,
			string tenantDatabaseName,
			ref int successCount,
			ref int failCount,
			IError ierror = null,
			Context caller = null
		)
		{
			Context context = new Context(caller, ref nameRun);
			try
			{
				Master masterDatabase = new Master(serverNameDatabase, masterDatabaseName, userNameDatabase, passwordDatabase);
				string guidSet = Magic.GetMagicGuid();

				Connection masterConnection = null; ;
				if (!masterDatabase.GetConnection(ref masterConnection, ierror, context))
					return false;

				// The connection is released before the service call rather than held for its
				// duration.
				using (masterConnection)
				{
					if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsSmtpGuidSet.NoResult(masterConnection, CompareID.StringID(tenantID), guidSet, ierror, context))
						return false;
				}

				SampleProxy.iService.iService serviceProxy = new SampleProxy.iService.iService();
				if (webServiceUrl == null && tenantWebServiceUrl == null)
					return ierror.InternalError(context, "Web service URL not set in master database for tenant: {0}", tenantDatabaseName);

				serviceProxy.Url = webServiceUrl == null
					? tenantWebServiceUrl
					: webServiceUrl;

				// Here the minute is added before scaling: (interval + 60) * 1000, so 30 s gives
				// 90000 ms; -1 means no limit under a debugger.
				serviceProxy.Timeout =
					Debugger.IsAttached
					? -1
					: (RuntimeOptions.threadIntervalSecondsSmtpSend + 60) * 1000;

				try
				{
					// The last argument is the negation of allowSMTPSend, so the service receives
					// true whenever sending is not allowed.
					SampleProxy.iService.MailProcessorSmtpSendResult result = serviceProxy.MailProcessorSmtpSend(tenantID, guidSet, 0, !SolriVan.Shared.iService.MessageParse.RuntimeOptions.allowSMTPSend);
					successCount += result.numSent;
					failCount += result.numFailures;
				}
				catch (WebException exception)
				{
					// On a timeout neither successCount nor failCount is updated.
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
