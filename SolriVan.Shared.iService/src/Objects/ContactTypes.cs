/*
 * Caches one tenant's contact types, loaded lazily through stored procedures. Refresh fills the
 * set of type IDs and the name-to-ID table once, and most lookups call it first; full ContactType
 * objects, with name and right IDs, are loaded one at a time on demand and kept in _contactTypes,
 * while member counts are loaded on the first TypeCount call. CreateContactType and Delete change
 * the database first and then update the caches in place rather than reloading them. The static
 * validators reach the cache through context.tenant.contactTypes, and GetAccessRights resolves a
 * type's right IDs against the tenant's access rights.
 */
using Sample;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
	public class ContactTypes
	{
		public Tenant tenant;
		/// <summary>
		/// Fully loaded types, filled by LookForContactType and CreateContactType.
		/// </summary>
		public ContactType.List _contactTypes = new ContactType.List();

		/// <summary>
		/// Null until Refresh has run; its being non-null is what makes Refresh skip the query.
		/// </summary>
		public StringSet _typeIDs;
		public StringTable<string> _typeIDForName = new StringTable<string>();
		/// <summary>
		/// Null until the first TypeCount call, then kept; Delete drops entries from it.
		/// </summary>
		public StringTable<int> _countForID;


		public ContactTypes(Tenant owner)
		{
			tenant = owner;
		}

		private static string nameRefresh = "ContactTypes.Refresh";
		private	bool					Refresh(
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameRefresh); try
			{
				// Loads only once per instance; later changes come from CreateContactType and
				// Delete.
				if (_typeIDs != null)
					return true;
				StringSet typeIDs = new StringSet();
				using (Invocation invocation = Procedures.iServiceContactTypesList.Invoke(context.connection, ierror, context))
				{
					if (invocation == null)
						return false;
					while (invocation.Read())
					{
						string contactTypeID		= invocation.GetString(0);
						string contactTypeName = invocation.GetString(1);
						typeIDs.Add(contactTypeID);
						// Column 0 is the ID and column 1 the name; a repeated name keeps the last
						// ID read.
						_typeIDForName[contactTypeName] = contactTypeID;
					}
				}
				// Assigned only after every row is read, so a failed or thrown load leaves
				// _typeIDs null and the next call runs the query again.
				_typeIDs = typeIDs;
				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		private static string nameTypeCount = "ContactTypes.TypeCount";
		public	bool				TypeCount(
											string									typeID,
											ref int count,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameTypeCount); try
			{
				// Counts for all types come from one query on first use; later calls read the
				// table.
				if (_countForID == null)
				{
					StringTable<int> countForID = new StringTable<int>();
					using (Invocation invocation = Procedures.iServiceContactTypesMemberCount.Invoke(context.connection, ierror, context))
					{
						if (invocation == null)
							return false;
						while (invocation.Read())
						{
							string typeID0			= invocation.GetString(0);
							int count0 = (int) invocation.GetValue(1);
							countForID[typeID0] = count0;
						}
					}
					_countForID = countForID;
				}
				// An ID with no row in the result counts as 0.
				count = _countForID.ContainsKey(typeID) ? _countForID[typeID] : 0;
				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		private static string nameLoadContactType = "ContactTypes.LoadContactType";
		/// <summary>
		/// Strict form of LookForContactType: a missing type is an internal error rather than a
		/// null result.
		/// </summary>
		public	bool				LoadContactType(
											string									typeID,
											ref ContactType					type,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameLoadContactType); try
			{
				if (!LookForContactType(typeID, ref type, ierror, context))
					return false;
				if (type == null)
					return ierror.InternalError(context, "Invalid contact type ID: {0}", typeID);
				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		//typeID invalid => return null
		private static string nameLookForContactType = "ContactTypes.LookForContactType";
		/// <summary>
		/// Checks the cache, then the ID set, before any per-type query; an empty ID or an ID not
		/// in the set returns true with type null. Otherwise the query's first result set gives the
		/// name and its second gives one right ID per row, and a missing second set is an internal
		/// error.
		/// </summary>
		public	bool				LookForContactType(
											string									typeID,
											ref ContactType					type,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameLookForContactType); try
			{
				type = _contactTypes.Get(typeID);
				if (type != null)
					return true;
				if (typeID.EmptyID())
					return true;
				if (!Refresh(ierror, context))
					return false;
				if (!_typeIDs.Has(typeID))
					return true;
				type = new ContactType();
				type.typeID = typeID;
				using (Invocation invocation = Procedures.iServiceContactTypesGetID.Invoke(context.connection, CompareID.StringID(typeID), ierror, context))
				{
					if (invocation == null)
						return false;
					if (!invocation.Read())
						return true;
					type.name = invocation.GetString(0);

					if (!invocation.NextResult())
						return ierror.InternalError(context, "Permission data not present.");
					while (invocation.Read())
					{
						string rightID = invocation.GetString(0);
						type.rightIDs.Add(rightID);
					}
				}
				// Cached only after both result sets were read, so later lookups of this ID skip
				// the query.
				_contactTypes.Add(type);
				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}


		private static string nameLookForContactTypeName = "ContactTypes.LookForContactTypeName";
		/// <summary>
		/// Maps the name to an ID through the table Refresh filled; when that gives an empty ID the
		/// method returns true and leaves type as passed in, otherwise the ID must load.
		/// </summary>
		public	bool				LookForContactTypeName(
											string									name,
											ref ContactType					type,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameLookForContactTypeName); try
			{
				if (!Refresh(ierror, context))
					return false;
				string typeID = _typeIDForName[name];
				if (typeID.EmptyID())
					return true;

				return LoadContactType(typeID, ref type, ierror, context);
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		private static string nameValidateUniqueName = "ContactTypes.ValidateUniqueName";
		/// <summary>
		/// Fails with a user error only when the name already maps to a non-empty ID that differs
		/// from typeIDAllowedToHaveIt, so passing a type's own ID lets it keep its current name.
		/// </summary>
		public	static bool				ValidateUniqueName(
											string									name,
											string				typeIDAllowedToHaveIt,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameValidateUniqueName); try
			{
				if (!context.tenant.contactTypes.Refresh(ierror, context))
					return false;
				string typeID = context.tenant.contactTypes._typeIDForName[name];
				if (typeID.NotEmpty() && typeID.DiffID(typeIDAllowedToHaveIt))
					return ierror.UserError(context, "User type name '{0}' is already in use.", name);

				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		private static string nameValidateContactTypeID = "ContactTypes.ValidateContactTypeID";
		/// <summary>
		/// An empty ID passes only when allowEmpty is set; any other ID must be in the set Refresh
		/// loaded, or a user error is raised.
		/// </summary>
		public  static bool				ValidateContactTypeID(
											string									typeID,
											bool				allowEmpty,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameValidateContactTypeID); try
			{
				if (typeID.EmptyID() && allowEmpty)
					return true;
				if (!context.tenant.contactTypes.Refresh(ierror, context))
					return false;
				if (!context.tenant.contactTypes._typeIDs.Has(typeID))
					return ierror.UserError(context, "Invalid contact type ID: {0}", typeID);

				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		private static string nameValidateContactTypeIDGet = "ContactTypes.ValidateContactTypeID";
		/// <summary>
		/// Validates, then loads the type. When ierror reports a user error after validation, the
		/// load is skipped and true is returned with contactType unchanged, so callers must check
		/// ierror as well as the result.
		/// </summary>
		public  static bool				ValidateContactTypeID(
											string									typeID,
											bool				allowEmpty,
											ref ContactType					contactType,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameValidateContactTypeIDGet); try
			{
				if (typeID.EmptyID() && allowEmpty)
					return true;
				if (!ValidateContactTypeID(typeID, allowEmpty, ierror, context))
					return false;
				if (ierror.HaveUserError())
					return true;
				if (!context.tenant.contactTypes.LoadContactType(typeID, ref contactType, ierror, context))
					return false;

				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}


		private static string nameLoadContactTypeName = "ContactTypes.LoadContactTypeName";
		/// <summary>
		/// Like LookForContactTypeName, but a name that maps to an empty ID is an internal error.
		/// </summary>
		public	bool				LoadContactTypeName(
											string									name,
											ref ContactType					type,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameLoadContactTypeName); try
			{
				if (!Refresh(ierror, context))
					return false;
				string typeID = _typeIDForName[name];
				if (typeID.EmptyID())
					return ierror.InternalError(context, "Invalid contact type name: {0}",name);

				return LoadContactType(typeID, ref type, ierror, context);
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}


		private static string nameGetContactTypeName = "ContactTypes.GetContactTypeName";
		public	bool				GetContactTypeName(
											string									typeID,
											ref string				name,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameGetContactTypeName); try
			{
				if (!Refresh(ierror, context))
					return false;
				// Reverse lookup through the name table; if several names map to the ID the first
				// key returned is used, and null is set when none does.
				string[] names = _typeIDForName.KeysOfItem(typeID);
				name			= names.Length < 1 ? null : names[0];

				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}


		//The type is added to cache and list
		private static string nameCreateContactType = "ContactTypes.CreateType";
		public	bool				CreateContactType(
											string									typeName,
											ref ContactType					type,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameCreateContactType); try
			{
				// Refresh runs first so that _typeIDs and the name table exist before the new type
				// is added to them.
				if (!Refresh(ierror, context))
					return false;

				type = new ContactType();
				type.name = typeName;
				// The procedure returns the new ID, written straight into type.typeID.
				if (!Procedures.iServiceContactTypesAdd.SingleResultString(context.connection, typeName, ref type.typeID, ierror, context))
					return false;

				_contactTypes.Add(type);
				_typeIDs.Add(type.typeID);
				_typeIDForName[type.name] = type.typeID;

				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		private static string nameDelete = "ContactTypes.Delete";
		public	bool				Delete(
											ContactType							type,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameDelete); try
			{
				// The database row is deleted first; the caches change only when that succeeds.
				if (!Procedures.iServiceContactTypesDelete.NoResult(context.connection, CompareID.StringID(type), ierror, context))
					return false;
				_contactTypes.Remove(type);
				_typeIDs.Remove(type.typeID);
				if (_countForID != null)
					_countForID.Remove(type.typeID);
				// The name is mapped to null rather than removed from the table.
				_typeIDForName[type.name] = null;
				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}


		private static string nameContactTypeIDsSorted = "ContactTypes.ContactTypeIDsSorted";
		public	bool					ContactTypeIDsSorted(
											ref List<string>		typeIDs,
											IError				ierror,
											Context				caller)
		{
			Context context = new Context(caller, ref nameContactTypeIDsSorted); try
			{
				// IDs are appended to the list passed in.
				typeIDs = typeIDs.NotNull();
				if (!Refresh(ierror, context))
					return false;
				List<string> names = new List<string>();
				names.AddRange(_typeIDForName.Keys);

				// Sorted by name ignoring case, so the IDs come out in name order, not ID order.
				names.Sort((l, r) => { return String.Compare(l, r, true); });
				foreach (string name in names)
					typeIDs.Add(_typeIDForName[name]);

				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}


		private static string nameGetAccessRights = "ContactTypes.GetAccessRights";
		public	bool				GetAccessRights(
											Contact					contact,
											AccessRights.Right.List accessRights,
											IError					ierror,
											Context					caller)
		{
			Context context = new Context(caller, ref nameGetAccessRights); try
			{
				// A null contact gets the rights of the anonymous contact type, looked up by name.
				if (contact == null)
					return GetAccessRights(ContactType.contactTypeAnonymous, accessRights, ierror, context);

				if (!context.connection.CheckRefresh(ierror, context, contact, tenant.accessRights))
					return false;
				ContactType type = null;
				if (!LoadContactType(contact.typeID, ref type, ierror, context))
					return false;

				// Rights are appended to accessRights one by one; an unknown right ID stops with
				// an internal error and leaves the rights added before it in the list.
				foreach (string rightID in type.rightIDs.Values)
				{
					AccessRights.Right right = tenant.accessRights.rightsByID.Get(rightID);
					if (right == null)
						return ierror.InternalError(context, "Invalid access right ID: {0}", rightID);
					accessRights.Add(right);
				}

				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		private static string nameGetAccessRightsNamed = "ContactTypes.GetAccessRightsNamed";
		/// <summary>
		/// Same resolution for a type given by name; a name without an ID is an internal error from
		/// LoadContactTypeName.
		/// </summary>
		public	bool				GetAccessRights(
											string									contactTypeName,
											AccessRights.Right.List accessRights,
											IError					ierror,
											Context					caller)

		{
			Context context = new Context(caller, ref nameGetAccessRightsNamed); try
			{
				if (!context.connection.CheckRefresh(ierror, context, tenant.accessRights))
					return false;
				ContactType type = null;
				if (!LoadContactTypeName(contactTypeName, ref type, ierror, context))
					return false;

				foreach (string rightID in type.rightIDs.Values)
				{
					AccessRights.Right right = tenant.accessRights.rightsByID.Get(rightID);
					if (right == null)
						return ierror.InternalError(context, "Invalid access right ID: {0}", rightID);
					accessRights.Add(right);
				}

				return true;
			}
			catch (Exception exception) { return ierror.ExceptionError(context, exception); }
		}

		/// <summary>
		/// XML shape holding a name and one rightID element per right; IsNullable false means a
		/// null list is left out rather than written as a nil element.
		/// </summary>
		public class ContactTypesGetByIDResult
		{
			public string name;
			[XmlElement(IsNullable = false, ElementName = "rightID")]
			public List<string> rightIDs = new List<string>();
		}
	}
}
