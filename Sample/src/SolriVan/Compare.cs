/*
 * Shared string and comparison helpers, defined in two namespaces. SolriVan.String is named
 * String, so it hides System.String by name in SolriVan code. It forwards the common static calls
 * and adds extension methods for null handling, building arrays and filtering characters. BoolQ
 * reads nullable booleans with an explicit rule for the missing value. SolriVan.Compare forwards
 * to Sample.Compare. Sample.Compare defines string equality that ignores case and treats null and
 * "" as equal, and it also does list lookup and removal through IComparable<T>.
 */
using System;
using Sample;

namespace SolriVan {

    public static class String {
        // Pass-throughs to System.String, since this class hides it by name in SolriVan.* code.
        public static string Format(string format, params object[] args) {
            return string.Format(format, args);
        }

        public static int Compare(string strA, string strB) {
            return string.Compare(strA, strB);
        }

        public static int Compare(string strA, string strB, bool ignoreCase) {
            return string.Compare(strA, strB, ignoreCase);
        }

        public static string Concat(params object[] args) {
            return string.Concat(args);
        }

        /// <summary>
        /// Drops every white-space character, so "a b.c d" gives "ab.cd"; null gives "".
        /// </summary>
        public static string WithNoSpaces(string str) {
            var result = new System.Text.StringBuilder();
            foreach(char c in str.NotNull()) {
                if(!char.IsWhiteSpace(c)) {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// A null first is dropped, not stored. For example, null.Strings("a","b") gives {"a","b"}
        /// and "x".Strings("a") gives {"x","a"}. A new array is always returned.
        /// </summary>
        public static string[] Strings(this string first, params string[] rest) {
            if(first == null) {
                var result = new string[rest.Length];
                rest.CopyTo(result, 0);
                return result;
            } else {
                var result = new string[1 + rest.Length];
                result[0] = first;
                rest.CopyTo(result, 1);
                return result;
            }
        }

        public static Sample.StringTable<string>.KeyValue KV(this string key, string value) {
            return new Sample.StringTable<string>.KeyValue(key, value);
        }

        public static string NotNull(this string str) {
            return Pointer.KeepNotNull(str);
        }

        public static string TrimOrNull(this string str) {
            return Pointer.TrimOrNull(str);
        }

        public static T[] NotNull<T>(this T[] arr) {
            return Pointer.KeepNotNull(arr);
        }

        public static bool Has<T>(this T[] arr, Predicate<T> match) {
            return System.Array.Exists(arr, match);
        }

        public static T Find<T>(this T[] arr, Predicate<T> match) {
            return System.Array.Find(arr, match);
        }

        public static T NotNull<T>(this T obj) where T : class, new() {
            return Pointer.KeepNotNull(obj);
        }

        /// <summary>
        /// Returns the text only when obj is a string at run time. Any other object, or null, gives
        /// "".
        /// </summary>
        public static string NotNullString<T>(this T obj) where T : class, new() {
            if(obj is string) {
                return (obj as string).NotNull();
            } else {
                return "";
            }
        }

        public static System.Collections.Generic.List<T> NotNull<T>(this System.Collections.Generic.List<T> list) {
            return Pointer.KeepNotNull(list);
        }


        public delegate string GetMember<T>(T obj);

        /// <summary>
        /// Overwrites each element in place with the converter's result. The list keeps its length
        /// and order.
        /// </summary>
        public static void Replace<T>(this System.Collections.Generic.List<T> list, Converter<T,T> converter) {
            for(int i = 0; i < list.Count; i++) {
                list[i] = converter(list[i]);
            }
        }

        /// <summary>
        /// Projects each element to a string, then sorts the strings with the default
        /// culture-sensitive string comparer.
        /// </summary>
        public static string[] SortedStrings<T>(this System.Collections.Generic.List<T> list, GetMember<T> getMember)
        {
            string[] result = new string[list.Count];
            for(int i = 0; i < list.Count; i++) {
                result[i] = getMember(list[i]);
            }
            System.Array.Sort(result);
            return result;
        }

        public static string NotNull(this string str, string defaul) {
            return Pointer.KeepNotNull(str, defaul);
        }

        /// <summary>
        /// Trims the string, and falls back to defaul wherever Pointer.TrimOrNull returns null.
        /// </summary>
        public static string TrimOrDefault(this string str, string defaul) {
            return Pointer.TrimOrNull(str).NotNull(defaul);
        }

        public static string Clean(this string value) {
            if (value == null) return null;
            var cleaned = new System.Text.StringBuilder();
            foreach (var c in value) {
                switch ((int)c) {
                    case 0x9:
                        cleaned.Append(c);
                        break;
                    case 0xA:
                        cleaned.Append(c);
                        break;
                    case 0xD:
                        cleaned.Append(c);
                        break;
                    default:
                        if ((((int)c >= 0x0020) && ((int)c <= 0xD7FF)) ||
                            (((int)c >= 0xE000) && ((int)c <= 0xFFFD)))
                            cleaned.Append(c);
                        break;
                }
            }
            return cleaned.ToString();
        }
    }

    public static class BoolQ {
        /// <summary>
        /// TrueOrNone and FalseOrNone count a missing value as a match. IsTrue and IsFalse require
        /// the value to be present.
        /// </summary>
        public static bool TrueOrNone(this Boolean? val) {
            return !val.HasValue || val.Value;
        }

        public static bool FalseOrNone(this Boolean? val) {
            return !val.HasValue || !val.Value;
        }

        public static bool IsFalse(this Boolean? val) {
            return val.HasValue && !val.Value;
        }

        public static bool IsTrue(this Boolean? val) {
            return val.HasValue && val.Value;
        }

    }

    public static class Compare {
        public static bool Comp(this string left, string right) {
            return Sample.Compare.String(left, right);
        }
        public static bool StringSensitive(string left, string right) {
            return Sample.Compare.StringSensitive(left, right);
        }
        /// <summary>
        /// Null and "" are equal to each other and sort before any non-empty string. Otherwise the
        /// comparison ignores case. For example, ("", "a") gives -1 and ("B", "b") gives 0.
        /// </summary>
        public static int CompTo(this string left, string right) {
            if(left.Empty()) {
                if(right.Empty()) return 0;
                else return -1;
            } else if(right.Empty()) return 1;
            else return string.Compare(left, right, true);
        }
        /// <summary>
        /// Matches if any candidate is equal under Sample.Compare.String, and an empty candidate
        /// list gives false.
        /// </summary>
        public static bool CompOr(this string left, params string[] rest) {
            foreach(string r in rest) {
                if(Sample.Compare.String(left, r)) {
                    return true;
                }
            }
            return false;
        }

        public static bool Empty(this string left) {
            return (left == null || left.Length < 1);
        }
    }

}

namespace Sample {

    public static class Compare {
        public static bool Comp(this string left, string right) {
            return String(left, right);
        }

        public static bool Empty(this string left) {
            return (left == null || left.Length < 1);
        }

        /// <summary>
        /// Both sides null or empty count as equal, otherwise case is ignored. For example, (null,
        /// "") is true, ("ABC", "abc") is true and ("", "a") is false.
        /// </summary>
        public static bool String(string left, string right) {
            if(left.Empty()) {
                return right.Empty();
            } else if(right.Empty()) {
                return false;
            } else {
                return string.Compare(left, right, true) == 0;
            }
        }

        /// <summary>
        /// Tries right first and then each entry of moreRight, stopping at the first match.
        /// </summary>
        public static bool String(string left, string right, params string[] moreRight) {
            if(String(left, right)) {
                return true;
            }
            foreach(string r in moreRight) {
                if(String(left, r)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike String, null and "" differ here, and so do "A" and "a".
        /// </summary>
        public static bool StringSensitive(string left, string right) {
            if(left == null) {
                return right == null;
            } else if(right == null) {
                return false;
            } else {
                return string.Compare(left, right, false) == 0;
            }
        }

        /// <summary>
        /// Null and empty arrays count as equal. Otherwise the lengths must match and each pair
        /// must compare as 0, and any exception thrown by CompareTo counts as a mismatch.
        /// </summary>
        public static bool _Array<T>(T[] left, T[] right) where T : IComparable<T> {
            if(left == null || left.Length < 1) {
                return right == null || right.Length < 1;
            } else if(right == null || right.Length < 1) {
                return false;
            }
            if(left.Length != right.Length) {
                return false;
            }
            for(int z = 0; z < left.Length; z++) {
                try {
                    if(left[z].CompareTo(right[z]) != 0) {
                        return false;
                    }
                } catch {
                    return false;
                }
            }
            return true;
        }

        public static bool Find<T>(System.Collections.Generic.List<T> array, T item) where T : IComparable<T> {
            foreach(T t in array) {
                if(t.CompareTo(item) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The scan begins at startIndex, and a startIndex at or past Count gives false.
        /// </summary>
        public static bool Find<T>(System.Collections.Generic.List<T> array, T item, int startIndex) where T : IComparable<T> {
            for(int z = startIndex; z < array.Count; z++) {
                if(array[z].CompareTo(item) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the first element that compares as 0 and leaves any later duplicates.
        /// </summary>
        public static void Remove<T>(System.Collections.Generic.List<T> array, T item) where T : IComparable<T> {
            for(int z = 0; z < array.Count; z++) {
                if(array[z].CompareTo(item) == 0) {
                    array.RemoveAt(z);
                    return;
                }
            }
        }

        /// <summary>
        /// The match ignores case but uses string.Compare directly, so unlike Compare.String, null
        /// and "" are not treated as equal here.
        /// </summary>
        public static void Remove(System.Collections.Generic.List<string> array, string item) {
            for(int z = 0; z < array.Count; z++) {
                if(string.Compare(array[z], item, true) == 0) {
                    array.RemoveAt(z);
                    return;
                }
            }
        }
    }

}
