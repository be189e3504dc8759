/*
 * Asks a tenant's remote service to process campaigns and adds the number of recipients it reports
 * to successCount. Run first stores a fresh GUID for the tenant in the master database, then
 * passes that same GUID to the service, so the service is called only if the database step
 * succeeds. The service URL is the instance field when it is set, otherwise the tenant's value. A
 * timed-out call still returns true without changing the counts; any other failure goes through
 * ierror and returns false.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Web.Services.Protocols;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.MailPopper.Campaigns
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

				// Disposing here closes the master connection before the service call is made.
				using (masterConnection)
				{
					if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsCampaignsGuidSet.NoResult(masterConnection, CompareID.StringID(tenantID), guidSet, ierror, context))
						return false;
				}

				SampleProxy.iService.iService serviceProxy = new SampleProxy.iService.iService();
				if (webServiceUrl == null && tenantWebServiceUrl == null)
					return ierror.InternalError(context, "Web service URL not set in master database for tenant: {0}", tenantDatabaseName);

				serviceProxy.Url = webServiceUrl == null
					? tenantWebServiceUrl
					: webServiceUrl;

				// Timeout is in milliseconds, with -1 meaning no limit under a debugger;
				// otherwise, for example, 20 s gives 20000 + 60000 = 80000.
				serviceProxy.Timeout =
					Debugger.IsAttached
					? -1
					: (RuntimeOptions.threadIntervalSecondsCampaigns * 1000) + 60000;

				try
				{
					// The same interval, converted to milliseconds, is also passed to the service
					// as an argument.
					SampleProxy.iService.MailProcessorCampaignsResult result = serviceProxy.MailProcessorCampaigns(tenantID, guidSet, RuntimeOptions.threadIntervalSecondsCampaigns * 1000);
					successCount += result.numRecipients;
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
