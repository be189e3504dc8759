using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolriVan.iService.WebService.Services.MassMailing
{
	/// <summary>
	/// Serialisable payload returned by MassMailingMessageGetAll; each entry is written as a
	/// repeated "message" element.
	/// </summary>
	public class MassMailingMessageGetAllResult
	{
		[XmlElement(IsNullable = false, ElementName = "message")]
		public List<MassMailingMessageList> messages = new List<MassMailingMessageList>();
	}
}
