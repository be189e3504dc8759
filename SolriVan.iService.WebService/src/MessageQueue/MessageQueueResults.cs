using System.Collections.Generic;

using SolriVan.iService.WebService.Services.MessageQueue;
using SolriVan.iService.WebService.Services.MessageQueueSupervise;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.MessageSearch;

namespace SolriVan.iService.WebService.Services.MessageQueue
{
    /// <summary>
    /// Get the number available result
    /// </summary>
    public class MessageQueueNumberAvailableResult
    {
        /// <summary>
        /// Number available
        /// </summary>
        public int numAvailable;
        
        /// <summary>
        /// Number approve
        /// </summary>
        public int numApprove;
    }

    /// <summary>
    /// The interaction list is written as repeated "interaction" elements, and null entries are not
    /// emitted as nil elements.
    /// </summary>
    [CleanThisClass]
    public class MessageQueueListInboxResult
    {
        /// <summary>
        /// Total count
        /// </summary>
        public int totalCount;

        /// <summary>
        /// Interactions
        /// </summary>
        [CleanThisList]
        [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "interaction")]
        public List<InteractionList> interactions = new List<InteractionList>();
    }
   
}
