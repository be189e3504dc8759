/*
 * Decides whether the caller of a web-service request may reach a given contact, interaction,
 * article, mailbox, segment, mass-mailing item or property definition, and loads that item along
 * the way. Each Test subclass judges one condition and reports the outcome through a ref bool. Its
 * own bool return only says whether judging ran without an error. CheckAccess combines tests as
 * alternative groups in which every test must pass, and records "Access denied." when no group
 * succeeds. Loaded items and the agent's accessible segment IDs go back through small holder
 * interfaces, so tests sharing a holder reuse one lookup. Every method wraps its caller's Context
 * under its own name and sends exceptions to IError.ExceptionError.
 */
using System;

namespace SolriVan.iService.WebService
{
    using Objects = SolriVan.Shared.iService.Objects;
    using SolriVan.iService.WebService.Services;
    using Sample;

    /// <summary>
    /// Holds only static members and nested types and keeps no per-request state itself. All state
    /// lives in Test instances and in the holder objects their creators pass in.
    /// </summary>
    public class AccessControlHelper
    {
        /// <summary>
        /// One access condition, computed at most once per instance. Check runs Evaluate the first
        /// time and afterwards replays the stored result, so the same instance may sit in several
        /// CheckAccess groups without repeating its lookups. Subclasses set the ref passed
        /// argument, usually through Passed or Failed, and return false only when a call they make
        /// fails.
        /// </summary>
        public abstract class Test
        {
            /// <summary>
            /// Cached outcome of the first Evaluate that completed; it means nothing until done is
            /// set.
            /// </summary>
            public bool passed;
            /// <summary>
            /// Set only after an Evaluate that returned true. An Evaluate that returned false
            /// leaves it unset, so the next Check tries the evaluation again.
            /// </summary>
            private bool done = false;

            /// <summary>
            /// Implementations store the outcome in passed and return true. A false return means an
            /// error is already recorded in ierror, and Check passes that false on unchanged.
            /// </summary>
            protected abstract bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller);

            public bool Check(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                // Every method in this file builds a child Context named by its own static string,
                // so errors raised further down carry this method in their trail.
                var context = new SolriVan.Shared.Context(caller, ref nameCheck);
                // Any exception thrown inside the try becomes an ExceptionError record, and the
                // method returns whatever that call returns; every method below follows the same
                // pattern.
                try
                {
                    // On a repeat call the cached outcome is copied into the caller's variable,
                    // and Evaluate and its lookups do not run again.
                    if (done)
                    {
                        passed = this.passed;
                        return true;
                    }
                    else
                    {
                        // A false from Evaluate is an error, not a denial, so nothing is cached
                        // and the false travels up to CheckAccess.
                        if (!Evaluate(resultImpl, ref passed, ierror, context)) return false;
                        // Caching only after a completed Evaluate keeps done and passed consistent
                        // with each other.
                        this.passed = passed;
                        done = true;
                        return true;
                    }
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            /// <summary>
            /// Helpers for Evaluate implementations. They set the outcome and return true, meaning
            /// the evaluation itself completed, so a denial is never treated as an error.
            /// </summary>
            public static bool Passed(ref bool passed)
            {
                passed = true;
                return true;
            }

            public static bool Failed(ref bool passed)
            {
                passed = false;
                return true;
            }

            /// <summary>
            /// Denies and also records a user-facing message. The return is UserError's result.
            /// Because a user error is now present, CheckAccess will not add its generic "Access
            /// denied." when every group fails.
            /// </summary>
            public static bool Failed
            (
                ref bool passed,
                ServiceResult resultImpl,
                SolriVan.Shared.IError ierror,
                SolriVan.Shared.Context context,
                string messageFormat,
                params object[] messageParams
            )
            {
                passed = false;
                return ierror.UserError(context, messageFormat, messageParams);
            }

            static string nameCheck = "SolriVan.iService.WebService.AccessRightsHelper.Test.Check";
        }

        /// <summary>
        /// Holder interfaces. A Test receives one from its creator and writes the item it loads, or
        /// the segment IDs it computes, into the property. The creator, and any other test given
        /// the same holder, reads it there afterwards. A null AccessibleSegmentIDs means the set
        /// has not been computed yet, and most tests fill it on first use.
        /// </summary>
        internal interface IAccessibleSegmentIDs
        {
            Sample.StringSet AccessibleSegmentIDs { get; set; }
        }

        internal interface IContact
        {
            Objects.Contact Contact { get; set; }
        }

        internal interface IInteraction
        {
            Objects.Interaction Interaction { get; set; }
        }

        internal interface IInteractionPropertyDefinition
        {
            Objects.InteractionPropertyDefinition InteractionPropertyDefinition { get; set; }
        }

        internal interface IMailbox
        {
            Objects.Mailbox Mailbox { get; set; }
        }

        internal interface IMassMailingCampaign
        {
            Objects.MassMailingCampaign MassMailingCampaign { get; set; }
        }

        internal interface IMassMailingList
        {
            Objects.MassMailingList MassMailingList { get; set; }
        }

        internal interface IMassMailingMailing
        {
            Objects.MassMailingMailing MassMailingMailing { get; set; }
        }

        internal interface IMassMailingMessage
        {
            Objects.MassMailingMessage MassMailingMessage { get; set; }
        }

        internal interface ISegment
        {
            Objects.Segment Segment { get; set; }
        }

        internal interface ITopic
        {
            Objects.Topic Topic { get; set; }
        }

        static string nameCheckAccess = "SolriVan.iService.WebService.CheckAccess";

        /// <summary>
        /// Single-test form: wraps the test as one group holding one test and defers to the general
        /// overload.
        /// </summary>
        public static bool CheckAccess
        (
            ServiceResult resultImpl,
            Test test, 
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            return CheckAccess(resultImpl, new Test[][] { new Test[] { test } }, ierror, caller);
        }

        /// <summary>
        /// tests is read as alternatives of all-must-pass groups. Access is granted as soon as
        /// every test in some inner array passes. For [[A, B], [C]], if A passes and B fails, the
        /// first group is abandoned at B and C is tried, and C passing returns true. An inner array
        /// with no tests counts as passing. An empty outer array falls straight through to the
        /// denial.
        /// </summary>
        public static bool CheckAccess
        (
            ServiceResult resultImpl, 
            Test[][] tests,
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckAccess);
            try
            {
                foreach (var r in tests)
                {
                    var anyFailed = false;
                    // Tests in a group stop at the first failure, so later tests in that group are
                    // not evaluated and do not load or write their items.
                    foreach (var right in r)
                    {
                        var haveRight = false;
                        // A false from Check means an error occurred. It aborts the whole decision
                        // instead of moving on to the next group.
                        if (!right.Check(resultImpl, ref haveRight, ierror, context)) return false;
                        if (!haveRight)
                        {
                            anyFailed = true;
                            break;
                        }
                    }
                    if (!anyFailed) return true;
                }
                // If a test already recorded a specific user error, such as an invalid ID, that
                // message stands and no generic denial is added on top of it.
                if (ierror.HaveUserError()) return true;
                return ierror.UserError(context, "Access denied.");
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCanAccessContactID = "SolriVan.iService.WebService.AccessControlHelper.CanAccessContactID";

        /// <summary>
        /// Resolves a contact ID and then applies CanAccessContact. The ref contact is cleared
        /// first, so after any early return the caller sees null rather than a stale value. An ID
        /// that fails the format check and an ID that matches no contact both give the same
        /// "Invalid contact ID" user error.
        /// </summary>
        public static bool CanAccessContactID
        (
            ServiceResult resultImpl,
            string contactID,
            ref Objects.Contact contact, 
            ref StringSet accessibleSegmentIDs, 
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCanAccessContactID);
            contact = null;
            try
            {
                if (!IntStringID.Validate(contactID))
                {
                    return ierror.UserError(context, "Invalid contact ID specified: {0}", contactID);
                }
                // A false here means the lookup itself failed. A contact that does not exist is
                // signalled instead by contact staying null.
                if (!resultImpl.tenant.contacts.LookForContact(contactID, ref contact, ierror, context)) return false;
                if (contact == null)
                {
                    return ierror.UserError(context, "Invalid contact ID specified: {0}", contactID);
                }
                return CanAccessContact(resultImpl, contact, ref accessibleSegmentIDs, ierror, context);
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCanAccessContact = "SolriVan.iService.WebService.AccessControlHelper.CanAccessContact";

        /// <summary>
        /// Access rule for a contact. A contact in no segment counts as if it were in the tenant's
        /// hidden segment, so the agent needs access to that one. Otherwise sharing any single
        /// segment with the contact is enough. If that fails and the contact is itself an agent, a
        /// caller whose request rights hold both rightTabTopAdminTools and rightTabAdminAgents
        /// still gets through. The agent's segment set is handed back through accessibleSegmentIDs.
        /// </summary>
        public static bool CanAccessContact
        (
            ServiceResult resultImpl,
            Objects.Contact contact, 
            ref StringSet accessibleSegmentIDs, 
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCanAccessContact);
            try
            {
                // The contact is refreshed against the connection, with the calling agent, before
                // its memberships are loaded and read.
                if (!context.connection.CheckRefresh(ierror, context, contact, resultImpl.callingAgent)) return false;
                // The set kept here is the one GetAllSegmentAccess fills next and the one returned
                // to the caller through the ref parameter.
                accessibleSegmentIDs = Pointer.KeepNotNull(accessibleSegmentIDs);
                if (!resultImpl.callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context)) return false;
                var haveAccess = false;
                if (!contact.LoadMembership(ierror, context)) return false;
                // Example: a contact in segments {4, 9} and an agent with {9, 12} gain access
                // through 9. A contact with an empty membership gains access only if the agent's
                // set holds the hidden segment ID.
                if (contact.segmentIDs.Count < 1)
                {
                    string hidden = null;
                    if (!context.tenant.segments.GetHiddenSegmentID(ref hidden, ierror, context)) return false;
                    haveAccess = accessibleSegmentIDs.Has(hidden);
                }
                else haveAccess = accessibleSegmentIDs.HasIntersection(contact.segmentIDs);
                if (haveAccess) return true;
                // The admin fallback applies only when the contact being reached is an agent. It
                // checks the request's own rights list, not the rights of
                // resultImpl.callingAgent's contact type.
                if (contact.agentInfo != null)
                {
                    bool haveRight = false;
                    if (!Objects.AccessRights.HaveAllAccessRights
                    (
                        ref haveRight,
                        resultImpl.accessRights, 
                        ierror, context,
                        resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminAgents
                    )
                    ) return false;
                    if (haveRight) return true;
                }
                return ierror.UserError(context, "Access denied.");
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCanAdminSegment = "SolriVan.iService.WebService.AccessControlHelper.CanAdminSegment";

        /// <summary>
        /// Checks one segment against a freshly built set of the segments the given agent may
        /// access. Nothing is cached between calls, so each call repeats GetAllSegmentAccess.
        /// </summary>
        public static bool CanAdminSegment
        (
            Objects.Contact callingAgent, string segmentID, 
            SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCanAdminSegment);
            try
            {
                StringSet segmentIDs = new StringSet();
                if (!callingAgent.GetAllSegmentAccess(segmentIDs, ierror, context)) return false;
                if (!segmentIDs.Has(segmentID)) return ierror.UserError(context, "Access denied to segment.");
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDInteraction = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.Interaction";

        /// <summary>
        /// Each CheckIDs overload loads one kind of item by ID without deciding access. Here a null
        /// ID is allowed and returns true with interaction left as it was. A badly formed or
        /// unknown ID records a user error, and a found interaction is refreshed before it is
        /// handed back.
        /// </summary>
        public static bool CheckIDs
        (
            ServiceResult resultImpl,
            string interactionID, 
            ref Objects.Interaction interaction,
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckIDInteraction);
            try
            {
                if (interactionID != null)
                {
                    if (!IntStringID.Validate(interactionID))
                    {
                        return ierror.UserError(context, "Invalid answer ID specified: {0}", interactionID);
                    }
                    // A false means the lookup failed. An unknown ID is signalled only by
                    // interaction staying null, which the next check turns into a user error.
                    if (!resultImpl.tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, context)) return false;
                    if (interaction == null)
                    {
                        return ierror.UserError(context, "Invalid answer ID specified: {0}", interactionID);
                    }
                    if (!context.connection.CheckRefresh(ierror, context, interaction)) return false;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDTopic = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.Topic";

        /// <summary>
        /// The topic overload passes the whole job to Topics.ValidateTopicID with true as its
        /// second argument. That method fills the ref and records any user error, and this method
        /// returns true unless the call fails.
        /// </summary>
        public static bool CheckIDs
        (
            ServiceResult resultImpl,
            string topicID,
            ref Objects.Topic topic,
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckIDTopic);
            try
            {
                if (!Objects.Topics.ValidateTopicID(topicID, true, ref topic, ierror, context)) return false;
                ierror.HaveUserError();
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDMailbox = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.Mailbox";

        /// <summary>
        /// The mailbox goes into a holder and is written only when one was found, so a rejected ID
        /// leaves whatever the holder already held. ValidateMailboxID receives false as its second
        /// argument.
        /// </summary>
        internal static bool CheckIDs
        (
            ServiceResult resultImpl,
            string mailboxID,
            IMailbox Mailbox,
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckIDMailbox);
            try
            {
                Objects.Mailbox mailbox = null;
                if (!Objects.Mailboxes.ValidateMailboxID(mailboxID, false, ref mailbox, ierror, context)) return false;
                // Returning true keeps the recorded user error as the reported outcome; callers
                // then find no new mailbox in the holder.
                if (ierror.HaveUserError()) return true;
                if (mailbox != null)
                {
                    Mailbox.Mailbox = mailbox;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDFilter = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.Filter";

        /// <summary>
        /// Same delegation as the topic overload, using Filters.ValidateFilterID with true as its
        /// second argument.
        /// </summary>
        public static bool CheckIDs
        (
            ServiceResult resultImpl,
            string filterID, 
            ref Objects.Filter filter, 
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckIDFilter);
            try
            {
                if (!Objects.Filters.ValidateFilterID(filterID, true, ref filter, ierror, context)) return false;
                ierror.HaveUserError();
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDSegment = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.Segment";

        /// <summary>
        /// Same delegation as the topic overload, using Segments.ValidateSegmentID with true as its
        /// second argument.
        /// </summary>
        public static bool CheckIDs
        (
            ServiceResult resultImpl,
            string segmentID, 
            ref Objects.Segment segment, 
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckIDSegment);
            try
            {
                if (!Objects.Segments.ValidateSegmentID(segmentID, true, ref segment, ierror, context)) return false;
                ierror.HaveUserError();
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDContact = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.Contact";

        /// <summary>
        /// Same pattern as the interaction overload. A null ID means nothing to load. Any other ID
        /// must be well formed and must exist, and the found contact is refreshed without the
        /// calling-agent argument that CanAccessContact passes.
        /// </summary>
        public static bool CheckIDs
        (
            ServiceResult resultImpl,
            string contactID, 
            ref Objects.Contact contact, 
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckIDContact);
            try
            {
                if (contactID != null)
                {
                    if (!IntStringID.Validate(contactID))
                    {
                        return ierror.UserError(context, "Invalid contact ID specified: {0}", contactID);
                    }
                    if (!resultImpl.tenant.contacts.LookForContact(contactID, ref contact, ierror, context)) return false;
                    if (contact == null)
                    {
                        return ierror.UserError(context, "Invalid contact ID specified: {0}", contactID);
                    }
                    if (!context.connection.CheckRefresh(ierror, context, contact)) return false;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameValidateContactID = "SolriVan.iService.WebService.AccessControlHelper.ValidateContactID";

        /// <summary>
        /// Only confirms that the tenant's contact store accepts the ID. No contact object is
        /// loaded or returned, and a rejected ID becomes a user error.
        /// </summary>
        public static bool ValidateContactID
        (
            ServiceResult resultImpl,
            string contactID, 
            SolriVan.Shared.IError ierror, 
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameValidateContactID);
            try
            {
                var result = false;
                if (!resultImpl.tenant.contacts.CheckContactID(contactID, ref result, ierror, context)) return false;
                if (!result)
                {
                    return ierror.UserError(context, "Invalid contact ID: {0}", contactID);
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameValidateSmtpMessageID = "SolriVan.iService.WebService.AccessControlHelper.ValidateSmtpMessageID";

        /// <summary>
        /// Same as ValidateContactID but for stored SMTP message IDs. It reaches the tenant through
        /// the Context rather than through the ServiceResult.
        /// </summary>
        public static bool ValidateSmtpMessageID
        (
            ServiceResult resultImpl,
            string messageID, 
            SolriVan.Shared.IError ierror, 
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameValidateSmtpMessageID);
            try
            {
                var result = false;
                if (!context.tenant.smtpMessages.CheckSmtpMessageID(messageID, ref result, ierror, context)) return false;
                if (!result)
                {
                    return ierror.UserError(context, "Invalid Smtp message ID: {0}", messageID);
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameValidateSegmentIsStandard = "SolriVan.iService.WebService.AccessControlHelper.ValidateSegmentIsStandard";

        /// <summary>
        /// Checks the segment ID first, with false as the second argument. If that records a user
        /// error, the method returns true without asking whether the segment is standard, so the
        /// caller gets one message rather than two.
        /// </summary>
        public static bool ValidateSegmentIsStandard
        (
            ServiceResult resultImpl,
            string segmentID,
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameValidateSegmentIsStandard);
            try
            {
                if (!Objects.Segments.ValidateSegmentID(segmentID, false, ierror, context)) return false;
                if (ierror.HaveUserError()) return true;
                bool isStandard = false;
                if (!context.tenant.segments.GetSegmentIsStandard(segmentID, ref isStandard, ierror, context)) return false;
                if (!isStandard)
                {
                    return ierror.UserError(context, "Segment ID {0} is not standard.", segmentID);
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckAgentIDs = "SolriVan.iService.WebService.AccessControlHelper.CheckAgentIDs";

        /// <summary>
        /// Loads the contact as CheckIDs does and additionally requires it to be an agent. A null
        /// ID still passes with ownerContact unchanged, because the agent check only runs once a
        /// contact has been loaded.
        /// </summary>
        public static bool CheckAgentIDs
        (
            ServiceResult resultImpl,
            string contactID,
            ref Objects.Contact ownerContact,
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckAgentIDs);
            try
            {
                if (!CheckIDs(resultImpl, contactID, ref ownerContact, ierror, context)) return false;
                if (ownerContact != null && ownerContact.agentInfo == null)
                {
                    return ierror.UserError(context, "Invalid contact ID specified: {0}", contactID);
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDMailingList = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.MailingList";

        /// <summary>
        /// The mass-mailing overloads share one shape. A null ID passes and the holder is left
        /// untouched. Otherwise the tenant's mass-mailing data is refreshed first, so the lookup by
        /// ID sees current entries, and then the found item is refreshed itself. An unknown ID
        /// leaves null in the holder and records a user error.
        /// </summary>
        internal static bool CheckIDs
        (
            ServiceResult resultImpl,
            string listID,
            IMassMailingList list,
            SolriVan.Shared.IError ierror, 
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckIDMailingList);
            try
            {
                if (listID != null)
                {
                    if (!context.connection.CheckRefresh(ierror, context, resultImpl.tenant.massMailing)) return false;
                    list.MassMailingList = resultImpl.tenant.massMailing.listsByID.Get(listID);
                    if (list.MassMailingList == null)
                    {
                        return ierror.UserError(context, "Invalid mailing list ID specified: {0}", listID);
                    }
                    if (!context.connection.CheckRefresh(ierror, context, list.MassMailingList)) return false;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDMailingMessage = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.MailingMessage";

        /// <summary>
        /// Same steps as the mailing-list overload, looking the ID up in messagesByID.
        /// </summary>
        internal static bool CheckIDs
        (
            ServiceResult resultImpl,
            string messageID,
            IMassMailingMessage message,
            SolriVan.Shared.IError ierror,
            SolriVan.Shared.Context caller
        )
        {
            var context = new SolriVan.Shared.Context(caller, ref nameCheckIDMailingMessage);
            try
            {
                if (messageID != null)
                {
                    if (!context.connection.CheckRefresh(ierror, context, resultImpl.tenant.massMailing)) return false;
                    message.MassMailingMessage = resultImpl.tenant.massMailing.messagesByID.Get(messageID);
                    if (message.MassMailingMessage == null)
                    {
                        return ierror.UserError(context, "Invalid mass mailing message ID specified: {0}", messageID);
                    }
                    if (!context.connection.CheckRefresh(ierror, context, message.MassMailingMessage)) return false;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDMailingMailing = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.MailingMailing";

        /// <summary>
        /// Same steps as the mailing-list overload, looking the ID up in mailingsByID.
        /// </summary>
        internal static bool CheckIDs
        (
            ServiceResult resultImpl,
            string mailingID,
            IMassMailingMailing mailing,
            Shared.IError ierror,
            Shared.Context caller
        )
        {
            var context = new Shared.Context(caller, ref nameCheckIDMailingMailing);
            try
            {
                if (mailingID != null)
                {
                    if (!context.connection.CheckRefresh(ierror, context, resultImpl.tenant.massMailing)) return false;
                    mailing.MassMailingMailing = resultImpl.tenant.massMailing.mailingsByID.Get(mailingID);
                    if (mailing.MassMailingMailing == null)
                    {
                        return ierror.UserError(context, "Invalid mass mailing mailing ID specified: {0}", mailingID);
                    }
                    if (!context.connection.CheckRefresh(ierror, context, mailing.MassMailingMailing)) return false;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDMailingCampaign = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.MailingCampaign";

        /// <summary>
        /// Same steps as the mailing-list overload, looking the ID up in campaignsByID.
        /// </summary>
        internal static bool CheckIDs
        (
            ServiceResult resultImpl,
            string campaignID,
            IMassMailingCampaign campaign,
            Shared.IError ierror,
            Shared.Context caller
        )
        {
            var context = new Shared.Context(caller, ref nameCheckIDMailingCampaign);
            try
            {
                if (campaignID != null)
                {
                    if (!context.connection.CheckRefresh(ierror, context, resultImpl.tenant.massMailing)) return false;
                    campaign.MassMailingCampaign = resultImpl.tenant.massMailing.campaignsByID.Get(campaignID);
                    if (campaign.MassMailingCampaign == null)
                    {
                        return ierror.UserError(context, "Invalid mass mailing campaign ID specified: {0}", campaignID);
                    }
                    if (!context.connection.CheckRefresh(ierror, context, campaign.MassMailingCampaign)) return false;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCheckIDInteractionPropertyDefinition = "SolriVan.iService.WebService.AccessControlHelper.CheckIDs.InteractionPropertyDefinition";

        /// <summary>
        /// Same shape as the mass-mailing overloads, but it refreshes and searches the tenant's
        /// interaction property definitions.
        /// </summary>
        internal static bool CheckIDs
        (
            ServiceResult resultImpl,
            string propertyID,
            IInteractionPropertyDefinition property,
            Shared.IError ierror,
            Shared.Context caller
        )
        {
            var context = new Shared.Context(caller, ref nameCheckIDInteractionPropertyDefinition);
            try
            {
                if (propertyID != null)
                {
                    if (!context.connection.CheckRefresh(ierror, context, resultImpl.tenant.interactionPropertyDefinitions)) return false;
                    property.InteractionPropertyDefinition = resultImpl.tenant.interactionPropertyDefinitions.definitionsByID.Get(propertyID);
                    if (property.InteractionPropertyDefinition == null)
                    {
                        return ierror.UserError(context, "Invalid interaction property definition ID specified: {0}", propertyID);
                    }
                    if (!context.connection.CheckRefresh(ierror, context, property.InteractionPropertyDefinition)) return false;
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Passes when an agent holds every listed system right. With no agent given, the rights
        /// already on the request are used. With an agent given, that agent's rights are read
        /// through the tenant's contact types, so the test can judge someone other than the caller.
        /// </summary>
        internal class AccessRights
            : Test
        {
            public AccessRights(params Objects.AccessRights.SystemRight[] necessaryRights)
            {
                this.rights = necessaryRights;
            }

            public AccessRights(Objects.Contact callingAgent, params Objects.AccessRights.SystemRight[] necessaryRights)
            {
                this.rights = necessaryRights;
                this.callingAgent = callingAgent;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    SolriVan.Shared.iService.Objects.AccessRights.Right.List callingAgentAccessRights = resultImpl.accessRights;
                    if (callingAgent != null)
                    {
                        // A new list is filled for the given agent so that the request's own
                        // rights list is left unchanged.
                        callingAgentAccessRights = new SolriVan.Shared.iService.Objects.AccessRights.Right.List();
                        if (!resultImpl.tenant.contactTypes.GetAccessRights(callingAgent, callingAgentAccessRights, ierror, context)) return false;
                    }
                    foreach (var right in rights)
                    {
                        // A missing right returns true without touching passed, so the outcome
                        // stays whatever the caller's variable held. CheckAccess starts it at
                        // false, which makes a missing right a failure there. With an empty rights
                        // array the loop does nothing and the test passes.
                        if (!callingAgentAccessRights.Has(right.right)) return true;
                    }
                    if (!Passed(ref passed)) return false;
                    return true;
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            SolriVan.Shared.iService.Objects.AccessRights.SystemRight[] rights;
            Objects.Contact callingAgent;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AccessRight.Evaluate";
        }

        /// <summary>
        /// Requires an agent caller and a mailbox whose segment is among the agent's accessible
        /// segments. A caller with no contact, or one without agentInfo, fails before any lookup.
        /// </summary>
        internal class AgentMailboxAccess
            : Test
        {
            public AgentMailboxAccess(string mailboxID, IMailbox Mailbox, IAccessibleSegmentIDs AccessibleSegmentIDs)
            {
                this.mailboxID = mailboxID;
                this.Mailbox = Mailbox;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    if (resultImpl.callingAgent == null || resultImpl.callingAgent.agentInfo == null)
                    {
                        return Failed(ref passed);
                    }
                    // CheckIDs writes the mailbox into the holder. If the ID was rejected with a
                    // user error the holder keeps its previous value, and if that value is null
                    // the test fails on the next line.
                    if (!CheckIDs(resultImpl, mailboxID, Mailbox, ierror, context)) return false;
                    if (Mailbox.Mailbox == null) return Failed(ref passed);
                    // The segment set is computed only if no earlier test sharing this holder has
                    // filled it already.
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs == null)
                    {
                        AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                        if (!resultImpl.callingAgent.GetAllSegmentAccess(AccessibleSegmentIDs.AccessibleSegmentIDs, ierror, context)) return false;
                    }
                    if (!AccessibleSegmentIDs.AccessibleSegmentIDs.Has(Mailbox.Mailbox.segmentID)) return Failed(ref passed);
                    return Passed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            string mailboxID;
            IMailbox Mailbox;
            IAccessibleSegmentIDs AccessibleSegmentIDs;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AgentMailboxAccess.Evaluate";
        }

        /// <summary>
        /// Applies the same contact rule as CanAccessContact, but as a Test. Problems with the ID
        /// become a failed outcome plus a user error. A plain denial becomes a failed outcome with
        /// no message, and CheckAccess adds "Access denied." later if no group passes.
        /// </summary>
        internal class AgentContactAccess
            : Test
        {
            public AgentContactAccess(string contactID, IContact Contact, IAccessibleSegmentIDs AccessibleSegmentIDs, bool alwaysComputeAccess)
            {
                this.contactID = contactID;
                this.Contact = Contact;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
                // When true, a fresh segment set is built even if the holder already has one,
                // replacing the earlier set.
                this.alwaysComputeAccess = alwaysComputeAccess;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    if (resultImpl.callingAgent == null || resultImpl.callingAgent.agentInfo == null)
                    {
                        return Failed(ref passed);
                    }
                    if (!IntStringID.Validate(contactID))
                    {
                        return Failed(ref passed, resultImpl, ierror, context, "Invalid contact ID specified: {0}", contactID);
                    }
                    Objects.Contact contact = null;
                    if (!resultImpl.tenant.contacts.LookForContact(contactID, ref contact, ierror, context)) return false;
                    if (contact == null)
                    {
                        return Failed(ref passed, resultImpl, ierror, context, "Invalid contact ID specified: {0}", contactID);
                    }
                    // The contact goes into the holder before any access decision, so the creator
                    // can read it even when access is denied.
                    Contact.Contact = contact;
                    if (!context.connection.CheckRefresh(ierror, context, contact, resultImpl.callingAgent)) return false;
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs == null || alwaysComputeAccess)
                    {
                        AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                        if (!resultImpl.callingAgent.GetAllSegmentAccess(AccessibleSegmentIDs.AccessibleSegmentIDs, ierror, context)) return false;
                    }
                    // Memberships are loaded only after the segment set is ready, and the
                    // hidden-segment and intersection rules below match CanAccessContact case for
                    // case.
                    if (!contact.LoadMembership(ierror, context)) return false;
                    var haveAccess = false;
                    if (contact.segmentIDs.Count < 1)
                    {
                        string hidden = null;
                        if (!context.tenant.segments.GetHiddenSegmentID(ref hidden, ierror, context)) return false;
                        haveAccess = AccessibleSegmentIDs.AccessibleSegmentIDs.Has(hidden);
                    }
                    else haveAccess = AccessibleSegmentIDs.AccessibleSegmentIDs.HasIntersection(contact.segmentIDs);
                    if (haveAccess) return Passed(ref passed);
                    if (contact.agentInfo != null)
                    {
                        bool haveRight = false;
                        if (!Objects.AccessRights.HaveAllAccessRights
                        (
                            ref haveRight,
                            resultImpl.accessRights,
                            ierror, context,
                            resultImpl.tenant.accessRights.rightTabTopAdminTools, resultImpl.tenant.accessRights.rightTabAdminAgents
                        )
                        ) return false;
                        if (haveRight) return Passed(ref passed);
                    }
                    return Failed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            string contactID;
            IContact Contact;
            IAccessibleSegmentIDs AccessibleSegmentIDs;
            bool alwaysComputeAccess;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AgentContactAccess.Evaluate";
        }

        /// <summary>
        /// Works in two modes. By ID, the interaction is looked up and written into the Interaction
        /// holder. With an interaction already loaded, an explicit agent may stand in for the
        /// request's caller. In both modes the interaction's single segment must be in the agent's
        /// accessible set.
        /// </summary>
        internal class AgentInteractionAccess
            : Test
        {
            public AgentInteractionAccess(string interactionID, IInteraction Interaction, IAccessibleSegmentIDs AccessibleSegmentIDs, bool alwaysComputeAccess)
            {
                this.interactionID = interactionID;
                this.Interaction = Interaction;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
                this.alwaysComputeAccess = alwaysComputeAccess;
                this.interaction = null;
            }

            public AgentInteractionAccess(Objects.Contact callingAgent, Objects.Interaction interaction, IAccessibleSegmentIDs AccessibleSegmentIDs, bool alwaysComputeAccess)
            {
                this.interactionID = null;
                this.Interaction = null;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
                this.alwaysComputeAccess = alwaysComputeAccess;
                this.interaction = interaction;
                this.callingAgent = callingAgent;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    // An explicit agent from the second constructor takes precedence over the
                    // request's caller, and its agentInfo decides whether the test can pass at
                    // all.
                    var agent = callingAgent != null ? callingAgent : resultImpl.callingAgent;
                    if (agent == null || agent.agentInfo == null) return Failed(ref passed);
                    var checkedInteraction = interaction;
                    // The lookup runs only in the by-ID mode. A preloaded interaction skips ID
                    // validation and leaves the holder alone.
                    if (Interaction != null && checkedInteraction == null)
                    {
                        if (!IntStringID.Validate(interactionID))
                        {
                            return Failed(ref passed, resultImpl, ierror, context, "Invalid interaction ID specified: {0}", interactionID);
                        }
                        if (!resultImpl.tenant.interactions.LookForInteraction(interactionID, ref checkedInteraction, ierror, context)) return false;
                        if (checkedInteraction == null)
                        {
                            return Failed(ref passed, resultImpl, ierror, context, "Invalid interaction ID specified: {0}", interactionID);
                        }
                        Interaction.Interaction = checkedInteraction;
                    }
                    if (!context.connection.CheckRefresh(ierror, context, checkedInteraction)) return false;
                    // A set already in the holder is reused as it stands, whichever agent filled
                    // it, unless alwaysComputeAccess is true.
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs == null || alwaysComputeAccess)
                    {
                        AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                        if (!agent.GetAllSegmentAccess(AccessibleSegmentIDs.AccessibleSegmentIDs, ierror, context)) return false;
                    }
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs.Has(checkedInteraction.segmentID))
                    {
                        return Passed(ref passed);
                    }
                    else return Failed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            string interactionID;
            /// <summary>
            /// Protected so AgentArticleAccess can read the interaction that Evaluate loaded or
            /// that the constructor received.
            /// </summary>
            protected IInteraction Interaction;
            protected SolriVan.Shared.iService.Objects.Interaction interaction;
            IAccessibleSegmentIDs AccessibleSegmentIDs;
            Objects.Contact callingAgent;
            bool alwaysComputeAccess;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AgentInteractionAccess.Evaluate";
        }

        /// <summary>
        /// Adds to AgentInteractionAccess the demand that the interaction be an article, meaning it
        /// has a composition whose findAnswer is set.
        /// </summary>
        internal class AgentArticleAccess
            : AgentInteractionAccess
        {
            public AgentArticleAccess(string interactionID, IInteraction Interaction, IAccessibleSegmentIDs AccessibleSegmentIDs, bool alwaysComputeAccess)
                : base(interactionID, Interaction, AccessibleSegmentIDs, alwaysComputeAccess)
            { }

            public AgentArticleAccess(Objects.Contact callingAgent, Objects.Interaction interaction, IAccessibleSegmentIDs AccessibleSegmentIDs, bool alwaysComputeAccess)
                : base(callingAgent, interaction, AccessibleSegmentIDs, alwaysComputeAccess)
            { }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    // The base test runs first and sets passed. A base failure is kept as a
                    // failure here without adding a message.
                    if (!base.Evaluate(resultImpl, ref passed, ierror, context)) return false;
                    if (!passed) return Failed(ref passed);
                    // The preloaded interaction wins. Otherwise the one the base test wrote into
                    // the holder is used.
                    var article = (interaction != null ? interaction : Interaction.Interaction);
                    if (article == null || article.composition == null || article.composition.findAnswer == null)
                    {
                        return Failed(ref passed, resultImpl, ierror, context, "Invalid article specified: {0}", article.interactionID);
                    }
                    return Passed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AgentArticleAccess.Evaluate";
        }

        /// <summary>
        /// A list with no segments passes for any agent. Otherwise the agent must share at least
        /// one segment with the list.
        /// </summary>
        internal class AgentMassMailingListAccess
            : Test
        {
            public AgentMassMailingListAccess(string listID, IMassMailingList MailingListList, IAccessibleSegmentIDs AccessibleSegmentIDs)
            {
                this.listID = listID;
                this.MailingListList = MailingListList;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    if (resultImpl.callingAgent == null || resultImpl.callingAgent.agentInfo == null)
                    {
                        return Failed(ref passed);
                    }
                    if (!CheckIDs(resultImpl, listID, MailingListList, ierror, context)) return false;
                    if (MailingListList.MassMailingList == null) return Failed(ref passed);
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs == null)
                    {
                        AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                        if (!resultImpl.callingAgent.GetAllSegmentAccess(AccessibleSegmentIDs.AccessibleSegmentIDs, ierror, context)) return false;
                    }
                    // Example: list segments {2, 5} with agent set {5} pass, with agent set {3}
                    // fail, and an empty list segment set passes whatever the agent holds.
                    if (MailingListList.MassMailingList.segmentIDs.Count < 1) return Passed(ref passed);
                    if (!AccessibleSegmentIDs.AccessibleSegmentIDs.HasIntersection(MailingListList.MassMailingList.segmentIDs)) return Failed(ref passed);
                    return Passed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            string listID;
            IMassMailingList MailingListList;
            IAccessibleSegmentIDs AccessibleSegmentIDs;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AgentMassMailingListAccess.Evaluate";
        }

        /// <summary>
        /// A message is governed by its topic. A message with no topic is open to any agent.
        /// Otherwise the topic's segment must be among the agent's segments.
        /// </summary>
        internal class AgentMassMailingMessageAccess
            : Test
        {
            public AgentMassMailingMessageAccess(string messageID, IMassMailingMessage MassMailingMessage, IAccessibleSegmentIDs AccessibleSegmentIDs)
            {
                this.messageID = messageID;
                this.MassMailingMessage = MassMailingMessage;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    if (resultImpl.callingAgent == null || resultImpl.callingAgent.agentInfo == null)
                    {
                        return Failed(ref passed);
                    }
                    if (!CheckIDs(resultImpl, messageID, MassMailingMessage, ierror, context)) return false;
                    var message = MassMailingMessage.MassMailingMessage;
                    if (message == null) return Failed(ref passed);
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs == null)
                    {
                        AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                        if (!resultImpl.callingAgent.GetAllSegmentAccess(AccessibleSegmentIDs.AccessibleSegmentIDs, ierror, context)) return false;
                    }
                    // The empty-topic shortcut comes after the segment set is filled, so the
                    // holder is populated for later tests even when this test does not need it.
                    if (CompareID.EmptyID(message.topicID)) return Passed(ref passed);
                    string topicSegmentID = null;
                    if (!context.tenant.topics.GetTopicSegmentID(message.topicID, ref topicSegmentID, ierror, context)) return false;
                    if (!AccessibleSegmentIDs.AccessibleSegmentIDs.Has(topicSegmentID)) return Failed(ref passed);
                    return Passed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            string messageID;
            IMassMailingMessage MassMailingMessage;
            IAccessibleSegmentIDs AccessibleSegmentIDs;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AgentMassMailingMessageAccess.Evaluate";
        }

        internal class AgentMassMailingMailingAccess
            : Test
        {
            public AgentMassMailingMailingAccess(string mailingID, IMassMailingMailing MassMailingMailing, IAccessibleSegmentIDs AccessibleSegmentIDs)
            {
                this.mailingID = mailingID;
                this.MassMailingMailing = MassMailingMailing;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
            }

            /// <summary>
            /// A mailing takes the segments of its list: a list with no segments is open to every
            /// agent, otherwise at least one shared segment is needed.
            /// </summary>
            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    if (resultImpl.callingAgent == null || resultImpl.callingAgent.agentInfo == null)
                    {
                        return Failed(ref passed);
                    }
                    if (!CheckIDs(resultImpl, mailingID, MassMailingMailing, ierror, context)) return false;
                    if (MassMailingMailing.MassMailingMailing == null) return Failed(ref passed);
                    // The mailing's list is read from the mass-mailing data that CheckIDs just
                    // refreshed. A list ID that finds nothing is treated like a list with no
                    // segments and passes.
                    var list = resultImpl.tenant.massMailing.listsByID.Get(MassMailingMailing.MassMailingMailing.listID);
                    if (list == null || list.segmentIDs.Count < 1) return Passed(ref passed);
                    // Unlike the list and campaign tests, this one builds the segment set only
                    // when the list actually restricts access.
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs == null)
                    {
                        AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                        if (!resultImpl.callingAgent.GetAllSegmentAccess(AccessibleSegmentIDs.AccessibleSegmentIDs, ierror, context)) return false;
                    }
                    if (!AccessibleSegmentIDs.AccessibleSegmentIDs.HasIntersection(list.segmentIDs)) return Failed(ref passed);
                    return Passed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            string mailingID;
            IMassMailingMailing MassMailingMailing;
            IAccessibleSegmentIDs AccessibleSegmentIDs;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AgentMassMailingMailingAccess.Evaluate";
        }

        /// <summary>
        /// Same rule as the mailing-list test, applied to the campaign's own segments: no segments
        /// passes, otherwise at least one must be shared.
        /// </summary>
        internal class AgentMassMailingCampaignAccess
            : Test
        {
            public AgentMassMailingCampaignAccess(string campaignID, IMassMailingCampaign MassMailingCampaign, IAccessibleSegmentIDs AccessibleSegmentIDs)
            {
                this.campaignID = campaignID;
                this.MassMailingCampaign = MassMailingCampaign;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    if (resultImpl.callingAgent == null || resultImpl.callingAgent.agentInfo == null)
                    {
                        return Failed(ref passed);
                    }
                    if (!CheckIDs(resultImpl, campaignID, MassMailingCampaign, ierror, context)) return false;
                    if (MassMailingCampaign.MassMailingCampaign == null) return Failed(ref passed);
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs == null)
                    {
                        AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                        if (!resultImpl.callingAgent.GetAllSegmentAccess(AccessibleSegmentIDs.AccessibleSegmentIDs, ierror, context)) return false;
                    }
                    if (MassMailingCampaign.MassMailingCampaign.segmentIDs.Count < 1) return Passed(ref passed);
                    if (!AccessibleSegmentIDs.AccessibleSegmentIDs.HasIntersection(MassMailingCampaign.MassMailingCampaign.segmentIDs)) return Failed(ref passed);
                    return Passed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            string campaignID;
            IMassMailingCampaign MassMailingCampaign;
            IAccessibleSegmentIDs AccessibleSegmentIDs;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AgentMassMailingCampaignAccess.Evaluate";
        }

        /// <summary>
        /// Passes when the agent can access the definition's segment, or when the agent can access
        /// the tenant's hidden segment, which here grants access to every definition.
        /// </summary>
        internal class AgentInteractionPropertyDefinitionAccess
            : Test
        {
            public AgentInteractionPropertyDefinitionAccess(string propertyID, IInteractionPropertyDefinition InteractionPropertyDefinition, IAccessibleSegmentIDs AccessibleSegmentIDs)
            {
                this.propertyID = propertyID;
                this.InteractionPropertyDefinition = InteractionPropertyDefinition;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    if (resultImpl.callingAgent == null || resultImpl.callingAgent.agentInfo == null)
                    {
                        return Failed(ref passed);
                    }
                    if (!CheckIDs(resultImpl, propertyID, InteractionPropertyDefinition, ierror, context)) return false;
                    if (InteractionPropertyDefinition.InteractionPropertyDefinition == null) return Failed(ref passed);
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs == null)
                    {
                        AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                        if (!resultImpl.callingAgent.GetAllSegmentAccess(AccessibleSegmentIDs.AccessibleSegmentIDs, ierror, context)) return false;
                    }
                    string hiddenSegmentID = null;
                    if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context)) return false;
                    // Example: a definition in segment 8 with agent set {3, hidden ID} fails the
                    // first check but passes through the hidden segment, while agent set {3} fails
                    // both checks.
                    if (!AccessibleSegmentIDs.AccessibleSegmentIDs.Has(InteractionPropertyDefinition.InteractionPropertyDefinition.segmentID)
                            && !AccessibleSegmentIDs.AccessibleSegmentIDs.Has(hiddenSegmentID)
                    ) return Failed(ref passed);
                    return Passed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            string propertyID;
            IInteractionPropertyDefinition InteractionPropertyDefinition;
            IAccessibleSegmentIDs AccessibleSegmentIDs;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.AgentInteractionPropertyDefinitionAccess.Evaluate";
        }

        /// <summary>
        /// Judges an article for any caller with a contact, agent or not. The article must exist,
        /// be marked public, sit in one of the segments of the request's website, and lie under a
        /// topic tree whose visibility is PUBLIC. Every failed condition denies; only the ID
        /// problems add a message.
        /// </summary>
        internal class ContactArticleAccess
            : Test
        {
            public ContactArticleAccess(string interactionID, IInteraction Interaction, IAccessibleSegmentIDs AccessibleSegmentIDs, bool alwaysComputeAccess)
            {
                this.interactionID = interactionID;
                this.Interaction = Interaction;
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
                this.alwaysComputeAccess = alwaysComputeAccess;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    if (resultImpl.callingAgent == null)
                    {
                        return Failed(ref passed);
                    }
                    if (!IntStringID.Validate(interactionID))
                    {
                        return Failed(ref passed, resultImpl, ierror, context, "Invalid article ID specified: {0}", interactionID);
                    }
                    Objects.Interaction interaction = null;
                    if (!resultImpl.tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, context)) return false;
                    if (interaction == null || interaction.composition == null || interaction.composition.findAnswer == null)
                    {
                        return Failed(ref passed, resultImpl, ierror, context, "Invalid article ID specified: {0}", interactionID);
                    }
                    // The article goes into the holder before the public and segment checks, so
                    // the creator can read it even when they fail.
                    Interaction.Interaction = interaction;
                    if (!interaction.composition.findAnswer.isPublic) return Failed(ref passed);
                    // The set filled here holds the website's segments, not an agent's. Between
                    // tests sharing one holder, whichever fills it first decides its content
                    // unless alwaysComputeAccess is set.
                    if (AccessibleSegmentIDs.AccessibleSegmentIDs == null || alwaysComputeAccess)
                    {
                        AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                        SolriVan.Shared.iService.Objects.Website website = null;
                        if (!context.tenant.websites.LoadWebsite(resultImpl.websiteID, ref website, ierror, context)) return false;
                        AccessibleSegmentIDs.AccessibleSegmentIDs.Add(website.segmentIDs);
                    }
                    if (!AccessibleSegmentIDs.AccessibleSegmentIDs.Has(interaction.segmentID)) return Failed(ref passed);
                    // Starting from PRIVATE means the article fails unless GetTopicTreeVisibility
                    // reports PUBLIC.
                    var visibility = Objects.Topic.Visibility.PRIVATE;
                    if (!context.tenant.topics.GetTopicTreeVisibility(interaction.topicID, ref visibility, ierror, context)) return false;
                    if (visibility != Objects.Topic.Visibility.PUBLIC) return Failed(ref passed);
                    return Passed(ref passed);
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            string interactionID;
            IInteraction Interaction;
            IAccessibleSegmentIDs AccessibleSegmentIDs;
            bool alwaysComputeAccess;

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.ContactArticleAccess.Evaluate";
        }

        /// <summary>
        /// Passes for any request that carries a calling contact, whether agent or not; it makes no
        /// lookups.
        /// </summary>
        internal class CallerNotAnon
            : Test
        {
            public CallerNotAnon() { }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    passed = resultImpl.callingAgent != null;
                    return true;
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }

            static string nameEvaluate = "SolriVan.iService.WebService.AccessControlHelper.CheckCallerNotAnon.Evaluate";
        }

        /// <summary>
        /// Takes the outcome from Contact.IsAgent and, as a side step, fills the shared segment
        /// holder when there is a caller and a holder. This happens even when the caller proves not
        /// to be an agent.
        /// </summary>
        internal class CallerIsAgent
                : Test
        {
            public CallerIsAgent(IAccessibleSegmentIDs AccessibleSegmentIDs, bool alwaysComputeAccess)
            {
                this.AccessibleSegmentIDs = AccessibleSegmentIDs;
                this.alwaysComputeAccess = alwaysComputeAccess;
            }

            protected override bool Evaluate(ServiceResult resultImpl, ref bool passed, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
            {
                var context = new SolriVan.Shared.Context(caller, ref nameEvaluate);
                try
                {
                    // IsAgent writes the outcome straight into passed; a false from it is an error
                    // and ends the evaluation.
                    if (!Objects.Contact.IsAgent(resultImpl.callingAgent, ref passed, ierror, context)) return false;
                    if (resultImpl.callingAgent != null && AccessibleSegmentIDs != null)
                    {
                        if (AccessibleSegmentIDs.AccessibleSegmentIDs == null || alwaysComputeAccess)
                        {
                            AccessibleSegmentIDs.AccessibleSegmentIDs = new StringSet();
                            // A failure here is reported through InternalError with its own
                            // message, and that call's result becomes the return value.
                            if (!resultImpl.callingAgent.GetAllSegmentAccess(AccessibleSegmentIDs.AccessibleSegmentIDs, ierror, context))
                            {
                                return ierror.InternalError(context, "Error while getting all segments accessible to contact.");
                            }
                        }
                    }
                    return true;
                }
                catch (Exception e) { return ierror.ExceptionError(context, e); }
            }
            IAccessibleSegmentIDs AccessibleSegmentIDs;
            bool alwaysComputeAccess;

            static string nameEvaluate = "SolriVan.iService.webservice.AccessControlHelper.EvaluateCallerIsAgent";
        }
    }
}
