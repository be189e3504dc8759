using System.Collections.Generic;
using SolriVan.Shared.iService.Objects;
using System.Xml.Serialization;
using static SolriVan.Shared.iService.Objects.Properties;

namespace SolriVan.iService.WebService.Services.CustomerInfo
{
	///
	/// <summary>
	/// Customer Information Set Details Result class.
	/// </summary>
	///
	public class CustomerInfoSetDetailsResult
	{
		/// <summary>
		/// An empty list is serialized when there are no errors.
		/// </summary>
		public List<string> errors = new List<string>();
	}

	///
	/// <summary>
	/// The object parameter for a Customer Information Set Details.
	/// </summary>
	///
	public class CustomerInfoSetDetailsParameter
	{
		/// <summary>
		/// Callers send one "property" element per field update, repeated directly inside the
		/// parameter with no wrapper.
		/// </summary>
		[XmlElement(IsNullable = false, ElementName = "property")]
		public List<SetProperty> properties = new List<SetProperty>();
	}
}
