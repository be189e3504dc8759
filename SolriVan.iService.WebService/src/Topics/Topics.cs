/*
 * Exposes the topic operations of the web service as thin wrappers. Each public method builds a
 * root Context named by a static field from Topics_Constants, wraps this instance and the session,
 * domain and IP details in a WebServiceHelper, and hands it the matching Work method of the
 * helper's nested result object. It also passes SessionManager.VerifySession, the log file name
 * and the call arguments. The Work methods, one per nested result class in the other Topics files,
 * fill their result and report problems through an IError. Each wrapper then returns the inner
 * result payload.
 */
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;


namespace SolriVan.iService.WebService.Services.Topics
{
    /// <summary>
    /// Interface to the one.iService web service for topics.
    /// </summary>
    public partial class Topics : ITopics
    {
        /// <summary>
        /// Connection details captured once per instance; every wrapper passes them unchanged into
        /// the WebServiceHelper it creates, and nothing in these methods reassigns them.
        /// </summary>
        private string domainURL;
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;

        #pragma warning disable 1591
        /// <summary>
        /// Only stores the caller's settings; SessionManager.VerifySession is not called here but
        /// handed to the helper inside each operation.
        /// </summary>
        public Topics(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }

        /// <summary>
        /// The helper's generic arguments after Topics (string, bool) match, in order, the leading
        /// parameters of TopicsGetAllWork, and segmentID and includeDeleted are passed in that same
        /// order, so changing an operation's parameters means changing all three places. The return
        /// type is written out in full because the nested class TopicsGetAllResult in this partial
        /// class has the same short name.
        /// </summary>
        public SolriVan.Shared.iService.Objects.Topics.TopicsGetAllResult TopicsGetAll(string segmentID, bool includeDeleted)
        {
            // The root Context has a null parent and takes the static name field by reference, the
            // same pattern each Work method follows with its caller Context.
            Context C = new Context((Context)null, ref nameTopicsGetAll);
            WebServiceHelper<TopicsGetAllResult, Topics, string, bool> helper = new WebServiceHelper<TopicsGetAllResult, Topics, string, bool>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(helper.result.TopicsGetAllWork, SessionManager.VerifySession, logFileName, C, segmentID, includeDeleted);
            // helper.result is the nested result object whose Work method ran; its result field is
            // the payload returned to the client.
            return helper.result.result;
        }

        public SolriVan.Shared.iService.Objects.Topics.TopicsGetByIDResult TopicsGetByID(string topicID)
        {
            Context C = new Context((Context)null, ref nameTopicsGetByID);
            WebServiceHelper<TopicsGetByIDResult, Topics, string> helper = new WebServiceHelper<TopicsGetByIDResult, Topics, string>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(helper.result.TopicsGetByIDWork, SessionManager.VerifySession, logFileName, C, topicID);
            return helper.result.result;
        }

        /// <summary>
        /// Returns BoolWithErrorsResult, the payload type of the nested TopicsModifyResult, so
        /// success is read from its flag and errors from its error list rather than from a return
        /// value.
        /// </summary>
        public BoolWithErrorsResult TopicsModify(string topicID, SolriVan.Shared.iService.Objects.Topics.TopicsGetByIDResult details)
        {
            Context C = new Context((Context)null, ref nameTopicsModify);
            WebServiceHelper<TopicsModifyResult, Topics, string, SolriVan.Shared.iService.Objects.Topics.TopicsGetByIDResult> helper = new WebServiceHelper<TopicsModifyResult, Topics, string, SolriVan.Shared.iService.Objects.Topics.TopicsGetByIDResult>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(helper.result.TopicsModifyWork, SessionManager.VerifySession, logFileName, C, topicID, details);
            return helper.result.result;
        }

        /// <summary>
        /// parentID may be empty; TopicsAddWork decides whether a parentless topic is allowed for
        /// the segment.
        /// </summary>
        public BoolWithErrorsResult TopicsAdd(string topicName, string segmentID, string parentID)
        {
            Context C = new Context((Context)null, ref nameTopicsAdd);
            WebServiceHelper<TopicsAddResult, Topics, string, string, string> helper = new WebServiceHelper<TopicsAddResult, Topics, string, string, string>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(helper.result.TopicsAddWork, SessionManager.VerifySession, logFileName, C, topicName, segmentID, parentID);
            return helper.result.result;
        }

        public SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult TopicsGetPropertyDefinitionList(string topicID)
        {
            Context C = new Context((Context)null, ref nameTopicsGetPropertyDefinitionList);
            WebServiceHelper<TopicsGetPropertyDefinitionListResult, Topics, string> helper = new WebServiceHelper<TopicsGetPropertyDefinitionListResult, Topics, string>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(helper.result.TopicsGetPropertyDefinitionListWork, SessionManager.VerifySession, logFileName, C, topicID);
            return helper.result.result;
        }

        public SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult TopicsGetAutoResponsesList(string segmentID)
        {
            Context C = new Context((Context)null, ref nameTopicsGetAutoResponsesList);
            WebServiceHelper<TopicsGetAutoResponsesListResult, Topics, string> helper = new WebServiceHelper<TopicsGetAutoResponsesListResult, Topics, string>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(helper.result.TopicsGetAutoResponsesListWork, SessionManager.VerifySession, logFileName, C, segmentID);
            return helper.result.result;
        }

        public SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult TopicsGetAgentNotificationsList(string segmentID)
        {
            Context C = new Context((Context)null, ref nameTopicsGetAgentNotificationsList);
            WebServiceHelper<TopicsGetAgentNotificationsListResult, Topics, string> helper = new WebServiceHelper<TopicsGetAgentNotificationsListResult, Topics, string>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(helper.result.TopicsGetAgentNotificationsListWork, SessionManager.VerifySession, logFileName, C, segmentID);
            return helper.result.result;
        }

        /// <summary>
        /// Takes no arguments, so the helper has only the result and Topics type arguments and
        /// nothing follows the context in the call.
        /// </summary>
        public SolriVan.iService.WebService.Services.Skills.SkillsGetAllResult TopicsGetSkills()
        {
            Context C = new Context((Context)null, ref nameTopicsGetSkills);
            WebServiceHelper<TopicsGetSkillsResult, Topics> helper = new WebServiceHelper<TopicsGetSkillsResult, Topics>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(helper.result.TopicsGetSkillsWork, SessionManager.VerifySession, logFileName, C);
            return helper.result.result;
        }

        public SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevelsGetAllResult TopicsGetServiceLevels()
        {
            Context C = new Context((Context)null, ref nameTopicsGetServiceLevels);
            WebServiceHelper<TopicsGetServiceLevelsResult, Topics> helper = new WebServiceHelper<TopicsGetServiceLevelsResult, Topics>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(helper.result.TopicsGetServiceLevelsWork, SessionManager.VerifySession, logFileName, C);
            return helper.result.result;
        }
        #pragma warning restore 1591
    }
}
