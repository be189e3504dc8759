/*
 * Implements a form action step that administers agent contacts. Its six settings are names of
 * form fields or of a result, not values. Encode and Decode round-trip those settings as text. The
 * nested wrapper trims editor values into a new step, and Wrap copies a step back. At run time
 * Execute resolves the agent ID, details, customer info, settings and mode from the block's inputs
 * and results tables, normalizes the details, and calls one handler per mode. The add handler
 * creates or promotes a contact and then reuses the modify handler to apply skills, segments,
 * departments, type and windows login name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
    /// <summary>
    /// Each handler checks the caller's Tab.Admin.Agents right before acting. Callee failures
    /// return false at once. A user error that is already recorded makes a step return true before
    /// it does any further work.
    /// </summary>
    public class AdminAgents : Base, Action.IActionStep
    {
        public static ActionsActionAdminAgents wrapperType;

        /// <summary>
        /// mode and the four ...Field members are resolved through Forms.FormInputFinalize or
        /// FormInputFinalizeObj in Execute. resultName is the name under which AgentsAdd saves the
        /// new agent's contact ID.
        /// </summary>
        public string mode;
        public string agentIDField;
        public string detailsField;
        public string custinfoField;
        public string settingsField;
        public string resultName;

        // Hooks

        static string nameEncode = "Encode";
        public bool Encode(StringBuilder encoded, IError ierror, Context caller)
        {
            // Every method here except Wrap and AgentCanRead opens a child Context from its
            // caller, named by a static string, and passes it to each callee and to the error
            // reporter.
            var context = new Context(caller, ref nameEncode);
            try
            {
                // The output is a $step(AdminAgents)$ line, one EncodeParameter call per setting
                // in a fixed order, and then $endstep$. Decode matches parameters by name, so it
                // does not depend on this order.
                encoded.AppendLine("$step(AdminAgents)$");
                EncodeParameter(encoded, "mode", mode);
                EncodeParameter(encoded, "agentIDField", agentIDField);
                EncodeParameter(encoded, "detailsField", detailsField);
                EncodeParameter(encoded, "custinfoField", custinfoField);
                EncodeParameter(encoded, "settingsField", settingsField);
                EncodeParameter(encoded, "resultName", resultName);
                encoded.AppendLine("$endstep$");
                return true;
            } catch(Exception e) {
                // Exceptions go to ExceptionError, and its result becomes the return value. The
                // same catch closes every method here except Wrap and AgentCanRead.
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameDecode = "Decode";
        public bool Decode(string encoded, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameDecode);
            try
            {
                List<string> names = new List<string>();
                List<string> values = new List<string>();
                // The inherited Decode fills names and values as parallel lists, so index i of one
                // pairs with index i of the other. A name that matches no setting is skipped. A
                // setting that appears twice keeps its last value, because each match simply
                // overwrites the field.
                Decode(encoded, names, values);
                for (int i = 0, imax = names.Count; i < imax; i++)
                {
                    string name = names[i];
                    string value = values[i];
                    if (Compare.Comp(name, "mode"))
                    {
                        mode = value;
                    }
                    else
                    if (Compare.Comp(name, "agentIDField"))
                    {
                        agentIDField = value;
                    }
                    else
                    if (Compare.Comp(name, "detailsField"))
                    {
                        detailsField = value;
                    }
                    else
                    if (Compare.Comp(name, "custinfoField"))
                    {
                        custinfoField = value;
                    }
                    else
                    if (Compare.Comp(name, "settingsField"))
                    {
                        settingsField = value;
                    }
                    else
                    if (Compare.Comp(name, "resultName"))
                    {
                        resultName = value;
                    }
                }
                return true;
            } catch(Exception e) {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// memberName matches the id of the Angular template at the end of the class
        /// (adminAgents.html). stepParam matches the tag that Encode writes.
        /// </summary>
        public static string memberName = "adminAgents";
        public static string stepParam = "AdminAgents";

        /// <summary>
        /// Editor-side form of the step, with the same six string settings. Validate turns it into
        /// a new AdminAgents step, and Wrap fills it from an existing step.
        /// </summary>
        public class ActionsActionAdminAgents
        {
            public string mode; //  String 
            public string agentIDField; //  String 
            public string detailsField; //  String 
            public string custinfoField; //  String 
            public string settingsField; //  String 
            public string resultName; //  String 
    
            static string nameValidate = "Validate";
            public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
            {
                var context = new Context(caller, ref nameValidate);
                try
                {
                    // Null settings become empty and every setting is trimmed, so " res " is
                    // stored as "res". The cleaned values are written back into this wrapper and
                    // then copied into the new step.
                    mode = String.NotNull(mode).Trim();
                    agentIDField = String.NotNull(agentIDField).Trim();
                    detailsField = String.NotNull(detailsField).Trim();
                    custinfoField = String.NotNull(custinfoField).Trim();
                    settingsField = String.NotNull(settingsField).Trim();
                    resultName = String.NotNull(resultName).Trim();
                    AdminAgents f = new AdminAgents();
                    f.mode = mode;
                    f.agentIDField = agentIDField;
                    f.detailsField = detailsField;
                    f.custinfoField = custinfoField;
                    f.settingsField = settingsField;
                    f.resultName = resultName;
                    // The new step leaves only through createdStep; the wrapper keeps no reference
                    // to it.
                    createdStep = f;
                    return true;
                } catch(Exception e) {
                    return ierror.ExceptionError(context, e);
                }
            }
    
            /// <summary>
            /// Copies the step's values as they are, without trimming, and always returns true.
            /// </summary>
            public bool Wrap(AdminAgents step, IError ierror, Context context)
            {
                mode = step.mode;
                agentIDField = step.agentIDField;
                detailsField = step.detailsField;
                custinfoField = step.custinfoField;
                settingsField = step.settingsField;
                resultName = step.resultName;
                return true;
            }
        }

        // Static Helpers
        
        static string nameAgentCanModify = "AgentCanModify";
        /// <summary>
        /// Refuses with a user error when there is no calling agent, when the caller has no
        /// agentInfo (is not an agent), or when the caller's rights list lacks the tenant's
        /// Tab.Admin.Agents right. Otherwise it returns true.
        /// </summary>
        public static bool AgentCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameAgentCanModify);
            try
            {
                if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminAgents.right)) return ierror.UserError(context, "Access denied (Tab.Admin.Agents).");
                return true;
            } catch(Exception e) {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Applies the same test as AgentCanModify but returns false without recording any error.
        /// It has no try/catch, so exceptions reach the caller.
        /// </summary>
        public static bool AgentCanRead(Contact callingAgent, AccessRights.Right.List accessRights, Context context)
        {
            if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminAgents.right)) return false;
            return true;
        }

        // Execution
        
        static string nameExecute = "Execute";
        public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameExecute, "Agent Admin");
            try
            {
                // A user error left by an earlier step ends this step with true before any input
                // is read.
                if (ierror.HaveUserError()) return true;
                // The results and inputs tables are taken from the block by name. The form helpers
                // below read and write through them.
                Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
                Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
                string agentID = null;
                // The agent ID is resolved before the mode is known. The "new" path does not use
                // it, because AgentsAdd takes the ID from the contact it creates or promotes.
                if (!Forms.FormInputFinalize(agentIDField, inputs, results, ref agentID, ierror, context)) return false;
                Agents.AgentsGetByIDResult details = null;
                Properties.CustomerInfoSetDetailsAdvancedParameter custinfo = null;
                List<Properties.SetProperty> settings = null;
                // custinfo and settings stay null if these calls do not set them. AgentsModify
                // skips whichever of the two is null, while details is forced non-null just below.
                if (!Forms.FormInputFinalizeObj(detailsField, inputs, results, ref details, ierror, context)) return false;
                if (!Forms.FormInputFinalizeObj(custinfoField, inputs, results, ref custinfo, ierror, context)) return false;
                if (!Forms.FormInputFinalizeObj(settingsField, inputs, results, ref settings, ierror, context)) return false;
                // Normalizes details so later code can read its fields without null checks. The
                // email is trimmed and lower-cased, so " ABC " becomes "abc" before the blank
                // check and the login-email lookup. The user type ID is trimmed. The password is
                // kept exactly as given, so spaces count toward its length.
                details = Sample.Pointer.KeepNotNull(details);
                details.skillIDs = String.NotNull(details.skillIDs);
                details.segmentIDs = String.NotNull(details.segmentIDs);
                details.departmentIDs = String.NotNull(details.departmentIDs);
                details.windowsLoginName = String.NotNull(details.windowsLoginName);
                details.emailAddress = String.NotNull(details.emailAddress).Trim().ToLower();
                details.userTypeID = String.NotNull(details.userTypeID).Trim();
                details.password = String.NotNull(details.password);
                string mode = null;
                // The mode is resolved through the form helpers like the other fields and then
                // compared with the four mode names in turn.
                if (!Forms.FormInputFinalize(this.mode, inputs, results, ref mode, ierror, context)) return false;
                if (Compare.Comp(mode, "new"))
                {
                    return AgentsAdd(block, details, ierror, context);
                }
                if (Compare.Comp(mode, "modify"))
                {
                    return AgentsModify(block, agentID, details, custinfo, settings, ierror, context);
                }
                if (Compare.Comp(mode, "delete"))
                {
                    return AgentsDelete(block, agentID, ierror, context);
                }
                if (Compare.Comp(mode, "logout"))
                {
                    return AgentsLogout(block, agentID, ierror, context);
                }
                // Any other value, including an empty one, is refused as an invalid mode.
                return ierror.UserError(context, "Invalid mode for agents admin.");
            } catch(Exception e) {
                return ierror.ExceptionError(context, e);
            }
        }
        static string nameAgentsAdd = "AgentsAdd";
        
        /// <summary>
        /// Adds an agent. If no contact has the given email, it creates one with the password. If a
        /// non-agent contact has that email, it promotes that contact to the agent type. Both ways,
        /// it then saves the contact ID under resultName and runs AgentsModify to apply the
        /// remaining details.
        /// </summary>
        public bool AgentsAdd(FormMaker.Block block, Agents.AgentsGetByIDResult details, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameAgentsAdd, "New");
            try
            {
                Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
                // callingAgent is a local of the block. The rights list and the caller's
                // accessible segment set are block values shared with the other handlers.
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
                if (!AgentCanModify(callingAgent, accessRights, ierror, context)) return false;
                // Returns true when AgentCanModify has just recorded a user error.
                if (ierror.HaveUserError()) return true;
                // The email was trimmed in Execute, so an email that was only spaces is refused
                // here too.
                if (CompareID.EmptyID(details.emailAddress)) return ierror.UserError(context, "Email address can not be blank.");
                ContactType type = null;
                if (!ContactTypes.ValidateContactTypeID(details.userTypeID, false, ref type, ierror, context)) return false;
                // A user error recorded while the type was validated ends the step before type is
                // used.
                if (ierror.HaveUserError()) return true;
                bool isAgent = false;
                if (!type.IsAgentType(ref isAgent, ierror, context)) return false;
                if (!isAgent) return ierror.UserError(context, string.Format("Specified contact type '{0}' is not an agent contact type.", type.name));
                Contact agent = null;
                // Whether a contact already has this login email decides between promotion and
                // creation.
                if (!context.tenant.contacts.GetFromLoginEmail(details.emailAddress, ref agent, ierror, context)) return false;
                // An existing contact must not already be an agent. It keeps its current password,
                // so supplying one is refused.
                if (agent != null)
                {
                    if (agent.agentInfo != null) return ierror.UserError(context, "Specified user is already an agent.");
                    if (details.password.Length > 0)
                    {
                        return ierror.UserError(context, "A contact with the specified email address already exists, therefore a password cannot be specified.");
                    }
                }
                else
                {
                    // A new contact needs a password of at least 5 characters: "abcd" (4) is
                    // refused and "abcde" (5) is accepted.
                    if (details.password.Length < 5)
                    {
                        return ierror.UserError(context, "Must specify password over 4 characters in length.");
                    }
                }
                // The agent limit applies to both creation and promotion. A maximumAgentCount of 0
                // or less means no limit. With a maximum of 10 and 10 agents counted, the add is
                // refused.
                int existingAgentCount = 0;
                if (!Agents.CountAgents(context.tenant.accessRights.agentRights, ref existingAgentCount, ierror, context)) return false;
                // The tenant's agent data is refreshed before maximumAgentCount is read.
                if (!context.connection.CheckRefresh(ierror, context, context.tenant.agents)) return false;
                if (context.tenant.agents.maximumAgentCount > 0 && existingAgentCount >= context.tenant.agents.maximumAgentCount)
                {
                    return ierror.UserError(context, string.Format("Maximum agent count of {0} can not be exceeded.  Must demote existing agent(s) to allow creation or promotion of a new agent.", context.tenant.agents.maximumAgentCount));
                }
                {
                    // Chat agent types face a second limit, counted over the tenant's chat agent
                    // rights, with the same rule that 0 means no limit.
                    bool isChatAgentType = false;
                    if (!type.IsChatAgentType(ref isChatAgentType, ierror, context)) return false;
                    if (isChatAgentType)
                    {
                        int existingChatAgentCount = 0;
                        if (!Agents.CountAgents(context.tenant.accessRights.agentRightsChat, ref existingChatAgentCount, ierror, context)) return false;
                        if (context.tenant.agents.maximumChatAgentCount > 0 && existingChatAgentCount >= context.tenant.agents.maximumChatAgentCount)
                        {
                            return ierror.UserError(context, string.Format("Maximum chat agent count of {0} can not be exceeded.  Must demote existing chat agent(s) to allow creation or promotion of a new agent.", context.tenant.agents.maximumChatAgentCount));
                        }
                    }
                }
                if (agent == null)
                {
                    if (!context.tenant.contacts.CreateAgent(callingAgent, type, details.emailAddress, details.password, ref agent, ierror, context)) return false;
                    string hiddenSegmentID = null;
                    if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context)) return false;
                    // A newly created agent gets memberships in each segment the caller can access
                    // except the hidden segment. A promoted contact takes the else branch and
                    // keeps its memberships, changing only its type.
                    accessibleSegmentIDs.Remove(hiddenSegmentID);
                    if (!agent.AddSegmentMemberships(accessibleSegmentIDs, ierror, context)) return false;
                }
                else
                {
                    if (!agent.ChangeType(type, ierror, context)) return false;
                }
                // The update is published and the result saved before AgentsModify runs.
                if (!Agents.PublishUpdate(agent, ierror, context)) return false;
                if (!SaveResult(resultName, agent.contactID, results, ierror, context)) return false;
                // custinfo and settings are passed as null, so AgentsModify applies only the
                // details. It repeats the rights check and looks the agent up again by the new
                // contact ID.
                return AgentsModify(block, agent.contactID, details, null, null, ierror, context);
            } catch(Exception e) {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameAgentsModify = "AgentsModify";

        /// <summary>
        /// Updates an agent in two phases. First it checks the windows login name and validates the
        /// skill, segment and department lists and any type change, with no writes. Then it changes
        /// the type, commits the lists, applies customer info and settings, and publishes once.
        /// </summary>
        public bool AgentsModify(FormMaker.Block block, string agentID, Agents.AgentsGetByIDResult details, Properties.CustomerInfoSetDetailsAdvancedParameter custinfo, List<Properties.SetProperty> settings, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameAgentsModify, "Modify");
            try
            {
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
                if (!AgentCanModify(callingAgent, accessRights, ierror, context)) return false;
                if (ierror.HaveUserError()) return true;
                Contact agent = null;
                // The ID must name an existing contact that has agentInfo; otherwise the modify is
                // refused.
                if (!context.tenant.contacts.LookForContact(agentID, ref agent, ierror, context)) return false;
                if (agent == null || agent.agentInfo == null) return ierror.UserError(context, "Invalid agent ID specified: {0}", agentID);
                // A non-empty windows login name must be free or already owned by this agent. A
                // null entry in the refreshed name map means no agent has it.
                if (CompareID.NotEmpty(details.windowsLoginName))
                {
                    if (!context.connection.CheckRefresh(ierror, context, context.tenant.agents)) return false;
                    string agentID_byLoginName = context.tenant.agents.agentsByWindowsLoginName[details.windowsLoginName];
                    if (agentID_byLoginName != null && CompareID.DiffID(agentID_byLoginName, agent.contactID))
                    {
                        return ierror.UserError(context, "Specified windows login name is already in use.");
                    }
                }
                // Skills
                var valid_skillID = new ModifyIDList.IsValidID((string ID, ref bool valid) => {
                    // Skill validator: a lookup failure aborts the step, while a skill that is not
                    // found only marks the ID as invalid.
                    Skill skill = null;
                    if (!context.tenant.skills.GetSkill(ID, ref skill, ierror, context)) return false;
                    valid = (skill != null);
                    return true;
                });
                // The add and remove callbacks run only when the helper's Commit is called, which
                // happens after every validation below has passed.
                var add_skillIDs = new ModifyIDList.AddItem((ID) => agent.AddSkill(ID, ierror, context));
                var rem_skillIDs = new ModifyIDList.RemoveItem((ID) => agent.RemoveSkill(ID, ierror, context));
                // Each Helper holds the agent's current ID set, a validator and add and remove
                // callbacks. Validate works out from the requested list which IDs to add
                // (addItemIDs is read after it), and Commit later applies the changes through the
                // callbacks.
                var skillIDlist = new ModifyIDList.Helper("skill ID", agent.agentInfo.skillIDs, valid_skillID, add_skillIDs, rem_skillIDs);
                if (!skillIDlist.Validate(details.skillIDs, ierror, context)) return false;
                if (ierror.HaveUserError()) return true;
                string hiddenSegmentID = null;
                if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context)) return false;
                // If the agent is in the hidden segment and the requested list lacks it, it is
                // appended. This keeps the agent's hidden-segment access from being treated as a
                // removal.
                if (agent.agentInfo.segmentIDs.Has(hiddenSegmentID) && !Sample.Array.FindStringTrim(hiddenSegmentID, details.segmentIDs))
                {
                    details.segmentIDs.Add(hiddenSegmentID);
                }
                // Segments
                var valid_segmentID = new ModifyIDList.IsValidID((string ID, ref bool valid) => {
                    // Segment validator: a lookup failure aborts the step, while a missing segment
                    // only marks the ID as invalid.
                    Segment segment = null;
                    if (!context.tenant.segments.LookForSegment(ID, ref segment, ierror, context)) return false;
                    valid = (segment != null);
                    return true;
                });
                // Segment access changes pass the calling agent to the contact's add and remove
                // methods.
                var add_segmentIDs = new ModifyIDList.AddItem((ID) => agent.AddSegmentAccess(callingAgent, ID, ierror, context));
                var rem_segmentIDs = new ModifyIDList.RemoveItem((ID) => agent.RemoveSegmentAccess(callingAgent, ID, ierror, context));
                var segmentIDlist = new ModifyIDList.Helper("segment ID", agent.agentInfo.segmentIDs, valid_segmentID, add_segmentIDs, rem_segmentIDs);
                if (!segmentIDlist.Validate(details.segmentIDs, ierror, context)) return false;
                if (ierror.HaveUserError()) return true;
                // Only the IDs the helper will add are checked against the caller's accessible
                // segments. IDs that are kept or removed are not checked here.
                foreach(string segmentID in segmentIDlist.addItemIDs.Values)
                {
                    if (!accessibleSegmentIDs.Has(segmentID)) return ierror.UserError(context, "Can not grant access to segment ID: {0}", segmentID);
                }
                // Departments
                var valid_departmentID = new ModifyIDList.IsValidID((string ID, ref bool valid) => {
                    // Department validator: a lookup failure aborts the step, while a missing
                    // department only marks the ID as invalid.
                    Department department = null;
                    if (!context.tenant.departments.LookForDepartment(ID, ref department, ierror, context)) return false;
                    valid = (department != null);
                    return true;
                });
                var add_departmentIDs = new ModifyIDList.AddItem((ID) => agent.AddDepartment(callingAgent, ID, ierror, context));
                var rem_departmentIDs = new ModifyIDList.RemoveItem((ID) => agent.RemoveDepartment(callingAgent, ID, ierror, context));
                var departmentIDlist = new ModifyIDList.Helper("department ID", agent.agentInfo.departmentIDs, valid_departmentID, add_departmentIDs, rem_departmentIDs);
                if (!departmentIDlist.Validate(details.departmentIDs, ierror, context)) return false;
                if (ierror.HaveUserError()) return true;
                // A department can be newly granted only if every one of its segments is
                // accessible to the caller. The error names the department, not the segment.
                foreach(string departmentID in departmentIDlist.addItemIDs.Values)
                {
                    Department department = null;
                    if (!context.tenant.departments.LoadDepartment(departmentID, ref department, ierror, context)) return false;
                    foreach(string segmentID in department.segmentIDs.Values)
                    {
                        if (!accessibleSegmentIDs.Has(segmentID)) return ierror.UserError(context, "Can not grant membership to department: {0}", department.name);
                    }
                }
                ContactType newType = null;
                // A user error from type validation returns true before newType is used.
                if (!ContactTypes.ValidateContactTypeID(details.userTypeID, false, ref newType, ierror, context)) return false;
                if (ierror.HaveUserError()) return true;
                ContactType oldType = null;
                // oldType is the agent's type before any change. The customer-info login check
                // below still uses it after the change.
                if (!context.tenant.contactTypes.LoadContactType(agent.typeID, ref oldType, ierror, context)) return false;
                if (newType != oldType)
                {
                    // To change the type, the caller's own type must outrank both the new type and
                    // the old one. This stops granting rights the caller lacks and stops editing
                    // an agent who holds such rights.
                    bool rights_satisfied = false;
                    ContactType typeOfCallingAgent = null;
                    if (!context.tenant.contactTypes.LoadContactType(callingAgent.typeID, ref typeOfCallingAgent, ierror, context)) return false;
                    if (!typeOfCallingAgent.IsGreaterThan(newType, ref rights_satisfied, ierror, context)) return false;
                    if (!rights_satisfied) return ierror.UserError(context, "Insufficient permissions to assign the specified type to agent (specified type has rights that you do not have).");
                    if (!typeOfCallingAgent.IsGreaterThan(oldType, ref rights_satisfied, ierror, context)) return false;
                    if (!rights_satisfied) return ierror.UserError(context, "Insufficient permissions to change the specified agent's user type (they have existing rights that you do not have).");
                    {
                        // The chat limit is checked only when moving from a non-chat type to a
                        // chat type. Moves between chat types, or out of one, are not counted.
                        bool oldTypeIsChatAgentType = false;
                        bool newTypeIsChatAgentType = false;
                        if (!oldType.IsChatAgentType(ref oldTypeIsChatAgentType, ierror, context)) return false;
                        if (!newType.IsChatAgentType(ref newTypeIsChatAgentType, ierror, context)) return false;
                        if (!oldTypeIsChatAgentType && newTypeIsChatAgentType)
                        {
                            int existingChatAgentCount = 0;
                            if (!Agents.CountAgents(context.tenant.accessRights.agentRightsChat, ref existingChatAgentCount, ierror, context)) return false;
                            if (context.tenant.agents.maximumChatAgentCount > 0 && existingChatAgentCount >= context.tenant.agents.maximumChatAgentCount)
                            {
                                return ierror.UserError(context, string.Format("Maximum chat agent count of {0} can not be exceeded.", context.tenant.agents.maximumChatAgentCount));
                            }
                        }
                    }
                    // The type change is the first write. All list validations and permission
                    // checks have passed by this point.
                    if (!agent.ChangeType(newType, ierror, context)) return false;
                }
                // agentInfo is checked again after the possible type change. The windows login
                // name and the three ID lists are written only while the contact is still an
                // agent.
                if (agent.agentInfo != null)
                {
                    if (!agent.ModifyAgent(details.windowsLoginName, ierror, context)) return false;
                    if (!skillIDlist.Commit(ierror, context)) return false;
                    if (!segmentIDlist.Commit(ierror, context)) return false;
                    if (!departmentIDlist.Commit(ierror, context)) return false;
                }
                // Customer info is applied only when supplied, under the customer-info rules:
                // agent settings are left to the settings below, and logins change only on one's
                // own record or when the caller's type outranks the agent's.
                if (custinfo != null)
                {
                    // A caller editing their own record skips the rank test through the
                    // short-circuit. Logins are passed only when custinfo.setLogins is true;
                    // otherwise null is passed.
                    bool canModifyLogins = callingAgent == agent;
                    ContactType typeOfCallingAgent = null;
                    if (!context.tenant.contactTypes.LoadContactType(callingAgent.typeID, ref typeOfCallingAgent, ierror, context)) return false;
                    if (!canModifyLogins && !typeOfCallingAgent.IsGreaterThan(oldType, ref canModifyLogins, ierror, context)) return false;
                    if (!ContactProperties.SetProperties(callingAgent, new Properties.FilterCustInfo(canModifyLogins), accessibleSegmentIDs, agent, custinfo.properties, (custinfo.setLogins ? custinfo.logins : null), ierror, context)) return false;
                }
    
                // Settings go through the agent-setting filter with no logins. The update is
                // published once, after all writes.
                if (settings != null) if (!ContactProperties.SetProperties(callingAgent, new Properties.FilterAgentSetting(), accessibleSegmentIDs, agent, settings, null, ierror, context)) return false;
                if (!Agents.PublishUpdate(agent, ierror, context)) return false;
                return true;
            } catch(Exception e) {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameAgentsDelete = "AgentsDelete";

        /// <summary>
        /// Checks the caller's right and that the ID names an agent, then returns true. It makes no
        /// other change to the agent.
        /// </summary>
        public bool AgentsDelete(FormMaker.Block block, string agentID, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameAgentsDelete, "Delete");
            try
            {
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                if (!AgentCanModify(callingAgent, accessRights, ierror, context)) return false;
                if (ierror.HaveUserError()) return true;
                Contact agent = null;
                if (!context.tenant.contacts.LookForContact(agentID, ref agent, ierror, context)) return false;
                if (agent == null || agent.agentInfo == null) return ierror.UserError(context, "Invalid agent ID '{0}' specified.", agentID);
                return true;
            } catch(Exception e) {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameAgentsLogout = "AgentsLogout";

        /// <summary>
        /// Logs an agent out on the caller's behalf under the tenant's logout-agent description
        /// code, then publishes the update.
        /// </summary>
        public bool AgentsLogout(FormMaker.Block block, string agentID, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameAgentsLogout, "Logout");
            try
            {
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                if (!AgentCanModify(callingAgent, accessRights, ierror, context)) return false;
                if (ierror.HaveUserError()) return true;
                Contact agent = null;
                if (!context.tenant.contacts.LookForContact(agentID, ref agent, ierror, context)) return false;
                if (agent == null || agent.agentInfo == null) return ierror.UserError(context, "Invalid agent ID '{0}' specified.", agentID);
                // The description codes are refreshed before the logout code's ID is read.
                if (!context.connection.CheckRefresh(ierror, context, context.tenant.descriptionCodes)) return false;
                string logoutCodeID = context.tenant.descriptionCodes.codeLogoutAgent.codeID;
                if (!agent.Logout(callingAgent, logoutCodeID, false, ierror, context)) return false;
                if (!Agents.PublishUpdate(agent, ierror, context)) return false;
                return true;
            } catch(Exception e) {
                return ierror.ExceptionError(context, e);
            }
        }
        // NgAdmin

        public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminAgents.html"">
    <div class=""row formstep box-bg-white action-step-admin-segments"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Agent</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Agent ID'""><input iservice-id=""agentID"" type=""text"" value="""" class=""form-control"" ng-model=""step.agentIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'CustInfo'""><input iservice-id=""Properties"" type=""text"" value="""" class=""form-control"" ng-model=""step.custinfoField""></step-input-6>
        <step-input-6 label=""'Settings'""><input iservice-id=""Settings"" type=""text"" value="""" class=""form-control"" ng-model=""step.settingsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
    }
}
