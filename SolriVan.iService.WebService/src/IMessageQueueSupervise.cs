/*
 * Declares supervision calls: listing topics, listing a topic's messages with paging, sort and
 * cache flag, and listing a topic's agents; both the topic and message lists take a recursive
 * flag.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IMessageQueueSupervise {
        SolriVan.iService.WebService.Services.MessageQueueSupervise.MessageQueueSuperviseGetTopicsResult MessageQueueSuperviseGetTopics(bool recursive);
        
        SolriVan.iService.WebService.Services.MessageQueueSupervise.MessageQueueSuperviseListResult MessageQueueSuperviseList(string topicID, bool recursive, int numResultsPerPage, int pageNumber, SolriVan.Shared.iService.Objects.MessageSearch.ThreadSortColumn[] sort, bool useCached);
        
        SolriVan.Shared.iService.Objects.Agents.AgentsGetAllResult MessageQueueSuperviseGetAgents(string topicID);
    }
}

#pragma warning restore 1591
