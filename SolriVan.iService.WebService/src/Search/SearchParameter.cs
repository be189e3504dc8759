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

		/// <summary>
		/// With isAndNotOr each field gets its own group (AND); otherwise all fields share one
		/// group (OR). No fields give no groups.
		/// </summary>
		public SearchAdvancedParameter ToAdvanced()
		{
			SearchAdvancedParameter advanced = new SearchAdvancedParameter();
			SearchGroup group = null;
			foreach (SearchParameterField field in Sample.Pointer.KeepNotNull(fields))
			{
				if (group == null || isAndNotOr)
				{
					group = new SearchGroup();
					advanced.groups.Add(group);
				}
				group.fields.Add(field);
			}
			advanced.timeStart = timeStart;
			advanced.timeEnd = timeEnd;
			return advanced;
		}
	}
}
