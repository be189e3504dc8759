/*
 * Declares the agent message queue contract. It covers counting available messages, pulling the
 * next message or the next to approve, and listing the inbox, waiting-reply and approval boxes. It
 * also covers reading one interaction with its agents and stock responses, and answering one or
 * many interactions.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IMessageQueue {
        SolriVan.iService.WebService.Services.MessageQueue.MessageQueueNumberAvailableResult MessageQueueNumberAvailable();
        
        BoolWithErrorsResult MessageQueueGetNext();
        
        BoolWithErrorsResult MessageQueueGetApprove();
        
        /// <summary>
        /// All three box listings return MessageQueueListInboxResult and take only a sort array,
        /// with no paging arguments.
        /// </summary>
        SolriVan.iService.WebService.Services.MessageQueue.MessageQueueListInboxResult MessageQueueListInbox(SolriVan.Shared.iService.Objects.MessageSearch.ThreadSortColumn[] sort);
        
        SolriVan.iService.WebService.Services.MessageQueue.MessageQueueListInboxResult MessageQueueListWaitingReply(SolriVan.Shared.iService.Objects.MessageSearch.ThreadSortColumn[] sort);

        SolriVan.iService.WebService.Services.MessageQueue.MessageQueueListInboxResult MessageQueueListApproveBox(SolriVan.Shared.iService.Objects.MessageSearch.ThreadSortColumn[] sort);
        SolriVan.Shared.iService.Objects.MyQueue.MessageQueueGetDetailsResult MessageQueueGetDetails(string interactionID);
        
        SolriVan.Shared.iService.Objects.Agents.AgentsGetAllResult MessageQueueGetAgents(string interactionID);
        
        SolriVan.Shared.iService.Objects.StockResponses.StockResponsesGetAllResult MessageQueueGetStockResponses(string interactionID);
        
        BoolWithErrorsResult MessageQueueAnswer(string interactionID, SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue.MessageQueueAnswer answer);
        
        /// <summary>
        /// Takes one answer object together with an array of interaction IDs, while
        /// MessageQueueAnswer takes a single ID with the same answer type.
        /// </summary>
        BoolWithErrorsResult MessageQueueAnswerMassUpdate(string[] interactionIDs, SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue.MessageQueueAnswer answer);
    }
}

#pragma warning restore 1591
