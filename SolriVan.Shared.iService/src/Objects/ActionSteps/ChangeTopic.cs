using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;

namespace SolriVan.Shared.iService.Objects.ActionSteps {
  /// <summary>
  /// This action re-sets the assigned topic for an interaction.
  /// </summary>
  public class ChangeTopic : Base, Action.IActionStep {
    /// <summary>Wrapper funcionality for terse JSON serialization</summary>
    public static ActionsActionChangeTopic wrapperType = null;

    /// <summary>Topic ID to set/change interaction into.</summary>
    public string topicID;

    #region Static Strings

    /// <summary>
    /// Method-name strings are built once per type and passed by ref into each Context, so error
    /// traces name the failing method without building a string on every call.
    /// </summary>
    private static string nameEncode = Class.Name(typeof(ChangeTopic), "Encode");
    private static string nameDecode = Class.Name(typeof(ChangeTopic), "Decode");
    private static string nameExecute = Class.Name(typeof(ChangeTopic), "Execute");
    private static string nameDoInteractions = Class.Name(typeof(ChangeTopic), "DoInteractions");
    private static string nameDoInteraction = Class.Name(typeof(ChangeTopic), "DoInteraction");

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
        // The step tag must match stepParam ("changetopic"), since the tag is how a stored step
        // maps back to this class when the action is read again.
        encoded.AppendLine("$step(changetopic)$");

        // topicID is the only parameter written, so Decode only has to recognise this one name;
        // any new field must be added to both methods.
        EncodeParameter(encoded, "topicID", topicID);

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
      // Decode leaves topicID unchanged when the text has no topicID entry, so a step decoded from
      // an empty body keeps its old value.
      Context context = new Context(caller, ref nameDecode);
      try {
        List<string> names = new List<string>();
        List<string> values = new List<string>();
        Base.Decode(encoded, names, values);
        int length = names.Count;
        for(int index=0; index<length; index++) {
          string name = names[index];
          string value = values[index];
          // Names not listed are skipped silently, so unknown entries in older or newer encodings
          // do not fail the decode.
          if(Compare.Comp(name, "topicID"))
            this.topicID = value;
        }

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Execute the action using the given set of arguments.
    /// </summary>
    /// <param name="block">Object containing all our arguments (e.g., callingAgent, tenant, interaction objects to act on).</param>
    /// <param name="descriptionCode">Description code to store for this interaction step (optional/can be blank)</param>
    /// <param name="ierror">Error object to manage errors.</param>
    /// <param name="caller">Call stack object to track errors.</param>
    /// <returns></returns>
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameExecute, "Change Topic");
      try {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        // The list and the single interaction are both read from the block, and either or both may
        // be null; when both are null the step does nothing and still returns true.
        InteractionSearch.Row.List interactions = block.GetLocal<InteractionSearch.Row.List>(null);
        Interaction interaction = block.GetLocal<Interaction>(null);

        string topicID = null;
        // The configured topic text is resolved to a final ID before any interaction is touched,
        // so an unresolvable topic stops the step before anything changes.
        if (!Forms.FormInputTopic(this.topicID, null, null, ref topicID, ierror, context))
          return false;

        // A user error leaves the step returning true (not false) so the failure is reported as a
        // user message rather than an exception path.
        if (ierror.HaveUserError())
          return true;

        // Statuses and interaction types are refreshed before SetStatus is called, because
        // DoInteraction passes the interaction's current status and type back in unchanged.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.interactionTypes))
          return false;

        // Only a null description code gets the default; an empty string is passed through as
        // given.
        if(descriptionCode == null) {
          if(!context.connection.CheckRefresh(ierror, context, context.tenant.descriptionCodes))
            return false;

          // If no description code is set by the action, set one automatically.
          descriptionCode = context.tenant.descriptionCodes.codeChangeTopic.codeID;
        }

        // The list is handled before the single interaction; if one interaction in the list fails,
        // the rest of the list and the single interaction are not processed.
        if (interactions != null) {
          if (!DoInteractions(interactions, topicID, callingAgent, descriptionCode, ierror, context))
            return false;
        }

        if (interaction != null) {
          if (!DoInteraction(interaction, topicID, callingAgent, descriptionCode, ierror, context))
            return false;
        }

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    private bool DoInteractions(InteractionSearch.Row.List interactions, string topicID, Contact agent, string descriptionCode, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameDoInteractions);
      try {
        foreach (var row in interactions.Values) {
          Interaction interaction = null;
          // Each row holds only an ID, so the full interaction is loaded before it can be changed.
          if (!context.tenant.interactions.LookForInteraction(row.interactionID, ref interaction, ierror, context))
            return false;

          if (!DoInteraction(interaction, topicID, agent, descriptionCode, ierror, context))
            return false;
        }

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    private bool DoInteraction(Interaction interaction, string topicID, Contact agent, string descriptionCode, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameDoInteraction);
      try {
        // Only the topic changes: the assignee, status and type are passed back as they already
        // are, and the agent's ID is recorded as the one who made the change.
        if (!interaction.SetStatus(topicID, interaction.assignedToID, interaction.status, interaction.type, CompareID.GetID(agent), descriptionCode, ierror, context))
          return false;

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion

    #region Properties
    #region Angular

    /// <summary>Text representation of "changeTopic" for controller and template naming.</summary>
    public static string memberName = "changeTopic";

    /// <summary>Text representation of "changetopic" for controller and template naming.</summary>
    public static string stepParam = "changetopic";

    /// <summary>Partial template for this step to be included into the full action step list.</summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""changeTopic.html"">
    <div class=""row formstep box-bg-white action-step-changetopic"" ng-controller=""ControllerStepChangeTopic"">
      <div class=""col-md-12"">
        <h4>Change Interaction Topic</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Topic'"">Note: Selected topic can be in a different segment than the affected interaction(s).<br><select iservice-id=""Topic"" class=""form-control topic-list"" ng-model=""step.topicID"" ng-options=""topic.id as topic.option for topic in topics.list()""></select></step-input-6>
      </div></div>
    </div>
  </script>"; // end-ngActionStepPartial
    #endregion
    #endregion
    #region Helper Classes
    /// <summary>
    /// Helper class that allows for strongly typed serialization of this class in terse encoded format
    /// via the JavaScriptSerializer. 
    /// Wrapper class represents how the action step is stored inside the database for this action when action:"changetopic".
    /// Note: This is required for our remote interface integration.
    /// </summary>
    public class ActionsActionChangeTopic {
      /// <summary>
      /// segmentID is set only by Wrap, and Validate never reads it back, so it goes out with the
      /// wrapped data but is ignored when a step is built from it.
      /// </summary>
      public string segmentID;
      public string topicID;

      #region Static Strings

      private static string nameValidate = Class.Name(typeof(ActionsActionChangeTopic), "Validate");
      #endregion
      /// <summary>
      /// Wrap a step into JSON object to send serialized into a remote call to this site.
      /// </summary>
      /// <param name="step">Object to wrap.</param>
      /// <param name="ierror">Error object to manage errors.</param>
      /// <param name="context">Call stack object to track errors.</param>
      /// <returns>Returns true if no errors occured, or false if an error occured.</returns>
      public bool Wrap(ChangeTopic step, IError ierror, Context context) {
        this.topicID = step.topicID;

        // A topic with no known segment makes Wrap fail after topicID is already copied, so the
        // wrapper may be left half filled.
        if (!context.tenant.topics.GetTopicSegmentID(step.topicID, ref this.segmentID, ierror, context))
          return false;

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
          // A null topicID becomes an empty string here, so the lookup below gets an empty ID
          // rather than null.
          this.topicID = String.NotNull(topicID).Trim();

          ChangeTopic step = new ChangeTopic();

          Topic topic = null;
          if (!context.tenant.topics.LookForTopic(topicID, ref topic, ierror, context))
            return false;
          
          // The lookup can succeed and still return no topic; that case is reported as a user
          // error instead of building a step that points to a missing topic.
          if (topic == null)
            return ierror.UserError(context, "Invalid topic ID '{0}' specified in change topic action step.", topicID);

          step.topicID = topicID;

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
