/*
 * Represents one tenant-level contact property definition: where its values come from, its sharing
 * and owner flags, and its owning segment. Refresh loads the fields from the database by property
 * ID. Rename and Modify write to the database first and change the in-memory fields only when that
 * succeeds; Rename also re-keys the owner's definitionsByName table. The nested List indexes
 * definitions by ID and name and can return them ordered by numeric property ID. AccessibleToAgent
 * and DeleteAllValues answer segment access and clear stored values for the definition.
 */
using System;
using System.Text;
using SolriVan;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
	public class ContactPropertyDefinition : CachedData, IComparable<ContactPropertyDefinition>
	{
		public ContactPropertyDefinitions contactPropertyDefinitions;
		public string propertyID;
		public string name;
		/// <summary>
		/// Modify accepts only one of these three value sources set at a time.
		/// </summary>
		public string valueDetailTypeID;
		public string valuePropertyID;
		public string valueSpecialType;
		public bool isMultiLine;
		public bool isShared;
		public bool allowMultiple;
		public bool hasDescriptions;
		public string descriptionDetailTypeID;
		public bool isOwnerViewable;
		public bool isOwnerEditable;
		public bool isAgentSetting;
		public string tenantDefaultValue;
		/// <summary>
		/// Segment that owns a non-shared definition; AccessibleToAgent and SetProperties grant
		/// access to members of that segment.
		/// </summary>
		public string ownerSegmentID;

		public class List : ByIDList<ContactPropertyDefinition>
		{
			public override string GetID(ContactPropertyDefinition obj)
			{
				return obj.propertyID;
			}

			public override string GetName(ContactPropertyDefinition obj)
			{
				return obj.name;
			}

			/// <summary>
			/// Returns a new array sorted by numeric property ID; the list itself keeps its own
			/// order.
			/// </summary>
			public ContactPropertyDefinition[] SegmentOrderSorted
			{
				get
				{
					ContactPropertyDefinition[] items = new ContactPropertyDefinition[this.Count];
					this.Values.CopyTo(items, 0);
					Array.Sort(items, ContactPropertyDefinition.CompareSegmentOrder);
					return items;
				}
			}
		}

		/// <summary>
		/// Compares property IDs as integers, so "9" comes before "10", unlike string order. If
		/// either ID does not parse as an integer, the result is 0 and the pair counts as equal.
		/// </summary>
		public static int CompareSegmentOrder(ContactPropertyDefinition left, ContactPropertyDefinition right)
		{
			int leftValue = 0;
			int rightValue = 0;
			if (!Int32.TryParse(left.propertyID, out leftValue) || !Int32.TryParse(right.propertyID, out rightValue))
				return 0;
			return leftValue.CompareTo(rightValue);
		}

		public ContactPropertyDefinition(ContactPropertyDefinitions owner)
		{
			this.contactPropertyDefinitions = owner;
		}

		public int CompareTo(ContactPropertyDefinition other)
		{
			return CompareSegmentOrder(this, other);
		}

		/// <summary>
		/// These four checks match valueSpecialType with Compare.Comp against fixed keywords.
		/// </summary>
		public bool IsDatetime()
		{
			return Compare.Comp(this.valueSpecialType, "datetime");
		}
		public bool IsDate()
		{
			return Compare.Comp(this.valueSpecialType, "date");
		}
		public bool IsInteger()
		{
			return Compare.Comp(this.valueSpecialType, "int");
		}
		public bool IsNumber()
		{
			return Compare.Comp(this.valueSpecialType, "number");
		}

		private static string nameRefresh = "ContactPropertyDefinition.Refresh";
		/// <summary>
		/// Column ordinals 0 to 13 must match the procedure. With no row, the fields keep their old
		/// values and the method still returns true; with several rows, the last row wins.
		/// </summary>
		public override bool Refresh(Connection connection, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh, "Contact Property Definition " + Sample.Pointer.KeepNotNull(this.propertyID));
			try
			{
				using (Invocation invocation = iServiceContactPropertyDefinitionsGetByID.Invoke(connection, CompareID.StringID(this), ierror, context))
				{
					if (invocation == null)
						return false;
					while (invocation.Read())
					{
						this.valueDetailTypeID = invocation.GetNullableString(0);
						this.valuePropertyID = invocation.GetNullableString(1);
						this.valueSpecialType = invocation.GetNullableString(2);
						this.ownerSegmentID = invocation.GetString(3);
						this.isMultiLine = (Boolean)invocation.GetValue(4);
						this.isShared = (Boolean)invocation.GetValue(5);
						this.allowMultiple = (Boolean)invocation.GetValue(6);
						this.hasDescriptions = (Boolean)invocation.GetValue(7);
						this.descriptionDetailTypeID = invocation.GetNullableString(8);
						this.isOwnerViewable = (Boolean)invocation.GetValue(9);
						this.isOwnerEditable = (Boolean)invocation.GetValue(10);
						this.isAgentSetting = (Boolean)invocation.GetValue(11);
						this.tenantDefaultValue = invocation.GetNullableString(12);
						this.name = invocation.GetString(13);
					}
					return true;
				}
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameRename = "ContactPropertyDefinition.Rename";
		public bool Rename(string newName, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRename);
			// The database is renamed first; the name table is changed only when that succeeds.
			if (!iServiceContactPropertyDefinitionsRename.NoResult(context.connection, CompareID.StringID(this), newName, ierror, context))
				return false;
			// The old name slot is nulled before the new one is set, so the definition is
			// reachable only under its new name.
			this.contactPropertyDefinitions.definitionsByName[this.name] = null;
			this.name = newName;
			this.contactPropertyDefinitions.definitionsByName[this.name] = this;
			return true;
		}

		private static string nameModify = "ContactPropertyDefinition.Modify";
		public bool Modify(string valueDetailTypeID, string valuePropertyID, string valueTypeSpecial, bool isMultiLine, bool isShared, bool allowMultiple, bool hasDescriptions, string descriptionDetailTypeID, bool isOwnerViewable, bool isOwnerEditable, bool isAgentSetting, string tenantDefaultValue, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameModify);

			// Exactly one value source must be non-null. For example, valueTypeSpecial "int" alone
			// passes, but a detail type together with a special type fails. The name is not
			// changed here.
			if (Sample.Pointer.NonNullCount(valueDetailTypeID, valuePropertyID, valueTypeSpecial) != 1)
				return ierror.InternalError(context, "Invalid combination of value types specified.");

			if (!iServiceContactPropertyDefinitionsModify.NoResult(context.connection, CompareID.StringID(this.propertyID), CompareID.StringID(valueDetailTypeID), CompareID.StringID(valuePropertyID), valueTypeSpecial, isMultiLine, isShared, allowMultiple, hasDescriptions, CompareID.StringID(descriptionDetailTypeID), isOwnerViewable, isOwnerEditable, isAgentSetting, tenantDefaultValue, ierror, context))
				return false;

			this.valueDetailTypeID = valueDetailTypeID;
			this.valuePropertyID = valuePropertyID;
			this.valueSpecialType = valueTypeSpecial;
			this.descriptionDetailTypeID = descriptionDetailTypeID;
			this.isMultiLine = isMultiLine;
			this.isShared = isShared;
			this.allowMultiple = allowMultiple;
			this.hasDescriptions = hasDescriptions;
			this.isOwnerViewable = isOwnerViewable;
			this.isOwnerEditable = isOwnerEditable;
			this.isAgentSetting = isAgentSetting;
			this.tenantDefaultValue = tenantDefaultValue;
			return true;
		}

		private static string nameAccessibleToAgent = "ContactProperty.AccessibleToAgent";
		/// <summary>
		/// The return value reports success, and canAccess holds the answer: true for a shared
		/// definition, otherwise true only when memberships contains the owner segment.
		/// </summary>
		public bool AccessibleToAgent(Sample.StringSet memberships, ref bool canAccess, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameAccessibleToAgent);
			try
			{
				if (this.isShared)
				{
					canAccess = true;
					return true;
				}
				if (memberships.Has(this.ownerSegmentID))
				{
					canAccess = true;
					return true;
				}
				canAccess = false;
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameDeleteAllValues = "ContactPropertyDefinition.DeleteAllValues";
		public bool DeleteAllValues(IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDeleteAllValues);
			try
			{
				// Only this definition's ID is passed, so the delete is not limited to one
				// contact; cached ContactProperties objects are not changed here.
				if (!iServiceContactPropertyDefinitionsDeleteValues.NoResult(context.connection,CompareID.StringID(this), ierror, context))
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
