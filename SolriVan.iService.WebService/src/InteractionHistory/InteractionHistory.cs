/*
 * Serves the interaction-history web methods. These list a contact's threads or one interaction's
 * child rows, read an interaction's details, properties, attachments and status audit, set its
 * properties, and import past interactions. Each public method places a nested ServiceResultImpl
 * subclass inside a WebServiceHelper, together with SessionManager.VerifySession, and returns the
 * result object that the subclass's Work method fills. Work methods and helpers share one
 * convention: false means a system failure or a caught exception. A user-facing problem is
 * recorded on ierror, and the caller stops early but still returns true once HaveUserError reports
 * it. Access checks run before any data is read, mostly by combining a tab right, the calling
 * agent's accessible segments and the interaction's segment.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using SolriVan.Shared.iService.Objects;
using Compare=Sample.Compare;
using HistoryObjects=SolriVan.Shared.iService.Objects.InteractionHistory;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.CachedResult;
using System.Text;
using SolriVan.Shared.iService.Database;
using System.Web.Services;

namespace SolriVan.iService.WebService.Services.InteractionHistory
{
	using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
	using FindAnswers = SolriVan.Shared.iService.Objects.FindAnswers;
	using MessageSearch = SolriVan.Shared.iService.Objects.MessageSearch;
	/// <summary>
	/// The Interaction and AccessibleSegmentIDs properties implement the two AccessControlHelper
	/// interfaces. This lets the instance be passed where those interfaces are expected, as the
	/// properties and set-properties access tests do.
	/// </summary>
	public class InteractionHistory : IInteractionHistory, AccessControlHelper.IAccessibleSegmentIDs, AccessControlHelper.IInteraction
	{
		//	input:
		private string domainURL;					//	for log file
		/// <summary>
		/// Given to every WebServiceHelper together with SessionManager.VerifySession.
		/// </summary>
		private ISessionOwner sessionID;			//	of the user
		private string ipAddress;					//	for log file
		private string logFileName;					//	name of log file

		//	internal storage:
		private SolriVan.Shared.iService.Objects.Interaction interaction;
		private Sample.StringSet accessibleSegmentIDs;

		public Interaction Interaction
		{
			get { return interaction; }
			set { interaction = value; }
		}

		public Sample.StringSet AccessibleSegmentIDs
		{
			get { return accessibleSegmentIDs; }
			set { accessibleSegmentIDs = value; }
		}

		/// <summary>
		/// Only stores the request values; nothing is read until one of the web methods runs.
		/// </summary>
		public InteractionHistory(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		/// <summary>
		/// Each method's static name string is passed by reference to a new Shared.Context chained
		/// to the caller's context, which labels the nested call chain.
		/// </summary>
		static string nameCheckReadAccess = "Check read access";
		/// <summary>
		/// Resolves interactionID through AccessControlHelper.CheckIDs, then grants read access if
		/// any of three independent paths agrees: find-answers, customer-info or own-account. Each
		/// sub-check can only set haveAccess to true, never clear it. The first two sub-checks
		/// share accessibleSegmentIDs, which is handed back to the caller through the ref
		/// parameter. If no path grants access, an "Access denied." user error is recorded.
		/// </summary>
		static bool CheckReadAccess(ServiceResult resultImpl,
									string interactionID,
									ref Sample.StringSet accessibleSegmentIDs,
									ref Interaction interaction,
									Shared.IError ierror, Shared.Context caller)
		{
			Shared.Context c = new Shared.Context(caller, ref nameCheckReadAccess);
			try
			{
				// CheckIDs fills interaction from interactionID; every sub-check below reads that
				// interaction.
				if (!AccessControlHelper.CheckIDs(resultImpl, interactionID, ref interaction, ierror, c))
					return false;

				// CheckIDs can record a user error and still return true. Stopping here keeps the
				// sub-checks away from an interaction that may not have been resolved.
				if (ierror.HaveUserError())
					return true;
				
				bool haveAccess = false;
				if (!CheckReadAccessFindAnswer(resultImpl, interaction, ref accessibleSegmentIDs, ref haveAccess, ierror, c))
					return false;

				if (!CheckReadAccessCustInfo(resultImpl, interaction, ref accessibleSegmentIDs, ref haveAccess, ierror, c))
					return false;
				
				if (!CheckReadAccessMyAccount(resultImpl, interaction, ref accessibleSegmentIDs, ref haveAccess, ierror, c))
					return false;

				// A user error recorded by a sub-check is reported instead of the generic denial
				// below.
				if (ierror.HaveUserError())
					return true;

				if (!haveAccess)
					return ierror.UserError(c, "Access denied.");
				
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(c, x);
			}
	    }

		static string nameCheckReadAccessFindAnswer = "Check read access.Find Answer";
		/// <summary>
		/// Applies only to interactions whose composition carries a findAnswer part. The caller
		/// needs the find-answers tab right, and the interaction's segment must be among the
		/// segments FindAnswers.GetAccessibleSegments returns for the calling agent. Callers with
		/// agentInfo pass at that point; other callers pass only when the topic tree is PUBLIC.
		/// Every negative branch returns true without touching accessGranted, so the outer check
		/// can still try its other paths.
		/// </summary>
		static bool CheckReadAccessFindAnswer(ServiceResult resultImpl, Interaction interaction, ref Sample.StringSet accessibleSegmentIDs, ref bool accessGranted, Shared.IError ierror, Shared.Context caller)
		{
			Shared.Context c = new Shared.Context(caller, ref nameCheckReadAccessFindAnswer);
			try
			{
				if (interaction.composition == null)
					return true;
				
				if (interaction.composition.findAnswer == null)
					return true;
				
				bool haveAccess = false;
				// HaveAllAccessRights reports its answer in haveAccess rather than failing, so a
				// missing right just skips this path.
				if (!AccessRights.HaveAllAccessRights(ref haveAccess, resultImpl.accessRights, ierror, c, resultImpl.tenant.accessRights.rightTabTopFindAnswers))
					return false;
				if (!haveAccess)
					return true;
				
				if (!FindAnswers.GetAccessibleSegments(resultImpl.websiteID, resultImpl.callingAgent, ref accessibleSegmentIDs, ierror, c))
					return false;
				
				if (!accessibleSegmentIDs.Has(interaction.segmentID))
					return true;
				
				if (resultImpl.callingAgent != null && resultImpl.callingAgent.agentInfo != null)
				{
					accessGranted = true;
					return true;
				}
				
				// PRIVATE is the starting value, so unless the lookup reports PUBLIC this path
				// stays closed.
				Topic.Visibility topicVisibility = Topic.Visibility.PRIVATE;
				if (!c.tenant.topics.GetTopicTreeVisibility(interaction.topicID, ref topicVisibility, ierror, c))
					return false;
				if (topicVisibility != Topic.Visibility.PUBLIC)
					return true;
				
				accessGranted = true;
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(c, x);
			}
	    }

		static string nameCheckReadAccessCustInfo = "Check read access.Cust Info";
		/// <summary>
		/// Grants access when the caller holds the customer-info tab right and the interaction's
		/// segment is among the calling agent's segments. The set is created if the find-answers
		/// check left it null. GetAllSegmentAccess then works on that same object, which may
		/// already hold segments placed there by that check.
		/// </summary>
		static bool CheckReadAccessCustInfo(ServiceResult resultImpl, Interaction interaction, ref Sample.StringSet accessibleSegmentIDs, ref bool accessGranted, Shared.IError ierror, Shared.Context caller)
		{
			Shared.Context c = new Shared.Context(caller, ref nameCheckReadAccessCustInfo);
			try
			{
				bool haveAccess = false;
				if (!AccessRights.HaveAllAccessRights(ref haveAccess, resultImpl.accessRights, ierror, c, resultImpl.tenant.accessRights.rightTabTopCustomerInfo))
					return false;
				if (!haveAccess)
					return true;
				
				accessibleSegmentIDs = Sample.Pointer.KeepNotNull(accessibleSegmentIDs);
				if (!resultImpl.callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, c))
					return false;
				
				if (!accessibleSegmentIDs.Has(interaction.segmentID))
					return true;

				accessGranted = true;
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(c, x);
			}
	    }

		static string nameCheckReadAccessMyAccount = "Check read access.My Account";
		/// <summary>
		/// Grants access when the caller holds the my-account tab right and the interaction's
		/// Customer is the calling contact itself, compared with !=. Segments play no part on this
		/// path.
		/// </summary>
		static bool CheckReadAccessMyAccount(ServiceResult resultImpl, Interaction interaction, ref Sample.StringSet accessibleSegmentIDs, ref bool accessGranted, Shared.IError ierror, Shared.Context caller)
		{
			Shared.Context c = new Shared.Context(caller, ref nameCheckReadAccessMyAccount);
			try
			{
				bool haveAccess = false;
				if (!AccessRights.HaveAllAccessRights(ref haveAccess, resultImpl.accessRights, ierror, c, resultImpl.tenant.accessRights.rightTabTopMyAccount))
					return false;
				if (!haveAccess)
					return true;
				
				if (interaction.Customer != resultImpl.callingAgent)
					return true;
				
				accessGranted = true;
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(c, x);
			}
		}

		static string nameCheckDeleteAccess = "Check delete access";
		/// <summary>
		/// Checks delete permission in three stages: the message-queue delete right through
		/// VerifyAllAccessRights, then resolving the ID with CheckIDs, then the segment test in the
		/// overload below. After each of the first two stages, HaveUserError decides whether to
		/// stop before the next one runs.
		/// </summary>
		static bool CheckDeleteAccess(ServiceResult resultImpl,
										string interactionID,
										ref Sample.StringSet accessibleSegmentIDs,
										ref Interaction interaction,
										Shared.IError ierror, Shared.Context caller)
		{
			Shared.Context c = new Shared.Context(caller, ref nameCheckDeleteAccess);
			try
			{
				if (!AccessRights.VerifyAllAccessRights(resultImpl.accessRights, ierror, c, resultImpl.tenant.accessRights.rightTabMessageQueueDelete))
					return false;

				if (ierror.HaveUserError())
					return true;

				if (!AccessControlHelper.CheckIDs(resultImpl, interactionID, ref interaction, ierror, c))
					return false;

				if (ierror.HaveUserError())
					return true;

				if (!CheckDeleteAccess(resultImpl, interaction, ref accessibleSegmentIDs, ierror, c))
					return false;

				ierror.HaveUserError();
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(c, x);
			}
		}

		static string nameCheckDeleteAccessInteraction = "Check delete access.Interaction";
		/// <summary>
		/// Only contacts with agentInfo can pass, and only when the interaction's segment is among
		/// their segments. Every other case, including a caller without agentInfo, ends in "Access
		/// denied.".
		/// </summary>
		static bool CheckDeleteAccess(ServiceResult resultImpl,
										Interaction interaction,
										ref Sample.StringSet accessibleSegmentIDs,
										Shared.IError ierror, Shared.Context caller)
		{
			Shared.Context c = new Shared.Context(caller, ref nameCheckDeleteAccessInteraction);
			try
			{
				if (resultImpl.callingAgent.agentInfo != null)
				{
					accessibleSegmentIDs = Sample.Pointer.KeepNotNull(accessibleSegmentIDs);
					if (!resultImpl.callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, c))
						return false;

					if (accessibleSegmentIDs.Has(interaction.segmentID))
						return true;
				}

				return ierror.UserError(c, "Access denied.");
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(c, x);
			}
		}

		/// <summary>
		/// Builds one page of a contact's threads. The accessRights, tenant, callingAgent and
		/// result members used inside are not declared here; they come from ServiceResultImpl and
		/// carry the session's state into the Work method.
		/// </summary>
		private class InteractionHistoryGetTreadsResult : ServiceResultImpl<InteractionHistoryGetThreadsResult>
		{
			static string nameInteractionHistoryGetThreadsWork = "WS InteractionHistory.Interactions History Get Threads.Work";
			/// <summary>
			/// Requires the customer-info tab right and resolves contactID through
			/// AccessControlHelper.CanAccessContactID. It then reads the contact's thread rows from
			/// the tenant's history cache, sorts them and copies one page into result.threads.
			/// result.totalCount is the row count before paging, so a client can work out the
			/// number of pages from it.
			/// </summary>
			public bool InteractionHistoryGetThreadsWork(string contactID, int numResultsPerPage, int pageNumber, MessageSearch.ThreadSortColumn[] sort, bool useCached,
															Helper<InteractionHistoryGetTreadsResult, InteractionHistory> webService,
															Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameInteractionHistoryGetThreadsWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, c, tenant.accessRights.rightTabTopCustomerInfo))
						return false;
					
					if (ierror.HaveUserError())
						return true;
					
					// A null sort is replaced by newest-first by date. A non-null empty array
					// reaches ListComparer unchanged, and that comparer then orders rows oldest
					// first.
					sort = Sample.Pointer.KeepNotNull(sort, new MessageSearch.ThreadSortColumn[] {MessageSearch.ThreadSortColumn.DATE_REVERSE});
					// contactID goes through KeepNotNull before Trim, so the access helper
					// receives a trimmed string.
					contactID = Sample.Pointer.KeepNotNull(contactID).Trim();
					
					Contact customer = null;
					Sample.StringSet accessibleSegmentIDs = null;
					if (!AccessControlHelper.CanAccessContactID(this, contactID, ref customer, ref accessibleSegmentIDs, ierror, c))
						return false;
					
					if (ierror.HaveUserError())
						return true;
					
					var param = new HistoryObjects.ThreadsParam(customer, false, callingAgent);
					HistoryObjects.ThreadsResults results = null;
					if (!tenant.interactions.history.threads.FindResult(param, ref results, ierror, c))
						return false;

					// Statuses and interaction types are refreshed before the loop, because each
					// row's status and type IDs are mapped through them; GetInteractionType reads
					// tenant.interactionTypes.
					if (!c.connection.CheckRefresh(ierror, c, tenant.statuses, tenant.interactionTypes))
						return false;
					
					result.totalCount = results.rows.Count;
					// ListComparer applies the requested columns in order, and each later column
					// only breaks ties left by the earlier ones.
					HistoryObjects.Row[] array = results.rows.Items;
					Array.Sort(array, new ListComparer(sort));
					
					// pageNumber counts from zero. With 10 per page, page 2 starts at row 20 and
					// would end at 30. With only 25 rows, the end is clamped to 25, giving rows 20
					// to 24. A page starting at or past the last row leaves threads empty while
					// totalCount still reports every row.
					int limitResultsInPageStart = numResultsPerPage * pageNumber;
					int limitResultsInPageEnd = Math.Min(limitResultsInPageStart + numResultsPerPage, array.Length);
					for (int i = limitResultsInPageStart; i < limitResultsInPageEnd; i++)
					{
						InteractionHistoryInteraction itn = new InteractionHistoryInteraction();
						itn.interactionID = array[i].interactionID;
						if (!MessageSearch.GetInteractionDate(array[i].timeStamp, 
																array[i].resolvedTime, 
																array[i].typeID, 
																ref itn.date, 
																ierror, c))
							return false;
						if (!MessageSearch.GetInteractionStatus(array[i].statusID, ref itn.status, ierror, c))
							return false;
						if (!InteractionHistory.GetInteractionType(this, array[i], ref itn.interactionType, ierror, c))
							return false;
						itn.subject = array[i].subject;
						result.threads.Add(itn);
					}
					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}
		}

		/// <summary>
		/// Lists every child row of one interaction, with no paging or sorting, in the order
		/// results.rows.Values yields them.
		/// </summary>
		private class InteractionHistoryGetThreadAllResult : ServiceResultImpl<InteractionHistoryGetThreadsResult>
		{
			static string nameInteractionHistoryGetThreadAllWork = "WS InteractionHistory.Interactions History Get Thread All.Work";
			/// <summary>
			/// Requires the customer-info tab right and that the interaction lies in one of the
			/// calling agent's segments; an unknown ID is a user error. Each child row is mapped to
			/// ID, date, status, type name and subject in the same way as in the paged threads
			/// listing.
			/// </summary>
			public bool InteractionHistoryGetThreadAllWork(string interactionID, 
															Helper<InteractionHistoryGetThreadAllResult, InteractionHistory> webService,
															Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameInteractionHistoryGetThreadAllWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, c, tenant.accessRights.rightTabTopCustomerInfo))
						return false;
					
					if (ierror.HaveUserError())
						return true;
					
					interactionID = Sample.Pointer.KeepNotNull(interactionID).Trim();
					Sample.StringSet accessibleSegmentIDs = new Sample.StringSet();
					if (!callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, c))
						return false;
					
					Interaction interactionTemp = null;
					if (!tenant.interactions.LookForInteraction(interactionID, ref interactionTemp, ierror, c))
						return false;
						
					if (interactionTemp == null)
						return ierror.UserError(c, "Invalid interaction ID specified.");
					
					// CheckRefresh runs on the interaction before its segmentID is compared, so
					// the segment test reads the refreshed record.
					if (!c.connection.CheckRefresh(ierror, c, interactionTemp))
						return false;
					
					if (!accessibleSegmentIDs.Has(interactionTemp.segmentID))
						return ierror.UserError(c, "Access denied.");
					
					var param = new HistoryObjects.ChildrenParam(interactionTemp, false, callingAgent);
					HistoryObjects.ChildrenResults results = null;
					if (!tenant.interactions.history.children.FindResult(param, ref results, ierror, c))
						return false;
					
					if (!c.connection.CheckRefresh(ierror, c, tenant.statuses, tenant.interactionTypes))
						return false;
					
					foreach (HistoryObjects.Row rwResult in results.rows.Values)
					{
						InteractionHistoryInteraction itn = new InteractionHistoryInteraction();
						itn.interactionID = rwResult.interactionID;
						if (!MessageSearch.GetInteractionDate(rwResult.timeStamp, 
																rwResult.resolvedTime, 
																rwResult.typeID, 
																ref itn.date, 
																ierror, c))
							return false;
						if (!MessageSearch.GetInteractionStatus(rwResult.statusID, ref itn.status, ierror, c))
							return false;
						if (!InteractionHistory.GetInteractionType(this, rwResult, ref itn.interactionType, ierror, c))
							return false;
						itn.subject = rwResult.subject;
						
						result.threads.Add(itn);
					}
					
					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}
		}

		static string nameGetInteractionType = "Get Interaction Type";
		/// <summary>
		/// Maps a history row's typeID to the type's name through the tenant's interaction types,
		/// which are refreshed first. An ID with no matching type is recorded as an internal error,
		/// not a user error.
		/// </summary>
		public static bool GetInteractionType(ServiceResult resultImpl, HistoryObjects.Row interaction, ref string type, Shared.IError ierror, Shared.Context caller)
		{
			Shared.Context c = new Shared.Context(caller, ref nameGetInteractionType);
			try
			{
				if (!c.connection.CheckRefresh(ierror, c, resultImpl.tenant.interactionTypes))
					return false;
				
				InteractionTypes.Type tp = resultImpl.tenant.interactionTypes.typesByID.Get(interaction.typeID);
				if (tp == null)
					return ierror.InternalError(c, "Invalid type ID read: {0}", interaction.typeID);
	
				type = tp.name;
	
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(c, x);
			}
		}

		/// <summary>
		/// Orders history rows by a list of sort columns, trying each in turn and returning the
		/// first nonzero comparison. Example with {SUBJECT, DATE_REVERSE}: the subjects "Re: Bill"
		/// and "re: bill" compare equal because the subject comparison ignores case, so the row
		/// with the newer timestamp then comes first.
		/// </summary>
		public class ListComparer : IComparer<HistoryObjects.Row>
		{
			MessageSearch.ThreadSortColumn[] sortOrder;

			public ListComparer(MessageSearch.ThreadSortColumn[] sortOrder)
			{
				this.sortOrder = sortOrder;
			}

			public int Compare(HistoryObjects.Row left, HistoryObjects.Row right)
			{
				// With no columns given, rows fall back to ascending timestamp.
				if (sortOrder == null || sortOrder.Length == 0)
					return left.timeStamp.CompareTo(right.timeStamp);

				foreach (MessageSearch.ThreadSortColumn col in sortOrder)
				{
					int cmp;
					switch (col)
					{
						case MessageSearch.ThreadSortColumn.DATE_REVERSE:
							cmp = right.timeStamp.CompareTo(left.timeStamp);
							break;

						case MessageSearch.ThreadSortColumn.DATE:
							cmp = left.timeStamp.CompareTo(right.timeStamp);
							break;

						case MessageSearch.ThreadSortColumn.SUBJECT_REVERSE:
							cmp = string.Compare(right.subject, left.subject, true);
							break;

						case MessageSearch.ThreadSortColumn.SUBJECT:
							cmp = string.Compare(left.subject, right.subject, true);
							break;

						// Any other column value returns -1 at once, without looking at later
						// columns.
						default:
							cmp = -1;
							break;
					}
					if (cmp != 0)
						return cmp;
				}

				return 0;
			}
		}

		static string nameInteractionHistoryGetThreads = "WS InteractionHistory.Interactions History Get Threads";
		/// <summary>
		/// The helper receives this service, the session and request values,
		/// SessionManager.VerifySession and logFileName, and passes the five arguments on to
		/// InteractionHistoryGetThreadsWork. The result object held by the helper is returned
		/// however the work ended.
		/// </summary>
		public InteractionHistoryGetThreadsResult InteractionHistoryGetThreads(string contactID, int numResultsPerPage, int pageNumber, MessageSearch.ThreadSortColumn[] sort, bool useCached)
		{
			Shared.Context c = new Shared.Context(null, ref nameInteractionHistoryGetThreads);
			var helper = new WebServiceHelper<InteractionHistoryGetTreadsResult, InteractionHistory, string, int, int, MessageSearch.ThreadSortColumn[], bool>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.InteractionHistoryGetThreadsWork,
									SessionManager.VerifySession,
									logFileName,
									c,
									contactID, numResultsPerPage, pageNumber, sort, useCached);
			return helper.result.result;
		}

		static string nameInteractionHistoryGetThreadAll = "WS InteractionHistory.Interactions History Get Thread All";
		/// <summary>
		/// Wrapped the same way as the threads method, with interactionID as the only argument.
		/// </summary>
		public InteractionHistoryGetThreadsResult InteractionHistoryGetThreadAll(string interactionID)
		{
			Shared.Context c = new Shared.Context(null, ref nameInteractionHistoryGetThreadAll);
			var helper = new WebServiceHelper<InteractionHistoryGetThreadAllResult, InteractionHistory, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.InteractionHistoryGetThreadAllWork,
									SessionManager.VerifySession,
									logFileName,
									c,
									interactionID);
			return helper.result.result;
		}

		/// <summary>
		/// Gathers what is shown for one interaction: body, note, attachments, properties, segment
		/// and topic names, operator name, addresses, permission flags, date, status, type and
		/// subject.
		/// </summary>
		private class InteractionHistoryGetDetailsResult : ServiceResultImpl<Services.InteractionHistory.InteractionHistoryGetDetailsResult>
		{
			static string nameInteractionHistoryGetDetailsWork = "WS InteractionHistory.Interactions History Get Details.Work";
			/// <summary>
			/// Requires the customer-info tab right and that the interaction's segment is among the
			/// calling agent's segments; the segment is checked after the interaction is found and
			/// refreshed. A failing lookup after that point returns false and leaves result partly
			/// filled.
			/// </summary>
			public bool InteractionHistoryGetDetailsWork(string interactionID,
															Helper<InteractionHistoryGetDetailsResult, InteractionHistory> webService,
															Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameInteractionHistoryGetDetailsWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, c, tenant.accessRights.rightTabTopCustomerInfo))
						return false;
					
					if (ierror.HaveUserError())
						return true;
					
					interactionID = Sample.Pointer.KeepNotNull(interactionID).Trim();
					Sample.StringSet accessibleSegmentIDs = new Sample.StringSet();
					if (!callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, c))
						return false;
					
					Interaction interaction = null;
					if (!tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, c))
						return false;

					if (interaction == null)
						return ierror.UserError(c, "Invalid interaction ID specified.");

					if (!c.connection.CheckRefresh(ierror, c, interaction))
						return false;

					if (!accessibleSegmentIDs.Has(interaction.segmentID))
						return ierror.UserError(c, "Access denied.");

					if (!InteractionHistory.GetInteractionBody(this, interaction, ref result.body, ref result.bodyHtml, ierror, c))
						return false;
					if (!InteractionHistory.GetInteractionNote(this, interaction, ref result.note, ierror, c))
						return false;
					if (!interaction.GetAttachments(result.attachments, ierror, c))
						return false;
					// Lists the properties shown for reading. CanModifyProperties below calls the
					// same method with the second and third flags swapped to decide whether
					// editing is allowed.
					if (!Properties.GetMessageProperties(interaction, accessibleSegmentIDs, true, false, true, result.propertyGroups, ierror, c))
						return false;

					result.interactionID = interaction.interactionID;
					result.contactID = interaction.Customer.contactID;
					if (!c.tenant.segments.GetSegmentName(interaction.segmentID, ref result.segmentName, ierror, c))
						return false;
					result.segmentID = interaction.segmentID;
					if (!c.tenant.topics.GetTopicName(interaction.topicID, ref result.topicName, ierror, c))
						return false;
					result.topicID = interaction.topicID;

					// The operator name comes from the first set ID among resolvedByID,
					// assignedToID and lastToModifyID, in that order. If none is set, operatorName
					// is left as it was.
					if (CompareID.NotEmpty(interaction.resolvedByID))
					{
						Contact resolvedby = null;
						if (!tenant.contacts.LookForContact(interaction.resolvedByID, ref resolvedby, ierror, c))
							return false;
						if (!resolvedby.ContactName("Agent ", ref result.operatorName, ierror, c))
							return false;
					}
					else if (CompareID.NotEmpty(interaction.assignedToID))
					{
						Contact resolvedby = null;
						if (!tenant.contacts.LookForContact(interaction.assignedToID, ref resolvedby, ierror, c))
							return false;
						if (!resolvedby.ContactName("Agent ", ref result.operatorName, ierror, c))
							return false;
					}
					else if (CompareID.NotEmpty(interaction.lastToModifyID))
					{
						Contact resolvedby = null;
						if (!tenant.contacts.LookForContact(interaction.lastToModifyID, ref resolvedby, ierror, c))
							return false;
						if (!resolvedby.ContactName("Agent ", ref result.operatorName, ierror, c))
							return false;
					}

					// The From address comes from the inbound email, and To, CC and BCC from a
					// composed response. Each stays unset when its part of the interaction is
					// missing.
					if (interaction.email != null)
						result.fromAddress = interaction.email.fromAddress;
					if (interaction.composition != null && interaction.composition.response != null)
					{
						result.toAddress = interaction.composition.response.destEmailAddress;
						result.ccAddress = interaction.composition.response.CC;
						result.bccAddress = interaction.composition.response.BCC;
					}

					// These three flags are true for every caller that reaches this point.
					result.canAgentEmail = true;
					result.canCreateNote = true;
					result.canCreateTicket = true;

					//	Cannot answer anything submitted using online help pages
					result.canAnswer = (CompareID.SameID(interaction.assignedToID, callingAgent) && interaction.chat == null);
					
					if (!CanModifyProperties(interaction, callingAgent, true, accessibleSegmentIDs, ref result.canModifyProperties, ierror, c))
						return false;

					result.date = interaction.timeStamp;
					if (!MessageSearch.GetInteractionStatus(interaction.status.statusID, ref result.status, ierror, c))
						return false;
					result.interactionType = interaction.type.name;
					if (!interaction.GetSubject(ref result.subject, ierror, c))
						return false;

					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}

			static string namCanModifyProperties = "CanModifyProperties";
			/// <summary>
			/// Answers false at once when the caller lacks the modify-history right and the
			/// interaction's Customer is some other contact. In every other case, the answer is
			/// whether GetMessageProperties, called with this flag combination, yields at least one
			/// group. With the right held but zero groups returned, canModifyProperties is still
			/// false.
			/// </summary>
			bool CanModifyProperties(Interaction interaction, Contact agent, bool isAgent, Sample.StringSet accessibleSegmentIDs, ref bool canModifyProperties, Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref namCanModifyProperties);
				try
				{
					if (!accessRights.Has(tenant.accessRights.rightTabCustomerInfoModifyHistory.right) && interaction.Customer != agent)
					{
						canModifyProperties = false;
						return true;
					}
					
					List<Properties.PropertyGroup> groups = new List<Properties.PropertyGroup>();
					if (!Properties.GetMessageProperties(interaction, accessibleSegmentIDs, isAgent, true, false, groups, ierror, c))
						return false;

					canModifyProperties = (groups.Count > 0);
					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}
		}

		static string nameInteractionHistoryGetDetails = "WS InteractionHistory.Interactions History Get Details";
		public SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryGetDetailsResult InteractionHistoryGetDetails(string interactionID)
		{
			Shared.Context c = new Shared.Context(null, ref nameInteractionHistoryGetDetails);
			var helper = new WebServiceHelper<InteractionHistoryGetDetailsResult, InteractionHistory, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.InteractionHistoryGetDetailsWork,
									SessionManager.VerifySession,
									logFileName,
									c,
									interactionID);
			return helper.result.result;
		}

		/// <summary>
		/// Returns the property groups of one interaction, using AccessControlHelper's shared tests
		/// rather than the inline checks used by the details method.
		/// </summary>
		private class InteractionHistoryGetPropertiesResult : ServiceResultImpl<Services.InteractionHistory.InteractionHistoryGetPropertiesResult>
		{
			static string nameCheckAccess = "WS InteractionHistory.Check Access";
			/// <summary>
			/// Runs one group of two tests: the customer-info tab together with the modify-history
			/// right, and agent access to interactionID. The service object is passed twice to the
			/// interaction test. The work method then reads that object's interaction and
			/// accessibleSegmentIDs fields, so this check has to run first.
			/// </summary>
			public bool CheckAccess(InteractionHistory interactionHistory, string interactionID, Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameCheckAccess);
				try
				{
					AccessControlHelper.AccessRights aRight = new AccessControlHelper.AccessRights(tenant.accessRights.rightTabTopCustomerInfo, tenant.accessRights.rightTabCustomerInfoModifyHistory);
					AccessControlHelper.AgentInteractionAccess aInteraction = new AccessControlHelper.AgentInteractionAccess(interactionID, interactionHistory, interactionHistory, true);
					if (!AccessControlHelper.CheckAccess(this, new AccessControlHelper.Test[][] {new AccessControlHelper.Test[] {aRight, aInteraction}}, ierror, c))
						return false;
					
					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}

			static string nameInteractionHistoryGetPropertiesWork = "WS InteractionHistory.Interactions History Get Properties.Work";
			public bool InteractionHistoryGetPropertiesWork(string interactionID, Helper<InteractionHistoryGetPropertiesResult, InteractionHistory> webService, Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameInteractionHistoryGetPropertiesWork);
				try
				{
					// The trimmed ID is what the access test resolves. The properties are then
					// read from the interaction left on the service object, with no second lookup.
					interactionID = Sample.Pointer.KeepNotNull(interactionID).Trim();
					if (!CheckAccess(webService.serviceImpl, interactionID, ierror, c))
						return false;
					if (ierror.HaveUserError())
						return true;
					Sample.StringSet accessibleSegmentIDs = webService.serviceImpl.accessibleSegmentIDs;
					if (!Properties.GetMessageProperties(webService.serviceImpl.interaction, accessibleSegmentIDs, true, true, false, result.propertyGroups, ierror, c))
						return false;
					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}
		}

		static string nameInteractionHistoryGetProperties = "WS InteractionHistory.Interactions History Get Properties";
		public SolriVan.iService.WebService.Services.InteractionHistory.InteractionHistoryGetPropertiesResult InteractionHistoryGetProperties(string interactionID)
		{
			Shared.Context c = new Shared.Context(null, ref nameInteractionHistoryGetProperties);

			var helper = new WebServiceHelper<InteractionHistoryGetPropertiesResult, InteractionHistory, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.InteractionHistoryGetPropertiesWork,
									SessionManager.VerifySession,
									logFileName,
									c,
									interactionID);
			return helper.result.result;
		}

		/// <summary>
		/// Returns one attachment's bytes, MIME type and file name, or the original email when the
		/// special email file ID is requested.
		/// </summary>
		private class InteractionGetAttachmentResult : ServiceResultImpl<Services.InteractionHistory.InteractionGetAttachmentResult>
		{
			static string nameInteractionGetAttachmentWork = "WS InteractionHistory.Interaction Get Attachment.Work";
			public bool InteractionGetAttachmentWork(string interactionID, string fileID,
														Helper<InteractionGetAttachmentResult, InteractionHistory> webService,
														Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameInteractionGetAttachmentWork);
				try
				{
					interactionID = Sample.Pointer.KeepNotNull(interactionID).Trim();
					fileID = Sample.Pointer.KeepNotNull(fileID).Trim();
					
					Sample.StringSet accessibleSegmentIDs = null;
					Interaction interaction = null;
					// CheckReadAccess lets any of the find-answers, customer-info or own-account
					// paths allow the download, and it also supplies the interaction used below.
					if (!InteractionHistory.CheckReadAccess(this, interactionID, ref accessibleSegmentIDs, ref interaction, ierror, c))
						return false;

					if (ierror.HaveUserError())
						return true;

					// The special ID is answered from the interaction's email rather than from
					// attachmentsByID. The raw message text is encoded as UTF-8 and given a fixed
					// name and MIME type. An interaction without an email makes it an invalid
					// attachment ID.
					if (Compare.Comp(fileID, AttachmentList.specialFileEmail))
					{
						if (interaction.email == null)
							return ierror.UserError(c, "Invalid attachment ID specified.");

						string eml = null;
						if (!interaction.email.GetRawMessage(ref eml, ierror, c))
							return false;
						result.contents = Encoding.UTF8.GetBytes(eml);
						result.mimeType = "text/message";
						result.name = "Original Message.eml";

						return true;
					}
					
					InteractionAttachment attachment = interaction.attachmentsByID.Get(fileID);
					if (attachment == null)
						return ierror.UserError(c, "Invalid attachment ID specified.");

					// The attachment is refreshed before its data, MIME type and file name are
					// read.
					if (!c.connection.CheckRefresh(ierror, c, attachment))
						return false;
					
					if (!attachment.TryGetData(ref result.contents, ierror, c))
						return false;
					
					result.mimeType = attachment.mimeType;
					result.name = attachment.fileName;

					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}
		}

		static string nameInteractionGetAttachment = "WS InteractionHistory.Interaction Get Attachment";
		public SolriVan.iService.WebService.Services.InteractionHistory.InteractionGetAttachmentResult InteractionGetAttachment(string interactionID, string fileID)
		{
			Shared.Context c = new Shared.Context(null, ref nameInteractionGetAttachment);
			var helper = new WebServiceHelper<InteractionGetAttachmentResult, InteractionHistory, string, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.InteractionGetAttachmentWork,
									SessionManager.VerifySession,
									logFileName,
									c,
									interactionID, fileID);
			return helper.result.result;
		}

		/// <summary>
		/// Returns the status-change records of one interaction.
		/// </summary>
		private class InteractionGetStatusAuditResult : ServiceResultImpl<Services.InteractionHistory.InteractionGetStatusAuditResult>
		{
			static string nameInteractionGetStatusAuditWork = "WS InteractionHistory.Interaction Get Status Audit.Work";
			/// <summary>
			/// Uses the same right and segment checks as the details method. The audit object is
			/// refreshed only after the segment test passes, so a denied caller causes no audit
			/// read. The record list goes through KeepNotNull before being added to result.changes.
			/// </summary>
			public bool InteractionGetStatusAuditWork(string interactionID,
														Helper<InteractionGetStatusAuditResult, InteractionHistory> webService,
														Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameInteractionGetStatusAuditWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, c, tenant.accessRights.rightTabTopCustomerInfo))
						return false;
	
					if (ierror.HaveUserError())
						return true;

					interactionID = Sample.Pointer.KeepNotNull(interactionID).Trim();
					Sample.StringSet accessibleSegmentIDs = new Sample.StringSet();
					if (!callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, c))
						return false;
	
					Interaction interactionTemp = null;
					if (!tenant.interactions.LookForInteraction(interactionID, ref interactionTemp, ierror, c))
						return false;
	
					if (interactionTemp == null)
						return ierror.UserError(c, "Invalid interaction ID specified.");
	
					if (!c.connection.CheckRefresh(ierror, c, interactionTemp))
						return false;
					
					if (!c.connection.CheckRefresh(ierror, c, tenant.statuses, tenant.interactionTypes))
						return false;
	
					if (!accessibleSegmentIDs.Has(interactionTemp.segmentID))
						return ierror.UserError(c, "Access denied.");
					
					if (!c.connection.CheckRefresh(ierror, c, interactionTemp.statusAudit))
						return false;
					
					result.changes.AddRange(Sample.Pointer.KeepNotNull(interactionTemp.statusAudit.records));

					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}
		}

		static string nameInteractionGetStatusAudit = "WS InteractionHistory.Interaction Get Status Audit";
		public SolriVan.iService.WebService.Services.InteractionHistory.InteractionGetStatusAuditResult InteractionGetStatusAudit(string interactionID)
		{
			Shared.Context c = new Shared.Context(null, ref nameInteractionGetStatusAudit);
			var helper = new WebServiceHelper<InteractionGetStatusAuditResult, InteractionHistory, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.InteractionGetStatusAuditWork,
									SessionManager.VerifySession,
									logFileName,
									c,
									interactionID);
			return helper.result.result;
		}

		/// <summary>
		/// Validates property values and then writes them to one interaction. result.success is set
		/// only after both stages finish without a user error.
		/// </summary>
		public class InteractionHistorySetPropertiesResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			static string nameInteractionHistorySetPropertiesWork = "WS InteractionHistory.Interactions History Set Properties.Work";
			/// <summary>
			/// properties and its list go through KeepNotNull before any check, and access uses the
			/// same two tests as the properties read. The interaction is then looked up again by
			/// ID. CheckMessageProperties validates the values against its topic, customer, kind
			/// and the agent's segments, and SetMessageProperties writes them. A user error at
			/// either stage returns true with success not set.
			/// </summary>
			public bool InteractionHistorySetPropertiesWork(string interactionID, InteractionHistorySetProperties properties,
															Helper<InteractionHistorySetPropertiesResult, InteractionHistory> webService,
															Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameInteractionHistorySetPropertiesWork);
				try
				{
					properties = Sample.Pointer.KeepNotNull(properties);
					properties.properties = Sample.Pointer.KeepNotNull(properties.properties);
					
					AccessControlHelper.AccessRights aRight = new AccessControlHelper.AccessRights(tenant.accessRights.rightTabTopCustomerInfo, tenant.accessRights.rightTabCustomerInfoModifyHistory);
					AccessControlHelper.AgentInteractionAccess aInteraction = new AccessControlHelper.AgentInteractionAccess(interactionID, webService.serviceImpl, webService.serviceImpl, true);
					if (!AccessControlHelper.CheckAccess(this, new AccessControlHelper.Test[][] {new AccessControlHelper.Test[] {aRight, aInteraction}}, ierror, c))
						return false;
					
					if (ierror.HaveUserError())
						return true;
					
					Interaction interactionTemp = null;
					if (!tenant.interactions.LookForInteraction(interactionID, ref interactionTemp, ierror, c))
						return false;
					
					if (interactionTemp == null)
						return ierror.UserError(c, "Invalid interaction ID specified: {0}", interactionID);
					
					Sample.StringSet segmentIDs = new Sample.StringSet();
					if (!callingAgent.GetAllSegmentAccess(segmentIDs, ierror, c))
						return false;

					if (!InteractionProperties.CheckMessageProperties(interactionTemp,
																		interactionTemp.topicID,
																		interactionTemp.Customer.contactID,
																		callingAgent,
																		interactionTemp.InteractionKind(),
																		true,
																		properties.properties,
																		segmentIDs,
																		ierror, c))
						return false;

					// Stopping here means SetMessageProperties only runs when validation recorded
					// no user error.
					if (ierror.HaveUserError())
						return true;

					if (!InteractionProperties.SetMessageProperties(interactionTemp, properties.properties, true, callingAgent, ierror, c))
						return false;

					if (ierror.HaveUserError())
						return true;
					
					result.success = true;

					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}
		}

		static string nameInteractionHistorySetProperties = "WS InteractionHistory.Interactions History Set Properties";
		public SolriVan.iService.WebService.Services.BoolWithErrorsResult InteractionHistorySetProperties(string interactionID, InteractionHistorySetProperties properties)
		{
			Shared.Context c = new Shared.Context(null, ref nameInteractionHistorySetProperties);
			var helper = new WebServiceHelper<InteractionHistorySetPropertiesResult, InteractionHistory, string, InteractionHistorySetProperties>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.InteractionHistorySetPropertiesWork,
									SessionManager.VerifySession,
									logFileName,
									c,
									interactionID, properties);
			return helper.result.result;
		}

		/// <summary>
		/// Creates a resolved historical interaction from imported details, or returns the existing
		/// one when its magic ID has already been imported.
		/// </summary>
		public class InteractionHistoryImportResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			static string nameCheckImportAccess = "CheckImportAccess";
			/// <summary>
			/// Requires the import-history right and a caller with agentInfo. It maps magicID, and
			/// parentMagicID when it is nonzero, to interaction IDs through the FindMagic procedure
			/// and loads those interactions. The topic comes from the parent if there is one,
			/// otherwise from topicID, and it must lie in one of the agent's segments. A magicID
			/// with no match leaves interaction null, and the work method then creates a new one.
			/// </summary>
			bool CheckImportAccess(int magicID, int parentMagicID, string topicID, ref Sample.StringSet accessibleSegmentIDs, ref Interaction interaction, ref Interaction parent, ref Topic topic, Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameCheckImportAccess);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, c, tenant.accessRights.rightTabCustomerInfoImportHistory))
						return false;

					if (ierror.HaveUserError())
						return true;

					if (callingAgent.agentInfo == null)
						return ierror.UserError(c, "Access denied.");

					string interactionID = null;
					if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsFindMagic.SingleOrNoResultString(c.connection, CompareID.StringID(magicID), ref interactionID, ierror, c))
						return false;
					if (interactionID != null && !tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, c))
						return false;

					string parentID = null;
					if (parentMagicID != 0 && !SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsFindMagic.SingleOrNoResultString(c.connection, CompareID.StringID(parentMagicID), ref parentID, ierror, c))
						return false;
					if (parentID != null)
					{
						if (!tenant.interactions.LookForInteraction(parentID, ref parent, ierror, c))
							return false;

						if (!c.connection.CheckRefresh(ierror, c, parent))
							return false;
					}
					// A parentMagicID of 0 means no parent; any other value must resolve, or the
					// import stops with a user error.
					if (parentMagicID != 0 && parent == null)
						return ierror.UserError(c, "Invalid parent magic ID specified.");

					accessibleSegmentIDs = Sample.Pointer.KeepNotNull(accessibleSegmentIDs);
					if (!callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, c))
						return false;

					// A reply takes its parent's topic, so topicID is ignored whenever a parent
					// was found.
					if (parent != null)
						topic = parent.topic;
					else
					{
						if (!tenant.topics.LookForTopic(topicID, ref topic, ierror, c))
							return false;
					}
					if (topic == null || !accessibleSegmentIDs.Has(topic.segmentID))
						return ierror.UserError(c, "Access denied.");

					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}

			static string nameInteractionHistoryImportWork = "WS InteractionHistory.Interactions History Import.Work";
			/// <summary>
			/// Normalizes details, runs CheckImportAccess, then validates the contact and agent
			/// IDs. If the magic ID was already imported, the existing interaction ID becomes the
			/// result and nothing is created. Otherwise a composition is built, completed as sent
			/// or as a question, and resolved.
			/// </summary>
			public bool InteractionHistoryImportWork(InteractionHistoryImportDetails details,
														Helper<InteractionHistoryImportResult, InteractionHistory> webService,
														Shared.IError ierror, Shared.Context caller)
			{
				Shared.Context c = new Shared.Context(caller, ref nameInteractionHistoryImportWork);
				try
				{
					details = Sample.Pointer.KeepNotNull(details);
					details.agentID = Sample.Pointer.TrimOrNull(details.agentID);
					details.contactID = Sample.Pointer.TrimOrNull(details.contactID);
					details.topicID = Sample.Pointer.TrimOrNull(details.topicID);
					details.subject = Sample.Pointer.KeepNotNull(details.subject);
					// Line endings become CRLF. "a\r\nb\nc" first turns into "a\nb\nc" and then
					// into "a\r\nb\r\nc", so existing CRLF pairs are not doubled.
					details.body = Sample.Pointer.KeepNotNull(details.body).Replace("\r\n", "\n").Replace("\n", "\r\n");

					Interaction interaction = null;
					Interaction parent = null;
					Sample.StringSet accessibleSegmentIDs = null;
					Topic topic = null;
					// emailMagicID is passed as the parent's magic ID.
					if (!CheckImportAccess(details.magicID, details.emailMagicID, details.topicID, ref accessibleSegmentIDs, ref interaction, ref parent, ref topic, ierror, c))
						return false;
	
					if (ierror.HaveUserError())
						return true;

					if (!c.connection.CheckRefresh(ierror, c, tenant.descriptionCodes))
						return false;
					// Each interaction created here is resolved with the data-import description
					// code.
					string codeID = tenant.descriptionCodes.codeDataImport.codeID;
	
					Contact customer = null;
					if (!tenant.contacts.LookForContact(details.contactID, ref customer, ierror, c))
						return false;
					if (customer == null)
						return ierror.UserError(c, "Contact ID invalid: {0}", details.contactID);

					if (!c.connection.CheckRefresh(ierror, c, customer))
						return false;

					// At least one login is needed because the composition steps below take the
					// name of one of the contact's logins.
					if (customer.logins.Count < 1)
						return ierror.UserError(c, "Contact has no logins.");
					
					Contact agent = null;
					if (!tenant.contacts.LookForContact(details.agentID, ref agent, ierror, c))
						return false;
					if (agent == null)
						return ierror.UserError(c, "Agent ID invalid: {0}", details.agentID);

					// The contact and agent are validated even when the interaction already
					// exists, so a repeated import with a bad ID still fails.
					if (interaction != null)
					{
						result.result = interaction.interactionID;
					}
					else
					{
						if (!c.connection.CheckRefresh(ierror, c, tenant.statuses, tenant.interactionTypes))
							return false;

						// With no parent the import becomes a ticket; with a parent it becomes an
						// agent response in the parent's topic. Example: emailMagicID 0 gives a
						// ticket, while a nonzero value that resolves gives an agent response.
						InteractionTypes.Type type = parent == null ? tenant.interactionTypes.typeTicket : tenant.interactionTypes.typeAgentResponse;
						if (!InteractionComposition._MakeCompositionFull(
							customer.contactID,
							topic.topicID,
							parent,
							tenant.statuses.statusResolved,
							type,
							null,
							details.subject,
							details.body,
							null,
							null,
							details.timeStamp,
							agent,
							null,

							codeID,
							details.magicID,
							ref interaction,
							ierror, c))
							return false;

						// A reply is completed with MakeSent and a ticket with MakeQuestion, each
						// given the name of one of the customer's logins.
						if (parent != null)
						{
							if (!interaction.composition.MakeSent(null, "", customer.logins.GetAny().name, null, null, null, true, ierror, c))
								return false;
						}
						else
						{
							if (!interaction.composition.MakeQuestion(customer.logins.GetAny().name, ierror, c))
								return false;
						}
						
						// Both kinds end resolved, with the agent's ID and the data-import code;
						// result.result then carries the new interaction ID.
						if (!interaction.SetStatusResolved(interaction.topicID, null, tenant.statuses.statusResolved, interaction.type, CompareID.GetID(agent), codeID, null, ierror, c))
							return false;
						result.result = interaction.interactionID;
					}

					result.success = true;
					
					return true;
				}
				catch (Exception x)
				{
					return ierror.ExceptionError(c, x);
				}
			}
		}

		static string nameInteractionHistoryImport = "WS InteractionHistory.Interactions History Import";
		/// <summary>
		/// Wrapped the same way as the other web methods, with the import details as the only
		/// argument.
		/// </summary>
		public SolriVan.iService.WebService.Services.BoolWithErrorsResult InteractionHistoryImport(InteractionHistoryImportDetails details)
		{
			Shared.Context c = new Shared.Context(null, ref nameInteractionHistoryImport);
			var helper = new WebServiceHelper<InteractionHistoryImportResult, InteractionHistory, InteractionHistoryImportDetails>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.InteractionHistoryImportWork,
									SessionManager.VerifySession,
									logFileName,
									c,
									details);
			return helper.result.result;
		}

		static string nameGetInteractionBody = "Get Interaction Body";
		/// <summary>
		/// Fills the HTML form from the interaction's best HTML body and then the plain form from
		/// its best plain body. A failure on the HTML step returns before body is touched.
		/// </summary>
		public static bool GetInteractionBody(ServiceResult resultImpl, Interaction interaction, ref string body, ref string bodyHtml, Shared.IError ierror, Shared.Context caller)
		{
			Shared.Context c = new Shared.Context(caller, ref nameGetInteractionBody);
			try
			{
				if (!interaction.GetBestHtmlBody(ref bodyHtml, ierror, c))
					return false;
	
				if (!interaction.GetBestPlainBody(ref body, ierror, c))
					return false;
	
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(c, x);
			}
		}

		static string nameGetInteractionNote = "Get Interaction Note";
		/// <summary>
		/// Reads the body named "note" when it exists. Without it, note keeps its incoming value,
		/// which is then passed through String.NotNull.
		/// </summary>
		public static bool GetInteractionNote(ServiceResult resultImpl, Interaction interaction, ref string note, Shared.IError ierror, Shared.Context caller)
		{
			Shared.Context c = new Shared.Context(caller, ref nameGetInteractionNote);
			try
			{
				Interaction.Body noteBody = interaction.GetBody("note");
				if (noteBody != null)
				{
					if (!noteBody.GetText(ref note, ierror, c))
						return false;
				}
				note = String.NotNull(note);
	
				return true;
			}
			catch (Exception x)
			{
				return ierror.ExceptionError(c, x);
			}
		}
	}
}
