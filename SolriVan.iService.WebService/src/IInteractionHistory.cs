/*
 * Declares the interaction history contract. It covers paged, sortable thread lists for a contact
 * and the full thread of one interaction. It also covers reading details, reading and writing
 * properties, fetching an attachment, reading the status audit, and importing history.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    using System.Xml.Serialization;
    
    public interface IInteractionHistory{
        /// <summary>
        /// Paging is a page size plus a page number, followed by an array of sort columns and a
        /// useCached flag, the same shape the other paged searches here use.
        /// </summary>
        SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryGetThreadsResult InteractionHistoryGetThreads(string contactID, int numResultsPerPage, int pageNumber, SolriVan.Shared.iService.Objects.MessageSearch.ThreadSortColumn[] sort, bool useCached);
        
        /// <summary>
        /// Returns the same result type as the paged list but takes only an interaction ID and no
        /// paging arguments.
        /// </summary>
        SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryGetThreadsResult InteractionHistoryGetThreadAll(string interactionID);
        
        SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryGetDetailsResult InteractionHistoryGetDetails(string interactionID);
        
        SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryGetPropertiesResult InteractionHistoryGetProperties(string interactionID);

        SolriVan.iService.WebService.Services.BoolWithErrorsResult InteractionHistorySetProperties(string interactionID, SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistorySetProperties properties);

        SolriVan.iService.WebService.Services.InteractionHistory.InteractionGetAttachmentResult InteractionGetAttachment(string interactionID, string fileID);
        
        SolriVan.iService.WebService.Services.InteractionHistory.InteractionGetStatusAuditResult InteractionGetStatusAudit(string interactionID);
        
        SolriVan.iService.WebService.Services.BoolWithErrorsResult InteractionHistoryImport(SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryImportDetails details);
    }
}

#pragma warning restore 1591
