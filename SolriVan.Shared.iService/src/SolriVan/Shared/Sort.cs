using SolriVan.Shared.iService.Objects;
using System;
using System.Reflection;

namespace SolriVan.Shared
{
    public static class Sort
    {
        #region Arrays

        static string nameArrayPropertyT;
        public static bool ArrayProperty<T>(object container, string propertyName, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameArrayPropertyT);
            try
            {
                var propInfo = container.GetType().GetProperty(propertyName);
                if (propInfo == null)
                    return ierror.InternalError(context, "Could not get property info with name: {0}", propertyName);

                // A null property value and a value that is not a T[] both leave array null, so
                // both count as nothing to sort.
                var array = propInfo.GetValue(container, null) as T[];
                // Note: even if this call succeeds, `array` may still be NULL if the Ctor happened to set
                // the property to null.

                if (array == null)
                    return true; // Nothing to sort.

                // Elements must be comparable by the default comparer; otherwise the exception is
                // reported below.
                Array.Sort(array);
                // A property without a setter makes this throw, even though the array is already
                // sorted in place.
                propInfo.SetValue(container, array, null);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
        #endregion
    }
}
