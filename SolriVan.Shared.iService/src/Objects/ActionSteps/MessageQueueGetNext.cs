/*
 * Defines the Get Next action step, which claims the next unassigned message-queue interaction for
 * the calling agent and stores its ID under resultName. The nested wrapper copies resultName for
 * editing, and Validate builds a new step from it. Encode and Decode carry resultName in a
 * $step(messagequeuegetnext)$ block, and ngActionStepPartial is the editor template. Execute calls
 * GetNext, which searches can-get-next interactions, queues the first unassigned one to the agent
 * and, when its segment sets queueAllSameContact, later ones of the same customer too.
 */
using System;
using System.Text;
using FM;

using SolriVan;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.FormMaker;
using Blocks = SolriVan.Shared.iService.Objects.FormMaker;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class MessageQueueGetNext: Base, Action.IActionStep
  {
    public class ActionsActionMessageQueueGetNext
    {
      public string resultName;

      static string nameValidate = "Validate";

      #region WrapActionStep
      /// <summary>
      /// Copies the step's setting into this wrapper so it can be edited.
      /// </summary>
      public bool Wrap(MessageQueueGetNext step, IError ierror, Context context)
      {
        resultName = step.resultName;
        return true;
      }
      #endregion

      #region Validate
      /// <summary>
      /// Trims resultName with TrimOrNull and returns a fresh step holding it; no other check is
      /// made.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          resultName = Sample.Pointer.TrimOrNull(resultName);

          // create action step
          MessageQueueGetNext actionStep = new MessageQueueGetNext();
          actionStep.resultName = resultName;
          createdStep = actionStep;

          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }
      #endregion
    }

    public static ActionsActionMessageQueueGetNext wrapperType = new ActionsActionMessageQueueGetNext();

    public string resultName;

    static string nameEncode = "Encode";
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(messagequeuegetnext)$");

        Base.EncodeParameter(encoded, "resultName", resultName);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameDecode = "Decode";
    /// <summary>
    /// Only resultName is read; other names are ignored, and a repeated name keeps its last value.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        Base.Decode(encoded, parameters, values);
        for (int i = 0, count = parameters.Count; i < count; ++i)
        {
          string parameter = parameters[i];
          string value = values[i];
          if (Compare.Comp(parameter, "resultName")) resultName = value;
        }
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    public static string memberName = "messageQueueGetNext";
    public static string stepParam = "messagequeuegetnext";
    /// <summary>
    /// Template registered as messageQueueGetNext.html; its ng-model binds step.resultName, the
    /// field Encode writes.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""messageQueueGetNext.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-get-next"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Get Next</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    static string nameExecute = "Execute";
    /// <summary>
    /// Saves the claimed interaction's ID under resultName; when GetNext claims nothing, no result
    /// is saved and true is still returned.
    /// </summary>
    public bool Execute(Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Get Next");
      try
      {
        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");

        Interaction interaction = null;
        if (!GetNext(arguments, ref interaction, ierror, context))
          return false;
        if (interaction != null)
        {
          if (!SaveResult(resultName, interaction.interactionID, results, ierror, context))
            return false;
        }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    static string nameGetNext = "GetNext";
    public static bool GetNext(Block arguments, ref Interaction interaction, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetNext);
      try
      {
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");
        Tenant tenant = arguments.GetLocal<Tenant>("tenant");

        AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");
        // Without the message-queue tab right, it returns true with interaction left null, so
        // Execute saves nothing.
        if (!accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right))
          return true;

        InteractionSearch.SearchParam param = new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.PrioritizedIDs, callingAgent);
        // Limits the prioritized search to interactions the calling agent can get next.
        param.AddOrGroup(new InteractionSearch.SearchParam.Part("can-get-next", null));

        InteractionSearch.SearchResults results = null;
        if (!tenant.interactions.searches.Search(param, ref results, ierror, context))
          return false;

        if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
          return false;

        // Every claim made in this call uses the GetNext description code, read after description
        // codes are refreshed.
        string descriptionCode = tenant.descriptionCodes.codeGetNext.codeID;

        foreach (InteractionSearch.Row row in results.rows.Values)
        {
          Interaction iter = null;
          if (!tenant.interactions.LookForInteraction(row.interactionID, ref iter, ierror, context))
            return false;
          // Only rows whose interaction is Unassigned are claimed; every other row is passed over.
          if (iter.status == tenant.statuses.statusUnassigned)
          {
            if (interaction == null)
            {
              interaction = iter;
              // The first unassigned row met is claimed: SetStatus moves it to Queued with the
              // calling agent's ID.
              if (!iter.SetStatus(interaction.topicID, CompareID.GetID(callingAgent), tenant.statuses.statusQueued, interaction.type, CompareID.GetID(callingAgent), descriptionCode, ierror, context))
                return false;

              Segment segment = null;
              if (!tenant.segments.LoadSegment(iter.segmentID, ref segment, ierror, context))
                return false;
              // With queueAllSameContact set, the loop goes on claiming later unassigned rows of
              // the same customer; otherwise the first claim ends the search. For rows X and Y of
              // customer C and Z of another customer, X and Y are claimed and Z is left.
              if (segment.queueAllSameContact)
                continue;

              return true;
            }
            else
            {
              // Rows with no customer are not claimed once a first interaction has been taken.
              if (iter.Customer != null && iter.Customer == interaction.Customer)
              {
                // Customers are compared with ==. These extra claims are not returned: interaction
                // still names the first one, so Execute saves only its ID.
                if (!iter.SetStatus(iter.topicID, CompareID.GetID(callingAgent), tenant.statuses.statusQueued, iter.type, CompareID.GetID(callingAgent), descriptionCode, ierror, context))
                  return false;
              }
            }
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
