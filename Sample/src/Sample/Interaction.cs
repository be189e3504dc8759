/*
 * Wraps a Source that supplies one line's columns and turns them into one of three service calls.
 * Each public method reads the fields it needs, stops at the first null one with a labelled
 * message, and otherwise fills an AgentEmailCreateDetails and makes a single AgentEmailCreate
 * call. Service errors are joined through Program.Errors into the ref error. The only state is the
 * source held from construction, so the three methods need no call order and can be run on the
 * same instance more than once.
 */
using System;
using SampleProxy.iService;

namespace Sample
{
  /// <summary>
  /// Sends one line's data to the service as an agent email, a ticket or a note. Field checks treat
  /// only null, meaning the column is absent, as missing; empty cells pass.
  /// </summary>
  public class Interaction
  {
    public interface Source
    {
      string AgentEmailBody { get; }
      string AgentEmailMailboxID { get; }
      string AgentEmailTopicID { get; }
      string AgentEmailSegmentID { get; }
      string AgentEmailSubject { get; }
      string AgentEmailToAddress { get; }
      string ContactID { get; }
      string AgentEmailNote { get; }
      string AgentEmailAddRef { get; }
      /// <summary>
      /// Read only after all required-field checks pass, and copied unchanged into details.property
      /// for every action.
      /// </summary>
      SetProperty[] GetInteractionProperties ();
      string Label { get; }
    }

    private Source source;

    public Interaction (Source source)
    {
      this.source = source;
    }

    /// <summary>
    /// Mailbox ID is required only here, since tickets and notes do not set a mailbox. Returns
    /// false with error set on the first missing column or a service failure.
    /// </summary>
    public bool SendAgentEmail (iService proxy, ref string error)
    {
      // Every field is read first and then checked in a fixed order: body, mailbox, segment,
      // subject, address, topic. A line missing both body and topic reports only emailbody.
      string msg = this.source.AgentEmailBody;
      string mID = this.source.AgentEmailMailboxID;
      string segID = this.source.AgentEmailSegmentID;
      string subject = this.source.AgentEmailSubject;
      string email = this.source.AgentEmailToAddress;
      string tID = this.source.AgentEmailTopicID;

      if (msg == null) {
        error = string.Format ("{0}Missing required field: emailbody", source.Label);
        return false;
      }

      if (mID == null) {
        error = string.Format ("{0}Missing required field: emailmailboxID", source.Label);
        return false;
      }

      if (segID == null) {
        error = string.Format ("{0}Missing required field: emailsegmentID", source.Label);
        return false;
      }

      if (subject == null) {
        error = string.Format ("{0}Missing required field: emailsubject", source.Label);
        return false;
      }

      if (email == null) {
        error = string.Format ("{0}Missing required field: emailaddress", source.Label);
        return false;
      }

      if (tID == null) {
        error = string.Format ("{0}Missing required field: emailtopicID", source.Label);
        return false;
      }

      AgentEmailCreateDetails details = new AgentEmailCreateDetails ();
      details.action = AgentEmailAction.SEND_EMAIL;
      details.body = msg;
      // ContactID is not checked here, so a null ID is passed to the service as it stands.
      details.contactID = this.source.ContactID;
      details.destEmail = email;
      // A fresh random value on every call, so a resent line is not treated as the same request.
      details.magic = Guid.NewGuid ().GetHashCode ();
      details.mailboxID = mID;
      details.note = source.AgentEmailNote;
      details.property = this.source.GetInteractionProperties ();
      details.segmentID = segID;
      details.subject = subject;
      details.topicID = tID;

      string addRef = source.AgentEmailAddRef;
      if (addRef != null) {
        // An empty addref cell counts as true. Without an addref column addSubjectRefNum is left
        // at its default.
        if ((addRef.Length < 1) || (0 == string.Compare (addRef, "true", true))) {
          details.addSubjectRefNum = true;
        } else if (0 == string.Compare (addRef, "false", true)) {
          details.addSubjectRefNum = false;
        } else {
          error = string.Format ("{0}'addref' column value must be 'true', 'false', or empty.", source.Label);
          return false;
        }
      }

      // Only success is tested, so errors returned alongside a successful result are ignored.
      BoolWithErrorsResult result = proxy.AgentEmailCreate (details);
      if ((!result.success)) {
        error = String.Format ("{0}Error sending agent email to contact ID {1}: {2}", source.Label, source.ContactID, Program.Errors (result.errors));
        return false;
      }
      return true;
    }

    /// <summary>
    /// Same as SendAgentEmail but with the ticket action and no mailbox ID.
    /// </summary>
    public bool CreateTicket (iService proxy, ref string error)
    {
      // The mailbox column is not read, so a line without it can still create a ticket while
      // SendAgentEmail would reject it.
      string msg = this.source.AgentEmailBody;
      string segID = this.source.AgentEmailSegmentID;
      string subject = this.source.AgentEmailSubject;
      string email = this.source.AgentEmailToAddress;
      string tID = this.source.AgentEmailTopicID;

      if (msg == null) {
        error = string.Format ("{0}Missing required field: emailbody", source.Label);
        return false;
      }

      if (segID == null) {
        error = string.Format ("{0}Missing required field: emailsegmentID", source.Label);
        return false;
      }

      if (subject == null) {
        error = string.Format ("{0}Missing required field: emailsubject", source.Label);
        return false;
      }

      if (email == null) {
        error = string.Format ("{0}Missing required field: emailaddress", source.Label);
        return false;
      }

      if (tID == null) {
        error = string.Format ("{0}Missing required field: emailtopicID", source.Label);
        return false;
      }

      // mailboxID and addSubjectRefNum are never set on this path, so they keep their defaults and
      // any addref column is ignored.
      AgentEmailCreateDetails details = new AgentEmailCreateDetails ();
      details.action = AgentEmailAction.TICKET;
      details.body = msg;
      details.contactID = this.source.ContactID;
      details.destEmail = email;
      details.magic = Guid.NewGuid ().GetHashCode ();
      details.note = source.AgentEmailNote;
      details.property = this.source.GetInteractionProperties ();
      details.segmentID = segID;
      details.subject = subject;
      details.topicID = tID;

      BoolWithErrorsResult result = proxy.AgentEmailCreate (details);
      if ((!result.success)) {
        error = String.Format ("{0}Error creating ticket for contact ID {1}: {2}", source.Label, source.ContactID, Program.Errors (result.errors));
        return false;
      }
      return true;
    }

    /// <summary>
    /// Unlike emails and tickets, no destination address is needed or sent.
    /// </summary>
    public bool CreateNote (iService proxy, bool isPublic, ref string error)
    {
      // Only body, segment, subject and topic are required, so a line with no address or mailbox
      // column can still produce a note.
      string msg = this.source.AgentEmailBody;
      string segID = this.source.AgentEmailSegmentID;
      string subject = this.source.AgentEmailSubject;
      string tID = this.source.AgentEmailTopicID;

      if (msg == null) {
        error = string.Format ("{0}Missing required field: emailbody", source.Label);
        return false;
      }

      if (segID == null) {
        error = string.Format ("{0}Missing required field: emailsegmentID", source.Label);
        return false;
      }

      if (subject == null) {
        error = string.Format ("{0}Missing required field: emailsubject", source.Label);
        return false;
      }

      if (tID == null) {
        error = string.Format ("{0}Missing required field: emailtopicID", source.Label);
        return false;
      }

      AgentEmailCreateDetails details = new AgentEmailCreateDetails ();
      // isPublic alone chooses the action: true sends NOTE_PUBLIC and false sends NOTE_PRIVATE. No
      // source column affects this choice.
      details.action = isPublic ? AgentEmailAction.NOTE_PUBLIC : AgentEmailAction.NOTE_PRIVATE;
      details.body = msg;
      details.contactID = this.source.ContactID;
      details.magic = Guid.NewGuid ().GetHashCode ();
      details.note = source.AgentEmailNote;
      details.property = this.source.GetInteractionProperties ();
      details.segmentID = segID;
      details.subject = subject;
      details.topicID = tID;

      // A failed call leaves the error text carrying the contact ID as it was passed, which may be
      // empty when ContactID was null.
      BoolWithErrorsResult result = proxy.AgentEmailCreate (details);
      if ((!result.success)) {
        error = String.Format ("{0}Error creating note for contact ID {1}: {2}", source.Label, source.ContactID, Program.Errors (result.errors));
        return false;
      }
      return true;
    }
  }
}
