/*
 * Declares the per-segment filter contract: list, fetch, add, modify with the fetched type, and
 * removal split into an effect query and a confirm call.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {

    public interface IFilters {
        SolriVan.iService.WebService.Services.Filters.FiltersGetAllResult FiltersGetAll(string segmentID);
        
        SolriVan.Shared.iService.Objects.Filters.FiltersGetByIDResult FiltersGetByID(string filterID);
        
        BoolWithErrorsResult FiltersAdd(string filterName, string segmentID);
        
        BoolWithErrorsResult FiltersModify(string filterID, SolriVan.Shared.iService.Objects.Filters.FiltersGetByIDResult details);
        
        /// <summary>
        /// Its result type sits in the web service's Filters namespace, while the by-ID type comes
        /// from the shared objects library.
        /// </summary>
        SolriVan.iService.WebService.Services.Filters.FiltersDeleteEffectResult FiltersDeleteEffect(string filterID);
        
        BoolWithErrorsResult FiltersDeleteConfirm(string filterID);
    }
}

#pragma warning restore 1591
