/*
 * Keeps a lazily filled cache of action IDs and of parsed actions, both loaded through stored
 * procedures. Refresh loads the full ID set once. LookForAction checks the parsed-action list
 * first, then the ID set, and only for a known ID fetches the XML, parses it with ActionParse and
 * caches the result. LoadAction wraps LookForAction and turns "not found" into an internal error.
 * CreateActionID gets a new ID from the database and adds it to both caches.
 */
using System;
using System.Xml.Serialization;

using SolriVan;
using SolriVan.Shared.Database;
using Sample;
using SolriVan.Shared.iService.Database;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
	public class Actions
	{
		/// <summary>
		/// A null value marks the IDs as not yet loaded, so code that reads this set calls Refresh
		/// first, as LookForAction and CreateActionID do.
		/// </summary>
		public StringSet		actionIDs;
		/// <summary>
		/// Holds only actions whose steps have already been loaded, looked up by ID through Get.
		/// </summary>
		public Action.List		actions 							= new Action.List();
		
		public Actions()
		{
		}
		
		static string			nameRefresh							= "RefreshActionIDs";
		public bool Refresh( IError ierror, Context caller )
		{
			Context			context								= new Context( caller, ref nameRefresh );
			
			try
			{
				// Once loaded, the set is not reloaded here; new IDs enter it only through
				// CreateActionID.
				if ( actionIDs != null ) return true;
				// The set is assigned only after the query succeeds, so a failed query is retried
				// on a later call.
				StringSet ids							= new StringSet();
				using ( Invocation invocation = Procedures.iServiceActionsGetAll.Invoke( context.connection, ierror, context ) )
				{
					// A null invocation ends the call with false and leaves actionIDs null.
					if ( invocation == null ) return false;
					while ( invocation.Read() ) ids.Add( invocation.GetString( 0 ) );
				}
				actionIDs								= ids;
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		
		static string			nameLoadAction						= "LoadAction";
		public bool LoadAction( string actionID, ref Action action, IError ierror, Context caller )
		{
			Context				context								= new Context( caller, ref nameLoadAction );
			
			try
			{
				// LookForAction returns true with a null action for an unknown ID, so the null
				// check below is what makes an unknown ID an error.
				if ( !LookForAction( actionID, ref action, ierror, context ) ) 
					return false;
				if ( action == null ) 
                    return ierror.InternalError( context, "Action ID invalid: {0}", actionID );
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
		
		static string			nameLookForAction					= "LookForAction";
		public bool LookForAction( string actionID, ref Action action, IError ierror, Context caller )
		{
			Context				context								= new Context( caller, ref nameLookForAction );
			
			try
			{
				// A cache hit returns without any database access.
				action									= actions.Get( actionID );
				if ( action != null ) return true;

				if ( !Refresh( ierror, context ) ) 
					return false;

				// An ID the database does not list returns true with action still null; callers
				// tell "not found" from "failed" this way.
				if ( !actionIDs.Has( actionID ) ) return true;

				action									= new Action();
				action.actionID							= actionID;
				// The action is cached only after its XML is read and parsed.
				string xml								= "";
				using ( Invocation invocation = Procedures.iServiceActionsGet.Invoke( context.connection, CompareID.StringID( actionID ), ierror, context ) )
				{
					if ( invocation == null ) 
                        return false;
					// The ID is listed but the row is missing, which is reported as an internal
					// error rather than "not found".
					if ( !invocation.Read() ) 
                        return ierror.InternalError( context, "No data found for Action ID: {0}", actionID );
					xml									= Pointer.KeepNotNull( invocation.GetNullableString( 0 ) );
				}
				ActionParse parse							= new ActionParse();
				if ( !parse.Evaluate( xml, ierror, context ) ) 
					return false;
				// Only the first parsed action's steps are kept; if the XML yields no actions, the
				// Action is cached with the steps a new Action has.
				if ( parse.actions.Count > 0 ) action.steps = parse.actions[0].steps;
				actions.Add( action );
				return true;
			}
			catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}

        #region Add
        static string			nameCreateActionID					= "CreateActionID";
		public bool CreateActionID( Action action, IError ierror, Context caller )
		{
			Context				context								= new Context( caller, ref nameCreateActionID );
			
			try 
			{ 
				// Refresh runs first so that actionIDs is non-null before the Add below.
				if ( !Refresh( ierror, context ) ) 
					return false;

				// The database writes the new ID into action.actionID through the ref argument;
				// the caches are touched only if this call succeeds.
				if ( !Procedures.iServiceActionsAdd.SingleResultString( context.connection, Magic.GetMagic(), ref action.actionID, ierror, context ) ) 
					return false;

                actionIDs.Add( action.actionID );
                actions.Add( action ); 
                return true;
            }
            catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
		}
        #endregion //Add
    }
}
