/*
 * Records a 1-to-5 rating for an answer article as a workflow action step. The wrapper moves the
 * two form expressions to and from the editor, and Encode and Decode serialize them between
 * "$step(findanswerfeedback)$" and "$endstep$". Execute resolves the article and rating, then
 * checks rights and segment access, plus public visibility for callers who are not agents. It
 * throttles repeat anonymous feedback from the same IP address and then submits the rating.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using Sample;
using static SolriVan.Shared.iService.Objects.AccessRights;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects.ActionSteps;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  // FIND ANSWER FEEDBACK

  public class FindAnswerFeedback : Base, Action.IActionStep
  {
    public static ActionsActionFindAnswerFeedback wrapperType;
    /// <summary>
    /// Form expression for the article; together with rating it is resolved against the form inputs
    /// when Execute runs.
    /// </summary>
    public string articleID;
    public string rating;

    public static string memberName = "findAnswerFeedback";
    public static string stepParam = "findanswerfeedback";
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""findAnswerFeedback.html"">
    <div class=""row formstep box-bg-white action-step-findanswerfeedback"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Find Answer Feedback</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Article ID'""><input iservice-id=""IntID"" type=""text"" value="""" class=""form-control"" ng-model=""step.articleID""></step-input-6>
        <step-input-6 label=""'Rating'""><input iservice-id=""Rating"" type=""text"" value="""" class=""form-control"" ng-model=""step.rating""></step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionFindAnswerFeedback
    {
      public string articleID;
      public string rating;

      public bool Wrap (
        FindAnswerFeedback step,
        IError ierror,
        Context context
      )
      {
        articleID = step.articleID;
        rating = step.rating;

        return true;
      }
      private static string nameValidate;

      /// <summary>
      /// Copies both expressions into a new step exactly as entered; no trimming happens at this
      /// stage.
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
          FindAnswerFeedback step = new FindAnswerFeedback();
          step.articleID = articleID;
          step.rating = rating;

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
        encoded.AppendLine("$step(findanswerfeedback)$");
        EncodeParameter(encoded, "articleID", articleID);
        EncodeParameter(encoded, "rating", rating);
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
          // Because of the else-if, each name sets at most one field; a repeated name keeps its
          // last value.
          if (Compare.Comp (name, "articleID")) articleID = value;
          else if (Compare.Comp (name, "rating")) rating = value;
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
      Context context = new Context(caller, ref nameExecute, "Find Answer Feedback");
      try
      {
        // An earlier user error ends this step quietly with true, so no second error is added. The
        // same check repeats after the block values are read.
        if (ierror.HaveUserError ()) return true;

        // May be null for an anonymous visitor, which is the only case the IP throttle below
        // applies to.
        Contact agent = block.GetLocal<Contact>("callingAgent");
        StringTable<string> results = block.MakeValue<StringTable<string>> ("results");
        StringTable<string> inputs = block.MakeValue<StringTable<string>> ("inputs");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List> ("accessRights");
        StringSet accessibleSegmentIDs = block.MakeValue<StringSet> ("accessibleSegmentIDs");
        string ipAddress = block.GetLocal<string> ("ipAddress");
        string sessionID = block.GetLocal<string>("sessionID");

        if (ierror.HaveUserError ()) return true;

        if (!accessRights.Has (context.tenant.accessRights.rightTabTopFindAnswers.right)) return ierror.UserError (context, "Access denied.");

        string articleIDFinal = null;
        if (!Forms.FormInputFinalize (articleID, inputs, results, ref articleIDFinal, ierror, context)) return false;
        articleIDFinal = SolriVan.String.TrimOrNull (articleIDFinal);

        string ratingFinal = null;
        if (!Forms.FormInputFinalize (rating, inputs, results, ref ratingFinal, ierror, context)) return false;
        ratingFinal = SolriVan.String.NotNull (ratingFinal).Trim ();
        int ratingInt = 0;
        // Example: " 4 " trims to "4" and parses to 4. Inputs such as "0", "6", "4.5" or an empty
        // value all fail with the range message.
        if (!int.TryParse (ratingFinal, out ratingInt) || ratingInt < 1 || ratingInt > 5) return ierror.UserError (context, "Rating must be in range 1 through 5.");

        Interaction interaction = null;
        if (!context.tenant.interactions.LookForInteraction(articleIDFinal, ref interaction, ierror, context)) return false;
        // A missing article, missing find-answer content, an inaccessible segment and a non-public
        // article all produce the same message, so the caller cannot tell these cases apart.
        if (interaction == null || interaction.composition == null || interaction.composition.findAnswer == null) return ierror.UserError (context, "Invalid article ID.");
        if (!accessibleSegmentIDs.Has(interaction.segmentID)) return ierror.UserError (context, "Invalid article ID.");

        // Starts as DELETED, so a topic whose visibility is never set cannot count as PUBLIC.
        Topic.Visibility topicVisibility = Topic.Visibility.DELETED;
        if (!context.tenant.topics.GetTopicTreeVisibility(interaction.topicID, ref topicVisibility, ierror, context)) return false;

        bool isAgent = false;
        if (!Contact.IsAgent(agent, ref isAgent, ierror, context)) return false;

        // Agents may rate any article in an accessible segment; everyone else needs both a public
        // article and a PUBLIC topic tree.
        if (!isAgent)
        {
          if (!interaction.composition.findAnswer.isPublic || topicVisibility != Topic.Visibility.PUBLIC) return ierror.UserError (context, "Invalid article ID.");
        }

        int feedbackID = 0;
        int ipCount = 0;
        // Defaults to the current time; GetFeedback can replace it with the time of an earlier
        // submission.
        DateTime mostRecentTimeSubmitted = Time.CurrentTime ();
        if (!interaction.composition.findAnswer.GetFeedback(agent, sessionID, ipAddress, ref feedbackID, ref ipCount, ref mostRecentTimeSubmitted, ierror, context)) return false;
        // Only anonymous callers are throttled, and only when this IP address already has feedback
        // from the last two minutes. Example: last submission at 10:00 and now 10:01 gives a
        // cutoff of 9:59, so the rating is refused; at 10:03 the cutoff is 10:01 and it is
        // accepted.
        if (agent == null && ipCount != 0 && mostRecentTimeSubmitted >= Time.CurrentTime().AddMinutes(-2)) return ierror.UserError (context, "Feedback already submitted from this IP address recently.");

        if (!interaction.composition.findAnswer.SubmitFeedback(agent, sessionID, ipAddress, ratingInt, ierror, context)) return false;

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
