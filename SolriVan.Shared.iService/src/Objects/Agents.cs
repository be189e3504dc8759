/*
 * Keeps a per-tenant cache of which contacts are agents and of agent contact IDs by Windows login
 * name, and builds on it the agent lists, lookups, assignment checks, inactivity logouts and live
 * notifications. Refresh reloads the cache and the signed maximum-agent settings from the
 * database, and Track and Untrack patch the cache between refreshes. Most lookups call
 * CheckRefresh on the cache, query a stored procedure, keep only IDs found in agentsIDs and load
 * each Contact through the tenant's contact cache. Most methods report failure by returning false,
 * with errors passed to IError and exceptions turned into ExceptionError results instead of being
 * thrown.
 */
#region Namespace and Usings
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Regex = System.Text.RegularExpressions.Regex;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

using FM;

using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;
using static SolriVan.CompareID;
using static SolriVan.String;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;
using static Sample.Pointer;
using Array = System.Array;
#endregion

namespace SolriVan.Shared.iService.Objects {
	#region Classes Agents
	/// <summary>Represents all agents in the system.</summary>
	public class Agents: CachedData {
		/// <summary>Constructs an Agents.</summary>
		public Agents(): base() {
		}

        /// <summary>Agent information as shown in agent lists.</summary>
        public class AgentsList {
            /// <summary>
            /// Contact ID of the agent; PublishUpdate also copies it into both AgentStatus.id and
            /// AgentStatus.contactID.
            /// </summary>
            public string   contactID            ;
            public string   firstName            ;
            public string   lastName             ;
            public string   emailAddress         ;
            public bool     isLoggedIn           ;
            /// <summary>
            /// Department, segment and skill names are filled only when For runs with isAgentAdmin
            /// true and the contact has agentInfo; each list is joined with ", ", and otherwise the
            /// fields stay null.
            /// </summary>
            public string   departmentNames      ;
            public string   segentsNames         ;
            public string   skillsNames          ;
            public bool     isAvailable          ;
            public bool     isDeleted            ;
            public string   typeID               ;
            /// <summary>
            /// doReceive and doEmpty are set from the agent's notification setting and its
            /// empty-inbox-on-logout setting through the Contact calls in For.
            /// </summary>
            public bool     doReceive            ;
            public bool     doEmpty              ;
            /// <summary>
            /// Inactivity timeout in minutes, kept as text; it starts from
            /// ContactPropertyDefinitions.defaultAgentSettingInactivityTimeoutMinutes before the
            /// agent's InactivityTimeout call may replace it.
            /// </summary>
            public string   timeout              ;
            /// <summary>
            /// Last activity as a UTC round-trip ("o") timestamp, or an empty string when the
            /// session's lastActivity equals noActivityTime.
            /// </summary>
            public string   activity             ;   
            
            private static string nameFor = "FM.iService.Objects.Agents.Agents.For";
            public static bool For (Contact agent, bool isAgentAdmin, List<AgentsList> resultList, IError ierror, Context caller) {
                // Builds one entry and appends it to resultList only when the instance For
                // succeeds, so a failure leaves the list unchanged and is passed back as false.
                var result  = new AgentsList ();
                if (!result.For (agent, isAgentAdmin, ierror, caller))
                    return false;
                resultList.Add (result);
                return true;
            }
                
            public bool For (Contact agent, bool isAgentAdmin, IError ierror, Context caller) {
                // Fills this entry from agent. The contact and its properties are refreshed first
                // so that the values read below are current. Identity, email and names come next,
                // then session and admin-only details, then per-agent settings and last activity.
                // Any false from a step is returned at once and leaves the entry partly filled.
                Context     context     = new Context (caller, ref nameFor);
                
                try {
                    if (!context.connection.CheckRefresh (ierror, context, agent, agent.properties))
                        return false;
                    contactID = agent.contactID;
                    // BestEmail picks one address from the agent's logins; a null result becomes
                    // an empty string so AgentCompare always has text to compare.
                    emailAddress = BestEmails.BestEmail (agent.logins) ?? "";
                    // First and last name are the first values of the properties the tenant
                    // defines as first-name and last-name properties.
                    firstName = agent.properties.FirstValue (context.tenant.contactPropertyDefinitions.propertyFirstName);
                    lastName = agent.properties.FirstValue (context.tenant.contactPropertyDefinitions.propertyLastName);
                    // Session state, availability and the admin name lists need agentInfo; without
                    // it isLoggedIn, isAvailable and the name fields keep their defaults.
                    if (agent.agentInfo != null) {
                        if (!agent.LoadSessionInfo (ierror, context))
                            return false;
                        isLoggedIn = agent.agentInfo.session.isActive;
                        if (isAgentAdmin) {
                            // The three ref strings receive the names joined with ", "; they are
                            // only built for callers flagged as agent administrators.
                            if (!context.tenant.departments.DepartmentNames (agent.agentInfo.departmentIDs, ", ", ref departmentNames, ierror, context))
                                return false;
                            if (!context.tenant.segments.NamesSortedJoined (agent.agentInfo.segmentIDs, ", ", ref segentsNames, ierror, context))
                                return false;
                            if (!context.tenant.skills.NamesSortedJoined (agent.agentInfo.skillIDs, ", ", ref skillsNames, ierror, context))
                                return false;
                        }
                        // Availability comes straight from agentInfo, independent of whether the
                        // session is active.
                        isAvailable = agent.agentInfo.isAvailable;
                    }
                    // typeID is copied for every contact, with or without agentInfo.
                    typeID = agent.typeID;
                    if (!agent.ReceiveNotifications (ref doReceive, ierror, context))
                        return false;
                    if (!agent.EmptyInboxWhenLoggedOut (ref doEmpty, ierror, context))
                        return false;
                    // Seeded with the system default before InactivityTimeout may replace it
                    // through the ref parameter.
                    int     timeoutMinutes  = ContactPropertyDefinitions.defaultAgentSettingInactivityTimeoutMinutes;
                    if (!agent.InactivityTimeout (ref timeoutMinutes, ierror, context))
                        return false;
                    timeout = timeoutMinutes.ToString ();
                    // The session is loaded again here so lastActivity is read from current
                    // session data.
                    if (!agent.LoadSessionInfo (ierror, context))
                        return false;
                    // A lastActivity equal to noActivityTime counts as no activity and is sent as
                    // empty text instead of a timestamp.
                    if (agent.agentInfo.session.lastActivity.CompareTo (noActivityTime) == 0)
                        activity = "";
                    else
                        activity = agent.agentInfo.session.lastActivity.ToUniversalTime ().ToString ("o");
                    return true;
                } catch (Exception e) {
                    // Exceptions are handed to ExceptionError, whose result becomes this method's
                    // return value.
                    return ierror.ExceptionError (context, e);
                }
            }
        }
        /// <summary>
        /// Result of AgentsGetAll; the list is cleared, filled and sorted by email there.
        /// </summary>
        public class AgentsGetAllResult {
            /// <summary>
            /// With XmlElement on the list, XmlSerializer writes each entry as a repeated agent
            /// element with no enclosing list element.
            /// </summary>
            [XmlElement (IsNullable = false, ElementName = "agent")]
            public List<AgentsList>   agents = new List<AgentsList> ();
        }
        /// <summary>
        /// Agent details by ID; the three ID lists serialize as repeated skillID, segmentID and
        /// departmentID elements without wrappers.
        /// </summary>
        public class AgentsGetByIDResult {
            public string                   windowsLoginName;
            public bool                     isActive;
            public string                   lastActivity;
            public string                   userTypeID;
            public string                   emailAddress;
            public string                   password;
            [XmlElement (IsNullable = false, ElementName = "skillID")]
            public List<string>             skillIDs = new List<string> ();
            [XmlElement (IsNullable = false, ElementName = "segmentID")]
            public List<string>             segmentIDs = new List<string> ();
            [XmlElement (IsNullable = false, ElementName = "departmentID")]
            public List<string>             departmentIDs = new List<string> ();
        }
        /// <summary>
        /// Short status that PublishUpdate sends on the agentstatus channel, with id and contactID
        /// holding the same contact ID.
        /// </summary>
        public class AgentStatus {
            public string   id              ;
            public string   contactID       ;       
            public bool     isAvailable     ;
            public bool     isLoggedIn      ;   
        }
        #endregion Classes Agents

        #region Class Members Agents
        /// <summary>
        /// Setting names under which the signed agent and chat-agent limits are stored; ReadSetting
        /// uses the matching default count when a value is empty or its hash does not check out.
        /// </summary>
        public static readonly  string          maximumAgentSettingName         = "AgentsMaximumCount";
        public static readonly  string          maximumChatAgentSettingName     = "AgentsChatMaximumCount";
        public static readonly  int             defaultMaximumAgentCount        = 2;
        public static readonly  int             defaultMaximumChatAgentCount    = 1;
        /// <summary>
        /// Setting whose value must be 1 for SetMaxAgents to change the limits when it is called
        /// with checkPermission.
        /// </summary>
        public static readonly  string          maximumAgentChangeSettingName   = "AgentsMaximumCountCanChange";
        /// <summary>
        /// Appended to the count text before hashing in both ReadSetting and SetMaxAgents; a stored
        /// hash is accepted only if it was computed with the same string.
        /// </summary>
        private static readonly string          secretGuid                      = "<agent-count-secret>";
        private static readonly string          secretChatGuid                  = "<chat-agent-count-secret>";
        /// <summary>
        /// Sentinel compared with a session's lastActivity in AgentsList.For to mean no recorded
        /// activity.
        /// </summary>
        public static readonly  DateTime        noActivityTime                  = new DateTime (2000, 1, 1);
        #endregion Class Members Agents

        #region Members Agents
        /// <summary>
        /// Contact IDs of all known agents, rebuilt by Refresh and patched by Track and Untrack;
        /// the lookups in this class use membership here as the test for being an agent.
        /// </summary>
        public StringSet            agentsIDs = new StringSet ();
        /// <summary>
        /// Maps a Windows login name to a contact ID; a later row or Track call with the same name
        /// replaces the earlier ID.
        /// </summary>
        public StringTable<string>  agentsByWindowsLoginName = new StringTable<string> ();
        /// <summary>
        /// Current limits, which start at the defaults until Refresh or SetMaxAgents sets them.
        /// </summary>
        public int                  maximumAgentCount = Agents.defaultMaximumAgentCount;
        public int                  maximumChatAgentCount = Agents.defaultMaximumChatAgentCount;
        /// <summary>
        /// Starts at 0 and is read in Refresh with its current value passed as the default for its
        /// own read.
        /// </summary>
        public int                  maximumAgentCountChange;
        #endregion Members Agents

        #region Methods Agents
        private static string   nameReadSetting                 = "FM.iService.Objects.Agents.ReadSetting";
        /// <summary>Read the setting for maximum agents.</summary>
        public bool    ReadSetting(string settingName, int defaultValue, string secret, ref int count, IError ierror, Context caller) {
            // Reads settingName and decodes a signed count of the form digits-hash, where hash
            // must equal MD5 of the digits followed by secret. Example: with a value "5-h", val is
            // "5" and hash is "h". count becomes 5 only when MD5("5" + secret) equals h, and
            // defaultValue otherwise.
            Context     context     = new Context (caller, ref nameReadSetting);
            try {
                string  value = null;
                if (!iServiceSettingsGet.SingleOrNoResultString (context.connection, settingName, ref value, ierror, context))
                    return false;
                // When the read value compares equal to an empty string, defaultValue is used
                // without any parsing.
                if (Compare.Comp (value, "")) {
                    count = defaultValue;
                } else {
                 // The pattern is unanchored: it takes the leftmost digits directly followed by a
                 // hyphen and puts everything after that hyphen into hash. A value that does not
                 // match at all leaves count as the caller passed it in.
                 Match    match   = Regex.Match(value, @"(?<val>\d+)-(?<hash>.+)");
                    if ((match != null) && match.Success) {
                        string      val     = match.Groups["val"].Value;
                        string      hash    = match.Groups["hash"].Value;
                        string      computed = null;
                        if (!Hash.ComputeMD5 (val + secret, ref computed, ierror, context))
                            return false;
                        if (Compare.Comp (hash, computed)) {
                            // Even with a matching hash, digits too large for Int32 fall back to
                            // defaultValue, because TryParse fails on overflow.
                            if (!Int32.TryParse (val, out count))
                                count = defaultValue;
                        } else {
                            count = defaultValue;
                        }
                    }
                }
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }
        private static string   nameRefresh                     = "FM.iService.Objects.Agents.Refresh";
        /// <summary>Refreshes cached information about agents if they are no longer current.</summary>
        public override bool    Refresh (SolriVan.Shared.Database.Connection connection, IError ierror, Context caller)
        {
            // Overrides CachedData.Refresh. It reloads the three limit settings first and then
            // rebuilds the agent list from iServiceAgentsOptionsList.
            Context context = new Context(caller, ref nameRefresh);
            try
            {
                if (!ReadSetting(maximumAgentSettingName, defaultMaximumAgentCount, secretGuid, ref maximumAgentCount, ierror, context))
                    return false;
                if (!ReadSetting(maximumChatAgentSettingName, defaultMaximumChatAgentCount, secretChatGuid, ref maximumChatAgentCount, ierror, context))
                    return false;
                // The current maximumAgentCountChange is passed as the default value for its own
                // read.
                if (!iServiceSettingsGet.SingleResultInteger(connection, maximumAgentChangeSettingName, maximumAgentCountChange, ref maximumAgentCountChange, ierror, context))
                    return false;
                // The using block disposes the invocation even on an early return; a null
                // invocation is reported as false.
                using (Invocation iAgents = iServiceAgentsOptionsList.Invoke(connection, ierror, context))
                {
                    if (iAgents == null)
                        return false;
                    // Both collections are cleared before reading, so agents the procedure no
                    // longer returns drop out of the cache.
                    agentsIDs.Clear();
                    agentsByWindowsLoginName.Clear();
                    while (iAgents.Read())
                    {
                        // Column 0 holds the contact ID, and column 1 holds an optional Windows
                        // login name that becomes the key in agentsByWindowsLoginName.
                        string ContactID = iAgents.GetString(0);
                        agentsIDs.Add(ContactID);
                        string ContactIDForWindows = iAgents.GetNullableString(1);
                        if (ContactIDForWindows != null)
                            agentsByWindowsLoginName[ContactIDForWindows] = ContactID;
                    }
                }
                return true;
            } catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string   nameUntrack                     = "FM.iService.Objects.Agents.Untrack";
        /// <summary>Remove agent from the cache.</summary>
        public bool      Untrack (Contact agent, IError ierror, Context caller)
        {
            // Removes agent from both cache collections; CheckRefresh runs first so the removal is
            // applied to the current cache.
            Context     context     = new Context (caller, ref nameUntrack);
            
            try {
                if (!context.connection.CheckRefresh (ierror, context, this))
                    return false;
                agentsIDs.Remove (agent.contactID);
                // The Windows login entry is removed only when the contact still has agentInfo
                // with a non-empty login name; otherwise that map is left as is.
                if (agent.agentInfo != null && NotEmpty (agent.agentInfo.windowsLoginName))
                    if (agentsByWindowsLoginName.ContainsKey (agent.agentInfo.windowsLoginName))
                        agentsByWindowsLoginName.Remove (agent.agentInfo.windowsLoginName);
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameTrack                       = "FM.iService.Objects.Agents.Track";
        /// <summary>Ensure agent is in the cache.</summary>
        /// <remarks>
        /// A check for refresh to detect whether this is an agent or not occurs and a big purpose
        /// of this method is simple to ensure new agents are tracked.
        /// </remarks>
        public bool      Track (Contact agent, IError ierror, Context caller)
        {
            // Contacts without agentInfo are left out and still reported as success. An agent is
            // added to agentsIDs, and a non-empty Windows login name is mapped to its contact ID,
            // replacing any earlier owner of that name.
            Context     context     = new Context (caller, ref nameTrack);
            
            try {
                if (!context.connection.CheckRefresh (ierror, context, this))
                    return false;
                if (agent.agentInfo == null)
                    return true;
                agentsIDs.Add (agent.contactID);
                if (NotEmpty (agent.agentInfo.windowsLoginName))
                    agentsByWindowsLoginName[agent.agentInfo.windowsLoginName] = agent.contactID;
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameAddAttachmentPending        = "FM.iService.Objects.Agents.AddAttachmentPending";
        /// <summary>Add an attachment to be added to composed message.</summary>
        public bool     AddAttachmentPending (Contact agent, string fileName, string mimeType, string fileID, IError ierror, Context caller)
        {
            Context     context     = new Context (caller, ref nameAddAttachmentPending);
            
            try {
                // Records a pending attachment for the agent through a stored procedure, with
                // agent and fileID converted by StringID; no cached state changes here.
                if (!iServiceInteractionsAttachmentsPendingAdd.NoResult (context.connection, StringID (agent), StringID (fileID), fileName, mimeType, ierror, context))
                    return false;
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameFindForSegment              = "FM.iService.Objects.Agents.FindForSegment";
        /// <summary>Return the agents tied to specified segment.</summary>
        public bool     FindForSegment(string segmentID, ref Contact.List agents, IError ierror, Context caller) {
            Context     context     = new Context (caller, ref nameFindForSegment);
            try {
                // FindForSegment, FindForInteraction, FindForTopic and FindForChat differ only in
                // the stored procedure they pass, so all four share FindFor's filtering and append
                // to agents.
                return FindFor (iServiceAgentsGetForSegment, segmentID, ref agents, ierror, context);
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameFindForInteraction          = "FM.iService.Objects.Agents.FindForInteraction";
        /// <summary>Return the agents tied to specified interaction.</summary>
        public bool     FindForInteraction(string interactionID, ref Contact.List agents, IError ierror, Context caller) {
            Context     context     = new Context (caller, ref nameFindForInteraction);
            try {
                return FindFor (iServiceAgentsGetForInteraction, interactionID, ref agents, ierror, context);
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameFindForTopic                = "FM.iService.Objects.Agents.FindForTopic";
        /// <summary>Return the agents tied to specified topic.</summary>
        public bool     FindForTopic(string topicID, ref Contact.List agents, IError ierror, Context caller) {
            Context     context     = new Context (caller, ref nameFindForTopic);
            try {
                // Topic-based lookup; CheckCanAssign uses it to decide whether reassignTo is
                // eligible for a topic.
                return FindFor (iServiceAgentsGetForTopic, topicID, ref agents, ierror, context);
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }
        
        private static string   nameFindForChat                 = "FM.iService.Objects.Agents.FindForChat";
        /// <summary>Return the agents tied to specified topic for chat.</summary>
        public bool     FindForChat(string topicID, ref Contact.List agents, IError ierror, Context caller)
        {
            Context     context     = new Context (caller, ref nameFindForChat);
            try {
                // Uses the chat procedure for the topic but applies none of the availability,
                // right or skill checks of FindAllAvailableForChat.
                return FindFor (iServiceAgentsGetForChat, topicID, ref agents, ierror, context);
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }
        
        private static string   nameFindAllAvailableForChat     = "FM.iService.Objects.Agents.FindAllAvailableForChat";
        /// <summary>Return the available agents that may answer chats for the specified topic.</summary>
        /// <remarks>The new agent must have all the skills of the topic.</remarks>
        public bool     FindAllAvailableForChat(string topicID, ref Contact.List agents, IError ierror, Context caller) {
            // Scans every cached agent and appends those that pass four checks in order: the agent
            // is available, holds the chat-answer right, can access the topic's segment and, when
            // the topic has skills, holds all of them. An unknown topic returns true and adds
            // nothing.
            Context     context     = new Context (caller, ref nameFindAllAvailableForChat);
            try {
                Topic       topic = null;
                if (!context.tenant.topics.LookForTopic (topicID, ref topic, ierror, context))
                    return false;
                if (topic == null)
                    return true;
                // Refreshes the tenant's agent cache, which is the one iterated below.
                if (!context.connection.CheckRefresh (ierror, context, context.tenant.agents))
                    return false;
                foreach (string contactID in context.tenant.agents.agentsIDs.Values) {
                    Contact     agent = null;
                    if (!context.tenant.contacts.LookForContact (contactID, ref agent, ierror, context))
                        return false;
                    // A null lookup result, missing agentInfo or an unavailable agent skips the
                    // contact without error.
                    if ((agent != null) && (agent.agentInfo != null) && agent.agentInfo.isAvailable) {
                        StringSet     rights      = new StringSet ();
                        if (!agent.GetAllRights (rights, ierror, context))
                            return false;
                        if (rights.Has (context.tenant.accessRights.rightChatAnswer.right.rightID)) {
                            StringSet     segments    = new StringSet ();
                            if (!agent.GetAllSegmentAccess (segments, ierror, context))
                                return false;
                            if (segments.Has (topic.segmentID)) {
                                // Topic skills are loaded inside the loop, only after an agent has
                                // passed the right and segment checks.
                                if (!topic.LoadSkills (ierror, context))
                                    return false;
                                if (topic.skillIDs.Count > 0) {
                                    var skillIDs    = new List<string> ();
                                    // The agent's skill IDs are loaded as Skill objects so that
                                    // HasAll can compare them with the topic's skill IDs.
                                    if (!agent.GetAllSkills (skillIDs, ierror, context))
                                        return false;
                                    Skill.List  skills      = new Skill.List ();
                                    if (!context.tenant.skills.LoadSkills (skillIDs, skills, ierror, context))
                                        return false;
                                    if (!skills.HasAll (topic.skillIDs))
                                        continue;               //  Agent lacks a required skill.
                                }
                                // A topic with no skills accepts any agent that reached this
                                // point.
                                agents.Add (agent);
                            }
                        }
                    }
                }
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameFindFor                     = "FM.iService.Objects.Agents.FindFor";
        /// <summary>Return the agents tied specified entity.</summary>
        private bool    FindFor(SolriVan.Shared.Database.Procedures.Procedure<IntStringID> storedProcedure, string objectID, ref Contact.List agents, IError ierror, Context caller)
        {
            // Runs storedProcedure with objectID and keeps only the returned IDs that are in
            // agentsIDs, so contacts that are not cached agents are dropped. The cache is
            // refreshed after the procedure call and before the membership test. Results are
            // appended, and entries already in agents are kept.
            Context     context     = new Context (caller, ref nameFindFor);

            try {
                agents = KeepNotNull (agents);
                var agentIDs = new List<string>();
                // The procedure returns contact IDs as strings, in the order the procedure
                // produces them.
                if (!storedProcedure.ArrayOfStrings (context.connection, StringID (objectID), ref agentIDs, ierror, context))
                    return false;
                if (!context.connection.CheckRefresh (ierror, context, this))
                    return false;
                foreach (var agentID in agentIDs)
                    if (agentsIDs.Has (agentID)) {
                        Contact     agent = null;
                        if (!context.tenant.contacts.LookForContact (agentID, ref agent, ierror, context))
                            return false;
                        agents.Add (agent);
                    }
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameReferencedBySkill     = "FM.iService.Objects.Agents.ReferencedBy";
        /// <summary>Return list of agents based on a skill.</summary>
        public bool     ReferencedBy(Skill skill, Contact.List referencedAgents, IError ierror, Context caller)
        {
            // Lists the contacts that the skill-deletion procedure reports as affected and appends
            // those with agentInfo to referencedAgents; entries already in the list are kept.
            Context     context     = new Context (caller, ref nameReferencedBySkill);
            try {
                var contactIDs  = new List<string> ();
                if (!iServiceSkillsDeleteEffectAgents.ArrayOfStrings (context.connection, StringID (skill), ref contactIDs, ierror, context))
                    return false;
                if (!context.connection.CheckRefresh (ierror, context, this))
                    return false;
                foreach (var contactID in contactIDs) {
                    Contact     contact = null;
                    if (!context.tenant.contacts.LookForContact (contactID, ref contact, ierror, context))
                        return false;
                    // Only contacts with agentInfo are added; other affected contacts are ignored
                    // here.
                    if (contact.agentInfo != null)
                        referencedAgents.Add (contact);
                }
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameReferencedByDepartment      = "FM.iService.Objects.Agents.ReferencedBy";
        /// <summary>Return list of agents based on a department.</summary>
        public bool     ReferencedBy(Department department, Contact.List referencedAgents, IError ierror, Context caller) {
            // Same flow as the skill overload, using the department-deletion procedure.
            Context     context     = new Context (caller, ref nameReferencedByDepartment);
            try {
                var contactIDs  = new List<string> ();
                if (!iServiceDepartmentsDeleteEffectAgents.ArrayOfStrings (context.connection, StringID (department), ref contactIDs, ierror, context))
                    return false;
                if (!context.connection.CheckRefresh (ierror, context, this))
                    return false;
                foreach (var contactID in contactIDs) {
                    Contact     contact = null;
                    if (!context.tenant.contacts.LookForContact (contactID, ref contact, ierror, context))
                        return false;
                    if (contact.agentInfo != null)
                        referencedAgents.Add (contact);
                }
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameSetMaxAgents                = "FM.iService.Objects.Agents.SetMaxAgents";
        /// <summary>Set the maximum number of agents permitted.</summary>
        public bool     SetMaxAgents(int maxAgents, int maxChatAgents, bool checkPermission, IError ierror, Context caller) {
            // Writes both limits in the signed digits-hash form that ReadSetting accepts. Example:
            // maxAgents 5 is stored as "5-" followed by MD5("5" + secretGuid). Each in-memory
            // count is updated right after its own write, so a failed chat write leaves the new
            // agent limit in place.
            Context     context     = new Context (caller, ref nameSetMaxAgents);
            try {
                if (!context.connection.CheckRefresh (ierror, context, this))
                    return false;
                // With checkPermission, a change is allowed only when the change setting read by
                // Refresh equals 1; any other value, including the starting 0, is refused.
                if (checkPermission && (maximumAgentCountChange != 1))
                    return ierror.UserError (context, "Permission denied to change maximum agents.");
                string      hash = null;
                if (!Hash.ComputeMD5 (maxAgents.ToString () + secretGuid, ref hash, ierror, context))
                    return false;
                if (!iServiceSettingsSet.NoResult (context.connection, maximumAgentSettingName, maxAgents.ToString () + "-" + hash, ierror, context))
                    return false;
                this.maximumAgentCount = maxAgents;
                // hash is reused for the chat count after the agent-count setting has already been
                // written.
                if (!Hash.ComputeMD5 (maxChatAgents.ToString () + secretChatGuid, ref hash, ierror, context))
                    return false;
                if (!iServiceSettingsSet.NoResult (context.connection, maximumChatAgentSettingName, maxChatAgents.ToString () + "-" + hash, ierror, context))
                    return false;
                this.maximumChatAgentCount = maxChatAgents;
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameCheckCanAssign              = "FM.iService.Objects.Agents.CheckCanAssign";
        /// <summary>Check whether new agent has the skills need for the specified topic and properties.</summary>
        public static bool  CheckCanAssign(Contact callingAgent, string topicID, Contact reassignTo, bool validateAvailability, List<Properties.SetProperty> properties, IError ierror, Context caller) {
            // Checks that reassignTo may take work for topicID with the given property values.
            // Availability is checked first. Then, unless the calling agent's type holds the
            // supervise right, the topic is checked, followed by the skills tied to the property
            // values. Each failed rule returns its own user error.
            Context     context     = new Context (caller, ref nameCheckCanAssign);
            try {
                if (!context.connection.CheckRefresh (ierror, context, reassignTo))
                    return false;
                if (!reassignTo.LoadSessionInfo (ierror, context))
                    return false;
                // A logged-out agent is refused only when that agent's setting empties the inbox
                // on logout; otherwise the check goes on.
                if (validateAvailability && !reassignTo.agentInfo.session.isActive) {
                    bool    doEmpty = false;
                    if (!reassignTo.EmptyInboxWhenLoggedOut (ref doEmpty, ierror, context))
                        return false;
                    if (doEmpty)
                        return ierror.UserError (context, "Specified agent is currently unable to accept any interactions.");
                }
                ContactType     type = null;
                if (!context.tenant.contactTypes.LoadContactType (callingAgent.typeID, ref type, ierror, context))
                    return false;
                // Callers whose contact type has the message-queue supervise right skip every
                // topic and skill check below.
                if (!type.rightIDs.Has (context.tenant.accessRights.rightTabMessageQueueSupervise.right.rightID)) {
                    Contact.List    agents = new Contact.List ();
                    // reassignTo must be among the agents FindForTopic returns for the topic.
                    if (!context.tenant.agents.FindForTopic (topicID, ref agents, ierror, context))
                        return false;
                    if (!agents.Has (reassignTo))
                        return ierror.UserError (context, "Agent lacks the skills needed for the specified topic.");
                    // Indexes every skill bound to a property twice, once by property ID and once
                    // by property value; a skill applies to a property setting when it appears in
                    // both lists.
                    Hashtable<string, Skill.List>   skillsByProperty = new Hashtable<string, Skill.List> ();
                    Hashtable<string, Skill.List>   skillsByValue = new Hashtable<string, Skill.List> ();
                    if (!context.connection.CheckRefresh (ierror, context, context.tenant.skills))
                        return false;
                    foreach (Skill skill in context.tenant.skills.skillsByID.Values) {
                        if (!context.connection.CheckRefresh (ierror, context, skill))
                            return false;
                        if (skill.property != null) {
                            // Skills are refreshed one by one so that property and propertyValue
                            // are current before indexing.
                            skillsByProperty.Add (skill.property.propertyID, KeepNotNull (skillsByProperty[skill.property.propertyID]));
                            skillsByProperty[skill.property.propertyID].Add (skill);
                            string      value = KeepNotNull (skill.propertyValue);
                            skillsByValue.Add (value, KeepNotNull (skillsByValue[value]));
                            skillsByValue[value].Add (skill);
                        }
                    }
                    // Collects, for each property value being set, the skills matching both that
                    // property and that value. Example: skill S is bound to property P with value
                    // "gold". Setting P to "gold" puts S here, while setting another property to
                    // "gold" does not.
                    var     innerIntersections = new Skill.List ();
                    foreach (var property in properties) {
                        // Properties with no bound skills are passed over.
                        var     skillsForProperty = skillsByProperty[property.propertyID];
                        if ((skillsForProperty != null) && (skillsForProperty.Count >= 1))
                            foreach (var value in property.values) {
                                // Values are looked up through KeepNotNull, as they were when the
                                // index was built.
                                var     skillsForValue = skillsByValue[KeepNotNull (value.value)];
                                if ((skillsForValue != null) && (skillsForProperty.Count >= 1))
                                    Skill.List.Intersect (skillsForProperty, skillsForValue, innerIntersections);
                            }
                    }
                    // When no property-bound skill applies, no further skill check is made.
                    if (innerIntersections.Count > 0) {
                        var     skillIDs    = new List<string>();
                        if (!reassignTo.GetAllSkills (skillIDs, ierror, context))
                            return false;
                        Skill.List  skills      = new Skill.List ();
                        if (!context.tenant.skills.LoadSkills (skillIDs, skills, ierror, context))
                            return false;
                        // reassignTo must hold every collected skill, and the first missing one
                        // fails the check.
                        foreach (var skill in innerIntersections.Values)
                            if (!skills.Has (skill))
                                return ierror.UserError (context, "Agent lacks the skills needed for the specified properties.");
                    }
                }
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameCheckCanAssignMass          = "FM.iService.Objects.Interactions.CheckCanAssign";
        /// <summary>Check whether new agent has the skills need for the specified interactions.</summary>
        public static bool  CheckCanAssign(Contact callingAgent, Interaction[] interactions, Contact reassignTo, bool validateAvailability, IError ierror, Context caller) {
            // Uses the same availability and supervise-right rules as the topic overload, but
            // judges each interaction with Contact.CanHandleInteraction. The first interaction the
            // agent cannot handle stops the loop, and its ID goes into the message.
            Context     context     = new Context (caller, ref nameCheckCanAssignMass);
            try {
                // A null reassignTo is a user error here, checked before any refresh.
                if (reassignTo == null)
                    return ierror.UserError (context, "Must specify an agent.");
                if (!context.connection.CheckRefresh (ierror, context, reassignTo))
                    return false;
                if (!reassignTo.LoadSessionInfo (ierror, context))
                    return false;
                if (validateAvailability && !reassignTo.agentInfo.session.isActive) {
                    bool    doEmpty = false;
                    if (!reassignTo.EmptyInboxWhenLoggedOut (ref doEmpty, ierror, context))
                        return false;
                    if (doEmpty)
                        return ierror.UserError (context, "Specified agent is currently unable to accept any interactions.");
                }
                ContactType     type = null;
                if (!context.tenant.contactTypes.LoadContactType (callingAgent.typeID, ref type, ierror, context))
                    return false;
                if (!type.rightIDs.Has (context.tenant.accessRights.rightTabMessageQueueSupervise.right.rightID)) {
                    foreach (Interaction interaction in interactions) {
                        bool    canHandle = false;
                        if (!reassignTo.CanHandleInteraction (interaction, ref canHandle, ierror, context))
                            return false;
                        if (!canHandle)
                            return ierror.UserError (context, "Specified agent can not handle interaction ref#: {0}", interaction.interactionID);
                     }
                }
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameLogoutInactiveAgents        = "FM.iService.Objects.Agents.LogoutInactiveAgents";
        /// <summary>Log out agents idle longer than their inactivity timeout and tell the others how much time they have left.</summary>
        /// <returns>Whether the check succeeded.</returns>
        public static bool      LogoutInactiveAgents(string descriptionCode, ref int numLogouts, ref int numPinged, IError ierror, Context caller) {
            // Walks every cached agent with an active session. An agent idle beyond their timeout
            // is logged out and counted in numLogouts; otherwise the time left is published to
            // them and counted in numPinged. Both counters are incremented, never reset, so they
            // add to the values the caller passes in.
            Context context = new Context(caller, ref nameLogoutInactiveAgents, "Agent Inactivity Check");
            try
            {
                if (!context.connection.CheckRefresh(ierror, context, context.tenant.agents))
                    return false;
                foreach (string contactID in context.tenant.agents.agentsIDs.Values)
                {
                    Contact agent = null;
                    if (!context.tenant.contacts.LookForContact(contactID, ref agent, ierror, context))
                        return false;
                    // Contacts without agentInfo and agents without an active session are skipped.
                    if (agent.agentInfo != null)
                    {
                        if (!agent.LoadSessionInfo(ierror, context))
                            return false;
                        if (agent.agentInfo.session.isActive)
                        {
                            // Idle time is the current time minus the session's lastActivity.
                            TimeSpan timeSinceActivity = Time.CurrentTime() - agent.agentInfo.session.lastActivity;
                            int inactivityTimeoutMinutes = ContactPropertyDefinitions.defaultAgentSettingInactivityTimeoutMinutes;
                            // Each agent's own timeout replaces the default when InactivityTimeout
                            // supplies one.
                            if (!agent.InactivityTimeout(ref inactivityTimeoutMinutes, ierror, context))
                                return false;
                            int timeoutSeconds = 60*inactivityTimeoutMinutes;
                            // The test is strictly greater, so an agent idle for exactly the
                            // timeout is pinged with 0 seconds left, as 900 - 900 = 0 and
                            // 30*(29/30) = 0.
                            if (timeSinceActivity > new TimeSpan (0, inactivityTimeoutMinutes, 0))
                            {
                                // Logout receives null as its first argument and passes
                                // descriptionCode through.
                                if (!agent.Logout(null, descriptionCode, true, ierror, context))
                                    return false;
                                numLogouts++;
                            } else {
                                int timeLeftSeconds = timeoutSeconds - (int)timeSinceActivity.TotalSeconds;
                                // Rounds the remaining seconds up to a multiple of 30. Example: a
                                // 15-minute timeout (900 s) with 400 s idle leaves 500, and
                                // 30*((500+29)/30) = 30*17 = 510. The int cast of TotalSeconds
                                // drops fractions, so 400.9 s counts as 400.
                                timeLeftSeconds = 30*((timeLeftSeconds+29)/30);
                                if (!Chats.PublishUpdateAgentInactivity(agent.contactID, timeLeftSeconds, ierror, context))
                                    return false;
                                numPinged++;
                            }
                        }
                    }
                }
                return true;
            } catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string   nameAgentsGetAll                = "FM.iService.Objects.Agents.AgentsGetAll";
        /// <summary>Gets all agents.</summary>
        /// <returns>Returns all agents.</returns>
        public static bool     AgentsGetAll(string websiteID, Contact callingAgent, AccessRights.Right.List accessRights, AccessRights.SystemRight[] withAnyOfTheseRights,
            ref AgentsGetAllResult results, IError ierror, Context caller) {
            // Requires the admin-agents right, which also turns on the admin name lists, or else
            // the top message-queue right; without either it returns an access-denied error. It
            // then clears results.agents, adds an entry for each cached agent and sorts the
            // entries by email.
            Context     context     = new Context (caller, ref nameAgentsGetAll);
            try {
                bool        needAgentList   = false;
                bool        isAgentAdmin    = false;
                if (CheckAccess.Rights (accessRights, new AccessRights.SystemRight[] {context.tenant.accessRights.rightTabAdminAgents})) {
                    needAgentList = true;
                    isAgentAdmin = true;
                } else if (!needAgentList && CheckAccess.Rights (accessRights, new AccessRights.SystemRight[] {context.tenant.accessRights.rightTabTopMessageQueue})) {
                    needAgentList = true;
                } else if (!needAgentList) {
                    return ierror.UserError (context, "Access denied.");
                }
                if (!context.connection.CheckRefresh (ierror, context, context.tenant.agents))
                    return false;
                results.agents.Clear ();
                foreach (var contactID in context.tenant.agents.agentsIDs.Values) {
                    Contact     contact = null;
                    if (!context.tenant.contacts.LookForContact (contactID, ref contact, ierror, context))
                        return false;
                    // Each contact and its properties are refreshed before agentInfo is tested.
                    if (!context.connection.CheckRefresh (ierror, context, contact, contact.properties))
                        return false;
                    if (contact.agentInfo != null) {
                        // A null withAnyOfTheseRights keeps every agent; otherwise an agent's
                        // contact type must hold at least one of the listed rights.
                        if (withAnyOfTheseRights != null) {
                            ContactType     type = null;
                            if (!context.tenant.contactTypes.LoadContactType (contact.typeID, ref type, ierror, context))
                                return false;
                            if (!withAnyOfTheseRights.Has (right => type.rightIDs.Has (right.right.rightID)))
                                continue;
                        }
                        if (!AgentsList.For (contact, isAgentAdmin, results.agents, ierror, context))
                            return false;
                    }
                }
                // AgentCompare orders the entries by email text.
                results.agents.Sort (AgentCompare);
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }
        
        private static string   nameAgentsGetForInteraction     = "FM.iService.Objects.Agents.AgentsGetForInteraction";
        /// <summary>Gets agents for interaction.</summary>
        /// <returns>Returns all agents that are based on the same interaction (both inboxes or agent-to-agent).</returns>
        /// <remarks>
        /// Does not need to know about Segments to work with custom WebSite.wso methodology because:
        ///   - Only the tabCustomerInfo block should call this method and you can only see the interaction in that block if
        ///   you either are a supervisor or you have been the one currently appointed to the interaction.
        /// </remarks>
        public static bool     AgentsGetForInteraction(string interactionID, bool notMe, FormMaker.Block block, ref Contact[] results, IError ierror, Context caller) 
        {
            // Takes the tenant, calling agent and rights from the block's locals. Callers lacking
            // both the top message-queue and customer-info rights get true without results being
            // set, and so does an interaction ID that is not found.
            Context     context     = new Context (caller, ref nameAgentsGetForInteraction);
            try {
                Tenant          tenant          = block.GetLocal<Tenant> ("tenant");
                Contact         callingAgent    = block.GetLocal<Contact> ("callingAgent");
                AccessRights.Right.List      accessRights    = block.MakeValue<AccessRights.Right.List> ("accessRights");
                SolriVan.Shared.Database.Connection   connection      = block.GetLocal<SolriVan.Shared.Database.Connection> ("connection");

                if (!accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right) && !accessRights.Has(tenant.accessRights.rightTabTopCustomerInfo.right))
                    return true;

                // Since this is getting triggered from the reassign panel which is only available on individual interactions, 
                // skills and segment check is not required as its a matter of designer taking cave of showing right content to 
                // the agent by applying right right condition (interaction conditions)
                Interaction interaction = null;
                if (!tenant.interactions.LookForInteraction(interactionID, ref interaction, ierror, context))
                    return false;
                if (interaction == null)
                    return true;
                if (!context.connection.CheckRefresh(ierror, context, tenant.agents))
                    return false;
                Contact.List agents = new Contact.List();
                // Supervisors see every agent of the interaction's segment, and others see only
                // the agents the interaction procedure links to it.
                if (accessRights.Has (tenant.accessRights.rightTabMessageQueueSupervise.right)) {
                    if (!tenant.agents.FindForSegment(interaction.segmentID, ref agents, ierror, context))
                        return false;
                } else {
                    if (!tenant.agents.FindForInteraction(interaction.interactionID, ref agents, ierror, context))
                        return false;
                }
                // With notMe, the calling agent is removed before sorting.
                if (notMe)
                    agents.Remove (callingAgent);
                results = agents.Items;
                // Sorts contacts by their best email, compared as text after String.NotNull.
                Array.Sort (results, (l, r) => String.NotNull (BestEmails.BestEmail (l.logins)).CompareTo (String.NotNull (BestEmails.BestEmail (r.logins))));
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameAgentsGetForTopic           = "FM.iService.Objects.Agents.AgentsGetForTopic";
        /// <summary>Gets agents for topic.</summary>
        /// <returns>Returns all agents for specified topic.</returns>
        public static bool     AgentsGetForTopic(string topicID, bool notMe, FormMaker.Block block, ref Contact[] results, IError ierror, Context caller) 
        {
            // Follows the same rules as AgentsGetForInteraction, except that supervisors get the
            // agents of the topic's segment, found through GetTopicSegmentID, and others get the
            // agents FindForTopic returns.
            Context     context     = new Context (caller, ref nameAgentsGetForTopic);

            try {
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");
                if (!accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right) && !accessRights.Has(tenant.accessRights.rightTabTopCustomerInfo.right))
                    return true;
                if (!context.connection.CheckRefresh(ierror, context, tenant.agents))
                    return false;
                Contact.List agents = new Contact.List();
                if (accessRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right))
                {
                    string segmentID = null;
                    if (!tenant.topics.GetTopicSegmentID(topicID, ref segmentID, ierror, context))
                        return false;
                    if (!tenant.agents.FindForSegment(segmentID, ref agents, ierror, context))
                        return false;
                }
                else {
                    if (!tenant.agents.FindForTopic(topicID, ref agents, ierror, context))
                        return false;
                }
                if (notMe)
                    agents.Remove(callingAgent);
                results = agents.Items;
                Array.Sort(results, (l, r) => String.NotNull (BestEmails.BestEmail(l.logins)).CompareTo(String.NotNull (BestEmails.BestEmail(r.logins))));
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError(context, e);
            }
        }

        private static int AgentCompare (AgentsList x, AgentsList y) {
            // Orders AgentsList entries by email text, applying String.NotNull to both sides;
            // AgentsGetAll uses it for its sort.
            return String.NotNull (x.emailAddress).CompareTo (String.NotNull (y.emailAddress));
        }

        private static string   namePublishUpdate               = "FM.iService.Objects.Agents.PublishUpdate";
        /// <summary>Notify any interested subscribers of change to agents.</summary>
        public static bool     PublishUpdate(Contact contact, IError ierror, Context caller) 
        {
            // Pushes a change for one contact to the tenant's WebSync subscribers. A tracked agent
            // gets a full admin-view AgentsList on /adminagents/ plus the tenant ID, and an
            // AgentStatus on /agentstatus/ plus the tenant ID. A contact without agentInfo gets a
            // marker with only contactID and isDeleted true on the admin channel. A contact with
            // agentInfo that is not in agentsIDs publishes nothing.
            Context     context     = new Context (caller, ref namePublishUpdate);
            
            try {
                if (!context.connection.CheckRefresh (ierror, context, contact))
                    return false;
                if (contact.agentInfo != null) {
                    if (!context.connection.CheckRefresh (ierror, context, context.tenant.agents))
                        return false;
                    if (context.tenant.agents.agentsIDs.Has (contact.contactID)) {
                        // Property definitions and the contact's properties are refreshed before
                        // For reads names from them.
                        if (!context.connection.CheckRefresh (ierror, context, context.tenant.contactPropertyDefinitions, contact.properties))
                            return false;
                        AgentsList  agent   = new AgentsList ();
                        // Passing true for isAgentAdmin makes the published entry carry
                        // department, segment and skill names for admin subscribers.
                        if (!agent.For (contact, true, ierror, context))
                            return false;
                        FM.WebSync.Server.WebSyncServer.Publish ("/adminagents/" + context.tenant.tenantID, FM.Json.Serialize (agent));
                        AgentStatus agentStatus = new AgentStatus { id = agent.contactID, contactID = agent.contactID, isAvailable = agent.isAvailable, isLoggedIn = agent.isLoggedIn };
                        // The status message repeats the availability and login flags For just
                        // computed.
                        FM.WebSync.Server.WebSyncServer.Publish ("/agentstatus/" + context.tenant.tenantID, FM.Json.Serialize (agentStatus));
                    }
                } else {
                    AgentsList  agent   = new AgentsList ();
                    agent.contactID = contact.contactID;
                    // The deletion marker leaves every other field at its default, so subscribers
                    // identify the agent by contactID alone.
                    agent.isDeleted = true;
                    FM.WebSync.Server.WebSyncServer.Publish ("/adminagents/" + context.tenant.tenantID, FM.Json.Serialize (agent));
                }
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }

        private static string   nameCountForRight               = "FM.iService.Objects.Agents.CountForRight";
        /// <summary>Gets number of agents having any of the specified rights.</summary>
        /// <returns>Returns the number of agents having any of the specified rights.</returns>
        public static bool     CountAgents(AccessRights.SystemRight[] withAnyOfTheseRights, ref int count, IError ierror, Context caller) {
            // Starts count at 0 and, for each contact type whose rights include any of
            // withAnyOfTheseRights, adds that type's contact count. Example: types A and B match
            // with 3 and 2 contacts and C does not, so count is 5.
            Context     context     = new Context (caller, ref nameCountForRight);
            try {
                count = 0;
                List<string>    contactTypeIDs  = null;
                if (!context.tenant.contactTypes.ContactTypeIDsSorted (ref contactTypeIDs, ierror, context))
                    return false;
                foreach (var contactTypeID in contactTypeIDs) {
                    ContactType     type = null;
                    if (!context.tenant.contactTypes.LoadContactType (contactTypeID, ref type, ierror, context))
                        return false;
                    // A type is counted whole when any one of the listed rights is among its
                    // rights.
                    if (withAnyOfTheseRights.Has (right => type.rightIDs.Has (right.right.rightID))) {
                        int     typeCount   = 0;
                        if (!context.tenant.contactTypes.TypeCount(contactTypeID, ref typeCount, ierror, context))
                            return true;
                        count += typeCount;
                    }
                }
                return true;
            } catch (Exception e) {
                return ierror.ExceptionError (context, e);
            }
        }
        #endregion Methods Agents
    }
}
