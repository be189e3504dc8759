/*
 * An action step that moves interactions under a parent interaction found through a chosen
 * interaction property. Execute takes the interaction list and the single interaction stored as
 * locals in the block and sends each one to DoInteraction. DoInteraction picks the property value,
 * asks the database for a parent, rewrites the parent and thread links, and may fix the subject.
 * It then runs an optional child action on the moved interaction. The nested wrapper class carries
 * the editor's view of the step and builds a fresh step in Validate, and Encode and Decode save
 * and restore the two ID fields as text parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Net.Mail;
using SolriVan.Shared;
using SolriVan.Shared.iService.Database;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class InteractionSetParent : Base, Action.IActionStep
  {
    #region Static
    /// <summary>
    /// Prefix for the method names passed to each Context, so every method here is reported under
    /// this class.
    /// </summary>
    const string nameSpace = "SolriVan.Shared.iService.Objects.ActionSteps";
    public static string memberName = "interactionSetParent";
    /// <summary>
    /// Written into the step header by Encode, giving a line such as
    /// "$step(interactionsetparent)$".
    /// </summary>
    public static string stepParam = "interactionsetparent";
    /// <summary>
    /// Editor template; its bindings step.propertyID and step.changeAction.steps read the wrapper's
    /// propertyID and changeAction fields.
    /// </summary>
    public static string ngActionStepPartial =
    @"
  <script type=""text/ng-template"" id=""interactionSetParent.html"">
    <div class=""row formstep box-bg-white action-step-interactionsetparent"" ng-controller=""ControllerStepInteractionSetParent"">
      <div class=""col-md-12"">
        <h4>Change Interaction Parent</h4>
      </div>
      <div class=""col-md-12"">
        <step-input-6 label=""'Property'""><select iservice-id=""Property"" class=""form-control property-list"" ng-model=""step.propertyID"" ng-options=""property.id as property.option for property in intProperties.list()""></select></step-input-6>
        <step-input-12 label=""'Action run when parent is found'""><div iservice-id-prefix=""'ChildStep'"" ng-repeat=""steps in [step.changeAction.steps]"" ng-include=""'action-steps.html'""></step-input-12>
      </div>
    </div>
  </script>";
    #endregion
    #region ActionsActionInteractionSetParent
    /// <summary>
    /// Editor-side shape of the step: it holds the nested action as a wrapped object rather than as
    /// an ID.
    /// </summary>
    public class ActionsActionInteractionSetParent
    {
      public string propertyID;
      public Action.ActionsAction changeAction;

      /// <summary>
      /// Copies the property ID and, only when an action ID is set, loads and wraps that action;
      /// otherwise changeAction stays null.
      /// </summary>
      public bool Wrap(InteractionSetParent step, IError ierror, Context context)
      {
        propertyID = step.propertyID;

        if(CompareID.NotEmpty(step.changeActionID))
        {
          Action action = null;
          if(!context.tenant.actions.LoadAction(step.changeActionID, ref action, ierror, context))
            return false;
          if(!action.Wrap(ref changeAction, ierror, context))
            return false;
        }

        return true;
      }

      #region Validate
      static string nameValidate = nameSpace + ".ActionsActionInteractionSetParent.Validate";
      /// <summary>
      /// Builds a new step from the editor data instead of changing an existing one; a user error
      /// returns true with createdStep left unset, while false means a system failure.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);//Benchmark
        try
        {
          // Trimmed so that surrounding whitespace does not affect the property lookup.
          propertyID = Pointer.KeepNotNull(propertyID).Trim();
          
          InteractionSetParent step = new InteractionSetParent();

          InteractionPropertyDefinition property = null;
          if(!GetInteractionPropertyID(propertyID, ref property, ierror, context))
            return false;
          if(ierror.HaveUserError())
            return true;
          step.propertyID = propertyID;

          if(changeAction != null)
          {
            // Passes step.SetAction, which stores the sub-action's ID in the new step's
            // changeActionID.
            Action.ModifyHelper helperAction = new Action.ModifyHelper(changeAction, step.SetAction);
            if(!helperAction.Validate(ierror, context))
              return false;
            if(ierror.HaveUserError())
              return true;
            // Registers the nested helper with the parent, so the sub-action is handled together
            // with the outer action.
            helper.subActionHelpers.Add(helperAction);
          }

          // Reached only when neither the property nor the sub-action raised a user error.
          createdStep = step;

          return true;
        }
        catch(Exception exception) { return ierror.ExceptionError(context, exception); }
      }
      #endregion
    }
    #endregion

    #region Encode
    static string nameEncode = nameSpace + ".InteractionSetParent.Encode";
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);//Benchmark
      try
      {
        encoded.AppendLine("$step(" + stepParam + ")$");
        
        // Both values are written even when empty, and Decode reads them back by name.
        EncodeParameter(encoded, "propertyID", propertyID);
        EncodeParameter(encoded, "changeActionID", changeActionID);

        encoded.AppendLine("$endstep$");
        
        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    #endregion

    #region Decode
    static string nameDecode = nameSpace + ".InteractionSetParent.Decode";
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);//Benchmark
      try
      {
        List<string> parameterNames = new List<string>();
        List<string> parameterValues = new List<string>();
        // Fills two parallel lists; names other than the two known ones are ignored, and a
        // repeated name lets the later value win.
        Decode(encoded, parameterNames, parameterValues);
        for(int index = 0, count = parameterNames.Count; index < count; index++)
        {
          string parameterName = parameterNames[index];
          string parameterValue = parameterValues[index];
          if(Compare.Comp(parameterName, "propertyID"))
            propertyID = parameterValue;
          else if(Compare.Comp(parameterName, "changeActionID"))
            changeActionID = parameterValue;
        }

        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    #endregion

    #region Execute
    static string nameExecute = nameSpace + ".InteractionSetParent.Execute";
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Set Interaction Parent");//::
      try
      {
        // Arguments
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        // The locals under the null key hold the current search results and the current
        // interaction; both may be set, and the list is handled first.
        InteractionSearch.Row.List rowInteractions = block.GetLocal<InteractionSearch.Row.List>(null);
        Interaction interaction = block.GetLocal<Interaction>(null);
        

        InteractionPropertyDefinition property = null;
        if(!GetInteractionPropertyID(propertyID, ref property, ierror, context))
          return false;

        // A missing or invalid property ends the step without failing the whole action.
        if(ierror.HaveUserError())
          return true;

        if(rowInteractions != null)
        {
          if(!DoInteractions(block, property, rowInteractions, callingAgent, descriptionCode, ierror, context))
            return false;
        }
        if(interaction != null)
        {
          if(!DoInteraction(block, property, interaction, callingAgent, descriptionCode, ierror, context))
            return false;
        }

        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }

    static string nameDoInteractions = nameSpace + ".InteractionSetParent.DoInteractions";
    bool DoInteractions(FormMaker.Block block, InteractionPropertyDefinition property, InteractionSearch.Row.List interactions, Contact agent, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDoInteractions);//Benchmark
      try
      {
        // Each row is loaded as a full interaction; a failure on any row stops the rows after it.
        foreach(InteractionSearch.Row row in interactions.Values)
        {
          Interaction interaction = null;
          if(!context.tenant.interactions.LookForInteraction(row.interactionID, ref interaction, ierror, context))
            return false;

          if(!DoInteraction(block, property, interaction, agent, descriptionCode, ierror, context))
            return false;
        }
        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    #endregion

    #region DoInteraction
    static string nameDoInteraction = nameSpace + ".InteractionSetParent.DoInteraction";
    bool DoInteraction(FormMaker.Block block, InteractionPropertyDefinition property, Interaction interaction, Contact agent, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDoInteraction, "Interaction " + interaction.interactionID);
      try
      {
        // Refreshed before the thread-root check so the check uses current data.
        if(!context.connection.CheckRefresh(ierror, context, interaction))
          return false;

        // Only thread roots are moved; an interaction that is already inside a thread is left as
        // it is.
        if(interaction.NotThreadRoot())
          return true;

        if(!context.connection.CheckRefresh(ierror, context, interaction.properties))
          return false;

        // The interaction's own first value for the property wins, and the case's first value is
        // the fallback. For example, an interaction with no value whose case holds ["123"] gives
        // "123"; if neither has a value, nothing changes.
        string[] interactionParents = interaction.properties.GetValueStrings(property);
        InteractionCase interactionCase = null;
        if(!context.tenant.cases.LoadCase(interaction.threadID, ref interactionCase, ierror, context))
          return false;
        // The null-conditional covers a case that was not found.
        string[] caseParents = interactionCase?.GetValueStrings(property);
        
        string toInteractionID = interactionParents != null && interactionParents.Length >= 1 ? interactionParents[0] : (caseParents != null && caseParents.Length >= 1 ? caseParents[0] : "");
        if(CompareID.EmptyID(toInteractionID))
          return true;

        string parentInteractionID = null;
        // The stored procedure gets the interaction, the property and the value; a null result
        // means no match, and the interaction is left unchanged.
        if(!Procedures.iServiceInteractionsPropertiesFindOldest.SingleOrNoResultString(context.connection, CompareID.StringID(interaction), CompareID.StringID(property), toInteractionID, ref parentInteractionID, ierror, context))
          return false;

        if(parentInteractionID == null)
          return true;

        Interaction parentInteraction = null;
        if(!context.tenant.interactions.LookForInteraction(parentInteractionID, ref parentInteraction, ierror, context))
          return false;

        // The database is updated first, and the in-memory fields are set only after that
        // succeeds, so a failed update leaves the object as it was.
        if(!Procedures.iServiceInteractionsSetParent.NoResult(context.connection, CompareID.StringID(interaction), CompareID.StringID(parentInteraction), parentInteraction.threadID, ierror, context))
          return false;

        interaction.parentID = parentInteraction.interactionID;
        interaction.threadID = parentInteraction.threadID;
        // Takes the parent's topic but keeps the assignee, status and type, recording the agent as
        // the one who made the change.
        if(!interaction.SetStatus(parentInteraction.topicID, interaction.assignedToID, interaction.status, interaction.type, CompareID.GetID(agent), descriptionCode, ierror, context))
          return false;

        string subject = null;
        if(!interaction.GetSubject(ref subject, ierror, context))
          return false;
        bool wasRe = false;
        // Strips any existing reference from the subject and reports through wasRe whether it is a
        // reply.
        if(!MessageParse.Subject.RemoveReference(ref subject, ref wasRe, ierror, context))
          return false;
        if(wasRe)
        {
          // A reference built from the parent and child IDs is put back only for reply subjects,
          // and UserDescription is called for this change.
          if(!MessageParse.Subject.AddReferenceAfterRe(ref subject, parentInteraction.interactionID, interaction.interactionID, ierror, context))
            return false;
          context.UserDescription();
          // A composition takes priority over an email, and only one of them is updated; each
          // update writes the database before the cached subject.
          if(interaction.composition != null)
          {
            if(!Procedures.iServiceInteractionsCompositionsModify.NoResult(context.connection, CompareID.StringID(interaction), subject, false, ierror, context))
              return false;
            interaction.composition.subject = subject;
          }
          else if(interaction.email != null)
          {
            if(!Procedures.iServiceInteractionsEmailsModifySubject.NoResult(context.connection, CompareID.StringID(interaction), subject, ierror, context))
              return false;
            interaction.email.subject = subject;
          }
        }

        // Runs after the re-parenting, so the status is set from the interaction's new thread
        // state.
        if(!interaction.SetInitialCustomerEmailStatus(descriptionCode, ierror, context))
          return false;

        if(CompareID.NotEmpty(changeActionID))
        {
          Action changeAction = null;
          if(!context.tenant.actions.LoadAction(changeActionID, ref changeAction, ierror, context))
            return false;

          // The child block starts from the current block, but its list is replaced with an empty
          // one so that the child action sees only this interaction and does not process the outer
          // list again.
          FormMaker.Block runningBlock = new FormMaker.Block(block);
          runningBlock.SetLocal<InteractionSearch.Row.List>(null, new InteractionSearch.Row.List());
          runningBlock.SetLocal<Interaction>(null, interaction);
          if(!changeAction.Execute(runningBlock, descriptionCode, ierror, context))
            return false;
        }

        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    #endregion

    #region SetAction
    static string nameSetAction = nameSpace + ".Historic.SetAction";
    public bool SetAction(Action changeAction, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSetAction);//Benchmark
      try
      {
        // Called through ModifyHelper during Validate to record the saved sub-action's ID.
        this.changeActionID = CompareID.GetID(changeAction);
        return true;
      }
      catch(Exception exception) { return ierror.ExceptionError(context, exception); }
    }
    #endregion

    public static InteractionSetParent.ActionsActionInteractionSetParent wrapperType;
    /// <summary>
    /// Saved by Encode and restored by Decode; Execute reads it to find the property definition.
    /// </summary>
    public string propertyID;
    /// <summary>
    /// When this is empty, DoInteraction stops after the re-parenting and runs no child action.
    /// </summary>
    public string changeActionID;
  }
}
