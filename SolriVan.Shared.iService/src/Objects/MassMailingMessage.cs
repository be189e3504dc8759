/*
 * Represents one mass-mailing message and handles loading it, saving it, sending it and checking
 * an agent's access to it. Refresh and Modify keep the cached fields in step with the database.
 * SmtpSend refreshes the message and the tenant's statuses, creates an interaction ID if the
 * caller has none, builds a composition record from the cached body and sends it through the given
 * mailbox. CanBeAccessed is static: it finds the message in the tenant's mass-mailing cache and
 * grants access when the message has no topic or when the topic's segment is among the accessible
 * ones. The nested delete-effect class gathers mailing IDs and campaign IDs from a stored
 * procedure.
 */
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sample;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
    public class MassMailingMessage : CachedData
    {
        public MassMailing mailingLists;
        public string messageID;
        public string name;
        public string description;
        public string subject;
        public bool addRefNum;
        public string body;
        public string bodyHtml;
        public string topicID;
        public DateTime? lastMailing;

        private static string nameRefresh = "MassMailingMessage.Refresh";
        private static string nameModify = "MassMailingMessage.Modify";
        private static string nameSmtpSend = "MassMailingMessage.SmtpSend";
        private static string nameCanBeAccessed = "MassMailingMessage.CanBeAccessed";

        public MassMailingMessage(MassMailing owner)
        {
            mailingLists = owner;
        }

        public override bool Refresh(Connection connection, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameRefresh, $"Mailing Message { Sample.Pointer.KeepNotNull(this.messageID) }");

            try
            {
                // This Refresh does not refresh the owning MassMailing first; it queries only this
                // message.
                using (Invocation invocation = Procedures.iServiceMassMailingMessagesGetByID.Invoke(connection, CompareID.StringID(this), ierror, context))
                {
                    if (invocation == null)
                        return false;

                    if (!invocation.Read())
                        return ierror.InternalError(context, "No details returned from database.");

                    // Columns are read by position, 0 to 6. Columns 1 and 3 are cast to bool and
                    // throw if they hold any other type. The name field is not read here.
                    description = invocation.GetNullableString(0);
                    bool noReply = (bool)invocation.GetValue(1);
                    subject = invocation.GetNullableString(2);
                    addRefNum = (bool)invocation.GetValue(3);
                    body = invocation.GetNullableString(4);
                    bodyHtml = invocation.GetNullableString(5);
                    topicID = invocation.GetNullableString(6);
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool Modify(string name, string description, string subject, bool addRefNum, string body, string bodyHtml, string topicID, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameModify);

            try
            {
                // The argument after description is always passed as false, whatever Refresh last
                // read from column 1.
                if (!Procedures.iServiceMassMailingMessagesModify.NoResult(context.connection, CompareID.StringID(this), name, description, false, subject, addRefNum, body, bodyHtml, CompareID.StringID(topicID), ierror, context))
                    return false;

                this.name = name;
                this.description = description;
                this.subject = subject;
                this.addRefNum = addRefNum;
                this.body = body;
                this.bodyHtml = bodyHtml;
                // The raw topicID is cached, while the database received the value from
                // CompareID.StringID.
                this.topicID = topicID;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// interactionID and interaction are passed by reference. A non-null interactionID from the
        /// caller is reused, and a null one is filled with a new ID. interaction receives the
        /// composition record built here. The subject argument is used instead of the cached
        /// subject field.
        /// </summary>
        public bool SmtpSend(Contact customer, Contact callingAgent, string descriptionCode, MassMailingSent mailing, InteractionTypes.Type type, Mailbox mailbox,
            string subject, bool addRefNumToSubject, string destEmail, string replyTo, bool isToCustomer,
            ref string interactionID, ref Interaction interaction, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameSmtpSend);

            try
            {
                // The message is refreshed first, so that topicID, body and bodyHtml are current
                // before they are used.
                if (!context.connection.CheckRefresh(ierror, context, this))
                    return false;

                Tenant tenant = mailingLists.tenant;

                // The tenant's statuses must be current because statusSent is read from them
                // below.
                if (!context.connection.CheckRefresh(ierror, context, tenant.statuses))
                    return false;

                if (interactionID == null && !Interactions.MakeInteractionBaseID(customer.contactID, topicID, null, Time.CurrentTime(), tenant.statuses.statusSent, type, null, null, descriptionCode, -1, ref interactionID, ierror, context))
                    return false;

                // The reference number goes into the local subject argument only; the cached
                // subject field is not changed.
                if (addRefNumToSubject)
                    if (!MessageParse.Subject.AddReferenceAfterRe(ref subject, interactionID, interactionID, ierror, context))
                        return false;

                // bodyHtml is converted only to test whether it has any text. If the converted
                // text is empty or only whitespace, null is passed; otherwise the HTML string
                // itself, not bodyText, is passed along with body.
                string plainBodyText = bodyHtml;
                string bodyText = Message.CreatePlainBody(plainBodyText);
                if (bodyText.Trim().Length < 1)
                    plainBodyText = null;

                if (!InteractionComposition.MakeCompositionRecord(interactionID, customer.contactID, topicID, null, tenant.statuses.statusSent,
                    type, null, subject, body, plainBodyText,
                    null, null, null, -1, ref interaction, ierror, context))
                {
                    return false;
                }

                // Sends the composition from the given mailbox to destEmail. The mailing, customer
                // and calling agent are passed with it.
                if (!interaction.composition.SendComposition(mailbox, replyTo, destEmail, null, null, null, isToCustomer, customer, callingAgent, mailing, ierror, context))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Both helpers set the access flag and return true, so a denial counts as a successful
        /// answer; false is kept for errors.
        /// </summary>
        static bool CantAccess(ref bool canAccess)
        {
            canAccess = false;
            return true;
        }

        static bool CanAccess(ref bool canAccess)
        {
            canAccess = true;
            return true;
        }

        /// <summary>
        /// The checks run in order. An empty messageID, a missing agent or agentInfo, or a message
        /// absent from the cache each deny access. A message with no topic is allowed. Otherwise
        /// access is allowed only if the topic's segment ID is in accessibleSegments. The method
        /// returns false only when a refresh or the topic lookup fails.
        /// </summary>
        public static bool CanBeAccessed(string messageID, Contact agent, Sample.StringSet accessibleSegments, ref bool canAccess, IError ierror, Context caller = null)
        {
            Context context = new Context(caller, ref nameCanBeAccessed);

            try
            {
                if (CompareID.EmptyID(messageID))
                    return CantAccess(ref canAccess);

                if (agent == null || agent.agentInfo == null)
                    return CantAccess(ref canAccess);

                // Being static, the method reaches the tenant's mass-mailing data through the
                // Context and refreshes it before the lookup.
                if (!context.connection.CheckRefresh(ierror, context, context.tenant.massMailing))
                    return false;

                MassMailingMessage mailingMessage = context.tenant.massMailing.messagesByID.Get(messageID);

                if (mailingMessage == null)
                    return CantAccess(ref canAccess);

                if (!context.connection.CheckRefresh(ierror, context, mailingMessage))
                    return false;

                if (CompareID.EmptyID(mailingMessage.topicID))
                    return CanAccess(ref canAccess);

                string topicSegmentID = null;
                // An error in the topic lookup ends the method with false, and canAccess keeps the
                // value it came in with.
                if (!context.tenant.topics.GetTopicSegmentID(mailingMessage.topicID, ref topicSegmentID, ierror, context))
                    return false;

                if (!accessibleSegments.Has(topicSegmentID))
                    return CantAccess(ref canAccess);

                return CanAccess(ref canAccess);
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Indexes messages by messageID and by name.
        /// </summary>
        public class List : ByIDList<MassMailingMessage>
        {
            public override string GetID(MassMailingMessage obj)
            {
                return obj.messageID;
            }

            public override string GetName(MassMailingMessage obj)
            {
                return obj.name;
            }
        }

        #region Stored procedure results.

        public class MassMailingMessageGetByIDResult
        {
            public string messageID;
            public string name;
            public string description;
            public string subject;
            public bool addRefNum;
            public string body;
            public string bodyHtml;
            public string topicID;
        }

        public class MassMailingMessageDeleteEffectResult
        {
            public int unused;
            [XmlElement(IsNullable = false, ElementName = "mailingID")]
            public List<string> mailingIDs = new List<string>();

            [XmlElement(IsNullable = false, ElementName = "campaignID")]
            public List<string> campaignIDs = new List<string>();

            private static string nameFor = "iServiceMassMailingMessages.Messages.Delete.For";

            /// <summary>
            /// Reads the mailing IDs from the first result set and the campaign IDs from the
            /// second. IDs are added to the existing lists without clearing them first, so a second
            /// call adds to the results of the first. If the second result set is missing, the
            /// mailing IDs already added stay in place.
            /// </summary>
            public bool For(MassMailingMessage massmessage, IError ierror, Context caller = null)
            {
                Context context = new Context(caller, ref nameFor);

                try
                {
                    using (Invocation invocation = Procedures.iServiceMassMailingMessagesDeleteEffects.Invoke(context.connection, CompareID.StringID(massmessage), ierror, context))
                    {
                        if (invocation == null)
                            return false;

                        while (invocation.Read())
                        {
                            string mailingID = invocation.GetString(0);

                            this.mailingIDs.Add(mailingID);
                        }

                        if (!invocation.NextResult())
                            return ierror.InternalError(context, "No result set found for campaign IDs.");

                        while (invocation.Read())
                        {
                            string campaignID = invocation.GetString(0);

                            this.campaignIDs.Add(campaignID);
                        }
                    }

                    return true;
                }
                catch (Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }
            }
        }
        #endregion
    }
}
