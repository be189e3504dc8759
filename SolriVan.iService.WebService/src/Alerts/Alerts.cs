/*
 * Provides the alert administration calls: add an alert, modify one, fetch one, list all, and list
 * topics by segment. Each of the five service methods builds a root Context and a WebServiceHelper
 * typed by a nested work class. It then hands WebServiceFunction that class's work delegate
 * together with SessionManager.VerifySession, and returns the result object that the work method
 * filled. The work methods share one convention: they return false on a failure, return true early
 * as soon as ierror.HaveUserError() reports a user error, and return true on success. Alert data
 * is read only after CheckRefresh succeeds on the tenant's alert collection and on each alert
 * used.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Xml.Serialization;
using Sample;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.Alerts;
using static SolriVan.Shared.iService.Objects.Properties;
using SolriVan.Shared.iService.Objects.AlertConditions;
using SolriVan.Shared.Database;
using IAlert = SolriVan.Shared.iService.Objects.Alert.ICondition;

namespace SolriVan.iService.WebService.Services.Alerts
{
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    /// <summary>
    /// Response body for listing alerts. Each AlertsList entry is serialized as its own alert
    /// element with no wrapper, and the list starts empty.
    /// </summary>
    public class AlertsGetAllResult
    {
        #region public List<AlertsList> alerts
        [XmlElement(IsNullable=false, ElementName="alert")] // In case it is empty, which it should not be.
        public List<AlertsList> alerts = [];
        #endregion
        #region public AlertsGetAllResult()
        public AlertsGetAllResult()
        {
        }
        #endregion
    }
    /// <summary>
    /// Keeps the session, domain URL, client IP address and log file name. Every service method
    /// passes these on to WebServiceHelper and WebServiceFunction.
    /// </summary>
    public class Alerts : IAlerts
    {
        #region private member variables
        private string domainURL;
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;
        #endregion
        #region public Alerts(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        public Alerts(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }
        #endregion

        #region public BoolWithErrorsResult AlertsModify(string alertID, AlertsGetByIDResult details)
        /// <summary>
        /// Passed by ref to each Context built for this call. The field is static, so all instances
        /// share it.
        /// </summary>
        static string nameAlertsModify;
        /// <summary>
        /// Replaces an alert's name, frequency, AND/OR mode, enabled flag, conditions and reaction
        /// in one call. The shape of details is the same type that AlertsGetByID returns.
        /// </summary>
        public BoolWithErrorsResult AlertsModify(string alertID, SolriVan.Shared.iService.Objects.Alerts.AlertsGetByIDResult details)
        {
            Context context = new Context(null, ref nameAlertsModify);
            WebServiceHelper<AlertsModifyResult, Alerts, string, SolriVan.Shared.iService.Objects.Alerts.AlertsGetByIDResult> helper
            = new WebServiceHelper<AlertsModifyResult, Alerts, string, SolriVan.Shared.iService.Objects.Alerts.AlertsGetByIDResult>(this, sessionID, this.domainURL, ipAddress);
            // The work delegate is bound to helper.result, so AlertsModifyWork writes into the
            // same object whose result is returned next. alertID and details match the work
            // method's first two parameters.
            helper.WebServiceFunction(new WebServiceHelper<AlertsModifyResult, Alerts, string, SolriVan.Shared.iService.Objects.Alerts.AlertsGetByIDResult>.WorkFunc(helper.result.AlertsModifyWork), new HelperBase<AlertsModifyResult, Alerts>.VerifySessionFunc(SessionManager.VerifySession), logFileName, context, alertID, details);
            return helper.result.result;
        }
        #endregion
        private class AlertsModifyResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            #region public bool AlertsModifyWork(string alertID, AlertsGetByIDResult details, Helper<AlertsModifyResult, Alerts> webService, IError ierror, Context caller)
            static string nameAlertsModifyWork;
            static string nameValidateConditions;
            static string nameValidateCondition;
            static string nameValidateConditionUnanswered;
            /// <summary>
            /// Everything is validated first: the name, then each condition, then the reaction. No
            /// Modify call is reached until all three checks pass without a user error.
            /// </summary>
            public bool AlertsModifyWork(string alertID, SolriVan.Shared.iService.Objects.Alerts.AlertsGetByIDResult details,
                Helper<AlertsModifyResult, Alerts> webService, IError ierror, Context caller)
            {
                var context = new Context(caller, ref nameAlertsModifyWork);
                try
                {
                    // The caller needs both the admin tools tab right and the admin alerts tab
                    // right. If the check records a user error instead of failing, the
                    // HaveUserError test returns before any other work.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
                        [tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminAlerts]))
                        return false;
                    if (ierror.HaveUserError())
                        return true;
                    // alertID, details, the name, the conditions and the action all pass through
                    // KeepNotNull. After that the code trims and iterates them with no further
                    // null checks.
                    alertID = alertID.KeepNotNull().Trim();
                    details = details.KeepNotNull();
                    details.name = details.name.KeepNotNull().Trim();
                    details.conditions = details.conditions.KeepNotNull();
                    details.action = details.action.KeepNotNull();

                    // Take care of refresh at this level.
                    if (!context.connection.CheckRefresh(ierror, context, tenant.alerts))
                        return false;
                    // CheckRefresh runs on the collection before the lookup and on the found alert
                    // after it. A false from either call aborts the request.
                    var alert = tenant.alerts.alertsByID.Get(alertID);
                    if (alert == null) return ierror.UserError(context, "Invalid alert ID specified: {0}", alertID);
                    if (!context.connection.CheckRefresh(ierror, context, alert)) return false;

                    // Validate name.
                    if (alert.name.CompareTo(details.name) != 0)
                    {
                        // This check runs only when the name changes. alertsByName may return this
                        // same alert or null, and both are accepted; any other alert is a clash.
                        // Example: renaming alert A to the name held by alert B fails, while
                        // resubmitting A's own name skips the check.
                        var check = tenant.alerts.alertsByName[details.name];
                        if (check != alert && check != null)
                            return ierror.UserError(context, "Alert name '{0}' is already in use.", details.name);
                    }

                    // Validate the alert conditions.
                    var newCondition = new Sample.Hashtable<SolriVan.Shared.iService.Objects.Alerts.AlertsCondition, IAlert>();
                    // ValidateConditions fills newCondition, keyed by each submitted
                    // AlertsCondition object. If it stops on a user error, later conditions have
                    // no entry, which is why HaveUserError is tested before the lookups below use
                    // the map.
                    if (!ValidateConditions(alert, details.conditions, newCondition, ierror, context)) return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Validate the reaction.
                    var reactionHelper = new SolriVan.Shared.iService.Objects.Action.ModifyHelper(details.action, alert.SetAction);
                    // ModifyHelper is given the new action and alert.SetAction. Only Validate runs
                    // here; its Modify runs after the alert itself has been updated.
                    if (!reactionHelper.Validate(ierror, context)) return false;
                    if (ierror.HaveUserError())
                        return true;

                    // Convert the condidition.
                    var actualConditions = new List<IAlert>();
                    // Rebuilds the condition list in the submitted order. Each lookup uses the
                    // request's own condition object as the key, and it relies on every submitted
                    // condition having passed validation and so having an entry.
                    foreach (var condition in details.conditions)
                        actualConditions.Add(newCondition[condition]);

                    // Modify the alert.
                    if (!alert.Modify(details.name, details.frequencyMinutes, details.isAndNotOr, details.enabled,
                        ierror, context)) return false;
                    // The scalar fields are modified first, then the condition list, then the
                    // reaction. Each step returns false at its first failure, and the steps
                    // already done stay in place.
                    if (!alert.Modify(actualConditions, ierror, context)) return false;

                    // Modify the reaction.
                    if (!reactionHelper.Modify(ierror, context)) return false;

                    // Done.
                    result.success = true;
                    return true;
                }
                catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

            /// <summary>
            /// Validates the conditions in list order and stops at the first failure or user error.
            /// An empty list succeeds and adds nothing, so the alert is then modified with an empty
            /// condition list.
            /// </summary>
            private bool ValidateConditions(Alert alert, List<AlertsCondition> list, Sample.Hashtable<SolriVan.Shared.iService.Objects.Alerts.AlertsCondition, IAlert> newCondition,
                IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameValidateConditions);
                try
                {
                    foreach (var c in list)
                    {
                        if (!ValidateCondition(alert, c, newCondition, ierror, context)) return false;
                        if (ierror.HaveUserError())
                            return true;
                    }
                    return true;
                }
                catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }
            /// <summary>
            /// Only the unanswered kind of condition is recognized. A condition whose unanswered
            /// part is null is reported as a user error.
            /// </summary>
            private bool ValidateCondition(Alert alert, AlertsCondition condition, Sample.Hashtable<SolriVan.Shared.iService.Objects.Alerts.AlertsCondition, IAlert> newCondition,
                IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameValidateCondition);
                try
                {
                    if (condition.unanswered != null) 
                        return ValidateConditionUnanswered(alert, condition, newCondition, ierror, context);
                    return ierror.UserError(context, "Empty (un-specialized) condition not allowed.");
                }
                catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }
            /// <summary>
            /// Builds an Unanswered condition for the alert from the request. It checks ageMinutes,
            /// then validates and copies each topic ID, and it stores the built condition in
            /// newCondition only after every topic passes.
            /// </summary>
            private bool ValidateConditionUnanswered(Alert alert,
                AlertsCondition condition, Sample.Hashtable<SolriVan.Shared.iService.Objects.Alerts.AlertsCondition, IAlert> newCondition,
                IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameValidateConditionUnanswered);
                try
                {
                    // This local named result hides the class's result field within this method,
                    // so nothing here writes to the response.
                    var result = new SolriVan.Shared.iService.Objects.AlertConditions.Unanswered(alert, null);
                    // Ages from 0 to 1000000 minutes inclusive are accepted. For example, 0 and
                    // 1000000 pass, while -1 and 1000001 are reported as user errors.
                    if (condition.unanswered.ageMinutes < 0 || condition.unanswered.ageMinutes > 1000000)
                        return ierror.UserError(context, "Invalid unanswered interaction age: {0}", condition.unanswered.ageMinutes);
                    result.ageMinutes = condition.unanswered.ageMinutes;
                    foreach (var topicID in condition.unanswered.topicIDs)
                    {
                        // Each topic ID is validated before it is added. On a user error the
                        // method returns true without storing the condition, and the HaveUserError
                        // checks in the callers then stop the request.
                        if (!SolriVan.Shared.iService.Objects.Topics.ValidateTopicID(topicID, false, ierror, context)) return false;
                        if (ierror.HaveUserError())
                            return true;
                        result.topicIDs.Add(topicID);
                    }
                    // The key is the request's condition object, which AlertsModifyWork later uses
                    // to look up the built condition.
                    newCondition[condition] = result;
                    return true;
                }
                catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }
            #endregion

        }
        #region public BoolWithErrorsResult AlertsAdd(string name)
        static string nameAlertsAdd;
        /// <summary>
        /// Creates an alert with the given name. On success the new alert's ID is placed in the
        /// result field of the returned BoolWithErrorsResult.
        /// </summary>
        public BoolWithErrorsResult AlertsAdd(string name)
        {
            Context context = new Context(null, ref nameAlertsAdd);
            WebServiceHelper<AlertsAddResult, Alerts, string> helper
            = new WebServiceHelper<AlertsAddResult, Alerts, string>(this, sessionID, this.domainURL, ipAddress);
            helper.WebServiceFunction(new WebServiceHelper<AlertsAddResult, Alerts, string>.WorkFunc(helper.result.AlertsAddWork), new HelperBase<AlertsAddResult, Alerts>.VerifySessionFunc(SessionManager.VerifySession), logFileName, context, name);
            return helper.result.result;
        }
        #endregion
        private class AlertsAddResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            #region public bool AlertsAddWork(string name, Helper<AlertsAddResult, Alerts> webService, IError ierror, Context caller)
            static string nameAlertsAddWork;
            public bool AlertsAddWork(string name, Helper<AlertsAddResult, Alerts> webService, IError ierror, Context caller)
            {
                var context = new Context(caller, ref nameAlertsAddWork);
                try
                {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
                        [tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminAlerts]))
                        return false;
                    if (ierror.HaveUserError())
                        return true;
                    // The name is trimmed before any check. So "  x " is stored as "x", and a name
                    // made only of spaces counts as blank.
                    name = name.KeepNotNull().Trim();
                    if (name == "") return ierror.UserError(context, "Alert name can not be blank.");
                    if (!context.connection.CheckRefresh(ierror, context, tenant.alerts)) return false;
                    // The uniqueness test runs after CheckRefresh on the collection. Any non-null
                    // alert returned for the name means the name is taken.
                    if (tenant.alerts.alertsByName[name] != null)
                        return ierror.UserError(context, "Alert name '{0}' is already in use.", name);
                    Alert alert = null;
                    // CreateAlert hands back the new alert through the ref parameter; the alert's
                    // ID is what the client receives.
                    if (!tenant.alerts.CreateAlert(name, ref alert, ierror, context))
                        return false;
                    result.success = true;
                    result.result = alert.alertID;
                    return true;
                }
                catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }
            #endregion
        }
        #region public AlertsGetByIDResult AlertsGetByID(string alertID)
        static string nameAlertsGetByID;
        /// <summary>
        /// Returns one alert's settings, conditions and reaction, using the same type that
        /// AlertsModify accepts as details.
        /// </summary>
        public SolriVan.Shared.iService.Objects.Alerts.AlertsGetByIDResult AlertsGetByID(string alertID)
        {
            Context context = new Context(null, ref nameAlertsGetByID);
            WebServiceHelper<AlertsGetByIDResult, Alerts, string> helper
            = new WebServiceHelper<AlertsGetByIDResult, Alerts, string>(this, sessionID, this.domainURL, ipAddress);
            helper.WebServiceFunction(new WebServiceHelper<AlertsGetByIDResult, Alerts, string>.WorkFunc(helper.result.AlertsGetByIDWork), new HelperBase<AlertsGetByIDResult, Alerts>.VerifySessionFunc(SessionManager.VerifySession), logFileName, context, alertID);
            return helper.result.result;
        }
        #endregion
        /// <summary>
        /// This nested class has the same name as the shared AlertsGetByIDResult type. Inside
        /// Alerts the bare name means this work class, so the response type is written out in full.
        /// </summary>
        public class AlertsGetByIDResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Alerts.AlertsGetByIDResult>
        {
            #region public bool AlertsGetByIDWork(string alertID, Helper<AlertsGetByIDResult, Alerts> webService, IError ierror, Context caller)
            static string nameAlertsGetByIDWork;
            public bool AlertsGetByIDWork(string alertID, Helper<AlertsGetByIDResult, Alerts> webService, IError ierror, Context caller)
            {
                var context = new Context(caller, ref nameAlertsGetByIDWork);
                try
                {
                    // These are the same two rights that AlertsModifyWork and AlertsAddWork
                    // require.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
                        [tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminAlerts]))
                        return false;
                    if (ierror.HaveUserError())
                        return true;
                    alertID = alertID.KeepNotNull().Trim();
                    if (!context.connection.CheckRefresh(ierror, context, tenant.alerts)) return false;
                    var alert = tenant.alerts.alertsByID.Get(alertID);
                    if (alert == null) return ierror.UserError(context, "Invalid alert ID specified.");
                    if (!context.connection.CheckRefresh(ierror, context, alert)) return false;
                    result.name = alert.name;
                    result.enabled = alert.enabled;
                    result.isAndNotOr = alert.isAndNotOr;
                    result.frequencyMinutes = alert.frequencyMinutes;

                    // Conditions.
                    foreach (var condition in alert.conditions)
                    {
                        // One entry is added for each stored condition before its type is tested,
                        // so the response has as many entries as the alert has conditions. Only
                        // Unanswered conditions get their unanswered part filled; any other
                        // condition keeps what the AlertsCondition constructor sets.
                        var entry = new SolriVan.Shared.iService.Objects.Alerts.AlertsCondition();
                        result.conditions.Add(entry);
    
                        // Unanswered
                        if (condition is SolriVan.Shared.iService.Objects.AlertConditions.Unanswered)
                        {
                            var condBase = condition as SolriVan.Shared.iService.Objects.AlertConditions.Unanswered;
                            entry.unanswered = new SolriVan.Shared.iService.Objects.Alerts.AlertsConditionUnanswered();
                            entry.unanswered.ageMinutes = condBase.ageMinutes;
                            entry.unanswered.topicIDs.AddRange(condBase.topicIDs.Items);
                        }
                    }

                    // Reaction.
                    SolriVan.Shared.iService.Objects.Action reaction = null;
                    // LookForAction reports failure through its return value and gives back the
                    // action through ref. A null action is allowed, and in that case result.action
                    // is left as it was.
                    if (!context.tenant.actions.LookForAction(alert.actionID, ref reaction, ierror, context)) return false;
                    // Empty is allowed.
                    if (reaction != null)
                    {
                        // Wrap fills result.action in place through the ref argument.
                        if (!reaction.Wrap(ref result.action, ierror, context)) return false;
                    }

                    return true;
                }
                catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }
            #endregion
        }
        #region public AlertsGetAllResult AlertsGetAll()
        static string nameAlertsGetAll;
        /// <summary>
        /// The return type is fully qualified because the nested work class declared below has the
        /// same name.
        /// </summary>
        public SolriVan.iService.WebService.Services.Alerts.AlertsGetAllResult AlertsGetAll()
        {
            Context context = new Context(null, ref nameAlertsGetAll);
            WebServiceHelper<AlertsGetAllResult, Alerts> helper
            = new WebServiceHelper<AlertsGetAllResult, Alerts>(this, sessionID, this.domainURL, ipAddress);
            helper.WebServiceFunction(new WebServiceHelper<AlertsGetAllResult, Alerts>.WorkFunc(helper.result.AlertsGetAllWork), new HelperBase<AlertsGetAllResult, Alerts>.VerifySessionFunc(SessionManager.VerifySession), logFileName, context);
            return helper.result.result;
        }
        #endregion
        /// <summary>
        /// This nested class shares its name with the namespace-level AlertsGetAllResult response
        /// class, so within Alerts the response type must be written out in full.
        /// </summary>
        public class AlertsGetAllResult : ServiceResultImpl<SolriVan.iService.WebService.Services.Alerts.AlertsGetAllResult>
        {
            #region public bool AlertsGetAllWork(HelperBase<AlertsGetAllResult, Alerts> webService, IError ierror, Context caller)
            static string nameAlertsGetAllWork;
            public bool AlertsGetAllWork(HelperBase<AlertsGetAllResult, Alerts> webService, IError ierror, Context caller)
            {
                var context = new Context(caller, ref nameAlertsGetAllWork);
                try
                {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
                        [tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminAlerts]))
                        return false;
                    if (ierror.HaveUserError())
                        return true;
                    if (!context.connection.CheckRefresh(ierror, context, tenant.alerts)) return false;
                    // The list is cleared first, so the response holds only the entries added
                    // here, in the order alertsByID.Values yields them. Each alert is refreshed
                    // before it is summarized, and a failed refresh aborts the whole listing.
                    result.alerts.Clear();
                    foreach (var alert in tenant.alerts.alertsByID.Values)
                    {
                        if (!context.connection.CheckRefresh(ierror, context, alert)) return false;
                        Alerts.AddAlertEntry(alert, result.alerts);
                    }
                    return true;
                }
                catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }
            #endregion
        }
        #region public static void AddAlertEntry(Shared.iService.Objects.Alert alert, List<AlertsList> list)
        /// <summary>
        /// Appends the alert's ID, name and enabled flag to list. It is static, so the nested work
        /// class calls it through the type name without needing an Alerts instance.
        /// </summary>
        public static void AddAlertEntry(SolriVan.Shared.iService.Objects.Alert alert, List<AlertsList> list)
        {
            var entry = new SolriVan.Shared.iService.Objects.Alerts.AlertsList();
            list.Add(entry);
            entry.alertID = alert.alertID;
            entry.name = alert.name;
            entry.enabled = alert.enabled;
        }
        #endregion

        #region public AlertsGetTopicsResult AlertsGetTopics()
        static string nameAlertsGetTopics;
        /// <summary>
        /// Returns, as one flat list, the non-deleted topics of every standard segment that the
        /// calling agent can access.
        /// </summary>
        public SolriVan.Shared.iService.Objects.Alerts.AlertsGetTopicsResult AlertsGetTopics()
        {
            Context context = new Context(null, ref nameAlertsGetTopics);
            WebServiceHelper<AlertsGetTopicsResult, Alerts> helper
            = new WebServiceHelper<AlertsGetTopicsResult, Alerts>(this, sessionID, this.domainURL, ipAddress);
            helper.WebServiceFunction(new WebServiceHelper<AlertsGetTopicsResult, Alerts>.WorkFunc(helper.result.AlertsGetTopicsWork), new HelperBase<AlertsGetTopicsResult, Alerts>.VerifySessionFunc(SessionManager.VerifySession), logFileName, context);
            return helper.result.result;
        }
        #endregion

        public class AlertsGetTopicsResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Alerts.AlertsGetTopicsResult>
        {
            #region public bool AlertsGetTopicsWork(HelperBase<AlertsGetTopicsResult, Alerts> webService, IError ierror, Context caller)
            static string nameAlertsGetTopicsWork;
            public bool AlertsGetTopicsWork(HelperBase<AlertsGetTopicsResult, Alerts> webService, IError ierror, Context caller)
            {
                var context = new Context(caller, ref nameAlertsGetTopicsWork);
                try
                {
                    // Only the admin alerts right is checked here, not the admin tools right that
                    // the other calls also require.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context,
                        [tenant.accessRights.rightTabAdminAlerts]))
                        return false;
                    if (ierror.HaveUserError())
                        return true;
                    // segments receives the IDs the agent can access. Looping over the tenant's
                    // sorted segment IDs rather than this set keeps the output in sorted segment
                    // order, and Has skips the segments the agent cannot access.
                    var segments = new Sample.StringSet();
                    if (!callingAgent.GetAllSegmentAccess(segments, ierror, context)) return false;
                    var allSegments = new List<string>();
                    if (!context.tenant.segments.SegmentIDsSorted(ref allSegments, ierror, context)) return false;
                    foreach (var segmentID in allSegments)
                    {
                        if (!segments.Has(segmentID)) continue;
                        bool isStandard = false;
                        // Segments that are not standard are skipped.
                        if (!tenant.segments.GetSegmentIsStandard(segmentID, ref isStandard, ierror, context)) return false;
                        if (!isStandard) continue;
                        var unsorted = new List<string>();
                        // The delegate sets include to false for deleted topics. It returns false
                        // only when the deleted-flag lookup itself fails.
                        if (!context.tenant.topics.TopicsIDSortedTree(segmentID, delegate(string topicID, ref bool include)
                        {
                            bool deleted = false;
                            if (!context.tenant.topics.GetTopicIsDeleted(topicID, ref deleted, ierror, context)) return false;
                            include = !deleted;
                            return true;
                        }, ref unsorted, ierror, context)) return false;
                        // Every segment adds to the same result.topics list. After the loop, each
                        // root topic (one whose parentID is an empty ID) gets its segment name as
                        // a prefix: segment "Sales" with root topic "General" becomes "Sales --
                        // General".
                        if (!SolriVan.Shared.iService.Objects.Topics.TopicsList.TopicList(unsorted, this.result.topics, ierror, context)) return false;
                    }

                    // Adjust the segment name on the root topic to be more distinguished. This hack is Ok for now...
                    foreach (var topic in this.result.topics)
                        if (CompareID.EmptyID(topic.parentID)) topic.name = topic.segmentName + " -- " + topic.name;

                    return true;

                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }
            }
            #endregion
        }
    }
}
