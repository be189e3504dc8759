/*
 * Serves the calling agent's message queue over the web service: listing and counting queued
 * interactions, claiming the next one or the next one for approval, reading details, agents and
 * stock responses, and applying answers. Each public method builds a WebServiceHelper from the
 * stored session, domain URL and IP address, directly or through the private MessageQueueAnswer
 * overload, and lets WebServiceFunction run a Work method of a nested result class after
 * SessionManager.VerifySession. Each Work method calls CheckQueue first, because CheckQueue stores
 * the "accessibleSegmentIDs" set in the scope that LoadInteraction, the stock response filter and
 * answer finalization later read. The Work methods return false on a system failure, return true
 * after a user error so the caller stops, and route exceptions to ierror.ExceptionError. Answers
 * are turned into JSON and handed to one action step chosen by the answer's action, and the step's
 * output is read back from the scope's "results" table.
 */
using System;
using System.Collections.Generic;
using SolriVan.Shared;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.ActionSteps;
using SolriVan.iService.WebService.Services.MessageQueueSupervise;
using Sample;
using Contact = SolriVan.Shared.iService.Objects.Contact;
using Interaction = SolriVan.Shared.iService.Objects.Interaction;
using static SolriVan.Shared.iService.Objects.MessageSearch;
using static SolriVan.Shared.iService.Objects.Agents;
using static SolriVan.Shared.iService.Objects.StockResponses;
using static SolriVan.Shared.iService.Objects.MyQueue;
using Answer = SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue.MessageQueueAnswer;
using AnswerAction = SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue.MessageQueueAnswerAction;
using InteractionSearch = SolriVan.Shared.iService.Objects.InteractionSearch;

namespace SolriVan.iService.WebService.Services.MessageQueue
{
	using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
	/// <summary>
	/// Service object for the calling agent's work queue. It follows the same helper and session
	/// pattern as the skill service; answers are applied by the message queue action steps.
	/// </summary>
	public class MessageQueue : IMessageQueue
	{
		/// <summary>
		/// These four values are kept per instance and passed unchanged to each helper; logFileName
		/// goes to WebServiceFunction rather than to the helper.
		/// </summary>
		private string domainURL;
		/// <summary>
		/// Holds an ISessionOwner, not a string ID; each WebServiceHelper receives it together with
		/// domainURL and ipAddress.
		/// </summary>
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public MessageQueue(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		/// <summary>
		/// Profiler names are computed once per type and passed by ref to each new Context for the
		/// method they label.
		/// </summary>
		static string nameCheckQueue = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:CheckQueue");
		/// <summary>
		/// Every call needs a logged-in contact with the message queue tab right; the contact's
		/// accessible segments are put into the scope for the shared 006 code.
		/// </summary>
		private static bool CheckQueue(ServiceResult resultImpl, IError ierror, Context caller)
		{
			// The new Context chains to the caller's context under this method's profiler name.
			Context context = new Context(caller, ref nameCheckQueue);
			try
			{
				// False here means a system failure; a missing right is recorded as a user error
				// and checked on the next line.
				if (!AccessRights.VerifyAllAccessRights(resultImpl.accessRights, ierror, context, resultImpl.tenant.accessRights.rightTabTopMessageQueue))
					return false;
				// Returning true with a user error lets each Work method see it through
				// HaveUserError and stop without reporting a failure.
				if (ierror.HaveUserError())
					return true;
				// Without a calling agent there is no contact whose segments could be collected,
				// so the call is refused as a user error.
				if (resultImpl.callingAgent == null)
					return ierror.UserError(context, "Access denied.");
				// A fresh set is filled on every call, so the scope never keeps segments from an
				// earlier request.
				StringSet accessibleSegmentIDs = new StringSet();
				if (!resultImpl.callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context))
					return false;
				// LoadInteraction, MessageQueueGetStockResponsesWork and MessageQueueAnswerWork
				// read this set back by the same key, so CheckQueue must run before them.
				resultImpl.scope.SetLocal("accessibleSegmentIDs", accessibleSegmentIDs);
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		static string nameSearch = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:Search");
		/// <summary>
		/// Runs a search for the calling agent and copies every row, sorted, into result the way
		/// MessageSearch.ListInbox does.
		/// </summary>
		private static bool Search(ServiceResult resultImpl, InteractionSearch.SearchParam search, ThreadSortColumn[] sort, MessageQueueListInboxResult result, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSearch);
			try
			{
				Tenant tenant = resultImpl.tenant;
				// Statuses and interaction types are refreshed first because each row's type and
				// status name is looked up in them below.
				if (!context.connection.CheckRefresh(ierror, context, tenant.statuses, tenant.interactionTypes))
					return false;
				InteractionSearch.SearchResults searchResults = null;
				// A false return is a system failure; searchResults is filled by ref.
				if (!tenant.interactions.searches.Search(search, ref searchResults, ierror, context))
					return false;
				// totalCount is the number of rows found, so it always equals the number of items
				// added below.
				result.totalCount = searchResults.rows.Count;
				InteractionSearch.Row[] rows = searchResults.rows.Items;
				// The row array is sorted in place; a null sort is replaced by a single DATE
				// column, so rows come out by date unless the caller gives columns.
				System.Array.Sort(rows, new ListComparer(Pointer.KeepNotNull(sort, new ThreadSortColumn[] { ThreadSortColumn.DATE })));
				foreach (InteractionSearch.Row row in rows)
				{
					InteractionList item = new InteractionList();
					item.id = row.interactionID;
					item.customerID = row.customerID;
					item.date = row.timeStamp;
					item.topicID = row.topicID;
					item.topicName = row.topicName;
					item.subject = row.subject;
					item.customerName = row.customerName;
					item.fromAddress = row.customerEmail;
					item.segmentID = row.segmentID;
					item.threadID = row.threadID;
					// The nested String.NotNull calls give "Unknown" when the type ID is not in
					// typesByID or its name is null, so one unknown type does not fail the whole
					// list.
					item.type = String.NotNull(String.NotNull(tenant.interactionTypes.typesByID.Get(row.typeID)).name, "Unknown");
					// Status names follow the same rule as type names, using the statuses
					// refreshed above.
					item.status = String.NotNull(String.NotNull(tenant.statuses.statusByID.Get(row.statusID)).name, "Unknown");
					item.tags = row.tags.Items;
					item.properties = row.properties;
					result.interactions.Add(item);
				}
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		#region MessageQueueNumberAvailable
		private static string nameMessageQueueNumberAvailable = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueNumberAvailable");

		/// <summary>
		/// Result holder for the count call; tenant, callingAgent, accessRights, scope and result
		/// come from its ServiceResultImpl base, and it is passed to CheckQueue as the
		/// ServiceResult.
		/// </summary>
		public class MessageQueueNumberAvailableWorkResult : ServiceResultImpl<MessageQueueNumberAvailableResult>
		{
			private static string nameMessageQueueNumberAvailableWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueNumberAvailableWorkResult:MessageQueueNumberAvailableWork");
			public bool MessageQueueNumberAvailableWork(HelperBase<MessageQueueNumberAvailableWorkResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueNumberAvailableWork);
				try
				{
					// CheckQueue runs first so the access right and calling agent are checked
					// before any search.
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					InteractionSearch.SearchResults searchResults = null;
					// A Count search with the "can-get-next" part and no value returns only a
					// total, which becomes numAvailable.
					if (!tenant.interactions.searches.Search(new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.Count, callingAgent).AddOrGroup(new InteractionSearch.SearchParam.Part("can-get-next", null)), ref searchResults, ierror, context))
						return false;
					result.numAvailable = searchResults.totalCount;

					// Approvals are counted only for holders of the approve right.
					if (accessRights.Has(tenant.accessRights.rightTabMessageQueueApprove.right))
					{
						// searchResults is set back to null, the same starting state as the first
						// search, before it is passed by ref again.
						searchResults = null;
						if (!tenant.interactions.searches.Search(new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.Count, callingAgent).AddOrGroup(new InteractionSearch.SearchParam.Part("can-get-approve", null)), ref searchResults, ierror, context))
							return false;
						// Without the approve right numApprove is never assigned and keeps
						// whatever value the result object started with.
						result.numApprove = searchResults.totalCount;
					}
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Counts the messages the agent could get next and those waiting for approval.
		/// </summary>
		public MessageQueueNumberAvailableResult MessageQueueNumberAvailable()
		{
			Context context = new Context(null, ref nameMessageQueueNumberAvailable);
			var helper = new WebServiceHelper<MessageQueueNumberAvailableWorkResult, MessageQueue>(this, sessionID, domainURL, ipAddress);
			// WebServiceFunction runs the Work method after SessionManager.VerifySession, and
			// helper.result.result is the count object that method fills.
			helper.WebServiceFunction(helper.result.MessageQueueNumberAvailableWork, SessionManager.VerifySession, logFileName, context);
			return helper.result.result;
		}
		#endregion

		#region MessageQueueGetNext / MessageQueueGetApprove
		private static string nameMessageQueueGetNext = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueGetNext");
		private static string nameMessageQueueGetApprove = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueGetApprove");

		/// <summary>
		/// One result class serves both claim calls, since each returns a success flag and an
		/// interaction ID.
		/// </summary>
		public class MessageQueueGetResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameMessageQueueGetNextWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueGetResult:MessageQueueGetNextWork");
			public bool MessageQueueGetNextWork(HelperBase<MessageQueueGetResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueGetNextWork);
				try
				{
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					Interaction interaction = null;
					// The action step reads what it needs from the scope that CheckQueue prepared
					// and leaves interaction null when nothing can be claimed.
					if (!SolriVan.Shared.iService.Objects.ActionSteps.MessageQueueGetNext.GetNext(scope, ref interaction, ierror, context))
						return false;
					// An empty queue is not an error: success is false, result is null, and the
					// method still returns true.
					result.success = interaction != null;
					result.result = interaction == null ? null : interaction.interactionID;
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}

			private static string nameMessageQueueGetApproveWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueGetResult:MessageQueueGetApproveWork");
			/// <summary>
			/// Like GetNext for the approval queue: the 006 step assigns the first interaction
			/// waiting for approval to the caller; it stays pending.
			/// </summary>
			public bool MessageQueueGetApproveWork(HelperBase<MessageQueueGetResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueGetApproveWork);
				try
				{
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					// The tab right checked in CheckQueue is not enough here; the approve right is
					// required too, and its absence becomes a user error.
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabMessageQueueApprove))
						return false;
					if (ierror.HaveUserError())
						return true;

					Interaction interaction = null;
					if (!SolriVan.Shared.iService.Objects.ActionSteps.MessageQueueGetApprove.GetApprove(scope, ref interaction, ierror, context))
						return false;
					// As with GetNext, no waiting interaction gives success false and a null ID
					// rather than an error.
					result.success = interaction != null;
					result.result = interaction == null ? null : interaction.interactionID;
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Claims the next message for the caller; success is false when none was available.
		/// </summary>
		public BoolWithErrorsResult MessageQueueGetNext()
		{
			Context context = new Context(null, ref nameMessageQueueGetNext);
			var helper = new WebServiceHelper<MessageQueueGetResult, MessageQueue>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageQueueGetNextWork, SessionManager.VerifySession, logFileName, context);
			return helper.result.result;
		}

		/// <summary>
		/// Claims the next message waiting for approval.
		/// </summary>
		public BoolWithErrorsResult MessageQueueGetApprove()
		{
			Context context = new Context(null, ref nameMessageQueueGetApprove);
			var helper = new WebServiceHelper<MessageQueueGetResult, MessageQueue>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageQueueGetApproveWork, SessionManager.VerifySession, logFileName, context);
			return helper.result.result;
		}
		#endregion

		#region MessageQueueListInbox / WaitingReply / ApproveBox
		private static string nameMessageQueueListInbox = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueListInbox");
		private static string nameMessageQueueListWaitingReply = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueListWaitingReply");
		private static string nameMessageQueueListApproveBox = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueListApproveBox");

		/// <summary>
		/// One result class serves the three list calls, so all three return the same shape:
		/// interactions plus totalCount.
		/// </summary>
		public class MessageQueueListResult : ServiceResultImpl<MessageQueueListInboxResult>
		{
			private static string nameMessageQueueListInboxWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueListResult:MessageQueueListInboxWork");
			public bool MessageQueueListInboxWork(ThreadSortColumn[] sort, Helper<MessageQueueListResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueListInboxWork);
				try
				{
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					// The inbox is filled through ListInbox, which writes result.interactions and
					// result.totalCount directly by ref instead of going through Search.
					return ListInbox(scope, sort, result.interactions, ref result.totalCount, ierror, context);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}

			private static string nameMessageQueueListWaitingReplyWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueListResult:MessageQueueListWaitingReplyWork");
			/// <summary>
			/// The caller's answered messages that wait for the customer's reply.
			/// </summary>
			public bool MessageQueueListWaitingReplyWork(ThreadSortColumn[] sort, Helper<MessageQueueListResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueListWaitingReplyWork);
				try
				{
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					// Statuses are refreshed before statusSentWaitingReply is read for its ID.
					if (!context.connection.CheckRefresh(ierror, context, tenant.statuses))
						return false;
					// A Full search returns rows, unlike the Count searches in
					// MessageQueueNumberAvailableWork; the assignee and the status each go into
					// their own group through AddOrGroup.
					InteractionSearch.SearchParam search = new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.Full, callingAgent)
						.AddOrGroup(new InteractionSearch.SearchParam.Part("assign", callingAgent.contactID))
						.AddOrGroup(new InteractionSearch.SearchParam.Part("status", tenant.statuses.statusSentWaitingReply.statusID));
					return Search(this, search, sort, result, ierror, context);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}

			private static string nameMessageQueueListApproveBoxWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueListResult:MessageQueueListApproveBoxWork");
			/// <summary>
			/// The messages waiting for approval that the caller may approve.
			/// </summary>
			public bool MessageQueueListApproveBoxWork(ThreadSortColumn[] sort, Helper<MessageQueueListResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueListApproveBoxWork);
				try
				{
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					// Listing the approve box needs the approve right, as
					// MessageQueueGetApproveWork does.
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabMessageQueueApprove))
						return false;
					if (ierror.HaveUserError())
						return true;
					InteractionSearch.SearchParam search = new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.Full, callingAgent)
						.AddOrGroup(new InteractionSearch.SearchParam.Part("can-get-approve", null));
					return Search(this, search, sort, result, ierror, context);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Lists the caller's inbox, oldest first unless a sort is given.
		/// </summary>
		public MessageQueueListInboxResult MessageQueueListInbox(ThreadSortColumn[] sort)
		{
			Context context = new Context(null, ref nameMessageQueueListInbox);
			// The extra ThreadSortColumn[] type argument lets WebServiceFunction pass sort on to
			// the Work method, which takes it as its first parameter.
			var helper = new WebServiceHelper<MessageQueueListResult, MessageQueue, ThreadSortColumn[]>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageQueueListInboxWork, SessionManager.VerifySession, logFileName, context, sort);
			return helper.result.result;
		}

		public MessageQueueListInboxResult MessageQueueListWaitingReply(ThreadSortColumn[] sort)
		{
			Context context = new Context(null, ref nameMessageQueueListWaitingReply);
			var helper = new WebServiceHelper<MessageQueueListResult, MessageQueue, ThreadSortColumn[]>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageQueueListWaitingReplyWork, SessionManager.VerifySession, logFileName, context, sort);
			return helper.result.result;
		}

		public MessageQueueListInboxResult MessageQueueListApproveBox(ThreadSortColumn[] sort)
		{
			Context context = new Context(null, ref nameMessageQueueListApproveBox);
			var helper = new WebServiceHelper<MessageQueueListResult, MessageQueue, ThreadSortColumn[]>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageQueueListApproveBoxWork, SessionManager.VerifySession, logFileName, context, sort);
			return helper.result.result;
		}
		#endregion

		#region MessageQueueGetDetails
		private static string nameMessageQueueGetDetails = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueGetDetails");

		public class MessageQueueGetDetailsWorkResult : ServiceResultImpl<MessageQueueGetDetailsResult>
		{
			private static string nameMessageQueueGetDetailsWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueGetDetailsWorkResult:MessageQueueGetDetailsWork");
			public bool MessageQueueGetDetailsWork(string interactionID, Helper<MessageQueueGetDetailsWorkResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueGetDetailsWork);
				try
				{
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					// MyQueue fills result in place by ref, and its return value is passed back
					// unchanged.
					return MyQueue.MessageQueueGetDetails(scope, interactionID, false, ref result, ierror, context);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Gets one queued interaction with its thread, customer and draft response.
		/// </summary>
		public MessageQueueGetDetailsResult MessageQueueGetDetails(string interactionID)
		{
			Context context = new Context(null, ref nameMessageQueueGetDetails);
			var helper = new WebServiceHelper<MessageQueueGetDetailsWorkResult, MessageQueue, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageQueueGetDetailsWork, SessionManager.VerifySession, logFileName, context, interactionID);
			return helper.result.result;
		}
		#endregion

		static string nameLoadInteraction = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:LoadInteraction");
		/// <summary>
		/// An unknown interaction ID or one outside the caller's segments is a user error.
		/// </summary>
		private static bool LoadInteraction(ServiceResult resultImpl, string interactionID, ref Interaction interaction, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameLoadInteraction);
			try
			{
				// A null ID becomes empty and surrounding spaces are dropped, so " 123 " is looked
				// up as "123" and reported that way in the error.
				interactionID = Pointer.KeepNotNull(interactionID).Trim();
				// False means a system failure; an unknown ID instead leaves interaction null and
				// is handled on the next line.
				if (!resultImpl.tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, context))
					return false;
				// The segment set comes from CheckQueue, so this must run after it; an unknown ID
				// and one in a segment the caller cannot access give the same message.
				if (interaction == null || !resultImpl.scope.MakeValue<StringSet>("accessibleSegmentIDs").Has(interaction.segmentID))
					return ierror.UserError(context, "Invalid interaction ID specified: {0}", interactionID);
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		#region MessageQueueGetAgents
		private static string nameMessageQueueGetAgents = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueGetAgents");

		public class MessageQueueGetAgentsResult : ServiceResultImpl<AgentsGetAllResult>
		{
			private static string nameMessageQueueGetAgentsWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueGetAgentsResult:MessageQueueGetAgentsWork");
			/// <summary>
			/// The agents the interaction can be handed to: every agent of its segment for a
			/// supervisor, else the agents of its topic.
			/// </summary>
			public bool MessageQueueGetAgentsWork(string interactionID, Helper<MessageQueueGetAgentsResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueGetAgentsWork);
				try
				{
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					Interaction interaction = null;
					// The interaction is loaded through LoadInteraction so that only interactions
					// in the caller's segments are accepted.
					if (!LoadInteraction(this, interactionID, ref interaction, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					Contact.List agents = new Contact.List();
					// Holders of the supervise right get every agent of the interaction's segment;
					// other callers get only the agents of its topic.
					if (accessRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right))
					{
						if (!tenant.agents.FindForSegment(interaction.segmentID, ref agents, ierror, context))
							return false;
					}
					else if (!tenant.agents.FindForTopic(interaction.topicID, ref agents, ierror, context))
						return false;
					// The shared MakeAgentList turns the found contacts into the entries of
					// result.agents.
					return MessageQueueSupervise.MessageQueueSupervise.MakeAgentList(this, agents, result.agents, ierror, context);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		public AgentsGetAllResult MessageQueueGetAgents(string interactionID)
		{
			Context context = new Context(null, ref nameMessageQueueGetAgents);
			var helper = new WebServiceHelper<MessageQueueGetAgentsResult, MessageQueue, string>(this, sessionID, domainURL, ipAddress);
			// The interaction ID is passed through the helper to MessageQueueGetAgentsWork, which
			// checks it with LoadInteraction.
			helper.WebServiceFunction(helper.result.MessageQueueGetAgentsWork, SessionManager.VerifySession, logFileName, context, interactionID);
			return helper.result.result;
		}
		#endregion

		#region MessageQueueGetStockResponses
		private static string nameMessageQueueGetStockResponses = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueGetStockResponses");

		public class MessageQueueGetStockResponsesResult : ServiceResultImpl<StockResponsesGetAllResult>
		{
			private static string nameMessageQueueGetStockResponsesWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueGetStockResponsesResult:MessageQueueGetStockResponsesWork");
			/// <summary>
			/// The stock responses, sorted by name, that the caller may read and that belong to no
			/// segment or to the interaction's segment.
			/// </summary>
			public bool MessageQueueGetStockResponsesWork(string interactionID, Helper<MessageQueueGetStockResponsesResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueGetStockResponsesWork);
				try
				{
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					Interaction interaction = null;
					// The interaction is needed to compare each stock response's segment with the
					// interaction's segment.
					if (!LoadInteraction(this, interactionID, ref interaction, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					List<string> stockIDs = new List<string>();
					// The IDs arrive sorted, and the loop keeps that order, so
					// result.stockResponses stays sorted by name.
					if (!tenant.stockResponses.StockResponseIDsSorted(ref stockIDs, ierror, context))
						return false;
					foreach (string stockID in stockIDs)
					{
						StockResponse stock = null;
						// A false return from CheckIDs ends the whole call, not just this item.
						if (!CheckIDs(stockID, ref stock, ierror, context))
							return false;
						bool canAccess = false;
						// Access is judged against the same accessible segment set that CheckQueue
						// stored.
						if (!SolriVan.Shared.iService.CheckAccess.ToStockResponse(stock, callingAgent, accessRights, scope.MakeValue<StringSet>("accessibleSegmentIDs"), ref canAccess, ierror, context))
							return false;
						// A response is skipped when access is denied or when it names a segment
						// other than the interaction's; for example, a response in segment S1 is
						// dropped for an interaction in S2, while one with an empty segment is
						// kept.
						if (!canAccess || (CompareID.NotEmpty(stock.segmentID) && CompareID.DiffID(stock.segmentID, interaction.segmentID)))
							continue;
						StockResponsesList item = new StockResponsesList();
						item.stockResponseID = stock.stockResponseID;
						item.name = stock.name;
						result.stockResponses.Add(item);
					}
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		public StockResponsesGetAllResult MessageQueueGetStockResponses(string interactionID)
		{
			Context context = new Context(null, ref nameMessageQueueGetStockResponses);
			var helper = new WebServiceHelper<MessageQueueGetStockResponsesResult, MessageQueue, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageQueueGetStockResponsesWork, SessionManager.VerifySession, logFileName, context, interactionID);
			return helper.result.result;
		}
		#endregion

		#region MessageQueueAnswer / MessageQueueAnswerMassUpdate
		private static string nameMessageQueueAnswer = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueAnswer");
		private static string nameMessageQueueAnswerMassUpdate = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue:MessageQueueAnswerMassUpdate");

		public class MessageQueueAnswerResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameMessageQueueAnswerWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.MessageQueue.MessageQueue.MessageQueueAnswerResult:MessageQueueAnswerWork");
			/// <summary>
			/// Hands the interactions and the answer (as JSON, which the steps read) to the message
			/// queue action step for the answer's action; the step checks the rights, the
			/// interactions and the answer. On success result holds the ID the step stored.
			/// </summary>
			public bool MessageQueueAnswerWork(string[] interactionIDs, Answer answer, Helper<MessageQueueAnswerResult, MessageQueue> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameMessageQueueAnswerWork);
				try
				{
					if (!CheckQueue(this, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					answer = Pointer.KeepNotNull(answer);
					// Only more than one ID counts as a mass update: the single-ID call and a
					// batch of one both give false, as do a null or empty array.
					answer.isMassUpdate = interactionIDs != null && interactionIDs.Length > 1;
					// The steps take the uploads from the scope, not from the answer's text.
					scope.SetLocal("uploads", Pointer.KeepNotNull(answer.uploads));

					// The IDs are serialized once and shared by every step; a null array is first
					// replaced through Pointer.KeepNotNull.
					string ids = FM.Json.Serialize(Pointer.KeepNotNull(interactionIDs));
					// Each step stores its output in the scope's "results" table under this name,
					// which is read back after Execute.
					const string resultName = "result";
					SolriVan.Shared.iService.Objects.Action.IActionStep step;
					switch (answer.action)
					{
						case AnswerAction.NOSEND:
						case AnswerAction.CHECK_FINALIZED_HTML:
						case AnswerAction.CHECK_FINALIZED_TEXT:
							// The answer is serialized inside each case, after any field changes
							// made for that case, so the step receives the final values.
							step = new MessageQueueSaveDraft { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName };
							break;
						case AnswerAction.NOSEND_MAKE_NOTE_PRIVATE:
						case AnswerAction.NOSEND_MAKE_NOTE_PUBLIC:
							// isPublic is passed as the text "true" or "false", set from whether
							// the action is the public note variant.
							step = new MessageQueueSaveNote { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName, isPublic = answer.action == AnswerAction.NOSEND_MAKE_NOTE_PUBLIC ? "true" : "false" };
							break;
						case AnswerAction.NOSEND_SAVE_RESOLVE:
							step = new MessageQueueSaveResolve { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName };
							break;
						case AnswerAction.QA_REJECT:
							step = new MessageQueueQAReject { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName };
							break;
						case AnswerAction.SEND_LEAVE_OPEN:
						case AnswerAction.SEND_RESOLVE:
						case AnswerAction.SEND_RESOLVE_EXPECT_REPLY:
						case AnswerAction.RESOLVE_RESPONSE_IN_MYACCOUNT_SEND_NOTIFY:
						case AnswerAction.RESOLVE_RESPONSE_IN_MYACCOUNT_SEND_NOTIFY_EXPECT_REPLY:
							// These flags are set before the answer is serialized below; for
							// example, SEND_RESOLVE_EXPECT_REPLY gives leaveOpen false and
							// expectReply true, while SEND_LEAVE_OPEN gives leaveOpen true and
							// expectReply false.
							answer.leaveOpen = answer.action == AnswerAction.SEND_LEAVE_OPEN;
							answer.expectReply = answer.action == AnswerAction.SEND_RESOLVE_EXPECT_REPLY || answer.action == AnswerAction.RESOLVE_RESPONSE_IN_MYACCOUNT_SEND_NOTIFY_EXPECT_REPLY;
							step = new MessageQueueSend { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName };
							break;
						case AnswerAction.UNQUEUE:
						case AnswerAction.UNQUEUE_REASSIGN:
							step = new MessageQueueAssign { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName };
							break;
						case AnswerAction.FORWARD_TO_SEGMENT:
							step = new MessageQueueChangeSegment { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName };
							break;
						case AnswerAction.FORWARD_EXTERNAL:
							step = new MessageQueueForwardExternal { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName };
							break;
						case AnswerAction.CHANGE_TOPIC:
							step = new MessageQueueChangeTopic { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName };
							break;
						case AnswerAction.MARK_AS_SPAM:
							step = new MessageQueueMarkSpam { interactionIDsField = ids, answerField = FM.Json.Serialize(answer), resultName = resultName };
							break;
						default:
							// An action not listed above is a user error, and no step runs.
							return ierror.UserError(context, "Invalid action specified: {0}", answer.action);
					}
					// The step does its own checks of rights, interactions and answer; a user
					// error it raises returns true below with success left unset.
					if (!step.Execute(scope, null, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					// The step's output is read from the "results" table by the shared resultName.
					result.result = scope.MakeValue<StringTable<string>>("results")[resultName];
					// A preview saves the draft as NOSEND does and returns it finalized the way a send
					// finalizes it, without making tracked links.
					if (answer.action == AnswerAction.CHECK_FINALIZED_HTML || answer.action == AnswerAction.CHECK_FINALIZED_TEXT)
					{
						string finalText = null, finalHtml = null;
						// The value just read from the step is the input here; it is then replaced
						// by the finalized HTML or text, depending on which check action was
						// requested.
						if (!InteractionComposition.GetFinalizeComposition(scope, callingAgent, result.result, scope.MakeValue<StringSet>("accessibleSegmentIDs"), false, false, ref finalText, ref finalHtml, ierror, context))
							return false;
						result.result = answer.action == AnswerAction.CHECK_FINALIZED_HTML ? finalHtml : finalText;
					}
					// success is set only after the step ran without a user error and any preview
					// was finalized.
					result.success = true;
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Applies the answer to one interaction of the caller's queue.
		/// </summary>
		public BoolWithErrorsResult MessageQueueAnswer(string interactionID, Answer answer)
		{
			// A single ID is wrapped in a one-element array, so isMassUpdate stays false for this
			// call.
			return MessageQueueAnswer(new string[] { interactionID }, answer, nameMessageQueueAnswer);
		}

		/// <summary>
		/// Applies one answer to every listed interaction; one result for the whole batch.
		/// </summary>
		public BoolWithErrorsResult MessageQueueAnswerMassUpdate(string[] interactionIDs, Answer answer)
		{
			return MessageQueueAnswer(interactionIDs, answer, nameMessageQueueAnswerMassUpdate);
		}

		/// <summary>
		/// Both public answer calls share this path and differ only in the profiler name handed to
		/// the Context.
		/// </summary>
		private BoolWithErrorsResult MessageQueueAnswer(string[] interactionIDs, Answer answer, string name)
		{
			Context context = new Context(null, ref name);
			// The two extra type arguments let WebServiceFunction pass interactionIDs and answer
			// on to MessageQueueAnswerWork in that order.
			var helper = new WebServiceHelper<MessageQueueAnswerResult, MessageQueue, string[], Answer>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.MessageQueueAnswerWork, SessionManager.VerifySession, logFileName, context, interactionIDs, answer);
			return helper.result.result;
		}
		#endregion
	}
}
