/*
 * Defines an action as an ordered list of step objects, and the machinery to run, store, convert
 * and rebuild one. The static constructor scans the executing assembly for IActionStep types and
 * records, for each, its wrapper type, the ActionsActionStep field that holds that wrapper, and
 * the wrapper's Wrap and Validate methods. Wrap uses that table to turn live steps into the
 * XML-serializable ActionsAction shape, and ModifyHelper uses it to turn submitted data back into
 * steps. Execute runs steps in order with a re-entry guard. Modify encodes all steps into one
 * string, writes it through a stored procedure and only then swaps the in-memory list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using SolriVan;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.ActionSteps;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;
using Action = SolriVan.Shared.iService.Objects.Action;
using Pointer = Sample.Pointer;

namespace SolriVan.Shared.iService.Objects
    {
    public class Action
        {
        /// <summary>
        /// Filled once by the static constructor with one entry per IActionStep type found. Wrap
        /// and ValidateStep search it linearly, so its order is the assembly's type order.
        /// </summary>
        public static ActionInfo[] actionInfo;
        /// <summary>
        /// Angular template markup, registered client-side under the id action-steps.html. It
        /// repeats over the steps with up, down and delete buttons and ends with an add-step
        /// button. The behaviour behind those clicks lives in the named client controller, not in
        /// this class.
        /// </summary>
        public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""action-steps.html"">
    <div class=""row"" ng-controller=""ControllerActionSteps"">
      <div iservice-id-prefix=""'Step'"" class=""col-md-12 formstep box-bg-color step"" ng-repeat=""step in steps"" ng-class=""StepClass(step)"">
        <div class=""col-md-10"" ng-include=""IncludePath(step)"">
        </div>
        <div class=""col-md-2"">
          <button type=""button"" class=""btn btn-link btn-lg btn-sort"" uib-tooltip=""Up"" tooltip-placement=""bottom"" ng-click=""StepMoveUp(steps, step)""><i class=""fa fa-chevron-circle-up text-primary""></i></button>
          <button type=""button"" class=""btn btn-link btn-lg btn-sort"" uib-tooltip=""Down"" tooltip-placement=""bottom"" ng-click=""StepMoveDown(steps, step)""><i class=""fa fa-chevron-circle-down text-primary""></i></button>
          <button type=""button"" class=""btn btn-link btn-lg btn-sort"" uib-tooltip=""Delete Step"" tooltip-placement=""bottom"" ng-click=""StepDelete(steps, step)""><i class=""fa fa-times-circle text-red""></i></button>
        </div>
      </div>
      <div class=""col-md-12"">
        <button class=""btn btn-lg btn-link pull-left"" type=""button"" ng-click=""AddStep(steps)"">
          <i class=""fa fa-plus-circle text-light-blue""></i>
          Add Steps
        </button>
      </div>
    </div> 
  </script>";
        /// <summary>
        /// Key used by Action.List to find this action; Modify stores the encoded steps under this
        /// action's ID.
        /// </summary>
        public string actionID;
        /// <summary>
        /// Set to true by an Executing scope while the steps run and reset when it is disposed;
        /// Execute reads it to stop re-entry.
        /// </summary>
        public bool isExecuting;
        /// <summary>
        /// List order is both execution order and encoding order. Modify replaces this list with
        /// the caller's list object rather than copying or editing it.
        /// </summary>
        public List<IActionStep> steps = new List<IActionStep>();

        /// <summary>
        /// Each step type must declare fields named wrapperType, memberName and stepParam. Only the
        /// declared type of wrapperType is used, while memberName and stepParam are read as static
        /// values through GetValue(null). If a step type lacks one of these fields, GetField
        /// returns null and the type initializer throws.
        /// </summary>
        static Action()
            {
            var infos = new List<ActionInfo>();
            // GetInterfaces also reports interfaces inherited from base classes, so subclasses of
            // a step type are picked up as well.
            foreach (Type actionType in Assembly.GetExecutingAssembly().GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IActionStep))))
                {
                Type actionTypeWrapper = actionType.GetField("wrapperType").FieldType;
                var wrapperMemberName = actionType.GetField("memberName").GetValue(null).ToString();
                var stepParam = actionType.GetField("stepParam").GetValue(null).ToString();
                infos.Add(new ActionInfo(actionType, actionTypeWrapper, wrapperMemberName, stepParam));
                }
            actionInfo = infos.ToArray();
            }

        /// <summary>
        /// Builds one ActionsActionStep per step, in step order. Each step's exact runtime type is
        /// matched against actionInfo, a fresh wrapper is stored in the matching field, and the
        /// wrapper's Wrap(step, ierror, context) fills it. A false from any wrapper returns false
        /// at once and leaves result partly filled. A step with no matching entry still adds an
        /// empty ActionsActionStep.
        /// </summary>
        public bool Wrap(ref ActionsAction result, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameWrap);
            try
                {
                result = new ActionsAction();
                foreach (IActionStep step in steps)
                    {
                    var actionStep = new ActionsActionStep();
                    result.steps.Add(actionStep);
                    foreach (var info in actionInfo)
                        if (info.actionType.Equals(step.GetType()))
                            {
                            // An empty Type array selects the public parameterless constructor. If
                            // a wrapper has none, GetConstructor returns null, and the resulting
                            // exception lands in the catch below.
                            object actionInstance = info.wrapperType.GetConstructor(new Type[] { }).Invoke(new object[] { });
                            info.wrapperMember.SetValue(actionStep, actionInstance);
                            var args = new object[] { step, ierror, context };
                            // This break only ends the search over actionInfo; the outer loop goes
                            // on with the next step.
                            if ((bool)info.wrapFunc.Invoke(actionInstance, args))
                                break;
                            return false;
                            }
                    }
                return true;
                }
            catch (Exception exception)
                {
                return ierror.ExceptionError(context, exception);
                }
            }

        /// <summary>
        /// Runs the steps in order and stops at the first one that returns false, skipping the
        /// rest.
        /// </summary>
        public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameExecute);
            try
                {
                // If this same object is already running further up the call chain, the nested
                // call is traced and reported as success, so the caller carries on. Because the
                // flag lives on the instance, any second call made while the first is still
                // running is skipped the same way.
                if (isExecuting)
                    {
                    ierror.Trace(context, "Action ID {0} recursion terminated.", actionID);
                    return true;
                    }
                // The using block clears isExecuting on normal exit, on an early return false and
                // on an exception alike.
                using (new Executing(this))
                    {
                    foreach (IActionStep action in steps)
                        if (!action.Execute(block, descriptionCode, ierror, context))
                            return false;
                    }
                return true;
                }
            catch (Exception exception)
                {
                return ierror.ExceptionError(context, exception);
                }
            }

        /// <summary>
        /// Encodes newSteps into one string, stores it and, only if the database call succeeds,
        /// adopts newSteps as this action's steps. A failed encode or write therefore leaves the
        /// old list in memory, although stepIndex values on the new step objects may already have
        /// been changed.
        /// </summary>
        public bool Modify(List<IActionStep> newSteps, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameModify);
            try
                {
                var encoded = new StringBuilder();
                for (int stepIndex = 0; stepIndex < newSteps.Count; ++stepIndex)
                    {
                    IActionStep step = newSteps[stepIndex];

                    // Only steps derived from ActionSteps.Base carry a position. The index is
                    // 0-based, so the third step in newSteps gets stepIndex 2.
                    if (step is ActionSteps.Base actionStepObject)
                        actionStepObject.stepIndex = stepIndex;
                    // Every step appends to the same builder, so the stored text is the steps'
                    // encodings laid end to end in list order.
                    if (!step.Encode(encoded, ierror, context))
                        return false;
                    }
                if (!iServiceActionsModify.NoResult(context.connection, this.StringID(), encoded.ToString(), ierror, context))
                    return false;
                steps = newSteps;
                return true;
                }
            catch (Exception exception)
                {
                return ierror.ExceptionError(context, exception);
                }
            }

        /// <summary>
        /// Builds a copy of the step list without the Filter steps whose filterID matches, keeping
        /// the other steps in order, then saves it through Modify. That call renumbers stepIndex
        /// and rewrites the stored steps even when nothing matched.
        /// </summary>
        public bool DeleteFilter(string filterID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameDeleteFilter);
            try
                {
                var newSteps = new List<IActionStep>();
                foreach (IActionStep step in steps)
                    {
                    // The is test also matches subclasses of Filter. Every matching filter step is
                    // dropped, not only the first.
                    if (step is ActionSteps.Filter && (step as ActionSteps.Filter).filterID.SameID(filterID))
                        continue;
                    newSteps.Add(step);
                    }
                return Modify(newSteps, ierror, context);
                }
            catch (Exception exception)
                {
                return ierror.ExceptionError(context, exception);
                }
            }

        #region class ActionsAction
        /// <summary>
        /// Serializable form of a whole action, as produced by Wrap and consumed by ModifyHelper.
        /// </summary>
        public class ActionsAction
            {
            public bool dummy;
            /// <summary>
            /// ElementName makes each list item a repeated &lt;step&gt; element directly inside the
            /// action element, with no wrapping list element.
            /// </summary>
            [XmlElement(IsNullable = false, ElementName = "step")]
            public List<ActionsActionStep> steps = new List<ActionsActionStep>();
            }
        #endregion
        #region class ActionsActionStep
        /// <summary>
        /// Serializable form of one step, with one field per step kind. Wrap sets exactly one field
        /// per entry. ValidateStep uses the first non-null field in actionInfo order and ignores
        /// any others. ActionInfo looks these fields up by the name each step type declares in
        /// memberName, so a memberName with no field here leaves wrapperMember null.
        /// </summary>
        public class ActionsActionStep
            {
            public ActionSteps.AgentEmail.ActionsActionAgentEmail agentEmail;
            public ActionSteps.ChangeTopic.ActionsActionChangeTopic changeTopic;
            public ActionSteps.ContactFindCreate.ActionsActionContactFindCreate contactFindCreate;
            public ActionSteps.CustomerInfoDetails.ActionsActionCustomerInfoDetails customerInfoDetails;
            public ActionSteps.CustomerInfoSubscriptions.ActionsActionCustomerInfoSubscriptions customerInfoSubscriptions;
            public ActionSteps.MyAccountDetails.ActionsActionMyAccountDetails myAccountDetails;
            public ActionSteps.Filter.ActionsActionFilter filter;
            public ActionSteps.ForwardExternal.ActionsActionForwardExternal forwardExternal;
            public ActionSteps.CustomerStatusSet.ActionsActionCustomerStatusSet customerStatusSet;
            public ActionSteps.InteractionPropertySet.ActionsActionInteractionPropertySet interactionPropertySet;
            public ActionSteps.InteractionDelete.ActionsActionInteractionDelete interactionDelete;
            public ActionSteps.InteractionResolve.ActionsActionInteractionResolve interactionResolve;
            public ActionSteps.InteractionSetParent.ActionsActionInteractionSetParent interactionSetParent;
            public ActionSteps.MyAccountSubscriptions.ActionsActionMyAccountSubscriptions myAccountSubscriptions;
            public ActionSteps.Note.ActionsActionNote note;
            public ActionSteps.SelectAgents.ActionsActionSelectAgents selectAgents;
            public ActionSteps.SendAutoResponse.ActionsActionSendAutoResponse sendAutoResponse;
            public ActionSteps.Ticket.ActionsActionTicket ticket;
            public ActionSteps.RoundRobin.ActionsActionRoundRobin roundRobin;
            public ActionSteps.ChatToggleAvailability.ActionsActionChatToggleAvailability chatToggleAvailability;
            public ActionSteps.ChatCreate.ActionsActionChatCreate chatCreate;
            public ActionSteps.ChatGetNext.ActionsActionChatGetNext chatGetNext;
            public ActionSteps.ChatKeepAlive.ActionsActionChatKeepAlive chatKeepAlive;
            public ActionSteps.ChatSend.ActionsActionChatSend chatSend;
            public ActionSteps.ChatEnd.ActionsActionChatEnd chatEnd;
            public ActionSteps.ChatForward.ActionsActionChatForward chatForward;
            public ActionSteps.Logout.ActionsActionLogout logout;
            public ActionSteps.Register.ActionsActionRegister register;
            public ActionSteps.LoginOpenID.ActionsActionLoginOpenID loginOpenID;
            public ActionSteps.MessageQueueGetNext.ActionsActionMessageQueueGetNext messageQueueGetNext;
            public ActionSteps.MessageQueueGetApprove.ActionsActionMessageQueueGetApprove messageQueueGetApprove;
            public ActionSteps.MessageQueueSaveResolve.ActionsActionMessageQueueSaveResolve messageQueueSaveResolve;
            public ActionSteps.MessageQueueUnqueue.ActionsActionMessageQueueUnqueue messageQueueUnqueue;
            public ActionSteps.MessageQueueQAReject.ActionsActionMessageQueueQAReject messageQueueQAReject;
            public ActionSteps.MessageQueueChangeTopic.ActionsActionMessageQueueChangeTopic messageQueueChangeTopic;
            public ActionSteps.MessageQueueMarkSpam.ActionsActionMessageQueueMarkSpam messageQueueMarkSpam;
            public ActionSteps.MessageQueueSaveDraft.ActionsActionMessageQueueSaveDraft messageQueueSaveDraft;
            public ActionSteps.MessageQueueAssign.ActionsActionMessageQueueAssign messageQueueAssign;
            public ActionSteps.MessageQueueChangeSegment.ActionsActionMessageQueueChangeSegment messageQueueChangeSegment;
            public ActionSteps.MessageQueueForwardExternal.ActionsActionMessageQueueForwardExternal messageQueueForwardExternal;
            public ActionSteps.MessageQueueSaveNote.ActionsActionMessageQueueSaveNote messageQueueSaveNote;
            public ActionSteps.MessageQueueSend.ActionsActionMessageQueueSend messageQueueSend;
            public ActionSteps.InteractionHistoryProperties.ActionsActionInteractionHistoryProperties interactionHistoryProperties;
            public ActionSteps.AdminForms.ActionsActionAdminForms adminForms;
            public ActionSteps.AdminWebsites.ActionsActionAdminWebsites adminWebsites;
            public ActionSteps.AdminSkills.ActionsActionAdminSkills adminSkills;
            public ActionSteps.AdminStockResponses.ActionsActionAdminStockResponses adminStockResponses;
            public ActionSteps.AdminUsertypes.ActionsActionAdminUsertypes adminUsertypes;
            public ActionSteps.AdminDepartments.ActionsActionAdminDepartments adminDepartments;
            public ActionSteps.AdminSegments.ActionsActionAdminSegments adminSegments;
            public ActionSteps.AdminMailboxes.ActionsActionAdminMailboxes adminMailboxes;
            public ActionSteps.AdminTopics.ActionsActionAdminTopics adminTopics;
            public ActionSteps.AdminAutoresponses.ActionsActionAdminAutoresponses adminAutoresponses;
            public ActionSteps.AdminAgents.ActionsActionAdminAgents adminAgents;
            public ActionSteps.AdminMassLists.ActionsActionAdminMassLists adminMassLists;
            public ActionSteps.AdminMassCampaigns.ActionsActionAdminMassCampaigns adminMassCampaigns;
            public ActionSteps.AdminMassCriterias.ActionsActionAdminMassCriterias adminMassCriterias;
            public ActionSteps.AdminMassMailings.ActionsActionAdminMassMailings adminMassMailings;
            public ActionSteps.AdminMassMessages.ActionsActionAdminMassMessages adminMassMessages;
            public ActionSteps.AdminSubscriptions.ActionsActionAdminSubscriptions adminSubscriptions;
            public ActionSteps.AdminLists.ActionsActionAdminLists adminLists;
            public ActionSteps.AdminFilters.ActionsActionAdminFilters adminFilters;
            public ActionSteps.Mailingsend.ActionsActionMailingsend mailingsend;
            public ActionSteps.AdminOpenID.ActionsActionAdminOpenID adminOpenID;
            public ActionSteps.AdminServiceLevels.ActionsActionAdminServiceLevels adminServiceLevels;
            public ActionSteps.AdminInteractionProperties.ActionsActionAdminInteractionProperties adminInteractionProperties;
            public ActionSteps.AdminContactProperties.ActionsActionAdminContactProperties adminContactProperties;
            public ActionSteps.PasswordResetSend.ActionsActionPasswordResetSend passwordResetSend;
            public ActionSteps.PasswordResetConfirm.ActionsActionPasswordResetConfirm passwordResetConfirm;
            public ActionSteps.CaptchaVerify.ActionsActionCaptchaVerify captchaVerify;
            public ActionSteps.FindAnswerCreate.ActionsActionFindAnswerCreate findAnswerCreate;
            public ActionSteps.FindAnswerModify.ActionsActionFindAnswerModify findAnswerModify;
            public ActionSteps.FindAnswerSubscribe.ActionsActionFindAnswerSubscribe findAnswerSubscribe;
            public ActionSteps.FindAnswerFeedback.ActionsActionFindAnswerFeedback findAnswerFeedback;
            public ActionSteps.FindAnswerSendNotification.ActionsActionFindAnswerSendNotification findAnswerSendNotification;
            public ActionSteps.FindAnswerDelete.ActionsActionFindAnswerDelete findAnswerDelete;
            public ActionSteps.ConfigurationSave.ActionsActionConfigurationSave configurationSave;
            public ActionSteps.Processes.ActionsActionProcesses processes;
            public ActionSteps.AdminAlerts.ActionsActionAdminAlerts adminAlerts;
            public ActionSteps.AdminSmtpOut.ActionsActionAdminSmtpOut adminSmtpOut;

            /// <summary>
            /// Collects the params arguments into a new list, which suits building a steps list
            /// inline.
            /// </summary>
            public static List<ActionsActionStep> List(params ActionsActionStep[] steps) => new List<ActionsActionStep>(steps);

            /// <summary>
            /// Client template for a step whose type has not been chosen yet. It offers a grouped,
            /// searchable list of step types and calls SelectType with the choice.
            /// </summary>
            public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""emptyStep.html"">
    <div class=""row formstep box-bg-white"" ng-controller=""ControllerStepChoose"">
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Pick a step type'"">
            <ui-select iservice-id=""Type"" ng-model=""stepType"" on-select=""SelectType(stepType)"" theme=""select2"">
                <ui-select-match placeholder=""Choose A Type"" ng-bind=""$select.selected.name || $select.selected""></ui-select-match>
                <ui-select-choices group-by=""'group'"" repeat=""type.value as type in stepsOptions | filter: { name: $select.search }"">
                    <span ng-attr-title=""{{ type.name }}"">{{type.name}}</span>
                </ui-select-choices>
            </ui-select>
        </step-input-6>
      </div></div>
    </div>
  </script>";
            }
        #endregion
        #region class ActionInfo
        /// <summary>
        /// Reflection cache for one step type: the runtime type to match, the wrapper type to
        /// create, the field to store the wrapper in, and the wrapper methods to call.
        /// </summary>
        public class ActionInfo
            {
            public Type actionType;
            public Type wrapperType;
            public FieldInfo wrapperMember;
            public MethodInfo wrapFunc;
            public MethodInfo validateFunc;
            public string stepParam;

            public ActionInfo(Type actionType, Type wrapperType, string wrapperMemberName, string stepParam)
                {
                this.actionType = actionType;
                this.wrapperType = wrapperType;
                // Finds the field on ActionsActionStep whose name equals the step type's
                // memberName. GetField returns null when no field has that name.
                wrapperMember = typeof(ActionsActionStep).GetField(wrapperMemberName);
                // GetMethod by name alone returns null if the wrapper has no such public method,
                // and throws AmbiguousMatchException if it has overloads of that name.
                wrapFunc = wrapperType.GetMethod("Wrap");
                validateFunc = wrapperType.GetMethod("Validate");
                this.stepParam = stepParam;
                }
            }
        #endregion
        #region class Arguments
        /// <summary>
        /// Ordered bag of name/value pairs. Each lookup needs both a runtime-type match (value is
        /// T) and a name match via Comp, and the first hit in list order wins. A stored null never
        /// passes an is test, so it always reads as missing.
        /// </summary>
        public class Arguments
            {
            #region class Argument
            public class Argument
                {
                public string name;
                public object value;

                public Argument(string name, object value)
                    {
                    this.name = name;
                    this.value = value;
                    }

                /// <summary>
                /// Same search as the instance GetValue, but over a list the caller supplies. A
                /// null name matches any entry of type T.
                /// </summary>
                public static T GetValue<T>(List<Arguments.Argument> arguments, string name)
                    {
                    foreach (Action.Arguments.Argument argumentSet in arguments)
                        {
                        if (!(argumentSet.value is T))
                            continue;
                        if (name == null || name.Comp(argumentSet.name))
                            return (T)argumentSet.value;
                        }
                    return default(T);
                    }
                }
            #endregion
            List<Argument> arguments = new List<Argument>();

            /// <summary>
            /// Example: with entries ("id", 5) and ("id", "x"), GetValue&lt;string&gt;("id") skips
            /// the int and returns "x". GetValue&lt;long&gt;("id") returns 0, because a boxed int
            /// is not a long.
            /// </summary>
            public T GetValue<T>(string name)
                {
                foreach (Argument argumentSet in arguments)
                    {
                    if (!(argumentSet.value is T))
                        continue;
                    if (name == null || name.Comp(argumentSet.name))
                        return (T)argumentSet.value;
                    }
                return default(T);
                }

            /// <summary>
            /// Returns the first value of type T regardless of its name, or default(T) if there is
            /// none.
            /// </summary>
            public T GetValue<T>()
                {
                foreach (Argument argumentSet in arguments)
                    if (argumentSet.value is T)
                        return (T)argumentSet.value;
                return default(T);
                }

            /// <summary>
            /// Unlike GetValue, a null name is not treated as matching any entry here.
            /// </summary>
            public bool HaveValue<T>(string name)
                {
                foreach (Argument argumentSet in arguments)
                    if (argumentSet.value is T && name.Comp(argumentSet.name))
                        return true;
                return false;
                }

            public bool HaveValue<T>()
                {
                foreach (Argument argumentSet in arguments)
                    if (argumentSet.value is T)
                        return true;
                return false;
                }

            /// <summary>
            /// Get-or-create. On a miss a new T is appended under name, which may be null, so later
            /// calls with the same name and type find that same instance.
            /// </summary>
            public T MakeValue<T>(string name) where T : new()
                {
                foreach (Argument argumentSet in arguments)
                    if (argumentSet.value is T && (name == null || name.Comp(argumentSet.name)))
                        return (T)argumentSet.value;
                var newValue = new T();
                Add(name, newValue);
                return newValue;
                }

            /// <summary>
            /// On a miss, records a user error that names userErrorName and the context's user
            /// description, then returns default(T). Callers must check ierror, since a stored
            /// value equal to the default, such as 0, looks the same as a miss.
            /// </summary>
            public T GetRequiredValue<T>(string name, string userErrorName, IError ierror, Context context)
                {
                foreach (Argument argumentSet in arguments)
                    if (argumentSet.value is T && (name == null || name.Comp(argumentSet.name)))
                        return (T)argumentSet.value;
                ierror.UserError(context, "Form action setup error.  Required input '{0}' missing for: {1}", userErrorName, context.UserDescription());
                return default(T);
                }

            /// <summary>
            /// Overwrites the first match in place, keeping its position; otherwise the value is
            /// appended. Matching uses the current value's type, so after ("n", 1),
            /// ReplaceValue&lt;string&gt;("n", "a") adds a second entry and leaves the int in
            /// place.
            /// </summary>
            public void ReplaceValue<T>(string name, T value)
                {
                foreach (Argument argumentSet in arguments)
                    if (argumentSet.value is T && (name == null || name.Comp(argumentSet.name)))
                        {
                        argumentSet.value = (object)value;
                        return;
                        }
                Add(name, (object)value);
                }

            public void Add(string name, object value) => arguments.Add(new Argument(name, value));

            /// <summary>
            /// Inserting at the front makes this entry win every later lookup over older entries
            /// with the same name and type. Handing back the Argument lets the caller Remove
            /// exactly it, which brings the shadowed entry back.
            /// </summary>
            public Argument Push(string name, object value)
                {
                var addArgument = new Argument(name, value);
                arguments.Insert(0, addArgument);
                return addArgument;
                }

            /// <summary>
            /// Argument does not override Equals, so this removes by reference, and only the given
            /// instance.
            /// </summary>
            public void Remove(Argument argument) => arguments.Remove(argument);

            /// <summary>
            /// Removes only the first entry matching both type and name; later duplicates stay.
            /// </summary>
            public void Remove<T>(string name)
                {
                Argument removeArgument = null;
                foreach (Argument argumentSet in arguments)
                    if (argumentSet.value is T && name.Comp(argumentSet.name))
                        {
                        removeArgument = argumentSet;
                        break;
                        }
                if (removeArgument != null)
                    arguments.Remove(removeArgument);
                }
            }
        #endregion
        #region class List
        /// <summary>
        /// Action collection keyed by actionID.
        /// </summary>
        public class List : ByIDList<Action>
            {
            public override string GetID(Action obj) => obj.actionID;
            }
        #endregion
        #region class Executing
        /// <summary>
        /// Scope object for a using block: the constructor marks the action as running and Dispose
        /// clears the mark.
        /// </summary>
        private class Executing : IDisposable
            {
            private Action executingAction;

            public Executing(Action executingAction)
                {
                this.executingAction = executingAction;
                executingAction.isExecuting = true;
                }

            public void Dispose()
                {
                executingAction.isExecuting = false;
                }
            }
        #endregion
        #region class ModifyHelper
        /// <summary>
        /// Turns a submitted ActionsAction into a new Action. Validate must run first so that every
        /// submitted step has a built step. After that, Modify gives the action an ID and stores
        /// it, while FinishBuiltIn only sets it up in memory. In both cases the result goes to the
        /// callback and the nested helpers are run.
        /// </summary>
        public class ModifyHelper
            {
            private ActionsAction userData;
            public Action createdAction;
            private SetActionFunc setActionFunc;
            private Hashtable<ActionsActionStep, IActionStep> modifiedStep = new Hashtable<Action.ActionsActionStep, IActionStep>();
            private Hashtable<ActionsActionStep, IActionStep> createdSteps = new Hashtable<Action.ActionsActionStep, IActionStep>();
            /// <summary>
            /// Nested helpers run by Modify and FinishBuiltIn after this helper's action has been
            /// handed to its callback, each through its own Modify.
            /// </summary>
            public List<ModifyHelper> subActionHelpers = new List<Action.ModifyHelper>();

            public ModifyHelper(ActionsAction userData, SetActionFunc setActionFunc)
                {
                this.userData = Pointer.KeepNotNull(userData);
                this.setActionFunc = setActionFunc;
                this.userData.steps = Pointer.KeepNotNull(this.userData.steps);
                }

            /// <summary>
            /// With no steps, this returns true without creating an action, and Modify or
            /// FinishBuiltIn later pass null to the callback. User errors do not give false: the
            /// method returns true with the error left in ierror, and false is reserved for other
            /// failures.
            /// </summary>
            public bool Validate(IError ierror, Context caller)
                {
                Context context = new Context(caller, ref nameValidate);
                try
                    {
                    if (userData == null || userData.steps == null || userData.steps.Count < 1)
                        return true;
                    createdAction = new Action();
                    if (!ValidateSteps(ierror, context))
                        return false;
                    ierror.HaveUserError();
                    return true;
                    }
                catch (Exception exception)
                    {
                    return ierror.ExceptionError(context, exception);
                    }
                }

            /// <summary>
            /// Stops at the first step that leaves a user error and still returns true, so later
            /// steps are neither validated nor given a built step.
            /// </summary>
            private bool ValidateSteps(IError ierror, Context caller)
                {
                Context context = new Context(caller, ref nameValidateSteps);
                try
                    {
                    foreach (ActionsActionStep actionItem in userData.steps)
                        {
                        if (!ValidateStep(actionItem, ierror, context))
                            return false;
                        if (ierror.HaveUserError())
                            return true;
                        }
                    return true;
                    }
                catch (Exception exception)
                    {
                    return ierror.ExceptionError(context, exception);
                    }
                }

            /// <summary>
            /// Uses the first ActionInfo whose field in this submitted step is set, calls that
            /// wrapper's Validate(helper, createdStep, ierror, context), and records the step it
            /// builds. A step with no field set becomes a user error.
            /// </summary>
            private bool ValidateStep(ActionsActionStep step, IError ierror, Context caller)
                {
                Context context = new Context(caller, ref nameValidateStep);
                try
                    {
                    foreach (ActionInfo info in Action.actionInfo)
                        {
                        object actionItem = info.wrapperMember.GetValue(step);
                        if (actionItem != null)
                            {
                            if (ierror.HaveUserError())
                                return true;
                            IActionStep createStep = null;
                            // createStep starts as null; Validate must assign it through its
                            // by-reference second parameter.
                            var args = new object[] { this, createStep, ierror, context };
                            if (!(bool)info.validateFunc.Invoke(actionItem, args))
                                return false;
                            if (ierror.HaveUserError())
                                return true;
                            // For by-reference parameters, MethodInfo.Invoke writes the values
                            // back into the args array, so the built step is read from args[1] and
                            // not from the local.
                            createStep = (IActionStep)args[1];
                            // Filled only for steps that passed without a user error. Modify and
                            // FinishBuiltIn read an entry for every submitted step.
                            createdSteps[step] = createStep;
                            return true;
                            }
                        }
                    return ierror.UserError(context, "Empty (un-specialized) step found.");
                    }
                catch (Exception exception)
                    {
                    return ierror.ExceptionError(context, exception);
                    }
                }

            /// <summary>
            /// A null createdAction means there were no submitted steps, so the callback receives
            /// null. Otherwise the action first gets an ID, then is handed to the callback, then
            /// the nested helpers run, and finally the built steps are stored in submitted order.
            /// </summary>
            public bool Modify(IError ierror, Context caller)
                {
                Context context = new Context(caller, ref nameModify);
                try
                    {
                    if (createdAction == null)
                        {
                        if (!setActionFunc(null, ierror, context))
                            return false;
                        return true;
                        }
                    var newSteps = new List<IActionStep>();
                    foreach (ActionsActionStep actionItem in userData.steps)
                        newSteps.Add(createdSteps[actionItem]);
                    // The ID must exist before createdAction.Modify writes the encoded steps under
                    // it.
                    if (!context.tenant.actions.CreateActionID(createdAction, ierror, context))
                        return false;
                    if (!setActionFunc(createdAction, ierror, context))
                        return false;
                    foreach (ModifyHelper modifyHelper in subActionHelpers)
                        if (!modifyHelper.Modify(ierror, context))
                            return false;
                    // This runs last, so if an earlier part fails the ID and callback may already
                    // be in effect while no steps have been stored.
                    if (!createdAction.Modify(newSteps, ierror, context))
                        return false;
                    return true;
                    }
                catch (Exception exception)
                    {
                    return ierror.ExceptionError(context, exception);
                    }
                }

            /// <summary>
            /// Same sequence as Modify but with no new ID and no storage of this action's steps,
            /// which are simply assigned. The nested helpers still go through their own Modify.
            /// </summary>
            public bool FinishBuiltIn(IError ierror, Context caller)
                {
                Context context = new Context(caller, ref nameFinishBuiltIn);
                try
                    {
                    if (createdAction == null)
                        {
                        if (!setActionFunc(null, ierror, context))
                            return false;
                        return true;
                        }
                    var newSteps = new List<IActionStep>();
                    foreach (ActionsActionStep actionItem in userData.steps)
                        newSteps.Add(createdSteps[actionItem]);
                    if (!setActionFunc(createdAction, ierror, context))
                        return false;
                    foreach (ModifyHelper modifyHelper in subActionHelpers)
                        if (!modifyHelper.Modify(ierror, context))
                            return false;
                    createdAction.steps = newSteps;
                    return true;
                    }
                catch (Exception exception)
                    {
                    return ierror.ExceptionError(context, exception);
                    }
                }

            /// <summary>
            /// Receives the newly built action, or null when the submission had no steps; returning
            /// false stops the rest of the sequence.
            /// </summary>
            public delegate bool SetActionFunc(Action action, IError ierror, Context caller);

            static string nameValidate;
            static string nameValidateSteps;
            static string nameValidateStep;
            static string nameModify;
            static string nameFinishBuiltIn;
            }
        #endregion
        #region interface IActionStep
        /// <summary>
        /// Contract for a step: run it against a form block, append its encoding to a shared
        /// builder, or restore it from text. To be found by the static constructor, an implementing
        /// type also needs the static wrapperType, memberName and stepParam fields.
        /// </summary>
        public interface IActionStep
            {
            bool Execute(iService.Objects.FormMaker.Block block, string descriptionCode, IError ierror, Context caller);
            bool Encode(StringBuilder encoded, IError ierror, Context caller);
            bool Decode(string encoded, IError ierror, Context caller);
            }
        #endregion
        static string nameWrap;
        static string nameExecute;
        static string nameModify;
        static string nameDeleteFilter;
        }
}
