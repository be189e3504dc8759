using System;
using System.Collections;
using System.Collections.Generic;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Objects keyed by their ID, in the order they were added. Each domain class has a nested
	/// List that says which field is the ID (and the name, for sorting).
	/// </summary>
	public abstract class ByIDList<T> : IEnumerable<T>
	{
		private Dictionary<string, T> byID = new Dictionary<string, T>();
		private List<string> ids = new List<string>();

		public abstract string GetID(T obj);

		public virtual string GetName(T obj)
		{
			return GetID(obj);
		}

		public int Count
		{
			get { return byID.Count; }
		}

		/// <summary>The object with this ID; null when absent.</summary>
		public T Get(string id)
		{
			T obj;
			return id != null && byID.TryGetValue(id, out obj) ? obj : default(T);
		}

		public bool Has(string id)
		{
			return id != null && byID.ContainsKey(id);
		}

		public bool Has(T obj)
		{
			return obj != null && Has(GetID(obj));
		}

		public bool HasAll(StringSet ids)
		{
			foreach (string id in ids.Values)
				if (!Has(id))
					return false;
			return true;
		}

		/// <summary>Adds or replaces the object with the same ID.</summary>
		public void Add(T obj)
		{
			string id = GetID(obj);
			if (!byID.ContainsKey(id))
				ids.Add(id);
			byID[id] = obj;
		}

		public void Add(ByIDList<T> other)
		{
			foreach (T obj in other)
				Add(obj);
		}

		public bool Remove(string id)
		{
			if (id == null || !byID.Remove(id))
				return false;
			ids.Remove(id);
			return true;
		}

		public bool Remove(T obj)
		{
			return obj != null && Remove(GetID(obj));
		}

		public List<T> Values
		{
			get { return ids.ConvertAll(id => byID[id]); }
		}

		public T[] Items
		{
			get { return Values.ToArray(); }
		}

		public string[] IDs
		{
			get { return ids.ToArray(); }
		}

		/// <summary>The first object added; default when empty.</summary>
		public T GetAny()
		{
			return ids.Count > 0 ? byID[ids[0]] : default(T);
		}

		public T[] ItemsSortedByName()
		{
			T[] items = Items;
			System.Array.Sort(items, (left, right) => string.Compare(GetName(left), GetName(right), StringComparison.CurrentCultureIgnoreCase));
			return items;
		}

		/// <summary>Numeric IDs in numeric order, others after them in text order.</summary>
		public T[] ItemsSortedByID()
		{
			T[] items = Items;
			System.Array.Sort(items, (left, right) => CompareIDs(GetID(left), GetID(right)));
			return items;
		}

		private static int CompareIDs(string left, string right)
		{
			long l, r;
			bool leftIsNumber = long.TryParse(left, out l), rightIsNumber = long.TryParse(right, out r);
			if (leftIsNumber && rightIsNumber)
				return l.CompareTo(r);
			if (leftIsNumber != rightIsNumber)
				return leftIsNumber ? -1 : 1;
			return string.CompareOrdinal(left, right);
		}

		/// <summary>Adds to result the objects of left whose ID is also in right.</summary>
		public static void Intersect(ByIDList<T> left, ByIDList<T> right, ByIDList<T> result)
		{
			foreach (T obj in left)
				if (right.Has(left.GetID(obj)))
					result.Add(obj);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
