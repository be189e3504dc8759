/*
 * Holds one contact type, made up of its ID, its display name and the set of right IDs it grants.
 * Rename, GrantRight and RemoveRight call a stored procedure first and change the in-memory state
 * only after the call succeeds. The comparison and agent checks return success as their bool
 * result and deliver the answer through a ref parameter.
 */
using System;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using Procedures = SolriVan.Shared.iService.Database.Procedures;
namespace SolriVan.Shared.iService.Objects
{
	public class ContactType
	{
		public string typeID;
		public string name;
		public Sample.StringSet rightIDs = new Sample.StringSet();

		public class List :
			ByIDList<ContactType>
		{
			public override string GetID(ContactType obj)
			{
				return obj.typeID;
			}
		}

		/// <summary>
		/// Names of the built-in contact types.
		/// </summary>
		public static readonly string contactTypeAnonymous = "Anonymous";
		public static readonly string contactTypeCustomer = "Customer";
		public static readonly string contactTypeCSR = "CSR";
		public static readonly string contactTypeCSRManager = "CSR Manager";
		public static readonly string contactTypeAdmin = "Administrator";
		public static readonly string contactTypeSuperUser = "Super User";
		public static readonly string contactTypeQACSR = "QA CSR";
		public static readonly string contactTypeQAManager = "QA Manager";

		public ContactType()
		{
		}

		private static string nameRename;
		public bool Rename(string newName, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRename);
			if (!Procedures.iServiceContactTypesRename.NoResult(context.connection, CompareID.StringID(this), newName, ierror, context))
				return false;
			// Clears the old name's mapping before the name changes; then the new name points at
			// this typeID. If the new name equals the old one, the mapping ends up pointing at
			// typeID again.
			context.tenant.contactTypes._typeIDForName[name] = null;
			name = newName;
			context.tenant.contactTypes._typeIDForName[name] = typeID;
			return true;
		}
		private static string nameGrantRight;
		public bool GrantRight(string rightID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGrantRight);
			try
			{
				// The local rightIDs set is updated only after the database call succeeds, which
				// keeps it matching the stored permissions.
				if (!Procedures.iServicePermissionsGrant.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(rightID), ierror, context))
					return false;
				rightIDs.Add(rightID);
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(context, x);
			}
		}
		private static string nameRemoveRight;
		public bool RemoveRight(string rightID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRemoveRight);
			try
			{
				if (!Procedures.iServicePermissionsRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(rightID), ierror, context))
					return false;
				rightIDs.Remove(rightID);
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(context, x);
			}
		}

		private static string nameIsGreaterThan;
		/// <summary>
		/// Greater means a strict superset of type's rights. {A,B} against {A} gives true, {A}
		/// against {A,B} gives false, {A,C} against {A,B} gives false because B is missing, and
		/// equal sets give false. A null type always gives true.
		/// </summary>
		public bool IsGreaterThan(ContactType type, ref bool isGreater, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameIsGreaterThan);
			try
			{
				if (type == null)
				{
					// everyone is greater than none
					isGreater = true;
					return true;
				}
				// check for removed rights
				foreach (string id in type.rightIDs.Values)
				{
					if (!rightIDs.Has(id))
					{
						isGreater = false;
						return true;
					}
				}
				// check for added rights
				foreach (string id in rightIDs.Values)
				{
					if (!type.rightIDs.Has(id))
					{
						isGreater = true;
						return true;
					}
				}
				// we found two identical types
				isGreater = false;
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(context, x);
			}
		}

		private static string nameIsAgentType;
		public bool IsAgentType(ref bool isAgentType, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameIsAgentType);
			try
			{
				// Refreshes the tenant's access rights before reading agentRights.
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.accessRights))
					return false;
				// Tests agentRights with a predicate that checks whether this type's rightIDs
				// contains each right's rightID.
				isAgentType = SolriVan.String.Has(context.tenant.accessRights.agentRights,
					(AccessRights.SystemRight right) =>
					{
						return rightIDs.Has(right.right.rightID);
					});
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(context, x);
			}
		}

		private static string nameIsChatAgentType;
		public bool IsChatAgentType(ref bool isChatAgentType, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameIsChatAgentType);
			try
			{
				// Same check as IsAgentType, but against the chat agent rights.
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.accessRights))
					return false;
				isChatAgentType = SolriVan.String.Has(context.tenant.accessRights.agentRightsChat,
					(AccessRights.SystemRight right) =>
					{
						return rightIDs.Has(right.right.rightID);
					});
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(context, x);
			}
		}
	}
}
