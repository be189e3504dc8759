/*
 * Defines a scripted action step that marks a chat as still active by recording a keep-alive time.
 * The wrapper trims and copies the chat GUID, and Encode and Decode carry it as a
 * $step(chatkeepalive)$ block. Execute resolves the GUID against the run's inputs and finds the
 * chat with InteractionChat.FindChat. If the chat is in progress or waiting, it writes the current
 * UTC time to the database and then to the in-memory chat.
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
  public class ChatKeepAlive : Base, IActionStep
  {
    #pragma warning disable 0162, 0219
    #pragma warning disable 1591


    #region Fields

    public string chatGuid;

    private static string nameEncode;
    private static string nameDecode;
    private static string nameExecute;

    #endregion


    #region Wrapper

    public class ActionsActionChatKeepAlive
    {
      // required for wrapping an action step

      public string chatGuid;

      private static string nameValidate;


      public bool Wrap(
          ChatKeepAlive step,
          IError ierror,
          Context context)
      {
        this.chatGuid = step.chatGuid;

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
          ChatKeepAlive step = new ChatKeepAlive();

          // The GUID is only trimmed. An empty value is not rejected here, so Execute is where a
          // bad identifier is caught.
          this.chatGuid = this.chatGuid.TrimOrNull();
          step.chatGuid = this.chatGuid;

          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    public static ActionsActionChatKeepAlive wrapperType;

    #endregion


    #region Constructors

    public ChatKeepAlive()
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
        encoded.AppendLine("$step(chatkeepalive)$");

        Base.EncodeParameter(encoded, "chatGuid", this.chatGuid);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Only chatGuid is read. Any other parameter is ignored.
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
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    // indicates the name of this formactionstep, in case the client needs to distinguish between different actionsteps in formactions json.
    public static string memberName = "chatKeepAlive";
    public static string stepParam = "chatkeepalive";

    public static string ngActionStepPartial =
  @"
  <script type=""text/ng-template"" id=""chatKeepAlive.html"">
    <div class=""row formstep box-bg-white action-step-chatkeepalive"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Keep Chat Alive</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Chat GIUD'""><input iservice-id=""ChatGuid"" type=""text"" value=""ap"" class=""form-control chat-guid"" ng-model=""step.chatGuid""></step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// An earlier user error ends the step with true. Otherwise the step succeeds only for a chat
    /// found in progress or waiting. A missing chat, or one in any other status, falls through to
    /// one user error at the end.
    /// </summary>
    public bool Execute(Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Chat Keep Alive");

      try
      {
        Tenant tenant = context.tenant;

        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");

        StringTable<string> inputs = arguments.MakeValue<StringTable<string>>("inputs");


        if (ierror.HaveUserError() == true)
        {
          return true;
        }


        string chatGuidBox = null;

        // chatGuidBox is filled from the stored value together with inputs and results, then made
        // non-null and trimmed.
        if (Forms.FormInputFinalize(chatGuid, inputs, results, ref chatGuidBox, ierror, context) == false)
        {
          return false;
        }


        chatGuidBox = chatGuidBox.KeepNotNull().Trim();



        Interaction interaction = null;
        // FindChat can leave interaction null while still returning true, which is why the null
        // test below exists.
        if (InteractionChat.FindChat(arguments, chatGuidBox, ref interaction, ierror, context) == false)
        {
          return false;
        }


        if (interaction != null)
        {
          if ((interaction.status == tenant.statuses.statusChatInProgress) ||
              (interaction.status == tenant.statuses.statusChatWaiting))
          {
            DateTime utcTime = Time.CurrentTime();
            // The database is written first. The in-memory keepAliveTime is changed only if that
            // write succeeds, and both use the same UTC value.
            if (iServiceInteractionsChatsKeepAlive.NoResult(context.connection, interaction.StringID(), utcTime, ierror, context) == false)
            {
              return false;
            }

            interaction.chat.keepAliveTime = utcTime;

            return true;
          }
        }


        // Reached when the chat is null and when its status is neither in progress nor waiting.
        return ierror.UserError(context, "Invalid or expired chat identifier.");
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
