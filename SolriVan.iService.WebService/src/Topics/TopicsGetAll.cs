/*
 * Returns the topics of one standard segment as a tree-ordered list, optionally including deleted
 * topics. Unlike the other topic operations, it confirms the segment exists before checking
 * rights. It then lets in callers holding any of three admin right sets or, failing those, agents
 * who have access to that segment. Topic IDs are gathered in tree order through a filter delegate,
 * then converted into result list entries.
 */
using System;
using System.Collections.Generic;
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
        public class TopicsGetAllResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Topics.TopicsGetAllResult>
        {
            private static string nameTopicsGetAllWork = null;
            public bool TopicsGetAllWork(string segmentID, bool includeDeleted, Helper<TopicsGetAllResult, Topics> webService, IError ierror, Context caller)
            {
                Context C = new Context(caller, ref nameTopicsGetAllWork);
                try
                {
                    segmentID = Sample.Pointer.KeepNotNull(segmentID).Trim();

                        string segmentName = null;
                        // A null name after a successful lookup is treated as an unknown segment
                        // and reported as a user error; a false return is a system failure.
                        if (!C.tenant.segments.GetSegmentName(segmentID, ref segmentName, ierror, C))
                            return false;
                        if (segmentName == null)
                            return ierror.UserError(C, "Invalid segment ID specified.");

                        // Ensure caller has access to this page
                        bool haveAccess = false;
                        // Each check only ever sets haveAccess, so any one of the three right
                        // groups is enough. Any of the three returning false is a system failure.
                        if (!AccessRights.HaveAllAccessRights(ref haveAccess, accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsTopics) ||
                            !AccessRights.HaveAllAccessRights(ref haveAccess, accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsFilters) ||
                            !AccessRights.HaveAllAccessRights(ref haveAccess, accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsMailboxes)) return false;
                        // Without any admin right set, only an agent whose segment access includes
                        // this segment may go on; any other contact gets Access denied.
                        if (!haveAccess)
                        {
                            bool isAgent = false;
                            if (!Contact.IsAgent(callingAgent, ref isAgent, ierror, C)) return false;
                            if (isAgent)
                            {
                                Sample.StringSet segs = new Sample.StringSet();
                                if (!callingAgent.GetAllSegmentAccess(segs, ierror, C)) return false;
                                // The lookup uses the trimmed segmentID, so the agent's access set
                                // must hold the ID in that form.
                                if (!segs.Has(segmentID))
                                    return ierror.UserError(C, "Access denied.");
                            }
                            else
                                return ierror.UserError(C, "Access denied.");
                        }

                        bool segmentIsStandard = false;
                        if (!C.tenant.segments.GetSegmentIsStandard(segmentID, ref segmentIsStandard, ierror, C))
                            return false;
                        // Only standard segments carry topics; others are refused with a user
                        // error rather than given an empty list.
                        if (!segmentIsStandard)
                            return ierror.UserError(C, "Non-standard segments have no topics.");

                        // Called per topic by TopicsIDSortedTree; include is true unless the topic
                        // is deleted and includeDeleted is false. A deleted topic with
                        // includeDeleted false gives include = false, while the same topic with
                        // includeDeleted true is kept. A failed deletion lookup makes the filter
                        // return false.
                        Sample.Array.Filter<string> includeTopic = (string topicID, ref bool include) =>
                        {
                            bool deleted = false;
                            if (!C.tenant.topics.GetTopicIsDeleted(topicID, ref deleted, ierror, C)) return false;
                            include = !deleted || includeDeleted;
                            return true;
                        };

                        List<string> topicIDs = new List<string>();
                        if (!C.tenant.topics.TopicsIDSortedTree(segmentID, includeTopic, ref topicIDs, ierror, C)) return false;
                        // TopicList fills result.topics from the ordered IDs, so the tree order
                        // from the previous step is the order the client sees.
                        if (!SolriVan.Shared.iService.Objects.Topics.TopicsList.TopicList(topicIDs, result.topics, ierror, C)) return false;
                        return true;

                } catch (Exception e) {
                    return ierror.ExceptionError(C, e); }
            }
        }
        #pragma warning restore 1591
    }
}
