/*
 * Defines a scripted action step that hands the longest-waiting unassigned chat to the calling
 * agent. Wrap and Validate copy the single result name between the wrapper and the step. Encode
 * and Decode write and read that name as a $step(chatgetnext)$ block. Execute searches for
 * interactions the agent can answer and picks the unassigned one with the earliest time stamp. It
 * marks that chat in progress and assigned to the agent, records the answer time, saves the
 * interaction ID and publishes the new chat count and the agent's chat status.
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
  public class ChatGetNext : Base, IActionStep
  {
    #pragma warning disable 0162, 0219
    #pragma warning disable 1591


    #region Fields

    public string resultName;

    private static string nameEncode;
    private static string nameDecode;
    private static string nameExecute;

    #endregion


    #region Wrapper

    public class ActionsActionChatGetNext
    {
      // required for wrapping an action step

      public string resultName;

      private static string nameValidate;


      public bool Wrap(
          ChatGetNext step,
          IError ierror,
          Context context)
      {
        this.resultName = step.resultName;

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
          ChatGetNext step = new ChatGetNext();

          // The result name is the only setting, so validation never rejects anything and only
          // trims.
          this.resultName = this.resultName.TrimOrNull();
          step.resultName = this.resultName;

          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    public static ActionsActionChatGetNext wrapperType;

    #endregion


    #region Constructors

    public ChatGetNext()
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
        encoded.AppendLine("$step(chatgetnext)$");

        Base.EncodeParameter(encoded, "resultName", this.resultName);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Only resultName is read. Any other parameter in the block is ignored.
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

          if (Compare.Comp(name, "resultName") == true)
          {
            this.resultName = scriptValue;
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
    public static string memberName = "chatGetNext";
    public static string stepParam = "chatgetnext";

    public static string ngActionStepPartial =
  @"
  <script type=""text/ng-template"" id=""chatGetNext.html"">
    <div class=""row formstep box-bg-white action-step-chatgetnext"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Chat Get Next</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName""> (ID of the assigned chat interaction.)</step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// Finding no waiting chat is not an error. The method then returns true without writing to
    /// results. It returns false only when a helper fails or an exception is caught.
    /// </summary>
    public bool Execute(Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Chat Get Next");

      try
      {
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");
        // Unlike the other chat steps, this one reads the tenant from the arguments block rather
        // than from context.
        Tenant tenant = arguments.GetLocal<Tenant>("tenant");
        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");

        if (context.connection.CheckRefresh(ierror, context, callingAgent) == false)
        {
          return false;
        }


        // Only a contact with agentInfo can take a chat. Anyone else, including a missing caller,
        // gets a user error.
        if ((callingAgent == null) || (callingAgent.agentInfo == null))
        {
          return ierror.UserError(context, "Access denied.");
        }


        // look for matching interactions
        InteractionSearch.SearchParam searchParam = new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.PrioritizedIDs, callingAgent);

        // The search runs as the calling agent with one can-chat-answer condition, and its rows
        // carry interaction IDs.
        searchParam.AddOrGroup(new InteractionSearch.SearchParam.Part("can-chat-answer", null));

        InteractionSearch.SearchResults searchResults = null;
        if (tenant.interactions.searches.Search(searchParam, ref searchResults, ierror, context) == false)
        {
          return false;
        }


        // find longest waiting chat
        Interaction found = null;

        // Each row is loaded in full, and only interactions with no assignedToID are candidates.
        // The strict less-than keeps the earliest time stamp, and on a tie the first row seen
        // stays. For example, stamps 10:05, 10:02 and 10:02 select the first 10:02.
        foreach (InteractionSearch.Row row in searchResults.rows.Values)
        {
          Interaction interaction = null;

          if (tenant.interactions.LookForInteraction(row.interactionID, ref interaction, ierror, context) == false)
          {
            return false;
          }


          if (interaction.assignedToID.NotEmpty() == false)
          {
            if ((found == null) || (interaction.timeStamp < found.timeStamp))
            {
              found = interaction;
            }
          }
        }

        if (found == null)
        {
          return true;
        }


        // assign the interaction to the caller and return it

        if (context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes) == false)
        {
          return false;
        }

        // The descriptionCode argument is always replaced here with the get-next code, whatever
        // the caller passed in.
        descriptionCode = tenant.descriptionCodes.codeChatGetNext.codeID;

        // The caller's ID is passed both as the new assignee and as the acting contact. The topic
        // and type stay as they were, and the status becomes chat-in-progress.
        if (found.SetStatus(found.topicID, callingAgent.GetID(), tenant.statuses.statusChatInProgress, found.type, callingAgent.GetID(), descriptionCode, ierror, context) == false)
        {
          return false;
        }

        DateTime utcTime = Time.CurrentTime();
        // The same UTC value goes into the in-memory answerTime and into the database write below.
        found.chat.answerTime = utcTime;

        if (iServiceInteractionsChatsAnswer.NoResult(context.connection, found.StringID(), utcTime, ierror, context) == false)
        {
          return false;
        }


        // The result is saved only after the status and answer time are stored, so it names a chat
        // that was actually assigned.
        if (Base.SaveResult(this.resultName, found.interactionID, results, ierror, context) == false)
        {
          return false;
        }


        // send presence
        if (Chats.PublishUpdateChatCount(found.topicID, null, ierror, context) == false)
        {
          return false;
        }

        // Both the topic's chat count and the agent's chat status changed, so both are published.
        if (Chats.PublishUserChatStatus(found, ierror, context) == false)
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
