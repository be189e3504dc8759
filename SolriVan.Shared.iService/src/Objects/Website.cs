/*
 * Keeps one website's settings in memory and keeps them in step with the database and the
 * tenant-wide lookup tables. Each changing method first runs its stored procedures and returns
 * false on the first failure. Only after every call succeeds does it update the object's fields
 * and the shared maps: the tenant's websites by domain and by name, and the master's tenants by
 * domain. Domain changes touch two databases, the master connection for the tenant-level domain
 * record and then the tenant connection for the website link. Placeholder lookups fall back from
 * the website's own values to built-in defaults and then to the name itself.
 */
using System;
using System.Collections.Generic;
using SolriVan.Shared.Database;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
    public class Website
    {
        public string	websiteID;
        public string	name;
        public string	style = "";
        public bool		alsoUseDefaultCSS;
        public string	spamPolicyUrl;
        public string	resetMailboxID;
        public string	resetNotificationID;
        public string	rootUrl;
        /// <summary>
        /// Domains bound to this website; RootUrl falls back to the first element of GetArray when
        /// no root can be taken from the forward URL.
        /// </summary>
        public StringSet domainURLs = new StringSet();
        public StringSet segmentIDs = new StringSet();
        /// <summary>
        /// Per-website overrides that GetPlaceholder checks before builtinPlaceholders;
        /// ModifyWebsite replaces the whole table rather than merging into it.
        /// </summary>
        public StringTable<string> placeholders = new StringTable<string>();

        /// <summary>
        /// Writes the tenant-level domain record on the master connection, then the website link on
        /// the tenant connection, then the caches; a failure in either procedure returns false
        /// before any in-memory map changes.
        /// </summary>
        public bool AddDomain(string domainURL, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAddDomain);	try {

                Connection masterConnection = null;


                if (!context.tenant.master.GetConnection(
                        ref masterConnection, ierror, context)) return false;
                // The using block disposes the master connection right after its one call; the
                // website link below runs on the context's own tenant connection.
                using (masterConnection) {
                    if (!Database.Master.Procedures.iServiceDomainsAdd.NoResult(masterConnection,
                            CompareID.StringID(context.tenant),
                            domainURL,
                            ierror, context)) return false;
                }

                if (!Database.Procedures.iServiceWebsitesDomainsAdd.NoResult(context.connection,
                        CompareID.StringID(this), domainURL,
                        ierror, context)) return false;

                // Cache in tenant
                context.tenant.websites._websiteIDForDomain[domainURL] = websiteID;
                // Websites.ValidateUniqueDomain reads this master-wide map to reject a domain
                // already held by a different tenant.
                context.tenant.master.tenantsByDomain[domainURL] = context.tenant;
                domainURLs.Add(domainURL);

            return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameAddDomain = "Website.AddDomain";

        /// <summary>
        /// Mirrors AddDomain in the same order, master record first. Cache entries are overwritten
        /// with null rather than deleted, and a null tenant entry passes the other-tenant check in
        /// ValidateUniqueDomain.
        /// </summary>
        public bool RemoveDomain(string domainURL, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRemoveDomain);	try {

                Connection masterConnection = null;


                if (!context.tenant.master.GetConnection(
                        ref masterConnection, ierror, context)) return false;
                using (masterConnection) {
                    if (!Database.Master.Procedures.iServiceDomainsRemove.NoResult(masterConnection,
                            CompareID.StringID(context.tenant),
                            domainURL,
                            ierror, context)) return false;
                }

                if (!Database.Procedures.iServiceWebsitesDomainsRemove.NoResult(context.connection,
                        CompareID.StringID(this), domainURL,
                        ierror, context)) return false;

                // Cache in tenant
                context.tenant.websites._websiteIDForDomain[domainURL] = null;
                context.tenant.master.tenantsByDomain[domainURL] = null;
                domainURLs.Remove(domainURL);

            return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameRemoveDomain = "Website.RemoveDomain";

        public bool ModifyWebsite(string name, string style, bool alsoUseDefaultCSS, string resetMailboxID,
            string passwordResetNotificationID, string rootUrl, string spamPolicyUrl,
            StringTable<string> placeholders,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameModify);	try {

                // TrimEnd drops every trailing slash ("a//" becomes "a"), so the appended paths
                // never produce a double slash; a null rootUrl throws and ends in ExceptionError.
                rootUrl = rootUrl.TrimEnd('/');
                string forwardExternalUrl = rootUrl + "/f/forward-external?id=$value -forwardexternal(guid)$";
                string findAnswerUrl = rootUrl + "/FindAnswers.aspx?topicID=$value -article(topicid)$&articleID=$value -article(id)$";
                if (!Database.Procedures.iServiceWebsitesModify.NoResult(context.connection,
                        CompareID.StringID(this), name, style, alsoUseDefaultCSS,
                        CompareID.StringID(resetMailboxID), CompareID.StringID(passwordResetNotificationID),
                        forwardExternalUrl, findAnswerUrl, spamPolicyUrl,
                        ierror, context)) return false;

                // Database change succeeded
                if (!Database.Procedures.iServiceWebsitesPlaceholdersRemove.NoResult(context.connection,
                        CompareID.StringID(this),
                        ierror, context)) return false;
                // Placeholders are replaced wholesale: all rows are removed above, then one add
                // runs per key of the new table.
                foreach (string placeholderName in placeholders.Keys) {
                    if (!Database.Procedures.iServiceWebsitesPlaceholdersAdd.NoResult(context.connection,
                        CompareID.StringID(this), placeholderName, placeholders[placeholderName],
                        ierror, context)) return false;
                }

                // Update memory image
                this.style = style;
                // On a rename the old name's entry is set to null before the new name is mapped,
                // so ValidateUniqueName and GetWebsiteName see only the current name.
                if (!Compare.Comp(name, this.name)) {
                    context.tenant.websites._websiteIDForName[this.name] = null;
                    this.name = name;
                    context.tenant.websites._websiteIDForName[this.name] = websiteID;
                }
                this.resetMailboxID = resetMailboxID;
                this.resetNotificationID = passwordResetNotificationID;
                this.alsoUseDefaultCSS = alsoUseDefaultCSS;
                this.rootUrl = rootUrl;
                this.spamPolicyUrl = spamPolicyUrl;
                this.placeholders = placeholders;

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameModify = "Website.Modify";

        /// <summary>
        /// Links the segment in the database and then in memory; Websites.GetWebsiteForSegment
        /// finds websites through segmentIDs.
        /// </summary>
        public bool AddSegment(string segmentID, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAddSegment);	try {

                if (!Database.Procedures.iServiceWebsitesSegmentsAdd.NoResult(context.connection,
                        CompareID.StringID(this), CompareID.StringID(segmentID),
                        ierror, context)) return false;
                segmentIDs.Add(segmentID);

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameAddSegment = "Website.AddSegment";

        public bool RemoveSegment(string segmentID, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRemoveSegment);	try {

                if (!Database.Procedures.iServiceWebsitesSegmentsRemove.NoResult(context.connection,
                        CompareID.StringID(this), CompareID.StringID(segmentID),
                        ierror, context)) return false;
                segmentIDs.Remove(segmentID);

            return true; } catch (Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameRemoveSegment = "Website.RemoveSegment";

        /// <summary>
        /// Default values, given as alternating name and value arguments. A name listed here never
        /// falls through to the name itself in GetPlaceholder, even when its value is empty.
        /// </summary>
        public static StringTable<string> builtinPlaceholders = new StringTable<string>(
            "common-javascript", "ngappbuiltin-common-javascript",
            "customer-info-head", "",
            "customer-info-body", "",
            "customer-info-search-body", "",
            "messagequeue-head", "",
            "messagequeue-body", "",
            "message-portal-head", "",
            "message-portal-body", "",
            "customerportal-tabs-head", "",
            "customerportal-tabs-body", "",
            "messagequeue-myqueue-body", "",
            "stockresponse-list", "stockresponse-list-full",
            "myqueue-answer-actions", "ngappbuiltin-myqueue-answer-actions",
            "dashboard-body", "dashboard",
            "dashboard-body1", "my-interaction-form",
            "dashboard-body2", "my-answers-form",
            "dashboard-body3", "support-form",
            "dashboard-body4", "",
            "registration", "",
            "previewdialer-head", "",
            "previewdialer-body", "",
            "customerportal-treeview-head", "",
            "customerportal-treeview-body", "",
            "customerportal-header", "",
            "customerportal-footer", "",
            "assigned-messages-head", "",
            "assigned-messages-body", "",
            "agentapp-plugins-body", "",
            "agentapp-plugins-head", "",
            "messagequeue-body", "",
            "messagequeue-head", ""
            );

        /// <summary>
        /// Resolves in three steps and returns true unless an exception occurs. For example,
        /// "dashboard-body" with no website override gives "dashboard", and an unlisted name "foo"
        /// gives "foo".
        /// </summary>
        public bool GetPlaceholder(string name, ref string value, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetPlaceholder);	try {

		    // The null checks depend on the StringTable indexer yielding null for a missing key.
		    value = placeholders[name];
		    if (value != null) return true;

		    value = builtinPlaceholders[name];
		    if (value != null) return true;

		    value = name;

            return true; } catch(Exception e) { return ierror.ExceptionError(context, e); }
        } static string nameGetPlaceholder = "Website.GetPlaceholder";

        public string RootUrl(string forwardUrl)
        {
            string forwardExternal = String.NotNull(forwardUrl);
            int i1 = forwardExternal.IndexOf("/Forward.aspx");
            int i2 = forwardExternal.IndexOf("/f/forward-external");
            int i = i1 == -1 ? i2 : i1;
            // The check needs i > 0, so a match at index 0, which would give an empty prefix,
            // falls through to the domain fallback.
            if (i > 0) return forwardExternal.Substring(0, i);
            if (domainURLs.Count > 0) return "http://" + domainURLs.GetArray()[0];
            return "";
        }

        /// <summary>
        /// ByIDList keyed by websiteID, with names taken from GetName; Websites._websites holds one
        /// of these.
        /// </summary>
        public class List : ByIDList<Website>
        {
            public override string GetID(Website obj) {
                return obj.websiteID;
            }
            public override string GetName(Website obj) {
                return obj.name;
            }
        }
    }
}
