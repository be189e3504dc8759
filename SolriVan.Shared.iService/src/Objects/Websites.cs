/*
 * Acts as the per-tenant cache and access layer for websites. Refresh loads, once, the set of
 * website IDs together with name-to-ID and domain-to-ID maps, drawn from one procedure that
 * returns two result sets. LookForWebsite builds full Website objects lazily, one per ID, and
 * keeps them in _websites. Static validators and URL helpers reach the cache through
 * context.tenant.websites. CreateWebsite and Delete, like Website's own methods, write to the
 * database first and then adjust these maps, so the maps follow only changes that succeeded.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;
using String = SolriVan.String;

namespace SolriVan.Shared.iService.Objects
{
	public class Websites
    {
        /// <summary>
        /// Maps each domain to its website ID; Website.AddDomain and RemoveDomain also write here,
        /// and removed domains are left with a null value.
        /// </summary>
        public StringTable<string> _websiteIDForDomain = new StringTable<string>();
        /// <summary>
        /// Stays null until Refresh reads both result sets completely; methods that need it call
        /// Refresh first, and a null value means the cache is not yet loaded.
        /// </summary>
        public StringSet _websiteIDs;
        /// <summary>
        /// Maps each name to a website ID; renamed or deleted names are left with a null value, and
        /// GetWebsiteName searches this map by value.
        /// </summary>
        public StringTable<string> _websiteIDForName = new StringTable<string>();
        /// <summary>
        /// Holds fully loaded Website objects, filled by LookForWebsite and CreateWebsite.
        /// </summary>
        public Website.List _websites = new Website.List();


        public bool Refresh(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRefresh);	try {

            // no need to refresh once loaded
            if (_websiteIDs != null) return true;
            // The set is assigned only after a complete read, so a failed read is retried by the
            // next Refresh call.
            StringSet ids = new StringSet();


            // The first result set holds rows of website ID and name, and the second holds rows of
            // website ID and domain. Names and domains go straight into the live maps while
            // reading, so a read that fails part way leaves those entries for the retry to
            // overwrite.
            using (Invocation iGetAll = iServiceWebsitesGetAll.Invoke(context.connection, ierror, context)) {
                if (iGetAll == null) return false;
                while (iGetAll.Read()) {
                    string websiteID = iGetAll.GetString(0);
                    string websiteName = iGetAll.GetString(1);
                    ids.Add(websiteID);
                    _websiteIDForName[websiteName] = websiteID;
                }
                // A missing second result set is an internal error, and _websiteIDs stays null.
                if (!iGetAll.NextResult()) return ierror.InternalError(context, "No website domain data.");
                while (iGetAll.Read()) {
                    string websiteID = iGetAll.GetString(0);
                    string domainName = iGetAll.GetString(1);
                    _websiteIDForDomain[domainName] = websiteID;
                }
            }

            _websiteIDs = ids;
            return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameRefresh = "Websites.Refresh";

        /// <summary>
        /// Pairs a website ID with its name for list results.
        /// </summary>
        public class WebsitesList
        {
            public string websiteID;
            public string name;

            /// <summary>
            /// Appends one entry per ID, filling its name through GetWebsiteName; an ID with no
            /// current name gets null. The entry is added before its name lookup, so on failure the
            /// result list already holds that entry.
            /// </summary>
            public static bool WebsiteList(IEnumerable<string> websiteIDs, List<WebsitesList> result, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameWebsiteList);	try {

                foreach (string websiteID in websiteIDs) {
                    WebsitesList res = new WebsitesList();
                    result.Add(res);
                    res.websiteID = websiteID;
                    if (!context.tenant.websites.GetWebsiteName(websiteID, ref res.name, ierror, context)) return false;
                }

                return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
            } static string nameWebsiteList = "Websites.WebsitesList.WebsiteList";
        }

        public class WebsitesGetAllResult
        {
            /// <summary>
            /// As an XmlElement, each list item serializes as a repeated &lt;website&gt; element
            /// with no wrapping container element.
            /// </summary>
            [XmlElement(IsNullable = false, ElementName = "website")]
            public List<WebsitesList> websites = new List<WebsitesList>();
        }


        /// <summary>
        /// Describes one website for serialization; domains, segment IDs and placeholders each
        /// serialize as repeated flat elements.
        /// </summary>
        public class WebsitesGetByIDResult
        {
            public string name;
            public string style;
            public bool	  alsoUseDefaultCSS;
            public string rootUrl;
            public string	spamPolicyUrl;
            public string	passwordResetMailboxID;
            public string	passwordResetNotificationID;
            [XmlElement(IsNullable = false, ElementName = "domain")]
            public List<string> domains = new List<string>();
            [XmlElement(IsNullable = false, ElementName = "segmentID")]
            public List<string> segmentIDs = new List<string>();
            [XmlElement(IsNullable = false, ElementName = "placeholder")]
            public List<Placeholder> placeholders = new List<Placeholder>();

            public class Placeholder
            {
                public string	name;
                public string	value;
                public string	defaultValue;
            }
        }

        /// <summary>
        /// Works like LookForWebsite, except that an empty or unknown ID is reported as an internal
        /// error rather than as a null website.
        /// </summary>
        public bool LoadWebsite(string websiteID, ref Website website, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLoadWebsite);	try {

            if (!LookForWebsite(websiteID, ref website, ierror, context)) return false;

            if (website == null) return ierror.InternalError(context, "Invalid website ID: {0}", websiteID);

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameLoadWebsite = "Websites.LoadWebsite";

        /// <summary>
        /// Resolves in order: the loaded cache, then an empty ID (true, null), then a Refresh and
        /// an ID-set check (unknown gives true, null), then a database read. The assignment at the
        /// cache check sets the ref parameter to null on a miss.
        /// </summary>
        public bool LookForWebsite(string websiteID, ref Website website, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetWebsite, "Website " + Pointer.KeepNotNull(websiteID));	try {

                if ((website = _websites.Get(websiteID)) != null) return true;

                if (CompareID.EmptyID(websiteID)) return true;

                if (!Refresh(ierror, context)) return false;
                if (!_websiteIDs.Has(websiteID)) return true;
                website = new Website();
                website.websiteID = websiteID;
                string forwardUrl = "";

                using (Invocation iGetByID = iServiceWebsitesGetByID.Invoke(context.connection,
                        CompareID.StringID(websiteID), ierror, context)) {
                    if (iGetByID == null) return false;

                    // The first result set is a single row of website columns; column 4 is cast
                    // straight to bool.
                    if (!iGetByID.Read()) return ierror.InternalError(context, "No data returned for website.");
                    website.name = iGetByID.GetString(0);
                    website.style = Pointer.KeepNotNull(iGetByID.GetString(1));
                    website.resetMailboxID = iGetByID.GetNullableString(2);
                    website.resetNotificationID = iGetByID.GetNullableString(3);
                    website.alsoUseDefaultCSS = (bool)iGetByID.GetValue(4);
                    // The forward URL is kept only to derive rootUrl once the reading is done.
                    forwardUrl = iGetByID.GetNullableString(5);
                    iGetByID.GetNullableString(6);
                    website.spamPolicyUrl = iGetByID.GetNullableString(7);

                    // The segment IDs and the placeholders follow as the second and third result
                    // sets, and each must be present or the call fails.
                    if (!iGetByID.NextResult()) return ierror.InternalError(context, "No segment ID data set.");
                    while (iGetByID.Read()) {
                        website.segmentIDs.Add(iGetByID.GetString(0));
                    }

                    if (!iGetByID.NextResult()) return ierror.InternalError(context, "No placeholder data set.");
                    while (iGetByID.Read()) {
                        string placeholderName = iGetByID.GetString(0);
                        string placeholderValue = iGetByID.GetString(1);
                        website.placeholders.Add(placeholderName, placeholderValue);
                    }
                }

                // Domains are not part of this query; they come from scanning the whole domain
                // map, filled by Refresh, for entries whose value matches this ID.
                foreach (string domain in _websiteIDForDomain.Keys) {
                    if (CompareID.SameID(_websiteIDForDomain[domain], websiteID)) {
                        website.domainURLs.Add(domain);
                    }
                }

                website.rootUrl = website.RootUrl(forwardUrl);

                // The website is cached only after every read succeeds, so a failed load leaves
                // nothing partial in _websites.
                _websites.Add(website);
            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameGetWebsite = "Websites.GetWebsite";

        /// <summary>
        /// Passes when the domain is unused or is held by websiteIDAllowedToHaveIt, which lets a
        /// website keep its own domain. Otherwise it reports a user error for another website of
        /// this tenant, or, after a master refresh, for another tenant.
        /// </summary>
        public static bool ValidateUniqueDomain(string domainUrl, string websiteIDAllowedToHaveIt, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValidateUniqueDomain);	try {

                // check websites (might not be refreshed, but subset does tell about all reserved domains)
                string websiteID = context.tenant.websites._websiteIDForDomain[domainUrl];
                if (CompareID.NotEmpty(websiteID)) {
                    if (CompareID.DiffID(websiteID, websiteIDAllowedToHaveIt)) {
                        return ierror.UserError(context,
                            "Website domain '{0}' is already in use.", domainUrl);
                    }

                    return true; // found domain as used by websiteID
                }

                // check other tenants
                if (!context.tenant.master.CheckRefresh(ierror, context)) return false;
                Tenant foundTenant = context.tenant.master.tenantsByDomain[domainUrl];
                // A null entry, or one belonging to the current tenant, is accepted.
                if (foundTenant != null && CompareID.DiffID(foundTenant.tenantID, context.tenant.tenantID)) {
                    return ierror.UserError(context,
                        "Website domain '{0}' is in use by another tenant.", domainUrl);
                }


            return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameValidateUniqueDomain = "Websites.ValidateUniqueDomain";

        /// <summary>
        /// Uses the name map as it is, without calling Refresh. Example: if "Support" maps to A,
        /// then allowing A passes and allowing B gives a user error.
        /// </summary>
        public static bool ValidateUniqueName(string name, string websiteIDAllowedToHaveIt, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValidateUniqueName);	try {

                string websiteID = context.tenant.websites._websiteIDForName[name];
                if (CompareID.NotEmpty(websiteID) && CompareID.DiffID(websiteID, websiteIDAllowedToHaveIt)) {
                    return ierror.UserError(context,
                        "Website name '{0}' is already in use.", name);
                }

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameValidateUniqueName = "Websites.ValidateUniqueName";

        /// <summary>
        /// With allowEmpty false, an empty ID goes on to the ID-set check instead of returning
        /// early.
        /// </summary>
        public static bool ValidateWebsiteID(string websiteID, bool allowEmpty, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValidateWebsiteID);	try {

                // skip empty
                if (CompareID.EmptyID(websiteID) && allowEmpty) return true;

                // check valid ID
		        if (!context.tenant.websites.Refresh(ierror, context)) return false;
		        if (!context.tenant.websites._websiteIDs.Has(websiteID)) {
			        return ierror.UserError(context, "Invalid website ID: {0}", websiteID);
		        }

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameValidateWebsiteID = "Websites.ValidateWebsiteID";

        public static bool ValidateWebsiteID(string websiteID, bool allowEmpty, ref Website website, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValidateWebsiteIDGet);	try {

                // skip empty
                if (CompareID.EmptyID(websiteID) && allowEmpty) return true;

                // check valid website
		        if (!ValidateWebsiteID(websiteID, allowEmpty, ierror, context)) return false;
		        // When validation recorded a user error, loading is skipped and website keeps the
		        // value it came in with.
		        if (ierror.HaveUserError()) return true; // ignore further user error

                // load website
                if (!context.tenant.websites.LoadWebsite(websiteID, ref website, ierror, context)) return false;

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameValidateWebsiteIDGet = "Websites.ValidateWebsiteIDGet";

        /// <summary>
        /// Takes the first name whose value is this ID; no match gives null. Renamed names hold
        /// null, so only the current name can match.
        /// </summary>
        public bool GetWebsiteName(string websiteID, ref string name, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetWebsiteName);	try {

                if (!Refresh(ierror, context)) return false;

                string[] names = _websiteIDForName.KeysOfItem(websiteID);
                name = names.Length > 0 ? names[0] : null;

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameGetWebsiteName = "Websites.GetWebsiteName";

        /// <summary>
        /// An unknown or removed domain gives a null websiteID while still returning true.
        /// </summary>
        public bool GetWebsiteIDForDomain(string domainUrl, ref string websiteID, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetWebsiteForDomain);	try {

                if (!Refresh(ierror, context)) return false;
                websiteID = _websiteIDForDomain[domainUrl];

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameGetWebsiteForDomain = "Websites.GetWebsiteForDomain";


        /// <summary>web site ID-s, sorted by web site name</summary>
        public bool WebsiteIDsSorted(ref List<string> websiteIDs, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameWebsiteIDsSorted);	try {

                // The result is appended to any existing list rather than replacing it.
                websiteIDs = String.NotNull(websiteIDs);
                if (!Refresh(ierror, context)) return false;

                // sort by name
                List<string> websiteNames = new List<string>();
                websiteNames.AddRange(_websiteIDForName.Keys);
                // The sort ignores case, so "Alpha" comes before "beta".
                websiteNames.Sort((l, r) => string.Compare(l, r, true));

                // pick id-s
                foreach (string websiteName in websiteNames) {
                    websiteIDs.Add(_websiteIDForName[websiteName]);
                }

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameWebsiteIDsSorted = "Websites.WebsiteIDsSorted";

        /// <summary>Returns a Website object for the new web site.</summary>
        public bool CreateWebsite(string name, ref Website website, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateWebsite);	try {

                if (!Refresh(ierror, context)) return false;
                website = new Website();
                website.name = name;

                if (!iServiceWebsitesAdd.SingleResultString(
                        context.connection, name, ref website.websiteID,
                        ierror, context)) return false;

                // place in memory
                _websites.Add(website);
                _websiteIDs.Add(website.websiteID);
                _websiteIDForName[name] = website.websiteID;

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameCreateWebsite = "Websites.CreateWebsite";

        /// <summary>
        /// Deletes in the database first, then from the in-memory ID, name and object caches. It
        /// then clears every domain that maps to this website and removes each domain's master
        /// record, returning false at the first master failure.
        /// </summary>
        public bool Delete(Website website, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDelete);	try {

                // delete website
                if (!iServiceWebsitesDelete.NoResult(
                        context.connection, CompareID.StringID(website),
                        ierror, context)) return false;

                // completed db side.
                // Remove from mem
                _websites.Remove(website);
                _websiteIDs.Remove(website.websiteID);
			    _websiteIDForName[website.name] = null;

                // delete web site domains
                Connection masterConnection = null;
                if (!context.tenant.master.GetConnection(ref masterConnection, ierror, context)) return false;
                using (masterConnection) {
                    foreach (string websiteDomain in _websiteIDForDomain.KeysSorted()) {
                        if (Compare.Comp(_websiteIDForDomain[websiteDomain], website.websiteID)) {
                            _websiteIDForDomain[websiteDomain] = null;
                            if (!Database.Master.Procedures.iServiceDomainsRemove.NoResult(
                                    masterConnection, CompareID.StringID(context.tenant), websiteDomain, ierror, context)) return false;
                        }
                    }
                }

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameDelete = "Websites.Delete";

        /// <summary>
        /// Looks up the website by segment when websiteID is empty, and by ID otherwise; if none is
        /// found it returns true and leaves urlForwardExternal unchanged.
        /// </summary>
        public static bool GetUrlForwardExternal(string websiteID, string segmentID, ref string urlForwardExternal, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetUrlForwardExternal);	try {

                Website website = null;
                if (CompareID.EmptyID(websiteID)) {
                    if (!context.tenant.websites.GetWebsiteForSegment(segmentID, ref website, ierror, context)) {
                        return false;
                    }
                    if (website == null) {
                        return true;
                    }
                } else {
                    if (!context.tenant.websites.LookForWebsite(websiteID, ref website, ierror, context)) {
                        return false;
                    }
                    if (website == null) {
                        return true;
                    }
                }
                urlForwardExternal = website.rootUrl + "/f/forward-external?id=$value -forwardexternal(guid)$";

            return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameGetUrlForwardExternal = "Websites.GetUrlForwardExternal";

        /// <summary>
        /// Finds the website by segment only; with no match, urlFindAnswer is left unchanged.
        /// </summary>
        public static bool GetUrlFindAnswers(string segmentID, ref string urlFindAnswer, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetUrlFindAnswers);	try {

                Website website = null;
                if (!context.tenant.websites.GetWebsiteForSegment(segmentID, ref website, ierror, context)) return false;
                if (website == null) return true;
                urlFindAnswer = website.rootUrl +
                    "/FindAnswers.aspx?topicID=$value -article(topicid)$&articleID=$value -article(id)$";

            return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameGetUrlFindAnswers = "Websites.GetUrlFindAnswers";

        /// <summary>
        /// Finds the website by segment and defers to the Website overload; with no match, urlLink
        /// is left unchanged.
        /// </summary>
        public static bool GetUrlLink(string segmentID, ref string urlLink, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetUrlLink);	try {

                Website web = null;
                if (!context.tenant.websites.GetWebsiteForSegment(segmentID, ref web, ierror, context)) return false;
                if (web == null) return true;

                return GetUrlLink(web, ref urlLink, ierror, context);
            } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameGetUrlLink = "Websites.GetUrlLink";

        /// <summary>
        /// Appends the link page template to rootUrl with its $…$ tokens left literal; a null
        /// website throws and ends in ExceptionError.
        /// </summary>
        public static bool GetUrlLink(Website website, ref string urlLink, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetUrlLinkWeb);	try {

                urlLink = website.rootUrl + "/Link.aspx?id=$linkID$&contact=$contactID$&value=$value$&hash=$hash$";

            return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameGetUrlLinkWeb = "Websites.GetUrlLink.web";

        /// <summary>
        /// Adds the IDs returned by the procedure into the caller's set, so repeated calls
        /// accumulate IDs in it.
        /// </summary>
        public bool ThatReferenceAutoResponse(
            string responseID, StringSet websiteIDs, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameThatReferenceAutoResponse);	try {

                List<string> websiteIDsArray = new List<string>();
                if (!iServiceAutoResponsesDeleteEffectWebsites.
                        ArrayOfStrings(
                            context.connection, CompareID.StringID(responseID),
                            ref websiteIDsArray, ierror, context)) return false;
                websiteIDs.Add(websiteIDsArray);

            return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameThatReferenceAutoResponse = "Websites.ThatReferenceAutoResponse";

        /// <summary>
        /// Searches the websites already loaded first, then refreshes and loads each ID in turn
        /// until one holds the segment. Each load stays cached, so later calls usually end in the
        /// first loop. Any failed load returns false, and no match sets found to null.
        /// </summary>
        bool GetWebsiteForSegment(string segmentID, ref Website found, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetWebsiteForSegment);	try {

            foreach (Website web in _websites.Values) {
                if (web.segmentIDs.Has(segmentID)) {
                    found = web;
                    return true;
                }
            }

            if (!Refresh(ierror, context)) return false;
            foreach (string websiteID in _websiteIDs.Values) {
                Website web = null;
                if (!LoadWebsite(websiteID, ref web, ierror, context)) return false;
                if (web.segmentIDs.Has(segmentID)) {
                    found = web;
                    return true;
                }
            }

            // websites but not found.
            found = null;

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameGetWebsiteForSegment = "Websites.GetWebsiteForSegment";

    }
}
