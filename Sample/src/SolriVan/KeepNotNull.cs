using Sample;

namespace SolriVan {

    /// <summary>
    /// Extension forms of Sample.Pointer.KeepNotNull: x.KeepNotNull() gives "" for a null string,
    /// an empty array or list, or a new object; x.KeepNotNull(d) gives d when x is null.
    /// </summary>
    public static class KeepNotNullExtensions {
        public static string KeepNotNull(this string variable) {
            return Pointer.KeepNotNull(variable);
        }

        public static string KeepNotNull(this string variable, string defaultValue) {
            return Pointer.KeepNotNull(variable, defaultValue);
        }

        public static T[] KeepNotNull<T>(this T[] array) {
            return Pointer.KeepNotNull(array);
        }

        public static System.Collections.Generic.List<T> KeepNotNull<T>(this System.Collections.Generic.List<T> list) {
            return Pointer.KeepNotNull(list);
        }

        public static T KeepNotNull<T>(this T variable) where T : class, new() {
            return Pointer.KeepNotNull(variable);
        }

        public static T KeepNotNull<T>(this T variable, T defValue) {
            return Pointer.KeepNotNull(variable, defValue);
        }
    }

}
