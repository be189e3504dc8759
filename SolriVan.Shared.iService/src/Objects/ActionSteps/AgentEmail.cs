/*
 * Defines a workflow action step that creates an email from an agent to a contact, sent either as
 * a regular email or as a secure message with an optional notification. Encode and Decode turn the
 * step's parameters into and out of name:value lines between the $step(agentemail)$ and $endstep$
 * markers. Execute resolves those parameters against the run's inputs and results, checks them,
 * and hands off to SendAgentEmail or SendAgentEmailSecure. Both send paths check access, create an
 * unsent composition, copy forwarded attachments, set message and case properties, finalize,
 * deliver, and set the final status. ActionsActionAgentEmail maps the step to and from the visual
 * builder's editable form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  /// <summary>
  /// Holds one configured agent-email step; the underscore fields are raw parameter text that
  /// Execute resolves at run time, and Decode and Validate are the two ways they get filled.
  /// </summary>
  public class AgentEmail : Base, Action.IActionStep
  {
    // Class info

    public static AgentEmail.ActionsActionAgentEmail wrapperType;

    /// <summary>
    /// Matches the id of the client template in ngActionStepPartial, agentEmail.html, apart from
    /// the suffix.
    /// </summary>
    public static string memberName = "agentEmail";
    /// <summary>
    /// Matches the step name written in the marker that Encode emits.
    /// </summary>
    public static string stepParam = "agentemail";

    // Parameters

    public string fullDetails;
    /// <summary>
    /// Property group name; Execute and Validate both trim and lowercase it before looking up the
    /// group.
    /// </summary>
    public string groupName;

    /// <summary>
    /// Parent interaction ID; Execute copies it unresolved into details.inResponseToID, which then
    /// selects the interaction being replied to.
    /// </summary>
    public string _parentID;
    /// <summary>
    /// Chooses the secure path in Execute unless details.action names a send kind, which overrides
    /// it.
    /// </summary>
    public bool isSecure;

    /// <summary>
    /// When true, Execute forces the details flag to true; a value supplied in fullDetails takes
    /// precedence and is written back here.
    /// </summary>
    public bool _addSubjectRefNum;
    /// <summary>
    /// Can only turn expectation on: Execute sets details.expectingResponse true when this is set
    /// but never clears it.
    /// </summary>
    public bool _expectingResponse;

    /// <summary>
    /// Only used by the secure path, where a non-blank value triggers a notification to the
    /// customer.
    /// </summary>
    public string _notificationID;
    /// <summary>
    /// When it resolves to a blank value, the send methods find a mailbox from the parent
    /// interaction or the segment instead.
    /// </summary>
    public string _mailboxID;
    public string _contactID;
    public string _emailAddress;
    public string _cc;
    public string _bcc;

    public string _topicID;
    public string _subject;
    public string _bodyHtml;
    /// <summary>
    /// Inverse of details.autoGenerateHtmlIfMising in Execute; also passed to MakeBodyFromAction
    /// and FinalizeComposition.
    /// </summary>
    public bool _onlyPlain;
    public string _note;

    /// <summary>
    /// Name under which Execute saves the new interaction's ID in results, if a composition was
    /// created.
    /// </summary>
    public string resultName;

    // Encode string

    public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
    {
      // Each method builds its own Context from the caller, named through a static field passed by
      // reference, so errors are reported against that method.
      Context context = new Context(caller, ref AgentEmail.nameEncode);

      try
      {
        // The block starts with the step marker and ends with $endstep$ at the end; each parameter
        // is written on its own line in between.
        encoded.AppendLine("$step(agentemail)$");

        // Every field Decode recognizes is written here, so an encode and decode round trip
        // restores the whole step.
        EncodeParameter(encoded, "fullDetails", fullDetails);

        EncodeParameter(encoded, "contactID", _contactID);
        EncodeParameter(encoded, "emailAddress", _emailAddress);
        EncodeParameter(encoded, "topicID", _topicID);

        EncodeParameter(encoded, "subject", _subject);
        EncodeParameter(encoded, "bodyHtml", _bodyHtml);
        EncodeParameter(encoded, "note", _note);

        EncodeParameter(encoded, "resultName", resultName);

        EncodeParameter(encoded, "groupName", groupName);
        EncodeParameter(encoded, "parentID", _parentID);

        EncodeParameter(encoded, "notificationID", _notificationID);
        EncodeParameter(encoded, "mailboxID", _mailboxID);
        EncodeParameter(encoded, "cc", _cc);
        EncodeParameter(encoded, "bcc", _bcc);
        // Boolean flags are written with AppendFormat, so each value appears in the bool's text
        // form; Decode reads these four names back through IsChecked.
        encoded.AppendFormat("isSecure:{0}\r\n", isSecure);

        encoded.AppendFormat("addSubjectRefNum:{0}\r\n", _addSubjectRefNum);
        encoded.AppendFormat("expectingResponse:{0}\r\n", _expectingResponse);
        encoded.AppendFormat("onlyPlain:{0}\r\n", _onlyPlain);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (System.Exception ex)
      {
        // Any exception is handed to the error sink, whose return value becomes this method's
        // result.
        return ierror.ExceptionError(context, ex);
      }
    }

    // Decode string

    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref AgentEmail.nameDecode);

      try
      {
        List<string> names = new List<string>();
        List<string> values = new List<string>();

        // The inherited overload splits the text into two parallel lists, so names[n] pairs with
        // values[n].
        Decode(encoded, names, values);

        // Values are applied in order, so a name that appears twice keeps its last value; names
        // that match nothing are ignored.
        for (int n = 0; (n < names.Count); n++)
        {
          string name = names[n];
          string value = values[n];

          // Besides the names Encode writes, two more are accepted: makePlainBody sets the same
          // flag as onlyPlain, and body is converted by Message.CreateHtmlBody into bodyHtml.
          if (Compare.Comp(name, "fullDetails")) fullDetails = value;
          else if (Compare.Comp(name, "contactID")) _contactID = value;
          else if (Compare.Comp(name, "emailAddress")) _emailAddress = value;
          else if (Compare.Comp(name, "topicID")) _topicID = value;
          else if (Compare.Comp(name, "subject")) _subject = value;
          else if (Compare.Comp(name, "bodyHtml")) _bodyHtml = value;
          else if (Compare.Comp(name, "note")) _note = value;
          else if (Compare.Comp(name, "resultName")) resultName = value;
          else if (Compare.Comp(name, "groupName")) groupName = value;
          else if (Compare.Comp(name, "parentID")) _parentID = value;
          else if (Compare.Comp(name, "notificationID")) _notificationID = value;
          else if (Compare.Comp(name, "mailboxID")) _mailboxID = value;
          else if (Compare.Comp(name, "cc")) _cc = value;
          else if (Compare.Comp(name, "bcc")) _bcc = value;
          else if (Compare.Comp(name, "isSecure")) isSecure = Sample.FormSubmitter.IsChecked(value);
          else if (Compare.Comp(name, "addSubjectRefNum")) _addSubjectRefNum = Sample.FormSubmitter.IsChecked(value);
          else if (Compare.Comp(name, "expectingResponse")) _expectingResponse = Sample.FormSubmitter.IsChecked(value);
          else if (Compare.Comp(name, "onlyPlain")) _onlyPlain = Sample.FormSubmitter.IsChecked(value);
          else if (Compare.Comp(name, "makePlainBody")) _onlyPlain = Sample.FormSubmitter.IsChecked(value);
          else if (Compare.Comp(name, "body")) _bodyHtml = Message.CreateHtmlBody(value);
        }

        // Returning true only means the text was read; no field is checked here, that is left to
        // Validate and Execute.
        return true;
      }
      catch (System.Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    // Run action step

    public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      // Execute reports failure as false, while a user error is recorded in ierror and usually
      // ends the method with true, so callers must check HaveUserError after a true result.
      Context context = new Context(caller, ref AgentEmail.nameExecute, "Create Agent Email");

      try
      {
        // The calling agent and website ID come from locals of the arguments block; inputs and
        // results are used below to resolve parameter text and to store the result.
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");
        string websiteID = arguments.GetLocal<string>("websiteID");
        Sample.StringTable<string> inputs = arguments.MakeValue<Sample.StringTable<string>>("inputs");
        List<AttachmentUpload> uploads = arguments.MakeValue<List<AttachmentUpload>>("uploads");
        Sample.StringTable<string> results = arguments.MakeValue<Sample.StringTable<string>>("results");

        // Stops early if an earlier step already recorded a user error, before anything is
        // resolved.
        if (ierror.HaveUserError()) return true;

        // Needs both a calling agent and the customer-info tab right; either one missing is a user
        // error.
        if ((callingAgent == null) || (!accessRights.Has(context.tenant.accessRights.rightTabTopCustomerInfo.right)))
        {
          return ierror.UserError(context, "Access denied.");
        }

        Objects.AgentEmail.AgentEmailCreateDetails details = new Objects.AgentEmail.AgentEmailCreateDetails();

        // fullDetails fills the details object first; each step field below is applied only when
        // it is non-empty, so fullDetails supplies the defaults and the fields override them.
        if ((CompareID.NotEmpty(fullDetails)) && (!Forms.FormInputFinalizeObj<Objects.AgentEmail.AgentEmailCreateDetails>(fullDetails, inputs, results, ref details, ierror, context))) return false;

        // Uploads from the arguments replace any uploads list that fullDetails produced.
        details.uploads = uploads;

        // Precedence for the subject reference number: a value from fullDetails wins, otherwise
        // the step flag is used. Example: details null and flag true gives true; details false and
        // flag true sets the flag to false and keeps false.
        if (details.addSubjectRefNum.HasValue) _addSubjectRefNum = details.addSubjectRefNum.Value;
        if (_addSubjectRefNum) details.addSubjectRefNum = true;
        if (!details.addSubjectRefNum.HasValue) details.addSubjectRefNum = _addSubjectRefNum;

        // Same precedence for plain text, with the meaning inverted: autoGenerateHtmlIfMising
        // false means plain only. Example: details null and _onlyPlain false gives
        // autoGenerateHtmlIfMising true.
        if (details.autoGenerateHtmlIfMising.HasValue) _onlyPlain = !details.autoGenerateHtmlIfMising.Value;
        if (_onlyPlain) details.autoGenerateHtmlIfMising = false;
        if (!details.autoGenerateHtmlIfMising.HasValue) details.autoGenerateHtmlIfMising = !_onlyPlain;

        if ((_expectingResponse)) details.expectingResponse = true;

        // Each of these runs the step's text, with inputs and results, through FormInputFinalize
        // into the matching details field; when the step text is empty, the value from fullDetails
        // is left in place.
        if ((CompareID.NotEmpty(_notificationID)) && (!Forms.FormInputFinalize(_notificationID, inputs, results, ref details.notificationID, ierror, context))) return false;
        if ((CompareID.NotEmpty(_emailAddress)) && (!Forms.FormInputFinalize(_emailAddress, inputs, results, ref details.destEmail, ierror, context))) return false;
        if ((CompareID.NotEmpty(_contactID)) && (!Forms.FormInputFinalize(_contactID, inputs, results, ref details.contactID, ierror, context))) return false;
        if ((CompareID.NotEmpty(_mailboxID)) && (!Forms.FormInputFinalize(_mailboxID, inputs, results, ref details.mailboxID, ierror, context))) return false;

        // Parent and topic IDs are copied as written, without being resolved through inputs.
        if ((CompareID.NotEmpty(_parentID))) details.inResponseToID = _parentID;
        if ((CompareID.NotEmpty(_topicID))) details.topicID = _topicID;

        if ((CompareID.NotEmpty(_subject)) && (!Forms.FormInputFinalize(_subject, inputs, results, ref details.subject, ierror, context))) return false;
        if ((CompareID.NotEmpty(_note)) && (!Forms.FormInputFinalize(_note, inputs, results, ref details.note, ierror, context))) return false;
        if ((CompareID.NotEmpty(_bcc)) && (!Forms.FormInputFinalize(_bcc, inputs, results, ref details.bcc, ierror, context))) return false;
        if ((CompareID.NotEmpty(_cc)) && (!Forms.FormInputFinalize(_cc, inputs, results, ref details.cc, ierror, context))) return false;

        // ID, address and subject fields are also trimmed so the blank checks below catch values
        // made only of spaces; note, cc and bcc are not trimmed.
        details.notificationID = String.NotNull(details.notificationID).Trim();
        details.attachments = String.NotNull(details.attachments);
        details.destEmail = String.NotNull(details.destEmail).Trim();
        details.contactID = String.NotNull(details.contactID).Trim();
        details.mailboxID = String.NotNull(details.mailboxID).Trim();
        details.subject = String.NotNull(details.subject).Trim();
        details.note = String.NotNull(details.note);
        details.bcc = String.NotNull(details.bcc);
        details.cc = String.NotNull(details.cc);

        // This local hides the groupName field; trimmed and lowercased the same way Validate
        // stores it, before the group lookup.
        string groupName = String.NotNull(this.groupName).Trim().ToLower();

        // The body is built only after all the other fields have been resolved; a user error
        // raised while building it stops the step.
        if (!details.MakeBodyFromAction(arguments, _bodyHtml, _onlyPlain, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        // Both checks run on the trimmed values, so a subject or address made only of spaces is
        // refused.
        if (details.subject.Length < 1) return ierror.UserError(context, "Subject can not be blank.");
        if (details.destEmail.Length < 1) return ierror.UserError(context, "Email address can not be blank.");
        // cc and bcc are passed by reference, so the validated lists may replace the values
        // resolved above.
        if (!Interaction.ValidateCCBCC(accessRights, false, ref details.cc, ref details.bcc, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        Sample.StringSet accessibleSegmentIDs = new Sample.StringSet();
        // Collects the segments the agent can reach; the send methods check access and properties
        // against this set.
        if (!callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context)) return false;

        Contact theCustomer = null;
        // Resolves the customer record; it is needed after sending to add segment membership.
        if (!EvaluateContact(details.contactID, details.contactID, "Contact", ref theCustomer, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        if (!Contacts.ValidateLogin(details.destEmail, details.contactID, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        Topic topic = null;
        // The topic is always resolved and later dereferenced for its segment and ID, so a blank
        // topic must end in a user error or failure here.
        if (!Forms.FormInputTopic(details.topicID, inputs, results, ref topic, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        Mailbox mailbox = null;
        // A mailbox is looked up only when an ID was given; otherwise it stays null and the send
        // methods choose one.
        if (CompareID.NotEmpty(details.mailboxID) && (!EvaluateMailbox(details.mailboxID, details.mailboxID, ref mailbox, ierror, context))) return false;
        if (ierror.HaveUserError()) return true;

        Interaction inResponseTo = null;
        // Resolves the interaction being replied to from details.inResponseToID; the result may be
        // null when there is no parent.
        if (!Forms.FormInputInteraction(details.inResponseToID, true, inputs, results, ref inResponseTo, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        Interaction composition = null;

        // Make properties specified by arg steps

        FormMaker.FormMaker.PropertyGroup group = FormMaker.FormMaker.GetPropertyGroup(groupName, arguments);

        List<Properties.SetProperty> properties = new List<Properties.SetProperty>();
        // The same group is read twice: with false for message properties and with true for case
        // properties.
        if ((group != null) && (!group.InteractionProperties(properties, false, ierror, context))) return false;

        details.properties.AddRange(properties);

        List<Properties.SetProperty> caseProperties = new List<Properties.SetProperty>();
        if ((group != null) && (!group.InteractionProperties(caseProperties, true, ierror, context))) return false;

        details.caseProperties.AddRange(caseProperties);

        // An explicit action in fullDetails overrides the step's secure flag; any other action
        // value leaves the flag as configured.
        if (details.action == Objects.AgentEmail.AgentEmailAction.SEND_EMAIL)
        {
          isSecure = false;
        }
        else if (details.action == Objects.AgentEmail.AgentEmailAction.SEND_SECURE)
        {
          isSecure = true;
        }

        // The secure path takes the notification ID but no cc or bcc; the regular path takes cc
        // and bcc but no notification ID.
        if (isSecure)
        {
          // Send the Email

          if (!SendAgentEmailSecure(arguments, websiteID, details.contactID, details.destEmail, inResponseTo, topic.segmentID, topic.topicID, details.notificationID, details.tags, details.subject, BoolQ.TrueOrNone(details.addSubjectRefNum), details.body, details.bodyHtml, BoolQ.IsFalse(details.autoGenerateHtmlIfMising), details.note, details.properties, details.caseProperties, details.uploads, details.attachments, details.expectingResponse, descriptionCode, details.magic, mailbox, callingAgent, accessibleSegmentIDs, accessRights, ref composition, ierror, context)) return false;
        }
        else
        {
          // Send the Email

          if (!SendAgentEmail(arguments, websiteID, details.contactID, details.destEmail, details.cc, details.bcc, inResponseTo, topic.segmentID, topic.topicID, details.tags, details.subject, BoolQ.TrueOrNone(details.addSubjectRefNum), details.body, details.bodyHtml, BoolQ.IsFalse(details.autoGenerateHtmlIfMising), details.note, details.properties, details.caseProperties, details.uploads, details.attachments, details.expectingResponse, descriptionCode, details.magic, mailbox, callingAgent, accessibleSegmentIDs, accessRights, ref composition, ierror, context)) return false;
        }

        // composition stays null if the agent was not permitted, because the send methods then
        // return true without creating one.
        if (ierror.HaveUserError()) return true;

        // Add contact ID to segment

        if (!theCustomer.LoadMembership(ierror, context)) return false;
        // Membership is loaded first so the customer is added to the topic's segment only when not
        // already a member.
        if ((!theCustomer.segmentIDs.Has(topic.segmentID)) && (!theCustomer.AddSegmentMembership(topic.segmentID, ierror, context))) return false;

        // Store result

        if ((composition != null) && (!SaveResult(resultName, composition.interactionID, results, ierror, context))) return false;

        return true;
      }
      catch (System.Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Sends a regular agent email. It checks permission and recipient, creates an unsent
    /// composition, copies forwarded attachments, sets message and case properties, finalizes,
    /// emails the customer, then sets the final status; a step that fails returns false, and a user
    /// error returns true.
    /// </summary>
    public static bool SendAgentEmail(FormMaker.Block arguments, string websiteID, string customerID, string destEmail, string cc, string bcc, Interaction inResponseTo, string segmentID, string topicID, string[] tags, string subject, bool addSubjectRefNum, string body, string bodyHtml, bool onlyPlain, string note, List<Properties.SetProperty> properties, List<Properties.SetProperty> caseProperties, List<AttachmentUpload> uploads, List<string> parentAttachments, bool expectingResponse, string descriptionCode, int magic, Mailbox mailbox, Contact callingAgent, Sample.StringSet accessibleSegmentIDs, AccessRights.Right.List accessRights, ref Interaction composition, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref AgentEmail.nameSendEmail, "Send Email");

      try
      {
        bool permitted = false;

        if (!CheckAccess.ToAgentEmail(callingAgent, accessRights, accessibleSegmentIDs, ref permitted, ierror, context)) return false;
        // When permission is refused, the method returns true with no composition and no user
        // error, so the caller simply creates nothing.
        if (!permitted) return true;

        if (!Contacts.ValidateEmailAddress(destEmail, customerID, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        if (mailbox == null)
        {
          // Falls back to a mailbox chosen from the parent interaction or the segment when none
          // was supplied.
          if (!Interaction._GetInteractionMailbox(inResponseTo, segmentID, ref mailbox, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;
        }

        // Properties are checked before anything is created, so a bad property stops the send with
        // no composition left behind.
        if (!InteractionProperties.CheckMessageProperties(null, topicID, customerID, callingAgent, Interaction.Kind.Answer, true, properties, accessibleSegmentIDs, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        // Check properties that will be set

        string threadID = inResponseTo == null ? null : inResponseTo.threadID;
        // Assumes the case is new unless the parent thread already has an open case; that choice
        // changes how CheckThreadProperties checks the case properties.
        bool inResponseToCreatedCase = true;

        // Is there an open case?

        if (CompareID.NotEmpty(threadID))
        {
          int openCaseCount = 0;
          // Statuses and description codes are refreshed before their IDs are passed to the
          // open-case query.
          if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.descriptionCodes)) return false;
          if (!iServiceInteractionsCasesIsOpen.SingleResult(context.connection, threadID.StringID(), context.tenant.statuses.statusUnassigned.StringID(), context.tenant.statuses.statusQueued.StringID(), null, ref openCaseCount, ierror, context)) return false;

          // If thread has an open thread, note, that one is not being created

          if (openCaseCount > 0) inResponseToCreatedCase = false;
        }

        // Check the thread properties if the thread has already ben created

        if (!InteractionCase.CheckThreadProperties(threadID, topicID, customerID, callingAgent, inResponseToCreatedCase, caseProperties, accessibleSegmentIDs, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        // Get interaction type

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes)) return false;
        // The interaction type is read only after a refresh; the secure path uses typeSecureEmail
        // instead.
        InteractionTypes.Type type = context.tenant.interactionTypes.typeAgentEmail;

        // Create the composition

        using (SubContext c = new SubContext(context, "Create"))
        {
          if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses)) return false;
          // The composition starts in the unsent status; the negated flag is passed because the
          // parameter here means the reverse of addSubjectRefNum.
          if (!InteractionComposition.CreateComposition(subject, body, bodyHtml, note, uploads, !addSubjectRefNum, customerID, inResponseTo, topicID, context.tenant.statuses.statusUnsent, type, tags, null, descriptionCode, magic, callingAgent, accessRights, ref composition, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;

          // Each forwarded attachment ID must belong to the parent interaction; with no parent,
          // any ID is a user error.
          foreach (string parentAttachmentID in parentAttachments)
          {
            // Link the parent attachment

            InteractionAttachment parentAttachment = inResponseTo == null ? null : inResponseTo.attachmentsByID.Get(parentAttachmentID);

            if (parentAttachment == null)
            {
              return ierror.UserError(context, "Invalid forwarded attachment ID specified.");
            }

            if (!context.connection.CheckRefresh(ierror, context, parentAttachment)) return false;

            byte[] attachmentData = null;
            // Attachments whose data comes back null are skipped without error.
            if (!parentAttachment.TryGetData(ref attachmentData, ierror, context)) return false;

            if (attachmentData != null)
            {
              string filename = null;

              // The data is copied into a new stored file, so the composition gets its own copy
              // rather than the parent's file.
              if (!context.tenant.files.CreateFileBinary(attachmentData, ref filename, ierror, context)) return false;
              // The attachment name falls back from fileName to name to "attachment".
              if (!composition.AddAttachment(String.NotNull(parentAttachment.fileName, String.NotNull(parentAttachment.name, "attachment")), parentAttachment.contentID, parentAttachment.mimeType, filename, ierror, context)) return false;
            }
          }
        }

        using (new SubContext(context, string.Format("Email {0}", composition.interactionID)))
        {
          // Set properties for the message

          if (!InteractionProperties.SetMessageProperties(composition, properties, true, callingAgent, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;

          // Set properties for the case thread

          using (new SubContext(context, "Update Case " + composition.threadID))
          {
            InteractionCase theCase = null;
            // Loads the case that the composition belongs to through its thread ID, so the case
            // properties land on the thread just created or joined.
            if (!context.tenant.cases.LoadCase(composition.threadID, ref theCase, ierror, context)) return false;
            if (!theCase.SetThreadProperties(caseProperties, callingAgent, ierror, context)) return false;
            if (ierror.HaveUserError()) return true;
          }

          // Finish finalizing composition

          if (!composition.FinalizeComposition(arguments, callingAgent, websiteID, customerID, destEmail, accessibleSegmentIDs, onlyPlain, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;

          // Send the mail

          if (!composition.EmailResponseToCustomer(false, customerID, mailbox, destEmail, cc, bcc, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;

          // Finish and store it

          Statuses.Status status = expectingResponse ? context.tenant.statuses.statusSentWaitingReply : context.tenant.statuses.statusSent;

          if (!composition.SetStatusResolved(topicID, expectingResponse ? callingAgent.GetID() : null, status, type, callingAgent.GetID(), descriptionCode, composition, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;
        }

        return true;
      }
      catch (System.Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Secure twin of SendAgentEmail: the message is stored as a secure-email interaction, and the
    /// customer is only sent a notification when a notification ID is given; cc and bcc are not
    /// used.
    /// </summary>
    public static bool SendAgentEmailSecure(FormMaker.Block arguments, string websiteID, string customerID, string destEmail, Interaction inResponseTo, string segmentID, string topicID, string notificationID, string[] tags, string subject, bool addSubjectRefNum, string body, string bodyHtml, bool onlyPlain, string note, List<Properties.SetProperty> properties, List<Properties.SetProperty> caseProperties, List<AttachmentUpload> uploads, List<string> parentAttachments, bool expectingResponse, string descriptionCode, int magic, Mailbox mailbox, Contact callingAgent, Sample.StringSet accessibleSegmentIDs, AccessRights.Right.List accessRights, ref Interaction composition, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref AgentEmail.nameSendAgentEmailSecure);

      try
      {
        bool permitted = false;

        if (!CheckAccess.ToAgentEmail(callingAgent, accessRights, accessibleSegmentIDs, ref permitted, ierror, context)) return false;
        if (!permitted) return true;

        // A blank or whitespace ID becomes null, which turns off the notification and the checks
        // tied to it.
        notificationID = Sample.Pointer.TrimOrNull(notificationID);

        AutoResponse autoResponse = null;

        // Mailbox lookup, notification validation and address validation run only when a
        // notification will be sent, because only then is an email delivered.
        if (notificationID != null)
        {
          if (mailbox == null)
          {
            if (!Interaction._GetInteractionMailbox(inResponseTo, segmentID, ref mailbox, ierror, context)) return false;
            if (ierror.HaveUserError()) return true;
          }

          if (!AutoResponses.ValidateNotificationID(notificationID, accessibleSegmentIDs, ref autoResponse, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;

          if (!Contacts.ValidateEmailAddress(destEmail, customerID, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;
        }

        if (!InteractionProperties.CheckMessageProperties(null, topicID, customerID, callingAgent, Interaction.Kind.Answer, true, properties, accessibleSegmentIDs, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        // Check properties that will be set

        string threadID = inResponseTo == null ? null : inResponseTo.threadID;
        bool inResponseToCreatedCase = true;

        // Is there an open case?

        if (CompareID.NotEmpty(threadID))
        {
          int openCaseCount = 0;
          if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.descriptionCodes)) return false;
          if (!iServiceInteractionsCasesIsOpen.SingleResult(context.connection, threadID.StringID(), context.tenant.statuses.statusUnassigned.StringID(), context.tenant.statuses.statusQueued.StringID(), null, ref openCaseCount, ierror, context)) return false;

          // If thread has an open thread, note, that one is not being created

          if (openCaseCount > 0) inResponseToCreatedCase = false;
        }

        // Check the thread properties if the thread has already ben created

        if (!InteractionCase.CheckThreadProperties(threadID, topicID, customerID, callingAgent, inResponseToCreatedCase, caseProperties, accessibleSegmentIDs, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        // Get interaction type

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes)) return false;
        InteractionTypes.Type type = context.tenant.interactionTypes.typeSecureEmail;

        // Create the composition

        composition = null;

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses)) return false;
        if (!InteractionComposition.CreateComposition(subject, body, bodyHtml, note, uploads, !addSubjectRefNum, customerID, inResponseTo, topicID, context.tenant.statuses.statusUnsent, type, tags, null, descriptionCode, magic, callingAgent, accessRights, ref composition, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        foreach (string parentAttachmentID in parentAttachments)
        {
          // Link the parent attachment

          InteractionAttachment parentAttachment = inResponseTo == null ? null : inResponseTo.attachmentsByID.Get(parentAttachmentID);

          if (parentAttachment == null)
          {
            return ierror.UserError(context, "Invalid forwarded attachment ID specified.");
          }

          if (!context.connection.CheckRefresh(ierror, context, parentAttachment)) return false;

          byte[] attachmentData = null;
          if (!parentAttachment.TryGetData(ref attachmentData, ierror, context)) return false;

          if (attachmentData != null)
          {
            string filename = null;

            if (!context.tenant.files.CreateFileBinary(attachmentData, ref filename, ierror, context)) return false;
            if (!composition.AddAttachment(String.NotNull(parentAttachment.fileName, String.NotNull(parentAttachment.name, "attachment")), parentAttachment.contentID, parentAttachment.mimeType, filename, ierror, context)) return false;
          }
        }

        // Set properties for the message

        if (!InteractionProperties.SetMessageProperties(composition, properties, true, callingAgent, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        // Set properties for the case thread

        using (new SubContext(context, "Update Case " + composition.threadID))
        {
          InteractionCase theCase = null;
          if (!context.tenant.cases.LoadCase(composition.threadID, ref theCase, ierror, context)) return false;
          if (!theCase.SetThreadProperties(caseProperties, callingAgent, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;
        }

        // Finish finalizing composition

        if (!composition.FinalizeComposition(arguments, callingAgent, websiteID, customerID, destEmail, accessibleSegmentIDs, onlyPlain, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        // Notify the customer the message has been sent

        if (autoResponse != null)
        {
          // Sent after finalizing, so the notification refers to the finished composition.
          if (!autoResponse.SmtpSendSecureEmailNotification(arguments, false, customerID, destEmail, mailbox, composition, callingAgent, descriptionCode, accessibleSegmentIDs, ierror, context)) return false;
          if (ierror.HaveUserError()) return true;
        }

        // Finish and store it

        Statuses.Status status = expectingResponse ? context.tenant.statuses.statusSentWaitingReply : context.tenant.statuses.statusSent;

        // Same status rule as the regular path: waiting-reply and the agent's ID when a response
        // is expected.
        if (!composition.SetStatusResolved(topicID, expectingResponse ? callingAgent.GetID() : null, status, type, callingAgent.GetID(), descriptionCode, composition, ierror, context)) return false;
        if (ierror.HaveUserError()) return true;

        return true;
      }
      catch (System.Exception ex)
      {
        return ierror.ExceptionError(context, ex);
      }
    }

    /// <summary>
    /// Passed by reference to each Context constructor as that method's name.
    /// </summary>
    private static string nameEncode;
    private static string nameDecode;
    private static string nameExecute;
    private static string nameSendEmail;
    private static string nameSendAgentEmailSecure;

    // Client-side display

    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""agentEmail.html"">
    <div class=""row formstep box-bg-white action-step-agentemail"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Create Agent Email</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Send As Secure Email'""><input iservice-id=""Secure"" type=""checkbox"" class=""form-control flat-red"" ng-model=""step.isSecure""></step-input-6>
        <step-input-6 label=""'Secure Message Notification ID'""><input type=""text"" value=""a"" class=""text notification-id"" ng-model=""step.notificationID""></step-input-6>
        <step-input-6 label=""'Expect Customer Response'""><input iservice-id=""ExpectResponse"" type=""checkbox"" class=""form-control flat-red"" ng-model=""step.expectingResponse""></step-input-6>
        <step-input-6 label=""'From Mailbox ID'""><input iservice-id=""Mailbox"" type=""text"" value="""" class=""form-control"" ng-model=""step.mailboxID""></step-input-6>
        <step-input-6 label=""'To Contact ID'""><input iservice-id=""ContactID"" type=""text"" value="""" class=""form-control"" ng-model=""step.contactID""></step-input-6>
        <step-input-6 label=""'Contact Email Address'""><input type=""text"" value="""" class=""form-control"" ng-model=""step.emailAddress""></step-input-6>
        <step-input-6 label=""'Parent Interaction ID'""><input iservice-id=""Parent"" type=""text"" value="""" class=""form-control"" ng-model=""step.parentID""></step-input-6>
        <step-input-6 label=""'CC'""><input iservice-id=""CC"" type=""text"" value="""" class=""form-control"" ng-model=""step.cc""></step-input-6>
        <step-input-6 label=""'BCC'""><input iservice-id=""BCC"" type=""text"" value="""" class=""form-control"" ng-model=""step.bcc""></step-input-6>
        <step-input-6 label=""'Subject'""><input iservice-id=""Subject"" type=""text"" value="""" class=""form-control"" ng-model=""step.subject""></step-input-6>
        <step-input-6 label=""'Topic ID'""><input type=""text"" value="""" class=""form-control"" ng-model=""step.topicID""></step-input-6>
        <step-input-6 label=""'Add Reference Number To Subject Line'""><input iservice-id=""AddRef"" type=""checkbox"" class=""form-control flat-red"" ng-model=""step.addSubjectRefNum""></step-input-6>
        <step-input-6 label=""'Generate Only A Plain Text Body'""><input iservice-id=""PlainBody"" type=""checkbox"" class=""form-control flat-red"" ng-model=""step.onlyPlain""></step-input-6>
        <step-input-12 label=""'Body'""><div class=""contains-editor""><textarea class=""form-control htmleditor"" ckeditor iservice-id=""Body"" ng-model=""step.bodyHtml""></textarea></div></step-input-12>
        <step-input-6 label=""'Note'""><textarea iservice-id=""Note"" type=""text"" rows=""5"" class=""form-control"" ng-model=""step.note""></textarea></step-input-6>
        <step-input-6 label=""'Property Group'""><input iservice-id=""Group"" type=""text"" value="""" class=""form-control"" ng-model=""step.groupName""> *Specified with &#36;input ... -group'xxx'&#36;</step-input-6>
        <step-input-6 label=""'Full Creation Parameters (JSON)'""><input iservice-id=""FullDetails"" type=""text"" value="""" class=""form-control"" ng-model=""step.fullDetails""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    // Visual Builder UI modification interface step

    public class ActionsActionAgentEmail
    {
      /// <summary>
      /// Mirrors the step's fields without underscores, in the shape the visual builder edits.
      /// </summary>
      public string fullDetails;
      public string groupName;
      public string parentID;
      public bool isSecure;

      public bool addSubjectRefNum;
      public bool expectingResponse;

      public string notificationID;
      public string mailboxID;
      public string contactID;
      public string emailAddress;
      public string cc;
      public string bcc;
      public string topicID;
      public string subject;
      public string bodyHtml;
      public bool onlyPlain;
      public string note;
      public string resultName;

      /// <summary>
      /// Name slots passed by reference to the Context constructors of Wrap and Validate.
      /// </summary>
      private static string nameWrap;
      private static string nameValidate;

      /// <summary>
      /// Copies each step field into this wrapper for editing; Validate performs the reverse copy,
      /// so a Wrap and Validate round trip keeps every field.
      /// </summary>
      public bool Wrap(AgentEmail step, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref AgentEmail.ActionsActionAgentEmail.nameWrap);

        try
        {
          this.fullDetails = step.fullDetails;
          this.isSecure = step.isSecure;
          this.addSubjectRefNum = step._addSubjectRefNum;
          this.expectingResponse = step._expectingResponse;
          this.notificationID = step._notificationID;
          this.mailboxID = step._mailboxID;
          this.bodyHtml = step._bodyHtml;
          this.contactID = step._contactID;
          this.emailAddress = step._emailAddress;
          this.note = step._note;
          this.resultName = step.resultName;
          this.subject = step._subject;
          this.topicID = step._topicID;
          this.cc = step._cc;
          this.bcc = step._bcc;
          this.groupName = step.groupName;
          this.parentID = step._parentID;
          this.onlyPlain = step._onlyPlain;

          return true;
        }
        catch (System.Exception ex)
        {
          return ierror.ExceptionError(context, ex);
        }
      }

      /// <summary>
      /// Normalizes the edited values, enforces the required fields, then builds a fresh step and
      /// returns it through createdStep.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref AgentEmail.ActionsActionAgentEmail.nameValidate);

        try
        {
          // ID and address fields are trimmed; bodyHtml, note and subject keep their spacing;
          // resultName and fullDetails may become null.
          this.notificationID = String.NotNull(this.notificationID).Trim();
          this.mailboxID = String.NotNull(this.mailboxID).Trim();
          this.contactID = String.NotNull(this.contactID).Trim();
          this.emailAddress = String.NotNull(this.emailAddress).Trim();
          this.cc = String.NotNull(this.cc).Trim();
          this.bcc = String.NotNull(this.bcc).Trim();
          this.bodyHtml = String.NotNull(this.bodyHtml);
          this.note = String.NotNull(this.note);
          this.resultName = String.TrimOrNull(this.resultName);
          this.subject = String.NotNull(this.subject);
          this.topicID = String.NotNull(this.topicID).Trim();
          // Lowercased here so it matches the lowercase lookup Execute performs.
          this.groupName = String.NotNull(this.groupName).Trim().ToLower();
          this.parentID = String.NotNull(this.parentID).Trim();
          this.fullDetails = String.TrimOrNull(this.fullDetails);

          // Contact, email address and topic are required only when fullDetails is empty, since
          // otherwise fullDetails may supply them.
          if (Compare.Empty(this.fullDetails) && this.contactID.Length < 1) return ierror.UserError(context, "Must set value for contact ID.");
          if (Compare.Empty(this.fullDetails) && (this.emailAddress.Length < 1)) return ierror.UserError(context, "Must set value for email address.");
          if (Compare.Empty(this.fullDetails) && (this.topicID.Length < 1)) return ierror.UserError(context, "Must set value for topic ID.");


          // A new step object is built each time, so the step passed to Wrap is not changed.
          AgentEmail step = new AgentEmail();

          step.fullDetails = this.fullDetails;
          step.isSecure = this.isSecure;
          step._addSubjectRefNum = this.addSubjectRefNum;
          step._expectingResponse = this.expectingResponse;
          step._notificationID = this.notificationID;
          step._mailboxID = this.mailboxID;
          step._contactID = this.contactID;
          step._emailAddress = this.emailAddress;
          step._cc = this.cc;
          step._bcc = this.bcc;
          step._topicID = this.topicID;
          step._subject = this.subject;
          step._bodyHtml = this.bodyHtml;
          step._note = this.note;
          step.resultName = this.resultName;
          step.groupName = this.groupName;
          step._parentID = this.parentID;
          step._onlyPlain = this.onlyPlain;

          // createdStep is only assigned on success; a user error above leaves it as it was.
          createdStep = step;

          return true;
        }
        catch (System.Exception ex)
        {
          return ierror.ExceptionError(context, ex);
        }
      }
    }
  }
}
