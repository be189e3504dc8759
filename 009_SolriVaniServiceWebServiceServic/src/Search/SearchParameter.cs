using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using static SolriVan.Shared.iService.Objects.Search;

namespace SolriVan.iService.WebService.Services.Search
{
	/// <summary>
	/// The simple search parameter: one list of fields joined by AND or OR, and an optional time range.
	/// </summary>
	public class SearchParameter
	{
		public List<SearchParameterField> fields = new List<SearchParameterField>();
		public bool isAndNotOr;
		[XmlElement(IsNullable = true)]
		public DateTime? timeStart;
		[XmlElement(IsNullable = true)]
		public DateTime? timeEnd;
	}
}
