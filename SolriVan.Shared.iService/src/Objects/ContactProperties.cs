/*
 * Keeps one contact's property values in memory, keyed by property ID, and writes changes back
 * through stored procedures, recording an audit row for each item added or removed. Refresh
 * reloads the whole table from the database and groups rows under the tenant's matching
 * definitions, so those definitions must be current first. SetProperty replaces every value of one
 * property in four steps: it deletes the stored rows, audits the dropped items, inserts the new
 * list in order and audits the new items, then updates the cache. SetProperties checks a batch of
 * login, password and property changes against a filter and segment access before it writes any of
 * them, then updates service levels. The getters only read the cached table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	public class ContactProperties : CachedData
	{
		public Contact contact;
		/// <summary>
		/// Maps a property ID to every value the contact holds for it; a missing or null entry
		/// means the contact has no value for that property.
		/// </summary>
		public Sample.StringTable<Value> valuesByID = new Sample.StringTable<Value>();

		public ContactProperties(Contact owner)
		{
			this.contact = owner;
		}

		private static string nameRefresh = "ContactProperties.Refresh";
		public override bool Refresh(Connection connection, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh);
			try
			{
				// Definitions are refreshed first because each row's property ID is resolved
				// through definitionsByID below.
				if (!connection.CheckRefresh(ierror, context, contact.contacts.tenant.contactPropertyDefinitions))
					return false;

				using (Invocation invocation = iServiceContactsPropertiesGetForContact.Invoke(connection, CompareID.StringID(contact), ierror, context))
				{
					if (invocation == null)
						return false;

					// The table is cleared only after the procedure call succeeded, so a failed
					// call leaves the earlier cache in place.
					this.valuesByID.Clear();
					while (invocation.Read())
					{
						// Column ordinals 0 to 6 must match the result columns of the procedure.
						string contactPropertyID = invocation.GetString(0);
						string valueString = invocation.GetNullableString(1);
						DateTime? valueDate = invocation.GetNullableValue<DateTime>(2);
						DateTime? valueDatetime = invocation.GetNullableValue<DateTime>(3);
						int? valueInt = invocation.GetNullableValue<int>(4);
						Decimal? valueNumber = invocation.GetNullableValue<Decimal>(5);
						string description = invocation.GetNullableString(6);

						ContactPropertyDefinition contactProperty = this.contact.contacts.tenant.contactPropertyDefinitions.definitionsByID.Get(contactPropertyID);
						if (contactProperty == null)
							return ierror.InternalError(context, "Property ID read from database which has no object representation.");

						// A property can return several rows; they accumulate into one Value in
						// row order, and storing it back keeps the entry for the next row of the
						// same property.
						Value value = Sample.Pointer.KeepNotNull(this.valuesByID[contactProperty.propertyID]);
						value.property = contactProperty;
						value.values.Add(new Value.Item() { value = valueString, valueDate = valueDate, valueDatetime = valueDatetime, valueInt = valueInt, valueNumber = valueNumber, description = description });
						this.valuesByID[contactProperty.propertyID] = value;
					}
					return true;
				}
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// All value items of one property for this contact, together with the definition they
		/// belong to.
		/// </summary>
		public class Value
		{
			public ContactPropertyDefinition property;

			/// <summary>
			/// Wraps one plain string in a one-item list with no typed fields and no description.
			/// </summary>
			public static List<Item> Values(string value)
			{
				return new List<Item>() { new Item() { value = value } };
			}

			/// <summary>
			/// One stored value: value holds its text form, and the nullable typed fields mirror
			/// the database columns.
			/// </summary>
			public class Item : IComparable<Item>
			{
				public string value;
				public DateTime? valueDate;
				public DateTime? valueDatetime;
				public int? valueInt;
				public decimal? valueNumber;
				public string description;

				/// <summary>
				/// Orders by description, then by text, with null handled through KeepNotNull; the
				/// typed fields are ignored. Items ("home","a") and ("home","b") tie on description
				/// and are then ordered by "a" versus "b". SetProperty uses this order as the key
				/// of its sorted lists, so equality here decides whether an item counts as
				/// unchanged for auditing.
				/// </summary>
				public int CompareTo(Item other)
				{
					int cmp = Sample.Pointer.KeepNotNull(this.description).CompareTo(Sample.Pointer.KeepNotNull(other.description));
					if (cmp == 0)
						return Sample.Pointer.KeepNotNull(this.value).CompareTo(Sample.Pointer.KeepNotNull(other.value));
					return cmp;
				}
			}

			public List<Item> values = new List<Item>();
		}

		private static string nameSetProperty = "ContactProperties.SetProperty";
		/// <summary>
		/// Replaces the property with a single untyped item that holds value.
		/// </summary>
		public bool SetProperty(Contact callingAgent, ContactPropertyDefinition definition, string value, IError ierror, Context caller)
		{
			return this.SetProperty(callingAgent, definition, Sample.Array.Make(new Value.Item { value = value }), ierror, caller);
		}

		/// <summary>
		/// Replaces the property with one untyped item per string, in the order the set enumerates
		/// them.
		/// </summary>
		public bool SetProperty(Contact callingAgent, ContactPropertyDefinition definition, Sample.StringSet values, IError ierror, Context caller)
		{
			List<Value.Item> items = new List<Value.Item>();
			foreach (string value in values.Values)
			{
				Value.Item item = new Value.Item();
				item.value = value;
				items.Add(item);
			}
			return this.SetProperty(callingAgent, definition, items, ierror, caller);
		}

		/// <summary>
		/// Replaces every stored value of the definition with values. An empty list leaves the
		/// property with no values.
		/// </summary>
		public bool SetProperty(Contact callingAgent, ContactPropertyDefinition definition, List<Value.Item> values, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetProperty);
			try
			{
				// All audit rows written by one call share this timestamp.
				DateTime time = Time.CurrentTime();
				// Distinct new items by description and text; it is used to find which old items
				// were dropped.
				SortedList<Value.Item, Value.Item> setValues = new SortedList<Value.Item, Value.Item>();
				foreach (Value.Item value in values)
				{
					if (!setValues.ContainsKey(value))
						setValues.Add(value, value);
					// When typed fields are set, they overwrite the text form in this order, so
					// the last one set wins: date, datetime, int, number. For example, valueInt 42
					// makes value "42". The "D" date is the long date pattern of the current
					// culture.
					if (value.valueDate.HasValue)
					{
						value.value = value.valueDate.Value.ToString("D");
					}
					if (value.valueDatetime.HasValue)
					{
						value.valueDatetime = value.valueDatetime.Value.ToLocalTime();
						// The datetime is kept in local time in the typed field, but its text is
						// the UTC round-trip "o" form, which ends in Z.
						value.value = value.valueDatetime.Value.ToUniversalTime().ToString("o");
					}
					if (value.valueInt.HasValue)
					{
						value.value = value.valueInt.Value.ToString();
					}
					if (value.valueNumber.HasValue)
					{
						value.value = value.valueNumber.Value.ToString();
					}
				}

				// Records the old items so that items kept unchanged are not audited as added.
				SortedList<Value.Item, Value.Item> existingValues = new SortedList<Value.Item, Value.Item>();
				// With no cached entry, nothing is deleted and no removal is audited.
				Value existing = this.valuesByID[definition.propertyID];
				if (existing != null)
				{
					// Clear these values from the contact.
					if (!iServiceContactsPropertiesRemove.NoResult(context.connection, CompareID.StringID(this.contact), CompareID.StringID(definition), ierror, context))
						return false;
					// The cache entry is cleared right after the delete, so an error in a later
					// step leaves no stale values in the cache.
					this.valuesByID[definition.propertyID] = null;

					foreach (Value.Item existItem in existing.values)
					{
						if (!existingValues.ContainsKey(existItem))
							existingValues.Add(existItem, existItem);
						// An old item missing from the new set is audited with the false flag.
						if (!setValues.ContainsKey(existItem))
						{
							string remoteHost = context.UserDescription();
							if (!iServiceContactsPropertiesAuditAdd.NoResult(context.connection, time, CompareID.StringID(callingAgent), CompareID.StringID(this.contact), CompareID.StringID(definition), null, existItem.value, existItem.valueDate, existItem.valueDatetime, existItem.valueInt, existItem.valueNumber, existItem.description, false, remoteHost, ierror, context))
								return false;
						}
					}
				}
				// With an empty list the entry stays null, which matches the deleted rows.
				if (values.Count > 0)
				{
					// The index i is stored with each row as its position, so the order of the
					// list is kept.
					for (int i = 0; i < values.Count; i++)
					{
						// Write the values to the contact.
						if (!iServiceContactsPropertiesAdd.NoResult(context.connection, CompareID.StringID(this.contact), CompareID.StringID(definition), values[i].value, values[i].valueDate, values[i].valueDatetime, values[i].valueInt, values[i].valueNumber, values[i].description, i, ierror, context))
							return false;
						// Only items that were not present before are audited with the true flag.
						if (!existingValues.ContainsKey(values[i]))
						{
							string remoteHost = context.UserDescription();
							if (!iServiceContactsPropertiesAuditAdd.NoResult(context.connection, time, CompareID.StringID(callingAgent), CompareID.StringID(this.contact), CompareID.StringID(definition), null, values[i].value, values[i].valueDate, values[i].valueDatetime, values[i].valueInt, values[i].valueNumber, values[i].description, true, remoteHost, ierror, context))
								return false;
						}
					}

					existing = new Value();
					existing.property = definition;
					existing.values.AddRange(values);
					this.valuesByID[definition.propertyID] = existing;
				}
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Returns a new array of the cached items, or an empty array when the property has no
		/// values.
		/// </summary>
		public Value.Item[] GetValueItems(ContactPropertyDefinition definition)
		{
			Value value = this.valuesByID[definition.propertyID];
			if (value == null)
				return new Value.Item[0];
			return value.values.ToArray();
		}

		/// <summary>
		/// Returns the text form of each item in stored order; typed values appear as the text
		/// SetProperty gave them.
		/// </summary>
		public string[] GetValueStrings(ContactPropertyDefinition definition)
		{
			Value value = this.valuesByID[definition.propertyID];
			if (value == null)
				return new string[0];
			string[] valuesS = new string[value.values.Count];
			for (int i = 0; i < value.values.Count; i++)
				valuesS[i] = value.values[i].value;
			return valuesS;
		}

		/// <summary>
		/// Matches value with Compare.Comp against the text of each item.
		/// </summary>
		public bool HasValue(ContactPropertyDefinition definition, string value)
		{
			Value existing = this.valuesByID[definition.propertyID];
			if (existing == null)
				return false;
			foreach (Value.Item item in existing.values)
				if (Compare.Comp(value, item.value))
					return true;
			return false;
		}

		/// <summary>
		/// A null definition or an absent property gives an empty set.
		/// </summary>
		public Sample.StringSet GetValueStringSet(ContactPropertyDefinition definition)
		{
			Sample.StringSet valueSet = new Sample.StringSet();
			if (definition == null)
				return valueSet;
			Value value = this.valuesByID[definition.propertyID];
			if (value == null)
				return valueSet;
			for (int i = 0; i < value.values.Count; i++)
				valueSet.Add(value.values[i].value);
			return valueSet;
		}

		/// <summary>
		/// Returns null when there is no entry. A stored Value always has at least one item:
		/// Refresh creates one only for a row, and SetProperty stores one only for a non-empty
		/// list.
		/// </summary>
		public string FirstValue(ContactPropertyDefinition definition)
		{
			Value value = this.valuesByID[definition.propertyID];
			if (value == null)
				return null;
			return value.values[0].value;
		}

		private static string nameGetFullName = "ContactProperties.GetFullName";
		/// <summary>
		/// Builds "Last, First M." from the first value of three properties. First "Ann", middle
		/// "B", last "Lee" gives "Lee, Ann B."; a missing first or last name becomes "[Unknown]",
		/// and a missing middle initial is dropped along with its period.
		/// </summary>
		public bool GetFullName(Connection connection, ref string fullName, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetFullName);
			try
			{
				// Only the definitions are refreshed; the names come from this object's current
				// cache.
				if (!connection.CheckRefresh(ierror, context, this.contact.contacts.tenant.contactPropertyDefinitions))
					return false;

				string first = this.FirstValue(this.contact.contacts.tenant.contactPropertyDefinitions.propertyFirstName);
				if (first == null)
					first = "[Unknown]";
				string middle = this.FirstValue(this.contact.contacts.tenant.contactPropertyDefinitions.propertyMiddleInitial);
				if (middle == null)
					middle = "";
				string last = this.FirstValue(this.contact.contacts.tenant.contactPropertyDefinitions.propertyLastName);
				if (last == null)
					last = "[Unknown]";
				fullName = last + ", " + first;
				if (middle.Length > 0)
					fullName = fullName + " " + middle + ".";
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameGetAllProperties = "ContactProperties.GetAllProperties";
		/// <summary>
		/// Writes one line per item, "Name: (description) value", each ending in CRLF. Dates use
		/// yyyy-MM-dd, and datetime items fall back to their text. Line breaks in text become
		/// spaces, so description "work" with value "a\r\nb" gives "Phone: (work) a b".
		/// </summary>
		public bool GetAllProperties(ref string blockContactProperties, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetAllProperties);
			try
			{
				// Unlike GetFullName, this refreshes this property table itself before reading it.
				if (!context.connection.CheckRefresh(ierror, context, this))
					return false;

				StringBuilder builder = new StringBuilder();
				foreach (Value value in this.valuesByID.Values)
				{
					foreach (Value.Item item in value.values)
					{
						builder.Append(value.property.name + ": ");
						if (item.description != null)
							builder.Append("(" + item.description + ") ");
						if (item.valueDate.HasValue)
							builder.Append(item.valueDate.Value.ToString("yyyy-MM-dd"));
						else if (item.valueInt.HasValue)
							builder.Append(item.valueInt.Value.ToString());
						else if (item.valueNumber.HasValue)
							builder.Append(item.valueNumber.Value.ToString());
						else
							builder.Append(String.NotNull(item.value).Replace("\r\n", "\n").Replace("\n", " "));
						builder.Append("\r\n");
					}
				}
				blockContactProperties = builder.ToString();
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameSetProperties = "ContactProperties.SetProperties";
		/// <summary>
		/// Checks all changes first, then applies them: logins, then password and properties, then
		/// service levels.
		/// </summary>
		public static bool SetProperties(Contact callingAgent, Properties.IPropertyFilter filter, Sample.StringSet accessibleSegmentIDs, Contact contact, List<Properties.SetProperty> setProperties, List<Properties.PropertyLogin> setLogins, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetProperties);
			try
			{
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
					return false;

				if (!context.connection.CheckRefresh(ierror, context, contact, contact.properties))
					return false;

				// Build a property filter list. Use the supplied filter to omit
				// unwanted properties.
				ContactPropertyDefinition.List allowedDefinitions = new ContactPropertyDefinition.List();
				// Definitions marked for special use are never settable here. The rest need the
				// filter's approval, and they also need to be shared or owned by a segment in
				// accessibleSegmentIDs; a null accessibleSegmentIDs allows only shared
				// definitions.
				foreach (ContactPropertyDefinition def in context.tenant.contactPropertyDefinitions.definitionsByID.Values)
				{
					if (!context.connection.CheckRefresh(ierror, context, def))
						return false;
					if (context.tenant.contactPropertyDefinitions.IsSpecialUse(def))
						continue;
					if (!context.connection.CheckRefresh(ierror, context, def))
						return false;
					if (filter.IncludeProperty(def))
					{
						if (def.isShared || accessibleSegmentIDs != null && accessibleSegmentIDs.Has(def.ownerSegmentID))
							allowedDefinitions.Add(def);
					}
				}

				// A null setLogins leaves the logins untouched; a non-null list, even an empty
				// one, requires CanModifyLogins.
				if (setLogins != null)
				{
					if (!filter.CanModifyLogins())
						return ierror.UserError(context, "Login names are read-only.");
					foreach (Properties.PropertyLogin login in setLogins)
					{
						// Names are trimmed in place, so the later step stores the trimmed names.
						login.name = Sample.Pointer.KeepNotNull(login.name).Trim();
						// Only names the contact does not already have are checked: blank names
						// fail, any type other than empty, Email or Bounced needs CanSetOpenID,
						// and a name already used as a login email by another contact is rejected.
						if (!contact.logins.ContainsKey(login.name))
						{
							if (login.name.Length < 1)
								return ierror.UserError(context, "Login name can not be blank.");
							if (CompareID.NotEmpty(login.type) && CompareID.DiffID(login.type, "Email") && CompareID.DiffID(login.type, "Bounced") && !filter.CanSetOpenID())
								return ierror.UserError(context, "Can not set Open ID logins.");
							Contact existing = null;
							if (!context.tenant.contacts.GetFromLoginEmail(login.name, ref existing, ierror, context))
								return false;
							if (existing != null && !ReferenceEquals(existing, contact))
								return ierror.UserError(context, "Specified login name '{0}' is already in use.", login.name);
						}
					}
				}

				foreach (Properties.SetProperty setProperty in setProperties)
				{
					setProperty.propertyID = Sample.Pointer.KeepNotNull(setProperty.propertyID);
					setProperty.values = Sample.Pointer.KeepNotNull(setProperty.values);
					// The "password" pseudo-property needs exactly one non-blank value and skips
					// the definition lookup.
					if (Compare.Comp(setProperty.propertyID, "password"))
					{
						if (setProperty.values.Count > 1)
							return ierror.UserError(context, "Can not specify more than one password.");
						if (setProperty.values.Count < 1)
							return ierror.UserError(context, "Must specify a value for password property.");
						if (Sample.Pointer.KeepNotNull(setProperty.values[0].value).Trim().Length < 1)
							return ierror.UserError(context, "Password cannot be blank.");
						continue;
					}
					// A definition outside the allowed list and one the filter won't let be set
					// report the same message.
					ContactPropertyDefinition definition = allowedDefinitions.Get(setProperty.propertyID);
					if (definition == null)
						return ierror.UserError(context, "Invalid property ID specified: {0}", setProperty.propertyID);
					if (!filter.AllowSet(definition))
						return ierror.UserError(context, "Invalid property ID specified: {0}", setProperty.propertyID);
					bool valid = false;
					/*
					 * Check the values of this set property for validity.
					 */
					if (!Properties.ValidateValues(contact.contactID, definition.propertyID, definition.name, definition.hasDescriptions, definition.descriptionDetailTypeID, definition.valueDetailTypeID, definition.valuePropertyID, definition.valueSpecialType, setProperty.values, ref valid, ierror, context))
						return false;
					// When the values are judged invalid, the method returns true at once, before
					// any login, password or property has been written.
					if (!valid)
						return true;
				}

				if (setLogins != null)
				{
					Sample.StringTable<Contact.Login> logins = new Sample.StringTable<Contact.Login>();
					foreach (Properties.PropertyLogin login in setLogins)
					{
						Contact.Login item = new Contact.Login();
						item.name = login.name;
						item.type = login.type;
						logins.Add(item.name, item);
					}
					if (!contact.LoginNamesSet(callingAgent, logins, ierror, context))
						return false;
				}

				// Apply pass; each definition looked up here already passed the first pass, so it
				// is not null.
				foreach (Properties.SetProperty setProperty in setProperties)
				{
					if (Compare.Comp(setProperty.propertyID, "password"))
					{
						string password = Sample.Pointer.KeepNotNull(setProperty.values[0].value).Trim();
						if (!contact.PasswordSet(password, ierror, context))
							return false;
						continue;
					}

					ContactPropertyDefinition definition = allowedDefinitions.Get(setProperty.propertyID);
					List<Value.Item> values = new List<Value.Item>();
					foreach (Properties.PropertyValue setValue in setProperty.values)
					{
						Value.Item item = new Value.Item();
						item.value = setValue.value;
						item.valueDate = CompareID.ToUtcDate(setValue.valueDateUtc);
						item.valueDatetime = CompareID.ToLocalDate(setValue.valueDatetimeUtc);
						item.valueInt = setValue.valueInt;
						item.valueNumber = setValue.valueNumber;
						// A description is kept only for multi-value definitions; otherwise it
						// stays null.
						if (definition.allowMultiple)
							item.description = setValue.description;
						values.Add(item);
					}
					if (!contact.properties.SetProperty(callingAgent, definition, values, ierror, context))
						return false;
				}

				// After properties change, service levels are recalculated for the queued and the
				// unassigned status of the contact.
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses))
					return false;
				if (!iServiceServiceLevelsUpdateContactProperties.NoResult(context.connection, CompareID.StringID(contact), CompareID.StringID(context.tenant.statuses.statusQueued), ierror, context))
					return false;
				if (!iServiceServiceLevelsUpdateContactProperties.NoResult(context.connection, CompareID.StringID(contact), CompareID.StringID(context.tenant.statuses.statusUnassigned), ierror, context))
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
