/*
 * Caches two kinds of interaction history search for one Interactions owner: the thread roots for
 * a contact and the children of a thread parent. Each result computes itself by calling one of two
 * stored procedures, chosen by the param's myAccount flag. It then passes the returned result sets
 * to ReadSearchResults, which builds a Row.List keyed by interaction ID. The sets are read in a
 * fixed order (interactions, tags, composition subjects, email subjects, then optional interaction
 * and thread root properties), so each later set finds rows made by the first. Both searchers keep
 * the same owner, through which the my-account path reaches the tenant's statuses.
 */
using System;
using System.Collections.Generic;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Interaction history cache and supporting structures.
	/// This is cache object.
	/// </summary>
	public class InteractionHistory
	{
		// Public access to embedding caches.
		public Interactions interactions;
		/// <summary>
		/// Each searcher is a CachedResult cache for its own result and param types; ComputeResult
		/// reaches the tenant's statuses through the searcher's interactions field.
		/// </summary>
		public ThreadsSearcher threads;
		public ChildrenSearcher children;


		/// <summary>
		/// Both searchers get the same owner, so threads and children searches share one tenant.
		/// </summary>
		public InteractionHistory (Interactions owner)
		{
			interactions = owner;
			threads = new ThreadsSearcher (owner);
			children = new ChildrenSearcher (owner);
		}




		/// <summary>
		/// Interaction History Row.
		/// </summary>
		public class Row
		{	public string interactionID;
			/// <summary>
			/// Set from the first result set, together with parentID, threadRootID, statusID,
			/// typeID, resolvedTime and customerID; subject comes from the composition and email
			/// sets, tags and properties from the sets after them.
			/// </summary>
			public DateTime timeStamp;
			public string parentID;
			public string threadRootID;
			public string statusID;
			public string typeID;
			/// <summary>
			/// Null when the database column is null, which is read through GetNullableValue.
			/// </summary>
			public Nullable<DateTime> resolvedTime;
			public string customerID;
			public string subject;
			/// <summary>
			/// Stays null unless the search returned the optional property result sets; then it
			/// holds one SetProperty per property ID.
			/// </summary>
			public List<SolriVan.Shared.iService.Objects.Properties.SetProperty> properties;
			public Sample.StringSet tags = new Sample.StringSet();
			/// <summary>
			/// Keyed by interactionID, which lets ReadSearchResults find the same row again while
			/// reading each later result set.
			/// </summary>
			public class List : ByIDList<Row> { public override string GetID (Row obj) { return obj.interactionID; } }
		}


		/// <summary>
		/// Common parameter parts for both searchers.
		/// </summary>
		public abstract class Param
		{	// Search for the history of this person.
			/// <summary>
			/// True selects the my-account procedures, which also take the sent,
			/// sent-waiting-reply, public-note and private-note status IDs; false selects the
			/// history procedures.
			/// </summary>
			public bool myAccount;
			public Contact searcher;
		}




		#region Build Queries

		private static string nameSetupTables;
		/// <summary>
		/// Creates the #access and #AllIDs temporary tables on the context's connection and returns
		/// false when the command reports failure.
		/// </summary>
		private static bool SetupTables (Param param, IError ierror, Context caller)
		{	Context context = new Context (caller, ref nameSetupTables);
			try
			{
				if (!context.connection.NonQueryCommand
				(		"CREATE TABLE #access ( [segmentID] [int] )" +
					"\r\n                          CREATE TABLE #AllIDs ( [interactionID] [int] )"
				,		false, ierror, context))
					return false;
				return true;
			}
			catch (Exception caught) { return ierror.ExceptionError (context, caught); }
		}
		#endregion

		#region Read Results Table

		private static string nameReadSearchResults;
		// Reads the result sets of a history search invocation into the rows.
		public static bool ReadSearchResults (SolriVan.Shared.Database.Invocation invocation,
			Row.List rows, IError ierror, Context caller)
		{	Context context = new Context (caller, ref nameReadSearchResults);
			try
			{	if (invocation == null) return false;
				// First result set: one record per interaction; when an ID is already in rows the
				// record is skipped, so the first occurrence's fields are kept.
				while (invocation.Read ())
				{
					string interactionID = invocation.GetString (0);
					Row row = rows.Get (interactionID);
					if (row == null)
					{	row = new Row ();
						row.interactionID = interactionID;
						row.parentID = invocation.GetNullableString (1);
						row.threadRootID = invocation.GetNullableString (2);
						row.statusID = invocation.GetString (3);
						row.customerID = invocation.GetString (4);
						row.timeStamp = (DateTime) invocation.GetValue (5);
						row.typeID = invocation.GetString (6);
						row.resolvedTime = invocation.GetNullableValue <DateTime> (7);
						rows.Add (row);
					}
				}
				// Second result set: tag pairs of interaction ID and tag, added to the row's tag
				// set.
				if (!invocation.NextResult ()) return ierror.InternalError (context, "No interaction tag result found.");
				while (invocation.Read ())
				{
					string interactionID = invocation.GetString (0);
					Row row = rows.Get (interactionID);
					string tag =  invocation.GetString (1);
					row.tags.Add (tag);
				}
				// Third result set: the subject of each interaction's composition.
				if (!invocation.NextResult ()) return ierror.InternalError (context, "No composition result found.");
				while (invocation.Read ())
				{
					string interactionID = invocation.GetString (0);
					Row row = rows.Get (interactionID);
					// Every record here must name an interaction from the first set, otherwise
					// reading stops with an internal error.
					if (row == null) return ierror.InternalError (context, "Read invalid composition record ID: {0}", interactionID);
					row.subject = invocation.GetNullableString (1);
				}
				// Fourth result set: email subjects, merged into the subject the composition set
				// may already have set.
				if (!invocation.NextResult ()) return ierror.InternalError (context, "No email result found.");
				while (invocation.Read ())
				{
					string interactionID = invocation.GetString (0);
					Row row = rows.Get (interactionID);
					if (row == null) return ierror.InternalError (context, "Read invalid email record ID: {0}", interactionID);
					row.subject = Sample.Pointer.KeepNotNull (row.subject, invocation.GetNullableString (1));
				}
				
				// The property sets are optional; without a fifth result set every row's
				// properties field stays null.
				if (invocation.NextResult ())
				{
					// Every row gets an empty list first, so rows with no property records end up
					// with an empty list instead of null.
					foreach (Row row in rows.Items)
						row.properties = new List<Properties.SetProperty> ();
						
					Row currentRow = null;
					Properties.SetProperty currentSet = null;
					while (invocation.Read ())
					{
						string interactionID = invocation.GetString (0);
						string propertyID = invocation.GetString (1);
						string detailTypeID = invocation.GetNullableString (2);
						DateTime? dateTime = invocation.GetNullableValue <DateTime> (3);
						DateTime? insertTime = invocation.GetNullableValue <DateTime> (4);
						int? integerValue = invocation.GetNullableValue <int> (5);
						decimal? number = invocation.GetNullableValue <decimal> (6);
						string value = invocation.GetNullableString (7);
						// Records are grouped by checking only against the previous one, so each
						// interaction's records must come together. For example, rows A, A, B
						// switch currentRow once; A, B, A would make A's second group a separate
						// SetProperty.
						if (currentRow == null || SolriVan.CompareID.DiffID (currentRow.interactionID, interactionID))
						{	currentRow = rows.Get (interactionID);
							currentSet = null;
						}
						// A new SetProperty starts whenever the property ID changes within the
						// current interaction, so consecutive values of one property share a set.
						if (currentSet == null || SolriVan.CompareID.DiffID (currentSet.propertyID, propertyID))
						{	currentSet = new Properties.SetProperty ();
							currentSet.propertyID = propertyID;
							currentRow.properties.Add (currentSet);
						}
						currentSet.values.Add (new SolriVan.Shared.iService.Objects.Properties.PropertyValue (value, detailTypeID, dateTime, insertTime, integerValue, number));
					}
					// Resetting here makes the thread root loop start a fresh group instead of
					// joining its first record to the last property set.
					currentRow = null;
					currentSet = null;	
					// Once property data is present, the thread root property set must follow; its
					// values are appended to the same rows' properties lists.
					if (!invocation.NextResult ()) return ierror.InternalError (context, "No thread root property data.");
					while (invocation.Read ())
					{
						string interactionID = invocation.GetString (0);
						string propertyID = invocation.GetString (1);
						string detailTypeID = invocation.GetNullableString (2);
						DateTime? dateTime = invocation.GetNullableValue <DateTime> (3);
						DateTime? insertTime = invocation.GetNullableValue <DateTime> (4);
						int? integerValue = invocation.GetNullableValue <int> (5);
						decimal? number = invocation.GetNullableValue <decimal> (6);
						string value = invocation.GetNullableString (7);
						if (currentRow == null || SolriVan.CompareID.DiffID (currentRow.interactionID, interactionID))
						{	currentRow = rows.Get (interactionID);
							currentSet = null;
						}
						if (currentSet == null || SolriVan.CompareID.DiffID (currentSet.propertyID, propertyID))
						{	currentSet = new Properties.SetProperty ();
							currentSet.propertyID = propertyID;
							currentRow.properties.Add (currentSet);
						}
						currentSet.values.Add (new SolriVan.Shared.iService.Objects.Properties.PropertyValue (value, detailTypeID, dateTime, insertTime, integerValue, number));
					}
				}
				return true;
			}
			catch (Exception caught) { return ierror.ExceptionError (context, caught); }
		}
		#endregion


		/// <summary>
		/// Search cache for searching thread roots.
		/// </summary>
		public class ThreadsSearcher : CachedResult.Cache <ThreadsResults, ThreadsParam, ThreadsSearcher>
		{	public ThreadsSearcher (Interactions owner) { interactions = owner; }
			/// <summary>
			/// Back pointer to owning cache.
			/// </summary>
			public Interactions interactions;
		}
		/// <summary>
		/// Search cache for searching thread childred.
		/// </summary>
		public class ChildrenSearcher : CachedResult.Cache <ChildrenResults, ChildrenParam, ChildrenSearcher>
		{	public ChildrenSearcher (Interactions owner) { interactions = owner; }
			/// <summary>
			/// Back pointer to owning cache.
			/// </summary>
			public Interactions interactions;
		}




		#region Search Parameters definitions
		/// <summary>
		/// Parameter for searching thread children.
		/// </summary>
		public class ChildrenParam : Param
		{	/// <summary>
			/// Show children of this thread parent.
			/// </summary>
			public Interaction parent;
			public ChildrenParam (Interaction parent, bool myAccount, Contact searcher)
			{	this.parent = parent;
				this.searcher = searcher;
				this.myAccount = myAccount;
			}
		}


		/// <summary>
		/// Parameter for searching thread roots.
		/// </summary>
		public class ThreadsParam : Param
		{	/// <summary>
			/// Contact (from address) from who to find history.
			/// </summary>
			public Contact subject;
			public ThreadsParam (Contact subject, bool myAccount, Contact searcher)
			{	this.subject = subject;
				this.searcher = searcher;
				this.myAccount = myAccount;
			}
		}
		#endregion


		#region Search Results Definitions

		/// <summary>
		/// Cache for full computed search for interactions.
		/// </summary>
		public class ThreadsResults : CachedResult.Result <ThreadsResults, ThreadsParam, ThreadsSearcher>
		{	private static string nameComputeResult;

			/// <summary>
			/// Result container for Threads Results (thread roots).
			/// </summary>
			public Row.List rows = new Row.List ();


			/// <summary>
			/// This gets called when this object must really recompute its result.
			/// So, actually do recompute result here.
			/// </summary>
			public override bool ComputeResult (ThreadsSearcher cache, ThreadsParam param,
				IError ierror, Context caller)
			{	Context context = new Context (caller, ref nameComputeResult);
				try
				{
					rows = new Row.List ();
					// The my-account call passes the subject contact plus four status IDs; the
					// history call passes the searcher and then the subject contact.
					if (param.myAccount)
					{	Statuses statuses = cache.interactions.tenant.statuses;
						// The statuses are refreshed first, because their IDs are passed into the
						// procedure below.
						if (!context.connection.CheckRefresh (ierror, context, statuses))
							return false;
						using (SolriVan.Shared.Database.Invocation invocation = iServiceInteractionsMyAccountThreads.Invoke
						(	context.connection,
							CompareID.StringID (param.subject), CompareID.StringID (statuses.statusSent),
							CompareID.StringID (statuses.statusSentWaitingReply), CompareID.StringID (statuses.statusPublicNote),
							CompareID.StringID (statuses.statusPrivateNote), ierror, context
						))
						{	if (invocation == null) return false;
							// rows starts as a new list above, so no entries or first-set fields
							// from an earlier computation remain.
							if (!InteractionHistory.ReadSearchResults (invocation, rows, ierror, context)) return false;
						}
					}
					else 
					{	using (SolriVan.Shared.Database.Invocation invocation = iServiceInteractionsHistoryThreads.Invoke
						(	context.connection,
							CompareID.StringID (param.searcher), 
							CompareID.StringID (param.subject), ierror, context
						))
						{	if (invocation == null) return false;
							if (!InteractionHistory.ReadSearchResults (invocation, rows, ierror, context)) return false;
						}
					}
					return true;
				}
				catch (Exception caught) { return ierror.ExceptionError (context, caught); }
			}
		}


		/// <summary>
		/// Cache for full computed search for interactions.
		/// </summary>
		public class ChildrenResults : CachedResult.Result <ChildrenResults, ChildrenParam, ChildrenSearcher>
		{	private static string nameComputeResult;

			/// <summary>
			/// Result container for Children Results.
			/// </summary>
			public Row.List rows = new Row.List ();


			/// <summary>
			/// This gets called when this object must really recompute its result.
			/// So, actually do recompute result here.
			/// </summary>
			public override bool ComputeResult (ChildrenSearcher cache, ChildrenParam param,
				IError ierror, Context caller)
			{	Context context = new Context (caller, ref nameComputeResult);
				try
				{
					// A new list replaces the previous result, so no rows from an earlier
					// computation remain.
					rows = new Row.List ();
					// As with threads, myAccount picks the status-filtered procedure; both calls
					// key on the parent interaction, and the history call does not pass the
					// searcher.
					if (param.myAccount)
					{	Statuses statuses = cache.interactions.tenant.statuses;
						if (!context.connection.CheckRefresh (ierror, context, statuses))
							return false;
						using (SolriVan.Shared.Database.Invocation invocation = iServiceInteractionsMyAccountChildren.Invoke
						(	context.connection,
							CompareID.StringID (param.parent), CompareID.StringID (statuses.statusSent),
							CompareID.StringID (statuses.statusSentWaitingReply), CompareID.StringID (statuses.statusPublicNote),
							CompareID.StringID (statuses.statusPrivateNote), ierror, context
						))
						{	if (invocation == null) return false;
							// The children procedures return result sets in the layout
							// ReadSearchResults expects, so the same reader serves both searches.
							if (!InteractionHistory.ReadSearchResults (invocation, rows, ierror, context)) return false;
						}
					}
					else
					{	using (SolriVan.Shared.Database.Invocation invocation = iServiceInteractionsHistoryChildren.Invoke
						(	context.connection,
							CompareID.StringID (param.parent), ierror, context
						))
						{	if (invocation == null) return false;
							if (!InteractionHistory.ReadSearchResults (invocation, rows, ierror, context)) return false;
						}
					}
					return true;
				}
				catch (Exception caught) { return ierror.ExceptionError (context, caught); }
			}
		}
		#endregion
	}
}
