using System.Collections.Generic;
using System.Xml.Serialization;
using static SolriVan.Shared.iService.Objects.MessageSearch;

namespace SolriVan.iService.WebService.Services.MessageQueueSupervise
{
	/// <summary>
	/// Serialisable payload returned by MessageQueueSuperviseGetTopics; each entry is written as a
	/// repeated "topics" element.
	/// </summary>
	public class MessageQueueSuperviseGetTopicsResult
	{
		[XmlElement(IsNullable = false, ElementName = "topics")]
		public List<MessageQueueSuperviseTopicList> topics = new List<MessageQueueSuperviseTopicList>();
	}

	/// <summary>
	/// One topic with the count of its open interactions.
	/// </summary>
	public class MessageQueueSuperviseTopicList
	{
		public string topicID;
		public string name;
		public string parentID;
		public string segmentID;
		public string visibility;
		public int messageCount;
	}

	/// <summary>
	/// One page of the interactions of a topic, with the total count.
	/// </summary>
	public class MessageQueueSuperviseListResult
	{
		public List<MessageSearchResultList> interactions = new List<MessageSearchResultList>();
		public int totalCount;
	}
}
