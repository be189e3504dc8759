/*
 * Caches five values per topic ID in lookup tables: name, parent ID, deleted flag, public flag and
 * segment ID. Refresh fills these tables once from a single list query, and _topicIDs stays null
 * until that read completes. Most getters call Refresh first and then index the tables, while
 * LookForTopic builds full Topic objects on demand and keeps them in _topics. CreateTopic,
 * Topic.Modify and Topic.ModifyParent write their changes into these same tables, so the cache
 * stays in step with their database writes. The tree and list builders walk from a segment's root
 * topic to produce sorted lists of topics or IDs, and TopicList turns IDs into serializable rows.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using SolriVan;

//
// Topics contains a list of StringTables that we use to quickly
// get at all of the data that we really need about a topic without
// having to look it up in the db every time.
//

namespace SolriVan.Shared.iService.Objects
{
    /// <summary>
    /// One instance is reached as c.tenant.topics; its public tables are written directly by
    /// Topic.Modify and Topic.ModifyParent, so they are shared state that other classes change.
    /// </summary>
    public class Topics
    {
        //
        // @Values@
        //
        public readonly static string topicNameSpam = "_Spam";
        public readonly static string topicNameUndeliverable = "_Undeliverable";

        private static string nameRefresh;
        private static string nameLoadTopic;
        private static string nameLookForTopic;
        private static string nameLoadTopicList;
        private static string nameValidateTopicIDCustom;
        private static string nameValidateTopicIDGet;
        private static string nameGetTopicName;
        private static string nameGetTopicParentID;
        private static string nameGetTopicChildIDs;
        private static string nameGetTopicIsDeleted;
        private static string nameGetTopicIsPublic;
        private static string nameGetTopicSegmentID;
        private static string nameGetTopicVisibility;
        private static string nameGetTopicTreeVisibility;
        private static string nameGetDisplayPath;
        private static string nameCreateTopic;
        private static string nameTopicsSortedTree;
        private static string nameTopicsIDSortedTree;
        private static string nameTopicsIDs;
        private static string nameTopicsReferencedByAutoResponse;
        private static string nameTopicsReferencedBySkill;
        private static string nameTopicsAskAQuestion;

        //
        // @IRestart@
        //
        public Sample.StringTable<string> _topicNameForID = new Sample.StringTable<string>();
        /// <summary>
        /// Together with the other tables, this is filled in Refresh and CreateTopic for every ID
        /// in _topicIDs. The parent ID is stored as read, so a topic without a parent maps to null.
        /// </summary>
        public Sample.StringTable<string> _topicParentIDForID = new Sample.StringTable<string>();
        public Sample.StringTable<bool> _topicDeletedForID = new Sample.StringTable<bool>();
        public Sample.StringTable<bool> _topicPublicForID = new Sample.StringTable<bool>();
        public Sample.StringTable<string> _topicSegmentIDForID = new Sample.StringTable<string>();

        /// <summary>
        /// Holds full Topic objects, added by LookForTopic after a complete load and by
        /// CreateTopic; unlike the tables, it holds only topics that have been asked for.
        /// </summary>
        public Topic.List _topics = new Topic.List();
        /// <summary>
        /// Null means the topic list has not been read yet; Refresh uses it as its only loaded
        /// flag, and code that reads it calls Refresh first.
        /// </summary>
        public Sample.StringSet _topicIDs;

        //
        // @ITopics@
        //
        public bool Refresh(IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameRefresh);
            try
            {
                // Once the list has been read, later calls return at once; there is no reload
                // here, so later changes reach the tables only through the methods that write them
                // directly.
                if (_topicIDs != null)
                {
                    // Already loaded IDs.
                    return true;
                }

                // Filled locally and assigned only after a full read, so a failed read is retried.
                Sample.StringSet topicIDs = new Sample.StringSet();

                using (var r = SolriVan.Shared.iService.Database.Procedures.iServiceTopicsList.Invoke(
                    c.connection,
                    ierror, c
                ))
                {
                    if (r == null)
                    {
                        return false;
                    }

                    // Each row fills all five tables. If the read fails part way, the entries
                    // already written stay, but _topicIDs remains null, so the next call reads
                    // again and overwrites them.
                    while (r.Read())
                    {
                        string topicID = r.GetString(0);
                        string name = r.GetString(1);
                        // Column 2 is read as nullable, so a topic without a parent stores null as
                        // its parent ID.
                        string parentID = r.GetNullableString(2);
                        bool isDeleted = (bool)r.GetValue(3);
                        bool isPublic = (bool)r.GetValue(4);
                        string segmentID = r.GetString(5);

                        topicIDs.Add(topicID);
                        this._topicNameForID[topicID] = name;
                        this._topicParentIDForID[topicID] = parentID;
                        this._topicDeletedForID[topicID] = isDeleted;
                        this._topicPublicForID[topicID] = isPublic;
                        this._topicSegmentIDForID[topicID] = segmentID;
                    }
                }

                _topicIDs = topicIDs;
                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_LoadTopic@
        //
        public bool LoadTopic(string topicID, ref Topic topic, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameLoadTopic);
            try
            {
                // LookForTopic returns true with topic null both for an empty ID and for an
                // unknown one; this wrapper turns either case into an internal error, so topic is
                // non-null whenever LoadTopic returns true.
                if (LookForTopic(topicID, ref topic, ierror, c) == false)
                {
                    return false;
                }

                if (topic == null)
                {
                    return ierror.InternalError(c, "Invalid topic ID: {0}", topicID);
                }

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_LookForTopic@
        //
        public bool LookForTopic(
            string topicID,
            ref Topic topic,
            IError ierror, Context caller
        )
        {
            Context c = new Context(caller, ref nameLookForTopic);
            try
            {
                // A cached object is returned as is; an ID already in _topics causes no table or
                // database read.
                topic = _topics.Get(topicID);
                if (topic != null)
                {
                    return true;
                }

                if (CompareID.EmptyID(topicID))
                {
                    // It may not exist, because it was intentionally not passed.
                    return true;
                }

                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                // An ID missing from the list is not an error here: returning true with topic null
                // lets the caller decide, as LoadTopic does.
                if (this._topicIDs.Has(topicID) == false)
                {
                    // It doesn't exist as a topic
                    return true;
                }

                // Name, parent, deleted and public come from the tables, and the rest comes from
                // the GetByID query below; isPublic is then set again from that query's row, so
                // the database value wins over the table.
                topic = new Topic();
                topic.topicID = topicID;
                topic.isDeleted = this._topicDeletedForID[topicID];
                topic.name = this._topicNameForID[topicID];
                topic.parentID = this._topicParentIDForID[topicID];
                topic.isPublic = this._topicPublicForID[topicID];

                using (var r = SolriVan.Shared.iService.Database.Procedures.iServiceTopicsGetByID.Invoke(
                    c.connection,
                    CompareID.StringID(topicID),
                    ierror, c
                ))
                {
                    if (r == null)
                    {
                        return false;
                    }

                    // The procedure returns two result sets, one row of topic details followed by
                    // the child topic IDs; an empty first set is reported as an internal error.
                    if (r.Read() == false)
                    {
                        return ierror.InternalError(c, "No data returned from GetByID");
                    }

                    topic.autoResponseID = r.GetNullableString(0);
                    topic.aaqFilterID = r.GetNullableString(1);
                    topic.isPublic = (bool)r.GetValue(2);
                    topic.neverAutoResponse = (bool)r.GetValue(3);
                    topic.agentNotifyID = r.GetNullableString(4);
                    topic.neverAgentNotify = (bool)r.GetValue(5);
                    topic.serviceLevelID = r.GetNullableString(6);
                    // skillIDs and propertyIDs are not filled here and stay null until
                    // Topic.LoadSkills and Topic.LoadProperties run.
                    topic.segmentID = r.GetString(7);

                    if (r.NextResult() == false)
                    {
                        return ierror.InternalError(c, "No child topic data.");
                    }

                    while (r.Read())
                    {
                        topic.childIDs.Add(r.GetString(0));
                    }
                }

                // The topic is added only after both result sets were read, so an early return
                // leaves nothing half-built in _topics.
                this._topics.Add(topic);

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_LoadTopicList@
        //
        public bool LoadTopicList(Sample.StringSet topicIDs, Topic.List topics, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameLoadTopicList);
            try
            {
                // Each ID goes through LoadTopic, so an unknown ID fails the whole call; the loop
                // stops at the first failure, leaving the topics list holding the ones already
                // added.
                foreach (string topicID in topicIDs.Values)
                {
                    Topic topic = null;
                    if (this.LoadTopic(topicID, ref topic, ierror, c) == false)
                    {
                        return false;
                    }

                    topics.Add(topic);
                }

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ValidateTopicID@
        //
        public static bool ValidateTopicID(string topicID, bool allowEmpty, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameValidateTopicIDCustom);
            try
            {
                // An empty ID passes only when allowEmpty is true; with allowEmpty false it falls
                // through to the membership check like any other ID.
                if (CompareID.EmptyID(topicID) && allowEmpty)
                {
                    return true;
                }

                if (c.tenant.topics.Refresh(ierror, c) == false)
                {
                    return false;
                }

                // An ID not in the list is reported as a user error that names the caller through
                // c.UserDescription(), and that call's result is returned.
                if (c.tenant.topics._topicIDs.Has(topicID) == false)
                {
                    return ierror.UserError(c, "{1}: Invalid topic ID '{0}'", topicID, c.UserDescription());
                }

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ValidateTopicID@
        //
        public static bool ValidateTopicID(string topicID, bool allowEmpty, ref Topic topic, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameValidateTopicIDGet);
            try
            {
                // Same early exit as the other overload; topic is left exactly as the caller
                // passed it.
                if (CompareID.EmptyID(topicID) && allowEmpty)
                {
                    return true;
                }

                if (ValidateTopicID(topicID, allowEmpty, ierror, c) == false)
                {
                    return false;
                }

                // A recorded user error stops the call here with true and no topic; without this
                // check, an unknown ID would reach LoadTopic and be reported as an internal error
                // instead.
                if (ierror.HaveUserError())
                {
                    return true;
                }

                if (c.tenant.topics.LoadTopic(topicID, ref topic, ierror, c) == false)
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }

        }

        //
        // @ITopics_GetTopicName@
        //
        public bool GetTopicName(string topicID, ref string name, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetTopicName);
            try
            {
                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                // Reads straight from the table after Refresh, so no Topic object or per-topic
                // query is needed.
                name = this._topicNameForID[topicID];

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_GetTopicParentID@
        //
        public bool GetTopicParentID(string topicID, ref string parentID, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetTopicParentID);
            try
            {
                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                parentID = this._topicParentIDForID[topicID];

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_GetTopicChildIDs@
        //
        public bool GetTopicChildIDs(string parentID, ref string[] childIDs, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetTopicChildIDs);
            try
            {
                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                // KeysOfItem on the parent table yields the IDs whose stored parent is parentID,
                // so the children come from the tables rather than from a loaded Topic's childIDs.
                childIDs = this._topicParentIDForID.KeysOfItem(parentID);

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_GetTopicIsDeleted@
        //
        public bool GetTopicIsDeleted(string topicID, ref bool isDeleted, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetTopicIsDeleted);
            try
            {
                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                isDeleted = this._topicDeletedForID[topicID];

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_GetTopicIsPublic@
        //
        public bool GetTopicIsPublic(string topicID, ref bool isPublic, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetTopicIsPublic);
            try
            {
                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                isPublic = this._topicPublicForID[topicID];

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_GetTopicSegmentID@
        //
        public bool GetTopicSegmentID(string topicID, ref string segmentID, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetTopicSegmentID);
            try
            {
                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                segmentID = this._topicSegmentIDForID[topicID];

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @TopicsGetTopicVisibility@
        // This function returns the visibility of a single topic, not
        // taking the visibility of its children into account.
        //
        public bool GetTopicVisibility(string topicID, ref Topic.Visibility visibility, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetTopicVisibility);
            try
            {
                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                // Deleted is checked before public, so a topic flagged both deleted and public
                // reports DELETED; only a topic that is not deleted can be PUBLIC or PRIVATE.
                if (this._topicDeletedForID[topicID])
                {
                    visibility = Topic.Visibility.DELETED;
                }
                else if (this._topicPublicForID[topicID])
                {
                    visibility = Topic.Visibility.PUBLIC;
                }
                else
                {
                    visibility = Topic.Visibility.PRIVATE;
                }

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @GetTopicTreeVisibility@
        // returns the visibility of a topic.
        // a topic is DELETED if it or any of its ancestors is deleted,
        // otherwise PRIVATE if it or any of its ancestors is not public.
        //
        public bool GetTopicTreeVisibility(string topicID, ref Topic.Visibility visibility, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetTopicTreeVisibility);
            try
            {
                bool tree_private = false;

                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                // Walks from the topic up through its parent IDs until the ID is empty. For
                // example, a public topic under a private parent whose own parent is deleted
                // returns DELETED; if that grandparent is not deleted, the result is PRIVATE.
                string t = topicID;
                while(CompareID.NotEmpty(t))
                {
                    if(this._topicDeletedForID[t])
                    {
                        visibility = Topic.Visibility.DELETED;
                        return true;
                    }

                    // A private ancestor does not stop the walk, because a deleted one further up
                    // must still win.
                    if(!this._topicPublicForID[t])
                    {
                        tree_private = true;
                    }

                    t = this._topicParentIDForID[t];
                }

                if (tree_private)
                {
                    visibility = Topic.Visibility.PRIVATE;
                    return true;
                }

                visibility = Topic.Visibility.PUBLIC;
                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_GetDisplayPath@
        //
        public bool GetTopicDisplayPath(string topicID, ref string displayPath, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameGetDisplayPath);
            try
            {
                // The topic's own name seeds displayPath, and each ancestor name is put in front
                // of it. For example, topic Refunds under Billing in segment Support gives
                // "Support -- Billing -- Refunds".
                if (this.GetTopicName(topicID, ref displayPath, ierror, c) == false)
                {
                    return false;
                }

                string topicParentID = null;
                if (this.GetTopicParentID(topicID, ref topicParentID, ierror, c) == false)
                {
                    return false;
                }

                while (CompareID.NotEmpty(topicParentID))
                {
                    string parentName = null;
                    if (c.tenant.topics.GetTopicName(topicParentID, ref parentName, ierror, c) == false)
                    {
                        return false;
                    }

                    displayPath = parentName + " -- " + displayPath;

                    // topicParentID is both the key and the ref output: the key is copied into the
                    // parameter before the result is written, so each pass moves one level up.
                    if (c.tenant.topics.GetTopicParentID(topicParentID, ref topicParentID, ierror, c) == false)
                    {
                        return false;
                    }
                }

                string segmentID = null;
                // The segment comes from the original topic, not from the last ancestor, and its
                // name is prefixed last.
                if (c.tenant.topics.GetTopicSegmentID(topicID, ref segmentID, ierror, c) == false)
                {
                    return false;
                }

                string segmentName = null;
                if (c.tenant.segments.GetSegmentName(segmentID, ref segmentName, ierror, c) == false)
                {
                    return false;
                }

                displayPath = segmentName + " -- " + displayPath;

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ICreateTopic@
        //
        public bool CreateTopic(string segmentID, string name, string parentID, ref Topic topic, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameCreateTopic);
            try
            {
                // Refresh ensures _topicIDs is non-null before the new ID is added to it further
                // down.
                if(this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                topic = new Topic();
                topic.name = name;
                topic.segmentID = segmentID;
                topic.parentID = parentID;

                // The database assigns the new ID and writes it into topic.topicID through ref; if
                // this call fails, nothing in the cache has changed.
                if (SolriVan.Shared.iService.Database.Procedures.iServiceTopicsAdd.SingleResultString(
                    c.connection,
                    CompareID.StringID(segmentID),
                    name,
                    CompareID.StringID(parentID),
                    ref topic.topicID,
                    ierror, c
                ) == false)
                {
                    return false;
                }

                // Only a parent and a segment that are already cached are updated here; uncached
                // ones are left alone.
                Topic topicParent = c.tenant.topics._topics.Get(parentID);
                if (topicParent != null)
                {
                    topicParent.childIDs.Add(topic.topicID);
                }

                Segment s = c.tenant.segments._segments.Get(segmentID);
                if(s != null)
                {
                    s._topicNameForID[topic.topicID] = name;
                }


                // The new ID is added to _topicIDs and to every lookup table.
                this._topicIDs.Add(topic.topicID);
                // topic.isPublic is never set in this method, so the table records false, the
                // field's default, and the filter in TopicsAskAQuestion excludes the new topic
                // until Topic.Modify changes it.
                this._topicPublicForID[topic.topicID] = topic.isPublic;
                this._topicSegmentIDForID[topic.topicID] = segmentID;
                this._topics.Add(topic);
                this._topicNameForID[topic.topicID] = name;
                this._topicDeletedForID[topic.topicID] = false;
                this._topicParentIDForID[topic.topicID] = parentID;

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_TopicsSortedTree@
        //
        public bool TopicsSortedTree(
            string segmentID,
            Sample.Array.Filter<Topic> filter,
            ref List<Topic> topics,
            IError ierror,
            Context caller
        )
        {
            Context c = new Context(caller, ref nameTopicsSortedTree);
            try
            {
                Segment s = null;
                // The segment supplies rootTopicID, and the tree starts from that root loaded as a
                // full Topic object.
                if(c.tenant.segments.LoadSegment(segmentID, ref s, ierror, c) == false)
                {
                    return false;
                }

                Topic topicRoot = null;
                if(this.LoadTopic(s.rootTopicID, ref topicRoot, ierror, c) == false)
                {
                    return false;
                }

                // Sample.Array.Tree receives the root, the output list, a delegate that yields
                // each parent's children, and the caller's filter.
                if(Sample.Array.Tree<Topic>
                (
                    topicRoot,
                    ref topics,
                    delegate (Topic parent, ref Topic[] children)
                    {
                        Topic.List topics0 = new Topic.List();
                        // Children come from the parent's childIDs, each loaded through LoadTopic,
                        // which queries the database for any topic not yet in _topics; they are
                        // then sorted by name.
                        if(this.LoadTopicList(parent.childIDs, topics0, ierror, c) == false)
                        {
                            return false;
                        }

                        children = topics0.ItemsSortedByName();
                        return true;
                    },
                    filter
                ) == false)
                {
                    return false;
                }

                return true;
            }
            catch(System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_TopicsIDSortedTree@
        //
        public bool TopicsIDSortedTree(
            string segmentID,
            Sample.Array.Filter<string> filter,
            ref List<string> topicIDs,
            IError ierror,
            Context caller
        )
        {
            Context c = new Context(caller, ref nameTopicsIDSortedTree);

            try
            {
                Segment s = null;
                if (c.tenant.segments.LoadSegment(segmentID, ref s, ierror, c) == false)
                {
                    return false;
                }

                // Refresh is needed because both delegates below index the tables directly, and no
                // Topic objects are loaded for this tree.
                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                if(Sample.Array.TreeSorted<string>
                (
                    s.rootTopicID,
                    ref topicIDs,
                    delegate (string parentID, ref string[] childIDs )
                    {
                        childIDs = this._topicParentIDForID.KeysOfItem(parentID);
                        return true;
                    },
                    delegate (string localTopicID, string remoteTopicID)
                    {
                        // String.Compare with ignoreCase true orders siblings by name regardless
                        // of case: alpha sorts before Beta, and abc and ABC compare equal.
                        return String.Compare (_topicNameForID[localTopicID], _topicNameForID[remoteTopicID], true);
                    },
                    filter
                ) == false)
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }

        }

        //
        // @ITopics_TopicsIDs@
        //
        public bool TopicsIDs(
            Sample.Array.Filter<string> filter,
            ref List<string> topicIDs,
            IError ierror, Context caller
        )
        {
            Context c = new Context(caller, ref nameTopicsIDs);
            try
            {
                if (this.Refresh(ierror, c) == false)
                {
                    return false;
                }

                // IDs are appended to the caller's list without clearing it. A null filter
                // includes every ID, and a filter that returns false ends the whole call with
                // false.
                foreach (string topicID in this._topicIDs.Values)
                {
                    bool include = true;
                    if (filter != null)
                    {
                        if (filter(topicID, ref include) == false)
                        {
                            return false;
                        }
                    }

                    if (include)
                    {
                        topicIDs.Add(topicID);
                    }
                }

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_ThatReferenceAA@
        //
        public bool ThatReferenceAutoResponse(string responseID, Sample.StringSet topicIDs, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameTopicsReferencedByAutoResponse);
            try
            {
                List<string> ids_ = new List<string>();
                // The IDs this procedure returns for the response are added to the caller's set,
                // which may already hold entries; the cache is neither read nor changed.
                if (SolriVan.Shared.iService.Database.Procedures.iServiceAutoResponsesDeleteEffectTopics.ArrayOfStrings(
                    c.connection,
                    CompareID.StringID(responseID),
                    ref ids_,
                    ierror, c
                ) == false)
                {
                    return false;
                }

                topicIDs.Add(ids_);
                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_ThatReferenceSkill@
        //
        public bool ThatReferenceSkill(string skillID, Sample.StringSet topicIDs, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameTopicsReferencedBySkill);
            try
            {
                List<string> ids = new List<string>();
                // Same pattern for a skill: the returned IDs are added to the caller's set, and
                // the cache is not touched.
                if (SolriVan.Shared.iService.Database.Procedures.iServiceSkillsDeleteEffectTopics.ArrayOfStrings(
                    c.connection,
                    CompareID.StringID(skillID),
                    ref ids,
                    ierror, c
                ) == false)
                {
                    return false;
                }

                topicIDs.Add(ids);
                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @ITopics_TopicsAskAQuestion@
        //
        public bool TopicsAskAQuestion(string websiteID, TopicsGetAllResult result, IError ierror, Context caller)
        {
            Context c = new Context(caller, ref nameTopicsAskAQuestion);

            try
            {
                Website w = null;
                // The website supplies the segment IDs to scan; a failed load ends the call before
                // any topic work.
                if (c.tenant.websites.LoadWebsite(websiteID, ref w, ierror, c) == false)
                {
                    return false;
                }

                List<string> topicIDs = new List<string>();
                // Refresh must run before the filter delegate below indexes the deleted and public
                // tables.
                if (Refresh(ierror, c) == false)
                {
                    return false;
                }

                List<string> segmentIDs = new List<string>();
                // Segments are visited in the order SegmentIDsSorted gives, and each segment's
                // topics are appended to the single topicIDs list, so the result groups topics by
                // segment in that order.
                if (c.tenant.segments.SegmentIDsSorted(w.segmentIDs.Values, ref segmentIDs, ierror, c) == false)
                {
                    return false;
                }

                foreach (var segmentID in segmentIDs)
                {
                    bool isStandard = false;
                    if (c.tenant.segments.GetSegmentIsStandard(segmentID, ref isStandard, ierror, c) == false)
                    {
                        return false;
                    }

                    // Segments that are not standard contribute no topics.
                    if (isStandard)
                    {
                        // don't need tree visibility, because we'll do a proper tree traversal
                        // and it will exclude segments that are hidden higher up the tree.
                        if (TopicsIDSortedTree
                        (
                            segmentID,
                            delegate (string topicID, ref bool include)
                            {
                                // A topic passes only when its own flags say it is not deleted and
                                // is public.
                                include = 
                                   _topicDeletedForID[topicID] == false
                                && _topicPublicForID[topicID] == true;
                                    return true;
                            },
                            ref topicIDs,
                            ierror, c
                        )
                        == false)
                        {
                            return false;
                        }
                    }
                }

                // The collected IDs become rows in result.topics, each carrying its tree
                // visibility and segment name.
                if (TopicsList.TopicList
                (
                    topicIDs,
                    result.topics, ierror, c
                ) == false)
                {
                    return false;
                }

                return true;
            }
            catch (System.Exception exn)
            {
                return ierror.ExceptionError(c, exn);
            }
        }

        //
        // @topic.list@
        //
        public class TopicsList
        {
            /// <summary>
            /// Each instance is one flat row per topic, filled by TopicList and serialized inside
            /// TopicsGetAllResult.
            /// </summary>
            public string topicID;
            public string name;
            public string parentID;
            public bool isDeleted;
            public string visibility;
            public string segmentID;
            public string segmentName;

            private static string nameTopicListIDs;

            //
            // @TopicList@
            //
            public static bool TopicList(
                IEnumerable<string> topicIDs,
                List<TopicsList> result,
                IError ierror, Context
                caller
            )
            {
                Context c = new Context(caller, ref nameTopicListIDs);
                try
                {
                    // This static helper works through the tenant's Topics instance and refreshes
                    // it before indexing its tables.
                    Topics topics = c.tenant.topics;
                    if (topics.Refresh(ierror, c) == false)
                    {
                        return false;
                    }

                    foreach (string topicID in topicIDs)
                    {
                        // The row is added to result before its fields are set.
                        TopicsList i = new TopicsList();
                        result.Add(i);

                        i.name = topics._topicNameForID[topicID];
                        i.topicID = topicID;
                        i.parentID = topics._topicParentIDForID[topicID];
                        i.isDeleted = topics._topicDeletedForID[topicID];

                        // GetTopicTreeVisibility overwrites this initial value when it succeeds.
                        Topic.Visibility visibility = Topic.Visibility.DELETED;
                        if (topics.GetTopicTreeVisibility(
                            topicID, ref visibility,
                            ierror, c
                        ) == false)
                        {
                            return false;
                        }
                        // The row holds the tree result lower-cased, so PUBLIC becomes "public". A
                        // topic that is not deleted but sits under a deleted parent gets isDeleted
                        // false and visibility "deleted".
                        i.visibility = visibility.ToString().ToLower();

                        i.segmentID = topics._topicSegmentIDForID[topicID];
                        // The segment name is written straight into the row through ref.
                        if (c.tenant.segments.GetSegmentName(i.segmentID, ref i.segmentName, ierror, c) == false)
                        {
                            return false;
                        }
                    }

                    return true;
                }
                catch (System.Exception exn)
                {
                    return ierror.ExceptionError(c, exn);
                }
            }
        }

        //
        // @TopicsGetAllResult@
        //
        public class TopicsGetAllResult
        {
            /// <summary>
            /// With XmlElement on the list, XmlSerializer writes each row as its own element named
            /// topic directly inside the result, with no wrapping list element.
            /// </summary>
            [XmlElement(IsNullable = false, ElementName = "topic")]
            public List<TopicsList> topics = new List<TopicsList>();
        }

        //
        // @TopicsGetByIDResult@
        //
        public class TopicsGetByIDResult
        {
            /// <summary>
            /// Holds a single topic's full details; skills and properties are plain ID lists.
            /// </summary>
            public string segmentID;
            public string name;
            public string parentID;
            public string autoResponseID;
            public bool neverAutoResponse;
            public string agentNotifyID;
            public bool neverAgentNotify;
            public string askAQuestionFilterID;
            public string visibility;
            public string serviceLevelID;

            /// <summary>
            /// Each skill ID is serialized as a repeated element named skill, and each property ID
            /// below as one named propertyDefinition, with no wrapping element.
            /// </summary>
            [XmlElement(IsNullable = false, ElementName = "skill")]
            public List<string> skills = new List<string>();

            [XmlElement(IsNullable = false, ElementName = "propertyDefinition")]
            public List<string> properties = new List<string>();
        }
    }
}
