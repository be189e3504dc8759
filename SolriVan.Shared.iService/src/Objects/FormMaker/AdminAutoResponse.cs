/*
 * Supplies form-template handlers for auto responses on admin pages. Repeat expands a template
 * body once per auto response in the segments the agent can access, setting repeatNotificationID
 * on the block before each pass. Value renders one attribute of an auto response through
 * NotificationSource, which looks up the block chain for that repeatNotificationID. A Value tag
 * inside a Repeat body therefore resolves to the current item. IsRepeatMatch and IsValueMatch
 * decide which handler a template match belongs to.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Master;
using static SolriVan.Shared.iService.Database.Procedures;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    public class AdminAutoResponse : IRepeat, IValue
    {
        private static string nameRepeat = "AdminAutoResponse.Repeat";
        public bool IsRepeatMatch(Match match)
        {
            // Claims a repeat only when its autoresponsesparam group equals "admin" under
            // Compare.Comp.
            return Compare.Comp(match.Groups["autoresponsesparam"].Value, "admin");
        }

        public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameRepeat);

            try
            {
                // The item prefix comes from the repeatprefix group in lower case, with
                // "autoresponse" as the default, and is passed to each child FormMaker.
                string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "autoresponse");

                var websiteID = block.GetLocal<string>("websiteID");

                var maybeAgent = block.GetLocal<Contact>("callingAgent");

                var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                var accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
                // Without any of these three tab rights the repeat returns true and adds nothing
                // to repeatedBody, so the template renders no items instead of an error.
                if (!accessRights.Has(nv.tenant.accessRights.rightTabTopAdminTools.right)
                    && !accessRights.Has(nv.tenant.accessRights.rightTabTopMessageQueue.right)
                    && !accessRights.Has(nv.tenant.accessRights.rightTabTopCustomerInfo.right)) return true;

                var notificationIDs = new List<string>();
                var allSegmentIDs = new List<string>();
                // Segments are visited in the order SegmentIDsSorted returns, and only those in
                // accessibleSegmentIDs are passed to AutoResponsesIDSorted, each call getting the
                // same notificationIDs list by ref.
                if (!nv.tenant.segments.SegmentIDsSorted(ref allSegmentIDs, ierror, nv)) return false;
                foreach (var segmentID in allSegmentIDs)
                {
                    if (accessibleSegmentIDs.Has(segmentID))
                    {
                        Segment segment = null;
                        if (!nv.tenant.segments.LoadSegment(segmentID, ref segment, ierror, nv)) return false;

                        if (!nv.tenant.autoResponses.AutoResponsesIDSorted(segmentID, ref notificationIDs, ierror, nv)) return false;
                    }
                }

                // K is fixed before the loop and passed with k and the prefix to each child
                // FormMaker; the order of notificationIDs decides the output order.
                for (int k = 0, K = notificationIDs.Count; k < K; ++k)
                {
                    var thisParent = new FormMaker(parent, block, prefix, k, K);

                    AutoResponse n = null;
                    if (!nv.tenant.autoResponses.LoadAutoResponse(notificationIDs[k], ref n, ierror, nv)) return false;
                    // Set on the shared block so that Value calls inside the evaluated body find
                    // this ID through NotificationSource.GetNotification, which checks
                    // repeatNotificationID at each block up the chain; after the loop it still
                    // holds the last ID.
                    block.SetLocal<string>("repeatNotificationID", n.responseID);

                    string repeatItem = "";
                    if (!thisParent.Evaluate(body, ref repeatItem, ierror, nv)) return false;

                    // Each evaluated item is appended to whatever repeatedBody already holds.
                    repeatedBody += repeatItem;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }

        private static string nameValue = "AdminAutoResponse.Value";
        public bool IsValueMatch(Match match)
        {
            // Any non-empty autoresponseparam group is handled here; an attribute name that no
            // branch in Value matches yields an empty value.
            return match.Groups["autoresponseparam"].Value.Length > 0;
        }

        public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
        {
            Context nv = new Context(caller, ref nameValue);

            try
            {
                value = "";

                // The notification comes either from a Pid parameter on the match or from an ID
                // stored on this block or a parent. It may stay null, and each branch below
                // handles that case.
                var g = new NotificationSource(block, "value-notification");

                if (!g.GetNotification(match, ierror, nv)) return false;
                if (!g.LoadNotification(ierror, nv)) return false;

                string attrib = match.Groups["autoresponseparam"].Value;

                var con0 = block.GetLocal<Connection>("connection");

                // Each branch encodes for its output: EncodePlain for text, EncodeHtml for
                // bodyhtml, Encode for booleans and EncodeJson for serialized values. With no
                // notification, text attributes give an empty string, boolean ones give "false",
                // lists gives "[]" and deleteeffects gives "{}".
                if (Compare.Comp(attrib, "id"))
                {
                    if (g.notification == null) return true;
                    value = parent.EncodePlain(g.notification.responseID);
                }
                else if (Compare.Comp(attrib, "name"))
                {
                    if (g.notification == null) return true;
                    value = parent.EncodePlain(g.notification.name);
                }
                else if (Compare.Comp(attrib, "description"))
                {
                    if (g.notification == null) return true;
                    value = parent.EncodePlain(g.notification.description);
                }
                else if (Compare.Comp(attrib, "subject"))
                {
                    if (g.notification == null) return true;
                    value = parent.EncodePlain(g.notification.subject);
                }
                else if (Compare.Comp(attrib, "bodyhtml"))
                {
                    if (g.notification == null) return true;
                    value = parent.EncodeHtml(g.notification.bodyHtml);
                }
                else if (Compare.Comp(attrib, "usenoreply"))
                {
                    value = "false";
                    if (g.notification == null) return true;
                    value = parent.Encode(g.notification.noReply);
                }
                else if (Compare.Comp(attrib, "lists"))
                {
                    value = "[]";
                    if (g.notification == null) return true;
                    // listNames is serialized as a JSON array, so list names a and b give
                    // ["a","b"].
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(g.notification.listNames.GetArray()));
                }
                else if (Compare.Comp(attrib, "segmentID"))
                {
                    if (g.notification == null) return true;
                    value = parent.EncodePlain(g.notification.segmentID);
                }
                else if (Compare.Comp(attrib, "segmentname"))
                {
                    if (g.notification == null) return true;
                    if (!nv.tenant.segments.GetSegmentName(g.notification.segmentID, ref value, ierror, nv)) return false;
                    value = parent.EncodePlain(value);
                }
                else if (Compare.Comp(attrib, "isforwardexternal"))
                {
                    value = "false";
                    if (g.notification == null) return true;

                    // The body is evaluated only for what it records. A fresh FoundVariables is
                    // stored as a block local, and evaluating bodyHtml fills it in. The rendered
                    // text in d is discarded, and foundForwardExternal is read from the stored
                    // object.
                    var oldVars = new FormMaker.FoundVariables();
                    block.SetLocal<FormMaker.FoundVariables>(null, oldVars);
                    string d = "";
                    if (!FormMaker.Evaluate(g.notification.bodyHtml, ref d, block, ierror, nv)) return false;

                    value = parent.Encode(oldVars.foundForwardExternal);
                }
                else if (Compare.Comp(attrib, "issecurenotification"))
                {
                    value = "false";
                    if (g.notification == null) return true;
                    value = parent.Encode(g.notification.listNames.Has(AutoResponse.listNameSecureMessageNotification));
                }
                else if (Compare.Comp(attrib, "deleteeffects"))
                {
                    value = "{}";
                    if (g.notification == null) return true;
                    // The delete-effect result is filled for this notification and then serialized
                    // whole into a JSON object.
                    var reason = new AutoResponses.AutoResponsesDeleteEffectResult();
                    if (!reason.For(g.notification, ierror, nv)) return false;
                    value = parent.EncodeJson(new JavaScriptSerializer().Serialize(reason));
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(nv, e); }
        }
    }
}
