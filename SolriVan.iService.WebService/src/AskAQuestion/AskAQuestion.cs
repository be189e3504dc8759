/*
 * Handles a web-service request that turns a customer's submitted question into a new Question
 * interaction. AskAQuestionSubmit builds a helper that verifies the session and then runs
 * AskAQuestionSubmitWork on the nested result object. That method cleans up the details, rejects
 * fields this entry point does not accept, and refuses a repeated magic value. It then resolves
 * the topic and its segment, finds or creates the contact by email, and makes sure the contact
 * belongs to that segment. Finally it checks properties against the website's segments and creates
 * the ticket, storing the new interaction ID in the result.
 */
using System;

using Sample;

using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;

using AgentEmailCreateDetails = SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailCreateDetails;
using AgentEmailAction = SolriVan.Shared.iService.Objects.AgentEmail.AgentEmailAction;
using EmailAddresses = SolriVan.Shared.iService.MessageParse.EmailAddresses;
using ActionSteps = SolriVan.Shared.iService.Objects.ActionSteps;
using Contact = SolriVan.Shared.iService.Objects.Contact;
using Interaction = SolriVan.Shared.iService.Objects.Interaction;

namespace SolriVan.iService.WebService.Services.AskAQuestion {
  using Topics = SolriVan.Shared.iService.Objects.Topics;
  /// <summary>
  /// Holds the per-request connection data that the helper needs to verify the session and write
  /// the log.
  /// </summary>
  public class AskAQuestion : IAskAQuestion {
    string domainURL;
    ISessionOwner sessionID;
    string ipAddress;
    string logFileName;

    public AskAQuestion(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName) {
      this.domainURL = domainURL;
      this.sessionID = sessionID;
      this.ipAddress = ipAddress;
      this.logFileName = logFileName;
    }

    /// <summary>
    /// Receives the tenant, agent, website and result state set up by the helper, and does the
    /// submit work against it.
    /// </summary>
    public class AskAQuestionSubmitResult : ServiceResultImpl<BoolWithErrorsResult> {
      static string nameAskAQuestionSubmitWork = "SolriVan.iService.WebService.Services.AskAQuestion.AskAQuestion.AskAQuestionSubmitResult.AskAQuestionSubmitWork";
      public bool AskAQuestionSubmitWork(AgentEmailCreateDetails details, Helper<AskAQuestionSubmitResult,AskAQuestion> webService, IError ierror, Context caller) {
        // Names this call in the context chain; the database connection and tenant used below come
        // from gContext.
        var gContext = new Context(caller, ref nameAskAQuestionSubmitWork);
        try {
          // Optional IDs become null when blank, so the "not allowed" checks below treat
          // whitespace-only values as absent.
          details = details.KeepNotNull();
          details.notificationID = details.notificationID.TrimOrNull();
          details.mailboxID = details.mailboxID.TrimOrNull();
          details.segmentID = details.segmentID.TrimOrNull();
          details.topicID = details.topicID.TrimOrNull();
          details.subject = details.subject.KeepNotNull().Trim();
          details.destEmail = details.destEmail.KeepNotNull().Trim();
          details.contactID = details.contactID.TrimOrNull();
          details.attachments = details.attachments.KeepNotNull();
          details.inResponseToID = details.inResponseToID.TrimOrNull();
          details.properties = details.properties.KeepNotNull();
          // Normalizes line endings to CRLF without doubling them: "a\r\nb\nc" first becomes
          // "a\nb\nc" and then "a\r\nb\r\nc".
          details.bodyHtml = details.bodyHtml.KeepNotNull().Replace("\r\n", "\n").Replace("\n", "\r\n");
          details.note = details.note.KeepNotNull().Replace("\r\n", "\n").Replace("\n", "\r\n");

          // A false return means an internal failure and ends the call with false. A user error is
          // reported by returning true with the error recorded in ierror.
          if (!Interaction.ValidateCCBCC(accessRights, false, ref details.cc, ref details.bcc, ierror, gContext))
            return false;
          if (ierror.HaveUserError())
            return true;
          if (details.subject.Trim().Length < 1)
            return ierror.UserError(gContext, "Blank subject not allowed.");
          if (details.bodyHtml.Trim().Length < 1)
            return ierror.UserError(gContext, "Blank question body not allowed.");
          // Reply, segment, mailbox and notification fields are rejected here, because the segment
          // comes only from the topic and replies are not accepted.
          if (details.inResponseToID != null)
            return ierror.UserError(gContext, "Use of inResponseTo not allowed.");
          if (details.segmentID != null)
            return ierror.UserError(gContext, "Use of segment ID not allowed.");
          if (details.mailboxID != null)
            return ierror.UserError(gContext, "Use of mailbox ID not allowed.");
          if (details.notificationID != null)
            return ierror.UserError(gContext, "Use of notification not allowed.");
          if (details.action != AgentEmailAction.ASK_A_QUESTION)
            return ierror.UserError(gContext, "Invalid action specified.");

          // have we done this before
          string magicDoublePost = null;
          // Looks up an existing interaction carrying the same client-supplied magic value, so a
          // resubmitted form is refused instead of creating a second ticket.
          if (!iServiceInteractionsFindMagic.SingleOrNoResultString(gContext.connection, CompareID.StringID(details.magic), ref magicDoublePost, ierror, gContext))
            return false;
          if (magicDoublePost != null)
            return ierror.UserError(gContext, "Double post detected.");

          // validate segment and topic
          Topic topic = null;
          // The topic decides the segment; the segment is loaded from topic.segmentID, not from
          // anything the caller sent.
          if (!Topics.ValidateTopicID(details.topicID, false, ref topic, ierror, gContext))
            return false;
          if (ierror.HaveUserError())
            return true;
          Segment segment = null;
          if (!gContext.tenant.segments.LoadSegment(topic.segmentID, ref segment, ierror, gContext))
            return false;

          // validate contact
          Contact contact = null;
          bool needToSendMessage = false;
          // An explicit contact ID must exist, and destEmail must be one of its login names.
          // Otherwise the question could be filed under another person's address.
          if (details.contactID != null) {
            if (!tenant.contacts.LookForContact(details.contactID, ref contact, ierror, gContext))
              return false;
            if (contact == null)
              return ierror.UserError(gContext, "Invalid contact ID specified: {0}", details.contactID);
            if (!gContext.connection.CheckRefresh(ierror, gContext, contact))
              return false;
            if (!contact.logins.ContainsKey(details.destEmail))
              return ierror.UserError(gContext, "Specified email address does not belong to contact.");
          }
          // With no contact ID given, the contact is looked up by login email; this may still
          // leave contact null.
          if (contact == null) {
            if (!tenant.contacts.GetFromLoginEmail(details.destEmail, ref contact, ierror, gContext))
              return false;
          }
          ActionSteps.ContactFindCreate.CreatedContact createdContact = null;
          // Only when no contact matched is the address validated and a customer created in the
          // segment, and the creation is recorded in createdContact for the ticket step.
          if (contact == null) {
            if (details.destEmail.Length < 1)
              return ierror.UserError(gContext, "Dest email can not be blank.");
            if (!EmailAddresses.ValidateAddresses(ref details.destEmail, "Dest Email", false, ierror, gContext))
              return false;
            if (ierror.HaveUserError())
              return true;
            if (!segment.GetOrCreateCustomer(callingAgent, null, details.destEmail, ref contact, ref needToSendMessage, ierror, gContext))
              return false;
            createdContact = new ActionSteps.ContactFindCreate.CreatedContact();
            createdContact.contactID = contact.contactID;
            createdContact.haveSentMessage = false;
          }
          // Refreshed again because the contact may have come from any of the three paths above.
          if (!gContext.connection.CheckRefresh(ierror, gContext, contact))
            return false;
          if (!contact.LoadMembership(ierror, gContext))
            return false;
          // Adds segment membership only when it is missing, so a repeat submitter is not added
          // twice.
          if (!contact.segmentIDs.Has(segment.segmentID)) {
            if (!contact.AddSegmentMembership(segment.segmentID, ierror, gContext))
              return false;
          }

          // load and validate details
          Website website = null;
          if (!tenant.websites.LoadWebsite(websiteID, ref website, ierror, gContext))
            return false;
          // Properties are checked against the website's segments, not the agent's, and the same
          // set is passed on to ticket creation.
          Sample.StringSet accessibleSegmentIDs = new Sample.StringSet();
          accessibleSegmentIDs.Add(website.segmentIDs);
          if (!InteractionProperties.CheckMessageProperties(null, topic.topicID, contact.contactID, callingAgent, Interaction.Kind.Question, true, details.properties, accessibleSegmentIDs, ierror, gContext))
            return false;
          // Pulls inline images out of the HTML body into details.uploads, which is why the body
          // is passed by ref.
          if (!AgentEmailCreateDetails.ExtractInlineImages(ref details.bodyHtml, details.uploads, ierror, gContext))
            return false;
          if (ierror.HaveUserError())
            return true;
          // Refreshes the description codes so that codeAskAQuestion is current when the ticket is
          // created.
          if (!gContext.connection.CheckRefresh(ierror, gContext, tenant.descriptionCodes))
            return false;

          // do it
          if (details.action == AgentEmailAction.ASK_A_QUESTION) {
            Interaction interaction = null;
            if (!ActionSteps.Ticket.CreateAskAQuestion(scope, websiteID, topic.segmentID, topic.topicID, details.destEmail, null, null,
                               details.subject, details.bodyHtml, null, details.properties, details.caseProperties, details.uploads,
                               tenant.descriptionCodes.codeAskAQuestion.codeID, details.magic, contact, accessibleSegmentIDs, accessRights,
                               createdContact, ref interaction, ierror, gContext))
              return false;
            result.result = interaction.interactionID;
            // The interaction ID is stored even if a user error was recorded during creation;
            // success then reports false.
            result.success = !ierror.HaveUserError();
            return true;
          }
          // Any action other than ASK_A_QUESTION ends as an internal error here rather than as a
          // user error.
          return ierror.InternalError(gContext, "Invalid action specified.");
        }
        catch (Exception e) {
          // Exceptions are turned into an error on ierror, so callers receive a bool instead of a
          // throw.
          return ierror.ExceptionError(gContext, e);
        }
      }
    }

    static string nameAskAQuestionSubmit = "SolriVan.iService.WebService.Services.AskAQuestion.AskAQuestion.AskAQuestionSubmit";
    public BoolWithErrorsResult AskAQuestionSubmit(AgentEmailCreateDetails details) {
      var gContext = new Context(null, ref nameAskAQuestionSubmit);
      // The helper owns the result object whose AskAQuestionSubmitWork runs, and it returns that
      // object's BoolWithErrorsResult.
      var helper = new WebServiceHelper<AskAQuestionSubmitResult,AskAQuestion,AgentEmailCreateDetails>(this, sessionID, domainURL, ipAddress);
      // SessionManager.VerifySession checks the session before the work method runs, and logging
      // goes to logFileName.
      helper.WebServiceFunction(helper.result.AskAQuestionSubmitWork, helper.result.AskAQuestionSubmitWork,
                                SessionManager.VerifySession, logFileName, gContext, details);
      return helper.result.result;
    }
  }
}
