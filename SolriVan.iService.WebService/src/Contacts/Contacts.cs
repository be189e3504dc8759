/*
 * Exposes two contact operations: creating a contact, and changing which segments a contact
 * belongs to. Each has a thin public entry point and a nested result class that does the work. The
 * entry point builds a root Context and passes a WebServiceHelper its nested Work method, the
 * session check, the arguments and the stored domain, session, IP address and log file. It then
 * returns the helper's result object. Inside the Work methods, a false return passes on a failure
 * already recorded in ierror, while a refused request is recorded as a user error. Both methods
 * check access rights first and then limit the caller to the segments the calling agent can reach.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sample;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Database;

namespace SolriVan.iService.WebService.Services.Contacts
{
    public class Contacts : IContacts
    {
        /// <summary>
        /// Per-request connection details from the constructor, which each public method hands to
        /// its helper unchanged.
        /// </summary>
        private string domainURL;
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;
        
        public Contacts(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }

        /// <summary>
        /// Passed by ref to the Context constructor to label the context created for this entry
        /// point.
        /// </summary>
        static string nameContactsAdd = "Services.Contacts.Contacts.ContactsAdd";
        public BoolWithErrorsResult ContactsAdd(string contactTypeID)
        {
            SolriVan.Shared.Context context = new SolriVan.Shared.Context((SolriVan.Shared.Context)null, ref nameContactsAdd);

            var helper = new WebServiceHelper<ContactsAddResult, Contacts, string>(this, this.sessionID, this.domainURL, this.ipAddress);
            // ContactsAddWork receives contactTypeID and fills helper.result, whose result field
            // is what this method returns.
            helper.WebServiceFunction(helper.result.ContactsAddWork, SessionManager.VerifySession, this.logFileName, context, contactTypeID);

            return helper.result.result;
        }

        static string nameContactsAddWork = "Services.Contacts.Contacts.ContactsAddResult.ContactsAddWork";
        public class ContactsAddResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            public bool ContactsAddWork(   string contactTypeID,
                                            Helper<ContactsAddResult, Contacts>  webService,
                                            SolriVan.Shared.IError ierror,
                                            SolriVan.Shared.Context caller)
            {
                SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameContactsAddWork);
                try
                {
                    // Both the customer info tab right and the customer create right must be
                    // granted.
                    if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(this.accessRights, ierror, context,
                         this.tenant.accessRights.rightTabTopCustomerInfo,
                         this.tenant.accessRights.rightTabCustomerInfoCreate))
                        return false;

                    // A user error from the rights check ends the work with true, so the call
                    // counts as handled and the error stays in ierror for the reply; false is kept
                    // for failures reported by callees.
                    if (ierror.HaveUserError())
                        return true;

                    // A null type ID becomes an empty string before trimming, so validation always
                    // receives text.
                    contactTypeID = Pointer.KeepNotNull(contactTypeID).Trim();

                    SolriVan.Shared.iService.Objects.ContactType newType = null;
                    if (!SolriVan.Shared.iService.Objects.ContactTypes.ValidateContactTypeID(contactTypeID, false, ref newType, ierror, context))
                        return false;

                    // Validation may record a user error without failing; that also ends the work
                    // as handled.
                    if (ierror.HaveUserError())
                        return true;

                    bool isGreater = false;
                    SolriVan.Shared.iService.Objects.ContactType curType = null;
                    // The caller may only create contacts of a type below its own: the caller's
                    // type is loaded and compared with the new one, and anything where isGreater
                    // stays false is refused.
                    if (!this.tenant.contactTypes.LoadContactType(this.callingAgent.typeID, ref curType, ierror, context))
                        return false;
                    if (!curType.IsGreaterThan(newType, ref isGreater, ierror, context))
                        return false;
                    if (!isGreater)
                        return ierror.UserError(context, "Access denied.");

                    // The new contact joins every segment the agent can access except the hidden
                    // one. For example, access to A, B and the hidden segment gives membership in
                    // A and B, while access to the hidden segment alone is refused below.
                    StringSet segmentIDs = new StringSet();
                    if (!this.callingAgent.GetAllSegmentAccess(segmentIDs, ierror, context))
                        return false;

                    string hiddenSegmentID = null;
                    if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context))
                        return false;
                    segmentIDs.Remove(hiddenSegmentID);

                    if (segmentIDs.Count < 1)
                        return ierror.UserError(context, "Access denied: No agent segment access.");

                    SolriVan.Shared.iService.Objects.Contact newContact = null;
                    // The contact is created before memberships are added, so a failure while
                    // adding segments returns false after creation has already happened.
                    if (!this.tenant.contacts.CreateContact(newType, ref newContact, ierror, context))
                        return false;

                    if (!newContact.AddSegmentMemberships(segmentIDs, ierror, context))
                        return false;

                    // The new contact's ID is the value returned to the client.
                    result.result = newContact.contactID;
                    result.success = true;
                    return true;

                }
                catch (Exception exception) { return ierror.ExceptionError(context, exception); }
            }
        }

        static string nameContactsMembership = "Services.Contacts.Contacts.ContactsMembership";
        public BoolWithErrorsResult ContactsMembership(string contactID, List<string> segmentIDs)
        {
            SolriVan.Shared.Context context = new SolriVan.Shared.Context((SolriVan.Shared.Context)null, ref nameContactsMembership);

            var helper = new WebServiceHelper<ContactsMembershipResult, Contacts, string, List<string>>(this, this.sessionID, this.domainURL, this.ipAddress);
            // ContactsMembershipWork receives both arguments; the segment list is the membership
            // the caller is asking for.
            helper.WebServiceFunction(helper.result.ContactsMembershipWork, SessionManager.VerifySession, this.logFileName, context, contactID, segmentIDs);

            return helper.result.result;
        }

        static string nameContactsMembershipWork = "Services.Contacts.Contacts.ContactsMembershipResult.ContactsMembershipWork";
        public class ContactsMembershipResult : ServiceResultImpl<BoolWithErrorsResult>
        {
            public bool ContactsMembershipWork(string contactID,
                                                                      List<string> segmentIDs,
                                                                      Helper<ContactsMembershipResult, Contacts> webService,
                                                                      SolriVan.Shared.IError ierror,
                                                                      SolriVan.Shared.Context caller)
            {
                SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameContactsMembershipWork);
                try
                {
                    // Requires the customer info tab right plus the modify right, not the create
                    // right.
                    if (!SolriVan.Shared.iService.Objects.AccessRights.VerifyAllAccessRights(this.accessRights, ierror, context,
                         this.tenant.accessRights.rightTabTopCustomerInfo,
                         this.tenant.accessRights.rightTabCustomerInfoModify))
                        return false;

                    if (ierror.HaveUserError())
                        return true;

                    // Null arguments become an empty string and an empty list, so the checks below
                    // never see null.
                    contactID = Pointer.KeepNotNull(contactID).Trim();
                    segmentIDs = Pointer.KeepNotNull(segmentIDs);

                    // The ID format is checked before any lookup. A lookup that finds nothing
                    // gives the same message, so a malformed ID and an unknown one look the same
                    // to the caller.
                    if (!IntStringID.Validate(contactID))
                        return ierror.UserError(context, "Invalid contact ID specified: {0}", contactID);

                    SolriVan.Shared.iService.Objects.Contact contact = null;
                    if (!this.tenant.contacts.LookForContact(contactID, ref contact, ierror, context))
                        return false;

                    if (contact == null)
                        return ierror.UserError(context, "Invalid contact ID specified: {0}", contactID);

                    // The agent may edit only a contact that already shares at least one segment
                    // with it. Membership is loaded first so that contact.segmentIDs holds the
                    // current values before the scan.
                    StringSet agentSegmentIDs = new StringSet();
                    if (!this.callingAgent.GetAllSegmentAccess(agentSegmentIDs, ierror, context))
                        return false;

                    if (!contact.LoadMembership(ierror, context))
                        return false;

                    bool sharesSegment = false;
                    foreach (string memberSegmentID in contact.segmentIDs.Values)
                    {
                        if (agentSegmentIDs.Has(memberSegmentID))
                        {
                            sharesSegment = true;
                            break;
                        }
                    }

                    if (!sharesSegment)
                        return ierror.UserError(context, "Access denied.");

                    // Returns false only when the segment lookup itself fails. An unknown segment,
                    // or one outside the agent's access, gives valid = false: with access to A and
                    // B, a request naming an existing segment C is invalid.
                    SolriVan.Shared.ModifyIDList.IsValidID isValidID = delegate(string ID, ref bool valid)
                    {
                        SolriVan.Shared.iService.Objects.Segment segment = null;
                        if (!this.tenant.segments.LookForSegment(ID, ref segment, ierror, context))
                        {
                            return false;
                        }

                        valid = segment != null && agentSegmentIDs.Has(ID);

                        return true;
                    };

                    // The add and remove callbacks change the contact's membership one segment ID
                    // at a time.
                    SolriVan.Shared.ModifyIDList.AddItem addSegmentID = delegate(string ID)
                    {
                        return contact.AddSegmentMembership(ID, ierror, context);
                    };

                    SolriVan.Shared.ModifyIDList.RemoveItem removeSegmentID = delegate(string ID)
                    {
                        return contact.RemoveSegmentMembership(ID, ierror, context);
                    };

                    // The helper is built from the contact's current segment IDs and the three
                    // callbacks above; "segment ID" is the label it uses for the items.
                    SolriVan.Shared.ModifyIDList.Helper helper = new SolriVan.Shared.ModifyIDList.Helper("segment ID",
                                                                         contact.segmentIDs,
                                                                         isValidID,
                                                                         addSegmentID,
                                                                         removeSegmentID);

                    // Validation runs against the requested list before anything is committed;
                    // user errors it records end the work as handled.
                    if (!helper.Validate(segmentIDs, ierror, context))
                        return false;

                    if (ierror.HaveUserError())
                        return true;

                    // An empty requested list is refused before Commit runs.
                    if (segmentIDs.Count < 1)
                        return ierror.UserError(context, "Must specify membership in at least one segment.");

                    if (!helper.Commit(ierror, context))
                        return false;

                    result.success = true;

                    return true;

                }
                catch (Exception exception) { return ierror.ExceptionError(context, exception); }
            }
        }
    }
}
