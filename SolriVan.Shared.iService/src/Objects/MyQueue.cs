/*
 * Builds the detail view of one interaction for the message queue. MessageQueueGetDetails takes
 * connection, tenant, rights, accessible segments and calling agent from the FormMaker scope. It
 * checks the caller's rights and that the ID is valid and exists, then chooses the full or the
 * reduced resolved path. GetInteractionDetails fills MessageQueueGetDetailsResult in place by
 * chaining the Store helpers, the property lookups and a thread lookup, while
 * GetInteractionResolvedDetails fills only ID, status, resolution and thread. Denied access, an
 * invalid ID or a missing interaction returns true with result left unfilled; false means an error
 * recorded in ierror.
 */
#pragma warning disable 108

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.FormMaker;

using System.Xml;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
	public class MyQueue
	{
		/// <summary>
		/// Filled in place by the methods below; its lists start empty so helpers can append
		/// without null checks.
		/// </summary>
		[CleanThisClass]
		public class MessageQueueGetDetailsResult
		{
			public string 			interactionID;
			public string 			interactionType;
			public string 			threadID;
			public string 			threadType;
			[CleanThisString]
			public string 			subject;
			public DateTime 		timeStamp;
			public DateTime 		timeResolved;
			[CleanThisString]		
			public string 			textBody;
			[CleanThisString]		
			public string 			textHtmlBody;
			[CleanThisString]
			public string 			customerName;
			public List<string> 	customerEmails = new List<string>();
			public List<Properties.PropertyLogin> 	customerLogins = new List<Properties.PropertyLogin>();
			[CleanThisString]
			public string 			fromAddress;
			[CleanThisString]
			public string 			composerAddress;
			[CleanThisString]
			public string 			reCC;
			public string			customerID;
			[CleanThisString]
			public string 			assignedToName;
			[CleanThisString]
			public string 			resolvedByName;
			public string 			segmentID;
			public string 			segmentName;
			public string 			topicID;
			public string 			topicName;
			public string			status;
			public string			unsentResponseID;
			public string			subjectPrefix;
			
			[CleanThisString]
			public string			responseSubject;
			[CleanThisString]
			public string			responseBodyHtml;

			[CleanThisString]
			public string			responseFinalHtml;
			[CleanThisString]
			public string			responseFinalPlain;
			[CleanThisString]
			public string			responseNote;
			/// <summary>
			/// XmlElement on a list makes XmlSerializer write each item as a repeated element with
			/// this name, with no wrapping container element.
			/// </summary>
			[XmlElement(IsNullable=false, ElementName="propertyGroup")]
			public List<Properties.PropertyGroup>	propertyGroups = new List<Properties.PropertyGroup>();
			[XmlElement(IsNullable=false, ElementName="threadPropertyGroup")]
			public List<Properties.PropertyGroup>	threadPropertyGroups = new List<Properties.PropertyGroup>();
			[XmlElement(IsNullable=false, ElementName="attachment")]
			public List<AttachmentList>				attachments = new List<AttachmentList>();
			[XmlElement(IsNullable=false, ElementName="responsePropertyGroup")]
			public List<Properties.PropertyGroup>	responsePropertyGroups = new List<Properties.PropertyGroup>();
			[XmlElement(IsNullable=false, ElementName="responseAttachment")]
			public List<AttachmentList>				responseAttachments = new List<AttachmentList>();
		}


		private static string nameMessageQueueGetDetails;
		
		/// <summary>
		/// result is filled in place, not replaced, so the caller must pass a non-null instance.
		/// </summary>
		public static bool MessageQueueGetDetails(FormMaker.Block scope, string interactionID, bool forwardExternal, ref MessageQueueGetDetailsResult result, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameMessageQueueGetDetails);
			try
			{
				var connection = scope.GetLocal<SolriVan.Shared.Database.Connection>("connection");
				var tenant = scope.GetLocal<Tenant>("tenant");
				var rights = scope.MakeValue<AccessRights.Right.List>("accessRights");
				var accessibleSegmentIDs = scope.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

				var callingAgent = scope.GetLocal<Contact>("callingAgent");
				
				// forwardExternal skips both this message-queue right check and the assignment
				// check below.
				if (!forwardExternal && !rights.Has(tenant.accessRights.rightTabTopMessageQueue.right))
				{
					return true;
				}

				interactionID = Sample.Pointer.KeepNotNull(interactionID).Trim();
				
				// An invalid ID, like a missing interaction below, returns true with result
				// untouched rather than an error.
				if (!IntStringID.Validate(interactionID))
				{
					return true;
				}

				Interaction interaction = null;
				
				var exists = false;
				// Existence is checked before the lookup, so an unknown ID yields an empty result
				// instead of a lookup error.
				if (!Interactions.InteractionExists(interactionID, ref exists, ierror, context))
				{
					return false;
				}
				
				if (!exists)
				{
					return true;
				}
				
				if (!tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, context))
				{
					return false;
				}

				if (!forwardExternal)
				{
					// When the interaction belongs to another agent or there is no calling agent,
					// only supervisors see it, and they always get the full view whatever the
					// status.
					if (CompareID.DiffID(interaction.assignedToID, callingAgent) || callingAgent == null)
					{
						if (rights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right))
						{
							return GetInteractionDetails(interaction, accessibleSegmentIDs, result, ierror, context);
						}
						else
						{
							return true;
						}
					}
				}

				// Queued, unassigned, pending and sent-waiting-reply count as open and get full
				// details; any other status, such as resolved, gets the reduced view.
				if (interaction.status != tenant.statuses.statusQueued &&
					interaction.status != tenant.statuses.statusUnassigned &&
					interaction.status != tenant.statuses.statusPending &&
					interaction.status != tenant.statuses.statusSentWaitingReply)
				{
					return GetInteractionResolvedDetails(interaction, accessibleSegmentIDs, result, ierror, context);
				}
				else
				{
					return GetInteractionDetails(interaction, accessibleSegmentIDs, result, ierror, context);
				}
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameGetInteractionDetails;
		
		/// <summary>
		/// Order matters: StoreCustomerData must run before StoreComposerAddress, which for
		/// non-answer interactions copies result.fromAddress.
		/// </summary>
		public static bool GetInteractionDetails(Interaction interaction, Sample.StringSet accessibleSegmentIDs, MessageQueueGetDetailsResult result, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameGetInteractionDetails);
			try
			{
				var tenant = context.tenant;
				
				result.interactionID = interaction.interactionID;
				result.interactionType = interaction.type.name;
				result.timeStamp = interaction.timeStamp;
				
				var customer = interaction.Customer;
				if (!context.connection.CheckRefresh(ierror, context, customer))
				{
					return false;
				}
				
				if (!StoreCustomerData(customer, interaction, result, ierror, context))
				{
					return false;
				}
				if (!StoreComposerAddress(interaction, result, ierror, context))
				{
					return false;
				}
				if (!StoreCCLine(interaction, result, ierror, context))
				{
					return false;
				}

				if (!MessageSearch.GetInteractionStatus(interaction.status.statusID, ref result.status, ierror, context))
				{
					return false;
				}
				// Empty assignee or resolver IDs leave the matching name fields null.
				if (!StoreAgentData(interaction.assignedToID, ref result.assignedToName, ierror, context))
				{
					return false;
				}
				if (!StoreAgentData(interaction.resolvedByID, ref result.resolvedByName, ierror, context))
				{
					return false;
				}
				if (!interaction.GetAttachments(result.attachments, ierror, context))
				{
					return false;
				}
				if (!StoreBody(interaction, result, ierror, context))
				{
					return false;
				}
				if (!interaction.GetSubject(ref result.subject, ierror, context))
				{
					return false;
				}
				
				result.segmentID = interaction.segmentID;
				if (!tenant.segments.GetSegmentName(interaction.segmentID, ref result.segmentName, ierror, context))
				{
					return false;
				}

				result.topicID = interaction.topicID;
				if (!tenant.topics.GetTopicName(interaction.topicID, ref result.topicName, ierror, context))
				{
					return false;
				}
				
				Interaction response = null;
				// StoreResponse also returns any unsent response, which decides below where the
				// response properties come from.
				if (!StoreResponse(interaction, ref response, result, ierror, context))
				{
					return false;
				}
				if (!Properties.GetCaseProperties(interaction, accessibleSegmentIDs, true, true, false, result.threadPropertyGroups, ierror, context))
				{
					return false;
				}
				if (!Properties.GetMessageProperties(interaction, accessibleSegmentIDs, true, true, false, result.propertyGroups, ierror, context))
				{
					return false;
				}
				// With an unsent response its own properties are shown; otherwise the topic's
				// answer property definitions for this customer are used.
				if (response != null)
				{
					if (!Properties.GetMessageProperties(response, accessibleSegmentIDs, true, true, false, result.responsePropertyGroups, ierror, context))
					{
						return false;
					}
				}
				else
				{
					if (!Properties.GetTopicInteractionProperties(interaction.topicID,
						InteractionPropertyDefinition.IsAnswer, interaction.Customer, accessibleSegmentIDs, true, result.responsePropertyGroups, ierror, context))
					{
						return false;
					}
				}

				// A thread root reports itself as the thread; otherwise the root is loaded to take
				// its ID and type name.
				if (interaction.IsThreadRoot())
				{
					result.threadID = result.interactionID;
					result.threadType = result.interactionType;
				}
				else
				{
					Interaction thread = null;
					if (!context.tenant.interactions.LoadInteraction(interaction.threadID, ref thread, ierror, context))
					{
						return false;
					}
					result.threadID = thread.interactionID;
					result.threadType = thread.type.name;
				}

				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
		
		private static string nameGetInteractionResolvedDetails;
		
		/// <summary>
		/// Fills only ID, status, resolution time, resolver name and thread, leaving every other
		/// field at its default.
		/// </summary>
		public static bool GetInteractionResolvedDetails(Interaction interaction, Sample.StringSet accessibleSegmentIDs, MessageQueueGetDetailsResult result, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameGetInteractionResolvedDetails);
			try
			{
				var tenant = context.tenant;
				
				result.interactionID = interaction.interactionID;
				if (!MessageSearch.GetInteractionStatus(interaction.status.statusID, ref result.status, ierror, context))
				{
					return false;
				}
				// A missing resolvedTime becomes DateTime.MinValue.
				result.timeResolved = interaction.resolvedTime.GetValueOrDefault();
				if (!StoreAgentData(interaction.resolvedByID, ref result.resolvedByName, ierror, context))
				{
					return false;
				}
				if (interaction.IsThreadRoot())
				{
					result.threadID = result.interactionID;
					// interactionType is never set on this path, so threadType is taken from the
					// interaction itself.
					result.threadType = interaction.type.name;
				}
				else
				{
					Interaction thread = null;
					if (!context.tenant.interactions.LoadInteraction(interaction.threadID, ref thread, ierror, context))
					{
						return false;
					}
					result.threadID = thread.interactionID;
					result.threadType = thread.type.name;
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameStoreBody;
		
		/// <summary>
		/// Has no try/catch, so exceptions pass to the caller; the HTML body is not fetched when
		/// the plain body fails.
		/// </summary>
		public static bool StoreBody(Interaction interaction, MessageQueueGetDetailsResult result, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameStoreBody);
			if (!interaction.GetBestPlainBody(ref result.textBody, ierror, context) ||
			 	!interaction.GetBestHtmlBody(ref result.textHtmlBody, ierror, context))
			{
				return false;
			}
			return true;
		}
		
		private static string nameStoreCustomerData;
		
		/// <summary>
		/// Only Email and Bounced logins are kept: customerEmails gets them lowercased while
		/// customerLogins keeps the original case, with no deduplication.
		/// </summary>
		public static bool StoreCustomerData(Contact customer, Interaction interaction, MyQueue.MessageQueueGetDetailsResult result, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameStoreCustomerData);
			if (customer != null)
			{
				if (!context.connection.CheckRefresh(ierror, context, customer))
				{
					return false;
				}
				foreach (var login in customer.logins.Values)
				{
					if (CompareID.SameID(login.type, "Email") || CompareID.SameID(login.type, "Bounced"))
					{
						result.customerEmails.Add(login.name.ToLower());
						result.customerLogins.Add(new Properties.PropertyLogin { name = login.name, type = login.type });
					}
				}
				result.customerID = customer.contactID;
				// ContactName fills both fromAddress and customerName for this interaction.
				if (!customer.ContactName(interaction, "Customer ", ref result.fromAddress, ref result.customerName, ierror, context))
				{
					return false;
				}
			}
			// fromAddress is made non-null and lowercase even with no customer, which
			// StoreComposerAddress relies on when it calls ToLower.
			result.fromAddress = Sample.Pointer.KeepNotNull(result.fromAddress).ToLower();
			return true;
		}
		
		private static string nameStoreComposerAddress;
		
		public static bool StoreComposerAddress(Interaction interaction, MyQueue.MessageQueueGetDetailsResult result, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameStoreComposerAddress);
			try
			{
				// For answers the response's own from address wins; otherwise the mailbox Reply-To
				// is used as stored, without lowercasing.
				if (interaction.InteractionKind() == Interaction.Kind.Answer)
				{
					if (interaction.composition != null && interaction.composition.response != null)
					{
						result.composerAddress = interaction.composition.response.fromAddress.ToLower();
						return true;
					}
					Mailbox mailbox = null;
					if (!Interaction._GetInteractionMailbox(interaction, interaction.segmentID, ref mailbox, ierror, context))
					{
						return false;
					}
					if (mailbox.replyTo == null || mailbox.replyTo.Length < 1)
					{
						// A missing Reply-To is a configuration user error; whatever
						// ierror.UserError returns is passed back.
						return ierror.UserError(context, "Mailbox Reply-To: setting is not configured. ID: {0}", mailbox.mailboxID);
					}
					result.composerAddress = mailbox.replyTo;
				}
				else
				{
					result.composerAddress = result.fromAddress.ToLower();
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
		
		private static string nameStoreCCLine;
		
		public static bool StoreCCLine(Interaction interaction, MyQueue.MessageQueueGetDetailsResult result, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameStoreCCLine);
			try
			{
				// We must get the reCC out of the email object, which we do through the status because otherwise if other properties are changed
				// we end up with the CC from the latest edit not what the customer originally emailed
				if (interaction.status == context.tenant.statuses.statusSentWaitingReply)
				{
					// Either branch yields an empty string rather than null when the source object
					// is missing.
					result.reCC = (interaction.composition != null && interaction.composition.response != null) ?
							  		interaction.composition.response.CC :
							  		"";
				}
				else
				{
					result.reCC = (interaction.email != null) ? interaction.email.reCC : "";
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameStoreAgentData;

		/// <summary>
		/// An empty agentID leaves result untouched, so a fresh result keeps a null name.
		/// </summary>
		public static bool StoreAgentData(string agentID, ref string result, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameStoreAgentData);
			try
			{
				if (CompareID.NotEmpty(agentID))
				{
					Contact agent = null;
					if (!context.tenant.contacts.LookForContact(agentID, ref agent, ierror, context))
					{
						return false;
					}

					if (!context.connection.CheckRefresh(ierror, context, agent))
					{
						return false;
					}

					if (!agent.ContactName("Agent ", ref result, ierror, context))
					{
						return false;
					}
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameStoreResponse;
		
		/// <summary>
		/// Sets response to the interaction's unsent response, or leaves it null, and fills the
		/// response fields from it or, failing that, from the interaction itself.
		/// </summary>
		public static bool StoreResponse(Interaction interaction, ref Interaction response, MessageQueueGetDetailsResult result, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameStoreResponse);
			try
			{
				if (!context.tenant.interactions.GetUnsentResponse(interaction, ref response, ierror, context))
				{
					return false;
				}

				if (response != null)
				{
					if (!context.connection.CheckRefresh(ierror, context, response))
					{
						return false;
					}
					if (response.composition == null)
					{
						// An unsent response must be a composition; any other kind is an internal
						// error.
						return ierror.InternalError(context, "Retrieved unsent response Interaction is not a composition: {0}", response.interactionID);
					}
					result.unsentResponseID = response.interactionID;

					var htmlBody = response.GetBody("html");
					Interaction.Body textBody;
					// HTML is preferred; a plain body is converted to HTML, and with neither body
					// responseBodyHtml stays null until the guard below.
					if (htmlBody != null)
					{
						if (!htmlBody.GetText(ref result.responseBodyHtml, ierror, context))
						{
							return false;
						}
					}
					else if ((textBody = response.GetBody("plain")) != null)
					{
						string bodyPlain = null;
						if (!textBody.GetText(ref bodyPlain, ierror, context))
						{
							return false;
						}
						bodyPlain = Sample.Pointer.KeepNotNull(bodyPlain);
						result.responseBodyHtml = Message.CreateHtmlBody(bodyPlain);
					}

					// The Re prefix is built from the response's thread and ID and kept apart from
					// the subject, whose prefixes are stripped at the end.
					result.subjectPrefix = MessageParse.Subject.MakeRePrefix(response.threadID, response.interactionID);
					result.responseSubject = response.composition.subject;
					foreach (var attachment in response.attachmentsByID.Values)
					{
						if (!context.connection.CheckRefresh(ierror, context, attachment))
						{
							return false;
						}
						var al = new AttachmentList();
						al.attachmentID = attachment.attachmentID;
						al.interactionID = attachment.interaction.interactionID;
						al.contentID = attachment.contentID;
						// The MIME type is appended in brackets when known, e.g. "report.pdf" with
						// "application/pdf" becomes "report.pdf (application/pdf)".
						al.name = attachment.name + (attachment.mimeType != null ? " (" + attachment.mimeType + ")" : "");
						result.responseAttachments.Add(al);
					}
				}
				else
				{
					result.unsentResponseID = "";
					result.subjectPrefix = MessageParse.Subject.MakeRePrefix(interaction.threadID, interaction.interactionID);
					// The reply subject comes from the email if present, then the composition,
					// else empty.
					if (interaction.email != null)
					{
						result.responseSubject = interaction.email.subject;
					}
					else if (interaction.composition != null)
					{
						result.responseSubject = interaction.composition.subject;
					}
					else
					{
						result.responseSubject = "";
					}
					result.responseBodyHtml = result.responseNote = "";
				}
				
				// Now get the note.
				var b = (response != null ? response.GetBody("note") : null) ?? 
					interaction.GetBody("note");
				if (b != null && !b.GetText(ref result.responseNote, ierror, context))
				{
					return true;
				}
				// Both fields are forced non-null so callers always receive strings.
				result.responseBodyHtml = Sample.Pointer.KeepNotNull(result.responseBodyHtml);
				result.responseNote = Sample.Pointer.KeepNotNull(result.responseNote);
				// Now remove subject header prefixes.
				if (!MessageParse.Subject.RemovePrefixes(ref result.responseSubject, ierror, context))
				{
					return false;
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
	}
}
