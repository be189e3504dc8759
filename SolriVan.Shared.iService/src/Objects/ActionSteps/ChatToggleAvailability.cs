using System;
using System.Web.Script.Serialization;
using System.Text;
using SolriVan;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps {
  /// <summary>
  /// This action toggles availability for an agent (if he is an agent).
  /// </summary>
  public class ChatToggleAvailability : Base, Action.IActionStep {
    /// <summary>Wrapper funcionality for terse JSON serialization</summary>
    public static ActionsActionChatToggleAvailability wrapperType = null;

    #region Static Strings

    private static string nameEncode = Class.Name(typeof(ChatToggleAvailability), "Encode");
    private static string nameDecode = Class.Name(typeof(ChatToggleAvailability), "Decode");
    private static string nameExecute = Class.Name(typeof(ChatToggleAvailability), "Execute");
    #endregion
    #region Interface Methods

    /// <summary>
    /// Encode the parameters of the action step into a formated string.
    /// </summary>
    /// <param name="encoded">The string we append our information too.</param>
    /// <param name="ierror">Error object to manage errors.</param>
    /// <param name="caller">Call stack object to track errors.</param>
    /// <returns>Returns true if no errors occured, or false if an error occured.</returns>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameEncode);
      try {
        // The step has no parameters, so only the tag lines are written and Decode reads nothing.
        encoded.AppendLine("$step(chattoggleavailability)$");

        encoded.AppendLine("$endstep$");

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Decode the string into the objects parameterrs.
    /// </summary>
    /// <param name="encoded">The encoded string that represents the object's parameters.</param>
    /// <param name="ierror">Error object to manage errors.</param>
    /// <param name="caller">Call stack object to track errors.</param>
    /// <returns>Returns true if no errors occured, or false if an error occured.</returns>
    public bool Decode(string encoded, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameDecode);
      try {
        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Execute the action using the given set of arguments.
    /// </summary>
    /// <param name="arguments">Object containing all our arguments (e.g., callingAgent, tenant, interaction objects to act on).</param>
    /// <param name="descriptionCode">Description code to store for this interaction step (optional/can be blank)</param>
    /// <param name="ierror">Error object to manage errors.</param>
    /// <param name="caller">Call stack object to track errors.</param>
    /// <returns></returns>
    public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameExecute, "Chat Toggle Availability");
      try {
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");
        Tenant tenant = arguments.GetLocal<Tenant>("tenant");

        // The agent is refreshed before its state is read, so the toggle starts from the current
        // stored value and does not undo another change.
        if (!context.connection.CheckRefresh(ierror, context, callingAgent))
          return false;

        // Callers that are not agents end the step as a success with no change.
        if (callingAgent == null || callingAgent.agentInfo == null)
          return true;

        // The new value is set in memory first, then saved and published; if the save fails, the
        // in-memory value has already been flipped.
        callingAgent.agentInfo.isAvailable = !callingAgent.agentInfo.isAvailable;

        // The agent's ID is passed both as the target and as the one who made the change, with the
        // current time.
        if (!Shared.iService.Database.Procedures.iServiceAgentsOptionsSetAvailable.NoResult(context.connection, CompareID.StringID(callingAgent), callingAgent.agentInfo.isAvailable, CompareID.StringID(callingAgent), Time.CurrentTime(), ierror, context))
          return false;

        // Agent and chat listeners are told in order after the save, so both see the stored state.
        if (!Agents.PublishUpdate(callingAgent, ierror, context))
          return false;

        if (!Chats.PublishUpdateAgentStatus(callingAgent, ierror, context))
          return false;

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion
    #region Properties
    #region Angular

    /// <summary>Text representation of "chatToggleAvailability" for controller and template naming.</summary>
    public static string memberName = "chatToggleAvailability";

    /// <summary>Text representation of "chattoggleavailability" for controller and template naming.</summary>
    public static string stepParam = "chattoggleavailability";

    /// <summary>Partial template for this step to be included into the full action step list.</summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""chatToggleAvailability.html"">
    <div class=""row formstep box-bg-white action-step-chattoggleavailability"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Chat Toggle Availability</h4>
      </div>
      <div class=""col-md-12"">
        Calling agent will have chat availaibility toggled on/off.
      </div>
    </div>
  </script>"; // end-ngActionStepPartial
    #endregion
    #endregion
    #region Helper Classes
    /// <summary>
    /// Helper class that allows for strongly typed serialization of this class in terse encoded format
    /// via the JavaScriptSerializer. 
    /// Wrapper class represents how the action step is stored inside the database for this action when action:"chattoggleavailability".
    /// Note: This is required for our remote interface integration.
    /// </summary>
    public class ActionsActionChatToggleAvailability {
      
      #region Static Strings

      private static string nameValidate = Class.Name(typeof(ActionsActionChatToggleAvailability), "Validate");
      #endregion
      /// <summary>
      /// Wrap a step into JSON object to send serialized into a remote call to this site.
      /// </summary>
      /// <param name="step">Object to wrap.</param>
      /// <param name="ierror">Error object to manage errors.</param>
      /// <param name="context">Call stack object to track errors.</param>
      /// <returns>Returns true if no errors occured, or false if an error occured.</returns>
      public bool Wrap(ChatToggleAvailability step, IError ierror, Context context) {


        // There is nothing to copy, since the step carries no settings.
        return true;
      }

      /// <summary>
      /// Validate the object and convert into a object that represents the array of arguments for the action step.
      /// </summary>
      /// <param name="helper">Helper object that will let us append access to referenced content into a remote pull operation.</param>
      /// <param name="createdStep">Out variable that will recieve the converted object ready for action step execution.</param>
      /// <param name="ierror">Error object to manage errors.</param>
      /// <param name="caller">Call stack object to track errors.</param>
      /// <returns>Returns true if no errors occured, or false if an error occured.</returns>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameValidate);
        try {
          // Validation always succeeds because there are no fields to check.
          ChatToggleAvailability step = new ChatToggleAvailability();

          
          createdStep = step;
          return true;
        } catch (Exception e) {
          return ierror.ExceptionError(context, e);
        }
      }
    }
    #endregion
  }
}
