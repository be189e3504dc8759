/*
 * Helpers that copy, trim and join arrays and lists, pick a first element with fallbacks, and walk
 * a tree depth-first into a flat list. The tree walk is the only part with state: Tree forwards to
 * TreeSorted, which keeps its own stack of nodes still to visit and calls the caller's
 * GetChildren, Comparison and Filter callbacks on each node it pops. If a callback returns false,
 * the walk stops at once and returns false, and whatever was already added to the result list
 * stays there.
 */
using System;
using System.Collections.Generic;
using Sample;

namespace Sample {
    public static class Array {
        public static List<T> Make<T>(params T[] items) {
            var result = new List<T>();
            result.AddRange(items);
            return result;
        }

        public static List<T> Add<T>(T[] items, params T[] toAdd) {
            var result = new List<T>();
            // Only items goes through Pointer.KeepNotNull. toAdd is appended exactly as passed.
            result.AddRange(Pointer.KeepNotNull(items));
            result.AddRange(toAdd);
            return result;
        }

        /// <summary>
        /// Copies every element from index num onward. For example, {a,b,c} with num 1 gives {b,c},
        /// and a num of Length or more gives an empty array.
        /// </summary>
        public static T[] RemoveFirst<T>(T[] items, int num) {
            var result = new List<T>();
            for(int z = num; z < items.Length; z++) {
                result.Add(items[z]);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Copies at most num leading elements. For example, {a,b,c} with num 5 gives all three,
        /// and a num of 0 or less gives an empty array.
        /// </summary>
        public static T[] JustFirst<T>(T[] items, int num) {
            var result = new List<T>();
            for(int z = 0; z < items.Length && z < num; z++) {
                result.Add(items[z]);
            }
            return result.ToArray();
        }

        public static List<T> Make<T>(ICollection<T> collection) {
            var result = new List<T>();
            result.AddRange(collection);
            return result;
        }

        /// <summary>
        /// Reads from the enumerator's current position to its end and casts each element to T, so
        /// an element of another type throws InvalidCastException.
        /// </summary>
        public static List<T> Make<T>(System.Collections.IEnumerator collection) {
            var result = new List<T>();
            while(collection.MoveNext()) {
                result.Add((T)collection.Current);
            }
            return result;
        }

        /// <summary>
        /// Returning false aborts the whole walk. Otherwise the node's children are returned
        /// through the ref array, which must be non-null because its Length is read.
        /// </summary>
        public delegate bool GetChildren<T>(T x, ref T[] children);
        /// <summary>
        /// Returning false aborts the walk. Setting include to false skips only this node, and
        /// since its children are never requested, its whole subtree is skipped too.
        /// </summary>
        public delegate bool Filter<T>(T obj, ref bool include);

        public static bool Tree<T>(T root, ref List<T> items, GetChildren<T> getChildren, Filter<T> filter) {
            return TreeSorted(root, ref items, getChildren, null, filter);
        }

        public static bool TreeSorted<T>(T root, ref List<T> result, GetChildren<T> getChildren, Comparison<T> compare, Filter<T> filter) {
            result = Pointer.KeepNotNull(result);
            var to_process = new List<T>();
            to_process.Add(root);
            while(to_process.Count > 0) {
                // Nodes are taken from the end of the list, so to_process works as a stack and the
                // walk is depth-first.
                T top = to_process[to_process.Count - 1];
                to_process.RemoveAt(to_process.Count - 1);
                var include = true;
                if(filter != null && !filter(top, ref include)) {
                    return false;
                }
                if(include) {
                    result.Add(top);
                    T[] children = null;
                    if(!getChildren(top, ref children)) {
                        return false;
                    }
                    // Tree passes a null compare, so in that case the children keep the order
                    // GetChildren gave.
                    if(compare != null) {
                        System.Array.Sort(children, compare);
                    }
                    // Children are pushed last-first so that children[0] is popped next. For
                    // example, children {A,B,C} are pushed C,B,A, giving the pre-order root, A
                    // with its subtree, then B, then C.
                    for(int z = children.Length - 1; z >= 0; z--) {
                        to_process.Add(children[z]);
                    }
                }
            }
            return true;
        }

        public static T GetFirst<T>(T[] array) {
            if(array == null || array.Length < 1) {
                return default(T);
            } else {
                return array[0];
            }
        }

        /// <summary>
        /// A null first element also yields "" here. The generic overload would return that null as
        /// it is.
        /// </summary>
        public static string GetFirst(string[] array) {
            if(array == null || array.Length < 1 || array[0] == null) {
                return "";
            } else {
                return array[0];
            }
        }

        public static string GetFirst(string[] array, string defValue) {
            if(array == null || array.Length < 1 || array[0] == null) {
                return defValue;
            } else {
                return array[0];
            }
        }

        /// <summary>
        /// Arrays of length 0 or 1 give an empty array, while a null array throws on the Length
        /// read.
        /// </summary>
        public static T[] WithoutFirst<T>(T[] array) {
            if(array.Length < 2) return new T[] { }; 
            T[] result = new T[array.Length - 1];
            for(int z = 1; z < array.Length; z++) {
                result[z - 1] = array[z];
            }
            return result;
        }

        /// <summary>
        /// The match ignores case. If the value is already present, the same array instance is
        /// returned; otherwise a new array one element longer ends with the value.
        /// </summary>
        public static string[] AddIfNotPresent(string[] array, string value) {
            foreach(string a in array) {
                if(String.Compare(value, a, true) == 0) {
                    return array;
                }
            }
            string[] result;
            result = new string[array.Length + 1];
            array.CopyTo(result, 0);
            result[array.Length] = value;
            return result;
        }

        public static void AddIf<T>(List<T> list, T item, bool condition) {
            if(condition) {
                list.Add(item);
            }
        }

        /// <summary>
        /// Both sides are trimmed and compared case-insensitively, so " Foo " matches "foo".
        /// </summary>
        public static bool FindStringTrim(string value, List<string> array) {
            value = value.Trim();
            foreach(string t in array) {
                if(String.Compare(value, t.Trim(), true) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For example, {1,2,3} gives "{1,2,3}" and an empty array gives "{}". A null element adds
        /// nothing between its commas.
        /// </summary>
        public static string ToString<T>(T[] items) {
            string result = "{";
            if(items.Length > 0) {
                result += items[0];
                for(int z = 1; z < items.Length; z++) {
                    result += ",";
                    result += items[z];
                }
            }
            result += "}";
            return result;
        }
    }
}
