/*
 * Declares the message search contract: the search fields, the statuses, and two search overloads.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IMessageSearch{
        SolriVan.Shared.iService.Objects.FormMaker.MessageQueueSearch.SearchGetFieldsResult MessageSearchGetSearchFields();
        
        SolriVan.iService.WebService.Services.MessageSearch.MessageSearchGetStatusesResult MessageSearchGetStatuses();
        
        /// <summary>
        /// The overloads differ only in parameter type, SearchParameter here and
        /// SearchAdvancedParameter below, while paging, sort and useCached match; the simple
        /// CustomerInfoSearch overload lacks sort and cache.
        /// </summary>
        SolriVan.Shared.iService.Objects.MessageSearch.MessageSearchResult MessageSearchSearch(SolriVan.iService.WebService.Services.Search.SearchParameter parameter, int numResultsPerPage, int pageNumber, SolriVan.Shared.iService.Objects.MessageSearch.ThreadSortColumn[] sort, bool useCached);
        
        SolriVan.Shared.iService.Objects.MessageSearch.MessageSearchResult MessageSearchSearch(SolriVan.Shared.iService.Objects.Search.SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, SolriVan.Shared.iService.Objects.MessageSearch.ThreadSortColumn[] sort, bool useCached);
    }
}

#pragma warning restore 1591
