/*
 * Defines an action step that sends customer questions to an outside email address instead of
 * another segment. Encode and Decode use MessageQueue with this step's own stepParam. Execute
 * gathers the agent, rights, accessible segments and result table from the argument block, checks
 * rights and loads the details. It then checks that the chosen auto response is in an accessible
 * segment and that its body uses the forward-external variable, and validates the target address.
 * For each question it then updates the response, finds or creates a contact for that address,
 * builds a per-question action link, emails the notification from the question segment's mailbox
 * and saves the response ID. The nested wrapper supports editing through Wrap and Validate.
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
  public class MessageQueueForwardExternal : Base, Action.IActionStep
  {
    #region Fields

    public static ActionsActionMessageQueueForwardExternal wrapperType = null;

    /// <summary>
    /// Stored as raw strings; MessageQueue evaluates interactionIDsField and answerField at run
    /// time, and resultName only names the saved result.
    /// </summary>
    public string interactionIDsField = null;
    public string answerField = null;
    public string resultName = null;

    #endregion
    #region Interface Method EncodeActionStep

    /// <summary>
    /// memberName equals the template id in ngActionStepPartial without .html; stepParam is the tag
    /// written by MessageQueue.Encode.
    /// </summary>
    public static string memberName = "messageQueueForwardExternal";
    public static string stepParam = "MessageQueueForwardExternal";

    public bool Encode( System.Text.StringBuilder encoded, IError ierror, Context caller )
    {
      // Identical to the change-segment step's Encode apart from stepParam.
      return MessageQueue.Encode( encoded, stepParam, interactionIDsField, answerField, resultName, ierror, caller );
    }

    #endregion
    #region Interface Method DecodeActionStep

    public bool Decode( string encoded, IError ierror, Context caller )
    {
      // Fields are passed by reference so MessageQueue.Decode can fill them from the encoded text.
      return MessageQueue.Decode( encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller );
    }

    #endregion
    #region Interface Method ExecuteActionStep

    private static string nameExecute = "MessageQueueForwardExternal.Execute";
    public bool Execute( SolriVan.Shared.iService.Objects.FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller )
    {
      Context context = new Context( caller, ref nameExecute, "Forward External" );
      try
      {
        Tenant tenant = context.tenant;
        Contact callingAgent = arguments.GetLocal<Contact>( "callingAgent" );
        Sample.StringSet accessibleSegmentIDs = arguments.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
        string websiteID = arguments.GetLocal<string>( "websiteID" );
        Sample.StringTable<string> results = arguments.MakeValue<Sample.StringTable<string>>( "results" );
        AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>( "accessRights" );

        // evaluate the action parameter string
        List<Interaction> answerInteractions = new List<Interaction>();
        Boolean isExternalAgent = false;
        // Unlike the change-segment and save-note steps, isExternalAgent is not read after this
        // call, so no substitute agent or extra right is granted here.
        if ( !MessageQueue.GetAnswerInteractions( arguments, interactionIDsField, answerInteractions, ref isExternalAgent, ierror, context ) ) return false;
        if ( ierror.HaveUserError() ) return true;

        // check access rights
        bool canQueue = accessRights.Has( tenant.accessRights.rightTabTopMessageQueue.right );
        // Both a non-null calling agent and the MessageQueue tab right are required, and these
        // checks run before the description codes or details are loaded.
        if ( ( callingAgent == null ) || !canQueue ) return ierror.UserError( context, "Access denied (Tab.Top.MessageQueue)." );

        // we should not be forwarding more than one question unless the agent has the 'supervise' right
        bool settingStatus = accessRights.Has( tenant.accessRights.rightTabMessageQueueSupervise.right );
        // Example: three IDs without the supervise right end here with a user error and no email
        // is sent; one ID never needs that right.
        if ( answerInteractions.Count > 1 && !settingStatus )
        {
          return ierror.UserError( context, "Access denied (Tab.MessageQueue.Supervise)." );
        }

        // explicitly preload the description codes which might change later
        if ( !context.connection.CheckRefresh( ierror, context, tenant.descriptionCodes ) ) return false;
        // Overwrites the caller's descriptionCode after the refresh; this one value is passed to
        // every response update, link and send in the loop.
        descriptionCode = tenant.descriptionCodes.codeForwardExternal.codeID;

        // evaluate the details string
        MessageQueue.MessageQueueAnswer details = null;
        if ( !MessageQueue.GetAnswerDetails( arguments, answerField, ref details, ierror, context ) ) return false;
        if ( ierror.HaveUserError() ) return true;

        // find the notification
        AutoResponse notification = null;
        // The auto response named by details.notificationID is the message later sent through
        // SmtpSendExternalAgent for each question.
        if ( !AutoResponses.ValidateAutoResponseID( details.notificationID, false, ref notification, ierror, context ) ) return false;
        if ( ierror.HaveUserError() ) return true;

        // check that the notification is accessible to the agent
        if ( !accessibleSegmentIDs.Has( notification.segmentID ) ) return ierror.UserError( context, "Access denied to auto response ID: {0}", notification.responseID );

        // check that the notification has the -forwardexternal(url/id) variable
        SolriVan.Shared.iService.Objects.FormMaker.FormMaker.FoundVariables variablesFound = new SolriVan.Shared.iService.Objects.FormMaker.FormMaker.FoundVariables();
        // An empty FoundVariables collector is placed in the argument block before the body is
        // evaluated, and the foundForwardExternal flag checked below is read from this same object
        // afterwards.
        arguments.SetLocal<SolriVan.Shared.iService.Objects.FormMaker.FormMaker.FoundVariables>( null, variablesFound);
        string notificationBodyHtml = "";
        // The evaluated HTML stays in a local that is never used again; this evaluation serves
        // only the variable check.
        if ( !SolriVan.Shared.iService.Objects.FormMaker.FormMaker.Evaluate( notification.bodyHtml, ref notificationBodyHtml, arguments, ierror, context ) ) return false;
        // Failing this check stops the step before any question is updated or any email goes out.
        if ( !variablesFound.foundForwardExternal ) return ierror.UserError( context, "Specified agent notification does not contain the $value -forwardexternal(url)$ or $value -forwardexternal(id)$ variable." );

        // validate the agent email address
        if ( !SolriVan.Shared.iService.MessageParse.EmailAddresses.ValidateSingleAddress( ref details.forwardExternalAddress, "external agent address", ierror, context ) ) return false;
        // The address is passed by ref, so the validator may rewrite
        // details.forwardExternalAddress; both a false return and a user error end the step before
        // the loop.
        if ( ierror.HaveUserError() ) return true;

        // forward each interaction to the notification page
        foreach ( var answerInteraction in answerInteractions )
        {
          // Questions are handled one at a time; a failure on a later question returns after
          // earlier notifications were already sent, and nothing here undoes them.
          using ( new SubContext( context, "Question " + answerInteraction.interactionID ) )
          {
            // the question must actually be a customer question
            if ( !answerInteraction.IsCustomerEmail() && !answerInteraction.IsQuestionComposition() ) return ierror.UserError( context, "Interaction ID {0} is not a customer question.", answerInteraction.interactionID );

            // update the response to the question
            Interaction responseInteraction = null;
            // Done before sending because responseInteraction is both passed to
            // SmtpSendExternalAgent and the source of the saved result ID.
            if ( !MessageQueue.UpdateRootQuestionResponse( arguments, details, answerInteraction, false, false, ref responseInteraction, descriptionCode, ierror, context ) ) return false;
            if ( ierror.HaveUserError() ) return true;

            // get the segment from which the notification is to come
            // and get the mailbox of the segment
            // the mailbox is used to send the email
            Segment segment = null;
            // The sending segment is the question's own segment, loaded again for every question,
            // and its mailboxID chooses the mailbox used to send.
            if ( !context.tenant.segments.LoadSegment( answerInteraction.segmentID, ref segment, ierror, context ) ) return false;
            Mailbox mailbox = null;
            if ( !context.tenant.mailboxes.LookForMailbox( segment.mailboxID, ref mailbox, ierror, context ) ) return false;
            // LookForMailbox can succeed with no mailbox found, so the null case is turned into a
            // user error here.
            if ( mailbox == null ) return ierror.UserError( context, "There is no default mailbox set for segment {0}.", segment.name );

            // get the contact
            // the escape hatch here will cause an external
            // 'agent' to be used as a 'contact'
            Contact customer = null;
            using ( new SubContext( context, "Get Contact" ) )
            {
              bool determinedByContactID = false;
              // Only callingAgent and the external address are supplied; determinedByContactID is
              // filled in by the call but not read afterwards.
              if ( !segment.GetOrCreateCustomer( callingAgent, null, details.forwardExternalAddress, ref customer, ref determinedByContactID, ierror, context ) ) return false;
            }

            // create a url for the action 
            // that the external agent will click
            string actionUrl = null;
            // A new actionUrl is built for each question, so each notification carries the link
            // for its own interaction.
            if ( !answerInteraction.ForwardExternal( callingAgent, customer, descriptionCode, ref actionUrl, ierror, context ) ) return false;

            // fill in the notification with this specific actionUrl
            // then send the notification
            using ( new SubContext( context, "Send Notification" ) )
            {
              // The notification goes to details.forwardExternalAddress from the segment mailbox,
              // filled with this question's actionUrl and its response interaction.
              if ( !notification.SmtpSendExternalAgent( arguments, answerInteraction, responseInteraction, mailbox, callingAgent, descriptionCode, accessibleSegmentIDs, details.forwardExternalAddress, actionUrl, ierror, context ) ) return false;
            }

            // save the result if requested
            if ( !SaveResult( this.resultName, responseInteraction.interactionID, results, ierror, context ) ) return false;
          }
        }
        // Also returned with nothing sent when the interaction list is empty.
        return true;
      }
      catch ( Exception exception )
      {
        // Exceptions from any step above, including the helper calls, become an exception error on
        // ierror.
        return ierror.ExceptionError( context, exception );
      }
    }
    #endregion
    #region Angular Partial

    /// <summary>
    /// The ng-model bindings use the same names as the three string fields of the step.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""messageQueueForwardExternal.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-unqueue"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Forward To External Agent</h4>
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
    /// Editable copy of the step's three fields; Wrap fills it from a step and Validate turns it
    /// back into one.
    /// </summary>
    public class ActionsActionMessageQueueForwardExternal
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
      public bool Wrap( MessageQueueForwardExternal step, IError ierror, Context context )
      {
        interactionIDsField = step.interactionIDsField;
        answerField = step.answerField;
        resultName = step.resultName;
        return true;
      }

      private static string nameValidate = "MessageQueueForwardExternal.Validate";
      public bool Validate( Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller )
      {
        Context context = new Context( caller, ref nameValidate );
        try
        {
          MessageQueueForwardExternal step = new MessageQueueForwardExternal();
          // Each field passes through String.TrimOrNull; nothing is rejected, so Validate fails
          // only on an exception.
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
