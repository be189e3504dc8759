/*
 * Serves the supervisor views of the message queue: topics with open-interaction counts, a paged
 * list of interactions under one topic, and the agents who can work a topic. Each public method
 * builds a root Context and wraps this object in a WebServiceHelper, along with the session,
 * domain URL and IP address. It passes in the matching nested result class's Work method and
 * SessionManager.VerifySession, then returns that result object's result. Work methods check
 * access rights first and return false on a system error. They return true early when only a user
 * error has been recorded in ierror. MakeAgentList and CompareAgentsList are static helpers that
 * turn a contact list into a sorted agent list.
 */
using System;
using System.Collections.Generic;

using SolriVan.iService.WebService.Services.MessageQueueSupervise;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.InteractionSearch;
using static SolriVan.Shared.iService.Objects.MessageSearch;
using static SolriVan.Shared.iService.Objects.FormMaker.MessageQueueSupervise;
using static SolriVan.Shared.iService.Objects.Agents;
using StringSet = Sample.StringSet;

namespace SolriVan.iService.WebService.Services.MessageQueueSupervise
{
    using Topics = SolriVan.Shared.iService.Objects.Topics;
    /// <summary>
    /// Holds the per-request connection details given to the constructor; every service method
    /// passes them unchanged to its WebServiceHelper.
    /// </summary>
    public class MessageQueueSupervise : IMessageQueueSupervise
    {
        /// <summary>
        /// Domain URL
        /// </summary>
        private string domainURL;

        /// <summary>
        /// Session ID
        /// </summary>
        private ISessionOwner sessionID;

        /// <summary>
        /// IP address
        /// </summary>
        private string ipAddress;

        /// <summary>
        /// Log file name
        /// </summary>
        private string logFileName;

        /// <summary>
        /// Only stores the four values; nothing is checked here, so a null is kept as given and
        /// handed on to each helper.
        /// </summary>
        public MessageQueueSupervise(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }

        /// <summary>
        /// Returns every topic the Work method collects; with recursiveCount set, each parent's
        /// messageCount also includes its children's counts.
        /// </summary>
        public SolriVan.iService.WebService.Services.MessageQueueSupervise.MessageQueueSuperviseGetTopicsResult MessageQueueSuperviseGetTopics(bool recursiveCount)
        {
            // A Context with a null parent is the root of the call chain; the Work method creates
            // a child Context from it.
            Context call = new Context(null, ref nameMessageQueueSuperviseGetTopics);
            WebServiceHelper<MessageQueueSuperviseGetTopicsResult, MessageQueueSupervise, bool> work = new WebServiceHelper<MessageQueueSuperviseGetTopicsResult, MessageQueueSupervise, bool>(this, sessionID, domainURL, ipAddress);
            // The helper receives the Work delegate, the session check, the log file name, the
            // root context and the single bool argument, which is forwarded to
            // MessageQueueSuperviseGetTopicsWork.
            work.WebServiceFunction(work.result.MessageQueueSuperviseGetTopicsWork, SessionManager.VerifySession, logFileName, call, recursiveCount); ;
            return work.result.result;
        }
        /// <summary>
        /// Context name for the public method, taken from the result type's full name.
        /// </summary>
        static string nameMessageQueueSuperviseGetTopics = typeof(MessageQueueSuperviseGetTopicsResult).FullName;
        /// <summary>
        /// MessageQueueSuperviseGetTopics Result
        /// </summary>
        public class MessageQueueSuperviseGetTopicsResult : ServiceResultImpl<SolriVan.iService.WebService.Services.MessageQueueSupervise.MessageQueueSuperviseGetTopicsResult>
        {
            /// <summary>
            /// Context name for the Work method: the result type's full name with
            /// ".MessageQueueSuperviseGetTopicsWork" appended.
            /// </summary>
            static string nameMessageQueueSuperviseGetTopicsWork = typeof(MessageQueueSuperviseGetTopicsResult).FullName + ".MessageQueueSuperviseGetTopicsWork";

            /// <summary>
            /// Fills result.topics with one entry per topic returned by TopicsGetAll, taking names,
            /// parents, segments and visibility from the tenant's topic table; any failed lookup
            /// returns false at once, leaving the topics added so far in the list.
            /// </summary>
            public bool MessageQueueSuperviseGetTopicsWork(bool recursiveCount, Helper<MessageQueueSuperviseGetTopicsResult, MessageQueueSupervise> webService, IError ierror, Context caller)
            {
                Context call = new Context(caller, ref nameMessageQueueSuperviseGetTopicsWork);
                try
                {
                    // verify access rights
                    if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, call, tenant.accessRights.rightTabTopMessageQueue, tenant.accessRights.rightTabMessageQueueSupervise))
                        return false;
                    // Access passed but a user-level error is recorded: return true so the error
                    // travels back as a user error, not as a failure.
                    if (ierror.HaveUserError())
                        return true;

                    // load up the agents segment access
                    StringSet accessible = new StringSet();
                    if (!callingAgent.GetAllSegmentAccess(accessible, ierror, call))
                        return false;
                    // The agent's accessible segments are stored in the scope before TopicsGetAll
                    // is called with that same scope; moving this line after the call would leave
                    // the value unset there.
                    scope.SetLocal("accessibleSegmentIDs", accessible);

                    // get all topics
                    List<List> messageQueueTopics = new List<List>();
                    if (!TopicsGetAll(scope, messageQueueTopics, ierror, call))
                        return false;
                    // Index of the entries by topic ID, used only by the recursive pass below to
                    // find a child's parent; a repeated topic ID keeps the last entry.
                    Sample.StringTable<MessageQueueSuperviseTopicList> topicMap = new Sample.StringTable<MessageQueueSuperviseTopicList>();
                    foreach (List list in messageQueueTopics)
                    {
                        // add to the results object
                        MessageQueueSuperviseTopicList topicList = new MessageQueueSuperviseTopicList();
                        topicList.topicID = list.topicID;
                        if (!call.tenant.topics.GetTopicName(list.topicID, ref topicList.name, ierror, call))
                            return false;
                        if (!call.tenant.topics.GetTopicParentID(list.topicID, ref topicList.parentID, ierror, call))
                            return false;
                        if (!call.tenant.topics.GetTopicSegmentID(list.topicID, ref topicList.segmentID, ierror, call))
                            return false;
                        Topic.Visibility visibility = default(Topic.Visibility);
                        if (!call.tenant.topics.GetTopicVisibility(list.topicID, ref visibility, ierror, call))
                            return false;
                        // The visibility enum is sent as lower-case text, e.g. a value named
                        // Public becomes "public".
                        topicList.visibility = visibility.ToString().ToLower();
                        // do we need to prepend the segment name?
                        if (CompareID.EmptyID(topicList.parentID))
                        {
                            string segmentName = null;
                            // A topic with an empty parent ID is a root, so its name is prefixed
                            // with its segment's name: segment "Sales" and topic "Billing" give
                            // "Sales -- Billing".
                            if (!call.tenant.segments.GetSegmentName(topicList.segmentID, ref segmentName, ierror, call))
                                return false;
                            topicList.name = segmentName + " -- " + topicList.name;
                        }
                        // get the count of open interactions
                        topicList.messageCount = list.openCount;
                        result.topics.Add(topicList);
                        topicMap[topicList.topicID] = topicList;
                    }
                    if (recursiveCount)
                    {
                        // Walks the list backwards, adding each child's count into its parent. A
                        // total covers all descendants only when every child comes after its
                        // parent. For example, A (1) ← B (2) ← C (3) listed A, B, C gives B = 5,
                        // then A = 6. When the lookup yields null because no parent is in the map,
                        // the count is not passed on.
                        for (int ii = result.topics.Count - 1; ii >= 0; ii--)
                        {
                            MessageQueueSuperviseTopicList child = result.topics[ii];
                            MessageQueueSuperviseTopicList parent = topicMap[child.parentID];
                            if (parent != null)
                                parent.messageCount += child.messageCount;
                        }
                    }
                    return true;

                }
                catch (Exception e)
                {
                    // Any exception is recorded through ierror, and ExceptionError's return value
                    // becomes the method's result.
                    return ierror.ExceptionError(call, e);
                }
            }
        }
        /// <summary>
        /// MessageQueueSuperviseList
        /// </summary>
        public SolriVan.iService.WebService.Services.MessageQueueSupervise.MessageQueueSuperviseListResult MessageQueueSuperviseList(string topicID, bool recursive, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached)
        {
            Context call = new Context(null, ref nameMessageQueueSuperviseList);
            WebServiceHelper<MessageQueueSuperviseListResult, MessageQueueSupervise, string, bool, int, int, ThreadSortColumn[], bool> work 
                = new WebServiceHelper<MessageQueueSuperviseListResult, MessageQueueSupervise, string, bool, int, int, ThreadSortColumn[], bool>(this, sessionID, domainURL, ipAddress);
            // All six arguments are forwarded in order to MessageQueueSuperviseListWork.
            work.WebServiceFunction(work.result.MessageQueueSuperviseListWork, SessionManager.VerifySession, logFileName, call, topicID, recursive, numResultsPerPage, pageNumber, sort, useCached);
            return work.result.result;
        }
        static string nameMessageQueueSuperviseList = typeof(MessageQueueSuperviseListResult).FullName;
        /// <summary>
        /// MessageQueueSuperviseList Result
        /// </summary>
        public class MessageQueueSuperviseListResult : ServiceResultImpl<SolriVan.iService.WebService.Services.MessageQueueSupervise.MessageQueueSuperviseListResult>
        {
            static string nameMessageQueueSuperviseListWork = typeof(MessageQueueSuperviseListResult).FullName + ".MessageQueueSuperviseListWork";

            /// <summary>
            /// Validates the paging input and the topic, and requires the topic's segment to be one
            /// the agent can access. It then searches for interactions whose unresolved topic is
            /// this topic, or, when recursive, any of its non-deleted descendants. All matches are
            /// sorted and one page is returned with the full match count.
            /// </summary>
            public bool MessageQueueSuperviseListWork(string topicID, bool recursive, int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached, Helper<MessageQueueSuperviseListResult, MessageQueueSupervise> webService, IError ierror, Context caller)
            {
                Context call = new Context(caller, ref nameMessageQueueSuperviseListWork);
                try
                {
                    // verify access rights
                    if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(accessRights, ierror, call, tenant.accessRights.rightTabTopMessageQueue, tenant.accessRights.rightTabMessageQueueSupervise))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // A null topic ID becomes an empty string before trimming, so later calls
                    // never see null.
                    topicID = SolriVan.String.NotNull(topicID).Trim();
                    sort = Sample.Pointer.KeepNotNull(sort);

                    // Page size must be 1 to 2500 and pages are counted from zero; a page past the
                    // end is not an error and just returns no interactions.
                    if (numResultsPerPage < 1 || numResultsPerPage > 2500 || pageNumber < 0)
                        return ierror.UserError(call, "Invalid page number or results per page.");

                    if (!Topics.ValidateTopicID(topicID, false, ierror, call))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // make sure the agent is in the correct segment
                    StringSet segmentIDs = new StringSet();
                    if (!callingAgent.GetAllSegmentAccess(segmentIDs, ierror, call))
                        return false;
                    string searchSegmentID = null;
                    if (!call.tenant.topics.GetTopicSegmentID(topicID, ref searchSegmentID, ierror, call))
                        return false;
                    // Checked against the topic's segment rather than the topic itself; failing it
                    // records the user error "Access denied."
                    if (!segmentIDs.Has(searchSegmentID))
                        return ierror.UserError(call, "Access denied.");

                    // load up the status table
                    if (!call.connection.CheckRefresh(ierror, call, tenant.statuses))
                        return false;

                    // initialize the search params
                    SearchParam param = new SearchParam(SearchParam.SearchType.Full, callingAgent);
                    // A single OR group inside the AND list, so an interaction matches if its
                    // unresolved topic equals any part added to this group.
                    SearchParam.OrGroup or = new SearchParam.OrGroup();
                    param.andGroups.Add(or);

                    // find on this topic
                    or.parts.Add(new SearchParam.Part("unresolved-topic", topicID));

                    // do we need to find on the child topics?
                    if (recursive)
                    {
                        // Breadth-first walk using the list as a queue. For example, T with
                        // children U (deleted) and V, and V with child W, adds parts for T, V and
                        // W. U is skipped and its own children are never visited.
                        List<string> list = new List<string>();
                        list.Add(topicID);
                        while (list.Count > 0)
                        {
                            string parentID = list[0];
                            list.RemoveAt(0);
                            string[] childIDs = null;
                            if (!call.tenant.topics.GetTopicChildIDs(parentID, ref childIDs, ierror, call))
                                return false;
                            foreach (string childID in childIDs)
                            {
                                // get if the topic is deleted
                                bool deleted = false;
                                if (!call.tenant.topics.GetTopicIsDeleted(childID, ref deleted, ierror, call))
                                    return false;
                                if (deleted)
                                    continue;
                                // add to the search list
                                or.parts.Add(new SearchParam.Part("unresolved-topic", childID));
                                // add to the parent check list
                                list.Add(childID);
                            }
                        }
                    }
                    // search
                    SearchResults results = null;
                    if (!tenant.interactions.searches.Search(param, ref results, ierror, call))
                        return false;
                    // Every matching row is sorted in place by the requested columns before
                    // paging, so page boundaries follow the sort order.
                    Row[] rows = results.rows.Items;
                    ListComparer comparer = new ListComparer(sort);
                    Array.Sort(rows, comparer);
                    // With 50 per page and pageNumber 2, firstIndex is 100 and lastIndex is
                    // min(150, rows.Length); for 120 rows that yields rows 100 to 119, and for 80
                    // rows the loop does not run.
                    int firstIndex = numResultsPerPage * pageNumber;
                    int lastIndex = Math.Min(firstIndex + numResultsPerPage, rows.Length);

                    // load up the agent table
                    if (!call.connection.CheckRefresh(ierror, call, tenant.agents))
                        return false;

                    for (int ii = firstIndex; ii < lastIndex; ii++)
                    {
                        // add to the result object
                        MessageSearchResultList interaction = new MessageSearchResultList();
                        interaction.interactionID = rows[ii].interactionID;
                        interaction.date = rows[ii].timeStamp;
                        interaction.subject = rows[ii].subject;
                        interaction.fromAddress = rows[ii].customerEmail;
                        interaction.customerName = rows[ii].customerName;
                        interaction.customerID = rows[ii].customerID;
                        if (!GetInteractionStatus(rows[ii].statusID, ref interaction.status, ierror, call))
                            return false;
                        // A row with no operator name is shown as "unassigned".
                        if (rows[ii].operatorName == null)
                        {
                            interaction.agentName = "unassigned";
                        }
                        else
                        {
                            interaction.agentName = rows[ii].operatorName;
                            // An externally forwarded row whose assignee is not a known agent ID
                            // gets the prefix "external: ", e.g. "external: Pat".
                            if (rows[ii].isForwardExternal && !tenant.agents.agentsIDs.Has(rows[ii].assignedToID))
                            {
                                interaction.agentName = "external: " + interaction.agentName;
                            }
                        }
                        result.interactions.Add(interaction);
                    }
                    // totalCount is the number of all matches, not the size of the returned page.
                    result.totalCount = rows.Length;

                    return true;
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(call, e);
                }
            }
        }

        /// <summary>
        /// MessageQueueSuperviseGetAgents
        /// </summary>
        public AgentsGetAllResult MessageQueueSuperviseGetAgents(string topicID)
        {
            Context call = new Context(null, ref nameMessageQueueSuperviseGetAgents);
            WebServiceHelper<MessageQueueSuperviseGetAgentsResult, MessageQueueSupervise, string> work 
                = new WebServiceHelper<MessageQueueSuperviseGetAgentsResult, MessageQueueSupervise, string>(this, sessionID, domainURL, ipAddress);
            work.WebServiceFunction(work.result.MessageQueueSuperviseGetAgentsWork, SessionManager.VerifySession, logFileName, call, topicID);
            return work.result.result;
        }
        static string nameMessageQueueSuperviseGetAgents = typeof(MessageQueueSuperviseGetAgentsResult).FullName;
        /// <summary>
        /// MessageQueueSuperviseGetAgents Result
        /// </summary>
        public class MessageQueueSuperviseGetAgentsResult : ServiceResultImpl<AgentsGetAllResult>
        {
            static string nameMessageQueueSuperviseGetAgentsWork = typeof(MessageQueueSuperviseGetAgentsResult).FullName + ".MessageQueueSuperviseGetAgentsWork";

            /// <summary>
            /// Lists the agents who can serve a topic. Requires the supervise rights and the
            /// customer-info tab right. Supervisors' contact types get every agent in the topic's
            /// segment; other callers get only agents found for the topic.
            /// </summary>
            public bool MessageQueueSuperviseGetAgentsWork(string topicID, Helper<MessageQueueSuperviseGetAgentsResult, MessageQueueSupervise> webService, IError ierror, Context caller)
            {
                Context call = new Context(caller, ref nameMessageQueueSuperviseGetAgentsWork);
                try
                {
                    // have access rights
                    bool accessGranted = false;
                    // Both checks write the same accessGranted flag; false from either call
                    // returns false immediately, and the second check does not run if the first
                    // one fails.
                    if (
                        !SolriVan.Shared.iService.Objects.AccessRights.HaveAllAccessRights(ref accessGranted, accessRights, ierror, call, tenant.accessRights.rightTabTopMessageQueue, tenant.accessRights.rightTabMessageQueueSupervise)
                        || !SolriVan.Shared.iService.Objects.AccessRights.HaveAllAccessRights(ref accessGranted, accessRights, ierror, call, tenant.accessRights.rightTabTopCustomerInfo)
                        )
                        return false;
                    // A denied check that raised no error still ends here with the user error
                    // "Access denied."
                    if (!accessGranted)
                        return ierror.UserError(call, "Access denied.");

                    topicID = SolriVan.String.NotNull(topicID).Trim();
                    if (!Topics.ValidateTopicID(topicID, false, ierror, call))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // find all agents in this topic
                    string segmentID = null;
                    if (!call.tenant.topics.GetTopicSegmentID(topicID, ref segmentID, ierror, call))
                        return false;
                    Contact.List agents = new Contact.List();

                    ContactType callingAgentContactType = null;
                    if (!tenant.contactTypes.LoadContactType(callingAgent.typeID, ref callingAgentContactType, ierror, call))
                        return false;

                    // Decided by the calling agent's contact type, not by the accessRights checked
                    // above: holding the supervise right widens the search from the topic to its
                    // whole segment.
                    if (callingAgentContactType.rightIDs.Has(tenant.accessRights.rightTabMessageQueueSupervise.right.rightID))
                    {
                        if (!tenant.agents.FindForSegment(segmentID, ref agents, ierror, call))
                            return false;
                    }
                    else
                    {
                        if (!tenant.agents.FindForTopic(topicID, ref agents, ierror, call))
                            return false;
                    }

                    // construct the result object
                    return MakeAgentList(this, agents, this.result.agents, ierror, call);
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(call, e);
                }
            }
        }

        // Make the agents list
        public static bool MakeAgentList(ServiceResult resultImpl, Contact.List agents, List<AgentsList> result, IError ierror, Context caller)
        {
            Context call = new Context(caller, ref nameMakeAgentList);
            try
            {
                // load up the agents if not loaded
                if (!call.connection.CheckRefresh(ierror, call, resultImpl.tenant.agents))
                    return false;

                // add all agents to the result object
                foreach (SolriVan.Shared.iService.Objects.Contact agent in agents.ItemsSortedByID())
                {
                    // check on the agent (may be invalid after last refresh)
                    if (!call.connection.CheckRefresh(ierror, call, agent))
                        return false;

                    // add this agent to the result object
                    AgentsList l = new AgentsList();
                    l.contactID = agent.contactID;
                    if (agent.logins.Count > 0)
                    {
                        // GetAny picks one login; an agent with several logins is shown by
                        // whichever one it returns.
                        l.emailAddress = agent.logins.GetAny().name;
                    }
                    else
                    {
                        l.emailAddress = "Agent ID " + agent.contactID;
                    }

                    // if the agent is not logged in, mark it as such
                    if (!agent.LoadSessionInfo(ierror, call))
                        return false;
                    if (agent.agentInfo != null && !agent.agentInfo.session.isActive)
                    {
                        bool isEmpty = false;
                        if (!agent.EmptyInboxWhenLoggedOut(ref isEmpty, ierror, call))
                            return false;
                        if (isEmpty)
                            l.emailAddress = "(unavailable) " + l.emailAddress;
                        else
                            l.emailAddress = "(logged out) " + l.emailAddress;
                    }

                    result.Add(l);
                }
                // sort by the email address
                result.Sort(CompareAgentsList);

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(call, e);
            }
        }
        /// <summary>
        /// Context name for MakeAgentList: this class's full name with ".MakeAgentList" appended.
        /// </summary>
        static string nameMakeAgentList = typeof(MessageQueueSupervise).FullName + ".MakeAgentList";

        /// <summary>
        /// Orders entries by label with everything up to the last ") " removed, so "(unavailable)
        /// bob@x" sorts as "bob@x". Null labels are replaced on the entries themselves, and
        /// string.CompareTo uses the current culture.
        /// </summary>
        internal static int CompareAgentsList(AgentsList left, AgentsList right)
        {
            left.emailAddress = SolriVan.String.NotNull(left.emailAddress);
            right.emailAddress = SolriVan.String.NotNull(right.emailAddress);
            string leftName = left.emailAddress.LastIndexOf(") ") == -1 ? left.emailAddress : left.emailAddress.Substring(left.emailAddress.LastIndexOf(") ") + 2);
            string rightName = right.emailAddress.LastIndexOf(") ") == -1 ? right.emailAddress : right.emailAddress.Substring(right.emailAddress.LastIndexOf(") ") + 2);
            return leftName.CompareTo(rightName);
        }
    }
}
