using System;

using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Master class for iService access rights.
	/// </summary>
	public class AccessRights : CachedData
	{
		/// <summary>
		/// This is the owning tenant as supplied to the constructor.
		/// </summary>
		public Tenant tenant;
		/// <summary>
		/// All system rights declared on this instance.
		/// </summary>
		public SystemRight[] systemRights;
		/// <summary>
		/// Rights that qualify a user to use the Agent interface.
		/// </summary>
		public SystemRight[] agentRights;
		/// <summary>
		/// Rights that qualify a user to use the Agent interface for chat.
		/// </summary>
		public SystemRight[] agentRightsChat;
		/// <summary>
		/// These names are passed by ref to Context for each method's trace record. They are
		/// static, so every instance and tenant shares them.
		/// </summary>
		private static string nameRefresh;
		/// <summary>
		/// Each of these static names belongs to the method whose Context uses it.
		/// </summary>
		private static string nameLoadRight;
		private static string nameGetRight;
		private static string nameCreate;
		private static string nameHaveAllAccessRights;
		private static string nameVerifyAllAccessRights;
		/// <summary>
		/// Access Rights.
		/// </summary>
		public Right.List rightsByID = new Right.List();
		/// <summary>
		/// Access Rights keyed by right name.
		/// </summary>
		public Sample.StringTable<Right> rightsByName = new Sample.StringTable<Right>();

		/// <summary>
		/// Right used with the Customer Info tab.
		/// </summary>
		public SystemRight rightTabTopCustomerInfo = new SystemRight("Tab.Top.CustomerInfo",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR);
		/// <summary>
		/// Right used with the Message Queue tab.
		/// </summary>
		public SystemRight rightTabTopMessageQueue = new SystemRight("Tab.Top.MessageQueue",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR);
		/// <summary>
		/// Right used with the Find Answers tab.
		/// </summary>
		public SystemRight rightTabTopFindAnswers = new SystemRight("Tab.Top.FindAnswers",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR,
			ContactType.contactTypeCustomer, ContactType.contactTypeAnonymous);
		/// <summary>
		/// Right used with the Ask A Question tab.
		/// </summary>
		public SystemRight rightTabTopAskAQuestion = new SystemRight("Tab.Top.AskAQuestion",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR,
			ContactType.contactTypeCustomer, ContactType.contactTypeAnonymous);
		/// <summary>
		/// Right used with the My Account tab.
		/// </summary>
		public SystemRight rightTabTopMyAccount = new SystemRight("Tab.Top.MyAccount",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR,
			ContactType.contactTypeCustomer);
		/// <summary>
		/// Right used with the Admin Tools tab.
		/// </summary>
		public SystemRight rightTabTopAdminTools = new SystemRight("Tab.Top.AdminTools",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);

		/// <summary>
		/// Right used to verify ability to create a new contact.
		/// </summary>
		public SystemRight rightTabCustomerInfoCreate = new SystemRight("Tab.CustomerInfo.Create",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR);
		/// <summary>
		/// Right used to verify ability to modify a new contact.
		/// </summary>
		public SystemRight rightTabCustomerInfoModify = new SystemRight("Tab.CustomerInfo.Modify",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR);
		/// <summary>
		/// Right used to verify ability to view a contact's modification history.
		/// </summary>
		public SystemRight rightTabCustomerInfoModifyHistory = new SystemRight("Tab.CustomerInfo.ModifyHistory",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR);
		/// <summary>
		/// Right used to verify ability to view a contact's import history.
		/// </summary>
		public SystemRight rightTabCustomerInfoImportHistory = new SystemRight("Tab.CustomerInfo.ImportHistory",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);

		/// <summary>
		/// Right used to allow entry into Supervise mode.
		/// </summary>
		public SystemRight rightTabMessageQueueSupervise = new SystemRight("Tab.MessageQueue.Supervise",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin, ContactType.contactTypeCSRManager);
		/// <summary>
		/// Right used to allow supervision of chat.
		/// </summary>
		public SystemRight rightTabMessageQueueSuperviseChat = new SystemRight("Tab.MessageQueue.SuperviseChat",
			ContactType.contactTypeSuperUser);
		/// <summary>
		/// Right used to allow searching while in Supervise mode.
		/// </summary>
		public SystemRight rightTabMessageQueueSearch = new SystemRight("Tab.MessageQueue.Search",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR);
		/// <summary>
		/// Right used to allow setting and editing of FROM email addresses
		/// in Supervise mode.
		/// </summary>
		public SystemRight rightTabMessageQueueFrom = new SystemRight("Tab.MessageQueue.From",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR);
		/// <summary>
		/// Right used to allow setting and editing of CC email addresses
		/// in Supervise mode.
		/// </summary>
		public SystemRight rightTabMessageQueueCC = new SystemRight("Tab.MessageQueue.CC",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR);
		/// <summary>
		/// Right used to allow setting and editing of BCC email addresses
		/// in Supervise mode.
		/// </summary>
		public SystemRight rightTabMessageQueueBCC = new SystemRight("Tab.MessageQueue.BCC",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR);
		/// <summary>
		/// Right used to allow setting the Delete flag in Supervise mode.
		/// </summary>
		public SystemRight rightTabMessageQueueDelete = new SystemRight("Tab.MessageQueue.Delete",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Right used to allow setting the Suppress Reference Info in
		/// Supervise mode.
		/// </summary>
		public SystemRight rightTabMessageQueueSuppressRef = new SystemRight("Tab.MessageQueue.SuppressRef",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Right used to allow sending of a message in Supervise mode.
		/// </summary>
		public SystemRight rightTabMessageQueueSend = new SystemRight("Tab.MessageQueue.Send",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR);
		/// <summary>
		/// Right used to allow approval of a queued message.
		/// </summary>
		public SystemRight rightTabMessageQueueApprove = new SystemRight("Tab.MessageQueue.Approve",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager);

		/// <summary>
		/// Right used to verify ability to create a new FAQ Item.
		/// </summary>
		public SystemRight rightTabFindAnswersCreate = new SystemRight("Tab.FindAnswers.Create",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Right used to verify ability to modify a new FAQ Item.
		/// </summary>
		public SystemRight rightTabFindAnswersModify = new SystemRight("Tab.FindAnswers.Modify",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Right used to verify ability to subscribe to an FAQ Item.
		/// </summary>
		public SystemRight rightTabFindAnswersSubscribe = new SystemRight("Tab.FindAnswers.Subscribe",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR,
			ContactType.contactTypeCustomer);
		/// <summary>
		/// Right used to verify ability to set FAQ item subscriptions that notify other users.
		/// </summary>
		public SystemRight rightTabFindAnswersSubscribeNotify = new SystemRight("Tab.FindAnswers.Subscribe.Notify",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);

		/// <summary>
		/// Stock responses.
		/// </summary>
		public SystemRight rightTabMyAccountStockResponses = new SystemRight("Tab.MyAccount.Phrases",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR);

		/// <summary>
		/// Admin, Mailing Segments tab.
		/// </summary>
		public SystemRight rightTabAdminSegments = new SystemRight("Tab.Admin.Segments",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Admin, Departments tab.
		/// </summary>
		public SystemRight rightTabAdminDepartments = new SystemRight("Tab.Admin.Departments",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Forms tab.
		/// </summary>
		public SystemRight rightTabAdminForms = new SystemRight("Tab.Admin.Forms",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Agents tab.
		/// </summary>
		public SystemRight rightTabAdminAgents = new SystemRight("Tab.Admin.Agents",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Admin, User Types tab.
		/// </summary>
		public SystemRight rightTabAdminUserTypes = new SystemRight("Tab.Admin.UserTypes",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Skills tab.
		/// </summary>
		public SystemRight rightTabAdminSkills = new SystemRight("Tab.Admin.Skills",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Service Levels tab.
		/// </summary>
		public SystemRight rightTabAdminServiceLevels = new SystemRight("Tab.Admin.ServiceLevels",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Websites tab.
		/// </summary>
		public SystemRight rightTabAdminWebsites = new SystemRight("Tab.Admin.Websites",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Lists tab.
		/// </summary>
		public SystemRight rightTabAdminLists = new SystemRight("Tab.Admin.AdditionalDetails",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Details tab.
		/// </summary>
		public SystemRight rightTabAdminContactProperties = new SystemRight("Tab.Admin.ContactProperties",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Additional Info tab.
		/// </summary>
		public SystemRight rightTabAdminInteractionProperties = new SystemRight("Tab.Admin.InteractionProperties",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Alerts tab.
		/// </summary>
		public SystemRight rightTabAdminAlerts = new SystemRight("Tab.Admin.Alerts",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Summary tab.
		/// </summary>
		public SystemRight rightTabAdminContactSummary = new SystemRight("Tab.Admin.ContactSummary",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, App Data tab.
		/// </summary>
		public SystemRight rightTabAdminAppData = new SystemRight("Tab.Admin.AppData",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Admin, Mailings tab.
		/// </summary>
		public SystemRight rightTabAdminMailings = new SystemRight("Tab.Admin.Mailings",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Admin, Smtp Out tab.
		/// </summary>
		public SystemRight rightTabAdminSmtpOut = new SystemRight("Tab.Admin.SmtpOut",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Right used with the Client Monitors tab.
		/// </summary>
		public SystemRight rightTabAdminMonitor = new SystemRight("Tab.Admin.Monitor",
			ContactType.contactTypeSuperUser);
		/// <summary>
		/// Admin, OpenID tab.
		/// </summary>
		public SystemRight rightTabAdminOpenID = new SystemRight("Tab.Admin.OpenID",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Right used with the Client Monitors tab.
		/// </summary>
		public SystemRight rightTabAdminMonitorAll = new SystemRight("Tab.Admin.Monitor.All");
		/// <summary>
		/// Right used with the Agent Email Form tab.
		/// </summary>
		public SystemRight rightTabAdminAgentEmail = new SystemRight("Tab.Admin.AgentEmailForm",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);

		/// <summary>
		/// Right used with the Create Admin button in the User Types view
		/// </summary>
		public SystemRight rightTabUserTypesCreateAdmin = new SystemRight("Tab.UserTypes.CreateAdmin",
			ContactType.contactTypeSuperUser);

		/// <summary>
		/// Mailing Segments, Details tab.
		/// </summary>
		public SystemRight rightTabSegmentsDetails = new SystemRight("Tab.Segments.Details",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Mailing Segments, Auto Responses tab.
		/// </summary>
		public SystemRight rightTabSegmentsAutoResponses = new SystemRight("Tab.Segments.AutoResponse",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Mailing Segments, Stock Responses tab.
		/// </summary>
		public SystemRight rightTabSegmentsStockResponses = new SystemRight("Tab.Segments.Phrases",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Mailing Segments, Filters tab.
		/// </summary>
		public SystemRight rightTabSegmentsFilters = new SystemRight("Tab.Segments.Filters",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Mailing Segments, Mailboxes tab.
		/// </summary>
		public SystemRight rightTabSegmentsMailboxes = new SystemRight("Tab.Segments.Mailboxes",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);
		/// <summary>
		/// Mailing Segments, Subject Keywords tab.
		/// </summary>
		public SystemRight rightTabSegmentsTopics = new SystemRight("Tab.Segments.Topics",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin);

		/// <summary>
		/// Admin, Mailings, Lists all Mailing Lists view.
		/// </summary>
		public SystemRight rightTabMailingsLists = new SystemRight("Tab.Mailings.Lists",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Admin, Mailings, Criteria tab.
		/// </summary>
		public SystemRight rightTabMailingsCrtieria = new SystemRight("Tab.Mailings.Criteria",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Admin, Mailings, Messages tab.
		/// </summary>
		public SystemRight rightTabMailingsMessages = new SystemRight("Tab.Mailings.Messages",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Admin, Mailings, Mailings tab.
		/// </summary>
		public SystemRight rightTabMailingsMailings = new SystemRight("Tab.Mailings.Mailings",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Admin, Mailings, Mailings, Send button.
		/// </summary>
		public SystemRight rightTabMailingsMailingsSend = new SystemRight("Tab.Mailings.Mailings.Send",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);
		/// <summary>
		/// Admin, Mailings, Campaigns tab.
		/// </summary>
		public SystemRight rightTabMailingsCampaigns = new SystemRight("Tab.Mailings.Campaigns",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager);

		/// <summary>
		/// Right used to send broadcast messages
		/// </summary>
		public SystemRight rightChatBroadcast = new SystemRight("Chat.Broadcast",
			ContactType.contactTypeSuperUser, ContactType.contactTypeAdmin,
			ContactType.contactTypeCSRManager, ContactType.contactTypeQAManager,
			ContactType.contactTypeCSR, ContactType.contactTypeQACSR);

		/// <summary>
		/// Right used to allow a user to elect to provide chat support.
		/// </summary>
		public SystemRight rightChatAnswer = new SystemRight("Chat.Answer",
			ContactType.contactTypeSuperUser);

		/// <summary>
		/// Construct an AccessRights instance.
		/// </summary>
		public AccessRights(Tenant owner)
		{
			// The tenant is stored as given and is not used by the code shown here.
			tenant = owner;
			// Field initializers have already run when this line executes, so every SystemRight
			// field on this instance exists and can be collected. Adding a new built-in right
			// needs only a new field; it joins systemRights and the Refresh checks without further
			// registration.
			systemRights = Reflection.GetMemberObjects<SystemRight>(this).ToArray();
			// Holding any one of these rights is enough to count as an agent, because IsAgent
			// checks for any match rather than all of them.
			agentRights = new SystemRight[]
			{
				rightTabTopAdminTools,
				rightTabTopCustomerInfo,
				rightTabTopMessageQueue,
				rightChatAnswer
			};
			// Chat agent status depends on Chat.Answer alone. A user can be an agent without being
			// a chat agent, but every chat agent is also an agent, since rightChatAnswer is in
			// both arrays.
			agentRightsChat = new SystemRight[]
			{
				rightChatAnswer
			};
		}

		/// <summary>
		/// Determine if a given set of rights entitle a user to use the
		/// Agent interface.
		/// </summary>
		/// <param name="accessRights">Right IDs.</param>
		/// <returns>True if the rights qualify user to use Agent interface.</returns>
		public bool IsAgent(Right.List accessRights) =>
			agentRights.Has(right => accessRights.Has(right.right.rightID));
		/// <summary>
		/// Determine if a given set of rights entitle a user to use the
		/// Agent interface.
		/// </summary>
		/// <param name="rightIDs">Right IDs.</param>
		/// <returns>True if the rights qualify user to use Agent interface.</returns>
		public bool IsAgent(Sample.StringSet rightIDs) =>
			agentRights.Has(right => rightIDs.Has(right.right.rightID));
		/// <summary>
		/// Determine if a given set of rights entitle a user to use the
		/// Agent interface for chat.
		/// </summary>
		/// <param name="rightIDs">Right IDs.</param>
		/// <returns>True if the rights qualify user to use Agent interface.</returns>
		public bool IsChatAgent(Sample.StringSet rightIDs) =>
			agentRightsChat.Has(right => rightIDs.Has(right.right.rightID));

		/// <summary>
		/// Refresh with strict check enabled.
		/// </summary>
		public override bool Refresh(Connection connection, IError ierror, Context caller) => Refresh(connection, true, ierror, caller);
		/// <summary>
		/// Refresh.
		/// </summary>
		public override bool Refresh(Connection connection, bool strictChecking, IError ierror, Context caller)
		{
			/// Write log records tracing entry and exit of the method.
			Context context = new Context(caller, ref nameRefresh);
			// A null invocation ends the refresh early with success. In that case the tables and
			// SystemRight.right links keep whatever they held before.
			try
			{
				//Load all rights

				using (Invocation invocation = iServiceAccessRightsList.Invoke(connection, ierror, context))
				{
					/// If no rows found, we are done.
					if (invocation == null)
						return true;

					/// Save a reference to the existing rights table.
					Right.List existingRights = rightsByID;
					/// Clear out the previous right objects.
					rightsByID = new Right.List();
					// The name table is cleared in place, while the ID table is replaced with a
					// new object. Code holding the old rightsByID keeps seeing the previous set of
					// rights; code holding rightsByName sees the rebuilt one.
					rightsByName.Clear();
					/// Retrieve the rows from the database.
					while (invocation.Read())
					{
						// Column 0 is read as the right ID and column 1 as its name; the order of
						// these columns is fixed by the procedure.
						string rightID = invocation.GetString(0);
						string rightName = invocation.GetString(1);
						/// See if this right has already been loaded.
						Right right = existingRights.Get(rightID);
						// Existing Right objects are reused, and only their names are refreshed,
						// so references stored elsewhere keep pointing at live objects. Rights
						// missing from the new result drop out of both tables but are not altered.
						if (right == null)
						{
							/// Create a new right object.
							right = new Right();
							right.rightID = rightID;
						}
						/// Load up the name.
						right.name = rightName;
						/// Add the right to both tables.
						rightsByID.Add(right);
						// If two rows share a name, the later row wins in rightsByName, while both
						// rows stay in rightsByID.
						rightsByName[rightName] = right;
					}
				}

				/// Assign the access right objects on the system rights.
				foreach (SystemRight systemRight in systemRights)
					systemRight.right = rightsByName[systemRight.name];
				/// If requested, check that all the rights are valid.
				if (strictChecking)
				{
					// This check relies on the name lookup above yielding null for a name the
					// database did not return. Without strict checking, such a SystemRight keeps a
					// null right, which IsAgent and the access checks later dereference.
					foreach (SystemRight systemRight in systemRights)
					{
						// The first missing built-in right stops the refresh and is reported by
						// name. Tables already rebuilt above stay in place.
						if (systemRight.right == null)
							return ierror.InternalError(context,
								"Failed to get hard-coded access right: {0}", systemRight.name);
					}
				}

				// This returns success even when strictChecking is false and some built-in rights
				// are still unresolved.
				return true;
			}
			catch (Exception exception)
			{ return ierror.ExceptionError(context, exception); }
		}
		/// <summary>
		/// Load a right by ID.
		/// </summary>
		public bool LoadRight(string rightID, ref Right right,
			IError ierror, Context caller)
		{
			/// Write log records tracing entry and exit of the method.
			Context context = new Context(caller, ref nameLoadRight);
			try
			{
				// GetRight succeeds with a null right when the ID is unknown. This method turns
				// that case into an error, so a caller receives either a right or false.
				if (!GetRight(rightID, ref right, ierror, context))
					return false;

				// An unknown ID and a lookup failure both return false here. The error recorded
				// through ierror is what tells them apart.
				if (right == null)
					return ierror.InternalError(context, "Access right ID invalid: {0}", rightID);

				// Reaching this point means right holds a loaded right whose ID matches rightID.
				return true;
			}
			catch (Exception exception)
			{ return ierror.ExceptionError(context, exception); }
		}
		/// <summary>
		/// Get a right by ID.
		/// </summary>
		public bool GetRight(string rightID, ref Right right,
			IError ierror, Context caller)
		{
			/// Write log records tracing entry and exit of the method.
			Context context = new Context(caller, ref nameGetRight);
			try
			{
				// The tables are brought up to date before the lookup, so an ID added to the
				// database by another process can be found. A failed refresh check stops the
				// lookup with false.
				if (!context.connection.CheckRefresh(ierror, context, this))
					return false;

				// Right is null when the ID is not present. The method still returns true in that
				// case, so callers must test right themselves.
				right = rightsByID.Get(rightID);

				// Success here means only that the lookup ran; it does not mean a right was found.
				return true;
			}
			catch (Exception exception)
			{ return ierror.ExceptionError(context, exception); }
		}
		/// <summary>
		/// Create a new right.
		/// </summary>
		public bool Create(string rightName, ref Right right,
			IError ierror, Context caller)
		{
			/// Write log records tracing entry and exit of the method.
			Context context = new Context(caller, ref nameCreate);
			try
			{
				// The duplicate check covers only the names cached in this instance. A name
				// present in the database but not yet loaded is not caught here.
				if (rightsByName[rightName] != null)
					return ierror.InternalError(context, $"Can't create a right with the same name as an existing right.");

				// right is replaced before the insert. If the procedure fails, the caller still
				// receives this fresh object, with no ID and no name.
				right = new Right();

				// The database assigns the new right's ID, which is written straight into
				// right.rightID.
				if (!iServiceAccessRightsAdd.SingleResultString(context.connection, rightName, ref right.rightID, ierror, context))
					return false;

				// Both tables are updated only after the insert succeeds, so a failed insert
				// leaves the caches without the new right.
				right.name = rightName;
				// The ID comes from the database, so the new entry is keyed in rightsByID by that
				// returned value.
				rightsByID.Add(right);
				rightsByName[rightName] = right;

				return true;
			}
			catch (Exception exception)
			{ return ierror.ExceptionError(context, exception); }
		}
		/// <summary>
		/// Determine if all the given rights are contained within a right list.
		/// </summary>
		public static bool HaveAllAccessRights(ref bool haveRights,
			Right.List accessRights,
			IError ierror, Context caller, params SystemRight[] necessaryRights)
		{
			/// Write log records tracing entry and exit of the method.
			Context context = new Context(caller, ref nameHaveAllAccessRights);
			try
			{
				// haveRights is only ever set to true here, never to false. Callers must
				// initialise it to false, because a missing right leaves it unchanged. The return
				// value reports errors, not whether the rights are held.
				foreach (SystemRight necessaryRight in necessaryRights)
				{
					// One missing right ends the scan. Example: if the list holds A and B and A, B
					// and C are required, the method returns true with haveRights untouched.
					if (!accessRights.Has(necessaryRight.right))
						return true;
				}

				// Reached only when every required right is present. With no necessaryRights
				// passed, haveRights becomes true.
				haveRights = true;

				return true;
			}
			catch (Exception exception)
			{ return ierror.ExceptionError(context, exception); }
		}
		/// <summary>
		/// Make sure a right list contains all the given rights.
		/// </summary>
		public static bool VerifyAllAccessRights(Right.List accessRights,
			IError ierror, Context caller, params SystemRight[] necessaryRights)
		{
			/// Write log records tracing entry and exit of the method.
			Context context = new Context(caller, ref nameVerifyAllAccessRights);
			try
			{
				// The scan stops at the first missing right, so the error names only that one,
				// even when several are absent. With no necessaryRights passed, the result is
				// true.
				foreach (SystemRight necessaryRight in necessaryRights)
				{
					// necessaryRight.right must have been linked by Refresh. Rights are matched by
					// object through the list, not by name.
					if (!accessRights.Has(necessaryRight.right))
						return ierror.UserError(context, "Access denied ({0})", necessaryRight.name);
				}
				// True here means every listed right was found in accessRights.
				return true;
			}
			catch (Exception exception)
			{ return ierror.ExceptionError(context, exception); }
		}

		/// <summary>
		/// Access Right from the database.
		/// </summary>
		public class Right
		{
			/// <summary>
			/// Right ID.
			/// </summary>
			public string rightID;
			/// <summary>
			/// Right name.
			/// </summary>
			public string name;

			/// <summary>
			/// List of access rights.
			/// </summary>
			public class List : ByIDList<Right>
			{
				/// <summary>
				/// Determine the ID for a given Right instance.
				/// </summary>
				public override string GetID(Right obj) => obj.rightID;
			}
		}

		/// <summary>
		/// Systems rights.
		/// </summary>
		public class SystemRight
		{
			/// <summary>
			/// Right name.
			/// </summary>
			public string name;
			/// <summary>
			/// Access right object.
			/// </summary>
			public Right right;
			/// <summary>
			/// User type IDs that are allowed this right.
			/// </summary>
			public string[] userTypeNames;

			/// <summary>
			/// Construct a system right.
			/// </summary>
			public SystemRight(string name, params string[] userTypeNames)
			{
				// The name must match a right name returned from the database, because Refresh
				// links SystemRight objects to database rights by name.
				this.name = name;
				// With params, calling the constructor without roles gives an empty array, not
				// null, so a right with no listed roles still has a valid userTypeNames.
				this.userTypeNames = userTypeNames;
			}
		}
	}
}
