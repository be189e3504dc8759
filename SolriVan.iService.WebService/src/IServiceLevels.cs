/*
 * Declares the service level contract: list, add by name, fetch, list contact property
 * definitions, modify with the fetched type, and removal through an effect query and a confirm
 * call.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IServiceLevels {
        SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevelsGetAllResult ServiceLevelsGetAll();
        
        BoolWithErrorsResult ServiceLevelsAdd(string serviceLevelName);
        
        SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsGetByIDResult ServiceLevelsGetByID(string serviceLevel);
        
        /// <summary>
        /// Returns the same result type as ContactPropertyDefinitionsGetAll.
        /// </summary>
        SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsGetAllResult ServiceLevelsGetContactProperties();
        
        BoolWithErrorsResult ServiceLevelsModify(string serviceLevelID, SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsGetByIDResult details);
        
        SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsDeleteEffectResult ServiceLevelsDeleteEffect(string serviceLevel);
        
        BoolWithErrorsResult ServiceLevelsDeleteConfirm(string serviceLevel);
    }
}

#pragma warning restore 1591
