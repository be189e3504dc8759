/*
 * Defines the data shapes for reading and writing find-answers entries as XML via XmlSerializer. A
 * details result carries grouped properties and attachment records, and the set-details type can
 * be built from one. That conversion copies the editable fields, keeps only attachment IDs and
 * flattens property groups into one list of property values.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.Properties;

namespace SolriVan.iService.WebService.Services.FindAnswers
	{
	[CleanThisClass]
	public class FindAnswersGetDetailsResult
		{
		public string interactionID;
		public System.DateTime timeStamp;
		[CleanThisString]
		public string subject;
		[CleanThisString]
		public string questionHtml;
		[CleanThisString]
		public string answerHtml;
		public bool isPublic;
		public string segmentID;
		[CleanThisString]
		public string segmentName;
		public string topicID;
		[CleanThisString]
		public string topicName;
		public int viewCount;
		public float ratingAverage;
		public int feedbackCaller;
		public int feedbackIPAddress;
		public bool isSubscribed;
		[CleanThisString]
		public string creatorName;

		/// <summary>
		/// XmlElement on a list makes XmlSerializer write each item as a repeated "propertyGroup"
		/// element directly under the parent, with no wrapping element.
		/// </summary>
		[XmlElement(IsNullable = false, ElementName = "propertyGroup")]
		public List<PropertyGroup> propertyGroups = new List<PropertyGroup>();

		[XmlElement(IsNullable = false, ElementName = "attachment")]
		public List<AttachmentList> attachments = new List<AttachmentList>();
		}

	[CleanThisClass]
	public class FindAnswersSetDetails
		{
		public string topicID;
		[CleanThisString]
		public string subject;
		[CleanThisString]
		public string questionText;
		[CleanThisString]
		public string answerText;
		public bool isPublic;
		public int magic;
		public List<string> attachments = new List<string>();

		[XmlElement(IsNullable = false, ElementName = "upload")]
		public List<AttachmentUpload> uploads = new List<AttachmentUpload>();

		[XmlElement(IsNullable = false, ElementName = "property")]
		public List<SetProperty> properties = new List<SetProperty>();

		/// <summary>
		/// Parameterless constructor kept so XmlSerializer can create the type.
		/// </summary>
		public FindAnswersSetDetails()
			{
			}

		/// <summary>
		/// Copies only topic, subject, question, answer and visibility. Timestamps, counts, names
		/// and creator are not carried over, magic stays 0 and uploads stay empty.
		/// </summary>
		public FindAnswersSetDetails(FindAnswersGetDetailsResult details)
			{
			this.topicID = details.topicID;
			this.subject = details.subject;
			this.questionText = details.questionHtml;
			this.answerText = details.answerHtml;
			this.isPublic = details.isPublic;

			// Only the attachment IDs are kept, not the full attachment records.
			foreach (AttachmentList a in details.attachments)
				this.attachments.Add(a.attachmentID);

			// Group boundaries are dropped: two groups holding 2 and 3 properties yield 5
			// SetProperty entries, in group order.
			foreach (PropertyGroup g in details.propertyGroups)
				foreach (Property p in g.properties)
					{
					SetProperty setProperty = new SetProperty { propertyID = p.propertyID };
					setProperty.values.AddRange(p.values);
					this.properties.Add(setProperty);
					}
			}
		}

	public class FindAnswersTopicProperties
		{
		/// <summary>
		/// Items serialize as repeated "property" elements even though each item is a
		/// PropertyGroup.
		/// </summary>
		[XmlElement(IsNullable = false, ElementName = "property")]
		public List<PropertyGroup> properties = new List<PropertyGroup>();
		}
	}
