/*
 * Defines a workflow action step that saves a reply draft on message-queue interactions without
 * sending it. Like the other queue steps, it keeps three text fields (interaction IDs expression,
 * answer details expression, result name). These are shared by the step, its nested editor
 * wrapper, the Angular template and the MessageQueue Encode and Decode helpers. Execute runs the
 * common preparation: refresh description codes, resolve interactions and answer, substitute an
 * external agent on server runs, then check access rights. After that, it only rebuilds each
 * interaction's response from the answer and records the response ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class MessageQueueSaveDraft: Base, Action.IActionStep
  {
    public static ActionsActionMessageQueueSaveDraft wrapperType;
    /// <summary>
    /// Expression that MessageQueue.GetAnswerInteractions turns into the interactions whose drafts
    /// are saved.
    /// </summary>
    public string interactionIDsField;
    /// <summary>
    /// Expression that MessageQueue.GetAnswerDetails turns into the answer holding the draft
    /// content and agent fields.
    /// </summary>
    public string answerField;
    /// <summary>
    /// Key under which each draft response's interaction ID is saved into the "results" table.
    /// </summary>
    public string resultName;

    /// <summary>
    /// memberName matches the template id "messageQueueSaveDraft.html"; stepParam is the tag Encode
    /// writes.
    /// </summary>
    public static string memberName = "messageQueueSaveDraft";
    public static string stepParam = "MessageQueueSaveDraft";

    /// <summary>
    /// Shares its encoded layout with the other queue steps and differs only in the tag.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      return MessageQueue.Encode(encoded, MessageQueueSaveDraft.stepParam, interactionIDsField, answerField, resultName, ierror, caller);
    }

    /// <summary>
    /// Only the three text fields are restored, each by reference.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      return MessageQueue.Decode(encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller);
    }

    /// <summary>
    /// Each ng-model path must match a field name for editor values to reach the wrapper.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""messageQueueSaveDraft.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-savedraft"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Save Draft</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Answer Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.answerField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionMessageQueueSaveDraft
    {
      public string interactionIDsField;
      public string answerField;
      public string resultName;

      /// <summary>
      /// Copies the step's fields into the editor shape and always returns true.
      /// </summary>
      public bool Wrap( MessageQueueSaveDraft step, IError ierror, Context context )
      {
        interactionIDsField = step.interactionIDsField;
        answerField = step.answerField;
        resultName = step.resultName;
        return true;
      }

      static string nameValidate = "MessageQueueSaveDraft.Validate";
      /// <summary>
      /// Produces a new step with each text field trimmed by String.TrimOrNull; exceptions go to
      /// ierror.ExceptionError.
      /// </summary>
      public bool Validate( Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller )
      {
        Context context = new Context( caller, ref nameValidate ); try
        {
          MessageQueueSaveDraft step = new MessageQueueSaveDraft();
          step.interactionIDsField = String.TrimOrNull( interactionIDsField );
          step.answerField = String.TrimOrNull( answerField );
          step.resultName = String.TrimOrNull( resultName );
          createdStep = step;
          return true;
        } catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
      }
    }

    static string nameExecute = "MessageQueueSaveDraft.Execute";
    public bool Execute( Block arguments, string descriptionCode, IError ierror, Context caller )
    {
      Context context = new Context( caller, ref nameExecute, "Save Draft" ); try
      {
        var tenant = context.tenant;
        var callingAgent = arguments.GetLocal<Contact>( "callingAgent" );
        var accessibleSegments = arguments.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
        var websiteID = arguments.GetLocal<string>( "websiteID" );
        var results = arguments.MakeValue<Sample.StringTable<string>>( "results" );
        var accessRightsAgent = arguments.MakeValue<AccessRights.Right.List>( "accessRights" );

        // The codes are refreshed before codeSaveDraft is read, and the caller's descriptionCode
        // is replaced by it.
        if ( !context.connection.CheckRefresh( ierror, context, tenant.descriptionCodes ) ) return false;
        descriptionCode = tenant.descriptionCodes.codeSaveDraft.codeID;

        var includeInteractions = new List<Interaction>();
        bool isServerExecute = false;
        // false is a system failure; a recorded user error stops the step but still returns true.
        if ( !MessageQueue.GetAnswerInteractions( arguments, interactionIDsField, includeInteractions, ref isServerExecute, ierror, context ) ) return false;
        if ( ierror.HaveUserError() ) return true;

        MessageQueue.MessageQueueAnswer includeAnswer = null;
        if ( !MessageQueue.GetAnswerDetails( arguments, answerField, ref includeAnswer, ierror, context ) ) return false; if ( ierror.HaveUserError() ) return true;

        if ( isServerExecute )
        {
          // AgentPrefixExternal @ClientPrimary email should exist to satisfy include answer agent. 
          string fndsegmentID = includeInteractions[ 0 ].segmentID;
          if ( !MessageQueue.FindCreateExternalAgent( includeAnswer.agentEmailAddress, includeAnswer.agentFirstName, includeAnswer.agentLastName, fndsegmentID, ref callingAgent, ierror, context ) ) return false; if ( ierror.HaveUserError() ) return true;
          accessibleSegments.Add( fndsegmentID );
        }

        // A server run bypasses the top queue right, yet more than one interaction still requires
        // the supervise right.
        bool haveUserAccess = accessRightsAgent.Has( tenant.accessRights.rightTabTopMessageQueue.right ) || isServerExecute;
        if ( callingAgent == null || !haveUserAccess ) { return ierror.UserError( context, "Access denied (Tab.Top.MessageQueue)." ); }
        bool isSupervisor = accessRightsAgent.Has( tenant.accessRights.rightTabMessageQueueSupervise.right );
        if ( includeInteractions.Count > 1 && !isSupervisor ) { return ierror.UserError( context, "Access denied (Tab.MessageQueue.Supervise)." ); }

        foreach ( var include in includeInteractions )
        {
          using ( new SubContext( context, "Question " + include.interactionID ) )
          {
            //Load/Reset the response with the include answer.
            Interaction includeResponse = null;
            // Both flags are false, so the response is stored as a draft and not sent.
            // includeResponse receives the response interaction whose ID is saved next.
            if ( !MessageQueue.UpdateRootQuestionResponse( arguments, includeAnswer, include, false, /* sendInteraction */ false, ref includeResponse, descriptionCode, ierror, context ) ) return false;
            if ( ierror.HaveUserError() ) return true;
            if ( !SaveResult( resultName, includeResponse.interactionID, results, ierror, context ) ) return false;
          }
        }
        return true;
      } catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
    }
  }

}
