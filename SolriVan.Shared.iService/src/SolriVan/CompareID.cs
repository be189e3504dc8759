using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using SolriVan.Shared.iService.Objects;

namespace SolriVan
{
	//
	// ID helpers for strings, IntStringIDs and domain objects. A domain object's ID is read through
	// its nested List class (a ByIDList<T>), which knows the ID field. Called as CompareID.X(...),
	// as X(...) under "using static SolriVan.CompareID" and as x.X() (CompareIDExtensions).
	//
	public static class CompareID
	{
		private static Dictionary<Type, Func<object, string>> getIDs = new Dictionary<Type, Func<object, string>>();

		public static IntStringID StringID(object obj)
		{
			if (obj is IntStringID)
				return (IntStringID)obj;
			string id = GetID(obj);
			return id == null ? null : new IntStringID(id);
		}

		public static string GetID(object obj)
		{
			if (obj == null)
				return null;
			if (obj is string)
				return (string)obj;
			if (obj is IntStringID)
				return ((IntStringID)obj).id;
			if (obj is IConvertible)
				return System.Convert.ToString(obj, CultureInfo.InvariantCulture);
			Func<object, string> getID;
			lock (getIDs)
			{
				if (!getIDs.TryGetValue(obj.GetType(), out getID))
					getIDs[obj.GetType()] = getID = FindGetID(obj.GetType());
			}
			return getID(obj);
		}

		//
		// Looks for a nested "List : ByIDList<T>" in the type or its base types.
		//
		private static Func<object, string> FindGetID(Type type)
		{
			for (Type owner = type; owner != null; owner = owner.BaseType)
			{
				Type list = owner.GetNestedType("List", BindingFlags.Public | BindingFlags.NonPublic);
				if (list == null || list.IsAbstract || list.ContainsGenericParameters)
					continue;
				for (Type b = list.BaseType; b != null; b = b.BaseType)
				{
					if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(ByIDList<>) && b.GetGenericArguments()[0].IsAssignableFrom(type))
					{
						object instance = Activator.CreateInstance(list, true);
						MethodInfo method = list.GetMethod("GetID", new Type[] { b.GetGenericArguments()[0] });
						return obj => (string)method.Invoke(instance, new object[] { obj });
					}
				}
			}
			throw new ArgumentException("No ID is known for objects of type " + type.FullName);
		}

		public static bool NotEmpty(string id)
		{
			return !string.IsNullOrEmpty(id);
		}

		public static bool EmptyID(string id)
		{
			return string.IsNullOrEmpty(id);
		}

		//
		// Same ID, ignoring case as Compare.Comp does; two empty IDs are the same.
		//
		public static bool SameID(object left, object right)
		{
			return Compare.Comp(GetID(left), GetID(right));
		}

		public static bool DiffID(object left, object right)
		{
			return !SameID(left, right);
		}

		//
		// Date and time as ISO 8601 UTC text ("2024-01-31T13:45:00.000Z"); null for no value.
		//
		public static string ToUtcString(DateTime? value)
		{
			return value.HasValue ? value.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture) : null;
		}

		//
		// ISO 8601 text read as UTC; null when empty or not a date.
		//
		public static DateTime? ToUtcDate(string value)
		{
			DateTime result;
			if (string.IsNullOrEmpty(value) || !DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
				return null;
			return result;
		}

		//
		// ISO 8601 UTC text as local time (as the database keeps it); null when empty or not a date.
		//
		public static DateTime? ToLocalDate(string value)
		{
			DateTime? result = ToUtcDate(value);
			return result.HasValue ? result.Value.ToLocalTime() : result;
		}
	}

	public static class CompareIDExtensions
	{
		public static IntStringID StringID(this object obj) { return CompareID.StringID(obj); }
		public static string GetID(this object obj) { return CompareID.GetID(obj); }
		public static bool NotEmpty(this string id) { return CompareID.NotEmpty(id); }
		public static bool EmptyID(this string id) { return CompareID.EmptyID(id); }
		public static bool SameID(this object left, object right) { return CompareID.SameID(left, right); }
		public static bool DiffID(this object left, object right) { return CompareID.DiffID(left, right); }
	}
}
