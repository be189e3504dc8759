/*
 * Sends agent answers to one or more queued questions, then sets the status and type of each
 * answer and of its question. The nested wrapper holds the three editable field names: Wrap copies
 * them from a step, and Validate trims them into a new step. Encode and Decode hand those same
 * three fields to MessageQueue helpers. Execute reads the questions and answer details from the
 * argument block, checks every access right up front, and then finalizes, sends and resolves each
 * answer in turn. Throughout, a false return means a hard failure, while a recorded user error
 * ends the step early with true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class MessageQueueSend: Base, Action.IActionStep
  {
    /// <summary>
    /// Edit-side wrapper whose three fields mirror the step's fields and are bound by name from the
    /// Angular template below.
    /// </summary>
    public class ActionsActionMessageQueueSend
    {
      public string   interactionIDsField;
      public string   answerField;
      public string   resultName;

      static string nameValidate = "Validate()";
      public bool     Wrap    (                        MessageQueueSend step,     IError ierror, Context context)     { interactionIDsField = step.interactionIDsField; answerField = step.answerField; resultName= step.resultName; return true; }

      public bool Validate
      (
        Action.ModifyHelper helper,
        ref Action.IActionStep createdStep,
        IError           ierror,
        Context          caller
      )
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          MessageQueueSend varStep = new MessageQueueSend();
          // TrimOrNull is applied to each field, so blank or padded entries typed in the editor
          // are stored in a normalized form.
          varStep.interactionIDsField = String.TrimOrNull(interactionIDsField);
          varStep.answerField         = String.TrimOrNull(answerField);
          varStep.resultName          = String.TrimOrNull(resultName);
          createdStep                 = varStep;
          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }

    public static ActionsActionMessageQueueSend wrapperType;

    /// <summary>
    /// Names of block entries and the result name; Execute passes them to the MessageQueue helpers
    /// and to SaveResult rather than holding the data itself.
    /// </summary>
    public string   interactionIDsField;
    public string   answerField;
    public string   resultName;

    static string nameExecute = "Execute()";

    /// <summary>
    /// Matches both SetStatusResolved and SetStatusApproved, so Execute can pick one of them per
    /// question and still call it at a single site.
    /// </summary>
    public delegate bool SetStatusFunc
    (
      string           topicID,
      string           assignedToID,
      Statuses.Status  status,
      InteractionTypes.Type type,
      string           modifyingAgentID,
      string           descriptionCode,
      Interaction      answer,
      IError           ierror,
      Context          caller
    );

    public bool Encode
    (
      StringBuilder    encoded,
      IError           ierror,
      Context          caller
    )
    {
      return MessageQueue.Encode(encoded, stepParam, interactionIDsField, answerField, resultName, ierror, caller);
    }

    public bool Decode
    (
      string           encoded,
      IError           ierror,
      Context          caller
    )
    {
      return MessageQueue.Decode(encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller);
    }

    public bool Execute
    (
      FormMaker.Block  arguments,
      string           descriptionCode,
      IError           ierror,
      Context          caller
    )
    {
      Context     context    = new Context(caller, ref nameExecute, "Send");
      try
      {
        Tenant           varTenant = context.tenant;
        Contact          varContact                       = arguments.GetLocal<Contact>    ("callingAgent");
        // The results table, the accessible segments and the access rights are taken with
        // MakeValue, so they exist even when the block did not hold them yet.
        Sample.StringSet varAccessibleSegmentIDs          = arguments.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        string           varWebsiteID                     = arguments.GetLocal < string      >   ("websiteID");
        Sample.StringTable<string> varResults             = arguments.MakeValue<Sample.StringTable<string>>("results");
        AccessRights.Right.List    accessRights           = arguments.MakeValue<AccessRights.Right.List>("accessRights");
        List<Interaction> interactions                    = new List<Interaction>();
        bool             isVarRootQuestioningID       = false;
        // The helper fills interactions and reports whether the IDs point at a root questioning;
        // that flag later replaces several access checks.
        if (!MessageQueue.GetAnswerInteractions(arguments, interactionIDsField, interactions, ref isVarRootQuestioningID, ierror, context))    return false;
        // A user error stops the step but is not a hard failure, so true is returned and the error
        // stays in ierror for the caller.
        if (ierror.HaveUserError())                   return true;
        MessageQueue.MessageQueueAnswer answerDetails     = null;
        if (!MessageQueue.GetAnswerDetails     (arguments, answerField, ref answerDetails, ierror, context))                                               return false;
        if (ierror.HaveUserError())                   return true;
        // For a root questioning the sender is an external agent, found or created from the answer
        // details and placed in the first question's segment. That segment is then added to the
        // accessible set so later segment checks pass.
        if (isVarRootQuestioningID)
        {
          string varValidAgentTopicID = interactions[0].segmentID;
          if (!MessageQueue.FindCreateExternalAgent(answerDetails.agentEmailAddress,
            answerDetails.agentFirstName, answerDetails.agentLastName, varValidAgentTopicID, ref varContact, ierror, context)) return false;
          if (ierror.HaveUserError())                 return true;
          varAccessibleSegmentIDs.Add(varValidAgentTopicID);
        }
        bool isExpectReply           = BoolQ .IsTrue(answerDetails.expectReply);
        bool isLeaveOpen             = BoolQ .IsTrue(answerDetails.leaveOpen);
        // The top message queue right, or a root questioning, is needed at all. Answering more
        // than one question at once also needs the supervise right.
        bool haveRightSupervise      = accessRights.Has(varTenant.accessRights.rightTabTopMessageQueue     .right) || isVarRootQuestioningID;
        if (varContact == null || !haveRightSupervise)  return ierror.UserError(context, "Access denied (Tab.Top.MessageQueue).");
        bool haveRightAnother        = accessRights.Has(varTenant.accessRights.rightTabMessageQueueSupervise.right);
        if (interactions.Count > 1 && !haveRightAnother) return ierror.UserError(context, "Access denied (Tab.MessageQueue.Supervise).");
        // Expecting a reply, leaving the question open or sending through an auto response each
        // need the send right. A root questioning counts as having it.
        bool haveRightSend           = accessRights.Has(varTenant.accessRights.rightTabMessageQueueSend    .right) || isVarRootQuestioningID;
        bool haveRightApprove        = accessRights.Has(varTenant.accessRights.rightTabMessageQueueApprove .right);
        if (isExpectReply &&  !haveRightSend)           return ierror.UserError(context, "Access denied (Tab.MessageQueue.Send)."    );
        if (isLeaveOpen   &&  !haveRightSend)           return ierror.UserError(context, "Access denied (Tab.MessageQueue.Send)."    );
        AutoResponse varAutoResponse      = null;
        if (!AutoResponses   .ValidateAutoResponseID  (answerDetails.notificationID, true, ref varAutoResponse, ierror, context))                              return false;
        if (ierror.HaveUserError())                   return true;
        // An auto response outside the sender's accessible segments is refused even when the send
        // right is held.
        if (varAutoResponse  != null && !varAccessibleSegmentIDs.Has(varAutoResponse.segmentID))      return ierror.UserError(context, "Access denied to auto response ID: {0}", varAutoResponse.responseID);
        bool isNotificationResponse  = varAutoResponse  != null;
        if (isNotificationResponse   && !haveRightSend) return ierror.UserError(context, "Access denied (Tab.MessageQueue.Send).");

        if (!context.connection.CheckRefresh(ierror, context, varTenant.descriptionCodes))                                                                          return false;
        // The description code is chosen by later assignments overriding earlier ones. For
        // example, leaving open with a reply expected gives the agent email code. An auto response
        // with a reply expected gives the secure expect-reply code, and an auto response alone
        // gives the secure code.
        descriptionCode    = varTenant.descriptionCodes.codeSendAnswer                 .codeID;
        if (isExpectReply)                                  descriptionCode = varTenant.descriptionCodes.codeSendAnswerExpectReply    .codeID;
        if (isLeaveOpen  )                                  descriptionCode = varTenant.descriptionCodes.codeSendAgentEmail           .codeID;
        if (isNotificationResponse)                         descriptionCode = varTenant.descriptionCodes.codeSendAnswerSecure         .codeID;
        if (isNotificationResponse & isExpectReply)         descriptionCode = varTenant.descriptionCodes.codeSendAnswerSecureExpectReply.codeID;
        Mailbox varMailbox = null;
        if (!Mailboxes       .ValidateMailboxID       (answerDetails.mailboxID, true, ref varMailbox, ierror, context))                                                return false;
        if (ierror.HaveUserError())                   return true;
        // CC and BCC are checked only when the answer will go out as plain email, meaning the send
        // right is held and no auto response is used.
        if (haveRightSend    && !isNotificationResponse
                         && !Interaction.ValidateCCBCC(accessRights, isVarRootQuestioningID, ref answerDetails.destCC, ref answerDetails.destBCC, ierror, context))     return false;
        if (ierror.HaveUserError())                   return true;
        // Each question is handled in turn, and the first failure or user error ends the step;
        // questions already handled stay as they were left.
        foreach (Interaction answer in interactions)
        using (new SubContext(context, "Question " + answer.interactionID))
        {
          if (!context.connection.CheckRefresh(ierror, context, varTenant.statuses))                                                                                return false;
          // Status comparisons are by reference against the tenant's status objects, so a question
          // counts as pending only when it holds that same instance. Approving a pending question
          // needs both the approve and the send right.
          bool isApprove = object.ReferenceEquals(answer.status, varTenant.statuses.statusPending);
          if ( isApprove && !haveRightApprove)          return ierror.UserError(context, "Access denied (Tab.MessageQueue.Approve).");
          if ( isApprove && !haveRightSend   )          return ierror.UserError(context, "Access denied (Tab.MessageQueue.Send)."   );
        
          Interaction varAnswerResponse = null;
          // The store flag is true unless the question is left open.
          bool storeNotificationFromQuestionID = !isLeaveOpen;
          if (!MessageQueue.UpdateRootQuestionResponse(arguments, answerDetails, answer,
            true, storeNotificationFromQuestionID, ref varAnswerResponse,
            descriptionCode, 
            ierror, context))                                                                                               return false;
          if (ierror.HaveUserError()) return true;
          // Without the send right, nothing is finalized or sent, and the answer keeps its own
          // status and type below.
          if (haveRightSend)
          using (new SubContext(context, "Finalize Response " + varAnswerResponse.interactionID))
          {
            if (!varAnswerResponse.FinalizeComposition(arguments,
               varContact, varWebsiteID, answer.Customer.contactID, answerDetails.destEmail, varAccessibleSegmentIDs, false, 
              ierror, context))                                                                                             return false;
            if (ierror.HaveUserError())                 return true;
            // Plain answers go out as email through the chosen mailbox. Auto-response answers go
            // out as a secure notification that carries the answer interaction.
            if (!isNotificationResponse)
            { if (!varAnswerResponse.EmailResponseToCustomer(answerDetails.isMassUpdate, answer.Customer.contactID, varMailbox, answerDetails.destEmail, answerDetails.destCC, answerDetails.destBCC,
                ierror, context))                                                                                           return false;
              if (ierror.HaveUserError())               return true; }
            else
            { if (!varAutoResponse.SmtpSendSecureEmailNotification(arguments,
                               answerDetails.isMassUpdate, answer.Customer.contactID, answerDetails.destEmail, null, varAnswerResponse, varContact, descriptionCode, varAccessibleSegmentIDs, ierror, context))
                                                                                                                            return false;
              if (ierror.HaveUserError())               return true; }
          }
          using (new SubContext(context, "Resolve Answer " + varAnswerResponse.interactionID))
          {
            string varResolvedByID = null;
            // A resolver is recorded only when a reply is expected and the question is not left
            // open. An approval keeps the question's existing resolver; otherwise the current
            // agent becomes the resolver.
            if (isExpectReply && !isLeaveOpen)              varResolvedByID = isApprove ? answer.resolvedByID :          CompareID.GetID(varContact);
            Statuses.Status    setStatus                  = varTenant.statuses      .statusSent                 ;
            if (isExpectReply && !isLeaveOpen)              setStatus            = varTenant.statuses      .statusSentWaitingReply     ;
            // These lines also run by override. For example, an answer that expects a reply
            // without leaving open becomes SentWaitingReply, while a left-open auto response
            // becomes a secure email. Without the send right, the earlier choices are undone and
            // the answer keeps its current status and type.
            if (!haveRightSend)                             setStatus            = varAnswerResponse.status;
            InteractionTypes.Type setType                   = varTenant.interactionTypes.typeAgentResponse           ;
            if    (isLeaveOpen            )                 setType              = varTenant.interactionTypes.typeAgentEmail             ;
            if    (isNotificationResponse )                 setType              = varTenant.interactionTypes.typeSecureResponse         ;
            if    (isLeaveOpen && isNotificationResponse)   setType              = varTenant.interactionTypes.typeSecureEmail            ;
            if    (!haveRightSend)                          setType              = varAnswerResponse.type;
            SetStatusFunc    setStatusFunc                  = varAnswerResponse.SetStatusResolved;
            if    (isApprove)                setStatusFunc                  = varAnswerResponse.SetStatusApproved;
            if (!setStatusFunc(varAnswerResponse.topicID, varResolvedByID, setStatus, setType, 
                 CompareID.GetID(varContact), descriptionCode, varAnswerResponse, ierror, context))                         return false;
            if (ierror.HaveUserError())                                                                                     return true;
          }
          string varInteractionName = "Question ";
          // Only the sub-context label depends on this check; a question that was waiting for a
          // reply is labelled as such in error context.
          if (object.ReferenceEquals(answer.status, varTenant.statuses.statusSentWaitingReply))
            varInteractionName =             "Expecting Reply ";
          if (!isLeaveOpen)
          using (new SubContext(context, "Resolve " + varInteractionName + answer.interactionID + " With " + varAnswerResponse.interactionID))
          {
            Statuses.Status      statusToSet              = varTenant.statuses.statusResolved;
            // The question becomes Resolved by default, goes back to Pending without the send
            // right, and becomes Sent when it was SentWaitingReply and the send right is held. A
            // left-open question is not touched at all.
            if (!haveRightSend)                             statusToSet = varTenant.statuses.statusPending;
            if (haveRightSend && object.ReferenceEquals(answer.status, varTenant.statuses.statusSentWaitingReply))
              statusToSet = varTenant.statuses.statusSent;
            SetStatusFunc        setStatusFunc            = answer.SetStatusResolved;
            if (isApprove)       setStatusFunc            = answer.SetStatusApproved;
            if (!setStatusFunc(answer.topicID, null, statusToSet, answer.type, CompareID.GetID(varContact), descriptionCode, varAnswerResponse, ierror, context))   return false;
            if (ierror.HaveUserError())                                                                                     return true;
          }
          // Each answer's interaction ID is saved under resultName in the results table, so later
          // steps can refer to it.
          if (!SaveResult(resultName, varAnswerResponse.interactionID, varResults,ierror, context))                         return false;
        }
        return   true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    public static string memberName   = "messageQueueSend";
    public static string stepParam    = "MessageQueueSend";
    /// <summary>
    /// Angular template for the step editor; its id is memberName followed by .html, and each
    /// ng-model binds one of the wrapper's three fields.
    /// </summary>
    public static string ngActionStepPartial =
@"
  <script type=""text/ng-template"" id=""messageQueueSend.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-send"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Send</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Answer Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.answerField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
  }
}
