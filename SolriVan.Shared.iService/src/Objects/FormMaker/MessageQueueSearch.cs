/*
 * Serves the message-queue search parts of a template: it runs advanced searches, lists inboxes,
 * and lists the fields, statuses and types a search form can offer. Repeat dispatches on the first
 * non-empty group in this order: messagesearchfields, then messagesearch, then inboxparam. Each
 * branch stores the current item in a block local and evaluates the body with a child FormMaker
 * for every row. Value reads the search-field locals back from the parent's root block, or reruns
 * GetInteractions to report a result count. GetInteractions keeps raw search results in a block
 * global keyed by the search JSON. Paging and counting the same search therefore run the
 * underlying query only once, and every call still runs StoreResults.
 */
namespace SolriVan.Shared.iService.Objects.FormMaker
{
    using SolriVan.Shared.Database;
    using System.Collections.Generic;
    using System.Web.Script.Serialization;
    using System.Xml.Serialization;
    using System.Text.RegularExpressions;

    //
    // Search interactions
    //
    public class MessageQueueSearch : IRepeat, IValue
    {
        /// <summary>
        /// These names label the Context each method creates, so errors reported through ierror
        /// carry the method they came from.
        /// </summary>
        private static string nameGetInteractions = "MessageQueueSearch.GetInteractions";
        private static string nameGetInbox = "MessageQueueSearch.GetInbox";
        private static string nameGetSearchFields = "MessageQueueSearch.GetSearchFields";
        private static string nameRepeat = "MessageQueueSearch.Repeat";
        private static string nameValue = "MessageQueueSearch.Value";

        //
        // Full search (KF style)
        //
        public static bool GetInteractions(            // false: s.a.
            Block block,                               // IN:  template block
            Match match,                               // IN:  template match
            ref MessageSearch.MessageSearchResult result, // IN/OUT: search result
            IError ierror,                             // IN:  called for any error
            Context caller)                            // IN:  caller context
        {
            Context context = new Context(caller, ref nameGetInteractions);
            try
            {
                // The result is replaced up front, so each early true return, for missing rights
                // or bad parameters, hands back an empty result rather than null.
                result = new MessageSearch.MessageSearchResult();

                Connection connection = block.GetLocal<Connection>("connection");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                string currentWebsiteID = block.GetLocal<string>("websiteID");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

                // Check access rights
                if (!accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right) || !accessRights.Has(tenant.accessRights.rightTabMessageQueueSearch.right))
                    return true;

                // Read match
                // Quotation marks are removed automatically in parse
                string pagenum = match.Groups["Ppagenum"].Value.Trim();
                // Page number and page size are trimmed, and the fields group carries the search
                // definition as JSON.
                string perpage = match.Groups["Pperpage"].Value.Trim();
                string sort = match.Groups["Psort"].Value.Trim();
                string fields = match.Groups["Pfields"].Value;

                //
                // Read parameters
                //
                int pageNum = 1;
                // Defaults are page 1 with 100 rows per page. The ParameterInteger calls overwrite
                // them through their ref arguments with the match text as expanded by the block.
                int perPage = 100;
                MessageSearch.ThreadSortColumn[] threadSorts = null;
                string fieldsToDisplayJson = null;
                ArticleList.ParameterInteger(pagenum, block, ref pageNum);
                ArticleList.ParameterInteger(perpage, block, ref perPage);
                // ParameterSort turns the sort text into thread sort columns. threadSorts stays
                // null when nothing is set there, and that null is passed on to StoreResults.
                ArticleList.ParameterSort(sort, block, ref threadSorts);
                // The expanded JSON serves two purposes: it is the cache key, and it is the
                // advanced search definition.
                ArticleList.ParameterString(fields, block, out fieldsToDisplayJson);

                // Check parameters
                if (perPage < 1 || perPage > 2500 || pageNum < 0)
                    return true;

                //
                // Find table of results for this key
                //
                Sample.StringTable<InteractionSearch.SearchResults> messageSearches = block.MakeGlobal<Sample.StringTable<InteractionSearch.SearchResults>>("messageSearches");
                // The search cache is keyed by the exact JSON string, so any textual difference,
                // even in whitespace, runs a new search. For example, pages 1 and 2 of one
                // unchanged search run InteractionSearch once, and only StoreResults repeats. The
                // guard just above requires perPage between 1 and 2500 and pageNum of at least 0.
                // For example, perpage 5000 returns an empty result without searching.
                InteractionSearch.SearchResults searchResults = messageSearches[fieldsToDisplayJson];
                if (searchResults == null)
                {
                    //
                    // Search JSON
                    //
                    Search.SearchAdvancedParameter searchParameter = null;
                    try
                    {
                        // Malformed JSON is swallowed here and searchParameter stays null, so the
                        // check below returns an empty result instead of reporting an error.
                        searchParameter = FM.Json.Deserialize<Search.SearchAdvancedParameter>(fieldsToDisplayJson);
                    }
                    catch
                    {
                    }

                    // Check parameters
                    if (searchParameter == null || searchParameter.groups == null || searchParameter.groups.Count < 1)
                        return true;

                    // Read UTC version of start/end time
                    System.DateTime timeStart;
                    // A UTC start string is used only when the start time isn't already set. It is
                    // parsed with DateTime.TryParse and converted with ToLocalTime, and an
                    // unparseable string is ignored.
                    if (!searchParameter.timeStart.HasValue && CompareID.NotEmpty(searchParameter.timeStartUtc) &&
                         System.DateTime.TryParse(searchParameter.timeStartUtc, out timeStart))
                        searchParameter.timeStart = timeStart.ToLocalTime();
                    System.DateTime timeEnd;
                    // The end time follows the same rule, so a search can give either bound in
                    // local or UTC form.
                    if (!searchParameter.timeEnd.HasValue && CompareID.NotEmpty(searchParameter.timeEndUtc) &&
                         System.DateTime.TryParse(searchParameter.timeEndUtc, out timeEnd))
                        searchParameter.timeEnd = timeEnd.ToLocalTime();

                    //
                    // Perform search
                    //
                    if (!MessageSearch.InteractionSearch(currentWebsiteID, callingAgent, accessRights, accessibleSegmentIDs, searchParameter, ref searchResults, ierror, context))
                        return false;
                    // A null outcome from a successful search becomes an empty result set. The
                    // cache entry then exists, and later requests for this JSON don't search
                    // again.
                    if (searchResults == null)
                        searchResults = new InteractionSearch.SearchResults();
                    // The cache holds the full result set, not a page, so StoreResults can cut any
                    // page from it.
                    messageSearches[fieldsToDisplayJson] = searchResults;
                }

                // Store the results we want to show
                if (!MessageSearch.StoreResults(searchResults, perPage, pageNum, threadSorts, result, null, ierror, context))
                    return false;

                // result now holds only the requested page as filled by StoreResults. It is
                // returned even when the page is past the end of the results.
                return true;
            }
            catch (System.Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        //
        // Inbox, get the results of a global inbox
        //
        public static bool GetInbox(                   // false: s.a.
            Block block,                               // IN:  template block
            Match match,                               // IN:  template match
            ref List<MessageSearch.InteractionList> interactions, // IN/OUT: interactions in inbox
            IError ierror,                             // IN:  called for any error
            Context caller)                            // IN:  caller context
        {
            Context context = new Context(caller, ref nameGetInbox);
            try
            {
                // The list is created first, so an unknown inbox name or a missing refresh still
                // leaves callers with an empty list rather than null.
                interactions = new List<MessageSearch.InteractionList>();

                // Read match
                // Quotation marks are removed automatically in parse
                string inbox = block.match.Groups["inboxparam"].Value;

                // Check database
                Connection connection = block.GetLocal<Connection>("connection");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                string currentWebsiteID = block.GetLocal<string>("websiteID");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

                // Statuses are refreshed before any inbox is listed.
                if (!connection.CheckRefresh(ierror, context, tenant.statuses))
                    return false;

                int totalCount = 0;

                // The three accepted names, myqueue, pending and approve, make the same ListInbox
                // call and discard totalCount. Any other name returns true with the empty list.
                if (Compare.Comp(inbox, "myqueue"))
                {
                    return MessageSearch.ListInbox(block, null, interactions, ref totalCount, ierror, context);
                }
                else if (Compare.Comp(inbox, "pending"))
                {
                    return MessageSearch.ListInbox(block, null, interactions, ref totalCount, ierror, context);
                }
                else if (Compare.Comp(inbox, "approve"))
                {
                    return MessageSearch.ListInbox(block, null, interactions, ref totalCount, ierror, context);
                }
                return true;
            }
            catch (System.Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// One selectable search field: fieldID is its identifier and name is the label shown for
        /// it.
        /// </summary>
        public class SearchFieldList
        {
            public string fieldID;
            public string name;
        }
        /// <summary>
        /// When serialized with XmlSerializer, each list entry becomes an element named field.
        /// </summary>
        public class SearchGetFieldsResult
        {
            [XmlElement(IsNullable = false, ElementName = "field")]
            public List<SearchFieldList> fields = new List<SearchFieldList>();
        }
        //
        // KF style method to get names of fields from a search
        //
        public static bool GetSearchFields(            // false: s.a.
            Block block,                               // IN:  template block
            ref SearchGetFieldsResult result,          // IN/OUT: search result
            IError ierror,                             // IN:  called for any error
            Context caller)                            // IN:  caller context
        {
            // The list is built in display order: fixed built-in fields first, then the
            // interaction properties the agent can reach, sorted, then the body field. Access
            // rights are not checked here; Repeat checks them before calling.
            Context context = new Context(caller, ref nameGetSearchFields);
            try
            {
                //
                // Check objects and parameters
                //

                Connection connection = block.GetLocal<Connection>("connection");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
                Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");

                MakeField("subject", "-- Subject --", result);
                MakeField("topic", "-- In Topic --", result);
                MakeField("all", "-- All Interaction Properties --", result);
                MakeField("ID", "-- Interaction ID --", result);
                MakeField("assign", "-- Assigned To --", result);
                MakeField("resolve", "-- Resolved By --", result);
                MakeField("segment", "-- In Segment --", result);
                MakeField("note", "-- Agent Notes --", result);
                MakeField("status", "-- Interaction Status --", result);
                MakeField("type", "-- Interaction Type --", result);
                MakeField("attachment-name", "-- Attachment Name --", result);
                MakeField("ownerlogin", "-- Contact Login (Email) --", result);
                MakeField("ownerid", "-- Contact ID --", result);
                // The definition collection and then each definition are refreshed before use, so
                // access checks and names are current.
                if (!connection.CheckRefresh(ierror, context, tenant.interactionPropertyDefinitions))
                    return false;
                List<InteractionPropertyDefinition> interactionPropertyDefinitions = new List<InteractionPropertyDefinition>();
                Sample.StringTable<string> propertySegmentName = new Sample.StringTable<string>();
                foreach (InteractionPropertyDefinition propertyDefinition in tenant.interactionPropertyDefinitions.definitionsByID.Values)
                {
                    if (!connection.CheckRefresh(ierror, context, propertyDefinition))
                        return false;
                    bool agentHasAccess = false;
                    // AccessibleToAgent decides from the agent's accessible segment IDs. Only
                    // accessible definitions get a label and a row.
                    if (!propertyDefinition.AccessibleToAgent(accessibleSegmentIDs, ref agentHasAccess, ierror, context))
                        return false;
                    if (agentHasAccess)
                    {
                        interactionPropertyDefinitions.Add(propertyDefinition);
                        // Properties in the hidden global segment are labelled "Global", and all
                        // others take their segment's name. The row label then reads like
                        // "(Global) Priority".
                        if (CompareID.SameID(propertyDefinition.segmentID, tenant.segments._hiddenGlobalSegmentID))
                            propertySegmentName.Add(propertyDefinition.propertyID, "Global");
                        else
                            propertySegmentName.Add(propertyDefinition.propertyID, tenant.segments._segmentNameForID[propertyDefinition.segmentID]);
                    }
                }
                // Sort of property list, global fields first, the rest by segment name, then by property name
                interactionPropertyDefinitions.Sort((InteractionPropertyDefinition l, InteractionPropertyDefinition r) =>
                {
                    // Properties from different segments are ordered with the global segment
                    // first. Other segments are ordered by their names, lower-cased. Properties in
                    // the same segment are ordered by lower-cased property name. For example,
                    // Global/Zeta comes before Billing/Amount, and Billing/Amount before
                    // Sales/Code.
                    if (CompareID.DiffID(l.segmentID, r.segmentID))
                    {
                        // Sort global significant over anything else, all other by segment name
                        if (CompareID.SameID(l.segmentID, tenant.segments._hiddenGlobalSegmentID))
                            return -1;
                        else if (CompareID.SameID(r.segmentID, tenant.segments._hiddenGlobalSegmentID))
                            return 1;
                        else
                            return String.NotNull(propertySegmentName[l.propertyID]).ToLower().CompareTo(String.NotNull(propertySegmentName[r.propertyID]).ToLower());
                    }
                    else // Sort properties by name
                        return String.NotNull(l.name).ToLower().CompareTo(String.NotNull(r.name).ToLower());
                });
                // Copy property list to result
                foreach (InteractionPropertyDefinition propertyDefinition in interactionPropertyDefinitions)
                    MakeField(propertyDefinition.propertyID, "(" + propertySegmentName[propertyDefinition.propertyID] + ") " + propertyDefinition.name, result);
                // The body field is added after all properties, so it is always the last row.
                MakeField("body", "-- Interaction Body --", result);
                return true;
            }
            catch (System.Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
        /// <summary>
        /// Appends one entry in call order, without checking for an existing fieldID.
        /// </summary>
        public static void MakeField(string ID, string name, SearchGetFieldsResult result)
        {
            SearchFieldList list = new SearchFieldList();
            list.fieldID = ID;
            list.name = name;
            result.fields.Add(list);
        }
        
        public bool IsRepeatMatch(Match match)         // IN:  repeat definition
        {
            // A repeat belongs here when any one of the three groups captured text.
            return match.Groups["messagesearch"].Value.Length > 0 || match.Groups["inboxparam"].Value.Length > 0 || match.Groups["messagesearchfields"].Value.Length > 0;
        }
        public bool Repeat(                            // false: s.a.
            FormMaker parent,                          // IN:  outer processor
            Block block,                               // IN:  template block
            string body,                               // IN:  template match
            ref string repeatedBody,                   // IN:  output, to append to
            IError ierror,                             // IN:  called for any error
            Context caller)                            // IN:  caller context
        {
            Context context = new Context(caller, ref nameRepeat);
            try
            {
                // The prefix is lower-cased here, and each branch below supplies its own default
                // when it is empty.
                string repeatPrefix = block.match.Groups["repeatprefix"].Value.ToLower();

                string searchFields = block.match.Groups["messagesearchfields"].Value;
                string inbox = block.match.Groups["inboxparam"].Value;

                Connection connection = block.GetLocal<Connection>("connection");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

                // messagesearchfields is tested first, so it wins when more than one of the three
                // groups matched. Within it, only properties, statuses and types produce rows.
                if (searchFields.Length > 0)
                {
                    if (Compare.Comp(searchFields, "properties"))
                    {
                        SearchGetFieldsResult result = new SearchGetFieldsResult();
                        bool haveAccess = false;
                        // The property list requires both the top message-queue tab right and the
                        // search right. Without them, result stays empty and no rows are emitted.
                        if (!AccessRights.HaveAllAccessRights(ref haveAccess, accessRights,
                                                              ierror, context,
                                                              tenant.accessRights.rightTabTopMessageQueue,
                                                              tenant.accessRights.rightTabMessageQueueSearch))
                            return false;
                        if (haveAccess && !GetSearchFields(block, ref result, ierror, context)) return false;

                        // "searchfield" is the default prefix for property rows.
                        repeatPrefix = String.TrimOrDefault(repeatPrefix, "searchfield");
                        // Iterate over views
                        for (int i = 0, ic = result.fields.Count; i < ic; i++)
                        {
                            SearchFieldList field = result.fields[i];
                            FormMaker subParent = new FormMaker(parent, block, repeatPrefix, i, ic);
                            // The local is overwritten for each row. Value reads it back through
                            // parent.rootBlock to render the row's value or name.
                            block.SetLocal<SearchFieldList>("repeatSearchFieldProperty", field);
                            string appendBody = "";
                            if (!subParent.Evaluate(body, ref appendBody, ierror, context)) return false;
                            repeatedBody += appendBody;
                        }
                    }
                    else if (Compare.Comp(searchFields, "statuses"))
                    {
                        repeatPrefix = String.TrimOrDefault(repeatPrefix, "status");
                        if (!connection.CheckRefresh(ierror, context, tenant.statuses))
                            return false;
                        // Statuses are listed sorted by name after a refresh, and "status" is the
                        // default prefix for these rows.
                        Statuses.Status[] statuses = tenant.statuses.statusByID.ItemsSortedByName();

                        // Iterate over statuses
                        for (int i = 0, ic = statuses.Length; i < ic; i++)
                        {
                            Statuses.Status status = statuses[i];
                            FormMaker subParent = new FormMaker(parent, block, repeatPrefix, i, ic);
                            // Status rows use their own local, which Value checks only when no
                            // search-field property local is set.
                            block.SetLocal<Statuses.Status>("repeatSearchFieldStatus", status);
                            string appendBody = "";
                            if (!subParent.Evaluate(body, ref appendBody, ierror, context)) return false;
                            repeatedBody += appendBody;
                        }
                    }
                    else if (Compare.Comp(searchFields, "types"))
                    {
                        repeatPrefix = String.TrimOrDefault(repeatPrefix, "type");
                        if (!connection.CheckRefresh(ierror, context, tenant.interactionTypes))
                            return false;
                        // Interaction types are refreshed and listed sorted by name, and "type" is
                        // the default prefix for these rows.
                        InteractionTypes.Type[] types = tenant.interactionTypes.typesByID.ItemsSortedByName();

                        // Iterate over types
                        for (int i = 0, ic = types.Length; i < ic; i++)
                        {
                            InteractionTypes.Type type = types[i];
                            FormMaker subParent = new FormMaker(parent, block, repeatPrefix, i, ic);
                            // Type rows use a third local, checked last in Value after the
                            // property and status locals.
                            block.SetLocal<InteractionTypes.Type>("repeatSearchFieldType", type);
                            string appendBody = "";
                            if (!subParent.Evaluate(body, ref appendBody, ierror, context)) return false;
                            repeatedBody += appendBody;
                        }
                    }
                }
                else if (block.match.Groups["messagesearch"].Value.Length > 0)
                {
                    MessageSearch.MessageSearchResult results = null;
                    // The search runs through the same cache as the resultcount value, so
                    // rendering both for one search runs it once.
                    if (!GetInteractions(block, block.match, ref results, ierror, context))
                        return false;
                    results = Sample.Pointer.KeepNotNull(results);
                    results.interactions = Sample.Pointer.KeepNotNull(results.interactions);

                    // "msgsearch" is the default prefix for result rows. Each row exposes one
                    // result list from the requested page.
                    repeatPrefix = String.TrimOrDefault(repeatPrefix, "msgsearch");

                    // Iterate over interaction results
                    for (int i = 0, ic = results.interactions.Count; i < ic; i++)
                    {
                        MessageSearch.MessageSearchResultList resultList = results.interactions[i];
                        FormMaker subParent = new FormMaker(parent, block, repeatPrefix, i, ic);
                        block.SetLocal<MessageSearch.MessageSearchResultList>("repeatMessageSearchList", resultList);
                        string appendBody = "";
                        if (!subParent.Evaluate(body, ref appendBody, ierror, context))
                            return false;
                        repeatedBody += appendBody;
                    }
                }
                else if (inbox.Length > 0)
                {
                    List<MessageSearch.InteractionList> interactions = null;
                    if (!GetInbox(block, block.match, ref interactions, ierror, context))
                        return false;
                    interactions = Sample.Pointer.KeepNotNull(interactions);

                    // The inbox prefix defaults to the inbox name itself. For example, an inbox of
                    // "myqueue" gives rows prefixed "myqueue".
                    repeatPrefix = String.TrimOrDefault(repeatPrefix, inbox);

                    // Iterate over message queue results
                    for (int i = 0, ic = interactions.Count; i < ic; i++)
                    {
                        MessageSearch.InteractionList list = interactions[i];
                        FormMaker subParent = new FormMaker(parent, block, repeatPrefix, i, ic);
                        // Each interaction list from the inbox is stored before its row is
                        // evaluated. A failed evaluation returns false, keeping the rows already
                        // appended.
                        block.SetLocal<MessageSearch.InteractionList>("repeatInboxList", list);
                        string appendBody = "";
                        if (!subParent.Evaluate(body, ref appendBody, ierror, context))
                            return false;
                        repeatedBody += appendBody;
                    }
                }
                // A block whose groups fell through every branch, such as an unknown searchfields
                // name, returns true with nothing appended.
                return true;
            }
            catch (System.Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// A value belongs here when either the search-field group or the search group captured
        /// text.
        /// </summary>
        public bool IsValueMatch(Match match)          // IN:  value definition
        {
            // Field directly from repeat of a message queue search field list?
            if (match.Groups["messagesearchfieldparam"].Value.Length > 0)
                return true;
            // Attribute of individual message queue search?
            if (match.Groups["messagesearchparam"].Value.Length > 0)
                return true;
            return false;
        }
        public bool Value(                             // false: s.a.
            FormMaker parent,                          // IN:  outer processor
            Block block,                               // IN:  template block
            Match match,                               // IN:  value match
            ref string value,                          // IN:  match result
            IError ierror,                             // IN:  called for any error
            Context caller)                            // IN:  caller context
        {
            Context context = new Context(caller, ref nameValue);
            try
            {
                string messageSearchFields = match.Groups["messagesearchfieldparam"].Value;
                string messageSearch = match.Groups["messagesearchparam"].Value;

                if (messageSearchFields.Length > 0)
                {
                    // The three repeat locals are checked in the order property field, status,
                    // type. The first non-null one decides which object the value comes from.
                    SearchFieldList field = parent.rootBlock.GetLocal<SearchFieldList>("repeatSearchFieldProperty");
                    Statuses.Status status = parent.rootBlock.GetLocal<Statuses.Status>("repeatSearchFieldStatus");
                    InteractionTypes.Type type = parent.rootBlock.GetLocal<InteractionTypes.Type>("repeatSearchFieldType");
                    if (field != null)
                    {
                        // Only "value" and "name" are handled. Any other name leaves value as it
                        // was passed in, because this method doesn't clear it.
                        if (Compare.Comp(messageSearchFields, "value"))
                            value = parent.EncodePlain(field.fieldID);
                        else if (Compare.Comp(messageSearchFields, "name"))
                            value = parent.EncodePlain(field.name);
                    }
                    else if (status != null)
                    {
                        if (Compare.Comp(messageSearchFields, "value"))
                            value = parent.EncodePlain(status.statusID);
                        else if (Compare.Comp(messageSearchFields, "name"))
                            value = parent.EncodePlain(status.name);
                    }
                    else if (type != null)
                    {
                        if (Compare.Comp(messageSearchFields, "value"))
                            value = parent.EncodePlain(type.typeID);
                        else if (Compare.Comp(messageSearchFields, "name"))
                            value = parent.EncodePlain(type.name);
                    }
                }
                else if (messageSearch.Length > 0)
                {
                    // The search reruns with this value's own match. When the same JSON was
                    // already searched, the cached results are reused, and only "resultcount" is
                    // rendered.
                    MessageSearch.MessageSearchResult results = null;
                    if (!GetInteractions(block, match, ref results, ierror, context))
                        return false;

                    if (Compare.Comp(messageSearch, "resultcount"))
                        value = parent.Encode(results.resultCount);
                }
                // When neither group applies, value is left unchanged and true is returned.
                return true;
            }
            catch (System.Exception e)
            {
                // Exceptions are handed to ierror, and its result becomes the method's result.
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
