/*
 * Handles the draft (composition) side of an interaction: creating its record and bodies, editing
 * subject and bodies, rendering the final text, and queuing it for SMTP delivery. Creation runs
 * CreateComposition, then _MakeCompositionFull, which gets a new interaction ID, then
 * MakeCompositionRecord, which writes the database row, caches an Interaction and adds tags, then
 * three AddBody calls, an optional subject prefix through Modify, and finally AddAttachments.
 * Sending runs SendComposition, which reads the bodies, then _QueueSmtpMessage, which inserts the
 * outgoing row and publishes a tenant notification, then MakeSent, which records the response.
 * Bodies are kept on the owning Interaction under the keys "plain", "html" and "note".
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Web.Script.Serialization;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.MessageParse;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Holds the composition state of one owning Interaction. All body text is stored on that
	/// owner; this object keeps only the subject and the response or question records created from
	/// it.
	/// </summary>
	public class InteractionComposition
	{
		public InteractionComposition(Interaction owner)
		{
			interaction = owner;
		}

		/////////////////
		// Properties
		/////////////////

		public Interaction interaction;
		/// <summary>
		/// In-memory copy of the stored subject. It is updated only after a successful database
		/// write, so ModifySubject can compare against it to skip unchanged writes.
		/// </summary>
		public string subject;
		/// <summary>
		/// Set by MakeSent once the response row exists; question is set the same way by
		/// MakeQuestion.
		/// </summary>
		public InteractionResponse response;
		public InteractionQuestion question;
		public InteractionFindAnswer findAnswer;

		/////////////////
		// Methods
		/////////////////

		static string nameModify = "InteractionComposition.Modify";
		/// <summary>
		/// Writes the three bodies first and the subject last, passing true as the flag where
		/// ModifySubject passes false. If any body write fails, the method returns before the
		/// subject is written or cached.
		/// </summary>
		public bool Modify(string subject, string body, string bodyHtml, string note, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameModify);
			try
			{
				if (!interaction.ModifyBody(body, "plain", ierror, context)) return false;
				if (!interaction.ModifyBody(bodyHtml, "html", ierror, context)) return false;
				if (!interaction.ModifyBody(note, "note", ierror, context)) return false;
				if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsCompositionsModify.NoResult(context.connection, SolriVan.CompareID.StringID(interaction), subject, true, ierror, context))
					return false;

				this.subject = subject;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameModifySubject = "InteractionComposition.ModifySubject";
		/// <summary>
		/// No database call is made when the new subject compares equal to the cached one, so
		/// repeated saves of the same subject cost nothing.
		/// </summary>
		public bool ModifySubject(string subject, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameModifySubject);
			try
			{
				if (!SolriVan.Compare.Comp(subject, this.subject))
				{
					if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsCompositionsModify.NoResult(context.connection, SolriVan.CompareID.StringID(interaction), subject,
						false, ierror, context)) return false;

					this.subject = subject;
				}

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameMakeSent = "InteractionComposition.MakeSent";
		/// <summary>
		/// Records the sent response in the database, then mirrors the same values in a new
		/// InteractionResponse that replaces any earlier one. Whether the response counts as an
		/// auto-response comes only from autoResponseID: null or empty gives false, and any other
		/// value gives true.
		/// </summary>
		public bool MakeSent(string smtpMessageID, string fromAddress, string destEmail,
			string CC, string BCC, string autoResponseID, bool wasToCustomer, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameMakeSent);
			try
			{
				if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsResponsesCreate.NoResult(context.connection, SolriVan.CompareID.StringID(interaction), SolriVan.CompareID.StringID(smtpMessageID),
					destEmail, CC, BCC, SolriVan.CompareID.StringID(autoResponseID), SolriVan.CompareID.NotEmpty(autoResponseID), wasToCustomer, fromAddress, ierror, context))
					return false;

				// The in-memory response is built only after the database insert succeeds, so a
				// failed insert leaves the previous response in place.
				this.response = new InteractionResponse(this);
				this.response.fromAddress = fromAddress;
				this.response.destEmailAddress = destEmail;
				this.response.CC = CC;
				this.response.BCC = BCC;
				this.response.autoResponseID = autoResponseID;
				this.response.wasToCustomer = wasToCustomer;
				this.response.isAutoResponse = SolriVan.CompareID.NotEmpty(autoResponseID);

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameMakeQuestion = "InteractionComposition.MakeQuestion";
		/// <summary>
		/// Creates the question row for this interaction, then attaches an InteractionQuestion that
		/// holds the sender address.
		/// </summary>
		public bool MakeQuestion(string fromEmail, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameMakeQuestion);
			try
			{
				if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsQuestionsCreate.NoResult(context.connection, SolriVan.CompareID.StringID(interaction), fromEmail, ierror, context))
					return false;

				this.question = new InteractionQuestion(this);
				question.fromEmail = fromEmail;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameQueueSmtpMessage = "InteractionComposition.QueueSmtpMessage";
		/// <summary>
		/// Inserts an outgoing message row and returns the database-assigned messageID. It then
		/// publishes a summary of that row on the tenant's "/smtpout/" channel. The interaction is
		/// passed so its attachments can be linked, and the contact, agent and mailing are passed
		/// as personalization references. The notification is sent only after the insert succeeds.
		/// </summary>
		public static bool _QueueSmtpMessage(Mailbox mailbox, 
			string from, string to, 
			string CC, string BCC, 
			string subject,
			string bodyPlain, string bodyHtml, 
			Interaction interactionWithAttachments, Contact personalizationContact, Contact personalizationAgent, MassMailingSent mailing, 
			string refString, ref string messageID, 
			IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameQueueSmtpMessage);
			try
			{
				// Cleared first, so a caller that receives false never sees a stale ID from an
				// earlier call.
				messageID = null;
				// Each CR and each LF becomes a space so the subject stays on one line; for
				// example "Re:\r\nOrder" becomes "Re:  Order" with two spaces.
				subject = Sample.Pointer.KeepNotNull(subject).Replace('\r', ' ').Replace('\n', ' ');
				// Empty bodies are stored as zero-length arrays rather than as gzip output of an
				// empty string.
				byte[] bodyPlainGz = SolriVan.CompareID.EmptyID(bodyPlain) ? new byte[] { } : Text.GZip(bodyPlain);
				byte[] bodyHtmlGz = SolriVan.CompareID.EmptyID(bodyHtml) ? new byte[] { } : Text.GZip(bodyHtml);
				// One timestamp is captured and used for both the database row and the published
				// notice, so the two agree.
				DateTime intended = Time.CurrentTime();


				if (!SolriVan.Shared.iService.Database.Procedures.iServiceSmtpOutCreate.SingleResultString(context.connection,
					SolriVan.CompareID.StringID(mailbox), from, to, CC, BCC, subject, bodyPlainGz, bodyHtmlGz,
					SolriVan.CompareID.StringID(interactionWithAttachments), SolriVan.CompareID.StringID(personalizationContact), SolriVan.CompareID.StringID(personalizationAgent), SolriVan.CompareID.StringID(mailing),
					intended, refString, ref messageID, ierror, context)) 
					return false;

				var obj = new SolriVan.Shared.iService.Objects.FormMaker.AdminSmtpOut.SmtpOutList();
				obj.messageID = messageID;
				obj.intended = intended;
				// The "o" round-trip format gives an ISO 8601 UTC string that subscribers can
				// parse without knowing the server's time zone.
				obj.intendedUtc = intended.ToUniversalTime().ToString("o");
				obj.interactionID = SolriVan.CompareID.GetID(interactionWithAttachments);
				obj.contactID = SolriVan.CompareID.GetID(personalizationContact);
				obj.subject = subject;
				obj.to = to;
				// The channel name includes the tenant ID, so only that tenant's subscribers
				// receive the notice.
				FM.WebSync.Server.WebSyncServer.Publish("/smtpout/" + context.tenant.tenantID,
					FM.Json.Serialize(obj));

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		// assumes that composition is synchronous with DB
		static string nameSendComposition = "InteractionComposition.SendComposition";
		public bool SendComposition(Mailbox mailbox, 
			string compositionFromAddress, string recipientList, string CC, string BCC, 
			string autoResponseID, 
			bool isToCustomer,
			Contact personalizationContact, Contact personalizationAgent, MassMailingSent personalizationMailing,
			IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSendComposition);
			try
			{
				// Refreshes the interaction before reading its bodies and IDs, because the
				// reference string and subject prefix below depend on them.
				if (!context.connection.CheckRefresh(ierror, context, interaction)) return false;

				// For example, interactionID "123" with threadID "100" gives "123-100".
				string refString = string.Format("{0}-{1}", interaction.interactionID, interaction.threadID);
				string messageID = null;
				// this forces a re-load of the composition..
				Interaction.Body plain = interaction.GetBody("plain");
				string plainText = null;
				// A missing body leaves the text null, and _QueueSmtpMessage then stores it as an
				// empty array.
				if (plain != null && !plain.GetText(ref plainText, ierror, context)) return false;
				Interaction.Body html = interaction.GetBody("html");
				string htmlText = null;
				if (html != null && !html.GetText(ref htmlText, ierror, context)) return false;

				// doQueue QUEUE the message instead of sending it, so that we can update the database with the message id 
				if (!_QueueSmtpMessage(mailbox,
						compositionFromAddress, recipientList, CC, BCC,
						subject, plainText, htmlText,
						interaction, personalizationContact, personalizationAgent, personalizationMailing,
						refString, ref messageID, ierror, context))
					return false;
				// we have to record the AutoResponseID here because the 'lock' on the composition is released 
				// queueing the message, so we can not do it after sending
				if (!MakeSent(messageID, compositionFromAddress, recipientList, CC, BCC, autoResponseID, isToCustomer, ierror, context)) return false;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		/// <summary>
		/// Builds the subject with its thread reference for display or sending, without changing
		/// the stored subject: prefix, one space, subject.
		/// </summary>
		public string GetSubjectPrefixed()
		{
			return string.Format("{0} {1}", MessageParse.Subject.MakePrefix(interaction.threadID, interaction.interactionID), subject);
		}

		static string nameGetPlainBodyText = "InteractionComposition.GetPlainBodyText";
		/// <summary>
		/// When the interaction has no "plain" body, bodyText keeps whatever the caller passed in
		/// and the method still returns true.
		/// </summary>
		public bool GetPlainBodyText(ref string bodyText, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetPlainBodyText);
			try
			{
				Interaction.Body plain = interaction.GetBody("plain");
				if (plain != null && !plain.GetText(ref bodyText, ierror, context)) return false;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameGetHtmlBodyText = "InteractionComposition.GetHtmlBodyText";
		public bool GetHtmlBodyText(ref string bodyHtml, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetHtmlBodyText);
			try
			{
				Interaction.Body html = interaction.GetBody("html");
				if (html != null && !html.GetText(ref bodyHtml, ierror, context)) return false;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameGetPrivateNote = "InteractionComposition.GetPrivateNote";
		/// <summary>
		/// Reads the "note" body, which is stored beside the plain and HTML bodies but is not
		/// passed to _QueueSmtpMessage.
		/// </summary>
		public bool GetPrivateNote(ref string text, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetPrivateNote);
			try
			{
				Interaction.Body html = interaction.GetBody("note");
				if (html != null && !html.GetText(ref text, ierror, context)) return false;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameMakeCompositionRecord_ = "InteractionComposition.MakeCompositionRecord_";
		/// <summary>
		/// Writes the composition row, then builds the matching Interaction in memory and adds it
		/// to the tenant cache before filling its fields. Because the cached object is this same
		/// instance, later readers of the cache see the values set below. Tags are written one at a
		/// time, so a failure partway keeps the tags already added.
		/// </summary>
		public static bool MakeCompositionRecord(string interactionID,
			string customerID, string topicID, Interaction responseTo, Statuses.Status initialStatus, InteractionTypes.Type type, string[] tags,
			string subject, DateTime time,
			Contact agent, ref Interaction composition, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameMakeCompositionRecord_);
			try
			{
				context.UserDescription();

				if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsCompositionsCreate.NoResult(context.connection,
					SolriVan.CompareID.StringID(interactionID), subject, ierror, context))
					return false;

				composition = new Interaction(true);
				composition.interactionID = interactionID;
				context.tenant.cache.interactionsByID.Add(composition);

				// still the record will be used immediately, so we create it now

				string parentID = SolriVan.CompareID.GetID(responseTo);
				// A new thread starts at itself: with no responseTo, an interaction "200" gets
				// threadID "200"; replying to one in thread "100" gives threadID "100" and
				// parentID set to that interaction's ID.
				string threadID = (responseTo == null ? composition.interactionID : responseTo.threadID);
				composition.parentID = parentID;
				composition.threadID = threadID;
				composition.status = initialStatus;
				composition.type = type;
				composition.timeStamp = time;
				if (!context.tenant.contacts.LookForContact(customerID, ref composition.Customer, ierror, context)) return false;
				composition.topicID = topicID;
				if (!context.tenant.topics.LoadTopic(topicID, ref composition.topic, ierror, context)) return false;
				if (!context.tenant.topics.GetTopicSegmentID(topicID, ref composition.segmentID, ierror, context)) return false;

				composition.composition = new InteractionComposition(composition);
				composition.composition.subject = subject;

				// A null tags array is allowed and adds no tags.
				if (tags != null)
					foreach (string tag in tags)
					{
						if (!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsTagsAdd.NoResult(context.connection, SolriVan.CompareID.StringID(interactionID), tag, ierror, context))
							return false;
						composition.tags.Add(tag);
					}

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameMakeCompositionRecord = "InteractionComposition.MakeCompositionRecord";
		/// <summary>
		/// Overload that stamps the record with the current time and then stores the three bodies
		/// in the order plain, html, note.
		/// </summary>
		public static bool MakeCompositionRecord(string interactionID, 
			string customerID, string topicID, Interaction responseTo, Statuses.Status initialStatus, InteractionTypes.Type type, string[] tags, 
			string subject, string body, string bodyHtml, string note, 
			Contact agent, Contact assignTo, int magic, ref Interaction composition, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameMakeCompositionRecord);
			try
			{
				if (!MakeCompositionRecord(interactionID, customerID, topicID, responseTo, initialStatus, type, tags, subject,
					Time.CurrentTime(), agent, ref composition, ierror, context)) return false;

				// BODY
				if (!composition.AddBody(body, "plain", ierror, context)) return false;
				if (!composition.AddBody(bodyHtml, "html", ierror, context)) return false;
				if (!composition.AddBody(note, "note", ierror, context)) return false;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameMakeCompositionFull = "InteractionComposition.MakeCompositionFull";
		/// <summary>
		/// Unlike MakeCompositionRecord, this gets the interaction ID itself from
		/// Interactions.MakeInteractionBaseID, passing along status, type, agent, assignee,
		/// description code and magic. The same time value is used for both the base record and the
		/// composition record.
		/// </summary>
		public static bool _MakeCompositionFull(string customerID, string topicID, Interaction responseTo, Statuses.Status initialStatus, InteractionTypes.Type type, string[] tags, 
			string subject, string bodyPlain, string bodyHtml, string note, 
			DateTime time,
			Contact agent, Contact assignTo, string descriptionCode, int magic, ref Interaction composition, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameMakeCompositionFull, "Create Composition");
			try
			{
				string interactionID = null;
				if (!Interactions.MakeInteractionBaseID(customerID, topicID, responseTo, time, initialStatus, type, agent, assignTo, descriptionCode, magic, ref interactionID,
					ierror, context)) return false;

				if (!MakeCompositionRecord(interactionID, customerID, topicID, responseTo, initialStatus, type, tags, subject, time, agent, ref composition, ierror, context)) return false;

				// BODY
				if (!composition.AddBody(bodyPlain, "plain", ierror, context)) return false;
				if (!composition.AddBody(bodyHtml, "html", ierror, context)) return false;
				if (!composition.AddBody(note, "note", ierror, context)) return false;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameCreateComposition = "InteractionComposition.CreateComposition";
		/// <summary>
		/// Before any subject change, the composition is fully created and has its bodies. When the
		/// subject prefix is applied, Modify rewrites all three bodies with the same text and then
		/// the new subject. Attachments are added last, to the interaction that now exists.
		/// </summary>
		public static bool CreateComposition(string subject, string body, string bodyHtml, string note, List<AttachmentUpload> attachments, bool supressSubjectRef,
			string customerID, Interaction inResponseTo, string topicID, Statuses.Status initialStatus, InteractionTypes.Type type, string[] tags, Contact assignTo, string descriptionCode, int magic,
			Contact agent, AccessRights.Right.List accessRights,
			ref Interaction composition, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreateComposition);
			try
			{
				if (magic == 0) magic = -1; // creates on iService an interaction with a single history item

				if (!_MakeCompositionFull(customerID, topicID, inResponseTo, initialStatus, type, tags, subject,
					body, bodyHtml, note, Time.CurrentTime(),
					agent, assignTo, descriptionCode, magic,
					ref composition, ierror, context))
					return false;

				// The reference prefix is added unless suppression is both requested and allowed
				// by the caller's rights. For example, supressSubjectRef true without the
				// suppress-ref right still prefixes the subject.
				if (!supressSubjectRef || !accessRights.Has(context.tenant.accessRights.rightTabMessageQueueSuppressRef.right))
				{
					subject = string.Format("{0} {1}", MessageParse.Subject.MakePrefix(composition.threadID, composition.interactionID), subject);
					if (!composition.composition.Modify(subject, body, bodyHtml, note, ierror, context)) return false;
				}

				if (!composition.AddAttachments(attachments, ierror, context)) return false;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameGetFinalizeCompositionID = "FormMaker._GetFinalizeComposition(interactionID)";
		/// <summary>
		/// When no interaction is found for the ID, this returns true and leaves finalText and
		/// finalHtml unchanged.
		/// </summary>
		public static bool GetFinalizeComposition(Block arguments_,
			Contact callingAgent, string interactionID,
			StringSet accessibleSegmentIDs, bool createLinks, bool onlyPlain,
			ref string finalText, ref string finalHtml, 
			IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetFinalizeCompositionID);
			try
			{
				Interaction interaction = null;
				if (!context.tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, context)) return false;
				if (interaction == null) { return true; } // no composition so that we do nothing

				return GetFinalizeComposition(arguments_, callingAgent, interaction, accessibleSegmentIDs, createLinks, onlyPlain, ref finalText, ref finalHtml, ierror, context);
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameGetFinalizeComposition = "FormMaker._GetFinalizeComposition(interaction)";
		/// <summary>
		/// Renders a composition's body through FormMaker in a child scope that holds the customer,
		/// calling agent, link settings and segment IDs. Answers also get "answer", plus "question"
		/// loaded from the thread root when the answer is not the root itself; questions get
		/// "question". The HTML body is preferred. The plain body is used only when the HTML body
		/// is empty: with onlyPlain only finalText is produced, and otherwise the plain text is
		/// converted to HTML, rendered, and converted back to plain text.
		/// </summary>
		public static bool GetFinalizeComposition(Block arguments_,
			Contact callingAgent, Interaction interaction, 
			StringSet accessibleSegmentIDs, bool createLinks, bool onlyPlain,
			ref string finalText, ref string finalHtml, 
			IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetFinalizeComposition);
			try
			{
				if (interaction.composition == null) return ierror.InternalError(context, "Finalizing non-composition interaction.");

				// A new Block over the arguments keeps the SetLocal values below from leaking into
				// the caller's scope.
				Block localScope = new Block(arguments_); // local scope!
				localScope.SetLocal("accessibleSegmentIDs", accessibleSegmentIDs);
				localScope.SetLocal("customer", interaction.Customer);
				localScope.SetLocal("createLinks", createLinks);
				localScope.SetLocal("linkInteraction", interaction);
				localScope.SetLocal("callingAgent", callingAgent);

				if (interaction.InteractionKind() == Interaction.Kind.Answer)
				{
					localScope.SetLocal("answer", interaction);
					if (interaction.NotThreadRoot())
					{
						Interaction question = null;
						if (!context.tenant.interactions.LoadInteraction(interaction.threadID, ref question, ierror, context)) return false;
						localScope.SetLocal("question", question);
					}
				}
				else if (interaction.InteractionKind() == Interaction.Kind.Question)
					localScope.SetLocal("question", interaction);

				string compositionHtml = "";
				if (!interaction.composition.GetHtmlBodyText(ref compositionHtml, ierror, context)) return false;
				if (SolriVan.CompareID.NotEmpty(compositionHtml))
				{
					if (!FormMaker.FormMaker.Evaluate(compositionHtml, ref finalHtml, localScope, ierror, context)) return false;
					var sanitizer = new Ganss.Xss.HtmlSanitizer();
					// Allows the cid scheme so inline image references such as src="cid:img1"
					// survive sanitizing.
					sanitizer.AllowedSchemes.Add("cid");
					finalHtml = sanitizer.Sanitize(finalHtml);
					finalText = Message.CreatePlainBody(finalHtml);
				}
				else
				{
					string compositionText = "";
					if (!interaction.composition.GetPlainBodyText(ref compositionText, ierror, context)) return false;
					// An empty plain body as well as an empty HTML body means nothing to render,
					// so both outputs keep the values the caller passed in.
					if (SolriVan.Compare.Empty(compositionText)) return true;

					if (onlyPlain)
					{
						if (!FormMaker.FormMaker.EvaluatePlain(compositionText, ref finalText, localScope, ierror, context)) return false;
					}
					else
					{
						compositionHtml = SolriVan.String.NotNull(Message.CreateHtmlBody(compositionText));
						if (!FormMaker.FormMaker.Evaluate(compositionHtml, ref finalHtml, localScope, ierror, context)) return false;
						finalText = Message.CreatePlainBody(finalHtml);
					}
				}

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameInheritImageAttachments = "FormMaker.InheritImageAttachments";
		/// <summary>
		/// Adds to inlineImages each attachment of the parent interaction that the HTML body
		/// references by content ID. It does nothing when parentID is empty or bodyHtml is null.
		/// The list is appended to, not cleared first.
		/// </summary>
		public static bool InheritImageAttachments(string parentID, string bodyHtml, List<InteractionAttachment> inlineImages, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameInheritImageAttachments);
			try
			{
				if (SolriVan.CompareID.EmptyID(parentID)) return true; // do nothing!

				if (bodyHtml == null) return true;

				Interaction interaction = null;
				if (!context.tenant.interactions.LoadInteraction(parentID, ref interaction, ierror, context)) return false;

				foreach (var att in interaction.attachmentsByID.Values)
				{
					if (!context.connection.CheckRefresh(ierror, context, att)) return false;

					// Attachments without a content ID cannot be referenced inline, so they are
					// skipped.
					if (att.contentID == null || att.contentID.Length < 1) continue;

					// The match is an exact substring: content ID "img1" matches src="cid:img1"
					// but not a single-quoted or differently spaced attribute.
					string imageId = "src=\"cid:" + att.contentID + "\"";
					if (bodyHtml.IndexOf(imageId) < 0) continue;

					inlineImages.Add(att);
				}

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}
	}


}
