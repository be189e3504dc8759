/*
 * Runs an action step that sets one interaction property on interactions whose customer is the
 * contact running the form. The editor wrapper validates into a new CustomerStatusSet. Encode and
 * Decode carry its three settings, interactionIDsField, name and value, in a
 * $step(customerstatusset)$ block. Execute first resolves and checks the interactions in
 * GetInteractions, then finds the property definition by name. It then calls DoInteraction for
 * each interaction, which writes either a case thread property or message properties depending on
 * the definition.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Sample;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class CustomerStatusSet : Base, Action.IActionStep
  {
    public static string memberName = "customerStatusSet";
    public static string stepParam = "customerstatusset";

    /// <summary>
    /// The ng-model names match the wrapper's three fields; this template uses its own controller,
    /// ControllerStepCustomerStatusSet.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""customerStatusSet.html"">
    <div class=""row formstep box-bg-white action-step-customerstatusset"" ng-controller=""ControllerStepCustomerStatusSet"">
      <div class=""col-md-12"">
        <h4>Set Customer Status</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Name'""><input iservice-id=""Name"" type=""text"" value="""" class=""form-control"" ng-model=""step.name""></step-input-6>
        <step-input-6 label=""'Value'""><input iservice-id=""Value"" type=""text"" value="""" class=""form-control"" ng-model=""step.value""></step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionCustomerStatusSet
    {
      public string interactionIDsField;
      public string name;
      public string value;

      public bool Wrap(CustomerStatusSet step, IError ierror, Context context)
      {
        interactionIDsField = step.interactionIDsField;
        name = step.name;
        value = step.value;
        return true;
      }

      static string nameValidate = "CustomerStatusSetSetStep.Validate";

      /// <summary>
      /// Normalizes the wrapper fields and copies them into a new step returned through
      /// createdStep. interactionIDsField only goes through String.NotNull, name is also trimmed,
      /// and value goes through TrimOrNull.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        var context = new Context(caller, ref nameValidate, "Set Customer Status");
        try
        {
          interactionIDsField = String.NotNull(interactionIDsField);
          name = String.NotNull(name).Trim();
          value = String.TrimOrNull(value);

          var step = new CustomerStatusSet();
          step.interactionIDsField = interactionIDsField;
          step.name = name;
          step.value = value;
          createdStep = step;

          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }

    } // class ActionsActionCustomerStatusSet
    public static ActionsActionCustomerStatusSet wrapperType;

    public string interactionIDsField;
    public string name;
    public string value;

    static string nameEncode = "CustomerStatusSetStep.Encode";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(customerstatusset)$");

        EncodeParameter(encoded, "interactionIDsField", interactionIDsField);
        EncodeParameter(encoded, "name", name);
        EncodeParameter(encoded, "value", value);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameDecode = "CustomerStatusSetSetStep.Decode";

    /// <summary>
    /// Recognized parameter names are assigned to fields. Unknown names are ignored, and a field
    /// absent from the block keeps its current value.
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
          if (Compare.Comp(parameterName, "name"))
            name = parameterValue;
          else if (Compare.Comp(parameterName, "value"))
            value = parameterValue;
          else if (Compare.Comp(parameterName, "interactionIDsField"))
            interactionIDsField = parameterValue;
        } // loop over property values

        return true;

      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameGetInteractions = "CustomerStatusSetStep.Execute.GetInteractions";

    /// <summary>
    /// Fills the caller's list with the interactions named by interactionIDsField and stops at the
    /// first problem. The field is resolved through Forms.FormInputFinalizeObj into a string array,
    /// which passes through String.NotNull before the loop.
    /// </summary>
    public static bool GetInteractions(FormMaker.Block arguments, string interactionIDsField, List<Interaction> interactions, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameGetInteractions);
      try
      {
        var tenant = arguments.GetLocal<Tenant>("tenant");
        var callingAgent = arguments.GetLocal<Contact>("callingAgent");
        var results = arguments.MakeValue<StringTable<string>>("results");
        var inputs = arguments.MakeValue<StringTable<string>>("inputs");
        var accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");

        string[] interactionIDs = null;
        if (!Forms.FormInputFinalizeObj<string[]>(interactionIDsField, inputs, results, ref interactionIDs, ierror, context)) return false;
        interactionIDs = String.NotNull(interactionIDs);
        foreach (var httpInteractionID in interactionIDs)
        {
          Interaction httpInteraction = null;
          if (!tenant.interactions.LookForInteraction(httpInteractionID, ref httpInteraction, ierror, context)) return false;
          // An ID with no matching interaction becomes a user error naming that ID.
          if (httpInteraction == null)
            return ierror.UserError(context, "Invalid interaction ID specified: {0}", httpInteractionID);
          interactions.Add(httpInteraction);
          // A null callingAgent, or a customer other than the caller, ends the loop with a user
          // error. Example: with IDs "12" and "15" where the caller is the customer of 12 only, 12
          // passes; 15 is added and then rejected, and Execute stops on the user error without
          // setting anything.
          if (callingAgent == null || httpInteraction.Customer != callingAgent)
            return ierror.UserError(context, "Only customer contact can set customer status state: {0}", httpInteractionID);
        }
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameExecute = "CustomerStatusSetStep.Execute";

    public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameExecute, "Set Customer Status");
      try
      {
        var callingAgent = arguments.GetLocal<Contact>("callingAgent");

        var interactions = new List<Interaction>();
        if (!GetInteractions(arguments, interactionIDsField, interactions, ierror, context))
          return false;
        // A user error recorded so far ends the step here with true, while a false from the call
        // above is returned as is.
        if (ierror.HaveUserError())
          return true;

        InteractionPropertyDefinition definition = null;
        // Resolves the step's property name into its definition; a user error from the lookup ends
        // the step on the next check.
        if (!GetInteractionPropertyName(name, ref definition, ierror, context)) return false;
        if (ierror.HaveUserError())
          return true;

        var newValueStr = value;
        // Example: the value "Resolved" becomes one PropertyValue with only its second argument
        // set. An empty value gives null, which DoInteraction turns into an empty value list for
        // the property.
        var newValue = CompareID.EmptyID(newValueStr) ? null : new Properties.PropertyValue(null, newValueStr, null, null, null, null);

        foreach (var interaction in interactions)
          DoInteraction(definition, interaction, newValue, callingAgent, ierror, context);
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameDoInteraction = "CustomerStatusSetStep.Execute.DoInteraction";

    /// <summary>
    /// Writes the new value onto one interaction as a one-item update list holding a SetProperty
    /// for the definition's propertyID. Case properties go to the case found by the interaction's
    /// threadID; all others go to the message itself.
    /// </summary>
    bool DoInteraction(InteractionPropertyDefinition definition, Interaction interaction, Properties.PropertyValue newValue, Contact agent, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameDoInteraction, "Interaction " + interaction.interactionID);
      try
      {
        // Runs context.connection.CheckRefresh on the interaction before its properties are
        // written; false aborts this interaction.
        if (!context.connection.CheckRefresh(ierror, context, interaction))
          return false;

        var propertyValues = new List<Properties.PropertyValue>();
        if (newValue != null)
          propertyValues.Add(newValue);
        var updatedProperty = new Properties.SetProperty() { propertyID = definition.propertyID, values = propertyValues };
        var propertyUpdates = new List<Properties.SetProperty>() { updatedProperty };
        if (definition.IsCase())
        {
          InteractionCase interactionCase = null;
          if (!context.tenant.cases.LookForCase(interaction.threadID, ref interactionCase, ierror, context)) return false;
          // A thread whose case no longer exists is skipped and counts as success.
          if (interactionCase == null) // case has been deleted, skip
            return true;
          if (!interactionCase.SetThreadProperties(propertyUpdates, agent, ierror, context))
            return false;
        }
        else
        {
          if (!InteractionProperties.SetMessageProperties(interaction, propertyUpdates, true, agent, ierror, context))
            return false;
        }
        return true;

      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

  } // class CustomerStatusSet
}
