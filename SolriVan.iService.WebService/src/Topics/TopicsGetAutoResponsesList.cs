/*
 * Lists the auto responses of one segment that belong to the topic auto response list, as name and
 * ID pairs. It checks page rights, trims and validates the segment ID, and requires admin rights
 * on that segment. It then loads each auto response the segment holds and keeps those tagged with
 * the topic auto response list name. The flow matches TopicsGetAgentNotificationsList except for
 * the list name tested.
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
        public class TopicsGetAutoResponsesListResult : ServiceResultImpl<SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult>
        {
            private static string nameTopicsGetAutoResponsesListWork = null;
            public bool TopicsGetAutoResponsesListWork(string segmentID, Helper<TopicsGetAutoResponsesListResult, Topics> webService, IError ierror, Context caller)
            {
                Context C = new Context(caller, ref nameTopicsGetAutoResponsesListWork);
                try { 
                    // Ensure caller has access to this page
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsTopics)) return false;
                    if (ierror.HaveUserError()) return true;

                    // A null segment ID becomes empty before trimming, so ValidateSegmentID never
                    // receives null.
                    segmentID = Sample.Pointer.KeepNotNull(segmentID).Trim();
                    SolriVan.Shared.iService.Objects.Segment segment = null;
                    if (!SolriVan.Shared.iService.Objects.Segments.ValidateSegmentID(segmentID, false, ref segment, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segment.segmentID, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;

                    // Entries come in the key order of the segment's map; each is an auto response
                    // ID loaded one by one, and any failed load returns false with nothing more
                    // added.
                    foreach (string entry in segment._autoResponseIDForName.ItemsSortedByKey())
                    {
                        AutoResponse autoResponse = null;
                        if (!tenant.autoResponses.LoadAutoResponse(entry, ref autoResponse, ierror, C))
                            return false;
                        // Only responses tagged with the topic auto response list name are
                        // returned; this test is all that separates this list from the agent
                        // notification list.
                        if (autoResponse.listNames.Has(AutoResponse.listNameTopicAutoResponse))
                        {
                            SolriVan.Shared.iService.Objects.AutoResponses.AutoResponsesList rec = new SolriVan.Shared.iService.Objects.AutoResponses.AutoResponsesList();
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
