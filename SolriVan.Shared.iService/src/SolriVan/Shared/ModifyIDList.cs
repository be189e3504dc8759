using System;
using System.Collections.Generic;
using Sample;

namespace SolriVan.Shared
{
	//
	// Replaces a set of IDs (or names) by a requested list: Validate works out what to add and
	// remove and checks the new IDs, Commit makes the changes through the callbacks.
	//
	public static class ModifyIDList
	{
		public delegate bool AddItem(string id);
		public delegate bool RemoveItem(string id);
		public delegate bool IsValidID(string id, ref bool valid);

		public class Helper
		{
			private static string nameValidate;
			private static string nameCommit;

			private string what;
			private StringSet current;
			private IsValidID isValidID;
			private AddItem addItem;
			private RemoveItem removeItem;

			public StringSet addItemIDs = new StringSet();
			public StringSet removeItemIDs = new StringSet();

			// what names the items in user errors, e.g. "segment ID"; isValidID may be null
			public Helper(string what, StringSet current, IsValidID isValidID, AddItem addItem, RemoveItem removeItem)
			{
				this.what = what;
				this.current = current ?? new StringSet();
				this.isValidID = isValidID;
				this.addItem = addItem;
				this.removeItem = removeItem;
			}

			//
			// Fills addItemIDs and removeItemIDs from the requested IDs; an invalid new ID is a user
			// error. Changes nothing.
			//
			public bool Validate(IEnumerable<string> ids, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameValidate);
				try
				{
					StringSet requested = new StringSet();
					addItemIDs = new StringSet();
					removeItemIDs = new StringSet();
					if (ids != null)
						foreach (string id in ids)
							if (!string.IsNullOrEmpty(id) && id.Trim().Length > 0)
								requested.Add(id.Trim());
					foreach (string id in requested.Values)
					{
						if (current.Has(id))
							continue;
						if (isValidID != null)
						{
							bool valid = false;
							if (!isValidID(id, ref valid))
								return false;
							if (!valid)
								return ierror.UserError(context, "Invalid {0} specified: {1}", what, id);
						}
						addItemIDs.Add(id);
					}
					foreach (string id in current.Values)
						if (!requested.Has(id))
							removeItemIDs.Add(id);
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			//
			// Removes, then adds, what Validate found.
			//
			public bool Commit(IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameCommit);
				try
				{
					foreach (string id in removeItemIDs.Items)
						if (!removeItem(id))
							return false;
					foreach (string id in addItemIDs.Items)
						if (!addItem(id))
							return false;
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
		}
	}
}
