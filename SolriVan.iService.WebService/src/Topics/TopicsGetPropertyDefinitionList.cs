/*
 * Lists the interaction property definitions that can be attached to a topic. After the page
 * rights, topic validation and segment admin checks, the tenant's definition collection is
 * refreshed and each definition is refreshed in turn. Shared definitions qualify directly. Others
 * qualify only when their segment is the topic's segment or one of its ancestors. Definitions
 * whose purpose is the find-answer type are left out, and each remaining entry is named with its
 * purpose appended.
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
        public class TopicsGetPropertyDefinitionListResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult>
        {
            private static string nameTopicsGetPropertyDefinitionListWork = null;
            public bool TopicsGetPropertyDefinitionListWork(string topicID, Helper<TopicsGetPropertyDefinitionListResult, Topics> webService, IError ierror, Context caller)
            {
                Context C = new Context(caller, ref nameTopicsGetPropertyDefinitionListWork);
                try {
                    // Ensure caller has access to this page
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsTopics)) return false;
                    if (ierror.HaveUserError()) return true;
                    
                    topicID = Sample.Pointer.KeepNotNull(topicID).Trim();
                    Topic topic = null;
                    if (!SolriVan.Shared.iService.Objects.Topics.ValidateTopicID(topicID, false, ref topic, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, topic.segmentID, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    // The collection is refreshed once before definitionsByID is enumerated; a
                    // failed refresh returns false with an empty list.
                    if (!C.connection.CheckRefresh(ierror, C, tenant.interactionPropertyDefinitions))
                        return false;
                    
                    foreach (InteractionPropertyDefinition prop in tenant.interactionPropertyDefinitions.definitionsByID.Values)
                    {
                        if (!C.connection.CheckRefresh(ierror, C, prop))
                            return false;
                        if (!prop.isShared)
                        {
                            // Walks up from the topic's segment through parent IDs until the ID is
                            // empty; a match at any level makes the definition usable. With the
                            // topic in S2 whose parent is S1, a definition owned by S1 is found on
                            // the second pass, while one owned by an unrelated segment is skipped
                            // once the walk reaches the top.
                            bool found = false;
                            string segmentID = topic.segmentID;
                            while (CompareID.NotEmpty(segmentID))
                            {
                                if (CompareID.SameID(prop.segmentID, segmentID))
                                {
                                    found = true;
                                    break;
                                }
                                // GetSegmentParentID overwrites segmentID in place, and the loop
                                // stops when it yields an empty ID.
                                if (!tenant.segments.GetSegmentParentID(segmentID, ref segmentID, ierror, C))
                                    return false;
                            }
                            if (!found)
                                continue;
                        }
                        // The find-answer purpose is excluded whether the definition is shared or
                        // segment-owned.
                        if (!CompareID.SameID(prop.purpose, InteractionPropertyDefinition.typePropertyTypeFindAnswer))
                        {
                            SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsList record = null;
                            if (!SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsList.ForProperty(prop, ref record, ierror, C))
                                return false;
                            // The display name is overwritten after ForProperty fills the record,
                            // so a definition named Priority with purpose P shows as Priority (P).
                            record.name = prop.name + " (" + prop.purpose + ")";
                            result.properties.Add(record);
                        }
                    }
                    return true;
                } catch (Exception e) {
                    return ierror.ExceptionError(C, e); }
            }
        }
        #pragma warning restore 1591
    }
}
