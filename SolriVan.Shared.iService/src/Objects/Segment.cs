/*
 * Holds one segment's settings and keeps the tenant's segment lookup tables under
 * context.tenant.segments in step when it is created, modified or given a new parent. Database
 * procedure calls go first, and the in-memory fields are updated only after they return true.
 * Other methods set the default mailbox and response IDs, build the segment's default topics, and
 * find or create a customer contact and make sure it is a member. They also send contact-creation,
 * acknowledgment and agent-notification mail through AutoResponse objects and forward a message
 * into the segment. The nested List indexes segments by ID for display.
 */
using System;
using System.Collections.Generic;

using Sample;

namespace SolriVan.Shared.iService.Objects
{
	public class Segment
	{
		public string segmentID;
		public string name;
		public string parentID;
		public string description;
		public bool isStandard;
		public string defaultResponseIDAcknowledgment;
		public string defaultResponseIDContactCreation;
		public string defaultResponseIDAgentNotify;
		public string defaultResponseIDArticleNotify;
		public string rootTopicID;
		public string mailboxID;
		public string servicelevelID;
		public bool queueAllSameContact;

		/// <summary>
		/// IDs of direct child segments. SetParent maintains it on the parent object, not on the
		/// child.
		/// </summary>
		public StringSet childrenIDs = new StringSet();

		public StringTable<string> _autoResponseIDForName = new StringTable<string>();
		public StringTable<string> _filterIDForName = new StringTable<string>();
		public StringTable<string> _topicNameForID = new StringTable<string>();
		public StringSet _mailboxIDs = new StringSet();

		/// <summary>
		/// Uses string.CompareTo on segmentID, which is culture-sensitive; a null segmentID here
		/// throws.
		/// </summary>
		public int CompareTo(Segment other)
		{
			return segmentID.CompareTo(other.segmentID);
		}

		/// <summary>
		/// Case-insensitive name order; String.Compare sorts a null name before any non-null one.
		/// </summary>
		public static int CompareName(Segment left, Segment right)
		{
			return String.Compare(left.name, right.name, true); 
		}


		static string nameSetParent = "set parent";

		/// <summary>
		/// Updates memory only, with no database call. The old parent must be read from
		/// this.parentID before it is overwritten, or the segment would stay listed among the old
		/// parent's children. Setting the same parent removes and re-adds the ID. If the new parent
		/// is not in _segments, parentID and _segmentParentIDForID are still set, but no children
		/// list changes.
		/// </summary>
		public bool SetParent(string parentID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetParent);
			try
			{
				if (CompareID.NotEmpty(this.parentID))
				{
					var oldParent = context.tenant.segments._segments.Get(this.parentID);
					if (oldParent != null)
						oldParent.childrenIDs.Remove(segmentID);
				}

				this.parentID = parentID;
				context.tenant.segments._segmentParentIDForID[segmentID] = parentID;

				var parent = context.tenant.segments._segments.Get(this.parentID);
				if (parent != null)
					parent.childrenIDs.Add(segmentID);

				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}


		static string nameCreate = "create";

		/// <summary>
		/// The add procedure returns the new segment's ID into this.segmentID, which
		/// _segmentIsStandardForID and SetParent then key on. The procedure takes name before
		/// parentID, the reverse of this method's parameters.
		/// </summary>
		public bool Create(SolriVan.Shared.Database.Connection connection, string parentID, string name, string description, bool isStandard, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreate);
			try
			{
				if (!Database.Procedures.iServiceSegmentsAdd.SingleResultString(connection, name, parentID, description, isStandard, ref this.segmentID, ierror, context))
					return false;

				this.name = name;
				this.description = description;
				this.isStandard = isStandard;

				context.tenant.segments._segmentIsStandardForID[segmentID] = isStandard;

				if (!SetParent(parentID, ierror, context))
					return false;

				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		static string nameModify = "modify";

		/// <summary>
		/// Rejects an empty parentID before any write. It then saves the segment and calls the
		/// service-level update procedure for the queued and unassigned statuses. The statuses
		/// cache is refreshed first because both status IDs are read from it. Only after these
		/// calls succeed are names, description, parent, standard flag and service-level fields
		/// changed in memory.
		/// </summary>
		public bool Modify(string name, string parentID, string description, bool isStandard, string servicelevelID, bool queueAllSameContact, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameModify);
			try
			{
				if (CompareID.EmptyID(parentID))
					return ierror.InternalError(context, "Not allowed to have no parent segment.");

				if (!Database.Procedures.iServiceSegmentsModify.NoResult(context.connection, CompareID.StringID(this), name, parentID, description, isStandard, servicelevelID, queueAllSameContact, ierror, context))
					return false;

				if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses))
					return false;

				if (!Database.Procedures.iServiceServiceLevelsUpdateSegment.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(context.tenant.statuses.statusQueued), ierror, context))
					return false;

				if (!Database.Procedures.iServiceServiceLevelsUpdateSegment.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(context.tenant.statuses.statusUnassigned), ierror, context))
					return false;

				// On a rename, the old name's entry in _segmentIDForName is set to null rather
				// than removed. For example, renaming "Sales" to "Support" maps "Sales" to null
				// and "Support" to segmentID. A null current name would throw at CompareTo.
				if (this.name.CompareTo(name) != 0)
				{
					context.tenant.segments._segmentIDForName[this.name] = null;

					this.name = name;
					context.tenant.segments._segmentNameForID[segmentID] = name;
					context.tenant.segments._segmentIDForName[name] = segmentID;
				}

				this.description = description;

				if (!SetParent(parentID, ierror, context))
					return false;

				// Only a change from non-standard to standard builds the default topics. Going
				// from standard to non-standard just clears the flag and removes nothing.
				if (!this.isStandard && isStandard)
				{
					this.isStandard = true;
					if (!CreateDefaultStandardObjects(ierror, context))
						return false;
				}
				else
				{
					this.isStandard = isStandard;
				}
				context.tenant.segments._segmentIsStandardForID[segmentID] = isStandard;

				this.servicelevelID = servicelevelID;
				this.queueAllSameContact = queueAllSameContact;

				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		public class List : ByIDList<Segment>
		{
			static string nameRemoveHiddenSegment = "remove hidden segment";

			/// <summary>
			/// Asks the tenant's segment collection for the hidden segment's ID and drops that ID
			/// from this list. Remove is called with whatever ID comes back.
			/// </summary>
			public bool RemoveHiddenSegment(IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameRemoveHiddenSegment);
				try
				{
					string segmentID = null;
					if (!context.tenant.segments.GetHiddenSegmentID(ref segmentID, ierror, context))
						return false;
					Remove(segmentID);
					return true;
				}
				catch (Exception ex)
				{
					return ierror.ExceptionError(context, ex);
				}
			}

			public override string GetID(Segment obj)
			{
				return obj.segmentID;
			}

			public override string GetName(Segment obj)
			{
				// The hidden global parent segment shows as "-- All --" instead of its stored
				// name.
				if (obj.name.Comp(Segments.hiddenGlobalParentSegmentName))
					return "-- All --";
				return obj.name;
			}
		}

		static string nameSetDefaultMailbox = "set default mailbox";

		/// <summary>
		/// Has no try block, unlike most methods here, so exceptions reach the caller instead of
		/// ierror. The field changes only after the procedure succeeds. The four SetDefault methods
		/// below follow the same pattern for their response IDs.
		/// </summary>
		public bool SetDefaultMailbox(string mailboxID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetDefaultMailbox);

			if (!Database.Procedures.iServiceSegmentsSetMailbox.NoResult(context.connection, CompareID.StringID(this), mailboxID, ierror, context))
				return false;

			this.mailboxID = mailboxID;

			return true;
		}

		static string nameSetDefaultAcknowledge = "set default acknowledge";

		public bool SetDefaultAcknowledge(string responseID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetDefaultAcknowledge);

			if (!Database.Procedures.iServiceSegmentsSetAcknowledge.NoResult(context.connection, CompareID.StringID(this), responseID, ierror, context))
				return false;

			defaultResponseIDAcknowledgment = responseID;

			return true;
		}

		static string nameSetDefaultContactCreation = "set default contact creation";

		public bool SetDefaultContactCreation(string responseID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetDefaultContactCreation);

			if (!Database.Procedures.iServiceSegmentsSetContactCreation.NoResult(context.connection, CompareID.StringID(this), responseID, ierror, context))
				return false;

			defaultResponseIDContactCreation = responseID;

			return true;
		}

		static string nameSetDefaultAgentNotify = "set default agent notify";

		public bool SetDefaultAgentNotify(string responseID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetDefaultAgentNotify);

			if (!Database.Procedures.iServiceSegmentsSetAgentNotify.NoResult(context.connection, CompareID.StringID(this), responseID, ierror, context))
				return false;

			defaultResponseIDAgentNotify = responseID;

			return true;
		}

		static string nameSetDefaultArticleNotify = "set default article notify";

		public bool SetDefaultArticleNotify(string responseID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetDefaultArticleNotify);

			if (!Database.Procedures.iServiceSegmentsSetArticleNotify.NoResult(context.connection, CompareID.StringID(this), responseID, ierror, context))
				return false;

			defaultResponseIDArticleNotify = responseID;

			return true;
		}

		static string nameCreateDefaultStandardObjects = "create default standard objects";

		/// <summary>
		/// Acts only while rootTopicID is empty. It creates an "All Topics" root topic, then the
		/// undeliverable and spam topics as its children. Each child gets the same Modify
		/// arguments. Each CreateTopic must succeed before the next runs, because the children need
		/// rootTopic.topicID.
		/// </summary>
		public bool CreateDefaultStandardObjects(IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreateDefaultStandardObjects);
			try
			{
				if (CompareID.EmptyID(rootTopicID))
				{
					Topic rootTopic = null;
					if (!context.tenant.topics.CreateTopic(segmentID, "All Topics", null, ref rootTopic, ierror, context))
						return false;

					Topic topicUndelivered = null;
					if (!context.tenant.topics.CreateTopic(segmentID, Topics.topicNameUndeliverable, rootTopic.topicID, ref topicUndelivered, ierror, context))
						return false;
					if (!topicUndelivered.Modify(topicUndelivered.name, null, true, null, true, null, false, false, null, ierror, context))
						return false;

					Topic topicSpam = null;
					if (!context.tenant.topics.CreateTopic(segmentID, Topics.topicNameSpam, rootTopic.topicID, ref topicSpam, ierror, context))
						return false;
					if (!topicSpam.Modify(topicSpam.name, null, true, null, true, null, false, false, null, ierror, context))
						return false;
				}
				
				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		static string nameGetOrCreateCustomer = "get or create customer";

		/// <summary>
		/// The customer is left unchanged and true is returned when contactID fails
		/// IntStringID.Validate, names no contact, or belongs to a contact without this e-mail
		/// among its logins. Callers must therefore check customer, and createdContact is not set
		/// on those paths.
		/// </summary>
		public bool GetOrCreateCustomer(Contact callingAgent, string contactID, string emailAddress, ref Contact customer, ref bool createdContact, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetOrCreateCustomer);
			try
			{
				emailAddress = emailAddress.Trim().ToLower();

				if (contactID != null)
				{
					if (!IntStringID.Validate(contactID))
						return true;

					Contact contact = null;
					if (!context.tenant.contacts.LookForContact(contactID, ref contact, ierror, context))
						return false;

					if (contact == null)
						return true;

					if (!context.connection.CheckRefresh(ierror, context, contact))
						return false;

					if (!contact.logins.ContainsKey(emailAddress))
						return true;

					customer = contact;
					createdContact = false;
				}
				else
				{
					// With no contactID, the contact is found by login e-mail. If none is found, a
					// customer-type contact is created with an "Email" login and a random
					// password, and createdContact is set to true.
					if (!context.tenant.contacts.GetFromLoginEmail(emailAddress, ref customer, ierror, context))
						return false;

					if (customer != null)
					{
						createdContact = false;

						if (!context.connection.CheckRefresh(ierror, context, customer))
							return false;
					}
					else
					{
						using (new SubContext(context, "Create Contact"))
						{
							ContactType contactType = null;
							if (!context.tenant.contactTypes.LoadContactTypeName(ContactType.contactTypeCustomer, ref contactType, ierror, context))
								return false;
							if (!context.tenant.contacts.CreateContact(contactType, ref customer, ierror, context))
								return false;
							if (!customer.LoginNameAddOrUpdate(callingAgent, emailAddress, "Email", ierror, context))
								return false;
							if (!customer.PasswordSet(Contact.GenerateRandomPassword(), ierror, context))
								return false;
							createdContact = true;
						}
					}
				}
				
				// Reached only with customer set. Membership is loaded before the Has check so
				// that the segment is not added twice.
				if (!customer.LoadMembership(ierror, context))
					return false;

				if (!customer.segmentIDs.Has(segmentID))
					if (!customer.AddSegmentMembership(segmentID, ierror, context))
						return false;

				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		static string nameSmtpSendCreation = "smtp send creation";

		public bool SmtpSendCreation(FormMaker.Block arguments, Interaction interaction, Contact contact, string emailAddress, Contact callingAgent, string descriptionCode, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSmtpSendCreation);
			try
			{
				// Sends nothing and still succeeds when the segment has no contact-creation
				// response or no default mailbox.
				if (CompareID.EmptyID(defaultResponseIDContactCreation))
					return true;
				if (CompareID.EmptyID(mailboxID))
					return true;

				AutoResponse defaultResp = null;
				if (!context.tenant.autoResponses.LoadAutoResponse(defaultResponseIDContactCreation, ref defaultResp, ierror, context))
					return false;

				if (!defaultResp.SmtpSendCreation(arguments, interaction, mailboxID, contact, emailAddress, callingAgent, descriptionCode, ierror, context))
					return false;

				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		static string nameSmtpSendAcknowledge = "smtp send acknowledge";

		/// <summary>
		/// The topic's own autoResponseID takes priority, and neverAutoResponse on the topic only
		/// blocks falling back to the segment default. For example, a topic with no response and
		/// neverAutoResponse set makes responseID empty, so nothing is sent. An empty mailboxID
		/// argument falls back to the segment's mailbox, and a mailbox that is not found also sends
		/// nothing.
		/// </summary>
		public bool SmtpSendAcknowledge(FormMaker.Block arguments, Interaction interaction, string mailboxID, string emailAddress, bool checkForRecent, Contact callingAgent, string descriptionCode, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSmtpSendAcknowledge, "Auto Acknowledge");
			try
			{
				string responseID = interaction.topic.autoResponseID;
				if (CompareID.EmptyID(responseID) && !interaction.topic.neverAutoResponse)
					responseID = defaultResponseIDAcknowledgment;
				if (CompareID.EmptyID(responseID))
					return true;

				if (CompareID.EmptyID(mailboxID))
					mailboxID = this.mailboxID;

				Mailbox sourceMailbox = null;
				if (!context.tenant.mailboxes.LookForMailbox(mailboxID, ref sourceMailbox, ierror, context))
					return false;
				if (sourceMailbox == null)
					return true;
				
				// When asked, it skips sending if the same response already went recently to this
				// customer from the mailbox's reply-to address.
				if (checkForRecent)
				{
					bool recentAutoResponse = false;
					if (!context.tenant.interactions.CheckRecentAutoResponse(interaction.Customer, sourceMailbox.PrettyReplyTo(false), responseID, ref recentAutoResponse, ierror, context))
						return false;
					if (recentAutoResponse)
						return true;
				}

				AutoResponse ar = null;
				if (!context.tenant.autoResponses.LoadAutoResponse(responseID, ref ar, ierror, context))
					return false;

				if (!ar.SmtpSendAcknowledgment(arguments, interaction, sourceMailbox, emailAddress, callingAgent, descriptionCode, ierror, context))
					return false;

				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		static string nameSmtpSendAgentNotification = "smtp send agent notification";

		/// <summary>
		/// The notification comes from the topic's agent-notify setting or its default, and null
		/// means nothing is sent. The mailbox falls back to the segment's. Null is passed as the
		/// e-mail address to the notification's send.
		/// </summary>
		public bool SmtpSendAgentNotification(FormMaker.Block arguments, Interaction interaction, string mailboxID, Contact callingAgent, string descriptionCode, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSmtpSendAgentNotification);
			try
			{
				AutoResponse notification = null;
				if (!interaction.topic.GetAgentNotifyOrDefault(ref notification, ierror, context))
					return false;
				if (notification == null)
					return true;

				if (CompareID.EmptyID(mailboxID))
					mailboxID = this.mailboxID;

				if (CompareID.EmptyID(mailboxID))
					return true;

				Mailbox sourceMailbox = null;
				if (!context.tenant.mailboxes.LookForMailbox(mailboxID, ref sourceMailbox, ierror, context))
					return false;
				if (sourceMailbox == null)
					return true;

				if (!notification.SmtpSendAgentNotification(arguments, interaction, sourceMailbox, null, callingAgent, descriptionCode, ierror, context))
					return false;

				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		static string nameForwardMessage = "forward message";

		/// <summary>
		/// The interaction moves to unassigned status in the mailbox's topic, or in the segment
		/// root topic when the mailbox has none. An error is returned when both are empty. The
		/// customer then joins this segment if needed before the message is accepted.
		/// </summary>
		public bool ForwardMessage(FormMaker.Block arguments, Mailbox mailbox, Interaction interaction, Contact customer, Contact modifyingAgent, string descriptionCode, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameForwardMessage, String.Format("Forward Segment {0}", segmentID));
			try
			{
				var topicID = CompareID.NotEmpty(mailbox.topicID) ? mailbox.topicID : rootTopicID;
				if (CompareID.EmptyID(topicID))
					return ierror.InternalError(context, "Mailbox has invalid topic ID: {0}", mailbox.topicID);
				if (!interaction.SetStatus(topicID, null, context.tenant.statuses.statusUnassigned, interaction.type, CompareID.GetID(modifyingAgent), descriptionCode, ierror, context))
					return false;

				if (!customer.LoadMembership(ierror, context))
					return false;

				if (!customer.segmentIDs.Has(segmentID))
					if (!customer.AddSegmentMembership(segmentID, ierror, context))
						return false;

				using (new SubContext(context, "Unsent Response"))
				{
					Interaction unsentResponse = null;
					if (!context.tenant.interactions.GetUnsentResponse(interaction, ref unsentResponse, ierror, context))
						return false;
					if (unsentResponse != null)
					{
						if (!context.connection.CheckRefresh(ierror, context, unsentResponse))
							return false;
						// Any unsent response is moved to interaction.topicID, read after the
						// SetStatus call above, and keeps its own status and type.
						if (!unsentResponse.SetStatus(interaction.topicID, null, unsentResponse.status, unsentResponse.type, CompareID.GetID(modifyingAgent), descriptionCode, ierror, context))
							return false;
					}
				}

				if (!mailbox.AcceptMessage(arguments, interaction, null, customer, modifyingAgent, descriptionCode, ierror, context))
					return false;

				// The forward to this mailbox is recorded against the raw message only when the
				// interaction has an e-mail with a raw message ID.
				if (interaction.email != null && CompareID.NotEmpty(interaction.email.rawMessageID))
					if (!Database.Procedures.iServiceRawMessagesForwardSegment.NoResult(context.connection, interaction.email.rawMessageID, CompareID.StringID(mailbox), ierror, context))
						return false;

				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}
	}
}
