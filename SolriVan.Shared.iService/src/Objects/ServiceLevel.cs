/*
 * Represents one tenant service level and keeps it in step with the database. Refresh reads its
 * row and resolves the optional interaction and contact property IDs against the tenant's
 * definition caches. Modify writes the new values and runs the status update procedure for the
 * queued and unassigned statuses, then changes the object and its owner's name index. Delete
 * removes the row, then both of the owner's indexes.
 */
using System;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
	public class ServiceLevel : CachedData
	{
		/// <summary>
		/// Indexed by serviceLevelID.
		/// </summary>
		public class List : ByIDList<ServiceLevel>
        {
            public override string GetID(ServiceLevel obj)
            {
                return obj.serviceLevelID;
            }
        }

        /// <summary>
        /// Owner, used to reach the tenant caches and the name and ID indexes.
        /// </summary>
        public ServiceLevels serviceLevels;

		// Owned
		public string serviceLevelID, name;
		public int minutes;
		public InteractionPropertyDefinition interactionProperty;
		public string interactionPropertyValue;
		public ContactPropertyDefinition contactProperty;
		public string contactPropertyValue;

		public ServiceLevel(ServiceLevels owner)
		{
			serviceLevels = owner;
		}

		private static string nameRefresh;
		/// <summary>
		/// Reads this level's row by its ID, then turns the property IDs into definition objects.
		/// </summary>
		public override bool Refresh(Connection connection, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh, "ServiceLevel " + Sample.Pointer.KeepNotNull(serviceLevelID) );
			try
			{
				string interactionPropertyID = null;
				string contactPropertyID = null;
                using (Invocation invocation = Procedures.iServiceServiceLevelsGetByID.Invoke(connection, CompareID.StringID(this), ierror, context))
                {
                    if (invocation == null) return false;
                    // A missing row is an internal error, and the fields keep their old values.
                    if (!invocation.Read()) return ierror.InternalError(context, "No data returned from database.");
                    interactionPropertyID = invocation.GetNullableString(0);
                    interactionPropertyValue = invocation.GetNullableString(1);
                    contactPropertyID = invocation.GetNullableString(2);
                    contactPropertyValue = invocation.GetNullableString(3);
                    minutes = (int)invocation.GetValue(4);
                }
				// A null ID means no property, and the else branch clears any earlier reference.
				if ( interactionPropertyID != null )
				{
					// The definitions are refreshed before the lookup; an ID that is still not
					// found is an internal error.
					if ( !connection.CheckRefresh(ierror, context, serviceLevels.tenant.interactionPropertyDefinitions) ) return false;
					interactionProperty = serviceLevels.tenant.interactionPropertyDefinitions.definitionsByID.Get(interactionPropertyID);
					if ( interactionProperty == null ) return ierror.InternalError(context, "Read invalid interaction property ID from database: {0}", interactionPropertyID);
				}
				else interactionProperty = null;
				if ( contactPropertyID != null )
				{
					if ( !connection.CheckRefresh ( ierror, context, serviceLevels.tenant.contactPropertyDefinitions ) ) return false;
					contactProperty = serviceLevels.tenant.contactPropertyDefinitions.definitionsByID.Get(contactPropertyID);
					if ( contactProperty == null ) return ierror.InternalError(context, "Read invalid contact property ID from database: {0}", contactPropertyID);
				}
				else contactProperty = null;
				return true;
			}
			catch( Exception e )
			{
				return ierror.ExceptionError(context, e);
			}
		}
		private static string nameModify;
        public bool Modify(string newName, InteractionPropertyDefinition interactionProperty, string interactionPropertyValue,
            ContactPropertyDefinition contactProperty, string contactPropertyValue, int minutes, IError ierror, Context caller)
        {
			Context context = new Context ( caller, ref nameModify );
			try
			{
                // All database calls come first, and the fields change only after they all
                // succeed, so a failure leaves the object as it was.
                if (!Procedures.iServiceServiceLevelsModify.NoResult(context.connection, CompareID.StringID(this), newName, CompareID.StringID(interactionProperty), interactionPropertyValue,
                    CompareID.StringID(contactProperty), contactPropertyValue, minutes, ierror, context)) return false;
                // Refreshing statuses makes statusQueued and statusUnassigned available for the
                // two update calls.
                if (!context.connection.CheckRefresh(ierror, context, serviceLevels.tenant.statuses)) return false;
                // With ||, the second update runs only if the first one succeeded.
                if (!Procedures.iServiceServiceLevelsUpdate.NoResult(context.connection, CompareID.StringID(serviceLevels.tenant.statuses.statusQueued), ierror, context)
                    || !Procedures.iServiceServiceLevelsUpdate.NoResult(context.connection, CompareID.StringID(serviceLevels.tenant.statuses.statusUnassigned), ierror, context)) return false;
                // The old key is cleared before the new one is set: when newName equals name, the
                // entry ends up pointing to this object, whereas the reverse order would leave it
                // null.
                serviceLevels.serviceLevelsByName[name] = null;
				name = newName;
				serviceLevels.serviceLevelsByName[name] = this;
				this.interactionProperty = interactionProperty;
				this.interactionPropertyValue = interactionPropertyValue;
				this.contactProperty = contactProperty;
				this.contactPropertyValue = contactPropertyValue;
				this.minutes = minutes;
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameDelete;
        public bool Delete(IError ierror, Context caller)
        {
			Context context = new Context ( caller, ref nameDelete );
			try
			{
                // The database row is deleted first, and the indexes are cleared only if that
                // succeeds.
                if (!Procedures.iServiceServiceLevelsDelete.NoResult(context.connection, CompareID.StringID(this), ierror, context)) return false;
				serviceLevels.serviceLevelsByID.Remove ( this );
				serviceLevels.serviceLevelsByName.Remove ( name );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
        }
    }
}
