/*
 * Keeps a binary min-heap in a list: index i has its parent at (i-1)/2 and its children at 2i+1
 * and 2i+2. No child compares smaller than its parent. Add sifts up, and Remove sifts down.
 */
using System;
using System.Collections.Generic;

namespace SolriVan.Shared
{
	//
	// Priority queue: Remove returns the smallest item by CompareTo, null when empty.
	//
	public class Heap<T> where T : class, IComparable<T>
	{
		private List<T> items = new List<T>();

		public int Count
		{
			get { return items.Count; }
		}

		public void Add(T item)
		{
			items.Add(item);
			for (int i = items.Count - 1; i > 0; )
			{
				int parent = (i - 1) / 2;
				// The loop also stops on an equal item, so a new item never rises above an equal
				// parent.
				if (items[i].CompareTo(items[parent]) >= 0)
					break;
				Swap(i, parent);
				i = parent;
			}
		}

		public T Remove()
		{
			if (items.Count == 0)
				return null;
			T top = items[0];
			// With one item, that item is copied onto itself and then removed, so the list is left
			// empty and the loop ends at once.
			items[0] = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
			for (int i = 0; ; )
			{
				int smallest = i, left = 2 * i + 1, right = left + 1;
				if (left < items.Count && items[left].CompareTo(items[smallest]) < 0)
					smallest = left;
				if (right < items.Count && items[right].CompareTo(items[smallest]) < 0)
					smallest = right;
				if (smallest == i)
					break;
				Swap(i, smallest);
				i = smallest;
			}
			return top;
		}

		private void Swap(int a, int b)
		{
			T item = items[a];
			items[a] = items[b];
			items[b] = item;
		}
	}
}
