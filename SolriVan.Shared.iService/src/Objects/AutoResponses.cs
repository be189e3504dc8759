/*
 * Keeps a per-tenant cache of auto response IDs with their names and segment IDs, loaded once from
 * the database by Refresh, plus a second cache of fully loaded AutoResponse objects that
 * LookForAutoResponse fills on demand. Most methods call Refresh first, so the ID set and both
 * tables are filled before they are read. Create and Delete write to the database first, then
 * update these tables and the owning Segment's name-to-ID table. Static validators reach the
 * tenant's instance through context.tenant.autoResponses. Every method returns false after
 * reporting through IError, and exceptions are passed to ExceptionError.
 */
using System;
using System.Collections.Generic;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects;
using Sample;
using SF=SolriVan.String;
using Compare=SolriVan.Compare;
using CompareID=SolriVan.CompareID;
using IntStringID=SolriVan.IntStringID;
using Array = System.Array;

namespace SolriVan.Shared.iService.Objects
{
	public class AutoResponses
	{
		/// <summary>
		/// Stays null until Refresh has read every row, so its nullness is the loaded flag; after
		/// that it is the set of existing IDs that lookups and validators check.
		/// </summary>
		public StringSet _autoResponseIDs;
		public StringTable<string> _autoResponseNameForID = new StringTable<string>();
		/// <summary>
		/// Keyed by response ID; KeysOfItem on this table gives the reverse lookup from a segment
		/// to its response IDs. Delete sets entries to null instead of removing them.
		/// </summary>
		public StringTable<string> _autoResponseSegmentIDForID = new StringTable<string>();
		/// <summary>
		/// Holds fully loaded responses; Delete does not remove entries here, so lookups also check
		/// _autoResponseIDs.
		/// </summary>
		public AutoResponse.List _autoResponses = new AutoResponse.List();

		public class AutoResponsesList
		{
			public string responseID;
			public string name;

			private static string nameAutoResponseList;
			/// <summary>
			/// Appends each entry to result before fetching its name, so if a lookup fails, result
			/// keeps the entries so far, including the one that failed. Names come from the cached
			/// table through GetAutoResponseName, which refreshes the cache if needed.
			/// </summary>
			static public bool AutoResponseList(IEnumerable<string> responseIDs, List<AutoResponsesList> result, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAutoResponseList);
				try
				{
					foreach (string responseID in responseIDs)
					{
						AutoResponsesList inResult = new AutoResponsesList();
						result.Add(inResult);

						inResult.responseID = responseID;
						if (!context.tenant.autoResponses.GetAutoResponseName(responseID, ref inResult.name, ierror, context)) return false;
					}

					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		public AutoResponses()
		{
		}

		private static string nameRefresh;
		public bool Refresh(IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh);
			try
			{
				// A non-null ID set means the cache is already loaded, so later calls do no
				// database work. The set is assigned only after the read completes, so a failed
				// read is tried again on the next call.
				if (_autoResponseIDs != null) return true;

				// Only the ID set is built locally; the name and segment tables are written during
				// the read, so a failed read can leave partial entries that the retry overwrites.
				StringSet autoResponseIDs = new StringSet();

				using (Invocation invocation = iServiceAutoResponsesList.Invoke(context.connection, ierror, context))
				{
					if (invocation == null) return false;

					while (invocation.Read())
					{
						// Column order from the list procedure: 0 is the response ID, 1 the name,
						// 2 the segment ID.
						string responseID = invocation.GetString(0);
						string name = invocation.GetString(1);
						string segmentID = invocation.GetString(2);

						autoResponseIDs.Add(responseID);
						_autoResponseNameForID[responseID] = name;
						_autoResponseSegmentIDForID[responseID] = segmentID;
					}
				}
				_autoResponseIDs = autoResponseIDs;

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameLoadAutoResponse;
		public class AutoResponsesGetByIDResult
		{
			public string segmentID;
			public string name;
			public string description;
			public string subject;
			public string bodyHtml;
			public bool noReply;
			/// <summary>
			/// XmlElement on a list writes one listName element per item, with no wrapping element.
			/// </summary>
			[System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "listName")] public List<string> listNames = new List<string>();
		}

		public bool LoadAutoResponse(string responseID, ref AutoResponse response, IError ierror,  Context caller)
		{
			Context context = new Context(caller, ref nameLoadAutoResponse);
			try
			{
				// Lookup
				if (!LookForAutoResponse(responseID, ref response, ierror, context)) return false;
				// LookForAutoResponse reports success with a null response for an empty or unknown
				// ID; this method treats that as an internal error, for callers that expect the ID
				// to exist.
				if (response == null) return ierror.InternalError(context, "Invalid auto response ID: {0}", responseID);

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameLookForAutoResponse;
		public bool LookForAutoResponse(string autoResponseID, ref AutoResponse autoResponse, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameLookForAutoResponse, "AutoResponse "+Pointer.KeepNotNull(autoResponseID));
			try
			{
				// Lookup
				autoResponse = _autoResponses.Get(autoResponseID);
				// A cached object whose ID is no longer in the set was deleted, so it is ignored
				// and the lookup goes on.
				if (autoResponse != null && !_autoResponseIDs.Has(autoResponseID)) autoResponse = null;
				if (autoResponse != null) return true;

				// An empty ID yields success with a null response, before any database work.
				if (CompareID.EmptyID(autoResponseID)) return true;

				// Refresh
				if (!Refresh(ierror, context)) return false;

				// An unknown ID is also success with a null response; callers decide whether that
				// is an error.
				if (!_autoResponseIDs.Has(autoResponseID)) return true;

				autoResponse = new AutoResponse();
				autoResponse.responseID = autoResponseID;

				// Load
				using (Invocation invocation = iServiceAutoResponsesGetByID.Invoke(context.connection, CompareID.StringID(autoResponseID), ierror, context))
				{
					if (invocation == null) return false;

					// Misc
					if (!invocation.Read()) return ierror.InternalError(context, "No base auto response data for ID: {0}", autoResponseID);
					// First result set holds one row of base fields: name, description, subject,
					// body HTML, the no-reply flag and segment ID, in columns 0 to 5.
					autoResponse.name = invocation.GetString(0);
					autoResponse.description = invocation.GetNullableString(1);
					autoResponse.subject = invocation.GetNullableString(2);
					autoResponse.bodyHtml = invocation.GetNullableString(3);
					autoResponse.noReply = (bool)invocation.GetValue(4);
					autoResponse.segmentID = invocation.GetString(5);

					// Response list names
					if (!invocation.NextResult()) return ierror.InternalError(context, "No list name result found.");
					// Second result set holds one list name per row.
					while (invocation.Read())
					{
						autoResponse.listNames.Add(invocation.GetString(0));
					}
				}

				// Cached only after both result sets are read, so any failure above leaves nothing
				// cached and the next call queries again.
				_autoResponses.Add(autoResponse);

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameValidateAutoResponseID;
		/// <summary>
		/// With allowEmpty, an empty ID passes without touching the database; otherwise the ID must
		/// be in the refreshed set, and if it is not, a user error is reported.
		/// </summary>
		public static bool ValidateAutoResponseID(string responseID, bool allowEmpty, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameValidateAutoResponseID);
			try
			{
				// Validate
				if (CompareID.EmptyID(responseID) && allowEmpty) return true;
				if (!context.tenant.autoResponses.Refresh(ierror, context)) return false;

				if (!context.tenant.autoResponses._autoResponseIDs.Has(responseID)) return ierror.UserError(context, "Invalid auto response ID: {0}", responseID);

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameValidateAutoResponseIDGet;
		public static bool ValidateAutoResponseID(string responseID, bool allowEmpty, ref AutoResponse response, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameValidateAutoResponseIDGet);
			try
			{
				// Validate
				if (CompareID.EmptyID(responseID) && allowEmpty) return true;
				if (!ValidateAutoResponseID(responseID, allowEmpty, ierror, context)) return false;
				// A user error already recorded on ierror, from the check above or from earlier
				// work, makes this return true without loading, leaving response as passed in;
				// callers must check HaveUserError.
				if (ierror.HaveUserError()) return true;

				if (!context.tenant.autoResponses.LoadAutoResponse(responseID, ref response, ierror, context)) return false;

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameValidateUniqueName;
		/// <summary>
		/// responseIDAllowedToHaveIt lets an update keep its own name. Example: in segment 7,
		/// response 3 is named Welcome; checking Welcome with allowed ID 3 passes, but with allowed
		/// ID 5 it fails, because 3 already holds it.
		/// </summary>
		public static bool ValidateUniqueName(string segmentID, string name, string responseIDAllowedToHaveIt, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameValidateUniqueName);
			try
			{
				// Validate and load
				if (!context.tenant.autoResponses.Refresh(ierror, context)) return false;

				foreach (string responseID in context.tenant.autoResponses._autoResponseSegmentIDForID.KeysOfItem(segmentID))
				{
					if (Compare.Comp(context.tenant.autoResponses._autoResponseNameForID[responseID], name) && CompareID.DiffID(responseID, responseIDAllowedToHaveIt)) return ierror.UserError(context, "Auto response name '{0}' is already used in segment ID {1}.", name, segmentID);
				}

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameGetAutoResponseName;
		public bool GetAutoResponseName(string responseID, ref string name, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetAutoResponseName);
			try
			{
				if (!Refresh(ierror, context)) return false;

				// Served from the cached name table, so no per-response query is made.
				name = _autoResponseNameForID[responseID];

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameGetAutoResponseSegmentID;
		public bool GetAutoResponseSegmentID(string responseID, ref string segmentID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetAutoResponseSegmentID);
			try
			{
				if (!Refresh(ierror, context)) return false;

				segmentID = _autoResponseSegmentIDForID[responseID];

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameCreateAutoResponse;
		/// <summary>
		/// Refreshes first so the caches exist; the database procedure assigns the new ID, which it
		/// writes into response.responseID.
		/// </summary>
		public bool CreateAutoResponse(string segmentID, string name, ref AutoResponse response, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreateAutoResponse);
			try
			{
				// Add to database
				if (!Refresh(ierror, context)) return false;
				response = new AutoResponse();
				response.name = name;
				response.segmentID = segmentID;

				if (!iServiceAutoResponsesAdd.SingleResultString(context.connection, CompareID.StringID(segmentID), name, ref response.responseID, ierror, context)) return false;

				// The caches are updated only after the insert succeeds. Adding the object to
				// _autoResponses lets a later lookup return it without reading the database.
				_autoResponseIDs.Add(response.responseID);
				_autoResponses.Add(response);
				_autoResponseSegmentIDForID[response.responseID] = segmentID;
				_autoResponseNameForID[response.responseID] = name;

				// The segment's name-to-ID table is updated only if that segment is already in the
				// segment cache.
				Segment segment = context.tenant.segments._segments.Get(segmentID);
				if (segment != null) segment._autoResponseIDForName[name] = response.responseID;

				// Create list names
				if (
					!response.AddListName(AutoResponse.listNameSecureMessageNotification, ierror, context) ||
					!response.AddListName(AutoResponse.listNameTopicAutoResponse, ierror, context) ||
					!response.AddListName(AutoResponse.listNamePasswordResetNotification, ierror, context) ||
					!response.AddListName(AutoResponse.listNameAccountCreation, ierror, context) ||
					!response.AddListName(AutoResponse.listNameAlert, ierror, context) ||
					!response.AddListName(AutoResponse.listNameAgentNotification, ierror, context)
				) return false;

				// The || chain stops at the first failing AddListName, leaving the new response in
				// the database and caches with only the list names added so far.
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameDelete;
		public bool Delete(string responseID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDelete);
			try
			{
				if (!iServiceAutoResponsesDelete.NoResult(context.connection, CompareID.StringID(responseID), ierror, context)) return false;

				// The segment ID and name must be read here, before the lines below clear them
				// from the tables.
				Segment segment = context.tenant.segments._segments.Get(_autoResponseSegmentIDForID[responseID]);
				if (segment != null) segment._autoResponseIDForName[_autoResponseNameForID[responseID]] = null;

				// The loaded object stays in _autoResponses; removing the ID here is what makes
				// LookForAutoResponse ignore it.
				_autoResponseIDs.Remove(responseID);
				_autoResponseNameForID[responseID] = null;
				_autoResponseSegmentIDForID[responseID] = null;

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		/// <summary>
		/// Case-insensitive comparison of cached names, used as the sort order for IDs.
		/// </summary>
		private int AutoResponseNameCompare(string leftID, string rightID)
		{
			return string.Compare(_autoResponseNameForID[leftID], _autoResponseNameForID[rightID], true);
		}

		private static string nameAutoResponsesIDSorted;
		/// <summary>
		/// Appends the segment's IDs sorted by name to responseIDs, keeping any entries already
		/// there. Example: IDs 4 named beta and 9 named Alpha are appended as 9, then 4.
		/// </summary>
		public bool AutoResponsesIDSorted(string segmentID, ref List<string> responseIDs, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameAutoResponsesIDSorted);
			try
			{
				// Validate
				if (!Refresh(ierror, context)) return false;

				string[] autoResponseIDs = _autoResponseSegmentIDForID.KeysOfItem(segmentID);
				Array.Sort(autoResponseIDs, AutoResponseNameCompare);

				responseIDs = SF.NotNull(responseIDs);
				responseIDs.AddRange(autoResponseIDs);

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		/// <summary>
		/// Lists the alerts, topics, segments and websites that refer to a given auto response,
		/// filled by For.
		/// </summary>
		public class AutoResponsesDeleteEffectResult
		{
			[System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "alert")] public List<Alerts.AlertsList> alerts = new List<Alerts.AlertsList>();
			[System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "topic")] public List<Topics.TopicsList> topics = new List<Topics.TopicsList>();
			[System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "segment")] public List<Segments.SegmentsList> segments = new List<Segments.SegmentsList>();
			[System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "website")] public List<Websites.WebsitesList> websites = new List<Websites.WebsitesList>();
			private static string nameFor;
			/// <summary>
			/// Queries alerts, topics, segments and websites in that order and stops at the first
			/// failure, so lists filled before it keep their entries.
			/// </summary>
			public bool For(AutoResponse notification, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFor);
				try
				{
					// Alerts
					Alert.List alertsList = new Alert.List();
					// Alerts are gathered as an Alert.List and converted through its IDs; the
					// other three kinds gather plain ID sets.
					if (!context.tenant.alerts.ThatReferenceAutoResponse(notification.responseID, alertsList, ierror, context)) return false;
					if (!Alerts.AlertsList.AlertList(alertsList.IDs, alerts, ierror, context)) return false;

					// Topic
					StringSet topicIDs = new StringSet();
					if (!context.tenant.topics.ThatReferenceAutoResponse(notification.responseID, topicIDs, ierror, context)) return false;
					if (!Topics.TopicsList.TopicList(topicIDs.Values, topics, ierror, context)) return false;

					// Segment
					StringSet segmentIDs = new StringSet();
					if (!context.tenant.segments.ThatReferenceAutoResponse(notification.responseID, segmentIDs, ierror, context)) return false;
					if (!Segments.SegmentsList.SegmentList(segmentIDs.Values, segments, ierror, context)) return false;

					// Website
					StringSet websiteIDs = new StringSet();

					if (!context.tenant.websites.ThatReferenceAutoResponse(notification.responseID, websiteIDs, ierror, context)) return false;
					if (!Websites.WebsitesList.WebsiteList(websiteIDs.Values, websites, ierror, context)) return false;

					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		private static string nameValidateNotificationID;
		/// <summary>
		/// Checks in order: the ID is present, has a valid format, exists, and belongs to one of
		/// accessibleSegmentIDs. An unknown ID and an inaccessible one give the same message.
		/// </summary>
		public static bool ValidateNotificationID(string notificationID, StringSet accessibleSegmentIDs, ref AutoResponse notification, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameValidateNotificationID);
			try
			{
				if (notificationID == null) return ierror.UserError(context, "Must specify a notification ID.");
				if (!IntStringID.Validate(notificationID)) return ierror.UserError(context, "Invalid notification ID specified: {0}", notificationID);

				if (!context.tenant.autoResponses.LookForAutoResponse(notificationID, ref notification, ierror, context)) return false;
				if (notification == null || !accessibleSegmentIDs.Has(notification.segmentID)) return ierror.UserError(context, "Invalid notification ID specified: {0}", notificationID);

				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}
	}
}
