/*
 * Subscribes the calling contact to an answer article as a workflow action step, by adding an
 * "article-" entry to that contact's subscriptions property. The wrapper, Encode and Decode carry
 * the single article expression the same way as the sibling steps. Execute resolves the article
 * and applies the same segment and visibility checks as the feedback step, plus a separate
 * subscribe right. It writes the property only when the entry is not already there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using Sample;
using static SolriVan.Shared.iService.Objects.AccessRights;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects.ActionSteps;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  // FIND ANSWER SUBSCRIBE

  public class FindAnswerSubscribe : Base, Action.IActionStep
  {
    public static ActionsActionFindAnswerSubscribe wrapperType;
    /// <summary>
    /// Form expression that resolves to the article ID when Execute runs.
    /// </summary>
    public string articleID;

    public static string memberName = "findAnswerSubscribe";
    public static string stepParam = "findanswersubscribe";
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""findAnswerSubscribe.html"">
    <div class=""row formstep box-bg-white action-step-findanswersubscribe"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Find Answer Subscribe</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Article ID'""><input iservice-id=""IntID"" type=""text"" value="""" class=""form-control"" ng-model=""step.articleID""></step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionFindAnswerSubscribe
    {
      public string articleID;

      public bool Wrap (
        FindAnswerSubscribe step,
        IError ierror,
        Context context
      )
      {
        articleID = step.articleID;

        return true;
      }
      private static string nameValidate;

      /// <summary>
      /// Creates a new step carrying the article expression as entered, without trimming.
      /// </summary>
      public bool Validate(
        Action.ModifyHelper helper,
        ref Action.IActionStep createdStep,
        IError ierror,
        Shared.Context caller
      )
      {
        Shared.Context context = new SolriVan.Shared.Context(caller, ref nameValidate);
        try
        {
          FindAnswerSubscribe step = new FindAnswerSubscribe();
          step.articleID = articleID;
          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError (context, e);
        }
      }
    }

    public bool Encode(StringBuilder encoded, IError ierror, Shared.Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(findanswersubscribe)$");
        EncodeParameter(encoded, "articleID", articleID);
        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    private static string nameEncode;

    public bool Decode(string encoded, IError ierror, Shared.Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> parameterNames = new List<string>();
        List<string> parameterValues = new List<string>();
        Decode (encoded, parameterNames, parameterValues);

        int parameterCount = parameterNames.Count;
        for (int i = 0; i < parameterCount; ++i)
        {
          string name = parameterNames[i];
          string value = parameterValues[i];
          if (Compare.Comp (name, "articleID")) articleID = value;
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    private static string nameDecode;

    public bool Execute(SolriVan.Shared.iService.Objects.FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Find Answers Subscribe");
      try
      {
        // An earlier user error ends the step with true, so it adds no error of its own.
        if (ierror.HaveUserError ()) return true;

        Contact agent = block.GetLocal<Contact>("callingAgent");
        StringTable<string> results = block.MakeValue<StringTable<string>> ("results");
        StringTable<string> inputs = block.MakeValue<StringTable<string>> ("inputs");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List> ("accessRights");
        StringSet accessibleSegmentIDs = block.MakeValue<StringSet> ("accessibleSegmentIDs");

        if (ierror.HaveUserError ()) return true;

        // Both the find-answers tab right and the subscribe right are required.
        if (!accessRights.Has (context.tenant.accessRights.rightTabTopFindAnswers.right) || !accessRights.Has(context.tenant.accessRights.rightTabFindAnswersSubscribe.right)) return ierror.UserError (context, "Access denied.");

        string articleIDFinal = null;
        if (!Forms.FormInputFinalize (articleID, inputs, results, ref articleIDFinal, ierror, context)) return false;
        articleIDFinal = SolriVan.String.TrimOrNull (articleIDFinal);

        Interaction interaction = null;
        if (!context.tenant.interactions.LookForInteraction(articleIDFinal, ref interaction, ierror, context)) return false;
        if (interaction == null || interaction.composition == null || interaction.composition.findAnswer == null) return ierror.UserError (context, "Invalid article ID.");
        // Gives the same message as a missing article, so segment membership is not revealed.
        if (!accessibleSegmentIDs.Has(interaction.segmentID)) return ierror.UserError (context, "Invalid article ID.");

        Topic.Visibility topicVisibility = Topic.Visibility.DELETED;
        if (!context.tenant.topics.GetTopicTreeVisibility(interaction.topicID, ref topicVisibility, ierror, context)) return false;

        bool isAgent = false;
        if (!Contact.IsAgent(agent, ref isAgent, ierror, context)) return false;

        // Non-agents may only subscribe to public articles under a PUBLIC topic tree. The DELETED
        // starting value keeps an unset visibility from passing.
        if (!isAgent)
        {
          if (!interaction.composition.findAnswer.isPublic || topicVisibility != Topic.Visibility.PUBLIC) return ierror.UserError (context, "Invalid article ID.");
        }

        // Refreshes the tenant's contact property definitions before propertySubscriptions is read
        // from them.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) return false;

        ContactPropertyDefinition subscriptionsProperty = context.tenant.contactPropertyDefinitions.propertySubscriptions;
        StringSet subscriptions = agent.properties.GetValueStringSet (subscriptionsProperty);
        // Example: article ID "42" gives the entry "article-42".
        string entry = "article-" + articleIDFinal;
        // Subscribing twice is harmless: an existing entry leaves the property untouched and the
        // step still succeeds.
        if (!subscriptions.Has (entry))
        {
          // Copies the current items into a new list and appends the entry, so SetProperty
          // receives the complete list with all earlier subscriptions kept.
          List<ContactProperties.Value.Item> newSubscriptionsValue = new List<ContactProperties.Value.Item> (agent.properties.GetValueItems (subscriptionsProperty));
          newSubscriptionsValue.Add (new ContactProperties.Value.Item() { value = entry });
          if (!agent.properties.SetProperty(agent, subscriptionsProperty, newSubscriptionsValue, ierror, context)) return false;
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    private static string nameExecute;
  }
}
