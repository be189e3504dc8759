using System.Collections.Generic;
using static SolriVan.Shared.iService.Objects.Properties;
using System.Xml.Serialization;

namespace SolriVan.iService.WebService.Services.CustomerInfo
{
	///
	/// <summary>
	/// The results from the webservice for a Customer Information Get Details.
	/// </summary>
	///
	public class CustomerInfoGetDetailsResult
	{
		/// <summary>
		/// Each group is emitted as a repeated "group" element with no wrapper element.
		/// </summary>
		[XmlElement(IsNullable = false, ElementName = "group")]
		public List<PropertyGroup> groups = new List<PropertyGroup>();
		/// <summary>
		/// Segment ids serialize as repeated "segmentID" elements.
		/// </summary>
		[XmlElement(IsNullable = false, ElementName = "segmentID")]
		public List<string> segmentIDs = new List<string>();
	}
}
