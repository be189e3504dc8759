/*
 * Defines a workflow action step that hands message-queue interactions to a chosen agent. The
 * nested wrapper class carries the editor's values in both directions: Wrap copies them out of a
 * step, and Validate builds a new step from trimmed values. Encode and Decode store the three text
 * fields through the shared MessageQueue helpers, and the Angular template binds the same field
 * names. Execute reads the interactions and answer details from the block arguments. It then
 * checks access rights and whether the target agent can take the work, and for each interaction it
 * rebuilds the response, sets the status and owner, sends a notification and records the response
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class MessageQueueAssign: Base, Action.IActionStep
  {
    public static ActionsActionMessageQueueAssign wrapperType;
    /// <summary>
    /// Field expression handed to MessageQueue.GetAnswerInteractions, which fills the list of
    /// interactions this step acts on.
    /// </summary>
    public string interactionIDsField;
    /// <summary>
    /// Field expression handed to MessageQueue.GetAnswerDetails to build the answer; its
    /// reassignAgentID, body and agent fields drive Execute.
    /// </summary>
    public string answerField;
    /// <summary>
    /// Key under which SaveResult stores each response interaction ID in the shared "results"
    /// table.
    /// </summary>
    public string resultName;
    /// <summary>
    /// Passed to Agents.CheckCanAssign. Encode and Decode only carry the three text fields, so this
    /// flag travels through the wrapper and Validate, not through the encoded form.
    /// </summary>
    public bool validateAvailability = true;

    /// <summary>
    /// memberName matches the template id "messageQueueAssign.html"; stepParam is the tag written
    /// by Encode.
    /// </summary>
    public static string memberName = "messageQueueAssign";
    public static string stepParam = "MessageQueueAssign";

    /// <summary>
    /// Uses the same encoded layout as the other queue steps, told apart only by stepParam.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      return MessageQueue.Encode(encoded, MessageQueueAssign.stepParam, interactionIDsField, answerField, resultName, ierror, caller);
    }

    /// <summary>
    /// Fills the three text fields by reference; validateAvailability keeps whatever value the
    /// instance already holds.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      return MessageQueue.Decode(encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller);
    }

    /// <summary>
    /// Each ng-model path (step.interactionIDsField, step.answerField, step.resultName) must match
    /// a field name above for the editor to round-trip. No input is offered for
    /// validateAvailability.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""messageQueueAssign.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-unqueue"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Assign To Agent</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Answer Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.answerField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionMessageQueueAssign
    {
      public string interactionIDsField;
      public string answerField;
      public string resultName;
      public bool validateAvailability = true;

      /// <summary>
      /// Copies step values into the editor shape, including validateAvailability; it cannot fail
      /// and always returns true.
      /// </summary>
      public bool Wrap( MessageQueueAssign step, IError ierror, Context context )
      {
        interactionIDsField = step.interactionIDsField;
        answerField = step.answerField;
        resultName = step.resultName;
        validateAvailability = step.validateAvailability;
        return true;
      }

      static string nameValidate = "MessageQueueAssign.Validate";
      /// <summary>
      /// Builds a fresh step instead of changing an existing one, trimming each text field with
      /// String.TrimOrNull. An exception is reported through ierror.ExceptionError and its result
      /// is returned.
      /// </summary>
      public bool Validate( Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller )
      {
        Context context = new Context( caller, ref nameValidate ); try
        {
          MessageQueueAssign step = new MessageQueueAssign();
          step.interactionIDsField = String.TrimOrNull( interactionIDsField );
          step.answerField = String.TrimOrNull( answerField );
          step.resultName = String.TrimOrNull( resultName );
          step.validateAvailability = validateAvailability;
          createdStep = step;
          return true;
        } catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
      }
    }

    static string nameExecute = "MessageQueueAssign.Execute";
    public bool Execute( Block arguments, string descriptionCode, IError ierror, Context caller )
    {
      Context context = new Context( caller, ref nameExecute, "Assign" ); try
      {
        var tenant = context.tenant;
        var callingAgent = arguments.GetLocal<Contact>( "callingAgent" );
        var accessibleSegments = arguments.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
        var websiteID = arguments.GetLocal<string>( "websiteID" );
        var results = arguments.MakeValue<Sample.StringTable<string>>( "results" );
        var accessRightsAgent = arguments.MakeValue<AccessRights.Right.List>( "accessRights" );

        // The description codes must be refreshed before codeReassign is read; the descriptionCode
        // argument is then overwritten, so any code the caller passed in is ignored.
        if ( !context.connection.CheckRefresh( ierror, context, tenant.descriptionCodes ) ) return false;
        descriptionCode = tenant.descriptionCodes.codeReassign.codeID;

        var includeInteractions = new List<Interaction>();
        bool isServerExecute = false;
        // A false return means a system failure and is passed on. A recorded user error instead
        // ends the step early with true, which is the pattern used after each helper call below.
        if ( !MessageQueue.GetAnswerInteractions( arguments, interactionIDsField, includeInteractions, ref isServerExecute, ierror, context ) ) return false;
        if ( ierror.HaveUserError() ) return true;

        MessageQueue.MessageQueueAnswer includeAnswer = null;
        if ( !MessageQueue.GetAnswerDetails( arguments, answerField, ref includeAnswer, ierror, context ) ) return false; if ( ierror.HaveUserError() ) return true;

        // On a server run, callingAgent is replaced by the external agent that
        // FindCreateExternalAgent finds or creates from the answer's agent fields, in the segment
        // of the first interaction. That segment is then added to the accessible set. This path
        // indexes element 0, so the list is expected to be non-empty here.
        if ( isServerExecute )
        {
          // AgentPrefixExternal @ClientPrimary email should exist to satisfy include answer agent. 
          string fndsegmentID = includeInteractions[ 0 ].segmentID;
          if ( !MessageQueue.FindCreateExternalAgent( includeAnswer.agentEmailAddress, includeAnswer.agentFirstName, includeAnswer.agentLastName, fndsegmentID, ref callingAgent, ierror, context ) ) return false; if ( ierror.HaveUserError() ) return true;
          accessibleSegments.Add( fndsegmentID );
        }

        // A server run bypasses only the top queue right. The supervise check below still applies,
        // so two interactions without the supervise right are denied even on a server run.
        bool haveUserAccess = accessRightsAgent.Has( tenant.accessRights.rightTabTopMessageQueue.right ) || isServerExecute;
        if ( callingAgent == null || !haveUserAccess ) { return ierror.UserError( context, "Access denied (Tab.Top.MessageQueue)." ); }
        bool isSupervisor = accessRightsAgent.Has( tenant.accessRights.rightTabMessageQueueSupervise.right );
        if ( includeInteractions.Count > 1 && !isSupervisor ) { return ierror.UserError( context, "Access denied (Tab.MessageQueue.Supervise)." ); }

        Contact assign = null;
        // The target contact comes from reassignAgentID. CheckCanAssign then judges all
        // interactions together, honouring validateAvailability.
        if ( !tenant.contacts.LookForContact( includeAnswer.reassignAgentID, ref assign, ierror, context ) ) return false;
        if ( !Agents.CheckCanAssign( callingAgent, includeInteractions.ToArray(), assign, validateAvailability, ierror, context ) ) return false; if ( ierror.HaveUserError() ) return true;
        // includeAnswer is changed inside the loop. Keeping the requested body and quote flag lets
        // each iteration start from them, so an unsent reply loaded for one interaction does not
        // carry over into the next.
        var requestedBodyHtml = includeAnswer.bodyHtml;
        var requestedAddQuotedQuestion = includeAnswer.addQuotedQuestion;
        foreach ( var include in includeInteractions )
        {
          using ( new SubContext( context, "Question " + include.interactionID ) )
          {
            Interaction unsentResponse = null;
            // This branch covers a pending interaction assigned back to the caller. The body is
            // replaced by the unsent response's best HTML body when one exists, and quoting is
            // turned off because that text already holds the full reply.
            if ( include.status == context.tenant.statuses.statusPending && assign == callingAgent )
            {
              //Bring the unsentResponse if exists.  Unsent responses will include a final non-quoted copy of the text to be properly reassigned to another agent.
              if ( !context.tenant.interactions.GetUnsentResponse( include, ref unsentResponse, ierror, context ) ) return false;
              includeAnswer.bodyHtml = requestedBodyHtml;
              if ( unsentResponse != null )
                if ( !unsentResponse.GetBestHtmlBody( ref includeAnswer.bodyHtml, ierror, context ) ) return false;
              // Do not include the quoted question when resuming message, because the unsent response has the entire reply
              includeAnswer.addQuotedQuestion = false;
            }
            else
            {
              includeAnswer.bodyHtml = requestedBodyHtml;
              includeAnswer.addQuotedQuestion = requestedAddQuotedQuestion;
            }
            // Load/Reset the response with the include answer.
            if ( !MessageQueue.UpdateRootQuestionResponse( arguments, includeAnswer, include, false, /* sendInteraction */ false, ref unsentResponse, descriptionCode, ierror, context ) ) return false;
            if ( ierror.HaveUserError() ) return true;
            
            // check to see if the statusPending do not Assigned to Queued, keep it pending
            // - resuming an unsent response
            
            Statuses.Status statusToApply = context.tenant.statuses.statusQueued;
            // wait for reply due to sent.
            if ( include.status == context.tenant.statuses.statusSentWaitingReply )
              statusToApply = include.status;
            // resuming an unsent response
            if ( include.status == context.tenant.statuses.statusPending )
              statusToApply = include.status;
            // Move the topic to this agent, even if they are not queued.
            if ( !include.SetStatus( include.topicID, CompareID.GetID( assign ), statusToApply, include.type, CompareID.GetID( callingAgent ), descriptionCode, ierror, context ) ) return false;
            // A notification is only sent when the work moves to someone other than the caller;
            // the segment's SMTP settings are used for it.
            if ( assign != callingAgent )
            {
              Segment segment = null;
              if ( !context.tenant.segments.LoadSegment( include.segmentID, ref segment, ierror, context ) ) return false;
              if ( !segment.SmtpSendAgentNotification( arguments, include, null, callingAgent, descriptionCode, ierror, context ) ) return false;
            }
            // There may be a case where we are invoked without the result variable defined. In that case, there is no error and the results are dropped
            if ( !SaveResult( resultName, unsentResponse.interactionID, results, ierror, context ) ) return false;
          }
        }
        return true;
      } catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
    }
  }

}
