/*
 * Carries a flat list of filter entries, each serialized as a repeated filter element directly
 * under the result.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services.Filters
{
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using Ref=SolriVan.Shared;



	public class FiltersGetAllResult
	{

		[XmlElementAttribute(IsNullable=false, ElementName=@"filter")]
		public List<SolriVan.Shared.iService.Objects.Filters.FiltersList> filters = new List<SolriVan.Shared.iService.Objects.Filters.FiltersList>();



	}


}
