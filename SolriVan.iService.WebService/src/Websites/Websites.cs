/*
 * Serves one web-service call that returns a topics result. WebsitesGetAllTopics builds a call
 * Context, wraps this instance together with the session, domain and IP address in a
 * WebServiceHelper, and hands WebServiceFunction the nested result object's work method,
 * SessionManager.VerifySession and the log file name. The value is then read back from that result
 * object.
 */
using System;
using System.Web.Services;
using SolriVan.Shared;

namespace SolriVan.iService.WebService.Services.Websites
{
    public class Websites : IWebsites
    {
        private string domainURL;
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;

        #region Context
        /// <summary>
        /// Static, so one value is shared by every instance; it is passed by ref to each new
        /// Context.
        /// </summary>
        private static string nameWebsitesGetAllTopics;
        #endregion

        /// <summary>
        /// Only stores the values; each call hands them on to a new helper.
        /// </summary>
        public Websites(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }
        public SolriVan.Shared.iService.Objects.Topics.TopicsGetAllResult WebsitesGetAllTopics()
        {
            Context callerContext = new Context(null, ref nameWebsitesGetAllTopics);

            WebServiceHelper<WebsitesGetAllTopicsResult, Websites> webServiceHelper = new WebServiceHelper<WebsitesGetAllTopicsResult, Websites>(this, sessionID, domainURL, ipAddress);

            webServiceHelper.WebServiceFunction(webServiceHelper.result.WebsitesGetAllTopicsWork, SessionManager.VerifySession, logFileName, callerContext);

            // Reads whatever the work method left in the helper's result object once
            // WebServiceFunction returns.
            return webServiceHelper.result.result;
        }

        public class WebsitesGetAllTopicsResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Topics.TopicsGetAllResult>
        {
            #region Context
            private static string nameWebsitesGetAllTopicsWork;
            #endregion

            public bool WebsitesGetAllTopicsWork(HelperBase<WebsitesGetAllTopicsResult, Websites> webService, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                // Builds on the caller's Context rather than starting from null.
                Context callerContext = new Context(caller, ref nameWebsitesGetAllTopicsWork);
                try
                {
                    return tenant.topics.TopicsAskAQuestion(websiteID, result, ierror, callerContext); 
                }
                catch (Exception ex)
                {
                    // Exceptions are not rethrown; the returned flag comes from
                    // ierror.ExceptionError.
                    return ierror.ExceptionError(callerContext, ex);
                }

            }
        }
    }
}
