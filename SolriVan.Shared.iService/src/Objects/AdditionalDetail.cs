/*
 * Models one named list of string values, keyed by listID, together with the operations that
 * change it. Rename, AddValue and RemoveValue each call a stored procedure first and change the
 * in-memory state only when that call succeeds; Rename also rewrites the tenant's name and ID
 * tables kept by Lists. DeleteEffects is a static check run before a list is deleted. It requires
 * two admin access rights, decides from the built-in standard lists whether the list may be
 * deleted, modified or renamed, and collects every contact and interaction property definition
 * that uses the list for a value or a description.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using SolriVan.Shared.Database;
using Sample;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects
{
	public class AdditionalDetail
	{
		public string					listID;
		public string					name;
		/// <summary>
		/// The in-memory copy of the list's values, filled by Lists.LookForList and kept in step by
		/// AddValue and RemoveValue.
		/// </summary>
		public StringSet				values						= new StringSet();
		
		/// <summary>
		/// Lets a ByIDList index details both by listID and by name.
		/// </summary>
		public class List : ByIDList<AdditionalDetail>
		{
			public override string GetID( AdditionalDetail obj ) { return obj.listID; }
			public override string GetName( AdditionalDetail obj ) { return obj.name; }
		}
		
		#region Rename
		static string					nameRename					= "Rename";
		public bool Rename( string newName, IError ierror, Context caller )
		{
			Context						context						= new Context( caller, ref nameRename );
			
			// Rename has no try/catch, so an exception from here on propagates to the caller
			// instead of going through ierror.
			if ( !Database.Procedures.iServiceAdditionalDetailsRename.NoResult( context.connection, CompareID.StringID( this ), newName, ierror, context ) ) return false;
			// The old name's entry must be cleared before name is overwritten. For example,
			// renaming "Colors" to "Colours" sets "Colors"→null, then "Colours"→listID, then
			// listID→"Colours".
			context.tenant.lists._listIDForName[name]				= null;
			name													= newName;
			context.tenant.lists._listIDForName[name]				= listID;
			context.tenant.lists._listNameForID[listID]				= name;
			return true;
		}
		#endregion
        #region AddValue
        static string				nameAddValue						= "AddValue";
		public bool AddValue( string value, IError ierror, Context caller )
		{
			Context					context								= new Context( caller, ref nameAddValue );
			
			try
			{
				if ( !SolriVan.Shared.iService.Database.Procedures.iServiceAdditionalDetailsValuesAdd.NoResult( context.connection, CompareID.StringID( this ), value, ierror, context ) )
					return false;
				// Reached only after the procedure succeeds, so a failed call leaves values
				// unchanged.
				values.Add( value ); 
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion

        #region RemoveValue
        static string				nameRemoveValue						= "RemoveValue";
		public bool RemoveValue( string value, IError ierror, Context caller )
		{
			Context					context								= new Context( caller, ref nameRemoveValue );
			
			try
			{
				if ( !SolriVan.Shared.iService.Database.Procedures.iServiceAdditionalDetailsValuesRemove.NoResult( context.connection, CompareID.StringID( this ), value, ierror, context ) )
					return false;
				// As in AddValue, the local set changes only after the database removal succeeds.
				values.Remove( value ); 
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion

        #region DeleteEffects
        static string					nameDeleteEffects			= "DeleteEffects";
		/// <summary>
		/// The caller supplies result, and the method fills it in place; a false return can leave
		/// it partly filled.
		/// </summary>
		public static bool DeleteEffects( Block block, AdditionalDetail list, Lists.ListsDeleteEffectResult result, IError ierror, Context caller )
		{
			Context						context						= new Context( caller, ref nameDeleteEffects );
			
			try
			{
				AccessRights.Right.List accessRights				= block.MakeValue<AccessRights.Right.List>( "accessRights" );
				Contact					callingAgent				= block.GetLocal<Contact>( "callingAgent" );
				// Both rights are required; a missing one returns the user error before result is
				// touched.
				if ( !accessRights.Has( context.tenant.accessRights.rightTabTopAdminTools.right ) ) return ierror.UserError( context, "Access denied (Tab.Top.AdminTools)." );
				if ( !accessRights.Has( context.tenant.accessRights.rightTabAdminLists.right ) ) return ierror.UserError( context, "Access denied (Tab.Admin.AdditionalDetails)." );

				// These defaults apply to custom lists, and a standard list whose name matches
				// overrides them. For example, "Bool" ends with all three flags false, while
				// "Address Type" cannot be deleted but keeps modify and rename true.
				result.canDelete					= true;
				result.canModify					= true;
				result.canRename					= true;
				foreach ( Lists.Standard item in Lists.standardValues )
				{
					if ( Compare.Comp( item.name, list.name ) ) 
					{
						result.canDelete			= false;
						result.canModify			= item.canModify;
						result.canRename			= item.canModifyName;
					}
				}

				// The definitions collection is refreshed before its IDs are read, and each
				// definition is refreshed before its fields are compared; any failed refresh
				// aborts with false.
				if ( !context.connection.CheckRefresh( ierror, context, context.tenant.contactPropertyDefinitions ) ) return false;
				foreach ( string contactPropertyDefinitionID in context.tenant.contactPropertyDefinitions.definitionsByID.IDs )
				{
					ContactPropertyDefinition	contactPropertyDefinition	= context.tenant.contactPropertyDefinitions.definitionsByID.Get( contactPropertyDefinitionID );
					if ( !context.connection.CheckRefresh( ierror, context, contactPropertyDefinition ) ) return false;
					// The same definition is added to both lists if it uses this list for both its
					// description and its value.
					if ( CompareID.SameID( contactPropertyDefinition.descriptionDetailTypeID, list.listID ) ) 
					{
						ContactPropertyDefinitions.ContactPropertyDefinitionsList	propertyDefinition	= null;
						if ( !ContactPropertyDefinitions.ContactPropertyDefinitionsList.ForProperty( contactPropertyDefinition, ref propertyDefinition, ierror, context ) ) return false;
						result.contactDescriptions.Add( propertyDefinition );
					}
					if ( CompareID.SameID( contactPropertyDefinition.valueDetailTypeID, list.listID ) ) 
					{
						ContactPropertyDefinitions.ContactPropertyDefinitionsList	propertyDefinition	= null;
						if ( !ContactPropertyDefinitions.ContactPropertyDefinitionsList.ForProperty( contactPropertyDefinition, ref propertyDefinition, ierror, context ) ) return false;
						result.contactValues.Add( propertyDefinition );
					}
				}

				// Interaction definitions go through the same refresh-then-compare pass, but here
				// the value link is held in detailTypeID.
				if ( !context.connection.CheckRefresh( ierror, context, context.tenant.interactionPropertyDefinitions ) ) return false;
				foreach ( string interactionPropertyDefinitionID in context.tenant.interactionPropertyDefinitions.definitionsByID.IDs )
				{
					InteractionPropertyDefinition	interactionPropertyDefinition	= context.tenant.interactionPropertyDefinitions.definitionsByID.Get( interactionPropertyDefinitionID );
					if ( !context.connection.CheckRefresh( ierror, context, interactionPropertyDefinition ) ) return false;
					if ( CompareID.SameID( interactionPropertyDefinition.descriptionDetailTypeID, list.listID ) ) 
					{
						InteractionPropertyDefinitions.InteractionPropertyDefinitionsList	propertyDefinition	= null;
						if ( !InteractionPropertyDefinitions.InteractionPropertyDefinitionsList.ForProperty( interactionPropertyDefinition, ref propertyDefinition, ierror, context ) ) return false;
						result.interactionDescriptions.Add( propertyDefinition );
					}
					if ( CompareID.SameID( interactionPropertyDefinition.detailTypeID, list.listID ) ) 
					{
						InteractionPropertyDefinitions.InteractionPropertyDefinitionsList	propertyDefinition	= null;
						if ( !InteractionPropertyDefinitions.InteractionPropertyDefinitionsList.ForProperty( interactionPropertyDefinition, ref propertyDefinition, ierror, context ) ) return false;
						result.interactionValues.Add( propertyDefinition );
					}
				}
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion
	}
}
