/*
 * Holds the shared logic of the message-queue answer steps. Encode and Decode write and read the
 * three step settings in a $step(...)$ … $endstep$ block. GetAnswerDetails and
 * GetAnswerInteractions turn a finalized form into a MessageQueueAnswer and a checked list of
 * interactions. UpdateRootQuestionResponse applies that answer to a question, then its case, then
 * its unsent response through UpdateUnsentResponse, and FindCreateExternalAgent supplies a calling
 * agent by email when none is set. Hard failures return false, while validation problems are
 * recorded on ierror, so callers must check ierror.HaveUserError as well as the result.
 */
using System;
using System.Text;

using SolriVan;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.Objects.AgentEmail;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  /// <summary>
  /// Static helpers only; the only fields are the static name strings handed to each Context.
  /// </summary>
  public class MessageQueue
  {
    static string nameEncode = "Encode";
    /// <summary>
    /// Appends the header, one line per setting through Base.EncodeParameter, and the footer.
    /// Decode matches these same parameter names, so renaming one here without changing Decode
    /// drops that setting when the step is read back.
    /// </summary>
    public static bool Encode(StringBuilder encoded, string stepName, string interactionIDsField, string answerField, string resultName, IError ierror, Context caller)
    {
      // Each method builds a child Context from the caller under its own static name, and its
      // catch block reports through ierror.ExceptionError with that context and returns that
      // call's result.
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step("+stepName+")$");

        Base.EncodeParameter(encoded, "interactionIDsField", interactionIDsField);
        Base.EncodeParameter(encoded, "answerField", answerField);
        Base.EncodeParameter(encoded, "resultName", resultName);

        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    /// <summary>
    /// Explicit values pin each action to a fixed integer, so reordering members does not change
    /// what a stored number means.
    /// </summary>
    public enum MessageQueueAnswerAction
    {
      NOSEND = 0,
      NOSEND_MAKE_NOTE_PRIVATE = 1,
      NOSEND_MAKE_NOTE_PUBLIC = 2,
      NOSEND_SAVE_RESOLVE = 3,
      SEND_LEAVE_OPEN = 4,
      SEND_RESOLVE = 5,
      SEND_RESOLVE_EXPECT_REPLY = 6,
      RESOLVE_RESPONSE_IN_MYACCOUNT_SEND_NOTIFY = 7,
      RESOLVE_RESPONSE_IN_MYACCOUNT_SEND_NOTIFY_EXPECT_REPLY = 8,
      UNQUEUE = 9,
      UNQUEUE_REASSIGN = 10,
      FORWARD_TO_SEGMENT = 11,
      FORWARD_EXTERNAL = 12,
      CHANGE_TOPIC = 13,
      MARK_AS_SPAM = 14,
      CHECK_FINALIZED_TEXT = 15,
      CHECK_FINALIZED_HTML = 16,
      QA_REJECT = 17
    };

    /// <summary>
    /// Answer payload filled from the form in GetAnswerDetails. The nullable bools keep "not given"
    /// apart from false: UpdateUnsentResponse treats a null addQuotedQuestion as true and a null
    /// supressSubjectRef as false.
    /// </summary>
    public class MessageQueueAnswer
    {
      /// <summary>
      /// When true, UpdateUnsentResponse appends the quoted question to the body and fills an empty
      /// subject, body or note from the question or the existing response instead of writing it
      /// empty.
      /// </summary>
      public bool isMassUpdate = false;

      public string subject;
      public bool? supressSubjectRef;
      public string bodyHtml;
      public bool? addQuotedQuestion;
      public string note;
      /// <summary>
      /// Passed to SetMessageProperties only for answerProperties; the question's own message
      /// properties are set with a literal true.
      /// </summary>
      public bool setInAllTopics = false;
      public string mailboxID;
      public string destEmail;
      public string destCC;
      public string destBCC;

      public string reassignAgentID;

      /// <summary>
      /// XmlElement on a list writes each item as a repeated messageProperty element directly
      /// inside the answer with no wrapping list element; threadProperty, upload and answerProperty
      /// below work the same way.
      /// </summary>
      [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "messageProperty")]
      public System.Collections.Generic.List<Properties.SetProperty> messageProperties = new System.Collections.Generic.List<Properties.SetProperty>();
      [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "threadProperty")]
      public System.Collections.Generic.List<Properties.SetProperty> threadProperties = new System.Collections.Generic.List<Properties.SetProperty>();

      public string notificationID;
      public bool? expectReply;
      public bool? leaveOpen;
      public string changeTopicID;
      public string forwardSegmentID;
      public string forwardMailboxID;
      public string forwardExternalAddress;

      public MessageQueueAnswerAction action = MessageQueueAnswerAction.NOSEND;

      /// <summary>
      /// After uploads are added, every ID here must exist on the response, and
      /// UpdateUnsentResponse removes each earlier attachment not named here, so an empty list
      /// clears them all.
      /// </summary>
      public System.Collections.Generic.List<string> attachments = new System.Collections.Generic.List<string>(); // existing InteractionAttachment IDs left on response
      [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "upload")]
      public System.Collections.Generic.List<AttachmentUpload> uploads = new System.Collections.Generic.List<AttachmentUpload>(); // received to attach to upcoming response
      [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "answerProperty")]
      public System.Collections.Generic.List<Properties.SetProperty> answerProperties = new System.Collections.Generic.List<Properties.SetProperty>();

      /// <summary>
      /// Read by FindCreateExternalAgent when no calling agent is known; GetAnswerDetails trims the
      /// names and lowercases the email first.
      /// </summary>
      public string agentEmailAddress;
      public string agentFirstName;
      public string agentLastName;
    }

    /// <summary>
    /// Reads back a block written by Encode. Names are matched with Compare.Comp, unknown names are
    /// ignored, and a repeated name keeps its last value. A setting absent from the block leaves
    /// the caller's ref variable as it was.
    /// </summary>
    public static bool Decode(string encoded, ref string interactionIDsField, ref string answerField, ref string resultName, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        // Base.Decode fills the two lists side by side, so parameters[i] pairs with values[i].
        Base.Decode(encoded, parameters, values);
        for (int i = 0, count = parameters.Count; i < count; ++i)
        {
          string parameter = parameters[i];
          string value = values[i];
          if (Compare.Comp(parameter, "interactionIDsField"))
            interactionIDsField = value;
          if (Compare.Comp(parameter, "answerField"))
            answerField = value;
          if (Compare.Comp(parameter, "resultName"))
            resultName = value;
        }
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    /// <summary>
    /// Static field initializers run before any static method, so declaring this after Decode still
    /// gives Decode its name.
    /// </summary>
    static string nameDecode = "Decode";
    static string nameGetAnswerDetails = "GetAnswerDetails";
    /// <summary>
    /// Finalizes the answerField input into answer, then passes each text and list through
    /// String.NotNull and fixes line endings, so later steps read one consistent shape.
    /// </summary>
    public static bool GetAnswerDetails(Block arguments, string answerField, ref MessageQueueAnswer answer, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetAnswerDetails);
      try
      {
        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");
        StringTable<string> inputs = arguments.MakeValue<StringTable<string>>("inputs");
        System.Collections.Generic.List<AttachmentUpload> uploads = arguments.MakeValue<System.Collections.Generic.List<AttachmentUpload>>("uploads");

        if (!Forms.FormInputFinalizeObj<MessageQueueAnswer>(answerField, inputs, results, ref answer, ierror, context))
          return false;

        answer = String.NotNull(answer);

        answer.subject = String.NotNull(answer.subject);
        // Line endings are first collapsed to LF and then expanded, so "a\r\nb\nc" becomes
        // "a\r\nb\r\nc"; replacing LF directly would turn each existing CRLF into CR CR LF.
        answer.bodyHtml = String.NotNull(answer.bodyHtml).Replace("\r\n", "\n").Replace("\n", "\r\n");
        answer.note = String.NotNull(answer.note).Replace("\r\n", "\n").Replace("\n", "\r\n");
        answer.attachments = String.NotNull(answer.attachments);
        // Uploads come from the Block, not the form, so any uploads in the form input are replaced
        // here.
        answer.uploads = uploads;
        answer.messageProperties = String.NotNull(answer.messageProperties);
        answer.threadProperties = String.NotNull(answer.threadProperties);
        answer.answerProperties = String.NotNull(answer.answerProperties);

        answer.agentFirstName = String.TrimOrNull(answer.agentFirstName);
        answer.agentLastName = String.TrimOrNull(answer.agentLastName);
        // Lowercased, then trimmed: " AbC " becomes "abc".
        answer.agentEmailAddress = String.NotNull(answer.agentEmailAddress).ToLower().Trim();

        // Runs after the body is normalized and answer.uploads points at the Block's list; it
        // takes the body by ref along with that same list, so either may change.
        if (!AgentEmailCreateDetails.ExtractInlineImages(ref answer.bodyHtml, answer.uploads, ierror, context))
          return false;

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameGetAnswerInteractions = "GetAnswerInteractions";
    /// <summary>
    /// Resolves each finalized ID into interactions and checks that it can be answered.
    /// externalAgentAccess is only set to true here, never reset, so the caller's starting value
    /// stands when no forwarded interaction is found.
    /// </summary>
    public static bool GetAnswerInteractions(Block arguments, string interactionIDsField, System.Collections.Generic.List<Interaction> interactions, ref bool externalAgentAccess, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetAnswerInteractions);
      try
      {
        Tenant tenant = arguments.GetLocal<Tenant>("tenant");
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");

        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");
        StringTable<string> inputs = arguments.MakeValue<StringTable<string>>("inputs");
        AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");

        string[] interactionIDs = null;
        if (!Forms.FormInputFinalizeObj<string[]>(interactionIDsField, inputs, results, ref interactionIDs, ierror, context))
          return false;
        interactionIDs = String.NotNull(interactionIDs);
        // After NotNull, an empty ID list is a user error.
        if (interactionIDs.Length < 1)
          return ierror.UserError(context, "No interaction ID specified.");
        foreach (string interactionID in interactionIDs)
        {
          Interaction interaction = null;
          // The forwarded lookup runs first; a hit is allowed only when exactly one ID was given,
          // and it marks the request as external agent access.
          if (!context.tenant.interactions.FindForwarded(interactionID, ref interaction, ierror, context))
            return false;
          if (interaction != null)
          {
            if (interactionIDs.Length > 1)
              return ierror.UserError(context, "Forward external access can only answer a single interaction.");
            externalAgentAccess = true;
          }

          Interaction iter = interaction;
          // LookForInteraction runs only when the forwarded lookup found nothing; otherwise iter
          // already holds the forwarded interaction.
          if (interaction == null && !tenant.interactions.LookForInteraction(interactionID, ref iter, ierror, context))
            return false;
          if (iter == null)
            return ierror.UserError(context, "Invalid interaction ID specified: {0}", interactionID);
          // Added before the checks below, so after a user error the caller's list already holds
          // the rejected interaction.
          interactions.Add(iter);
          // It must be of Question kind or have SentWaitingReply status; the next check then
          // allows only Unassigned, Queued, Pending or SentWaitingReply. For example, an
          // Answer-kind interaction in Queued status fails here.
          if (iter.InteractionKind() != Interaction.Kind.Question && iter.status != tenant.statuses.statusSentWaitingReply)
            return ierror.UserError(context, "Interaction ID {0} is wrong type.", interactionID);
          if (iter.status != tenant.statuses.statusUnassigned && iter.status != tenant.statuses.statusQueued && iter.status != tenant.statuses.statusPending && iter.status != tenant.statuses.statusSentWaitingReply)
            return ierror.UserError(context, "Interaction is already resolved: {0}", interactionID);
          if (iter.chat != null)
            return ierror.UserError(context, "Can't modify chat interactions: {0}", interactionID);

          bool access_ApproveComposition = accessRights.Has(tenant.accessRights.rightTabMessageQueueApprove.right);
          // Pending interactions can be answered only with the Approve right.
          if (iter.status == tenant.statuses.statusPending && !access_ApproveComposition)
            return ierror.UserError(context, "Access denied (Tab.MessageQueue.Approve): {0}", interactionID);

          bool access_superviseQueues = accessRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right);

          // Another agent's interaction is refused unless the caller has the Supervise right or
          // reached it through a forward; with no callingAgent the check is skipped.
          if (callingAgent != null && CompareID.DiffID(iter.assignedToID, callingAgent) && !access_superviseQueues && interaction == null)
            return ierror.UserError(context, "Only assigned agent can modify interaction: {0}", interactionID);
        }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameFindCreateExternalAgent = "FindCreateExternalAgent";
    /// <summary>
    /// Returns at once if callingAgent is already set. Otherwise it looks up a contact by login
    /// email, and failing that gets or creates a customer with that email in the given segment and
    /// sets the names.
    /// </summary>
    public static bool FindCreateExternalAgent(string agentEmailAddress, string agentFirstName, string agentLastName, string segmentID, ref Contact callingAgent, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameFindCreateExternalAgent, "Find External Agent");
      try
      {
        if (callingAgent != null)
          return true;

        if (CompareID.EmptyID(agentEmailAddress))
          return ierror.UserError(context, "Agent email address must be specified.");
        if (!context.tenant.contacts.GetFromLoginEmail(agentEmailAddress, ref callingAgent, ierror, context))
          return false;
        if (callingAgent != null)
          return true;
        Segment segment = null;
        if (!context.tenant.segments.LoadSegment(segmentID, ref segment, ierror, context))
          return false;
        bool created = false;
        if (!segment.GetOrCreateCustomer(null, null, agentEmailAddress, ref callingAgent, ref created, ierror, context))
          return false;
        // Property definitions are refreshed before propertyFirstName and propertyLastName are
        // read from them.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
          return false;
        // created is not read, so a customer that GetOrCreateCustomer found rather than created
        // also has its names overwritten; empty names are skipped.
        if (CompareID.NotEmpty(agentFirstName) && !callingAgent.properties.SetProperty(callingAgent, context.tenant.contactPropertyDefinitions.propertyFirstName, agentFirstName, ierror, context))
          return false;
        if (CompareID.NotEmpty(agentLastName) && !callingAgent.properties.SetProperty(callingAgent, context.tenant.contactPropertyDefinitions.propertyLastName, agentLastName, ierror, context))
          return false;
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameUpdateRootQuestionResponse = "UpdateRootQuestionResponse";
    /// <summary>
    /// Applies the answer in three fixed phases: question message properties, then case thread
    /// properties, then the unsent response. After each check or set it returns true if ierror
    /// holds a user error, so later phases never run on rejected input.
    /// </summary>
    public static bool UpdateRootQuestionResponse(Block arguments, MessageQueueAnswer answer, Interaction question, bool doingAnswerFinalize, bool doingQuestionFinalize, ref Interaction response, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameUpdateRootQuestionResponse);
      try
      {
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");
        Sample.StringSet accessibleSegmentIDs = arguments.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");

        using (SubContext sc = new SubContext(context, "Update Question " + question.interactionID))
        {
          if (!InteractionProperties.CheckMessageProperties(question, question.topicID, question.Customer.contactID, callingAgent, question.InteractionKind(), doingQuestionFinalize, answer.messageProperties, accessibleSegmentIDs, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;
          if (!InteractionProperties.SetMessageProperties(question, answer.messageProperties, true, callingAgent, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;
        }

        using (SubContext sc = new SubContext(context, "Update Case " + question.threadID))
        {
          // Starts equal to doingQuestionFinalize. When true, the procedure counts against the
          // thread, the Unassigned and Queued status IDs and this question, and a count above zero
          // turns it false: doingQuestionFinalize true with rootCounter 2 passes false to
          // CheckThreadProperties.
          bool notDoingQuestionFinalize = doingQuestionFinalize;
          if (notDoingQuestionFinalize)
          {
            int rootCounter = 0;
            // Status and description-code IDs are refreshed before their IDs go to the procedure.
            if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.descriptionCodes))
              return false;
            if (!Procedures.iServiceInteractionsCasesIsOpen.SingleResult<int>(context.connection, CompareID.StringID(question.threadID), CompareID.StringID(context.tenant.statuses.statusUnassigned), CompareID.StringID(context.tenant.statuses.statusQueued), CompareID.StringID(question), ref rootCounter, ierror, context))
              return false;
            if (rootCounter > 0)
              notDoingQuestionFinalize = false;
          }

          if (!InteractionCase.CheckThreadProperties(question.threadID, question.topicID, question.Customer.contactID, callingAgent, notDoingQuestionFinalize, answer.threadProperties, accessibleSegmentIDs, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;

          InteractionCase case_ = null;
          if(!context.tenant.cases.LoadCase(question.threadID, ref case_, ierror, context))
            return false;
          if (!case_.SetThreadProperties(answer.threadProperties, callingAgent, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;
        }

        using (SubContext sc = new SubContext(context, "Update Response"))
        {
          // response is null when no unsent response exists yet; CheckMessageProperties receives
          // that value, and UpdateUnsentResponse looks it up again and creates it.
          if (!context.tenant.interactions.GetUnsentResponse(question, ref response, ierror, context))
            return false;

          if (!InteractionProperties.CheckMessageProperties(response, question.topicID, question.Customer.contactID, callingAgent, Interaction.Kind.Answer, doingAnswerFinalize, answer.answerProperties, accessibleSegmentIDs, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;

          if (!UpdateUnsentResponse(question, callingAgent, accessRights, answer, doingAnswerFinalize, descriptionCode, ref response, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;

          // Runs after UpdateUnsentResponse, so a newly created response exists to receive the
          // answer properties.
          if (!InteractionProperties.SetMessageProperties(response, answer.answerProperties, answer.setInAllTopics, callingAgent, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;
        }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameUpdateUnsentResponse = "UpdateUnsentResponse";
    /// <summary>
    /// Creates or rewrites the question's unsent response from the answer, then syncs attachments:
    /// uploads are added, unknown kept IDs are rejected, and earlier attachments not kept are
    /// removed.
    /// </summary>
    public static bool UpdateUnsentResponse(Interaction question, Contact callingAgent, AccessRights.Right.List accessRights, MessageQueueAnswer answer, bool doingAnswerFinalize, string descriptionCode, ref Interaction response, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameUpdateUnsentResponse);
      try
      {
        // The reference prefix is left out only when answer.supressSubjectRef is true and this
        // right is held; null, false or a missing right all add it when finalizing.
        bool access_SupressRefInSubject = accessRights.Has(context.tenant.accessRights.rightTabMessageQueueSuppressRef.right);

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses))
          return false;

        // On finalize by someone other than the assigned agent, SetStatus is called with the
        // caller's ID; Unassigned becomes Queued and any other status, such as Pending, is kept.
        if (doingAnswerFinalize && CompareID.DiffID(question.assignedToID, callingAgent))
        {
          Statuses.Status status = question.status;
          if (status == context.tenant.statuses.statusUnassigned)
            status = context.tenant.statuses.statusQueued;
          if (!question.SetStatus(question.topicID, CompareID.GetID(callingAgent), status, question.type, CompareID.GetID(callingAgent), descriptionCode, ierror, context))
            return false;
        }

        // Looked up after the possible status change; a null result sends control to the create
        // branch below.
        if (!context.tenant.interactions.GetUnsentResponse(question, ref response, ierror, context))
          return false;

        string bodyHtml = answer.bodyHtml;
        Contact contactActionStep = question.Customer;
        if (!context.connection.CheckRefresh(ierror, context, contactActionStep))
          return false;
        if (answer.isMassUpdate)
        {
          // Mass updates append the quoted question unless addQuotedQuestion is explicitly false.
          if (!answer.addQuotedQuestion.HasValue || answer.addQuotedQuestion.Value)
          {
            string htmlBodyQuoted = null;
            if (!question.GetHtmlBodyQuoted(ref htmlBodyQuoted, ierror, context))
              return false;
            bodyHtml = bodyHtml + "<br/><br/>" + htmlBodyQuoted;
          }
        }

        string note = answer.note;

        if (response == null)
        {
          string subject = answer.subject;
          if (answer.isMassUpdate)
          {
            if (subject == null || subject.Length < 1)
            {
              if (!question.GetSubject(ref subject, ierror, context))
                return false;
            }
          }

          // Prefixes are stripped only from subjects of new responses; the existing-response
          // branch does not call RemovePrefixes.
          if (!MessageParse.Subject.RemovePrefixes(ref subject, ierror, context))
            return false;

          using (SubContext sc = new SubContext(context, "Create"))
          {
            if (!context.tenant.interactions.MakeUnsentAgentResponse(question, subject, null, bodyHtml, note, callingAgent, descriptionCode, ref response, ierror, context))
              return false;
          }

          using (SubContext sc = new SubContext(context, string.Format("Composition {0}", response.interactionID)))
          {
            if (doingAnswerFinalize)
            {
              // The prefix uses the new response's thread and interaction IDs, so it can only be
              // built after MakeUnsentAgentResponse; when it is not added, the composition keeps
              // what creation wrote.
              if (BoolQ.FalseOrNone(answer.supressSubjectRef) || !access_SupressRefInSubject)
              {
                subject = MessageParse.Subject.MakePrefix(response.threadID, response.interactionID) + " " + subject;
                if (!response.composition.Modify(subject, null, bodyHtml, note, ierror, context))
                  return false;
              }
            }
          }
        }
        else
        {
          string subject = answer.subject;
          // In a mass update, an empty subject keeps the response's current subject.
          if (answer.isMassUpdate && Compare.Empty(subject) && !response.GetSubject(ref subject, ierror, context))
            return false;

          if (doingAnswerFinalize)
          {
            if (BoolQ.FalseOrNone(answer.supressSubjectRef) || !access_SupressRefInSubject)
              subject = MessageParse.Subject.MakePrefix(response.threadID, response.interactionID) + " " + subject;
          }

          if (answer.isMassUpdate)
          {
            // Tests the answer's own body, not bodyHtml, which may already carry the quoted
            // question. An empty answer body keeps the composition's current body, falling back to
            // the quoted question when that is empty too.
            if (answer.bodyHtml.Length < 1)
            {
              if (!response.composition.GetHtmlBodyText(ref bodyHtml, ierror, context))
                return false;
              if (bodyHtml.Length < 1 && !question.GetHtmlBodyQuoted(ref bodyHtml, ierror, context))
                return false;
            }

            // In a mass update, an empty note keeps the existing private note.
            if (note.Length < 1 && !response.composition.GetPrivateNote(ref note, ierror, context))
              return false;
          }

          if (!response.composition.Modify(subject, null, bodyHtml, note, ierror, context))
            return false;
        }

        // Removal below is limited to the attachments read here, and each one that
        // answer.attachments does not name is removed: existing A and B with attachments [A]
        // removes B.
        InteractionAttachment[] oldAttachments = response.attachmentsByID.Items;

        if (!response.AddAttachments(answer.uploads, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        Sample.Set<InteractionAttachment> newAttachments = new Set<InteractionAttachment>();
        // IDs are resolved after uploads are added; an unknown ID is a user error returned before
        // anything is removed.
        foreach (string attachmentID in answer.attachments)
        {
          InteractionAttachment attachment = response.attachmentsByID.Get(attachmentID);
          if (attachment == null)
            return ierror.UserError(context, "Invalid attachment ID specified: {0}", attachmentID);
          newAttachments.Add(attachment);
        }

        foreach (InteractionAttachment attachment in oldAttachments)
        {
          if (!newAttachments.Has(attachment))
          {
            if (!response.RemoveAttachment(attachment, ierror, context))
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
  }
}
