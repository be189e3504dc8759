/*
 * Lists filter groups for a segment. Both the top-level and the children queries fill this same
 * shape, serialized as repeated group elements.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services.FiltersGroups
{
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using Ref=SolriVan.Shared;



	public class FiltersGroupsGetAllResult
	{

		/// <summary>
		/// Each entry is written as its own group element. An empty list writes none.
		/// </summary>
		[XmlElementAttribute(IsNullable=false, ElementName=@"group")]
		public List<SolriVan.Shared.iService.Objects.Filters.FiltersGroupsList> groups = new List<SolriVan.Shared.iService.Objects.Filters.FiltersGroupsList>();



	}


}
