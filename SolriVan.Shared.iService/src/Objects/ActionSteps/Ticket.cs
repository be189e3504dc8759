/*
 * Builds either an agent ticket or a customer "ask a question" interaction from a configured
 * action step. Encode and Decode write the step's fields to and read them back from a text block
 * framed by $step(ticket)$ and $endstep$. Execute resolves those fields against the run's inputs
 * and results, validates them, picks a path, and calls CreateTicket or CreateAskAQuestion, which
 * check properties, create the composition, attach the question, set message and case properties,
 * finalize, run the topic's filter, ensure segment membership and send mail. ActionsActionTicket
 * is the editor-side shape: Wrap fills it from a step, and Validate normalizes it into a new step.
 * Failures from called code return false, while user errors are recorded in ierror and the method
 * returns true, so each step checks HaveUserError after a successful call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using SolriVan.Shared.iService.Objects.AgentEmail;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  /// <summary>
  /// Most string fields hold configured text rather than final values. Execute passes each
  /// non-empty one through Forms.FormInputFinalize, or through the topic and interaction lookups,
  /// to get the value for the current run.
  /// </summary>
  public class Ticket : Base, Action.IActionStep
  {
    public static Ticket.ActionsActionTicket wrapperType;
    /// <summary>
    /// When non-empty, Execute fills the whole AgentEmailCreateDetails from this first, and any
    /// individual field set below then overwrites the matching part. It also relaxes the
    /// required-field checks in ActionsActionTicket.Validate.
    /// </summary>
    public string fullDetails;
    public string _parentID;
    /// <summary>
    /// Names the property group whose message-level and case-level properties are added to the new
    /// interaction. Execute and Validate both trim it and lower-case it.
    /// </summary>
    public string groupName;
    /// <summary>
    /// True takes the CreateTicket path, which needs a logged-in agent. False takes the
    /// CreateAskAQuestion path. An action read from fullDetails can override it for a single run.
    /// </summary>
    public bool isTicketNotAskAQuestion;
    public string _contactID;
    public string _emailAddress;
    /// <summary>
    /// Comma-separated list. Execute splits it, trims each entry and drops empty entries.
    /// </summary>
    public string _tags;
    public string _topicID;
    public string _subject;
    public string _bodyHtml;
    public string _note;
    public string _assignToID;
    /// <summary>
    /// Key under which the new interaction's ID is saved into the run's results once creation
    /// succeeds.
    /// </summary>
    public string resultName;

    private static string nameEncode = "Encode";
    public bool Encode(StringBuilder encoded,
                       IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        // The parameter names written here must match the names Decode compares against.
        // validateAvailability is not written, so a decoded step keeps its default of true.
        encoded.AppendLine("$step(ticket)$");

        EncodeParameter(encoded, "fullDetails", this.fullDetails);
        EncodeParameter(encoded, "contactID", this._contactID);
        EncodeParameter(encoded, "emailAddress", this._emailAddress);
        EncodeParameter(encoded, "tags", this._tags);
        EncodeParameter(encoded, "topicID", this._topicID);
        EncodeParameter(encoded, "subject", this._subject);
        EncodeParameter(encoded, "bodyHtml", this._bodyHtml);
        EncodeParameter(encoded, "note", this._note);
        EncodeParameter(encoded, "assignToID", this._assignToID);
        EncodeParameter(encoded, "resultName", this.resultName);
        EncodeParameter(encoded, "groupName", this.groupName);
        EncodeParameter(encoded, "parentID", this._parentID);
        // A bool formats as "True" or "False" here, and Decode turns that text back into a bool
        // through FormSubmitter.IsChecked.
        encoded.AppendFormat("isTicketNotAskAQuestion:{0}\r\n",
                             this.isTicketNotAskAQuestion);

        encoded.AppendLine("$endstep$");

        return (true);
      }
      catch (Exception e)
      {
        // The result of ExceptionError becomes Encode's return value, so the caller sees whatever
        // outcome ierror decides for an exception.
        return (ierror.ExceptionError(context, e));
      }
    }

    private static string nameDecode = "Decode";
    public bool Decode(string encoded,
                       IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        List<string> names = new List<string>();
        List<string> values = new List<string>();

        // The base Decode splits the block into two parallel lists, and the loop reads entry i
        // from each list as one name/value pair.
        Decode(encoded, names, values);

        for (int scan = 0, scanEnd = names.Count; scan < scanEnd; scan++)
        {
          string name = names[scan];
          string value = values[scan];

          // Names are matched through Compare.Comp, and unmatched names are ignored. A "body"
          // entry is plain text: it is turned into HTML and stored in _bodyHtml. When both
          // "bodyHtml" and "body" appear, whichever comes later in the block wins.
          if (Compare.Comp(name, "fullDetails"))
            this.fullDetails = value;
          else if (Compare.Comp(name, "contactID"))
            this._contactID = value;
          else if (Compare.Comp(name, "emailAddress"))
            this._emailAddress = value;
          else if (Compare.Comp(name, "tags"))
            this._tags = value;
          else if (Compare.Comp(name, "topicID"))
            this._topicID = value;
          else if (Compare.Comp(name, "subject"))
            this._subject = value;
          else if (Compare.Comp(name, "bodyHtml"))
            this._bodyHtml = value;
          else if (Compare.Comp(name, "note"))
            this._note = value;
          else if (Compare.Comp(name, "assignToID"))
            this._assignToID = value;
          else if (Compare.Comp(name, "resultName"))
            this.resultName = value;
          else if (Compare.Comp(name, "groupName"))
            this.groupName = value;
          else if (Compare.Comp(name, "parentID"))
            this._parentID = value;
          else if (Compare.Comp(name, "isTicketNotAskAQuestion"))
            this.isTicketNotAskAQuestion = Sample.FormSubmitter.IsChecked(value);
          else if (Compare.Comp(name, "body"))
            this._bodyHtml = Message.CreateHtmlBody(value);
        }

        return (true);
      }
      catch (Exception e)
      {
        return (ierror.ExceptionError(context, e));
      }
    }

    /// <summary>
    /// Passed only to CreateTicket, where it is handed to Agents.CheckCanAssign when an assignee is
    /// given.
    /// </summary>
    public bool validateAvailability = true;

    private static string nameExecute = "Execute";
    /// <summary>
    /// Runs the step: it reads run state from the argument block, builds an AgentEmailCreateDetails
    /// from the configured fields, validates it, then creates a ticket or an ask-a-question
    /// interaction. It records the new ID under resultName. descriptionCode may be null, and each
    /// path then falls back to the tenant's default code for that path.
    /// </summary>
    public bool Execute(SolriVan.Shared.iService.Objects.FormMaker.Block arguments,
                        string descriptionCode,
                        IError ierror, Context caller)
    {
      Context
        context = new Context(caller, ref Ticket.nameExecute, "Ticket/AAQ");
      Contact callingAgent;
      AccessRights.Right.List accessRights;
      StringTable<string> results;
      string websiteID;
      Hashtable<string, ContactFindCreate.CreatedContact> createdContacts;
      StringTable<string> inputs;
      List<AttachmentUpload> uploads;

      try
      {
        // callingAgent and websiteID are read as locals of the block, while the shared collections
        // (access rights, results, contacts created earlier in the run, inputs and uploads) are
        // read with MakeValue.
        callingAgent = arguments.GetLocal<Contact>("callingAgent");
        accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");
        results = arguments.MakeValue<StringTable<string>>("results");
        websiteID = arguments.GetLocal<string>("websiteID");
        createdContacts = arguments.MakeValue<Hashtable<string, ContactFindCreate.CreatedContact>>("createdContacts");
        inputs = arguments.MakeValue<StringTable<string>>("inputs");
        uploads = arguments.MakeValue<List<AttachmentUpload>>("uploads");

        // When an earlier step has already recorded a user error, nothing is created. Returning
        // true lets that error be reported rather than treating this as an infrastructure failure.
        if (ierror.HaveUserError())
          return (true);

        AgentEmailCreateDetails ticketInteraction = new AgentEmailCreateDetails();

        // fullDetails is applied before the individual fields so that any of them configured on
        // the step takes precedence over the same value inside it.
        if (CompareID.NotEmpty(this.fullDetails))
        {
          if (!Forms.FormInputFinalizeObj(fullDetails, inputs, results, ref ticketInteraction, ierror, context))
            return (false);
        }

        // Uploads always come from the run's block, replacing any that fullDetails may have set.
        ticketInteraction.uploads = uploads;

        if (CompareID.NotEmpty(this._emailAddress))
          if (!(Forms.FormInputFinalize(this._emailAddress, inputs, results, ref ticketInteraction.destEmail, ierror, context)))
            return (false);  // infrastructure error

        if (CompareID.NotEmpty(this._assignToID))
          if (!(Forms.FormInputFinalize(this._assignToID, inputs, results, ref ticketInteraction.assignToAgentID, ierror, context)))
            return (false);  // infrastructure error

        if (CompareID.NotEmpty(this._contactID))
          if (!(Forms.FormInputFinalize(this._contactID, inputs, results, ref ticketInteraction.contactID, ierror, context)))
            return (false);  // infrastructure error

        if (CompareID.NotEmpty(this._subject))
          if (!(Forms.FormInputFinalize(this._subject, inputs, results, ref ticketInteraction.subject, ierror, context)))
            return (false);  // infrastructure error

        if (CompareID.NotEmpty(this._note))
          if (!(Forms.FormInputFinalize(this._note, inputs, results, ref ticketInteraction.note, ierror, context)))
            return (false);  // infrastructure error

        // Topic and parent IDs are copied raw here. FormInputTopic and FormInputInteraction
        // resolve them against inputs and results further down.
        if (CompareID.NotEmpty(this._topicID))
          ticketInteraction.topicID = this._topicID;

        if (CompareID.NotEmpty(this._parentID))
          ticketInteraction.inResponseToID = this._parentID;

        if (CompareID.NotEmpty(this._tags))
        {
          string tagsAsOne = "";

          if (!(Forms.FormInputFinalize(this._tags, inputs, results, ref tagsAsOne, ierror, context)))
            return (false);  // infrastructure error

          // Example: "a, b,,c " splits into "a", " b", "" and "c ". After trimming and removing
          // empty entries the tag list is "a", "b", "c".
          List<string> tagList = new List<string>(tagsAsOne.Split(','));

          SolriVan.String.Replace<string>(tagList, delegate(string tag)
                                                   {
                                                     return (tag.Trim());
                                                   });

          tagList.RemoveAll(delegate(string tag)
                            {
                              return (tag.Length < 1);
                            });

          ticketInteraction.tags = tagList.ToArray();
        }

        //
        // VERIFY PARAMETERS
        //

        ticketInteraction.destEmail = String.NotNull(ticketInteraction.destEmail).Trim();
        // assignToAgentID keeps null as "no assignee", which later skips assignee evaluation and
        // assignment validation. The other fields are forced non-null so the length checks below
        // cannot fail on null.
        ticketInteraction.assignToAgentID = String.TrimOrNull(ticketInteraction.assignToAgentID);
        ticketInteraction.contactID = String.NotNull(ticketInteraction.contactID).Trim();
        ticketInteraction.subject = String.NotNull(ticketInteraction.subject).Trim();
        ticketInteraction.note = String.NotNull(ticketInteraction.note);

        // Normalized the same way Validate stores the group name, so a stored name and a name
        // given through fullDetails are looked up alike.
        string groupName = String.NotNull(this.groupName).Trim().ToLower();

        //
        // VALIDATE BODY
        //

        if (!(ticketInteraction.MakeBodyFromAction(arguments, this._bodyHtml, BoolQ.IsFalse(ticketInteraction.autoGenerateHtmlIfMising), ierror, context)))
          return (false);  // infrastructure error

        //
        // VALIDATE USER INPUT
        //

        if (ierror.HaveUserError())
          return (true);

        // Subject and email are checked only after every source (fullDetails, configured fields
        // and the body builder) has had a chance to supply them.
        if (ticketInteraction.subject.Length < 1)
          return (ierror.UserError(context, "Subject can not be blank."));

        if (ticketInteraction.destEmail.Length < 1)
          return (ierror.UserError(context, "Email address can not be blank."));

        Contact callingContact = null;

        // Resolves contactID to the customer contact. That contact becomes the customer on the
        // ask-a-question path.
        if (!EvaluateContact(ticketInteraction.contactID, ticketInteraction.contactID, "Contact", ref callingContact,
                                                                                ierror, context))
          return (false);  // infrastructure error

        if (ierror.HaveUserError())
          return (true);

        // Checks destEmail against the contact ID before the topic or parent interaction is
        // loaded.
        if (!(Contacts.ValidateLogin(ticketInteraction.destEmail, ticketInteraction.contactID, ierror, context)))
          return (false);  // infrastructure error

        if (ierror.HaveUserError())
          return (true);

        Topic topic = null;

        // Both creation paths read topic.segmentID and topic.topicID, so the topic must resolve
        // here.
        if (!(Forms.FormInputTopic(ticketInteraction.topicID, inputs, results, ref topic, ierror, context)))
          return (false);  // infrastructure error

        if (ierror.HaveUserError())
          return (true);

        Interaction inResponseTo = null;

        // A blank inResponseToID is handed over as is, and inResponseTo may come back null. The
        // creation methods test it for null before reading its threadID.
        if (!(Forms.FormInputInteraction(ticketInteraction.inResponseToID, true, inputs, results, ref inResponseTo, ierror, context)))
          return (false);  // infrastructure error

        if (ierror.HaveUserError())
          return (true);

        //
        // CREATE TICKET
        //

        Interaction composition = null;

        // With no matching group, no properties are added. The same group is asked twice: false
        // fills the message-level list, and true fills the case-level list.
        SolriVan.Shared.iService.Objects.FormMaker.FormMaker.PropertyGroup agentPropertyGroup
          = SolriVan.Shared.iService.Objects.FormMaker.FormMaker.GetPropertyGroup(groupName, arguments);
        List<Properties.SetProperty> globalProperties = new List<Properties.SetProperty>();

        if ((agentPropertyGroup != null) && (!agentPropertyGroup.InteractionProperties(globalProperties, false, ierror, context)))
          return (false);  // infrastructure error

        ticketInteraction.properties.AddRange(globalProperties);

        List<Properties.SetProperty> caseProperties = new List<Properties.SetProperty>();

        if ((agentPropertyGroup != null) && (!agentPropertyGroup.InteractionProperties(caseProperties, true, ierror, context)))
          return (false);  // infrastructure error

        ticketInteraction.caseProperties.AddRange(caseProperties);

        // The action read from the full creation parameters overrides the checkbox setting for
        // this run only; the step object keeps its configured value. With no action given, the
        // configured flag decides the path.
        bool isTicketNotAskAQuestion = this.isTicketNotAskAQuestion;

        if (ticketInteraction.action == AgentEmailAction.TICKET)
          isTicketNotAskAQuestion = true;
        else if (ticketInteraction.action == AgentEmailAction.ASK_A_QUESTION)
          isTicketNotAskAQuestion = false;

        // Ask-a-question path. No logged-in agent is required, and the accessible segments come
        // from the website instead of an agent's access.
        if (!isTicketNotAskAQuestion)
        {
          // CREATE AAQ

          Website thisWebsite = null;

          // The website's segments become the accessible segment set used for property checks and
          // finalization on this path.
          if (!context.tenant.websites.LoadWebsite(websiteID, ref thisWebsite, ierror, context))
            return (false); // infrastructure error

          StringSet segments = new StringSet();

          segments.Add(thisWebsite.segmentIDs);

          // Looks up the record for a contact created earlier in this run, keyed by contact ID.
          // CreateAskAQuestion uses it to decide whether a welcome message is still owed.
          ContactFindCreate.CreatedContact createdContact = createdContacts[ticketInteraction.contactID];

          // The tenant's description codes are refreshed before their default is read, so the code
          // reflects current tenant data.
          if (descriptionCode == null)
          {
            if (!context.connection.CheckRefresh(ierror, context, context.tenant.descriptionCodes))
              return (false); // infrastructure error

            descriptionCode = context.tenant.descriptionCodes.codeAskAQuestion.codeID;
          }

          // callingContact, resolved from contactID above, is passed as the customer who authors
          // the question.
          if (!(Ticket.CreateAskAQuestion(arguments, websiteID,
                                          topic.segmentID, topic.topicID, ticketInteraction.destEmail, inResponseTo, ticketInteraction.tags,
                                          ticketInteraction.subject,
                                          ticketInteraction.bodyHtml, ticketInteraction.note,
                                          ticketInteraction.properties, ticketInteraction.caseProperties, ticketInteraction.uploads,
                                          descriptionCode, ticketInteraction.magic,
                                          callingContact, segments, accessRights, createdContact,
                                          ref composition, ierror, context)))
            return (false);  // infrastructure error
        }
        else
        {
          // The ticket path is agent-only, so a run with no calling agent ends with a user error
          // before anything is created.
          if (callingAgent == null)
            return (ierror.UserError(context, "Must be logged in."));

          StringSet callingContactSegmentAccess = new StringSet();

          // The agent's full segment access, not the website's segments, limits what the ticket
          // may use on this path.
          if (!callingAgent.GetAllSegmentAccess(callingContactSegmentAccess, ierror, context))
            return (false); // infrastructure error

          Contact assignTo = null;

          // The assignee is evaluated only when one was configured or supplied. A user error from
          // that evaluation stops the run before creation.
          if ((ticketInteraction.assignToAgentID != null)
              && (!EvaluateContact(ticketInteraction.assignToAgentID, ticketInteraction.assignToAgentID,
                                                                                     "Assign To Agent", ref assignTo, ierror, context)))
            return (false);  // infrastructure error

          if (ierror.HaveUserError())
            return (true);

          // Same fallback as the other path, but using the tenant's create-ticket code.
          if (descriptionCode == null)
          {
            if (!context.connection.CheckRefresh(ierror, context, context.tenant.descriptionCodes))
              return (false); // infrastructure error

            descriptionCode = context.tenant.descriptionCodes.codeCreateTicket.codeID;
          }

          if (!(Ticket.CreateTicket(arguments, websiteID,
                                    ticketInteraction.contactID, ticketInteraction.destEmail,
                                    inResponseTo,
                                    topic.segmentID, topic.topicID, ticketInteraction.tags,
                                    ticketInteraction.subject, BoolQ.TrueOrNone(ticketInteraction.addSubjectRefNum),
                                    ticketInteraction.body,
                                    ticketInteraction.bodyHtml, BoolQ.IsFalse(ticketInteraction.autoGenerateHtmlIfMising),
                                    ticketInteraction.note, ticketInteraction.properties, ticketInteraction.caseProperties, ticketInteraction.uploads,
                                    ticketInteraction.assignToAgentID, this.validateAvailability,
                                    descriptionCode, ticketInteraction.magic,
                                    callingAgent, callingContactSegmentAccess, accessRights, ref composition, ierror, context)))
            return (false); // infrastructure error
        }

        // composition stays null when creation stopped on a user error before an interaction
        // existed, so no result is saved in that case.
        if ((composition != null)
            && (!Base.SaveResult(this.resultName, composition.interactionID, results, ierror, context)))
          return (false); // infrastructure error

        return (true);
      }
      catch (Exception e)
      {
        return (ierror.ExceptionError(context, e));
      }
    }

    private static string nameCreateAskAQuestion = "CreateAskAQuestion";
    /// <summary>
    /// Creates a question authored by the customer. Both property lists are checked before anything
    /// is written. Then it creates the composition as unassigned, attaches the question, applies
    /// message and case properties, finalizes, and runs the topic's ask-a-question filter if one is
    /// set. After the filter it ensures the customer belongs to the final topic's segment and sends
    /// the welcome, acknowledgement and agent notification messages.
    /// </summary>
    public static bool CreateAskAQuestion(SolriVan.Shared.iService.Objects.FormMaker.Block arguments_, string websiteID,
                                          string segmentID, string topicID, string destEmail, Interaction inResponseTo,
                                          string[] tags, string subject, string bodyHtml, string note,
                                          List<Properties.SetProperty> properties, List<Properties.SetProperty> caseProperties,
                                          List<AttachmentUpload> uploads, 
                                          string descriptionCode, int magic, SolriVan.Shared.iService.Objects.Contact customer,
                                          StringSet accessibleSegmentIDs, AccessRights.Right.List accessRights,
                                          ContactFindCreate.CreatedContact createdContact,
                                          ref Interaction composition,
                                          IError ierror, Context caller)
    {
      Context context = new Context(caller, ref Ticket.nameCreateAskAQuestion, "Ask A Question");

      try
      {
        // interactionTypes and statuses are refreshed before statusUnassigned and typeAskAQuestion
        // are read for CreateComposition.
        if (!(context.connection.CheckRefresh(ierror, context,
                                              context.tenant.interactionTypes,
                                              context.tenant.statuses)))
          return (false); // infrastructure error

        // The block's calling agent is used only for the property checks. Elsewhere the customer
        // acts as the author.
        Contact callingAgent = arguments_.GetLocal<Contact>("callingAgent");

        // Both checks run before the composition is created, so a property user error leaves
        // nothing behind.
        if (!InteractionProperties.CheckMessageProperties(null, topicID, customer.contactID, callingAgent,
                                                          Interaction.Kind.Question, false, properties,
                                                          accessibleSegmentIDs, ierror, context))
          return (false); // infrastructure error

        if (ierror.HaveUserError())
          return (true);

        if (!(InteractionCase.CheckThreadProperties((inResponseTo != null) ? inResponseTo.threadID : null,
                                                    topicID, customer.contactID, callingAgent, false, caseProperties,
                                                    accessibleSegmentIDs, ierror, context)))
          return (false); // infrastructure error

        if (ierror.HaveUserError())
          return (true);

        if (!(InteractionComposition.CreateComposition(subject, null, bodyHtml, note, uploads, true, customer.contactID,
                                                       inResponseTo, topicID, context.tenant.statuses.statusUnassigned,
                                                       context.tenant.interactionTypes.typeAskAQuestion, tags, null,
                                                       descriptionCode, magic, customer,
                                                       accessRights, ref composition, ierror, context)))
          return (false); // error

        if (ierror.HaveUserError())
          return (true);

        // The using scope labels every step inside it with the new interaction ID and ends when
        // the block exits.
        using (new SubContext(context, string.Concat("Interaction ", composition.interactionID)))
        {
          if (!(composition.composition.MakeQuestion(destEmail, ierror, context)))
            return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);

          if (!(InteractionProperties.SetMessageProperties(composition, properties, true, customer, ierror, context)))
            return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);

          using (new SubContext(context, string.Concat("Update Case ", composition.threadID)))
          {
            InteractionCase thisCase = null;

            // The case is found through the composition's threadID, so case properties can be set
            // only after the composition exists.
            if (!context.tenant.cases.LoadCase(composition.threadID, ref thisCase, ierror, context))
              return (false); // error

            if (!thisCase.SetThreadProperties(caseProperties, customer, ierror, context))
              return (false); // infrastructure error

            if (ierror.HaveUserError())
              return (true);
          }

          // The customer is passed as both actor and contact, and false sits where CreateTicket
          // passes onlyPlain.
          if (!(composition.FinalizeComposition(arguments_, customer, websiteID, customer.contactID, destEmail, accessibleSegmentIDs, false, ierror, context)))  // error
            return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);

          Topic topic = null;

          if (!(context.tenant.topics.LoadTopic(topicID, ref topic, ierror, context)))
            return (false); // infrastructure error

          // The filter runs only when the topic names one. It gets a copy of the block in which
          // the composition is the unnamed local and "callingAgent" is replaced by the customer,
          // so the filter sees the customer as the actor.
          if (CompareID.NotEmpty(topic.aaqFilterID))
          {
            SolriVan.Shared.iService.Objects.FormMaker.Block filterArguments
              = new SolriVan.Shared.iService.Objects.FormMaker.Block(arguments_);

            filterArguments.SetLocal<Interaction>(null, composition);
            filterArguments.SetLocal<Contact>("callingAgent", customer);

            bool stop = false;

            SolriVan.Shared.iService.Objects.Filter filter = null;

            if (!(context.tenant.filters.LoadFilter(topic.aaqFilterID, ref filter, ierror, context)))
              return (false); // infrastructure error

            if (!(filter.RunFilter(composition, filterArguments, descriptionCode, ref stop, ierror, context)))
              return (false); // infrastructure error
          }

          // Topic, topic ID and segment ID are re-read from the composition so that segment
          // membership and every message below follow the topic as it stands after filtering, not
          // the topic requested.
          topic = composition.topic;  //NOTE: There was probably a filter.
          topicID = topic.topicID;
          segmentID = topic.segmentID;

          Segment segment = null;

          if (!context.tenant.segments.LoadSegment(segmentID, ref segment, ierror, context))
            return (false); // infrastructure error

          // Membership must be loaded before segmentIDs is tested. The customer is then added to
          // the final segment when not already in it.
          if (!customer.LoadMembership(ierror, context))
            return (false); // error

          if ((!customer.segmentIDs.Has(segmentID))
              && (!customer.AddSegmentMembership(segmentID, ierror, context)))
            return (false); // error

          // destEmail is made non-null before it is used as a key. Mail to the customer goes out
          // only when the login matching destEmail exists and has type "Email". Otherwise the
          // welcome and acknowledgement are skipped, and the agent notification is still sent.
          Contact.Login loginUsedForCreation = customer.logins[String.NotNull(destEmail)];
          bool isEmailInitiated = (loginUsedForCreation != null) && (CompareID.SameID(loginUsedForCreation.type, "Email"));

          //
          // SEND WELCOME TO NEW CONTACT
          //

          if ((createdContact != null) && (!createdContact.haveSentMessage))
          {
            // haveSentMessage is set even when no welcome was sent because the question did not
            // start from email, so a later creation for the same new contact in this run sends no
            // welcome.
            if (isEmailInitiated
                && (!(segment.SmtpSendCreation(arguments_, composition, customer, destEmail, customer, descriptionCode, ierror, context))))
              return (false); // infrastructure error

            if (ierror.HaveUserError())
              return (true);

            createdContact.haveSentMessage = true;
          }

          // The acknowledgement goes to destEmail on every email-initiated question, new contact
          // or not. The agent notification follows whatever the path taken.
          if (isEmailInitiated
              && (!(segment.SmtpSendAcknowledge(arguments_, composition, null, destEmail, false, customer, descriptionCode, ierror, context))))
            return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);

          //
          // SEND NOTIFICATION TO AGENTS
          //

          if (!(segment.SmtpSendAgentNotification(arguments_, composition, null, customer, descriptionCode, ierror, context)))
            return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);
        }

        return (true);
      }
      catch (Exception e)
      {
        return (ierror.ExceptionError(context, e));
      }
    }

    private static string nameCreateTicket = "CreateTicket";
    /// <summary>
    /// Creates an agent-authored ticket. It checks properties, validates an optional assignee,
    /// creates the composition, attaches the question, applies properties and finalizes. Then it
    /// sets the status from the assignment, runs the topic's filter if found, ensures the customer
    /// is in the final segment and notifies agents. No welcome or acknowledgement is sent to the
    /// customer on this path.
    /// </summary>
    public static bool CreateTicket(SolriVan.Shared.iService.Objects.FormMaker.Block arguments_, string websiteID,
                                    string customerID, string destEmail, Interaction inResponseTo,
                                    string segmentID, string topicID,
                                    string[] tags, string subject, bool addSubjectRefNum, string body,
                                    string bodyHtml, bool onlyPlain,
                                    string note, List<Properties.SetProperty> properties, List<Properties.SetProperty> caseProperties,
                                    List<AttachmentUpload> uploads, 
                                    string assignToID, bool validateAvailability,
                                    string descriptionCode, int magic,
                                    SolriVan.Shared.iService.Objects.Contact callingAgent, StringSet accessibleSegmentIDs,
                                    AccessRights.Right.List accessRights,
                                    ref Interaction composition,
                                    IError ierror, Context caller)
    {
      Context context = new Context(caller, ref Ticket.nameCreateTicket,
                                    string.Format("Create Ticket"));

      try
      {
        if (!InteractionProperties.CheckMessageProperties(null, topicID, customerID, callingAgent,
                                                          Interaction.Kind.Question, false, properties,
                                                          accessibleSegmentIDs, ierror, context))
          return (false); // infrastructure error

        if (ierror.HaveUserError())
          return (true);

        if (!(InteractionCase.CheckThreadProperties((inResponseTo != null) ? inResponseTo.threadID : null,
                                                    topicID, customerID, callingAgent, false, caseProperties,
                                                    accessibleSegmentIDs, ierror, context)))
          return (false); // infrastructure error

        if (ierror.HaveUserError())
          return (true);

        Contact assignToContact = null;

        // Assignment is validated before creation: the ID must be among the tenant's agents, the
        // contact must load, and CheckCanAssign must pass, taking availability into account when
        // validateAvailability is true.
        if (assignToID != null)
        {
          // Validate assignment

          if (!(context.connection.CheckRefresh(ierror, context,
                                                context.tenant.agents)))
            return (false); // infrastructure error

          // A user error that names the rejected ID, returned before anything is created.
          if (!context.tenant.agents.agentsIDs.Has(assignToID))
            return (ierror.UserError(context,
                                     "Invalid assign to agent ID specified: {0}",
                                     assignToID));

          if (!context.tenant.contacts.LookForContact(assignToID, ref assignToContact, ierror, context))
            return (false); // error

          if (!(Agents.CheckCanAssign(callingAgent, topicID, assignToContact, validateAvailability, properties, ierror, context)))  // error
            return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);
        }

        using (new SubContext(context, "Create"))
        {
          // Refreshed just before statusUnassigned and typeTicket are read for the composition.
          if (!(context.connection.CheckRefresh(ierror, context,
                                                context.tenant.interactionTypes,
                                                context.tenant.statuses)))
            return (false); // infrastructure error

          // The assignee, if any, is passed at creation, and callingAgent is recorded as the
          // creator.
          if (!(InteractionComposition.CreateComposition(subject, body, bodyHtml, note, uploads, !addSubjectRefNum, customerID,
                                                         inResponseTo, topicID,
                                                         context.tenant.statuses.statusUnassigned,
                                                         context.tenant.interactionTypes.typeTicket, tags,
                                                         assignToContact,
                                                         descriptionCode, magic, callingAgent, accessRights,
                                                         ref composition, ierror, context)))
            return (false); // infrastructure error
        }

        using (new SubContext(context, string.Format("Ticket {0}", composition.interactionID)))
        {
          if (!(composition.composition.MakeQuestion(destEmail, ierror, context)))
            return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);

          if (!(InteractionProperties.SetMessageProperties(composition, properties, true, callingAgent, ierror, context)))  // error
            return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);

          using (new SubContext(context, "Update Case " + composition.threadID))
          {
            InteractionCase thisCase = null;

            if (!context.tenant.cases.LoadCase(composition.threadID, ref thisCase, ierror, context))
              return (false); // error

            if (!thisCase.SetThreadProperties(caseProperties, callingAgent, ierror, context))
              return (false); // infrastructure error

            if (ierror.HaveUserError())
              return (true);
          }

          // onlyPlain comes from Execute's handling of the flag that controls HTML generation.
          if (!(composition.FinalizeComposition(arguments_, callingAgent, websiteID, customerID, destEmail,
                                                accessibleSegmentIDs, onlyPlain, ierror, context)))
            return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);

          // Example: with no assignee the ticket stays Unassigned and SetStatus receives
          // CompareID.GetID of null. With an assignee it becomes Queued for that contact.
          Statuses.Status newStatus = ((assignToContact == null)
                                       ? context.tenant.statuses.statusUnassigned
                                       : context.tenant.statuses.statusQueued);

          using (new SubContext(context, ((assignToContact == null)
                                          ? "Unassigned"
                                          : string.Format("Assign To Contact ID {0}", assignToContact.contactID))))
            if (!(composition.SetStatus(topicID, CompareID.GetID(assignToContact), newStatus, composition.type,
                                        CompareID.GetID(callingAgent), descriptionCode, ierror, context)))
              return (false); // infrastructure error

          if (ierror.HaveUserError())
            return (true);

          Topic topic = null;

          // Unlike the ask-a-question path, the filter is looked up with LookForFilter and skipped
          // when none is found, and the block's calling agent is left unchanged for the filter.
          if (!context.tenant.topics.LoadTopic(topicID, ref topic, ierror, context))
            return (false); // error

          SolriVan.Shared.iService.Objects.Filter filter = null;

          if (!context.tenant.filters.LookForFilter(topic.aaqFilterID, ref filter, ierror, context))
            return (false); // error

          if (filter != null)
          {
            //
            // CALL FILTER THAT CAN CHANGE TOPIC
            //

            SolriVan.Shared.iService.Objects.FormMaker.Block filterArguments
              = new SolriVan.Shared.iService.Objects.FormMaker.Block(arguments_);

            filterArguments.SetLocal<Interaction>(null, composition);

            bool stop = false;

            if (!(filter.RunFilter(composition, filterArguments, descriptionCode, ref stop, ierror, context)))
              return (false); // infrastructure error
          }

          // Re-read after any filter so the segment and membership below follow the ticket's
          // current topic.
          topic = composition.topic;
          topicID = topic.topicID;
          segmentID = topic.segmentID;

          Segment segment = null;

          if (!context.tenant.segments.LoadSegment(segmentID, ref segment, ierror, context))
            return (false); // error

          // The customer is loaded here by ID because this path received only the ID, and the
          // customer is added to the final segment when missing.
          Contact customer = null;

          if (!context.tenant.contacts.LookForContact(customerID, ref customer, ierror, context))
            return (false); // error

          if (!customer.LoadMembership(ierror, context))
            return (false); // error

          if ((!customer.segmentIDs.Has(segment.segmentID))
              && (!customer.AddSegmentMembership(segment.segmentID, ierror, context)))
            return (false); // error

          // Only agents are notified on this path, with the calling agent as the actor.
          if (!(segment.SmtpSendAgentNotification(arguments_, composition, null, callingAgent, descriptionCode,
                                                  ierror, context)))
            // infrastructure error
            return (false);

          if (ierror.HaveUserError())
            return (true);
        }

        return (true);
      }
      catch (Exception e)
      {
        return (ierror.ExceptionError(context, e));
      }
    }

    public static string memberName = "ticket";
    public static string stepParam = "ticket";

    public Ticket()
    {
    }

    /// <summary>
    /// Angular template for the step editor. Each ng-model binds a step property named as in
    /// ActionsActionTicket and in the encoded parameter names, without the underscore prefixes.
    /// validateAvailability has no input and keeps its default.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""ticket.html"">
    <div class=""row formstep box-bg-white action-step-ticket"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Create Ticket/Ask A Question</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Agent Ticket (Unchecked for User Submitted Ask A Question)'""><input iservice-id=""IsTicket"" type=""checkbox"" class=""form-control flat-red"" ng-model=""step.isTicketNotAskAQuestion""></step-input-6>
        <step-input-6 label=""'To Contact ID'""><input iservice-id=""Contact"" type=""text"" value="""" class=""form-control"" ng-model=""step.contactID""></step-input-6>
        <step-input-6 label=""'Contact Email Address'""><input type=""text"" value="""" class=""form-control"" ng-model=""step.emailAddress"" id=""{{idPrefix}}Email""></step-input-6>
        <step-input-6 label=""'Tags'""><input iservice-id=""Tags"" type=""text"" value="""" class=""form-control"" ng-model=""step.tags""> *Optional. Comma separated, case sensitive.</step-input-6>
        <step-input-6 label=""'Parent Interaction ID'""><input iservice-id=""Parent"" type=""text"" value="""" class=""form-control"" ng-model=""step.parentID""></step-input-6>
        <step-input-6 label=""'Subject'""><input iservice-id=""Subject"" type=""text"" value="""" class=""form-control"" ng-model=""step.subject""></step-input-6>
        <step-input-6 label=""'Topic ID'""><input iservice-id=""Topic"" type=""text"" value="""" class=""form-control"" ng-model=""step.topicID""></step-input-6>
        <step-input-12 label=""'Body'""><div class=""contains-editor""><textarea class=""form-control htmleditor"" ckeditor iservice-id=""Body"" ng-model=""step.bodyHtml""></textarea></div></step-input-12>
        <step-input-6 label=""'Note'""><textarea iservice-id=""Note"" type=""text"" rows=""5"" class=""form-control"" ng-model=""step.note""></textarea></step-input-6>
        <step-input-6 label=""'Property Group'""><input iservice-id=""Group"" type=""text"" value="""" class=""form-control"" ng-model=""step.groupName""> *Specified with &#36;input ... -group'xxx'&#36;</step-input-6>
        <step-input-6 label=""'Assign To Agent ID'""><input iservice-id=""AssignTo"" type=""text"" value="""" class=""form-control"" ng-model=""step.assignToID""></step-input-6>
        <step-input-6 label=""'Full Creation Parameters (JSON)'""><input iservice-id=""FullDetails"" type=""text"" value="""" class=""form-control"" ng-model=""step.fullDetails""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// Editor-facing copy of the step with plain field names. Wrap copies a step into it for
    /// display, and Validate normalizes its values and builds a new Ticket from them, leaving the
    /// source step untouched.
    /// </summary>
    public class ActionsActionTicket
    {
      public string fullDetails;
      public string groupName;
      public string parentID;
      public bool isTicketNotAskAQuestion;
      public string contactID;
      public string emailAddress;
      public string tags;
      public string topicID;
      public string subject;
      public string bodyHtml;
      public string note;
      public string assignToID;
      public string resultName;
      public bool validateAvailability = true;

      private static string nameValidate = "Validate";
      /// <summary>
      /// Copies each configured field across and always returns true. ierror and context are not
      /// used.
      /// </summary>
      public bool Wrap(Ticket step, IError ierror, Context context)
      {
        this.fullDetails = step.fullDetails;
        this.assignToID = step._assignToID;
        this.validateAvailability = step.validateAvailability;
        this.bodyHtml = step._bodyHtml;
        this.contactID = step._contactID;
        this.emailAddress = step._emailAddress;
        this.tags = step._tags;
        this.note = step._note;
        this.resultName = step.resultName;
        this.subject = step._subject;
        this.topicID = step._topicID;
        this.isTicketNotAskAQuestion = step.isTicketNotAskAQuestion;
        this.groupName = step.groupName;
        this.parentID = step._parentID;

        return (true);
      }

      public bool Validate(Action.ModifyHelper helper,
                           ref Action.IActionStep createdStep,
                           IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);

        try
        {
          // Identifiers are trimmed. subject, bodyHtml and note are only made non-null, so their
          // whitespace is kept. resultName and fullDetails go through TrimOrNull. tags is left as
          // entered, and Execute trims each tag at run time.
          this.contactID = String.NotNull(this.contactID).Trim();
          this.emailAddress = String.NotNull(this.emailAddress).Trim();
          this.assignToID = String.NotNull(this.assignToID).Trim();
          this.bodyHtml = String.NotNull(this.bodyHtml);
          this.note = String.NotNull(this.note);
          this.resultName = String.TrimOrNull(this.resultName);
          this.subject = String.NotNull(this.subject);
          this.topicID = String.NotNull(this.topicID).Trim();
          this.groupName = String.NotNull(this.groupName).Trim().ToLower();
          this.parentID = String.NotNull(this.parentID).Trim();
          this.fullDetails = String.TrimOrNull(this.fullDetails);

          // Contact, email and topic are required only without fullDetails. Example: fullDetails
          // set with contactID "" passes, since the contact may come from fullDetails at run time.
          if (Compare.Empty(this.fullDetails)
              && (this.contactID.Length < 1))
            return (ierror.UserError(context, "Must set value for contact ID."));

          if (Compare.Empty(this.fullDetails)
              && (this.emailAddress.Length < 1))
            return (ierror.UserError(context, "Must set value for email address."));

          if (Compare.Empty(this.fullDetails)
              && (this.topicID.Length < 1))
            return (ierror.UserError(context, "Must set value for topic ID."));

          // A new step is built rather than changing an existing one, and it reaches the caller
          // only through createdStep after every check has passed.
          Ticket newStep = new Ticket();

          newStep.fullDetails = this.fullDetails;
          newStep._assignToID = this.assignToID;
          newStep.validateAvailability = this.validateAvailability;
          newStep._bodyHtml = this.bodyHtml;
          newStep._contactID = this.contactID;
          newStep._emailAddress = this.emailAddress;
          newStep._tags = this.tags;
          newStep._note = this.note;
          newStep.resultName = this.resultName;
          newStep._subject = this.subject;
          newStep._topicID = this.topicID;
          newStep.isTicketNotAskAQuestion = this.isTicketNotAskAQuestion;
          newStep.groupName = this.groupName;
          newStep._parentID = this.parentID;

          createdStep = newStep;

          return (true);
        }
        catch (Exception e)
        {
          return (ierror.ExceptionError(context, e));
        }
      }

      public ActionsActionTicket()
      {
      }
    }
  }
}
