/*
 * Declares the find-answers contract. It covers listing topics for a language, paged sortable
 * search, and creating or editing an entry through one details type. It also covers reading an
 * entry and posting feedback, a subscription or an update notification for an interaction.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IFindAnswers {
        SolriVan.Shared.iService.Objects.FindAnswers.FindAnswersGetTopicsResult FindAnswersGetTopics(string language, bool recursive);
        
        /// <summary>
        /// Compared with the advanced MessageSearchSearch overload, which shares the parameter
        /// type, sort array and useCached flag, the extra argument is articleIDToShow.
        /// </summary>
        SolriVan.Shared.iService.Objects.MessageSearch.MessageSearchResult FindAnswersSearch(SolriVan.Shared.iService.Objects.Search.SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, SolriVan.Shared.iService.Objects.MessageSearch.ThreadSortColumn[] sort, bool useCached, string articleIDToShow);
        
        BoolWithErrorsResult FindAnswersCreate(SolriVan.iService.WebService.Services.FindAnswers.FindAnswersSetDetails details);
        
        SolriVan.iService.WebService.Services.FindAnswers.FindAnswersGetDetailsResult FindAnswersGetDetails(string interactionID);
        
        /// <summary>
        /// The rating is a plain int, and the contract sets no range on it.
        /// </summary>
        BoolWithErrorsResult FindAnswersSubmitFeedback(string interactionID, int rating);
        
        BoolWithErrorsResult FindAnswersSubscribe(string interactionID);
        
        BoolWithErrorsResult FindAnswersSetDetails(string interactionID, SolriVan.iService.WebService.Services.FindAnswers.FindAnswersSetDetails details);
        
        BoolWithErrorsResult FindAnswersSendUpdateNotification(string interactionID);
    }
}

#pragma warning restore 1591
