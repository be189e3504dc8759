/*
 * Triggers one mass-mailing pass for a tenant through a remote web service. Run opens a master
 * database connection, stores a newly generated guid against the tenant, then sends the tenant ID,
 * that guid and the interval in milliseconds to the service, adding its generated count to
 * successCount. Failures are reported through ierror, whose return value becomes Run's result.
 */
using System;
using System.Threading;
using System.Diagnostics;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Master.Procedures;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared;

namespace SolriVan.MailPopper.MassMailing
{
	public class FromWebService
	{
		/// <summary>
		/// When non-null, this overrides tenantWebServiceUrl; an error is returned only if both are
		/// null.
		/// </summary>
		public string webServiceUrl;
		private static string nameRun;

		public bool Run(string serverNameDatabase, string masterDatabaseName, string userNameDatabase, string passwordDatabase, string tenantID, string tenantWebServiceUrl,
			string tenantDatabaseName, ref int successCount, ref int failCount, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
		{
			Context context = new Context(caller, ref nameRun);
			try
			{
				Master master = new Master(serverNameDatabase, masterDatabaseName, userNameDatabase, passwordDatabase);
				string guid = Magic.GetMagicGuid();
				Connection conn = null;
				if (!master.GetConnection(ref conn, ierror, context))
					return false;

				// The connection is disposed once the guid is stored, before the web call starts.
				using (conn)
				{
					if (!iServiceTenantsMassMailingGuidSet.NoResult(conn, CompareID.StringID(tenantID), guid, ierror, context))
						return false;
				}

				var iService = new SampleProxy.iService.iService();
				if (webServiceUrl == null && tenantWebServiceUrl == null)
					return ierror.InternalError(context, "Web service URL not set in master database for tenant: {0}", tenantDatabaseName);

				iService.Url = webServiceUrl == null ? tenantWebServiceUrl : webServiceUrl;
				// With a 30-second interval, the service is given 30000 ms and the client waits
				// 90000 ms; under a debugger it waits indefinitely.
				iService.Timeout = Debugger.IsAttached ? Timeout.Infinite : RuntimeOptions.threadIntervalSecondsMassMailing * 1000 + 60000; // Wait for more than threadIntervalMassMailing

				try
				{
					SampleProxy.iService.MailProcessorMassMailingResult result = iService.MailProcessorMassMailing(tenantID, guid, RuntimeOptions.threadIntervalSecondsMassMailing * 1000);
					successCount += result.numGenerated;
				}
				catch (System.Net.WebException ex)
				{
					// A client timeout falls through to return true, leaving successCount
					// unchanged.
					if (ex.Status != System.Net.WebExceptionStatus.Timeout)
						return ierror.ExceptionError(context, ex);
				}
				catch (Exception ex)
				{
					return ierror.ExceptionError(context, ex);
				}

				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}
	}
}
