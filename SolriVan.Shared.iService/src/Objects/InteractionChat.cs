/*
 * Creates, finds and resolves chat interactions. CreateChat validates the message properties and
 * builds a composition in chat-waiting status with the tenant's chat type. It then sets the
 * properties and registers a new chat guid and keep-alive time in the database before attaching an
 * InteractionChat to the interaction. FindChat maps a chat guid back to its interaction.
 * ResolveChat renders the chat history for its chatGuid into the composition body, marks the
 * interaction resolved and publishes chat updates. In CreateChat a recorded user error still
 * returns true, so callers must check ierror as well as the result.
 */
#pragma warning disable 108

using System;
using System.Collections.Generic;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.MessageParse;

using SolriVan.Shared.iService.Objects;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	public class InteractionChat
	{
		public class ChatMessage
		{
			public string	contactID;
			public DateTime	time;
			public string	messageHtml;
		}
		
		public Interaction					interaction;
		public DateTime?					answerTime;
		public DateTime?					keepAliveTime;
		public string						chatGuid;
		/// <summary>
		/// Starts empty; none of the methods here add to it.
		/// </summary>
		public List<ChatMessage>			messages = new List<ChatMessage>();
		
		public InteractionChat(Interaction owner)
		{
			this.interaction = owner;
		}

		/// <summary>
		/// Passed by reference to every Context built in CreateChat, as each method below does with
		/// its own static name field.
		/// </summary>
		private static string nameCreateChat;

		public static bool CreateChat(FormMaker.Block arguments,
			Tenant tenant,
			string websiteID, string customerID, string segmentID, string topicID, string subject, string bodyHtml, 
			List<Properties.SetProperty> properties,
			List<Properties.SetProperty> caseProperties,
			List<AttachmentUpload> uploads, string descriptionCode, int magic, Contact callingAgent, Sample.StringSet accessibleSegmentIDs, AccessRights.Right.List accessRights,
			ref Interaction interaction,
			IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameCreateChat, "Create Chat Step");
			try {
				// Properties are checked before anything is created, so a rejection here leaves no
				// interaction behind.
				if (!InteractionProperties.CheckMessageProperties(null, topicID, customerID, callingAgent, 
					Interaction.Kind.Answer, true, properties, accessibleSegmentIDs, ierror, context))
				{
					return false;
				}
				// A user error returns true with interaction unchanged and nothing stored.
				if (ierror.HaveUserError())
				{
					return true;
				}

				// Interaction types are refreshed first so the typeChat read next is current.
				if (!context.connection.CheckRefresh(ierror, context, tenant.interactionTypes))
				{
					return false;
				}
				var typeChat = tenant.interactionTypes.typeChat;
				// On success this fills the ref interaction with the new interaction, created in
				// statusChatWaiting.
				if (!InteractionComposition.CreateComposition(subject, null, bodyHtml, null,
					uploads, false, customerID, null, topicID, tenant.statuses.statusChatWaiting, typeChat, null, null, descriptionCode, magic, callingAgent, accessRights, ref interaction, 
					ierror, context))
				{
					return false;
				}

				// Errors raised inside this block are labelled with the new interaction's ID.
				using (new SubContext(context, string.Format("Chat {0}", interaction.interactionID)))
				{
					if (!InteractionProperties.SetMessageProperties(interaction, properties, true, callingAgent, ierror, context))
					{
						return false;
					}
					// The interaction already exists at this point, so a user error here returns
					// it through the ref without a chat record or chat object.
					if (ierror.HaveUserError())
					{
						return true;
					}

					var guid = Magic.GetMagicGuid();
					// The chat row is registered under the guid first, then stamped with the
					// current time as its keep-alive.
					if (!iServiceInteractionsChatsCreate.NoResult(context.connection, CompareID.StringID(interaction), guid, ierror, context))
					{
						return false;
					}
					if (!iServiceInteractionsChatsKeepAlive.NoResult(context.connection, CompareID.StringID(interaction), Time.CurrentTime(), ierror, context))
					{
						return false;
					}
					// The chat object is attached only after both database calls succeed; its
					// answerTime and keepAliveTime stay null in memory.
					interaction.chat = new InteractionChat(interaction);
					interaction.chat.chatGuid = guid;
				}
				return true;
			}
			catch (Exception exc)
			{
				// Any exception becomes an error in ierror, and its return value is passed back.
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameFindChat;

		/// <summary>
		/// Connection and tenant come from the FormMaker block locals. If no chat matches the guid,
		/// chat is left as passed in and true is returned, so callers should pass null to detect a
		/// miss.
		/// </summary>
		public static bool FindChat(FormMaker.Block arguments, string chatGuid, ref Interaction chat, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameFindChat);
			try
			{
				var connection = arguments.GetLocal<Connection>("connection");
				var tenant = arguments.GetLocal<Tenant>("tenant");
				
				string interactionID = null;
				if (!iServiceInteractionsChatsFind.SingleOrNoResultString(connection, chatGuid, ref interactionID, ierror, context))
				{
					return false;
				}
				// interactionID stays null when the procedure finds no row.
				if (!Compare.Empty(interactionID))
				{
					if (!tenant.interactions.LookForInteraction(interactionID, ref chat, ierror, context))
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

		private static string nameResolveChat;

		/// <summary>
		/// Works on this chat's own interaction and chatGuid; the history body is replaced before
		/// the status changes, so the resolved interaction carries the transcript.
		/// </summary>
		public bool ResolveChat(FormMaker.Block arguments, string resolverID, string descriptionCodeID, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameResolveChat);
			try
			{
				var interaction = this.interaction;
				var tenant = context.tenant;
				
				// Generate the history.
				string response = "";
				// chatGuid is spliced into each userchat call of the template, producing a history
				// div with the question line followed by every chat line.
				if (!FormMaker.FormMaker.Evaluate("<div class=\"history\">\r\n  $value -userchat(questionlinehtml) -Pguid'" + chatGuid + "'$\r\n  $repeat -userchat(lines) -Pguid'" + chatGuid + "'$$value -userchat(linehtml)$\r\n$if -more$  $endif$$endrepeat$</div>", ref response, arguments, ierror, context))
				{
					return false;
				}
				// Now strip HTML.
				var plainBody = Message.CreatePlainBody(response);
				
				// The subject is kept; both the plain and HTML bodies become the rendered history.
				if (!interaction.composition.Modify(interaction.composition.subject, plainBody, response, null, ierror, context))
				{
					return false;
				}

				// Description codes are refreshed before resolving, since the resolve call
				// receives descriptionCodeID.
				if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
				{
					return false;
				}

				var oldAssigneeID = interaction.assignedToID;
				
				if (!interaction.SetStatusResolved(interaction.topicID, null, tenant.statuses.statusResolved, 
						interaction.type, resolverID, descriptionCodeID, null, ierror, context))
				{
					return false;
				}
				
				// The three publishes run after the status change so they see the resolved state;
				// a failure here returns false although the resolution is already made.
				if (!Chats.PublishUpdateChatSupervise(interaction, ierror, context))
				{
					return false;
				}
				if (!Chats.PublishUpdateChatCount(interaction.topicID, null, ierror, context))
				{
					return false;
				}
				if (!Chats.PublishUserChatStatus(interaction, ierror, context))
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
