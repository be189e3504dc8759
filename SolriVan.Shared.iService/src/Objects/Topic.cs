/*
 * Holds one topic's fields and the operations that change it. Each operation writes to the
 * database through a stored procedure first and changes in-memory state only after that call
 * succeeds. Skills and properties load lazily into sets that stay null until LoadSkills or
 * LoadProperties has run, and the add and remove methods expect those sets to exist. Modify and
 * ModifyParent also write the new values into the tenant-wide Topics lookup tables and into cached
 * parent topics, so readers of those tables see the change without a reload. Every method returns
 * false on failure and hands exceptions to ierror.ExceptionError.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

using SolriVan;

//
// topicID - unique ID
// segmentID - segment in which this topicID lives
//
// name - mutable
// parentID - mutable
// agentNotify - mutable, if empty and not neverAgentNotify, use Segment.defaultResponseIDAgentNotify
// isDeleted - mutable, if true, topic is marked deleted
// isPublic - mutable, if not true, topic is hidden
// skillIDs - mutable, skills of the topic
//

namespace SolriVan.Shared.iService.Objects
{
    /// <summary>
    /// A topic is built by Topics.LookForTopic or Topics.CreateTopic, which fill its scalar fields
    /// and childIDs and then add the object to the tenant's _topics list, so changes made through
    /// these methods are seen by later lookups of the same ID.
    /// </summary>
    public class Topic
    {
        public string topicID;
        public string segmentID;
        public string parentID;

        public string name;
        public string autoResponseID;
        public bool neverAutoResponse;
        public string agentNotifyID;
        public bool neverAgentNotify;
        public string aaqFilterID;

        /// <summary>
        /// Defaults to false, so a topic made by Topics.CreateTopic, which never sets it, starts
        /// out not deleted.
        /// </summary>
        public bool isDeleted = false;
        public bool isPublic;

        /// <summary>
        /// Null until LoadSkills has read it; AddSkill and RemoveSkill use this set directly, so
        /// LoadSkills must have succeeded before either is called.
        /// </summary>
        public Sample.StringSet skillIDs;
        /// <summary>
        /// Null until LoadProperties has read it; AddProperty and RemoveProperty depend on it the
        /// same way.
        /// </summary>
        public Sample.StringSet propertyIDs;

        /// <summary>
        /// Always allocated, unlike the two sets above; filled from the second result set in
        /// Topics.LookForTopic and kept current on cached parents by ModifyParent and
        /// Topics.CreateTopic.
        /// </summary>
        public Sample.StringSet childIDs = new Sample.StringSet();

        public string serviceLevelID;

        /// <summary>
        /// Each of these statics is passed by ref to the Context built at the start of the method
        /// with the matching name.
        /// </summary>
        private static string nameLoadSkills;
        private static string nameLoadProperties;
        private static string nameModify;
        private static string nameModifyParent;
        private static string nameAddSkill;
        private static string nameRemoveSkill;
        private static string nameAddProperty;
        private static string nameRemoveProperty;
        private static string nameGetAgentNotifyOrDefault;

        //
        // @ILoadSkills@
        //
        public bool LoadSkills(IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameLoadSkills);
            try
            {
                // A non-null set is treated as complete, so a second call does no database work;
                // an empty set from a topic with no skills also counts as loaded.
                if (skillIDs != null)
                {
                    // Already loaded skills.
                    return true;
                }

                // Filled locally and assigned only after a full read, so a failed read is retried.
                Sample.StringSet loadedSkillIDs = new Sample.StringSet();

                using (var r = SolriVan.Shared.iService.Database.Procedures.iServiceTopicsSkillsGet.Invoke(
                    c.connection,
                    CompareID.StringID(this),
                    ierror, c
                ))
                {
                    // A null reader means the procedure call already failed, so false is returned
                    // and skillIDs stays null.
                    if (r == null)
                    {
                        return false;
                    }

                    while (r.Read())
                    {
                        loadedSkillIDs.Add(r.GetString(0));
                    }
                }

                skillIDs = loadedSkillIDs;
                return true;
            }
            catch (System.Exception exn)
            {
                // Any exception goes to ierror.ExceptionError with this method's context, and its
                // result becomes the return value.
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ILoadProperties@
        //
        public bool LoadProperties(IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameLoadProperties);
            try
            {
                // Same rule as LoadSkills: a non-null set means loaded, so the query runs at most
                // once after a successful read.
                if (propertyIDs != null)
                {
                    // Already loaded properties
                    return true;
                }

                // Filled locally and assigned only after a full read, so a failed read is retried.
                Sample.StringSet loadedPropertyIDs = new Sample.StringSet();

                using (var r = SolriVan.Shared.iService.Database.Procedures.iServiceTopicsPropertiesGet.Invoke(
                    c.connection,
                    CompareID.StringID(this),
                    ierror, c
                ))
                {
                    if (r == null)
                    {
                        return false;
                    }

                    while (r.Read())
                    {
                        loadedPropertyIDs.Add(r.GetString(0));
                    }
                }

                propertyIDs = loadedPropertyIDs;
                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @IModify@
        //
        public bool Modify
        (
            string name,
            string autoResponseID,
            bool neverAutoResponse,
            string agentNotifyID,
            bool neverAgentNotify,
            string aaqFilterID,
            bool isDeleted,
            bool isPublic,
            string serviceLevelID,
            IError ierror, Context caller
        )
        {
            Context c = new Context(caller, ref nameModify);
            try
            {
                // The topic row is written first; if that fails nothing else runs, and neither
                // this object nor the lookup tables change.
                if (SolriVan.Shared.iService.Database.Procedures.iServiceTopicsModify.
                    NoResult
                    (
                        c.connection,
                        CompareID.StringID (this),
                        name,
                        CompareID.StringID (autoResponseID),
                        neverAutoResponse,
                        CompareID.StringID (agentNotifyID),
                        neverAgentNotify,
                        CompareID.StringID (aaqFilterID),
                        isDeleted,
                        isPublic,
                        CompareID.StringID (serviceLevelID),
                        ierror,
                        c
                    )
                    == false
                )
                {
                    return false;
                }

                // The tenant's cached statuses are checked for refresh before their statusQueued
                // and statusUnassigned IDs are read below.
                if(c.connection.CheckRefresh(ierror, c, new SolriVan.Shared.Database.CachedData[] { c.tenant.statuses }) == false)
                {
                    return false;
                }

                // The service-level update runs once per status, queued first and then unassigned;
                // if the second call fails, false is returned with the in-memory fields unchanged,
                // even though the earlier database calls have already run.
                if(SolriVan.Shared.iService.Database.Procedures.iServiceServiceLevelsUpdateTopic.
                        NoResult
                        (
                            c.connection,
                            CompareID.StringID (this),
                            CompareID.StringID (c.tenant.statuses.statusQueued),
                            ierror,
                            c
                        )
                        == false
                )
                {
                    return false;
                }

                if(SolriVan.Shared.iService.Database.Procedures.iServiceServiceLevelsUpdateTopic.
                        NoResult
                        (
                            c.connection,
                            CompareID.StringID (this),
                            CompareID.StringID(c.tenant.statuses.statusUnassigned),
                            ierror,
                            c
                        )
                        == false
                )
                {
                    return false;
                }

                // Fields are copied only after all three database calls have succeeded.
                this.name = name;
                this.autoResponseID = autoResponseID;
                this.neverAutoResponse = neverAutoResponse;
                this.agentNotifyID = agentNotifyID;
                this.neverAgentNotify = neverAgentNotify;
                this.aaqFilterID = aaqFilterID;
                this.isDeleted = isDeleted;
                this.isPublic = isPublic;
                this.serviceLevelID = serviceLevelID;

                // The Topics lookup tables are updated under topicID so that getters reading them
                // agree with this object; segment and parent entries are not touched here, and the
                // parent changes only through ModifyParent.
                c.tenant.topics._topicNameForID[topicID] = this.name;
                c.tenant.topics._topicPublicForID[topicID] = this.isPublic;
                c.tenant.topics._topicDeletedForID[topicID] = this.isDeleted;

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @IModifyParent@
        //
        public bool ModifyParent(string parentID, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameModifyParent);
            try
            {
                // The parent is set in the database first; on failure the cached tree is left as
                // it was.
                if (SolriVan.Shared.iService.Database.Procedures.iServiceTopicsSetParent.NoResult(
                    c.connection,
                    CompareID.StringID(topicID),
                    CompareID.StringID(parentID),
                    ierror, c
                ) == false)
                {
                    return false;
                }

                // The old parent is read from this.parentID before that field is overwritten. Only
                // a parent already in the _topics cache has its childIDs adjusted; an uncached
                // parent reads its children from the database when LookForTopic loads it.
                Topic pOld = c.tenant.topics._topics.Get(this.parentID);
                if (pOld != null)
                {
                    pOld.childIDs.Remove(topicID);
                }

                this.parentID = parentID;

                Topic pNew = c.tenant.topics._topics.Get(this.parentID);
                if (pNew != null)
                {
                    pNew.childIDs.Add(topicID);
                }

                // _topicParentIDForID also drives GetTopicChildIDs and the ID tree, so it must
                // change together with the cached objects.
                c.tenant.topics._topicParentIDForID[topicID] = this.parentID;

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @IAddSkill@
        //
        public bool AddSkill(string skillID, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameAddSkill);
            try
            {
                // The link is added in the database before the in-memory set; skillIDs must
                // already be loaded, because this method does not load it.
                if (SolriVan.Shared.iService.Database.Procedures.iServiceTopicsSkillsAdd.NoResult(
                    c.connection,
                    CompareID.StringID(this),
                    CompareID.StringID(skillID),
                    ierror, c
                ) == false)
                {
                    return false;
                }

                skillIDs.Add(skillID);

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @IRemoveSkill@
        //
        public bool RemoveSkill(string skillID, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameRemoveSkill);
            try
            {
                // Removal follows the same order as AddSkill: database first, then the loaded set.
                if (SolriVan.Shared.iService.Database.Procedures.iServiceTopicsSkillsRemove.NoResult(
                    c.connection,
                    CompareID.StringID(this),
                    CompareID.StringID(skillID),
                    ierror, c
                ) == false)
                {
                    return false;
                }

                skillIDs.Remove(skillID);

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @IAddProperty@
        //
        public bool AddProperty(string propertyID, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameAddProperty);
            try
            {
                // Same order for properties; propertyIDs must already have been filled by
                // LoadProperties.
                if (SolriVan.Shared.iService.Database.Procedures.iServiceTopicsPropertiesAdd.NoResult(
                    c.connection,
                    CompareID.StringID(this),
                    CompareID.StringID(propertyID),
                    ierror, c
                ) == false)
                {
                    return false;
                }

                propertyIDs.Add(propertyID);

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @IRemoveProperty@
        //
        public bool RemoveProperty(string propertyID, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameRemoveProperty);
            try
            {
                // Mirrors AddProperty: the database row goes first, and the loaded set changes
                // only on success.
                if (SolriVan.Shared.iService.Database.Procedures.iServiceTopicsPropertiesRemove.NoResult(
                    c.connection,
                    CompareID.StringID(this),
                    CompareID.StringID(propertyID),
                    ierror, c
                ) == false)
                {
                    return false;
                }

                propertyIDs.Remove(propertyID);

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @IGetAgentNotifyOrDefault@
        //
        public bool GetAgentNotifyOrDefault(ref AutoResponse agentNotify, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetAgentNotifyOrDefault);
            try
            {
                // The topic's own notify ID is the starting point, and only an empty one with
                // neverAgentNotify false is replaced by the segment default. For example, an empty
                // ID with neverAgentNotify true is passed on empty, while a non-empty ID is used
                // even when neverAgentNotify is true.
                string id = this.agentNotifyID;

                // If no id, and the topic isn't flagged not to have one, get the segment's default
                if (CompareID.EmptyID(id) && !this.neverAgentNotify)
                {
                    Segment s = null;

                    // Any failure to load the segment ends the call with false before s is read.
                    if (c.tenant.segments.LoadSegment(this.segmentID, ref s, ierror, c) == false)
                    {
                        return false;
                    }

                    id = s.defaultResponseIDAgentNotify;
                }

                // Whichever ID was chosen, the lookup writes its result to agentNotify through
                // ref, and its return value becomes this method's result.
                return c.tenant.autoResponses.LookForAutoResponse(id, ref agentNotify, ierror, c);
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }

        }

        //
        // @topic.[List]@
        //
        public class List : ByIDList<Topic>
        {
            /// <summary>
            /// Supplies topicID as the ID and name as the name that the ByIDList base works with.
            /// </summary>
            override public string GetID(Topic obj)
            {
                return obj.topicID;
            }
            override public string GetName(Topic obj)
            {
                return obj.name;
            }
        }

        //
        // @topic.Visibility@
        //
        public enum Visibility { DELETED, PUBLIC, PRIVATE };
    }
}
