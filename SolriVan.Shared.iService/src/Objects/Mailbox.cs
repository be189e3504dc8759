/*
 * Represents one mail account with incoming and outgoing server settings, optional EWS
 * credentials, a segment, a topic and a filter. Modify and Enable write to database procedures
 * first and change the in-memory object only on success; Modify also keeps the tenant's mailbox
 * name caches in step. AcceptMessage runs the mailbox's handling for an interaction tied to a
 * message: topic repair, filter, unsent-response topic sync and agent notification. CanBeAccessed
 * decides whether an agent may use a mailbox, based on the mailbox's segment.
 */
using System;
using System.Collections.Generic;

using Sample;
using SolriVan.Shared.iService.Objects.FormMaker;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects {
	public class Mailbox {
		/// <summary>
		/// Keyed by mailboxID; the list name comes from DisplayName, which combines several fields.
		/// </summary>
		public class List: ByIDList<Mailbox> {
			public override string GetID(Mailbox obj) {
				return obj.mailboxID;
			}
			public override string GetName(Mailbox obj) {
				return obj.DisplayName();
			}
		}

		public string mailboxID;
		public string segmentID;
		/// <summary>
		/// Protocol defaults for a new Mailbox; Modify overwrites both.
		/// </summary>
		public string inProtocol = "pop";
		public string outProtocol = "smtp";
		public Boolean enabled;
		public string displayName;
		public string replyTo;
		public string topicID;
		public string filterID;
		public string inServer;
		public Int32 inPort;
		public Boolean inEncrypt;
		public string inUsername;
		public string inPassword;
		public string outServer;
		public Int32 outPort;
		public Boolean outEncrypt;
		public string outUsername;
		public string outPassword;
		public string ewsAppID;
		public string ewsSecret;
		public string ewsTenantID;
		public Int32 userErrorCount;

		public Mailbox() {
		}

		/// <summary>
		/// Built by Mailboxes.MailboxListName from displayName, replyTo, inServer and inUsername,
		/// so a change to any of them changes the list name.
		/// </summary>
		public string DisplayName() {
			return Mailboxes.MailboxListName(displayName, replyTo, inServer, inUsername);
		}

		private static string nameModify;
		public Boolean Modify(string displayName, string replyTo,
		string filterID, string topicID,
		string inProtocol, string inServer, Int32 inPort, Boolean inEncrypt,
		string inUsername, string inPassword,
		string outProtocol, string outServer, Int32 outPort, Boolean outEncrypt,
		string outUsername, string outPassword,
		string ewsAppID, string ewsSecret, string ewsTenantID,
		IError ierror, Context caller) {
			Context context = new Context(caller, ref nameModify);
			try {
				// The database update comes first; on failure the object and the caches keep their
				// old values.
				if (!iServiceMailboxesModify.NoResult(
				context.connection,
				CompareID.StringID(this),
				displayName, replyTo, CompareID.StringID(topicID), CompareID.StringID(filterID),
				inProtocol, inServer, inPort, inEncrypt, inUsername, inPassword,
				outProtocol, outServer, outPort, outEncrypt, outUsername, outPassword,
				ewsAppID, ewsSecret, ewsTenantID,
				ierror, context)) {
					return false;
				}
				// The old server-and-username key is cleared before the fields change, because
				// afterwards the old key can no longer be computed. For example, switching
				// inUsername from A to B nulls the entry for server plus A, then sets server plus
				// B to this mailboxID.
				context.tenant.mailboxes._mailboxIDForName[Mailboxes.MailboxUniqueName(this.inServer, this.inUsername)] = null;
				this.inProtocol = inProtocol;
				this.displayName = displayName;
				this.replyTo = replyTo;
				this.inProtocol = inProtocol;
				this.inServer = inServer;
				this.inPort = inPort;
				this.inEncrypt = inEncrypt;
				this.inUsername = inUsername;
				this.inPassword = inPassword;
				this.outProtocol = outProtocol;
				this.outServer = outServer;
				this.outPort = outPort;
				this.outEncrypt = outEncrypt;
				this.outUsername = outUsername;
				this.outPassword = outPassword;
				this.ewsAppID = ewsAppID;
				this.ewsSecret = ewsSecret;
				this.ewsTenantID = ewsTenantID;
				this.filterID = filterID;
				this.topicID = topicID;
				context.tenant.mailboxes._mailboxIDForName[Mailboxes.MailboxUniqueName(this.inServer, this.inUsername)] = this.mailboxID;
				// The cached list name is refreshed after the fields are set, because DisplayName
				// reads the new values.
				context.tenant.mailboxes._mailboxListNameForID[this.mailboxID] = this.DisplayName();
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameEnable;
		/// <summary>
		/// Same order as Modify: the flag changes locally only after the procedure succeeds.
		/// </summary>
		public Boolean Enable(Boolean enabled, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameEnable);
			try {
				if (!iServiceMailboxesEnable.NoResult(
				context.connection,
				CompareID.StringID(this), enabled,
				ierror, context)) {
					return false;
				}
				this.enabled = enabled;
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// With noReply, keeps everything from the first '@' of replyTo and puts no-reply before
		/// it, labelled "No Reply"; a replyTo with no '@' gives the bare string no-reply. Without
		/// noReply, the address is wrapped with a quoted displayName when that is non-empty, and
		/// otherwise returned as is.
		/// </summary>
		public string PrettyReplyTo(Boolean noReply) {
			if (noReply) {
				Int32 at = this.replyTo.IndexOf('@');
				if (at == -1) {
					return "no-reply";
				}
				return "\"No Reply\" <no-reply" + this.replyTo.Substring(at) + '>';
			}
			if (this.displayName != null && this.displayName.Length > 0) {
				return "\"" + this.displayName + "\" <" + this.replyTo + '>';
			}
			return this.replyTo;
		}

		private static string nameAcceptMessage;
		/// <summary>
		/// Returns false at the first failed step and skips the steps after it; true also covers
		/// the early exit for private email.
		/// </summary>
		public bool AcceptMessage(Block arguments_, Interaction interaction, MessageParse.Message message, Contact customer, Contact modifyingAgent, string descriptionCode, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameAcceptMessage, "Mailbox " + this.mailboxID + " Accept");
			try {
				// values carries the caller's arguments plus this interaction and mailbox, and is
				// passed to the filter and to the agent notification.
				Block values = new Block(arguments_);
				values.SetLocal(null, interaction);
				values.SetLocal(null, this);
				// Private email interactions get none of the steps below.
				if (interaction.type == context.tenant.interactionTypes.typePrivateEmail) {
					return true;
				}
				Boolean deleted = false;
				if (!context.tenant.topics.GetTopicIsDeleted(interaction.topicID, ref deleted, ierror, context)) {
					return false;
				}
				// An interaction in a deleted topic is moved to this mailbox's topicID, keeping
				// its assignee, status and type.
				if (deleted) {
					if (!interaction.SetStatus(this.topicID, interaction.assignedToID, interaction.status, interaction.type, CompareID.GetID(modifyingAgent), descriptionCode, ierror, context)) {
						return false;
					}
				}
				// The filter runs only when the mailbox has one; its changed flag is not used
				// here.
				if (CompareID.NotEmpty(this.filterID)) {
					Filter filter = null;
					if (!context.tenant.filters.LoadFilter(this.filterID, ref filter, ierror, context)) {
						return false;
					}
					Boolean changed = false;
					if (!filter.RunFilter(interaction, values, descriptionCode, ref changed, ierror, context)) {
						return false;
					}
				}
				using (SubContext subContext = new SubContext(context, "Unsent Response")) {
					Interaction unsent = null;
					// An existing unsent response is refreshed and then given the interaction's
					// topicID as read after the steps above.
					if (!context.tenant.interactions.GetUnsentResponse(interaction, ref unsent, ierror, context)) {
						return false;
					}
					if (unsent != null) {
						if (!context.connection.CheckRefresh(ierror, context, unsent)) {
							return false;
						}
						if (!unsent.SetStatus(interaction.topicID, unsent.assignedToID, unsent.status, unsent.type, CompareID.GetID(modifyingAgent), descriptionCode, ierror, context)) {
							return false;
						}
					}
				}
				using (SubContext subContext = new SubContext(context, "Agent Notification")) {
					// A null message counts as not a bounce; bounces send no agent notification.
					if (message == null || !message.bounce.isBounce) {
						AutoResponse autoResponse = null;
						// Only unresolved interactions look up their topic's agent notification;
						// if the topic yields none, nothing is sent.
						if (CompareID.EmptyID(interaction.resolvedByID)) {
							Topic topic = null;
							if (!context.tenant.topics.LoadTopic(interaction.topicID, ref topic, ierror, context)) {
								return false;
							}
							if (!topic.GetAgentNotifyOrDefault(ref autoResponse, ierror, context)) {
								return false;
							}
						}
						if (autoResponse != null) {
							if (!autoResponse.SmtpSendAgentNotification(values, interaction, this, null, modifyingAgent, descriptionCode, ierror, context)) {
								return false;
							}
						}
					}
				}
				return true;
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Both helpers set the flag and return true, so the method's return value says whether the
		/// check ran and canAccess carries the answer.
		/// </summary>
		private static Boolean CantAccess(ref Boolean canAccess) {
			canAccess = false;
			return true;
		}

		private static Boolean CanAccess(ref Boolean canAccess) {
			canAccess = true;
			return true;
		}

		private static string nameCanBeAccessed;
		/// <summary>
		/// Returns false only when the mailbox lookup fails or an exception is caught; every other
		/// outcome returns true with canAccess set. Access needs a non-empty mailboxID, an agent
		/// with agentInfo, a mailbox that is found, and a segmentID that is in accessibleSegments.
		/// </summary>
		public static Boolean CanBeAccessed(string mailboxID, Contact agent, StringSet accessibleSegments, ref Boolean canAccess, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameCanBeAccessed);
			try {
				if (CompareID.EmptyID(mailboxID)) {
					return CantAccess(ref canAccess);
				}
				if (agent == null || agent.agentInfo == null) {
					return CantAccess(ref canAccess);
				}
				Mailbox mailbox = null;
				if (!context.tenant.mailboxes.LookForMailbox(mailboxID, ref mailbox, ierror, context)) {
					return false;
				}
				if (mailbox == null) {
					return CantAccess(ref canAccess);
				}
				if (!accessibleSegments.Has(mailbox.segmentID)) {
					return CantAccess(ref canAccess);
				}
				return CanAccess(ref canAccess);
			} catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
