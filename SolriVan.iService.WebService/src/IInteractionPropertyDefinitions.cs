/*
 * Declares the interaction property definition contract, shaped like the contact property one:
 * list per segment, fetch, add, modify with the fetched type, and an effect query and confirm call
 * for removal.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IInteractionPropertyDefinitions {
        /// <summary>
        /// This result type is also returned by SkillsGetProperties and
        /// TopicsGetPropertyDefinitionList.
        /// </summary>
        SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult InteractionPropertyDefinitionsGetAll(string segmentID);
        
        SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetByIDResult InteractionPropertyDefinitionsGetByID(string propertyID);
        
        BoolWithErrorsResult InteractionPropertyDefinitionsAdd(string propertyName, string segmentID);
        
        BoolWithErrorsResult InteractionPropertyDefinitionsModify(string propertyID, SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetByIDResult details);
        
        SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsDeleteEffectResult InteractionPropertyDefinitionsDeleteEffect(string propertyID);
        
        BoolWithErrorsResult InteractionPropertyDefinitionsDeleteConfirm(string propertyID);
    }
}

#pragma warning restore 1591
