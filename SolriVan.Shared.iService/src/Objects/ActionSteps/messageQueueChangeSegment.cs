/*
 * Defines an action step that forwards one or more customer questions to the segment that owns a
 * chosen mailbox. Encode and Decode hand the three string parameters to MessageQueue, tagged with
 * this step's stepParam. Execute reads the calling agent, rights, accessible segments and result
 * table from the argument block. It then resolves the interactions and answer details, can swap in
 * an external agent, checks rights and checks that the destination segment is standard. For each
 * question it updates the response, forwards the question and saves the response ID under
 * resultName. The nested wrapper copies fields out with Wrap, and Validate builds a fresh step
 * from them.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.ActionSteps;            // this file
using Data = SolriVan.Shared.iService.Objects;                 // so all data objects can be references as Data.XXX
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class MessageQueueChangeSegment : Base, Action.IActionStep
  {
    #region Fields

    public static ActionsActionMessageQueueChangeSegment wrapperType = null;

    /// <summary>
    /// The parameters stay raw strings until Execute: MessageQueue evaluates interactionIDsField
    /// and answerField, and resultName is only the key passed to SaveResult.
    /// </summary>
    public string interactionIDsField = null;
    public string answerField = null;
    public string resultName = null;

    #endregion
    #region Interface Method EncodeActionStep

    /// <summary>
    /// memberName equals the template id used in ngActionStepPartial without its .html suffix;
    /// stepParam is the tag handed to MessageQueue.Encode.
    /// </summary>
    public static string memberName = "messageQueueChangeSegment";
    public static string stepParam = "MessageQueueChangeSegment";

    public bool Encode( System.Text.StringBuilder encoded, IError ierror, Context caller )
    {
      // MessageQueueForwardExternal makes this same call with its own stepParam, so the two steps
      // differ in encoded form only by that tag.
      return MessageQueue.Encode( encoded, stepParam, interactionIDsField, answerField, resultName, ierror, caller );
    }

    #endregion
    #region Interface Method DecodeActionStep

    public bool Decode( string encoded, IError ierror, Context caller )
    {
      // The three fields are passed by reference so MessageQueue.Decode can overwrite them from
      // the encoded text.
      return MessageQueue.Decode( encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller );
    }

    #endregion
    #region Interface Method ExecuteActionStep

    private static string nameExecute = "MessageQueueForward.Execute";
    public bool Execute( SolriVan.Shared.iService.Objects.FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller )
    {
      Context context = new Context( caller, ref nameExecute, "Forward Segment" );
      try
      {
        Tenant tenant = context.tenant;
        Contact callingAgent = arguments.GetLocal<Contact>( "callingAgent" );
        Sample.StringSet accessibleSegmentIDs = arguments.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
        string websiteID = arguments.GetLocal<string>( "websiteID" );
        Sample.StringTable<string> results = arguments.MakeValue<Sample.StringTable<string>>( "results" );
        AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>( "accessRights" );

        // preload the cached data that we need
        if ( !context.connection.CheckRefresh( ierror, context, tenant.descriptionCodes ) ) return false;
        // The descriptionCode argument is overwritten here, so the caller's value is never used;
        // it is read only after the refresh above has succeeded.
        descriptionCode = tenant.descriptionCodes.codeForwardToSegment.codeID;

        // evaluate the action parameter string
        List<Interaction> answerInteractions = new List<Interaction>();
        Boolean isExternalAgent = false;
        // A false return is a system failure; a recorded user error instead ends the step with
        // true before any interaction is changed.
        if ( !MessageQueue.GetAnswerInteractions( arguments, interactionIDsField, answerInteractions, ref isExternalAgent, ierror, context ) ) return false;
        if ( ierror.HaveUserError() ) return true;

        // evaluate the details string
        MessageQueue.MessageQueueAnswer details = null;
        if ( !MessageQueue.GetAnswerDetails( arguments, answerField, ref details, ierror, context ) ) return false;
        if ( ierror.HaveUserError() ) return true;

        // the callingAgent should have been an internal agent
        // but if this call allows external agents
        // then the callingAgent will be an external agent
        // then, to fit the schema, we need to find or create an 
        // external agent with this person's email address
        if ( isExternalAgent )
        {
          // we need a segment id
          string segmentID = answerInteractions[0].segmentID;
          // The external agent is looked up against the first interaction's segment, so an empty
          // list makes answerInteractions[0] throw into the catch below. The call can replace
          // callingAgent through its ref, which is why the null check comes after this block.
          if ( !MessageQueue.FindCreateExternalAgent( details.agentEmailAddress, details.agentFirstName, details.agentLastName,
            segmentID, ref callingAgent, ierror, context ) ) return false;
          if ( ierror.HaveUserError() ) return true;

          // add this segmentID to the accessible segments
          // since we will need the accessible segments later
          accessibleSegmentIDs.Add( segmentID );
        }

        // check access rights
        bool canQueue = accessRights.Has( tenant.accessRights.rightTabTopMessageQueue.right ) | isExternalAgent;
        // Because isExternalAgent is OR-ed in, an external agent passes without the MessageQueue
        // tab right, but a null callingAgent is refused either way.
        if ( ( callingAgent == null ) || !canQueue ) return ierror.UserError( context, "Access denied (Tab.Top.MessageQueue)." );

        // we should not be forwarding more than one question unless the agent has the 'supervise' right
        bool settingStatus = accessRights.Has( tenant.accessRights.rightTabMessageQueueSupervise.right );
        // Example: two interaction IDs and no supervise right stop here with a user error before
        // any response is updated; a single ID needs no supervise right.
        if ( answerInteractions.Count > 1 && !settingStatus )
        {
          return ierror.UserError( context, "Access denied (Tab.MessageQueue.Supervise)." );
        }

        // get the destination segment
        Mailbox forwardMailbox = null;
        // The mailbox named in the answer details decides the destination; its segmentID is what
        // gets loaded next.
        if ( !Mailboxes.ValidateMailboxID( details.forwardMailboxID, false, ref forwardMailbox, ierror, context ) ) return false;
        if ( ierror.HaveUserError() ) return true;

        // get the segment
        Segment destSegment = null;
        if ( !context.tenant.segments.LoadSegment( forwardMailbox.segmentID, ref destSegment, ierror, context ) ) return false;
        // Checked once before the loop, so a non-standard destination rejects the whole request
        // without touching any question.
        if ( !destSegment.isStandard ) return ierror.UserError( context, "Segment '{0}' can not receive interactions.", destSegment.name );

        // forward each interaction to the dest segment
        foreach ( var answerInteraction in answerInteractions )
        {
          // A failure on a later question returns after earlier ones were already updated and
          // forwarded; nothing in this method reverts them.
          using ( new SubContext( context, "Question " + answerInteraction.interactionID ) )
          {
            // the question must actually be a customer question
            if ( !answerInteraction.IsCustomerEmail() && !answerInteraction.IsQuestionComposition() ) return ierror.UserError( context, "Interaction ID {0} is not a customer question.", answerInteraction.interactionID );

            // update the response to the question
            Interaction responseInteraction = null;
            // The response is updated before forwarding because its interactionID is what
            // SaveResult stores; both flags are false in this step.
            if ( !MessageQueue.UpdateRootQuestionResponse( arguments, details, answerInteraction, false, false, ref responseInteraction, descriptionCode, ierror, context ) ) return false;
            if ( ierror.HaveUserError() ) return true;

            // forward it to the dest segment
            if ( !destSegment.ForwardMessage( arguments, forwardMailbox, answerInteraction, answerInteraction.Customer, callingAgent, descriptionCode, ierror, context ) ) return false;

            // save the result if requested
            if ( !SaveResult( this.resultName, responseInteraction.interactionID, results, ierror, context ) ) return false;
          }
        }
        // Also reached without any work when the interaction list is empty and no external agent
        // was involved.
        return true;
      }
      catch ( Exception exception )
      {
        // Any thrown exception, such as the empty-list index case above, is turned into an
        // exception error on ierror.
        return ierror.ExceptionError( context, exception );
      }
    }
    #endregion
    #region Angular Partial

    /// <summary>
    /// The ng-model bindings use the same names as the three string fields,
    /// step.interactionIDsField, step.answerField and step.resultName.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""messageQueueChangeSegment.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-unqueue"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Forward To Segment</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Answer Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.answerField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
    #endregion
    #region Wrapper Type

    /// <summary>
    /// Editable form of the step, holding the same three fields as the step itself.
    /// </summary>
    public class ActionsActionMessageQueueChangeSegment
    {
      #region Fields

      public string interactionIDsField = null;
      public string answerField = null;
      public string resultName = null;

      #endregion
      #region Wrap/Validate

      /// <summary>
      /// Plain field copy; it always returns true.
      /// </summary>
      public bool Wrap( MessageQueueChangeSegment step, IError ierror, Context context )
      {
        interactionIDsField = step.interactionIDsField;
        answerField = step.answerField;
        resultName = step.resultName;
        return true;
      }

      private static string nameValidate = "MessageQueueForward.Validate";
      public bool Validate( Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller )
      {
        Context context = new Context( caller, ref nameValidate );
        try
        {
          MessageQueueChangeSegment step = new MessageQueueChangeSegment();
          // Each value passes through String.TrimOrNull before the new step is returned via
          // createdStep; nothing is rejected here, so only an exception makes Validate fail.
          step.interactionIDsField = String.TrimOrNull( interactionIDsField );
          step.answerField = String.TrimOrNull( answerField );
          step.resultName = String.TrimOrNull( resultName );
          createdStep = step;
          return true;
        }
        catch ( Exception exception )
        {
          return ierror.ExceptionError( context, exception );
        }
      }

      #endregion
    }

    #endregion
  }
}
