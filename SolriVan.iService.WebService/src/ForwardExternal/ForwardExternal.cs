/*
 * Web service entry points that let an outside party work on a forwarded message, identified by a
 * message GUID: read its details, download one of its attachments, or submit an answer that is
 * emailed and resolves the message. Each public method builds a Context and wraps its result class
 * in a WebServiceHelper carrying the session, domain and IP address. It hands the helper the
 * matching Work method together with SessionManager.VerifySession and the log file name, then
 * returns the result object's result field. Every Work method finds the interaction through
 * FindForwarded and reports an unknown ID as a user error. In these methods, returning false means
 * a failure already recorded in ierror, and returning true right after HaveUserError stops further
 * steps. Exceptions are turned into errors by ierror.ExceptionError.
 */
using System;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue;
using static SolriVan.Shared.iService.Objects.MyQueue;
using Sample;
using Interaction = SolriVan.Shared.iService.Objects.Interaction;
using Contact = SolriVan.Shared.iService.Objects.Contact;

namespace SolriVan.iService.WebService.Services.ForwardExternal
	{
	public class ForwardExternalAgentInfo
		{
		public string emailAddress;
		public string nameFirst;
		public string nameLast;
		}

	public class ForwardExternal : IForwardExternal
		{
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public ForwardExternal(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
			{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
			}

		public MessageQueueGetDetailsResult ForwardExternalGetDetails(string messageGuid)
			{
			Context context = new Context(null, ref nameForwardExternalGetDetails);
			WebServiceHelper<ForwardExternalGetDetailsResult, ForwardExternal, string> webService = new WebServiceHelper<ForwardExternalGetDetailsResult, ForwardExternal, string>(this, this.sessionID, this.domainURL, this.ipAddress);
			webService.WebServiceFunction(
				webService.result.ForwardExternalGetDetailsWork,
				webService.result.ForwardExternalGetDetailsWork,
				SessionManager.VerifySession,
				logFileName, context, messageGuid);
			return webService.result.result;
			}

		/// <summary>
		/// Passed by reference to the Context created for this entry point.
		/// </summary>
		static string nameForwardExternalGetDetails;

		public class ForwardExternalGetDetailsResult : ServiceResultImpl<MessageQueueGetDetailsResult>
			{
			public bool ForwardExternalGetDetailsWork(string messageGuid, Helper<ForwardExternalGetDetailsResult,ForwardExternal> webService, IError ierror, Context caller)
				{
				Context context = new Context(caller, ref nameForwardExternalGetDetailsWork);
				try
					{
					// Trimmed so surrounding whitespace in the supplied ID does not make the
					// lookup miss.
					messageGuid = Pointer.KeepNotNull(messageGuid).Trim();
					Interaction interaction = null;
					// False from FindForwarded is a failure; true with a null interaction means no
					// forwarded message matched.
					if (!this.tenant.interactions.FindForwarded(messageGuid, ref interaction, ierror, context))
						return false;
					if (interaction == null)
						return ierror.UserError(context, "Invalid message ID specified.");

					// Only the interaction's own segment is given to GetInteractionDetails.
					StringSet segmentIDs = new StringSet();
					segmentIDs.Add(interaction.segmentID);

					// Refreshes the interaction before its details are read.
					if (!context.connection.CheckRefresh(ierror, context, interaction))
						return false;

					return SolriVan.Shared.iService.Objects.MyQueue.GetInteractionDetails(interaction, segmentIDs, this.result, ierror, context);
					}
				catch (Exception exception)
					{
					return ierror.ExceptionError(context, exception);
					}
				}

			static string nameForwardExternalGetDetailsWork;
			}

		public InteractionHistory.InteractionGetAttachmentResult ForwardExternalGetAttachment(string messageGuid, string fileID)
			{
			Context context = new Context(null, ref nameForwardExternalGetAttachment);
			WebServiceHelper<ForwardExternalGetAttachmentResult, ForwardExternal, string, string> webService = new WebServiceHelper<ForwardExternalGetAttachmentResult, ForwardExternal, string, string>(this, this.sessionID, this.domainURL, this.ipAddress);
			webService.WebServiceFunction(
				webService.result.ForwardExternalGetAttachmentWork,
				SessionManager.VerifySession,
				logFileName, context, messageGuid, fileID);
			return webService.result.result;
			}

		static string nameForwardExternalGetAttachment;

		class ForwardExternalGetAttachmentResult : ServiceResultImpl<InteractionHistory.InteractionGetAttachmentResult>
			{
			public bool ForwardExternalGetAttachmentWork(string messageGuid, string fileID, Helper<ForwardExternalGetAttachmentResult,ForwardExternal> webService, IError ierror, Context caller)
				{
				Context context = new Context(caller, ref nameForwardExternalGetAttachmentWork);
				try
					{
					messageGuid = Pointer.KeepNotNull(messageGuid).Trim();
					fileID = Pointer.KeepNotNull(fileID).Trim();

					Interaction interaction = null;
					if (!this.tenant.interactions.FindForwarded(messageGuid, ref interaction, ierror, context))
						return false;
					if (interaction == null)
						return ierror.UserError(context, "Invalid message identifier.");

					// A special file ID asks for the whole original email rather than a stored
					// attachment; a message without an email is treated as an unknown attachment.
					if (Compare.Comp(fileID, AttachmentList.specialFileEmail))
						{
						if (interaction.email == null)
							return ierror.UserError(context, "Invalid attachment ID specified.");

						string pre = null;
						if (!interaction.email.GetRawMessage(ref pre, ierror, context))
							return false;
						// The raw message is encoded as UTF-8, the encoding it was read with.
						this.result.contents = System.Text.Encoding.UTF8.GetBytes(pre);
						this.result.mimeType = "text/message";
						this.result.name = "Original Message.eml";
						return true;
						}

					// The ID is looked up first on the forwarded message, then on its unsent
					// response, so files attached to a pending reply can also be fetched.
					InteractionAttachment attachment = interaction.attachmentsByID.Get(fileID);
					if (attachment == null)
						{
						Interaction unsentResponse = null;
						if (!context.tenant.interactions.GetUnsentResponse(interaction, ref unsentResponse, ierror, context))
							return false;
						if (unsentResponse != null)
							attachment = unsentResponse.attachmentsByID.Get(fileID);
						if (attachment == null)
							return ierror.UserError(context, "Invalid attachment ID specified.");
						}

					if (!context.connection.CheckRefresh(ierror, context, attachment))
						return false;

					// TryGetData writes straight into the result's contents; name and MIME type
					// are set only after it succeeds.
					if (!attachment.TryGetData(ref this.result.contents, ierror, context))
						return false;

					this.result.mimeType = attachment.mimeType;
					this.result.name = attachment.fileName;
					return true;
					}
				catch (Exception exception)
					{
					return ierror.ExceptionError(context, exception);
					}
				}

			static string nameForwardExternalGetAttachmentWork;
			}

		public BoolWithErrorsResult ForwardExternalAnswer(string messageGuid, ForwardExternalAgentInfo agentInfo, MessageQueueAnswer answer)
			{
			Context context = new Context(null, ref nameForwardExternalAnswer);
			WebServiceHelper<ForwardExternalAnswerResult, ForwardExternal, string, ForwardExternalAgentInfo, MessageQueueAnswer> webService = new WebServiceHelper<ForwardExternalAnswerResult, ForwardExternal, string, ForwardExternalAgentInfo, MessageQueueAnswer>(this, this.sessionID, this.domainURL, this.ipAddress);
			webService.WebServiceFunction(
				webService.result.ForwardExternalAnswerWork,
				SessionManager.VerifySession,
				logFileName, context, messageGuid, agentInfo, answer);
			return webService.result.result;
			}

		static string nameForwardExternalAnswer;

		public class ForwardExternalAnswerResult : ServiceResultImpl<BoolWithErrorsResult>
			{
			public bool ForwardExternalAnswerWork(string messageGuid, ForwardExternalAgentInfo agentInfo, MessageQueueAnswer answer, Helper<ForwardExternalAnswerResult,ForwardExternal> webService, IError ierror, Context caller)
				{
				Context context = new Context(caller, ref nameForwardExternalAnswerWork, "Foward External");
				try
					{
					messageGuid = Pointer.KeepNotNull(messageGuid);
					answer = Pointer.KeepNotNull(answer);
					answer.reassignAgentID = Pointer.KeepNotNull(answer.reassignAgentID).Trim();
					answer.notificationID = Pointer.KeepNotNull(answer.notificationID).Trim();
					answer.subject = Pointer.KeepNotNull(answer.subject);
					answer.destEmail = Pointer.KeepNotNull(answer.destEmail);
					answer.attachments = Pointer.KeepNotNull(answer.attachments);
					agentInfo = Pointer.KeepNotNull(agentInfo);
					// TrimOrNull is used here because the checks below test these fields against
					// null.
					agentInfo.emailAddress = Pointer.TrimOrNull(agentInfo.emailAddress);
					agentInfo.nameLast = Pointer.TrimOrNull(agentInfo.nameLast);
					agentInfo.nameFirst = Pointer.TrimOrNull(agentInfo.nameFirst);
					// CRLF is first collapsed to LF and then every LF expanded to CRLF, so mixed
					// input such as "a\r\nb\nc" becomes "a\r\nb\r\nc" with no doubled carriage
					// returns.
					answer.bodyHtml = Pointer.KeepNotNull(answer.bodyHtml).Replace("\r\n", "\n").Replace("\n", "\r\n");
					answer.note = Pointer.KeepNotNull(answer.note).Replace("\r\n", "\n").Replace("\n", "\r\n");

					// ValidateCCBCC may rewrite the CC and BCC lists through ref; a user error it
					// records ends the call before the interaction is even looked up.
					if (!Interaction.ValidateCCBCC(this.accessRights, false, ref answer.destCC, ref answer.destBCC, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					Interaction interaction = null;
					if (!this.tenant.interactions.FindForwarded(messageGuid, ref interaction, ierror, context))
						return false;
					if (interaction == null)
						return ierror.UserError(context, "Invalid message identifier.");

					if (!context.connection.CheckRefresh(ierror, context, this.tenant.descriptionCodes))
						return false;
					// This description code tags every status change made during this answer.
					string descriptionCode = this.tenant.descriptionCodes.codeExternalAgentSend.codeID;

					using (new SubContext(context, String.Format("Interaction {0}", interaction.interactionID)))
						{
						if (!context.connection.CheckRefresh(ierror, context, interaction, this.tenant.statuses, this.tenant.interactionTypes))
							return false;

						StringSet accessibleSegmentIDs = new StringSet();

						// set up the calling agent
						if (this.callingAgent == null)
							{
							// With no calling agent on the session, the supplied email address is
							// required, because it is used to find or create a customer contact in
							// the interaction's segment that then acts as the agent.
							if (agentInfo.emailAddress == null)
								return ierror.UserError(context, "Email address must be specified.");

							Contact contactAgent = null;
							bool newly = false;
							Segment segment = null;
							if (!context.tenant.segments.LoadSegment(interaction.segmentID, ref segment, ierror, context))
								return false;
							if (!segment.GetOrCreateCustomer(this.callingAgent, null, agentInfo.emailAddress, ref contactAgent, ref newly, ierror, context))
								return false;
							if (!context.connection.CheckRefresh(ierror, context, contactAgent, contactAgent.properties))
								return false;
							// Assigned before the name update so that SetProperty below runs with
							// this contact as the acting agent.
							this.callingAgent = contactAgent;

							// Names are filled only for a newly created contact, and only where
							// the property is still empty and a name was supplied. An existing
							// contact's names are never changed.
							if (newly)
								{
								if (!context.connection.CheckRefresh(ierror, context, this.tenant.contactPropertyDefinitions))
									return false;

								if (contactAgent.properties.valuesByID[this.tenant.contactPropertyDefinitions.propertyFirstName.propertyID] == null && agentInfo.nameFirst != null)
									if (!contactAgent.properties.SetProperty(this.callingAgent, this.tenant.contactPropertyDefinitions.propertyFirstName, agentInfo.nameFirst, ierror, context))
										return false;
								if (contactAgent.properties.valuesByID[this.tenant.contactPropertyDefinitions.propertyLastName.propertyID] == null && agentInfo.nameLast != null)
									if (!contactAgent.properties.SetProperty(this.callingAgent, this.tenant.contactPropertyDefinitions.propertyLastName, agentInfo.nameLast, ierror, context))
										return false;
								}
							}

						// Property checks in SendResolve are limited to the interaction's own
						// segment.
						accessibleSegmentIDs.Add(interaction.segmentID);

						// SEND_RESOLVE is the only action handled; any other value falls through
						// to a user error naming the action.
						switch (answer.action)
							{
							case MessageQueueAnswerAction.SEND_RESOLVE:
								return SendResolve(interaction, answer, descriptionCode, accessibleSegmentIDs, ierror, context);
							}

						return ierror.UserError(context, "Invalid action specified: {0}", answer.action);
						}
					}
				catch (Exception exception)
					{
					return ierror.ExceptionError(context, exception);
					}
				}

			static string nameForwardExternalAnswerWork;

			/// <summary>
			/// Runs the whole answer in a fixed order. First it validates the message properties
			/// and the answer properties, then it reassigns the interaction and applies message
			/// properties. After that it creates or updates the unsent response, applies its
			/// properties, emails it, marks it sent and finally resolves the original. Because both
			/// property sets are checked before anything is changed, a validation error leaves the
			/// interaction untouched. Resolving comes last, so the original is resolved only after
			/// the email step succeeds.
			/// </summary>
			private bool SendResolve(Interaction interaction, MessageQueueAnswer answer, string descriptionCode, StringSet accessibleSegmentIDs, IError ierror, Context caller)
				{
				Context context = new Context(caller, ref nameSendResolve, "Send Resolve");
				try
					{
					Interaction unsentResponse = null;

					if (!context.connection.CheckRefresh(ierror, context, this.tenant.statuses))
						return false;

					if (!InteractionProperties.CheckMessageProperties(interaction, interaction.topicID, interaction.Customer.contactID, this.callingAgent, interaction.InteractionKind(), true, answer.messageProperties, accessibleSegmentIDs, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
					// The answer properties are checked with no interaction and as the Answer
					// kind, since the response may not exist yet.
					if (!InteractionProperties.CheckMessageProperties(null, interaction.topicID, interaction.Customer.contactID, this.callingAgent, Interaction.Kind.Answer, true, answer.answerProperties, accessibleSegmentIDs, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					using (new SubContext(context, String.Format("Update {0}", interaction.interactionID)))
						{
						// Reassigns only when the interaction is held by someone other than the
						// calling agent, keeping its current status and type.
						if (CompareID.DiffID(interaction.assignedToID, this.callingAgent) && !interaction.SetStatus(interaction.topicID, CompareID.GetID(this.callingAgent), interaction.status, interaction.type, CompareID.GetID(this.callingAgent), descriptionCode, ierror, context))
							return false;
						if (!InteractionProperties.SetMessageProperties(interaction, answer.messageProperties, true, this.callingAgent, ierror, context))
							return false;
						if (ierror.HaveUserError())
							return true;
						}

					using (new SubContext(context, "Update Answer"))
						{
						// UpdateUnsentResponse fills unsentResponse by ref; the later steps depend
						// on it being set.
						if (!SolriVan.Shared.iService.Objects.ActionSteps.MessageQueue.UpdateUnsentResponse(interaction, callingAgent, accessRights, answer, true, descriptionCode, ref unsentResponse, ierror, context))
							return false;
						if (ierror.HaveUserError())
							return true;
						}

					using (new SubContext(context, String.Format("Update Answer {0}", unsentResponse.interactionID)))
						{
						if (!InteractionProperties.SetMessageProperties(unsentResponse, answer.answerProperties, true, this.callingAgent, ierror, context))
							return false;
						if (ierror.HaveUserError())
							return true;

						if (!unsentResponse.EmailResponseToCustomer(answer.isMassUpdate, interaction.Customer.contactID, null, answer.destEmail, answer.destCC, answer.destBCC, ierror, context))
							return false;
						if (ierror.HaveUserError())
							return true;

						// The response is marked with the sent status and agent-response type, and
						// passes itself as the linked interaction.
						if (!unsentResponse.SetStatusResolved(unsentResponse.topicID, null, this.tenant.statuses.statusSent, this.tenant.interactionTypes.typeAgentResponse, CompareID.GetID(this.callingAgent), descriptionCode, unsentResponse, ierror, context))
							return false;
						if (ierror.HaveUserError())
							return true;
						}

					using (new SubContext(context, String.Format("Resolve {0} With {1}", interaction.interactionID, unsentResponse.interactionID)))
						{
						// The original is resolved with the resolved status and linked to the
						// response just sent.
						if (!interaction.SetStatusResolved(interaction.topicID, null, this.tenant.statuses.statusResolved, interaction.type, CompareID.GetID(this.callingAgent), descriptionCode, unsentResponse, ierror, context))
							return false;
						if (ierror.HaveUserError())
							return true;
						}

					this.result.success = true;
					// The caller receives the ID of the response interaction, not of the forwarded
					// message.
					this.result.result = unsentResponse.interactionID;

					return true;
					}
				catch (Exception exception)
					{
					return ierror.ExceptionError(context, exception);
					}
				}

			static string nameSendResolve;
			}
		}
	}
