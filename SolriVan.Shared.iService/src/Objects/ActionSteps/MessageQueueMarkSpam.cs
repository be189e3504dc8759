/*
 * Defines a workflow action step that marks message-queue interactions as spam. It shares the
 * interaction, answer and result fields, the wrapper and the Encode and Decode helpers with the
 * other queue steps. For each interaction, Execute looks up the segment's spam topic and rebuilds
 * the response. It moves the question and response to that topic, then finalizes the response and
 * resolves it as a public note. Next it resolves the question and adds the spam customer type to
 * the customer, updating service levels for the Queued and Unassigned statuses. The order matters:
 * the response must be finalized before the question can be resolved with it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class MessageQueueMarkSpam: Base, Action.IActionStep
  {
    public static ActionsActionMessageQueueMarkSpam wrapperType;
    /// <summary>
    /// Resolved by MessageQueue.GetAnswerInteractions into the interactions to mark.
    /// </summary>
    public string interactionIDsField;
    /// <summary>
    /// Resolved by MessageQueue.GetAnswerDetails; the answer's destEmail and agent fields are used
    /// during finalization and on server runs.
    /// </summary>
    public string answerField;
    /// <summary>
    /// Key used by SaveResult for the finalized response's interaction ID.
    /// </summary>
    public string resultName;

    /// <summary>
    /// memberName matches the template id "messageQueueMarkSpam.html"; stepParam tags the encoded
    /// step.
    /// </summary>
    public static string memberName = "messageQueueMarkSpam";
    public static string stepParam = "MessageQueueMarkSpam";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      return MessageQueue.Encode(encoded, MessageQueueMarkSpam.stepParam, interactionIDsField, answerField, resultName, ierror, caller);
    }

    /// <summary>
    /// Restores the three text fields by reference from the encoded text.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      return MessageQueue.Decode(encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller);
    }

    /// <summary>
    /// The ng-model bindings use the same names as the step's fields.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""messageQueueMarkSpam.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-markspam"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Mark As Spam</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Answer Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.answerField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionMessageQueueMarkSpam
    {
      public string interactionIDsField;
      public string answerField;
      public string resultName;

      /// <summary>
      /// Copies the three fields out of the step and always returns true.
      /// </summary>
      public bool Wrap( MessageQueueMarkSpam step, IError ierror, Context context )
      {
        interactionIDsField = step.interactionIDsField;
        answerField = step.answerField;
        resultName = step.resultName;
        return true;
      }

      static string nameValidate = "MessageQueueMarkSpam.Validate";
      /// <summary>
      /// Builds a new step from trimmed values, reporting exceptions through ierror.
      /// </summary>
      public bool Validate( Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller )
      {
        Context context = new Context( caller, ref nameValidate ); try
        {
          MessageQueueMarkSpam step = new MessageQueueMarkSpam();
          step.interactionIDsField = String.TrimOrNull( interactionIDsField );
          step.answerField = String.TrimOrNull( answerField );
          step.resultName = String.TrimOrNull( resultName );
          createdStep = step;
          return true;
        } catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
      }
    }

    static string nameExecute = "MessageQueueMarkSpam.Execute";
    public bool Execute( Block arguments, string descriptionCode, IError ierror, Context caller )
    {
      Context context = new Context( caller, ref nameExecute, "Mark Spam" ); try
      {
        var tenant = context.tenant;
        var callingAgent = arguments.GetLocal<Contact>( "callingAgent" );
        var accessibleSegments = arguments.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
        var websiteID = arguments.GetLocal<string>( "websiteID" );
        var results = arguments.MakeValue<Sample.StringTable<string>>( "results" );
        var accessRightsAgent = arguments.MakeValue<AccessRights.Right.List>( "accessRights" );

        // Refreshing the codes comes before reading codeMarkSpam, which overrides the
        // descriptionCode argument.
        if ( !context.connection.CheckRefresh( ierror, context, tenant.descriptionCodes ) ) return false;
        descriptionCode = tenant.descriptionCodes.codeMarkSpam.codeID;

        var includeInteractions = new List<Interaction>();
        bool isServerExecute = false;
        // A system failure returns false; a user error ends the step with true.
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

        // The server path bypasses the top queue right only; multiple interactions still need the
        // supervise right.
        bool haveUserAccess = accessRightsAgent.Has( tenant.accessRights.rightTabTopMessageQueue.right ) || isServerExecute;
        if ( callingAgent == null || !haveUserAccess ) { return ierror.UserError( context, "Access denied (Tab.Top.MessageQueue)." ); }
        bool isSupervisor = accessRightsAgent.Has( tenant.accessRights.rightTabMessageQueueSupervise.right );
        if ( includeInteractions.Count > 1 && !isSupervisor ) { return ierror.UserError( context, "Access denied (Tab.MessageQueue.Supervise)." ); }

        foreach ( var include in includeInteractions )
        {
          using ( new SubContext( context, "Question " + include.interactionID ) )
          {
            string markSpamTopicID = null;
            // Each interaction uses its own segment's spam topic. An empty topic ID ends the whole
            // step with a user error, and interactions handled earlier in the loop keep their
            // changes.
            if ( !context.tenant.segments.GetSpamTopicID( include.segmentID, ref markSpamTopicID, ierror, context ) ) return false;
            if ( CompareID.EmptyID( markSpamTopicID ) ) return ierror.UserError( context, "Failed to find spam topic for segment ID {0}", include.segmentID );
            
            //Load/Reset the response with the include answer.
            Interaction includeResponse = null;
            // This first pass rebuilds the response without sending, giving a response record that
            // can be retopiced.
            if ( !MessageQueue.UpdateRootQuestionResponse( arguments, includeAnswer, include, false, /* sendInteraction */ false, ref includeResponse, descriptionCode, ierror, context ) ) return false;
            if ( ierror.HaveUserError() ) return true;
            using ( new SubContext( context, "Change Topic" ) )
            {
              if ( !include.ChangeTopic( markSpamTopicID, callingAgent, descriptionCode, ierror, context ) ) return false;
              if ( !includeResponse.ChangeTopic( markSpamTopicID, callingAgent, descriptionCode, ierror, context ) ) return false;
            }
            // Force the last response for statistics and recheck
            using ( new SubContext( context, "Finalize Response " + includeResponse.interactionID ) )
            {
              // The second call passes true for both flags, so the response is rebuilt again for
              // sending. It is then finalized and resolved as a public note of the resolve-note
              // type, linked to itself.
              if ( !MessageQueue.UpdateRootQuestionResponse( arguments, includeAnswer, include, true, /* sendInteraction */ true, ref includeResponse, descriptionCode, ierror, context ) ) return false;
              if ( !includeResponse.FinalizeComposition( arguments, callingAgent, websiteID, include.Customer.contactID, includeAnswer.destEmail, accessibleSegments, false, ierror, context ) ) return false;
              if ( ierror.HaveUserError() ) return true;
              if ( !includeResponse.SetStatusResolved( includeResponse.topicID, null, context.tenant.statuses.statusPublicNote, context.tenant.interactionTypes.typeResolveNote, CompareID.GetID( callingAgent ), descriptionCode, includeResponse, ierror, context ) ) return false;

            }
            using ( new SubContext( context, $"Resolve {include.interactionID} With {includeResponse.interactionID}" ) )
            {
              // The question becomes Resolved, unless it was SentWaitingReply, in which case it
              // becomes Sent. It is resolved with the finalized response.
              Statuses.Status resultStatus = context.tenant.statuses.statusResolved;
              if ( include.status == context.tenant.statuses.statusSentWaitingReply )
                resultStatus = context.tenant.statuses.statusSent;
              if ( !include.SetStatusResolved( include.topicID, null, resultStatus, include.type, CompareID.GetID( callingAgent ), descriptionCode, includeResponse, ierror, context ) ) return false;
              if ( ierror.HaveUserError() ) return true;
            }

            // Change the customer information if needed.
            if ( !context.connection.CheckRefresh( ierror, context, tenant.contactPropertyDefinitions ) ) return false;
            var customerTypeDefintion = tenant.contactPropertyDefinitions.propertyCustomerType;
            var valueSpam = Lists.customerTypeSpam.value;

            if ( !context.connection.CheckRefresh( ierror, context, include.Customer ) ) return false;
            if ( !context.connection.CheckRefresh( ierror, context, include.Customer.properties ) ) return false;
            if ( !include.Customer.properties.HasValue( customerTypeDefintion, valueSpam ) )
            {
              // Builds the new value list from the existing items plus the spam value, so other
              // customer types are kept rather than replaced.
              var items = new List<ContactProperties.Value.Item>( include.Customer.properties.GetValueItems( customerTypeDefintion ) );
              items.Add( new ContactProperties.Value.Item { value = valueSpam } );
              if ( !include.Customer.properties.SetProperty( callingAgent, tenant.contactPropertyDefinitions.propertyCustomerType, items, ierror, context ) ) return false;
              // If the customer should not show in the queue.
              if ( !context.connection.CheckRefresh( ierror, context, tenant.statuses ) ) return false;
              // Service levels are updated for the Queued and Unassigned statuses. Because of the
              // short-circuit ||, the second call only runs if the first one succeeds.
              if ( !SolriVan.Shared.iService.Database.Procedures.iServiceServiceLevelsUpdateContactProperties.NoResult( context.connection, CompareID.StringID( include.Customer ), CompareID.StringID( tenant.statuses.statusQueued ), ierror, context ) ||
                   !SolriVan.Shared.iService.Database.Procedures.iServiceServiceLevelsUpdateContactProperties.NoResult( context.connection, CompareID.StringID( include.Customer ), CompareID.StringID( tenant.statuses.statusUnassigned ), ierror, context ) )
                return false;
            }
            if ( !SaveResult( resultName, includeResponse.interactionID, results, ierror, context ) ) return false;
          }
        }
        return true;
      } catch ( Exception e ) { return ierror.ExceptionError( context, e ); }
    }
  }

}
