/*
 * Declares the contact property definition contract. It covers listing per segment, fetching,
 * adding, modifying, and removal split into an effect query and a confirm call. It also lists
 * value types and reads agent settings.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IContactPropertyDefinitions {
        SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsGetAllResult ContactPropertyDefinitionsGetAll(string segmentID);
        
        SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsGetByIDResult ContactPropertyDefinitionsGetByID(string propertyID);
        
        BoolWithErrorsResult ContactPropertyDefinitionsAdd(string propertyName, string segmentID);
        
        /// <summary>
        /// The details parameter has the type ContactPropertyDefinitionsGetByID returns, so a
        /// caller can fetch an object, edit it and pass it back.
        /// </summary>
        BoolWithErrorsResult ContactPropertyDefinitionsModify(string propertyID, SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsGetByIDResult details);
        
        SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsDeleteEffectResult ContactPropertyDefinitionsDeleteEffect(string propertyID);
        
        BoolWithErrorsResult ContactPropertyDefinitionsDeleteConfirm(string propertyID);
        
        SolriVan.iService.WebService.Services.ContactPropertyDefinitions.ContactPropertyDefinitionsValueTypesResult ContactPropertyDefinitionsValueTypes();
        
        /// <summary>
        /// Takes no segment and returns the same result type as ContactPropertyDefinitionsGetAll.
        /// </summary>
        SolriVan.Shared.iService.Objects.ContactPropertyDefinitions.ContactPropertyDefinitionsGetAllResult ContactPropertyDefinitionsGetAgentSettings();
    }
}

#pragma warning restore 1591
