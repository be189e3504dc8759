/*
 * Keeps one tenant's interactions, which are customer emails, agent compositions and responses: it
 * finds them, creates them and moves them between statuses. Lookups go through the shared
 * tenant.cache.interactionsByID first, then the database. LoadInteraction and
 * ValidateInteractionID build on LookForInteraction and InteractionExists. ReceivedEmail and
 * MakeAgentEmail create rows, publish an inbox update, set parent and thread, and cache the new
 * object. ReceivedReplyToNotification turns an agent's emailed answer to a notification into a
 * sent response that resolves the customer email. Each method builds a Context named by a static
 * string, reports problems through ierror and returns false only when the caller must stop.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using FM.WebSync;
using SolriVan;
using SolriVan.Shared;
using System.Text.RegularExpressions;
using SolriVan.Shared.iService;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.ActionSteps;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService.Objects;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Owned by one Tenant; the instance methods read statuses, types, mailboxes and the cache from
	/// that tenant, while the static methods use context.tenant instead.
	/// </summary>
	public class Interactions
	{
		/// <summary>
		/// The tenant this object was built for; the other members reach statuses, segments,
		/// mailboxes, files and the interaction cache through it.
		/// </summary>
		public Tenant tenant;
		public InteractionSearch searches;
		public InteractionHistory history;

          /// <summary>
          /// Context names for each method, built once from the app code, the class name and the
          /// method name with spaces removed; each is passed by ref to the matching Context
          /// constructor.
          /// </summary>
          private static string nameInteractionExists = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "InteractionExists");
          private static string nameValidateInteractionID = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "ValidateInteractionID");
          private static string nameValidateInteractionIDGet = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "ValidateInteractionID_Get");
          private static string nameLookForInteraction = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "LookForInteraction");
          private static string nameLoadInteraction = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "LoadInteraction");
          private static string nameReceivedEmail = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "ReceivedEmail");
          private static string nameReceivedReplyToNotification = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "ReceivedReplyToNotification");
          private static string nameFindForRawMessage = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "FindForRawMessage");
          private static string nameMakeInteractionBaseID = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "MakeInteractionBaseID");
          private static string nameMakeAgentEmail = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "MakeAgentEmail");
          private static string nameMakeUnsentAgentResponse = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "MakeUnsentAgentResponse");
          private static string nameCheckRecentAutoResponse = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "CheckRecentAutoResponse");
          private static string nameGetInteractionsOfStatus = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "GetInteractionsOfStatus");
          private static string nameGetUnsentResponse = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "GetUnsentResponse");
          private static string nameUnqueueAll = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "UnqueueAll");
          private static string nameUnqueueChats = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "UnqueueChats");
          private static string nameFindForwarded = SolriVan.String.WithNoSpaces(SolriVan.Shared.AppCode.iService + typeof(Interactions).Name + "." + "FindForwarded");

		/// <summary>
		/// The tenant is assigned before searches and history are built, because both receive this
		/// object and may read its tenant.
		/// </summary>
		public Interactions(Tenant owner)
		{
			tenant = owner;
			searches = new InteractionSearch(this);
			history = new InteractionHistory(this);
		}


        /// <summary>
        /// The return value only signals "no error"; the answer is in exists. A cached ID counts as
        /// existing without a database call. An ID that fails IntStringID.Validate is reported as
        /// not existing and still returns true, so "abc" yields exists == false with no query.
        /// </summary>
        public static bool InteractionExists(string interactionID, ref bool exists, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameInteractionExists);
            try
            {
                if (context.tenant.cache.interactionsByID.Get(interactionID) != null)
                {
                    exists = true;
                    return true;
                }

                exists = false;

                if (!IntStringID.Validate(interactionID))
                    return true;

                // The lookup writes its result back into the interactionID parameter: the found
                // ID, or null when no row matches, and that null is what decides exists below.
                if (!iServiceInteractionsFind.SingleOrNoResultString(context.connection, CompareID.StringID(interactionID), ref interactionID, ierror, context))
                    return false;

                if (interactionID == null)
                    exists = false;
                else
                    exists = true;

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }


        /// <summary>
        /// Validates interactionID.  If !allowEmpty ierror.UserError() if is empty.  If interactionID is not empty it must exist
        /// </summary>
        public static bool ValidateInteractionID(string interactionID, bool allowEmpty, IError ierror, Context caller)
        {
            // An empty ID is accepted only when allowEmpty is true; otherwise it goes through the
            // same existence check as any other value. A missing interaction is a user error and
            // not an internal one, and the method returns whatever ierror.UserError returns.
            Context context = new Context(caller, ref nameValidateInteractionID);
            try
            {
                if (CompareID.EmptyID(interactionID) && allowEmpty)
                    return true;
                bool exists = false;
                if (!InteractionExists(interactionID, ref exists, ierror, context))
                    return false;
                if (!exists)
                    return ierror.UserError(context, "Invalid interaction ID '{0}': {1}", interactionID, context.UserDescription());
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Validates interactionID.  If !allowEmpty ierror.UserError() if is empty.  If interactionID is not empty it must exist
        /// </summary>
        public static bool ValidateInteractionID(string interactionID, bool allowEmpty, ref Interaction interaction, IError ierror, Context caller)
        {
            // Overload that also loads the interaction. When the ID is empty and allowed,
            // interaction is left exactly as the caller passed it, so callers must pre-set it (for
            // example to null).
            Context context = new Context(caller, ref nameValidateInteractionIDGet);
            try
            {
                if (CompareID.EmptyID(interactionID) && allowEmpty)
                    return true;
                if (!ValidateInteractionID(interactionID, allowEmpty, ierror, context))
                    return false;
                // The first overload may have recorded a user error while returning true; in that
                // case loading is skipped and true is returned, so callers must check ierror for
                // the user error.
                if (ierror.HaveUserError())
                    return true;
                if (!context.tenant.interactions.LoadInteraction(interactionID, ref interaction, ierror, context))
                    return false;
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }





        /// <summary>
        /// Searches the memory cache.  if not found loads from the database.  If this fianlly returns null interaction no error is generated.
        /// </summary>
        public bool LookForInteraction(string interactionID, ref Interaction interaction, IError ierror, Context caller)
        {
            // Returns true with interaction null when the ID is unknown. A cache hit is refreshed
            // through CheckRefresh before it is returned. A miss creates an empty
            // Interaction(false) holding only the ID, adds it to the cache, and lets CheckRefresh
            // fill in the rest.
            Context context = new Context(caller, ref nameLookForInteraction);
            try
            {
                //If the interaction is already in the memory cache, we're done.
                interaction = tenant.cache.interactionsByID.Get(interactionID);
                if (interaction != null)
                {
                    if (!context.connection.CheckRefresh(ierror, context, interaction))
                        return false;
                    return true;
                }

                bool exists = false;
                int id = 0;

                // Non-numeric IDs end the search here with interaction still null from the cache
                // miss; this check uses Int32.TryParse, not the IntStringID.Validate that
                // InteractionExists applies.
                if (!Int32.TryParse(interactionID, out id))
                    return true;

                if (!InteractionExists(interactionID, ref exists, ierror, context))
                    return false;

                if (!exists)
                    return true;

                // The shell is cached before CheckRefresh fills it, so a failing refresh leaves a
                // partly loaded entry in tenant.cache.
                interaction = new Interaction(false);
                interaction.interactionID = interactionID;
                tenant.cache.interactionsByID.Add(interaction);

                if (!context.connection.CheckRefresh(ierror, context, interaction))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Same lookup as LookForInteraction, except that a missing interaction is treated as an
        /// internal error rather than a null result.
        /// </summary>
        public bool LoadInteraction(string interactionID, ref Interaction interaction, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLoadInteraction);
            try
            {
                if (!LookForInteraction(interactionID, ref interaction, ierror, context))
                    return false;
                if (interaction == null)
                    return ierror.InternalError(context, "Invalid interaction ID: {0}", interactionID);
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// If inReplyTo is an existing interaction the new email is added to its thread.  Otherwise a new interaction is created.
        /// </summary>
        public bool ReceivedEmail(Contact fromContact, string fromAddress, string reCC, string topicID, string mailboxID, Interaction inReplyTo, string rawMessageID, ref string subject, string descriptionCode, ref Interaction interaction, IError ierror, Context caller)
        {
            // Creates a new unassigned customer email interaction for an incoming message and
            // threads it under inReplyTo when one is given. subject is rewritten in place and the
            // caller sees the referenced form. The raw message must not already belong to an
            // interaction. Creation, inbox publishing, the service-level update, the subject
            // reference and the email row happen in the first block. Parent, thread, customer,
            // topic, segment and email fields are set in the second block.
            Context context = new Context(caller, ref nameReceivedEmail);
            try
            {
                // Statuses and interaction types are refreshed first because statusUnassigned and
                // typeCustomerEmail are read from them below.
                if (!context.connection.CheckRefresh(ierror, context, tenant.statuses, tenant.interactionTypes))
                    return false;

                // Both stay null for a fresh conversation; threadID is later defaulted to the new
                // interaction's own ID.
                string parentID = inReplyTo == null ? null : inReplyTo.interactionID;
                string threadID = inReplyTo == null ? null : inReplyTo.threadID;

                if (inReplyTo != null)
                {
                    string segmentID = null;
                    if (!context.tenant.topics.GetTopicSegmentID(topicID, ref segmentID, ierror, context))
                        return false;

                    // A reply stays under its parent's topic only when the requested topic lies in
                    // the same segment as the parent; otherwise the incoming topicID is kept.
                    if (CompareID.SameID(segmentID, inReplyTo.segmentID))
                        topicID = inReplyTo.topicID;
                }

                Contact customer = fromContact;

                //for now, only allow the creation of new interactions, not notifications of new emails to an existing one
                if (!FindForRawMessage(rawMessageID, ref interaction, ierror, context))
                    return false;
                // A raw message already tied to an interaction is refused; FindForRawMessage has
                // by then cached that interaction and left it in the ref argument.
                if (interaction != null)
                    return ierror.InternalError(context, "Re-processing of existing message not supported.");

                //create a new interaction
                using (SubContext screate = new SubContext(context, "Create Interaction"))
                {
                    string newInteractionID = null;
                    DateTime time = Time.CurrentTime();
                    Statuses.Status initialStatus = tenant.statuses.statusUnassigned;
                    InteractionTypes.Type type = tenant.interactionTypes.typeCustomerEmail;
                    string createdBy = context.UserDescription();
                    if (!iServiceInteractionsCreate.SingleResultString(context.connection, CompareID.StringID(customer), CompareID.StringID(topicID),
                        Magic.GetMagic(), time, CompareID.StringID(initialStatus), CompareID.StringID(type), null, null, createdBy,
                        CompareID.StringID(descriptionCode), ref newInteractionID, ierror, context))
                        return false;

                    //publish message to all agent's inboxes
                    if (!Chats.PublishUpdateAgentInbox(null, null, newInteractionID, ierror, context))
                        return false;

                    // With no parent, the new interaction starts its own thread: a new ID of 500
                    // gives threadID "500".
                    threadID = SolriVan.String.NotNull(threadID, newInteractionID);

                    // Service levels are tracked only for interactions that start unassigned or
                    // queued; with the fixed statusUnassigned chosen above this branch is always
                    // taken.
                    if (initialStatus == tenant.statuses.statusUnassigned || initialStatus == tenant.statuses.statusQueued)
                    {
                        if (!iServiceServiceLevelsUpdateInteraction.NoResult(context.connection, CompareID.StringID(newInteractionID), CompareID.StringID(initialStatus), ierror, context))
                            return false;
                    }

                    // Any existing reference is stripped before the new one is added, so a
                    // forwarded subject does not carry two references. Example: no parent and new
                    // ID 500 gives thread 500 and reference 500; parent 42 in thread 40 gives
                    // thread 40 and reference 42.
                    if (!Subject.RemoveReference(ref subject, ierror, context))
                        return false;

                    if (!Subject.AddReferenceAfterRe(ref subject, threadID, SolriVan.String.NotNull(parentID, newInteractionID), ierror, context))
                        return false;

                    if (!iServiceInteractionsEmailsCreate.NoResult(context.connection, CompareID.StringID(newInteractionID), CompareID.StringID(rawMessageID), subject, fromAddress, reCC, ierror, context))
                        return false;

                    // true marks a freshly created object, unlike the Interaction(false) shells
                    // that are filled by CheckRefresh.
                    interaction = new Interaction(true);
                    interaction.interactionID = newInteractionID;
                    interaction.status = initialStatus;
                    interaction.type = type;
                    tenant.cache.interactionsByID.Add(interaction);
                }
                using (SubContext sinteraction = new SubContext(context, "Interaction " + interaction.interactionID))
                {
                    // In the database a root interaction is stored as its own parent, since a null
                    // parentID is replaced by the interaction's ID; in memory parentID stays null.
                    if (!iServiceInteractionsSetParent.NoResult(context.connection, CompareID.StringID(interaction),
                        CompareID.StringID(SolriVan.String.NotNull(parentID, interaction.interactionID)), CompareID.StringID(threadID), ierror, context))
                        return false;

                    interaction.parentID = parentID;
                    interaction.threadID = threadID;

                    interaction.Customer = customer;

                    interaction.topicID = topicID;
                    if (!context.tenant.topics.LoadTopic(topicID, ref interaction.topic, ierror, context))
                        return false;
                    if (!context.tenant.topics.GetTopicSegmentID(topicID, ref interaction.segmentID, ierror, context))
                        return false;

                    // The email object may already exist, so it is created only when missing, and
                    // then its fields are overwritten.
                    if (interaction.email == null)
                        interaction.email = new InteractionEmail(interaction);

                    interaction.email.rawMessageID = rawMessageID;
                    interaction.email.subject = subject;
                    interaction.email.fromAddress = fromAddress;

                    // Runs last, once customer, topic, segment and email data are all in place on
                    // the object.
                    if (!interaction.SetInitialCustomerEmailStatus(descriptionCode, ierror, context))
                        return false;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Handles an email from an agent that answers a notification. interaction is the agent's
        /// email, its parent must be an auto-response that was not sent to the customer, and that
        /// response's parent must be a customer email. The agent's text between the notification
        /// markers is sent to the customer as a response, and the customer email is resolved. The
        /// agent's email is then filed as a private note. Any failed precondition returns true and
        /// leaves everything unchanged.
        /// </summary>
        public bool ReceivedReplyToNotification(Interaction interaction, Contact agent, string descriptionCode, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameReceivedReplyToNotification, "Response To Notification");
            try
            {
                //if the email was cc'd to the agent it should not be considered as the reply-to notification
                Interaction answeredInteraction = null;
                if (!context.tenant.interactions.LookForInteraction(interaction.parentID, ref answeredInteraction, ierror, context))
                    return false;

                // The parent must be an auto-response that went to someone other than the
                // customer; a copy of an ordinary reply does not count as an answer to the
                // notification.
                if (answeredInteraction == null || answeredInteraction.composition == null || answeredInteraction.composition.response == null ||
                    !answeredInteraction.composition.response.isAutoResponse || answeredInteraction.composition.response.wasToCustomer)
                    return true;

                Interaction resolving = null;
                if (!context.tenant.interactions.LookForInteraction(answeredInteraction.parentID, ref resolving, ierror, context))
                    return false;
                if (!context.connection.CheckRefresh(ierror, context, tenant.interactionTypes, tenant.statuses))
                    return false;
                // Type and status tables are refreshed just before IsCustomerEmail is called,
                // which checks against them.
                if (resolving == null || !resolving.IsCustomerEmail())
                    return true;

                string plainBody = null;
                if (!interaction.GetThePlainBody(ref plainBody, ierror, context))
                    return false;

                string replyMessage = null;
                // With a start marker present, the reply text lies between the line after the
                // start marker and an end marker that repeats the same guid.
                Match m = NotifyAnswer.notifyBodyStart.Match(plainBody);
                if (m.Success)
                {
                    int start = m.Index + m.Length;
                    string guid = m.Groups["guid"].Value;
                    // The reply begins on the line after the start marker: if the marker ends at
                    // index 10 and the next "\r\n" is at 14, the text starts at 16.
                    start = plainBody.IndexOf("\r\n", start);

                    if (start == -1)
                        return true;

                    start += 2;

                    string afterStart = plainBody.Substring(start);
                    m = NotifyAnswer.notifyBodyEnd.Match(afterStart);
                    // Compare.Comp checks that the end marker's guid equals the start marker's, so
                    // a block closed by another notification's marker is ignored.
                    if (!m.Success || !Compare.Comp(m.Groups["guid"].Value, guid))
                        return true;

                    replyMessage = afterStart.Substring(0, m.Index);
                }
                else
                {
                    // With no start marker, everything before the end marker is taken as the
                    // reply; with neither marker the email is left untouched.
                    m = NotifyAnswer.notifyBodyEnd.Match(plainBody);
                    if (m.Success)
                    {
                        int end = m.Index;
                        replyMessage = plainBody.Substring(0, end);
                    }
                    else
                        return true;
                }

                string mailboxID = null;
                string replyFromAddress = null;
                Interaction emailInteraction = null;

                // The outgoing mail uses the mailbox of the thread's root email. When that root
                // has no email data, the mailbox configured for the customer email's segment is
                // used instead.
                if (!context.tenant.interactions.LookForInteraction(resolving.threadID, ref emailInteraction, ierror, context))
                    return false;

                if (emailInteraction.email == null)
                {
                    Segment segment = null;
                    if (!tenant.segments.LoadSegment(resolving.segmentID, ref segment, ierror, context))
                        return false;
                    mailboxID = segment.mailboxID;
                }
                else if (!emailInteraction.email.GetMailbox(ref mailboxID, ierror, context))
                    return false;

                // Without a mailbox, or a mailbox without a reply-to address, nothing can be sent,
                // and the method ends before the private-note step.
                if (CompareID.EmptyID(mailboxID))
                    return true;

                Mailbox mailbox = null;
                if (!tenant.mailboxes.LoadMailbox(mailboxID, ref mailbox, ierror, context))
                    return false;

                if (mailbox.replyTo == null || mailbox.replyTo.Length < 1)
                    return true;

                if (!resolving.SourceEmail(ref replyFromAddress, ierror, context))
                    return false;

                // An already resolved customer email is not answered again; only the private-note
                // step below runs.
                if (CompareID.EmptyID(resolving.resolvedByID))
                {
                    //if this reply was noticed by an agent other than the agent it was most recently sent to or assigned to...
                    if (CompareID.DiffID(resolving.assignedToID, agent))
                    {
                        using (SubContext sassign = new SubContext(context, "Assign To Responder"))
                        {
                            // The customer email is queued for the answering agent when it was
                            // assigned to a different agent, so the response is attributed to the
                            // agent who wrote it.
                            if (!resolving.SetStatus(resolving.topicID, agent.contactID, tenant.statuses.statusQueued, resolving.type,
                                null, descriptionCode, ierror, context))
                                return false;
                        }
                    }

                    Contact resolvingCustomer = resolving.Customer;
                    if (!context.connection.CheckRefresh(ierror, context, resolvingCustomer))
                        return false;

                    string responseSubject = null;
                    if (!resolving.GetSubject(ref responseSubject, ierror, context))
                        return false;

                    if (!Subject.RemovePrefixes(ref responseSubject, ierror, context))
                        return false;

                    Interaction unsent = null;
                    // GetUnsentResponse returns at most one existing draft and deletes any others,
                    // so the agent's text replaces that draft instead of creating a second one.
                    if (!GetUnsentResponse(resolving, ref unsent, ierror, context))
                        return false;
                    if (unsent != null)
                    {
                        if (!context.connection.CheckRefresh(ierror, context, unsent))
                            return false;
                    }
                    else
                    {
                        using (SubContext scomposeautoresponse = new SubContext(context, "Create Response"))
                        {
                            if (!MakeUnsentAgentResponse(resolving, responseSubject, replyMessage, null, null, agent, descriptionCode,
                                ref unsent, ierror, context))
                                return false;
                        }
                    }

                    using (SubContext ssendautoresponse = new SubContext(context, "Send Response " + unsent.interactionID))
                    {
                        // Prefixes were removed from responseSubject above; this adds a single
                        // reference to the thread root and the response, then the draft's subject
                        // and plain body are overwritten with the reply text.
                        responseSubject = Subject.MakePrefix(emailInteraction.interactionID, unsent.interactionID) + " " + responseSubject;
                        if (!unsent.composition.Modify(responseSubject, replyMessage, null, null, ierror, context))
                            return false;

                        // Each attachment of the agent's email is copied into a new stored file
                        // and attached to the response. The name is chosen by nested KeepNotNull
                        // calls from fileName, then name, then the literal "attachment".
                        // Attachments that return no data are skipped.
                        foreach (InteractionAttachment attachment in interaction.attachmentsByID.Values)
                        {
                            if (!context.connection.CheckRefresh(ierror, context, attachment))
                                return false;
                            byte[] fileData = null;
                            if (!attachment.TryGetData(ref fileData, ierror, context))
                                return false;
                            if (fileData != null)
                            {
                                string fileID = null;
                                if (!context.tenant.files.CreateFileBinary(fileData, ref fileID, ierror, context))
                                    return false;
                                if (!unsent.AddAttachment(Sample.Pointer.KeepNotNull(attachment.fileName, Sample.Pointer.KeepNotNull(attachment.name, "attachment")),
                                    attachment.contentID, attachment.mimeType, fileID, ierror, context))
                                    return false;
                            }
                        }

                        // The send passes the mailbox, its reply-to formatted by
                        // PrettyReplyTo(false), and the address obtained from
                        // resolving.SourceEmail.
                        if (!unsent.composition.SendComposition(mailbox, mailbox.PrettyReplyTo(false), replyFromAddress, null, null, null, true, null,
                            null, null, ierror, context))
                            return false;

                        // The response is marked sent with the agent-response type and resolved by
                        // the agent. It refers to itself as the resolving response.
                        if (!unsent.SetStatusResolved(unsent.topicID, null, tenant.statuses.statusSent, tenant.interactionTypes.typeAgentResponse, CompareID.GetID(agent),
                            descriptionCode, unsent, ierror, context))
                            return false;
                    }

                    using (SubContext sresolve = new SubContext(context, "Resolve " + resolving.interactionID + " With " + unsent.interactionID))
                    {
                        // The customer email is resolved under its own topic and type, recording
                        // the response just sent as what resolved it.
                        if (!resolving.SetStatusResolved(resolving.topicID, null, tenant.statuses.statusResolved, resolving.type, SolriVan.CompareID.GetID(agent),
                            descriptionCode, unsent, ierror, context))
                            return false;
                    }
                }

                // The agent's email is always filed as a resolved private note under the customer
                // email's topic once this point is reached, whether or not a response was sent
                // above.
                if (!interaction.SetStatusResolved(resolving.topicID, null, tenant.statuses.statusPrivateNote, tenant.interactionTypes.typePrivateEmail, CompareID.GetID(agent), descriptionCode,
                    null, ierror, context))
                    return false;
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Finds the interaction already created for a raw message ID, refreshes it and then caches
        /// it. When no row matches, interaction is left as passed in and true is returned.
        /// </summary>
        public bool FindForRawMessage(string rawMessageID, ref Interaction interaction, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameFindForRawMessage);
            try
            {
                string interactionID = null;
                if (!iServiceInteractionsEmailsFind.FirstOrNoResultString(context.connection, CompareID.StringID(rawMessageID), ref interactionID, ierror, context))
                    return false;
                if (interactionID == null)
                    return true;

                interaction = new Interaction(false);
                interaction.interactionID = interactionID;
                if (!context.connection.CheckRefresh(ierror, context, interaction))
                    return false;
                tenant.cache.interactionsByID.Add(interaction);
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Check to see if the customer of this interaction already has an interaction with the ID given.  If they do create another one.  This prevents a Contact activity from spawning mulitple interactions.  Used by iServiceService.
        /// </summary>
        public static bool MakeInteractionBaseID(string customerID, string topicID, Interaction responseTo, DateTime time, Statuses.Status initialStatus, InteractionTypes.Type type, Contact agent,
            Contact assignTo, string descriptionCode, int magic, ref string interactionID, IError ierror, Context caller)
        {
            // Creates an interaction row and returns its ID, without building an Interaction
            // object or touching the cache. Status, type and topic must be non-null; customerID
            // may be null. magic values -1 and 0 both request a fresh Magic.GetMagic(); any other
            // value is stored as given. After the row exists, the assignee's inbox is updated,
            // service levels are started for unassigned or queued status, and parent and thread
            // are stored.
            Context context = new Context(caller, ref nameMakeInteractionBaseID);
            try
            {
                //check constraints
                if (initialStatus == null)
                    return ierror.InternalError(context, "NULL initial status specified.");
                if (type == null)
                    return ierror.InternalError(context, "NULL type specified.");
                if (topicID == null)
                    return ierror.InternalError(context, "NULL topic specified.");

                string createdBy = context.UserDescription();

                if (!iServiceInteractionsCreate.SingleResultString(context.connection, CompareID.StringID(customerID), CompareID.StringID(topicID),
                        magic == -1 || magic == 0 ? Magic.GetMagic() : magic, time, CompareID.StringID(initialStatus), CompareID.StringID(type), CompareID.StringID(assignTo), CompareID.StringID(agent),
                        createdBy, CompareID.StringID(descriptionCode), ref interactionID, ierror, context))
                    return false;

                //publish message to all agent's inboxes
                if (!Chats.PublishUpdateAgentInbox(null, CompareID.GetID(assignTo), interactionID, ierror, context))
                    return false;

                if (initialStatus == context.tenant.statuses.statusUnassigned || initialStatus == context.tenant.statuses.statusQueued)
                {
                    if (!iServiceServiceLevelsUpdateInteraction.NoResult(context.connection, CompareID.StringID(interactionID),
                        CompareID.StringID(initialStatus), ierror, context))
                        return false;
                }

                string parentID = CompareID.GetID(responseTo);
                // With no responseTo the interaction is its own thread and, in the database, its
                // own parent: new ID 900 gives parent 900 and thread 900. Otherwise the parent is
                // responseTo and the thread is inherited from it.
                string threadID = responseTo != null ? responseTo.threadID : interactionID;

                if (!iServiceInteractionsSetParent.NoResult(context.connection, CompareID.StringID(interactionID),
                    CompareID.StringID(SolriVan.String.NotNull(parentID, interactionID)), CompareID.StringID(threadID), ierror, context))
                    return false;
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Creates a new unsent composition written by an agent to recipient, assigned to and
        /// created by that agent. Its subject is prefixed with its own ID as both thread and
        /// interaction reference. The object is cached and made the root of its own thread. Plain,
        /// HTML and note bodies are added last, after topic and segment are set.
        /// </summary>
        public bool MakeAgentEmail(Topic topic, Contact recipient, InteractionTypes.Type type, string subject, string body, string bodyHtml, string note, Contact agent, string descriptionCode,
            ref Interaction composition, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMakeAgentEmail);
            try
            {
                if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses))
                    return false;

                string interactionID = null;
                // The topic is passed through CompareID.StringID as an object, so topic must not
                // be null here; topic.topicID is also read further down.
                if (!iServiceInteractionsCreate.SingleResultString(context.connection, CompareID.StringID(recipient), CompareID.StringID(topic), Magic.GetMagic(), Time.CurrentTime(), CompareID.StringID(tenant.statuses.statusUnsent),
                    CompareID.StringID(type),
                    CompareID.StringID(agent), CompareID.StringID(agent), context.UserDescription(), CompareID.StringID(descriptionCode), ref interactionID, ierror, context))
                    return false;

                //publish message to all agent's inboxes
                if (!Chats.PublishUpdateAgentInbox(null, CompareID.GetID(agent), interactionID, ierror, context))
                    return false;

                // A new composition is its own thread and reference: ID 700 gives a prefix built
                // from 700 and 700, followed by the original subject.
                subject = Subject.MakePrefix(interactionID, interactionID) + " " + subject;

                if (!context.connection.CheckRefresh(ierror, context, tenant.statuses))
                    return false;

                if (!iServiceInteractionsCompositionsCreate.NoResult(context.connection, CompareID.StringID(interactionID), subject, ierror, context))
                    return false;

                composition = new Interaction(true);
                composition.interactionID = interactionID;
                tenant.cache.interactionsByID.Add(composition);

                if (!iServiceInteractionsSetParent.NoResult(context.connection, CompareID.StringID(interactionID),
                    CompareID.StringID(interactionID), CompareID.StringID(interactionID), ierror, context))
                    return false;
                // As with received emails, the database stores the composition as its own parent
                // while the in-memory parentID is null.
                composition.parentID = null;
                composition.threadID = composition.interactionID;

                composition.Customer = recipient;

                composition.topicID = topic.topicID;
                composition.topic = topic;
                if (!context.tenant.topics.GetTopicSegmentID(topic.topicID, ref composition.segmentID, ierror, context))
                    return false;

                composition.composition = new InteractionComposition(composition);
                composition.composition.subject = subject;

                // Each body kind is added in turn and any failure stops the rest; a null body or
                // note is passed through as given.
                if (!composition.AddBody(body, "plain", ierror, context))
                    return false;
                if (!composition.AddBody(bodyHtml, "html", ierror, context))
                    return false;
                if (!composition.AddBody(note, "note", ierror, context))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Make sure there is an unsent (but composed) response to the most recet customer message of this interaction.  Agent driven send.
        /// </summary>
        public bool MakeUnsentAgentResponse(Interaction responseTo, string subject, string body, string bodyHtml, string note, Contact agent, string descriptionCode,
            ref Interaction response, IError ierror, Context caller)
        {
            // Delegates to InteractionComposition._MakeCompositionFull with the customer and topic
            // of responseTo, unsent status and the unsent-response type. It passes -1 for magic,
            // the same value MakeInteractionBaseID replaces with a fresh Magic.GetMagic().
            Context context = new Context(caller, ref nameMakeUnsentAgentResponse);
            try
            {
                if (!context.connection.CheckRefresh(ierror, context, tenant.statuses, tenant.interactionTypes))
                    return false;
                if (!InteractionComposition._MakeCompositionFull(CompareID.GetID(responseTo.Customer), responseTo.topicID, responseTo, tenant.statuses.statusUnsent, tenant.interactionTypes.typeUnsentResponse,
                    null, subject, body, bodyHtml, note, Time.CurrentTime(), agent, null, descriptionCode, -1, ref response, ierror, context))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        public bool CheckRecentAutoResponse(Contact toContact, string fromAddress, string autoResponseID, ref bool recentResponseSent, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCheckRecentAutoResponse);
            try
            {
                // The window is the last 20 minutes: at 10:30 the search covers responses since
                // 10:10.
                DateTime time = Time.CurrentTime().Subtract(new TimeSpan(0, 20, 0));
                int count = 0;
                if (!iServiceInteractionsResponsesFindRecent.SingleResult(context.connection, CompareID.StringID(toContact), time, fromAddress,
                    CompareID.StringID(autoResponseID), ref count, ierror, context))
                    return false;
                // Any matching response in the window counts; the caller only learns yes or no,
                // not how many.
                recentResponseSent = count > 0;
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Appends to the caller's list without clearing it. Every interaction of the status is
        /// read, then filtered in memory on the second column. A null contact keeps only rows whose
        /// second column is null; a non-null contact keeps only rows whose value equals
        /// contact.contactID by CompareTo. Example: contact null with row value "7" is skipped;
        /// contact "7" with row value "7" is added.
        /// </summary>
        public bool GetInteractionsOfStatus(Contact contact, Statuses.Status status, List<string> interactionIDs, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetInteractionsOfStatus);
            try
            {
                using (SolriVan.Shared.Database.Invocation invocation = iServiceInteractionsGetOfStatus.Invoke(context.connection, CompareID.StringID(status), ierror, context))
                {
                    if (invocation == null)
                        return false;
                    while (invocation.Read())
                    {
                        string interactionID = invocation.GetString(0);
                        string contactID = invocation.GetNullableString(1);
                        // The nested conditions work through the four null combinations so that
                        // CompareTo is reached only when both values are non-null.
                        if (contactID != null || contact == null)
                            if (contactID == null || contact != null)
                                if ((contactID == null && contact == null) || contactID.CompareTo(contact.contactID) == 0)
                                    interactionIDs.Add(interactionID);
                    }
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Returns one unsent composition answering interaction, or null when there is none. The
        /// IDs are gathered into a set, so duplicates collapse. One ID is taken by RemoveAny and
        /// loaded. Every other unsent composition is deleted: with {80, 81, 82} one is kept, in no
        /// defined order, and the other two are deleted.
        /// </summary>
        public bool GetUnsentResponse(Interaction interaction, ref Interaction response, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetUnsentResponse);
            try
            {
                if (!context.connection.CheckRefresh(ierror, context, tenant.statuses))
                    return false;

                response = null;

                Sample.StringSet responseIDs = new Sample.StringSet();

                using (SolriVan.Shared.Database.Invocation invocation = iServiceInteractionsCompositionsFindUnsent.Invoke(context.connection, CompareID.StringID(interaction), CompareID.StringID(tenant.statuses.statusUnsent), ierror, context))
                {
                    if (invocation == null)
                        return false;
                    while (invocation.Read())
                    {
                        string responseID = invocation.GetString(0);
                        responseIDs.Add(responseID);
                    }
                }

                if (responseIDs.Count < 1)
                {
                    response = null;
                    return true;
                }

                // response can still be null if the kept ID is not found by LookForInteraction,
                // while the others are deleted regardless.
                if (!LookForInteraction(responseIDs.RemoveAny(), ref response, ierror, context))
                    return false;
                while (responseIDs.Count > 0)
                {
                    string deleteID = responseIDs.RemoveAny();
                    if (!iServiceInteractionsDelete.NoResult(context.connection, CompareID.StringID(deleteID), ierror, context))
                        return false;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Remove all assignments to agent and make them unassigned
        /// </summary>
        public bool UnqueueAll(Contact agent, Contact callingAgent, string descriptionCode, IError ierror, Context caller)
        {
            // Each interaction queued to agent becomes unassigned under its current topic and
            // type, with callingAgent recorded as the one who changed it. The first failure stops
            // the loop, and interactions already changed stay changed.
            Context context = new Context(caller, ref nameUnqueueAll);
            try
            {
                if (!context.connection.CheckRefresh(ierror, context, tenant.statuses, tenant.interactionTypes))
                    return false;
                Interaction interaction = null;
                Interaction.List ignored = new Interaction.List();
                List<string> interactionIDs = new List<string>();
                if (!GetInteractionsOfStatus(agent, tenant.statuses.statusQueued, interactionIDs, ierror, context))
                    return false;
                foreach (string interactionID in interactionIDs)
                {
                    // The same interaction variable is reused for each ID, so after a load failure
                    // it may still hold the previous interaction.
                    if (!LoadInteraction(interactionID, ref interaction, ierror, context))
                        return false;
                    if (!interaction.SetStatus(interaction.topicID, null, tenant.statuses.statusUnassigned, interaction.type, CompareID.GetID(callingAgent), descriptionCode, ierror, context))
                        return false;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Remove all chat assignments to agent and make them unassigned
        /// </summary>
        public bool UnqueueChats(Contact agent, Contact callingAgent, string descriptionCode, IError ierror, Context caller)
        {
            // Like UnqueueAll, but only for interactions of agent that are chats in progress, and
            // each is released through ChatForward.Unqueue instead of a direct status change.
            Context context = new Context(caller, ref nameUnqueueChats);
            try
            {
                if (!context.connection.CheckRefresh(ierror, context, tenant.statuses, tenant.interactionTypes))
                    return false;
                Interaction interaction = null;
                Interaction.List ignored = new Interaction.List();
                List<string> interactionIDs = new List<string>();
                if (!GetInteractionsOfStatus(agent, tenant.statuses.statusChatInProgress, interactionIDs, ierror, context))
                    return false;
                foreach (string interactionID in interactionIDs)
                {
                    if (!LoadInteraction(interactionID, ref interaction, ierror, context))
                        return false;
                    if (!ChatForward.Unqueue(interaction, null, ierror, context))
                        return false;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }


        /// <summary>
        /// Find the interaction for an externally forwarded participant's user script invocation.  Null if not found.
        /// </summary>
        public bool FindForwarded(string messageGuid, ref Interaction interaction, IError ierror, Context caller)
        {
            // Maps a forwarded message guid to an interaction ID, and that ID to the interaction
            // through LookForInteraction, which may itself yield null. interaction is null when
            // the guid has no row.
            Context context = new Context(caller, ref nameFindForwarded);
            string interactionID = null;
            if (!iServiceInteractionsForwardExternalFind.SingleOrNoResultString(context.connection, messageGuid, ref interactionID, ierror, context))
                return false;
            if (interactionID == null)
            {
                interaction = null;
                return true;
            }
            return LookForInteraction(interactionID, ref interaction, ierror, context);
        }


    }
}
