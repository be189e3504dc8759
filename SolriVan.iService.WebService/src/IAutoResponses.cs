/*
 * Declares the auto-response contract: listing responses for a segment or by a filter, fetching
 * one by ID, adding by name and segment, modifying with the type the by-ID fetch returns, and
 * removal split into an effect query and a confirm call.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IAutoResponses {
        SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult AutoResponsesGetAll(string segmentID);
        
        /// <summary>
        /// Returns the same result type as AutoResponsesGetAll, so both lists can be read the same
        /// way.
        /// </summary>
        SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesGetAllResult AutoResponsesFiltered(SolriVan.iService.WebService.Services.AutoResponses.AutoResponsesFilter filter);
        
        SolriVan.Shared.iService.Objects.AutoResponses.AutoResponsesGetByIDResult AutoResponsesGetByID(string responseID);
        
        BoolWithErrorsResult AutoResponsesAdd(string responseName, string segmentID);
        
        BoolWithErrorsResult AutoResponsesModify(string responseID, SolriVan.Shared.iService.Objects.AutoResponses.AutoResponsesGetByIDResult details);
        
        SolriVan.Shared.iService.Objects.AutoResponses.AutoResponsesDeleteEffectResult AutoResponsesDeleteEffect(string skillID);
        
        BoolWithErrorsResult AutoResponsesDeleteConfirm(string skillID);
    }
}

#pragma warning restore 1591
