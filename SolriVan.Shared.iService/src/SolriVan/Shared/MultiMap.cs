using System.Collections.Generic;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared
{
	//
	// Values grouped in one list per key.
	//
	public class MultiMap<K, V, L> where L : ByIDList<V>, new()
	{
		private SortedDictionary<K, L> lists = new SortedDictionary<K, L>();

		public void Add(K key, V value)
		{
			L list;
			if (!lists.TryGetValue(key, out list))
				lists[key] = list = new L();
			list.Add(value);
		}

		//
		// The lists in key order.
		//
		public L[] SortedLists()
		{
			L[] result = new L[lists.Count];
			lists.Values.CopyTo(result, 0);
			return result;
		}
	}
}
