/*
 * Holds a tenant-level cache of additional-detail lists: the set of all list IDs, two lookup
 * tables between ID and name, and the AdditionalDetail objects whose values have been loaded.
 * Refresh fills the IDs and names once. LookForList and LoadDetail then load one list's values on
 * demand and cache them. Static validators check name uniqueness and ID existence against that
 * cache. Create and Delete call the database first and then bring the caches into line; Delete
 * also unlinks the property definitions that pointed at the list. The file also defines the
 * built-in Standard lists, with their modify and rename flags, and the XML-serialised result
 * shapes that callers return.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using SolriVan.Shared.Database;
using Sample;
using SolriVan.Shared.iService.Database;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
	public class Lists
	{
		/// <summary>
		/// A null value marks the cache as not loaded; every reader in this class calls Refresh
		/// before using it, except Delete.
		/// </summary>
		public 		StringSet				_listIDs;
		/// <summary>
		/// Kept in step with _listIDForName by Refresh, CreateAdditionalDetail, Delete and
		/// AdditionalDetail.Rename; removals write null instead of deleting the key.
		/// </summary>
		public 		StringTable<string>		_listNameForID		= new StringTable<string>();
		public 		StringTable<string>		_listIDForName		= new StringTable<string>();
		/// <summary>
		/// Only lists whose values have been read from the database, added by LookForList and
		/// CreateAdditionalDetail.
		/// </summary>
		public 		AdditionalDetail.List	_lists				= new AdditionalDetail.List();

		#region AdditionalDetailsGetAllResult
		public class AdditionalDetailsGetAllResult
		{
			/// <summary>
			/// ElementName "detail" serialises each entry as a repeated detail element, with no
			/// wrapping element around the list.
			/// </summary>
			[XmlElement(IsNullable=false,ElementName="detail")]			public List<AdditionalDetailsList>		details			= new List<AdditionalDetailsList>();
		}
		#endregion
		#region AdditionalDetailsGetByIDResult
		public class AdditionalDetailsGetByIDResult
		{
			/// <summary>
			/// Each value is written as its own repeated value element, next to a single name
			/// element.
			/// </summary>
			[XmlElement(IsNullable=false,ElementName="value")]			public List<string>		values			= new List<string>();
			public string												name;
		}
		#endregion

		#region AdditionalDetailsList
		public class AdditionalDetailsList
		{
			public string detailID;
			public string name;

			#region DetailList
			static string					nameDetailListIDs					= "DetailListIDs";
			/// <summary>
			/// Adds one entry per given ID, in the given order, with the name taken from
			/// _listNameForID after Refresh; entries are appended to result, not replacing what it
			/// already holds.
			/// </summary>
			public static bool DetailList( IEnumerable< string > listIDs, List< AdditionalDetailsList > result, IError ierror, Context caller )
			{
				Context						context								= new Context( caller, ref nameDetailListIDs );
				
				try
				{
					if ( !context.tenant.lists.Refresh( ierror, context ) ) return false;
					foreach ( string listID in listIDs )
					{
						AdditionalDetailsList	list			= new AdditionalDetailsList();
						result.Add( list );
						list.detailID						= listID;
						list.name							= context.tenant.lists._listNameForID[listID];
					}
					return true;
				}
				catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
			}
			#endregion
		}
		#endregion

		#region ListsDeleteEffectResult
		/// <summary>
		/// Filled by AdditionalDetail.DeleteEffects: the property definitions that use a list, plus
		/// whether the list may be deleted, modified or renamed.
		/// </summary>
		public class ListsDeleteEffectResult
		{
			[XmlElement(IsNullable=false,ElementName="contactValues")]			public List<ContactPropertyDefinitions.ContactPropertyDefinitionsList>	contactValues			= new List<ContactPropertyDefinitions.ContactPropertyDefinitionsList>();
			[XmlElement(IsNullable=false,ElementName="contactDescriptions")]	public List<ContactPropertyDefinitions.ContactPropertyDefinitionsList>	contactDescriptions		= new List<ContactPropertyDefinitions.ContactPropertyDefinitionsList>();
			[XmlElement(IsNullable=false,ElementName="interactionValues")]		public List<InteractionPropertyDefinitions.InteractionPropertyDefinitionsList>	interactionValues		= new List<InteractionPropertyDefinitions.InteractionPropertyDefinitionsList>();
			[XmlElement(IsNullable=false,ElementName="interactionDescriptions")]public List<InteractionPropertyDefinitions.InteractionPropertyDefinitionsList>	interactionDescriptions	= new List<InteractionPropertyDefinitions.InteractionPropertyDefinitionsList>();
			public bool															canDelete;
			public bool															canModify;
			public bool															canRename;
		}
		#endregion

		#region Standard
		/// <summary>
		/// A built-in list: canModify governs its values, canModifyName its name, and each Value
		/// carries its own canModify; valueTable indexes the values by their string.
		/// </summary>
		public class Standard
		{
			#region Value
			public class Value
			{
				public string						value;
				public bool							canModify;

				public Value( string value, bool canModify )
				{
					this.value				= value;
					this.canModify			= canModify;
				}
			}
			#endregion

			public 	bool							canModify;
			public 	string							name;
			public 	bool							canModifyName;
			public 	Value[]							values;
			public	Hashtable< string, Value >		valueTable				= new Hashtable< string, Value >();

			public Standard( bool canModify, string name, bool canModifyName, params Value[] values )
			{
				this.canModify				= canModify;
				this.name					= name;
				this.canModifyName			= canModifyName;
				this.values					= values;
				foreach ( Value item in values ) valueTable.Add( item.value, item );
			}
		}

		/// <summary>
		/// These two values have their own fields so they can be referenced directly as well as
		/// through the list.
		/// </summary>
		public static	Standard.Value		customerTypeCustomer	= new Standard.Value( "Customer", false );
		public static	Standard.Value		customerTypeSpam		= new Standard.Value( "Spam", false );
		/// <summary>
		/// "Customer Type" may have its values changed but cannot be renamed, and none of its four
		/// built-in values may be modified.
		/// </summary>
		public static	Standard			standardValueCustomerType		= new Standard(
			true, "Customer Type", false,
				customerTypeCustomer,
				new Standard.Value("Agent", false),
				customerTypeSpam, 
				new Standard.Value("Vendor", false)
		);

		/// <summary>
		/// "Bool" allows neither changes to its values nor a rename.
		/// </summary>
		public static	Standard			standardValueBoolean			= new Standard(
			false, "Bool", false,
				new Standard.Value("True", false),
				new Standard.Value("False", false)
		);

		public static	Standard			standardValueAddressType		= new Standard(
			true, "Address Type", true,
				new Standard.Value("Home", true),
				new Standard.Value("Work", true)
		);

		public static	Standard			standardValuePhoneNumberType		= new Standard(
			true, "Phone Number Type", true,
				new Standard.Value("Home", true),
				new Standard.Value("Work", true),
				new Standard.Value("Mobile", true),
				new Standard.Value("Fax", true)
		);

		public static	Standard			standardValueArticleUseCode			= new Standard(
			true, "Article Use Code", true,
				new Standard.Value("en", true)
		);

		/// <summary>
		/// AdditionalDetail.DeleteEffects scans this array by list name to decide what a list
		/// allows.
		/// </summary>
		public static Standard[]	standardValues		= new Standard[] { standardValueCustomerType, standardValueBoolean, standardValueAddressType, standardValuePhoneNumberType, standardValueArticleUseCode };
		#endregion

		#region Refresh
		static string					nameRefresh						= "RefreshListIDs";
		public bool Refresh( IError ierror, Context caller )
		{
			Context						context							= new Context( caller, ref nameRefresh );
			
			try
			{
				// Once loaded, the cache is not reloaded here; later changes reach it only through
				// the create, delete and rename methods.
				if ( _listIDs != null ) return true;
				// Assigned only after the query completes, so a failed query leaves the cache
				// unloaded and a later call loads it again.
				StringSet						listIDs			= new StringSet();
				using ( Invocation invocation = Procedures.iServiceAdditionalDetailsList.Invoke( context.connection, ierror, context ) )
				{
					if ( invocation == null ) return false;
					while ( invocation.Read() ) 
					{ 
						string					listID			= invocation.GetString( 0 ); 
						string					name			= invocation.GetString( 1 );
						listIDs.Add( listID ); 
						// If two rows share a name, the later row's ID wins in this table, while
						// both IDs stay in the set.
						_listIDForName[name]				= listID;
						_listNameForID[listID]				= name;
					}
					_listIDs						= listIDs;
					return true;
				}
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion

        #region LoadDetail
        static string					nameLoadDetail						= "LoadDetail";
		public bool LoadDetail( string listID, ref AdditionalDetail list, IError ierror, Context caller )
		{
			Context						context								= new Context( caller, ref nameLoadDetail );
			
			try
			{
				if ( !LookForList( listID, ref list, ierror, context ) ) return false;
				// LookForList returns true with a null list for an unknown or empty ID, so that
				// case becomes an internal error here.
				if ( list == null ) return ierror.InternalError( context, "List ID invalid: {0}", listID );
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion

		#region LookForList
		static string					nameLookForList						= "LookForList";
		public bool LookForList( string listID, ref AdditionalDetail list, IError ierror, Context caller )
		{
			// The context is also given a "List <id>" label, with a null ID kept non-null by
			// Pointer.KeepNotNull.
			Context						context								= new Context( caller, ref nameLookForList, "List " + Pointer.KeepNotNull( listID ) );
			
			try
			{
				// A cached list returns at once; an empty ID then returns true with list null,
				// without touching the database.
				list									= _lists.Get( listID );
				if ( list != null ) return true;

				if ( CompareID.EmptyID( listID ) ) return true;

				if ( !Refresh( ierror, context ) ) return false;
				// An ID the database does not list returns true with list still null, which means
				// "not found", not a failure.
				if ( !_listIDs.Has( listID ) ) return true;

				list									= new AdditionalDetail();
				list.listID								= listID;
				// The name comes from the table Refresh filled; the values are read one per row
				// below.
				list.name								= _listNameForID[listID];		
				using ( Invocation invocation = Procedures.iServiceAdditionalDetailsValuesGetForType.Invoke( context.connection, CompareID.StringID( listID ), ierror, context ) )
				{
					if ( invocation == null ) return false;
					while ( invocation.Read() ) { list.values.Add( invocation.GetString( 0 ) ); }
				}
				// The list is cached only after all its values were read; a failed invocation
				// returns false before this point.
				_lists.Add( list );
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion
        #region ValidateUniqueness
        static string					nameValidateUniqueness				= "ValidateUniqueness";
		/// <summary>
		/// listIDAllowedToHaveIt lets a list keep its own name. If "Colors" belongs to ID A,
		/// passing A succeeds, while passing B gives the "already in use" user error.
		/// </summary>
		public static bool ValidateUniqueness( string name, string listIDAllowedToHaveIt, IError ierror, Context caller )
		{
			Context						context								= new Context( caller, ref nameValidateUniqueness );
			
			try
			{
				if ( !context.tenant.lists.Refresh( ierror, context ) ) return false;
				string							listID					= context.tenant.lists._listIDForName[name];
				if ( CompareID.NotEmpty( listID ) && CompareID.DiffID( listID, listIDAllowedToHaveIt ) ) return ierror.UserError( context, "Additional Detail name '{0}' is already in use.", name );
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion
		#region ValidateDetailID
		static string					nameValidateDetailID				= "ValidateDetailID";
		public static bool ValidateDetailID( string listID, bool allowEmpty, IError ierror, Context caller )
		{
			Context						context								= new Context( caller, ref nameValidateDetailID );
			
			try
			{
				// An empty ID passes only when allowEmpty is set; otherwise it reaches the
				// membership check below and fails there.
				if ( CompareID.EmptyID( listID ) && allowEmpty ) return true;
				if ( !context.tenant.lists.Refresh( ierror, context ) ) return false;
				// An unknown ID is a user error, not an internal one, so the caller can show it.
				if ( !context.tenant.lists._listIDs.Has( listID ) ) return ierror.UserError( context, "Invalid additional detail ID: {0}", listID );
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion
		#region ValidateDetailID
		static string					nameValidateDetailIDGet				= "ValidateDetailIDGet";
		/// <summary>
		/// This overload also loads the matching AdditionalDetail into detail once the ID checks
		/// out.
		/// </summary>
		public static bool ValidateDetailID( string listID, bool allowEmpty, ref AdditionalDetail detail, IError ierror, Context caller )
		{
			Context						context								= new Context( caller, ref nameValidateDetailIDGet );
			
			try
			{
				// For an allowed empty ID, detail is left as the caller passed it.
				if ( CompareID.EmptyID( listID ) && allowEmpty ) return true;
				if ( !ValidateDetailID( listID, allowEmpty, ierror, context ) ) return false;
				// If the check recorded a user error, the method returns true without loading,
				// leaving that error on ierror and skipping the internal error LoadDetail would
				// add.
				if ( ierror.HaveUserError() ) return true;
				if ( !context.tenant.lists.LoadDetail( listID, ref detail, ierror, context ) ) return false;
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion

		#region GetDetailName
		static string					nameGetDetailName					= "GetDetailName";
		public bool GetDetailName( string listID, ref string name, IError ierror, Context caller )
		{
			Context						context								= new Context( caller, ref nameGetDetailName );
			
			try
			{
				if ( !Refresh( ierror, context ) ) return false;
				// The name is read straight from the table after Refresh, with no check that the
				// ID exists.
				name						= _listNameForID[listID];
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion

		#region DetailNameCompare
		/// <summary>
		/// Compares the two IDs by their names, ignoring case; Sort in DetailIDsSorted uses it as
		/// its comparison.
		/// </summary>
		int DetailNameCompare( string leftID, string rightID ) { return string.Compare( _listNameForID[leftID], _listNameForID[rightID], true ); }
		#endregion
		static string					nameDetailIDsSorted					= "DetailIDsSorted";
		public bool DetailIDsSorted( ref List< string > listIDs, IError ierror, Context caller )
		{
			Context						context								= new Context( caller, ref nameDetailIDsSorted );
			
			try
			{
				// All known IDs are appended to whatever listIDs already holds, and the whole list
				// is then sorted.
				listIDs					= listIDs.NotNull();
				if ( !Refresh( ierror, context ) ) return false;
				listIDs.AddRange( _listIDs.Values );
				// For example, IDs A named "beta" and B named "Alpha" come out as B, A.
				listIDs.Sort( DetailNameCompare );
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}

		#region CreateAdditionalDetail
		static string					nameCreateAdditionalDetail				= "CreateAdditionalDetail";
		public bool CreateAdditionalDetail( string detailName, ref AdditionalDetail type, IError ierror, Context caller )
		{
			Context						context								= new Context( caller, ref nameCreateAdditionalDetail );
			
			try
			{
				// Refresh runs first so that _listIDs is non-null before the Add below.
				if ( !Refresh( ierror, context ) ) return false;
				type										= new AdditionalDetail();
				type.name									= detailName;
				// The database returns the new ID through the ref into type.listID; the four
				// caches are updated only after this succeeds.
				if ( !Procedures.iServiceAdditionalDetailsAdd.SingleResultString( context.connection, detailName, ref type.listID, ierror, context ) )
					return false;

				_lists.Add( type );
				_listIDs.Add( type.listID );
				_listIDForName[detailName]					= type.listID;
				_listNameForID[type.listID]					= detailName;
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion

		#region Delete
		static string					nameDelete					= "Delete";
		public bool Delete( AdditionalDetail list, IError ierror, Context caller )
		{
			Context						context								= new Context( caller, ref nameDelete );
			
			try
			{
                // The database row goes first; the caches and property definitions are changed
                // only if it succeeds.
                if ( !Database.Procedures.iServiceListsDelete.NoResult( context.connection, CompareID.StringID( list ), ierror, context ) )
					return false;

                _listIDs.Remove( list.listID );
                _lists.Remove( list );
                // Both tables are cleared by writing null under the old keys rather than removing
                // them.
                _listIDForName[list.name]					= null;
                _listNameForID[list.listID]					= null;

				// Contact definitions that used the list for values fall back to the "text"
				// special type, and description links are simply cleared; this method makes no
				// database call for these changes.
				foreach ( ContactPropertyDefinition contactPropertyDefinition in context.tenant.contactPropertyDefinitions.definitionsByID.Items )
				{
					if ( CompareID.SameID( contactPropertyDefinition.valueDetailTypeID, list.listID ) )
					{
						contactPropertyDefinition.valueDetailTypeID			= null;
						contactPropertyDefinition.valueSpecialType			= "text";
					}
					if ( CompareID.SameID( contactPropertyDefinition.descriptionDetailTypeID, list.listID ) )
					{
						contactPropertyDefinition.descriptionDetailTypeID	= null;
					}
				}

				// Interaction definitions are unlinked the same way, with detailTypeID as the
				// value link.
				foreach ( InteractionPropertyDefinition interactionPropertyDefinition in context.tenant.interactionPropertyDefinitions.definitionsByID.Items )
				{
					if ( CompareID.SameID( interactionPropertyDefinition.detailTypeID, list.listID ) )
					{
						interactionPropertyDefinition.detailTypeID			= null;
						interactionPropertyDefinition.valueSpecialType		= "text";
					}
					if ( CompareID.SameID( interactionPropertyDefinition.descriptionDetailTypeID, list.listID ) )
					{
						interactionPropertyDefinition.descriptionDetailTypeID	= null;
					}
				}
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		#endregion
	}
}
