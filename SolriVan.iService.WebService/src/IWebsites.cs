/*
 * Declares one call, listing all topics with the result type TopicsGetAll returns.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {

    public interface IWebsites {
        
        SolriVan.Shared.iService.Objects.Topics.TopicsGetAllResult WebsitesGetAllTopics();
    }
}

#pragma warning restore 1591
