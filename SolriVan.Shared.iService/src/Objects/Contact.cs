/*
 * Caches one contact's data and keeps it in step with the database: its type, login names,
 * password salt and hash, segment membership and, for agents only, an AgentInfo holding directly
 * granted skills, departments, segment access and session state. Refresh fills most fields.
 * Membership and session data load lazily on first use, and the other methods follow one pattern:
 * write to the database through a stored procedure, add an audit row where the change concerns
 * logins, segments or departments, and only then change the cached fields. Read methods such as
 * GetAllSkills, GetAllSegmentAccess and CanHandleInteraction merge direct grants with department
 * grants and segment descendants. Name, agent-setting and subscription methods read the contact's
 * property values through the tenant's property definitions.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using SolriVan.Shared.Database;
using Sample;
using SolriVan.Shared;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects
    {
    /// <summary>
    /// Cached record for one contact. Every public method returns false after reporting to ierror,
    /// so callers stop at the first false; cached fields change only after the database step they
    /// mirror has succeeded.
    /// </summary>
    public class Contact : SolriVan.Shared.Database.CachedData
        {
        /// <summary>
        /// Keys contacts by contactID; ByIDList uses the ID as the name too, so sorting by name
        /// here sorts by ID text.
        /// </summary>
        public class List : ByIDList<Contact>
            {
            public override string GetID(Contact obj)
                { return obj.contactID; }
            }
        /// <summary>
        /// One login name of a contact. The type is compared by ID elsewhere, for example against
        /// "Email" in GetValidEmailAddress; bouncedMessageID is carried over whenever the login set
        /// is replaced.
        /// </summary>
        public class Login
            {
            public Login(string name, string type)
                { this.name = name; this.type = type; }
            public Login()
                { }
            public string name;
            public string type;
            public string bouncedMessageID;
            }

        /// <summary>
        /// Ten minutes. PasswordResetAllowed requires strictly more than this since the last
        /// recorded reset request.
        /// </summary>
        public static readonly TimeSpan passwordResetMinimum = new TimeSpan(0, 10, 0);

        /// <summary>
        /// One generator shared by every Contact. NextSecureIndex locks on it around each GetBytes
        /// call, so concurrent callers take turns.
        /// </summary>
        private static readonly System.Security.Cryptography.RandomNumberGenerator passwordRandom = System.Security.Cryptography.RandomNumberGenerator.Create();

        /// <summary>
        /// Exists only while the contact is an agent. skillIDs, departmentIDs and segmentIDs hold
        /// direct grants; department grants are merged in later by GetAllSkills and
        /// GetAllSegmentAccess.
        /// </summary>
        public class AgentInfo
            {
            public string windowsLoginName;
            public Session session;
            public bool isAvailable;

            public StringSet skillIDs = new StringSet();
            public StringSet departmentIDs = new StringSet();
            public StringSet segmentIDs = new StringSet();

            /// <summary>
            /// Filled once by LoadSessionInfo and then updated in place by Logout.
            /// </summary>
            public class Session
                {
                public bool isActive;
                public System.DateTime lastActivity;
                }
            }

        /// <summary>
        /// Back-reference to the owning collection; it is the path to the tenant for skills,
        /// departments, contact types and property definitions.
        /// </summary>
        public Contacts contacts;
        public string contactID;
        public string typeID;
        /// <summary>
        /// Segments the contact belongs to. Null means not yet loaded; LoadMembership fills it, and
        /// every method that reads it calls LoadMembership first.
        /// </summary>
        public StringSet segmentIDs;
        /// <summary>
        /// Together with saltGuid, as written by PasswordSet: the hash is MD5 of saltGuid followed
        /// by the password.
        /// </summary>
        public string passwordHash;
        public string saltGuid;
        public string password;
        public ContactProperties properties;
        /// <summary>
        /// Null for non-agents. Refresh and ChangeType decide whether it exists; the agent-only
        /// methods report an internal error when it is null.
        /// </summary>
        public AgentInfo agentInfo;

        /// <summary>
        /// Static name slots passed by ref when a method builds its Context.
        /// </summary>
        private static string nameRefresh;
        private static string nameLoadMembership;
        private static string nameLoginNameAddOrUpdate;
        private static string nameLoginNamesSet;
        private static string nameLoginNameRemove;
        private static string namePasswordSet;
        private static string namePasswordResetAllowed;
        private static string namePasswordResetStart;
        private static string nameModify;
        private static string nameModifyAgent;
        private static string nameAddSegmentMembership;
        private static string nameAddSegmentMemberships;
        private static string nameRemoveSegmentMembership;
        private static string nameAddSegmentAccess;
        private static string nameRemoveSegmentAccess;
        private static string nameAddSkill;
        private static string nameRemoveSkill;
        private static string nameAddDepartment;
        private static string nameRemoveDepartment;
        private static string nameGetAllSkills;
        private static string nameGetAllRights;
        private static string nameGetAllSegmentAccess;
        private static string nameContactName;
        private static string nameFullName;
        private static string nameContactNameNoEmail;
        private static string nameContactNameThread;
        private static string nameLoadSessionInfo;
        private static string nameLogout;
        private static string nameAgentSetting;
        private static string nameEmptyInboxWhenLoggedOut;
        private static string nameReceiveNotifications;
        private static string nameInactivityTimeout;
        private static string nameCanHandleInteraction;
        private static string nameRemoveSubscription;
        private static string nameAddOptOut;
        private static string nameGetSubscriptions;
        private static string nameSetSubscriptions;
        private static string nameIsAgent;
        private static string nameGetMembershipList;
        private static string nameGetCustInfoSubscriptions;

        /// <summary>
        /// Keyed by the trimmed login name, which is the form LoginNameAddOrUpdate and
        /// LoginNameRemove look up.
        /// </summary>
        public StringTable<Login> logins = new StringTable<Login>();

        public Contact(Contacts owner)
            {
            contacts = owner;
            properties = new ContactProperties(this);
            }

        /// <summary>
        /// Reloads the cached fields from the database in a fixed order: type, logins, password
        /// salt and hash, agent options, then the three agent ID sets. Any failing step returns
        /// false with the fields loaded so far already changed.
        /// </summary>
        public override bool Refresh(Connection connection, IError ierror, Context caller)
            {
            // must already exist
            // typeID is changed in ChangeType
            Context context = new Context(caller, ref nameRefresh, "Contact " + Pointer.KeepNotNull(contactID));
            try
                {
                // Replaces typeID with the stored type; ChangeType is the other place that writes
                // typeID.
                if (!iServiceContactsGetType.SingleResultString(connection, CompareID.StringID(this), ref typeID, ierror, context))
                    return false;

                using (Invocation invocation = iServiceContactsLoginsGetNames.Invoke(connection, CompareID.StringID(this), ierror, context))
                    {
                    if (invocation == null)
                        return false;

                    while (invocation.Read())
                        {
                        Login login = new Login();
                        login.name = invocation.GetString(0);
                        login.type = invocation.GetString(1);
                        login.bouncedMessageID = invocation.GetString(2);
                        // Each row gives name, type and bounced message ID, stored under the name.
                        logins.Add(login.name, login);
                        }
                    }

                // Reads the stored salt and hash into saltGuid and passwordHash in one call.
                if (!iServiceContactsPasswordGet.DoubleOrNoResultString(connection, CompareID.StringID(this), ref saltGuid, ref passwordHash, ierror, context))
                    return false;

                using (Invocation invoc = iServiceAgentsOptionsGet.Invoke(connection, CompareID.StringID(this), ierror, context))
                    {
                    if (invoc == null)
                        return false;
                    // An agent options row is what makes a contact an agent here: a row creates a
                    // fresh AgentInfo, no row sets agentInfo to null.
                    if (invoc.Read())
                        {
                        agentInfo = new AgentInfo();
                        agentInfo.windowsLoginName = invoc.GetNullableString(0);
                        agentInfo.isAvailable = (bool)invoc.GetValue(1);
                        }
                    else
                        agentInfo = null;
                    }

                // The skills cache is refreshed before the agent's ID sets are read; the three
                // reads then fill the new AgentInfo's segment, department and skill sets.
                if (agentInfo != null)
                    {
                    if (!connection.CheckRefresh(ierror, context, contacts.tenant.skills))
                        return false;
                    using (Invocation invoc = iServiceAgentsSegmentsGet.Invoke(connection, CompareID.StringID(this), ierror, context))
                        {
                        if (invoc == null)
                            return false;
                        while (invoc.Read())
                            {
                            string segmentID = invoc.GetString(0);
                            agentInfo.segmentIDs.Add(segmentID);
                            }
                        }
                    using (Invocation invoc = iServiceAgentsDepartmentsGetForContact.Invoke(connection, CompareID.StringID(this), ierror, context))
                        {
                        if (invoc == null)
                            return false;
                        while (invoc.Read())
                            {
                            string departmentID = invoc.GetString(0);
                            agentInfo.departmentIDs.Add(departmentID);
                            }
                        }
                    using (Invocation invoc = iServiceAgentsSkillsGetForContact.Invoke(connection, CompareID.StringID(this), ierror, context))
                        {
                        if (invoc == null)
                            return false;
                        while (invoc.Read())
                            {
                            string skillID = invoc.GetString(0);
                            agentInfo.skillIDs.Add(skillID);
                            }
                        }
                    }

                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Loads segmentIDs once. The loaded set is built in a local and assigned only after the
        /// read finishes, so a failed read leaves segmentIDs null and the next call tries again.
        /// </summary>
        public bool LoadMembership(IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameLoadMembership);
            try
                {
                if (segmentIDs != null)
                    return true;

                StringSet loadedIDs = new StringSet();
                using (Invocation invocation = iServiceContactsSegmentsGet.Invoke(context.connection, CompareID.StringID(this), ierror, context))
                    {
                    if (invocation == null)
                        return false;

                    while (invocation.Read())
                        {
                        string segmentID = invocation.GetString(0);
                        loadedIDs.Add(segmentID);
                        }
                    }
                // From here on segmentIDs is non-null, which the early return above relies on for
                // later calls.
                segmentIDs = loadedIDs;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Same as the longer overload with no bounced message ID.
        /// </summary>
        public bool LoginNameAddOrUpdate(Contact callingAgent, string name, string type, IError ierror, Context caller)
            {
            return LoginNameAddOrUpdate(callingAgent, name, type, null, ierror, caller);
            }

        /// <summary>
        /// Adds a login name, or changes the type of one the cache already holds. Only a new name
        /// gets an audit row; a type change writes through the modify procedure alone.
        /// </summary>
        public bool LoginNameAddOrUpdate(Contact callingAgent, string name, string type, string bouncedMessageID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameLoginNameAddOrUpdate);
            try
                {
                // Trimming first keeps names with stray spaces from becoming separate logins; the
                // trimmed name is used for the lookup, the database and the cache.
                name = name.Trim();

                Login login = logins[name];
                // A cached login with the same type needs no database work, so repeating the call
                // is harmless.
                if (login != null)
                    {
                    if (CompareID.SameID(login.type, type))
                        return true;

                    // The type differs, so the stored row is modified with the new type and
                    // bounced message ID.
                    if (!iServiceContactsLoginsModify.NoResult(context.connection, CompareID.StringID(this), name, type, CompareID.StringID(bouncedMessageID), ierror, context))
                        return false;

                    return true;
                    }

                // A new name is written to the database before the audit row and the cache, so a
                // failed insert leaves the cache unchanged.
                if (!iServiceContactsLoginsAddName.NoResult(context.connection, CompareID.StringID(this), name, type, CompareID.StringID(bouncedMessageID), ierror, context))
                    return false;

                string description = context.UserDescription();
                // just log that name is added (customer can only be seen by admin anyway)
                if (!iServiceContactsPropertiesAuditAdd.NoResult(
                    context.connection, Time.CurrentTime(), callingAgent == null ? (string)null : CompareID.StringID(callingAgent), CompareID.StringID(this), null,
                    "login", name, null, null, null, null, null, true, description, ierror, context))
                    return false;

                // The cache gets the name only after both the insert and the audit succeeded.
                logins.Add(name, new Login() { name = name, type = type, bouncedMessageID = bouncedMessageID });
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Makes the stored logins match the given table: every given login is added or updated,
        /// then every cached login missing from it is removed. The parameter named logins is the
        /// wanted set; this.logins is the cache.
        /// </summary>
        public bool LoginNamesSet(Contact callingAgent, StringTable<Login> logins, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameLoginNamesSet);
            try
                {
                // The bounced message ID of an existing login with the same name is copied onto
                // the caller's Login object, so passing a name again keeps its bounce marker while
                // a new name gets null.
                foreach (Login login in logins.Values)
                    {
                    Login existingLogin = this.logins[login.name];
                    login.bouncedMessageID = existingLogin?.bouncedMessageID;
                    if (!LoginNameAddOrUpdate(callingAgent, login.name, login.type, login.bouncedMessageID, ierror, context))
                        return false;
                    }

                // Removal runs after all additions, so a rename shows up as an added name followed
                // by a removed one.
                foreach (Login login in this.logins.Items)
                    if (!logins.ContainsKey(login.name) && !LoginNameRemove(callingAgent, login.name, ierror, context))
                        return false;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Deletes one login name, audits it with the removed flag, then drops it from the cache.
        /// </summary>
        public bool LoginNameRemove(Contact callingAgent, string name, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameLoginNameRemove);
            try
                {
                name = name.Trim();

                // A name the cache does not hold is treated as already gone: true without any
                // database call.
                if (!logins.ContainsKey(name))
                    return true;

                if (!iServiceContactsLoginsRemove.NoResult(context.connection, name, ierror, context))
                    return false;

                string description = context.UserDescription();
                // just log that name is deleted (customer can only be seen by admin anyway)
                if (!iServiceContactsPropertiesAuditAdd.NoResult(
                    context.connection, Time.CurrentTime(), CompareID.StringID(callingAgent), CompareID.StringID(this), null,
                    "login", name, null, null, null, null, null, false, description, ierror, context))
                    return false;

                logins.Remove(name);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Stores a new random salt and the MD5 of salt plus password. The plain password is kept
        /// in the password field as well.
        /// </summary>
        public bool PasswordSet(string password, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref namePasswordSet);
            try
                {
                this.password = password;
                // A fresh salt every time, so setting the same password twice gives two different
                // hashes.
                string newSaltGuid = Magic.GetMagicGuid();
                string computedHash = null;
                if (!Hash.ComputeMD5(newSaltGuid + password, ref computedHash, ierror, context))
                    return false;

                if (!iServiceContactsPasswordSet.NoResult(context.connection, CompareID.StringID(this), newSaltGuid, computedHash, ierror, context))
                    return false;

                // The cached hash and salt change only after the database accepted them.
                passwordHash = computedHash;
                saltGuid = newSaltGuid;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Decides whether a new reset may start. No stored row, or a row without a last request
        /// time, means allowed.
        /// </summary>
        public bool PasswordResetAllowed(ref bool isAllowed, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref namePasswordResetAllowed);
            try
                {
                using (Invocation invocation = iServiceContactsPasswordResetCheck.Invoke(context.connection, CompareID.StringID(this), ierror, context))
                    {
                    if (invocation == null)
                        return false;

                    // No row at all counts as no earlier request.
                    if (!invocation.Read())
                        {
                        isAllowed = true;
                        return true;
                        }

                    invocation.GetNullableString(0);
                    DateTime? lastRequestTime = invocation.GetNullableValue<DateTime>(1);
                    invocation.GetNullableString(2);

                    // Columns 0 and 2 are read but not used; only the time in column 1 decides.
                    if (!lastRequestTime.HasValue)
                        {
                        isAllowed = true;
                        return true;
                        }

                    // Elapsed time must exceed passwordResetMinimum. Example: a request 9 minutes
                    // ago gives false, one 11 minutes ago gives true, and exactly 10 minutes gives
                    // false because the test is strict.
                    TimeSpan timeSpan = Time.CurrentTime() - lastRequestTime.Value;
                    isAllowed = timeSpan > passwordResetMinimum;
                    }
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Records a reset request with the time and IP address and hands a new confirmGuid back to
        /// the caller.
        /// </summary>
        public bool PasswordResetStart(string ipAddress, ref string confirmGuid, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref namePasswordResetStart);
            try
                {
                string customerGuidSimple = Magic.GetMagicGuid();
                // Two GUIDs are joined; the first one alone and the MD5 of the joined value are
                // what get stored.
                string customerGuid = customerGuidSimple + Magic.GetMagicGuid();

                string customerGuidHash = null;
                if (!Hash.ComputeMD5(customerGuid, ref customerGuidHash, ierror, context))
                    return false;

                // The confirm GUID is generated separately and both stored and returned.
                confirmGuid = Magic.GetMagicGuid();
                if (!iServiceContactsPasswordResetStart.NoResult(context.connection, CompareID.StringID(this), customerGuidSimple, customerGuidHash, confirmGuid, Time.CurrentTime(), ipAddress, ierror, context))
                    return false;

                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Changes the contact's type, then adds or removes the agent options row and agent
        /// tracking when the change crosses the agent boundary.
        /// </summary>
        public bool ChangeType(ContactType type, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameModify);
            try
                {
                bool previousTypeIsAgent = false;
                ContactType previousType = null;
                // The previous type is loaded before anything is written, so an unknown current
                // typeID fails before any database change.
                if (!context.tenant.contactTypes.LoadContactType(typeID, ref previousType, ierror, context))
                    return false;
                if (!previousType.IsAgentType(ref previousTypeIsAgent, ierror, context))
                    return false;

                if (!iServiceContactsModify.NoResult(context.connection, CompareID.StringID(this), null, CompareID.StringID(type), ierror, context))
                    return false;

                // typeID is updated only after the database accepted the new type.
                typeID = type.typeID;
                context.tenant.contactTypes._countForID = null; // force a recount next time it's needed

                bool newTypeIsAgent = false;
                if (!type.IsAgentType(ref newTypeIsAgent, ierror, context))
                    return false;

                // Becoming an agent: the options row is added first, then an empty AgentInfo is
                // created and the contact is tracked by the tenant's agents.
                if (newTypeIsAgent && agentInfo == null)
                    {
                    if (!iServiceAgentsOptionsAdd.NoResult(context.connection, CompareID.StringID(this), ierror, context))
                        return false;
                    agentInfo = new AgentInfo();
                    if (!context.tenant.agents.Track(this, ierror, context))
                        return false;
                    }
                else if (!newTypeIsAgent && agentInfo != null)
                    {
                    // No longer an agent: the options row is removed and the contact untracked
                    // while agentInfo still exists, then agentInfo is cleared.
                    if (!iServiceAgentsOptionsRemove.NoResult(context.connection, CompareID.StringID(this), ierror, context))
                        return false;
                    if (!context.tenant.agents.Untrack(this, ierror, context))
                        return false;
                    agentInfo = null;
                    }
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Sets the agent's Windows login name; agentInfo must be non-null, which only an agent
        /// has.
        /// </summary>
        public bool ModifyAgent(string windowsLoginName, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameModifyAgent);
            try
                {
                // Blank or whitespace input is stored and cached as null.
                windowsLoginName = SolriVan.String.TrimOrNull(windowsLoginName);
                if (!iServiceAgentsOptionsModify.NoResult(context.connection, CompareID.StringID(this), windowsLoginName, ierror, context))
                    return false;
                agentInfo.windowsLoginName = windowsLoginName;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Adds membership in one segment, skipping the database when it is already there.
        /// </summary>
        public bool AddSegmentMembership(string segmentID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameAddSegmentMembership, string.Format("Segment {0}", segmentID));
            try
                {
                if (!LoadMembership(ierror, context))
                    return false;

                // Already a member: true without a duplicate insert.
                if (segmentIDs.Has(segmentID))
                    return true;

                if (!iServiceContactsSegmentsAdd.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
                    return false;

                segmentIDs.Add(segmentID);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Stops at the first segment that fails; segments added before it stay added.
        /// </summary>
        public bool AddSegmentMemberships(StringSet segmentIDs, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameAddSegmentMemberships);
            try
                {
                foreach (string segmentID in segmentIDs.Values)
                    if (!AddSegmentMembership(segmentID, ierror, context))
                        return false;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// The database remove runs even when the cached set lacks the segment; the cache is then
        /// updated to match.
        /// </summary>
        public bool RemoveSegmentMembership(string segmentID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameRemoveSegmentMembership);
            try
                {
                if (!LoadMembership(ierror, context))
                    return false;

                if (!iServiceContactsSegmentsRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
                    return false;

                segmentIDs.Remove(segmentID);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Grants an agent direct access to a segment. This set feeds GetAllSegmentAccess and is
        /// separate from segmentIDs membership.
        /// </summary>
        public bool AddSegmentAccess(Contact callingAgent, string segmentID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameAddSegmentAccess);
            try
                {
                if (agentInfo == null)
                    return ierror.InternalError(context, "This contact is not an agent.");
                if (!iServiceAgentsSegmentsAdd.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
                    return false;
                string description = context.UserDescription();
                // just log that segment is added (customer can only be seen by admin anyway)
                if (!iServiceContactsPropertiesAuditAdd.NoResult(
                    context.connection, Time.CurrentTime(), CompareID.StringID(callingAgent), CompareID.StringID(this), null,
                    "segment", segmentID, null, null, null, null, null, true, description, ierror, context))
                    return false;
                // Cached only after both the grant and its audit row were written.
                agentInfo.segmentIDs.Add(segmentID);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Mirror of AddSegmentAccess, audited with the removed flag.
        /// </summary>
        public bool RemoveSegmentAccess(Contact callingAgent, string segmentID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameRemoveSegmentAccess);
            try
                {
                if (agentInfo == null)
                    return ierror.InternalError(context, "This contact is not an agent.");
                if (!iServiceAgentsSegmentsRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(segmentID), ierror, context))
                    return false;
                string description = context.UserDescription();
                // just log that segment is removed (customer can only be seen by admin anyway)
                if (!iServiceContactsPropertiesAuditAdd.NoResult(
                    context.connection, Time.CurrentTime(), CompareID.StringID(callingAgent), CompareID.StringID(this), null,
                    "segment", segmentID, null, null, null, null, null, false, description, ierror, context))
                    return false;
                agentInfo.segmentIDs.Remove(segmentID);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Adds a direct skill; non-agents get an internal error before any database call.
        /// </summary>
        public bool AddSkill(string skillID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameAddSkill);
            try
                {
                if (agentInfo == null)
                    return ierror.InternalError(context, "Cannot add skill to contact that is not an agent.");
                if (!iServiceAgentsSkillsAdd.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(skillID), ierror, context))
                    return false;
                agentInfo.skillIDs.Add(skillID);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Unlike AddSkill, there is no agent check: the database remove always runs.
        /// </summary>
        public bool RemoveSkill(string skillID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameRemoveSkill);
            try
                {
                if (!iServiceAgentsSkillsRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(skillID), ierror, context))
                    return false;
                // Only an agent has a skill set to update in the cache.
                if (agentInfo != null)
                    agentInfo.skillIDs.Remove(skillID);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Adds a department, audits it, then caches it; a null callingAgent is audited as null.
        /// </summary>
        public bool AddDepartment(Contact callingAgent, string departmentID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameAddDepartment);
            try
                {
                if (agentInfo == null)
                    return ierror.InternalError(context, "Cannot add department to contact that is not an agent.");
                if (!iServiceAgentsDepartmentsAdd.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(departmentID), ierror, context))
                    return false;

                string description = context.UserDescription();
                // just log that department is added (customer can only be seen by admin anyway)
                if (!iServiceContactsPropertiesAuditAdd.NoResult(
                    context.connection, Time.CurrentTime(), callingAgent == null ? (string)null : CompareID.StringID(callingAgent), CompareID.StringID(this), null,
                    "department", departmentID, null, null, null, null, null, true, description, ierror, context))
                    return false;

                agentInfo.departmentIDs.Add(departmentID);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Mirror of AddDepartment, audited with the removed flag.
        /// </summary>
        public bool RemoveDepartment(Contact callingAgent, string departmentID, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameRemoveDepartment);
            try
                {
                if (agentInfo == null)
                    return ierror.InternalError(context, "Cannot remove department from contact that is not an agent.");
                if (!iServiceAgentsDepartmentsRemove.NoResult(context.connection, CompareID.StringID(this), CompareID.StringID(departmentID), ierror, context))
                    return false;

                string description = context.UserDescription();
                // just log that department is removed (customer can only be seen by admin anyway)
                if (!iServiceContactsPropertiesAuditAdd.NoResult(
                    context.connection, Time.CurrentTime(), callingAgent == null ? (string)null : CompareID.StringID(callingAgent), CompareID.StringID(this), null,
                    "department", departmentID, null, null, null, null, null, false, description, ierror, context))
                    return false;

                agentInfo.departmentIDs.Remove(departmentID);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Appends to skillIDs the agent's direct skills plus the skills of each of its
        /// departments, each ID once. Non-agents add nothing and still return true.
        /// </summary>
        public bool GetAllSkills(List<string> skillIDs, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameGetAllSkills);
            try
                {
                if (!context.connection.CheckRefresh(ierror, context, contacts.tenant.skills))
                    return false;
                if (agentInfo == null)
                    return true;

                StringSet allSkillIDs = new StringSet();
                // Collecting into a StringSet removes duplicates: a skill held directly and
                // through a department is appended once.
                allSkillIDs.Add(agentInfo.skillIDs.Values);

                foreach (string departmentID in agentInfo.departmentIDs.Values)
                    {
                    Department department = null;
                    if (!contacts.tenant.departments.LoadDepartment(departmentID, ref department, ierror, context))
                        return false;
                    allSkillIDs.Add(department.skillIDs.Values);
                    }

                // Appended, not replaced: IDs already in the caller's list stay and may repeat.
                skillIDs.AddRange(allSkillIDs.Values);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Adds the rights of the contact's own type to rightIDs.
        /// </summary>
        public bool GetAllRights(StringSet rightIDs, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameGetAllRights);
            try
                {
                if (!context.connection.CheckRefresh(ierror, context, contacts.tenant.accessRights))
                    return false;
                ContactType contactType = null;
                // note: takes type for contact, not role contact because role contact represents
                // what the contact represented by this object can do
                if (!contacts.tenant.contactTypes.LoadContactType(typeID, ref contactType, ierror, context))
                    return false;
                rightIDs.Add(contactType.rightIDs);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Adds to accessibleSegmentIDs every segment the agent may use: its direct grants, each
        /// segment listed under them at any depth, and the segments of its departments.
        /// </summary>
        public bool GetAllSegmentAccess(StringSet accessibleSegmentIDs, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameGetAllSegmentAccess);
            try
                {
                // Refreshing the contact first makes agentInfo current before it is tested.
                if (!context.connection.CheckRefresh(ierror, context, this))
                    return false;
                if (agentInfo == null)
                    return true;

                // Work list seeded with the direct grants; it shrinks as segments are processed
                // and grows as segments listed under them are found.
                StringSet segmentIDsToProcess = new StringSet();
                segmentIDsToProcess.Add(agentInfo.segmentIDs);

                if (!context.tenant.segments.Refresh(ierror, context))
                    return false;
                // KeysOfItem returns the IDs whose parent entry equals the segment taken off the
                // list. Example: with grant A, B's entry A and C's entry B, the loop yields A,
                // then B, then C. An ID already in the result is not queued again, so the loop
                // ends.
                while (segmentIDsToProcess.Count > 0)
                    {
                    string segmentID = segmentIDsToProcess.RemoveAny();
                    accessibleSegmentIDs.Add(segmentID);
                    foreach (string parentID in context.tenant.segments._segmentParentIDForID.KeysOfItem(segmentID))
                        if (!accessibleSegmentIDs.Has(parentID))
                            segmentIDsToProcess.Add(parentID);
                    }

                // Department segments are added as they are, without the descent above.
                foreach (string departmentID in agentInfo.departmentIDs.Values)
                    {
                    Department department = null;
                    if (!contacts.tenant.departments.LoadDepartment(departmentID, ref department, ierror, context))
                        return false;
                    if (department != null)
                        accessibleSegmentIDs.Add(department.segmentIDs);
                    }

                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Returns a uniform index in 0..count-1; count must be positive. Values at or above the
        /// largest multiple of count are drawn again, so each remainder has the same number of
        /// source values.
        /// </summary>
        private static int NextSecureIndex(int count)
            {
            byte[] buffer = new byte[4];
            // For count 26: uint.MaxValue % 26 is 21, so limit is 4294967274, which is 26 ×
            // 165191049; values from 4294967274 up are rejected.
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)count);
            uint value;
            do
                {
                lock (passwordRandom)
                    passwordRandom.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
                }
            while (value >= limit);
            return (int)(value % (uint)count);
            }

        /// <summary>
        /// Five letters from a-z, each chosen through NextSecureIndex.
        /// </summary>
        public static string GenerateRandomPassword()
            {
            string letters = "abcdefghijklmnopqrstuvwxyz";
            string pass = "";

            pass += letters.Substring(NextSecureIndex(letters.Length), 1);
            pass += letters.Substring(NextSecureIndex(letters.Length), 1);
            pass += letters.Substring(NextSecureIndex(letters.Length), 1);
            pass += letters.Substring(NextSecureIndex(letters.Length), 1);
            pass += letters.Substring(NextSecureIndex(letters.Length), 1);

            return pass;
            }

        /// <summary>
        /// Display name for the contact: names first, then the best email from logins, then
        /// defaultNamePrefix followed by the ID.
        /// </summary>
        public bool ContactName(string defaultNamePrefix, ref string customerName, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameContactName);
            try
                {
                if (!context.connection.CheckRefresh(ierror, context, this, properties, contacts.tenant.contactPropertyDefinitions))
                    return false;

                string first = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyFirstName);
                string middle = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyMiddleInitial);
                string last = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyLastName);
                // BestEmails picks the email from the cached logins; it is only used when no name
                // part is set.
                string email = BestEmails.BestEmail(logins);

                customerName = ContactName(contactID, email, first, middle, last, defaultNamePrefix, "");
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Name parts only: no ID and no email, and an empty fallback, so a contact without names
        /// gives "".
        /// </summary>
        public bool FullName(ref string customerName, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameFullName);
            try
                {
                if (!context.connection.CheckRefresh(ierror, context, this, properties, contacts.tenant.contactPropertyDefinitions))
                    return false;

                string first = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyFirstName);
                string middle = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyMiddleInitial);
                string last = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyLastName);
                customerName = ContactName(null, null, first, middle, last, "", "");
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Same result as FullName: name parts only, "" when none are set.
        /// </summary>
        public bool ContactNameNoEmail(ref string customerName, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameContactNameNoEmail);
            try
                {
                if (!context.connection.CheckRefresh(ierror, context, this, properties, contacts.tenant.contactPropertyDefinitions))
                    return false;

                string first = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyFirstName);
                string middle = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyMiddleInitial);
                string last = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyLastName);

                customerName = ContactName(null, null, first, middle, last, "", "");
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Like ContactName, but the email comes from the interaction first and falls back to the
        /// best login email; the email used is handed back through emailUsed.
        /// </summary>
        public bool ContactName(Interaction ourThread, string defaultNamePrefix, ref string emailUsed, ref string customerName, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameContactNameThread);
            try
                {
                if (!context.connection.CheckRefresh(ierror, context, this, properties, contacts.tenant.contactPropertyDefinitions))
                    return false;

                string first = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyFirstName);
                string middle = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyMiddleInitial);
                string last = properties.FirstValue(contacts.tenant.contactPropertyDefinitions.propertyLastName);
                // The thread's source email wins over the contact's own logins when it is
                // non-null.
                if (!ourThread.SourceEmail(ref emailUsed, ierror, context))
                    return false;
                if (emailUsed == null)
                    emailUsed = BestEmails.BestEmail(logins);

                customerName = ContactName(contactID, emailUsed, first, middle, last, defaultNamePrefix, "");
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Builds a display name from the parts in order of preference. Examples: "Ann", "", "Lee"
        /// gives "Ann Lee"; "Ann", "B", "" gives "Ann B " with a trailing space; "", "B", "Lee"
        /// gives "Lee" because middle is only used with first.
        /// </summary>
        public static string ContactName(string ID, string email, string first, string middle, string last, string idPrefix, string fallback)
            {
            first = Pointer.KeepNotNull(first).Trim();
            last = Pointer.KeepNotNull(last).Trim();
            middle = Sample.Pointer.KeepNotNull(middle).Trim();
            email = Sample.Pointer.KeepNotNull(email).Trim();
            ID = Pointer.KeepNotNull(ID);
            // After the names, a non-empty email is returned as is; then idPrefix + ID when both
            // are non-empty, for example "Customer " and "17" give "Customer 17"; otherwise
            // fallback, which is returned untouched.
            idPrefix = Pointer.KeepNotNull(idPrefix);

            // first try names
            if (first.Length > 0 || last.Length > 0)
                {
                // if they have both first and last, dont show where the middle was if there is none
                if (first.Length > 0 && last.Length > 0)
                    return first + " " + (middle.Length > 0 ? middle + " " : "") + last;
                else if (first.Length > 0)
                    return first + (middle.Length > 0 ? " " + middle + " " : "");
                else
                    return last;
                }

            // no names, then try email
            if (email.Length > 0)
                return email;

            // no email, then try customer ID
            if (ID.Length > 0 && idPrefix.Length > 0)
                return idPrefix + ID;

            // nothing there, then say nobody
            return fallback;
            }

        /// <summary>
        /// Loads the agent's session state once; non-agents get an internal error.
        /// </summary>
        public bool LoadSessionInfo(IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameLoadSessionInfo);
            try
                {
                if (agentInfo == null)
                    return ierror.InternalError(context, "Non-Agent doesnt have activity data.");

                // dont reload if already there
                if (agentInfo.session != null)
                    return true;
                // The session object is built fully before it is attached, so a failed read leaves
                // session null and a later call reads again.
                AgentInfo.Session session = new AgentInfo.Session();

                using (Invocation invocation = iServiceContactsSessionsIsActive.Invoke(context.connection, CompareID.StringID(this), ierror, context))
                    {
                    if (invocation == null)
                        return false;
                    // No row means no session: inactive with Agents.noActivityTime, attached and
                    // cached like a real session.
                    if (!invocation.Read())
                        {
                        session.isActive = false;
                        session.lastActivity = Agents.noActivityTime;
                        agentInfo.session = session;
                        // discard error at record level
                        return true;
                        }

                    session.isActive = (bool)invocation.GetValue(0);
                    session.lastActivity = (DateTime)invocation.GetValue(1);
                    }

                agentInfo.session = session;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Logs the contact out: sessions are invalidated and the logout recorded, the inbox is
        /// emptied if the agent setting says so, chats are always unqueued, and agents are then
        /// marked inactive and unavailable and the logout is published.
        /// </summary>
        public bool Logout(Contact callingAgent, string descriptionCode, bool fromInactivity, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameLogout);
            try
                {
                // Sessions are invalidated before anything is unqueued; any later failure still
                // leaves the sessions invalidated.
                if (!iServiceSessionsInvalidate.NoResult(context.connection, CompareID.StringID(this), ierror, context))
                    return false;
                if (!iServiceContactsSessionsLogout.NoResult(context.connection, CompareID.StringID(this), Time.CurrentTime(), CompareID.StringID(callingAgent), ierror, context))
                    return false;

                // Unqueue all unread messages
                bool emptyInbox = false;
                // Read through AgentSetting, so a missing or unparsable value falls back to the
                // tenant default and then the built-in default.
                if (!EmptyInboxWhenLoggedOut(ref emptyInbox, ierror, context))
                    return false;
                if (emptyInbox)
                    {
                    using (var sub = new SubContext(context, string.Format("Empty Inbox {0}", contactID)))
                        {
                        if (!contacts.tenant.interactions.UnqueueAll(this, callingAgent, descriptionCode, ierror, context))
                            return false;
                        }
                    }

                // Unqueue all chats in inbox.
                if (!contacts.tenant.interactions.UnqueueChats(this, callingAgent, descriptionCode, ierror, context))
                    return false;

                // LoadSessionInfo comes first so agentInfo.session is non-null before isActive is
                // written.
                if (agentInfo != null)
                    {
                    if (!LoadSessionInfo(ierror, context))
                        return false;

                    // The cached flags change before the availability write, so they stay false
                    // even if that write fails.
                    agentInfo.session.isActive = false;
                    agentInfo.isAvailable = false;
                    if (!iServiceAgentsOptionsSetAvailable.NoResult(context.connection, CompareID.StringID(this), agentInfo.isAvailable, CompareID.StringID(callingAgent), Time.CurrentTime(), ierror, context))
                        return false;
                    if (!Chats.PublishUpdateAgentLogout(contactID, fromInactivity, ierror, context))
                        return false;
                    }

                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Same shape as bool.TryParse and int.TryParse, which the setting methods below pass in.
        /// </summary>
        public delegate bool TryParseFunc<T>(string str, out T parsed);

        /// <summary>
        /// Reads a typed agent setting in three steps: the contact's own property value, then the
        /// tenant default of the same property definition, then defaultValue. A value that is
        /// missing or fails to parse moves on to the next step.
        /// </summary>
        public bool AgentSetting<T>(string agentSettingName, TryParseFunc<T> tryParseFunc, T defaultValue, ref T value, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameAgentSetting);
            try
                {
                ContactPropertyDefinitions contactPropertyDefs = contacts.tenant.contactPropertyDefinitions;

                if (!context.connection.CheckRefresh(ierror, context, properties, contactPropertyDefs))
                    return false;

                // An unknown setting name is an internal error, not a silent default.
                ContactPropertyDefinition contactPropertyDef = contactPropertyDefs.definitionsByName[agentSettingName];
                if (contactPropertyDef == null)
                    return ierror.InternalError(context, "Unknown agent setting name: {0}", agentSettingName);

                string str = this.properties.FirstValue(contactPropertyDef);
                // The contact's own value wins only when it parses; for example "yes" fails
                // bool.TryParse and moves on to the tenant default.
                if (str != null && tryParseFunc(str, out value))
                    return true;


                if (!context.connection.CheckRefresh(ierror, context, contactPropertyDef))
                    return false;

                // The definition is refreshed before its tenant default is read; defaultValue is
                // used when that default is null or does not parse.
                if (contactPropertyDef.tenantDefaultValue != null && tryParseFunc(contactPropertyDef.tenantDefaultValue, out value))
                    return true;

                value = defaultValue;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Boolean agent setting read through AgentSetting with bool.TryParse; Logout reads it.
        /// </summary>
        public bool EmptyInboxWhenLoggedOut(ref bool emptyInbox, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameEmptyInboxWhenLoggedOut);
            try
                {
                if (!AgentSetting(ContactPropertyDefinitions.nameAgentSettingEmptyInboxWhenLoggedOut, bool.TryParse, ContactPropertyDefinitions.defaultAgentSettingEmptyInboxWhenLoggedOut, ref emptyInbox, ierror, context))
                    return false;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Boolean agent setting read through AgentSetting with bool.TryParse.
        /// </summary>
        public bool ReceiveNotifications(ref bool receiveNotifications, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameReceiveNotifications);
            try
                {
                if (!AgentSetting(ContactPropertyDefinitions.nameAgentSettingReceiveNotifications, bool.TryParse, ContactPropertyDefinitions.defaultAgentSettingReceiveNotifications, ref receiveNotifications, ierror, context))
                    return false;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Integer setting in minutes, read through AgentSetting and then clamped.
        /// </summary>
        public bool InactivityTimeout(ref int timeoutMinutes, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameInactivityTimeout);
            try
                {
                if (!AgentSetting(ContactPropertyDefinitions.nameAgentSettingInactivityTimeoutMinutes, int.TryParse, ContactPropertyDefinitions.defaultAgentSettingInactivityTimeoutMinutes, ref timeoutMinutes, ierror, context))
                    return false;
                // Clamped to 1..86400 (1440 × 60): 0 or a negative value becomes 1, and 100000
                // becomes 86400.
                timeoutMinutes = Math.Min(1440 * 60, Math.Max(timeoutMinutes, 1));
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Sets canHandle after three checks in order: segment access, skills required by the
        /// topic, and property-bound skills. The first failed check sets canHandle to false and
        /// still returns true; false means an error happened.
        /// </summary>
        public bool CanHandleInteraction(Interaction interaction, ref bool canHandle, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameCanHandleInteraction);
            try
                {
                Tenant tenant = contacts.tenant;
                if (!context.connection.CheckRefresh(ierror, context, this, interaction))
                    return false;
                if (!context.connection.CheckRefresh(ierror, context, tenant.skills))
                    return false;

                { // Check segment.
                // The interaction's segment must be among the agent's accessible segments,
                // descendants and department segments included.
                StringSet segmentIDs = new StringSet();
                if (!GetAllSegmentAccess(segmentIDs, ierror, context))
                    return false;
                if (!segmentIDs.Has(interaction.segmentID))
                    {
                    canHandle = false;
                    return true;
                    }
                }

                {// Check skill.
                // The agent's direct and department skills are loaded as Skill objects so HasAll
                // and Has can test them.
                List<string> allSkillIDs = new List<string>();
                if (!GetAllSkills(allSkillIDs, ierror, context))
                    return false;

                Skill.List allSkills = new Skill.List();
                if (!context.tenant.skills.LoadSkills(allSkillIDs, allSkills, ierror, context))
                    return false;
                if (!interaction.topic.LoadSkills(ierror, context))
                    return false;

                // Every skill the topic lists must be held; one missing skill is enough to refuse.
                if (!allSkills.HasAll(interaction.topic.skillIDs))
                    {
                    canHandle = false;
                    return true;
                    }

                // Check "property" in skill.
                foreach (var skill in tenant.skills.skillsByID.Values)
                    {
                    // Each tenant skill is refreshed before its property is read; skills without a
                    // property take no part in this check.
                    if (!context.connection.CheckRefresh(ierror, context, skill))
                        return false;
                    if (skill.property == null)
                        continue;

                    foreach (string value in interaction.properties.GetValueStrings(skill.property))
                        if (Compare.Comp(value, skill.propertyValue))
                            if (!allSkills.Has(skill))
                                { // The agent does not have skill with this, this check fails
                                canHandle = false;
                                return true;
                                }
                        // NOTE: if the agent has this skill while the interaction does not then it is fine.

                    InteractionCase icase = null;
                    // The interaction's case is loaded again for every skill with a property; a
                    // null case contributes no values.
                    if (!context.tenant.cases.LoadCase(interaction.threadID, ref icase, ierror, context))
                        return false;

                    // Same test as above, on the case's property values.
                    foreach (string value in icase?.GetValueStrings(skill.property) ?? new string[0])
                        if (Compare.Comp(value, skill.propertyValue))
                            if (!allSkills.Has(skill))
                                { // The agent does not have skill with this, this check fails
                                canHandle = false;
                                return true;
                                }
                        // NOTE: if the agent has this skill while the interaction does not then it is fine.
                    }
                }

                // all checks done, the agent can really handle this
                canHandle = true;
                // Reached only when no check refused.
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Removes one article subscription by rebuilding the subscription values without it and
        /// saving them.
        /// </summary>
        public bool RemoveSubscription(string articleID, Contact callingAgent, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameRemoveSubscription);
            try
                {
                // Stored subscription values carry a prefix; for example article ID "42" matches
                // the value "article-42".
                string subscriptionID = "article-" + articleID;

                var existingArticleIDs = new List<ContactProperties.Value.Item>();
                if (!context.connection.CheckRefresh(ierror, context, properties, contacts.tenant.contactPropertyDefinitions))
                    return false;
                foreach (var item in Pointer.KeepNotNull(properties.valuesByID[contacts.tenant.contactPropertyDefinitions.propertySubscriptions.propertyID]).values)
                    if (!Compare.Comp(item.value, subscriptionID))
                        existingArticleIDs.Add(item);
                // Every other item, any other "article-" value included, is written back
                // unchanged.
                return properties.SetProperty(callingAgent, contacts.tenant.contactPropertyDefinitions.propertySubscriptions, existingArticleIDs, ierror, context);
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Adds an opt-out for a list unless it is already present.
        /// </summary>
        public bool AddOptOut(string listID, Contact callingAgent, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameAddOptOut);
            try
                {
                // The new list ID is placed first; the existing items follow it.
                var existingListIDs = ContactProperties.Value.Values(listID);
                if (!context.connection.CheckRefresh(ierror, context, properties, contacts.tenant.contactPropertyDefinitions))
                    return false;
                foreach (var item in Sample.Pointer.KeepNotNull(properties.valuesByID[contacts.tenant.contactPropertyDefinitions.propertySubscriptionsOptOut.propertyID]).values)
                    {
                    // Found already: true without any write.
                    if (Compare.Comp(item.value, listID))
                        return true; // Already there.
                    existingListIDs.Add(item);
                    }
                return properties.SetProperty(callingAgent, contacts.tenant.contactPropertyDefinitions.propertySubscriptionsOptOut, existingListIDs, ierror, context);
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Copies the name of the first login whose type is "Email" into emailAddress. Without one
        /// it returns false and leaves emailAddress unchanged.
        /// </summary>
        public bool GetValidEmailAddress(ref string emailAddress)
            {
            foreach (var login in logins.Values)
                {
                if (CompareID.SameID(login.type, "Email"))
                    {
                    emailAddress = login.name;
                    return true;
                    }
                }
            return false;
            }

        /// <summary>
        /// Fills the customer-facing subscription view: lists and campaigns shown in the account
        /// page that the contact can see, then subscribed articles, each with a topic path.
        /// </summary>
        public bool GetSubscriptions(MyAccount.MyAccountGetSubscriptionsResult result, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameGetSubscriptions);
            try
                {
                Tenant tenant = contacts.tenant;
                if (!context.connection.CheckRefresh(ierror, context, properties))
                    return false;
                // Both sets are read once and used for every list and campaign below.
                StringSet subscriptions = properties.GetValueStringSet(tenant.contactPropertyDefinitions.propertySubscriptions);
                StringSet optouts = properties.GetValueStringSet(tenant.contactPropertyDefinitions.propertySubscriptionsOptOut);

                if (!context.connection.CheckRefresh(ierror, context, tenant.massMailing))
                    return false;
                foreach (var list in tenant.massMailing.listsByID.ItemsSortedByName())
                    {
                    if (!context.connection.CheckRefresh(ierror, context, list))
                        return false;
                    if (!list.isShownMyAccount)
                        continue;

                    if (!LoadMembership(ierror, context))
                        return false;

                    // A list is offered when it shares a segment with the contact's membership, or
                    // when the contact is already subscribed to it.
                    if (!list.segmentIDs.HasIntersection(segmentIDs) && !subscriptions.Has(list.listID))
                        continue;

                    MyAccount.MyAccountSubscriptionList result1 = new MyAccount.MyAccountSubscriptionList();
                    result1.listID = list.listID;
                    result1.name = list.name;
                    result1.description = list.description;
                    // Shown as on the list only when subscribed and not opted out.
                    result1.isOnList = subscriptions.Has(list.listID) && !optouts.Has(list.listID);
                    result.lists.Add(result1);
                    }
                foreach (var campaign in tenant.massMailing.campaignsByID.ItemsSortedByName())
                    {
                    if (!context.connection.CheckRefresh(ierror, context, campaign))
                        return false;
                    if (!campaign.isShownMyAccount)
                        continue;
                    if (!LoadMembership(ierror, context))
                        return false;

                    // Campaigns are stored with a "campaign-" prefix, so campaign 7 is matched as
                    // "campaign-7".
                    if (!campaign.segmentIDs.HasIntersection(segmentIDs) && !subscriptions.Has("campaign-" + campaign.campaignID))
                        continue;

                    MyAccount.MyAccountSubscriptionList result1 = new MyAccount.MyAccountSubscriptionList();
                    result1.listID = "campaign-" + campaign.campaignID;
                    result1.name = campaign.name;
                    result1.description = campaign.description;
                    result1.isOnList = subscriptions.Has(result1.listID) && !optouts.Has(result1.listID);
                    result.campaigns.Add(result1);
                    }

                // Articles the contact is subscribed to, each given its topic display path.
                Interaction.List subscribedArticles = new Interaction.List();
                if (!tenant.massMailing.GetSubscribedArticles(this, subscribedArticles, ierror, context))
                    return false;
                foreach (var subscribedArticle in subscribedArticles.Values)
                    {
                    MyAccount.MyAccountSubscribedArticleList result1 = new MyAccount.MyAccountSubscribedArticleList();
                    result1.articleID = subscribedArticle.interactionID;
                    if (!context.tenant.topics.GetTopicDisplayPath(subscribedArticle.topicID, ref result1.topicName, ierror, context))
                        return false;
                    result1.subject = subscribedArticle.composition.subject;
                    result.articles.Add(result1);
                    }

                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Replaces the contact's subscriptions with those in details. Every list and campaign not
        /// requested becomes an opted-out one, and article subscriptions not requested are dropped.
        /// All user errors are raised before the two SetProperty calls.
        /// </summary>
        public bool SetSubscriptions(MyAccount.MyAccountSetSubscriptionsParameter details, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameSetSubscriptions);
            try
                {
                // Null details or null ID lists count as empty, which opts out of every eligible
                // list and campaign and drops every article subscription.
                details = Pointer.KeepNotNull(details);
                details.listIDs = Pointer.KeepNotNull(details.listIDs);
                details.campaignIDs = Pointer.KeepNotNull(details.campaignIDs);
                details.articleIDs = Pointer.KeepNotNull(details.articleIDs);

                Tenant tenant = contacts.tenant;
                if (!context.connection.CheckRefresh(ierror, context, tenant.massMailing, properties, tenant.contactPropertyDefinitions))
                    return false;
                StringSet subscriptions = properties.GetValueStringSet(tenant.contactPropertyDefinitions.propertySubscriptions);
                StringSet optouts = properties.GetValueStringSet(tenant.contactPropertyDefinitions.propertySubscriptionsOptOut);

                // Tracks the requested list IDs for the opt-out pass below.
                StringSet hadOurSubscription = new StringSet();
                foreach (string listID in details.listIDs)
                    {
                    // Check validity of listids.
                    MassMailingList list = tenant.massMailing.listsByID.Get(listID);
                    if (!context.connection.CheckRefresh(ierror, context, list))
                        return false;
                    if (list == null || !list.isShownMyAccount)
                        return ierror.UserError(context, "Invalid list ID specified: {0}", listID);
                    if (!context.connection.CheckRefresh(ierror, context, list))
                        return false;
                    if (!LoadMembership(ierror, context))
                        return false;
                    // A list is accepted only if visible and either sharing a segment with the
                    // contact or already subscribed; anything else gets the same message as an
                    // unknown ID.
                    if (!list.segmentIDs.HasIntersection(segmentIDs) && !subscriptions.Has(listID))
                        return ierror.UserError(context, "Invalid list ID specified: {0}", listID);

                    hadOurSubscription.Add(listID);
                    subscriptions.Add(listID);
                    optouts.Remove(listID);
                    }

                // Every visible, eligible list that was not requested is opted out; its
                // subscription value stays.
                foreach (var list in tenant.massMailing.listsByID.Values)
                    {
                    if (!context.connection.CheckRefresh(ierror, context, list))
                        return false;
                    if (!LoadMembership(ierror, context))
                        return false;

                    if (!list.isShownMyAccount)
                        continue;
                    if (!list.segmentIDs.HasIntersection(segmentIDs) && !subscriptions.Has(list.listID))
                        continue;

                    // Example: eligible lists L1 and L2 with only L1 requested give L1 subscribed
                    // and not opted out, and L2 opted out.
                    bool weWantedToHaveOne = hadOurSubscription.Has(list.listID);
                    if (!weWantedToHaveOne)
                        optouts.Add(list.listID);
                    }

                // Holds campaign IDs without the prefix, as campaignsByID is keyed; the
                // subscription values use the prefixed form.
                StringSet addedCampaignSubscriptions = new StringSet();
                foreach (string campaignID in details.campaignIDs)
                    {
                    // Check validity of campaign ids.
                    string properCampaignID = campaignID;
                    // Both forms are accepted: "7" and "campaign-7" become properCampaignID
                    // "campaign-7" and theCampaignID "7".
                    if (!properCampaignID.StartsWith("campaign-"))
                        properCampaignID = "campaign-" + properCampaignID;
                    string theCampaignID = properCampaignID.Substring("campaign-".Length);

                    MassMailingCampaign campaign = tenant.massMailing.campaignsByID.Get(theCampaignID);
                    if (campaign == null || !campaign.isShownMyAccount)
                        return ierror.UserError(context, "Invalid campaign ID specified: {0}", properCampaignID);
                    if (!context.connection.CheckRefresh(ierror, context, campaign))
                        return false;
                    if (!LoadMembership(ierror, context))
                        return false;
                    if (!campaign.segmentIDs.HasIntersection(segmentIDs) && !subscriptions.Has(properCampaignID))
                        return ierror.UserError(context, "Invalid campaign ID specified: {0}", properCampaignID);

                    addedCampaignSubscriptions.Add(theCampaignID);
                    subscriptions.Add(properCampaignID);
                    optouts.Remove(properCampaignID);
                    }

                foreach (var campaign in tenant.massMailing.campaignsByID.Values)
                    {
                    if (!context.connection.CheckRefresh(ierror, context, campaign))
                        return false;
                    if (!LoadMembership(ierror, context))
                        return false;

                    if (!campaign.isShownMyAccount)
                        continue;
                    if (!campaign.segmentIDs.HasIntersection(segmentIDs) && !subscriptions.Has("campaign-" + campaign.campaignID))
                        continue;

                    bool weWantedToHaveOne = addedCampaignSubscriptions.Has(campaign.campaignID);
                    if (!weWantedToHaveOne)
                        optouts.Add("campaign-" + campaign.campaignID);
                    }

                // Articles can only be kept, not added: a requested article must already be among
                // the subscriptions.
                StringSet validArticleIDs = new StringSet();
                foreach (string articleID in details.articleIDs)
                    {
                    // Check validity of article ids.
                    string proper = articleID;
                    if (!proper.StartsWith("article-"))
                        proper = "article-" + proper;
                    // Example: "42" becomes "article-42", which must already be stored.
                    if (!subscriptions.Has(proper))
                        return ierror.UserError(context, "Invalid article ID specified: {0}", proper);
                    validArticleIDs.Add(proper);
                    }
                // Every stored article subscription missing from the request is removed.
                foreach (string subscription in subscriptions.Items)
                    if (subscription.StartsWith("article-"))
                        if (!validArticleIDs.Has(subscription))
                            subscriptions.Remove(subscription);

                // Store the new values.
                if (!properties.SetProperty(this, tenant.contactPropertyDefinitions.propertySubscriptions, subscriptions, ierror, context))
                    return false;
                // Opt-outs are saved after subscriptions; a failure between the two leaves only
                // the first saved.
                if (!properties.SetProperty(this, tenant.contactPropertyDefinitions.propertySubscriptionsOptOut, optouts, ierror, context))
                    return false;

                // ContactJoin runs for every requested campaign after both properties are saved,
                // whether or not it was subscribed before.
                foreach (string campaignID in addedCampaignSubscriptions.Values)
                    if (!tenant.massMailing.campaignsByID.Get(campaignID).ContactJoin(this, ierror, context))
                        return false;
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// A null contact is not an agent; otherwise the contact is refreshed and is an agent when
        /// it has agentInfo.
        /// </summary>
        public static bool IsAgent(Contact contact, ref bool isAgent, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameIsAgent);
            try
                {
                if (contact == null)
                    isAgent = false;
                else
                    {
                    if (!context.connection.CheckRefresh(ierror, context, contact))
                        return false;
                    isAgent = contact.agentInfo != null;
                    }
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Adds the contact's membership segments to the caller's set, loading them first if
        /// needed.
        /// </summary>
        public bool GetMembershipList(StringSet segmentIDs, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameGetMembershipList);
            try
                {
                if (!LoadMembership(ierror, context))
                    return false;
                segmentIDs.Add(this.segmentIDs);
                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }

        /// <summary>
        /// Staff-side view of one list; unlike the account-page result it reports visibility and
        /// the subscribed and opted-out flags separately.
        /// </summary>
        public class CustomerInfoSubscriptionList
            {
            public string listID;
            public string name;
            public string description;
            public bool isShownMyAccount;
            public bool isOnList;
            public bool isOptedOut;
            }
        public class CustomerInfoSubscriptionCampaign
            {
            public string campaignID;
            public string name;
            public string description;
            public bool isShownMyAccount;
            public bool isOnList;
            public bool isOptedOut;
            }
        public class CustomerInfoSubscribedArticleList
            {
            public string articleID;
            public string topicName;
            public string subject;
            }
        /// <summary>
        /// XML result: each item is serialized as a repeated list, campaign or article element.
        /// </summary>
        public class CustomerInfoGetSubscriptionsResult
            {
            [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "list")]
            public List<CustomerInfoSubscriptionList> lists = new List<CustomerInfoSubscriptionList>();
            [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "campaign")]
            public List<CustomerInfoSubscriptionCampaign> campaigns = new List<CustomerInfoSubscriptionCampaign>();
            [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "article")]
            public List<CustomerInfoSubscribedArticleList> articles = new List<CustomerInfoSubscribedArticleList>();
            }
        /// <summary>
        /// XML parameter with repeated listID, optoutID and articleID elements.
        /// </summary>
        public class CustomerInfoSetSubscriptionsParameter
            {
            [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "listID")]
            public List<string> listIDs = new List<string>();
            [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "optoutID")]
            public List<string> optoutIDs = new List<string>();
            [System.Xml.Serialization.XmlElement(IsNullable = false, ElementName = "articleID")]
            public List<string> articleIDs = new List<string>();
            }

        /// <summary>
        /// Fills the staff-side subscription view, filtered by the segments the caller may access
        /// rather than by the contact's membership. result must already hold an object; its lists
        /// are appended to.
        /// </summary>
        public bool GetCustInfoSubscriptions(StringSet accessibleSegmentIDs, ref CustomerInfoGetSubscriptionsResult result, IError ierror, Context caller)
            {
            Context context = new Context(caller, ref nameGetCustInfoSubscriptions);
            try
                {
                if (!context.connection.CheckRefresh(ierror, context, this, properties, context.tenant.contactPropertyDefinitions, context.tenant.massMailing))
                    return false;

                StringSet subscriptions = properties.GetValueStringSet(context.tenant.contactPropertyDefinitions.propertySubscriptions);
                StringSet optouts = properties.GetValueStringSet(context.tenant.contactPropertyDefinitions.propertySubscriptionsOptOut);

                foreach (var list in context.tenant.massMailing.listsByID.ItemsSortedByName())
                    {
                    if (!context.connection.CheckRefresh(ierror, context, list))
                        return false;

                    // Lists are filtered by overlap with the accessible segments; isShownMyAccount
                    // does not filter here.
                    if (!accessibleSegmentIDs.HasIntersection(list.segmentIDs))
                        continue;

                    CustomerInfoSubscriptionList result1 = new CustomerInfoSubscriptionList();
                    result1.listID = list.listID;
                    result1.name = list.name;
                    result1.description = list.description;
                    result1.isShownMyAccount = list.isShownMyAccount;
                    // Raw stored flags: a list can be both on and opted out, which
                    // GetSubscriptions would show as not on the list.
                    result1.isOnList = subscriptions.Has(list.listID);
                    result1.isOptedOut = optouts.Has(list.listID);
                    result.lists.Add(result1);
                    }
                foreach (var campaign in context.tenant.massMailing.campaignsByID.ItemsSortedByName())
                    {
                    if (!context.connection.CheckRefresh(ierror, context, campaign))
                        return false;

                    if (!accessibleSegmentIDs.HasIntersection(campaign.segmentIDs))
                        continue;

                    CustomerInfoSubscriptionCampaign result1 = new CustomerInfoSubscriptionCampaign();
                    result1.campaignID = campaign.campaignID;
                    result1.description = campaign.description;
                    result1.name = campaign.name;
                    result1.isShownMyAccount = campaign.isShownMyAccount;
                    // Reported under the bare campaign ID but matched against the stored
                    // "campaign-" value.
                    string campaignValue = "campaign-" + campaign.campaignID;
                    result1.isOnList = subscriptions.Has(campaignValue);
                    result1.isOptedOut = optouts.Has(campaignValue);
                    result.campaigns.Add(result1);
                    }

                Interaction.List subscribedArticles = new Interaction.List();
                if (!context.tenant.massMailing.GetSubscribedArticles(this, subscribedArticles, ierror, context))
                    return false;
                foreach (var subscribedArticle in subscribedArticles.Values)
                    {
                    // Articles outside the accessible segments are skipped.
                    if (!accessibleSegmentIDs.Has(subscribedArticle.segmentID))
                        continue;

                    CustomerInfoSubscribedArticleList newItem = new CustomerInfoSubscribedArticleList();
                    newItem.articleID = subscribedArticle.interactionID;
                    if (!context.tenant.topics.GetTopicDisplayPath(subscribedArticle.topicID, ref newItem.topicName, ierror, context))
                        return false;
                    newItem.subject = subscribedArticle.composition.subject;
                    result.articles.Add(newItem);
                    }

                return true;
                }
            catch (Exception e)
                { return ierror.ExceptionError(context, e); }
            }
        }
    }
