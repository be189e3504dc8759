/*
 * Returns one topic's editable details: name, visibility, auto response and agent notification
 * settings, askAQuestionFilterID, parent, service level, skill IDs and property IDs. The topic ID
 * is trimmed and validated, and the caller needs both the topics admin page rights and admin
 * rights on the topic's segment. The payload has the same type that TopicsModify accepts as its
 * details argument.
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
        public class TopicsGetByIDResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Topics.TopicsGetByIDResult>
        {
            private static string nameTopicsGetByIDWork = null;
            public bool TopicsGetByIDWork(string topicID, Helper<TopicsGetByIDResult, Topics> webService, IError ierror, Context caller)
            {
                Context C = new Context(caller, ref nameTopicsGetByIDWork);
                try {
                    // Ensure caller has access to this page
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsTopics)) return false;
                    if (ierror.HaveUserError()) return true;

                    topicID = Sample.Pointer.KeepNotNull(topicID).Trim();

                    SolriVan.Shared.iService.Objects.Topic topic = null;
                    if (!SolriVan.Shared.iService.Objects.Topics.ValidateTopicID(topicID, false, ref topic, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    // The segment comes from the stored topic, so rights are checked against where
                    // the topic lives, not against anything the caller supplies.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, topic.segmentID, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;

                    result.name = topic.name;
                    // Deleted is tested first, so a deleted topic reports Deleted even if it is
                    // also public; the three outcomes are the strings TopicsModify parses back.
                    if (topic.isDeleted)
                        result.visibility = visibilityDeleted;
                    else if (topic.isPublic)
                        result.visibility = visibilityPublic;
                    else
                        result.visibility = visibilityPrivate;

                    result.askAQuestionFilterID = topic.aaqFilterID;
                    result.autoResponseID = topic.autoResponseID;
                    result.neverAutoResponse = topic.neverAutoResponse;
                    result.agentNotifyID = topic.agentNotifyID;
                    result.neverAgentNotify = topic.neverAgentNotify;
                    result.parentID = topic.parentID;
                    result.serviceLevelID = topic.serviceLevelID;
                    
                    // Skills and properties are loaded on demand, so skillIDs and propertyIDs are
                    // read only after their load succeeds.
                    if (!topic.LoadSkills(ierror, C))
                        return false;
                    // Only the map values are copied into the result, in the map's own enumeration
                    // order.
                    result.skills.AddRange(topic.skillIDs.Values);

                    if (!topic.LoadProperties(ierror, C))
                        return false;
                    result.properties.AddRange(topic.propertyIDs.Values);

                    return true;
                } catch (Exception e) {
                    return ierror.ExceptionError(C, e);
                }
            }
        }
        #pragma warning restore 1591
    }
}
