/*
 * Creates a topic in a segment after checking the caller's page rights and segment admin rights,
 * then returns the new topic's ID. Inputs are trimmed, a blank name is refused, and a parentless
 * topic is allowed only while the segment has no root topic.
 */
using System;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;


namespace SolriVan.iService.WebService.Services.Topics
{
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    /// <summary>
    /// Interface to the one.iService web service for topics.
    /// </summary>
    public partial class Topics : ITopics
    {
        #pragma warning disable 1591
        /// <summary>
        /// Nested result type driven by the TopicsAdd wrapper through WebServiceHelper; its result
        /// field is the BoolWithErrorsResult sent back.
        /// </summary>
        private class TopicsAddResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            private static string nameTopicsAddWork = null;
            public bool TopicsAddWork(string topicName, string segmentID, string parentID, Helper<TopicsAddResult, Topics> webService, IError ierror, Context caller)
            {
                Context C = new Context(caller, ref nameTopicsAddWork);
                try {
                    // Ensure caller has access to this page
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsTopics)) return false;
                    // Across these Work methods, a false return from a check is a system failure
                    // passed on as false, while a user error recorded on ierror ends the work with
                    // true so the error reaches the caller instead.
                    if (ierror.HaveUserError()) return true;

                    // Null inputs become empty strings before trimming, so later checks only deal
                    // with empty IDs, never null ones.
                    topicName = Sample.Pointer.KeepNotNull(topicName).Trim();
                    segmentID = Sample.Pointer.KeepNotNull(segmentID).Trim();
                    parentID = Sample.Pointer.KeepNotNull(parentID).Trim();

                    if (topicName == "")
                        return ierror.UserError(C, "Topic name can not be blank.");

                    Segment segment = null;
                    if (!SolriVan.Shared.iService.Objects.Segments.ValidateSegmentID(segmentID, false, ref segment, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segmentID, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    // A topic with no parent would become the segment's root, so one is refused
                    // once segment.rootTopicID is set.
                    if (CompareID.EmptyID(parentID) && CompareID.NotEmpty(segment.rootTopicID))
                        return ierror.UserError(C, "Can not create topic with no parent, a root topic already exists.");

                    if (!SolriVan.Shared.iService.Objects.Topics.ValidateTopicID(parentID, false, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    Topic newTopic = null;
                    if (!C.tenant.topics.CreateTopic(segmentID, topicName, parentID, ref newTopic, ierror, C)) return false;
                    result.success = true;
                    // The new topic's ID is returned in result.result alongside the success flag.
                    result.result = newTopic.topicID;
                    return true;
                } catch (Exception e) {
                    return ierror.ExceptionError(C, e);
                }
            }
        }
        #pragma warning restore 1591
    }
}
