/*
 * Decides whether a WebSync client may subscribe to the channels it asks for. The static
 * AuthenticateSubscribe handler builds a WebSync per event, which takes the session ID from the
 * client's metadata and runs AuthenticateSubscribeWork through a WebServiceHelper given session
 * verification. The handler cancels the subscription when the result has errors or no success.
 * AuthenticateSubscribeWork routes each channel by path prefix to a check reading the tenant,
 * calling agent and access rights held on the result object. Channel paths carry the tenant ID as
 * the second segment.
 */
using System;
using FM.WebSync.Server;
using SolriVan.Shared;
using SolriVan.iService.WebService.Services;

namespace SolriVan.iService.WebService
{
	/// <summary>
	/// Acts as its own session owner: the helper is given this object as the ISessionOwner, and its
	/// sessionID is filled from the subscribe request.
	/// </summary>
	public class WebSync : ISessionOwner
	{
		string domainURL;
		string ipAddress;
		string logFileName;
		private SessionID sessionID;

		public SessionID Session { get { return sessionID; } set { sessionID = value; } }


		public WebSync(string domainURL, string ipAddress, string logFileName)
		{
			// Starts with a fresh SessionID so the subscribe path has an object whose sessionGuid
			// it can overwrite.
			sessionID = new SessionID();

			this.domainURL = domainURL;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		/// <summary>
		/// Shape of the client's metadata JSON; only the "sid" member is read, and it holds the
		/// session ID.
		/// </summary>
		[System.Runtime.Serialization.DataContract]
		public class ClientData
		{
			[System.Runtime.Serialization.DataMember(Name = "sid")]
			public string SessionID { get; set; }
		}

		/// <summary>
		/// Sets sessionID from the "sid" value in the message metadata, or to null when no metadata
		/// is sent, so a value from before the call is never kept.
		/// </summary>
		public static void GetSessionID(WebSyncEventArgs message, ref string sessionID)
		{
			if (!Compare.Empty(message.MetaJson))
			{
				var clientData = FM.Json.Deserialize<ClientData>(message.MetaJson);

				sessionID = clientData.SessionID;
			}
			else
				sessionID = null;
		}

		static string nameAuthenticateSubscribe;

		/// <summary>
		/// Runs for each subscribe request; when the event is not cancelled, the subscription goes
		/// ahead.
		/// </summary>
		[WebSyncEvent(EventType.AuthenticateSubscribe)]
		static public void AuthenticateSubscribe(object sender, WebSyncEventArgs e)
		{
			// The log file sits at the site root, as mapped by the hosting environment.
			string logFileName = System.Web.Hosting.HostingEnvironment.MapPath("/") + "websync.BeforeSubscribe.log";
			string domainURL = Sample.Proxy.RequestHost(e.Context.RequestUri, e.RequestHeaders);
			string ipAddress = e.Context.UserHostAddress;

			// A new WebSync is built for each event, so session and request state are not carried
			// from one subscription to the next.
			WebSync webSync = new WebSync(domainURL, ipAddress, logFileName);

			var result = webSync.AuthenticateSubscribe(e);

			// Only the first error message is sent back with the cancel; when there are no errors
			// but success is false, a generic reason is used.
			if (result.errors != null && result.errors.Count > 0)
			{
				e.Cancel(result.errors[0]);
			}
			else if (!result.success)
			{
				e.Cancel("Unspecified error.");
			}
		}

		public BoolWithErrorsResult AuthenticateSubscribe(WebSyncEventArgs message)
		{
			Context caller = new Context(null, ref nameAuthenticateSubscribe);

			WebServiceHelper<AuthenticateSubscribeResult, WebSync, WebSyncEventArgs> webServiceHelper =
				new WebServiceHelper<AuthenticateSubscribeResult, WebSync, WebSyncEventArgs>(this, this, domainURL, ipAddress);

			// The client's session ID is written before WebServiceFunction, so the call that is
			// handed SessionManager.VerifySession sees this request's session.
			GetSessionID(message, ref sessionID.sessionGuid);

			// The work method belongs to the helper's own result object, so it reads tenant,
			// callingAgent and accessRights from that object and writes success into its result
			// field.
			webServiceHelper.WebServiceFunction(webServiceHelper.result.AuthenticateSubscribeWork, SessionManager.VerifySession, logFileName, caller, message);

			// Hands back the BoolWithErrorsResult held inside the helper's result object.
			return webServiceHelper.result.result;
		}

		public class AuthenticateSubscribeResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			/// <summary>
			/// Splitting on this separator gives an empty first element for the leading slash, e.g.
			/// "/agent/T1/A7" becomes "", "agent", "T1", "A7", so keys[2] is the tenant and keys[3]
			/// the next ID.
			/// </summary>
			static char[] pathSeparator = new char[] { '/' };
			static string nameAuthenticateSubscribeWork;

			public bool AuthenticateSubscribeWork(WebSyncEventArgs message, Helper<AuthenticateSubscribeResult, WebSync> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateSubscribeWork);

				try
				{
					// Every requested channel must pass its check; the first one that fails
					// returns at once and the remaining channels are not examined. "/agentstatus/"
					// and "/agentchat/" don't start with "/agent/" because of the slash, so branch
					// order doesn't decide between them.
					foreach (var channel in message.SubscribeInfo.Channels)
					{
						if (channel.StartsWith("/announce/"))
						{
							if (!AuthenticateAnnounce(message, channel, ierror, context))
								return false;
						}
						else if (channel.StartsWith("/adminagents/"))
						{
							if (!AuthenticateAdminAgents(message, channel, ierror, context))
								return false;
						}
						else if (channel.StartsWith("/agentstatus/"))
						{
							// The /agentstatus/ prefix has its own check, which needs agent
							// information rather than the admin-agents right.
							if (!AuthenticateAgentStatus(message, channel, ierror, context))
								return false;
						}
						else if (channel.StartsWith("/agent/"))
						{
							if (!AuthenticateAgent(message, channel, ierror, context))
								return false;
						}
						else if (channel.StartsWith("/supervisechats/"))
						{
							if (!AuthenticateChatSupervise(message, channel, ierror, context))
								return false;
						}
						else if (channel.StartsWith("/managemsg/"))
						{
							if (!AuthenticateManageMessage(message, channel, ierror, context))
								return false;
						}
						else if (channel.StartsWith("/userchat/"))
						{
							if (!AuthenticateUserChat(message, channel, ierror, context))
								return false;
						}
						else if (channel.StartsWith("/agentchat/"))
						{
							if (!AuthenticateAgentChat(message, channel, ierror, context))
								return false;
						}
						else if (channel.StartsWith("/mailmonitor/"))
						{
							if (!AuthenticateMailMonitor(message, channel, ierror, context))
								return false;
						}
						else if (channel.StartsWith("/smtpout/"))
						{
							if (!AuthenticateSmtpOut(message, channel, ierror, context))
								return false;
						}
						else
							return ierror.UserError(context, "Unknown channel: {0}", channel);
					}

					// Success is set only after every channel passed, and it is false if the error
					// sink holds a user error from the checks.
					result.success = !ierror.HaveUserError();

					return true;
				}
				catch (Exception e)
				{
					// Exceptions go to the error sink, whose return value becomes the outcome of
					// the work.
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateAnnounce;
			public bool AuthenticateAnnounce(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateAnnounce);

				try
				{
					string[] keys = channel.Split(pathSeparator);
					// The tenant ID comes from the second path segment; a path too short to have
					// one, such as "/announce", yields null for the comparison.
					string tenantID = keys.Length > 2 ? keys[2] : null;

					if (!Compare.Comp(tenantID, tenant.tenantID))
						return ierror.UserError(context, "Invalid tenant ID in channel name: {0}", channel);

					// The tenant check comes before the login check, so a foreign tenant ID is
					// reported even for a caller who is not logged in.
					if (callingAgent == null)
						return ierror.UserError(context, "Not logged in.");

					// CheckRefresh runs with the tenant's access rights before accessRights is
					// tested; if it returns false, the check ends with whatever it reported.
					if (!context.connection.CheckRefresh(ierror, context, tenant.accessRights))
						return false;

					// Broadcast channels need the chat broadcast right.
					if (!accessRights.Has(tenant.accessRights.rightChatBroadcast.right))
						return ierror.UserError(context, "Missing access right {0}", tenant.accessRights.rightChatBroadcast.right.name);

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateAdminAgents;
			public bool AuthenticateAdminAgents(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateAdminAgents);

				try
				{
					string[] keys = channel.Split(pathSeparator);
					string tenantID = keys.Length > 2 ? keys[2] : null;

					if (!Compare.Comp(tenantID, tenant.tenantID))
						return ierror.UserError(context, "Invalid tenant ID in channel name: {0}", channel);

					if (callingAgent == null)
						return ierror.UserError(context, "Not logged in.");

					if (!context.connection.CheckRefresh(ierror, context, tenant.accessRights))
						return false;

					// Admin agents channels need the admin agents tab right; the steps before it
					// match the announce check.
					if (!accessRights.Has(tenant.accessRights.rightTabAdminAgents.right))
						return ierror.UserError(context, "Missing access right {0}", tenant.accessRights.rightTabAdminAgents.right.name);

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateAgentStatus;
			public bool AuthenticateAgentStatus(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateAgentStatus);

				try
				{
					string[] keys = channel.Split(pathSeparator);
					string tenantID = keys.Length > 2 ? keys[2] : null;

					if (!Compare.Comp(tenantID, tenant.tenantID))
						return ierror.UserError(context, "Invalid tenant ID in channel name: {0}", channel);

					if (callingAgent == null)
						return ierror.UserError(context, "Not logged in.");

					if (!context.connection.CheckRefresh(ierror, context, tenant.accessRights))
						return false;

					// Any logged-in contact with agent information passes; no access right is
					// tested here.
					if (callingAgent.agentInfo == null)
						return ierror.UserError(context, "Not an iService agent.");

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateChatSupervise;
			public bool AuthenticateChatSupervise(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateChatSupervise);

				try
				{
					string[] keys = channel.Split(pathSeparator);
					string tenantID = keys.Length > 2 ? keys[2] : null;
					// The third path segment is the segment ID, e.g. "/supervisechats/T1/S3" gives
					// "S3", and it must not be empty.
					string segmentID = keys.Length > 3 ? keys[3] : null;

					if (!Compare.Comp(tenantID, tenant.tenantID))
						return ierror.UserError(context, "Invalid tenant ID in channel name: {0}", channel);

					if (CompareID.EmptyID(segmentID))
						return ierror.UserError(context, "No Segment ID in channel name: {0}", channel);

					if (callingAgent == null)
						return ierror.UserError(context, "Not logged in.");

					if (!context.connection.CheckRefresh(ierror, context, tenant.accessRights))
						return false;

					if (!accessRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right))
						return ierror.UserError(context, "Missing access right {0}", tenant.accessRights.rightTabMessageQueueSupervise.right.name);

					// The supervise right alone is not enough: the set of all segments the agent
					// can access is built and must contain the requested segment.
					Sample.StringSet allSegments = new Sample.StringSet();

					if (!callingAgent.GetAllSegmentAccess(allSegments, ierror, context))
						return false;

					if (!allSegments.Has(segmentID))
						return ierror.UserError(context, "Segment is inaccessible: {0}", segmentID);

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateManageMessage;
			/// <summary>
			/// Same rules as AuthenticateChatSupervise, including the supervise right and the
			/// segment access test, applied to message management channels.
			/// </summary>
			public bool AuthenticateManageMessage(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateManageMessage);

				try
				{
					string[] keys = channel.Split(pathSeparator);
					string tenantID = keys.Length > 2 ? keys[2] : null;
					string segmentID = keys.Length > 3 ? keys[3] : null;

					if (!Compare.Comp(tenantID, tenant.tenantID))
						return ierror.UserError(context, "Invalid tenant ID in channel name: {0}", channel);

					if (CompareID.EmptyID(segmentID))
						return ierror.UserError(context, "No Segment ID in channel name: {0}", channel);

					if (callingAgent == null)
						return ierror.UserError(context, "Not logged in.");

					if (!context.connection.CheckRefresh(ierror, context, tenant.accessRights))
						return false;

					if (!accessRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right))
						return ierror.UserError(context, "Missing access right {0}", tenant.accessRights.rightTabMessageQueueSupervise.right.name);

					Sample.StringSet allSegments = new Sample.StringSet();

					if (!callingAgent.GetAllSegmentAccess(allSegments, ierror, context))
						return false;

					if (!allSegments.Has(segmentID))
						return ierror.UserError(context, "Segment is inaccessible: {0}", segmentID);

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateUserChat;
			public bool AuthenticateUserChat(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateUserChat);

				try
				{
					string[] keys = channel.Split(pathSeparator);
					string tenantID = keys.Length > 2 ? keys[2] : null;
					// The third segment is the chat interaction ID, looked up within this result's
					// scope.
					string webForminteractionID = keys.Length > 3 ? keys[3] : null;

					if (!Compare.Comp(tenantID, tenant.tenantID))
						return ierror.UserError(context, "Invalid tenant ID in channel name: {0}", channel);

					Shared.iService.Objects.Interaction interaction = null;

					if (!Shared.iService.Objects.InteractionChat.FindChat(scope, webForminteractionID, ref interaction, ierror, context))
						return false;

					// Only chats in progress or waiting are accepted; a chat that isn't found or
					// has any other status gets the same error. This check decides from the chat
					// alone and does not read callingAgent.
					if ((interaction != null) && ((interaction.status == tenant.statuses.statusChatInProgress) ||
						(interaction.status == tenant.statuses.statusChatWaiting)))
						return true;

					return ierror.UserError(context, "Invalid or expired chat identifier.");
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateAgentChat;
			public bool AuthenticateAgentChat(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateAgentChat);

				try
				{
					string[] keys = channel.Split(pathSeparator);
					string tenantID = keys.Length > 2 ? keys[2] : null;
					// The third segment is the interaction ID, looked up among the tenant's
					// interactions.
					string interactionID = keys.Length > 3 ? keys[3] : null;

					if (!Compare.Comp(tenantID, tenant.tenantID))
						return ierror.UserError(context, "Invalid tenant ID in channel name: {0}", channel);

					Shared.iService.Objects.Interaction interaction = null;

					if (!tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, context))
						return false;

					// The interaction must have chat data and be in progress or waiting before
					// assignment or rights are considered.
					if ((interaction != null) && (interaction.chat != null) && ((interaction.status == tenant.statuses.statusChatInProgress) ||
						(interaction.status == tenant.statuses.statusChatWaiting)))
					{
						// The assigned agent passes; others pass only with the chat supervise
						// right, e.g. an unassigned waiting chat is open only to supervisors.
						if (CompareID.NotEmpty(interaction.assignedToID) && CompareID.SameID(interaction.assignedToID, callingAgent))
							return true;

						if (accessRights.Has(tenant.accessRights.rightTabMessageQueueSuperviseChat.right))
							return true;
					}

					return ierror.UserError(context, "Invalid or expired chat identifier.");
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateAgent;
			public bool AuthenticateAgent(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateAgent);

				try
				{
					string[] keys = channel.Split(pathSeparator);
					string tenantID = keys.Length > 2 ? keys[2] : null;
					// The third segment must name the calling agent itself, so an agent can
					// subscribe only to its own channel.
					string agentID = keys.Length > 3 ? keys[3] : null;

					if (CompareID.DiffID(tenantID, tenant.tenantID))
						return ierror.UserError(context, "Invalid tenant ID in channel name: {0}", channel);

					if (callingAgent == null)
						return ierror.UserError(context, "Not logged in.");

					// The caller must also carry agent information; a logged-in contact without it
					// is denied.
					if (CompareID.DiffID(agentID, callingAgent) || (callingAgent.agentInfo == null))
						return ierror.UserError(context, "Access denied.");

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateMailMonitor;

			public bool AuthenticateMailMonitor(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateMailMonitor);

				try
				{
					// The monitor right is checked before the tenant segment is read, so it is
					// required on every mail monitor channel.
					if (!accessRights.Has(tenant.accessRights.rightTabAdminMonitor.right))
						return ierror.UserError(context, "Missing access right {0}", tenant.accessRights.rightTabAdminMonitor.right.name);

					string[] keys = channel.Split(pathSeparator);
					string tenantID = keys.Length > 2 ? keys[2] : null;

					// The caller's own tenant needs only the monitor right; another tenant, e.g.
					// "/mailmonitor/T2" requested from tenant T1, also needs the monitor-all
					// right.
					if (CompareID.SameID(tenantID, tenant.tenantID))
						return true;

					if (!accessRights.Has(tenant.accessRights.rightTabAdminMonitorAll.right))
						return ierror.UserError(context, "Missing access right {0}", tenant.accessRights.rightTabAdminMonitorAll.right.name);

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}

			static string nameAuthenticateSmtpOut;
			public bool AuthenticateSmtpOut(WebSyncEventArgs message, string channel, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAuthenticateSmtpOut);

				try
				{
					// The SMTP out right is tested first, then the tenant segment must match;
					// CheckRefresh is not called on this path.
					if (!accessRights.Has(tenant.accessRights.rightTabAdminSmtpOut.right))
						return ierror.UserError(context, "Missing access right {0}", tenant.accessRights.rightTabAdminSmtpOut.right.name);

					string[] keys = channel.Split(pathSeparator);
					string tenantID = keys.Length > 2 ? keys[2] : null;

					if (CompareID.DiffID(tenantID, tenant.tenantID))
						return ierror.UserError(context, "Invalid tenant ID in channel name: {0}", channel);

					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError(context, e);
				}
			}
		}
	}
}
