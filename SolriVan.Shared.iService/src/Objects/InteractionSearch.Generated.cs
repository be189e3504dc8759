/*
 * Runs interaction searches against the database and turns procedure output into Row objects. A
 * SearchParam holds a list of AND-ed OrGroups of Parts. SearchResults.ComputeResult first tries
 * RunSpecial, which answers a few fixed query shapes with one dedicated procedure. Otherwise it
 * creates temporary tables, computes access for a website or searcher, and runs one procedure per
 * Part through PerformSearchSinglePart, reading a count after each group. ReadSearchResults then
 * reads a fixed sequence of result sets from one Invocation into a Row.List, joining tags,
 * subjects, contact names, topic names, ratings and properties onto rows by interaction ID.
 * InteractionSearch.Search is the entry point and hands the parameters to the SearcherParameter
 * built in the constructor.
 */
namespace SolriVan.Shared.iService.Objects
{
    using System;
    using System.Collections.Generic;

    using SolriVan;
    using SolriVan.Shared.Database;
    using static SolriVan.Shared.iService.Database.Procedures;

    public partial class InteractionSearch
    {
        public Interactions interactions;
        private static string nameReadSearchResults;
        private static string nameSearch;

        /// <summary>
        /// This object and its searcherParameter keep the same Interactions owner.
        /// PerformSearchSinglePart later reaches the tenant statuses through cache.interactions, so
        /// the owner is dereferenced whenever a search needs statuses.
        /// </summary>
        public InteractionSearch(Interactions owner)
        {
            this.interactions = owner;
            this.searcherParameter = new SearcherParameter(owner);
        }
    }
    public partial class InteractionSearch
    {
        public InteractionSearch.SearcherParameter searcherParameter;

        /// <summary>
        /// Hands the request to searcherParameter.FindResult, inherited from CachedResult.Cache,
        /// which fills results. A false from it is passed through unchanged. An exception is
        /// reported through ierror.ExceptionError, and that call's return value becomes the result.
        /// </summary>
        public bool Search(SearchParam param, ref SearchResults results, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameSearch);
            try
            {
                if (!searcherParameter.FindResult(param, ref results, ierror, context))
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Reads the result sets of one procedure call in a fixed order: base rows, tags, email
        /// subjects, composition subjects, question emails, contact logins, first names, last
        /// names, topic names, find-answers ratings, external forwards, chat times, and optionally
        /// two property sets. Each set after the first must be present, otherwise an InternalError
        /// is returned. ComputeResult and several RunSpecial procedures all feed their invocation
        /// here, so each of them has to return its sets in this order.
        /// </summary>
        public static bool ReadSearchResults(Invocation invocation, Row.List rows, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameReadSearchResults);
            try
            {
                // A null invocation returns false here without calling ierror.
                if (invocation == null)
                    return false;

                // These indexes map contact and topic IDs to every row that refers to them. The
                // later name and topic sets are keyed by contact or topic rather than by
                // interaction, so each of their values can then be applied to all matching rows at
                // once.
                Sample.MultiList<string, Row> rowsByCustomer = new Sample.MultiList<string, Row>();
                Sample.MultiList<string, Row> rowsByAssigned = new Sample.MultiList<string, Row>();
                Sample.MultiList<string, Row> rowsByResolver = new Sample.MultiList<string, Row>();
                Sample.MultiList<string, Row> rowsByTopic = new Sample.MultiList<string, Row>();
                // Gathers one Name per contact ID across the login, first-name and last-name sets,
                // built up through GetName.
                Sample.Hashtable<string, Name> names = new Sample.Hashtable<string, Name>();

                while (invocation.Read())
                {
                    string interactionID = invocation.GetString(0);
                    // An interaction already in rows is skipped, whether it came from an earlier
                    // row of this set or from the list passed in. The first occurrence wins, and
                    // no second Row is created or indexed.
                    if (rows.Get(interactionID) != null)
                        continue;
                    Row row = new Row();
                    row.interactionID = interactionID;
                    // A value that is not a DateTime makes this cast throw, and the catch below
                    // turns that into ExceptionError.
                    row.timeStamp = (DateTime)invocation.GetValue(1);
                    row.statusID = invocation.GetString(2);
                    row.topicID = invocation.GetString(3);
                    rowsByTopic.Add(row.topicID, row);
                    row.typeID = invocation.GetString(4);
                    // Customer, assignee and resolver are nullable. Only non-null IDs are indexed,
                    // so rows without them receive no contact name later.
                    row.customerID = invocation.GetNullableString(5);
                    if (row.customerID != null)
                        rowsByCustomer.Add(row.customerID, row);
                    string assignedToID = invocation.GetNullableString(6);
                    row.assignedToID = assignedToID;
                    if (assignedToID != null)
                        rowsByAssigned.Add(assignedToID, row);
                    row.resolvedByID = invocation.GetNullableString(7);
                    if (row.resolvedByID != null)
                        rowsByResolver.Add(row.resolvedByID, row);
                    row.resolvedTime = invocation.GetNullableValue<DateTime>(8);
                    row.segmentID = invocation.GetString(9);
                    row.threadID = invocation.GetString(10);
                    rows.Add(row);
                }

                // Moves to the tag set. A missing set is an InternalError rather than an empty
                // result, and the same rule holds for each set that follows.
                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No tag data found.");
                while (invocation.Read())
                {
                    string interactionID = invocation.GetString(0);
                    Row row = rows.Get(interactionID);
                    // Every later set may only name interactions from the first set. An unknown ID
                    // aborts the whole read with an error instead of being skipped.
                    if (row == null)
                        return ierror.InternalError(context, "Invalid interaction ID returned in tag data: {0}", interactionID);
                    row.tags.Add(invocation.GetString(1));
                }

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No email data found.");
                while (invocation.Read())
                {
                    string interactionID = invocation.GetString(0);
                    Row row = rows.Get(interactionID);
                    if (row == null)
                        return ierror.InternalError(context, "Invalid interaction ID returned in email data: {0}", interactionID);
                    // subject keeps the stored text. subjectRaw receives the same text and then
                    // has its prefixes removed in place by RemovePrefixes. A failure there stops
                    // the read.
                    row.subject = row.subjectRaw = invocation.GetNullableString(1);
                    row.customerEmail = invocation.GetNullableString(2);
                    if (!MessageParse.Subject.RemovePrefixes(ref row.subjectRaw, ierror, context))
                        return false;
                }

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No composition data found.");
                while (invocation.Read())
                {
                    string interactionID = invocation.GetString(0);
                    Row row = rows.Get(interactionID);
                    if (row == null)
                        return ierror.InternalError(context, "Invalid interaction ID returned in composition data: {0}", interactionID);
                    // The composition subject is combined through KeepNotNull with any subject
                    // already set from the email data. subjectRaw is recomputed from the combined
                    // value and has its prefixes removed again.
                    row.subject = row.subjectRaw = Sample.Pointer.KeepNotNull(row.subject, invocation.GetNullableString(1));
                    if (!MessageParse.Subject.RemovePrefixes(ref row.subjectRaw, ierror, context))
                        return false;
                }

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No question data found.");
                while (invocation.Read())
                {
                    string interactionID = invocation.GetString(0);
                    Row row = rows.Get(interactionID);
                    if (row == null)
                        return ierror.InternalError(context, "Invalid interaction ID returned in question data: {0}", interactionID);
                    // The question set can supply a customer email, combined through KeepNotNull
                    // with any email from the email set.
                    row.customerEmail = Sample.Pointer.KeepNotNull(row.customerEmail, invocation.GetNullableString(1));
                }

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No contact email data found.");
                while (invocation.Read())
                {
                    // The contact sets are keyed by contact ID, not interaction ID. Their values
                    // are therefore stored in names and only copied to rows once all three contact
                    // sets have been read.
                    string contactID = invocation.GetString(0);
                    string login = invocation.GetString(1);
                    string loginType = invocation.GetString(2);
                    Name name = GetName(names, contactID);
                    // A contact may have several logins. The stored login is replaced when none is
                    // set yet, or when the new login's type has a lower LoginRank, so the
                    // lowest-ranked type wins. Example: with ranks 2 then 1, the second login
                    // replaces the first; with ranks 1 then 2, it does not.
                    if (CompareID.EmptyID(name.login) || BestEmails.LoginRank(loginType) < BestEmails.LoginRank(name.type))
                    {
                        name.login = login;
                        name.type = loginType;
                    }
                }

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No contact first name data found.");
                while (invocation.Read())
                {
                    string contactID = invocation.GetString(0);
                    string first = invocation.GetString(1);
                    // GetName creates the Name on demand. A contact that appears only in a name
                    // set still gets an entry, with a null login.
                    GetName(names, contactID).first = first;
                }

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No contact last name data found.");
                while (invocation.Read())
                {
                    string contactID = invocation.GetString(0);
                    string last = invocation.GetString(1);
                    GetName(names, contactID).last = last;
                }

                // Runs only after all three contact sets have been read, so each Name is complete.
                // One contact can be the customer on one row and the assignee on another, so both
                // display forms are built; they differ only in the Customer or Agent label passed
                // to ContactName.
                foreach (Name name in names.Values)
                {
                    string customerName = Contact.ContactName(name.contactID, name.login, name.first, (string)null, name.last, "Customer", "");
                    string agentName = Contact.ContactName(name.contactID, name.login, name.first, (string)null, name.last, "Agent", "");
                    foreach (Row row in rowsByCustomer.Get(name.contactID))
                    {
                        row.customerName = customerName;
                        // Overwrites the customer email taken from the email and question sets
                        // with the contact's chosen login. That login is null when the contact had
                        // no login row.
                        row.customerEmail = name.login;
                    }
                    foreach (Row row in rowsByAssigned.Get(name.contactID))
                    {
                        row.assignedToID = name.contactID;
                        // The assignee's name goes into operatorName. Resolver names below are
                        // combined with it through String.NotNull, so this loop has to run first.
                        row.operatorName = agentName;
                    }
                    foreach (Row row in rowsByResolver.Get(name.contactID))
                    {
                        row.resolvedByID = name.contactID;
                        row.operatorName = SolriVan.String.NotNull(row.operatorName, agentName);
                    }
                }

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No topic name data found.");
                while (invocation.Read())
                {
                    string topicID = invocation.GetString(0);
                    string topicName = invocation.GetNullableString(1);
                    // Each topic name is applied to every row with that topic, using the index
                    // built in the first loop.
                    foreach (Row row in rowsByTopic.Get(topicID))
                        row.topicName = topicName;
                }

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No find answers data found.");
                while (invocation.Read())
                {
                    // Find-answers fields are set only for rows listed in this set; all other rows
                    // keep false and zero.
                    Row row = rows.Get(invocation.GetString(0));
                    row.isFindAnswers = true;
                    row.findAnswersViewCount = (int)invocation.GetValue(1);
                    int rating1 = (int)invocation.GetValue(2);
                    int rating2 = (int)invocation.GetValue(3);
                    int rating3 = (int)invocation.GetValue(4);
                    int rating4 = (int)invocation.GetValue(5);
                    int rating5 = (int)invocation.GetValue(6);
                    // Columns 2 to 6 are weighted 1 to 5 and summed as the rating count. The
                    // rating is their weighted mean. Math.Max keeps the divisor at least one, so
                    // with no ratings the result is 0 rather than NaN. Example: counts 1, 0, 0, 2,
                    // 3 give 6 ratings and (1 + 8 + 15) / 6 = 4.
                    row.findAnswersRatingCount = rating1 + rating2 + rating3 + rating4 + rating5;
                    row.findAnswersRating = (rating1 + rating2 * 2 + rating3 * 3 + rating4 * 4 + rating5 * 5) / Math.Max(1f, (float)row.findAnswersRatingCount);
                    row.findAnswersIsPublic = (bool)invocation.GetValue(7);
                }

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No forward to external data found.");
                // Rows listed here are flagged as forwarded externally; all others stay false.
                while (invocation.Read())
                    rows.Get(invocation.GetString(0)).isForwardExternal = true;

                if (!invocation.NextResult())
                    return ierror.InternalError(context, "No chat data found.");
                while (invocation.Read())
                {
                    string interactionID = invocation.GetString(0);
                    // receivedTime stays null for rows not listed here and for rows with a null
                    // value.
                    rows.Get(interactionID).receivedTime = invocation.GetNullableValue<DateTime>(1);
                }

                // The property sets are optional. With no further set, the method still succeeds
                // and properties stays null on every row. When the sets are present, every row
                // first gets an empty list, because ReadPropertyValues adds to current.properties
                // without creating it. The second property set must then follow.
                if (invocation.NextResult())
                {
                    foreach (Row row in rows.Items)
                        row.properties = new List<Properties.SetProperty>();

                    ReadPropertyValues(invocation, rows);

                    if (!invocation.NextResult())
                        return ierror.InternalError(context, "No thread root property data.");

                    // Values from the thread root set are appended to the same lists. A row can
                    // therefore hold entries from both sets, possibly under the same property ID.
                    ReadPropertyValues(invocation, rows);
                }
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Returns the Name for contactID, adding a new one with only contactID set when the table
        /// has none. A missing key is detected by the indexer returning null.
        /// </summary>
        private static Name GetName(Sample.Hashtable<string, Name> names, string contactID)
        {
            Name name = names[contactID];
            if (name == null)
            {
                name = new Name();
                name.contactID = contactID;
                names.Add(contactID, name);
            }
            return name;
        }

        /// <summary>
        /// Groups consecutive result rows into SetProperty entries. A new target row is looked up
        /// when the interaction ID changes, and a new SetProperty is added when the property ID
        /// changes; each result row becomes one PropertyValue. Example: rows (1,A), (1,A), (1,B),
        /// (2,A) give interaction 1 property A with two values and B with one, and interaction 2
        /// property A with one. If A reappeared after B for interaction 1, a second A entry would
        /// be added.
        /// </summary>
        private static void ReadPropertyValues(Invocation invocation, Row.List rows)
        {
            Row current = null;
            Properties.SetProperty currentProperty = null;
            while (invocation.Read())
            {
                string interactionID = invocation.GetString(0);
                string propertyID = invocation.GetString(1);
                string text = invocation.GetNullableString(2);
                DateTime? date1 = invocation.GetNullableValue<DateTime>(3);
                DateTime? date2 = invocation.GetNullableValue<DateTime>(4);
                int? number = invocation.GetNullableValue<int>(5);
                decimal? amount = invocation.GetNullableValue<decimal>(6);
                string valueID = invocation.GetNullableString(7);
                if (current == null || CompareID.DiffID(current.interactionID, interactionID))
                {
                    current = rows.Get(interactionID);
                    // Clearing currentProperty forces a new SetProperty for the new interaction,
                    // even when its property ID matches the previous row's.
                    currentProperty = null;
                }
                if (currentProperty == null || CompareID.DiffID(currentProperty.propertyID, propertyID))
                {
                    currentProperty = new Properties.SetProperty();
                    currentProperty.propertyID = propertyID;
                    current.properties.Add(currentProperty);
                }
                currentProperty.values.Add(new Properties.PropertyValue(valueID, text, date1, date2, number, amount));
            }
        }

        /// <summary>
        /// One search hit. Fields beyond the first-set columns are filled by the later result sets
        /// of ReadSearchResults. Rows from the PrioritizedIDs path carry only interactionID.
        /// </summary>
        public class Row : IComparable<Row>
        {
            public string interactionID;
            public string subject;
            public string subjectRaw;
            public string customerID;
            public string customerName;
            public string customerEmail;
            public DateTime timeStamp;
            public DateTime? receivedTime;
            public DateTime? resolvedTime;
            public string resolvedByID;
            public string statusID;
            public string typeID;
            public string assignedToID;
            public string operatorName;
            public string topicID;
            public string topicName;
            public string segmentID;
            public string threadID;
            public bool isFindAnswers;
            public bool isForwardExternal;
            public int findAnswersViewCount;
            public float findAnswersRating;
            public int findAnswersRatingCount;
            public bool findAnswersIsPublic;
            /// <summary>
            /// Stays null unless the optional property sets were read.
            /// </summary>
            public List<Properties.SetProperty> properties;
            public Sample.StringSet tags = new Sample.StringSet();

            public override string ToString()
            {
                return interactionID;
            }

            /// <summary>
            /// Orders rows by timeStamp alone, so rows with equal time stamps compare as equal.
            /// </summary>
            public int CompareTo(Row other)
            {
                return timeStamp.CompareTo(other.timeStamp);
            }

            /// <summary>
            /// Keys rows by interactionID. Get returns null for an unknown ID, which
            /// ReadSearchResults relies on to skip duplicates and reject unknown IDs.
            /// </summary>
            public class List : ByIDList<Row>
            {
                public override string GetID(Row obj)
                {
                    return obj.interactionID;
                }
            }
        }

        /// <summary>
        /// Collects one contact's login, login type and names from separate result sets before they
        /// are formatted.
        /// </summary>
        private class Name
        {
            public string contactID;
            public string login;
            public string type;
            public string first;
            public string last;
        }

        /// <summary>
        /// Result of one search. totalCount comes from the And procedure or from a RunSpecial
        /// count. rows is filled only by Full and PrioritizedIDs searches.
        /// </summary>
        public class SearchResults : CachedResult.Result<SearchResults, SearchParam, SearcherParameter>
        {
            public int totalCount;
            public Row.List rows = new Row.List();
            private static string nameComputeResult;
            private static string namePerformSearchSinglePart;
            private static string nameRunSpecial;

            /// <summary>
            /// Builds the result in steps on one connection. It refreshes interaction types, tries
            /// RunSpecial, creates temporary tables and computes access. It then runs every Part of
            /// every group, and finally fetches rows, runs cleanup, or reads prioritized IDs
            /// according to param.type. When RunSpecial sets done, none of the later steps run.
            /// </summary>
            public override bool ComputeResult(SearcherParameter cache, SearchParam param, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameComputeResult);
                try
                {
                    // rows is replaced at the start, so rows from an earlier computation are
                    // dropped.
                    rows = new Row.List();
                    if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { context.tenant.interactionTypes }))
                        return false;

                    bool done = false;
                    if (!RunSpecial(param, ref done, ierror, context))
                        return false;
                    if (done)
                        return true;

                    // The # prefix makes these SQL Server local temporary tables, which exist only
                    // for this connection's session. They are created before the access, part, And
                    // and results procedure calls that follow on the same connection.
                    if (!context.connection.NonQueryCommand("CREATE TABLE #access ( [segmentID] [int] )\r\n                              CREATE TABLE #AllIDs ( [interactionID] [int] )\r\n                              CREATE TABLE #PartIDs ( [interactionID] [int] )\r\n                              CREATE TABLE #haveskills ( [skillID] [int] )", false, ierror, context))
                        return false;

                    // A websiteID takes precedence over the searcher, and only one access
                    // computation runs. Skills are computed only for a searcher. With neither set,
                    // no access procedure is called.
                    if (CompareID.NotEmpty(param.websiteID))
                    {
                        if (!iService_SubComputeAccessWebsite.NoResult(context.connection, CompareID.StringID(param.websiteID), ierror, context))
                            return false;
                    }
                    else if (param.searcher != null)
                    {
                        if (!iService_SubComputeAccess.NoResult(context.connection, CompareID.StringID(param.searcher), ierror, context))
                            return false;
                        if (!iService_SubComputeSkills.NoResult(context.connection, CompareID.StringID(param.searcher), ierror, context))
                            return false;
                    }

                    // Groups run in order. Within a group, every Part runs its procedure with
                    // combineResults false for the first group and true for later groups. After
                    // each group, the And procedure writes a count into totalCount, and the loop
                    // stops once that count is below one. Example: with three groups and a count
                    // of 0 after the second, the third never runs. With no groups, totalCount
                    // keeps its previous value.
                    for (int groupIndex = 0; groupIndex < param.andGroups.Count; groupIndex++)
                    {
                        foreach (SearchParam.Part part in param.andGroups[groupIndex].parts)
                        {
                            if (!PerformSearchSinglePart(cache, part, groupIndex > 0, param.searcher, ierror, context))
                                return false;
                        }
                        totalCount = 0;
                        if (!iService_SubInteractionSearchAnd.SingleResultInteger(context.connection, ref totalCount, ierror, context))
                            return false;
                        if (totalCount < 1)
                            break;
                    }

                    // Full reads the complete result sets into rows. Count only runs the cleanup
                    // procedure and keeps totalCount. PrioritizedIDs builds rows holding only
                    // interaction IDs. Any other value returns true without further calls.
                    if (param.type == SearchParam.SearchType.Full)
                    {
                        using (Invocation invocation = iService_SubInteractionSearchResults.Invoke(context.connection, ierror, context))
                        {
                            if (invocation == null)
                                return false;
                            if (!InteractionSearch.ReadSearchResults(invocation, rows, ierror, context))
                                return false;
                        }
                    }
                    else if (param.type == SearchParam.SearchType.Count)
                    {
                        if (!iService_SubInteractionSearchResultsCleanup.NoResult(context.connection, ierror, context))
                            return false;
                    }
                    else if (param.type == SearchParam.SearchType.PrioritizedIDs)
                    {
                        using (Invocation invocation = iService_SubInteractionSearchResultsPriorityIds.Invoke(context.connection, ierror, context))
                        {
                            if (invocation == null)
                                return false;
                            while (invocation.Read())
                            {
                                Row row = new Row();
                                row.interactionID = invocation.GetString(0);
                                rows.Add(row);
                            }
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    return ierror.ExceptionError(context, ex);
                }
            }

            /// <summary>
            /// Runs the procedure for one Part. propertyID selects the filter: each known keyword
            /// maps to its own procedure, and any other integer value is treated as a custom
            /// property ID. Several keywords need likeClause to be an integer ID. When no branch
            /// applies, the method returns true without calling any procedure.
            /// </summary>
            private bool PerformSearchSinglePart(SearcherParameter cache, SearchParam.Part field, bool combineResults, Contact searcher, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref namePerformSearchSinglePart);
                try
                {
                    bool isAll = Compare.Comp(field.propertyID, "all");
                    bool isSubject = Compare.Comp(field.propertyID, "subject");
                    bool isAttachmentName = Compare.Comp(field.propertyID, "attachment-name");
                    bool isBody = Compare.Comp(field.propertyID, "body");
                    bool isNote = Compare.Comp(field.propertyID, "note");
                    bool isID = Compare.Comp(field.propertyID, "ID");
                    bool isSegment = Compare.Comp(field.propertyID, "segment");
                    bool isResolve = Compare.Comp(field.propertyID, "resolve");
                    bool isAssign = Compare.Comp(field.propertyID, "assign");
                    bool isUnresolvedTopic = Compare.Comp(field.propertyID, "unresolved-topic");
                    bool isUnresolvedCustomer = Compare.Comp(field.propertyID, "unresolved-customer");
                    bool isTopic = Compare.Comp(field.propertyID, "topic");
                    bool isStatus = Compare.Comp(field.propertyID, "status");
                    bool isType = Compare.Comp(field.propertyID, "type");
                    bool isUnresolvedAll = Compare.Comp(field.propertyID, "unresolved-all");
                    bool isInbox = Compare.Comp(field.propertyID, "inbox");
                    bool isCanGetNext = Compare.Comp(field.propertyID, "can-get-next");
                    bool isCanChatAnswer = Compare.Comp(field.propertyID, "can-chat-answer");
                    bool isCanGetApprove = Compare.Comp(field.propertyID, "can-get-approve");
                    bool isCanHandle = Compare.Comp(field.propertyID, "can-handle");
                    bool isFindAnswer = Compare.Comp(field.propertyID, "find-answer");
                    bool isNotFindAnswers = Compare.Comp(field.propertyID, "not-findanswers");
                    bool isToThreads = Compare.Comp(field.propertyID, "->threads");
                    bool isOwnerLogin = Compare.Comp(field.propertyID, "ownerlogin");
                    bool isOwnerID = Compare.Comp(field.propertyID, "ownerid");
                    // A custom property search applies only when propertyID matches none of the
                    // keywords above.
                    bool isCustomProperty = !isAll && !isSubject && !isAttachmentName && !isBody && !isNote && !isID && !isSegment && !isResolve && !isAssign
                        && !isUnresolvedTopic && !isUnresolvedCustomer && !isUnresolvedAll && !isInbox && !isTopic && !isStatus && !isCanGetNext
                        && !isCanGetApprove && !isCanChatAnswer && !isCanHandle && !isFindAnswer && !isNotFindAnswers && !isToThreads && !isOwnerLogin
                        && !isOwnerID && !isType;

                    int number;
                    // It also has to parse as an integer. Example: "42" searches property 42,
                    // while an unknown word such as "color" selects no branch, so the part runs no
                    // procedure.
                    if (!int.TryParse(field.propertyID, out number))
                        isCustomProperty = false;
                    // These filters take an ID in likeClause. A non-integer value, such as status
                    // "open", switches them off, so no procedure is called for that part.
                    // unresolved-all, ownerlogin and the text searches are unaffected.
                    if (!int.TryParse(Sample.Pointer.KeepNotNull(field.likeClause), out number))
                    {
                        isResolve = false;
                        isAssign = false;
                        isUnresolvedTopic = false;
                        isUnresolvedCustomer = false;
                        isTopic = false;
                        isStatus = false;
                        isInbox = false;
                        isFindAnswer = false;
                        isOwnerID = false;
                    }

                    // The text-style searches pass likeClause unchanged, together with the part's
                    // time range and combineResults.
                    if (isAll && !iServiceInteractionsPropertiesSearchAll.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isBody && !iServiceInteractionsSearchBody.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isNote && !iServiceInteractionsSearchNote.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isSubject && !iServiceInteractionsSearchSubject.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isAttachmentName && !iServiceInteractionsSearchAttachmentName.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isCustomProperty && !iServiceInteractionsPropertiesSearch.NoResult(context.connection, CompareID.StringID(field.propertyID), field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isID && !iServiceInteractionsSearchID.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isSegment && !iServiceInteractionsSearchSegment.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    // Resolve and assign convert likeClause into an ID with CompareID.StringID
                    // before the call.
                    if (isResolve && !iServiceInteractionsSearchResolved.NoResult(context.connection, CompareID.StringID(field.likeClause), field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isAssign && !iServiceInteractionsSearchAssigned.NoResult(context.connection, CompareID.StringID(field.likeClause), field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;

                    // The unresolved searches need the tenant's unassigned and queued statuses, so
                    // statuses is refreshed first. At most one of the three branches runs.
                    if (isUnresolvedAll || isUnresolvedTopic || isUnresolvedCustomer)
                    {
                        Statuses statuses = cache.interactions.tenant.statuses;
                        if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { statuses }))
                            return false;
                        if (isUnresolvedAll)
                        {
                            if (!iServiceInteractionsSearchUnansweredAll.NoResult(context.connection, CompareID.StringID(statuses.statusUnassigned), CompareID.StringID(statuses.statusQueued), field.timeStart, field.timeEnd, combineResults, ierror, context))
                                return false;
                        }
                        else if (isUnresolvedTopic)
                        {
                            if (!iServiceInteractionsSearchUnansweredTopic.NoResult(context.connection, CompareID.StringID(field.likeClause), CompareID.StringID(statuses.statusUnassigned), CompareID.StringID(statuses.statusQueued), field.timeStart, field.timeEnd, combineResults, ierror, context))
                                return false;
                        }
                        else if (isUnresolvedCustomer && !iServiceInteractionsSearchCustomerIDOfStatus.NoResult(context.connection, CompareID.StringID(field.likeClause), CompareID.StringID(statuses.statusUnassigned), CompareID.StringID(statuses.statusQueued), field.timeStart, field.timeEnd, combineResults, ierror, context))
                        {
                            return false;
                        }
                    }

                    if (isTopic && !iServiceInteractionsSearchTopic.NoResult(context.connection, CompareID.StringID(field.likeClause), field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isStatus && !iServiceInteractionsSearchStatus.NoResult(context.connection, CompareID.StringID(field.likeClause), field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isType && !iServiceInteractionsSearchType.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    // inbox passes the searcher's ID together with the ID in likeClause.
                    if (isInbox && !iServiceInteractionsSearchInbox.NoResult(context.connection, CompareID.StringID(searcher), CompareID.StringID(field.likeClause), field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;

                    // The can-* searches use a fixed status and pass no time range or
                    // combineResults. can-get-next and can-chat-answer share one procedure, with
                    // the unassigned and chat-waiting status respectively. can-get-approve uses
                    // the pending status. can-handle also passes the searcher.
                    if (isCanGetNext)
                    {
                        Statuses statuses = cache.interactions.tenant.statuses;
                        if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { statuses }))
                            return false;
                        if (!iServiceInteractionsSearchCanGet.NoResult(context.connection, CompareID.StringID(statuses.statusUnassigned), ierror, context))
                            return false;
                    }
                    if (isCanChatAnswer)
                    {
                        Statuses statuses = cache.interactions.tenant.statuses;
                        if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { statuses }))
                            return false;
                        if (!iServiceInteractionsSearchCanGet.NoResult(context.connection, CompareID.StringID(statuses.statusChatWaiting), ierror, context))
                            return false;
                    }
                    if (isCanGetApprove)
                    {
                        Statuses statuses = cache.interactions.tenant.statuses;
                        if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { statuses }))
                            return false;
                        if (!iServiceInteractionsSearchCanApprove.NoResult(context.connection, CompareID.StringID(statuses.statusPending), ierror, context))
                            return false;
                    }
                    if (isCanHandle)
                    {
                        Statuses statuses = cache.interactions.tenant.statuses;
                        if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { statuses }))
                            return false;
                        if (!iServiceInteractionsSearchCanHandle.NoResult(context.connection, CompareID.StringID(searcher), CompareID.StringID(statuses.statusUnassigned), CompareID.StringID(statuses.statusQueued), ierror, context))
                            return false;
                    }
                    // find-answer searches the topic ID in likeClause together with the
                    // private-note status.
                    if (isFindAnswer)
                    {
                        Statuses statuses = cache.interactions.tenant.statuses;
                        if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { statuses }))
                            return false;
                        if (!iServiceInteractionsSearchFindAnswersTopic.NoResult(context.connection, CompareID.StringID(field.likeClause), CompareID.StringID(statuses.statusPrivateNote), field.timeStart, field.timeEnd, combineResults, ierror, context))
                            return false;
                    }

                    if (isNotFindAnswers && !iServiceInteractionsSearchQuestionsAnswers.NoResult(context.connection, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    // ->threads passes no filter values at all.
                    if (isToThreads && !iServiceInteractionsSearchTransformToThreads.NoResult(context.connection, ierror, context))
                        return false;
                    if (isOwnerLogin && !iServiceInteractionsSearchOwnerLogin.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    if (isOwnerID && !iServiceInteractionsSearchOwnerID.NoResult(context.connection, field.likeClause, field.timeStart, field.timeEnd, combineResults, ierror, context))
                        return false;
                    return true;
                }
                catch (Exception ex)
                {
                    return ierror.ExceptionError(context, ex);
                }
            }

            /// <summary>
            /// True only when the last group holds exactly one part whose property ID is
            /// not-findanswers; an empty group list gives false. RunSpecial uses it to allow that
            /// trailing group on the owner-notes shapes.
            /// </summary>
            private static bool NotFindAnswerIsLast(SearchParam param)
            {
                if (param.andGroups.Count <= 0)
                    return false;
                SearchParam.OrGroup last = param.andGroups[param.andGroups.Count - 1];
                return last.parts.Count == 1 && CompareID.SameID(last.parts[0].propertyID, "not-findanswers");
            }

            /// <summary>
            /// Recognises a few query shapes and answers each with one dedicated procedure, setting
            /// done so ComputeResult skips the general path. Every shape needs a searcher. The
            /// can-* shape needs a Count search and the others a Full search. If no shape matches,
            /// the method returns true with done unchanged.
            /// </summary>
            public bool RunSpecial(SearchParam param, ref bool done, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameRunSpecial);
                try
                {
                    if (param.searcher != null && param.andGroups.Count == 1 && param.andGroups[0].parts.Count == 1)
                    {
                        string propertyID = param.andGroups[0].parts[0].propertyID;
                        // For the inbox shape, the procedure returns the total count in its first
                        // set, followed by the row sets that ReadSearchResults expects.
                        if (Compare.Comp(propertyID, "inbox") && param.type == SearchParam.SearchType.Full)
                        {
                            done = true;
                            string searcherID = param.searcher.contactID;
                            using (Invocation invocation = iServiceInteractionsSearchCompleteInbox.Invoke(context.connection, CompareID.StringID(searcherID), ierror, context))
                            {
                                if (invocation == null)
                                    return false;
                                if (!invocation.Read())
                                    return false;
                                totalCount = (int)invocation.GetValue(0);
                                if (!invocation.NextResult())
                                    return ierror.InternalError(context, "No rows results found.");
                                if (!InteractionSearch.ReadSearchResults(invocation, rows, ierror, context))
                                    return false;
                            }
                            return true;
                        }
                        // Counts for can-get-next, can-chat-answer or can-get-approve. The status
                        // comes from the property: can-get-next uses unassigned, can-chat-answer
                        // uses chat-waiting, and can-get-approve uses pending. Only totalCount is
                        // filled, and rows stay empty.
                        if (Compare.CompOr(propertyID, new string[] { "can-get-next", "can-chat-answer", "can-get-approve" }) && param.type == SearchParam.SearchType.Count)
                        {
                            done = true;
                            // Statuses are refreshed before their IDs are read.
                            if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { context.tenant.statuses }))
                                return false;
                            string searcherID = param.searcher.contactID;
                            string statusID = Compare.Comp(propertyID, "can-get-next") ? context.tenant.statuses.statusUnassigned.statusID
                                : Compare.Comp(propertyID, "can-chat-answer") ? context.tenant.statuses.statusChatWaiting.statusID
                                : context.tenant.statuses.statusPending.statusID;
                            using (Invocation invocation = iServiceInteractionsSearchCompleteCanGet.Invoke(context.connection, CompareID.StringID(searcherID), CompareID.StringID(statusID), ierror, context))
                            {
                                if (invocation == null)
                                    return false;
                                if (!invocation.Read())
                                    return false;
                                totalCount = (int)invocation.GetValue(0);
                            }
                            return true;
                        }
                    }

                    // A single group of two status parts goes to one procedure, once both values
                    // are known status IDs. An unknown status is a user error. done is already
                    // true at that point, so ComputeResult also ends with that error.
                    if (param.searcher != null && param.type == SearchParam.SearchType.Full && param.andGroups.Count == 1 && param.andGroups[0].parts.Count == 2
                        && CompareID.SameID(param.andGroups[0].parts[0].propertyID, "status")
                        && CompareID.SameID(param.andGroups[0].parts[1].propertyID, "status"))
                    {
                        done = true;
                        string searcherID = param.searcher.contactID;
                        string status1 = SolriVan.String.NotNull(param.andGroups[0].parts[0].likeClause);
                        string status2 = SolriVan.String.NotNull(param.andGroups[0].parts[1].likeClause);
                        if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { context.tenant.statuses }))
                            return false;
                        if (context.tenant.statuses.statusByID.Get(status1) == null || context.tenant.statuses.statusByID.Get(status2) == null)
                            return ierror.UserError(context, "Invalid interaction status for search: {0}, {1}", status1, status2);
                        using (Invocation invocation = iServiceInteractionsSearchCompleteManageMessage.Invoke(context.connection, CompareID.StringID(searcherID), CompareID.StringID(status1), CompareID.StringID(status2), ierror, context))
                        {
                            if (invocation == null)
                                return false;
                            if (!InteractionSearch.ReadSearchResults(invocation, rows, ierror, context))
                                return false;
                        }
                        return true;
                    }

                    // The same shape with three status parts, using the three-status procedure.
                    if (param.searcher != null && param.type == SearchParam.SearchType.Full && param.andGroups.Count == 1 && param.andGroups[0].parts.Count == 3
                        && CompareID.SameID(param.andGroups[0].parts[0].propertyID, "status")
                        && CompareID.SameID(param.andGroups[0].parts[1].propertyID, "status")
                        && CompareID.SameID(param.andGroups[0].parts[2].propertyID, "status"))
                    {
                        done = true;
                        string searcherID = param.searcher.contactID;
                        string status1 = SolriVan.String.NotNull(param.andGroups[0].parts[0].likeClause);
                        string status2 = SolriVan.String.NotNull(param.andGroups[0].parts[1].likeClause);
                        string status3 = SolriVan.String.NotNull(param.andGroups[0].parts[2].likeClause);
                        if (!context.connection.CheckRefresh(ierror, context, new CachedData[] { context.tenant.statuses }))
                            return false;
                        if (context.tenant.statuses.statusByID.Get(status1) == null || context.tenant.statuses.statusByID.Get(status2) == null
                            || context.tenant.statuses.statusByID.Get(status3) == null)
                            return ierror.UserError(context, "Invalid interaction status for search: {0}, {1}, {2}", status1, status2, status3);
                        using (Invocation invocation = iServiceInteractionsSearchCompleteManageMessage8.Invoke(context.connection, CompareID.StringID(searcherID), CompareID.StringID(status1), CompareID.StringID(status2), CompareID.StringID(status3), ierror, context))
                        {
                            if (invocation == null)
                                return false;
                            if (!InteractionSearch.ReadSearchResults(invocation, rows, ierror, context))
                                return false;
                        }
                        return true;
                    }

                    // Owner-notes shape: an ownerlogin group followed by a group of two type
                    // parts, optionally with a trailing not-findanswers group that is not passed
                    // on. && binds tighter than ||, so this means three groups ending in
                    // not-findanswers, or exactly two groups.
                    if (param.searcher != null && param.type == SearchParam.SearchType.Full && (param.andGroups.Count == 3 && NotFindAnswerIsLast(param) || param.andGroups.Count == 2))
                    {
                        if (param.andGroups[0].parts.Count == 1 && CompareID.SameID(param.andGroups[0].parts[0].propertyID, "ownerlogin")
                            && param.andGroups[1].parts.Count == 2
                            && CompareID.SameID(param.andGroups[1].parts[0].propertyID, "type")
                            && CompareID.SameID(param.andGroups[1].parts[1].propertyID, "type"))
                        {
                            done = true;
                            string searcherID = param.searcher.contactID;
                            string ownerLogin = param.andGroups[0].parts[0].likeClause;
                            string type1 = param.andGroups[1].parts[0].likeClause;
                            string type2 = param.andGroups[1].parts[1].likeClause;
                            using (Invocation invocation = iServiceInteractionsSearchCompleteOwnersNotes.Invoke(context.connection, CompareID.StringID(searcherID), ownerLogin, type1, type2, ierror, context))
                            {
                                if (invocation == null)
                                    return false;
                                if (!InteractionSearch.ReadSearchResults(invocation, rows, ierror, context))
                                    return false;
                            }
                            return true;
                        }
                    }

                    // As above, plus one more group whose single part names a property through a
                    // valid IntStringID; its likeClause is passed as the property value. The group
                    // counts are one higher here. A three-group query ending in not-findanswers
                    // that fits the previous shape is answered there first.
                    if (param.searcher != null && param.type == SearchParam.SearchType.Full && (param.andGroups.Count == 4 && NotFindAnswerIsLast(param) || param.andGroups.Count == 3))
                    {
                        if (param.andGroups[0].parts.Count == 1 && CompareID.SameID(param.andGroups[0].parts[0].propertyID, "ownerlogin")
                            && param.andGroups[1].parts.Count == 2
                            && CompareID.SameID(param.andGroups[1].parts[0].propertyID, "type")
                            && CompareID.SameID(param.andGroups[1].parts[1].propertyID, "type")
                            && param.andGroups[2].parts.Count == 1 && IntStringID.Validate(param.andGroups[2].parts[0].propertyID))
                        {
                            done = true;
                            string searcherID = param.searcher.contactID;
                            string ownerLogin = param.andGroups[0].parts[0].likeClause;
                            string type1 = param.andGroups[1].parts[0].likeClause;
                            string type2 = param.andGroups[1].parts[1].likeClause;
                            string propertyID = param.andGroups[2].parts[0].propertyID;
                            string propertyValue = param.andGroups[2].parts[0].likeClause;
                            using (Invocation invocation = iServiceInteractionsSearchCompleteOwnersNotesRead.Invoke(context.connection, CompareID.StringID(searcherID), ownerLogin, type1, type2, CompareID.StringID(propertyID), propertyValue, ierror, context))
                            {
                                if (invocation == null)
                                    return false;
                                if (!InteractionSearch.ReadSearchResults(invocation, rows, ierror, context))
                                    return false;
                            }
                            return true;
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    return ierror.ExceptionError(context, ex);
                }
            }
        }

        public class CountParam
        {
            public Topic topic;
            public bool recursive;

            public CountParam(Topic topic, bool recursive)
            {
                this.topic = topic;
                this.recursive = recursive;
            }
        }

        /// <summary>
        /// Describes one search: the kind of answer wanted, who searches or for which website, and
        /// the AND-ed groups. Each constructor sets only one of searcher and websiteID, and
        /// ComputeResult checks websiteID first.
        /// </summary>
        public class SearchParam
        {
            public SearchType type;
            public string websiteID;
            public Contact searcher;
            public List<OrGroup> andGroups = new List<OrGroup>();

            public SearchParam(SearchType type, Contact searcher)
            {
                this.searcher = searcher;
                this.type = type;
            }

            public SearchParam(SearchType type, string websiteID)
            {
                this.websiteID = websiteID;
                this.type = type;
            }

            /// <summary>
            /// Adds a group holding just this part and returns this, so calls can be chained to AND
            /// several single-part conditions.
            /// </summary>
            public SearchParam AddOrGroup(Part part)
            {
                OrGroup group = new OrGroup();
                group.parts.Add(part);
                andGroups.Add(group);
                return this;
            }

            /// <summary>
            /// One condition. propertyID names a filter keyword or a custom property ID, and
            /// likeClause carries the text or ID value.
            /// </summary>
            public class Part
            {
                public string propertyID;
                public string likeClause;
                public DateTime? timeStart;
                public DateTime? timeEnd;

                /// <summary>
                /// Sets only one end of the time range: timeStart when isStart is true, timeEnd
                /// otherwise. The other end stays null.
                /// </summary>
                public Part(string propertyID, string likeClause, DateTime timeStamp, bool isStart)
                {
                    this.propertyID = propertyID;
                    this.likeClause = likeClause;
                    if (isStart)
                        timeStart = timeStamp;
                    else
                        timeEnd = timeStamp;
                }

                public Part(string propertyID, string likeClause)
                {
                    this.propertyID = propertyID;
                    this.likeClause = likeClause;
                }

                public Part()
                {
                }
            }

            /// <summary>
            /// All parts of one group run with the same combineResults setting before the group's
            /// count is read.
            /// </summary>
            public class OrGroup
            {
                public List<Part> parts = new List<Part>();
            }

            /// <summary>
            /// Full fills rows, Count fills only totalCount, and PrioritizedIDs fills rows with
            /// interaction IDs only.
            /// </summary>
            public enum SearchType
            {
                Full = 0,
                Count = 1,
                PrioritizedIDs = 2,
            }
        }
    }
}
