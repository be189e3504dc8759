/*
 * Serves customer-information web operations for one call: listing searchable fields, simple and
 * advanced contact search, reading and writing a contact's details and subscriptions, and looking
 * up a contact by login. Each public entry point builds a root Context and wraps this instance in
 * a WebServiceHelper with the session owner, domain URL and IP address. It then passes a nested
 * worker's Work method, SessionManager.VerifySession and the log file name to WebServiceFunction,
 * and returns the payload the worker filled. Workers first run one of the static Check methods,
 * then read the contact and accessible segment IDs held on this service instance and call tenant
 * objects. The detail workers write the canModifyLogins flag, which is read back through the
 * IPropertyFilter methods. Contact search rows are sorted with ContactResultComparer before one
 * page is sliced out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Services;
using Sample;
using SolriVan.iService.WebService.Services.Implementation;
using SolriVan.iService.WebService.Services.Search;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.ActionSteps;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Objects.Properties;
using static SolriVan.Shared.iService.Objects.Search;
using Array = System.Array;

namespace SolriVan.iService.WebService.Services.CustomerInfo
{
    using Agents = SolriVan.Shared.iService.Objects.Agents;
    using Contact = SolriVan.Shared.iService.Objects.Contact;
    /// <summary>
    /// Web service impl. Created per web service call.
    /// Verify correct session ownership before calling interface calls.
    /// </summary>
    public class CustomerInfo : ICustomerInfo, IPropertyFilter, AccessControlHelper.IContact, AccessControlHelper.IAccessibleSegmentIDs
    {
        /// <summary>
        /// The base URL, session owner, client IP and log file name are stored only so they can be
        /// forwarded to every WebServiceHelper and WebServiceFunction call below.
        /// </summary>
        private string domainURL;
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;
        /// <summary>
        /// Starts false. The get-details and set-details workers overwrite it with the result of
        /// comparing the agent's type with the contact's type, then force it true for self edits.
        /// CanModifyLogins returns it.
        /// </summary>
        private bool canModifyLogins;
        /// <summary>
        /// The contact and segment set are exposed through the AccessControlHelper interfaces and
        /// are not assigned anywhere else in this class. The workers read them only after their
        /// access check has run.
        /// </summary>
        private Contact contact;
        private StringSet accessibleSegmentIDs;

        // Used by the scripting system to find its way back here

        private static string nameCheckReadAccess =
            "CheckReadAccess";
        private static string nameCheckAdminAccess =
            "CheckAdminAccess";
        private static string nameCheckReadAccessToContact =
            "CheckReadAccessToContact";
        private static string nameCheckWriteAccessToContact =
            "CheckWriteAccessToContact";
        /// <summary>
        /// Each entry-point name is passed by ref into that operation's root Context. The Check
        /// names above label contexts nested under a worker's context.
        /// </summary>
        private static string nameCustomerInfoGetSearchFields =
            "CustomerInfoGetSearchFields";
        private static string nameCustomerInfoSearchSimple =
            "CustomerInfoSearchSimple";
        private static string nameCustomerInfoSearchAdvanced =
            "CustomerInfoSearchAdvanced";
        private static string nameCustomerInfoGetDetails =
            "CustomerInfoGetDetails";
        /// <summary>
        /// Both CustomerInfoSetDetails overloads use this one name, so their contexts carry the
        /// same label.
        /// </summary>
        private static string nameCustomerInfoSetDetails =
            "CustomerInfoSetDetails";
        private static string nameCustomerInfoGetSubscriptions =
            "CustomerInfoGetSubscriptions";
        private static string nameCustomerInfoSetSubscriptions =
            "CustomerInfoSetSubscriptions";
        private static string nameCustomerInfoSearchLogin =
            "CustomerInfoSearchLogin";

        /// <summary>
        /// Only stores call-level values. No session check or data access happens until a public
        /// operation runs.
        /// </summary>
        public CustomerInfo(
            string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }

        // AccessControlHelper support

        public Contact Contact
        {
            get { return this.contact; }
            set { this.contact = value; }
        }

        public StringSet AccessibleSegmentIDs
        {
            get { return this.accessibleSegmentIDs; }
            set { this.accessibleSegmentIDs = value; }
        }

        // Access util

        static private bool CheckReadAccess(
            ServiceResult resultImpl, CustomerInfo custInfo,
            IError ierror, Context caller)
        {
            // Nests a context named for this check under the worker's context, so anything
            // recorded during the check is traced to both.
            Context context = new Context(caller,
                ref CustomerInfo.nameCheckReadAccess);

            try
            {
                // A single test group holding the tenant's Customer Info tab right and a
                // caller-is-agent test built with false. This pair gates the search-field, search
                // and login-lookup workers.
                AccessControlHelper.AccessRights allowed =
                    new AccessControlHelper.AccessRights(new SolriVan.Shared.iService.Objects.AccessRights.SystemRight[] {
                        resultImpl.tenant.accessRights.rightTabTopCustomerInfo });
                AccessControlHelper.CallerIsAgent allowed2 =
                    new AccessControlHelper.CallerIsAgent(custInfo, false);
                if (!AccessControlHelper.CheckAccess(resultImpl, 
                    new AccessControlHelper.Test[][] {
                    new AccessControlHelper.Test[] { allowed, allowed2 } }, 
                    ierror, context))
                    return false;

                return true;
            }
            catch (Exception exception)
            {
                // Any exception is handed to ExceptionError, and its return value becomes the
                // check's result. The other checks and workers follow the same pattern.
                return ierror.ExceptionError(context, exception);
            }
        }

        static private bool CheckAdminAccess(
            ServiceResult resultImpl, CustomerInfo custInfo,
            IError ierror, Context caller)
        {
            Context context = new Context(caller,
                ref CustomerInfo.nameCheckAdminAccess);

            try
            {
                // Admin variant: the group needs both the Admin Tools tab right and the Admin
                // Contact Summary right. The agent test is built with true instead of false.
                AccessControlHelper.AccessRights allowed =
                    new AccessControlHelper.AccessRights(new SolriVan.Shared.iService.Objects.AccessRights.SystemRight[] {
                        resultImpl.tenant.accessRights.rightTabTopAdminTools,
                        resultImpl.tenant.accessRights.rightTabAdminContactSummary });
                AccessControlHelper.CallerIsAgent allowed2 =
                    new AccessControlHelper.CallerIsAgent(custInfo, true);
                if (!AccessControlHelper.CheckAccess(resultImpl,
                    new AccessControlHelper.Test[][] {
                        new AccessControlHelper.Test[] { allowed, allowed2 } },
                    ierror, context))
                    return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }


        static private bool CheckReadAccessToContact(
            ServiceResult resultImpl, CustomerInfo custInfo,
            string contactID,
            IError ierror, Context caller)
        {
            Context context = new Context(caller,
                ref CustomerInfo.nameCheckReadAccessToContact);

            try
            {
                // custInfo is passed twice, once for each AccessControlHelper interface this class
                // implements, so the test can work with the Contact and AccessibleSegmentIDs
                // properties.
                AccessControlHelper.AgentContactAccess allowed =
                    new AccessControlHelper.AgentContactAccess(
                        contactID, custInfo, custInfo, false);
                AccessControlHelper.AccessRights allowed2 =
                    new AccessControlHelper.AccessRights(new SolriVan.Shared.iService.Objects.AccessRights.SystemRight[] {
                        resultImpl.tenant.accessRights.rightTabTopCustomerInfo });
                AccessControlHelper.AccessRights allowed3 =
                    new AccessControlHelper.AccessRights(new SolriVan.Shared.iService.Objects.AccessRights.SystemRight[] {
                        resultImpl.tenant.accessRights.rightTabTopMessageQueue });
                // Two groups share the same contact test. The first pairs it with the Customer
                // Info tab right and the second with the Message Queue tab right; CheckAccess
                // decides how the groups combine.
                if (!AccessControlHelper.CheckAccess(resultImpl,
                    new AccessControlHelper.Test[][] {
                        new AccessControlHelper.Test[] { allowed, allowed2 },
                        new AccessControlHelper.Test[] { allowed, allowed3 } },
                    ierror, context))
                    return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }


        static private bool CheckWriteAccessToContact(
            ServiceResult resultImpl, CustomerInfo custInfo,
            string contactID,
            IError ierror, Context caller)
        {
            Context context = new Context(caller,
                ref CustomerInfo.nameCheckWriteAccessToContact);

            try
            {
                // Same contact test as the read check, built with the same false flag.
                AccessControlHelper.AgentContactAccess allowed =
                    new AccessControlHelper.AgentContactAccess(
                        contactID, custInfo, custInfo, false);
                // Write differs from read only here: the first group needs the Customer Info
                // modify right as well as the tab right. The Message Queue group is unchanged from
                // the read check.
                AccessControlHelper.AccessRights allowed2 =
                    new AccessControlHelper.AccessRights(new SolriVan.Shared.iService.Objects.AccessRights.SystemRight[] {
                        resultImpl.tenant.accessRights.rightTabTopCustomerInfo,
                        resultImpl.tenant.accessRights.rightTabCustomerInfoModify });
                AccessControlHelper.AccessRights allowed3 =
                    new AccessControlHelper.AccessRights(new SolriVan.Shared.iService.Objects.AccessRights.SystemRight[] {
                        resultImpl.tenant.accessRights.rightTabTopMessageQueue });
                if (!AccessControlHelper.CheckAccess(resultImpl,
                    new AccessControlHelper.Test[][] {
                        new AccessControlHelper.Test[] { allowed, allowed2 },
                        new AccessControlHelper.Test[] { allowed, allowed3 } },
                    ierror, context))
                    return false;

                return true;
            }
            catch (Exception exception)
            {
                return ierror.ExceptionError(context, exception);
            }
        }

        // temporary name until conflict is resolved
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "return")]
        public MessageQueueSearch.SearchGetFieldsResult CustomerInfoGetSearchFields()
        {
            // Public entry points have no caller context, so null makes this the root of the chain
            // that the worker and the access check extend.
            Context caller = new Context(null,
                ref nameCustomerInfoGetSearchFields);
            // The helper owns a fresh worker result object, webService.result. Its Work method is
            // passed as a delegate, and after the call the payload is read from that same object.
            WebServiceHelper<CustomerInfoGetSearchFieldsResult, CustomerInfo> webService =
                new WebServiceHelper<CustomerInfoGetSearchFieldsResult, CustomerInfo>(
                    this, sessionID, this.domainURL, this.ipAddress);

            webService.WebServiceFunction(webService.result.CustomerInfoGetSearchFieldsWork,
                SessionManager.VerifySession, logFileName, caller);

            // Returns the payload that the worker filled in place; the worker's own return value
            // only signals success or failure.
            return webService.result.result;
        }

        /// <summary>
        /// Obsolete, use variant that takes a SearchAdvancedParameter
        /// as the first parameter instead.
        /// </summary>
        /// <param name="parameter">The search parameter.</param>
        /// <param name="numResultsPerPage">The number of results
        ///     per page</param>
        /// <param name="pageNumber">Which page of results to
        ///     return</param>
        /// <returns>The result of the search.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "return")]
        public SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSearchResult CustomerInfoSearch(
            SearchParameter parameter, int numResultsPerPage, int pageNumber)
        {
            Context caller = new Context(null,
                ref nameCustomerInfoSearchSimple);

            // The generic arguments after CustomerInfo list, in order, the extra values that
            // WebServiceFunction forwards to the worker ahead of its helper, error and context
            // parameters.
            WebServiceHelper<CustomerInfoSearchResult, CustomerInfo,
                SearchParameter, int, int> webService =
                new WebServiceHelper<CustomerInfoSearchResult, CustomerInfo,
                    SearchParameter, int, int>(
                    this, sessionID, this.domainURL, this.ipAddress);
            // Routes the simple search to its own worker, which rewrites the query into advanced
            // form and then runs the same advanced worker.
            webService.WebServiceFunction(
                webService.result.CustomerInfoSearchSimpleWork,
                SessionManager.VerifySession, logFileName, caller,
                parameter, numResultsPerPage, pageNumber);

            return webService.result.result;
        }

        /// <summary>
        /// Perform an advanced search.
        /// </summary>
        /// <param name="parameter">The advanced search parameter.</param>
        /// <param name="numResultsPerPage">The maximum results to list
        ///     on a single page of search results.</param>
        /// <param name="pageNumber">The 0-based page number of search
        ///     results to return.</param>
        /// <returns>The result of the search.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "return")]
        public SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSearchResult CustomerInfoSearch(
            SearchAdvancedParameter parameter, int numResultsPerPage, int pageNumber,
            ContactSortColumn[] sort, bool useCached)
        {
            Context caller = new Context(null,
                ref nameCustomerInfoSearchAdvanced);

            WebServiceHelper<CustomerInfoSearchResult, CustomerInfo,
                SearchAdvancedParameter, int, int, ContactSortColumn[],
                bool> webService =
                new WebServiceHelper<CustomerInfoSearchResult, CustomerInfo,
                    SearchAdvancedParameter, int, int, ContactSortColumn[],
                    bool>(
                    this, sessionID, this.domainURL, this.ipAddress);
            // sort and useCached are forwarded unchanged. The worker validates the page number,
            // page size and sort array itself.
            webService.WebServiceFunction(
                webService.result.CustomerInfoSearchWork,
                SessionManager.VerifySession, logFileName, caller,
                parameter, numResultsPerPage, pageNumber, sort, useCached);

            return webService.result.result;
        }

        /// <summary>
        /// Get the customer information for a contact.
        /// </summary>
        /// <param name="contactID">The contact's ID.</param>
        /// <returns>Customer information structure.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "return")]
        public SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoGetDetailsResult
            CustomerInfoGetDetails(string contactID)
        {
            Context caller = new Context(null,
                ref CustomerInfo.nameCustomerInfoGetDetails);

            WebServiceHelper<CustomerInfoGetDetailsResult, CustomerInfo, string> webService =
                new WebServiceHelper<CustomerInfoGetDetailsResult, CustomerInfo, string>(
                    this, sessionID, this.domainURL, this.ipAddress);
            // contactID is forwarded untrimmed; the worker trims it before the contact access
            // check uses it.
            webService.WebServiceFunction(
                webService.result.CustomerInfoGetDetailsWork,
                SessionManager.VerifySession, logFileName, caller,
                contactID);

            return webService.result.result;
        }

        /// <summary>
        /// Obsolete, use variant that takes a CustomerInfoSetDetailsAdvancedParameter
        /// as the third parameter instead.
        /// </summary>
        /// <param name="contactID">The ID of the contact record to update.</param>
        /// <param name="properties">The new field values.</param>
        /// <returns>Whether any errors were generated.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "return")]
        public SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsResult CustomerInfoSetDetails(
            string contactID, CustomerInfoSetDetailsParameter properties)
        {
            Context caller = new Context(null,
                ref CustomerInfo.nameCustomerInfoSetDetails);

            // Both SetDetails overloads share this helper shape so that one worker serves them.
            // Each overload passes a literal null in the parameter slot it does not use.
            WebServiceHelper<CustomerInfoSetDetailsResult, CustomerInfo,
                string, CustomerInfoSetDetailsParameter,
                CustomerInfoSetDetailsAdvancedParameter> webService =
                new WebServiceHelper<CustomerInfoSetDetailsResult, CustomerInfo,
                    string, CustomerInfoSetDetailsParameter,
                    CustomerInfoSetDetailsAdvancedParameter>(
                    this, sessionID, this.domainURL, this.ipAddress);
            // Legacy form: properties goes in the details slot and advanced is null. When
            // properties is not null, the worker converts it to the advanced form before writing.
            webService.WebServiceFunction(
                webService.result.CustomerInfoSetDetailsWork,
                SessionManager.VerifySession, logFileName, caller,
                contactID, properties, null);

            return webService.result.result;
        }

        /// <summary>
        /// Set the customer information for a contact.  This overload provides
        /// more advanced options.
        /// </summary>
        /// <param name="contactID">The ID of the contact record to update.</param>
        /// <param name="advanced">New values and other parameters for the operation.</param>
        /// <returns>Whether any errors were generated.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "return")]
        public SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsResult CustomerInfoSetDetailsAdvanced(
            string contactID, CustomerInfoSetDetailsAdvancedParameter advanced)
        {
            Context caller = new Context(null,
                ref CustomerInfo.nameCustomerInfoSetDetails);

            WebServiceHelper<CustomerInfoSetDetailsResult, CustomerInfo,
                string, CustomerInfoSetDetailsParameter,
                CustomerInfoSetDetailsAdvancedParameter> webService =
                new WebServiceHelper<CustomerInfoSetDetailsResult, CustomerInfo,
                    string, CustomerInfoSetDetailsParameter,
                    CustomerInfoSetDetailsAdvancedParameter>(
                    this, sessionID, this.domainURL, this.ipAddress);
            // Advanced form: the details slot is null, so the worker skips the conversion and
            // writes advanced as given.
            webService.WebServiceFunction(
                webService.result.CustomerInfoSetDetailsWork,
                SessionManager.VerifySession, logFileName, caller,
                contactID, null, advanced);

            return webService.result.result;
        }

        /// <summary>
        /// Get the subscriptions of a contact.
        /// </summary>
        /// <param name="contactID">The contact's ID.</param>
        /// <returns>Customer information structure.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "return")]
        public Contact.CustomerInfoGetSubscriptionsResult
            CustomerInfoGetSubscriptions(string contactID)
        {
            Context caller = new Context(null,
                ref CustomerInfo.nameCustomerInfoGetSubscriptions);

            WebServiceHelper<CustomerInfoGetSubscriptionsResult, CustomerInfo, string> webService =
                new WebServiceHelper<CustomerInfoGetSubscriptionsResult, CustomerInfo, string>(
                    this, sessionID, this.domainURL, this.ipAddress);
            webService.WebServiceFunction(
                webService.result.CustomerInfoGetSubscriptionsWork,
                SessionManager.VerifySession, logFileName, caller,
                contactID);

            return webService.result.result;
        }

        /// <summary>
        /// Set the subscriptions of a contact.
        /// </summary>
        /// <param name="contactID">The ID of the contact record to update.</param>
        /// <param name="details">The new subscription values.</param>
        /// <returns>Result with error information.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "return")]
        public BoolWithErrorsResult CustomerInfoSetSubscriptions(
            string contactID, Contact.CustomerInfoSetSubscriptionsParameter details)
        {
            Context caller = new Context(null,
                ref CustomerInfo.nameCustomerInfoSetSubscriptions);

            // The worker's result type wraps BoolWithErrorsResult, which is what this method
            // returns.
            WebServiceHelper<CustomerInfoSetSubscriptionsResult, CustomerInfo, string,
                Contact.CustomerInfoSetSubscriptionsParameter> webService =
                new WebServiceHelper<CustomerInfoSetSubscriptionsResult, CustomerInfo, string,
                    Contact.CustomerInfoSetSubscriptionsParameter>(
                    this, sessionID, this.domainURL, this.ipAddress);
            webService.WebServiceFunction(
                webService.result.CustomerInfoSetSubscriptionsWork,
                SessionManager.VerifySession, logFileName, caller,
                contactID, details);

            return webService.result.result;
        }

        /// <summary>
        /// Search for a login.
        /// </summary>
        /// <param name="login">The login email to search for.</param>
        /// <returns>A result with the contact ID if one is found. Otherwise returns empty string
        ///     if fails or not found.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "return")]
        public BoolWithErrorsResult CustomerInfoSearchLogin(string login)
        {
            Context caller = new Context(null, ref nameCustomerInfoSearchLogin);

            WebServiceHelper<CustomerInfoSearchLoginResult, CustomerInfo, string> webService =
                new WebServiceHelper<CustomerInfoSearchLoginResult, CustomerInfo, string>(
                    this, sessionID, this.domainURL, this.ipAddress);
            // The worker sets a contact ID on the result only when the login matches a contact
            // that shares a segment with the caller. It sets success whenever the lookup completes
            // without failure.
            webService.WebServiceFunction(
                webService.result.CustomerInfoSearchLoginWork,
                SessionManager.VerifySession, logFileName, caller,
                login);

            return webService.result.result;
        }

        /// <summary>
        /// Used when generating customer info collection, to test whether a property
        /// definition should be included in the output.
        /// </summary>
        /// <param name="property"></param>
        /// <returns>Whether to include.</returns>
        /// <remarks>This method should only be called by the core code.</remarks>
        public bool IncludeProperty(ContactPropertyDefinition property)
        {
            // Agent settings are left out of customer info output, just as the search-field worker
            // skips them.
            if (property.isAgentSetting)
                return false;
            return true;
        }

        /// <summary>
        /// Used when generating customer info collection, to test whether a property value
        /// should be included in the output.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="values"></param>
        /// <returns>Whether to include.</returns>
        /// <remarks>This method should only be called by the core code.</remarks>
        public bool IncludeProperty(ContactPropertyDefinition property,
            ContactProperties values)
        {
            // Every value of an included property is kept; no per-value filtering is applied.
            return true;
        }

        /// <summary>
        /// Used when generating customer info collection, to test whether a property value
        /// can be set by agents, where the agent access rights apply.
        /// </summary>
        /// <param name="property"></param>
        /// <returns>Whether to include.</returns>
        /// <remarks>This method should only be called by the core code.</remarks>
        public bool AllowSet(ContactPropertyDefinition property)
        {
            // As far as this filter is concerned, every property may be set through this service.
            return true;
        }

        /// <summary>
        /// Whether agent can set password.
        /// </summary>
        /// <returns>Whether to include.</returns>
        /// <remarks>This method should only be called by the core code.</remarks>
        public bool CanSetPassword()
        {
            // Password changes are refused through this service, whatever the caller's rights.
            return false;
        }

        /// <summary>
        /// Whether agent can set login.
        /// </summary>
        /// <returns>Whether to include.</returns>
        /// <remarks>This method should only be called by the core code.</remarks>
        public bool CanModifyLogins()
        {
            // Returns the flag computed by the get-details or set-details worker. Before either
            // worker runs on this instance, it is false.
            return this.canModifyLogins;
        }

        /// <summary>
        /// Whether logins can be included.
        /// </summary>
        /// <returns>Whether to include.</returns>
        /// <remarks>This method should only be called by the core code.</remarks>
        public bool IncludeLogins()
        {
            // Logins always appear in the output. Whether they may be changed is decided
            // separately by CanModifyLogins.
            return true;
        }

        /// <summary>
        /// Whether agent can set openid.
        /// </summary>
        /// <returns>Whether to include.</returns>
        /// <remarks>This method should only be called by the core code.</remarks>
        public bool CanSetOpenID()
        {
            // OpenID changes are refused through this service, whatever the caller's rights.
            return false;
        }

        // Workers

        public class CustomerInfoGetSearchFieldsResult : ServiceResultImpl<MessageQueueSearch.SearchGetFieldsResult>
        {
            // Used by the scripting system to find its way back here

            private static string nameCustomerInfoGetSearchFieldsWork =
                "CustomerInfoGetSearchFieldsWork";

            // Work functions -- should be as thin as possible; logic
                // should be found in common through-path locations

            public bool CustomerInfoGetSearchFieldsWork(
                HelperBase<CustomerInfoGetSearchFieldsResult, CustomerInfo> webService,
                IError ierror, Context caller)
            {
                Context context = new Context(caller,
                    ref CustomerInfoGetSearchFieldsResult.nameCustomerInfoGetSearchFieldsWork);

                try
                {
                    // access rights
                    if (!CustomerInfo.CheckReadAccess(this,
                        webService.serviceImpl, ierror, context))
                        return false;
                    // If a user error has been recorded, stop without building fields and return
                    // true. That way the error is reported to the caller rather than treated as a
                    // failure of the call.
                    if (ierror.HaveUserError())
                        return true;

                    // The segment set held on the service instance, read after the access check.
                    // It decides below which property definitions the caller may search.
                    StringSet segmentIDs = webService.serviceImpl.accessibleSegmentIDs;
                    // An alias to the payload, so MakeField appends straight into what the entry
                    // point returns. The five fixed pseudo-fields are added first, in this order,
                    // ahead of any property fields.
                    MessageQueueSearch.SearchGetFieldsResult result = this.result;

                    // get search results and translate
                    MessageQueueSearch.MakeField("all", "-- All --", result);
                    MessageQueueSearch.MakeField("ID", "-- ID --", result);
                    MessageQueueSearch.MakeField("login", "-- Login --", result);
                    MessageQueueSearch.MakeField("loginbounced", "-- Login (Bounced) --", result);
                    MessageQueueSearch.MakeField("segment", "-- Segment Membership --", result);
                    // The definition collection is refreshed before its dictionary is enumerated,
                    // and each definition is refreshed before its flags are read.
                    if (!context.connection.CheckRefresh(ierror, context,
                        tenant.contactPropertyDefinitions))
                        return false;
                    foreach (ContactPropertyDefinition def in
                        tenant.contactPropertyDefinitions.definitionsByID.Values)
                    {
                        // Definitions that the collection marks as special use never become
                        // fields.
                        if (tenant.contactPropertyDefinitions.IsSpecialUse(def))
                            continue;
                        if (!context.connection.CheckRefresh(ierror, context, def))
                            return false;
                        if (def.isAgentSetting)
                            continue; // can't search agent settings
                        // AccessibleToAgent fills accessAllowed by ref. Starting at false means a
                        // definition is skipped unless the call grants access.
                        bool accessAllowed = false; // shouldn't stay false unless error
                        if (!def.AccessibleToAgent(segmentIDs, ref accessAllowed, ierror, context))
                            return false;
                        if (!accessAllowed)
                            continue; // not accessible to caller
                        // Property fields use the property ID as key and the display name as
                        // label, in the dictionary's enumeration order.
                        MessageQueueSearch.MakeField(def.propertyID, def.name, result);
                    }

                    // result
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        /// <summary>
        /// Orders search rows by a list of columns, comparing each column in turn until one
        /// differs.
        /// </summary>
        public class ContactResultComparer : IComparer<SolriVan.Shared.iService.Objects.ContactSearch.SearchResults.Row>
        {
            /// <summary>
            /// Held as given; null and empty both select the default ordering by login.
            /// </summary>
            private ContactSortColumn[] sortOrder;

            public ContactResultComparer(ContactSortColumn[] sortOrder)
            {
                this.sortOrder = sortOrder;
            }

            public int Compare(SolriVan.Shared.iService.Objects.ContactSearch.SearchResults.Row left,
                SolriVan.Shared.iService.Objects.ContactSearch.SearchResults.Row right)
            {
                // With no sort columns, login is compared case-sensitively. With sort columns,
                // every listed column is compared ignoring case.
                if (this.sortOrder == null ||
                    this.sortOrder.Length == 0)
                    return string.Compare(left.login, right.login);
                else
                {
                    int result;
                    // Example with {COMPANY, NAME_REVERSE}: rows (Acme, Al) and (ACME, Bo) tie on
                    // company because case is ignored. Names are then compared with the operands
                    // swapped, giving a positive result for Al against Bo, so Bo sorts first.
                    foreach (ContactSortColumn sort in this.sortOrder)
                    {
                        switch (sort)
                        {
                            case ContactSortColumn.NAME:
                                result = string.Compare(left.name, right.name, true);
                                break;
                            // Reverse variants swap the operands instead of negating the result,
                            // which produces descending order.
                            case ContactSortColumn.NAME_REVERSE:
                                result = string.Compare(right.name, left.name, true);
                                break;
                            case ContactSortColumn.COMPANY:
                                result = string.Compare(left.company, right.company, true);
                                break;
                            case ContactSortColumn.COMPANY_REVERSE:
                                result = string.Compare(right.company, left.company, true);
                                break;
                            case ContactSortColumn.ADDRESS:
                                result = string.Compare(left.address, right.address, true);
                                break;
                            case ContactSortColumn.ADDRESS_REVERSE:
                                result = string.Compare(right.address, left.address, true);
                                break;
                            case ContactSortColumn.PHONE:
                                result = string.Compare(left.phone, right.phone, true);
                                break;
                            case ContactSortColumn.PHONE_REVERSE:
                                result = string.Compare(right.phone, left.phone, true);
                                break;
                            // EMAIL compares the login field, the same field the default ordering
                            // uses, but ignoring case.
                            case ContactSortColumn.EMAIL:
                                result = string.Compare(left.login, right.login, true);
                                break;
                            case ContactSortColumn.EMAIL_REVERSE:
                                result = string.Compare(right.login, left.login, true);
                                break;
                            // Unknown column values count as equal, so comparison moves on to the
                            // next listed column.
                            default:
                                result = 0;
                                break;
                        }
                        if (result != 0)
                            return result;
                    }
                    // When every listed column is equal, the rows compare as equal, and
                    // Array.Sort, which is not stable, may leave them in any order.
                    return 0;
                }
            }
        }

        /// <summary>
        /// Inside this class the bare name CustomerInfoSearchResult means this nested worker class.
        /// The fully qualified name picks the namespace-level payload type that the worker fills.
        /// </summary>
        public class CustomerInfoSearchResult : ServiceResultImpl<SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSearchResult>
        {
            // Used by the scripting system to find its way back here

            private static string nameCustomerInfoSearchSimpleWork =
                "CustomerInfoSearchSimpleWork";
            private static string nameCustomerInfoSearchWork =
                "CustomerInfoSearchWork";

            // Work functions -- should be as thin as possible; logic
            // should be found in common through-path locations

            public bool CustomerInfoSearchSimpleWork(
                SearchParameter parameter,
                int numResultsPerPage, int pageNumber,
                Helper<CustomerInfoSearchResult, CustomerInfo> webService,
                IError ierror, Context caller)
            {
                Context context = new Context(caller,
                    ref CustomerInfoSearchResult.nameCustomerInfoSearchSimpleWork);

                try
                {
                    // Rewrites the flat simple query into groups. Example: fields A, B, C with
                    // isAndNotOr true become three groups [A], [B], [C]; with it false they become
                    // one group [A, B, C]. ConvertSearchParameter decides how groups and fields
                    // combine.
                    SearchAdvancedParameter parameter2 = new SearchAdvancedParameter();
                    SearchGroup group = null;
                    foreach (SearchParameterField field in parameter.fields)
                    {
                        if (parameter.isAndNotOr)
                        {
                            group = new SearchGroup();
                            parameter2.groups.Add(group);
                            group.fields.Add(field);
                        }
                        else
                        {
                            // In the single-group case, the group is created on the first field.
                            // An empty field list therefore yields no groups, which the advanced
                            // worker's group-count check rejects as a user error.
                            if (group == null)
                            {
                                group = new SearchGroup();
                                parameter2.groups.Add(group);
                            }
                            group.fields.Add(field);
                        }
                    }
                    // Apart from the fields, only the time window is carried over into the
                    // advanced parameter.
                    parameter2.timeEnd = parameter.timeEnd;
                    parameter2.timeStart = parameter.timeStart;

                    // Simple searches always sort by EMAIL, which is login ignoring case, and pass
                    // true for useCached.
                    return CustomerInfoSearchWork(parameter2, numResultsPerPage, pageNumber,
                        new ContactSortColumn[] { ContactSortColumn.EMAIL },
                        true, // keep defaults
                        webService, ierror, context);
                }
                catch (Exception exception)
                {
                    // A null parameter throws when the foreach reads its fields and ends up here.
                    return ierror.ExceptionError(context, exception);
                }
            }

        
            public bool CustomerInfoSearchWork(
                SearchAdvancedParameter parameter,
                int numResultsPerPage, int pageNumber,
                ContactSortColumn[] sort, bool useCached,
                Helper<CustomerInfoSearchResult, CustomerInfo> webService,
                IError ierror, Context caller)
            {
                Context context = new Context(caller,
                    ref CustomerInfoSearchResult.nameCustomerInfoSearchWork);

                try
                {
                    // fixup input parameters
                    parameter = Pointer.KeepNotNull(parameter);
                    // Inputs are normalized before the access check so that the validation below
                    // reads the normalized group list and sort array.
                    parameter.groups = Pointer.KeepNotNull(parameter.groups);
                    sort = Pointer.KeepNotNull(sort);
                    // access rights
                    if (!CustomerInfo.CheckReadAccess(this,
                        webService.serviceImpl, ierror, context))
                        return false;
                    // As in the other workers, a recorded user error stops the search and is
                    // returned as a handled call.
                    if (ierror.HaveUserError())
                        return true;

                    // verify input parameters
                    if (pageNumber < 0)
                        return ierror.UserError(context,
                            "Invalid result page number specified: {0}",
                            pageNumber);
                    // Page size must be 1 to 1000 and the page number must be non-negative. Each
                    // failure records a user error and returns that call's result.
                    if (numResultsPerPage < 1 || numResultsPerPage > 1000)
                        return ierror.UserError(context,
                            "Invalid number of results per page specified: {0}",
                            numResultsPerPage);
                    // At least one group and one sort column are required, so the comparer's login
                    // fallback for an empty sort array is never reached from here.
                    if (parameter.groups.Count < 1)
                        return ierror.UserError(context,
                            "Invalid number of search field groups.");
                    if (sort.Length < 1)
                        return ierror.UserError(context,
                            "Invalid sort order specified.");

                    // get accessible segmentIDs
                    StringSet segmentIDs = webService.serviceImpl.accessibleSegmentIDs;

                    // get search parameters
                    SolriVan.Shared.iService.Objects.ContactSearch.SearchParam param =
                        new SolriVan.Shared.iService.Objects.ContactSearch.SearchParam(null, segmentIDs);
                    // The contact search parameter carries the caller's accessible segment set,
                    // and ConvertSearchParameter fills its criteria from the groups.
                    if (!SolriVan.Shared.iService.Objects.Search.ConvertSearchParameter(
                        parameter.groups, param, ierror, context))
                        return false;

                    // get search results and translate
                    SolriVan.Shared.iService.Objects.ContactSearch.SearchResults searchResults = null;
                    // No paging is passed to the tenant search. The page is cut from its results
                    // here, after sorting.
                    if (!this.tenant.contacts.search.Search(param, ref searchResults, ierror,
                        context))
                        return false;

                    // get the requested page and transcribe
                    int start = pageNumber * numResultsPerPage;
                    // Example: pageNumber 2 with 25 per page gives start 50, so rows 50 to 74 are
                    // copied. If only 60 rows exist, the loop stops after row 59, and a start past
                    // the end yields an empty page.
                    SolriVan.Shared.iService.Objects.ContactSearch.SearchResults.Row[] results = searchResults.contacts.Items;
                    // The whole result set is sorted before slicing, so every page follows the
                    // same order.
                    Array.Sort(results, new ContactResultComparer(sort));
                    for (int i = start; i < (start + numResultsPerPage) && i < results.Length; ++i)
                    {
                        SolriVan.Shared.iService.Objects.ContactSearch.SearchResults.Row row = results[i];

                        CustomerInfoSearchResultList temp = new CustomerInfoSearchResultList();
                        // Row fields map onto result fields; login becomes email and phone becomes
                        // phoneNumber.
                        temp.contactID = row.contactID;
                        temp.address = row.address;
                        temp.email = row.login;
                        temp.name = row.name;
                        temp.phoneNumber = row.phone;
                        temp.companyName = row.company;

                        // Each copied row is appended to the payload. The resultCount set below is
                        // the total match count, not the page size, and maxResultCount comes from
                        // the search results.
                        result.results.Add(temp);
                    }

                    // get parameters onto the result
                    result.resultCount = searchResults.contacts.Count;
                    result.maxResultCount = searchResults.maxResults;

                    // result
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        public class CustomerInfoGetDetailsResult : ServiceResultImpl<SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoGetDetailsResult>
        {
            // Used by the scripting system to find its way back here

            private static string nameCustomerInfoGetDetailsWork =
                "CustomerInfoGetDetailsWork";

            // Work functions -- should be as thin as possible; logic
            // should be found in common through-path locations

            public bool CustomerInfoGetDetailsWork(
                string contactID,
                Helper<CustomerInfoGetDetailsResult, CustomerInfo> webService,
                IError ierror, Context caller)
            {
                Context context = new Context(caller,
                    ref CustomerInfoGetDetailsResult.nameCustomerInfoGetDetailsWork);

                try
                {
                    // fixup input parameters
                    contactID = Pointer.KeepNotNull(contactID).Trim();
                    // access rights
                    if (!CustomerInfo.CheckReadAccessToContact(this,
                        webService.serviceImpl,
                        contactID, ierror, context))
                        return false;
                    // A recorded user error ends the worker as a handled call before any contact
                    // data is read.
                    if (ierror.HaveUserError())
                        return true;

                    // load data
                    Contact contact = webService.serviceImpl.contact;
                    // The contact read here is the one held on the service instance after the
                    // contact access check ran with this trimmed contactID.
                    StringSet segmentIDs = webService.serviceImpl.accessibleSegmentIDs;

                    // access rights
                    {
                        // Loads the calling agent's type and the contact's type, and IsGreaterThan
                        // then writes canModifyLogins by ref from comparing them. The next
                        // statement forces it true when callingAgent equals the contact. This must
                        // finish before CollectProperties, because the service object handed to it
                        // answers CanModifyLogins from that flag.
                        ContactType agentType = null;
                        ContactType contactType = null;
                        if (!tenant.contactTypes.LoadContactType(
                            this.callingAgent.typeID, ref agentType, ierror, context))
                            return false;
                        if (!tenant.contactTypes.LoadContactType(
                            contact.typeID, ref contactType, ierror, context))
                            return false;
                        if (!agentType.IsGreaterThan(contactType,
                            ref webService.serviceImpl.canModifyLogins, ierror, context))
                            return false;
                    }
                    // self updates are always allowed
                    webService.serviceImpl.canModifyLogins =
                        webService.serviceImpl.canModifyLogins ||
                        this.callingAgent == contact;

                    // get the properties
                    if (!CollectProperties(
                        webService.serviceImpl, segmentIDs,
                        contact, result.groups, this.callingAgent, ierror, context))
                        return false;

                    // convert segment IDs
                    if (!contact.LoadMembership(ierror, context))
                        return false;
                    // Runs after LoadMembership so the contact's segment set is loaded; only its
                    // values are copied to the result.
                    foreach (string id in contact.segmentIDs.Values)
                        result.segmentIDs.Add(id);

                    // result
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        public class CustomerInfoSetDetailsResult : ServiceResultImpl<SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsResult>
        {
            // Used by the scripting system to find its way back here

            private static string nameCustomerInfoSetDetailsWork =
                "CustomerInfoSetDetailsWork";

            // Work functions -- should be as thin as possible; logic
            // should be found in common through-path locations

            public bool CustomerInfoSetDetailsWork(
                string contactID, CustomerInfoSetDetailsParameter details,
                CustomerInfoSetDetailsAdvancedParameter advanced,
                Helper<CustomerInfoSetDetailsResult, CustomerInfo> webService,
                IError ierror, Context caller)
            {
                // Adds the label "Contact Details" to this context alongside its name.
                Context context = new Context(caller,
                    ref CustomerInfoSetDetailsResult.nameCustomerInfoSetDetailsWork,
                    "Contact Details");

                try
                {
                    // fixup input parameters
                    contactID = Pointer.KeepNotNull(contactID).Trim();
                    // access rights
                    if (!CustomerInfo.CheckWriteAccessToContact(this,
                        webService.serviceImpl, contactID, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;


                    // The same contact and segment set as in the get worker, read after the write
                    // check.
                    Contact contact = webService.serviceImpl.contact;
                    StringSet segmentIDs = webService.serviceImpl.accessibleSegmentIDs;

                    // access rights
                    {
                        // Same type comparison and self-edit override as the get worker.
                        // canModifyLogins must be settled before SetProperties, which receives the
                        // service object.
                        ContactType agentType = null;
                        ContactType contactType = null;
                        if (!tenant.contactTypes.LoadContactType(
                            this.callingAgent.typeID, ref agentType, ierror, context))
                            return false;
                        if (!tenant.contactTypes.LoadContactType(
                            contact.typeID, ref contactType, ierror, context))
                            return false;
                        if (!agentType.IsGreaterThan(contactType,
                            ref webService.serviceImpl.canModifyLogins, ierror, context))
                            return false;
                    }
                    // self updates are always allowed
                    webService.serviceImpl.canModifyLogins =
                        webService.serviceImpl.canModifyLogins ||
                        this.callingAgent == contact;

                    // get parameters
                    if (details != null && advanced == null)
                    {
                        // Legacy callers pass details with advanced null. The details are
                        // converted into an advanced parameter for this contact, returned by ref
                        // into advanced, and then written by SetProperties. After a successful
                        // write, Agents.PublishUpdate is called with the contact.
                        if (!ContactProperty.CreateAdvancedParameter(
                            this, contact, details, ref advanced, ierror, context))
                            return false;
                    }

                    // set the data
                    if (!ContactProperty.SetProperties(
                        this, webService.serviceImpl, segmentIDs,
                        contact, advanced, ierror, context))
                        return false;

                    // update memory, notify interested parties
                    if (!Agents.PublishUpdate(contact, ierror, context))
                        return false;

                    // result
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        public class CustomerInfoGetSubscriptionsResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Contact.CustomerInfoGetSubscriptionsResult>
        {
            // Used by the scripting system to find its way back here

            private static string nameCustomerInfoGetSubscriptionsWork =
                "CustomerInfoGetSubscriptionsWork";

            // Work functions -- should be as thin as possible; logic
            // should be found in common through-path locations

            public bool CustomerInfoGetSubscriptionsWork(
                string contactID,
                Helper<CustomerInfoGetSubscriptionsResult, CustomerInfo> webService,
                IError ierror, Context caller)
            {
                Context context = new Context(caller,
                    ref CustomerInfoGetSubscriptionsResult.nameCustomerInfoGetSubscriptionsWork);

                try
                {
                    // fixup input parameters
                    contactID = Pointer.KeepNotNull(contactID).Trim();
                    // access rights
                    if (!CustomerInfo.CheckReadAccessToContact(this,
                        webService.serviceImpl,
                        contactID, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // load data
                    Contact contact = webService.serviceImpl.contact;
                    // The caller's segment set is passed along, and GetCustInfoSubscriptions fills
                    // the payload through a ref to result.
                    StringSet segmentIDs = webService.serviceImpl.accessibleSegmentIDs;

                    // get the data
                    if (!contact.GetCustInfoSubscriptions(
                        segmentIDs, ref result, ierror, context))
                        return false;

                    // result
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        /// <summary>
        /// Result type wrapping BoolWithErrorsResult; its worker sets success only after the
        /// subscriptions are written.
        /// </summary>
        public class CustomerInfoSetSubscriptionsResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            // Used by the scripting system to find its way back here

            private static string nameCustomerInfoSetSubscriptionsWork =
                "CustomerInfoSetSubscriptionsWork";


            /// <summary>
            /// Records a user error naming the rejected mailing list ID and returns that call's
            /// result, in the form a worker returns.
            /// </summary>
            private bool InvalidListID(IError ierror, Context context, string ID)
            {
                return ierror.UserError(context, "Invalid mailing list ID specified: {0}", ID);
            }

            /// <summary>
            /// Same as the mailing list helper, for a rejected find-answer article ID.
            /// </summary>
            private bool InvalidArticleID(IError ierror, Context context, string ID)
            {
                return ierror.UserError(context, "Invalid find answer article ID specified: {0}", ID);
            }

            // Work functions -- should be as thin as possible; logic
            // should be found in common through-path locations

            public bool CustomerInfoSetSubscriptionsWork(
                string contactID, Contact.CustomerInfoSetSubscriptionsParameter details,
                Helper<CustomerInfoSetSubscriptionsResult, CustomerInfo> webService,
                IError ierror, Context caller)
            {
                Context context = new Context(caller,
                    ref CustomerInfoSetSubscriptionsResult.nameCustomerInfoSetSubscriptionsWork,
                    "Customer Info Subscriptions");

                try
                {
                    // fixup input parameters
                    contactID = Pointer.KeepNotNull(contactID).Trim();
                    // The details object and its article, list and opt-out ID collections all pass
                    // through KeepNotNull before the access check.
                    details = Pointer.KeepNotNull(details);
                    details.articleIDs = Pointer.KeepNotNull(details.articleIDs);
                    details.listIDs = Pointer.KeepNotNull(details.listIDs);
                    details.optoutIDs = Pointer.KeepNotNull(details.optoutIDs);
                    // access rights
                    if (!CustomerInfo.CheckWriteAccessToContact(this,
                        webService.serviceImpl,
                        contactID, ierror, context))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    // load data
                    Contact contact = webService.serviceImpl.contact;
                    // The calling agent and the caller's segment set are passed to
                    // SetSubscriptions along with the contact and the requested IDs.
                    StringSet segmentIDs = webService.serviceImpl.accessibleSegmentIDs;

                    // set the data
                    // Note assumption that the following does not change result.errors
                    if (!CustomerInfoSubscriptions.SetSubscriptions(
                        contact, details, this.callingAgent,
                        segmentIDs, ierror, context))
                        return false;

                    // Reached only when SetSubscriptions succeeded; every earlier return leaves
                    // success as it was.
                    result.success = true;

                    // result
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        public class CustomerInfoSearchLoginResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            // Used by the scripting system to find its way back here

            private static string nameCustomerInfoSearchLoginWork =
                "CustomerInfoSearchLoginWork";

            // Work functions -- should be as thin as possible; logic
            // should be found in common through-path locations

            public bool CustomerInfoSearchLoginWork(
                string login,
                Helper<CustomerInfoSearchLoginResult, CustomerInfo> webService,
                IError ierror, Context caller)
            {
                Context context = new Context(caller,
                    ref nameCustomerInfoSearchLoginWork, "Customer Search Login");

                try
                {
                    // fixup input parameters
                    login = Pointer.KeepNotNull(login).Trim();
                    // access rights
                    if (!CustomerInfo.CheckReadAccess(this,
                        webService.serviceImpl, ierror, context))
                        return false;
                    // A recorded user error ends the lookup as a handled call without searching.
                    if (ierror.HaveUserError())
                        return true;

                    // load data
                    StringSet segmentIDs = webService.serviceImpl.accessibleSegmentIDs;

                    // get the contact
                    Contact contact = null;
                    // Looks up the contact by login email. A null contact after a successful
                    // lookup is handled below as not found, not as a failure.
                    if (!this.tenant.contacts.GetFromLoginEmail(login, ref contact,
                        ierror, context))
                        return false;

                    // if found, determine whether caller has memberchip
                    if (contact != null)
                    {
                        // The refresh and membership load come before the intersection test, so
                        // the contact's segment set is current when compared.
                        if (!context.connection.CheckRefresh(ierror, context, contact))
                            return false;
                        if (!contact.LoadMembership(ierror, context))
                            return false;
                        // The contact ID is returned only if the caller's accessible segments
                        // share at least one segment with the contact. Otherwise the result field
                        // is left unset even though a contact exists.
                        if (segmentIDs.HasIntersection(contact.segmentIDs))
                            result.result = contact.contactID;
                    }

                    // success reports that the lookup ran, not that a contact was found. Callers
                    // tell the two cases apart by result.result.
                    result.success = true;

                    // result
                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }
    }
}
