/*
 * Keeps a per-instance cache of stock responses and serves lookups, creation, deletion and
 * access-checked reads from it. Refresh loads every response's ID, name, segment and owner once
 * into a StringSet and three tables keyed by ID. LookForStockResponse then builds full
 * StockResponse objects on demand, adding body and description from a by-ID query, and keeps them
 * in _responses. The getters call Refresh before reading the tables, and Create and Delete run
 * their database procedure first and then patch the cache to match. The static CheckIDs,
 * CheckReadAccess and StockResponsesGetByID chain ID validation, lookup through the tenant's
 * instance and an access check to fill a result object.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService;
using Sample;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects {

	public class StockResponses {

		// ID collection..
		public StringSet _responseIDs;

		/// <summary>
		/// Parallel lookups keyed by stock response ID, filled by Refresh and CreateStockResponse
		/// and nulled by Delete; segment and owner entries may hold null.
		/// </summary>
		public StringTable<string> _responseNameForID = new StringTable<string>();
		public StringTable<string> _responseSegmentForID = new StringTable<string>();
		public StringTable<string> _responseOwnerForID = new StringTable<string>();


		/// <summary>
		/// Fully built objects (with body and description) from LookForStockResponse, plus new ones
		/// from CreateStockResponse, so repeat lookups skip the database.
		/// </summary>
		public StockResponse.List _responses = new StockResponse.List();

		public class StockResponsesList {
			public string stockResponseID;
			public string name;
		}

		public class StockResponsesGetAllResult {
			/// <summary>
			/// With IsNullable false, XmlSerializer writes each entry as a "stockResponse" element
			/// and omits null entries instead of writing them as nil.
			/// </summary>
			[System.Xml.Serialization.XmlElementAttribute(IsNullable = false, ElementName = "stockResponse")]
			public System.Collections.Generic.List<StockResponses.StockResponsesList> stockResponses = new System.Collections.Generic.List<StockResponses.StockResponsesList>();
		}


		public class StockResponsesGetByIDResult {
			public string stockID;
			public string name;
			public string description;
			public string bodyHtml;
			public string contactID;
			public string segmentID;
			public string segmentName;
		}

		static string nameRefresh = "StockResponses.Refresh";
		public bool Refresh (IError ierror, Context caller) {
			Context c = new Context (caller, ref nameRefresh);
			try {
				// A non-null set means the cache is loaded; it is not reloaded here, so Create and
				// Delete must keep it current themselves.
				if (_responseIDs != null) {
					return true;
				}
				// The set is assigned only after every row has been read, so a failed query leaves
				// the cache unloaded and a later call reads it again.
				StringSet responseIDs = new StringSet ();
				using (Invocation invocation = Database.Procedures.iServiceStockResponsesList.Invoke (c.connection, ierror, c)) {
					// A null invocation is treated as a failed call and returns false without
					// loading.
					if (invocation == null) {
						return false;
					}
					while (invocation.Read())
					{
						string responseID = invocation.GetString(0);
						string name = invocation.GetString(1);
						// Segment and owner columns may be null and are stored as null in the
						// tables.
						string segmentID = invocation.GetNullableString (2);
						string ownerID = invocation.GetNullableString (3);
						responseIDs.Add (responseID);
						_responseNameForID[responseID] = name;
						_responseSegmentForID[responseID] = segmentID;
						_responseOwnerForID[responseID] = ownerID;
					}
				}
				_responseIDs = responseIDs;
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameLoadStockResponse = "StockResponses.LoadStockResponse";
		public bool LoadStockResponse (string responseID, ref StockResponse response, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameLoadStockResponse);
			try {
				// Unlike LookForStockResponse, a response that is not found is turned into an
				// internal error here.
				if (!LookForStockResponse (responseID, ref response, ierror, c)) {
					return false;
				}
				if (response == null) {
					return ierror.InternalError (c, "Invalid stock response ID: {0}", responseID);
				}
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameLookForStockResponse = "StockResponses.LookForStockResponse";
		public bool LookForStockResponse (string responseID, ref StockResponse response, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameLookForStockResponse);
			try {
				// Objects already built are returned straight from _responses.
				response = _responses.Get (responseID);
				if (response != null) {
					return true;
				}
				// An empty ID succeeds with response left null and does not touch the database.
				if (CompareID.EmptyID (responseID)) {
					return true;
				}
				if (!Refresh (ierror, c)) {
					return false;
				}
				// An unknown ID also succeeds with a null response, so callers must check response
				// to detect "not found".
				if (!_responseIDs.Has (responseID)) {
					return true;
				}
				// Name, segment and owner come from the cached tables; only body and description
				// need the per-ID query.
				response = new StockResponse ();
				response.stockResponseID = responseID;
				response.name = _responseNameForID[responseID];
				response.segmentID = _responseSegmentForID[responseID];
				response.contactID = _responseOwnerForID[responseID];
				using (Invocation invocation = Database.Procedures.iServiceStockResponsesGetByID.Invoke (c.connection, CompareID.StringID (responseID), ierror, c)) {
					if (invocation == null) {
						return false;
					}
					// The ID was in the listed set, so a missing row is treated as an internal
					// inconsistency, not a user error.
					if (!invocation.Read()) {
						return ierror.InternalError (c, "No data returned from GetByID");
					}
					response.bodyHtml = invocation.GetString (0);
					response.description = invocation.GetNullableString (1);
				}
				// Stored only after the query succeeded, so a failed read leaves no half-built
				// object in the cache.
				_responses.Add (response);
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameGetStockResponseName = "StockResponses.GetStockResponseName";
		public bool GetStockResponseName (string responseID, ref string name, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameGetStockResponseName);
			try {
				// Ensures the tables are loaded before the indexer is read.
				if (!Refresh (ierror, c)) {
					return false;
				}
				name = _responseNameForID[responseID];
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameGetStockResponseSegmentID = "StockResponses.GetStockResponseSegmentID";
		public bool GetStockResponseSegmentID (string responseID, ref string segmentID, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameGetStockResponseSegmentID);
			try {
				if (!Refresh (ierror, c)) {
					return false;
				}
				segmentID = _responseSegmentForID[responseID];
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameGetStockResponseOwnerID = "StockResponses.GetStockResponseOwnerID";
		public bool GetStockResponseOwnerID (string responseID, ref string ownerID, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameGetStockResponseOwnerID);
			try {
				if (!Refresh (ierror, c)) {
					return false;
				}
				ownerID = _responseOwnerForID[responseID];
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameStockResponseIDsSorted = "StockResponses.StockResponseIDsSorted";
		public bool StockResponseIDsSorted (ref List<string> responseIDs, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameStockResponseIDsSorted);
			try {
				responseIDs = String.NotNull (responseIDs);
				if (!Refresh (ierror, c)) {
					return false;
				}
				// IDs are appended to whatever the list already holds.
				responseIDs.AddRange (_responseIDs.Values);
				responseIDs.Sort (delegate (string l, string r) {
					// Orders by name ignoring case, so "alpha" comes before "Beta" even though
					// uppercase sorts first in an ordinal comparison.
					return System.String.Compare (_responseNameForID[l], _responseNameForID[r], true);
				});
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameCreateStockResponse = "StockResponses.CreateStockResponse";
		public bool CreateStockResponse (string name, string segmentID, string contactID, ref StockResponse stockResponse, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameCreateStockResponse);
			try {
				stockResponse = new StockResponse ();
				stockResponse.name = name;
				stockResponse.segmentID = segmentID;
				stockResponse.contactID = contactID;
				// The procedure returns the new ID, which is written straight into
				// stockResponse.stockResponseID.
				if (!Procedures.iServiceStockResponsesAdd.SingleResultString (c.connection, CompareID.StringID (stockResponse.segmentID), CompareID.StringID (stockResponse.contactID), name, ref stockResponse.stockResponseID, ierror, c)) {
					return false;
				}
				// Guarantees _responseIDs is non-null before the Add calls below.
				if (!Refresh (ierror, c)) {
					return false;
				}
				_responseIDs.Add (stockResponse.stockResponseID);
				// The cached object carries no bodyHtml or description, so later lookups return it
				// without those fields.
				_responses.Add (stockResponse);
				_responseNameForID[stockResponse.stockResponseID] = name;
				// Empty segment or contact IDs leave no table entry for the new ID.
				if (CompareID.NotEmpty (stockResponse.segmentID)) {
					_responseSegmentForID[stockResponse.stockResponseID] = stockResponse.segmentID;
				}
				if (CompareID.NotEmpty (stockResponse.contactID)) {
					_responseOwnerForID[stockResponse.stockResponseID] = stockResponse.contactID;
				}
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameDelete = "StockResponses.Delete";
		public bool Delete (StockResponse stockResponse, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameDelete);
			try {
				// The database row is deleted first; the cache is changed only if that succeeds.
				if (!Procedures.iServiceStockResponsesDelete.NoResult (c.connection, CompareID.StringID (stockResponse), ierror, c)) {
					return false;
				}
				_responseIDs.Remove (stockResponse.stockResponseID);
				// Table entries are overwritten with null rather than removed, so lookups by a
				// deleted ID read null.
				_responseNameForID[stockResponse.stockResponseID] = null;
				_responseSegmentForID[stockResponse.stockResponseID] = null;
				_responseOwnerForID[stockResponse.stockResponseID] = null;
				_responses.Remove (stockResponse);
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameCheckIDs = "StockResponses.CheckIDs";
		public static bool CheckIDs (string stockID, ref StockResponse stock, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameCheckIDs);
			try {
				// A null ID skips every check and succeeds with stock left as passed in.
				if (stockID != null) {
					// The ID format is checked before any lookup, so malformed input becomes a
					// user error without a database call.
					if (!IntStringID.Validate (stockID)) {
						return ierror.UserError (c, "Invalid stock response ID specified: {0}", stockID);
					}
					// Looks up through the tenant's shared StockResponses instance, since this
					// method is static.
					if (!c.tenant.stockResponses.LookForStockResponse (stockID, ref stock, ierror, c)) {
						return false;
					}
					// A well-formed but unknown ID is reported to the user, not as an internal
					// error.
					if (stock == null) {
						return ierror.UserError (c, "Invalid stock response ID specified: {0}", stockID);
					}
				}
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameCheckReadAccess = "StockResponses.CheckReadAccess";
		public static bool CheckReadAccess (Contact callingAgent, AccessRights.Right.List accessRights, string stockID, ref StockResponse stock, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameCheckReadAccess);
			try {
				if (!CheckIDs (stockID, ref stock, ierror, c)) {
					return false;
				}
				// Stops if CheckIDs recorded a user error, even when it returned true.
				if (ierror.HaveUserError ()) {
					return false;
				}
				StringSet allowedSegmentsID = new StringSet ();
				// With no calling agent, the allowed segment set stays empty.
				if (callingAgent != null) {
					if (!callingAgent.GetAllSegmentAccess (allowedSegmentsID, ierror, c)) {
						return false;
					}
				}
				bool canAccess = false;
				// The access decision itself is made by CheckAccess.ToStockResponse, from the
				// response, agent, rights and allowed segments.
				if (!CheckAccess.ToStockResponse (stock, callingAgent, accessRights, allowedSegmentsID, ref canAccess, ierror, c)) {
					return false;
				}
				if (!canAccess) {
					return ierror.UserError (c, "Access denied.");
				}
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}

		static string nameStockResponsesGetByID = "StockResponses.StockResponsesGetByID";
		public static bool StockResponsesGetByID (string websiteID, Contact callingAgent, AccessRights.Right.List accessRights, string stockID, ref StockResponsesGetByIDResult result, IError ierror, Context caller) {
			Context c = new Context (caller, ref nameStockResponsesGetByID);
			try {
				StockResponse stock = null;
				if (!CheckReadAccess (callingAgent, accessRights, stockID, ref stock, ierror, c)) {
					return false;
				}
				// A recorded user error returns true with result untouched, so the caller reads
				// the error from ierror.
				if (ierror.HaveUserError ()) {
					return true;
				}
				// result must be non-null on entry, because its fields are written in place.
				result.stockID = stock.stockResponseID;
				result.name = stock.name;
				result.description = stock.description;
				result.bodyHtml = stock.bodyHtml;
				result.contactID = stock.contactID;
				result.segmentID = stock.segmentID;
				return true;
			}
			catch (System.Exception exception) {
				return ierror.ExceptionError (c, exception);
			}
		}
	}
}
