/*
 * A dictionary wrapper for lookups that tolerate missing keys: reading an absent key returns
 * default(V) instead of throwing, and assigning null removes the key. Keys and Items return copied
 * arrays, so the sorting helpers can reorder them without touching the table.
 */
using System;
using System.Collections.Generic;

namespace Sample {
    [Serializable]
    public class Hashtable<K,V> : System.Collections.IEnumerable {
                                
        System.Collections.Generic.Dictionary<K, V> table = new Dictionary<K,V>();
        /// <summary>
        /// Arguments alternate key, value, key, value. An odd count throws IndexOutOfRangeException
        /// on the last key, and a value of the wrong type throws InvalidCastException.
        /// </summary>
        public Hashtable(params object[] initializers) {
            for(int z = 0; z < initializers.Length; z += 2) {
                this[(K)initializers[z]] = (V)initializers[z + 1];
            }
        }

        public Hashtable() { }

        public object SyncRoot { get { return (table as System.Collections.ICollection).SyncRoot; } }
        public V this[K key] {
            get {
                if(table.ContainsKey(key)) {
                    return table[key];
                } else {
                    return default(V);
                }
            }
            set {
                // A null assignment deletes the entry, so the indexer never stores null. Add does
                // not make this check.
                if(value == null) {
                    if(table.ContainsKey(key)) {
                        table.Remove(key);
                    }
                } else {
                    table[key] = value;
                }
            }
        }
        /// <summary>
        /// Replaces an existing entry instead of throwing as Dictionary.Add would.
        /// </summary>
        public void Add(K key, V value) {
            if(table.ContainsKey(key)) {
                table.Remove(key);
            }
            table.Add(key, value);
        }
        public bool ContainsKey(K key) {
            return table.ContainsKey(key);
        }
        public System.Collections.Generic.Dictionary<K,V>.ValueCollection Values { get { return table.Values; } }
        public int Count { get { return table.Count; } }
        public void Clear() { table.Clear(); }
        public void Remove(K key) { table.Remove(key); }
        public System.Collections.Generic.Dictionary<K, V>.Enumerator Items_ { get { return table.GetEnumerator(); } }

        /// <summary>
        /// Returns the first value in the dictionary's enumeration order, or default(V) when the
        /// table is empty.
        /// </summary>
        public V GetAny() {
            var enumerator = table.GetEnumerator();
            if(!enumerator.MoveNext()) {
                return default(V);
            } else {
                return enumerator.Current.Value;
            }
        }

        public V[] Items {
            get {
                var result = new V[table.Count];
                table.Values.CopyTo(result, 0);
                return result;
            }
        }

        public K[] Keys {
            get {
                var result = new K[table.Count];
                table.Keys.CopyTo(result, 0);
                return result;
            }
        }

        /// <summary>
        /// Sorts by the values' own comparison. Array.Sort throws InvalidOperationException if V
        /// has no usable default comparer.
        /// </summary>
        public V[] SortedItems() {
            var result = Items;
            System.Array.Sort(result);
            return result;
        }

        /// <summary>
        /// Orders values by their sorted keys. For example, {b:2, a:1} gives {1,2}.
        /// </summary>
        public V[] ItemsSortedByKey() {
            K[] keys = Keys;
            System.Array.Sort(keys);
            V[] values = new V[keys.Length];
            for(int z = 0; z < keys.Length; z++) {
                values[z] = this[keys[z]];
            }
            return values;
        }

        /// <summary>
        /// The non-generic enumerator yields boxed KeyValuePair&lt;K,V&gt; entries, not bare
        /// values.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator() {
            return table.GetEnumerator();
        }
    }
}
