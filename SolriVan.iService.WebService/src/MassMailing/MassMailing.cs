/*
 * Serves read access to mass-mailing lists, messages, mailings and campaigns, and handles mailing
 * link clicks, as web-service operations. Each public operation builds a root Context and creates
 * a WebServiceHelper. It hands a nested *Result class's Work method to WebServiceFunction together
 * with SessionManager.VerifySession, then returns that result's payload. The read Work methods
 * first call a CheckAccess overload on the owning MassMailing instance, reached as
 * webService.serviceImpl; afterwards they read accessibleSegmentIDs or the loaded list, message,
 * mailing or campaign from its fields. Methods return false for failures routed through IError,
 * and true after a user error.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.Log;
using SolriVan.iService.MailProcessor;
using Sample;
using SearchParam = SolriVan.Shared.iService.Objects.ContactSearch.SearchParam;
using Search = SolriVan.Shared.iService.Objects.Search;

namespace SolriVan.iService.WebService.Services.MassMailing
{
	using Search = SolriVan.Shared.iService.Objects.Search;
	/// <include file='MassMailing.xml' path='doc/MassMailing/*'/>
	public class MassMailing : 
		IMassMailing,
		AccessControlHelper.IAccessibleSegmentIDs,
		AccessControlHelper.IMassMailingList,
		AccessControlHelper.IMassMailingMessage,
		AccessControlHelper.IMassMailingMailing,
		AccessControlHelper.IMassMailingCampaign,
		AccessControlHelper.IMailbox
	{
		/// <summary>domain URL</summary>
		private string									domainURL;
		/// <summary>session-id</summary>
		private ISessionOwner							sessionID;
		/// <summary>client caller address</summary>
		private string									ipAddress;
		/// <summary>name of logging file</summary>
		private string									logFileName;
		/// <summary>
		/// Segment IDs the caller may see. The GetAll Work methods read this right after the
		/// parameterless CheckAccess* call, which receives this instance; within this class only
		/// the AccessibleSegmentIDs setter assigns it.
		/// </summary>
		private StringSet								accessibleSegmentIDs;
		/// <summary>
		/// Backing field for the IMailbox property; no method in this class reads it directly.
		/// </summary>
		private SolriVan.Shared.iService.Objects.Mailbox				mailbox;
		/// <summary>
		/// Read by MassMailingListGetByIDWork right after CheckAccessList(resultImpl, listID, ...)
		/// returns; within this class only the MassMailingList setter assigns it.
		/// </summary>
		private SolriVan.Shared.iService.Objects.MassMailingList		mailingList;
		/// <summary>
		/// Read by MassMailingMessageGetByIDWork right after CheckAccessMessage(resultImpl,
		/// messageID, ...) returns; within this class only the MassMailingMessage setter assigns
		/// it.
		/// </summary>
		private SolriVan.Shared.iService.Objects.MassMailingMessage		mailingMessage;
		/// <summary>
		/// Read by MassMailingMailingGetByIDWork right after CheckAccessMailing(resultImpl,
		/// mailingID, ...) returns; within this class only the MassMailingMailing setter assigns
		/// it.
		/// </summary>
		private SolriVan.Shared.iService.Objects.MassMailingMailing		mailingMailing;
		/// <summary>
		/// Read by MassMailingCampaignGetByIDWork right after CheckAccessCampaign(resultImpl,
		/// campaignID, ...) returns; within this class only the MassMailingCampaign setter assigns
		/// it.
		/// </summary>
		private SolriVan.Shared.iService.Objects.MassMailingCampaign	mailingCampaign;

		#region AccessControlHelper.IAccessibleSegmentIDs
		/// <summary>
		/// Interface property through which AccessControlHelper tests built with this instance can
		/// read or replace the segment set. It wraps accessibleSegmentIDs with no checks, so null
		/// passes straight through.
		/// </summary>
		public StringSet												AccessibleSegmentIDs
																									{get {return accessibleSegmentIDs;} set {accessibleSegmentIDs = value;}}
		#endregion AccessControlHelper.IAccessibleSegmentIDs
		
		#region AccessControlHelper.IMailbox
		/// <summary>
		/// Plain pass-through to the mailbox field, exposed for the AccessControlHelper.IMailbox
		/// contract.
		/// </summary>
		public SolriVan.Shared.iService.Objects.Mailbox					Mailbox
																									{get {return mailbox;} set {mailbox = value;}}
		#endregion AccessControlHelper.IMailbox
		
		#region AccessControlHelper.IMassMailingList
		/// <summary>
		/// Plain pass-through to mailingList, so an access test holding this instance as
		/// IMassMailingList can store the list it resolved.
		/// </summary>
		public SolriVan.Shared.iService.Objects.MassMailingList			MassMailingList
																									{get {return mailingList;} set {mailingList = value;}}
		#endregion AccessControlHelper.IMassMailingList
		
		#region AccessControlHelper.IMassMailingMessage
		/// <summary>
		/// Plain pass-through to mailingMessage for the IMassMailingMessage contract.
		/// </summary>
		public SolriVan.Shared.iService.Objects.MassMailingMessage		MassMailingMessage
																									{get {return mailingMessage;} set {mailingMessage = value;}}
		#endregion AccessControlHelper.IMassMailingMessage
		
		#region AccessControlHelper.IMassMailingMailing
		/// <summary>
		/// Plain pass-through to mailingMailing for the IMassMailingMailing contract.
		/// </summary>
		public SolriVan.Shared.iService.Objects.MassMailingMailing		MassMailingMailing
																									{get {return mailingMailing;} set {mailingMailing = value;}}
		#endregion AccessControlHelper.IMassMailingMailing
		
		#region AccessControlHelper.IMassMailingCampaign
		/// <summary>
		/// Plain pass-through to mailingCampaign for the IMassMailingCampaign contract.
		/// </summary>
		public SolriVan.Shared.iService.Objects.MassMailingCampaign		MassMailingCampaign
																									{get {return mailingCampaign;} set {mailingCampaign = value;}}
		#endregion AccessControlHelper.IMassMailingCampaign
		
		#region constructor
		/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailing/*'/>
		public MassMailing(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
																	{// remember
																	// The four values are only stored here. Every
																	// operation forwards sessionID, domainURL and
																	// ipAddress to a new WebServiceHelper and passes
																	// logFileName to WebServiceFunction, so all calls on
																	// one instance share the same session and caller
																	// data.
																	this.domainURL = domainURL;
																	this.sessionID = sessionID;
																	this.ipAddress = ipAddress;
																	this.logFileName = logFileName;}
		#endregion constructor

		//===== local methods (internal) =========================================

		#region CheckAccess
		private static string nameCheckAccess = typeof(MassMailing).Name + '.' + "CheckAccess()";
		/// <summary>
		/// Tab-level check for lists, with no object ID. It pairs an AccessRights test with a
		/// CallerIsAgent test on this instance and passes both as one inner array inside a single
		/// outer array. The rights test names top-admin-tools, admin-mailings and mailing-lists.
		/// Any exception becomes an IError exception result instead of propagating.
		/// </summary>
		public bool CheckAccessList(ServiceResult resultImpl, IError ierror, Context caller)
																	{Context							context					= new Context(caller, ref nameCheckAccess);
																	try
																		{AccessControlHelper.CallerIsAgent agentAccess = new AccessControlHelper.CallerIsAgent(this, false);
																		// The four tab checks differ only in this third
																		// right, which names the tab: lists, messages,
																		// mailings or campaigns.
																		AccessControlHelper.AccessRights rightsAccess = new AccessControlHelper.AccessRights(resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminMailings, resultImpl.tenant.accessRights.rightTabMailingsLists);
																		return AccessControlHelper.CheckAccess(resultImpl, new AccessControlHelper.Test[][] { new AccessControlHelper.Test[] { rightsAccess, agentAccess } }, ierror, context);
																		}
																	catch (Exception e)
																		{return ierror.ExceptionError(context, e);}
																	}
		/// <summary>
		/// Same text as the name used by the per-ID message overload, so both CheckAccessMessage
		/// overloads report under one name in Context.
		/// </summary>
		private static string nameCheckAccessMessage = typeof(MassMailing).Name + '.' + "CheckAccessMessage()";
		/// <summary>
		/// Same shape as the parameterless CheckAccessList, but the third right is the messages
		/// tab. MassMailingMessageGetAllWork relies on it before reading accessibleSegmentIDs.
		/// </summary>
		public bool CheckAccessMessage(ServiceResult resultImpl, IError ierror, Context caller)
																	{Context							context					= new Context(caller, ref nameCheckAccessMessage);
																	try
																		{AccessControlHelper.CallerIsAgent agentAccess = new AccessControlHelper.CallerIsAgent(this, false);
																		AccessControlHelper.AccessRights rightsAccess = new AccessControlHelper.AccessRights(resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminMailings, resultImpl.tenant.accessRights.rightTabMailingsMessages);
																		return AccessControlHelper.CheckAccess(resultImpl, new AccessControlHelper.Test[][] { new AccessControlHelper.Test[] { rightsAccess, agentAccess } }, ierror, context);
																		}
																	catch (Exception e)
																		{return ierror.ExceptionError(context, e);}
																	}
		private static string nameCheckAccessMailing = typeof(MassMailing).Name + '.' + "CheckAccessMailing()";
		/// <summary>
		/// Same shape as the other parameterless checks, with the mailings tab as the third right.
		/// No Work method in this class calls this overload.
		/// </summary>
		public bool CheckAccessMailing(ServiceResult resultImpl, IError ierror, Context caller)
																	{Context							context					= new Context(caller, ref nameCheckAccessMailing);
																	try
																		{AccessControlHelper.CallerIsAgent agentAccess = new AccessControlHelper.CallerIsAgent(this, false);
																		AccessControlHelper.AccessRights rightsAccess = new AccessControlHelper.AccessRights(resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminMailings, resultImpl.tenant.accessRights.rightTabMailingsMailings);
																		return AccessControlHelper.CheckAccess(resultImpl, new AccessControlHelper.Test[][] { new AccessControlHelper.Test[] { rightsAccess, agentAccess } }, ierror, context);
																		}
																	catch (Exception e)
																		{return ierror.ExceptionError(context, e);}
																	}
		private static string nameCheckAccessCampaign = typeof(MassMailing).Name + '.' + "CheckAccessCampaign()";
		/// <summary>
		/// Same shape as the other parameterless checks, with the campaigns tab as the third right.
		/// MassMailingCampaignGetAllWork calls it before filtering campaigns by segment.
		/// </summary>
		public bool CheckAccessCampaign(ServiceResult resultImpl, IError ierror, Context caller)
																	{Context							context					= new Context(caller, ref nameCheckAccessCampaign);
																	try
																		{AccessControlHelper.CallerIsAgent agentAccess = new AccessControlHelper.CallerIsAgent(this, false);
																		AccessControlHelper.AccessRights rightsAccess = new AccessControlHelper.AccessRights(resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminMailings, resultImpl.tenant.accessRights.rightTabMailingsCampaigns);
																		return AccessControlHelper.CheckAccess(resultImpl, new AccessControlHelper.Test[][] { new AccessControlHelper.Test[] { rightsAccess, agentAccess } }, ierror, context);
																		}
																	catch (Exception e)
																		{return ierror.ExceptionError(context, e);}
																	}

		private static string nameCheckAccessList = typeof(MassMailing).Name + '.' + "CheckAccessList()";
		/// <summary>
		/// Per-object check for a list. Instead of CallerIsAgent, it pairs the rights test with an
		/// AgentMassMailingListAccess test that receives listID and this instance in two argument
		/// positions. MassMailingListGetByIDWork reads mailingList as soon as this returns, so that
		/// field must be filled by this step.
		/// </summary>
		public bool CheckAccessList(ServiceResult resultImpl, string listID, IError ierror, Context caller)
																	{Context							context					= new Context(caller, ref nameCheckAccessList);
																	try
																		{AccessControlHelper.AgentMassMailingListAccess objectAccess = new AccessControlHelper.AgentMassMailingListAccess(listID, this, this);
																		AccessControlHelper.AccessRights rightsAccess = new AccessControlHelper.AccessRights(resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminMailings, resultImpl.tenant.accessRights.rightTabMailingsLists);
																		return AccessControlHelper.CheckAccess(resultImpl, new AccessControlHelper.Test[][] { new AccessControlHelper.Test[] { rightsAccess, objectAccess } }, ierror, context);
																		}
																	catch (Exception e)
																		{return ierror.ExceptionError(context, e);}
																	}
		private static string nameCheckAccessMessage2 = typeof(MassMailing).Name + '.' + "CheckAccessMessage()";
		/// <summary>
		/// Per-object check for a message: AgentMassMailingMessageAccess gets messageID and this
		/// instance twice. MassMailingMessageGetByIDWork then reads mailingMessage.
		/// </summary>
		public bool CheckAccessMessage(ServiceResult resultImpl, string messageID, IError ierror, Context caller)
																	{Context							context					= new Context(caller, ref nameCheckAccessMessage2);
																	try
																		{AccessControlHelper.AgentMassMailingMessageAccess objectAccess = new AccessControlHelper.AgentMassMailingMessageAccess(messageID, this, this);
																		AccessControlHelper.AccessRights rightsAccess = new AccessControlHelper.AccessRights(resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminMailings, resultImpl.tenant.accessRights.rightTabMailingsMessages);
																		return AccessControlHelper.CheckAccess(resultImpl, new AccessControlHelper.Test[][] { new AccessControlHelper.Test[] { rightsAccess, objectAccess } }, ierror, context);
																		}
																	catch (Exception e)
																		{return ierror.ExceptionError(context, e);}
																	}
		private static string nameCheckAccessMailing2 = typeof(MassMailing).Name + '.' + "CheckAccessMailing()";
		/// <summary>
		/// Per-object check for a mailing: AgentMassMailingMailingAccess gets mailingID and this
		/// instance twice. MassMailingMailingGetByIDWork then reads mailingMailing.
		/// </summary>
		public bool CheckAccessMailing(ServiceResult resultImpl, string mailingID, IError ierror, Context caller)
																	{Context							context					= new Context(caller, ref nameCheckAccessMailing2);
																	try
																		{AccessControlHelper.AgentMassMailingMailingAccess objectAccess = new AccessControlHelper.AgentMassMailingMailingAccess(mailingID, this, this);
																		AccessControlHelper.AccessRights rightsAccess = new AccessControlHelper.AccessRights(resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminMailings, resultImpl.tenant.accessRights.rightTabMailingsMailings);
																		return AccessControlHelper.CheckAccess(resultImpl, new AccessControlHelper.Test[][] { new AccessControlHelper.Test[] { rightsAccess, objectAccess } }, ierror, context);
																		}
																	catch (Exception e)
																		{return ierror.ExceptionError(context, e);}
																	}
		private static string nameCheckAccessCampaign2 = typeof(MassMailing).Name + '.' + "CheckAccessCampaign()";
		/// <summary>
		/// Per-object check for a campaign: AgentMassMailingCampaignAccess gets campaignID and this
		/// instance twice. MassMailingCampaignGetByIDWork then reads mailingCampaign.
		/// </summary>
		public bool CheckAccessCampaign(ServiceResult resultImpl, string campaignID, IError ierror, Context caller)
																	{Context							context					= new Context(caller, ref nameCheckAccessCampaign2);
																	try
																		{AccessControlHelper.AgentMassMailingCampaignAccess objectAccess = new AccessControlHelper.AgentMassMailingCampaignAccess(campaignID, this, this);
																		AccessControlHelper.AccessRights rightsAccess = new AccessControlHelper.AccessRights(resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminMailings, resultImpl.tenant.accessRights.rightTabMailingsCampaigns);
																		return AccessControlHelper.CheckAccess(resultImpl, new AccessControlHelper.Test[][] { new AccessControlHelper.Test[] { rightsAccess, objectAccess } }, ierror, context);
																		}
																	catch (Exception e)
																		{return ierror.ExceptionError(context, e);}
																	}
		#endregion CheckAccess

		#region MassMailingListGetAll
		private static string nameMassMailingListGetAll = typeof(MassMailing).Name + '.' + "MassMailingListGetAll()";
		/// <summary>
		/// Public entry point returning every list the caller may see. It starts a Context with no
		/// parent and lets the helper run MassMailingListGetAllWork with
		/// SessionManager.VerifySession and the stored log file name.
		/// </summary>
		public Services.MassMailing.MassMailingListGetAllResult MassMailingListGetAll()
																	{Context							context					= new Context((Context)null, ref nameMassMailingListGetAll);
																	// The helper's generic arguments are the result
																	// class, this service type, then one type per
																	// forwarded argument. This operation forwards none,
																	// while the GetByID helpers add string.
																	WebServiceHelper<MassMailingListGetAllResult, MassMailing> webService = new WebServiceHelper<MassMailingListGetAllResult, MassMailing>(this, sessionID, domainURL, ipAddress);
																	webService.WebServiceFunction(webService.result.MassMailingListGetAllWork, SessionManager.VerifySession, logFileName, context);
																	// Returns the nested payload object (result.result)
																	// that the Work method filled, not the wrapper.
																	return webService.result.result;}

		/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingListGetAll/*'/>
		public class MassMailingListGetAllResult :
			ServiceResultImpl<Services.MassMailing.MassMailingListGetAllResult>
		{
			#region MassMailingListGetAll
			/// <summary>
			/// Context name for MassMailingListGetAllWork. That method checks tab access, refreshes
			/// the tenant's mass-mailing cache, then adds one entry per visible list in name order.
			/// </summary>
			private static string nameMassMailingListGetAllWork = typeof(MassMailingListGetAllResult).Name + '.' + "MassMailingListGetAllWork()";
			/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingListGetAll.MassMailingListGetAllWork/*'/>
			public bool MassMailingListGetAllWork(Helper<MassMailingListGetAllResult, MassMailing> webService, IError ierror, Context caller)
																{Context						context					= new Context(caller, ref nameMassMailingListGetAllWork);
																try
																	{// check access
																	// Only the parameterless check is used here, since
																	// no single list is targeted; accessibleSegmentIDs
																	// is read only after it succeeds.
																	if (!webService.serviceImpl.CheckAccessList(this, ierror, context)) return false;
																	// A user error ends the work with true and an empty
																	// lists collection rather than a failure.
																	if (ierror.HaveUserError()) return true;
																
																	// Captured once so every list in the loop is
																	// filtered against the same segment set.
																	StringSet accessibleSegmentIDs = webService.serviceImpl.accessibleSegmentIDs;
																	// refresh cached data
																	if (!context.connection.CheckRefresh(ierror, context, new CachedData[] {tenant.massMailing})) return false;
																	
																	// Iterates in name order, so the result keeps that
																	// order. Each list is refreshed before its fields
																	// are read, and any failed refresh stops the loop
																	// and returns false.
																	foreach (MassMailingList massMailingList in tenant.massMailing.listsByID.ItemsSortedByName())
																		{if (!context.connection.CheckRefresh(ierror, context, new CachedData[] {massMailingList})) return false;
																		// A list with no segments is visible to everyone;
																		// otherwise it needs at least one segment in common
																		// with the caller. Example: list {A,B} with caller
																		// {B,C} is included; list {A} with caller {B,C} is
																		// skipped.
																		if (massMailingList.segmentIDs.Count <= 0 || accessibleSegmentIDs.HasIntersection(massMailingList.segmentIDs))
																			{MassMailingListList list = new MassMailingListList();
																			list.listID = massMailingList.listID;
																			list.name = massMailingList.name;
																			list.isShownMyAccount = massMailingList.isShownMyAccount;
																			// Segments are returned as display names joined with
																			// ", ", not as IDs; a failed name lookup aborts the
																			// call with false.
																			if (!tenant.segments.NamesSortedJoined(massMailingList.segmentIDs, ", ", ref list.segments, ierror, context)) return false;
																			this.result.lists.Add(list);}
																		}
																	// Reached only when every visible list was added; an
																	// empty result here just means nothing matched.
																	return true;}
																catch (Exception e)
																	{return ierror.ExceptionError(context, e);}
																}
			#endregion MassMailingListGetAll
		}
		#endregion MassMailingListGetAll
		
		#region MassMailingListGetByID
		private static string nameMassMailingListGetByID = typeof(MassMailing).Name + '.' + "MassMailingListGetByID()";
		public MassMailingList.MassMailingListGetByIDResult MassMailingListGetByID(string listID)
																	{Context							context					= new Context((Context)null, ref nameMassMailingListGetByID);
																	WebServiceHelper<MassMailingListGetByIDResult, MassMailing, string> webService = new WebServiceHelper<MassMailingListGetByIDResult, MassMailing, string>(this, sessionID, domainURL, ipAddress);
																	webService.WebServiceFunction(webService.result.MassMailingListGetByIDWork, SessionManager.VerifySession, logFileName, context, listID);
																	return webService.result.result;}

		/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingListGetByID/*'/>
		public class MassMailingListGetByIDResult :
			ServiceResultImpl<MassMailingList.MassMailingListGetByIDResult>
		{
			#region MassMailingListGetByID
			/// <summary>
			/// Context name for MassMailingListGetByIDWork, which copies one list into the result
			/// after the per-ID access check.
			/// </summary>
			private static string nameMassMailingListGetByIDWork = typeof(MassMailingListGetByIDResult).Name + '.' + "MassMailingListGetByIDWork()";
			/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingListGetByID.MassMailingListGetByIDWork/*'/>
			public bool MassMailingListGetByIDWork(string listID, Helper<MassMailingListGetByIDResult, MassMailing> webService, IError ierror, Context caller)
																{Context 					context						= new Context(caller, ref nameMassMailingListGetByIDWork);
																try
																	{// check access
																	// The per-ID overload both checks rights and loads
																	// the list into serviceImpl.mailingList, which the
																	// lines below rely on.
																	if (!webService.serviceImpl.CheckAccessList(this, listID, ierror, context)) return false;
																	// A user error such as denied access returns true
																	// with the result's fields left unset.
																	if (ierror.HaveUserError()) return true;
																	
																	// Used without a null test, so this line depends on
																	// the check having stored a list whenever it
																	// returned true with no user error.
																	MassMailingList massMailingList = webService.serviceImpl.mailingList;
																	this.result.listID = massMailingList.listID;
																	this.result.name = massMailingList.name;
																	this.result.description = massMailingList.description;
																	// The stored isShownMyAccount flag is returned under
																	// the name shown.
																	this.result.shown = massMailingList.isShownMyAccount;
																	// Raw segment IDs are copied here, unlike the GetAll
																	// operation, which returns joined segment names.
																	this.result.segmentIDs.AddRange(massMailingList.segmentIDs.Values);
																	return true;}
																catch (Exception e)
																	{return ierror.ExceptionError(context, e);}
																}
			#endregion MassMailingListGetByID
		}
		#endregion MassMailingListGetByID

		#region MassMailingMessageGetAll
		/// <summary>
		/// Public entry point returning every message the caller may see, run through the helper
		/// exactly like MassMailingListGetAll.
		/// </summary>
		private static string nameMassMailingMessageGetAll = typeof(MassMailing).Name + '.' + "MassMailingMessageGetAll()";
		public Services.MassMailing.MassMailingMessageGetAllResult MassMailingMessageGetAll()
																	{Context							context					= new Context((Context)null, ref nameMassMailingMessageGetAll);
																	WebServiceHelper<MassMailingMessageGetAllResult, MassMailing> webService = new WebServiceHelper<MassMailingMessageGetAllResult, MassMailing>(this, sessionID, domainURL, ipAddress);
																	webService.WebServiceFunction(webService.result.MassMailingMessageGetAllWork, SessionManager.VerifySession, logFileName, context);
																	return webService.result.result;}

		/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingMessageGetAll/*'/>
		public class MassMailingMessageGetAllResult :
			ServiceResultImpl<Services.MassMailing.MassMailingMessageGetAllResult>
		{
			#region MassMailingMessageGetAll
			/// <summary>
			/// Context name for MassMailingMessageGetAllWork. Unlike lists, messages carry no
			/// segment set of their own; visibility comes from the segment of the message's topic.
			/// </summary>
			private static string nameMassMailingMessageGetAllWork = typeof(MassMailingMessageGetAllResult).Name + '.' + "MassMailingMessageGetAllWork()";
			/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingMessageGetAll.MassMailingMessageGetAllWork/*'/>
			public bool MassMailingMessageGetAllWork(Helper<MassMailingMessageGetAllResult, MassMailing> webService, IError ierror, Context caller)
																{Context						context					= new Context(caller, ref nameMassMailingMessageGetAllWork);
																try
																	{// check access
																	// Tab-level message check; it must succeed before
																	// accessibleSegmentIDs is trusted.
																	if (!webService.serviceImpl.CheckAccessMessage(this, ierror, context)) return false;
																	if (ierror.HaveUserError()) return true;
																
																	// Copied once for the whole loop so every message is
																	// filtered against the same segment set.
																	StringSet accessibleSegmentIDs = webService.serviceImpl.accessibleSegmentIDs;
																	// refresh cached data
																	if (!context.connection.CheckRefresh(ierror, context, new CachedData[] {tenant.massMailing})) return false;
																	
																	// Messages are visited in name order and each is
																	// refreshed before use; a failed refresh or topic
																	// lookup returns false for the whole call.
																	foreach (MassMailingMessage message in tenant.massMailing.messagesByID.ItemsSortedByName())
																		{if (!context.connection.CheckRefresh(ierror, context, new CachedData[] {message})) return false;
																		// Starts as null so an unfilled lookup counts as an
																		// empty segment in the test below.
																		string messageSegmentID = null;
																		// The topic lookup runs even when message.topicID is
																		// empty; its result decides visibility.
																		if (!context.tenant.topics.GetTopicSegmentID(message.topicID, ref messageSegmentID, ierror, context)) return false;
																		// A message is included when its topic yields an
																		// empty segment ID or that ID is in the caller's
																		// set. Example: segment S1 with caller {S1,S2} is
																		// included; S3 is skipped; an empty segment is
																		// always included.
																		if (!CompareID.NotEmpty(messageSegmentID) || accessibleSegmentIDs.Has(messageSegmentID))
																			{MassMailingMessageList mailingMessage = new MassMailingMessageList();
																			mailingMessage.messageID = message.messageID;
																			mailingMessage.name = message.name;
																			// Messages without a topic report empty strings for
																			// topicName and segmentID rather than null.
																			if (CompareID.EmptyID(message.topicID))
																				{mailingMessage.topicName = "";
																				mailingMessage.segmentID = "";}
																			else
																				{if (!context.tenant.topics.GetTopicDisplayPath(message.topicID, ref mailingMessage.topicName, ierror, context)) return false;
																				// The result's segmentID comes from the same
																				// GetTopicSegmentID call on the same topic that fed
																				// the visibility test.
																				if (!context.tenant.topics.GetTopicSegmentID(message.topicID, ref mailingMessage.segmentID, ierror, context)) return false;}
																			this.result.messages.Add(mailingMessage);}
																		}
																	// Reached only when every visible message was added.
																	return true;}
																catch (Exception e)
																	{return ierror.ExceptionError(context, e);}
																}
			#endregion MassMailingMessageGetAll
		}
		#endregion MassMailingMessageGetAll
		
		#region MassMailingMessageGetByID
		/// <summary>
		/// Public entry point for one message by ID; messageID is forwarded unchanged to the Work
		/// method through the helper.
		/// </summary>
		private static string nameMassMailingMessageGetByID = typeof(MassMailing).Name + '.' + "MassMailingMessageGetByID()";
		public MassMailingMessage.MassMailingMessageGetByIDResult MassMailingMessageGetByID(string messageID)
																	{Context							context					= new Context((Context)null, ref nameMassMailingMessageGetByID);
																	WebServiceHelper<MassMailingMessageGetByIDResult, MassMailing, string> webService = new WebServiceHelper<MassMailingMessageGetByIDResult, MassMailing, string>(this, sessionID, domainURL, ipAddress);
																	webService.WebServiceFunction(webService.result.MassMailingMessageGetByIDWork, SessionManager.VerifySession, logFileName, context, messageID);
																	return webService.result.result;}

		/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingMessageGetByID/*'/>
		public class MassMailingMessageGetByIDResult :
			ServiceResultImpl<MassMailingMessage.MassMailingMessageGetByIDResult>
		{
			#region MassMailingMessageGetByID
			/// <summary>
			/// Context name for MassMailingMessageGetByIDWork, which copies a single message's
			/// fields into the result after the per-ID check.
			/// </summary>
			private static string nameMassMailingMessageGetByIDWork = typeof(MassMailingMessageGetByIDResult).Name + '.' + "MassMailingMessageGetByIDWork()";
			/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingMessageGetByID.MassMailingMessageGetByIDWork/*'/>
			public bool MassMailingMessageGetByIDWork(string messageID, Helper<MassMailingMessageGetByIDResult, MassMailing> webService, IError ierror, Context caller)
																{Context 					context						= new Context(caller, ref nameMassMailingMessageGetByIDWork);
																try
																	{// check access
																	// Loads serviceImpl.mailingMessage as part of the
																	// access decision, which the copy below reads.
																	if (!webService.serviceImpl.CheckAccessMessage(this, messageID, ierror, context)) return false;
																	// A user error returns true with all result fields
																	// still unset.
																	if (ierror.HaveUserError()) return true;
																	
																	// Read without a null test, relying on the check
																	// having stored the message whenever it passed.
																	MassMailingMessage messageMassMailing = webService.serviceImpl.mailingMessage;
																	this.result.addRefNum = messageMassMailing.addRefNum;
																	this.result.body = messageMassMailing.body;
																	this.result.bodyHtml = messageMassMailing.bodyHtml;
																	this.result.description = messageMassMailing.description;
																	this.result.messageID = messageMassMailing.messageID;
																	this.result.name = messageMassMailing.name;
																	this.result.subject = messageMassMailing.subject;
																	// Only the topic ID is returned; unlike GetAll, no
																	// topic path or segment is resolved here.
																	this.result.topicID = messageMassMailing.topicID;
																	return true;}
																catch (Exception e)
																	{return ierror.ExceptionError(context, e);}
																}
			#endregion MassMailingMessageGetByID
		}
		#endregion MassMailingMessageGetByID

		#region MassMailingMailingGetByID
		/// <summary>
		/// Public entry point for one mailing by ID; there is no GetAll counterpart for mailings in
		/// this class.
		/// </summary>
		private static string nameMassMailingMailingGetByID = typeof(MassMailing).Name + '.' + "MassMailingMailingGetByID()";
		public MassMailingMailing.MassMailingMailingGetByIDResult MassMailingMailingGetByID(string mailingID)
																	{Context							context					= new Context((Context)null, ref nameMassMailingMailingGetByID);
																	WebServiceHelper<MassMailingMailingGetByIDResult, MassMailing, string> webService = new WebServiceHelper<MassMailingMailingGetByIDResult, MassMailing, string>(this, sessionID, domainURL, ipAddress);
																	webService.WebServiceFunction(webService.result.MassMailingMailingGetByIDWork, SessionManager.VerifySession, logFileName, context, mailingID);
																	return webService.result.result;}

		/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingMailingGetByID/*'/>
		public class MassMailingMailingGetByIDResult :
			ServiceResultImpl<MassMailingMailing.MassMailingMailingGetByIDResult>
		{
			#region MassMailingMailingGetByID
			/// <summary>
			/// Context name for MassMailingMailingGetByIDWork, which returns a mailing's name,
			/// description and the IDs it links to.
			/// </summary>
			private static string nameMassMailingMailingGetByIDWork = typeof(MassMailingMailingGetByIDResult).Name + '.' + "MassMailingMailingGetByIDWork()";
			/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingMailingGetByID.MassMailingMailingGetByIDWork/*'/>
			public bool MassMailingMailingGetByIDWork(string mailingID, Helper<MassMailingMailingGetByIDResult, MassMailing> webService, IError ierror, Context caller)
																{Context 					context						= new Context(caller, ref nameMassMailingMailingGetByIDWork);
																try
																	{// check access
																	// The per-ID mailing check fills
																	// serviceImpl.mailingMailing, which is read next.
																	if (!webService.serviceImpl.CheckAccessMailing(this, mailingID, ierror, context)) return false;
																	// A user error returns true with the result left
																	// empty.
																	if (ierror.HaveUserError()) return true;
																	
																	// Read without a null test, relying on the preceding
																	// check.
																	MassMailingMailing mailingMassMailing = webService.serviceImpl.mailingMailing;
																	this.result.mailingID = mailingMassMailing.mailingID;
																	this.result.name = mailingMassMailing.name;
																	this.result.description = mailingMassMailing.description;
																	this.result.listID = mailingMassMailing.listID;
																	this.result.messageID = mailingMassMailing.messageID;
																	// Only IDs are copied for list, message and mailbox;
																	// the caller must resolve their details with other
																	// operations.
																	this.result.mailboxID = mailingMassMailing.mailboxID;
																	return true;}
																catch (Exception e)
																	{return ierror.ExceptionError(context, e);}
																}
			#endregion MassMailingMailingGetByID
		}
		#endregion MassMailingMailingGetByID

		#region GetSearchParameter
		/// <summary>
		/// Context name for GetSearchParameter. It builds a contact search that selects a mailing
		/// list's subscribers, excludes its opt-outs and then adds the caller's own criteria. On
		/// success param is replaced with a new instance.
		/// </summary>
		private static string nameGetSearchParameter = typeof(MassMailing).Name + '.' + "GetSearchParameter()";
		/// <summary>converts search constraints to search parameter</summary>
		/// <param name="resultImpl"></param>
		/// <param name="mailing"></param>
		/// <param name="criteria">service API search constraints</param>
		/// <param name="accessibleSegmentIDs">must match one of this segments as least</param>
		/// <param name="param">out: search parameter</param>
		/// <param name="ierror"></param>
		/// <param name="caller"></param>
		/// <returns>ok?</returns>
		private static bool GetSearchParameter(
					ServiceResult resultImpl,
					MassMailingMailing mailing,
					List<Search.SearchGroup> criteria,
					StringSet accessibleSegmentIDs, 
					ref SearchParam param,
			IError	ierror,
			Context		caller)
																{Context						context						= new Context(caller, ref nameGetSearchParameter);
																// Any exception from the steps below turns into an
																// IError exception result with false.
																try
																	{// refresh cached data
																	// contactPropertyDefinitions is refreshed first
																	// because both subscription property IDs below are
																	// read from it.
																	if (!context.connection.CheckRefresh(ierror, context, new CachedData[] {resultImpl.tenant.contactPropertyDefinitions})) return false;
																
																	// The calling agent and the allowed segments are
																	// passed into the search itself; any earlier value
																	// of param is discarded.
																	param = new SearchParam(resultImpl.callingAgent, accessibleSegmentIDs);
																	// add all subscriber of list to search
																	SearchParam.Part part = new SearchParam.Part();
																	// First group: the contact's subscriptions property,
																	// non-inverted, is matched against the mailing's
																	// listID.
																	part.doInverseSearch = false;
																	part.propertyID = resultImpl.tenant.contactPropertyDefinitions.propertySubscriptions.propertyID;
																	// The list ID is used directly as the like clause.
																	// Example: listID L1 makes this part match L1
																	// against the subscriptions property.
																	part.likeClause = mailing.listID;
																	SearchParam.OrGroup orGroup = new SearchParam.OrGroup();
																	orGroup.parts.Add(part);
																	// Each OrGroup added to andGroups holds a single
																	// part here, so the subscription and opt-out
																	// conditions each get their own group.
																	param.andGroups.Add(orGroup);
																	// remove all agents which opt-out of list from search
                                                                    part = new SearchParam.Part();
																	// Second group: the same listID on the opt-out
																	// property, with doInverseSearch true, so contacts
																	// matching the opt-out are removed from the search.
																	part.doInverseSearch = true;
																	part.propertyID = resultImpl.tenant.contactPropertyDefinitions.propertySubscriptionsOptOut.propertyID;
																	part.likeClause = mailing.listID;
																	orGroup = new SearchParam.OrGroup();
																	orGroup.parts.Add(part);
																	// The caller's criteria are appended after these two
																	// groups by Search.ConvertSearchParameter, which
																	// reports its own errors.
																	param.andGroups.Add(orGroup);
																	// add service API search constraints to search
                                                                    if (!Search.ConvertSearchParameter(criteria, param, ierror, context)) return false;	// writes error
																	// True means param holds both list groups plus the
																	// converted criteria.
																	return true;}
																catch (Exception e)
																	{return ierror.ExceptionError(context, e);}
																}
		#endregion GetSearchParameter
	
		#region MassMailingLinkClick
		/// <summary>
		/// Context name for the public link-click entry point below.
		/// </summary>
		private static string nameMassMailingLinkClick = typeof(MassMailing).Name + '.' + "MassMailingLinkClick()";
		/// <summary>
		/// Forwards four strings through a helper with four string type arguments. Its Work method
		/// makes no CheckAccess call; the session still goes through SessionManager.VerifySession
		/// like every other operation.
		/// </summary>
		public Services.MassMailing.MassMailingLinkClickResult MassMailingLinkClick(string linkID, string contactID, string value, string hash)
																	{Context							context					= new Context((Context)null, ref nameMassMailingLinkClick);
																	WebServiceHelper<MassMailingLinkClickResult, MassMailing, string, string, string, string> webService = new WebServiceHelper<MassMailingLinkClickResult, MassMailing, string, string, string, string>(this, sessionID, domainURL, ipAddress);
																	webService.WebServiceFunction(webService.result.MassMailingLinkClickWork, SessionManager.VerifySession, logFileName, context, linkID, contactID, value, hash);
																	return webService.result.result;}

		/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingLinkClick/*'/>
		public class MassMailingLinkClickResult :
			ServiceResultImpl<Services.MassMailing.MassMailingLinkClickResult>
		{
			#region MassMailingLinkClick
			/// <summary>
			/// Context name for MassMailingLinkClickWork. That method normalizes the click
			/// parameters, delegates the lookup to the tenant's mass-mailing data and reports a
			/// redirect URL and link parameters.
			/// </summary>
			private static string nameMassMailingLinkClickWork = typeof(MassMailingLinkClickResult).Name + '.' + "MassMailingLinkClickWork()";
			/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingLinkClick.MassMailingLinkClickWork/*'/>
			public bool MassMailingLinkClickWork(string linkID, string contactID, string value, string hash, Helper<MassMailingLinkClickResult, MassMailing> webService, IError ierror, Context caller)
																{Context						context					= new Context(caller, ref nameMassMailingLinkClickWork, "Mail Link Click");
																try
																	{// check parameters
																	// linkID, contactID and value go through TrimOrNull,
																	// while hash goes through KeepNotNull and then Trim
																	// before its length is tested.
																	linkID = linkID.TrimOrNull();
																	contactID = contactID.TrimOrNull();
																	value = value.TrimOrNull();
																	hash = hash.KeepNotNull().Trim();
																	// linkID and hash are required, while contactID and
																	// value may stay null. A hash that is empty after
																	// trimming gives the same user error as a missing
																	// link ID.
																	if (linkID == null || hash.Length < 1) return ierror.UserError(context, "Missing required parameter.");
										
																	// urlRedirect and addLinkParams are written by ref
																	// straight into the result by the tenant's
																	// MassMailingLinkClick.
																	if (!this.tenant.massMailing.MassMailingLinkClick(linkID, contactID, value, hash, ref this.result.urlRedirect, ref this.result.addLinkParams, ierror, context)) return false;
																	// A user error from the click handling returns true
																	// but leaves success unset.
																	if (ierror.HaveUserError()) return true;
																	// Set only after the click was handled with no user
																	// error, so callers can tell a handled click from a
																	// rejected one.
																	this.result.success = true;
																	
																	return true;}
																catch (Exception e)
																	{return ierror.ExceptionError(context, e);}
																}
			#endregion MassMailingLinkClick
		}
		#endregion MassMailingLinkClick
		
		#region MassMailingCampaignGetAll
		/// <summary>
		/// Public entry point returning every campaign the caller may see, run through the helper
		/// like the other GetAll operations.
		/// </summary>
		private static string nameMassMailingCampaignGetAll = typeof(MassMailing).Name + '.' + "MassMailingCampaignGetAll()";
		public Services.MassMailing.MassMailingCampaignGetAllResult MassMailingCampaignGetAll()
																	{Context							context					= new Context((Context)null, ref nameMassMailingCampaignGetAll);
																	WebServiceHelper<MassMailingCampaignGetAllResult, MassMailing> webService = new WebServiceHelper<MassMailingCampaignGetAllResult, MassMailing>(this, sessionID, domainURL, ipAddress);
																	webService.WebServiceFunction(webService.result.MassMailingCampaignGetAllWork, SessionManager.VerifySession, logFileName, context);
																	return webService.result.result;}

		/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingCampaignGetAll/*'/>
		public class MassMailingCampaignGetAllResult :
			ServiceResultImpl<Services.MassMailing.MassMailingCampaignGetAllResult>
		{
			#region MassMailingCampaignGetAll
			/// <summary>
			/// Context name for MassMailingCampaignGetAllWork, which filters campaigns by segment
			/// just as lists are filtered.
			/// </summary>
			private static string nameMassMailingCampaignGetAllWork = typeof(MassMailingCampaignGetAllResult).Name + '.' + "MassMailingCampaignGetAllWork()";
			/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingCampaignGetAll.MassMailingCampaignGetAllWork/*'/>
			public bool MassMailingCampaignGetAllWork(Helper<MassMailingCampaignGetAllResult, MassMailing> webService, IError ierror, Context caller)
																{Context						context					= new Context(caller, ref nameMassMailingCampaignGetAllWork);
																try
																	{// check access
																	// Tab-level campaign check; it must succeed before
																	// accessibleSegmentIDs is read.
																	if (!webService.serviceImpl.CheckAccessCampaign(this, ierror, context)) return false;
																	// A user error returns true with no campaigns added.
																	if (ierror.HaveUserError()) return true;
																
																	// Captured once for filtering every campaign in the
																	// loop.
																	StringSet accessibleSegmentIDs = webService.serviceImpl.accessibleSegmentIDs;
																	// refresh cached data
																	if (!context.connection.CheckRefresh(ierror, context, new CachedData[] {tenant.massMailing})) return false;
																	
																	// Campaigns come in name order and each is refreshed
																	// before use; any failed refresh returns false.
																	foreach (MassMailingCampaign campaign in tenant.massMailing.campaignsByID.ItemsSortedByName())
																		{if (!context.connection.CheckRefresh(ierror, context, new CachedData[] {campaign})) return false;
																		// Campaigns without segments are visible to all;
																		// otherwise at least one shared segment is required.
																		// Example: campaign {A} with caller {A,C} is
																		// included; campaign {B} is skipped.
																		if (campaign.segmentIDs.Count <= 0 || accessibleSegmentIDs.HasIntersection(campaign.segmentIDs))
																			{MassMailingCampaignList list = new MassMailingCampaignList();
																			list.campaignID = campaign.campaignID;
																			list.name = campaign.name;
																			list.isShownMyAccount = campaign.isShownMyAccount;
																			// Segment display names are joined with ", "; a
																			// failed lookup aborts the call with false.
																			if (!context.tenant.segments.NamesSortedJoined(campaign.segmentIDs, ", ", ref list.segments, ierror, context)) return false;
																			this.result.campaigns.Add(list);}
																		}
																	// Reached only when every visible campaign was
																	// added.
																	return true;}
																catch (Exception e)
																	{return ierror.ExceptionError(context, e);}
																}
			#endregion MassMailingCampaignGetAll
		}
		#endregion MassMailingCampaignGetAll
		
		#region MassMailingCampaignGetByID
		/// <summary>
		/// Public entry point for one campaign by ID, including its scheduled events.
		/// </summary>
		private static string nameMassMailingCampaignGetByID = typeof(MassMailing).Name + '.' + "MassMailingCampaignGetByID()";
		public MassMailingCampaign.MassMailingCampaignGetByIDResult MassMailingCampaignGetByID(string campaignID)
																	{Context							context					= new Context((Context)null, ref nameMassMailingCampaignGetByID);
																	WebServiceHelper<MassMailingCampaignGetByIDResult, MassMailing, string> webService = new WebServiceHelper<MassMailingCampaignGetByIDResult, MassMailing, string>(this, sessionID, domainURL, ipAddress);
																	webService.WebServiceFunction(webService.result.MassMailingCampaignGetByIDWork, SessionManager.VerifySession, logFileName, context, campaignID);
																	return webService.result.result;}

		/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingCampaignGetByID/*'/>
		public class MassMailingCampaignGetByIDResult :
			ServiceResultImpl<MassMailingCampaign.MassMailingCampaignGetByIDResult>
		{
			#region MassMailingCampaignGetByID
			/// <summary>
			/// Context name for MassMailingCampaignGetByIDWork, which copies a campaign, its events
			/// and its segment IDs into the result.
			/// </summary>
			private static string nameMassMailingCampaignGetByIDWork = typeof(MassMailingCampaignGetByIDResult).Name + '.' + "MassMailingCampaignGetByIDWork()";
			/// <include file='MassMailing.xml' path='doc/MassMailing.MassMailingCampaignGetByID.MassMailingCampaignGetByIDWork/*'/>
			public bool MassMailingCampaignGetByIDWork(string campaignID, Helper<MassMailingCampaignGetByIDResult, MassMailing> webService, IError ierror, Context caller)
																{Context 					context						= new Context(caller, ref nameMassMailingCampaignGetByIDWork);
																try
																	{// check access
																	// The per-ID campaign check fills
																	// serviceImpl.mailingCampaign, which is read next.
																	if (!webService.serviceImpl.CheckAccessCampaign(this, campaignID, ierror, context)) return false;
																	// A user error returns true with the result
																	// unfilled.
																	if (ierror.HaveUserError()) return true;
																	
																	// Read without a null test, relying on the preceding
																	// check.
																	MassMailingCampaign campaign = webService.serviceImpl.mailingCampaign;
																	this.result.campaignID = campaign.campaignID;
																	this.result.name = campaign.name;
																	this.result.description = campaign.description;
																	this.result.shown = campaign.isShownMyAccount;
																	// Events are copied in the campaign's own order, one
																	// result event per stored event.
																	foreach (MassMailingCampaign.Event massMailingEvent in campaign.events)
																		{MassMailingCampaign.MassMailingCampaignEvent resultEvent = new MassMailingCampaign.MassMailingCampaignEvent();
																		// dayOffset is returned as text via ToString, so an
																		// offset of 3 becomes "3".
																		resultEvent.dayOffset = massMailingEvent.dayOffset.ToString();
																		resultEvent.messageID = massMailingEvent.messageID;
																		resultEvent.mailboxID = massMailingEvent.mailboxID;
																		this.result.events.Add(resultEvent);}
																	// Raw segment IDs are returned, as in the list
																	// GetByID operation, not joined names.
																	this.result.segmentIDs.AddRange(campaign.segmentIDs.Values);
																	return true;}
																catch (Exception e)
																	{return ierror.ExceptionError(context, e);}
																}
			#endregion MassMailingCampaignGetByID
		}
		#endregion MassMailingCampaignGetByID
	}
}
