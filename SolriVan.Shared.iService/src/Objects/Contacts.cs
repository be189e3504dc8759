/*
 * Manages one tenant's contacts. It creates contacts and agents in the database, keeps loaded
 * contacts in a cache keyed by ID, finds contacts from IDs, login emails and password-reset
 * confirmations, builds email recipient lists, checks email logins, and gathers the state a client
 * needs after login. Lookups go through LookForContact, which checks the cache first, then checks
 * the ID against the database, then caches a new Contact that holds only its ID and refreshes it
 * through the connection. Each method other than the constructor builds a Context from the caller
 * and a static name, passes on a false result from any step, and turns exceptions into
 * ierror.ExceptionError. Lookups that find nothing still return true, with a null contact or a
 * false isValid, so callers must check both the return value and the output.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using static SolriVan.Shared.iService.Objects.AccessRights;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.FormMaker;
using static SolriVan.Shared.iService.Objects.Properties;
using Sample;
using SolriVan.Shared.iService;
using iServiceDB = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
    //
    //	class Contacts	-	Manage contacts.
    //
    public class Contacts
    {
		/// <summary>
		/// Result filled by LoginLoggedIn. The list fields start empty and the method only appends
		/// to them, so a reused result keeps its earlier entries.
		/// </summary>
		public class LoginLoggedInResult
		{
			public string									tenantID;
			public bool										isLoggedIn;
			public string									contactID;
			public string									contactName;
			public string									styleSheet;
			public bool										alsoUseDefaultCSS;
			public bool										isPasswordResetConfigured;
			public string									spamPolicyUrl;
			public string									registrationFormID;
			public string									broadcastMessage;
			public bool										isAvailable;
			public int										numChats;
			public List<PropertyLogin>						logins					= new ();
			public List<string>								accessRights			= new ();
			public List<MessageSearch.InteractionList>		chats					= new ();
			public List<string>								accessibleSegments		= new ();
		}

		/// <summary>
		/// Cache of contacts already loaded for this tenant, keyed by contact ID. CreateContact and
		/// LookForContact add to it, and later lookups of the same ID return the cached instance.
		/// </summary>
		public Contact.List										contactsByID			= new ();
		public Tenant											tenant;
		public ContactSearch									search;

		/// <summary>
		/// Each name is built once for the type and passed by reference to the Context that the
		/// matching method creates.
		/// </summary>
		private static string									nameCreateContact				= Context.Name(typeof(Contacts), "CreateContact");
		private static string									nameCreateAgent					= Context.Name(typeof(Contacts), "CreateAgent");
		private static string									nameCheckContactID				= Context.Name(typeof(Contacts), "CheckContactID");
		private static string									nameLookForContact				= Context.Name(typeof(Contacts), "LookForContact");
		private static string									nameLoadContacts				= Context.Name(typeof(Contacts), "LoadContacts");
		private static string									nameCreateRecipientList			= Context.Name(typeof(Contacts), "CreateRecipientList");
		private static string									nameGetFromLoginEmail			= Context.Name(typeof(Contacts), "GetFromLoginEmail");
		private static string									namePasswordResetConfirm		= Context.Name(typeof(Contacts), "PasswordResetConfirm");
		private static string									nameValidateLogin				= Context.Name(typeof(Contacts), "ValidateLogin");
		private static string									nameValidateEmailAddress		= Context.Name(typeof(Contacts), "ValidateEmailAddress");
		private static string									nameLoginLoggedInWork			= Context.Name(typeof(Contacts), "LoginLoggedInWork");


		public Contacts(Tenant owner)
		{
			tenant				= owner;
			// The search object gets this instance, so it can reach the cache and the owning
			// tenant.
			search				= new ContactSearch(this);
		}

		/// <summary>
		/// Whatever contact held on entry is replaced by a new instance. Its contactID is filled by
		/// the database insert for the given type, and it is cached before the agent check runs.
		/// </summary>
		public bool CreateContact(ContactType type, ref Contact contact, IError ierror, Context caller)
		{
			Context			context		= new Context(caller, ref nameCreateContact);

			try
			{
				contact				= new Contact(this);

				if (!iServiceDB.iServiceContactsAdd.SingleResultString(context.connection, CompareID.StringID(type), ref contact.contactID, ierror, context))
					return false;

				contact.typeID		= type.typeID;
				// Clears _countForID after the insert, so a value computed before this contact
				// existed is not reused.
				context.tenant.contactTypes._countForID = null;
				contactsByID.Add(contact);

				bool			isAgent		= false;
				if (!type.IsAgentType(ref isAgent, ierror, context))
					return false;

				// Agent types also get an agent options row, an empty AgentInfo and tracking in
				// tenant.agents. Later code in this class treats a non-null agentInfo as the sign
				// that a contact is an agent.
				if (isAgent)
				{
					if (!iServiceDB.iServiceAgentsOptionsAdd.NoResult(context.connection, CompareID.StringID(contact), ierror, context))
						return false;

					contact.agentInfo	= new Contact.AgentInfo();
					if (!context.tenant.agents.Track(contact, ierror, context))
						return false;
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		/// <summary>
		/// Creates the contact through the tenant's contact manager, then gives it an "Email" login
		/// and a password. The new ID is added to agentsIDs only after both steps succeed.
		/// </summary>
		public bool CreateAgent(
			Contact							callingAgent,
			ContactType						type,
			string							emailAddress,
			string							password,
			ref Contact						contact,
			IError							ierror,
			Context							caller)
		{
			Context			context		= new Context(caller, ref nameCreateAgent);

			try
			{
				if (!tenant.contacts.CreateContact(type, ref contact, ierror, context))
					return false;

				// Because of short-circuit evaluation, the password is not set when adding the
				// login fails.
				if (!contact.LoginNameAddOrUpdate(callingAgent, emailAddress, "Email", ierror, context) ||
						!contact.PasswordSet(password, ierror, context))
					return false;

				tenant.agents.agentsIDs.Add(contact.contactID);
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		/// <summary>
		/// The return value only says whether the check ran, and isValid holds the answer. A
		/// malformed ID gives isValid false without any database call.
		/// </summary>
		public bool CheckContactID(string contactID, ref bool isValid, IError ierror, Context caller)
		{
			Context			context		= new Context(caller, ref nameCheckContactID);

			try
			{
				isValid				= false;
				if (!IntStringID.Validate(contactID))
					return true;

				// The find call overwrites the local contactID with the stored value, or with null
				// when no row matches. That null is what marks the ID as unknown.
				if (!iServiceDB.iServiceContactsFind.SingleOrNoResultString(context.connection, CompareID.StringID(contactID), ref contactID, ierror, context))
					return false;

				if (contactID == null)
					return true;

				isValid				= true;
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		public bool LookForContact(string contactID, ref Contact contact, IError ierror, Context caller)
		{
			Context			context		= new Context(caller, ref nameLookForContact);

			try
			{
				// A cache hit skips the database ID check, and goes straight to the refresh below.
				contact				= contactsByID.Get(contactID);
				if (contact == null)
				{
					bool	isValidContactID	= false;
					if (!CheckContactID(contactID, ref isValidContactID, ierror, context))
						return false;

					if (!isValidContactID)
					{
						contact				= null;
						return true;
					}

					// Only the ID is set here. The rest is loaded by CheckRefresh, which runs for
					// cached and new contacts alike.
					contact				= new Contact(this);
					contact.contactID	= contactID;

					contactsByID.Add(contact);
				}

				if (!context.connection.CheckRefresh(ierror, context, contact))
					return false;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		/// <summary>
		/// Appends the contacts it finds to contacts in input order and skips IDs that do not
		/// resolve. At the first failure it stops, so contacts may already be partly filled.
		/// </summary>
		public bool LoadContacts(IEnumerable<string> contactIDs, Contact.List contacts, IError ierror, Context caller)
		{
			Context			context		= new Context(caller, ref nameLoadContacts);

			try
			{
				foreach (string contactID in contactIDs)
				{
					Contact			contact		= null;
					if (!LookForContact(contactID, ref contact, ierror, context))
						return false;
					if (contact != null)
						contacts.Add(contact);
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		public bool CreateRecipientList(Contact.List contacts, bool checkAgents, ref string recipientList, IError ierror, Context caller)
		{
			Context			context		= new Context(caller, ref nameCreateRecipientList);

			try
			{
				// The property definitions are refreshed first, because the agent setting lookups
				// in the loop read them.
				if (!context.connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions))
					return false;

				// Builds a comma-separated list of addresses in angle brackets. For example, two
				// contacts with a@x and b@y give "<a@x>, <b@y>".
				recipientList		= "";
				foreach (Contact contact in contacts.Values)
				{
					if (!context.connection.CheckRefresh(ierror, context, contact, contact.properties))
						return false;

					string			emailAddress	= null;
					// For agents with checkAgents set, anyone whose receive-notifications setting
					// is not "true" is skipped. The notification address is used only if it
					// matches one of the agent's logins of type "Email"; otherwise the general
					// valid-address lookup below is used.
					if (contact.agentInfo != null)
					{
						if (checkAgents && !Compare.Comp(contact.properties.FirstValue(tenant.contactPropertyDefinitions.agentSettingReceiveNotifications), "true"))
							continue;

						emailAddress		= contact.properties.FirstValue(tenant.contactPropertyDefinitions.agentSettingNotificationAddress);
						if (emailAddress != null)
						{
							Contact.Login	login			= contact.logins[emailAddress];
							if (login == null || CompareID.DiffID(login.type, "Email"))
								emailAddress		= null;
						}
					}

					// Contacts without a usable address are left out silently, and the list may
					// end up empty.
					if (emailAddress != null || contact.GetValidEmailAddress(ref emailAddress))
					{
						if (recipientList.Length > 0)
							recipientList	+= ", ";
						recipientList	+= '<' + emailAddress + '>';
					}
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		public bool GetFromLoginEmail(string loginEmail, ref Contact contact, IError ierror, Context caller)
		{
			Context				context		= new Context(caller, ref nameGetFromLoginEmail);
			try
			{
				// Calling Trim on a null loginEmail throws, and the catch below turns that into an
				// exception error.
				loginEmail			= loginEmail.Trim();
				string				contactID	= null;

				using (Invocation invocation = iServiceDB.iServiceContactsLoginsGetFromName.Invoke(context.connection, loginEmail, ierror, context))
				{
					if (invocation == null)
						return false;

					// Only the first matching row is read. With no match the method returns true
					// and leaves contact as the caller passed it.
					if (invocation.Read())
						contactID	= invocation.GetString(0);
				}

				if (CompareID.NotEmpty(contactID))
					return LookForContact(contactID, ref contact, ierror, context);

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		/// <summary>
		/// Expects a row with the contact ID, the reset time and the original IP, in that order. A
		/// missing row, a null reset time, or a null IP or contact ID all give isValid false with a
		/// null contact.
		/// </summary>
		public bool PasswordResetConfirm(string confirmGuid, ref bool isValid, ref Contact contact, ref string originalIP, ref DateTime resetTime, IError ierror, Context caller)
		{
			Context				context		= new Context(caller, ref namePasswordResetConfirm);
			try
			{
				string				contactID	= null;
				using (Invocation invocation = iServiceDB.iServiceContactsPasswordResetConfirm.Invoke(context.connection, confirmGuid, ierror, context))
				{
					if (invocation == null)
						return false;

					if (!invocation.Read())
					{
						isValid				= false;
						contact				= null;
						return true;
					}

					contactID			= invocation.GetString(0);

					DateTime?		resetDateTime		= invocation.GetNullableValue<DateTime>(1);
					if (!resetDateTime.HasValue)
					{
						isValid				= false;
						contact				= null;
						return true;
					}
					// resetTime and originalIP are written before the null checks below, so they
					// can hold values even when isValid ends up false.
					resetTime			= resetDateTime.Value;
					originalIP			= invocation.GetNullableString(2);
				}

				if (originalIP == null || contactID == null)
				{
					isValid				= false;
					contact				= null;
					return true;
				}

				// isValid becomes true even if LookForContact returns a null contact, for example
				// when the stored ID no longer passes CheckContactID, so callers should check
				// contact as well.
				if (!LookForContact(contactID, ref contact, ierror, context))
					return false;

				isValid				= true;
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		/// <summary>
		/// Passes when the address is not used as any login, or when it belongs to contactID. It
		/// fails only for a blank address or one owned by another contact.
		/// </summary>
		public static bool ValidateLogin(
				string				emailAddress,
				string				contactID,
				IError              ierror,
				Context				caller)
		{
			Context			context		= new Context(caller, ref nameValidateLogin);

			try
			{
				if (Compare.Empty(emailAddress))
					return ierror.UserError(context, "Email address can not be blank.");

				using (Invocation invocation = iServiceDB.iServiceContactsLoginsGetFromName.Invoke(context.connection, emailAddress, ierror, context))
				{
					if (invocation == null)
						return false;

					if (invocation.Read())
					{
						if (CompareID.DiffID(invocation.GetString(0), contactID))
							return ierror.UserError(context, "Specified email address does not belong to the contact.");
					}
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		/// <summary>
		/// Stricter than ValidateLogin: the address must exist as a login, belong to contactID and
		/// be of type "Email". The "Bounced" check comes before the "Email" check, so bounced
		/// addresses get their own message.
		/// </summary>
		public static bool ValidateEmailAddress(
				string				emailAddress,
				string				contactID,
				IError              ierror,
				Context				caller)
		{
			Context			context		= new Context(caller, ref nameValidateEmailAddress);

			try
			{
				if (emailAddress == null || emailAddress.Length < 1)
					return ierror.UserError(context, "Email address can not be blank.");

				using (Invocation invocation = iServiceDB.iServiceContactsLoginsGetFromName.Invoke(context.connection, emailAddress, ierror, context))
				{
					if (invocation == null)
						return false;

					if (!invocation.Read())
						return ierror.UserError(context, "Specified email address is invalid: {0}", emailAddress);

					string				foundContactID		= invocation.GetString(0);
					string				loginType			= invocation.GetString(1);
					string				status				= invocation.GetString(2);

					if (CompareID.DiffID(contactID, foundContactID))
						return ierror.UserError(context, "Specified email address does not belong to the contact.");

					if (CompareID.SameID(loginType, "Bounced"))
						return ierror.UserError(context, "Specified email address is bounced: {0}", emailAddress);

					if (CompareID.DiffID(loginType, "Email"))
						return ierror.UserError(context, "The To field doesn't contain an email address. Select a valid email address to send an agent response. If the contact doesn't have an email address you can add one using the Contact Details tab.", emailAddress);

					return true;
				}
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}


		//	--------	Helpers	--------

		public static bool LoginLoggedIn(FormMaker.Block arguments, ref LoginLoggedInResult result, IError ierror, Context caller)
		{
			// Reads the calling agent, connection, website ID and tenant from the argument locals,
			// and builds the access rights with MakeValue. Every field of result that depends on
			// login, website, rights or agent status is set from these.
			Context			context		= new Context(caller, ref nameLoginLoggedInWork);
			try
			{
				Contact					callingAgent		= arguments.GetLocal<Contact>("callingAgent");
				Connection				connection			= arguments.GetLocal<Connection>("connection");
				Right.List				accessRights		= arguments.MakeValue<Right.List>("accessRights");
				string					websiteID			= arguments.GetLocal<string>("websiteID");
				Tenant					tenant				= arguments.GetLocal<Tenant>("tenant");

				result						= Pointer.KeepNotNull(result);
				result.tenantID				= tenant.tenantID;

				// A logged-in caller is refreshed together with the tenant's access rights, and
				// its logins are copied in key order as name and type pairs.
				if (callingAgent != null)
				{
					result.isLoggedIn			= true;
					if (!connection.CheckRefresh(ierror, context, callingAgent, tenant.accessRights))
						return false;

					result.contactID			= callingAgent.contactID;
					if (!callingAgent.ContactName("User ", ref result.contactName, ierror, context))
						return false;

					foreach (Contact.Login login in callingAgent.logins.ItemsSortedByKey())
					{
						PropertyLogin		propertyLogin		= new ();
						propertyLogin.name							= login.name;
						propertyLogin.type							= login.type;
						result.logins.Add(propertyLogin);
					}
				}
				else
				{
					// Anonymous callers get empty strings rather than nulls for ID and name.
					result.isLoggedIn			= false;
					result.contactID			= "";
					result.contactName			= "";
				}

				// Right names are copied whether or not anyone is logged in.
				foreach (Right right in accessRights.Values)
					result.accessRights.Add(right.name);

				// Look for the website.
				Website				website				= null;
				if (!context.tenant.websites.LookForWebsite(websiteID, ref website, ierror, context))
					return false;

				if (website != null)
				{
					result.styleSheet					= website.style;
					result.alsoUseDefaultCSS			= website.alsoUseDefaultCSS;
					result.spamPolicyUrl				= website.spamPolicyUrl;

					if (!website.GetPlaceholder("registration", ref result.registrationFormID, ierror, context))
						return false;

					// Password reset counts as configured only when the website has both a reset
					// mailbox ID and a reset notification ID.
					result.isPasswordResetConfigured	= CompareID.NotEmpty(website.resetMailboxID) && CompareID.NotEmpty(website.resetNotificationID);
				}
				else
				{
					result.styleSheet					= null;
					result.spamPolicyUrl				= null;
					result.registrationFormID			= null;
					result.isPasswordResetConfigured	= false;
				}

				// The broadcast message is fetched only for a logged-in caller who holds the chat
				// broadcast right.
				if (callingAgent != null && accessRights.Has(tenant.accessRights.rightChatBroadcast.right))
					if (!tenant.GetMessage(ref result.broadcastMessage, ierror, context))
						return false;

				// Chat data is gathered only for agents who hold the chat answer right or the top
				// message queue right. numChats comes from a count-only search for
				// "can-chat-answer", and the chat list comes from the inbox, keeping only "Chat"
				// entries whose interaction has a loaded chat.
				if (callingAgent != null && callingAgent.agentInfo != null)
				{
					if (accessRights.Has(tenant.accessRights.rightChatAnswer.right) || accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right))
					{
						result.isAvailable						= callingAgent.agentInfo.isAvailable;

						InteractionSearch.SearchParam	searchParam		= new (InteractionSearch.SearchParam.SearchType.Count, callingAgent);
						searchParam.AddOrGroup(new InteractionSearch.SearchParam.Part("can-chat-answer", (string)null));

						InteractionSearch.SearchResults	searchResults	= null;
						if (!tenant.interactions.searches.Search(searchParam, ref searchResults, ierror, context))
							return false;

						result.numChats			= searchResults.totalCount;

						List<MessageSearch.InteractionList> interactions	= [];
						if (!MessageSearch.ListInbox(arguments, null, interactions, ierror, context))
							return false;

						foreach (MessageSearch.InteractionList interaction in interactions)
						{
							if (Compare.Comp(interaction.type, "Chat"))
							{
								Interaction			iinteraction		= null;
								if (!tenant.interactions.LookForInteraction(interaction.id, ref iinteraction, ierror, context))
									return false;

								if (iinteraction != null && iinteraction.chat != null)
								{
									result.chats.Add(interaction);

									if (iinteraction.chat.messages.Count > 0)
									{
										InteractionChat.ChatMessage chatMessage	= iinteraction.chat.messages[iinteraction.chat.messages.Count - 1];

										interaction.previewIsAgent	= CompareID.DiffID(chatMessage.contactID, iinteraction.Customer.contactID);
										interaction.previewText		= (interaction.previewIsAgent ? "ME:" : "CUST:") + Message.CreatePlainBody(chatMessage.messageHtml);
										interaction.previewText		= interaction.previewText.Substring(0, Math.Min(30, interaction.previewText.Length));
									}
								}
							}
						}
					}
				}


				// List the segments this contact has access to.
				StringSet			segments			= new ();
				// Only a logged-in caller adds segments. The hidden segment is removed from the
				// set in every case, then whatever remains is appended to the result.
				if (callingAgent != null)
				if (!callingAgent.GetAllSegmentAccess(segments, ierror, context))
					return false;

				string				hiddenSegment		= null;
				if (!tenant.segments.GetHiddenSegmentID(ref hiddenSegment, ierror, context))
					return false;

				segments.Remove(hiddenSegment);

				result.accessibleSegments.AddRange(segments.Values);
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
    }
}
