/*
 * Supplies the contact-search tags for the form maker: a repeat tag that loops over the searchable
 * fields or over the contacts found by a search, and a value tag that prints the result count.
 * GetContacts reads the tenant, access rights and accessible segments from the block's locals. It
 * builds a parameter string from the match's Pfields group and caches successful results in the
 * block's messageSearches table under that string, so tags with identical parameters share one
 * search. GetSearchFields lists five fixed entries, then the accessible contact properties with
 * global ones first. Each repeat iteration puts its row or field into a block local before
 * evaluating the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.RegularExpressions;
using System.Web.UI;

using static SolriVan.Shared.iService.Objects.AccessRights;
using Sample;

using CompareID = SolriVan.CompareID;
using SolriVan.Shared.Database;


namespace SolriVan.Shared.iService.Objects.FormMaker
{
    public class ContactSearch: IRepeat, IValue
    {
        /// <summary>
        /// Name slot passed by reference to the Context created in GetContacts.
        /// </summary>
        static string nameGetContacts;
        /*
        ** Get the search results to be used for a loop or a value.
        */
        public static bool GetContacts(
            Block block, Match match, ref Objects.ContactSearch.SearchResults searchResults,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetContacts);
            try
            {
                // If the agent lacks the customer-info right, the method returns true with this
                // empty result.
                searchResults = new Objects.ContactSearch.SearchResults();

                SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                string websiteID = block.GetLocal<string>("websiteID");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                Right.List accessRights = block.MakeValue<Right.List>("accessRights");
                StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs"); ;

                StringTable<Objects.ContactSearch.SearchResults> messageSearches =
                    block.MakeValue<StringTable<Objects.ContactSearch.SearchResults>>("messageSearches"); ;
                // Agents without the top customer-info tab right get no error and no contacts, and
                // the search is skipped.
                if (!accessRights.Has(tenant.accessRights.rightTabTopCustomerInfo.right))
                    return true;
                string Pfields = match.Groups["Pfields"].Value;
                string Pparams = null;
                // ParameterString turns the Pfields text into one string. That string is both the
                // cache key and the JSON deserialized below.
                ArticleList.ParameterString(
                    Pfields, block,
                    out Pparams);

                // A null entry means no successful search has yet been stored for these exact
                // parameters.
                searchResults = messageSearches[Pparams];
                if (searchResults == null)
                {
                    Search.SearchAdvancedParameter sap = null;
                    
                    // A deserialize exception is swallowed and leaves sap null. Malformed
                    // parameters then end with true and searchResults still null from the cache
                    // lookup, which is why Repeat and Value pass the result through a not-null
                    // helper.
                    try
                    {
                        sap = FM.Json.Deserialize<Search.SearchAdvancedParameter>(Pparams);
                    }
                    catch
                    {
                    }
                    // A parameter object with no groups is treated like an unparsable one:
                    // success, no search.
                    if (sap == null || sap.groups == null || sap.groups.Count < 1)
                        return true;
                    // The search parameter gets no contact and the accessible segment set.
                    Objects.ContactSearch.SearchParam searchParam = new Objects.ContactSearch.SearchParam(
                        (Contact)null, accessibleSegmentIDs);
                    // ConvertSearchParameter fills searchParam from the deserialized groups. If it
                    // or the search fails, false returns before caching, so a later tag with the
                    // same parameters tries again.
                    if (!Search.ConvertSearchParameter(
                        sap.groups, searchParam, ierror, context))
                        return false;
                    if (!tenant.contacts.search.Search(searchParam, ref searchResults, ierror, context))
                        return false;
                    messageSearches[Pparams] = searchResults;
                }
                return true;
            }
            catch (Exception e)
            {
                // The exception goes to ierror, and whatever ierror returns becomes this method's
                // result.
                return ierror.ExceptionError(context, e);
            }
            finally
            {
            }
        }

        static string nameGetSearchFields;
        /// <summary>
        /// Fills result with the search field choices: the fixed pseudo-fields first, then each
        /// property that is not special-use, not an agent setting, and accessible to the agent,
        /// labelled with its owning segment in parentheses. Any failed refresh or access check
        /// returns false at once.
        /// </summary>
        public static bool GetSearchFields(
            Block block, ref MessageQueueSearch.SearchGetFieldsResult result,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetSearchFields);
            try
            {
                SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                Right.List accessRights = block.MakeValue<Right.List>("accessRights");
                StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs"); ;

                MessageQueueSearch.MakeField("all", "-- All --", result);

                MessageQueueSearch.MakeField("ID", "-- ID --", result);
                MessageQueueSearch.MakeField("login", "-- Login --", result);
                MessageQueueSearch.MakeField("loginbounced", "-- Login (Bounced) --", result);
                MessageQueueSearch.MakeField("segment", "-- Segment Membership --", result);

                // The tenant's definition cache is refreshed before it is iterated, and each kept
                // definition is refreshed again on its own below.
                if (!context.connection.CheckRefresh(ierror, context,
                        new CachedData[] { tenant.contactPropertyDefinitions}))
                    return false;

                List<ContactPropertyDefinition> definitions =
                    new List<ContactPropertyDefinition>();
                StringTable<string> propertySegmentName = new StringTable<string>();
                foreach (ContactPropertyDefinition definition
                        in tenant.contactPropertyDefinitions.definitionsByID.Values)
                {
                    if (!tenant.contactPropertyDefinitions.IsSpecialUse(definition))
                    {
                        if (!context.connection.CheckRefresh(ierror, context,
                            new CachedData[] { definition }))
                            return false;

                        if (!definition.isAgentSetting)
                        {
                            bool isAccessible = false;
                            // A false return from AccessibleToAgent is an error; denial is
                            // reported through isAccessible instead.
                            if (!definition.AccessibleToAgent(
                                    accessibleSegmentIDs, ref isAccessible, ierror, context))
                                return false;
                            if (isAccessible)
                            {
                                definitions.Add(definition);
                                // Properties owned by the hidden global segment are labelled
                                // Global. All others take their segment's name from
                                // _segmentNameForID, and this label is also the sort key.
                                if (CompareID.SameID(
                                        definition.ownerSegmentID,
                                        tenant.segments._hiddenGlobalSegmentID))
                                    propertySegmentName.Add(definition.propertyID, "Global");
                                else
                                    propertySegmentName.Add(definition.propertyID,
                                        tenant.segments._segmentNameForID[definition.ownerSegmentID]);
                            }
                        }
                    }
                }

                // Definitions from different segments put the hidden global segment first, then
                // compare segment labels case-insensitively; within one segment they compare
                // property names case-insensitively. Example: global Zip, segment Alpha's Name and
                // segment beta's Age sort as Zip, Name, Age.
                definitions.Sort(delegate(ContactPropertyDefinition l, ContactPropertyDefinition r) {
                    if (CompareID.DiffID(l.ownerSegmentID, r.ownerSegmentID))
                    {
                        if (CompareID.SameID(l.ownerSegmentID, tenant.segments._hiddenGlobalSegmentID))
                            return -1;

                        if (CompareID.SameID(r.ownerSegmentID, tenant.segments._hiddenGlobalSegmentID))
                            return 1;

                        return String.NotNull(propertySegmentName[l.propertyID]).ToLower().CompareTo(
                            (String.NotNull(propertySegmentName[r.propertyID])).ToLower());
                    }

                    return String.NotNull(l.name).ToLower().CompareTo(
                        (String.NotNull(r.name)).ToLower());
                });

                // Each label looks like "(Global) Email" or "(SegmentName) PropertyName".
                foreach (ContactPropertyDefinition definition in definitions)
                    MessageQueueSearch.MakeField(
                        definition.propertyID, "(" + propertySegmentName[definition.propertyID] + ") " +
                        definition.name, result);

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
            finally
            {
            }
        }
        //..............................................................
        //mode 1..................

        static string nameRepeat;
        /// <summary>
        /// This class takes a repeat block when either the contactsearch or the contactsearchfields
        /// group captured text.
        /// </summary>
        public bool IsRepeatMatch(Match match)
        {

            return
                        match.Groups["contactsearch"].Value.Length > 0
                || match.Groups["contactsearchfields"].Value.Length > 0;
        }
        /// <summary>
        /// Expands body once per item and appends each expansion to repeatedBody, which is added to
        /// rather than reset.
        /// </summary>
        public bool Repeat(
            FormMaker parent, Block block,
            string body, ref string repeatedBody,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRepeat);
            try
            {
                
                // The prefix is lowercased here. If it is blank, each branch falls back to its own
                // default, searchfield or contactsearch.
                string repeatPrefix = block.match.Groups["repeatprefix"].Value.ToLower();

                SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                Right.List accessRights = block.MakeValue<Right.List>("accessRights");


                // A contactsearchfields value of properties repeats the field list. Otherwise the
                // contact loop runs only when contactsearch captured text, so any other
                // contactsearchfields value emits nothing.
                if (Compare.Comp(block.match.Groups["contactsearchfields"].Value, "properties"))
                {
                    MessageQueueSearch.SearchGetFieldsResult result = new MessageQueueSearch.SearchGetFieldsResult();
                    if (!GetSearchFields(block, ref result, ierror, context))
                        return false;
                    repeatPrefix = String.TrimOrDefault(repeatPrefix, "searchfield");
                    for (int i = 0, count = result.fields.Count; i < count; i += 1)
                    {
                        MessageQueueSearch.SearchFieldList Pfield = result.fields[i];

                        // Each sub-maker gets the prefix, a zero-based index and the total, e.g.
                        // indices 0 to 2 with count 3 for three fields.
                        FormMaker subParent = new FormMaker(parent, block, repeatPrefix, i, count);
                        // The current field is overwritten in this local on every pass, so value
                        // tags in the body see only the current field.
                        block.SetLocal<MessageQueueSearch.SearchFieldList>("repeatSearchFieldProperty", Pfield);

                        string repeatElement = "";
                        if (!subParent.Evaluate(body, ref repeatElement, ierror, context))
                            return false;
                        repeatedBody += repeatElement;
                    }
                }
                else if (block.match.Groups["contactsearch"].Value.Length > 0)
                {
                    Objects.ContactSearch.SearchResults searchResults = null;
                    if (!GetContacts(block, block.match, ref searchResults, ierror, context))
                        return false;
                    // GetContacts can leave searchResults null on a cache miss with unusable
                    // parameters. The not-null helper is applied before contacts are read.
                    searchResults = Pointer.KeepNotNull(searchResults);
                    repeatPrefix = String.TrimOrDefault(repeatPrefix, "contactsearch");
                    Objects.ContactSearch.SearchResults.Row[] contacts = searchResults.contacts.Items;

                    // loop over contacts and evaluate template for each one
                    for (int i = 0, count = contacts.Length; i < count; i += 1)
                    {
                        Objects.ContactSearch.SearchResults.Row result = contacts[i];

                        FormMaker subParent = new FormMaker(parent, block, repeatPrefix, i, count);
                        // The current row is stored for the body's value tags and replaced on
                        // every pass.
                        block.SetLocal<Objects.ContactSearch.SearchResults.Row>(
                            "repeatContactSearchList", result);

                        string repeatElement = "";
                        if (!subParent.Evaluate(body, ref repeatElement, ierror, context))
                            return false;
                        repeatedBody += repeatElement;
                    }
                }
                
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
            finally
            {
            }
        }
        //mode 2................

        static string nameValue;
        public bool IsValueMatch(Match match)
        {
            return match.Groups["contactsearchparam"].Value.Length > 0;
        }
        /// <summary>
        /// For the resultcount parameter, writes the encoded maxResults of the search. Any other
        /// parameter leaves value as passed in, although the search still runs.
        /// </summary>
        public bool Value(
            FormMaker parent, Block block, Match match, ref string value,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValue);
            try
            {
                string param = match.Groups["contactsearchparam"].Value;
                Objects.ContactSearch.SearchResults searchResults = null;
                SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");
                Tenant tenant = block.GetLocal<Tenant>("tenant");
                Right.List accessRights = block.MakeValue<Right.List>("accessRights");

                // retrieve data
                if (!GetContacts(block, match, ref searchResults, ierror, context))
                    return false;
                searchResults = String.NotNull(searchResults);
                if (CompareID.SameID(param, "resultcount"))
                    value = parent.Encode(searchResults.maxResults);
                    
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
            finally
            {
            }

        }
    }
}
