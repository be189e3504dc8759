/*
 * Loads one support interaction (an email, composition, chat or find-answer entry) from a
 * multi-result stored procedure, and writes its status, bodies and attachments back through
 * further procedures. Refresh fills the public fields and the bodies, attachments and tags
 * collections that every other method reads. The status setters, the body helpers and the
 * attachment helpers change the database first and then the in-memory copy, so a failed call
 * leaves the object as it was. Walks up the parentID chain find a thread's source address and its
 * mailbox. Every method reports failure by returning false after recording it on the IError it was
 * given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ganss.Xss;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;
using Procedures = SolriVan.Shared.iService.Database.Procedures;


namespace SolriVan.Shared.iService.Objects {
	/// <summary>
	/// One interaction row plus the optional parts attached to it. The email, chat and composition
	/// fields are non-null only when Refresh reads a row for that part.
	/// </summary>
	public class Interaction: CachedData {
		public string interactionID;
		/// <summary>
		/// Null for a thread root: Refresh stores null when the database returns the interaction's
		/// own ID as its parent.
		/// </summary>
		public string parentID;
		/// <summary>
		/// After Refresh this is never empty, because a missing thread ID falls back to
		/// interactionID, which makes a root compare equal to itself.
		/// </summary>
		public string threadID;
		public Contact Customer;
		public Topic topic;
		public string topicID;
		public string segmentID;
		public DateTime timeStamp;
		public Statuses.Status status;
		public string assignedToID;
		public string resolvedByID;
		public DateTime? resolvedTime;
		public string approvedByID;
		public string lastToModifyID;
		/// <summary>
		/// When true, the status setters publish an agent-inbox update even if topic, assignee,
		/// status and type are unchanged.
		/// </summary>
		public bool _justMade;
		public InteractionEmail email;
		public InteractionTypes.Type type;
		public InteractionChat chat;
		public InteractionComposition composition;
		public InteractionProperties properties;
		public InteractionStatusAudit statusAudit;

		/// <summary>
		/// Creates the properties and status-audit helpers bound to this object; all other fields
		/// stay empty until Refresh or the caller fills them.
		/// </summary>
		public Interaction(bool justMade) {
			properties = new InteractionProperties(this);
			statusAudit = new InteractionStatusAudit(this);
			_justMade = justMade;
		}

		/// <summary>
		/// True when the thread ID equals this interaction's ID. Refresh makes this hold for any
		/// interaction stored without a thread ID.
		/// </summary>
		public bool IsThreadRoot() {
			return CompareID.SameID(threadID, interactionID);
		}

		public bool NotThreadRoot() {
			return CompareID.DiffID(threadID, interactionID);
		}

		/// <summary>
		/// Only Refresh sets email, and only when the email result set has a row, so this tells
		/// inbound customer mail from other kinds.
		/// </summary>
		public bool IsCustomerEmail() {
			return email != null;
		}

		/// <summary>
		/// A composition counts as a question only when Refresh read a row from the question result
		/// set.
		/// </summary>
		public bool IsQuestionComposition() {
			return composition != null && composition.question != null;
		}

		public InteractionAttachment.List attachmentsByID = new InteractionAttachment.List();
		public Sample.StringSet tags = new Sample.StringSet();
		/// <summary>
		/// Text parts in load order. The type strings used here are "plain", "html", "note", and
		/// "question" and "answer" after find-answer renaming; lookups take the first body of a
		/// type.
		/// </summary>
		public List<Body> bodies = new List<Body>();

		/// <summary>
		/// One text part, stored either as a file (fileID) or as a body row (bodyID).
		/// </summary>
		public class Body {
			public string type;
			public string bodyID;
			public string fileID;
			
			static string nameGetText = "GetText";
			/// <summary>
			/// Reads the text from the file store when fileID is set, which takes priority over
			/// bodyID. Otherwise it reads the body row. When neither ID is set it returns true and
			/// leaves text exactly as the caller passed it.
			/// </summary>
			public bool GetText(ref string text, IError ierror, Context caller) {
				Context context = new Context(caller, ref nameGetText);
				try {
					if (CompareID.NotEmpty(fileID)) {
						if (!context.tenant.files.GetFileText(fileID, ref text, ierror, context)) {
							return false;
						}
						return true;
					}
					if (CompareID.NotEmpty(bodyID)) {
						if (!Procedures.iServiceInteractionsBodiesGet.SingleResultString(context.connection,
								CompareID.StringID(bodyID), ref text, ierror, context)) {
							return false;
						}
						return true;
					}

					return true;
				}
				catch (Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}
		}

		/// <summary>
		/// Interactions keyed by interactionID.
		/// </summary>
		public class List : ByIDList<Interaction> {
			public override string GetID(Interaction obj) {
				return obj.interactionID;
			}
		}

		/// <summary>
		/// Kind of an interaction, derived either from its loaded parts or from its type ID by the
		/// two InteractionKind methods.
		/// </summary>
		public enum Kind {
			Question,
			Answer,
			FindAnswer
		}

		static string nameRefresh = "Refresh";
		/// <summary>
		/// Runs one procedure that returns result sets in a fixed order: main row, bodies, email,
		/// email bodies, composition, response, question, find answer, find-answer creator, chat,
		/// chat lines, attachments and tags. Each NextResult must succeed or an internal error is
		/// returned. Topic, segment, customer, status and type are resolved only after the reader
		/// is disposed.
		/// </summary>
		public override bool Refresh(Connection connection, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameRefresh, "Interaction " + Sample.Pointer.KeepNotNull(interactionID));
			try {
				// Statuses and interaction types are refreshed first because the status and type
				// IDs read below are resolved against their caches at the end.
				if (!connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.interactionTypes)) {
					return false;
				}
				string customerID = null;
				string statusID = null;
				string typeID = null;
				// The single main row is required; an unknown ID yields an internal error instead
				// of an empty object.
				using (Invocation inv = Procedures.iServiceInteractionsGet.Invoke(connection, CompareID.StringID(this), ierror, context)) {
					if (inv == null) return false;
					if (!inv.Read()) {
						return ierror.InternalError(context, "Invalid interaction ID.");
					}
					parentID = inv.GetNullableString(0);
					// Storing null for a self-parent means loops that climb through parentID do
					// not look up this same interaction again.
					parentID = CompareID.SameID(parentID, interactionID) ? null : parentID;
					threadID = inv.GetNullableString(1);
					threadID = String.NotNull(threadID, interactionID);
					customerID = inv.GetNullableString(2);
					topicID = inv.GetString(3);
					// Columns 4, 5 and 6 are read without null handling, so the procedure must
					// return a time, status ID and type ID for every interaction.
					timeStamp = (DateTime)inv.GetValue(4);
					statusID = inv.GetString(5);
					typeID = inv.GetString(6);
					assignedToID = inv.GetNullableString(7);
					resolvedByID = inv.GetNullableString(8);
					resolvedTime = inv.GetNullableValue<DateTime>(9);
					approvedByID = inv.GetNullableString(10);
					lastToModifyID = inv.GetNullableString(11);
					
					// From here on, each result set may be empty; only a missing result set is an
					// error.
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No interaction body data returned from procedure.");
					}
					bodies.Clear();
					attachmentsByID = new InteractionAttachment.List();
					tags = new Sample.StringSet();
					while (inv.Read()) {
						string bodyID = inv.GetString(0);
						string type = inv.GetString(1);
						// Bodies, attachments and tags are reset above, so calling Refresh again on
						// the same object does not add duplicates.
						bodies.Add(new Body {
							bodyID = bodyID,
							type = type
						});
					}
					
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No email data returned from procedure.");
					}
					// At most one email row is used; without one, email keeps its previous value.
					if (inv.Read()) {
						email = new InteractionEmail(this);
						email.rawMessageID = inv.GetString(0);
						email.subject = inv.GetString(1);
						email.fromAddress = inv.GetString(2);
						email.reCC = inv.GetNullableString(3);
					}
					
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No email body data returned from procedure.");
					}
					// Email bodies are file-backed. The flag picks "plain" or "html", so one email
					// can add both kinds next to the bodies read above.
					while (inv.Read()) {
						string fileID = inv.GetString(0);
						bool isPlainText = (bool)inv.GetValue(1);
						bodies.Add(new Body {
							type = isPlainText ? "plain" : "html",
							fileID = fileID
						});
					}
					
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No composition data returned from procedure.");
					}
					// The composition object is reused if present and created on the first of the
					// composition, response, question or find-answer rows that appears.
					if (inv.Read()) {
						composition = composition ?? new InteractionComposition(this);
						composition.subject = inv.GetString(0);
						string bodyTextFileID = inv.GetNullableString(1);
						string bodyHtmlFileID = inv.GetNullableString(2);
						string bodyNoteFileID = inv.GetNullableString(3);
						// Each of the three optional file IDs adds one body only when set, so a
						// composition can add zero to three bodies.
						if (CompareID.NotEmpty(bodyTextFileID)) {
							bodies.Add(new Body {
								type = "plain",
								fileID = bodyTextFileID
							});
						}
						if (CompareID.NotEmpty(bodyHtmlFileID)) {
							bodies.Add(new Body {
								type = "html",
								fileID = bodyHtmlFileID
							});
						}
						if (CompareID.NotEmpty(bodyNoteFileID)) {
							bodies.Add(new Body {
								type = "note",
								fileID = bodyNoteFileID
							});
						}
					}
					
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No composition response data returned from procedure.");
					}
					// A response row replaces any earlier response object with fresh values.
					if (inv.Read()) {
						composition = composition ?? new InteractionComposition(this);
						composition.response = new InteractionResponse(composition);
						composition.response.destEmailAddress = inv.GetString(0);
						composition.response.CC = inv.GetString(1);
						composition.response.BCC = inv.GetString(2);
						composition.response.autoResponseID = inv.GetNullableString(3);
						composition.response.isAutoResponse = (bool)inv.GetValue(4);
						composition.response.wasToCustomer = (bool)inv.GetValue(5);
						composition.response.fromAddress = inv.GetString(6);
					}
					
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No question data returned from procedure.");
					}
					if (inv.Read()) {
						composition = composition ?? new InteractionComposition(this);
						composition.question = new InteractionQuestion(composition);
						composition.question.fromEmail = inv.GetString(0);
					}
					
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No find answer data returned from procedure.");
					}
					// A find-answer row turns the composition into a find-answer entry with view
					// and star counts.
					if (inv.Read()) {
						composition = composition ?? new InteractionComposition(this);
						composition.findAnswer = new InteractionFindAnswer(composition);
						composition.findAnswer.viewCount = (int)inv.GetValue(0);
						composition.findAnswer.ratingCount1 = (int)inv.GetValue(1);
						composition.findAnswer.ratingCount2 = (int)inv.GetValue(2);
						composition.findAnswer.ratingCount3 = (int)inv.GetValue(3);
						composition.findAnswer.ratingCount4 = (int)inv.GetValue(4);
						composition.findAnswer.ratingCount5 = (int)inv.GetValue(5);
						composition.findAnswer.isPublic = (bool)inv.GetValue(6);
						composition.findAnswer.modifiedTime = inv.GetNullableValue<DateTime>(7);
						// Total of the five rating counts.
						composition.findAnswer.ratingCountTotal =
							composition.findAnswer.ratingCount1 +
							composition.findAnswer.ratingCount2 +
							composition.findAnswer.ratingCount3 +
							composition.findAnswer.ratingCount4 +
							composition.findAnswer.ratingCount5;
						// Star-weighted mean. For counts 1,0,0,2,3 the sum is 1+8+15=24 over a
						// total of 6, giving 4.0. With no ratings, Math.Max makes the divisor 1,
						// giving 0 instead of a division by zero.
						composition.findAnswer.ratingAverage =
							(composition.findAnswer.ratingCount1 +
							 composition.findAnswer.ratingCount2 * 2 +
							 composition.findAnswer.ratingCount3 * 3 +
							 composition.findAnswer.ratingCount4 * 4 +
							 composition.findAnswer.ratingCount5 * 5) / Math.Max(1f, (float)composition.findAnswer.ratingCountTotal);
						// Runs after all body result sets, so every "plain" body becomes
						// "question" and every "note" becomes "answer", including ones from the
						// email and composition sets.
						bodies.ForEach(delegate(Body body) {
							if (CompareID.SameID(body.type, "plain")) {
								body.type = "question";
							}
							if (CompareID.SameID(body.type, "note")) {
								body.type = "answer";
							}
						});
					}
					
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No find answer creator data returned from procedure.");
					}
					if (inv.Read()) {
						// The creator is applied only when a find-answer row was read above;
						// otherwise the row is ignored.
						if (composition != null && composition.findAnswer != null) {
							composition.findAnswer.creatorID = inv.GetNullableString(0);
						}
					}
					
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No chat data returned from procedure.");
					}
					// A chat row creates a new chat object, so messages below are added to an
					// empty list.
					if (inv.Read()) {
						chat = new InteractionChat(this);
						chat.answerTime = inv.GetNullableValue<DateTime>(0);
						chat.chatGuid = inv.GetNullableString(1);
						chat.keepAliveTime = inv.GetNullableValue<DateTime>(2);
					}
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No chat message lines data.");
					}
					// When no chat row was read, the loop stops at once, and NextResult below
					// moves past the unread message rows.
					while (inv.Read() && chat != null) {
						var message = new InteractionChat.ChatMessage();
						message.contactID = inv.GetString(0);
						message.time = (DateTime)inv.GetValue(1);
						message.messageHtml = inv.GetString(2);
						chat.messages.Add(message);
					}
					
					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No attachment data returned from procedure.");
					}
					// Attachments get only their ID here; callers refresh each attachment before
					// reading its other fields.
					while (inv.Read()) {
						string attachmentID = inv.GetString(0);
						InteractionAttachment attachment = new InteractionAttachment(this);
						attachment.attachmentID = attachmentID;
						attachmentsByID.Add(attachment);
					}

					if (!inv.NextResult()) {
						return ierror.InternalError(context, "No interaction tags data returned from procedure.");
					}
					while (inv.Read()) {
						string tag = inv.GetString(0);
						tags.Add(tag);
					}
				}
				// Topic and segment are looked up from topicID so both stay in step with the row
				// just read.
				if (!context.tenant.topics.LoadTopic(topicID, ref topic, ierror, context)) {
					return false;
				}
				if (!context.tenant.topics.GetTopicSegmentID(topicID, ref segmentID, ierror, context)) {
					return false;
				}
				// A null customer ID is passed on as is; LookForContact decides what Customer
				// becomes.
				if (!context.tenant.contacts.LookForContact(customerID, ref Customer, ierror, context)) {
					return false;
				}
				// Any status or type ID missing from the tenant caches fails the whole refresh,
				// even though the row itself was read.
				status = context.tenant.statuses.statusByID.Get(statusID);
				if (status == null) {
					return ierror.InternalError(context, "Read invalid status ID from database: {0}", statusID);
				}
				type = context.tenant.interactionTypes.typesByID.Get(typeID);
				if (type == null) {
					return ierror.InternalError(context, "Read invalid type ID from database: {0}", typeID);
				}
				
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameRemoveAttachment = "RemoveAttachment";
		/// <summary>
		/// Removes the database link first; the local list changes only after that succeeds.
		/// </summary>
		public bool RemoveAttachment(InteractionAttachment attachment, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameRemoveAttachment);
			try {
				if (!Procedures.iServiceInteractionsAttachmentsRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(attachment), ierror, context)) {
					return false;
				}
				attachmentsByID.Remove(attachment);
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameAddAttachmentFile = "AddAttachmentFile";
		/// <summary>
		/// Adds a file-backed attachment. It is skipped when an existing attachment already has the
		/// same contentID and fileID.
		/// </summary>
		public bool AddAttachment(string fileName, string contentID, string mimeType, string fileID, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameAddAttachmentFile);
			try {
				// Check if already referenced
				foreach (InteractionAttachment attachment in attachmentsByID.Values) {
					// Each attachment is refreshed so its contentID and fileID are loaded before
					// comparing.
					if (!context.connection.CheckRefresh(ierror, context, attachment)) {
						return false;
					}
					if (CompareID.SameID(contentID, attachment.contentID) && CompareID.SameID(fileID, attachment.fileID)) {
						// Already there.
						return true;
					}
				}
				// The procedure can return several attachment IDs. Only IDs not already in
				// attachmentsByID are added, so repeated rows do not create duplicates.
				using (Invocation inv = Procedures.iServiceInteractionsAttachmentsAddFromFile.Invoke(context.connection, CompareID.StringID(this),
					fileName, contentID, mimeType, CompareID.StringID(fileID),
					ierror, context)) {
					if (inv == null) return false;
					while (inv.Read()) {
						string attachmentID = inv.GetString(0);
						InteractionAttachment attachment = attachmentsByID.Get(attachmentID);
						if (attachment == null) {
							attachment = new InteractionAttachment(this);
							attachment.attachmentID = attachmentID;
							attachmentsByID.Add(attachment);
						}
					}
				}

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameAddAttachment = "AddAttachment";
		/// <summary>
		/// Adds an attachment taken from a byte range of a stored raw message. This takes two
		/// steps: first a fragment is registered, then an attachment is made from that fragment.
		/// </summary>
		public bool AddAttachment(string name, string fileName, string contentID, string mimeType, string rawMessageID,
				int dataStart, int dataEnd, string encoding, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameAddAttachment);
			try {
				string fragmentID = null;
				// Records the range dataStart to dataEnd of the raw message and its transfer
				// encoding as a fragment, and returns the new fragment ID.
				if (!Procedures.iServiceRawMessagesFragmentsAdd.SingleResultString(context.connection,
					CompareID.StringID(rawMessageID), dataStart, dataEnd, encoding, null, true,
					ref fragmentID, ierror, context)) {
					return false;
				}
				
				string attachmentID = null;
				if (!Procedures.iServiceInteractionsAttachmentsAddFromFragment.SingleResultString(context.connection,
					CompareID.StringID(this), name, fileName, contentID, mimeType, CompareID.StringID(fragmentID),
					ref attachmentID, ierror, context)) {
					return false;
				}

				// Unlike the file overload, the new attachment is filled in locally with every
				// known field, so no refresh is needed to read its name or type.
				InteractionAttachment attachment = new InteractionAttachment(this);
				attachment.attachmentID = attachmentID;
				attachment.name = name;
				attachment.fileName = fileName;
				attachment.contentID = contentID;
				attachment.mimeType = mimeType;
				attachment.fragmentID = fragmentID;
				attachmentsByID.Add(attachment);
				
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// True when topic, assignee, status or type differ from the current fields. Status and
		/// type are compared as object references from the tenant caches.
		/// </summary>
		bool CheckChanged(string newTopicID, string newAssignedToID, Statuses.Status newStatus, InteractionTypes.Type newType) {
			return
				CompareID.DiffID(topicID, newTopicID) ||
				CompareID.DiffID(newAssignedToID, assignedToID) ||
				status != newStatus ||
				type != newType;
		}

		static string nameSetStatusResolved = "SetStatusResolved";
		/// <summary>
		/// Stores the new state with a resolved time and records the caller as resolver, then
		/// updates memory, topic and segment, and publishes an inbox update when something changed.
		/// The descriptionCode and the user description are passed to the procedure together with
		/// the new values.
		/// </summary>
		public bool SetStatusResolved(string topicID, string assignedToID, Statuses.Status status, InteractionTypes.Type type,
				string modifyingAgentID, string descriptionCode, Interaction answer, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameSetStatusResolved);
			try {
				string name = context.UserDescription();
				
				// One timestamp is used both as the resolved time and as the agent's last-queued
				// time below, so the two always match.
				DateTime resolvedTime = Time.CurrentTime();
				if (!Procedures.iServiceInteractionsSetStatusResolved.NoResult(context.connection,
					CompareID.StringID(this),
					CompareID.StringID(topicID),
					CompareID.StringID(status),
					CompareID.StringID(type),
					CompareID.StringID(assignedToID),
					resolvedTime,
					CompareID.StringID(modifyingAgentID),
					CompareID.StringID(answer),
					name,
					CompareID.StringID(descriptionCode),
					ierror, context)) {
					return false;
				}

				// When the message is queued to a different, non-empty agent, that agent's
				// last-queued time is set. The comparison must run before this.assignedToID is
				// overwritten.
				if (CompareID.NotEmpty(assignedToID) &&
						CompareID.DiffID(assignedToID, this.assignedToID) &&
						status == context.tenant.statuses.statusQueued) {
					if (!Procedures.iServiceAgentsOptionsLastQueuedSet.NoResult(context.connection, CompareID.StringID(assignedToID), resolvedTime, ierror, context)) {
						return false;
					}
				}
				
				// The previous assignee is kept so the inbox update can reach both the old and the
				// new agent.
				string oldAssignedToID = this.assignedToID;
				// Computed before the fields are overwritten, since CheckChanged compares against
				// them.
				bool changed = CheckChanged(topicID, assignedToID, status, type) || _justMade;
				this.status = status;
				this.type = type;
				this.assignedToID = assignedToID;
				this.lastToModifyID = modifyingAgentID;
				this.resolvedByID = modifyingAgentID;
				this.topicID = topicID;

				if (!context.tenant.topics.LoadTopic(topicID, ref topic, ierror, context)) {
					return false;
				}
				// Segment follows topic, so it is reloaded whenever the topic may have changed.
				if (!context.tenant.topics.GetTopicSegmentID(topicID, ref this.segmentID, ierror, context)) {
					return false;
				}

				// Publishing is skipped when nothing visible to inboxes changed and the
				// interaction is not new.
				if (changed) {
					if (!Chats.PublishUpdateAgentInbox(oldAssignedToID, assignedToID, interactionID, ierror, context)) {
						return false;
					}
				}
				
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameSetStatusApproved = "SetStatusApproved";
		/// <summary>
		/// Same sequence as SetStatusResolved, but it records an approval time and approvedByID
		/// instead of the resolved fields.
		/// </summary>
		public bool SetStatusApproved(string topicID, string assignedToID, Statuses.Status status, InteractionTypes.Type type,
				string modifyingAgentID, string descriptionCode, Interaction answer, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameSetStatusApproved);
			try {
				string name = context.UserDescription();
				
				DateTime approvedTime = Time.CurrentTime();
				if (!Procedures.iServiceInteractionsSetStatusApproved.NoResult(context.connection,
					CompareID.StringID(this),
					CompareID.StringID(topicID),
					CompareID.StringID(status),
					CompareID.StringID(type),
					CompareID.StringID(assignedToID),
					approvedTime,
					CompareID.StringID(modifyingAgentID),
					CompareID.StringID(answer),
					name,
					CompareID.StringID(descriptionCode),
					ierror, context)) {
					return false;
				}

				// The last-queued update follows the same rule as in SetStatusResolved: a new,
				// non-empty assignee while the status is queued.
				if (CompareID.NotEmpty(assignedToID) &&
						CompareID.DiffID(assignedToID, this.assignedToID) &&
						status == context
							.tenant.statuses.statusQueued) {
					if (!Procedures.iServiceAgentsOptionsLastQueuedSet.NoResult(context.connection, CompareID.StringID(assignedToID), approvedTime, ierror, context)) {
						return false;
					}
				}
				
				// The old assignee is captured before the fields change, so the inbox update
				// reaches the previous agent.
				string oldAssignedToID = this.assignedToID;
				bool changed = CheckChanged(topicID, assignedToID, status, type) || _justMade;
				this.status = status;
				this.type = type;
				this.assignedToID = assignedToID;
				this.lastToModifyID = modifyingAgentID;
				this.approvedByID = modifyingAgentID;
				this.topicID = topicID;
				
				if (!context.tenant.topics.LoadTopic(topicID, ref topic, ierror, context)) {
					return false;
				}
				if (!context.tenant.topics.GetTopicSegmentID(topicID, ref this.segmentID, ierror, context)) {
					return false;
				}
				
				if (changed) {
					if (!Chats.PublishUpdateAgentInbox(oldAssignedToID, assignedToID, interactionID, ierror, context)) {
						return false;
					}
				}

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameSetStatus = "SetStatus";
		/// <summary>
		/// General status change without resolve or approve bookkeeping. It also refreshes service
		/// levels when the topic changes while the interaction is unassigned or queued.
		/// </summary>
		public bool SetStatus(string topicID, string assignedToID, Statuses.Status status, InteractionTypes.Type type,
				string modifyingAgentID, string descriptionCode, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameSetStatus);
			try {
				string name = context.UserDescription();
				DateTime statusTime = Time.CurrentTime();
				if (!Procedures.iServiceInteractionsSetStatus.NoResult(context.connection,
					CompareID.StringID(this),
					CompareID.StringID(topicID),
					CompareID.StringID(status),
					CompareID.StringID(type),
					CompareID.StringID(assignedToID),
					statusTime,
					CompareID.StringID(modifyingAgentID),
					name,
					CompareID.StringID(descriptionCode),
					ierror, context)) {
					return false;
				}

				// Compares against the current topic before it is overwritten below; the
				// service-level call only happens for unassigned or queued statuses.
				if (CompareID.DiffID(topicID, this.topicID)) {
					if (status == context.tenant.statuses.statusUnassigned || status == context.tenant.statuses.statusQueued) {
						if (!Procedures.iServiceServiceLevelsUpdateInteraction.NoResult(context.connection,
							CompareID.StringID(this), CompareID.StringID(status), ierror, context)) {
							return false;
						}
					}
				}
				
				// Same last-queued rule as the resolve and approve setters, using the same
				// statusTime.
				if (CompareID.NotEmpty(assignedToID) &&
						CompareID.DiffID(this.assignedToID, assignedToID) &&
						status == context.tenant.statuses.statusQueued) {
					if (!Procedures.iServiceAgentsOptionsLastQueuedSet.NoResult(context.connection, CompareID.StringID(assignedToID), statusTime, ierror, context)) {
						return false;
					}
				}

				string oldAssignedToID = this.assignedToID;
				// The change flag is evaluated against the old fields, so it must stay before the
				// assignments.
				bool changed = CheckChanged(topicID, assignedToID, status, type) || _justMade;
				this.status = status;
				this.type = type;
				this.assignedToID = assignedToID;
				this.lastToModifyID = modifyingAgentID;
				this.topicID = topicID;
				
				if (!context.tenant.topics.LoadTopic(topicID, ref topic, ierror, context)) {
					return false;
				}
				if (!context.tenant.topics.GetTopicSegmentID(topicID, ref this.segmentID, ierror, context)) {
					return false;
				}
				
				if (changed) {
					if (!Chats.PublishUpdateAgentInbox(oldAssignedToID, assignedToID, interactionID, ierror, context)) {
						return false;
					}
				}
				return true;
			}
			catch (NullReferenceException e) {
				ierror.ExceptionError(context, e);
				ierror.InternalError(context, "Topic: {0}", topicID);
				ierror.InternalError(context, "Status: {0}", status == null ? "null" : string.Format("{0} name: {1}", status.statusID, status.name == null ? "null" : status.name));
				ierror.InternalError(context, "Type: {0}", type == null ? "null" : string.Format("{0} name: {1}", type.typeID, type.name == null ? "null" : type.name));
				return false;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameSourceEmail = "SourceEmail";
		/// <summary>
		/// Walks from this interaction up through parents and returns the first address found. An
		/// email's sender is checked before a question's fromEmail on each step. If the chain ends
		/// without either, fromAddress is null and the result is still true.
		/// </summary>
		public bool SourceEmail(ref string fromAddress, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameSourceEmail);
			try {
				Interaction next = this;
				while (next != null) {
					// Each step refreshes the interaction so email and composition are loaded
					// before they are checked.
					if (!context.connection.CheckRefresh(ierror, context, next)) {
						return false;
					}
					if (next.email != null) {
						fromAddress = next.email.fromAddress;
						return true;
					}
					if (next.composition != null && next.composition.question != null) {
						fromAddress = next.composition.question.fromEmail;
						return true;
					}
					// Replaces next with the parent, which ends the loop when LookForInteraction
					// yields null.
					if (!context.tenant.interactions.LookForInteraction(next.parentID, ref next, ierror, context)) {
						return false;
					}
				}
				fromAddress = null;
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetSubject = "GetSubject";
		/// <summary>
		/// The email subject wins over the composition subject. When neither part exists, subject
		/// is the empty string.
		/// </summary>
		public bool GetSubject(ref string subject, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetSubject);
			try {
				_ = context.tenant.statuses;
				if (email != null) {
					subject = email.subject;
					return true;
				}
				if (composition != null) {
					subject = composition.subject;
					return true;
				}
				subject = "";
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameOperatorName = "OperatorName";
		/// <summary>
		/// Uses the assigned agent, or the resolver when no one is assigned. When both are empty,
		/// operatorName stays "" and the call succeeds.
		/// </summary>
		public bool OperatorName(ref string operatorName, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameOperatorName);
			try {
				operatorName = "";
					string agentID = assignedToID;
					if (CompareID.EmptyID(agentID)) {
						agentID = resolvedByID;
					}
					if (CompareID.EmptyID(agentID)) {
						return true;
					}
					Contact agent = null;
					if (!context.tenant.contacts.LookForContact(agentID, ref agent, ierror, context)) {
						return false;
					}
					if (!agent.ContactName("Agent ", ref operatorName, ierror, context)) {
						return false;
					}
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Decided from loaded parts. Email means Question. A composition is FindAnswer if it has
		/// find-answer data, Question if it has a question, and Answer otherwise. An interaction
		/// with neither part is an Answer.
		/// </summary>
		public Kind InteractionKind() {
			if (email != null)
				return Kind.Question;
			if (composition != null) {
				if (composition.findAnswer != null) {
					return Kind.FindAnswer;
				}
				if (composition.question != null) {
					return Kind.Question;
				}
				return Kind.Answer;
			}
			return Kind.Answer;
		}

		static string nameInteractionKind = "InteractionKind";
		/// <summary>
		/// Decided from a type ID alone. Ask-a-question, customer email, private email and ticket
		/// types map to Question, find-answer maps to FindAnswer, and any other ID, including an
		/// empty one, maps to Answer.
		/// </summary>
		public static bool InteractionKind(string typeID, ref Kind kind, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameInteractionKind);
			try {
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes)) {
					return false;
				}
				if (CompareID.SameID(typeID, context.tenant.interactionTypes.typeAskAQuestion.typeID)) {
					kind = Kind.Question;
					return true;
				}
				if (CompareID.SameID(typeID, context.tenant.interactionTypes.typeCustomerEmail.typeID)) {
					kind = Kind.Question;
					return true;
				}
				if (CompareID.SameID(typeID, context.tenant.interactionTypes.typePrivateEmail.typeID)) {
					kind = Kind.Question;
					return true;
				}
				if (CompareID.SameID(typeID, context.tenant.interactionTypes.typeTicket.typeID)) {
					kind = Kind.Question;
					return true;
				}
				if (CompareID.SameID(typeID, context.tenant.interactionTypes.typeFindAnswer.typeID)) {
					kind = Kind.FindAnswer;
					return true;
				}
				kind = Kind.Answer;
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetDateTime = "GetDateTime";
		/// <summary>
		/// Answers report their resolved time when they have one; all other kinds, and unresolved
		/// answers, report the creation timeStamp.
		/// </summary>
		public bool GetDateTime(ref DateTime dateTime, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetDateTime);
			try {
				Kind kind = InteractionKind();
				if (kind == Kind.Answer) {
					if (resolvedTime != null) {
						dateTime = (DateTime)resolvedTime;
					}
					else {
						dateTime = timeStamp;
					}
				}
				else {
					dateTime = timeStamp;
				}
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameFindAttachment = "FindAttachment";
		/// <summary>
		/// Sets exists only when an attachment matches both the file ID and the file name; it stays
		/// false for an empty list.
		/// </summary>
		public bool FindAttachment(string fileName, string attachmentFileID, ref bool exists, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameFindAttachment);
			try {
				exists = false;
				foreach (InteractionAttachment attachment in attachmentsByID.Values) {
					if (!context.connection.CheckRefresh(ierror, context, attachment)) {
						return false;
					}
					if (CompareID.SameID(attachment.fileID, attachmentFileID) && Compare.Comp(attachment.fileName, fileName)) {
						exists = true;
						return true;
					}
				}

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameChangeTopic = "ChangeTopic";
		/// <summary>
		/// Changes only the topic. It passes the current assignee, status and type back to
		/// SetStatus, so service levels and the inbox update follow SetStatus rules.
		/// </summary>
		public bool ChangeTopic(string topicID, Contact agent, string descriptionCode, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameChangeTopic);
			try {
				if (!SetStatus(topicID, assignedToID, status, type, CompareID.GetID(agent), descriptionCode, ierror, context))
					return false;

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameForwardExternal = "ForwardExternal";
		/// <summary>
		/// Hands the interaction to an outside agent. With no external agent it becomes unassigned;
		/// otherwise it is queued to that contact. It then creates a forward record and returns the
		/// guid the procedure reports.
		/// </summary>
		public bool ForwardExternal(Contact assigningAgent, Contact externalAgent, string descriptionCode, ref string guid,
				IError ierror, Context caller) {
			Context context = new Context(caller, ref nameForwardExternal);
			try {
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses)) {
					return false;
				}
				Statuses.Status status = externalAgent == null ? context.tenant.statuses.statusUnassigned : context.tenant.statuses.statusQueued;
				string assignedToID = externalAgent == null ? null : externalAgent.contactID;
				if (!SetStatus(topicID, assignedToID, status, type, CompareID.GetID(assigningAgent), descriptionCode, ierror, context))
					return false;

				// A new guid is offered to the procedure, and the value the procedure returns
				// replaces it in guid.
				guid = Magic.GetMagicGuid();
				if (!Procedures.iServiceInteractionsForwardExternalCreate.SingleResultString(context.connection,
					CompareID.StringID(this), guid, ref guid, ierror, context)) {
					return false;
				}

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetPlainBodyQuoted = "GetPlainBodyQuoted";
		/// <summary>
		/// Builds a quoted plain-text reply body. Questions are attributed as "name &lt;email&gt;"
		/// from the customer; compositions with a response use the response's from-address; all
		/// others get an empty attribution. The plain quote always uses the creation timeStamp.
		/// </summary>
		public bool GetPlainBodyQuoted(ref string body, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetPlainBodyQuoted);
			try {
				// Refresh first so bodies, email and composition are current before choosing text
				// and attribution.
				if (!context.connection.CheckRefresh(ierror, context, this)) {
					return false;
				}
				
				if (!GetBestPlainBody(ref body, ierror, context)) {
					return false;
				}
				
				string nameEmail = "";
				Kind kind = InteractionKind();
				if (kind == Kind.Question) {
					string name = "";
					string email = "";
					if (!Customer.ContactName(this, "Customer ", ref email, ref name, ierror, context))
						return false;
					nameEmail = name + " <" + email + ">";
				}
				else if (composition != null && composition.response != null) {
					nameEmail = composition.response.fromAddress;
				}

				body = Message.QuoteBody(body, nameEmail, timeStamp);
				
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
		
		static string nameGetThePlainBody = "GetThePlainBody";
		/// <summary>
		/// Uses the first "plain" body only; a failed read of it returns false instead of trying
		/// another. Without any plain body, text keeps the caller's value, then null becomes "".
		/// </summary>
		public bool GetThePlainBody(ref string text, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetThePlainBody);
			try {
				foreach (Body body in bodies) {
					if (CompareID.SameID(body.type, "plain")) {
						if (body.GetText(ref text, ierror, context)) {
							break;
						}
						return false;
					}
				}
				text = Sample.Pointer.KeepNotNull(text);
				// Caps the text at 5,000,000 characters; longer bodies are cut to that prefix.
				if (text.Length > 5000000) {
					text = text.Substring(0, 5000000);
				}
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetBestPlainBody = "GetBestPlainBody";
		/// <summary>
		/// Returns the plain body when it is non-empty. Otherwise it converts the HTML body to
		/// plain text, so an interaction with only HTML still yields text.
		/// </summary>
		public bool GetBestPlainBody(ref string body, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetBestPlainBody);
			try {
				if (!GetThePlainBody(ref body, ierror, context)) {
					return false;
				}
				if (!Compare.Empty(body)) {
					return true;
				}

				string html = null;
				if (!GetTheHtmlBody(ref html, ierror, context)) {
					return false;
				}

				body = Message.CreatePlainBody(html);
				body = Sample.Pointer.KeepNotNull(body);
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetHtmlBodyQuoted = "GetHtmlBodyQuoted";
		/// <summary>
		/// HTML counterpart of GetPlainBodyQuoted. The attribution rules are the same, but an
		/// answer with a resolved time is dated by that time, formatted with DateTime.ToString in
		/// the current culture.
		/// </summary>
		public bool GetHtmlBodyQuoted(ref string bodyHtml, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetHtmlBodyQuoted);
			try {
				if (!context.connection.CheckRefresh(ierror, context, this)) {
					return false;
				}
				
				if (!GetBestHtmlBody(ref bodyHtml, ierror, context)) {
					return false;
				}

				string nameEmail = "";
				Kind kind = InteractionKind();
				if (kind == Kind.Question) {
					string name = "";
					string email = "";
					if (!Customer.ContactName(this, "Customer ", ref email, ref name, ierror, context))
						return false;
					nameEmail = name + " <" + email + ">";
				}
				else if (composition != null && composition.response != null) {
					nameEmail = composition.response.fromAddress;
				}

				DateTime dateTime;
				if (kind == Kind.Answer && resolvedTime != null) {
					dateTime = (DateTime)resolvedTime;
				}
				else {
					dateTime = timeStamp;
				}
				bodyHtml = Message.QuoteBodyHtml(bodyHtml, nameEmail, dateTime.ToString());

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
		
		static string nameGetTheHtmlBody = "GetTheHtmlBody";
		/// <summary>
		/// Same first-match and 5,000,000-character rules as GetThePlainBody, followed by
		/// sanitizing with the Ganss.Xss HtmlSanitizer.
		/// </summary>
		public bool GetTheHtmlBody(ref string text, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetTheHtmlBody);
			try {
				foreach (Body body in bodies) {
					if (CompareID.SameID(body.type, "html")) {
						if (body.GetText(ref text, ierror, context)) {
							break;
						}
						return false;
					}
				}
				text = Sample.Pointer.KeepNotNull(text);
				if (text.Length > 5000000) {
					text = text.Substring(0, 5000000);
				}

				// On outgoing strip out all script tags and elements (for the case when we try to send a legacy message with javascript)
				HtmlSanitizer sanitizer = new HtmlSanitizer();
				// Allowing the cid scheme keeps inline image references to attachments by content
				// ID when the sanitizer cleans the HTML.
				sanitizer.AllowedSchemes.Add("cid");
				text = sanitizer.Sanitize(text);

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetBestHtmlBody = "GetBestHtmlBody";
		/// <summary>
		/// Returns the HTML body with style blocks removed when it is non-empty. Otherwise it
		/// builds HTML from the plain body, so a plain-only interaction still yields HTML.
		/// </summary>
		public bool GetBestHtmlBody(ref string bodyHtml, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetBestHtmlBody);
			try {
				if (!GetTheHtmlBody(ref bodyHtml, ierror, context)) {
					return false;
				}
				if (!Compare.Empty(bodyHtml)) {
					// The Singleline regex is lazy, so each style block is removed on its own and
					// content between several style blocks is kept.
					bodyHtml = System.Text.RegularExpressions.Regex.Replace(bodyHtml, "<style>.*?</style>", "", System.Text.RegularExpressions.RegexOptions.Singleline);
					return true;
				}

				string text = null;
				if (!GetThePlainBody(ref text, ierror, context)) {
					return false;
				}

				bodyHtml = Message.CreateHtmlBody(text);
				bodyHtml = Sample.Pointer.KeepNotNull(bodyHtml);
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// First body of the given type, or null when there is none.
		/// </summary>
		public Body GetBody(string type) {
			return bodies.Find(delegate(Body body) {
				return CompareID.SameID(body.type, type);
			});
		}
		
		static string nameAddBody = "AddBody";
		/// <summary>
		/// Empty text stores nothing and counts as success. Otherwise a body row is created, and
		/// its new bodyID is written straight into the Body before it is added locally.
		/// </summary>
		public bool AddBody(string text, string type, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameAddBody);
			try {
				if (CompareID.EmptyID(text)) {
					return true;
				}
				var body = new Body();
				body.type = type;
				if (!Procedures.iServiceInteractionsBodiesAdd.SingleResultString(context.connection,
					CompareID.StringID(interactionID), text, type, ref body.bodyID,
					ierror, context)) {
					return false;
				}
				bodies.Add(body);
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
		
		static string nameModifyBody = "ModifyBody";
		/// <summary>
		/// Edits the body of a type in place when it is a body row. A missing body or a file-backed
		/// one is replaced by a new body row through AddBody, so the file itself is only dropped
		/// from the local list. Empty text deletes an existing row.
		/// </summary>
		public bool ModifyBody(string text, string type, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameModifyBody);
			try {
				Body body = GetBody(type);
				if (body == null || CompareID.NotEmpty(body.fileID)) {
					if (body != null) {
						bodies.Remove(body);
					}
					return AddBody(text, type, ierror, context);
				}
				if (CompareID.EmptyID(text)) {
					// Delete this body.
					if (!Procedures.iServiceInteractionsBodiesDelete.NoResult(context.connection, CompareID.StringID(body.bodyID), ierror, context)) {
						return false;
					}
					bodies.Remove(body);
				}
				else {
					// Update
					if (!Procedures.iServiceInteractionsBodiesModify.NoResult(context.connection, CompareID.StringID(body.bodyID), text, ierror, context)) {
						return false;
					}
				}
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameDelete = "Delete";
		/// <summary>
		/// Deletes unsent compositions tied to this interaction, then the interaction itself, then
		/// writes a deletion audit with segment name, subject and user description. The audit uses
		/// fields already in memory, so it can run after the rows are gone.
		/// </summary>
		public bool Delete(Contact callingAgent, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameDelete);
			try {
				{
					Sample.StringSet compositions = new Sample.StringSet();
					// Composition IDs are collected first, and the deletes run only after this
					// reader has been disposed.
					using (Invocation inv = Procedures.iServiceInteractionsCompositionsFindUnsent.Invoke(context.connection,
						CompareID.StringID(this),
						CompareID.StringID(context.tenant.statuses.statusUnsent),
						ierror, context)) {
						if (inv == null) return false;
						while (inv.Read()) {
							string compositionID = inv.GetString(0);
							compositions.Add(compositionID);
						}
					}
					foreach (string compositionID in compositions.Items) {
						if (!Procedures.iServiceInteractionsDelete.NoResult(context.connection, 
								CompareID.StringID(compositionID), ierror, context)) {
							return false;
						}
					}
				}
				
				if (!Procedures.iServiceInteractionsDelete.NoResult(context.connection, CompareID.StringID(this), ierror, context)) return false;

				string segmentName = null;
				if (!context.tenant.segments.GetSegmentName(segmentID, ref segmentName, ierror, context)) {
					return false;
				}
				
				// The audit uses local DateTime.Now, unlike the status setters, which use
				// Time.CurrentTime.
				DateTime timeStamp = DateTime.Now;
				string subject = null;
				if (!GetSubject(ref subject, ierror, context)) {
					return false;
				}
				if (!Procedures.iServiceDeletionAuditAdd.NoResult(context.connection, timeStamp,
					CompareID.StringID(callingAgent), CompareID.StringID(this), "Interaction",
					segmentName, subject, context.UserDescription(), ierror, context)) {
					return false;
				}
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameAddAttachments = "AddAttachments";
		/// <summary>
		/// Stores each upload as a new file, reduces its name to the last path segment, and links
		/// it unless an attachment with the same name and file ID already exists. The first failure
		/// stops the loop, leaving earlier uploads attached.
		/// </summary>
		public bool AddAttachments(List<AttachmentUpload> list, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameAddAttachments);
			try {
				foreach (AttachmentUpload attachment in list) {
					string fileID = null;
					if (!context.tenant.files.CreateFileBinary(attachment.contents, ref fileID, ierror, context)) {
						return false;
					}
					// The last backslash or slash marks the end of the path. For "dir\sub/a.pdf"
					// the index is 7 and the name becomes "a.pdf"; a name with neither keeps -1
					// and stays unchanged.
					int backslashIndex = Math.Max(attachment.name.LastIndexOf("\\"), attachment.name.LastIndexOf("/"));
					if (backslashIndex > -1) {
						attachment.name = attachment.name.Substring(backslashIndex+1);
					}
					bool attachmentExists = false;
					if (!FindAttachment(attachment.name, fileID, ref attachmentExists, ierror, context)) {
						return false;
					}
					if (!attachmentExists) {
						if (!AddAttachment(attachment.name, attachment.contentID, attachment.mimeType, fileID, ierror, context)) {
							return false;
						}
					}
				}
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
		
		static string nameGetInteractionMailboxIDs = "_GetInteractionMailbox";
		/// <summary>
		/// Climbs from the given interaction through its parents, looking for an email whose
		/// mailbox belongs to segmentID, and returns the first match. Without a match it falls back
		/// to the segment's default mailbox, and a segment without one is a user error.
		/// </summary>
		public static bool _GetInteractionMailbox(Interaction interaction, string segmentID, ref Mailbox mailbox, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetInteractionMailboxIDs);
			try {
				while (interaction != null) {
					if (interaction.email != null) {
						string mailboxID = null;
						if (!interaction.email.GetMailbox(ref mailboxID, ierror, context)) {
							return false;
						}
						if (!context.tenant.mailboxes.LoadMailbox(mailboxID, ref mailbox, ierror, context)) {
							return false;
						}
						// A mailbox from another segment is not returned; the walk goes on to the
						// parent, and that mailbox is later replaced by the fallback.
						if (CompareID.SameID(mailbox.segmentID, segmentID)) {
							return true;
						}
					}
					if (!context.tenant.interactions.LookForInteraction(interaction.parentID, ref interaction, ierror, context)) {
						return false;
					}
				}
				Segment segment = null;
				if (!context.tenant.segments.LoadSegment(segmentID, ref segment, ierror, context)) {
					return false;
				}
				if (!context.tenant.mailboxes.LookForMailbox(segment.mailboxID, ref mailbox, ierror, context)) {
					return false;
				}
				if (mailbox == null) {
					return ierror.UserError(context, string.Format("Segment '{0}' has no default mailbox specified.", segment.name));
				}
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameEmailResponseToCustomer = "EmailResponseToCustomer";
		/// <summary>
		/// Sends this composition to the customer through the given or the looked-up mailbox. User
		/// errors from lookup or validation end the call with true, so callers must check the
		/// IError for user errors as well as the return value.
		/// </summary>
		public bool EmailResponseToCustomer(bool isMassUpdate, string customerID, Mailbox mailbox, string destEmail,
				string CC, string BCC,
				IError ierror, Context caller) {
			Context context = new Context(caller, ref nameEmailResponseToCustomer);
			try {
				if (mailbox == null) {
					if (!_GetInteractionMailbox(this, segmentID, ref mailbox, ierror, context)) return false;
				}
				if (ierror.HaveUserError()) return true;
				
				// A mailbox without a Reply-To address cannot send and is reported as a user error
				// naming its ID.
				if (mailbox.replyTo == null || mailbox.replyTo.Length < 1) {
					return ierror.UserError(context, "Mailbox Reply-To: setting is not configured. ID: {0}", mailbox.mailboxID);
				}
				
				// In a mass update an empty destination is filled with the thread's source address
				// from SourceEmail.
				if (isMassUpdate && Compare.Comp(destEmail, "")) {
					if (!SourceEmail(ref destEmail, ierror, context)) return false;
				}

				if (!Contacts.ValidateEmailAddress(destEmail, customerID, ierror, context)) return false;
				if (ierror.HaveUserError()) return true;
				
				// The composition field is used without a null check, so this must only be called
				// on interactions that have a composition.
				if (!composition.SendComposition(mailbox, mailbox.PrettyReplyTo(false), destEmail, CC, BCC,
					null, 
					true, null, null, null, ierror, context)) {
					return false;
				}

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		/// <summary>
		/// Trims CC and BCC to null when blank. A non-empty list needs the matching CC or BCC right
		/// unless externalAgentAccess is set. Address validation may rewrite the string through
		/// ref.
		/// </summary>
		public static bool ValidateCCBCC(AccessRights.Right.List accessRights, bool externalAgentAccess, ref string cc, ref string bcc, IError ierror, Context context) {
			cc = Sample.Pointer.TrimOrNull(cc);
			bcc = Sample.Pointer.TrimOrNull(bcc);
			if (CompareID.NotEmpty(cc)) {
				if (!externalAgentAccess && !accessRights.Has(context.tenant.accessRights.rightTabMessageQueueCC.right)) {
					return ierror.UserError(context, "Use of CC not allowed.");
				}
				if (!EmailAddresses.ValidateAddresses(ref cc, "CC", false, ierror, context)) {
					return false;
				}
				// A user error from CC validation stops the call before BCC is checked.
				if (ierror.HaveUserError()) return true;
			}
			if (CompareID.NotEmpty(bcc)) {
				if (!externalAgentAccess && !accessRights.Has(context.tenant.accessRights.rightTabMessageQueueBCC.right)) {
					return ierror.UserError(context, "Use of BCC not allowed.");
				}
				if (!EmailAddresses.ValidateAddresses(ref bcc, "BCC", false, ierror, context)) {
					return false;
				}
				ierror.HaveUserError();
				return true;
			}
			return true;
		}

		static string nameTryCopyAttachment = "TryCopyAttachment";
		/// <summary>
		/// Copies another interaction's attachment onto this one. An attachment without a file has
		/// its data stored as a new file first. When it has no data, nothing is copied and the call
		/// still succeeds.
		/// </summary>
		public bool TryCopyAttachment(InteractionAttachment attachment, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameTryCopyAttachment);
			try {
				string fileID = attachment.fileID;
				if (fileID == null) {
					byte[] attachmentData = null;
					if (!attachment.TryGetData(ref attachmentData, ierror, context)) {
						return false;
					}
					if (attachmentData == null) 
						return true;
					if (!context.tenant.files.CreateFileBinary(attachmentData, ref fileID, ierror, context))
						return false;
				}
				// The name falls back from fileName to name to "Inline Image". AddAttachment skips
				// the link when contentID and fileID already match an existing attachment.
				if (!AddAttachment(Sample.Pointer.KeepNotNull(attachment.fileName, Sample.Pointer.KeepNotNull(attachment.name, "Inline Image")), attachment.contentID,
					attachment.mimeType, 
					fileID, ierror, context)) {
					return false;
				}
			
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
		
		static string nameFinalizeComposition = "FinalizeComposition";
		/// <summary>
		/// Builds the final text and HTML of this composition from form arguments and saves them
		/// with the current subject and private note. It then copies over parent image attachments
		/// that the HTML references. Bodies are saved before attachments are copied.
		/// </summary>
		public bool FinalizeComposition(FormMaker.Block arguments, Contact callingAgent, string websiteID, string customerID, string emailAddress, Sample.StringSet accessibleSegmentIDs, bool onlyPlain, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameFinalizeComposition);
			try {
				if (composition == null) {
					return ierror.InternalError(context, "Interaction is not a composition.");
				}
				
				string bodyText = null;
				string bodyHtml = null;
				if (!InteractionComposition.GetFinalizeComposition(
						arguments, callingAgent, this, accessibleSegmentIDs, true,
						onlyPlain,
						ref bodyText, ref bodyHtml, ierror, context
					)) {
					return false;
				}
				
				string privateNote = null;
				if (!composition.GetPrivateNote(ref privateNote, ierror, context)) return false;
				
				List<InteractionAttachment> inheritedAttachments = new List<InteractionAttachment>();
				// Collects parent attachments that bodyHtml refers to; the list may stay empty.
				if (!InteractionComposition.InheritImageAttachments(parentID, bodyHtml, inheritedAttachments, ierror, context)) return false;

				if (!composition.Modify(composition.subject, bodyText, bodyHtml, privateNote, ierror, context)) return false;
				
				foreach (InteractionAttachment attachment in inheritedAttachments) {
					if (!TryCopyAttachment(attachment, ierror, context)) {
						return false;
					}
				}

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetWaitTime = "GetWaitTime";
		/// <summary>
		/// Splits time since creation into customer waiting time and chat time by walking status
		/// audits in order. Waiting covers the intervals before an agent is assigned; chat time
		/// covers those after. The first status other than chat-waiting or chat-in-progress ends
		/// the walk.
		/// </summary>
		public bool GetWaitTime(ref int waitTimeMS, ref int chatTimeMS, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetWaitTime);
			try {
				if (!context.connection.CheckRefresh(ierror, context, statusAudit)) {
					return false;
				}

				DateTime timeStamp = this.timeStamp;
				string agentID = null;
				TimeSpan customerWaitingTime = new TimeSpan(0);
				TimeSpan chatTime = new TimeSpan(0);
				bool chatEnded = false;
				// Example: created 10:00, audits at 10:02 (waiting, no agent), 10:05 (in progress,
				// agent set) and 10:20 (closed). Waiting is 2+3 minutes, chat is 15 minutes, and
				// the close ends the walk, giving 300000 and 900000 ms.
				foreach (StatusAuditRecord audit in statusAudit.records) {
					// Each interval is charged by the assignment recorded at its start, taken from
					// the previous audit.
					if (agentID == null) {
						customerWaitingTime += audit.timeStamp - timeStamp;
					}
					else {
						chatTime += audit.timeStamp - timeStamp;
					}
					if (CompareID.DiffID(audit.statusName, Statuses.nameChatInProgres) && CompareID.DiffID(audit.statusName, Statuses.nameChatWaiting)) {
						chatEnded = true;
						break;
					}
					timeStamp = audit.timeStamp;
					agentID = audit.assignedToID;
				}
				// If the walk ran off the end while still chatting or waiting, the open interval
				// up to now is added. After a break, nothing more is added.
				if (!chatEnded && agentID == null) {
					customerWaitingTime += Time.CurrentTime() - timeStamp;
				}
				else if (!chatEnded) {
					chatTime += Time.CurrentTime() - timeStamp;
				}

				waitTimeMS = (int)customerWaitingTime.TotalMilliseconds;
				chatTimeMS = (int)chatTime.TotalMilliseconds;
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetAttachments = "GetAttachments";
		/// <summary>
		/// Appends to the caller's list. An email gets a special "Original Message.eml" entry
		/// first, then one entry follows per attachment. A name falls back from fileName to name to
		/// "attachment".
		/// </summary>
		public bool GetAttachments(List<AttachmentList> attachments, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetAttachments);
			try {
				if (email != null) {
					AttachmentList attachment = new AttachmentList();
					attachment.attachmentID = AttachmentList.specialFileEmail;
					attachment.name = "Original Message.eml";
					attachments.Add(attachment);
				}
				foreach (InteractionAttachment interactionAttachment in attachmentsByID.Values) {
					// Refreshing loads the attachment's file name, name and content ID before they
					// are copied.
					if (!context.connection.CheckRefresh(ierror, context, interactionAttachment)) {
						return false;
					}
					AttachmentList attachment = new AttachmentList();
					attachment.attachmentID = interactionAttachment.attachmentID;
					attachment.interactionID = interactionID;
					attachment.name = Sample.Pointer.KeepNotNull(interactionAttachment.fileName, Sample.Pointer.KeepNotNull(interactionAttachment.name, "attachment"));
					attachment.contentID = interactionAttachment.contentID;
					attachments.Add(attachment);
				}

				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameSetInitialCustomerEmailStatus = "SetInitialCustomerEmailStatus";
		/// <summary>
		/// Routes an incoming customer reply. A parent waiting for a reply from this same customer
		/// goes back to sent. The reply is queued to the parent's agent when that agent is in the
		/// same segment and has the top message-queue right. If that agent is logged out and has
		/// their inbox emptied on logout, the reply becomes unassigned.
		/// </summary>
		public bool SetInitialCustomerEmailStatus(string descriptionCode, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameSetInitialCustomerEmailStatus);
			try {
				// Only replies matter: non-email interactions and thread roots keep their status.
				if (email == null || IsThreadRoot()) {
					return true;
				}

				Interaction parent = null;
				if (!context.tenant.interactions.LoadInteraction(parentID, ref parent, ierror, context)) {
					return false;
				}
				Statuses.Status parentStatus = parent.status;
				Contact parentResponder = null;
				if (parentResponder == null && !context.tenant.contacts.LookForContact(parent.assignedToID, ref parentResponder, ierror, context)) {
					return false;
				}
				// The parent's resolver is used only when the parent has no assigned contact.
				if (parentResponder == null && !context.tenant.contacts.LookForContact(parent.resolvedByID, ref parentResponder, ierror, context)) {
					return false;
				}
				// Customer identity is compared by object reference, so this relies on both
				// interactions holding the same cached Contact.
				if (parentStatus == context.tenant.statuses.statusSentWaitingReply && Customer == parent.Customer) {
					using (new SubContext(context, string.Format("Expecting Response Received {0}", parent.interactionID))) {
						if (!parent.SetStatus(parent.topicID, null, context.tenant.statuses.statusSent,
							parent.type, null, descriptionCode, ierror, context)) {
							return false;
						}
					}
				}
				
				if (parentResponder != null &&
						CompareID.SameID(segmentID, parent.segmentID)) {
					if (!context.connection.CheckRefresh(ierror, context, parentResponder)) {
						return false;
					}
					if (!context.connection.CheckRefresh(ierror, context, context.tenant.accessRights)) {
						return false;
					}
					ContactType contactType = null;
					// The contact type is loaded only for agents. The condition below checks
					// agentInfo first, so contactType is never read while null.
					if (parentResponder.agentInfo != null) {
						if (!context.tenant.contactTypes.LoadContactType(parentResponder.typeID, ref contactType, ierror, context)) {
							return false;
						}
					}
					if (parentResponder.agentInfo != null &&
							contactType.rightIDs.Has(context.tenant.accessRights.rightTabTopMessageQueue.right.rightID)) {
						using (new SubContext(context, string.Format("To Parent's ({0}) Agent", parent.interactionID))) {
							if (!SetStatus(topicID, parentResponder.contactID, context.tenant.statuses.statusQueued, type,
								null, descriptionCode, ierror, context)) {
								return false;
							}
							bool agentWillRecieveIt = true;
							if (!parentResponder.LoadSessionInfo(ierror, context)) {
								return false;
							}
							// An inactive session alone does not unassign; the agent's
							// empty-inbox-on-logout option must also be set.
							if (!parentResponder.agentInfo.session.isActive) {
								bool inboxEmptyedWhenLoggedOut = false;
								if (!parentResponder.EmptyInboxWhenLoggedOut(ref inboxEmptyedWhenLoggedOut, ierror, context)) {
									return false;
								}
								if (inboxEmptyedWhenLoggedOut) {
									agentWillRecieveIt = false;
								}
							}
							if (!agentWillRecieveIt) {
								using (new SubContext(context, string.Format("Agent Unavailable"))) {
									if (!SetStatus(topicID, null, context.tenant.statuses.statusUnassigned, type,
										null, descriptionCode, ierror, context)) {
										return false;
									}
								}
							}
						}
					}
				}
				
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		static string nameGetPropertiesSummary = "GetPropertiesSummary";
		/// <summary>
		/// Lists every case and message property visible to the agent through their segment access,
		/// flattened across groups into SetProperty entries. Each value list is copied. When no
		/// group holds properties, the caller's list is left untouched.
		/// </summary>
		public static bool GetPropertiesSummary(Interaction interaction, string agentID, ref List<Properties.SetProperty> properties, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetPropertiesSummary);
			try {
				Contact agent = null;
				if (!context.tenant.contacts.LookForContact(agentID, ref agent, ierror, context)) {
					return false;
				}
				Sample.StringSet segmentsAccess = new Sample.StringSet();
				if (!agent.GetAllSegmentAccess(segmentsAccess, ierror, context)) {
					return false;
				}
				Interaction.Kind kind = Kind.Answer;
				// The interaction's type must be loaded, since its type ID is read here without a
				// null check.
				if (!InteractionKind(interaction.type.typeID, ref kind, ierror, context)) {
					return false;
				}
				List<Properties.PropertyGroup> allProperties = new List<Properties.PropertyGroup>();
				if (!Properties.GetCaseProperties(
						interaction, segmentsAccess,
						true, false, true,
						allProperties, ierror, context)) {
					return false;
				}
				if (!Properties.GetMessageProperties(
						interaction, segmentsAccess,
						true, false, true,
						allProperties, ierror, context)) {
					return false;
				}

				foreach (Properties.PropertyGroup group in allProperties) {
					foreach (Properties.Property p in group.properties) {
						Properties.SetProperty sp = new Properties.SetProperty {
							propertyID = p.propertyID,
							values = new List<Properties.PropertyValue>(p.values),
						};
						properties = String.NotNull<Properties.SetProperty>(properties);
						properties.Add(sp);
					}
				}
				return true;
			}
			catch (Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
