/*
 * Defines a scripted action step that posts an HTML message into a live chat, plus a static
 * routine that does the sending. The wrapper trims the chat GUID and copies the message and
 * interaction ID as given. Encode and Decode carry all three fields in a $step(chatsend)$ block.
 * Execute resolves the fields and finds the chat either by GUID, sending as its customer, or by
 * interaction ID, sending as the agent it is assigned to. It then hands off to SendChatMessage,
 * which stores the message and a keep-alive time, renders the chat line into the chatLine result
 * and publishes the message.
 */
using Sample;
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects.FormMaker;
using static SolriVan.Shared.iService.Database.Procedures;
using static SolriVan.Shared.iService.Objects.Action;
using SolriVan;
using System.Net.Mail;


namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class ChatSend : Base, IActionStep
  {
    #pragma warning disable 0162, 0219
    #pragma warning disable 1591


    #region Fields

    /// <summary>
    /// Either chatGuid or interactionID identifies the chat. When the resolved GUID is non-empty it
    /// is used and the interaction ID is ignored.
    /// </summary>
    public string chatGuid;
    public string interactionID;
    public string messageHtml;

    private static string nameEncode;
    private static string nameDecode;
    private static string nameExecute;
    private static string nameSendChatMessage;

    #endregion


    #region Wrapper

    public class ActionsActionChatSend
    {
      // required for wrapping an action step

      public string chatGuid;
      public string interactionID;
      public string messageHtml;

      private static string nameValidate;


      public bool Wrap(
          ChatSend step,
          IError ierror,
          Context context)
      {
        this.chatGuid = step.chatGuid;
        this.messageHtml = step.messageHtml;
        this.interactionID = step.interactionID;

        return true;
      }

      public bool Validate(
          ModifyHelper helper,
          ref IActionStep createdStep,
          IError ierror,
          Context caller)
      {
        Context context = new Context(caller, ref nameValidate);

        try
        {
          ChatSend step = new ChatSend();

          // Only the GUID is trimmed. messageHtml and interactionID are copied as entered, and no
          // field is required at this stage.
          this.chatGuid = this.chatGuid.TrimOrNull();
          step.chatGuid = this.chatGuid;
          step.messageHtml = this.messageHtml;

          step.interactionID = this.interactionID;

          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    public static ActionsActionChatSend wrapperType;

    #endregion


    #region Constructors

    public ChatSend()
      : base()
    {
      // required default constructor
    }

    #endregion


    #region Step Interface

    public bool Encode(
        StringBuilder encoded,
        IError ierror,
        Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        encoded.AppendLine("$step(chatsend)$");

        Base.EncodeParameter(encoded, "chatGuid", this.chatGuid);
        Base.EncodeParameter(encoded, "messageHtml", this.messageHtml);
        Base.EncodeParameter(encoded, "interactionID", this.interactionID);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Each name is tested on its own. Unknown names are ignored, and a repeated name overwrites
    /// the earlier value.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        List<string> names = new List<string>();
        List<string> scriptValues = new List<string>();
        Base.Decode(encoded, names, scriptValues);

        for (int iField = 0, nFields = names.Count; iField < nFields; iField++)
        {
          string name = names[iField];
          string scriptValue = scriptValues[iField];

          if (Compare.Comp(name, "chatGuid") == true)
          {
            this.chatGuid = scriptValue;
          }
          if (Compare.Comp(name, "messageHtml") == true)
          {
            this.messageHtml = scriptValue;
          }

          if (Compare.Comp(name, "interactionID") == true)
          {
            this.interactionID = scriptValue;
          }
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    // indicates the name of this formactionstep, in case the client needs to distinguish between different actionsteps in formactions json.
    public static string memberName = "chatSend";
    public static string stepParam = "chatsend";

    public static string ngActionStepPartial =
  @"
  <script type=""text/ng-template"" id=""chatSend.html"">
    <div class=""row formstep box-bg-white action-step-chatsend"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Chat Send Message</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Chat Interaction ID'""><input iservice-id=""IntID"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionID""></step-input-6>
        <step-input-6 label=""'Chat GUID'""><input iservice-id=""ChatGuid"" type=""text"" value="""" class=""form-control"" ng-model=""step.chatGuid""></step-input-6>
        <step-input-12 label=""'Message'""><div class=""contains-editor""><textarea class=""form-control htmleditor"" ckeditor iservice-id=""Body"" ng-model=""step.messageHtml""></textarea></div></step-input-12>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// An empty message or an earlier user error ends the step with true and sends nothing. A chat
    /// that cannot be found or is not active gives a user error.
    /// </summary>
    public bool Execute(Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Chat Send");

      try
      {
        Tenant tenant = context.tenant;

        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");

        StringTable<string> inputs = arguments.MakeValue<StringTable<string>>("inputs");
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");


        if (ierror.HaveUserError() == true)
        {
          return true;
        }


        string chatGuidBox = null;
        string messageHtmlBox = null;
        string interactionIDBox = null;

        if (Forms.FormInputFinalize(chatGuid, inputs, results, ref chatGuidBox, ierror, context) == false)
        {
          return false;
        }

        if (Forms.FormInputFinalizeHtml(messageHtml, inputs, results, ref messageHtmlBox, ierror, context) == false)
        {
          return false;
        }

        if (Forms.FormInputFinalize(interactionID, inputs, results, ref interactionIDBox, ierror, context) == false)
        {
          return false;
        }
        

        chatGuidBox = chatGuidBox.KeepNotNull().Trim();
        interactionIDBox = interactionIDBox.KeepNotNull().Trim();


        // Emptiness is judged on the plain-text form of the message. HTML whose plain text is only
        // whitespace therefore counts as blank, and the step returns true without sending.
        if (Message.CreatePlainBody(messageHtmlBox).Trim().Length < 1)
        {
          return true;
        }



        Interaction interaction = null;
        Contact contact = null;



        if (chatGuidBox.Length > 0)
        {
          // On the GUID path, the sender is the customer of the found interaction.
          if (InteractionChat.FindChat(arguments, chatGuidBox, ref interaction, ierror, context) == false)
          {
            return false;
          }

          if (interaction != null)
          {
            contact = interaction.Customer;
          }
        }
        else if (interactionIDBox.Length > 0)
        {
          // On the interaction ID path, the chat counts as found only when a calling agent exists
          // and is its assignee, and the sender is then that agent. Otherwise interaction is reset
          // to null, and the status check below reports the error.
          if (tenant.interactions.LookForInteraction(interactionIDBox, ref interaction, ierror, context) == false)
          {
            return false;
          }


          if (interaction != null)
          {
            if ((callingAgent == null) || (interaction.assignedToID.DiffID(callingAgent) == true))
            {
              // could not find chat for this agent
              interaction = null;
            }
            else
            {
              contact = callingAgent;
            }
          }
        }



        // Only chats that are in progress or waiting accept messages.
        if ((interaction == null) ||
            ((interaction.status != tenant.statuses.statusChatInProgress) &&
             (interaction.status != tenant.statuses.statusChatWaiting)))
        {
          return ierror.UserError(context, "Invalid or expired chat identifier.");
        }


        return SendChatMessage(
            interaction,
            contact,
            messageHtmlBox,
            arguments,
            ierror,
            context);
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Public and static, so it can be called without a ChatSend instance. It repeats the status
    /// check, but unlike Execute it returns true silently for a null or inactive chat. contact must
    /// not be null, because its ID and name are read without a check. An exception there is
    /// reported through the catch.
    /// </summary>
    public static bool SendChatMessage(
        Interaction chat,
        Contact contact,
        string messageHtml,
        Block arguments,
        IError ierror,
        Context caller)
    {
      Context context = new Context(caller, ref nameSendChatMessage);

      try
      {
        if ((chat == null) ||
            ((chat.status != context.tenant.statuses.statusChatInProgress) &&
             (chat.status != context.tenant.statuses.statusChatWaiting)))
        {
          return true;
        }


        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");

        DateTime utcTime = Time.CurrentTime();
        // One UTC value stamps the keep-alive, the stored message, the in-memory message and the
        // rendered line. The keep-alive is written before the message.
        if (iServiceInteractionsChatsKeepAlive.NoResult(context.connection, chat.StringID(), utcTime, ierror, context) == false)
        {
          return false;
        }

        if (iServiceInteractionsChatsMessage.NoResult(context.connection, chat.StringID(), contact.StringID(), utcTime, messageHtml, ierror, context) == false)
        {
          return false;
        }


        // The in-memory chat is updated only after both database writes succeed.
        chat.chat.messages.Add(new InteractionChat.ChatMessage()
        {
          contactID = contact.contactID,
          time = utcTime,
          messageHtml = messageHtml,
        });

        chat.chat.keepAliveTime = utcTime;


        string bodyHtml = "";
        if (Chats.ChatLineHtml(chat, utcTime, contact, null, messageHtml, ref bodyHtml, ierror, context) == false)
        {
          return false;
        }


        // The rendered line is saved under the fixed result name chatLine rather than a
        // configurable one.
        if (Base.SaveResult(
            "chatLine",
            bodyHtml,
            results,
            ierror,
            context) == false)
        {
          return false;
        }

        string contactName = null;
        // The name filled in here is the one passed to PublishChatMessage.
        if (contact.ContactName("Participant ", ref contactName, ierror, context) == false)
        {
          return false;
        }

        // The flag is true when contact is not the object in chat.Customer, as decided by the !=
        // operator.
        bool fromCustomer = contact != chat.Customer;

        if (Chats.PublishChatMessage(
            arguments,
            chat,
            utcTime,
            contactName,
            fromCustomer,
            messageHtml,
            bodyHtml,
            ierror,
            context) == false)
        {
          return false;
        }


        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion
    #pragma warning restore 0162, 0219
    #pragma warning restore 1591
  }
}
