namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  using static SolriVan.Shared.iService.Objects.AccessRights;
  using SolriVan.Shared.Database;
  using static SolriVan.Shared.iService.Database.Procedures;
  using SolriVan.Shared.iService.Objects.FormMaker;
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Action = SolriVan.Shared.iService.Objects.Action;

  /// <summary>Acting step closes chat.</summary><step-group>Chat</step-group><step-parameter>end: no parameters</step-parameter>
  public class ChatEnd : Base, Action.IActionStep
  {
    /// <summary>Chat Guid stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><default-target>#DEF#</default-target><ishidden>false</ishidden><form-group>Chat</form-group><visible-parameter>false</visible-parameter>
    public string chatGuid;
    /// <summary>Chat interaction ID stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><default-target>#DEF#</default-target><ishidden>false</ishidden><form-group>Chat</form-group><visible-parameter>false</visible-parameter>
    public string interactionID;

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
        // The step marker must match stepParam so Decode and the step registry find this step
        // again.
        encoded.AppendLine("$step(chatend)$");

        EncodeParameter(encoded, "chatGuid", chatGuid);
        EncodeParameter(encoded, "interactionID", interactionID);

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
        for (int p = 0, l = names.Count; p < l; ++p)
        {
          string name = names[p];
          string value = values[p];

          // Unknown names are ignored, and a repeated name keeps its last value.
          if (Compare.Comp(name, "chatGuid"))
            chatGuid = value;
          if (Compare.Comp(name, "interactionID"))
            interactionID = value;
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
    /// <summary>Ends the chat found by chat Guid or interaction ID.</summary>
    /// <param name="arguments">A Block of functions names (ie. variables) and values.</param>
    /// <param name="descriptionCode">The description code's code transaction ID.</param>
    /// <param name="ierror">The iService error instance.</param>
    /// <param name="caller">The calling context.</param>
    /// <default-target>set($chatend(NULL)$,#DEF#)</default-target>
    public bool Execute(Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "End Chat");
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
        // A user error raised while reading the arguments ends the step as handled rather than as
        // a failure.
        if (ierror.HaveUserError())
          return true;

        string
          pChatGuid = null,
          pInteractionID = null;
        // Each field goes through form input resolution, so it may hold a form reference rather
        // than a literal; any failure stops the step before a chat is looked up.
        if (!Forms.FormInputFinalize(chatGuid, inputs, results, ref pChatGuid, ierror, context))
          return false;
        if (!Forms.FormInputFinalize(interactionID, inputs, results, ref pInteractionID, ierror, context))
          return false;

        // Both values are made non-null and trimmed so the length checks below see an empty string
        // for a missing or blank field.
        pChatGuid = Sample.Pointer.KeepNotNull(pChatGuid).Trim();
        pInteractionID = Sample.Pointer.KeepNotNull(pInteractionID).Trim();

        Interaction
          chat = null;
        string
          contactID = null;
        // The chat Guid takes precedence: when it is non-empty the interaction ID is never
        // consulted, and this branch treats the closer as the customer.
        if (pChatGuid.Length > 0)
        {
          if (!InteractionChat.FindChat(arguments, pChatGuid, ref chat, ierror, context))
            return false;
          if (chat != null)
          {
            // The chat is resolved under the assigned agent when there is one, otherwise under the
            // customer's own contact.
            if (CompareID.NotEmpty(chat.assignedToID))
              contactID = chat.assignedToID;
            else
              contactID = chat.Customer.contactID;

            if (!ChatSend.SendChatMessage(chat, chat.Customer, "<b>Customer closed the chat.</b>", arguments, ierror, context))
              return false;
          }
        }
        else if (pInteractionID.Length > 0)
        {
          if (!tenant.interactions.LookForInteraction(pInteractionID, ref chat, ierror, context))
            return false;
          if (chat != null)
          {
            // Only the assigned agent or a holder of the supervise-chat right may close by
            // interaction ID; anyone else falls through to the invalid identifier error, so no
            // chat detail is disclosed.
            if ((callingAgent != null && CompareID.SameID(chat.assignedToID, callingAgent)) || accessRights.Has(tenant.accessRights.rightTabMessageQueueSuperviseChat.right))
            {
              // When the supervise right alone passes the check, callingAgent may still be null
              // here.
              contactID = callingAgent != null ? callingAgent.contactID : chat.assignedToID;

              if (callingAgent != null && !ChatSend.SendChatMessage(chat, callingAgent, "<b>Agent closed the chat.</b>", arguments, ierror, context))
                return false;
            }
            else
              chat = null;
          }
        }
        // The chat must have a composition and still be in progress or waiting; a closed or
        // unknown chat gets the same user error as a missing one.
        if (chat != null && chat.composition != null)
          if (chat.status == tenant.statuses.statusChatInProgress || chat.status == tenant.statuses.statusChatWaiting)
          {
            // The refresh check runs only once a chat is about to be resolved, so lookups that
            // fail never touch the connection.
            if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
              return false;

            // The chat is resolved with the chat-end description code and the contact picked
            // above.
            if (!chat.chat.ResolveChat(arguments, contactID, tenant.descriptionCodes.codeChatEnd.codeID, ierror, context))
              return false;

            return true;
          }
        return ierror.UserError(context, "Invalid or expired chat identifier.");
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion create/execute

    #region Decoded step instance
    /// <summary>Initializes a new instance of Action for decoding.</summary>
    public ChatEnd()
    {
    }
    #endregion decoded step instance

    /// <summary>The Action step tag.</summary>
    public static string memberName = "chatEnd";
    /// <summary>Member function link.</summary>
    public static string stepParam = "chatend";
    /// <summary>Member form function partial.</summary>
    /// <default-target>$partial(#DEFINIDREF#Chat_Chat_End,#DST#)$</default-target>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""chatEnd.html"">
    <div class=""row formstep box-bg-white action-step-chatend"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Chat End</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Chat Interaction ID'""><input iservice-id=""IntID"" type=""text"" value=""am"" class=""form-control"" ng-model=""step.interactionID""></step-input-6>
        <step-input-6 label=""'Chat Guid'""><input iservice-id=""ChatGuid"" type=""text"" value=""an"" class=""form-control"" ng-model=""step.chatGuid""></step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>Action step wrapper instance.</summary>
    public static ActionsActionChatEnd wrapperType;
    /// <summary>Action step parameter wrapper.</summary>
    public class ActionsActionChatEnd
    {
      /// <summary>Chat Guid stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><ishidden>false</ishidden><form-group>Chat</form-group>
      public string chatGuid;
      /// <summary>Chat interaction ID stored string value.</summary><default-source>#SRC#</default-source><output-target>#DST#</output-target><ishidden>false</ishidden><form-group>Chat</form-group>
      public string interactionID;

      /// <summary>Create wrapper from existing step instance.</summary>
      public bool Wrap(ChatEnd step, IError ierror, Context context)
      {
        chatGuid = step.chatGuid;
        interactionID = step.interactionID;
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
          ChatEnd step = new ChatEnd();
          // Only the Guid is trimmed to null here; the interaction ID is stored exactly as
          // entered.
          chatGuid = Sample.Pointer.TrimOrNull(chatGuid);
          step.chatGuid = chatGuid;
          step.interactionID = interactionID;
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
