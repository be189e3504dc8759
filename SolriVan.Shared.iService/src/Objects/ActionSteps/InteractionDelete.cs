/*
 * Runs an action step that deletes one interaction named by a form field. The editor wrapper
 * validates into a new InteractionDelete holding interactionID. Encode and Decode carry that
 * single setting in a $step(interactiondelete)$ block. Execute resolves the interaction through
 * Forms.FormInputInteraction, requires the admin-tools access right and then calls
 * Interaction.Delete with the calling agent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Sample;
using Regex = System.Text.RegularExpressions.Regex;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class InteractionDelete : Base, Action.IActionStep
  {
    public static string memberName = "interactionDelete";
    public static string stepParam = "interactiondelete";

    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""interactionDelete.html"">
    <div class=""row formstep box-bg-white action-step-interactiondelete"" ng-controller=""ControllerStepInteractionDelete"">
      <div class=""col-md-12"">
        <h4>Interaction Delete</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction ID'""><input iservice-id=""IntID"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionID""></step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionInteractionDelete
    {
      public string interactionID;

      public bool Wrap(InteractionDelete step, IError ierror, Context context)
      {
        interactionID = step.interactionID;
        return true;
      }

      static string nameValidate = "InteractionDeleteStep.Validate";

      /// <summary>
      /// Normalizes interactionID with String.NotNull and Trim and returns a new step through
      /// createdStep; nothing here checks that an ID was entered.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        var context = new Context(caller, ref nameValidate);
        try
        {
          interactionID = String.NotNull(interactionID).Trim();

          var step = new InteractionDelete();
          step.interactionID = interactionID;
          createdStep = step;

          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }

    } // class ActionsActionInteractionDelete
    public static ActionsActionInteractionDelete wrapperType;

    static Regex commandExprMatch = new Regex(@"^/exprmatch\s*(\w*)\s*$", RegexOptions.IgnoreCase);
    public string interactionID;

    static string nameEncode = "InteractionDeleteStep.Encode";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(interactiondelete)$");

        EncodeParameter(encoded, "interactionID", interactionID);

        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameDecode = "InteractionDeleteStep.Decode";

    /// <summary>
    /// Only a parameter named interactionID is applied; a later duplicate overrides an earlier one,
    /// and other names are ignored.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameDecode);
      try
      {
        var parameterNames = new List<string>();
        var parameterValues = new List<string>();
        Decode(encoded, parameterNames, parameterValues);
        var parameterCount = parameterNames.Count;
        for (var parameterI = 0; parameterI < parameterCount; parameterI++)
        {
          var parameterName = parameterNames[parameterI];
          var parameterValue = parameterValues[parameterI];
          if (Compare.Comp(parameterName, "interactionID"))
          {
            interactionID = parameterValue;
          }
        } // loop over property values

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameExecute = "InteractionDeleteStep.Execute";

    /// <summary>
    /// Steps run in a fixed order: stop on an earlier user error, resolve the interaction, refresh
    /// access rights, check the right, then delete. Nothing is deleted unless every earlier check
    /// passes.
    /// </summary>
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameExecute, "Interaction Delete");
      try
      {
        var tenant = context.tenant;
        var results = block.MakeValue<StringTable<string>>("results");
        var inputs = block.MakeValue<StringTable<string>>("inputs");
        var callingAgent = block.GetLocal<Contact>("callingAgent");
        var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        var accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

        // A user error left by earlier steps in the block ends this step with true before anything
        // is resolved; failures return false instead.
        if (ierror.HaveUserError())
          return true;
        Interaction interaction = null;
        // Resolves interactionID against inputs and results into an Interaction; a user error from
        // this resolution is caught by the check that follows.
        if (!Forms.FormInputInteraction(interactionID, false, inputs, results, ref interaction, ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;
        // The tenant's access-rights object goes through CheckRefresh before its admin-tools right
        // is read; false aborts.
        if (!context.connection.CheckRefresh(ierror, context, tenant.accessRights))
          return false;
        // Deleting requires the caller's rights list to hold the Tab.Top.AdminTools right. Without
        // it the step ends with a user error and nothing is deleted.
        if (!accessRights.Has(tenant.accessRights.rightTabTopAdminTools.right))
          return ierror.UserError(context, "Access denied (Tab.Top.AdminTools).");
        // A false from Delete is passed up; otherwise the step reports success.
        if (!interaction.Delete(callingAgent, ierror, context))
          return false;

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

  } // class InteractionDelete
}
