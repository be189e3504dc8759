using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.iService.WebService.Services.InteractionHistory
{
	/// <summary>
	/// Serialisable payload of the thread lists; each entry is written as a repeated "thread" element.
	/// </summary>
	public class InteractionHistoryGetThreadsResult
	{
		[XmlElement(IsNullable = false, ElementName = "thread")]
		public List<InteractionHistoryInteraction> threads = new List<InteractionHistoryInteraction>();
		public int totalCount;
	}

	/// <summary>
	/// One interaction of a thread list.
	/// </summary>
	public class InteractionHistoryInteraction
	{
		public string interactionID;
		public DateTime date;
		public string interactionType;
		public string subject;
		public string status;
	}

	/// <summary>
	/// Serialisable payload returned by InteractionHistoryGetDetails and MyAccountHistoryGetDetails.
	/// </summary>
	public class InteractionHistoryGetDetailsResult
	{
		public string interactionID;
		public DateTime date;
		public string interactionType;
		public string subject;
		public string status;
		public string contactID;
		public string body;
		public string bodyHtml;
		public string note;
		[XmlElement(IsNullable = false, ElementName = "propertyGroup")]
		public List<SolriVan.Shared.iService.Objects.Properties.PropertyGroup> propertyGroups = new List<SolriVan.Shared.iService.Objects.Properties.PropertyGroup>();
		[XmlElement(IsNullable = false, ElementName = "attachment")]
		public List<AttachmentList> attachments = new List<AttachmentList>();
		public string segmentID;
		public string segmentName;
		public string topicID;
		public string topicName;
		public string operatorName;
		public string fromAddress;
		public string toAddress;
		public string ccAddress;
		public string bccAddress;
		public bool canCreateNote;
		public bool canCreateTicket;
		public bool canAgentEmail;
		public bool canAnswer;
		public bool canModifyProperties;
	}

	/// <summary>
	/// Serialisable payload returned by InteractionHistoryGetProperties.
	/// </summary>
	public class InteractionHistoryGetPropertiesResult
	{
		[XmlElement(IsNullable = false, ElementName = "propertyGroup")]
		public List<SolriVan.Shared.iService.Objects.Properties.PropertyGroup> propertyGroups = new List<SolriVan.Shared.iService.Objects.Properties.PropertyGroup>();
	}

	/// <summary>
	/// The properties to write with InteractionHistorySetProperties.
	/// </summary>
	public class InteractionHistorySetProperties
	{
		[XmlElement(IsNullable = false, ElementName = "property")]
		public List<SolriVan.Shared.iService.Objects.Properties.SetProperty> properties = new List<SolriVan.Shared.iService.Objects.Properties.SetProperty>();
	}

	/// <summary>
	/// One attachment (or the original message) of an interaction.
	/// </summary>
	public class InteractionGetAttachmentResult
	{
		public string name;
		public string mimeType;
		public byte[] contents;
	}

	/// <summary>
	/// Serialisable payload returned by InteractionGetStatusAudit.
	/// </summary>
	public class InteractionGetStatusAuditResult
	{
		[XmlElement(IsNullable = false, ElementName = "change")]
		public List<StatusAuditRecord> changes = new List<StatusAuditRecord>();
	}

	/// <summary>
	/// An interaction to import into a contact's history.
	/// </summary>
	public class InteractionHistoryImportDetails
	{
		public int magicID;
		public string contactID;
		public string agentID;
		public int emailMagicID;
		public string topicID;
		public DateTime timeStamp;
		public string subject;
		public string body;
	}
}
