/*
 * Fetches the next outgoing SMTP message due at a given time and checks whether a message ID is
 * one of the queued outgoing messages. FindMessageToSend reads one row from the outgoing-queue
 * procedure and builds a Message from it. It then loads the bodies, attachments, sender contact or
 * agent, and mass mailing through other tenant caches. Both methods return false only on failure,
 * and give their answer through a ref argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;
using SolriVan;

namespace SolriVan.Shared.iService.Objects
{
public class SmtpMessages
{
public Tenant			tenant;

public SmtpMessages(Tenant owner)	{ tenant = owner; }

private static string		nameFindMessageToSend;
/// <summary>
/// Returns true with message null when nothing is due. Otherwise message is created before the
/// bodies and linked objects are loaded, so a false return can leave it partly filled.
/// </summary>
public bool			FindMessageToSend(
                                        DateTime	sendTime,
                                        ref Message	message,
                                        IError		ierror,
                                        Context		caller)
                                        {
Context context = new Context(caller, ref nameFindMessageToSend);
try
    {
    message			= null;
    string	bodyFileID	= null;
    byte[]	bodyFileOData	= null;
    string	bodyFileIDHtml	= null;
    byte[]	bodyFileODataHtml = null;
    string	attachmentID	= null;
    string	contactID	= null;
    string	agentID		= null;
    string	mailingID	= null;
    using (Invocation invocation = iServiceSmtpOutNext.Invoke(context.connection, sendTime, ierror, context))
        {
        if (invocation == null)
            return false;

        if (!invocation.Read())
            return true;    // No messages to send, and so message is null

        message			= new Message();

        message.messageID	= invocation.GetString(0);
        message.mailboxID	= invocation.GetString(1);
        message.to		= invocation.GetString(2);
        message.from		= invocation.GetString(3);
        message.cc		= invocation.GetNullableString(4);
        message.bcc		= invocation.GetNullableString(5);
        message.subject		= invocation.GetString(6);
        bodyFileID		= invocation.GetNullableString(7);
        bodyFileIDHtml		= invocation.GetNullableString(8);
        // Columns 9 and 10 hold compressed body data inline. When they are present, they take
        // priority over the body file IDs in columns 7 and 8.
        bodyFileOData		= invocation.GetNullableValue<byte[]>(9, null);
        bodyFileODataHtml	= invocation.GetNullableValue<byte[]>(10, null);
        attachmentID		= invocation.GetNullableString(11);
        contactID		= invocation.GetNullableString(12);
        agentID			= invocation.GetNullableString(13);
        mailingID		= invocation.GetNullableString(14);
        message.refString	= invocation.GetNullableString(15);
        }

    if (bodyFileOData != null)
        message.body = Text.GUnzip(bodyFileOData);
    else if (!tenant.files.GetFileText(bodyFileID, ref message.body, ierror, context))
        return false;
    if (bodyFileODataHtml != null)
        message.bodyHtml = Text.GUnzip(bodyFileODataHtml);
    else if (!tenant.files.GetFileText(bodyFileIDHtml, ref message.bodyHtml, ierror, context))
        return false;

    if (attachmentID != null)
        {
        Interaction	interaction = null;
        if (!tenant.interactions.LookForInteraction(attachmentID, ref interaction, ierror, context))
            return false;
        // The message gets the attachments of the interaction named by attachmentID, not
        // attachments of its own.
        message.attachmentsByID.Add(interaction.attachmentsByID);
        }

    if (contactID != null && !tenant.contacts.LookForContact(contactID, ref message.contact, ierror, context))
        return false;
    // Agents are looked up in the same contacts cache as contacts, and only the field the result
    // goes into differs.
    if (agentID != null && !tenant.contacts.LookForContact(agentID, ref message.agent, ierror, context))
        return false;
    if (mailingID != null && !context.tenant.massMailing.LoadSentMailing(mailingID, ref message.mailing, ierror, context))
        return false;
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end FindMessageToSend

private static string	nameCheckSmtpMessageID;
/// <summary>
/// The return value only reports whether the check itself ran. The answer is in isValid, which is
/// set to false first and becomes true only when the find procedure returns an ID.
/// </summary>
public bool		CheckSmtpMessageID(
                                        string		messageID,
                                        ref bool	isValid,
                                        IError		ierror,
                                        Context		caller)
                                        {
Context context	= new Context(caller, ref nameCheckSmtpMessageID);
try
    {
    isValid		= false;
    // A badly formed ID is answered as invalid without querying the database.
    if (!IntStringID.Validate(messageID))
        return true;
    // The find result is written back into messageID, so a null there means no queued message
    // matched.
    if (!iServiceSmtpOutFind.SingleOrNoResultString(context.connection, CompareID.StringID(messageID), ref messageID, ierror, context))
        return false;
    if (messageID == null)
        return true;    // message ID isn't valid
    isValid		= true;
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end CheckSmtpMessageID

/// <summary>
/// Plain container filled by FindMessageToSend. contact, agent and mailing stay null when the
/// queued row has no ID for them.
/// </summary>
public class Message
        {
        public string			messageID;
        public string			subject;
        public string			body;           // After some initial processing, may not match anything in the database!
        public string			bodyHtml;       // After some initial processing, may not match anything in the database!
        public string			from;
        public string			to;
        public string			cc;
        public string			bcc;
        public string			refString;
        public string			mailboxID;
        public Contact			contact;        // Used if this message was sent by a contact in FINViewer.
        public Contact			agent;          // Used if this message was sent by an agent in iAgent.
        public MassMailingSent		mailing;        // != NULL iff this was sent as part of a mass mailing.
        public InteractionAttachment.List
                                        attachmentsByID	= new InteractionAttachment.List();
        }	// end class Message
}	// end class SmtpMessages
}
