namespace SolriVan.Shared.iService.Objects
{
  using System.Text;

  using SolriVan;
  using SolriVan.Shared;
  using SolriVan.Shared.Database;
  using SolriVan.Shared.iService;
  using SolriVan.Shared.iService.Database;
  using static SolriVan.Shared.iService.Database.Procedures;
  using SolriVan.Shared.iService.Objects.FormMaker;
  using Sample;
  using System;
  using System.Collections.Generic;
  using System.Security.Cryptography;

  public class AutoResponse
  {
    // a primary key
    public string responseID;
    // a unique id
    public string segmentID;
    // a unique name
    public string name;
    // a description
    public string description;
    // subject of response
    public string subject;
    // email body
    public string bodyHtml;
    // if this is false, tell customers to respond to the original message.
    public bool noReply;

    /// <summary>
    /// nameof keeps each context label in step with its method's name. These fields cannot be
    /// readonly because they are passed by ref, and C# rejects a ref to a readonly field.
    /// </summary>
    private static string nameRename = nameof(Rename);
    private static string nameModify = nameof(Modify);
    private static string nameAddListName = nameof(AddListName);
    private static string nameRemoveListName = nameof(RemoveListName);
    private static string nameSmtpSend = nameof(SmtpSend);
    private static string nameSmtpSendAlert = nameof(SmtpSendAlert);
    private static string nameSmtpSendNotification = nameof(SmtpSendAgentNotification);
    private static string nameSmtpSendCreation = nameof(SmtpSendCreation);
    private static string nameSmtpSendAcknowledgment = nameof(SmtpSendAcknowledgment);
    private static string nameSmtpSendExternalAgent = nameof(SmtpSendExternalAgent);
    private static string nameSmtpSendSecureEmailNotification = nameof(SmtpSendSecureEmailNotification);

    // well known auto responses
    public static readonly string listNameSecureMessageNotification = "SecureMessageNotification";
    public static readonly string listNameTopicAutoResponse = "TopicAutoResponse";
    public static readonly string listNamePasswordResetNotification = "PasswordResetNotification";
    public static readonly string listNameAccountCreation = "AccountCreation";
    public static readonly string listNameAgentNotification = "AgentNotification";
    public static readonly string listNameAlert = "Alert";
    public static readonly string listArticleNotify = "ArticleNotification";

    // list names that must be sent using this response
    public StringSet listNames = new StringSet();

    /// <summary>
    /// Entries are keyed by responseID and looked up by name.
    /// </summary>
    public class List : ByIDList<AutoResponse>
    {
      public override string GetID(AutoResponse obj) { return obj.responseID; }
      public override string GetName(AutoResponse obj) { return obj.name; }
    }

    public bool Rename(string newName, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameRename);

      if (!iServiceAutoResponsesRename.NoResult(context.connection, this.StringID(), newName, ierror, context)) return false;

      Segment segment = context.tenant.segments._segments.Get(segmentID);
      // The old name is cleared before the new one is set, so renaming to the same name leaves it
      // mapped to this response; reversing the two lines would leave that name mapped to null. A
      // segment that is not loaded is skipped, and only the tenant-wide map and this object
      // change.
      if (segment != null) segment._autoResponseIDForName[name] = null;
      if (segment != null) segment._autoResponseIDForName[newName] = responseID;

      context.tenant.autoResponses._autoResponseNameForID[responseID] = newName;

      this.name = newName;

      return true;
    }

    /// <summary>
    /// The in-memory fields change only after the database update succeeds; on failure the object
    /// keeps its old values.
    /// </summary>
    public bool Modify(string description, string subject, string bodyHtml, bool noReply, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameModify);

      try
      {
        if (!iServiceAutoResponsesModify.NoResult(context.connection, this.StringID(),
          description, subject, bodyHtml, noReply,
          ierror, context)) return false;

        this.description = description;
        this.subject = subject;
        this.bodyHtml = bodyHtml;
        this.noReply = noReply;

        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }

    /// <summary>
    /// The set in memory follows the database and is updated only after the procedure succeeds.
    /// RemoveListName works the same way.
    /// </summary>
    public bool AddListName(string listName, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameAddListName);

      try
      {
        if (!iServiceAutoResponsesIncludeListAdd.NoResult(context.connection, this.StringID(), listName,
          ierror, context)) return false;

        listNames.Add(listName);
        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }

    public bool RemoveListName(string listName, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameRemoveListName);

      try
      {
        if (!iServiceAutoResponsesIncludeListRemove.NoResult(context.connection, this.StringID(), listName,
          ierror, context)) return false;

        listNames.Remove(listName);
        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }

    // variant with separate interaction ID 
    // used to create a plain composition for sending
    // variant that responds to an interaction.
    public bool SmtpSend(
      FormMaker.Block arguments, 
      Contact customer, 
      string topicID, 
      Interaction responseTo, 
      InteractionTypes.Type type,
      Mailbox mailbox, 
      string subject, 
      string destEmail, 
      string replyTo, 
      string attachmentsToCopyID,
      bool isToCustomer, 
      Contact callingAgent,
      string descriptionCode,
      ref string interactionID, 
      ref Interaction response,
      IError ierror, 
      Context caller
    )
    {
      Context context = new Context(caller, ref nameSmtpSend);

      try
      {
        // load data that might have changed
        if (!context.connection.CheckRefresh(ierror, context,
          context.tenant.statuses)) return false;

        // Only when the caller passes null is a new ID made here. The notification senders make
        // the ID first so it can appear in the subject and the form locals, and this method then
        // reuses it by ref.
        if (interactionID == null)
        {
          // can not call InteractionNew because it involves setting current interaction and creating an intake interaction which might not be desirable here.
          if (!Interactions.MakeInteractionBaseID(customer.GetID(), topicID, responseTo, Time.CurrentTime(),
              context.tenant.statuses.statusSent, type, callingAgent, null, descriptionCode, -1, 
              ref interactionID, ierror, context)) return false;
        }

        // evaluate the argument values.
        string bodyHtml = null;
        if (!FormMaker.FormMaker.Evaluate(this.bodyHtml, ref bodyHtml, arguments, ierror, context)) return false;

        // make an independent list of attachments that can have their content ID's modified.
        List<AttachmentUpload> attachments = new List<AttachmentUpload>();
        // Runs on the evaluated body, so images produced by the template arguments are pulled out
        // too. bodyHtml is rewritten in place to refer to the collected attachments.
        if (!AgentEmail.AgentEmailCreateDetails.ExtractInlineImages(ref bodyHtml, attachments, ierror, context)) return false;

        // booklet response messages may get images from both the question and answer message
        // copy the question's inline attachments first, then do the upload (which might replace them)
        List<InteractionAttachment> existingAttachments = new List<InteractionAttachment>();

        // responseTo is dereferenced here, so every caller must pass an interaction to respond to.
        // The images kept are those of responseTo that the evaluated body still refers to.
        if (!InteractionComposition.InheritImageAttachments(responseTo.GetID(), bodyHtml, existingAttachments, ierror, context)) return false;

        // The plain text is built only after image extraction, so it matches the HTML that is
        // actually sent.
        string body = Message.CreatePlainBody(bodyHtml);

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses)) return false;

        // create a new response interaction
        if (!InteractionComposition.MakeCompositionRecord(
          interactionID, customer.contactID, topicID, responseTo, 
          context.tenant.statuses.statusSent, type, null,
          subject, body, bodyHtml, null,
          null, null, -1, ref response,
          ierror, context)) return false;

        // add all attachments that can be added directly.
        if (!response.AddAttachments(attachments, ierror, context)) return false;

        foreach (InteractionAttachment imageAttachment in existingAttachments)
        {
          if (!response.TryCopyAttachment(imageAttachment, ierror, context)) return false;
        }

        // optionally copy all the attachments that can be copied directly.
        if (attachmentsToCopyID != null)
        {
          Interaction question = null;
          if (!context.tenant.interactions.LookForInteraction(attachmentsToCopyID, ref question, ierror, context)) return false;

          if (question.email != null)
          {
            string rawMessage = null;
            if (!question.email.GetRawMessage(ref rawMessage, ierror, context)) return false;

            // Encoding.UTF8 keeps every character of the raw message.
            byte[] fileData = System.Text.Encoding.UTF8.GetBytes(rawMessage);

            // upload and add the file.
            string fileName = null;
            if (!context.tenant.files.CreateFileBinary(fileData, ref fileName, ierror, context)) return false;

            // The raw source of the email being copied from travels as an attachment, before its
            // own attachments.
            if (!response.AddAttachment("Original Message.eml", null, "text/message", fileName, ierror, context)) return false;
          }

          // copy any attachments.
          foreach (InteractionAttachment loopAttachment in Pointer.KeepNotNull<InteractionAttachment.List>(question.attachmentsByID).Values)
          {
            // Each attachment is refreshed before its data is read.
            if (!context.connection.CheckRefresh(ierror, context, loopAttachment)) return false;

            byte[] fileData = null;
            if (!loopAttachment.TryGetData(ref fileData, ierror, context)) return false;

            // An attachment whose data comes back null is skipped rather than failing the send.
            if (fileData != null)
            {
              // upload and add the file.
              string fileName = null;
              if (!context.tenant.files.CreateFileBinary(fileData, ref fileName, ierror, context)) return false;

              // The name falls back from fileName to name to "attachment". Keeping the content ID
              // lets inline references in the copied HTML still resolve.
              if (!response.AddAttachment((loopAttachment.fileName ?? loopAttachment.name ?? "attachment"), loopAttachment.contentID, loopAttachment.mimeType, fileName, ierror, context)) return false;
            }
          }
        }

        // This response's ID is passed along with the sent composition, which records which
        // template produced the email.
        if (!response.composition.SendComposition(
          mailbox, replyTo, destEmail, null, null, 
          this.GetID(), isToCustomer, null, null, null,
          ierror, context)) return false;

        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }

    // internal variant not intended for repeated use.
    public bool SmtpSendAlert(
      FormMaker.Block arguments, 
      List<string> interactionIDs, 
      Mailbox mailbox, 
      string subject, 
      string destEmail, 
      string replyTo, 
      string descriptionCode,
      Interaction.List compositions, 
      IError ierror, 
      Context caller
    )
    {
      Context context = new Context(caller, ref nameSmtpSendAlert, $"Auto Response {responseID}");

      try
      {
        // evaluate the argument values.
        string bodyHtml = this.bodyHtml??"";
        if (!FormMaker.FormMaker.Evaluate(this.bodyHtml, ref bodyHtml, arguments, ierror, context)) return false;

        string body = Message.CreatePlainBody(bodyHtml);

        // Interaction types are refreshed because the alert type is read below.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.interactionTypes)) return false;

        // creation of interaction records may fail if an interaction is deleted during the alert process.
        // there is currently no way to handle this.
        DateTime timeStamp = Time.CurrentTime();
        // One label covers the whole alert and names only the first trigger. For IDs "A1","B2" it
        // is "Alert-With-A1", and for an empty list it is just "Alert".
        string interactionID = "Alert" + (interactionIDs.Count > 0 ? "-With-" + interactionIDs[0] : "");

        string messageKey = null;
        // The email is queued once, before the loop. Every alert record below points at this same
        // messageKey, so recipients get one message however many interactions triggered it. With
        // no IDs the email still goes out but no alert record is made.
        if (!InteractionComposition._QueueSmtpMessage(mailbox, replyTo, destEmail, null, null, subject, body, 
            bodyHtml, null, null, null, null, interactionID,
            ref messageKey, ierror, context)) return false;

        foreach (string triggeringInteractionID in interactionIDs)
        {
          // load the indicated interaction
          Interaction triggerInteraction = null;
          if (!context.tenant.interactions.LookForInteraction(triggeringInteractionID, ref triggerInteraction, ierror, context)) return false;

          // make a new alert interaction
          Interaction alertInteraction = null;
          if (!InteractionComposition._MakeCompositionFull(
            triggerInteraction.Customer.contactID, triggerInteraction.topicID, triggerInteraction, 
            context.tenant.statuses.statusSent, context.tenant.interactionTypes.typeAlert, 
            null, subject, body, null,
            null, timeStamp, null, null, descriptionCode, -1, 
            ref alertInteraction, ierror, context)) return false;

          // send the email and set the interaction data.
          if (!alertInteraction.composition.MakeSent(
            messageKey, replyTo, destEmail, null, null, 
            this.GetID(), false, ierror, context)) return false;

          // The alert interaction made for the trigger is added to compositions.
          compositions.Add(alertInteraction);
        }

        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }

    // send an agent notification to a list of recipients
    // the hit for loading the list is incurred each time this method is called.
    public bool SmtpSendAgentNotification(
      FormMaker.Block arguments_,
      Interaction question, 
      Mailbox mailbox, 
      string recipientList,
      Contact callingAgent, 
      string descriptionCode,
      IError ierror, 
      Context caller
    )    
    {
      Context context = new Context(caller, ref nameSmtpSendNotification, $"Auto Response {responseID}");

      try
      {
        Tenant tenant = context.tenant;

        // load data that might have changed.
        if (!context.connection.CheckRefresh(ierror, context,
          tenant.interactionTypes)) return false;

        // get the customer preferred agents
        if (recipientList == null)
        {
          // initialize with the intended recipient (if any).
          Contact.List recipients = new Contact.List();
          // An assigned agent takes priority; likely agents are looked up only when nothing is
          // assigned.
          if (question.assignedToID.NotEmpty())
          {
            // user any existing recipient
            Contact assignedTo = null;
            if (!tenant.contacts.LookForContact(question.assignedToID, ref assignedTo, ierror, context)) return false;

            recipients.Add(assignedTo);
          }
          // or look up the list of potential agents.
          else
          {
            // look for intended intended recipients for likely agents.
            if (!tenant.agents.FindForInteraction(question.interactionID, ref recipients, ierror, context)) return false;
          }

          // if there is no one to send it to, then assume the topic is not assigned to an agent.
          if (recipients.Count < 1) return true;

          // An empty recipient set returns true with nothing sent and no interaction made.
          if (!tenant.contacts.CreateRecipientList(recipients, true, ref recipientList, ierror, context)) return false;

          // this should never happen
          if (recipientList.Length < 1) return true;
        }

        // values that will be reused
        string replyTo = mailbox.PrettyReplyTo(this.noReply);

        // create a forward guid when a forwarding link is used.
        string forwardGuid = ""; // blank if external forward is off.
        if (!iServiceInteractionsForwardExternalGet.SingleOrNoResultString(
          context.connection, question.StringID(), 
          ref forwardGuid, ierror, context)) return false;

        // blank is  not the same as null.
        forwardGuid = forwardGuid??"";

        // Reply-To instead of From is set so that threading does not confuse notificaitons with questions.
        string customerEmail = null;
        if (!question.SourceEmail(ref customerEmail, ierror, context)) return false;

        string notifyID = null;
        // The ID is made before the subject so it can be embedded as a reference, and it is then
        // handed to SmtpSend by ref.
        if (!Interactions.MakeInteractionBaseID(
            question.Customer.contactID, question.topicID, question, Time.CurrentTime(),
            tenant.statuses.statusSent, tenant.interactionTypes.typeAgentNotification, null, null, descriptionCode, -1, ref notifyID, 
            ierror, context)) return false;

        // this is used to bold the subject and indicate no new mail
        string existingSubject = null;
        if (!question.GetSubject(ref existingSubject, ierror, context)) return false;
        existingSubject = existingSubject ?? "";

        // guarantee references and In-Reply-To
        string referenceID = question.threadID??question.interactionID;

        // remove any reference elements
        if (!MessageParse.Subject.RemoveReference(ref existingSubject, ierror, context)) return false;

        // add it back as a reference, but after a potential "Re:" prefix
        if (!MessageParse.Subject.AddReferenceAfterRe(ref existingSubject, referenceID, notifyID, ierror, context)) return false;

        // form the actual subject.
        string newSubject = this.subject + existingSubject;

        // Read from the caller's arguments, because the copy made below only adds locals.
        var formWebsiteID = arguments_.GetLocal<string>("formWebsiteID");

        // Make the forward URL
        string forwardUrl = "";
        if (!Websites.GetUrlForwardExternal(formWebsiteID, question.segmentID, ref forwardUrl, ierror, context)) return false;
        forwardUrl = forwardUrl??"";

        // records are read during output generation
        if (!context.connection.CheckRefresh(ierror, context,
          question.Customer, question.Customer.properties)) return false;

        // establish all the form local variables
        FormMaker.Block args = new FormMaker.Block(arguments_);

        // fetch all the user's accesible segments
        StringSet accessibleSegmentIDs = new StringSet();
        // Agent notices get every segment ID of the tenant. Customer-facing sends use only the
        // contact's memberships.
        if (!tenant.segments.GetAllSegmentIDs(accessibleSegmentIDs, ierror, context)) return false;

        // set things up for the customer data in the hbtm.
        args.SetLocal<Contact>("customer", question.Customer);
        args.SetLocal<string>("customerEmail", customerEmail);
        args.SetLocal<StringSet>("accessibleSegmentIDs", accessibleSegmentIDs);

        args.SetLocal<string>("notifyID", notifyID);

        args.SetLocal<Interaction>("question", question);

        args.SetLocal<string>("forwardUrl", forwardUrl);
        args.SetLocal<string>("forwardGuid", forwardGuid);
        // form locals passed in (arguments parameter) are not used. e.g. answer, note, question assigner ...

        Interaction composition = null;
        // Passing question.interactionID as the copy source forwards the original email and its
        // attachments to the agents. A null type and isToCustomer false mark this as an internal
        // send.
        if (!SmtpSend(args, question.Customer, question.topicID, question, null, mailbox, 
          newSubject, recipientList, replyTo,
          question.interactionID, false, callingAgent, descriptionCode, ref notifyID, ref composition, 
          ierror, context)) return false;

        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }

    public bool SmtpSendCreation(
      FormMaker.Block arguments_,
      Interaction interaction, 
      string mailboxID,
      Contact contact, string emailAddress,
      Contact callingAgent, 
      string descriptionCode,
      IError ierror, 
      Context caller
    )
    {
      Context context = new Context(caller, ref nameSmtpSendCreation, $"Contact Creation Notify {responseID}");

      try
      {
        Mailbox mailbox = null;
        if (!context.tenant.mailboxes.LoadMailbox(mailboxID, ref mailbox, ierror, context)) return false;

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes)) return false;

        string replyTo = mailbox.PrettyReplyTo(this.noReply);

        // Reply-To instead of From is set so that threading does not confuse notifications with questions.
        // address were validated to be safe in ContactDetails.Validate

        // records are read during output generation
        if (!context.connection.CheckRefresh(ierror, context,
          contact, contact.properties)) return false;

        // fetch the list of accessible segments (regardless of whether they are allowed).
        StringSet accessibleSegmentIDs = new StringSet();
        // Customer-facing sends expose only the segments the contact belongs to.
        if (!contact.GetMembershipList(accessibleSegmentIDs, ierror, context)) return false;

        // establish all the form local variables
        SolriVan.Shared.iService.Objects.FormMaker.Block args = new SolriVan.Shared.iService.Objects.FormMaker.Block(arguments_);

        args.SetLocal<Interaction>("question", interaction);
        // The form sees the contact parameter as "customer", while the interaction is recorded
        // against interaction.Customer.
        args.SetLocal<Contact>("customer", contact);
        args.SetLocal<string>("customerEmail", emailAddress);
        args.SetLocal<StringSet>("accessibleSegmentIDs", accessibleSegmentIDs);
        // form locals passed in (arguments parameter) are not used. e.g. answer, note, question assigner ...

        string notifyID = null;
        Interaction composition = null;
        // The template subject is used as is, with nothing appended. notifyID is null, so SmtpSend
        // makes the interaction ID.
        if (!SmtpSend(args, interaction.Customer, interaction.topicID, interaction, context.tenant.interactionTypes.typeContactCreation, 
          mailbox, subject, emailAddress, replyTo,
          null, true, callingAgent, descriptionCode, ref notifyID, ref composition, ierror, context)) return false;

        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }

    public bool SmtpSendAcknowledgment(
      FormMaker.Block arguments_,
      Interaction interaction,
      Mailbox mailbox,
      string emailAddress,
      Contact callingAgent,
      string descriptionCode,
      IError ierror,
      Context caller
    )
    {
      Context context = new Context(caller, ref nameSmtpSendAcknowledgment, $"Auto Response {responseID}");

      try
      {
        Tenant tenant = context.tenant;

        // load data that might have changed.
        if (!context.connection.CheckRefresh(ierror, context,
          tenant.interactionTypes)) return false;

        // Reply-To instead of From is set so that threading does not confuse notifications with questions.
        string subject = null;
        if (!interaction.GetSubject(ref subject, ierror, context)) return false;
        // A null interaction subject concatenates as empty, leaving only the template subject.
        string newSubject = this.subject + subject;

        string replyTo = mailbox.PrettyReplyTo(this.noReply);

        // records are read during output generation
        if (!context.connection.CheckRefresh(ierror, context,
          interaction.Customer, interaction.Customer.properties)) return false;

        // fetch the list of accessible segments (regardless of whether they are allowed).
        StringSet accessibleSegmentIDs = new StringSet();
        if (!interaction.Customer.GetMembershipList(accessibleSegmentIDs, ierror, context)) return false;

        // establish all the form local variables
        SolriVan.Shared.iService.Objects.FormMaker.Block args = new SolriVan.Shared.iService.Objects.FormMaker.Block(arguments_);

        args.SetLocal<Interaction>("question", interaction);
        args.SetLocal<Contact>("customer", interaction.Customer);
        args.SetLocal<string>("customerEmail", emailAddress);
        args.SetLocal<StringSet>("accessibleSegmentIDs", accessibleSegmentIDs);
        // form locals passed in (arguments parameter) are not used. e.g. answer, note, question assigner ...

        string notifyID = null;
        Interaction composition = null;
        // No attachments are copied into an acknowledgment, and it is recorded as an automatic
        // response to the customer.
        if (!SmtpSend(args, interaction.Customer, interaction.topicID, interaction, context.tenant.interactionTypes.typeAutoResponse, 
          mailbox, newSubject, emailAddress, replyTo,
          null, true, callingAgent, descriptionCode, ref notifyID, ref composition, ierror, context)) return false;

        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }

    public bool SmtpSendExternalAgent(
      Block arguments_,
      Interaction interaction,
      Interaction unsentResponse,
      Mailbox mailbox,
      Contact assigningAgent,
      string descriptionCode,
      StringSet accessibleSegmentIDs,
      string externalAddress,
      string forwardGuid,
      IError ierror,
      Context caller
    )
    {
      Context context = new Context(caller, ref nameSmtpSendExternalAgent, $"Auto Response {responseID}");

      try
      {
        // load data that might have changed.
        if (!context.connection.CheckRefresh(ierror, context,
          context.tenant.interactionTypes)) return false;

        string replyTo = mailbox.PrettyReplyTo(this.noReply);

        // Make a notification interaction for the original asker's record
        string question = null;
        if (!interaction.GetSubject(ref question, ierror, context))
          return false;
        // Normalized so that the concatenation below never depends on a null subject.
        question = question ?? "";

        string newSubject = subject + question;

        // customer information may not be loaded!
        string notifyID = null;
        if (!Interactions.MakeInteractionBaseID(
            interaction.Customer.contactID, interaction.topicID, interaction, Time.CurrentTime(),
            context.tenant.statuses.statusSent, context.tenant.interactionTypes.typeExternalAgentNotification, null, null, descriptionCode, -1, 
            ref notifyID, ierror, context)) return false;

        string customerEmail = null;
        // A missing source address also makes this return false, so no notice goes out without a
        // customer email.
        if (!interaction.SourceEmail(ref customerEmail, ierror, context) || customerEmail == null) return false;

        // Make the forward URL
        string forwardUrl = "";
        if (!Websites.GetUrlForwardExternal(arguments_.GetLocal<string>("formWebsiteID"), interaction.segmentID, ref forwardUrl, ierror, context)) return false;
        forwardUrl = forwardUrl??"";

        // establish all the form local variables
      FormMaker.Block args = new FormMaker.Block(arguments_);

        // The form gets every segment ID of the tenant only when the caller passes no set.
        if (accessibleSegmentIDs == null)
        {
          accessibleSegmentIDs = new StringSet();
          if (!context.tenant.segments.GetAllSegmentIDs(accessibleSegmentIDs, ierror, context)) return false;
        }

        args.SetLocal<Contact>("customer", interaction.Customer);
        args.SetLocal<string>("customerEmail", customerEmail);
        args.SetLocal<StringSet>("accessibleSegmentIDs", accessibleSegmentIDs);
        args.SetLocal<string>("notifyID", notifyID);

        args.SetLocal<Interaction>("question", interaction);
        args.SetLocal<string>("forwardUrl", forwardUrl);
        args.SetLocal<string>("forwardGuid", forwardGuid);
        // form locals passed in (arguments parameter) are not used. e.g. note, question assigner ...

        // answer is an interaction to respond to rather than the answer to a question being asked.
        args.SetLocal<Interaction>("answer", unsentResponse);

        Interaction composition = null;
        // The interaction's email and attachments are copied to the external address, and the send
        // is marked as not to the customer.
        if (!SmtpSend(args, interaction.Customer, interaction.topicID, interaction, null, 
          mailbox, newSubject, externalAddress, replyTo, 
          interaction.interactionID, false, assigningAgent, descriptionCode, ref notifyID, 
          ref composition, ierror, context)) return false;

        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }

    public bool SmtpSendSecureEmailNotification(
      FormMaker.Block arguments_,
      bool isMassUpdate, 
      string customerID, 
      string destEmail,
      Mailbox mailbox, 
      Interaction composition, 
      Contact callingAgent, 
      string descriptionCode, 
      StringSet accessibleSegmentIDs,      
      IError ierror, 
      Context caller
    )
    {
      Context context = new Context(caller, ref nameSmtpSendSecureEmailNotification, "Send Notification");

      try
      {
        if (mailbox == null)
        {
          // Without a mailbox from the caller, the one for the composition's segment is used.
          if (!Interaction._GetInteractionMailbox(composition, composition.segmentID, ref mailbox, ierror, context)) return false;
        }

        // A user error returns true with nothing sent. The caller reads the problem from ierror
        // rather than from the return value.
        if (ierror.HaveUserError()) return true;

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes)) return false;

        // A reply-to address is required because the notice is sent with the mailbox's reply-to.
        if (mailbox.replyTo == null || mailbox.replyTo.Length < 1)
        {
          return ierror.UserError(context, "Mailbox Reply-To: setting is not configured. ID: {0}", mailbox.mailboxID);
        }

        using (SubContext infoContext = new SubContext(context, $"Auto Response {responseID}"))
        {
          // get the contact's address from the customer information of the triggering interaction that caused the request to be issued
          Segment segment = null;
          if (!context.tenant.segments.LoadSegment(composition.segmentID, ref segment, ierror, context)) return false;

          // validate the destination email address using the same rules as contact emails.
          if (isMassUpdate && destEmail == "" && !composition.SourceEmail(ref destEmail, ierror, context)) return false;

          if (!Contacts.ValidateEmailAddress(destEmail, customerID, ierror, context)) return false;

          // An address rejected by validation stops the send but still returns true, in the same
          // way as above.
          if (ierror.HaveUserError()) return true;

          // establish all the form local variables
          SolriVan.Shared.iService.Objects.FormMaker.Block args = new SolriVan.Shared.iService.Objects.FormMaker.Block(arguments_);
          args.SetLocal<string>("customerID", customerID);
          args.SetLocal<string>("customerEmail", destEmail);
          args.SetLocal<StringSet>("accessibleSegmentIDs", accessibleSegmentIDs);
          args.SetLocal<Interaction>("answer", composition);
          // form locals passed in (arguments parameter) are not used. e.g. answer, note, question assigner ...

          string notifyID = null;
          Interaction notifyComposition = null;
          // Sent with the template subject unchanged and recorded as a notification to the
          // customer about the composition.
          if (!SmtpSend(args, composition.Customer, composition.topicID, composition, context.tenant.interactionTypes.typeNotification, 
              mailbox, subject, destEmail, mailbox.PrettyReplyTo(this.noReply), 
              null, true, callingAgent, descriptionCode, ref notifyID, ref notifyComposition, ierror, context)) return false;
        }

        return true;
      }
      catch (Exception caughtException)
      {
        return ierror.ExceptionError(context, caughtException);
      }
    }
  }
}
