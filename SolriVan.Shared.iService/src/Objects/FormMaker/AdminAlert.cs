/*
 * Plugs admin alert tags into the template engine, listing alerts for repetition and emitting
 * single alert attributes. Repeat renders its body once for each of the tenant's alerts, but only
 * for callers holding the admin alerts right. On each pass it stores the alert ID as the
 * repeatAlertID local, so that AlertSource lookups during that pass resolve to that alert. Value
 * resolves one alert through AlertSource, calling GetAlert and then LoadAlert, and then encodes
 * the requested attribute.
 */
using System;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Master;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.AlertConditions;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    public class AdminAlert : IRepeat, IValue
    {
        private static string nameRepeat = "AdminAlert.Repeat";
        public bool IsRepeatMatch(Match match)
        {
            return Compare.Comp(match.Groups["alertsparam"].Value, "admin");
        }

        /// <summary>
        /// Renders body once for each alert, with repeatAlertID set so that nested AlertSource
        /// lookups pick up the current alert.
        /// </summary>
        public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameRepeat);

            try
            {
                // The prefix comes from the repeatprefix group, lowercased, with "alert" given as
                // the fallback; it is passed to every child FormMaker.
                string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "alert");

                var websiteID = block.GetLocal<string>("websiteID");

                var maybeAgent = block.GetLocal<Contact>("callingAgent");

                var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                var accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

                // Without the right the method still succeeds, and repeatedBody is left as it was,
                // so the block renders nothing.
                if (!accessRights.Has(nv.tenant.accessRights.rightTabAdminAlerts.right)) return true;

                // The alert list is refreshed before its IDs are read, so the loop sees current
                // alerts.
                if (!nv.connection.CheckRefresh(ierror, nv, nv.tenant.alerts)) return false;
                var alertIDs = nv.tenant.alerts.alertsByID.IDs;
                for (int k = 0, K = alertIDs.Length; k < K; ++k)
                {
                    // Each child gets its index k and the total K, so with three alerts the passes
                    // run as 0 of 3, 1 of 3 and 2 of 3.
                    var thisParent = new FormMaker(parent, block, prefix, k, K);

                    // The local is set on the shared block and overwritten on each pass, so after
                    // the loop it still holds the last alert's ID.
                    block.SetLocal<string>("repeatAlertID", alertIDs[k]);

                    string repeatItem = "";
                    // The local is set just before this call, so lookups made during evaluation
                    // that walk up to this block find the current alert.
                    if (!thisParent.Evaluate(body, ref repeatItem, ierror, nv)) return false;

                    // Output is appended to whatever repeatedBody already held rather than
                    // replacing it.
                    repeatedBody += repeatItem;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }

        private static string nameValue = "AdminAlert.Value";
        public bool IsValueMatch(Match match)
        {
            return match.Groups["alertadminparam"].Value.Length > 0;
        }

        /// <summary>
        /// Emits a single attribute of the resolved alert. Each attribute has its own default when
        /// no alert is found: empty, "false", "null", "0" or "[]".
        /// </summary>
        public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameValue);

            try
            {
                // Starting from the empty string gives id and name an empty default when no alert
                // resolves.
                value = "";

                var g = new AlertSource(block, "value-alert");

                // GetAlert must run first, because LoadAlert reads the alertID it sets. An alert
                // that cannot be found leaves g.alert null without failing.
                if (!g.GetAlert(match, ierror, nv)) return false;

                if (!g.LoadAlert(ierror, nv)) return false;

                string attrib = match.Groups["alertadminparam"].Value;

                var con0 = block.GetLocal<Connection>("connection");

                if (Compare.Comp(attrib, "id"))
                {
                    if (g.alert == null) return true;
                    value = parent.EncodePlain(g.alert.alertID);
                }
                else if (Compare.Comp(attrib, "name"))
                {
                    if (g.alert == null) return true;
                    value = parent.EncodePlain(g.alert.name);
                }
                else if (Compare.Comp(attrib, "enabled"))
                {
                    // The default is set before the null check, so a missing alert still yields
                    // "false".
                    value = "false";
                    if (g.alert == null) return true;
                    value = parent.Encode(g.alert.enabled);
                }
                else if (Compare.Comp(attrib, "action"))
                {
                    value = "null";
                    if (g.alert == null) return true;

                    Action action = null;
                    if (!nv.tenant.actions.LookForAction(g.alert.actionID, ref action, ierror, nv)) return false;
                    // If the alert's action ID matches no action, the value stays "null".
                    if (action == null) return true;

                    Action.ActionsAction wrap = null;
                    if (!action.Wrap(ref wrap, ierror, nv)) return false;

                    // The wrapper is serialized to a JSON string before it is encoded for JSON
                    // output.
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(wrap));
                }
                else if (Compare.Comp(attrib, "frequencyMinutes"))
                {
                    value = "0";
                    if (g.alert == null) return true;

                    value = parent.Encode(g.alert.frequencyMinutes);
                }
                else if (Compare.Comp(attrib, "ageMinutes"))
                {
                    value = "0";
                    if (g.alert == null) return true;

                    // Only the first condition is inspected. ageMinutes and topicIDs stay at their
                    // defaults when that condition is not an Unanswered.
                    var condition = g.alert.conditions.Count > 0 ? g.alert.conditions[0] : null;
                    var unanswered = condition != null && condition is Unanswered ? condition as Unanswered : null;

                    if (unanswered == null) return true;
                    value = parent.Encode(unanswered.ageMinutes);
                }
                else if (Compare.Comp(attrib, "topicIDs"))
                {
                    value = "[]";
                    if (g.alert == null) return true;
                    var condition = g.alert.conditions.Count > 0 ? g.alert.conditions[0] : null;
                    var unanswered = condition != null && condition is Unanswered ? condition as Unanswered : null;

                    if (unanswered == null) return true;
                    // The topic IDs become a JSON array, so two topics give a two-element array of
                    // strings.
                    string[] ids = unanswered.topicIDs.Items;

                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(ids));
                }

                // An attribute name that matches no branch leaves value empty and still reports
                // success.
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }
    }
}
