using System;
using System.Collections.Generic;

namespace Sample {

	///<summary>
	///
	///<para>Hashtable which only stores its keys, i.e. used as a set.</para>
	///
	///<para>You'll have to do the right things for value based equality to work. Normally equality in an object is shared with all references to the object. Implementing Equals as a method even when public doesn't work either because list methods don't directly use that. You have to implement at least IComparable and IEquatable.</para>
	///
	///</summary>
	public class Set<V> {
		///<summary>
		///
		///<para>Remove all items.</para>
		///
		///</summary>
		public void Clear() {
			table.Clear();
		}

		/// <summary>
		/// Each item is stored as both key and value; StringSet instead keys by lowercase and keeps
		/// the original text as the value.
		/// </summary>
		protected Hashtable<V,V> table = new Hashtable<V, V>();
		///<summary>
		///
		///<para>Set starts out empty unless you supply items.</para>
		///
		///</summary>
		public Set() {}
		///<summary>
		///
		///<para>Initialize with an array of items.</para>
		///
		///</summary>
		public Set(V[] items) {
			Add(items);
		}
		///<summary>
		///
		///<para>Number of things in the set.</para>
		///
		///</summary>
		public int Count { get { return table.Count; } }
		///<summary>
		///
		///<para>Add an item to the set.</para>
		///
		///</summary>
		public void Add(V item) {
			// Re-adding an equal item overwrites the stored value with the new instance.
			table[item] = item;
		}
		///<summary>
		///
		///<para>Add an array of items to the set.</para>
		///
		///</summary>
		public void Add(V[] items) {
			foreach (V item in items)
				Add(item);
		}
		///<summary>
		///
		///<para>Remove an item from the set and return it (null if set was empty).</para>
		///
		///</summary>
		public V RemoveAny() {
			// A set holding only null or default values looks empty here and nothing is removed.
			V value = table.GetAny();
			if (value != null)
				foreach (V key in table.Keys)
					if (Equals(table[key], value)) {
						table.Remove(key);
						break;
					}
			return value;
		}
		///<summary>
		///
		///<para>Remove item from the set (nop if item not in set).</para>
		///
		///</summary>
		public void Remove(V item) {
			table.Remove(item);
		}
		///<summary>
		///
		///<para>Return true if item is in the set.</para>
		///
		///</summary>
		public bool Has(V item) {
			return table.ContainsKey(item);
		}
		///<summary>
		///
		///<para>Return an array of the items in the set.</para>
		///
		///</summary>
		public V[] GetArray() {
			V[] array = new V[table.Count];
			// GetArray returns the keys, lowercased in StringSet, whereas Items returns the stored
			// values in their original case.
			table.Keys.CopyTo(array, 0);
			return array;
		}
		///<summary>
		///
		///<para>All values in the set.</para>
		///<para>
		///
		///</para>
		///<para>I don't know how but these values are distinct from the keys.  I'm surprised
		///that using a Dictionary as the implementation of the Hashtable works at all so
		///I must be not understanding something important.</para>
		///
		///</summary>
		public Dictionary<V,V>.ValueCollection Values { get { return table.Values; } }
		///<summary>
		///
		///<para>All values in the set as an array.</para>
		///
		///</summary>
		public V[] Items {
			get {
				V[] arr = new V[Count];
				Values.CopyTo(arr, 0);
				return arr;
			}
		}
		///<summary>
		///
		///<para>Get a sorted array of all items in the set. The items must implement IComparable.</para>
		///
		///</summary>
		public V[] ItemsSorted() {
			V[] values = GetArray();
			System.Array.Sort(values);
			return values;
		}
	}

	///<summary>
	///
	///<para>Set of strings. Lower and upper case versions of the same string are different items.</para>
	///
	///</summary>
	public class StringSet : Set<string> {
		public StringSet() {}
		///<summary>
		///
		///<para>Intialize with items.</para>
		///
		///</summary>
		public StringSet(params string[] items) {
			Add(items);
		}
		///<summary>
		///
		///<para>Add a string to a set.</para>
		///
		///</summary>
		public new void Add(string item) {
			// The last added spelling wins: adding "ABC" after "abc" keeps one item whose value is
			// "ABC".
			string key = item.ToLower();
			table[key] = item;
		}
		///<summary>
		///
		///<para>Add an array of items to the set.</para>
		///
		///</summary>
		public new void Add(string[] items) {
			foreach (string item in items)
				Add(item);
		}
		///<summary>
		///
		///<para>Add a set of items to this set.</para>
		///
		///</summary>
		public void Add(StringSet items) {
			// Values are used instead of keys so that the original casing carries over into this
			// set.
			foreach (string item in items.Values)
				Add(item);
		}
		///<summary>
		///
		///<para>Add an enumeration of items to the set.</para>
		///
		///</summary>
		public void Add(IEnumerable<string> items) {
			foreach (string item in items)
				Add(item);
		}
		///<summary>
		///
		///<para>Remove a string from the set.</para>
		///
		///</summary>
		public new void Remove(string item) {
			// A null item throws here, while Has returns false for null.
			string key = item.ToLower();
			table.Remove(key);
		}
		///<summary>
		///
		///<para>Return true if item is in the set.</para>
		///
		///</summary>
		public new bool Has(string item) {
			if (item == null)
				return false;
			string key = item.ToLower();
			return table.ContainsKey(key);
		}
		///<summary>
		///
		///<para>Return true if there is one or more of the items in the set.</para>
		///
		///</summary>
		public bool HasIntersection(StringSet items) {
			foreach (string item in items.Values)
				if (Has(item))
					return true;
			return false;
		}
		///<summary>
		///
		///<para>Get the canonical form of the string with the given value.</para>
		///
		///<para>
		///Return null if key is null.</para>
		///
		///</summary>
		public string Value(string key) {
			if (key == null)
				return null;
			// Returns the last added spelling, for example Value("LOGIN") gives "Login" after
			// Add("Login").
			return table[key.ToLower()];
		}
		///<summary>
		///
		///<para>Mashes the strings together with separator between each.</para>
		///
		///</summary>
		public string ItemsSortedJoined(string separator) {
			string s = "";
			// ItemsSorted sorts the lowercased keys, so the joined text is lowercase; for example
			// {"B","a"} with ", " gives "a, b".
			foreach (string item in ItemsSorted()) {
				if (s.Length > 0)
					s += separator;
				s += item;
			}
			return s;
		}
	}
}
