/*
 * Lets an action step move a live chat in one of three ways: back to waiting with no agent
 * ("unqueue"), to another agent ("assign"), or to another topic ("topic"). Encode writes the four
 * fields as named parameters between a step header and "$endstep$", and Decode reads them back by
 * name. The nested wrapper copies the same fields to and from a step instance for editing. Execute
 * resolves the fields against the form's inputs and results, loads the chat, checks that the
 * caller may act on it, and then dispatches on the mode. All methods report exceptions through
 * IError and return false on hard failure.
 */
namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  using static SolriVan.Shared.iService.Objects.AccessRights;
  using static SolriVan.Shared.iService.Database.Procedures;
  using static SolriVan.Shared.iService.Database.Tables;
  using SolriVan.Shared.iService.Objects.FormMaker;
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Action = SolriVan.Shared.iService.Objects.Action;

  /// <summary>Acting step performs chat forward action.</summary><step-group>Chat</step-group><step-parameter>forward: forwards chat</step-parameter>
  public class ChatForward : Base, Action.IActionStep
  {
    /// <summary>Chat interaction ID stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><default-target>#DEF#</default-target><ishidden>false</ishidden><form-group>Interaction</form-group>
    public string interactionID;

    /// <summary>Chat forward mode (unqueue, assign, topic) stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><default-target>#DEF#</default-target><ishidden>false</ishidden><form-group>Interaction</form-group>
    public string mode;

    /// <summary>Chat forward assignment of agent ID stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><default-target>#DEF#</default-target><ishidden>false</ishidden><form-group>Interaction</form-group><visible-field>$eval(#SRC#='assign')$</visible-field>
    public string assignToID;

    /// <summary>Chat forward topic ID stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><default-target>#DEF#</default-target><ishidden>false</ishidden><form-group>Interaction</form-group><visible-field>$eval(#SRC#='topic')$</visible-field>
    public string topicID;

    #region Create/execute
    /// <summary>Pointer for encode function name.</summary>
    static string nameEncode;
    /// <summary>Encode step in MIME text format.</summary>
    /// <param name="encoded">The text to be encoded.</param>
    /// <param name="ierror">The iService error instance.</param>
    /// <param name="caller">The calling context.</param>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // The "chatforward" tag here must match stepParam so the block can be recognised as this
        // step when it is parsed back.
        encoded.AppendLine("$step(chatforward)$");

        // Decode matches parameters by name, so this order is only a convention; a field added
        // here also needs a matching branch in Decode and the wrapper.
        EncodeParameter(encoded, "interactionID", interactionID);
        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "assignToID", assignToID);
        EncodeParameter(encoded, "topicID", topicID);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>Pointer for decode function name.</summary>
    static string nameDecode;
    /// <summary>Initialized step from encode.</summary>
    /// <param name="encoded">The text to be decoded.</param>
    /// <param name="ierror">The iService error instance.</param>
    /// <param name="caller">The calling context.</param>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> names = new List<string>(), values = new List<string>();
        Base.Decode(encoded, names, values);
        // names and values are parallel lists filled by Base.Decode. Unknown names are ignored, a
        // repeated name leaves the last value, and a field absent from the text keeps its current
        // value.
        for (int p = 0, l = names.Count; p < l; ++p)
        {
          string name = names[p];
          string value = values[p];

          if (Compare.Comp(name, "interactionID"))
            interactionID = value;
          if (Compare.Comp(name, "mode"))
            mode = value;
          if (Compare.Comp(name, "assignToID"))
            assignToID = value;
          if (Compare.Comp(name, "topicID"))
            topicID = value;
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>Pointer for execute function name.</summary>
    static string nameExecute;
    /// <summary>Forwards the chat by unqueueing it, assigning it to an agent or changing its topic.</summary>
    /// <param name="arguments">A Block of functions names (ie. variables) and values.</param>
    /// <param name="descriptionCode">The description code's code transaction ID.</param>
    /// <param name="ierror">The iService error instance.</param>
    /// <param name="caller">The calling context.</param>
    public bool Execute(Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Forward");
      try
      {
        Tenant tenant = context.tenant;

        Sample.StringTable<string>
          results = arguments.MakeValue<Sample.StringTable<string>>("results"),
          inputs = arguments.MakeValue<Sample.StringTable<string>>("inputs");
        Contact
          callingAgent = arguments.GetLocal<Contact>("callingAgent");
        Right.List
          accessRights = arguments.MakeValue<Right.List>("accessRights");
        // Reading the block values can record a user error. In that case the step stops quietly
        // and reports success, and the recorded error carries the message.
        if (ierror.HaveUserError())
          return true;

        string
          pMode = null,
          pAssignToID = null;
        // assignToID is resolved for every mode, even though only "assign" uses it. topicID is
        // resolved later, and only in "topic" mode.
        if (!Forms.FormInputFinalize(mode, inputs, results, ref pMode, ierror, context))
          return false;
        if (!Forms.FormInputFinalize(assignToID, inputs, results, ref pAssignToID, ierror, context))
          return false;

        // A missing mode becomes an empty string. That matches no branch below and falls through
        // to "Invalid forward action type."
        pMode = SolriVan.String.NotNull(pMode).Trim();

        Interaction
          chat = null;
        // The interaction ID is resolved straight to an Interaction rather than to a string. A
        // lookup problem is reported as a user error and checked right after.
        if (!Forms.FormInputInteraction(interactionID, false, inputs, results, ref chat, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        // The caller may act without extra rights only when the chat is assigned to them. With no
        // calling agent, or a chat held by someone else, the supervise-chat right is required.
        if (callingAgent == null || CompareID.DiffID(chat.assignedToID, callingAgent))
          if (!accessRights.Has(tenant.accessRights.rightTabMessageQueueSuperviseChat.right))
            return ierror.UserError(context, "Access denied.");
        // Each branch performs a single state change. For example, mode " Assign " is trimmed to
        // "Assign" and then compared with "assign" by Compare.Comp.
        if (Compare.Comp(pMode, "unqueue"))
        {
          if (!Unqueue(chat, callingAgent, ierror, context))
            return false;
        }
        else if (Compare.Comp(pMode, "assign"))
        {
          // The refresh check runs before any status change, matching Unqueue and the topic
          // branch.
          if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
            return false;

          Contact
            assignContact = null;
          // Both the resolved value and the raw field are passed, with "Agent" as the kind of
          // contact being looked up.
          if (!EvaluateContact(pAssignToID, assignToID, "Agent", ref assignContact, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;
          // Assigning a chat to the agent who already holds it changes nothing and still succeeds.
          if (CompareID.DiffID(chat.assignedToID, assignContact))
          {
            ContactType
              type = null;
            // The contact type is loaded only for contacts that have agent info. The check below
            // short-circuits on agentInfo == null, so type is never read while null.
            if (assignContact.agentInfo != null)
              if (!tenant.contactTypes.LoadContactType(assignContact.typeID, ref type, ierror, context))
                return false;
            // The target must be an agent whose contact type grants the chat-answer right and who
            // is currently available. Otherwise the user gets one combined message.
            if (assignContact.agentInfo == null || !type.rightIDs.Has(tenant.accessRights.rightChatAnswer.right.rightID) || !assignContact.agentInfo.isAvailable)
              return ierror.UserError(context, "Chat cannot be assigned to specified agent.");

            // The previous assignee is captured before SetStatus overwrites it, because the count
            // update below depends on whether the chat was unassigned.
            string
              assignedToID = chat.assignedToID;
            // The incoming descriptionCode argument is replaced, so the status change is always
            // logged with the reassign code.
            descriptionCode = tenant.descriptionCodes.codeReassign.codeID;
            Statuses.Status
              status = tenant.statuses.statusChatInProgress;
            // Topic and type stay the same, the status is forced to in progress, and the acting ID
            // is the caller's contact ID, or null when there is no calling agent.
            if (!chat.SetStatus(chat.topicID, assignContact.contactID, status, chat.type, ((callingAgent != null) ? callingAgent.contactID : (string)null), descriptionCode, ierror, context))
              return false;

            // A first assignment counts as answering the chat. The time is stored in the database
            // first, and the in-memory answerTime is set only after that succeeds. The new status
            // is then published.
            if (!chat.chat.answerTime.HasValue)
            {
              DateTime
                answered = Sample.Time.CurrentTime();
              if (!iServiceInteractionsChatsAnswer.NoResult(context.connection, chat.interactionID, answered, ierror, context))
                return false;
              chat.chat.answerTime = answered;

              if (!Chats.PublishUserChatStatus(chat, ierror, context))
                return false;
            }

            // A chat that had no assignee, such as one left waiting by Unqueue, now gets a count
            // update for its topic. This is the same (topicID, null) call that Unqueue makes when
            // it clears the assignee.
            if (CompareID.EmptyID(assignedToID) && !Chats.PublishUpdateChatCount(chat.topicID, null, ierror, context))
              return false;
          }
        }
        else if (Compare.Comp(pMode, "topic"))
        {
          if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
            return false;

          string
            newTopicID = null;
          // The topic field is resolved only here, and a resolution problem becomes a user error
          // that ends the step.
          if (!Forms.FormInputTopic(topicID, inputs, results, ref newTopicID, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;
          // The old topic is kept because SetStatus replaces chat.topicID, and both topics need
          // their counts refreshed.
          string
            oldTopicID = chat.topicID;
          // Moving a chat to the topic it is already in changes nothing.
          if (CompareID.DiffID(newTopicID, oldTopicID))
          {
            descriptionCode = tenant.descriptionCodes.codeChangeTopic.codeID;
            // Only the topic changes; the assignee and status are passed through unchanged.
            if (!chat.SetStatus(newTopicID, chat.assignedToID, chat.status, chat.type, ((callingAgent != null) ? callingAgent.contactID : (string)null), descriptionCode, ierror, context))
              return false;

            // Both the topic the chat left and the one it joined are updated in a single call.
            if (!Chats.PublishUpdateChatCount(oldTopicID, newTopicID, ierror, context))
              return false;
          }
        }
        else
          return ierror.UserError(context, "Invalid forward action type.");
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>Pointer for unqueue step name.</summary>
    static string nameUnqueue;
    /// <summary>Process unqueue chat interactions mode.</summary>
    /// <param name="chat">The chat to be unqueued.</param>
    /// <param name="callingAgent">The agent's contact calling the unqueue.</param>
    /// <param name="ierror">The iService error instance.</param>
    /// <param name="caller">The calling context.</param>
    public static bool Unqueue(Interaction chat, Contact callingAgent, IError ierror, Context caller)
    {
      // Unqueue is public and static, so it takes the chat and calling agent directly instead of
      // reading them from a Block.
      Context context = new Context(caller, ref nameUnqueue, "Unqueue");
      try
      {
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.descriptionCodes))
          return false;

        string
          descriptionCode = context.tenant.descriptionCodes.codeUnqueue.codeID;
        // A chat with no assignee is left untouched, and the call still returns true. Unqueueing
        // is therefore safe to repeat.
        if (CompareID.NotEmpty(chat.assignedToID))
        {
          // The assignee is cleared and the status is set to waiting. Topic and type are kept, and
          // the change is logged with the unqueue code.
          if (!chat.SetStatus(chat.topicID, null, context.tenant.statuses.statusChatWaiting, chat.type, CompareID.GetID(callingAgent), descriptionCode, ierror, context))
            return false;
          // The chat's topic is refreshed because the chat now counts as unassigned there.
          if (!Chats.PublishUpdateChatCount(chat.topicID, null, ierror, context))
            return false;
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion create/execute

    #region Decoded step instance
    /// <summary>Initializes a new instance of Action for decoding.</summary>
    public ChatForward()
    {
    }
    #endregion decoded step instance

    /// <summary>The Action step tag.</summary>
    public static string memberName = "chatForward";
    /// <summary>Member function link.</summary>
    public static string stepParam = "chatforward";
    /// <summary>Member form function partial.</summary>
    /// <default-target>$partial(#DEFINIDREF#Chat_Chat_Forward,#DST#)$</default-target>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""chatForward.html"">
    <div class=""row formstep box-bg-white action-step-chatforward"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Chat Forward</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Chat Interaction ID'""><input iservice-id=""IntID"" type=""text"" value=""am"" class=""form-control"" ng-model=""step.interactionID""></step-input-6>
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value=""am"" class=""form-control"" ng-model=""step.mode""> ('unqueue', 'assign', or 'topic')</step-input-6>
        <step-input-6 label=""'Assign To ID'""><input iservice-id=""AssignTo"" type=""text"" value=""am"" class=""form-control"" ng-model=""step.assignToID""></step-input-6>
        <step-input-6 label=""'Topic ID'""><input iservice-id=""TopicID"" type=""text"" value=""am"" class=""form-control"" ng-model=""step.topicID""></step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>Action step wrapper instance.</summary>
    public static ActionsActionChatForward wrapperType;
    /// <summary>Action step parameter wrapper.</summary>
    public class ActionsActionChatForward
    {
      /// <summary>Chat interaction ID stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><ishidden>false</ishidden><form-group>Interaction</form-group>
      public string interactionID;

      /// <summary>Chat forward mode (unqueue, assign, topic) stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><ishidden>false</ishidden><form-group>Interaction</form-group>
      public string mode;

      /// <summary>Chat forward assignment of agent ID stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><ishidden>false</ishidden><form-group>Interaction</form-group><visible-field>$eval(#SRC#='assign')$</visible-field>
      public string assignToID;

      /// <summary>Chat forward topic ID stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><ishidden>false</ishidden><form-group>Interaction</form-group><visible-field>$eval(#SRC#='topic')$</visible-field>
      public string topicID;

      /// <summary>Create wrapper from existing step instance.</summary>
      public bool Wrap(ChatForward step, IError ierror, Context context)
      {
        // Copies the fields verbatim, so the wrapper shows exactly what Decode or Validate stored.
        interactionID = step.interactionID;
        mode = step.mode;
        assignToID = step.assignToID;
        topicID = step.topicID;
        return true;
      }

      /// <summary>Pointer for validate function name.</summary>
      static string nameValidate;
      /// <summary>Create step instance from wrapper.</summary>
      /// <param name="helper">The atomic form step libary.</param>
      /// <param name="createdStep">The output step instance.</param>
      /// <param name="ierror">The iService error instance.</param>
      /// <param name="caller">The calling context.</param>
      public bool Validate(Action.ModifyHelper helper, out Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        createdStep = null;
        try
        {
          // Unlike ChatEnd's wrapper, no field is trimmed here. Mode, IDs and topic are copied as
          // typed, and bad values surface only when Execute runs.
          ChatForward step = new ChatForward();
          step.interactionID = interactionID;
          step.mode = mode;
          step.assignToID = assignToID;
          step.topicID = topicID;
          createdStep = step;
          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }
  }
}
