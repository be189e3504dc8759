using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;

namespace Sample {

	///<summary>
	///
	///<para>A string (which is always handled as lowercase) to object table.</para>
	///
	///<para>Useful when you need a table of existing things keyed by their name.  Nulls
	///are not stored and are used to represent non-existance.</para>
	///
	///</summary>
	[Serializable]
	public class StringTable<V> {
		/// <summary>
		/// Keys are stored already lowercased; every accessor lowercases before lookup, so "Login"
		/// and "login" share one entry.
		/// </summary>
		private Dictionary<string, V> table = new Dictionary<string, V>();
		public StringTable(params KeyValue[] items) {
			if (items == null || items.Length < 1)
				return;
			foreach (KeyValue kv in items) {
				if (!Compare.Empty(kv.key) && kv.value != null)
					this[kv.key] = kv.value;
			}
		}
		/// <summary>
		/// The dictionary is used as is, not copied, and its keys are not lowercased; an entry with
		/// an uppercase key can then never be found through the indexer.
		/// </summary>
		public StringTable(Dictionary<string,V> data) {
			table = data;
		}

		public KeyValue[] KeyValues() {
			List<KeyValue> list = new List<KeyValue>();
			foreach (string key in table.Keys)
				list.Add(new KeyValue(key, table[key]));
			return list.ToArray();
		}
		/// <summary>
		/// A null stored value cannot reach here because the setter never stores null, but ToString
		/// on a value type still gives its text form.
		/// </summary>
		public SampleProxy.iService.KeyValueOfString[] ToProxy() {
			List<SampleProxy.iService.KeyValueOfString> list = new List<SampleProxy.iService.KeyValueOfString>();
			foreach (string key in table.Keys) {
				SampleProxy.iService.KeyValueOfString kv = new SampleProxy.iService.KeyValueOfString();
				kv.key = key;
				kv.Value = table[key].ToString();
				list.Add(kv);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Arguments alternate key, value, so ("a", x, "b", y) gives two entries. An odd count
		/// throws IndexOutOfRange on the last key, and a wrong type throws InvalidCastException.
		/// </summary>
		public StringTable(params object[] initializers) {
			for (int i = 0; i < initializers.Length; i+=2)
				this[(string)initializers[i]] = (V) initializers[i+1];
		}

		public StringTable() {}

		///<summary>
		///
		///<para>The number of elements in the table.</para>
		///
		///</summary>
		public int Count { get { return table.Count; } }

		///<summary>
		///
		///<para>All the values in the table.</para>
		///
		///</summary>
		public Dictionary<string, V>.ValueCollection Values { get { return table.Values; } }

		///<summary>
		///
		///<para>All the keys in the table.</para>
		///
		///</summary>
		public Dictionary<string, V>.KeyCollection Keys { get { return table.Keys; } }

		///<summary>
		///
		///<para>All the keys in the table as a string array.</para>
		///
		///</summary>
		public string[] KeysSorted() {
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>(Keys);
			list.Sort();
			return list.ToArray();
		}

		///<summary>
		///
		///<para>Removes all elements from the table.</para>
		///
		///</summary>
		public void Clear() {
			table.Clear();
		}

		///<summary>
		///
		///<para>Remove key from a table (no effect if key is not in the table.</para>
		///
		///</summary>
		public void Remove(string key) {
			key = key.ToLower();
			if (table.ContainsKey(key))
				table.Remove(key);
		}

		///<summary>
		///
		///<para>This may be necessary if you share these with multiple threads.</para>
		///
		///</summary>
		public object SyncRoot { get { return ((ICollection)table).SyncRoot; } }

		///<summary>
		///
		///<para>Return true if the table contains something for key.</para>
		///
		///</summary>
		public bool ContainsKey(string key) {
			if (key == null)
				return false;
			key = key.ToLower();
			return table.ContainsKey(key);
		}

		///<summary>
		///
		///<para>Return true if the table contains something for all of the keys listed.</para>
		///
		///</summary>
		public bool ContainsKeys(params string[] keys) {
			foreach (string key in keys) {
				if (key == null)
					return false;
				if (!table.ContainsKey(key.ToLower()))
					return false;
			}
			return true;
		}

		///<summary>
		///
		///<para>Associate value with key. If null is used as the value then key is removed from the table.</para>
		///
		///</summary>
		public void Add(string key, V value) {
			this[key] = value;
		}

		///<summary>
		///
		///<para>Copy all of the other data into this table.</para>
		///
		///</summary>
		public void Add(StringTable<V> other) {
			foreach (string key in other.Keys)
				this[key] = other[key];
		}

		///<summary>
		///
		///<para>Get (or set) the value for key (null for an invalid key).</para>
		///
		///</summary>
		public V this[string key] {
			// A missing key and a null key both give default(V); for a value-type V such as an
			// enum this is indistinguishable from a stored default.
			get {
				if (key == null)
					return default(V);
				key = key.ToLower();
				if (table.ContainsKey(key))
					return table[key];
				else
					return default(V);
			}
			set {
				// A null key throws here, unlike the getter, which tolerates null.
				key = key.ToLower();
				// Storing null removes the key, so Count never includes null values.
				if (value == null) {
					if (table.ContainsKey(key))
						table.Remove(key);
				} else
					table[key] = value;
			}
		}

		///<summary>
		///
		///<para>b = S[[key1, key2, key3]] returns all of the values for a given set of keys in the form of an array.</para>
		///
		///</summary>
		public V[] this [string[] keys] {
			get {
				List<V> list = new List<V>();
				foreach (string key0 in keys) {
					// A null entry in keys throws here rather than yielding default(V).
					string key = key0.ToLower();
					if (table.ContainsKey(key))
						list.Add(table[key]);
					else
						list.Add(default(V));
				}
				return list.ToArray();
			}
		}

		///<summary>
		///
		///<para>All values as an array.</para>
		///
		///</summary>
		public V[] Items {
			get {
				V[] values = new V[table.Count];
				table.Values.CopyTo(values,0);
				return values;
			}
		}

		///<summary>
		///
		///<para>Any value at all.</para>
		///
		///</summary>
		public V GetAny() {
			// Which value comes back depends on dictionary order, which is not defined.
			Dictionary<string,V>.Enumerator e = table.GetEnumerator();
			if (!e.MoveNext())
				return default(V);
			return e.Current.Value;
		}

		public Dictionary<string, V>.Enumerator GetEnumerator() {
			return table.GetEnumerator();
		}

		///<summary>
		///
		///<para>Here you have to arrange for the data objects long the line of the Array.Sort() function (implement CompareTo, include System.IComparable in the type list, etc.).</para>
		///
		///</summary>
		public V[] ItemsSorted() {
			V[] values = Items;
			System.Array.Sort(values);
			return values;
		}

		///<summary>
		///
		///<para>Here the order is based on the keys instead.</para>
		///
		///</summary>
		public V[] ItemsSortedByKey() {
			// KeyValue.CompareTo orders by the lowercased key with culture-sensitive string
			// comparison.
			KeyValue[] arr = KeyValues(); // arrays are fixed size objects so we need a new one to be able to sort the table
			System.Array.Sort(arr);
			V[] values = new V[arr.Length];
			for (int i = 0, cnt = arr.Length; i < cnt; i++)
				values[i] = arr[i].value;
			return values;
		}

		public delegate bool ItemMatches(string key, V item, V wanted);

		///<summary>
		///
		///<para>Return all of the keys used with wanted.</para>
		///
		///<para>Fails for value objects which aren't references (strings).</para>
		///
		///</summary>
		public string[] KeysOfItem(V wanted, ItemMatches matches) {
			List<string> list = new List<string>();
			// Keys are returned lowercased, not in the case first supplied.
			foreach (string key in this.Keys)
				if (matches == null || matches(key, this[key], wanted))
					list.Add(key);
			return list.ToArray();
		}

		private static bool StringMatches(string key, V item, V wanted) {
			// Value-type items never match because "item is string" is false, so KeysOfItem(item)
			// then returns an empty array.
			return item is string && Compare.Comp(item as string, wanted as string);
		}

		public string[] KeysOfItem(V item) {
			return KeysOfItem(item, StringMatches);
		}

		///<summary>
		///
		///<para>For StringTable Copy.</para>
		///
		///</summary>
		[Serializable]
		public class KeyValue : IComparable<KeyValue> {
			[XmlAttribute("key")]
			public string key;
			[XmlText]
			public V value;
			///<summary>
			///
			///<para>Just set both fields here.</para>
			///
			///</summary>
			public KeyValue(string key, V value) { this.key = key; this.value = value; }
			///<summary>
			///
			///<para>No data initialization.</para>
			///
			///</summary>
			public KeyValue() {}

			/// <summary>
			/// Throws if either key is null; keys built through KeyValues() come from the table and
			/// are never null.
			/// </summary>
			public int CompareTo(KeyValue obj) { return key.CompareTo(obj.key); }
		}

	}

	///<summary>
	///
	///<para>Using a Sample.Hashtable<K,List<V>> for the table and type checking maintenance is just too wordy.</para>
	///
	///</summary>
	[Serializable]
	public class MultiList<K,V> where K : class where V : class {
		private Dictionary<K,List<V>> dict = new Dictionary<K, List<V>>();
		/// <summary>
		/// A key may map to a null list, so a null list found here is replaced as if the key were
		/// absent.
		/// </summary>
		public void Add(K key, V value) {
			List<V> list = null;
			if (dict.ContainsKey(key))
				list = dict[key];
			if (list == null) {
				list = new List<V>();
				dict[key] = list;
			}
			list.Add(value);
		}
		///<summary>
		///
		///<para>Get must use KeepNotNull because if a null is stored the most natural type of the return is the stored V, not List<V>.</para>
		///
		///</summary>
		public List<V> Get(K key) {
			if (!dict.ContainsKey(key))
				return new List<V>();
			return Pointer.KeepNotNull(dict[key]);
		}
		public List<V> this[K key] {
			get {
				if (!dict.ContainsKey(key))
					return new List<V>();
				return Pointer.KeepNotNull(dict[key]);
			}
		}
		public Dictionary<K, List<V>>.ValueCollection Values { get { return dict.Values; } }
		public K[] Keys {
			get {
				K[] keys = new K[dict.Count];
				dict.Keys.CopyTo(keys, 0);
				return keys;
			}
		}
		public List<V>[] SortedLists() {
			K[] keys = new K[dict.Count];
			dict.Keys.CopyTo(keys, 0);
			List<V>[] lists = new List<V>[dict.Count];
			dict.Values.CopyTo(lists, 0);
			// Reorders lists in step with their keys, so list i belongs to the ith smallest key. K
			// must be comparable or Array.Sort throws.
			System.Array.Sort(keys, lists);
			return lists;
		}
	}
}
