/*
 * Serves the filter administration web methods: list filters in a segment, read one, create,
 * modify, preview what a delete would touch, and delete. Each public method makes a root Context
 * and a WebServiceHelper from the stored session, domain, IP and log file name. It then passes a
 * nested result class's Work method, SessionManager.VerifySession and the request arguments to
 * WebServiceFunction, and returns the helper's result.result. Every Work method checks the same
 * three admin rights, normalizes its inputs, validates the IDs and checks that the calling agent
 * can administer the segment before doing any work. FiltersDeleteConfirm calls GetEffects to find
 * everything that refers to the filter and detaches it before the delete.
 */
using SolriVan.iService.WebService.Services.Filters;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects;
using Sample;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Xml.Serialization;
using Regex = System.Text.RegularExpressions.Regex;

namespace SolriVan.iService.WebService.Services.Filters
{
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    using Segments = SolriVan.Shared.iService.Objects.Segments;
    public class Filters : IFilters
    {
        /// <summary>
        /// Per-instance request state set once in the constructor and handed to every
        /// WebServiceHelper this class creates; domainURL, sessionID and ipAddress go to the helper
        /// constructor, and logFileName goes to WebServiceFunction.
        /// </summary>
        private string domainURL;
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;
        /// <summary>
        /// One static name per public method, passed by reference when that method builds its root
        /// Context; the nested result classes keep their own names for their Work methods in the
        /// same way.
        /// </summary>
        static string nameFiltersGetAll;
        static string nameFiltersGetByID;
        static string nameFiltersModify;
        static string nameFiltersAdd;
        static string nameFiltersDeleteConfirm;
        static string nameFiltersDeleteEffect;


        /// <summary>
        /// Only stores the four values; nothing is checked here, so a null session or log name
        /// reaches the helpers unchanged.
        /// </summary>
        public Filters(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }


        // GetAll

        public class FiltersGetAllResult : ServiceResultImpl<Services.Filters.FiltersGetAllResult>
        {
            /// <summary>
            /// Name for this Work method's Context, passed by reference just as the outer method's
            /// name is.
            /// </summary>
            static string nameFiltersGetAllWork;
            /// <summary>
            /// Lists the filters of one segment; the sorted IDs come from the tenant's filter store
            /// and FilterList turns them into the entries placed in result.filters. It returns
            /// false on a failure; after a user error it returns true, with the error recorded in
            /// ierror and the result left unfilled.
            /// </summary>
            public bool FiltersGetAllWork(
                string segmentID,
                Helper<FiltersGetAllResult, Filters> webService,
                IError ierror,
                Context caller)
            {
                Context context = new Context(caller, ref nameFiltersGetAllWork);

                try
                {
                    // The caller is checked against the three admin rights passed here before any
                    // input is looked at; the same check opens every Work method in this class.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters))
                        return false;
                    // A user error ends the work but returns true, which keeps it apart from a
                    // failure returning false; every later check in these methods follows the same
                    // pair of tests.
                    if (ierror.HaveUserError())
                        return true;

                    // The ID is trimmed before validation, so " 42 " and "42" are validated and
                    // looked up alike.
                    segmentID = String.NotNull(segmentID).Trim();

                    if (!Segments.ValidateSegmentID(segmentID, false, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Runs only after the segment ID has passed validation, so the access check
                    // always sees a well-formed segment ID.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Starts empty and is filled through the ref argument by FiltersIDSorted.
                    List<string> filterIDs = new List<string>();

                    if (!context.tenant.filters.FiltersIDSorted(segmentID, false, ref filterIDs, ierror, context))
                        return false;
                    // Turns the sorted IDs into list entries and appends them to result.filters,
                    // so the response keeps the order FiltersIDSorted produced.
                    if (!SolriVan.Shared.iService.Objects.Filters.FiltersList.FilterList(filterIDs, result.filters, ierror, context))
                        return false;

                    return true;
                }
                catch (Exception exception)
                {
                    // Any exception thrown in the work above ends here, and the method returns
                    // whatever ExceptionError returns for it.
                    return ierror.ExceptionError(context, exception);
                }
            }
        }


        /// <summary>
        /// Web entry point for listing a segment's filters; the session check and the work both run
        /// inside WebServiceFunction.
        /// </summary>
        public Services.Filters.FiltersGetAllResult FiltersGetAll(string segmentID)
        {
            Context context;

            // A null parent makes this the root context; the Work method builds its own context
            // with this one as caller.
            context = new Context(null, ref nameFiltersGetAll);

            WebServiceHelper<FiltersGetAllResult, Filters, string> webServiceHelper = new WebServiceHelper<FiltersGetAllResult, Filters, string>(this, sessionID, domainURL, ipAddress);

            // The Work method is handed over as a delegate together with segmentID, which fills
            // its first parameter; SessionManager.VerifySession is given as the session check.
            webServiceHelper.WebServiceFunction(webServiceHelper.result.FiltersGetAllWork, SessionManager.VerifySession, logFileName, context, segmentID);

            // result.result is the payload object that the Work method filled.
            return webServiceHelper.result.result;
        }


        // GetByID

        public class FiltersGetByIDResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Filters.FiltersGetByIDResult>
        {
            static string nameFiltersGetByIDWork;
            /// <summary>
            /// Returns the stored settings of one filter. ValidateFilterID both checks the ID and
            /// loads the Filter through its ref argument, and the filter's own segmentID then
            /// drives the segment access check. Its action is wrapped into the result only when the
            /// filter has one.
            /// </summary>
            public bool FiltersGetByIDWork(
                string filterID,
                Helper<FiltersGetByIDResult, Filters> webService,
                IError ierror,
                Context caller)
            {
                Context context = new Context(caller, ref nameFiltersGetByIDWork);

                try
                {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    filterID = String.NotNull(filterID).Trim();

                    // Stays null until ValidateFilterID loads the filter through the ref argument.
                    Filter filter = null;

                    if (!SolriVan.Shared.iService.Objects.Filters.ValidateFilterID(filterID, false, ref filter, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Access is checked against the segment the loaded filter belongs to, not one
                    // supplied by the caller.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, filter.segmentID, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // The name, description, expression and the six match flags are copied as
                    // stored.
                    result.name = filter.name;
                    result.description = filter.description;
                    result.expression = filter.expression;
                    result.matchSubject = filter.matchSubject;
                    result.matchFrom = filter.matchFrom;
                    result.matchTo = filter.matchTo;
                    result.matchBody = filter.matchBody;
                    result.matchContactProperty = filter.matchContactProperty;
                    result.matchAttachments = filter.matchAttachments;

                    // With no action ID, result.action is left as ServiceResultImpl set it up, and
                    // no action lookup is made.
                    if (filter.actionID != null)
                    {
                        SolriVan.Shared.iService.Objects.Action action = null;

                        if (!context.tenant.actions.LoadAction(filter.actionID, ref action, ierror, context))
                            return false;
                        // Wrap fills result.action through its ref argument from the loaded
                        // action.
                        if (!action.Wrap(ref result.action, ierror, context))
                            return false;
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        public SolriVan.Shared.iService.Objects.Filters.FiltersGetByIDResult FiltersGetByID(string filterID)
        {
            Context context;

            context = new Context(null, ref nameFiltersGetByID);

            WebServiceHelper<FiltersGetByIDResult, Filters, string> webServiceHelper = new WebServiceHelper<FiltersGetByIDResult, Filters, string>(this, sessionID, domainURL, ipAddress);

            webServiceHelper.WebServiceFunction(webServiceHelper.result.FiltersGetByIDWork, SessionManager.VerifySession, logFileName, context, filterID);

            return webServiceHelper.result.result;
        }


        // FilterModify

        public class FiltersModifyResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            static string nameFiltersModifyWork;
            /// <summary>
            /// Applies edited settings to an existing filter. The order matters: all inputs are
            /// validated first (name, regex, action), then the rename, the field update and the
            /// action update run. An invalid name, expression or action therefore returns before
            /// the filter is changed at all.
            /// </summary>
            public bool FiltersModifyWork(
                string filterID,
                SolriVan.Shared.iService.Objects.Filters.FiltersGetByIDResult details,
                Helper<FiltersModifyResult, Filters> webService,
                IError ierror,
                Context caller)
            {
                Context context = new Context(caller, ref nameFiltersModifyWork);

                try
                {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    filterID = String.NotNull(filterID).Trim();

                    // KeepNotNull is applied before any of details' fields are read below.
                    details = Pointer.KeepNotNull(details);

                    // The name is trimmed, so a name of only spaces becomes "" and is refused by
                    // the blank check below.
                    details.name = String.NotNull(details.name).Trim();
                    details.description = String.NotNull(details.description);
                    // Line endings are normalized to CRLF in two steps: "a\nb" becomes "a\r\nb",
                    // and "a\r\nb" first collapses to "a\nb" and then expands back to "a\r\nb".
                    // Without the first Replace an existing CRLF would turn into "\r\r\n".
                    details.description = details.description.Replace("\r\n", "\n").Replace("\n", "\r\n");
                    // The expression is not trimmed, because leading or trailing spaces are part
                    // of a regular expression.
                    details.expression = String.NotNull(details.expression);
                    // The action is passed through KeepNotNull because ModifyHelper below is built
                    // from details.action.
                    details.action = Pointer.KeepNotNull(details.action);

                    Filter filter = null;

                    if (!SolriVan.Shared.iService.Objects.Filters.ValidateFilterID(filterID, false, ref filter, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    if (!AccessControlHelper.CanAdminSegment(callingAgent, filter.segmentID, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    if (details.name == "")
                        return ierror.UserError(context, "Filter name can not be blank.");

                    try
                    {
                        // The pattern is compiled only to test it; the Regex object is thrown
                        // away. An unbalanced pattern such as "(" throws ArgumentException, while
                        // "" compiles and is accepted.
                        new Regex(details.expression);
                    }
                    catch (ArgumentException exception)
                    {
                        // The parser's own message goes back to the user inside the error text.
                        return ierror.UserError(context, "Invalid filter expression: {0}", exception.Message);
                    }

                    // The helper pairs the requested action with the filter's ModifyAction method,
                    // which it is given as a delegate, so validation and the later write work on
                    // the same pair.
                    SolriVan.Shared.iService.Objects.Action.ModifyHelper actionHelper = new SolriVan.Shared.iService.Objects.Action.ModifyHelper(details.action, filter.ModifyAction);

                    // Runs before the rename and the field update, so an invalid action returns
                    // before the filter is changed.
                    if (!actionHelper.Validate(ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Uniqueness is checked only when the name actually changes; otherwise saving
                    // a filter under its current name would collide with itself.
                    if (!Compare.Comp(filter.name, details.name))
                    {
                        if (!SolriVan.Shared.iService.Objects.Filters.ValidateUniqueName(filter.segmentID, details.name, null, ierror, context))
                            return false;
                        if (ierror.HaveUserError())
                            return true;

                        if (!filter.Rename(details.name, ierror, context))
                            return false;
                    }

                    // The match flags go in the order subject, body, to, from, contact property,
                    // attachments, which differs from the order they are copied in
                    // FiltersGetByIDWork.
                    if (!filter.Modify(details.description, details.expression, details.matchSubject, details.matchBody, details.matchTo, details.matchFrom, details.matchContactProperty, details.matchAttachments, false, ierror, context))
                        return false;
                    // The action is written after the filter fields, using the helper that was
                    // already validated above.
                    if (!actionHelper.Modify(ierror, context))
                        return false;

                    result.success = true;

                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }


        public BoolWithErrorsResult FiltersModify(string filterID, SolriVan.Shared.iService.Objects.Filters.FiltersGetByIDResult details)
        {
            Context context;

            context = new Context(null, ref nameFiltersModify);

            WebServiceHelper<FiltersModifyResult, Filters, string, SolriVan.Shared.iService.Objects.Filters.FiltersGetByIDResult> webServiceHelper = new WebServiceHelper<FiltersModifyResult, Filters, string, SolriVan.Shared.iService.Objects.Filters.FiltersGetByIDResult>(this, sessionID, domainURL, ipAddress);

            webServiceHelper.WebServiceFunction(webServiceHelper.result.FiltersModifyWork, SessionManager.VerifySession, logFileName, context, filterID, details);

            return webServiceHelper.result.result;
        }


        // FiltersAdd

        class FiltersAddResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            static string nameFiltersAddWork;
            /// <summary>
            /// Creates an empty filter with the given name in a segment and returns its new ID in
            /// result.result. The name is checked for being blank and then for being unique in that
            /// segment, after the segment itself has been validated and access to it checked.
            /// </summary>
            public bool FiltersAddWork(
                string filterName,
                string segmentID,
                Helper<FiltersAddResult, Filters> webService,
                IError ierror,
                Context caller)
            {
                Context context = new Context(caller, ref nameFiltersAddWork);

                try
                {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Both inputs are trimmed, so "  " as a name counts as blank and " 7 " as a
                    // segment ID validates like "7".
                    filterName = String.NotNull(filterName).Trim();
                    segmentID = String.NotNull(segmentID).Trim();

                    if (!Segments.ValidateSegmentID(segmentID, false, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    if (filterName == "")
                        return ierror.UserError(context, "Filter name can not be blank.");

                    // Uniqueness is scoped to the target segment; the same name may exist in other
                    // segments.
                    if (!SolriVan.Shared.iService.Objects.Filters.ValidateUniqueName(segmentID, filterName, null, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    Filter filter = null;

                    // CreateFilter hands back the new Filter through its ref argument, and its
                    // filterID is then read from it.
                    if (!context.tenant.filters.CreateFilter(filterName, false, segmentID, ref filter, ierror, context))
                        return false;

                    result.success = true;
                    // The new filter's ID is returned, so a caller can go on to FiltersModify
                    // without looking it up.
                    result.result = filter.filterID;

                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }


        /// <summary>
        /// Web entry point for creating a filter; filterName and segmentID are forwarded in that
        /// order to FiltersAddWork.
        /// </summary>
        public BoolWithErrorsResult FiltersAdd(
            string filterName, 
            string segmentID)
        {
            Context context;

            context = new Context(null, ref nameFiltersAdd);

            WebServiceHelper<FiltersAddResult, Filters, string, string> webServiceHelper = new WebServiceHelper<FiltersAddResult, Filters, string, string>(this, sessionID, domainURL, ipAddress);

            webServiceHelper.WebServiceFunction(webServiceHelper.result.FiltersAddWork, SessionManager.VerifySession, logFileName, context, filterName, segmentID);

            return webServiceHelper.result.result;
        }


        // FiltersDeleteConfirm

        public class FiltersDeleteConfirmResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            static string nameFiltersDeleteConfirmWork;
            /// <summary>
            /// Deletes a filter after removing every reference to it. GetEffects gathers the
            /// topics, mailboxes, filter groups, other filters and alerts that point at it. Each
            /// one is then updated in turn, and tenant.filters.Delete runs only after all of them
            /// have succeeded. Any failing step returns false at once.
            /// </summary>
            public bool FiltersDeleteConfirmWork(
                string filterID,
                Helper<FiltersDeleteConfirmResult, Filters> webService,
                IError ierror,
                Context caller)
            {
                Context context = new Context(caller, ref nameFiltersDeleteConfirmWork);

                try
                {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    filterID = String.NotNull(filterID).Trim();

                    // This overload only validates the ID; the segment is read separately below
                    // through GetFilterSegmentID.
                    if (!SolriVan.Shared.iService.Objects.Filters.ValidateFilterID(filterID, false, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    string segmentID = null;

                    if (!context.tenant.filters.GetFilterSegmentID(filterID, ref segmentID, ierror, context))
                        return false;
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Filled by GetEffects through its ref argument; the loops below read its five
                    // lists.
                    Services.Filters.FiltersDeleteEffectResult effects = new Services.Filters.FiltersDeleteEffectResult();

                    if (!FiltersDeleteEffectResult.GetEffects(this, filterID, ref effects, ierror, context))
                        return false;


                    foreach (SolriVan.Shared.iService.Objects.Topics.TopicsList topic in effects.topics)
                    {
                        SolriVan.Shared.iService.Objects.Topic topicObject = null;

                        if (!context.tenant.topics.LoadTopic(topic.topicID, ref topicObject, ierror, context))
                            return false;
                        // Every argument is read back from the loaded topic except the sixth,
                        // which is null, so that one setting is the only one changed.
                        if (!topicObject.Modify(topicObject.name, topicObject.autoResponseID, topicObject.neverAutoResponse, topicObject.agentNotifyID, topicObject.neverAgentNotify, null, topicObject.isDeleted, topicObject.isPublic, topicObject.serviceLevelID, ierror, context))
                            return false;
                    }

                    foreach (SolriVan.Shared.iService.Objects.Mailboxes.MailboxesList mailbox in effects.mailboxes)
                    {
                        SolriVan.Shared.iService.Objects.Mailbox mailboxObject = null;

                        if (!context.tenant.mailboxes.LoadMailbox(mailbox.mailboxID, ref mailboxObject, ierror, context))
                            return false;
                        // As with topics, every field is passed back unchanged except the third
                        // argument, which is null.
                        if (!mailboxObject.Modify(mailboxObject.displayName, mailboxObject.replyTo, null, mailboxObject.topicID, mailboxObject.inProtocol, mailboxObject.inServer, mailboxObject.inPort, mailboxObject.inEncrypt, mailboxObject.inUsername, mailboxObject.inPassword, mailboxObject.outProtocol, mailboxObject.outServer, mailboxObject.outPort, mailboxObject.outEncrypt, mailboxObject.outUsername, mailboxObject.outPassword, mailboxObject.ewsAppID, mailboxObject.ewsSecret, mailboxObject.ewsTenantID, ierror, context))
                            return false;
                    }

                    foreach (SolriVan.Shared.iService.Objects.Filters.FiltersGroupsList parentFilter in effects.filterGroups)
                    {
                        Filter filterObject = null;

                        if (!context.tenant.filters.LoadFilter(parentFilter.filterID, ref filterObject, ierror, context))
                            return false;

                        // The child IDs are copied into a new list before the removal, so
                        // filterObject.childIDs itself is not edited; SetChildren then stores the
                        // new list.
                        List<string> children = new List<string>(filterObject.childIDs);

                        // List.Remove drops only the first match, so if the ID appears twice one
                        // copy remains.
                        children.Remove(filterID);

                        if (!filterObject.SetChildren(children, ierror, context))
                            return false;
                    }

                    foreach (SolriVan.Shared.iService.Objects.Filters.FiltersList otherFilter in effects.filters)
                    {
                        Filter filterObject = null;

                        if (!context.tenant.filters.LoadFilter(otherFilter.filterID, ref filterObject, ierror, context))
                            return false;

                        SolriVan.Shared.iService.Objects.Action actionObject = null;

                        // These filters were found because their action runs the deleted filter,
                        // so the action is loaded and the filter is taken out of it.
                        if (!context.tenant.actions.LoadAction(filterObject.actionID, ref actionObject, ierror, context))
                            return false;
                        if (!actionObject.DeleteFilter(filterID, ierror, context))
                            return false;
                    }

                    foreach (SolriVan.Shared.iService.Objects.Alerts.AlertsList alert in effects.alerts)
                    {
                        // The alerts collection is refreshed before each lookup so that alertsByID
                        // reflects current data.
                        if (!context.connection.CheckRefresh(ierror, context, tenant.alerts))
                            return false;

                        Alert alertObject = tenant.alerts.alertsByID.Get(alert.alertID);

                        // An alert that GetEffects reported but that can no longer be found is an
                        // internal error, not a user error.
                        if (alertObject == null)
                            return ierror.InternalError(context, "Error getting alert ID {0} with action.", alert.alertID);
                        // The alert itself is refreshed so that its actionID is current before the
                        // action is loaded.
                        if (!context.connection.CheckRefresh(ierror, context, alertObject))
                            return false;

                        SolriVan.Shared.iService.Objects.Action actionObject = null;

                        if (!context.tenant.actions.LoadAction(alertObject.actionID, ref actionObject, ierror, context))
                            return false;
                        if (!actionObject.DeleteFilter(filterID, ierror, context))
                            return false;
                    }

                    // Runs only after every reference above has been removed.
                    if (!context.tenant.filters.Delete(filterID, ierror, context))
                        return false;

                    result.success = true;

                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        public BoolWithErrorsResult FiltersDeleteConfirm(string filterID)
        {
            Context context;

            context = new Context(null, ref nameFiltersDeleteConfirm);

            WebServiceHelper<FiltersDeleteConfirmResult, Filters, string> webServiceHelper = new WebServiceHelper<FiltersDeleteConfirmResult, Filters, string>(this, sessionID, domainURL, ipAddress);

            webServiceHelper.WebServiceFunction(webServiceHelper.result.FiltersDeleteConfirmWork, SessionManager.VerifySession, logFileName, context, filterID);

            return webServiceHelper.result.result;
        }


        // FiltersDeleteEffect

        public class FiltersDeleteEffectResult : ServiceResultImpl<Services.Filters.FiltersDeleteEffectResult>
        {
            static string nameFiltersDeleteEffectWork;
            /// <summary>
            /// Reports what deleting a filter would affect, without changing anything. It makes the
            /// same rights, ID and segment checks as FiltersDeleteConfirmWork and then fills result
            /// through GetEffects. FiltersDeleteConfirmWork runs the same GetEffects call, so its
            /// changes follow this preview.
            /// </summary>
            public bool FiltersDeleteEffectWork(
                string filterID,
                Helper<FiltersDeleteEffectResult, Filters> webService,
                IError ierror,
                Context caller)
            {
                Context context = new Context(caller, ref nameFiltersDeleteEffectWork);

                try
                {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    filterID = String.NotNull(filterID).Trim();

                    if (!SolriVan.Shared.iService.Objects.Filters.ValidateFilterID(filterID, false, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    string segmentID = null;

                    if (!context.tenant.filters.GetFilterSegmentID(filterID, ref segmentID, ierror, context))
                        return false;
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // The result object is passed by ref, so GetEffects fills the lists that this
                    // call returns.
                    return GetEffects(this, filterID, ref result, ierror, context);
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            /// <summary>
            /// Name for GetEffects' Context, passed by reference like the Work method names.
            /// </summary>
            static string nameGetEffects;
            /// <summary>
            /// Fills the lists of other filters and alerts whose actions run the filter, then the
            /// topic, mailbox and filter-group lists from three result sets in fixed order. Each
            /// row holds ID, name and segment.
            /// </summary>
            public static bool GetEffects(
                ServiceResult resultImpl,
                string filterID, 
                ref Services.Filters.FiltersDeleteEffectResult result,
                IError ierror,
                Context caller)
            {
                Context context = new Context(caller, ref nameGetEffects);

                try
                {
                    // Tells whether the action with this ID has a step that runs the filter.
                    Sample.Array.Filter<string> runsFilter = (string actionID, ref bool runs) =>
                    {
                        SolriVan.Shared.iService.Objects.Action action = null;
                        // For an empty action ID no load is made and action stays null, so runs
                        // ends up false.
                        if (!CompareID.EmptyID(actionID) && !context.tenant.actions.LoadAction(actionID, ref action, ierror, context)) return false;
                        // A match is any step of the ActionSteps.Filter type whose filterID equals
                        // the target by SameID; the first such step is enough.
                        runs = action != null && action.steps.Exists(step => step is SolriVan.Shared.iService.Objects.ActionSteps.Filter && (step as SolriVan.Shared.iService.Objects.ActionSteps.Filter).filterID.SameID(filterID));
                        return true;
                    };
                    // IDs are collected in sets, so adding the same ID twice keeps only one copy.
                    StringSet filterIDs = new StringSet();
                    StringSet alertIDs = new StringSet();

                    // The filter store and the alerts collection are refreshed first, so the loops
                    // below walk current data.
                    if (!context.tenant.filters.Refresh(ierror, context) || !context.connection.CheckRefresh(ierror, context, context.tenant.alerts))
                        return false;
                    // Every filter ID in the store is loaded, and its action is checked with
                    // runsFilter.
                    foreach (string otherFilterID in context.tenant.filters._filterIDs.Values)
                    {
                        Filter filter = null;
                        bool runs = false;

                        if (!context.tenant.filters.LoadFilter(otherFilterID, ref filter, ierror, context) || !runsFilter(filter.actionID, ref runs))
                            return false;
                        if (runs)
                            filterIDs.Add(otherFilterID);
                    }
                    foreach (Alert alert in context.tenant.alerts.alertsByID.Values)
                    {
                        bool runs = false;

                        // The alert is refreshed so that its actionID is loaded.
                        if (!context.connection.CheckRefresh(ierror, context, alert) || !runsFilter(alert.actionID, ref runs))
                            return false;
                        if (runs)
                            alertIDs.Add(alert.alertID);
                    }
                    // The collected IDs are turned into list entries and appended to
                    // result.filters and result.alerts.
                    if (!SolriVan.Shared.iService.Objects.Filters.FiltersList.FilterList(filterIDs.Values, result.filters, ierror, context) ||
                        !SolriVan.Shared.iService.Objects.Alerts.AlertsList.AlertList(alertIDs.Values, result.alerts, ierror, context))
                        return false;

                    // The stored procedure returns three result sets read in a fixed order:
                    // topics, mailboxes, filter groups. A null invocation means the call failed.
                    // The using block disposes it when reading ends.
                    using (Invocation invocation = iServiceFiltersDeleteEffects.Invoke(context.connection, CompareID.StringID(filterID), ierror, context))
                    {
                        if (invocation == null)
                            return false;

                        while (invocation.Read())
                        {
                            SolriVan.Shared.iService.Objects.Topics.TopicsList topic = new SolriVan.Shared.iService.Objects.Topics.TopicsList();

                            // Columns 0, 1 and 2 are the ID, name and segment in all three result
                            // sets.
                            topic.topicID = invocation.GetString(0);
                            topic.name = invocation.GetString(1);
                            topic.segmentID = invocation.GetString(2);

                            result.topics.Add(topic);
                        }

                        // If the second result set is missing, this is reported as an internal
                        // error and the mailbox and group lists stay empty.
                        if (!invocation.NextResult())
                            return ierror.InternalError(context, "Error moving to mailbox result set.");

                        while (invocation.Read())
                        {
                            SolriVan.Shared.iService.Objects.Mailboxes.MailboxesList mailbox = new SolriVan.Shared.iService.Objects.Mailboxes.MailboxesList();

                            mailbox.mailboxID = invocation.GetString(0);
                            mailbox.name = invocation.GetString(1);
                            mailbox.segmentID = invocation.GetString(2);

                            result.mailboxes.Add(mailbox);
                        }

                        if (!invocation.NextResult())
                            return ierror.InternalError(context, "Error moving to filter group result set.");

                        while (invocation.Read())
                        {
                            SolriVan.Shared.iService.Objects.Filters.FiltersGroupsList filter = new SolriVan.Shared.iService.Objects.Filters.FiltersGroupsList();

                            filter.filterID = invocation.GetString(0);
                            filter.name = invocation.GetString(1);
                            filter.segmentID = invocation.GetString(2);
                            // Every row of the third result set is marked as a group.
                            filter.isGroup = true;

                            result.filterGroups.Add(filter);
                        }
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }


        /// <summary>
        /// Web entry point for the delete preview; it returns what FiltersDeleteEffectWork placed
        /// in result.
        /// </summary>
        public Services.Filters.FiltersDeleteEffectResult FiltersDeleteEffect(string filterID)
        {
            Context context;

            context = new Context(null, ref nameFiltersDeleteEffect);

            WebServiceHelper<FiltersDeleteEffectResult, Filters, string> webServiceHelper = new WebServiceHelper<FiltersDeleteEffectResult, Filters, string>(this, sessionID, domainURL, ipAddress);

            webServiceHelper.WebServiceFunction(webServiceHelper.result.FiltersDeleteEffectWork, SessionManager.VerifySession, logFileName, context, filterID);

            return webServiceHelper.result.result;
        }
    }
}
