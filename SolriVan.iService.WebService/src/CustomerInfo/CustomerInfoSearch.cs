/*
 * Holds a customer search response for XML serialization: the counts, one row per result with
 * contact and company fields, and any error messages.
 */
using System.Collections.Generic;
using static SolriVan.Shared.iService.Objects.Properties;
using System.Xml.Serialization;

namespace SolriVan.iService.WebService.Services.CustomerInfo
{
	///
	/// <summary>
	/// A list of CustomerInfoSearchResultList.
	/// </summary>
	///
	public class CustomerInfoSearchResultList
	{
		public string contactID;
		[CleanThisString]
		public string name;
		public string companyID;
		[CleanThisString]
		public string companyName;
		[CleanThisString]
		public string address;
		[CleanThisString]
		public string phoneNumber;
		[CleanThisString]
		public string email;
	}

	///
	/// <summary>
	/// The results from the webservice for a Customer Information Search.
	/// </summary>
	///
	public class CustomerInfoSearchResult
	{
		public int resultCount;
		public int maxResultCount;
		/// <summary>
		/// Putting XmlElement on the list writes each row as a sibling "result" element, with no
		/// element wrapping them.
		/// </summary>
		[XmlElement(IsNullable = false, ElementName = "result")]
		public List<CustomerInfoSearchResultList> results = new List<CustomerInfoSearchResultList>();
		/// <summary>
		/// This list has no XmlElement, so XmlSerializer nests its strings inside a single "errors"
		/// element.
		/// </summary>
		public List<string> errors = new List<string>();
	}
}
