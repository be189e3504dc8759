using System;
using System.Globalization;
using SolriVan.Shared;

namespace SolriVan
{
	//
	// An ID that travels as a string in the objects and as an int to the database.
	//
	public class IntStringID
	{
		private static string nameConvert;

		public string id;

		public IntStringID(string id)
		{
			this.id = id;
		}

		public static implicit operator IntStringID(string id)
		{
			return id == null ? null : new IntStringID(id);
		}

		public override string ToString()
		{
			return id;
		}

		//
		// True when the string is a database ID (a non-negative int).
		//
		public static bool Validate(string id)
		{
			int value;
			return !string.IsNullOrEmpty(id) && int.TryParse(id, NumberStyles.None, CultureInfo.InvariantCulture, out value);
		}

		//
		// Procedure parameter value: the ID as int, null (sent as DBNull) for no ID.
		//
		public static bool Convert(IntStringID intStringID, ref object converted, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameConvert);
			try
			{
				converted = null;
				if (intStringID == null || string.IsNullOrEmpty(intStringID.id))
					return true;
				if (!Validate(intStringID.id))
				{
					// A bad ID is the user's error, and the procedure is not called with it.
					ierror.UserError(context, "Invalid ID specified: {0}", intStringID.id);
					return false;
				}
				converted = int.Parse(intStringID.id, NumberStyles.None, CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
