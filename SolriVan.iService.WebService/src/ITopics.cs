/*
 * Declares the topic contract. It covers listing a segment's topics, optionally including deleted
 * ones, fetching a topic, adding one under a parent, and modifying one. It also has five lookups:
 * property definitions, auto-responses, agent notifications, skills and service levels.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface ITopics {
        SolriVan.Shared.iService.Objects.Topics.TopicsGetAllResult TopicsGetAll(string segmentID, bool includeDeleted);
        
        SolriVan.Shared.iService.Objects.Topics.TopicsGetByIDResult TopicsGetByID(string topicID);
        
        BoolWithErrorsResult TopicsAdd(string topicName, string segmentID, string parentID);
        
        BoolWithErrorsResult TopicsModify(string topicID, SolriVan.Shared.iService.Objects.Topics.TopicsGetByIDResult details);
        
        SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult TopicsGetPropertyDefinitionList(string topicID);
        
        /// <summary>
        /// This call and TopicsGetAgentNotificationsList take a segment ID and return the same type
        /// as AutoResponsesGetAll.
        /// </summary>
        SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult TopicsGetAutoResponsesList(string segmentID);
        
        SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult TopicsGetAgentNotificationsList(string segmentID);
        
        SolriVan.iService.WebService.Services.Skills.SkillsGetAllResult TopicsGetSkills();

        SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevelsGetAllResult TopicsGetServiceLevels();
    }
}

#pragma warning restore 1591
