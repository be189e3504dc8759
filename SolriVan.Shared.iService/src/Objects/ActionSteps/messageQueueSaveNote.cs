/*
 * Defines an action step that records a public or private note as the response to one or more
 * customer questions. It writes and reads its own four parameters instead of using MessageQueue,
 * the extra one being isPublic. Execute resolves isPublic to a boolean first, and that one flag
 * picks the description code, status and interaction type together. It then resolves the
 * interactions and details, may substitute an external agent and checks rights. For each question
 * it updates the response, finalizes its composition, resolves it with the note status and saves
 * its ID. The nested wrapper copies fields for editing, and Validate builds a new step from them.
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
  public class MessageQueueSaveNote : Base, Action.IActionStep
  {
    #region Fields

    public static ActionsActionMessageQueueSaveNote wrapperType = null;

    public string interactionIDsField = null;
    public string answerField = null;
    public string resultName = null;
    /// <summary>
    /// Kept as text and turned into a bool only during Execute; Validate handles it with
    /// String.NotNull and Trim, unlike the other three fields.
    /// </summary>
    public string isPublic = null;

    #endregion
    #region Interface Method EncodeActionStep

    private static string nameEncode = "MessageQueueAnswer.Encode";
    public static string memberName = "messageQueueSaveNote";
    /// <summary>
    /// Encode writes the step tag as a literal rather than reading stepParam, so changing stepParam
    /// alone does not change the encoded output.
    /// </summary>
    public static string stepParam = "MessageQueueSaveNote";

    public bool Encode( System.Text.StringBuilder encoded, IError ierror, Context caller )
    {
      Context context = new Context( caller, ref nameEncode );
      try
      {
        // Output is the step tag line, one EncodeParameter entry per field in this order, then the
        // end tag; Decode matches by name, so the order is not significant when reading.
        encoded.AppendLine( "$step(MessageQueueSaveNote)$" );
        EncodeParameter( encoded, "interactionIDsField", interactionIDsField );
        EncodeParameter( encoded, "answerField", answerField );
        EncodeParameter( encoded, "resultName", resultName );
        EncodeParameter( encoded, "isPublic", isPublic );
        encoded.AppendLine( "$endstep$" );
        return true;
      }
      catch ( Exception exception )
      {
        return ierror.ExceptionError( context, exception );
      }
    }

    #endregion
    #region Interface Method DecodeActionStep

    private static string nameDecode = "MessageQueueAnswer.Decode";
    public bool Decode( string encoded, IError ierror, Context caller )
    {
      Context context = new Context( caller, ref nameDecode );
      try
      {
        List<string> parameters = new List<string>();
        List<string> values = new List<string>();
        // The three-argument Decode overload fills two parallel lists, pairing each name with the
        // value at the same index.
        Decode( encoded, parameters, values );

        for ( int index = 0, count = parameters.Count; index < count; index++ )
        {
          string parameter = parameters[index];
          string value = values[index];
          // Each name is tested against all four field names with Compare.Comp. Unknown names are
          // skipped, a repeated name keeps the last value, and a field absent from the text keeps
          // its current value.
          if ( Compare.Comp( parameter, "interactionIDsField" ) ) interactionIDsField = value;
          if ( Compare.Comp( parameter, "answerField" ) ) answerField = value;
          if ( Compare.Comp( parameter, "resultName" ) ) resultName = value;
          if ( Compare.Comp( parameter, "isPublic" ) ) isPublic = value;
        }
        return true;
      }
      catch ( Exception exception )
      {
        return ierror.ExceptionError( context, exception );
      }
    }

    #endregion
    #region Interface Method ExecuteActionStep

    private static string nameExecute = "MessageQueueSaveNote.Execute";
    public bool Execute( SolriVan.Shared.iService.Objects.FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller )
    {
      Context context = new Context( caller, ref nameExecute, "Save Note" );
      try
      {
        Tenant tenant = context.tenant;
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");
        Sample.StringSet accessibleSegmentIDs = arguments.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
        string websiteID = arguments.GetLocal<string>( "websiteID" );
        Sample.StringTable<string> results = arguments.MakeValue<Sample.StringTable<string>>( "results" );
        Sample.StringTable<string> inputs = arguments.MakeValue<Sample.StringTable<string>>( "inputs" );
        AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");

        // determine if we are being passed true/false or a field
        bool truePublic = false;
        // Resolved before any data is loaded so a false return stops the step early. Example: if
        // truePublic comes out true, the lines below pick codeSavePublicNote, statusPublicNote and
        // typeNote; if false, they pick the private counterparts.
        if ( !Forms.FormInputFinalizeBool( isPublic, inputs, results, ref truePublic, ierror, context ) ) return false;

        // preload the cached data that we need
        // then set the simple stuff
        if ( !context.connection.CheckRefresh( ierror, context, tenant.descriptionCodes ) ) return false;
        // The caller's descriptionCode is replaced here, and this value is passed to every
        // response update and status change below.
        descriptionCode = truePublic ? tenant.descriptionCodes.codeSavePublicNote.codeID : tenant.descriptionCodes.codeSavePrivateNote.codeID;

        // evaluate the action parameter string
        List<Interaction> answerInteractions = new List<Interaction>();
        Boolean isExternalAgent = false;
        // A false return is a system failure, while a recorded user error ends the step with true
        // before any note is written.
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
          // The agent is looked up against the first interaction's segment, so an empty list
          // throws into the catch below. The ref lets it replace callingAgent, which is why the
          // null check follows this block.
          if ( !MessageQueue.FindCreateExternalAgent( details.agentEmailAddress, details.agentFirstName, details.agentLastName,
            segmentID, ref callingAgent, ierror, context ) ) return false;
          if ( ierror.HaveUserError() ) return true;

          // add this segmentID to the accessible segments
          // since we will need the accessible segments later
          accessibleSegmentIDs.Add( segmentID );
        }

        // check access rights
        bool canQueue = accessRights.Has( tenant.accessRights.rightTabTopMessageQueue.right ) | isExternalAgent;
        // isExternalAgent is OR-ed in, so an external agent passes without the MessageQueue tab
        // right; a null callingAgent is still refused.
        if ( (callingAgent == null) || !canQueue ) return ierror.UserError( context, "Access denied (Tab.Top.MessageQueue)." );

        // we should not be answering more than one question unless the agent has the 'supervise' right
        bool settingStatus = accessRights.Has( tenant.accessRights.rightTabMessageQueueSupervise.right );
        // Example: two interaction IDs without the supervise right end here before any response is
        // touched.
        if ( answerInteractions.Count > 1 && !settingStatus )
        {
          return ierror.UserError( context, "Access denied (Tab.MessageQueue.Supervise)." );
        }

        // get the status if one was specified
        if ( !context.connection.CheckRefresh( ierror, context, tenant.statuses ) ) return false;
        // Statuses and interaction types are each refreshed before being read, and both are chosen
        // by the same truePublic flag, so status and type always agree on public versus private.
        Statuses.Status newStatus = truePublic ? tenant.statuses.statusPublicNote : tenant.statuses.statusPrivateNote;
        if ( !context.connection.CheckRefresh( ierror, context, tenant.interactionTypes) ) return false;
        InteractionTypes.Type type = truePublic ? tenant.interactionTypes.typeNote : tenant.interactionTypes.typePrivateNote;

        // process each question
        foreach ( var questionInteraction in answerInteractions )
        {
          // A failure on a later question returns after earlier notes were already saved and
          // resolved; nothing here reverts them.
          using ( new SubContext( context, "Question " + questionInteraction.interactionID ) )
          {
            // There are two cases:
            // 1. The question is a new interaction created by action: composition message from agent.
            // 2. The question is a customer question.
            Interaction responseInteraction = null;
            // The first flag is true here, whereas the forward steps pass false; the response
            // returned is the one finalized and resolved below.
            if ( !MessageQueue.UpdateRootQuestionResponse( arguments, details, questionInteraction, true, false, ref responseInteraction, descriptionCode, ierror, context ) ) return false;
            if ( ierror.HaveUserError() ) return true;

            // the body of the message should not be null, regardless of what was previously true
            using ( new SubContext( context, "Finalize Response " + responseInteraction.interactionID ) )
            {
              // The composition is finalized for the question's customer contact ID and
              // details.destEmail, limited to the accessible segments.
              if ( !responseInteraction.FinalizeComposition(
                arguments,
                callingAgent,
                websiteID,
                questionInteraction.Customer.contactID,
                details.destEmail,
                accessibleSegmentIDs,
                false,
                ierror, context ) ) return false;
              // A user error from finalizing returns before SetStatusResolved runs. Otherwise that
              // call applies newStatus, type, descriptionCode and the agent's ID to the response
              // itself, with no associated interaction.
              if ( ierror.HaveUserError() ) return true;

              // last is the status
              if ( !responseInteraction.SetStatusResolved(
                responseInteraction.topicID,
                null,   // no associated interaction
                newStatus,
                type,
                CompareID.GetID( callingAgent ),
                descriptionCode,
                responseInteraction, ierror, context ) )
                return false;
            }

            // save the result if requested
            if ( !SaveResult( this.resultName, responseInteraction.interactionID, results, ierror, context ) ) return false;
          }
        }
        // Also returned without writing anything when the interaction list is empty.
        return true;
      }
      catch ( Exception exception )
      {
        // Any exception from the steps above becomes an exception error on ierror.
        return ierror.ExceptionError( context, exception );
      }
    }
    #endregion
    #region Angular Partial

    /// <summary>
    /// Adds a Public input bound to step.isPublic next to the three fields shared with the other
    /// message-queue steps.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""messageQueueSaveNote.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-save-note"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Save Note</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Answer Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.answerField""></step-input-6>
        <step-input-6 label=""'Public'""><input iservice-id=""IsPublic"" type=""text"" value="""" class=""form-control"" ng-model=""step.isPublic"">  *'true' for public, 'false' for private</step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
    #endregion
    #region Wrapper Type

    /// <summary>
    /// Editable copy of the step's four fields; Wrap fills it from a step and Validate builds a new
    /// step from it.
    /// </summary>
    public class ActionsActionMessageQueueSaveNote
    {
      #region Fields

      public string interactionIDsField = null;
      public string answerField = null;
      public string resultName = null;
      public string isPublic = null;

      #endregion
      #region Wrap/Validate

      /// <summary>
      /// Plain field copy; it always returns true.
      /// </summary>
      public bool Wrap( MessageQueueSaveNote step, IError ierror, Context context )
      {
        interactionIDsField = step.interactionIDsField;
        answerField = step.answerField;
        resultName = step.resultName;
        isPublic = step.isPublic;
        return true;
      }

      private static string nameValidate = "MessageQueueSaveNote.Validate";
      public bool Validate( Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller )
      {
        Context context = new Context( caller, ref nameValidate );
        try
        {
          MessageQueueSaveNote step = new MessageQueueSaveNote();
          // Validate rejects nothing; it fails only if an exception is thrown, and it hands the
          // new step back through createdStep.
          step.interactionIDsField = String.TrimOrNull( interactionIDsField );
          step.answerField = String.TrimOrNull( answerField );
          step.resultName = String.TrimOrNull( resultName );
          step.isPublic = String.NotNull( isPublic ).Trim();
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
