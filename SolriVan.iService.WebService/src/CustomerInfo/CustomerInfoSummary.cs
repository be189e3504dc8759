using System.Collections.Generic;
using static SolriVan.Shared.iService.Objects.Properties;
using System.Xml.Serialization;

namespace SolriVan.iService.WebService.Services.CustomerInfo
{
	///
	/// <summary>
	/// A list of CustomerInfoSummaryList.
	/// </summary>
	///
	public class CustomerInfoSummaryList
	{
		public string label;
		public string cssClass;
		/// <summary>
		/// Values appear as repeated "value" elements inside the item.
		/// </summary>
		[XmlElement(IsNullable = false, ElementName = "value")]
		public List<PropertyValue> values = new List<PropertyValue>();
	}

	///
	/// <summary>
	/// The result from the webservice for a Customer Information Summary Get.
	/// </summary>
	///
	public class CustomerInfoSummaryGetResult
	{ 
		public string contactName;
		/// <summary>
		/// Groups are repeated "group" elements directly under the result.
		/// </summary>
		[XmlElement(IsNullable = false, ElementName = "group")]
		public List<CustomerInfoSummaryGroup> groups = new List<CustomerInfoSummaryGroup>();
	}

	///
	/// <summary>
	/// A list of Customer Info items.
	/// </summary>
	///
	public class CustomerInfoSummaryAdminItemsList
	{
		public string itemID;
		public bool isActive;
		public string name;
		public string group;
		public string label;
		public int order;
	}

	///
	/// <summary>
	/// A list of Customer Info groups.
	/// </summary>
	///
	public class CustomerInfoSummaryAdminGroupsList
	{
		public string name;
		public string label;
		public string htmlBefore;
		public string htmlAfter;
	}

	///
	/// <summary>
	/// The results from an admin screen list call.
	/// </summary>
	///
	public class CustomerInfoSummaryAdminGetResult
	{
		/// <summary>
		/// Items and groups share the parent element as flat repeated "item" and "group" elements;
		/// both lists start empty, so an empty admin list serializes with neither.
		/// </summary>
		[XmlElement(IsNullable = false, ElementName = "item")]
		public List<CustomerInfoSummaryAdminItemsList> items = new List<CustomerInfoSummaryAdminItemsList>();
		[XmlElement(IsNullable = false, ElementName = "group")]
		public List<CustomerInfoSummaryAdminGroupsList> groups = new List<CustomerInfoSummaryAdminGroupsList>();
	}
}
