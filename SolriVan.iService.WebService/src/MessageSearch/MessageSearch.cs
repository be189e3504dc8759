/*
 * Serves the agent message search through three operations: the searchable field list, the status
 * list and the interaction search itself. Each public method builds a Context from a static
 * profiler ID, wraps the stored session details in a WebServiceHelper, and hands it the matching
 * nested Work method together with SessionManager.VerifySession; the value returned is whatever
 * that Work method put into helper.result.result. The Work methods return false once an error is
 * recorded in ierror, and return true after HaveUserError so that a user error travels back as the
 * result. The simple search overload only converts its parameter and calls the advanced overload.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;
using SolriVan.iService.WebService.Services.Search;
using Sample;
using SearchObjects = SolriVan.Shared.iService.Objects.MessageSearch;
using SearchFields = SolriVan.Shared.iService.Objects.FormMaker.MessageQueueSearch;

namespace SolriVan.iService.WebService.Services.MessageSearch
{
	using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
	/// <summary>
	/// Serialisable payload returned by MessageSearchGetStatuses; each entry is written as a
	/// repeated "status" element.
	/// </summary>
	public class MessageSearchGetStatusesResult
	{
		[XmlElement(IsNullable = false, ElementName = "status")]
		public List<StatusesList> statuses = new List<StatusesList>();
	}

	/// <summary>
	/// One status entry as the search form lists it: only the ID and the display name are carried.
	/// </summary>
	public class StatusesList
	{
		public string statusID;
		public string name;
	}

	/// <summary>
	/// Service object for the agent message search. It follows the same helper and session pattern
	/// as the skill service; the search itself is the shared interaction search.
	/// </summary>
	public class MessageSearch : IMessageSearch
	{
		/// <summary>
		/// These four values are stored unchecked by the constructor and passed to a new
		/// WebServiceHelper on every call.
		/// </summary>
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public MessageSearch(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		/// <summary>
		/// NameToID runs once, in the static initializer, so every call to this method shares the
		/// same ID; it is passed by ref to Context.
		/// </summary>
		private static string nameMessageSearchGetSearchFields = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageSearch.MessageSearch:MessageSearchGetSearchFields");

		public class MessageSearchGetSearchFieldsResult : ServiceResultImpl<SearchFields.SearchGetFieldsResult>
		{
			private static string nameMessageSearchGetSearchFieldsWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageSearch.MessageSearch.MessageSearchGetSearchFieldsResult:MessageSearchGetSearchFieldsWork");
			/// <summary>
			/// Checks the two message queue tab rights, collects the agent's accessible segments,
			/// and hands them to the shared field builder.
			/// </summary>
			public bool MessageSearchGetSearchFieldsWork(HelperBase<MessageSearchGetSearchFieldsResult, MessageSearch> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageSearchGetSearchFieldsWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopMessageQueue, tenant.accessRights.rightTabMessageQueueSearch))
						return false;
					if (ierror.HaveUserError())
						return true;

					// The field list offers only the properties of segments the agent can access.
					StringSet accessibleSegmentIDs = new StringSet();
					if (!callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context))
						return false;
					// The set reaches GetSearchFields only through scope, not as an argument, so
					// SetLocal has to run before that call.
					scope.SetLocal("accessibleSegmentIDs", accessibleSegmentIDs);

					// result is passed by ref, so GetSearchFields fills or replaces the payload
					// that the helper later returns.
					return SearchFields.GetSearchFields(scope, ref result, ierror, context);
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Lists the fields that can be searched: fixed pseudo-fields, the accessible interaction
		/// properties, and the body.
		/// </summary>
		public SearchFields.SearchGetFieldsResult MessageSearchGetSearchFields()
		{
			Context context = new Context(null, ref nameMessageSearchGetSearchFields);
			var helper = new WebServiceHelper<MessageSearchGetSearchFieldsResult, MessageSearch>(this, sessionID, domainURL, ipAddress);
			// The field list takes no arguments, so the two-type helper form is used and only the
			// session check and the Work method are passed.
			helper.WebServiceFunction(helper.result.MessageSearchGetSearchFieldsWork, SessionManager.VerifySession, logFileName, context);
			return helper.result.result;
		}

		private static string nameMessageSearchGetStatuses = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageSearch.MessageSearch:MessageSearchGetStatuses");

		public class MessageSearchGetStatusesWorkResult : ServiceResultImpl<MessageSearchGetStatusesResult>
		{
			private static string nameMessageSearchGetStatusesWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageSearch.MessageSearch.MessageSearchGetStatusesWorkResult:MessageSearchGetStatusesWork");
			/// <summary>
			/// Same rights checks as the field list, then a copy of the tenant's status cache into
			/// the result.
			/// </summary>
			public bool MessageSearchGetStatusesWork(HelperBase<MessageSearchGetStatusesWorkResult, MessageSearch> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageSearchGetStatusesWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopMessageQueue, tenant.accessRights.rightTabMessageQueueSearch))
						return false;
					if (ierror.HaveUserError())
						return true;

					// The status cache is refreshed before it is read; a false return means the
					// refresh failed and the error is already in ierror.
					if (!context.connection.CheckRefresh(ierror, context, tenant.statuses))
						return false;
					// Sorted by name, as the search form template lists them.
					foreach (Statuses.Status status in tenant.statuses.statusByID.ItemsSortedByName())
					{
						// Each status is reduced to its ID and name; a tenant with no statuses
						// yields an empty list and still returns true.
						StatusesList item = new StatusesList();
						item.statusID = status.statusID;
						item.name = status.name;
						result.statuses.Add(item);
					}
					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Lists the interaction statuses for the search form.
		/// </summary>
		public MessageSearchGetStatusesResult MessageSearchGetStatuses()
		{
			Context context = new Context(null, ref nameMessageSearchGetStatuses);
			var helper = new WebServiceHelper<MessageSearchGetStatusesWorkResult, MessageSearch>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageSearchGetStatusesWork, SessionManager.VerifySession, logFileName, context);
			return helper.result.result;
		}

		private static string nameMessageSearchSearch = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageSearch.MessageSearch:MessageSearchSearch");

		public class MessageSearchSearchResult : ServiceResultImpl<SearchObjects.MessageSearchResult>
		{
			private static string nameMessageSearchSearchWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageSearch.MessageSearch.MessageSearchSearchResult:MessageSearchSearchWork");
			public bool MessageSearchSearchWork(SolriVan.Shared.iService.Objects.Search.SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber,
				SearchObjects.ThreadSortColumn[] sort, bool useCached, Helper<MessageSearchSearchResult, MessageSearch> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageSearchSearchWork);
				try
				{
					// After these three lines parameter.groups and sort are read directly, so a
					// null sent by the client must not reach the checks below.
					parameter = Pointer.KeepNotNull(parameter);
					parameter.groups = Pointer.KeepNotNull(parameter.groups);
					sort = Pointer.KeepNotNull(sort);

					// Same bounds as the find-answers search: 1 to 1000 per page, zero-based pages.
					if (numResultsPerPage < 1 || numResultsPerPage > 1000 || pageNumber < 0)
						return ierror.UserError(context, "Invalid page number or number of results per page.");
					// A simple search with no fields converts to zero groups through ToAdvanced
					// and is rejected here.
					if (parameter.groups.Count < 1)
						return ierror.UserError(context, "Must specify at least one search field group.");

					// InteractionSearch checks the two message queue rights and clamps the time range.
					InteractionSearch.SearchResults results = new InteractionSearch.SearchResults();
					// The full result set is gathered first; paging and sorting happen only
					// afterwards, in StoreResults.
					if (!SearchObjects.InteractionSearch(websiteID, callingAgent, accessRights, null, parameter, ref results, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					// StoreResults cuts the page out of the whole set: with 25 per page,
					// pageNumber 2 is the third page, items 51 to 75 in sorted order.
					return SearchObjects.StoreResults(results, numResultsPerPage, pageNumber, sort, result, null, ierror, context);
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Simple search: the fields become one group (OR) or one group per field (AND).
		/// </summary>
		public SearchObjects.MessageSearchResult MessageSearchSearch(SearchParameter parameter, int numResultsPerPage, int pageNumber, SearchObjects.ThreadSortColumn[] sort, bool useCached)
		{
			// For example, fields A and B with isAndNotOr false become one group holding A and B,
			// matched by either; with it true they become two groups, both required.
			return MessageSearchSearch(Pointer.KeepNotNull(parameter).ToAdvanced(), numResultsPerPage, pageNumber, sort, useCached);
		}

		/// <summary>
		/// Advanced search; returns one page of the sorted results and the total count.
		/// </summary>
		public SearchObjects.MessageSearchResult MessageSearchSearch(SolriVan.Shared.iService.Objects.Search.SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber, SearchObjects.ThreadSortColumn[] sort, bool useCached)
		{
			Context context = new Context(null, ref nameMessageSearchSearch);
			// The helper's extra type arguments list the Work method's inputs in the same order,
			// and WebServiceFunction passes the five values through in that order.
			var helper = new WebServiceHelper<MessageSearchSearchResult, MessageSearch, SolriVan.Shared.iService.Objects.Search.SearchAdvancedParameter, int, int, SearchObjects.ThreadSortColumn[], bool>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageSearchSearchWork, SessionManager.VerifySession, logFileName, context, parameter, numResultsPerPage, pageNumber, sort, useCached);
			return helper.result.result;
		}
	}
}
