using System.Collections.Generic;

namespace SolriVan.Shared
{
	//
	// Multi-column sort orders for list pages: each column has a forward and a reverse sort value;
	// the first entry of the order is the primary sort.
	//
	public static class ColumnSort
	{
		//
		// Order after a click on a column: the column becomes the primary sort, reversed when it
		// already was the primary sort; the other columns keep their order behind it.
		//
		public static T[] ModifySort<T>(T[] sortOrder, T sort, T reverse)
		{
			EqualityComparer<T> same = EqualityComparer<T>.Default;
			List<T> order = new List<T>();
			bool wasPrimary = sortOrder != null && sortOrder.Length > 0 && same.Equals(sortOrder[0], sort);
			order.Add(wasPrimary ? reverse : sort);
			if (sortOrder != null)
				foreach (T column in sortOrder)
					if (!same.Equals(column, sort) && !same.Equals(column, reverse))
						order.Add(column);
			return order.ToArray();
		}

		//
		// Labels showing each sort value's place in the order, "(1)" for the primary sort; sort
		// values not in the order get "".
		//
		public static void MakeLabels<T>(T[] sortOrder, Sample.Hashtable<T, string> labels)
		{
			foreach (T column in labels.Keys)
				labels[column] = "";
			for (int i = 0; i < sortOrder.Length; i++)
				labels[sortOrder[i]] = string.Format("({0})", i + 1);
		}
	}
}
