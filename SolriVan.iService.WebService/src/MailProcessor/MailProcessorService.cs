/*
 * Exposes tenant-scoped mail background jobs as web service calls: sending queued SMTP messages,
 * generating mass-mailing messages, expanding campaigns into mailings, running alerts, polling
 * mailboxes for raw mail and turning raw mail into interactions. Each public MailProcessor method
 * wraps one nested result class's Work method in a WebServiceHelper, together with
 * SessionManager.VerifySession and the tenant ID, and returns the payload that the work filled in.
 * All six Work methods first compare the caller's guid with a per-job token stored for the tenant
 * in the master database, clear that token and stamp a start time. They then loop over queued
 * items, some until a configured interval runs out and some over a whole collection. Work runs in
 * per-item transactions on the tenant connection, and a false return from any step ends the run
 * with the error held in IError.
 */
using System;
using Sample;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.ContactSearch;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.MessageParse;
using System.Collections.Generic;
using Procedures = SolriVan.Shared.iService.Database.Procedures;
using Contact = SolriVan.Shared.iService.Objects.Contact;

namespace SolriVan.iService.WebService.Services.MailProcessor
{
    /// <summary>
    /// Holds one caller's domain URL, session owner, IP address and log file name, and hands them
    /// to a new WebServiceHelper on every call. The six public methods differ only in the result
    /// class they bind, the extra argument types and the static name slot given to their Context.
    /// </summary>
    public class MailProcessor : IMailProcessor
    {
        //
        // MembersMail Processor ROUTINES
        //
        private string domainURL;
        /// <summary>
        /// Despite its name this holds an ISessionOwner rather than a string ID; it is passed
        /// unchanged into every helper this class builds.
        /// </summary>
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;

        /// <summary>
        /// Only stores its arguments; each public method below reads these four fields when it
        /// constructs its helper, so values changed after construction affect later calls.
        /// </summary>
        public MailProcessor(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }

        private static string nameMailProcessorSmtpSend;
        /// <summary>
        /// Runs MailProcessorSmtpSendResult.MailProcessorSmtpSendWork for tenantID under session
        /// verification and returns the result payload. The Context takes the static
        /// nameMailProcessorSmtpSend slot by ref, the same pattern every method and work routine in
        /// this file uses for its context name.
        /// </summary>
        public SolriVan.iService.WebService.Services.MailProcessor.MailProcessorSmtpSendResult MailProcessorSmtpSend(string tenantID, string guid, int maxTimeSeconds, bool isDebugNoSend)
        {
            Context scope = new Context(null, ref nameMailProcessorSmtpSend);
            // The helper's type arguments after the owner type (string, int, bool) line up with
            // the work method's leading parameters guid, maxTimeSeconds and isDebugNoSend, so the
            // values passed after scope below must stay in that order.
            WebServiceHelper<MailProcessorSmtpSendResult, MailProcessor, string, int, bool> helper = new WebServiceHelper<MailProcessorSmtpSendResult, MailProcessor, string, int, bool>(this, sessionID, domainURL, ipAddress);
            // The work method is supplied twice, followed by the session check, the tenant, the
            // log file, the root context and then the job arguments; the helper owns the result
            // object whose work method is called.
            helper.WebServiceFunction(
                helper.result.MailProcessorSmtpSendWork,
                helper.result.MailProcessorSmtpSendWork,
                SessionManager.VerifySession, tenantID, logFileName, scope, guid, maxTimeSeconds, isDebugNoSend
            );
            // helper.result is the nested result class instance that did the work; its own result
            // member is the payload the web method hands back.
            return helper.result.result;
        }

        private static string nameMailProcessorMassMailing;
        /// <summary>
        /// Wraps MailProcessorMassMailingWork the same way as the SMTP send method, forwarding guid
        /// and maxTimeMilliseconds as the job arguments.
        /// </summary>
        public SolriVan.iService.WebService.Services.MailProcessor.MailProcessorMassMailingResult MailProcessorMassMailing(string tenantID, string guid, int maxTimeMilliseconds)
        {
            Context scope = new Context(null, ref nameMailProcessorMassMailing);
            WebServiceHelper<MailProcessorMassMailingResult, MailProcessor, string, int> helper = new WebServiceHelper<MailProcessorMassMailingResult, MailProcessor, string, int>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(
                helper.result.MailProcessorMassMailingWork,
                helper.result.MailProcessorMassMailingWork,
                SessionManager.VerifySession, tenantID, logFileName, scope, guid, maxTimeMilliseconds
            );
            return helper.result.result;
        }

        private static string nameMailProcessorCampaigns;
        /// <summary>
        /// Wraps MailProcessorCampaignsWork; campaigns are expanded into mass mailings for every
        /// matching contact, and the returned payload carries numRecipients.
        /// </summary>
        public SolriVan.iService.WebService.Services.MailProcessor.MailProcessorCampaignsResult MailProcessorCampaigns(string tenantID, string guid, int maxTimeMilliseconds)
        {
            Context scope = new Context(null, ref nameMailProcessorCampaigns);
            WebServiceHelper<MailProcessorCampaignsResult, MailProcessor, string, int> helper = new WebServiceHelper<MailProcessorCampaignsResult, MailProcessor, string, int>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(
                helper.result.MailProcessorCampaignsWork,
                helper.result.MailProcessorCampaignsWork,
                SessionManager.VerifySession, tenantID, logFileName, scope, guid, maxTimeMilliseconds
            );
            return helper.result.result;
        }

        private static string nameMailProcessorAlerts;
        /// <summary>
        /// Wraps MailProcessorAlertsWork; the returned payload carries alertsSentCount.
        /// </summary>
        public SolriVan.iService.WebService.Services.MailProcessor.MailProcessorAlertsResult MailProcessorAlerts(string tenantID, string guid, int maxTimeMilliseconds)
        {
            Context scope = new Context(null, ref nameMailProcessorAlerts);
            WebServiceHelper<MailProcessorAlertsResult, MailProcessor, string, int> helper = new WebServiceHelper<MailProcessorAlertsResult, MailProcessor, string, int>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(
                helper.result.MailProcessorAlertsWork,
                helper.result.MailProcessorAlertsWork,
                SessionManager.VerifySession, tenantID, logFileName, scope, guid, maxTimeMilliseconds
            );
            return helper.result.result;
        }

        private static string nameMailProcessorGetMailboxAll;
        /// <summary>
        /// The helper is built over MailProcessorGetMailboxAllResult, whose base is
        /// ServiceResultImpl of MailProcessorGetMailboxResult, which is why the declared return
        /// type differs from the helper's type argument.
        /// </summary>
        public MailProcessorGetMailboxResult MailProcessorGetMailboxAll(string tenantID, string guid, int maxTimeMilliseconds)
        {
            Context scope = new Context(null, ref nameMailProcessorGetMailboxAll);
            WebServiceHelper<MailProcessorGetMailboxAllResult, MailProcessor, string, int> helper = new WebServiceHelper<MailProcessorGetMailboxAllResult, MailProcessor, string, int>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(
                helper.result.MailProcessorGetMailboxAllWork,
                helper.result.MailProcessorGetMailboxAllWork,
                SessionManager.VerifySession, tenantID, logFileName, scope, guid, maxTimeMilliseconds
            );
            return helper.result.result;
        }

        private static string nameMailProcessorProcessRawMail;
        /// <summary>
        /// Wraps MailProcessorProcessRawMailWork, which turns stored raw messages into interactions
        /// and returns successCount and failCount.
        /// </summary>
        public SolriVan.iService.WebService.Services.MailProcessor.MailProcessorProcessRawMailResult MailProcessorProcessRawMail(string tenantID, string guid, int maxTimeMilliseconds)
        {
            Context scope = new Context(null, ref nameMailProcessorProcessRawMail);
            WebServiceHelper<MailProcessorProcessRawMailResult, MailProcessor, string, int> helper = new WebServiceHelper<MailProcessorProcessRawMailResult, MailProcessor, string, int>(this, sessionID, domainURL, ipAddress);
            helper.WebServiceFunction(
                helper.result.MailProcessorProcessRawMailWork,
                helper.result.MailProcessorProcessRawMailWork,
                SessionManager.VerifySession, tenantID, logFileName, scope, guid, maxTimeMilliseconds
            );
            return helper.result.result;
        }

        //
        // SmtpSend Service Result ROUTINES
        //
        public class MailProcessorSmtpSendResult : ServiceResultImpl<SolriVan.iService.WebService.Services.MailProcessor.MailProcessorSmtpSendResult>
        {
            //
            // Out'ties
            //
            private static string nameSend;
            /// <summary>
            /// Outcome of the message currently being sent, shared by Send, UserError and
            /// SendNextMessage: a non-null errorMessage marks the message as failed, and doRetry
            /// decides whether a retry is scheduled. SendNextMessage resets them to null and true
            /// before each Send, and message.Send can write errorMessage by ref.
            /// </summary>
            private string errorMessage;
            private bool doRetry;
            /// <summary>
            /// Formats the text, records it and the retry flag in the fields above, and reports it
            /// through ierror with the message ID in front; for example message ID 17 with "Invalid
            /// CC address." is reported as "ID 17: Invalid CC address.". Its return value is
            /// whatever ierror.UserError returns, which Send hands straight back to
            /// SendNextMessage.
            /// </summary>
            public bool UserError(IError ierror, Context context, SolriVan.Shared.iService.Objects.SmtpMessages.Message message, bool doRetry, string messageFormat, params object[] messageParams)
            {
                string messageString = string.Format(messageFormat, messageParams);

                // Record the error message and whether to retry later.
                this.errorMessage = messageString;
                this.doRetry = doRetry;

                return ierror.UserError(context, string.Format("ID {0}: {1}", message.messageID, messageString));
            }

            /// <summary>
            /// Cache of oldtext used to send broadcast messages. Index
            /// is by TenantID.
            /// </summary>
            private static Hashtable<string,string> oldBroadcast = new Hashtable<string,string>();

            //
            // WebService ROUTINES
            // 

            // Executes calls to SendNextMessage() repeatedly for the
            // configured SMTP send interval and then exits.  Exits early
            // when there are no messages to send.
            private static string nameMailProcessorSmtpSendWork;
            /// <summary>
            /// Outcomes go into result.numSent and result.numFailures: a message that finishes with
            /// no recorded error counts as sent, one that records an error counts as a failure, and
            /// the final empty pass that sets noMore is not counted. A false from any step returns
            /// at once, before that iteration's commit.
            /// </summary>
            public bool MailProcessorSmtpSendWork(string guid, int maxTimeSeconds, bool isDebugNoSend, Helper<MailProcessorSmtpSendResult, SolriVan.iService.WebService.Services.MailProcessor.MailProcessor> webService, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameMailProcessorSmtpSendWork, "Smtp Send");
                try
                {
                    // KeepNotNull is applied before guid.Length is read below; an empty guid is
                    // then refused as access denied.
                    guid = guid.KeepNotNull();

                    // record start time
                    DateTime smtpSendTime = Time.CurrentTime();

                    // open master database connection
                    SolriVan.Shared.Database.Connection connection = null;
                    // The master connection is separate from context.connection used later for
                    // sending; the using block below disposes it as soon as the token check and
                    // time stamp are done.
                    if (!this.tenant.master.GetConnection(ref connection, ierror, context))
                        return false;

                    //
                    // Make sure we are the only one running for this tenant and record
                    // that we are running
                    //
                    using (connection)
                    {
                        string checkGuid = null;
                        // Reads the SMTP job token stored for this tenant; SingleOrNoResultString
                        // allows no row, leaving checkGuid null.
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsSmtpGuidGet.SingleOrNoResultString(connection, CompareID.StringID(this.tenant), ref checkGuid, ierror, context))
                            return false;

                        // A blank guid or one that differs from the stored token stops the run as
                        // "Access denied." before any broadcast or send takes place.
                        if (guid.Length < 1 || !Compare.Comp(guid, checkGuid))
                            return ierror.UserError(context, "Access denied.");

                        // Writing null over the token after a match means a second call with the
                        // same guid is compared against the cleared value, not the token it first
                        // matched.
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsSmtpGuidSet.NoResult(connection, CompareID.StringID(this.tenant), null, ierror, context))
                            return false;

                        // Stamps the run's start time on the tenant record, the same value later
                        // passed to FindMessageToSend.
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsSmtpSetTime.NoResult(connection, CompareID.StringID(this.tenant), smtpSendTime, ierror, context))
                            return false;
                    }

                    //
                    // Send out broadcast message (manual component).  Web sync system
                    // delivers timestamp and forces reload for this component.
                    //
                    string fastMessage = null;
                    // Reads the tenant's current broadcast text, which is compared against the
                    // per-tenant cache before anything is published.
                    if (!this.tenant.GetMessage(ref fastMessage, ierror, context))
                        return false;
                    // Publishes to the "/announce/" channel for the tenant only when the text
                    // differs from the cached copy, then updates the cache; because oldBroadcast
                    // is static the comparison carries across every run in this process, so an
                    // unchanged text is published once.
                    if (!Compare.Comp(fastMessage, oldBroadcast[this.tenant.tenantID]))
                    {
                        FM.WebSync.Server.WebSyncServer.Publish("/announce/" + this.tenant.tenantID, FM.Json.Serialize(fastMessage), null, null, null, null);
                        oldBroadcast[this.tenant.tenantID] = fastMessage;
                    }

                    //
                    // Debug options from command line.
                    //
                    if (isDebugNoSend)
                        SolriVan.Shared.iService.MessageParse.RuntimeOptions.allowSMTPSend = false;

                    // Preload cached data we will be using
                    Time.TickCount();

                    // Send'im till we hit maxTime
                    this.result.numSent = 0;
                    this.result.numFailures = 0;
                    // The loop is bounded by threadIntervalSecondsSmtpSend; for example with an
                    // interval of 60 messages keep going out until 60 seconds after this line, or
                    // until SendNextMessage reports noMore.
                    DateTime endTime = Time.CurrentTime().AddSeconds(SolriVan.MailPopper.RuntimeOptions.threadIntervalSecondsSmtpSend);
                    while (Time.CurrentTime() < endTime)
                    {
                        // Start transaction
                        if (!context.connection.BeginTransaction(ierror, context))
                            return false;

                        // Send message
                        bool noMore = false;
                        bool success = false;
                        if (!SendNextMessage(smtpSendTime, ref noMore, ref success, ierror, context))
                            return false;

                        // Commit transaction
                        if (!context.connection.CommitTransaction(ierror, context))
                            return false;

                        // Count
                        if (noMore)
                            break;
                        else if (success)
                            this.result.numSent++;
                        else
                            this.result.numFailures++;
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameSendNextMessage;
            /// <summary>
            /// Sends one queued message and records its outcome. It returns false only when the run
            /// must stop; a send that ends with a recorded error still returns true, with success
            /// false. noMore is set when FindMessageToSend finds nothing, and the caller uses it to
            /// leave its loop.
            /// </summary>
            private bool SendNextMessage(DateTime sendTime, ref bool noMore, ref bool success, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSendNextMessage); 
                try
                {
                    // Find next message to send.  Updates the send time1st to ensure mutual exclusion.
                    SolriVan.Shared.iService.Objects.SmtpMessages.Message smtpMessage = null;
                    // The same sendTime is passed for every message in a run; FindMessageToSend
                    // uses it as the basis for picking and claiming the message.
                    if (!this.tenant.smtpMessages.FindMessageToSend(sendTime, ref smtpMessage, ierror, context))
                        return false;
                    // No message left: report noMore and succeed so the caller commits and stops
                    // without counting this pass.
                    if (smtpMessage == null)
                    {
                        noMore = true;
                        return true;
                    }
                    noMore = false;

                    // The SubContext adds the message ID to the context for everything logged
                    // while this message is handled and is disposed at the end of the block.
                    using (new SubContext(context, string.Format("Message {0}", smtpMessage.messageID)))
                    {
                        // Create the sender to send it
                        SolriVan.Shared.iService.MessageParse.SmtpSender sender = null;
                        // Each message uses the sender built for its own mailbox, so messages from
                        // different mailboxes go through different SMTP settings.
                        if (!this.tenant.smtpSenderFactory.GetSmtpSender(smtpMessage.mailboxID, ref sender, ierror, context))
                            return false;

                        // Send the message
                        this.errorMessage = null;
                        // Resetting here keeps an error from the previous message from being
                        // applied to this one; doRetry starts true so a delivery failure reported
                        // by message.Send is retried unless UserError turned it off.
                        this.doRetry = true;
                        // Set only by Send when the To address fails validation; it triggers the
                        // bounce flag below even though the message itself is also recorded as
                        // failed.
                        bool recipientAddressBad = false;
                        if (!Send(sender, smtpMessage, ref recipientAddressBad, ierror, context))
                            return false;

                        // Flag a bounced email address
                        if (recipientAddressBad)
                        {
                            // Runs before the error handling so the contact's login is marked as
                            // bounced in the same transaction as the failure record.
                            if (!FlagAddressBounced(smtpMessage.to, ierror, context))
                                return false;
                        }

                        // Handle errors recorded by Send (retry or delete)
                        if (this.errorMessage != null)
                        {
                            // Record failure
                            success = false;

                            // Handle errors (retry or delete)
                            int numRetrys = 0;
                            // Records the failure on the queued message and returns the retry
                            // count that the delay table below reads; the error is then also added
                            // to the mailbox's user errors with the message's Ref# in front.
                            if (!Procedures.iServiceSmtpOutError.SingleResult(context.connection, CompareID.StringID(smtpMessage.messageID), Time.CurrentTime(), errorMessage, ref numRetrys, ierror, context))
                                return false;

                            // Flag the mailbox with the error...
                            if (!Procedures.iServiceMailboxesUserErrorsAdd.NoResult(context.connection, CompareID.StringID(smtpMessage.mailboxID), Time.CurrentTime(), "Ref# "+String.NotNull(smtpMessage.refString)+": " + errorMessage, ierror, context))
                                return false;

                            // Schedule a retry (unless doRetry == false)
                            if(doRetry && numRetrys <= 9)
                            {
                                // Delay grows with the retry count: 0 or 1 gives 1 minute, 2 gives
                                // 4, 3 gives 10, 4 gives 15, 5 gives 30, 6 gives 660 and 7 to 9
                                // give 720. For example a fourth retry in a run that started at
                                // time T is scheduled for T plus 15 minutes.
                                int delayMinutes = 
                                    (numRetrys <= 1) ? 1 :
                                    (numRetrys == 2) ? 4 :
                                    (numRetrys == 3) ? 10 :
                                    (numRetrys == 4) ? 15 :
                                    (numRetrys == 5) ? 30 :
                                    (numRetrys == 6) ? 660 :
                                    720;
                                // The delay is added to sendTime, the run's start, not to the
                                // current time, so a message that failed late in a long run can be
                                // scheduled for a time closer than its delay suggests.
                                DateTime retryTime = sendTime.AddMinutes(delayMinutes);
                                if (!Procedures.iServiceSmtpOutErrorRetry.NoResult(context.connection, CompareID.StringID(smtpMessage.messageID), retryTime, ierror, context))
                                    return false;
                            }
                        }
                        else
                        {
                            // Success path: publishes a row for this message ID marked isDeleted
                            // on the tenant's "/smtpout/" channel so subscribers can drop it, and
                            // reports success to the caller.
                            SolriVan.Shared.iService.Objects.FormMaker.AdminSmtpOut.SmtpOutList list = new SolriVan.Shared.iService.Objects.FormMaker.AdminSmtpOut.SmtpOutList();
                            list.messageID = smtpMessage.messageID;
                            list.isDeleted = true;
                            FM.WebSync.Server.WebSyncServer.Publish("/smtpout/" + context.tenant.tenantID, FM.Json.Serialize(list), null, null, null, null);
                            success = true;
                        }
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
            /// <summary>
            /// Validates the addresses, expands the templates in place for mass-mailing messages,
            /// builds the transport message with its attachments and sends it. Address failures go
            /// through UserError with doRetry false; a delivery error text from message.Send lands
            /// in errorMessage with doRetry still true, so only delivery errors are retried.
            /// </summary>
            private bool Send(SmtpSender sender, SolriVan.Shared.iService.Objects.SmtpMessages.Message smtpMessage, ref bool recipientAddressBad, SolriVan.Shared.IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSend);
                try
                {
                    // Create the message, complete copy but with placeholders...
                    SolriVan.Shared.iService.MessageParse.SmtpSender.Message message = null;

                    // Validate email addresses
                    if (smtpMessage.from == null || !EmailAddresses.ValidateAddresses(smtpMessage.from))
                        return UserError(ierror, context, smtpMessage, false, "Permanent failure: Invalid message From address: {0}.", smtpMessage.from);

                    // A missing or invalid To address is the only check that sets
                    // recipientAddressBad, which makes SendNextMessage flag the contact's login as
                    // bounced.
                    if (smtpMessage.to == null || !EmailAddresses.ValidateAddresses(smtpMessage.to))
                    {
                        recipientAddressBad = true;
                        return UserError(ierror, context, smtpMessage, false, "Permanent failure: Invalid message To address.");
                    }

                    // CC and BCC are optional, so only present values are validated; From and To
                    // must be present.
                    if (smtpMessage.cc != null && !EmailAddresses.ValidateAddresses(smtpMessage.cc))
                        return UserError(ierror, context, smtpMessage, false, "Permanent failure: Invalid CC address.");

                    if (smtpMessage.bcc != null && !EmailAddresses.ValidateAddresses(smtpMessage.bcc))
                        return UserError(ierror, context, smtpMessage, false, "Permanent failure: Invalid BCC address.");

                    // Object properties.
                    if (smtpMessage.contact != null && smtpMessage.mailing != null)
                    {
                        // Mass mailing message?  Load contact data and parse it.
                        if (!context.connection.CheckRefresh(ierror, context, smtpMessage.contact, smtpMessage.contact.properties))
                            return false;
                        // Segment IDs the template may use: those of the sending agent when one is
                        // set, otherwise every segment of the tenant.
                        StringSet accessibleSegmentIDs = new StringSet();
                        // The argument block is built on the result's shared scope, so names not
                        // set here resolve through it.
                        SolriVan.Shared.iService.Objects.FormMaker.Block arguments = new SolriVan.Shared.iService.Objects.FormMaker.Block(scope);
                        arguments.SetLocal("customer", smtpMessage.contact);
                        arguments.SetLocal("linkMailing", smtpMessage.mailing);
                        arguments.SetLocal("createLinks", true);
                        arguments.SetLocal("websiteID", smtpMessage.mailing.websiteID);

                        // Agent?  Check his access to get his segment list
                        if (smtpMessage.agent != null)
                        {
                            // Get all segment access from call agent
                            if (!smtpMessage.agent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context))
                                return false;

                            // With an agent, both the agent and the agent's segment access are
                            // exposed to the template; without one only the unrestricted segment
                            // list is set.
                            arguments.SetLocal("callingAgent", smtpMessage.agent);
                            arguments.SetLocal("accessibleSegmentIDs", accessibleSegmentIDs);
                        }
                        else
                        {
                            // Otherwise do unrestricted segment access
                            if (!context.tenant.segments.GetAllSegmentIDs(accessibleSegmentIDs, ierror, context))
                                return false;

                            arguments.SetLocal("accessibleSegmentIDs", accessibleSegmentIDs);
                        }

                        // A missing mailing list is not an error; subscriptionName is simply left
                        // unset for the template.
                        SolriVan.Shared.iService.Objects.MassMailingList mailList = null;
                        if (!context.tenant.massMailing.LookForMassList(smtpMessage.mailing.mailingListID, ref mailList, ierror, context))
                            return false;
                        if (mailList != null) {
                            arguments.SetLocal("subscriptionName", mailList.name);
                        }

                        // Parse the message into the final output.
                        if (!SolriVan.Shared.iService.Objects.FormMaker.FormMaker.Evaluate(smtpMessage.bodyHtml, ref smtpMessage.bodyHtml, arguments, ierror, context))
                            return false;
                        // Evaluate writes back into the same field, so the HTML body, plain body
                        // and subject of this message object are replaced by their expanded text
                        // before CreateMessage reads them below.
                        if (!SolriVan.Shared.iService.Objects.FormMaker.FormMaker.Evaluate(smtpMessage.body, ref smtpMessage.body, arguments, ierror, context))
                            return false;
                        if (!SolriVan.Shared.iService.Objects.FormMaker.FormMaker.Evaluate(smtpMessage.subject, ref smtpMessage.subject, arguments, ierror, context))
                            return false;
                    }

                    // Create message object
                    if (!sender.CreateMessage(smtpMessage.refString, smtpMessage.from, smtpMessage.to, smtpMessage.cc, smtpMessage.bcc, smtpMessage.subject, smtpMessage.body, smtpMessage.bodyHtml, out message, ierror, context))
                        return false;

                    // Add attachment(s)
                    foreach (SolriVan.Shared.iService.Objects.InteractionAttachment attachment in smtpMessage.attachmentsByID.KeepNotNull().Values)
                    {
                        // Each attachment is refreshed from the database before its data is read.
                        if (!context.connection.CheckRefresh(ierror, context, attachment))
                            return false;
                        byte[] data = null;
                        if (!attachment.TryGetData(ref data, ierror, context))
                            return false;
                        // An attachment whose data comes back null is skipped rather than failing
                        // the message.
                        if (data != null && !message.AddAttachment(data, attachment.fileName, attachment.mimeType, attachment.contentID, ierror, context))
                            return false;
                    }

                    // Send it'im!
                    if (!message.Send(sender, ref errorMessage, ierror, context))
                        return false;

                    // Done
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameFlagAddressBounced;
            /// <summary>
            /// Marks the contact's login for a bad To address as bounced. An address that matches
            /// no contact is not an error. Only a login stored under that exact address on a
            /// contact with no agentInfo is updated, so agent logins are left alone; the login
            /// keeps its name and its own bouncedMessageID.
            /// </summary>
            private bool FlagAddressBounced(string emailAddress, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameFlagAddressBounced, "Flag Invalid To: Address");
                try
                {
                    SolriVan.Shared.iService.Objects.Contact contact = null;
                    if (!tenant.contacts.GetFromLoginEmail(emailAddress, ref contact, ierror, context))
                        return false;
                    if (contact == null)
                        return true;

                    // logins is indexed by the address itself, so the lookup depends on the same
                    // spelling that GetFromLoginEmail matched.
                    SolriVan.Shared.iService.Objects.Contact.Login login = contact.logins[emailAddress];
                    if (login != null && contact.agentInfo == null)
                    {
                        if (!contact.LoginNameAddOrUpdate(null, login.name, "Bounced", login.bouncedMessageID, ierror, context))
                            return false;
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        /// <summary>
        /// Turns queued mass-mailing-out rows into sent messages one row at a time. Three kinds of
        /// sent record are handled (article update notifications, mass mailings and campaign
        /// mailings), each ending in an SmtpSend call that yields an interaction and adds the
        /// contact to the segment of the message's topic.
        /// </summary>
        public class MailProcessorMassMailingResult : ServiceResultImpl<SolriVan.iService.WebService.Services.MailProcessor.MailProcessorMassMailingResult>
        {
            private static string nameMailProcessorMassMailingWork;
            /// <summary>
            /// numGenerated counts each row taken from the queue, including rows that ended with a
            /// user error and produced no interaction, because NextMessage still returns true for
            /// them.
            /// </summary>
            public bool MailProcessorMassMailingWork(string guid, int maxTimeMilliseconds, Helper<MailProcessorMassMailingResult, SolriVan.iService.WebService.Services.MailProcessor.MailProcessor> webService, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameMailProcessorMassMailingWork, "Mass Mailing");
                try
                {
                    guid = guid.KeepNotNull();
                    maxTimeMilliseconds = Math.Max(Math.Min(maxTimeMilliseconds, 60000), 0);

                    // open master database connection
                    SolriVan.Shared.Database.Connection connection = null;
                    if (!tenant.master.GetConnection(ref connection, ierror, context))
                        return false;

                    //
                    // Make sure we are the only one running for this tenant and record
                    // that we are running
                    //
                    using (connection)
                    {
                        string checkGuid = null;
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMassMailingGuidGet.SingleOrNoResultString(connection, CompareID.StringID(this.tenant), ref checkGuid, ierror, context))
                            return false;

                        if (guid.Length < 1 || !Compare.Comp(guid, checkGuid))
                            return ierror.UserError(context, "Access denied.");

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMassMailingGuidSet.NoResult(connection, CompareID.StringID(this.tenant), null, ierror, context))
                            return false;

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMassMailingSetTime.NoResult(connection, CompareID.StringID(this.tenant), Time.CurrentTime(), ierror, context))
                            return false;
                    }

                    // read descriptionCodes
                    if (!context.connection.CheckRefresh(ierror, context, this.tenant.descriptionCodes))
                        return false;
                    // The mail processor's description code is read once per run and passed to
                    // every send, so all interactions created in this run carry the same code.
                    string descriptionCode = tenant.descriptionCodes.codeMailProcessor.codeID;

                    // Generate message objects
                    result.numGenerated = 0;
                    // Bounded by threadIntervalSecondsMassMailing; the loop also ends as soon as
                    // NextMessage finds no row.
                    DateTime endTime = Time.CurrentTime().AddSeconds(SolriVan.MailPopper.RuntimeOptions.threadIntervalSecondsMassMailing);
                    while (Time.CurrentTime() < endTime)
                    {
                        // Look for another one to send
                        bool noMore = false;
                        if (!NextMessage(descriptionCode, ref noMore, ierror, context))
                            return false;
                        // Commits the transaction NextMessage opened for the row, so each row's
                        // send and processed mark are saved before the next row is read.
                        if (!context.connection.CommitTransaction(ierror, context))
                            return false;
                        if (noMore)
                            break;

                        // Count it
                        this.result.numGenerated++;
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
            private static string nameNextMessage;
            /// <summary>
            /// Takes the next mass-mailing-out row and dispatches it by the kind of sent record it
            /// points to. The row is read by position: column 0 is the out record ID, column 1 the
            /// sent-mailing ID and column 2 the contact ID, so changing the procedure's column
            /// order breaks this method.
            /// </summary>
            private bool NextMessage(string descriptionCode, ref bool noMore, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameNextMessage);
                try
                {
                    // Commit whatever transaction might be pending
                    if (!context.connection.CommitTransaction(ierror, context))
                        return false;

                    // clear message read above
                    ierror.ClearUserError();

                    // Get the next piece of mail
                    string outID = null;
                    string targetID = null;
                    string toID = null;
                    // The invocation is disposed before the transaction begins; a null call means
                    // the procedure could not be run and the error is already in ierror.
                    using (Invocation call = Procedures.iServiceMassMailingOutNext.Invoke(context.connection, ierror, context))
                    {
                        if (call == null)
                            return false;
                        if (!call.Read())
                        {
                            // No row means the queue is empty; the caller commits and leaves its
                            // loop.
                            noMore = true;
                            return true;
                        }
                        outID = call.GetString(0);
                        targetID = call.GetString(1);
                        toID = call.GetString(2);
                        noMore = false;
                    }

                    // Begin transaction
                    if (!context.connection.BeginTransaction(ierror, context))
                        return false;

                    // Messages can go to contact or all except opt-outs.
                    if (targetID == null || toID == null)
                        return ierror.InternalError(context, "Mass Mailing Out record missing contact or mailing ID.");

                    using (new SubContext(context, string.Format("Mailing {0}, Contact {1}", targetID, toID)))
                    {
                        // Load contact
                        Contact contact = null;
                        if (!this.tenant.contacts.LookForContact(toID, ref contact, ierror, context))
                            return false;
                        if (!context.connection.CheckRefresh(ierror, context, contact))
                            return false;

                        // load the mass mailing sent record
                        MassMailingSent sentRecord = null;
                        // The sent record decides the kind of mailing: articleID, massMailingID,
                        // or messageID with mailboxID.
                        if (!this.tenant.massMailing.LoadSentMailing(targetID, ref sentRecord, ierror, context))
                            return false;

                        // Agent?  Check his access to get his segment list
                        SolriVan.Shared.iService.Objects.Contact agent = null;
                        // The agent is optional for lookup; the check below only requires one when
                        // the sent record has no messageID.
                        if (!context.tenant.contacts.LookForContact(sentRecord.agentID, ref agent, ierror, context))
                            return false;
                        // A record with a messageID (the campaign kind) may run without an agent;
                        // any other kind without an agent is an internal error.
                        if (agent == null && sentRecord.messageID.EmptyID()) {
                            return ierror.InternalError(context, "Mass mailing has no agent.");
                        }

                        // Get all segment access from call agent
                        accessibleSegmentIDs = new StringSet();
                        if (agent != null && !agent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context))
                            return false;
                        // These values are written into the shared scope and overwritten row by
                        // row; SendFindAnswerUpdateNotification builds its arguments on top of
                        // this scope.
                        this.scope.SetLocal("callingAgent", agent);
                        this.scope.SetLocal("accessibleSegmentIDs", accessibleSegmentIDs);

                        // Do the parse & send
                        SolriVan.Shared.iService.Objects.Interaction interaction = null;
                        // The branches are tried in order, so a record with an articleID is
                        // treated as an article notification even if it also has a massMailingID
                        // or messageID.
                        if (sentRecord.articleID.NotEmpty())
                        {
                            if (!this.SendFindAnswerUpdateNotification(this.scope, sentRecord, contact, descriptionCode, agent, ref interaction, ierror, context))
                                return false;
                        }
                        else if (sentRecord.massMailingID.NotEmpty())
                        {
                            if (!this.SendMassMailingMailing(sentRecord, contact, descriptionCode, agent, ref interaction, ierror, context))
                                return false;
                        }
                        else if (sentRecord.messageID.NotEmpty() && sentRecord.mailboxID.NotEmpty())
                        {
                            if (!this.SendCampaignMailing(sentRecord, contact, descriptionCode, ref interaction, ierror, context))
                                return false;
                        }
                        else
                            return ierror.InternalError(context, "Mass mailing object not of known type, unable to process.");

                        // Record processed
                        if (interaction != null)
                        {
                            if (!Procedures.iServiceMassMailingOutProcessed.NoResult(context.connection, CompareID.StringID(outID), CompareID.StringID(interaction), ierror, context))
                                return false;
                        }

                        // Done
                        return true;
                    }
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            // Per process result data.
            StringSet accessibleSegmentIDs;
            /// <summary>
            /// Segment IDs for the row being processed, rebuilt in NextMessage and read by
            /// SendFindAnswerUpdateNotification when it sets up template arguments.
            /// </summary>
            public StringSet AccessibleSegmentIDs { get { return this.accessibleSegmentIDs; } set { this.accessibleSegmentIDs = value; } }

            private static string nameSendFindAnswerUpdateNotification;
            /// <summary>
            /// Sends an article's update notification to one contact. arguments_ is the shared
            /// scope, wrapped below in a child block so per-message values do not leak into it. A
            /// user error from finding the addresses ends the send with true and no interaction.
            /// </summary>
            private bool SendFindAnswerUpdateNotification(SolriVan.Shared.iService.Objects.FormMaker.Block arguments_, SolriVan.Shared.iService.Objects.MassMailingSent mailing, SolriVan.Shared.iService.Objects.Contact contact, string descriptionCode, SolriVan.Shared.iService.Objects.Contact agent, ref SolriVan.Shared.iService.Objects.Interaction interaction, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSendFindAnswerUpdateNotification);
                try
                {
                    // Get article
                    SolriVan.Shared.iService.Objects.Interaction article = null;
                    if (!context.tenant.interactions.LoadInteraction(mailing.articleID, ref article, ierror, context))
                        return false;

                    // Get notification
                    SolriVan.Shared.iService.Objects.AutoResponse notification = null;
                    if (!context.tenant.autoResponses.LoadAutoResponse(mailing.notificationID, ref notification, ierror, context))
                        return false;

                    // Get from/to
                    string fromAddress = null;
                    Mailbox mailbox = null;
                    string toAddress = null;
                    // The || short-circuits, so GetTo is not called when GetFrom returns false;
                    // both return false only for failures that stop the run.
                    if (!this.GetFrom(article.topic, notification, ref mailbox, ref fromAddress, ierror, context) ||
                        !this.GetTo(contact, ref toAddress, ierror, context))
                    {
                        return false;
                    }
                    // A user error recorded while finding addresses skips the send but returns
                    // true, so the row is counted but not marked processed.
                    if (ierror.HaveUserError())
                        return true;

                    // Get subject
                    string subject = notification.subject;

                    // Find answer URL
                    string articleUrl = "";
                    // The URL comes from the article's segment; KeepNotNull below keeps the
                    // template from seeing a null articleUrl.
                    if (!SolriVan.Shared.iService.Objects.Websites.GetUrlFindAnswers(article.segmentID, ref articleUrl, ierror, context))
                        return false;
                    articleUrl = articleUrl.KeepNotNull();

                    // load contact data for parse...
                    if (!context.connection.CheckRefresh(ierror, context, contact, contact.properties))
                        return false;

                    // Introduce arguments (one for all)
                    SolriVan.Shared.iService.Objects.FormMaker.Block arguments = new SolriVan.Shared.iService.Objects.FormMaker.Block(arguments_);
                    // The child block carries the article, its URL, the agent, the segment access,
                    // the customer and the website; subscriptionName becomes, for example,
                    // "Article: Resetting a password" for an article with that subject.
                    arguments.SetLocal("articleUrl", articleUrl);
                    arguments.SetLocal("article", article);
                    arguments.SetLocal("callingAgent", agent);
                    arguments.SetLocal("accessibleSegmentIDs", this.accessibleSegmentIDs);
                    arguments.SetLocal("customer", contact);
                    arguments.SetLocal("createLinks", true);
                    arguments.SetLocal("subscriptionName", "Article: " + article.composition.subject);
                    arguments.SetLocal("websiteID", mailing.websiteID);

                    string bodyOut = null;
                    // The notification's SmtpSend builds and queues the message under the
                    // article's topic with the find-answer mail type and fills interaction, which
                    // NextMessage then records against the out row.
                    if (!notification.SmtpSend(arguments, contact, article.topicID, null, this.tenant.interactionTypes.typeMassMailFindAnswer, mailbox, subject, toAddress, fromAddress, null, true, null, descriptionCode, ref bodyOut, ref interaction, ierror, context))
                        return false;

                    // Make sure contact belongs to the segment for the topic...
                    if (!contact.LoadMembership(ierror, context))
                        return false;
                    // Membership is loaded first so the Has check is current; the contact is added
                    // to the article's segment only when not already a member.
                    if (!contact.segmentIDs.Has(article.segmentID) && !contact.AddSegmentMembership(article.segmentID, ierror, context))
                        return false;
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameSendMassMailingMailing;
            /// <summary>
            /// Sends one mass mailing to one contact using the mailing's message and mailbox. The
            /// mailing must name both, and the message must have a topic, whose segment the contact
            /// joins after a successful send.
            /// </summary>
            private bool SendMassMailingMailing(SolriVan.Shared.iService.Objects.MassMailingSent mailing, SolriVan.Shared.iService.Objects.Contact contact, string descriptionCode, SolriVan.Shared.iService.Objects.Contact agent, ref SolriVan.Shared.iService.Objects.Interaction interaction, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSendMassMailingMailing);
                try
                {
                    // Get mass mailing mailing
                    SolriVan.Shared.iService.Objects.MassMailingMailing mailingObject = null;
                    if (!context.tenant.massMailing.LoadMassMailingMailing(mailing.massMailingID, ref mailingObject, ierror, context))
                        return false;
                    // A mailing without a message or mailbox is reported as a user error for this
                    // row rather than stopping the run.
                    if (mailingObject.messageID.EmptyID() || mailingObject.mailboxID.EmptyID())
                    {
                        return ierror.UserError(context, "Mass mailing ID {0} is missing necessary parameters.", mailingObject.mailingID);
                    }

                    // Get mailbox
                    Mailbox mailbox = null;
                    if (!context.tenant.mailboxes.LoadMailbox(mailingObject.mailboxID, ref mailbox, ierror, context))
                        return false;

                    // Get mass mailing message
                    SolriVan.Shared.iService.Objects.MassMailingMessage messageObject = null;
                    if (!this.tenant.massMailing.LoadMassMailingMessage(mailingObject.messageID, ref messageObject, ierror, context))
                        return false;
                    // The topic is required because its segment is needed for the membership step
                    // after the send.
                    if (messageObject.topicID.EmptyID())
                    {
                        return ierror.UserError(context, "Mass mailing message ID {0} is does not have a topic configured.", mailingObject.messageID);
                    }

                    // Find from-to
                    string fromAddress = null;
                    string toAddress = null;
                    // Uses the mailbox overload of GetFrom, which needs only the mailbox's
                    // Reply-To, unlike the article path that goes through the topic's segment.
                    if (!this.GetFrom(mailbox, ref fromAddress, ierror, context) ||
                        !this.GetTo(contact, ref toAddress, ierror, context))
                    {
                        return false;
                    }
                    if (ierror.HaveUserError())
                        return true;

                    // Generate message data off of older designed message and mass mailing mailing...
                    string subject = messageObject.subject;

                    // This is where we need it...
                    string segmentID = null;
                    // The segment is looked up before sending so a failed lookup stops the row
                    // before any message is queued.
                    if (!context.tenant.topics.GetTopicSegmentID(messageObject.topicID, ref segmentID, ierror, context))
                        return false;

                    // Send'im
                    string bodyUnused = null;
                    // Interaction types are refreshed so typeMassMailMailing below is read from
                    // current data.
                    if (!context.connection.CheckRefresh(ierror, context, tenant.interactionTypes))
                        return false;
                    // Passes the agent from the sent record and the message's addRefNum setting;
                    // the body text is returned into a variable this method does not read.
                    if (!messageObject.SmtpSend(contact, agent, descriptionCode, mailing, this.tenant.interactionTypes.typeMassMailMailing, mailbox, subject, messageObject.addRefNum, toAddress, fromAddress, true, ref bodyUnused, ref interaction, ierror, context))
                        return false;

                    // Make sure contact belongs to the segment for the topic...
                    if (!contact.LoadMembership(ierror, context))
                        return false;
                    // Adds the contact to the topic's segment only when not already a member,
                    // after membership is loaded.
                    if (!contact.segmentIDs.Has(segmentID) && !contact.AddSegmentMembership(segmentID, ierror, context))
                        return false;

                    // Done
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameSendCampaignMailing;
            /// <summary>
            /// Campaign variant of SendMassMailingMailing: the message and mailbox IDs come
            /// straight from the sent record, no agent is passed to SmtpSend, and the topic check
            /// runs after both are loaded.
            /// </summary>
            private bool SendCampaignMailing(SolriVan.Shared.iService.Objects.MassMailingSent mailing, SolriVan.Shared.iService.Objects.Contact contact, string descriptionCode, ref SolriVan.Shared.iService.Objects.Interaction interaction, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSendCampaignMailing);
                try
                {
                    // Get mass mailing message
                    SolriVan.Shared.iService.Objects.MassMailingMessage messageObject = null;
                    if (!context.tenant.massMailing.LoadMassMailingMessage(mailing.messageID, ref messageObject, ierror, context))
                        return false;

                    // Get mailbox
                    Mailbox mailbox = null;
                    if (!context.tenant.mailboxes.LoadMailbox(mailing.mailboxID, ref mailbox, ierror, context))
                        return false;

                    // Must have a topic
                    if (messageObject.topicID.EmptyID())
                    {
                        // Missing topic is a user error for this row, reported with the sent
                        // record's messageID.
                        return ierror.UserError(context, "Mass mailing message ID {0} has no topic.", mailing.messageID);
                    }

                    // Find from-to
                    string fromAddress = null;
                    string toAddress = null;
                    if (!this.GetFrom(mailbox, ref fromAddress, ierror, context) ||
                        !this.GetTo(contact, ref toAddress, ierror, context))
                    {
                        return false;
                    }
                    if (ierror.HaveUserError())
                        return true;

                    // Select message
                    string subject = messageObject.subject;

                    // This is where we need it...
                    string segmentID = null;
                    if (!context.tenant.topics.GetTopicSegmentID(messageObject.topicID, ref segmentID, ierror, context))
                        return false;

                    // Send'im
                    string bodyUnused = null;
                    if (!context.connection.CheckRefresh(ierror, context, tenant.interactionTypes))
                        return false;
                    // Same call as in SendMassMailingMailing except that the agent argument is
                    // null.
                    if (!messageObject.SmtpSend(contact, null, descriptionCode, mailing, this.tenant.interactionTypes.typeMassMailMailing, mailbox, subject, messageObject.addRefNum, toAddress, fromAddress, true, ref bodyUnused, ref interaction, ierror, context))
                        return false;

                    // Make sure contact belongs to the segment for the topic...
                    if (!contact.LoadMembership(ierror, context))
                        return false;
                    // Adds the contact to the topic's segment when not already a member, matching
                    // the other two send paths.
                    if (!contact.segmentIDs.Has(segmentID) && !contact.AddSegmentMembership(segmentID, ierror, context))
                        return false;

                    // Done
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameGetTo;
            /// <summary>
            /// Picks the first login whose type is "Email" in the order logins.Values enumerates,
            /// so a contact with several email logins gets whichever comes first. A contact with
            /// none produces a user error, which the callers' HaveUserError check turns into a
            /// skipped row.
            /// </summary>
            private bool GetTo(SolriVan.Shared.iService.Objects.Contact contact, ref string toAddress, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameGetTo);
                try
                {
                    // Get to email address, which must be an email-type contact on the contact for the interaction.
                    foreach (SolriVan.Shared.iService.Objects.Contact.Login candidate in contact.logins.Values)
                    {
                        if (candidate.type.SameID("Email"))
                        {
                            toAddress = candidate.name;
                            return true;
                        }
                    }
                    return ierror.UserError(context, "Contact ID {0} has no valid email address.", contact.contactID);
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameGetFromArticle;
            /// <summary>
            /// Finds the sender for an article notification by following topic to segment to the
            /// segment's mailbox. A segment with no mailbox, or a mailbox without a Reply-To, is a
            /// user error; otherwise the mailbox formats its Reply-To address, passing the
            /// notification's noReply flag.
            /// </summary>
            private bool GetFrom(SolriVan.Shared.iService.Objects.Topic topic, SolriVan.Shared.iService.Objects.AutoResponse notification, ref SolriVan.Shared.iService.Objects.Mailbox mailbox, ref string fromAddress, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameGetFromArticle);
                try
                {
                    // Load the segment for the article to get the mailbox
                    SolriVan.Shared.iService.Objects.Segment segment = null;
                    if (!context.tenant.segments.LoadSegment(topic.segmentID, ref segment, ierror, context))
                        return false;

                    // Get mailbox
                    if (!context.tenant.mailboxes.LookForMailbox(segment.mailboxID, ref mailbox, ierror, context))
                        return false;
                    // LookForMailbox can return null without failing, which is reported here as a
                    // user error naming the segment.
                    if (mailbox == null)
                        return ierror.UserError(context, "No default mailbox set in segment ID: {0}", segment.segmentID);
                    // A null or empty Reply-To is reported with the mailbox ID, since no sender
                    // address can be built without it.
                    if (mailbox.replyTo == null || mailbox.replyTo.Length < 1)
                        return ierror.UserError(context, "Mailbox Reply-To: setting is not configured. ID: {0}", mailbox.mailboxID);

                    // Set replyto address.  If the notification has no reply set, then nowhere for
                    // responses to go..
                    fromAddress = mailbox.PrettyReplyTo(notification.noReply);

                    // success
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameGetFromMailing;
            /// <summary>
            /// Formats the sender from the mailbox's Reply-To with noReply false; an unset Reply-To
            /// is a user error for this row.
            /// </summary>
            private bool GetFrom(SolriVan.Shared.iService.Objects.Mailbox mailbox, ref string fromAddress, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameGetFromMailing);
                try
                {
                    // Set replyto address.  Unlike GetFrom(Topic, Notification, ...) above, there
                    // is no notification setting;  always reply to the reply to address in the mailbox,
                    // always valid.
                    if (mailbox.replyTo == null || mailbox.replyTo.Length < 1)
                        return ierror.UserError(context, "Mailbox Reply-To: setting is not configured. ID: {0}", mailbox.mailboxID);
                    fromAddress = mailbox.PrettyReplyTo(false);

                    // success
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }


        /// <summary>
        /// Expands each tenant campaign into mass mailings: for each campaign event it searches for
        /// contacts due at that event's day offset, and the search calls back into CreateMailings
        /// to create mailings and record the campaign's progress. The class also exposes
        /// AccessibleSegmentIDs to access-control code through IAccessibleSegmentIDs.
        /// </summary>
        public class MailProcessorCampaignsResult : ServiceResultImpl<SolriVan.iService.WebService.Services.MailProcessor.MailProcessorCampaignsResult>, AccessControlHelper.IAccessibleSegmentIDs
        {
            // Per process result data.
            private StringSet accessibleSegmentIDs;
            /// <summary>
            /// The campaign and event index being searched; they are shared with CreateMailings,
            /// which runs as the search's callback and can move currentEventIndex forward.
            /// </summary>
            private SolriVan.Shared.iService.Objects.MassMailingCampaign currentCampaign;
            private int currentEventIndex;
            public StringSet AccessibleSegmentIDs { get { return this.accessibleSegmentIDs; } set { this.accessibleSegmentIDs = value; } }

            private static string nameMailProcessorCampaignsWork;
            /// <summary>
            /// Builds unrestricted segment access, then works through every campaign with one
            /// transaction each. numRecipients adds up the contact counts reported to
            /// CreateMailings, once per mailing created.
            /// </summary>
            public bool MailProcessorCampaignsWork(string guid, int maxTimeMilliseconds, Helper<MailProcessorCampaignsResult, SolriVan.iService.WebService.Services.MailProcessor.MailProcessor> webService, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameMailProcessorCampaignsWork, "Campaigns");
                try
                {
                    guid = guid.KeepNotNull();

                    // open master database connection
                    SolriVan.Shared.Database.Connection connection = null;
                    if (!tenant.master.GetConnection(ref connection, ierror, context))
                        return false;

                    //
                    // Make sure we are the only one running for this tenant and record
                    // that we are running
                    //
                    using (connection)
                    {
                        string checkGuid = null;
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsCampaignsGuidGet.SingleOrNoResultString(connection, CompareID.StringID(this.tenant), ref checkGuid, ierror, context))
                            return false;

                        if (guid.Length < 1 || !Compare.Comp(guid, checkGuid))
                            return ierror.UserError(context, "Access denied.");

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsCampaignsGuidSet.NoResult(connection, CompareID.StringID(this.tenant), null, ierror, context))
                            return false;

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsCampaignsSetTime.NoResult(connection, CompareID.StringID(this.tenant), Time.CurrentTime(), ierror, context))
                            return false;
                    }

                    // Generate all segment access...
                    this.accessibleSegmentIDs = new StringSet();
                    // Campaign searches run over every segment of the tenant, so no contact is
                    // excluded by segment access.
                    if (!context.tenant.segments.GetAllSegmentIDs(accessibleSegmentIDs, ierror, context))
                        return false;

                    // Generate mailings for segments
                    this.result.numRecipients = 0;
                    // The campaign collection is refreshed once before iterating; each campaign is
                    // refreshed again inside the loop.
                    if (!context.connection.CheckRefresh(ierror, context, this.tenant.massMailing))
                        return false;
                    foreach (SolriVan.Shared.iService.Objects.MassMailingCampaign campaign in this.tenant.massMailing.campaignsByID.Values)
                    {
                        // Commit any pending work between campaigns...
                        if (!context.connection.CommitTransaction(ierror, context))
                            return false;

                        // The pending transaction is committed before this block, so each
                        // campaign's mailings commit separately from the previous campaign's.
                        using (new SubContext(context, "Campaign " + campaign.campaignID))
                        {
                            // Refresh campaign data
                            if (!context.connection.CheckRefresh(ierror, context, campaign))
                                return false;

                            // Start transaction for this campaign..
                            if (!context.connection.BeginTransaction(ierror, context))
                                return false;

                            // Output each event in this campaign
                            this.currentCampaign = campaign;
                            // Index-driven loop rather than foreach because CreateMailings may
                            // advance currentEventIndex past events sharing a day offset; for
                            // offsets [0, 0, 7], if the callback runs for index 0 it handles
                            // events 0 and 1 and leaves the index at 1, and the increment below
                            // moves on to 2.
                            this.currentEventIndex = 0;
                            while (this.currentEventIndex < campaign.events.Count)
                            {
                                // Find contacts belonging to this campaign, search all segments...
                                SearchParam param = null;
                                SolriVan.Shared.iService.Objects.MassMailingCampaign.Event item = campaign.events[this.currentEventIndex];
                                // Builds the search for this campaign and event day offset,
                                // including the campaign opt-out exclusion.
                                if (!this.GetSearchParameter(campaign, item.dayOffset, ref param, ierror, context))
                                    return false;
                                // The search calls this delegate with its results, which is where
                                // mailings are actually created.
                                param.campaignResultsFunc = this.CreateMailings;

                                // Perform the search
                                SolriVan.Shared.iService.Objects.ContactSearch.SearchResults results = null;
                                // The search results are what
                                // iService_SubContactSearchResultsToMailing later copies into each
                                // new mailing.
                                if (!this.tenant.contacts.search.Search(param, ref results, ierror, context))
                                    return false;

                                // Move on to the next campaign event...
                                this.currentEventIndex++;
                            }
                        }
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameGetSearchParameter;
            /// <summary>
            /// Builds a search with two AND groups: contacts matching this campaign at the given
            /// day offset, and not (inverse search) contacts whose subscription opt-out property
            /// matches "campaign-" followed by the campaign ID, for example "campaign-42" for
            /// campaign 42. The agent and segment access come from this result object.
            /// </summary>
            private bool GetSearchParameter(SolriVan.Shared.iService.Objects.MassMailingCampaign campaign, int dayOffset, ref SearchParam param, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameGetSearchParameter);
                try
                {
                    if (!context.connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions))
                        return false;

                    // Start parameters
                    param = new SearchParam(this.callingAgent, this.accessibleSegmentIDs);

                    // Match campaign part nmbr
                    SearchParam.PartCampaign partCampaign = new SearchParam.PartCampaign();
                    // The campaign part carries both the campaign and the day offset, so each
                    // search covers only one point in the campaign's schedule.
                    partCampaign.campaign = campaign;
                    partCampaign.dayOffset = dayOffset;
                    SearchParam.OrGroup orGroup = new SearchParam.OrGroup();
                    orGroup.parts.Add(partCampaign);
                    param.andGroups.Add(orGroup);

                    // Do not mass-mail if opted out from campaigns.
                    SearchParam.Part partOptIn = new SearchParam.Part();
                    // doInverseSearch excludes contacts whose opt-out property matches the
                    // likeClause, rather than selecting them.
                    partOptIn.doInverseSearch = true;
                    partOptIn.propertyID = this.tenant.contactPropertyDefinitions.propertySubscriptionsOptOut.propertyID;
                    partOptIn.likeClause = "campaign-" + campaign.campaignID;
                    orGroup = new SearchParam.OrGroup();
                    orGroup.parts.Add(partOptIn);
                    param.andGroups.Add(orGroup);

                    // Done.
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameCreateMailings;
            /// <summary>
            /// Search callback: creates a mailing for the current event and for every following
            /// adjacent event with the same day offset, adding numContacts to numRecipients once
            /// per mailing. With two such events and 50 contacts numRecipients grows by 100. It
            /// then records the campaign's status for that offset.
            /// </summary>
            public bool CreateMailings(int numContacts, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameCreateMailings);
                try
                {
                    // Grouping compares against this first event's offset, and only adjacent
                    // events are grouped; offsets [0, 7, 0] produce separate searches for both 0
                    // events.
                    int dayOffset = currentCampaign.events[currentEventIndex].dayOffset;
                    while(true) // create a mailing for each event in the campaign with this day offset
                    { 
                        using (new SubContext(context, "Event #" + currentEventIndex))
                        {
                            if (!CreateMailing(currentCampaign, currentCampaign.events[currentEventIndex], ierror, context))
                                return false;
                            result.numRecipients += numContacts;

                            // Stops at the last event or at the first following event with another
                            // offset, leaving currentEventIndex on the last event handled.
                            if (currentEventIndex + 1 >= currentCampaign.events.Count) break;
                            if (currentCampaign.events[currentEventIndex + 1].dayOffset != dayOffset) break;
                            currentEventIndex++;
                        }
                    }

                    // Records the campaign status with the current time minus dayOffset days and
                    // the offset itself; for dayOffset 7 the stored time is 7 days before now.
                    if (!Procedures.iServiceMassMailingCampaignsStatusUpdate.NoResult(context.connection, CompareID.StringID(currentCampaign), Time.CurrentTime().AddDays(-dayOffset), dayOffset, ierror, context))
                        return false;

                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
            private static string nameCreateMailing;
            /// <summary>
            /// Creates one mass mailing for an event and fills it with the contacts from the
            /// current search. The event's message must have a topic, otherwise a user error is
            /// raised before any mailing is created.
            /// </summary>
            private bool CreateMailing(SolriVan.Shared.iService.Objects.MassMailingCampaign campaign, SolriVan.Shared.iService.Objects.MassMailingCampaign.Event item, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameCreateMailing);
                try
                {
                    SolriVan.Shared.iService.Objects.MassMailingMessage message = null;
                    if (!context.tenant.massMailing.LoadMassMailingMessage(item.messageID, ref message, ierror, context))
                        return false;

                    if (message.topicID.EmptyID())
                        return ierror.UserError(context, "Message ID {0} has no topic set.", item.messageID);

                    SolriVan.Shared.iService.Objects.MassMailingSent mailing = null;
                    // Passes this.currentEventIndex, which CreateMailings keeps equal to the index
                    // of item; the stored procedure below then copies the search results into the
                    // new mailing.
                    if(!this.tenant.massMailing.MassMailingSend(websiteID, campaign, this.currentEventIndex, ref mailing, ierror, context))
                        return false;

                    // Insert all contacts matching search results...
                    if (!Procedures.iService_SubContactSearchResultsToMailing.NoResult(context.connection, CompareID.StringID(mailing), ierror, context))
                        return false;

                    // Done
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        /// <summary>
        /// Runs every alert of the tenant once per call, one transaction per alert, counting in
        /// alertsSentCount the alerts whose CheckAndRun reports a send.
        /// </summary>
        public class MailProcessorAlertsResult : ServiceResultImpl<SolriVan.iService.WebService.Services.MailProcessor.MailProcessorAlertsResult>
        {
            private static string nameMailProcessorAlertsWork;
            /// <summary>
            /// Unlike the SMTP and mass-mailing jobs, this loop is not time-bounded; it walks the
            /// whole alert collection.
            /// </summary>
            public bool MailProcessorAlertsWork(string guid, int maxTimeMilliseconds, Helper<MailProcessorAlertsResult, SolriVan.iService.WebService.Services.MailProcessor.MailProcessor> webService, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameMailProcessorAlertsWork, "Alerts");
                try
                {
                    guid = guid.KeepNotNull();

                    // open master database connection
                    SolriVan.Shared.Database.Connection connection = null;
                    if (!tenant.master.GetConnection(ref connection, ierror, context))
                        return false;

                    //
                    // Make sure we are the only one running for this tenant and record
                    // that we are running
                    //
                    using (connection)
                    {
                        string checkGuid = null;
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsAlertsGuidGet.SingleOrNoResultString(connection, CompareID.StringID(this.tenant), ref checkGuid, ierror, context))
                            return false;

                        if (guid.Length < 1 || !Compare.Comp(guid, checkGuid))
                            return ierror.UserError(context, "Access denied.");

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsAlertsGuidSet.NoResult(connection, CompareID.StringID(this.tenant), null, ierror, context))
                            return false;

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsAlertsSetTime.NoResult(connection, CompareID.StringID(this.tenant), Time.CurrentTime(), ierror, context))
                            return false;
                    }

                    // Send all alerts
                    this.result.alertsSentCount = 0;
                    if (!context.connection.CheckRefresh(ierror, context, this.tenant.alerts))
                        return false;
                    foreach (SolriVan.Shared.iService.Objects.Alert alert in this.tenant.alerts.alertsByID.Values)
                    {
                        // Commit pending transaction...
                        if (!context.connection.CommitTransaction(ierror, context))
                            return false;

                        // The SubContext names the alert for everything logged while it is
                        // handled.
                        using (new SubContext(context, "Alert " + alert.alertID))
                        {
                            // Load latest alert data...
                            if (!context.connection.CheckRefresh(ierror, context, alert)) 
                                return false;

                            // Transaction for each alert
                            if (!context.connection.BeginTransaction(ierror, context))
                                return false;
                            // Reset for each alert so only alerts that CheckAndRun reports as sent
                            // are counted.
                            bool sentAlert = false;

                            // Check it out and into do it if needed...
                            if (!context.connection.CheckRefresh(ierror, context, this.tenant.descriptionCodes))
                                return false;
                            // CheckAndRun receives the shared scope and the mail processor's
                            // description code, and decides itself whether the alert is due.
                            if (!alert.CheckAndRun(this.scope, this.tenant.descriptionCodes.codeMailProcessor.codeID, ref sentAlert, ierror, context))
                                return false;

                            // Count it
                            if (sentAlert)
                                this.result.alertsSentCount++;
                        }
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        /// <summary>
        /// Polls enabled mailboxes for incoming mail and stores each fetched message as a raw
        /// message. The class is also the database handed to the popper, so the popper's
        /// InsertRawMessage calls land on the mailbox stored in the field below.
        /// </summary>
        public class MailProcessorGetMailboxAllResult : ServiceResultImpl<MailProcessorGetMailboxResult>, MailPopper.GetMailbox.IDatabase
        {
            /// <summary>
            /// The mailbox currently being polled; the single-argument InsertRawMessage relies on
            /// it, so it must be set before popAction.Run.
            /// </summary>
            private SolriVan.Shared.iService.Objects.Mailbox mailbox;
            private static string nameMailProcessorGetMailboxAllWork;
            /// <summary>
            /// Clears pop locks, then repeatedly asks for the next mailbox due, stamps it, loads it
            /// and, if enabled, fetches its mail. numRead accumulates across all mailboxes in the
            /// run.
            /// </summary>
            public bool MailProcessorGetMailboxAllWork(string guid, int maxTimeMilliseconds, Helper<MailProcessorGetMailboxAllResult, SolriVan.iService.WebService.Services.MailProcessor.MailProcessor> webService, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameMailProcessorGetMailboxAllWork, "Get Mailbox");
                try
                {
                    guid = guid.KeepNotNull();
                    maxTimeMilliseconds = Math.Max(Math.Min(maxTimeMilliseconds, MailPopper.RuntimeOptions.threadIntervalSecondsMailbox * 1000), 0);

                    // open master database connection
                    SolriVan.Shared.Database.Connection connection = null;
                    if (!tenant.master.GetConnection(ref connection, ierror, context))
                        return false;

                    //
                    // Make sure we are the only one running for this tenant and record
                    // that we are running
                    //
                    using (connection)
                    {
                        string checkGuid = null;
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMailboxGetAllGuidGet.SingleOrNoResultString(connection, CompareID.StringID(this.tenant), ref checkGuid, ierror, context))
                            return false;

                        if (guid.Length < 1 || !Compare.Comp(guid, checkGuid))
                            return ierror.UserError(context, "Access denied.");

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMailboxGetAllGuidSet.NoResult(connection, CompareID.StringID(this.tenant), null, ierror, context))
                            return false;

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMailboxGetAllSetTime.NoResult(connection, CompareID.StringID(this.tenant), Time.CurrentTime(), ierror, context))
                            return false;
                    }

                    // Get mailboxes
                    this.result.numRead = 0;

                    // Mailboxes already handled in this run; seeing one again ends the loop.
                    SolriVan.Shared.iService.Objects.Mailbox.List mailboxList = new SolriVan.Shared.iService.Objects.Mailbox.List();

                    // clear pop locks
                    if(!Procedures.iServiceMailboxesPopReset.NoResult(context.connection, Time.CurrentTime(), ierror, context))
                        return false;
                    // Commits the lock reset at once so it is saved even if polling later fails.
                    if(!context.connection.CommitTransaction(ierror, context))
                        return false;

                    // Loop to fetch until out of time...
                    DateTime endTime = Time.CurrentTime().AddSeconds(MailPopper.RuntimeOptions.threadIntervalSecondsMailbox);
                    // Bounded by threadIntervalSecondsMailbox; it also ends when no mailbox is due
                    // or a mailbox repeats.
                    while (Time.CurrentTime() < endTime)
                    {
                        // get mailbox ID
                        string mailboxID = null;
                        // A null ID means no mailbox is due and the loop ends.
                        if (!Procedures.iServiceMailboxesPopNext.SingleOrNoResultString(context.connection, ref mailboxID, ierror, context))
                            return false;

                        // done?
                        if (mailboxID == null)
                            break;

                        // flag mailbox check schedule
                        if (!Procedures.iServiceMailboxesSmtpSetTime.NoResult(context.connection, CompareID.StringID(mailboxID), Time.CurrentTime(), ierror, context))
                            return false;

                        // load mailbox
                        this.mailbox = null;
                        // Loaded into the field rather than a local so InsertRawMessage can use it
                        // during the run.
                        if (!context.tenant.mailboxes.LoadMailbox(mailboxID, ref this.mailbox, ierror, context))
                            return false;

                        // break if mailbox repeats
                        if (mailboxList.Has(this.mailbox))
                            break;
                        // Guards against PopNext handing back the same mailbox twice within one
                        // run; a repeat ends the run's polling instead of polling it again.
                        mailboxList.Add(this.mailbox);

                        // Get mail...
                        if (this.mailbox.enabled)
                        {
                            MailPopper.GetMailbox.Popper popper = null;
                            // An "ews-oauth" mailbox is opened with app ID, secret and tenant ID;
                            // every other protocol uses username and password.
                            if (this.mailbox.inProtocol.SameID("ews-oauth"))
                                popper = new MailPopper.GetMailbox.Popper(this.mailbox.inProtocol, this.mailbox.inServer, this.mailbox.inPort, this.mailbox.inEncrypt, this.mailbox.inUsername, this.mailbox.ewsAppID, this.mailbox.ewsSecret, this.mailbox.ewsTenantID);
                            else
                                popper = new MailPopper.GetMailbox.Popper(this.mailbox.inProtocol, this.mailbox.inServer, this.mailbox.inPort, this.mailbox.inEncrypt, this.mailbox.inUsername, this.mailbox.inPassword);
                            using (popper)
                            {
                                // this is passed as the database, so messages the popper fetches
                                // are inserted through InsertRawMessage below.
                                MailPopper.GetMailbox.ForReal popAction = MailPopper.GetMailbox.ForReal.Create(popper, this, ierror, context);
                                if (popAction == null)
                                    return ierror.InternalError(context, "Failed to create RunGetMailboxCustom object.");
                                // A user error left from an earlier mailbox would otherwise be
                                // attributed to this one.
                                ierror.ClearUserError();
                                if (!popAction.Run(this.mailbox, ref result.numRead, ierror, context))
                                    return false;
                                // Only the first entry of result.errors is written to the
                                // mailbox's user errors.
                                if(result.errors.Count > 0 && !Procedures.iServiceMailboxesUserErrorsAdd.NoResult(context.connection, CompareID.StringID(mailbox), Time.CurrentTime(), result.errors[0], ierror, context))
                                    return false;
                            }
                        }
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            /// <summary>
            /// Overload used by the popper; attaches the message to the mailbox currently being
            /// polled.
            /// </summary>
            public bool InsertRawMessage(string messageText, IError ierror, Context caller)
            {
                return InsertRawMessage(messageText, this.mailbox, ierror, caller);
            }

            /// <summary>
            /// Delegates storage to DatabaseSQL.DoInsertRawMessage with an explicit mailbox.
            /// </summary>
            public bool InsertRawMessage(string messageText, SolriVan.Shared.iService.Objects.Mailbox mailbox, IError ierror, Context caller)
            {
                return MailPopper.GetMailbox.DatabaseSQL.DoInsertRawMessage(messageText, mailbox, ierror, caller);
            }

        }

        /// <summary>
        /// Turns stored raw messages into email interactions: each is parsed, linked to a contact
        /// and parent interaction, stored with its bodies and attachments, and then marked
        /// processed or logged as a data error. New contacts may get a creation response and
        /// eligible messages an acknowledgement.
        /// </summary>
        public class MailProcessorProcessRawMailResult : ServiceResultImpl<SolriVan.iService.WebService.Services.MailProcessor.MailProcessorProcessRawMailResult>
        {
            /// <summary>
            /// IDs read once per run; RemoveRawMessage walks them in order using the index below.
            /// </summary>
            List<string> messageIDs;

            /// <summary>
            /// Starts at -1 because RemoveRawMessage increments before reading, so the first call
            /// reads index 0.
            /// </summary>
            int nextMessageIDIndex = -1;

            string userError;
            /// <summary>
            /// Keeps the last user error text so the work loop can store it with DataError when a
            /// message fails.
            /// </summary>
            public override void GotUserError(string message)
            {
                userError = message;
            }

            private static string nameMailProcessorProcessRawMailWork;
            /// <summary>
            /// Each raw message is handled in its own transaction. Duplicates, already linked to an
            /// interaction, are marked processed but counted in failCount, as are messages that end
            /// with a user error. A deadlock during processing resets the message for a later run
            /// and ends this run.
            /// </summary>
            public bool MailProcessorProcessRawMailWork(string guid, int maxTimeMilliseconds, Helper<MailProcessorProcessRawMailResult, SolriVan.iService.WebService.Services.MailProcessor.MailProcessor> webService, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameMailProcessorProcessRawMailWork, "Process Mail");
                try
                {
                    guid = guid.KeepNotNull();
                    maxTimeMilliseconds = Math.Max(Math.Min(maxTimeMilliseconds, MailPopper.RuntimeOptions.threadIntervalSecondsProcessRawMail * 1000), 0);

                    // open master database connection
                    SolriVan.Shared.Database.Connection connection = null;
                    if (!tenant.master.GetConnection(ref connection, ierror, context))
                        return false;

                    //
                    // Make sure we are the only one running for this tenant and record
                    // that we are running
                    //
                    using (connection)
                    {
                        string checkGuid = null;
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsProcessRawMailGuidGet.SingleOrNoResultString(connection, CompareID.StringID(this.tenant), ref checkGuid, ierror, context))
                            return false;

                        if (guid.Length < 1 || !Compare.Comp(guid, checkGuid))
                            return ierror.UserError(context, "Access denied.");

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsProcessRawMailGuidSet.NoResult(connection, CompareID.StringID(this.tenant), null, ierror, context))
                            return false;

                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsProcessRawMailSetTime.NoResult(connection, CompareID.StringID(this.tenant), Time.CurrentTime(), ierror, context))
                            return false;
                    }

                    // read descriptionCodes
                    if (!context.connection.CheckRefresh(ierror, context, this.tenant.descriptionCodes))
                        return false;

                    // Read once; every interaction created in this run carries the mail
                    // processor's description code.
                    var descriptionCode = tenant.descriptionCodes.codeMailProcessor.codeID;

                    // Manage chat binds...
                    if (!SolriVan.Shared.iService.Objects.Chats.ResolveAbandoned(scope, ierror, context))
                        return false;

                    // Get the list of raw messageIDs we will process...
                    this.result.successCount = 0;
                    // Counters start at zero each run; the pending transaction is committed next
                    // so the ID query runs on a clean connection.
                    this.result.failCount = 0;

                    if (!context.connection.CommitTransaction(ierror, context))
                        return false;

                    // Get initial list of messages, gets updated when we reset and get max number in list...
                    if (!Procedures.iServiceRawMessagesGetIDs.ArrayOfStrings(context.connection, Time.CurrentTime().AddMinutes(-15), ref messageIDs, ierror, context))
                        return false;
                    // Resets the walk so the first RemoveRawMessage call reads the first ID.
                    nextMessageIDIndex = -1;

                    // Loop to process until out of time...
                    DateTime endTime = Time.CurrentTime().AddSeconds(MailPopper.RuntimeOptions.threadIntervalSecondsProcessRawMail);
                    // Bounded by threadIntervalSecondsProcessRawMail; ending the loop early leaves
                    // the remaining IDs for a later run.
                    while (Time.CurrentTime() < endTime)
                    {
                        // Remove a message to process
                        string rawMessageID = null;
                        string rawMessageText = null;
                        SolriVan.Shared.iService.Objects.Mailbox mailbox = null;
                        // Fills the text, mailbox and ID of the next listed message; a null ID
                        // means the list is used up.
                        if (!RemoveRawMessage(ref rawMessageText, ref mailbox, ref rawMessageID, ierror, context))
                            return false;
                        if (rawMessageID == null) // no more today...
                            break;

                        // status update...
                        using (new SubContext(context, string.Format("Raw Message {0}", rawMessageID)))
                        {
                            // Start transaction for this raw message
                            if (!context.connection.BeginTransaction(ierror, context))
                                return false;

                            // Clear dummy message read above
                            ierror.ClearUserError();

                            // check for duplicate...
                            SolriVan.Shared.iService.Objects.Contact contact = null;
                            SolriVan.Shared.iService.MessageParse.Message message = null;
                            SolriVan.Shared.iService.Objects.Interaction interaction = null;
                            string interactionID = null;
                            // An existing email interaction for this raw message ID marks it as a
                            // duplicate; it is only flagged processed, not parsed again.
                            if (!Procedures.iServiceInteractionsEmailsFind.FirstOrNoResultString(context.connection, CompareID.StringID(rawMessageID), ref interactionID, ierror, context))
                                return false;
                            if (interactionID.EmptyID())
                            {
                                // NOTE: ProcessRawMessage may not return false on deadlock, since other inserts preceded any deadlock situations,
                                //  it should never be required.

                                // Process raw message
                                if (!ProcessRawMessage(rawMessageID, rawMessageText, mailbox, descriptionCode, ref contact, ref message, ref interaction, ierror, context))
                                {
                                    // On rare occasion we see deadlocks between ProcessRawMessage() and itself...
                                    if (ierror.HaveDeadlockError())
                                    {
                                        // flag for re-processing at a later time...
                                        if (!context.connection.NonQueryCommand("UPDATE RawMessages SET removed = 0, processed = 0 WHERE ID = '" + rawMessageID.Replace("'", "''") + "'", false, ierror, context))
                                            return ierror.InternalError(context, "Failed to mark raw message ID {0} to be re-processed.", rawMessageID);
                                        // On deadlock the message's removed and processed flags
                                        // are cleared with a direct UPDATE (single quotes in the
                                        // ID doubled, so "a'b" becomes 'a''b') so a later run
                                        // picks it up again. The run still ends with false.
                                        ierror.Trace(context, "Raw message ID {0} will be processed again due to deadlock.", rawMessageID);
                                    }
                                    return false;
                                }

                                // Handle user errors...
                                if (!ierror.HaveUserError())
                                {
                                    // Flag message handled successfully...
                                    if (!this.ProcessedSuccessfully(rawMessageID, ierror, context))
                                        return false;
                                }
                                else
                                {
                                    // Log the error...
                                    if (!DataError(rawMessageID, this.userError, ierror, context))
                                        return false;
                                }
                            }
                            else
                            {
                                 // Just flag handled already...
                                if (!this.ProcessedSuccessfully(rawMessageID, ierror, context))
                                    return false;
                            }

                            // Commit pending transaction...
                            if (!context.connection.CommitTransaction(ierror, context))
                                return false;

                            // Count
                            if (ierror.HaveUserError() || !interactionID.EmptyID())
                                this.result.failCount++;
                            else
                            {
                                // Only messages processed without a user error and without a
                                // duplicate reach this branch, so interaction and message are set
                                // here.
                                this.result.successCount++;

                                // Now the question is whether to send an auto-reply to the incoming email or not...
                                if (interaction.type != tenant.interactionTypes.typePrivateEmail &&
                                    !message.bounce.isBounce)
                                {
                                    // Acknowledgements go out only after the commit, and only for
                                    // non-private interactions that are not bounces.
                                    using (new SubContext(context, string.Format("Interaction {0}", interaction.interactionID)))
                                    {
                                        if (!this.SendAcknowledge(scope, interaction, mailbox, contact, message, descriptionCode, ierror, context))
                                            return false;
                                    }
                                }
                            }
                        }
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameRemoveRawMessage;
            /// <summary>
            /// Advances to the next listed ID and reads its text and mailbox. With three IDs, calls
            /// one to three return indices 0 to 2 and the fourth returns a null ID; a null list
            /// behaves like an empty one.
            /// </summary>
            private bool RemoveRawMessage(ref string messageText, ref SolriVan.Shared.iService.Objects.Mailbox mailbox, ref string rawMessageID, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameRemoveRawMessage);
                try
                {
                    // More messages to process, this while loop controls it...
                    ++nextMessageIDIndex;
                    if (this.messageIDs == null || nextMessageIDIndex >= this.messageIDs.Count)
                    { 
                        rawMessageID = null;
                        return true;
                    }
                    // The ID is set before reading, so a failed read still leaves the caller with
                    // this ID.
                    rawMessageID = this.messageIDs[nextMessageIDIndex];

                    // Read message
                    if (!tenant.rawMessages.Get(rawMessageID, ref messageText, ref mailbox, ierror, context))
                        return false;

                    // Found
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameProcessRawMessage;
            /// <summary>
            /// Parses the raw text, finds or creates the contact, records the interaction, flags
            /// bounced logins and sends a contact-creation response to new contacts. A parse
            /// failure is trapped and replaced by a placeholder message, so the mail is still
            /// recorded, and the trapped error is raised on ierror only at the end.
            /// </summary>
            private bool ProcessRawMessage(string rawMessageID, string rawMessageText, SolriVan.Shared.iService.Objects.Mailbox mailbox, string descriptionCode, ref SolriVan.Shared.iService.Objects.Contact contact, ref SolriVan.Shared.iService.MessageParse.Message message, ref SolriVan.Shared.iService.Objects.Interaction interaction, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameProcessRawMessage);
                try
                {
                    // make sure time is current for unit tests...
                    if (SolriVan.Shared.Simulation.simulation != null)
                        SolriVan.Shared.Simulation.simulation.AdvanceTime(5); // make sure timestamps aren't identical...

                    // Grab possible reply-to addresses...
                    StringSet myAddresses = new StringSet();
                    // The mailbox's own Reply-To is passed to the parser and the bounce check as
                    // this mailbox's address.
                    myAddresses.Add(mailbox.replyTo);

                    // Parse raw message
                    UserErrorTrap trap = new UserErrorTrap(ierror);
                    // The trap collects the parser's user errors instead of recording them on
                    // ierror, so the message can continue as a placeholder.
                    if(!SolriVan.Shared.iService.MessageParse.MessageParse.ProcessMessage_(rawMessageText, myAddresses, ref message, trap, context))
                        return false;
                    // With a trapped error the parsed message is replaced by a placeholder whose
                    // sender address comes from CreateUnprocessedNotification, and the bounce
                    // check is skipped.
                    if (trap.HaveUserError())
                    {
                        if (!CreateUnprocessedNotification(trap.userErrorMessage, rawMessageID, ref rawMessageText, ref message, ierror, context))
                            return false;
                    }
                    else if (!SolriVan.Shared.iService.MessageParse.MessageParse.CheckBounceMessage(rawMessageText, message, myAddresses, ierror, context))
                        return false;

                    // Find/create contact
                    bool created = false;
                    string emailAddress = null;
                    using (new SubContext(context, "Contact"))
                    {
                        // For a bounce the contact is the one whose address bounced, taken from
                        // the bounce report and trimmed, rather than the report's sender.
                        if (message.bounce.isBounce)
                        {
                            // this is a bounce, the smtp envelope will contain d=blah@xyz.com, so
                            // the user can reply and get the bounce.
                            emailAddress = message.bounce.bouncedAddress.Trim();
                        }
                        else
                        {
                            // No From header is a user error, ending processing of this message
                            // before any contact is created.
                            if (message.from == null)
                                return ierror.UserError(context, "Unable to determine who the message was sent from based on message headers.");
                            emailAddress = message.from.Email;
                        }

                        // Get or create the contact
                        if (!this.GetOrCreateContact(mailbox, emailAddress, ref contact, ref created, ierror, context))
                            return false;
                    }

                    // Was it a new contact?  Setup with From: address, parse from address for name parts.
                    if (created)
                    {
                        using (new SubContext(context, string.Format("Contact Created {0}", contact.contactID)))
                        {
                            // Setup new contact object..
                            if (!this.SetupNewContact(contact, message.from, ierror, context))
                                return false;
                        }
                    }

                    // Received email...
                    if (!RecievedEmail(rawMessageID, contact, mailbox, emailAddress, message, descriptionCode, ref interaction, ierror, context))
                        return false;

                    // mark bounced emails...
                    if (message.bounce.isBounce)
                    {
                        // Marks the bounced address's login as "Bounced" with the new
                        // interaction's ID, but only on contacts without agentInfo.
                        string flagee = message.bounce.bouncedAddress.Trim();
                        SolriVan.Shared.iService.Objects.Contact.Login login = contact.logins[flagee];
                        if (login != null && contact.agentInfo == null)
                        {
                            if (!contact.LoginNameAddOrUpdate(null, login.name, "Bounced", interaction.GetID(), ierror, context))
                                return false;
                        }
                    }

                    // Miss report...
                    ierror.Trace(context, "Added processed email interaction ID {0} from raw message ID {1}.", interaction.interactionID, rawMessageID);

                    // Are we going to send a "contact creation" response?
                    if (trap.HaveUserError())
                    {
                        // Re-raises the trapped parse error on ierror so the caller logs it with
                        // DataError and counts the message as failed, although the interaction was
                        // created.
                        ierror.UserError(context, "{0}", trap.userErrorMessage);
                    }
                    else if (created && !message.bounce.isBounce)
                    {
                        // A creation response goes only to contacts created by this message that
                        // did not arrive as a bounce.
                        using (new SubContext(context, string.Format("Contact {0}", contact.contactID)))
                        using (new SubContext(context, "Send Contact Creation"))
                        {
                            if (!this.SendContactCreation(interaction, mailbox, contact, message.from, descriptionCode, ierror, context))
                                return false;
                        }
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameCreateUnprocessedNotification;
            /// <summary>
            /// Replaces the parsed message with a placeholder that keeps the raw text, a fixed
            /// subject, an explanatory plain body and a fixed sender address, so unparseable mail
            /// is still stored as an interaction for manual review.
            /// </summary>
            public bool CreateUnprocessedNotification(string errorMessage, string rawMessageID, ref string rawMessageText, ref SolriVan.Shared.iService.MessageParse.Message message, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameCreateUnprocessedNotification);
                try
                {
                    message = new SolriVan.Shared.iService.MessageParse.Message();
                    message.rawMessage = rawMessageText;
                    message.subject = "*** Corrupt or unrecognized message enclosed ***";
                    message.bodiesPlain.Add("iService could not process the enclosed message.\r\n\r\nIt should be manually reviewed and handled appropriately.\r\n\r\nIf the message is legitimate please forward it to Contoso Labs so it's format can be properly handled in a future release.");
                    message.from = new MailBee.Mime.EmailAddress("no-reply@vendor.example");

                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameProcessedSuccessfully;
            /// <summary>
            /// Marks the raw message as processed through iServiceRawMessagesProcessed, inside the
            /// caller's transaction.
            /// </summary>
            public bool ProcessedSuccessfully(string rawMessageID, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameProcessedSuccessfully);
                try
                {
                    if (!Procedures.iServiceRawMessagesProcessed.NoResult(context.connection, CompareID.StringID(rawMessageID), ierror, context))
                        return false;
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameDataError;
            /// <summary>
            /// Stores the error text against the raw message through iServiceRawMessagesDataError,
            /// inside the caller's transaction.
            /// </summary>
            public bool DataError(string rawMessageID, string errorMessage, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameDataError);
                try
                {
                    if (!Procedures.iServiceRawMessagesDataError.NoResult(context.connection, CompareID.StringID(rawMessageID), errorMessage, ierror, context))
                        return false;
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameSendResponse;
            /// <summary>
            /// Sends the segment's acknowledgement for a new interaction to the message's From
            /// address, passing the shared scope as arguments and a null contact; the segment
            /// decides whether one is sent.
            /// </summary>
            public bool SendAcknowledge(SolriVan.Shared.iService.Objects.FormMaker.Block arguments, SolriVan.Shared.iService.Objects.Interaction interaction, SolriVan.Shared.iService.Objects.Mailbox mailbox, SolriVan.Shared.iService.Objects.Contact contact, SolriVan.Shared.iService.MessageParse.Message message, string descriptionCode, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSendResponse);
                try
                {
                    // Load segment to find notification...
                    SolriVan.Shared.iService.Objects.Segment segment = null;
                    if (!context.tenant.segments.LoadSegment(interaction.segmentID, ref segment, ierror, context))
                        return false;

                    // Send auto response, if segment has one and interaction type allows it.
                    if (!segment.SmtpSendAcknowledge(arguments, interaction, mailbox.GetID(), message.from.Email, true, (SolriVan.Shared.iService.Objects.Contact)null, descriptionCode, ierror, context))
                        return false;

                    // Done
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameGetOrCreateContact;
            /// <summary>
            /// Looks up or creates a customer for the address through the mailbox's segment, which
            /// supplies the contact routing rules; created reports whether a new contact was made.
            /// </summary>
            public bool GetOrCreateContact(SolriVan.Shared.iService.Objects.Mailbox mailbox, string emailAddress, ref SolriVan.Shared.iService.Objects.Contact contact, ref bool created, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameGetOrCreateContact);
                try
                {
                    // Load segment to get contact routing parameters...
                    SolriVan.Shared.iService.Objects.Segment segment = null;
                    if (!context.tenant.segments.LoadSegment(mailbox.segmentID, ref segment, ierror, context))
                        return false;

                    // Find or create the contact info
                    if (!segment.GetOrCreateCustomer(null, null, emailAddress, ref contact, ref created, ierror, context))
                        return false;

                    // Done
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameSetupNewContact;
            /// <summary>
            /// Sets first, last and middle names on a new contact from the sender's display name;
            /// parts the parser leaves null are not set, and an empty display name sets nothing.
            /// </summary>
            public bool SetupNewContact(SolriVan.Shared.iService.Objects.Contact contact, MailBee.Mime.EmailAddress messageFrom, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSetupNewContact, string.Format("Parse Names {0}", contact.contactID));
                try
                {
                    // load contact definition for a name split...
                    if (!context.connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions))
                        return false;

                    // Add first+last name entries.
                    if (messageFrom != null && messageFrom.DisplayName.Length > 0)
                    {
                        string first = null;
                        string middle = null;
                        string last = null;
                        // ParseNames takes first, last, middle in that order, unlike the
                        // declaration order above.
                        Text.ParseNames(messageFrom.DisplayName, ref first, ref last, ref middle);
                        if (first != null && !contact.properties.SetProperty(null, tenant.contactPropertyDefinitions.propertyFirstName, SolriVan.Shared.iService.Objects.ContactProperties.Value.Values(first), ierror, context))
                            return false;
                        if (last != null && !contact.properties.SetProperty(null, tenant.contactPropertyDefinitions.propertyLastName, SolriVan.Shared.iService.Objects.ContactProperties.Value.Values(last), ierror, context))
                            return false;
                        if (middle != null && !contact.properties.SetProperty(null, tenant.contactPropertyDefinitions.propertyMiddleInitial, SolriVan.Shared.iService.Objects.ContactProperties.Value.Values(middle), ierror, context))
                            return false;
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameRecievedEmail;
            /// <summary>
            /// Creates the email interaction with its parent, stores its plain and HTML bodies and
            /// its attachments, handles replies to agent notifications and lets the mailbox run its
            /// actions on the message.
            /// </summary>
            public bool RecievedEmail(string rawMessageID, SolriVan.Shared.iService.Objects.Contact contact, SolriVan.Shared.iService.Objects.Mailbox mailbox, string emailAddress, SolriVan.Shared.iService.MessageParse.Message message, string descriptionCode, ref SolriVan.Shared.iService.Objects.Interaction interaction, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameRecievedEmail);
                try
                {
                    // parent...
                    SolriVan.Shared.iService.Objects.Interaction parent = null;
                    // The parent is resolved first because ReceivedEmail needs it to thread the
                    // new interaction.
                    if (!this.FindParentInteraction(message, contact, ref parent, ierror, context))
                        return false;

                    // Create object...
                    if (!this.tenant.interactions.ReceivedEmail(contact, emailAddress, message.reCC.ToString(), mailbox.topicID, mailbox.GetID(), parent, rawMessageID, ref message.subject, descriptionCode, ref interaction, ierror, context))
                        return false;

                    // Save attachments & bodies...
                    using (new SubContext(context, string.Format("Interaction {0}", interaction.interactionID)))
                    {
                        // Plain bodies are added before HTML bodies, each in parse order.
                        foreach (string body in message.bodiesPlain)
                        {
                            if (!interaction.AddBody(body, "plain", ierror, context))
                                return false;
                        }
                        foreach (string body in message.bodiesHtml)
                        {
                            if (!interaction.AddBody(body, "html", ierror, context))
                                return false;
                        }
                        // Index-based loop so the position can be used in generated attachment
                        // names.
                        for (int i = 0; i < message.attachments.Count; i++)
                        {
                            SolriVan.Shared.iService.MessageParse.Attachment attachment = message.attachments[i];

                            // Special case: Do not save MIME encoded text HTML bodies as "attachments"...
                            if (!attachment.name.Empty() || !attachment.fileName.Empty() || !attachment.contentID.Empty() || !Compare.Comp(attachment.mimeType, "text/html"))
                            {
                                // Give a name to nameless MIME encoded text bodies, these are attachments...
                                if (attachment.name.EmptyID() && attachment.mimeType.NotEmpty())
                                {
                                    string extension = SolriVan.Shared.Mime.GetExtension(attachment.mimeType);
                                    // A nameless part with a MIME type is named from its position;
                                    // the third part (index 2) becomes "Attachment #2" followed by
                                    // the extension GetExtension returns.
                                    attachment.name = string.Format("Attachment #{0}", i) + extension;
                                }

                                // Add the attachment data, name is set above to "Attachment #x.ext" in the case of nameless types.
                                if (!interaction.AddAttachment(attachment.name, attachment.fileName, attachment.contentID, attachment.mimeType,
                                        rawMessageID, attachment.fragment.start, attachment.fragment.end, attachment.fragment.encoding,
                                        ierror, context))
                                    return false;
                            }
                        }

                        // Is this a reply to a notification of an agent question?
                        SolriVan.Shared.iService.Objects.Interaction inReplyTo = null;
                        // Uses the parentID set on the new interaction, which may differ from the
                        // parent FindParentInteraction found.
                        if (!context.tenant.interactions.LookForInteraction(interaction.parentID, ref inReplyTo, ierror, context))
                            return false;
                        // A parent that was an auto response not sent to the customer marks this
                        // mail as a reply to an agent notification.
                        if (inReplyTo != null && inReplyTo.composition != null && inReplyTo.composition.response != null && inReplyTo.composition.response.isAutoResponse && !inReplyTo.composition.response.wasToCustomer)
                        {
                            // Customer specific notification message...
                            if (!tenant.interactions.ReceivedReplyToNotification(interaction, contact, descriptionCode, ierror, context))
                                return false;
                        }

                        // Execute actions (people list update...)
                        if (!mailbox.AcceptMessage(this.scope, interaction, message, contact, null, descriptionCode, ierror, context))
                            return false;
                    }

                    // Done
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameSendContactCreation;
            public bool SendContactCreation(SolriVan.Shared.iService.Objects.Interaction interaction, SolriVan.Shared.iService.Objects.Mailbox mailbox, SolriVan.Shared.iService.Objects.Contact contact, MailBee.Mime.EmailAddress messageFrom, string descriptionCode, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSendContactCreation);
                try
                {
                    // Load segment to get contact routing parameters...
                    SolriVan.Shared.iService.Objects.Segment segment = null;
                    if (!context.tenant.segments.LoadSegment(mailbox.segmentID, ref segment, ierror, context))
                        return false;

                    // Select autoresponse
                    SolriVan.Shared.iService.Objects.AutoResponse autoResponse = null;
                    if (!context.tenant.autoResponses.LookForAutoResponse(segment.defaultResponseIDContactCreation, ref autoResponse, ierror, context))
                        return false;
                    if(autoResponse == null)
                        return true;

                    // Send an automatic response, if allowed, and truly no agent is on the ticket.
                    if (!autoResponse.SmtpSendCreation(this.scope, interaction, mailbox.GetID(), contact, messageFrom.Email, null, descriptionCode, ierror, context))
                        return false;

                    // Done
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameFindParentInteraction;
            /// <summary>
            /// Finds the interaction this mail replies to, from a thread marker in the subject or,
            /// for bounces, from the bounced reference string. A parent whose customer is not this
            /// contact is accepted only if the mail turns out to answer an agent notification;
            /// otherwise inReplyTo ends null. Not finding a parent is not an error.
            /// </summary>
            public bool FindParentInteraction(SolriVan.Shared.iService.MessageParse.Message message, SolriVan.Shared.iService.Objects.Contact contact, ref SolriVan.Shared.iService.Objects.Interaction inReplyTo, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameFindParentInteraction);
                try
                {
                    inReplyTo = null;

                    // Find the interaction ID this message refers to...
                    string interactionID = null;
                    // Bounces are matched on the subject of the original message carried in the
                    // bounce report.
                    string subject = message.bounce.isBounce ? message.bounce.subject : message.subject;
                    System.Text.RegularExpressions.Match match = SolriVan.Shared.iService.MessageParse.Subject.threadParentRegex.Match(subject);
                    // Group 2 of threadParentRegex holds the interaction ID.
                    if (match.Success)
                        interactionID = match.Groups[2].Value;

                    // Check bounced message header...
                    else if (message.bounce.isBounce && message.bounce.bouncedRefString != null)
                    {
                        // The reference must split on '-' into exactly two parts, and the second
                        // part is the interaction ID; "R-1234" gives "1234", while "a-b-c" is
                        // ignored.
                        string[] parts = message.bounce.bouncedRefString.Split('-');
                        if (parts.Length != 2)
                            return true; // ignore other bounce processing...
                        interactionID = parts[1];
                    }
                    else
                        return true; // could not determine which interaction this is for...

                    // load 
                    if (!tenant.interactions.LookForInteraction(interactionID, ref inReplyTo, ierror, context))
                        return false;
                    // An ID that matches no interaction leaves inReplyTo null.
                    if (inReplyTo == null)
                        return true;

                    // Check contact ID on interaction, must match up...
                    if (!context.connection.CheckRefresh(ierror, context, inReplyTo))
                        return false;
                    // A reply from a different contact is not threaded under that parent unless it
                    // answers an agent notification.
                    if (inReplyTo.Customer != contact)
                    {
                        // if it was a auto response, then continue looking back through parents until
                        // we find an interaction made with the correct contact ID.
                        SolriVan.Shared.iService.Objects.Interaction notification = null;
                        if (!this.CheckResponseToAgentNotification(message, inReplyTo, contact, ref notification, ierror, context))
                            return false;

                        // is looks like this was a reply to a notification
                        if (notification != null)
                        {
                            // in-reply-to should point to the original article
                            inReplyTo = notification;

                            // done
                            return true;
                        }
                        // Clears the mismatched parent so the new interaction is not attached to
                        // another contact's interaction.
                        inReplyTo = null;
                        return true; // failed to find sent to customer parent...
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }

            private static string nameCheckResponseToAgentNotification;
            /// <summary>
            /// Checks whether the mail answers an agent notification sent about inReplyTo. It looks
            /// for a notification ID in the bodies, loads that interaction, requires it to be an
            /// auto response not sent to the customer, and accepts it when its parent is inReplyTo
            /// or its grandparent is. Anything else returns true with notification left null.
            /// </summary>
            private bool CheckResponseToAgentNotification(SolriVan.Shared.iService.MessageParse.Message message, SolriVan.Shared.iService.Objects.Interaction inReplyTo, SolriVan.Shared.iService.Objects.Contact contact, ref SolriVan.Shared.iService.Objects.Interaction notification, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameCheckResponseToAgentNotification);
                try
                {
                    // Combine a copy of the bodies together...
                    string body = "";
                    // Plain bodies followed by HTML bodies are joined so the ID is found in
                    // either.
                    foreach (string part in message.bodiesPlain)
                        body += part;
                    foreach (string part in message.bodiesHtml)
                        body += part;

                    // find unique interaction notification ID 
                    System.Text.RegularExpressions.Match match = SolriVan.Shared.iService.MessageParse.NotifyAnswer.notifyIDRegex.Match(body);
                    if (!match.Success)
                        return true; // not a notification interaction...
                    // Group 1 of notifyIDRegex holds the notification interaction ID.
                    string notifyID = match.Groups[1].Value;

                    // Look for interaction which sent this message.
                    SolriVan.Shared.iService.Objects.Interaction onInteraction = null;
                    if (!tenant.interactions.LookForInteraction(notifyID, ref onInteraction, ierror, context))
                        return false;
                    // An ID that does not load is treated as not a notification.
                    if (onInteraction == null)
                        return true; // not a notification interaction...

                    // must come from an automatic response to agent notification...
                    if (onInteraction.parentID.EmptyID() || onInteraction.composition == null || onInteraction.composition.response == null || !onInteraction.composition.response.isAutoResponse || onInteraction.composition.response.wasToCustomer)
                        return true;  // not a notification interaction...

                    // Trace back to original parent...
                    if (CompareID.DiffID(onInteraction.parentID, inReplyTo.interactionID))
                    {
                        // this is different, which means we have recursed more than one level deep in trying to find the original interaction.  This 
                        // can happen if multiple leves of responses have been made...

                        // Look for interaction which sent to this interaction...
                        SolriVan.Shared.iService.Objects.Interaction fromParent = null;
                        if (!context.tenant.interactions.LookForInteraction(onInteraction.parentID, ref fromParent, ierror, context))
                            return false;

                        // Different parent?
                        if (fromParent == null || CompareID.DiffID(fromParent.parentID, inReplyTo.interactionID))
                            return true; // not a notification interaction...
                    }

                    // Return the interaction on which the user responded...
                    notification = onInteraction;
                    // The notification interaction replaces inReplyTo as the parent in
                    // FindParentInteraction.
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }
    }
}
