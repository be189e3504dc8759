/*
 * Updates a topic from a details object of the same type TopicsGetByID returns. Inputs are
 * normalised first, then every value is validated. This covers the name, visibility, auto response
 * and agent notification IDs, service level, filter, and parent, including a cycle check over the
 * ancestor chain. It also covers the requested skill and property ID lists. Only after all checks
 * pass does it call the topic's modifying methods: the core fields through topic.Modify, the
 * parent if it changed, then the skill and property commits. A user error at any check returns
 * before those calls.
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
        public class TopicsModifyResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            private static string nameTopicsModifyWork = null;
            public bool TopicsModifyWork(string topicID, SolriVan.Shared.iService.Objects.Topics.TopicsGetByIDResult details, Helper<TopicsModifyResult, Topics> webService, IError ierror, Context caller)
            {
                Context C = new Context(caller, ref nameTopicsModifyWork);
                try { 
                    // Ensure caller has access to this page
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsTopics)) return false;
                    if (ierror.HaveUserError()) return true;
                    // Null inputs become empty values. The filter and service level IDs go through
                    // TrimOrNull instead of KeepNotNull, so they may stay null when they reach
                    // Compare.Empty and ValidateFilterID.
                    topicID = Sample.Pointer.KeepNotNull(topicID);
                    details = Sample.Pointer.KeepNotNull(details);
                    details.name = Sample.Pointer.KeepNotNull(details.name).Trim();
                    details.parentID = Sample.Pointer.KeepNotNull(details.parentID).Trim();
                    details.askAQuestionFilterID = Sample.Pointer.TrimOrNull(details.askAQuestionFilterID);
                    details.serviceLevelID = Sample.Pointer.TrimOrNull(details.serviceLevelID);
                    details.visibility = Sample.Pointer.KeepNotNull(details.visibility).Trim();
                    details.skills = Sample.Pointer.KeepNotNull(details.skills);
                    details.properties = Sample.Pointer.KeepNotNull(details.properties);

                    if (details.name == "")
                        return ierror.UserError(C, "Topic name can not be blank.");

                    // tenant.skills is refreshed before the skill validator below calls
                    // tenant.skills.GetSkill.
                    if (!C.connection.CheckRefresh(ierror, C, tenant.skills))
                        return false;

                    SolriVan.Shared.iService.Objects.Topic topic = null;
                    if (!SolriVan.Shared.iService.Objects.Topics.ValidateTopicID(topicID, false, ref topic, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, topic.segmentID, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;

                    // Definitions are refreshed for the property validator, and the topic's skills
                    // and properties are loaded so that topic.skillIDs and topic.propertyIDs are
                    // current when handed to the ModifyIDList helpers.
                    if (!C.connection.CheckRefresh(ierror, C, tenant.interactionPropertyDefinitions))
                        return false;
                    if (!topic.LoadSkills(ierror, C))
                        return false;
                    if (!topic.LoadProperties(ierror, C))
                        return false;

                    bool deleted;
                    bool isPublic;
                    // Visibility is matched ignoring case, so public, Public and PUBLIC all give
                    // deleted false and isPublic true. Anything else is a user error, which also
                    // keeps both locals assigned on every path that continues.
                    if (String.Compare(details.visibility, visibilityDeleted, true) == 0)
                    {
                        deleted = true;
                        isPublic = false;
                    }
                    else if (String.Compare(details.visibility, visibilityPublic, true) == 0)
                    {
                        deleted = false;
                        isPublic = true;
                    }
                    else if (String.Compare(details.visibility, visibilityPrivate, true) == 0)
                    {
                        deleted = false;
                        isPublic = false;
                    }
                    else return ierror.UserError(C, "Invalid visibility setting specified.");

                    // Both response IDs are validated with the flag set to true, as is the filter
                    // ID below, whereas topic and parent IDs use false.
                    if (!SolriVan.Shared.iService.Objects.AutoResponses.ValidateAutoResponseID(details.autoResponseID, true, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;
                    if (!SolriVan.Shared.iService.Objects.AutoResponses.ValidateAutoResponseID(details.agentNotifyID, true, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;

                    // The service level is looked up only when one is given; an unknown ID is
                    // refused with the ID in the message.
                    if (!Compare.Empty(details.serviceLevelID))
                    {
                        if (!C.connection.CheckRefresh(ierror, C, tenant.serviceLevels))
                            return false;
                        if (tenant.serviceLevels.serviceLevelsByID.Get(details.serviceLevelID) == null)
                            return ierror.UserError(C, "Invalid service level ID specified: {0}", details.serviceLevelID);
                    }

                    if (!SolriVan.Shared.iService.Objects.Filters.ValidateFilterID(details.askAQuestionFilterID, true, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;

                    // An empty parent is accepted only for a topic that already has none, so a
                    // child topic can never be made parentless here.
                    if (Compare.Empty(details.parentID))
                    {
                        if (CompareID.NotEmpty(topic.parentID))
                            return ierror.UserError(C, "This topic must have a parent topic.");
                    }
                    else
                    {
                        if (!SolriVan.Shared.iService.Objects.Topics.ValidateTopicID(details.parentID, false, ierror, C)) return false;
                        if (ierror.HaveUserError()) return true;

                        // Walks from the requested parent up to the top; meeting this topic on the
                        // way means the move would create a cycle. Moving topic T under its
                        // grandchild G finds T as G's grandparent and is refused, and choosing T
                        // itself as parent is caught on the first pass.
                        string ancestorID = details.parentID;
                        while (CompareID.NotEmpty(ancestorID))
                        {
                            if (CompareID.SameID(ancestorID, topicID))
                                return ierror.UserError(C, "Topic can not be a child of one of its child topics.");

                            // GetTopicParentID replaces ancestorID in place, and the loop ends
                            // when it becomes empty.
                            if (!tenant.topics.GetTopicParentID(ancestorID, ref ancestorID, ierror, C))
                                return false;
                        }
                    }

                    // The helper takes a label for messages, the topic's current skill IDs, a
                    // validator that marks unknown IDs invalid, and add and remove callbacks.
                    // Validate is called on the requested list here, and Commit only after the
                    // topic itself has been modified.
                    SolriVan.Shared.ModifyIDList.Helper skillHelper = new SolriVan.Shared.ModifyIDList.Helper("skill ID", topic.skillIDs,
                    (string ID, ref bool valid) =>
                    {
                        Skill skill = null;
                        if (!tenant.skills.GetSkill(ID, ref skill, ierror, C))
                            return false;
                        valid = (skill != null);
                        return true;
                    },
                    (string ID) => { return topic.AddSkill(ID, ierror, C); },
                    (string ID) => { return topic.RemoveSkill(ID, ierror, C); });
                    if (!skillHelper.Validate(details.skills, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;

                    // Same pattern for property definitions, checked against the refreshed tenant
                    // definitions.
                    SolriVan.Shared.ModifyIDList.Helper propertyHelper = new SolriVan.Shared.ModifyIDList.Helper("property definition ID", topic.propertyIDs,
                     (string ID, ref bool valid) =>
                     {
                         InteractionPropertyDefinition def = null;
                         if (!tenant.interactionPropertyDefinitions.GetDefinition(ID, ref def, ierror, C))
                             return false;
                         valid = (def != null);
                         return true;
                     },
                     (string ID) => { return topic.AddProperty(ID, ierror, C); },
                     (string ID) => { return topic.RemoveProperty(ID, ierror, C); });
                    if (!propertyHelper.Validate(details.properties, ierror, C)) return false;
                    if (ierror.HaveUserError()) return true;

                    // From here on the method calls the topic's modifying methods; every check
                    // above has already passed.
                    if (!topic.Modify(details.name, details.autoResponseID, details.neverAutoResponse, details.agentNotifyID, details.neverAgentNotify, details.askAQuestionFilterID, deleted, isPublic, details.serviceLevelID, ierror, C)) return false;
                    // The parent is rewritten only when it differs from the stored one, so an
                    // unchanged parent causes no parent update.
                    if (CompareID.DiffID(topic.parentID, details.parentID))
                    {
                        if (!topic.ModifyParent(details.parentID, ierror, C)) return false;
                    }
                    // Skill changes are committed before property changes; a failure in either
                    // returns false after the earlier writes have already been made.
                    if (!skillHelper.Commit(ierror, C)) return false;
                    if (!propertyHelper.Commit(ierror, C)) return false;
                    result.success = true;
                return true;
            } catch (Exception e) { return ierror.ExceptionError(C, e);
            }
            }
        }
        #pragma warning restore 1591
    }
}
