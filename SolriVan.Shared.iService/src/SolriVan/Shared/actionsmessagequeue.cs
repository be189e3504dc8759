/*
 * Defines four message-queue action steps that can be stored as text, reloaded and run against
 * interactions. Each step pairs with a nested wrapper class: Wrap copies the step's fields into
 * the wrapper, and Validate builds a fresh step from the wrapper's trimmed values and hands it
 * back through createdStep. Encode and Decode turn a step's fields into a text block and back, and
 * three of the steps share MessageQueue helpers for this. Execute reads the calling agent, the
 * tenant, the access rights and a results table from the argument block, then changes interaction
 * statuses and passes each produced interaction ID to SaveResult under the step's result name. The
 * Execute methods return false on a hard failure, and where they check ierror for a user error
 * they stop and return true.
 */
using System;

namespace SolriVan.Shared
{
  namespace iService
  {
    namespace Objects.ActionSteps
    {
      /// <summary>
      /// Finds the next interaction the calling agent may approve and moves it to pending under
      /// that agent. The result name is its only configured field.
      /// </summary>
      public class MessageQueueGetApprove : Base, Action.IActionStep
      {
        /// <summary>
        /// Editable form of the step. Its public field name matches the ng-model name
        /// step.resultName used in the template below.
        /// </summary>
        public class ActionsActionMessageQueueGetApprove
        {
          public string resultName;
          /// <summary>
          /// This is static, so one name holder is shared by every wrapper instance and passed by
          /// reference into each Validate context.
          /// </summary>
          static string nameValidate;
          /// <summary>
          /// Copies the step's value into the wrapper. It cannot fail and always returns true.
          /// </summary>
          public bool Wrap(MessageQueueGetApprove step, IError ierror, Context context)
          {
            resultName = step.resultName;
            return true;
          }
          /// <summary>
          /// Builds a new step rather than changing an existing one, so the caller only sees the
          /// trimmed value through createdStep. The helper argument is not used here.
          /// </summary>
          public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
          {
            Context context = new Context(caller, ref nameValidate);
            try
            {
              // Normalizes the entered name with TrimOrNull before it is copied into the new step.
              resultName    = Sample.Pointer.TrimOrNull(resultName);
              var Action = new MessageQueueGetApprove();
              Action.resultName = resultName;
              createdStep     = Action;
              return true;
            }
            catch(Exception exception)
            {
              // The return value of ExceptionError becomes Validate's result, so the error object
              // decides what the caller sees after an exception.
              return ierror.ExceptionError(context, exception);
            }
          }
        }

        static public ActionsActionMessageQueueGetApprove wrapperType;

        //
        // Base Functions
        //

        public string resultName;

        static string nameEncode;
        /// <summary>
        /// Writes the step as a marker line, one parameter line and an end marker. The literal tag
        /// repeats the value of stepParam rather than reading it.
        /// </summary>
        public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
        {
          var method      = new Context(caller, ref nameEncode);
          try
          {
            encoded.AppendLine("$step(messagequeuegetapprove)$");

            EncodeParameter(encoded, "resultName",    resultName);

            encoded.AppendLine("$endstep$");
            return true;
          }
          catch(Exception exception)
          {
            return ierror.ExceptionError(method, exception);
          }
        }
        static string nameDecode;
        public bool Decode(string encoded, IError ierror, Context caller)
        {
          var method      = new Context(caller, ref nameDecode);
          try
          {
            var names         = new System.Collections.Generic.List<string>();
            var values        = new System.Collections.Generic.List<string>();
            // The base Decode splits the text into parallel name and value lists, which the loop
            // below reads by the same index.
            Decode(encoded, names, values);

            for(int index = 0, count = names.Count; index < count; index++)
            {
              var name    = names[index];
              var value   = values[index];
              // Names other than resultName are skipped, and if resultName occurs twice the last
              // value wins. For example, names [resultName, other, resultName] with values [a, b,
              // c] leave resultName as c.
              if (Compare.Comp(name, "resultName"))
              {
                resultName = value;
                continue;
              }
            }

            return true;
          }
          catch(Exception exception)
          {
            return ierror.ExceptionError(method, exception);
          }
        }

        static string nameExecute;
        /// <summary>
        /// The descriptionCode passed in is not used here, because GetApprove picks its own code. A
        /// result is written only when an interaction was actually taken.
        /// </summary>
        public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
        {
          Context context = new Context(caller, ref nameExecute, "Get Approve");
          try
          {
            // Reads the results table from the argument block; SaveResult records the taken
            // interaction's ID in it under resultName.
            var results       = arguments.MakeValue<Sample.StringTable<string>>("results");
            Interaction interaction = null;
            if (!GetApprove(arguments, ref interaction, ierror, context))
              return false;

            // interaction stays null when the agent lacks the queue right or no candidate was
            // found, so nothing is saved in either case.
            if (interaction != null)
            {
              if (!SaveResult(resultName, interaction.interactionID, results, ierror, context))
                return false;
            }

            return true;
          }
          catch(Exception exception)
          {
            return ierror.ExceptionError(context, exception);
          }
        }

        static string nameGetApprove;
        /// <summary>
        /// This method is static, so it needs no configured step. On success interaction holds the
        /// taken interaction, or null when the search found none. Without the access right,
        /// interaction is left as the caller passed it.
        /// </summary>
        static public bool GetApprove(FormMaker.Block arguments, ref Interaction interaction, IError ierror, Context caller)
        {
          Context context = new Context(caller, ref nameGetApprove);
          try
          {
            Contact     cagent        = arguments.GetLocal<Contact>("callingAgent");
            Tenant        ctenant       = arguments.GetLocal<Tenant>("tenant");

            // Without the message-queue tab right the method returns true and leaves interaction
            // unchanged. For Execute this means null and no result.
            var hasAccess     = arguments.MakeValue<AccessRights.Right.List>("accessRights").Has(ctenant.accessRights.rightTabTopMessageQueue.right);
            if (!hasAccess)
              return true;

            // Runs a prioritized-ID search for the calling agent, with a single OR group holding
            // the can-get-approve part and a null value.
            InteractionSearch.SearchParam  param   = new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.PrioritizedIDs, cagent);
            param.AddOrGroup(new InteractionSearch.SearchParam.Part("can-get-approve", null));
            InteractionSearch.SearchResults results     = null;
            if (!ctenant.interactions.searches.Search(param, ref results, ierror, context))
              return false;

            // Refreshes the tenant's description codes before codeGetNextApprove is read from them
            // below.
            if (!context.connection.CheckRefresh(ierror, context, ctenant.descriptionCodes))
              return false;

            string      getNextApprove      = ctenant.descriptionCodes.codeGetNextApprove.codeID;

            // The loop body returns after its first row, so each call takes at most one
            // interaction: the first one that results.rows.Values yields.
            foreach (InteractionSearch.Row result in results.rows.Values)
            {
              if (!ctenant.interactions.LookForInteraction(result.interactionID, ref interaction, ierror, context))
                return false;

              string   descriptionCode = getNextApprove;
              // Sets the interaction to pending while keeping its topic and type. The calling
              // agent's ID goes in both agent positions, and the get-next-approve code is the
              // description code.
              if (!interaction.SetStatus(interaction.topicID, CompareID.GetID(cagent), ctenant.statuses.statusPending, interaction.type, CompareID.GetID(cagent), descriptionCode, ierror, context))
                return false;

              return true;
            }
            // Reached only when the search returned no rows. Clearing interaction tells Execute to
            // save nothing.
            interaction = null;
            return true;
          }
          catch(Exception exception)
          {
            return ierror.ExceptionError(context, exception);
          }
        }

        //
        // IAction Interface
        //

        public static string memberName = "messageQueueGetApprove";
        /// <summary>
        /// Lower-case step tag, which Encode writes literally. The other three steps here use a
        /// mixed-case stepParam.
        /// </summary>
        public static string stepParam = "messagequeuegetapprove";

        /// <summary>
        /// Angular template whose id is memberName plus .html. Its single input binds
        /// step.resultName, the wrapper's field.
        /// </summary>
        public static string ngActionStepPartial =@"
  <script type=""text/ng-template"" id=""messageQueueGetApprove.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-get-approve"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Get Approve</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
      }

      /// <summary>
      /// Answers one or more questions: for each it creates a response, finalizes and resolves that
      /// response, then resolves the question.
      /// </summary>
      public class MessageQueueSaveResolve : Base, Action.IActionStep
      {
        /// <summary>
        /// The wrapper's three field names match the three ng-model names in this step's template.
        /// </summary>
        public class ActionsActionMessageQueueSaveResolve
        {
          public string interactionIDsField;
          public string answerField;
          public string resultName;
          static string nameValidate;
          public bool Wrap(MessageQueueSaveResolve step, IError ierror, Context context)
          {
            interactionIDsField = step.interactionIDsField;
            answerField         = step.answerField;
            resultName          = step.resultName;
            return true;
          }
          /// <summary>
          /// Like the other Validate methods, trims each field into a new step and hands it back
          /// through createdStep.
          /// </summary>
          public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
          {
            Context context = new Context(caller, ref nameValidate);
            try
            {
              var Action                  = new MessageQueueSaveResolve();
              Action.interactionIDsField  = SolriVan.String.TrimOrNull(interactionIDsField);
              Action.answerField          = String.TrimOrNull(answerField);
              Action.resultName           = SolriVan.String.TrimOrNull(resultName);
              createdStep                 = Action;
              return true;
            }
            catch(Exception exception)
            {
              return ierror.ExceptionError(context, exception);
            }
          }
        }

        static public ActionsActionMessageQueueSaveResolve wrapperType;

        //
        // Base Functions
        //

        public string interactionIDsField;
        public string answerField;
        public string resultName;

        /// <summary>
        /// Encoding of the three fields is shared with Unqueue and QAReject through
        /// MessageQueue.Encode, keyed by this class's stepParam.
        /// </summary>
        public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
        {
          return MessageQueue.Encode(encoded, stepParam, interactionIDsField, answerField, resultName, ierror, caller);
        }
        /// <summary>
        /// Fills all three fields by reference through the shared MessageQueue helper.
        /// </summary>
        public bool Decode(string encoded, IError ierror, Context caller)
        {
          return MessageQueue.Decode(encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller);
        }

        static string nameExecute;
        /// <summary>
        /// The incoming descriptionCode is replaced by the tenant's save-resolve code after a
        /// refresh, so every status change below carries that code.
        /// </summary>
        public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
        {
          Context context = new Context(caller, ref nameExecute, "Save Resolve");
          try
          {
            // cwebsiteID is passed to FinalizeComposition, and results receives one response ID
            // per question.
            Tenant            tenant            = context.tenant;
            Contact           cagent            = arguments.GetLocal<Contact>("callingAgent");
            Sample.StringSet  accessibleSegmentIDs = arguments.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
            string            cwebsiteID        = arguments.GetLocal<string>("websiteID");
            Sample.StringTable<string> results  = arguments.MakeValue<Sample.StringTable<string>>("results");
            AccessRights.Right.List accessRights  = arguments.MakeValue<AccessRights.Right.List>("accessRights");

            if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
              return false;
            descriptionCode         = tenant.descriptionCodes.codeSaveResolve.codeID;

            var questions       = new System.Collections.Generic.List<Interaction>();
            bool isExternal     = false;
            // Fills questions from the IDs named by interactionIDsField and sets isExternal, which
            // switches on the external-agent path below.
            if (!MessageQueue.GetAnswerInteractions(arguments, interactionIDsField, questions, ref isExternal, ierror, context))
              return false;
            // A user error here stops the step before any interaction is changed. True is
            // returned, so it is not reported as a hard failure.
            if (ierror.HaveUserError())
              return true;

            MessageQueue.MessageQueueAnswer    answerDetails       = null;
            // answerDetails supplies the agent email and names used for an external answer, and
            // the destination email for each response.
            if (!MessageQueue.GetAnswerDetails(arguments, answerField, ref answerDetails, ierror, context))
              return false;
            if (ierror.HaveUserError())
              return true;

            // For an external answer, the calling agent is replaced by one found or created from
            // the answer's email and names in the first question's segment. That segment is added
            // to accessibleSegmentIDs, which FinalizeComposition receives. This path reads
            // questions[0].
            if (isExternal)
            {
              var segmentID             = questions[0].segmentID;
              if (!MessageQueue.FindCreateExternalAgent(answerDetails.agentEmailAddress, answerDetails.agentFirstName, answerDetails.agentLastName, segmentID, ref cagent, ierror, context))
                return false;
              if (ierror.HaveUserError())
                return true;

              accessibleSegmentIDs.Add(segmentID);
            }

            // External answers skip the tab right. A null agent is denied in every case, which
            // includes an external agent that could not be found or created.
            var hasAccessAnswer       = accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right) || isExternal;
            if (cagent == null || !hasAccessAnswer)
              return ierror.UserError(context, "Access denied (Tab.Top.MessageQueue).");

            var hasAccessSupervise    = accessRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right);
            // Answering several questions at once also needs the supervise right. For example, one
            // question without that right goes ahead, while two are refused before any change.
            if (questions.Count > 1 && !hasAccessSupervise)
              return ierror.UserError(context, "Access denied (Tab.MessageQueue.Supervise).");

            // Questions are handled in list order and a failure returns at once, so changes
            // already made to earlier questions remain.
            foreach (Interaction question in questions)
            {
              using (new SubContext(context, "Question " + question.interactionID))
              {
                Interaction     response    = null;
                // With both flags true, the call returns a response interaction through the ref
                // argument. Unqueue and QAReject pass false for both flags.
                if (!MessageQueue.UpdateRootQuestionResponse(arguments , answerDetails , question , true , true , ref response , descriptionCode , ierror , context))
                  return false;
                if (ierror.HaveUserError())
                  return true;

                using (new SubContext(context, "Finalize Response " + response.interactionID))
                {
                  // Finalizes the response for the question's customer and the answer's
                  // destination email, using the accessible segments gathered above.
                  if (!response.FinalizeComposition(arguments, cagent, cwebsiteID, question.Customer.contactID, answerDetails.destEmail, accessibleSegmentIDs, false, ierror, context))
                    return false;
                  if (ierror.HaveUserError())
                    return true;

                  // Resolves the response itself with public-note status and the resolve-note
                  // type, with null in the agent position and the response passed as the resolving
                  // interaction.
                  if (!response.SetStatusResolved(response.topicID, null, tenant.statuses.statusPublicNote, tenant.interactionTypes.typeResolveNote, CompareID.GetID(cagent), descriptionCode, response, ierror, context))
                    return false;
                }

                using (new SubContext(context, $"Resolve {question.interactionID} With {response.interactionID}"))
                {
                  // For example, a question in sent-waiting-reply moves to sent, while one in
                  // pending or queued moves to resolved.
                  Statuses.Status toStatus  = tenant.statuses.statusResolved;
                  if (question.status == tenant.statuses.statusSentWaitingReply)
                    toStatus    = tenant.statuses.statusSent;

                  if (!question.SetStatusResolved(question.topicID, null, toStatus, question.type, CompareID.GetID(cagent), descriptionCode, response, ierror, context))
                    return false;
                  if (ierror.HaveUserError())
                    return true;
                }

                // Records the response ID, not the question ID. With several questions, every
                // iteration calls SaveResult with the same resultName.
                if (!SaveResult(resultName, response.interactionID, results, ierror, context))
                  return false;
              }
            }

            return true;
          }
          catch(Exception exception)
          {
            return ierror.ExceptionError(context, exception);
          }
        }

        //
        // IAction Interface
        //

        public static string memberName = "messageQueueSaveResolve";
        /// <summary>
        /// Mixed-case tag, unlike GetApprove's lower-case one.
        /// </summary>
        public static string stepParam = "MessageQueueSaveResolve";

        /// <summary>
        /// The template binds the three wrapper fields, and its id is memberName plus .html.
        /// </summary>
        public static string ngActionStepPartial =@"
  <script type=""text/ng-template"" id=""messageQueueSaveResolve.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-save-resolve"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Save Resolve</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Answer Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.answerField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
      }

      /// <summary>
      /// Takes questions out of the agent's queue. It records the answer details on each question,
      /// resets its status and sends an agent notification through the question's segment.
      /// </summary>
      public class MessageQueueUnqueue : Base, Action.IActionStep
      {
        public class ActionsActionMessageQueueUnqueue
        {
          public string interactionIDsField;
          public string answerField;
          public string resultName;
          static string nameValidate;
          public bool Wrap(MessageQueueUnqueue step, IError ierror, Context context)
          {
            interactionIDsField = step.interactionIDsField;
            answerField         = step.answerField;
            resultName          = step.resultName;
            return true;
          }
          public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
          {
            Context context = new Context(caller, ref nameValidate);
            try
            {
              var Action                  = new MessageQueueUnqueue();
              Action.interactionIDsField  = String.TrimOrNull(interactionIDsField);
              Action.answerField          = String.TrimOrNull(answerField);
              Action.resultName           = String.TrimOrNull(resultName);
              createdStep                 = Action;
              return true;
            }
            catch(Exception exception)
            {
              return ierror.ExceptionError(context, exception);
            }
          }
        }

        static public ActionsActionMessageQueueUnqueue wrapperType;

        //
        // Base Functions
        //

        public string interactionIDsField;
        public string answerField;
        public string resultName;

        public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
        {
          return MessageQueue.Encode(encoded, stepParam, interactionIDsField, answerField, resultName, ierror, caller);
        }
        public bool Decode(string encoded, IError ierror, Context caller)
        {
          return MessageQueue.Decode(encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller);
        }

        static string nameExecute;
        /// <summary>
        /// Runs the same lookup, external-agent and access checks as SaveResolve, with the tenant's
        /// unqueue code as the description code.
        /// </summary>
        public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
        {
          Context context = new Context(caller, ref nameExecute, "Unqueue");
          try
          {
            Tenant          tenant            = context.tenant;
            Contact         cagent            = arguments.GetLocal<Contact>("callingAgent");
            Sample.StringSet accessibleSegmentIDs = arguments.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
            string          cwebsiteID        = arguments.GetLocal<string>("websiteID");
            Sample.StringTable<string> results  = arguments.MakeValue<Sample.StringTable<string>>("results");
            AccessRights.Right.List accessRights  = arguments.MakeValue<AccessRights.Right.List>("accessRights");

            if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
              return false;
            descriptionCode         = tenant.descriptionCodes.codeUnqueue.codeID;

            var questions       = new System.Collections.Generic.List<Interaction>();
            bool isExternal     = false;
            if (!MessageQueue.GetAnswerInteractions(arguments, interactionIDsField, questions, ref isExternal, ierror, context))
              return false;
            if (ierror.HaveUserError())
              return true;

            MessageQueue.MessageQueueAnswer    answerDetails       = null;
            if (!MessageQueue.GetAnswerDetails(arguments, answerField, ref answerDetails, ierror, context))
              return false;
            if (ierror.HaveUserError())
              return true;

            if (isExternal)
            {
              var inquiry           = questions[0];
              if (!MessageQueue.FindCreateExternalAgent(answerDetails.agentEmailAddress, answerDetails.agentFirstName, answerDetails.agentLastName, inquiry.segmentID, ref cagent, ierror, context))
                return false;
              if (ierror.HaveUserError())
                return true;

              accessibleSegmentIDs.Add(inquiry.segmentID);
            }

            var hasAccessAnswer       = accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right) || isExternal;
            if (cagent == null || !hasAccessAnswer)
              return ierror.UserError(context, "Access denied (Tab.Top.MessageQueue).");

            var hasAccessSupervise    = accessRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right);
            if (questions.Count > 1 && !hasAccessSupervise)
              return ierror.UserError(context, "Access denied (Tab.MessageQueue.Supervise).");

            foreach (Interaction question in questions)
            {
              using (new SubContext(context, "Question " + question.interactionID))
              {
                Interaction     updatedquestion  = null;
                // With both flags false, the call returns updatedquestion, whose ID is the one
                // recorded as the result.
                if (!MessageQueue.UpdateRootQuestionResponse(arguments , answerDetails , question , false , false , ref updatedquestion , descriptionCode , ierror , context))
                  return false;
                if (ierror.HaveUserError())
                  return true;

                using (new SubContext(context, $"Unqueue {question.interactionID}"))
                {
                  // For example, a pending question stays pending and a sent-waiting-reply
                  // question keeps that status, while any other status, such as queued, becomes
                  // unassigned. The agent position is null in every case.
                  Statuses.Status statusToSet   = tenant.statuses.statusUnassigned;
                  if (question.status == tenant.statuses.statusSentWaitingReply || question.status == tenant.statuses.statusPending)
                    statusToSet                 = question.status;
                  if (!question.SetStatus(question.topicID, null, statusToSet, question.type, CompareID.GetID(cagent), descriptionCode, ierror, context))
                    return false;
                  if (ierror.HaveUserError())
                    return true;

                  Segment segment = null;
                  if (!context.tenant.segments.LoadSegment(question.segmentID, ref segment, ierror, context))
                    return false;

                  // A user error skips the notification, but the result below is still saved.
                  if (!ierror.HaveUserError())
                    if (!segment.SmtpSendAgentNotification(arguments, question, null, cagent, descriptionCode, ierror, context))
                      return false;
                }

                // Records the updated question's ID under resultName.
                if (!SaveResult(resultName, updatedquestion.interactionID, results, ierror, context))
                  return false;
              }
            }

            return true;
          }
          catch(Exception exception)
          {
            return ierror.ExceptionError(context, exception);
          }
        }

        //
        // IAction Interface
        //

        public static string memberName = "messageQueueUnqueue";
        public static string stepParam = "MessageQueueUnqueue";

        public static string ngActionStepPartial =@"
  <script type=""text/ng-template"" id=""messageQueueUnqueue.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-unqueue"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue Remove From My Queue</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionIDsField""></step-input-6>
        <step-input-6 label=""'Answer Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.answerField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
      }

      /// <summary>
      /// Sends questions back to queued status after recording the answer details on each one.
      /// </summary>
      public class MessageQueueQAReject : Base, Action.IActionStep
      {
        public class ActionsActionMessageQueueQAReject
        {
          public string interactionIDsField;
          public string answerField;
          public string resultName;
          static string nameValidate;
          public bool Wrap(MessageQueueQAReject step, IError ierror, Context context)
          {
            interactionIDsField = step.interactionIDsField;
            answerField         = step.answerField;
            resultName          = step.resultName;
            return true;
          }
          public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
          {
            Context context = new Context(caller, ref nameValidate);
            try
            {
              var Action                  = new MessageQueueQAReject();
              Action.interactionIDsField  = String.TrimOrNull(interactionIDsField);
              Action.answerField          = String.TrimOrNull(answerField);
              Action.resultName           = String.TrimOrNull(resultName);
              createdStep                 = Action;
              return true;
            }
            catch(Exception exception)
            {
              return ierror.ExceptionError(context, exception);
            }
          }
        }

        static public ActionsActionMessageQueueQAReject wrapperType;

        //
        // Base Functions
        //

        public string interactionIDsField;
        public string answerField;
        public string resultName;

        public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
        {
          return MessageQueue.Encode(encoded, stepParam, interactionIDsField, answerField, resultName, ierror, caller);
        }
        public bool Decode(string encoded, IError ierror, Context caller)
        {
          return MessageQueue.Decode(encoded, ref interactionIDsField, ref answerField, ref resultName, ierror, caller);
        }

        static string nameExecute;
        public bool Execute(FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
        {
          Context context = new Context(caller, ref nameExecute, "QA Reject");
          try
          {
            Tenant            tenant            = context.tenant;
            Contact           cagent            = arguments.GetLocal<Contact>("callingAgent");
            Sample.StringSet  accessibleSegmentIDs = arguments.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
            string            cwebsiteID        = arguments.GetLocal<string>("websiteID");
            Sample.StringTable<string> results  = arguments.MakeValue<Sample.StringTable<string>>("results");
            AccessRights.Right.List accessRights  = arguments.MakeValue<AccessRights.Right.List>("accessRights");

            if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
              return false;
            // Uses the tenant's QA-reject code as the description code for every change below.
            descriptionCode         = tenant.descriptionCodes.codeQAReject.codeID;

            var questions       = new System.Collections.Generic.List<Interaction>();
            bool isExternal     = false;
            if (!MessageQueue.GetAnswerInteractions(arguments, interactionIDsField, questions, ref isExternal, ierror, context))
              return false;
            if (ierror.HaveUserError())
              return true;

            MessageQueue.MessageQueueAnswer    answerDetails     = null;
            if (!MessageQueue.GetAnswerDetails(arguments, answerField, ref answerDetails, ierror, context))
              return false;
            if (ierror.HaveUserError())
              return true;

            if (isExternal)
            {
              var inquiry           = questions[0];
              if (!MessageQueue.FindCreateExternalAgent(answerDetails.agentEmailAddress, answerDetails.agentFirstName, answerDetails.agentLastName, inquiry.segmentID, ref cagent, ierror, context))
                return false;
              if (ierror.HaveUserError())
                return true;

              accessibleSegmentIDs.Add(inquiry.segmentID);
            }

            var hasAccessAnswer       = accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right) || isExternal;
            if (cagent == null || !hasAccessAnswer)
              return ierror.UserError(context, "Access denied (Tab.Top.MessageQueue).");

            var hasAccessSupervise    = accessRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right);
            if (questions.Count > 1 && !hasAccessSupervise)
              return ierror.UserError(context, "Access denied (Tab.MessageQueue.Supervise).");

            // Unlike the tab right above, this approve right has no external exception. For
            // example, an external answer that passed the tab check is still refused here if
            // accessRights lacks the approve right.
            if (!accessRights.Has(tenant.accessRights.rightTabMessageQueueApprove.right))
              return ierror.UserError(context, "Access denied (Tab.MessageQueue.Approve).");

            foreach (Interaction question in questions)
            {
              using (new SubContext(context, "Question " + question.interactionID))
              {
                Interaction     updatedquestion  = null;
                if (!MessageQueue.UpdateRootQuestionResponse(arguments , answerDetails , question , false , false , ref updatedquestion , descriptionCode , ierror , context))
                  return false;
                if (ierror.HaveUserError())
                  return true;
                
                // Sets the question back to queued, passing its resolvedByID in the agent position
                // where Unqueue passes null.
                if (!question.SetStatus(question.topicID, question.resolvedByID, tenant.statuses.statusQueued, question.type, CompareID.GetID(cagent), descriptionCode, ierror, context))
                  return false;

                // Records updatedquestion's ID under resultName, as Unqueue does.
                if (!SaveResult(resultName, updatedquestion.interactionID, results, ierror, context))
                  return false;
              }
            }

            return true;
          }
          catch(Exception exception)
          {
            return ierror.ExceptionError(context, exception);
          }
        }

        //
        // IAction Interface
        //

        public static string memberName = "messageQueueQAReject";
        /// <summary>
        /// Mixed-case step tag, passed to MessageQueue.Encode by this step's Encode.
        /// </summary>
        public static string stepParam = "MessageQueueQAReject";

        /// <summary>
        /// The template has the same three inputs as SaveResolve and Unqueue, and its id is
        /// memberName plus .html.
        /// </summary>
        public static string ngActionStepPartial =@"
  <script type=""text/ng-template"" id=""messageQueueQAReject.html"">
    <div class=""row formstep box-bg-white action-step-message-queue-qa-reject"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Message Queue QA Reject</h4>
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
  }
}
