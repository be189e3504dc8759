/*
 * Holds, by kind, the topics, mailboxes, filter groups, filters and alerts to return together in
 * one response. Each kind is a separate list that the XML serializer writes out element by
 * element.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services.Filters
{
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using Ref=SolriVan.Shared;



	public class FiltersDeleteEffectResult
	{

		/// <summary>
		/// With XmlElement on a list, each item is written as its own sibling topic element with no
		/// wrapping array element. An empty list produces no elements at all.
		/// </summary>
		[XmlElementAttribute(IsNullable=false, ElementName=@"topic")]
		public List<SolriVan.Shared.iService.Objects.Topics.TopicsList> topics = new List<SolriVan.Shared.iService.Objects.Topics.TopicsList>();

		[XmlElementAttribute(IsNullable=false, ElementName=@"mailbox")]
		public List<SolriVan.Shared.iService.Objects.Mailboxes.MailboxesList> mailboxes = new List<SolriVan.Shared.iService.Objects.Mailboxes.MailboxesList>();

		[XmlElementAttribute(IsNullable=false, ElementName=@"filterGroup")]
		public List<SolriVan.Shared.iService.Objects.Filters.FiltersGroupsList> filterGroups = new List<SolriVan.Shared.iService.Objects.Filters.FiltersGroupsList>();

		/// <summary>
		/// Like the other lists, this starts empty rather than null, so callers can append to it
		/// without creating it first.
		/// </summary>
		[XmlElementAttribute(IsNullable=false, ElementName=@"filter")]
		public List<SolriVan.Shared.iService.Objects.Filters.FiltersList> filters = new List<SolriVan.Shared.iService.Objects.Filters.FiltersList>();

		[XmlElementAttribute(IsNullable=false, ElementName=@"alert")]
		public List<SolriVan.Shared.iService.Objects.Alerts.AlertsList> alerts = new List<SolriVan.Shared.iService.Objects.Alerts.AlertsList>();



	}


}
