/*
 * Exposes two agent-facing operations: reading the interaction property definitions that apply to
 * a topic, and creating an outgoing agent email, secure message, note or ticket. Each public
 * method wraps its nested result class's work method in a WebServiceHelper with
 * SessionManager.VerifySession, forwards the request arguments, and returns the DTO the work
 * method filled. Both work methods share one convention: false means a failure that stops the
 * request, while a user error is recorded in ierror and the method returns true. Create normalizes
 * the input, validates it step by step, resolves segment and topic, then branches on the requested
 * action.
 */
using System;
using System.Web.Services;
using FM.WebSync;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using Sample;

namespace SolriVan.iService.WebService.Services.AgentEmail
{
	public class AgentEmail : IAgentEmail
	{
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public AgentEmail(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		static string nameAgentEmailGetProperties = "Agent Email Get Properties";
		/// <summary>
		/// topicID and isQuestionNotAnswer are forwarded by WebServiceFunction to the work method,
		/// where they arrive as its first two parameters.
		/// </summary>
		public SolriVan.iService.WebService.Services.AgentEmail.AgentEmailTopicProperties AgentEmailGetProperties(string topicID, bool isQuestionNotAnswer)
		{
			Context context = new Context(null, ref nameAgentEmailGetProperties);
			WebServiceHelper<AgentEmailGetPropertiesResult, AgentEmail, string, bool> webService = new WebServiceHelper<AgentEmailGetPropertiesResult, AgentEmail, string, bool>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.AgentEmailGetPropertiesWork, SessionManager.VerifySession, logFileName, context, topicID, isQuestionNotAnswer);
			return webService.result.result;
		}

		public class AgentEmailGetPropertiesResult: ServiceResultImpl<SolriVan.iService.WebService.Services.AgentEmail.AgentEmailTopicProperties>
		{
			static string nameAgentEmailGetPropertiesWork = "Work";
			public bool AgentEmailGetPropertiesWork(string topicID, bool isQuestionNotAnswer, Helper<SolriVan.iService.WebService.Services.AgentEmail.AgentEmail.AgentEmailGetPropertiesResult, SolriVan.iService.WebService.Services.AgentEmail.AgentEmail> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAgentEmailGetPropertiesWork);
				try
				{
					// The trimmed ID is checked with IntStringID.Validate before any lookup; a
					// failed check and an unknown topic give the same message.
					topicID = String.TrimOrNull(topicID);
					if (!IntStringID.Validate(topicID))
					{
						return ierror.UserError(context, "Invalid topic ID specified.");
					}

					// Collects the segment IDs whose properties may be returned; with no calling
					// agent it stays empty unless the topic is public.
					Sample.StringSet agentSegmentAccess = new StringSet();
					if (callingAgent != null)
					{
						// get all segment ids
						if (!callingAgent.GetAllSegmentAccess(agentSegmentAccess, ierror, context))
						{
							return false;
						}
					}

					// Find the topic
					Shared.iService.Objects.Topic topic = null;
					if (!tenant.topics.LookForTopic(topicID, ref topic, ierror, context))
					{
						return false;
					}
					// LookForTopic can succeed without finding a topic, so a null topic is handled
					// as a user error rather than a failure.
					if (topic == null)
					{
						return ierror.UserError(context, "Invalid topic ID specified.");
					}

					// Check for public segment
					if (topic.isPublic)
					{
						// A public topic's own segment is added so its properties are returned
						// even to an agent without access to that segment.
						agentSegmentAccess.Add(topic.segmentID);
					}

					bool isStandard = false;
					if (!SolriVan.Shared.iService.Objects.Contact.IsAgent(callingAgent, ref isStandard, ierror, context))
					{
						return false;
					}

					// true selects Question properties and false selects Answer properties; either
					// way they are written into result.answerProperties.
					Shared.iService.Objects.Interaction.Kind kind = isQuestionNotAnswer ? Shared.iService.Objects.Interaction.Kind.Question : Shared.iService.Objects.Interaction.Kind.Answer;
					// Get the properties
					if (!SolriVan.Shared.iService.Objects.Properties.GetTopicInteractionProperties(topic.topicID, SolriVan.Shared.iService.Objects.InteractionPropertyDefinition.MatchFunc(kind), null, agentSegmentAccess, isStandard, result.answerProperties, ierror, context))
					{
						return false;
					}
					return true;
				}
				catch (Exception e) { return ierror.ExceptionError(context, e); }
			}
		}


		static string nameAgentEmailCreate = "Agent Email Create";
		/// <summary>
		/// On success the result carries the new interaction's ID and a success flag that is false
		/// whenever a user error was recorded.
		/// </summary>
		public BoolWithErrorsResult AgentEmailCreate(SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailCreateDetails details)
		{
			Context context = new Context(null, ref nameAgentEmailCreate);
			WebServiceHelper<AgentEmailCreateResult, AgentEmail, SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailCreateDetails> webService = new WebServiceHelper<AgentEmailCreateResult, AgentEmail, SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailCreateDetails>(this, sessionID, domainURL, ipAddress);
			webService.WebServiceFunction(webService.result.AgentEmailCreateWork, SessionManager.VerifySession, logFileName, context, details);
			return webService.result.result;
		}

		public class AgentEmailCreateResult: ServiceResultImpl<BoolWithErrorsResult>
		{
			static string nameAgentEmailCreateWork = "Agent Email Create";
			public bool AgentEmailCreateWork(SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailCreateDetails details, Helper<SolriVan.iService.WebService.Services.AgentEmail.AgentEmail.AgentEmailCreateResult, SolriVan.iService.WebService.Services.AgentEmail.AgentEmail> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameAgentEmailCreateWork , "Agent Email Create");
				try
				{
					// if caller is not an agent return error
					bool isAgent = false;
					// The agent check comes before any input handling, so non-agent callers get
					// Access denied whatever they send.
					if (!SolriVan.Shared.iService.Objects.Contact.IsAgent(callingAgent, ref isAgent, ierror, context))
					{ return false; }

					if (!isAgent)
					{
						return ierror.UserError(context, "Access denied.");
					}

					// Normalize the input
					details = Pointer.KeepNotNull(details);
					details.notificationID = String.NotNull(details.notificationID).Trim();

					details.mailboxID = String.TrimOrNull(details.mailboxID);
					details.segmentID = String.TrimOrNull(details.segmentID);
					details.topicID = String.TrimOrNull(details.topicID);
					details.subject = String.NotNull(details.subject);

					details.destEmail = String.NotNull(details.destEmail);
					details.attachments = Pointer.KeepNotNull(details.attachments);
					details.inResponseToID = String.TrimOrNull(details.inResponseToID);

					details.properties = Pointer.KeepNotNull(details.properties);
					details.uploads = Pointer.KeepNotNull(details.uploads);
					details.assignToAgentID = String.TrimOrNull(details.assignToAgentID);

					// Make sure the line endings are the right way
					details.body = String.NotNull(details.body).Replace("\r\n", "\n").Replace("\n", "\r\n");
					details.bodyHtml = String.NotNull(details.bodyHtml).Replace("\r\n", "\n").Replace("\n", "\r\n");
					details.note = String.NotNull(details.note).Replace("\r\n", "\n").Replace("\n", "\r\n");

					// cc and bcc are passed by reference, so the validated lists replace the ones
					// sent.
					if (!SolriVan.Shared.iService.Objects.Interaction.ValidateCCBCC(accessRights, false, ref details.cc, ref details.bcc, ierror, context)) { return false; }
					if (ierror.HaveUserError()) { return true; }

					// Only uploads count here; a message whose only content is in
					// details.attachments is still rejected.
					if (details.body.Length < 1 && details.bodyHtml.Length < 1 && details.uploads.Count < 1)
					{ return ierror.UserError(context, "Must have a non-empty body or attachments."); }

					if (details.subject.Length < 1) { return ierror.UserError(context, "Empty subject not allowed."); }

					// Validate the contact ID
					if (!AccessControlHelper.ValidateContactID(this, details.contactID, ierror, context)) { return false; }
					if (ierror.HaveUserError()) { return true; }

					// Check that an interaction ID was passed if needed
					if (!SolriVan.Shared.iService.Objects.Interactions.ValidateInteractionID(details.inResponseToID, true, ierror, context)) { return false; }
					if (ierror.HaveUserError()) { return true; }

					if (!SolriVan.Shared.iService.Objects.Segments.ValidateSegmentID(details.segmentID, true, ierror, context)) { return false; }
					if (ierror.HaveUserError()) { return true; }

					// Exactly one of inResponseToID and segmentID must be given: both is rejected
					// here, neither just below.
					if (details.inResponseToID != null && details.segmentID != null)
					{ return ierror.UserError(context, "Response-to interaction and target segment can not both be specified."); }

					if (details.inResponseToID == null && details.segmentID == null)
					{ return ierror.UserError(context, "Either response-to interaction or target segment must be specified."); }

					if (!SolriVan.Shared.iService.Objects.Topics.ValidateTopicID(details.topicID, true, ierror, context)) { return false; }
					if (ierror.HaveUserError()) { return true; }

					// The sub-context is labelled New Thread or Response To plus the interaction
					// ID, and the rest of the request runs inside it.
					using (new SubContext(context, details.inResponseToID == null ? "New Thread" : string.Format("Response To {0}", details.inResponseToID)))
					{
						string segmentID = details.segmentID;
						string topicID = details.topicID;
						// For a response, take the segment and topic from the original interaction
						Shared.iService.Objects.Interaction inResponseToInteraction = null;
						// For a response the loaded interaction's segment and topic replace the
						// request's values, so details.topicID is validated but not used.
						if (CompareID.NotEmpty(details.inResponseToID))
						{
							if (!context.tenant.interactions.LoadInteraction(details.inResponseToID, ref inResponseToInteraction, ierror, context))
							{ return false; }
							segmentID = inResponseToInteraction.segmentID;
							topicID = inResponseToInteraction.topicID;
						}

						// Make sure the target segment is a standard segment
						if (!AccessControlHelper.ValidateSegmentIsStandard(this, segmentID, ierror, context))
						{ return false; }

						SolriVan.Shared.iService.Objects.Mailbox mailbox = null;
						if (!SolriVan.Shared.iService.Objects.Mailboxes.ValidateMailboxID(details.mailboxID, true, ref mailbox, ierror, context))
						{ return false; }
						if (ierror.HaveUserError()) { return true; }

						// An empty topic is rejected only here, after a response has had the
						// chance to supply one from the original interaction.
						if (CompareID.EmptyID(topicID)) { return ierror.UserError(context, "No topic specified."); }

						// Verify the cached data
						if (!context.connection.CheckRefresh(ierror, context, tenant.statuses))
						{ return false; }

						Sample.StringSet agentSegmentAccess = new StringSet();
						// The segment set comes from the agent's access alone and is handed to
						// whichever action step runs.
						if (!callingAgent.GetAllSegmentAccess(agentSegmentAccess, ierror, context))
						{ return false; }

						if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
						{ return false; }

						// Extract inline HTML into attachments
						if (!SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailCreateDetails.ExtractInlineImages(ref details.bodyHtml, details.uploads, ierror, context))
						{ return false; }

						using (new SubContext(context, string.Format("Contact {0}", details.contactID)))
						{
							if (!context.connection.CheckRefresh(ierror, context, tenant.interactionTypes))
							{ return false; }

							Shared.iService.Objects.Interaction interaction = null;
							// doNotAutoGenHtml is the inverse of the request's
							// autoGenerateHtmlIfMising flag as read by BoolQ.IsFalse.
							bool doNotAutoGenHtml = BoolQ.IsFalse(details.autoGenerateHtmlIfMising);

							switch (details.action)
							{
								// Only the plain email passes cc and bcc; the secure variant
								// passes notificationID instead.
								case SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailAction.SEND_EMAIL:
									if (!SolriVan.Shared.iService.Objects.ActionSteps.AgentEmail.SendAgentEmail(scope, websiteID, details.contactID, details.destEmail, details.cc, details.bcc, inResponseToInteraction, segmentID, topicID, details.tags, details.subject, BoolQ.TrueOrNone(details.addSubjectRefNum), details.body, details.bodyHtml, doNotAutoGenHtml, details.note, details.properties, details.caseProperties, details.uploads, details.attachments, details.expectingResponse, tenant.descriptionCodes.codeSendAgentEmail.codeID, details.magic, mailbox, callingAgent, agentSegmentAccess, accessRights, ref interaction, ierror, context))
									{ return false; }
									break;
								case SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailAction.SEND_SECURE:
									if (!SolriVan.Shared.iService.Objects.ActionSteps.AgentEmail.SendAgentEmailSecure(scope, websiteID, details.contactID, details.destEmail, inResponseToInteraction, segmentID, topicID, details.notificationID, details.tags, details.subject, BoolQ.TrueOrNone(details.addSubjectRefNum), details.body, details.bodyHtml, doNotAutoGenHtml, details.note, details.properties, details.caseProperties, details.uploads, details.attachments, details.expectingResponse, tenant.descriptionCodes.codeSendAgentEmailSecure.codeID, details.magic, mailbox, callingAgent, agentSegmentAccess, accessRights, ref interaction, ierror, context))
									{ return false; }
									break;
								case SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailAction.NOTE_PUBLIC:
								case SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailAction.NOTE_PRIVATE:
									// Both note actions share one call: the private action picks
									// the private-note code and sends false for the public flag,
									// while the public action sends true with the public-note
									// code.
									string typeID = details.action == SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailAction.NOTE_PRIVATE ? tenant.descriptionCodes.codeSavePrivateNote.codeID : tenant.descriptionCodes.codeSavePublicNote.codeID;
									if (!SolriVan.Shared.iService.Objects.ActionSteps.Note.CreateNote(scope, websiteID, details.contactID, inResponseToInteraction, details.action != SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailAction.NOTE_PRIVATE, segmentID, topicID, details.tags, details.subject, details.body, details.bodyHtml, doNotAutoGenHtml, details.note, details.properties, details.caseProperties, details.uploads, typeID, details.magic, callingAgent, agentSegmentAccess, accessRights, ref interaction, ierror, context))
									{ return false; }
									break;
								case SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailAction.TICKET:
									// The ticket is the only action that passes assignToAgentID,
									// together with a constant true.
									if (!SolriVan.Shared.iService.Objects.ActionSteps.Ticket.CreateTicket(scope, websiteID, details.contactID, details.destEmail, inResponseToInteraction, segmentID, topicID, details.tags, details.subject, BoolQ.TrueOrNone(details.addSubjectRefNum), details.body, details.bodyHtml, doNotAutoGenHtml, details.note, details.properties, details.caseProperties, details.uploads, details.assignToAgentID, true, tenant.descriptionCodes.codeCreateTicket.codeID, details.magic, callingAgent, agentSegmentAccess, accessRights, ref interaction, ierror, context))
									{ return false; }
									break;
								default:
									// An unknown action is a user error, so no interaction is
									// created and no ID is set.
									return ierror.UserError(context, "Invalid action specified.");
							}

							// A null interaction after the action step gives a null ID rather than
							// an exception.
							result.result = interaction == null ? null : interaction.interactionID;
							// An action step may record a user error yet return true, so success
							// is taken from ierror rather than from the return value.
							result.success = !ierror.HaveUserError();
							return true;
						}
					}
				}
				catch (Exception e) { return ierror.ExceptionError(context, e); }
			}
		}
	}
}
