/*
 * Serves a caller's own account data: reading and editing their contact properties, browsing their
 * interaction history, and reading or changing their mailing-list subscriptions. Each public
 * method creates a root Context and builds a WebServiceHelper from the stored session, domain and
 * IP values. It then hands a nested result class's Work method to WebServiceFunction, along with
 * SessionManager.VerifySession and the log file name, and returns the helper's inner result. Every
 * Work method follows the same convention: false means a failure is already recorded in ierror,
 * while an early true after HaveUserError ends the call with a user-facing message. The history
 * detail path also runs FilterInteraction, which decides which kinds of interaction the caller may
 * see.
 */
using System.Linq;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.Properties;
using SolriVan.Shared.iService.Objects.MyAccount;
using Contact = SolriVan.Shared.iService.Objects.Contact;
using SolriVan.iService.WebService.Services.CustomerInfo;
using static SolriVan.Shared.iService.Objects.InteractionHistory;
using static SolriVan.Shared.iService.Objects.MessageSearch;
using SolriVan.iService.WebService.Services.InteractionHistory;
using StringSet = Sample.StringSet;
using static Sample.Pointer;

namespace SolriVan.iService.WebService.Services.MyAccount
{
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    using Agents = SolriVan.Shared.iService.Objects.Agents;
    using MessageSearch = SolriVan.Shared.iService.Objects.MessageSearch;
    /// <summary>
    /// The class itself holds only per-request connection values. The work is done in the nested
    /// result classes, which the helpers create. Those classes use tenant, accessRights,
    /// callingAgent and result, which none of them declares.
    /// </summary>
    public class MyAccount : IMyAccount
    {
        /// <summary>
        /// The domain URL, session owner and IP address are passed unchanged to every
        /// WebServiceHelper constructor below, in that order, right after this.
        /// </summary>
        private string _domainURL;
        private ISessionOwner _sessionID;
        private string _ipAddress;
        /// <summary>
        /// Passed to every WebServiceFunction call, next to the session check.
        /// </summary>
        private string _logFileName;

        /// <summary>
        /// Each static name field is passed by ref to the root Context of the matching public
        /// method. The nested classes keep their own name fields for their Work methods, so a
        /// request builds one Context per call level.
        /// </summary>
        private static string nameMyAccountGetDetails;
        private static string nameMyAccountSetDetails;
        private static string nameMyAccountSetDetailsAdvanced;
        private static string nameMyAccountHistoryGetThreads;
        private static string nameMyAccountHistoryGetThreadAll;
        private static string nameMyAccountHistoryGetDetails;
        private static string nameMyAccountGetSubscriptions;
        private static string nameMyAccountSetSubscriptions;
        private static string nameFilterInteraction;

        public MyAccount(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            _domainURL = domainURL;
            _sessionID = sessionID;
            _ipAddress = ipAddress;
            _logFileName = logFileName;
        }

        /// <summary>
        /// Get the customer's details to fill an "Edit My Account" form.
        /// </summary>
        /// <returns>
        /// Success or an error reason.
        /// </returns>
        public class MyAccountGetDetailsResult : ServiceResultImpl<CustomerInfoGetDetailsResult>
        {
            private static string nameMyAccountGetDetailsWork;
            /// <summary>
            /// Fills result.groups with the caller's contact property values. The steps are: access
            /// check, then the caller's memberships collected into a set, then CollectProperties
            /// with a FilterMyAccount built for the same agent. callingAgent is passed to
            /// CollectProperties in two positions.
            /// </summary>
            public bool MyAccountGetDetailsWork
            (
                HelperBase<MyAccountGetDetailsResult, MyAccount> webService,
                IError ierror, Context caller
            )
            {
                var _ = new Context(caller, ref nameMyAccountGetDetailsWork);
                try
                {
                    #region Check access
                    // A false return means the check itself failed and ierror already says why. If
                    // the check succeeded but recorded a user error, the next line returns true,
                    // so the helper reports that message instead of a fault.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, _, tenant.accessRights.rightTabTopMyAccount))
                        return false;
                    if (ierror.HaveUserError()) return true;
                    #endregion

                    // Get customer contact properties to return.
                    // First get some information about any matching agent...

                    StringSet agentMembershipIDs = new StringSet();
                    // The membership set must be filled before CollectProperties, which takes it
                    // as input; a failed lookup stops the method before any property is read.
                    if (!callingAgent.GetMembershipList(agentMembershipIDs, ierror, _))
                        return false;

                    // Contact property values
                    if (!Properties.CollectProperties
                    (
                        new FilterMyAccount(callingAgent),
                        agentMembershipIDs, callingAgent, result.groups,
                        callingAgent, ierror, _
                    ))
                        return false;

                    return true;
                }
                catch (System.Exception e)
                {
                    // Any exception is converted through ExceptionError, and its return value
                    // becomes the method's result, as in every Work method here.
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        public CustomerInfoGetDetailsResult MyAccountGetDetails()
        {
            // The root context has a null parent, so it is the top of the trace for this request.
            Context _ = new Context(null, ref nameMyAccountGetDetails);
            WebServiceHelper<MyAccountGetDetailsResult,MyAccount> helper = new WebServiceHelper<MyAccountGetDetailsResult,MyAccount>(this, _sessionID, _domainURL, _ipAddress);
            // WebServiceFunction receives the Work delegate, the session check to run and the log
            // file. The Work method writes into helper.result, and its inner result is returned
            // next.
            helper.WebServiceFunction(helper.result.MyAccountGetDetailsWork, SessionManager.VerifySession, _logFileName, _);
            return helper.result.result;
        }

        /// <summary>
        /// Set the customer's details to change entries in an "Edit My Account" form.
        /// </summary>
        /// <param name="details">
        /// &lt;all customer-editable fields&gt;.
        /// </param>
        /// <returns>
        /// Success or an error reason.
        /// </returns>

        public class MyAccountSetDetailsResult : ServiceResultImpl<CustomerInfoSetDetailsResult> 
        {
            private static string nameMyAccountSetDetailsWork;
            /// <summary>
            /// Shared by both public setters: version 1 supplies details and leaves advanced at
            /// default, and version 2 does the reverse. The steps are: access check, conversion of
            /// details into the advanced form, membership lookup, property writes through
            /// FilterMyAccount, then PublishUpdate. Any false return stops the sequence, so
            /// PublishUpdate never runs after a failed SetProperties.
            /// </summary>
            public bool MyAccountSetDetailsWork
            (
                CustomerInfoSetDetailsParameter details,
                CustomerInfoSetDetailsAdvancedParameter advanced,
                MyAccount serviceImpl,
                Helper<MyAccountSetDetailsResult,MyAccount> webService,
                IError ierror, Context caller
            )
            {
                var _ = new Context(caller, ref nameMyAccountSetDetailsWork);
                try
                {
                    #region Check access
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, _, tenant.accessRights.rightTabTopMyAccount))
                        return false;
                    if (ierror.HaveUserError()) return true;
                    #endregion

                    // If 'advanced' not given but 'details' given, convert from the simple interface.
                    if (details != null && advanced == null)
                        if (!Implementation.ContactProperty.CreateAdvancedParameter(this, callingAgent, details, ref advanced, ierror, _))
                            return false;

                    // Membership
                    StringSet agentMembershipIDs = new StringSet();
                    // Memberships are read after the conversion and before SetProperties, which
                    // takes the set together with the filter and the advanced parameter.
                    if (!callingAgent.GetMembershipList(agentMembershipIDs, ierror, _))
                        return false;

                    // Contact property values
                    FilterMyAccount filter = new FilterMyAccount(callingAgent);
                    if (!Implementation.ContactProperty.SetProperties(this, filter, agentMembershipIDs, callingAgent, advanced, ierror, _))
                        return false;

                    // Save changes that we made.
                    if (!Agents.PublishUpdate(callingAgent, ierror, _))
                        return false;

                    return true;
                }
                catch (System.Exception e)
                {
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        // Version 1
        public CustomerInfoSetDetailsResult MyAccountSetDetails(CustomerInfoSetDetailsParameter properties)
        {
            // Passes properties as details and default as advanced, so the Work method's
            // conversion step runs CreateAdvancedParameter before any property is set.
            Context _ = new Context(null, ref nameMyAccountSetDetails);
            var helper = new WebServiceHelper<MyAccountSetDetailsResult,MyAccount,CustomerInfoSetDetailsParameter,CustomerInfoSetDetailsAdvancedParameter,MyAccount>(this, _sessionID, _domainURL, _ipAddress);
            helper.WebServiceFunction(helper.result.MyAccountSetDetailsWork, SessionManager.VerifySession, _logFileName, _,
                                      properties, default, this);
            return helper.result.result;
        }

        // Version 2
        public CustomerInfoSetDetailsResult MyAccountSetDetailsAdvanced(CustomerInfoSetDetailsAdvancedParameter advanced)
        {
            // Passes default as details and the caller's advanced parameter as given, so the
            // conversion is skipped and advanced goes straight to SetProperties.
            Context _ = new Context(null, ref nameMyAccountSetDetailsAdvanced);
            var helper = new WebServiceHelper<MyAccountSetDetailsResult,MyAccount,CustomerInfoSetDetailsParameter,CustomerInfoSetDetailsAdvancedParameter,MyAccount>(this, _sessionID, _domainURL, _ipAddress);
            helper.WebServiceFunction(helper.result.MyAccountSetDetailsWork, SessionManager.VerifySession, _logFileName, _,
                                      default, advanced, this);
            return helper.result.result;
        }

        /// <summary>
        /// Returns one page of the caller's interaction threads, sorted, with the total number of
        /// threads.
        /// </summary>
        private class MyAccountHistoryGetTreadsResult : ServiceResultImpl<InteractionHistoryGetThreadsResult> 
        {
            private static string nameMyAccountHistoryGetThreadsWork;
            /// <summary>
            /// The steps are: access check, fallback sort order, thread lookup for callingAgent,
            /// status refresh, sort, then copy one page of rows into result.threads.
            /// </summary>
            public bool MyAccountHistoryGetThreadsWork
            (
                int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached,
                Helper<MyAccountHistoryGetTreadsResult,MyAccount> webService, IError ierror, Context caller
            )
            {
                var _ = new Context(caller, ref nameMyAccountHistoryGetThreadsWork);
                try
                {
                    #region Check access
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, _, tenant.accessRights.rightTabTopMyAccount))
                        return false;
                    if (ierror.HaveUserError()) return true;
                    #endregion

                    // KeepNotNull receives a single DATE_REVERSE column as the fallback for sort,
                    // so the comparer below always has a sort argument.
                    sort = KeepNotNull(sort, new[] {ThreadSortColumn.DATE_REVERSE});

                    // Do the look-up only.
                    ThreadsParam param = new ThreadsParam(callingAgent, true, null);
                    ThreadsResults results = null;
                    // results is filled through ref; a false return means the lookup failed and
                    // ierror holds the reason.
                    if (!tenant.interactions.history.threads.FindResult(param, ref results, ierror, _))
                        return false;

                    // Refresh the statuses, because the look-up may have come from cache.
                    if (!_.connection.CheckRefresh(ierror, _,
                                                   tenant.statuses))
                        return false;

                    // Get this statistic for the length of the list.
                    result.totalCount = results.rows.Count;

                    // Make an array of the desired list type.
                    Row[] list = results.rows.Items;
                    // Sorting happens before paging, so every page is a slice of the same sorted
                    // order and pages do not overlap.
                    System.Array.Sort(list, new InteractionHistory.InteractionHistory.ListComparer(sort));

                    // Fill out the list between page start and end, bound checked.
                    int firstMyAccountOnPage = numResultsPerPage * pageNumber;
                    int lastMyAccount;
                    // Pages start at 0. Example: 10 per page and page 2 give a first index of 20;
                    // with 25 rows, last = min(30, 25) = 25, so rows 20 to 24 are returned. A page
                    // starting at or past the end returns no threads, while totalCount still
                    // reports all rows.
                    lastMyAccount = System.Math.Min(firstMyAccountOnPage + numResultsPerPage, list.Length);

                    for (int rowIndex = firstMyAccountOnPage; rowIndex < lastMyAccount; rowIndex++)
                    {
                        // Each row in the page becomes an InteractionHistoryInteraction. Resolving
                        // a status or type can fail, and a failure abandons the whole page with
                        // false.
                        InteractionHistoryInteraction thread = new InteractionHistoryInteraction();
                        thread.interactionID = list[rowIndex].interactionID;
                        thread.date = list[rowIndex].timeStamp;
                        if (!MessageSearch.GetInteractionStatus(list[rowIndex].statusID, ref thread.status, ierror, _))
                            return false;
                        if (!InteractionHistory.InteractionHistory.GetInteractionType(this, list[rowIndex], ref thread.interactionType, ierror, _))
                            return false;

                        thread.subject = list[rowIndex].subject;
                        result.threads.Add(thread);
                    }

                    return true;
                }
                catch (System.Exception e)
                {
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        // on MyAccount History tab on iService pages.
        // numResultsPerPage >= 0 = size of a block of threads to return, pageNumber >= 0 = starting block index, sort flags
        public InteractionHistoryGetThreadsResult MyAccountHistoryGetThreads(int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, bool useCached)
        {
            // Root context for the paged thread list.
            Context _ = new Context(null, ref nameMyAccountHistoryGetThreads);
            WebServiceHelper<MyAccountHistoryGetTreadsResult,MyAccount,int,int,ThreadSortColumn[],bool> helper = new WebServiceHelper<MyAccountHistoryGetTreadsResult,MyAccount,int,int,ThreadSortColumn[],bool>(this, _sessionID, _domainURL, _ipAddress);
            // The four values are forwarded to the Work method in this order, after the shared
            // helper arguments.
            helper.WebServiceFunction(helper.result.MyAccountHistoryGetThreadsWork, SessionManager.VerifySession, _logFileName, _,
                                      numResultsPerPage, pageNumber, sort, useCached);
            return helper.result.result;
        }

        /// <summary>
        /// Returns every interaction in one thread, provided the thread belongs to the caller.
        /// </summary>
        private class MyAccountHistoryGetThreadAllResult : ServiceResultImpl<InteractionHistoryGetThreadsResult>
        {
            private static string nameMyAccountHistoryGetThreadAllWork;
            /// <summary>
            /// The checks run in this order: ID lookup, existence, refresh, ownership by
            /// callingAgent, then segment membership. Only after all of them pass are statuses
            /// refreshed and the thread's children looked up.
            /// </summary>
            public bool MyAccountHistoryGetThreadAllWork
            (
                string interactionID,
                Helper<MyAccountHistoryGetThreadAllResult,MyAccount> webService,
                IError ierror,
                Context caller
            )
            {
                var _ = new Context(caller, ref nameMyAccountHistoryGetThreadAllWork);
                try
                {
                    #region Check access
                    // Check the specified access rights, or else return a user error message.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, _, tenant.accessRights.rightTabTopMyAccount))
                        return false;
                    if (ierror.HaveUserError()) return true;
                    #endregion

                    // KeepNotNull runs before Trim, and the trimmed ID is the one used in the
                    // lookup.
                    interactionID = KeepNotNull(interactionID).Trim();

                    // Get and validate interaction
                    Interaction interaction = null;
                    if (!tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, _))
                        return false;

                    // LookForInteraction can succeed without finding anything. That case is
                    // reported as a user error, not as a failure.
                    if (interaction == null)
                        return ierror.UserError(_, "Invalid interaction ID specified.");

                    // Check access.
                    if (!_.connection.CheckRefresh(ierror, _,
                                                   interaction))
                        return false;

                    // The interaction must belong to the caller.
                    if (interaction.Customer != callingAgent)
                        return ierror.UserError(_, "Access denied.");

                    // The interaction must be in one of the caller's segments.
                    StringSet agentSegmentIDs = new StringSet();
                    if (!callingAgent.GetMembershipList(agentSegmentIDs, ierror, _))
                        return false;

                    // Ownership alone is not enough: the interaction's segment must also be in the
                    // caller's membership set. Both failures give the same "Access denied."
                    // message, so the reply does not reveal which check failed.
                    if (!agentSegmentIDs.Has(interaction.segmentID))
                        return ierror.UserError(_, "Access denied.");

                    // Statuses are refreshed before the rows' status IDs are turned into statuses
                    // below.
                    if (!_.connection.CheckRefresh(ierror, _,
                                                   tenant.statuses))
                        return false;

                    // ChildrenParam is built from the thread's interaction and the caller.
                    ChildrenParam param = new ChildrenParam(interaction, true, callingAgent);
                    ChildrenResults results = null;
                    if (!tenant.interactions.history.children.FindResult(param, ref results, ierror, _))
                        return false;

                    // Make results...
                    foreach (Row row in results.rows.Values)
                    {
                        // Rows are used in the order rows.Values yields them. Unlike the paged
                        // list, this path does not sort, page or set totalCount.
                        InteractionHistoryInteraction thread = new InteractionHistoryInteraction();
                        thread.interactionID = row.interactionID;
                        thread.date = row.timeStamp;
                        if (!MessageSearch.GetInteractionStatus(row.statusID, ref thread.status, ierror, _))
                            return false;
                        if (!InteractionHistory.InteractionHistory.GetInteractionType(this, row, ref thread.interactionType, ierror, _))
                            return false;

                        thread.subject = row.subject;
                        result.threads.Add(thread);
                    }

                    return true;
                }
                catch (System.Exception e)
                {
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        public InteractionHistoryGetThreadsResult MyAccountHistoryGetThreadAll(string interactionID)
        {
            Context _ = new Context(null, ref nameMyAccountHistoryGetThreadAll);
            WebServiceHelper<MyAccountHistoryGetThreadAllResult,MyAccount,string> helper = new WebServiceHelper<MyAccountHistoryGetThreadAllResult,MyAccount,string>(this, _sessionID, _domainURL, _ipAddress);
            helper.WebServiceFunction(helper.result.MyAccountHistoryGetThreadAllWork, SessionManager.VerifySession, _logFileName, _,
                                      interactionID);
            return helper.result.result;
        }

        /// <summary>
        /// Returns the full content of one interaction in the caller's history.
        /// </summary>
        private class MyAccountHistoryGetDetailsResult : ServiceResultImpl<InteractionHistoryGetDetailsResult>
        {
            private static string nameMyAccountHistoryGetDetailsWork;
            /// <summary>
            /// Uses the same ownership and segment gate as the thread view, plus FilterInteraction,
            /// before any content is read. After that, the body, attachments, property groups,
            /// segment, topic and an operator name are copied into result.
            /// </summary>
            public bool MyAccountHistoryGetDetailsWork(string interactionID, Helper<MyAccountHistoryGetDetailsResult,MyAccount> webService, IError ierror, Context caller)
            {
                var _ = new Context(caller, ref nameMyAccountHistoryGetDetailsWork);
                try
                {
                    #region Check access
                    // Check the specified access rights, or else return a user error message.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, _,
                                                        tenant.accessRights.rightTabTopMyAccount))
                        return false;
                    if (ierror.HaveUserError()) return true;
                    #endregion

                    interactionID = KeepNotNull(interactionID).Trim();

                    // Check access
                    Interaction interaction = null;
                    if (!tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, _))
                        return false;

                    if (interaction == null)
                        return ierror.UserError(_, "Invalid interaction ID specified.");

                    if (!_.connection.CheckRefresh(ierror, _, 
                                                   interaction))
                        return false;
                    if (interaction.Customer != callingAgent)
                        return ierror.UserError(_, "Access denied.");
                    StringSet membership = new StringSet();
                    if (!callingAgent.GetMembershipList(membership, ierror, _))
                        return false;
                    // The same membership set is reused below by GetMessageProperties.
                    if (!membership.Has(interaction.segmentID))
                        return ierror.UserError(_, "Access denied.");
                    bool allow = false;
                    // FilterInteraction reports its decision through allow and uses its return
                    // value only for success or error, so both results are checked in turn.
                    if (!FilterInteraction(this, interaction, ref allow, ierror, _))
                        return false;
                    if (!allow)
                        return ierror.UserError(_, "Access denied.");

                    #region Cache hot cached properties and put them in the returned results
                    // Get interaction text.
                    if (!InteractionHistory.InteractionHistory.GetInteractionBody
                    (
                        this,
                        interaction,
                        ref result.body, ref result.bodyHtml, ierror, _
                    ))
                        return false;

                    // Get attached files.
                    if (!interaction.GetAttachments(result.attachments, ierror, _))
                        return false;

                    // Get interaction properties ("custom data").
                    if (!Properties.GetMessageProperties(
                        interaction, membership, false, true, true,
                        result.propertyGroups, ierror, _))
                        return false;

                    // Get segment:
                    if (!_.tenant.segments.GetSegmentName(interaction.segmentID, 
                        ref result.segmentName, ierror, _))
                        return false;
                    // The segment ID is stored only after its name lookup succeeded.
                    result.segmentID = interaction.segmentID;

                    // Get topic:
                    if (!_.tenant.topics.GetTopicName(interaction.topicID, 
                        ref result.topicName, ierror, _))
                        return false;

                    // As with the segment, the topic ID is stored after its name lookup.
                    result.topicID = interaction.topicID;

                    // Look how the interaction was closed for a user friendly name...
                    if (CompareID.NotEmpty(interaction.resolvedByID))
                    {
                        // The operator name comes from the first non-empty ID, in this order:
                        // resolver, assignee, last modifier. If none is set, operatorName is not
                        // assigned here. Each branch passes "Agent " to ContactName.
                        Contact resolvedByContact = null;
                        if (!tenant.contacts.LookForContact(interaction.resolvedByID, ref resolvedByContact, ierror, _))
                            return false;

                        if (!resolvedByContact.ContactName("Agent ", ref result.operatorName, ierror, _))
                            return false;
                    }
                    else if (CompareID.NotEmpty(interaction.assignedToID))
                    {
                        Contact assignedToContact = null;
                        if (!tenant.contacts.LookForContact(interaction.assignedToID, ref assignedToContact, ierror, _))
                            return false;
                        if (!assignedToContact.ContactName("Agent ", ref result.operatorName, ierror, _))
                            return false;
                    }
                    else if (CompareID.NotEmpty(interaction.lastToModifyID))
                    {
                        Contact lastToModifyContact = null;
                        if (!tenant.contacts.LookForContact(interaction.lastToModifyID, ref lastToModifyContact, ierror, _))
                            return false;
                        if (!lastToModifyContact.ContactName("Agent ", ref result.operatorName, ierror, _))
                            return false;
                    }

                    #endregion

                    // Menu allowed operations.
                    result.canAgentEmail = false;
                    // All four menu flags are set to false, so this view offers none of those
                    // actions to the caller.
                    result.canCreateNote = false;
                    result.canCreateTicket = false;
                    result.canAnswer = false;

                    return true;
                }
                catch (System.Exception e)
                {
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        /// <summary>
        /// Get the details of one interaction in the customer's history.
        /// </summary>
        public InteractionHistoryGetDetailsResult MyAccountHistoryGetDetails(string interactionID)
        {
            // Root context for the detail view.
            Context _ = new Context(null, ref nameMyAccountHistoryGetDetails);
            WebServiceHelper<MyAccountHistoryGetDetailsResult,MyAccount,string> helper = new WebServiceHelper<MyAccountHistoryGetDetailsResult,MyAccount,string>(this, _sessionID, _domainURL, _ipAddress);
            helper.WebServiceFunction(helper.result.MyAccountHistoryGetDetailsWork, SessionManager.VerifySession, _logFileName, _,
                                      interactionID);
            return helper.result.result;
        }

        /// <summary>
        /// Returns the caller's mailing-list subscriptions.
        /// </summary>
        private class MyAccountGetSubscriptionsResult : ServiceResultImpl<Shared.iService.Objects.MyAccount.MyAccountGetSubscriptionsResult> 
        {
            private static string nameCheckAccess;
            /// <summary>
            /// Builds two tests, one for rights to the My Account tab and one for a caller who is
            /// not anonymous. Both go to AccessControlHelper.CheckAccess as a single inner array
            /// inside an outer array, and CheckAccess decides how that group is evaluated.
            /// </summary>
            public bool CheckAccess(IError ierror, Context caller)
            {
                var _ = new Context(caller, ref nameCheckAccess);
                try
                {
                    #region Check access
                    AccessControlHelper.AccessRights rightsAccess
                        = new AccessControlHelper.AccessRights(tenant.accessRights.rightTabTopMyAccount);
                    AccessControlHelper.CallerNotAnon notAnon
                        = new AccessControlHelper.CallerNotAnon();

                    if (!AccessControlHelper.CheckAccess(this, new[]{new AccessControlHelper.Test[]{rightsAccess, notAnon}},
                        ierror, _)) return false;
                    #endregion

                    return true;
                }
                catch (System.Exception e)
                {
                    return ierror.ExceptionError(_, e);
                }
            }
            
            private static string nameMyAccountGetSubscriptionsWork;
            /// <summary>
            /// The steps are: access check, refresh of the caller's properties, property
            /// definitions and mass-mailing data, then GetSubscriptions.
            /// </summary>
            public bool MyAccountGetSubscriptionsWork
            (
                Helper<MyAccountGetSubscriptionsResult,MyAccount> webService, 
                IError ierror, Context caller
            )
            {
                var _ = new Context(caller, ref nameMyAccountGetSubscriptionsWork);
                try
                {

                    #region Check access
                    // Uses this class's own CheckAccess, with its two tests, rather than
                    // VerifyAllAccessRights.
                    if (!CheckAccess(ierror, _))
                        return false;
                    if (ierror.HaveUserError()) return true;
                    #endregion

                    // Update properties and mailing lists tables from the database,
                    // even if cached data was used to do the check access.
                    if (!_.connection.CheckRefresh(ierror, _,
                                                   callingAgent.properties,
                                                   tenant.contactPropertyDefinitions, tenant.massMailing))
                        return false;

                    // GetSubscriptions receives the whole result object and fills it directly;
                    // this method adds nothing after the call.
                    if (!callingAgent.GetSubscriptions(result, ierror, _))
                        return false;

                    return true;
                }
                catch (System.Exception e)
                {
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        public Shared.iService.Objects.MyAccount.MyAccountGetSubscriptionsResult MyAccountGetSubscriptions()
        {
            // Root context for reading subscriptions.
            Context _ = new Context(null, ref nameMyAccountGetSubscriptions);
            WebServiceHelper<MyAccountGetSubscriptionsResult,MyAccount> helper = new WebServiceHelper<MyAccountGetSubscriptionsResult,MyAccount>(this, _sessionID, _domainURL, _ipAddress);
            helper.WebServiceFunction(helper.result.MyAccountGetSubscriptionsWork, SessionManager.VerifySession, _logFileName, _);
            return helper.result.result;
        }
        
        /// <summary>
        /// Writes the caller's mailing-list and campaign subscriptions.
        /// </summary>
        public class MyAccountSetSubscriptionsResult : ServiceResultImpl<BoolWithErrorsResult> 
        {
            private static string nameCheckAccess;
            /// <summary>
            /// Uses the same two tests as the reading class, so reading and writing subscriptions
            /// require the same access.
            /// </summary>
            public bool CheckAccess(IError ierror, Context caller)
            {
                var _ = new Context(caller, ref nameCheckAccess);
                try
                {
                    #region Check access
                    AccessControlHelper.AccessRights rightsAccess
                        = new AccessControlHelper.AccessRights(tenant.accessRights.rightTabTopMyAccount);
                    AccessControlHelper.CallerNotAnon notAnon
                        = new AccessControlHelper.CallerNotAnon();

                    if (!AccessControlHelper.CheckAccess(this, new[]{new AccessControlHelper.Test[]{rightsAccess, notAnon}},
                        ierror, _)) return false;
                    #endregion

                    return true;
                }
                catch (System.Exception e)
                {
                    return ierror.ExceptionError(_, e);
                }
            }
            
            private static string nameMyAccountSetSubscriptionsWork;
            /// <summary>
            /// The steps are: normalise the input, check access, then SetSubscriptions.
            /// result.success is set only when all of them finish without an error.
            /// </summary>
            public bool MyAccountSetSubscriptionsWork
            (
                MyAccountSetSubscriptionsParameter details, 
                Helper<MyAccountSetSubscriptionsResult,MyAccount> webService, 
                IError ierror, Context caller
            )
            {
                // Unlike the other contexts here, this one is created with an extra label, "My
                // Account Subscriptions".
                var _ = new Context(caller, ref nameMyAccountSetSubscriptionsWork, "My Account Subscriptions");
                try
                {
                    // Normalise
                    details = KeepNotNull(details);
                    // Normalisation runs before the access check, so details and both ID lists
                    // have already passed through KeepNotNull when SetSubscriptions receives them.
                    details.listIDs = KeepNotNull(details.listIDs);
                    details.campaignIDs = KeepNotNull(details.campaignIDs);

                    #region Check access
                    if (!CheckAccess(ierror, _))
                        return false;
                    if (ierror.HaveUserError()) return true;
                    #endregion

                    if (!callingAgent.SetSubscriptions(details, ierror, _))
                        return false;
                    // A user error from SetSubscriptions ends the call with true but leaves
                    // result.success unset.
                    if (ierror.HaveUserError()) return true;

                    // Reached only when neither the access check nor SetSubscriptions recorded a
                    // user error.
                    result.success = true;
                    return true;
                }
                catch (System.Exception e)
                {
                    return ierror.ExceptionError(_, e);
                }
            }
        }

        public BoolWithErrorsResult MyAccountSetSubscriptions(MyAccountSetSubscriptionsParameter details)
        {
            // Root context for writing subscriptions.
            Context _ = new Context(null, ref nameMyAccountSetSubscriptions);
            WebServiceHelper<MyAccountSetSubscriptionsResult,MyAccount,MyAccountSetSubscriptionsParameter> helper = new WebServiceHelper<MyAccountSetSubscriptionsResult,MyAccount,MyAccountSetSubscriptionsParameter>(this, _sessionID, _domainURL, _ipAddress);
            helper.WebServiceFunction(helper.result.MyAccountSetSubscriptionsWork, SessionManager.VerifySession, _logFileName, _,
                                      details);
            return helper.result.result;
        }

        /// <summary>
        /// Determines whether a given interaction known and allowed
        /// as appropriate to show in a "History" or "Sent Emails" tab
        /// </summary>
        /// <param name="resultImpl">
        /// Used to get the tenant's statuses (sent, sent waiting for reply, public note).
        /// </param>
        /// <param name="interaction">
        /// The interaction object, including status, topic, segment, all type-attribute,
        /// and the business logic stored as the question, response or email.
        /// </param>
        /// <param name="allow">
        /// 'true' if the interaction should be shown, say in an MyAccount tab, 'false' if not.
        /// </param>
        /// <param name="ierror">
        /// Collects user and developer errors for display, logging and tracing.
        /// </param>
        /// <param name="caller">
        /// Represents the caller in the call-stack to produce a stack trace.
        /// </param>
        /// <returns>
        /// 'true' on success, 'false' if an error occurred.
        /// </returns>
        private static bool FilterInteraction
        (
            ServiceResult resultImpl, Interaction interaction,
            ref bool allow, IError ierror, Context caller
        )
        {
            // FilterInteraction is static and needs a ServiceResult only to reach the tenant's
            // statuses. Any of the nested result classes can pass itself.
            var _ = new Context(caller, ref nameFilterInteraction);
            try
            {
				// The interaction is refreshed before its email, composition, status and chat
				// fields are read.
				if(!_.connection.CheckRefresh(ierror, _, interaction)) return false;
				
                Statuses statuses = resultImpl.tenant.statuses;

                // The checks are ordered and the first match wins: email, then composition with a
                // response, then the sent statuses, public note, question, and finally chat.
                if (interaction.email != null) { allow = true; return true; }

				// When a composition has a response, this branch alone decides. Example: a
				// response not sent to the customer is hidden even if its status is statusSent,
				// because this branch returns before the status checks below.
				if(interaction.composition != null && interaction.composition.response != null)
				{
                    // Responses are shown only when they were sent to the customer.
					if(interaction.composition.response.wasToCustomer) { allow = true; return true; }
					allow = false;
					return true;
				}

				// Only compositions without a response reach these status checks. A status match
				// shows the interaction even when it has no question.
				if(interaction.composition != null)
				{
					// Sent replies, including transfer replies ("Sent, Waiting for reply"), are shown.
					if(interaction.status == statuses.statusSent || interaction.status == statuses.statusSentWaitingReply)
						{ allow = true; return true; }
				}
				
				// Public notes are shown.
				if(interaction.composition != null && interaction.status == statuses.statusPublicNote)
					{ allow = true; return true; }
				
                // Questions are shown.
				if(interaction.composition != null && interaction.composition.question != null)
                    { allow = true; return true; }
				
                // All chat interactions are shown.
				if(interaction.chat != null) { allow = true; return true; }
				
				// Everything else is not shown.
				allow = false;
				// Reached when there is no email, no matching composition rule and no chat. allow
				// becomes false, and the method still returns true because hiding an interaction
				// is not an error.
				return true;
			}
			catch(System.Exception e)
			{
				// An exception leaves allow as the caller passed it and returns the result of
				// ExceptionError.
				return ierror.ExceptionError(_, e);
			}
        }
    }
}
