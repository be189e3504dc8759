/*
 * Defines a workflow action step that moves message-queue interactions and their responses to a
 * new topic. The step, its nested wrapper and the Angular template share three text fields: the
 * interaction IDs expression, the answer details expression and the result name. Encode and Decode
 * store these through the shared MessageQueue helpers. Execute follows the same preparation as the
 * other queue steps: refresh codes, read the interactions and answer, handle a server run, then
 * check rights. It then validates the topic once and, for each interaction, rebuilds the response,
 * retopics both records, notifies when unassigned and records the response ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class MessageQueueChangeTopic: Base, Action.IActionStep
  {
    public static ActionsActionMessageQueueChangeTopic wrapperType;
    /// <summary>
    /// Expression that MessageQueue.GetAnswerInteractions resolves into the interactions to
    /// retopic.
    /// </summary>
    public string interactionIDsField;
    /// <summary>
    /// Expression for MessageQueue.GetAnswerDetails; the resulting answer supplies changeTopicID
    /// and the agent fields used on server runs.
    /// </summary>
    public string answerField;
    /// <summary>
    /// Name under which each response interaction ID is written to the "results" table.
    /// </summary>
    public string resultName;

    /// <summary>
    /// memberName matches the template id "messageQueueChangeTopic.html"; stepParam is the tag
    /// Encode writes.
    /// </summary>
    public static string memberName = "messageQueueChangeTopic";
    public static string stepParam = "MessageQueueChangeTopic";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      return MessageQueue.Encode(encoded, MessageQueueChangeTopic.stepParam, interactionIDsField, answerField, resultName, ierror, caller);
    }

    /// <summary>
    /// Only the three text fields are read back by reference.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      return MessageQueue.Decode(encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller);
    }

    /// <summary>
    /// The ng-model paths must stay in step with the field names, or edited values will not reach
    /// Wrap and Validate.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""messageQueueChangeTopic.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-changetopic"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Change Topic</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Answer Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.answerField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionMessageQueueChangeTopic
    {
      public string interactionIDsField;
      public string answerField;
      public string resultName;

      /// <summary>
      /// Copies the step's three fields into the editor shape and always returns true.
      /// </summary>
      public bool Wrap( MessageQueueChangeTopic step, IError ierror, Context context )
      {
        interactionIDsField = step.interactionIDsField;
        answerField = step.answerField;
        resultName = step.resultName;
        return true;
      }

      static string nameValidate = "MessageQueueChange.Topic.Validate";
      /// <summary>
      /// Creates a new step with trimmed fields; exceptions are turned into an ierror report.
      /// </summary>
      public bool Validate( Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller )
      {
        Context context = new Context( caller, ref nameValidate ); try
        {
          MessageQueueChangeTopic step = new MessageQueueChangeTopic();
          step.interactionIDsField = String.TrimOrNull( interactionIDsField );
          step.answerField = String.TrimOrNull( answerField );
          step.resultName = String.TrimOrNull( resultName );
          createdStep = step;
          return true;
        } catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
      }
    }

    static string nameExecute = "MessageQueueChange.Topic.Execute";
    public bool Execute( Block arguments, string descriptionCode, IError ierror, Context caller )
    {
      Context context = new Context( caller, ref nameExecute, "Change Topic" ); try
      {
        var tenant = context.tenant;
        var callingAgent = arguments.GetLocal<Contact>( "callingAgent" );
        var accessibleSegments = arguments.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
        var websiteID = arguments.GetLocal<string>( "websiteID" );
        var results = arguments.MakeValue<Sample.StringTable<string>>( "results" );
        var accessRightsAgent = arguments.MakeValue<AccessRights.Right.List>( "accessRights" );

        // Refreshing the description codes comes first so codeChangeTopic can be read; it replaces
        // the caller's descriptionCode.
        if ( !context.connection.CheckRefresh( ierror, context, tenant.descriptionCodes ) ) return false;
        descriptionCode = tenant.descriptionCodes.codeChangeTopic.codeID;

        var includeInteractions = new List<Interaction>();
        bool isServerExecute = false;
        // false means a system failure; a recorded user error stops the step while still returning
        // true.
        if ( !MessageQueue.GetAnswerInteractions( arguments, interactionIDsField, includeInteractions, ref isServerExecute, ierror, context ) ) return false;
        if ( ierror.HaveUserError() ) return true;

        MessageQueue.MessageQueueAnswer includeAnswer = null;
        if ( !MessageQueue.GetAnswerDetails( arguments, answerField, ref includeAnswer, ierror, context ) ) return false; if ( ierror.HaveUserError() ) return true;

        if ( isServerExecute )
        {
          // MessageQueueChange Topic may be performed on every supervise page load
          // AgentPrefixExternal @ClientPrimary email should exist to satisfy include answer agent. 
          string fndsegmentID = includeInteractions[ 0 ].segmentID;
          if ( !MessageQueue.FindCreateExternalAgent( includeAnswer.agentEmailAddress, includeAnswer.agentFirstName, includeAnswer.agentLastName, fndsegmentID, ref callingAgent, ierror, context ) ) return false; if ( ierror.HaveUserError() ) return true;
          accessibleSegments.Add( fndsegmentID );
        }

        // A server run skips the top queue right check, but more than one interaction still
        // requires the supervise right.
        bool haveUserAccess = accessRightsAgent.Has( tenant.accessRights.rightTabTopMessageQueue.right ) || isServerExecute;
        if ( callingAgent == null || !haveUserAccess ) { return ierror.UserError( context, "Access denied (Tab.Top.MessageQueue)." ); }
        bool isSupervisor = accessRightsAgent.Has( tenant.accessRights.rightTabMessageQueueSupervise.right );
        if ( includeInteractions.Count > 1 && !isSupervisor ) { return ierror.UserError( context, "Access denied (Tab.MessageQueue.Supervise)." ); }

        var topicID = includeAnswer.changeTopicID;
        // The topic is checked once before the loop, so an invalid ID stops the step before any
        // interaction is changed.
        if ( !Topics.ValidateTopicID( topicID, false, ierror, context ) ) return false; if ( ierror.HaveUserError() ) return true;
        foreach ( var include in includeInteractions )
        {
          using ( new SubContext( context, "Question " + include.interactionID ) )
          {
            //Load/Reset the response with the include answer.
            Interaction includeResponse = null;
            // Rebuilds the response without sending it and hands back the response interaction
            // that is retopiced next.
            if ( !MessageQueue.UpdateRootQuestionResponse( arguments, includeAnswer, include, false, /* sendInteraction */ false, ref includeResponse, descriptionCode, ierror, context ) ) return false;
            if ( ierror.HaveUserError() ) return true;
            // The question and its response are both moved, so the pair stays under the same
            // topic.
            if ( !include.ChangeTopic( topicID, callingAgent, descriptionCode, ierror, context ) ) return false;
            if ( !includeResponse.ChangeTopic( topicID, callingAgent, descriptionCode, ierror, context ) ) return false;
            // Send some notification, this should refresh the Agent.
            if ( CompareID.EmptyID( include.assignedToID ) )
            {
              Segment segment = null;
              if ( !context.tenant.segments.LoadSegment( include.segmentID, ref segment, ierror, context ) ) return false;
              // The user-error check keeps a failed segment load from going on to a send attempt.
              if ( !ierror.HaveUserError() && !segment.SmtpSendAgentNotification( arguments, include, null, callingAgent, descriptionCode, ierror, context ) ) return false;
            }
            if ( !SaveResult( resultName, includeResponse.interactionID, results, ierror, context ) ) return false;
          }
        }
        return true;
      } catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
    }
  }
}
