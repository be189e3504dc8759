/*
 * Declares the filter group contract: listing groups or their children for a segment, fetching
 * one, adding by name and segment, and modifying with the type the fetch returns.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IFiltersGroups {
        SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetAllResult FiltersGroupsGetAll(string segmentID);
        
        /// <summary>
        /// Returns the same result type as FiltersGroupsGetAll, so both lists can be handled the
        /// same way.
        /// </summary>
        SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetAllResult FiltersGroupsGetAllChildren(string segmentID);
        
        SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult FiltersGroupsGetByID(string filterID);
        
        BoolWithErrorsResult FiltersGroupsAdd(string groupName, string segmentID);
        
        BoolWithErrorsResult FiltersGroupsModify(string filterID, SolriVan.iService.WebService.Services.FiltersGroups.FiltersGroupsGetByIDResult details);
    }
}

#pragma warning restore 1591
