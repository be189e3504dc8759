/*
 * Describes one filter group: its name, description, run-all-children flag and child filter IDs.
 * Group modification also reads this shape as its input.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services.FiltersGroups
{
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using Ref=SolriVan.Shared;



	public class FiltersGroupsGetByIDResult
	{

		public string name;

		public string description;

		public bool runAllChildren;

		/// <summary>
		/// Child IDs are written as repeated filterID elements, in the order they were added.
		/// </summary>
		[XmlElementAttribute(IsNullable=false, ElementName=@"filterID")]
		public List<string> filterIDs = new List<string>();



	}


}
