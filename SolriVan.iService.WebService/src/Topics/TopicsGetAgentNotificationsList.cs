/*
 * Lists the auto responses of one segment that are tagged for agent notification, as name and ID
 * pairs. After the page rights check, the segment ID is trimmed and validated, and the caller must
 * be able to administer that segment. Each auto response ID held by the segment is then loaded and
 * kept only when its list names include the agent notification list. TopicsGetAutoResponsesList
 * follows the same path with a different list name.
 */
using System;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using SolriVan.iService.WebService.Services.AutoResponses;


namespace SolriVan.iService.WebService.Services.Topics
{
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    /// <summary>
    /// Interface to the one.iService web service for topics.
    /// </summary>
    public partial class Topics : ITopics
    {
        #pragma warning disable 1591
        public class TopicsGetAgentNotificationsListResult : ServiceResultImpl<SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult>
        {
            private static string nameTopicsGetAgentNotificationsListWork = null;
            public bool TopicsGetAgentNotificationsListWork(string segmentID, Helper<TopicsGetAgentNotificationsListResult, Topics> webService, IError ierror, Context caller)
            {
                Context C = new Context(caller, ref nameTopicsGetAgentNotificationsListWork);
                try { 
                    // Ensure caller has access to this page
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsTopics)) return false;
                    if (ierror.HaveUserError()) return true;

                    segmentID = Sample.Pointer.KeepNotNull(segmentID).Trim();
                    SolriVan.Shared.iService.Objects.Segment segment = null;
                    if (!SolriVan.Shared.iService.Objects.Segments.ValidateSegmentID(segmentID, false, ref segment, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    // The admin check uses the ID stored on the validated segment rather than the
                    // raw input.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segment.segmentID, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;

                    // Iterating in key order keeps the output order stable between calls; each
                    // entry is an auto response ID loaded on its own, so one failed load aborts
                    // the whole list with false.
                    foreach (string entry in segment._autoResponseIDForName.ItemsSortedByKey())
                    {
                        AutoResponse autoResponse = null;
                        if (!tenant.autoResponses.LoadAutoResponse(entry, ref autoResponse, ierror, C))
                            return false;
                        // Responses outside the agent notification list are skipped, so a segment
                        // with none yields an empty but successful list.
                        if (autoResponse.listNames.Has(AutoResponse.listNameAgentNotification))
                        {
                            SolriVan.Shared.iService.Objects.AutoResponses.AutoResponsesList rec = new SolriVan.Shared.iService.Objects.AutoResponses.AutoResponsesList();
                            // The record is added before its fields are set; it is the same
                            // object, so the stored entry still receives the name and ID.
                            result.responses.Add(rec);
                            rec.name = autoResponse.name;
                            rec.responseID = autoResponse.responseID;
                        }
                    }
                    return true;
                } catch (Exception e) {
                    return ierror.ExceptionError(C, e);
                }
            }
        }
        #pragma warning restore 1591
    }
}
