/*
 * Exposes two read-only segment web operations: listing all segments as a sorted tree, and
 * fetching one segment's details by ID. Each public method builds a WebServiceHelper from the
 * stored connection values. It then runs the nested result class's work method through
 * WebServiceFunction, with SessionManager.VerifySession as the session check, and returns the
 * payload held in helper.result.result. Both work methods use the same convention. They return
 * false when a call fails, turn any exception into ierror.ExceptionError, and leave user-facing
 * errors in ierror. Both look up the tenant's hidden segment ID so that this segment is left out
 * of what the client sees.
 */
using System.Xml.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;
using Sample;

namespace SolriVan.iService.WebService.Services.Segments
{
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    /// <summary>
    /// The four constructor values are kept only to be handed on. domainURL, sessionID and
    /// ipAddress go to every WebServiceHelper, and logFileName goes to every WebServiceFunction
    /// call.
    /// </summary>
    public class Segments : ISegments
    {
        private string domainURL;
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;

        public Segments(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }

        #region SegmentsGetAll

        /// <summary>
        /// Name passed by ref to the outer Context that SegmentsGetAll creates. The work method
        /// builds its own Context under a second name.
        /// </summary>
        private static string nameGetAllSegments = "Segments.SegmentsGetAll";

        /// <summary>
        /// Nested wrapper whose generic argument is the serializable SegmentsGetAllResult payload.
        /// helper.result in SegmentsGetAll is of this type, and its result member is what the
        /// client receives.
        /// </summary>
        public class SegmentsGetAllResult : ServiceResultImpl<SolriVan.iService.WebService.Services.Segments.SegmentsGetAllResult>
        {
            private static string nameGetAllSegmentsWork = "SegmentsGetAllResult.SegmentsGetAllWork";
            public bool SegmentsGetAllWork(HelperBase<SolriVan.iService.WebService.Services.Segments.Segments.SegmentsGetAllResult, SolriVan.iService.WebService.Services.Segments.Segments> webService, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameGetAllSegmentsWork);
                try
                {
                    // This flag is shared by ref across all three rights checks that follow and
                    // starts out false.
                    bool atLeaseOneRightCheckPassed = false;
                    // Three groups of rights are checked: admin tools together with admin
                    // segments, customer info, and message queue. A false return from any of the
                    // three calls ends the request with false at once.
                    if (!AccessRights.HaveAllAccessRights(ref atLeaseOneRightCheckPassed, accessRights, ierror, context,
                        tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments) ||
                        !AccessRights.HaveAllAccessRights(ref atLeaseOneRightCheckPassed, accessRights, ierror, context,
                        tenant.accessRights.rightTabTopCustomerInfo) ||
                        !AccessRights.HaveAllAccessRights(ref atLeaseOneRightCheckPassed, accessRights, ierror, context,
                        tenant.accessRights.rightTabTopMessageQueue))
                    {
                        return false;
                    }

                    // If none of the three checks set the flag, the request ends with an
                    // access-denied user error, even though no call failed.
                    if (!atLeaseOneRightCheckPassed)
                    {
                        return ierror.UserError(context, "Access denied.");
                    }

                    string hiddenSegmentID = null;
                    // The hidden segment ID must be known before the tree is built, because the
                    // filter below compares every segment ID against it.
                    if (!context.tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context))
                    {
                        return false;
                    }
                    // AllSegmentsSortedTree fills result.segments directly. Only IDs that the
                    // filter accepts go into the payload.
                    if (!SolriVan.Shared.iService.Objects.Segments.SegmentsList.AllSegmentsSortedTree(new Sample.Array.Filter<string>(
                        (string ID, ref bool include) =>
                        {
                            // An ID is included only when DiffID holds against the hidden segment
                            // ID. The lambda always returns true, whatever the outcome for that
                            // ID.
                            include = ID.DiffID(hiddenSegmentID);
                            return true;
                        }), result.segments, ierror, context))
                    {
                        return false;
                    }
                    return true;
                }
                catch (System.Exception exception)
                {
                    // Any exception thrown in the work is handed to ExceptionError, and its return
                    // value becomes the method's result.
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        /// <summary>
        /// Gets the list of segments in the system.
        /// </summary>
        public SolriVan.iService.WebService.Services.Segments.SegmentsGetAllResult SegmentsGetAll()
        {
            // The top-level Context has no parent. The work method's Context is built later from
            // the one it receives as caller.
            Context context = new Context(null, ref nameGetAllSegments);
            WebServiceHelper<SegmentsGetAllResult, SolriVan.iService.WebService.Services.Segments.Segments> helper = new WebServiceHelper<SegmentsGetAllResult, SolriVan.iService.WebService.Services.Segments.Segments>(
                this, sessionID, domainURL, ipAddress);
            // The work delegate and the session check are passed together, so the work runs under
            // the helper's control rather than being called directly here.
            helper.WebServiceFunction(helper.result.SegmentsGetAllWork, SessionManager.VerifySession, logFileName, context);
            return helper.result.result;
        }
        #endregion

        #region SegmentsGetByID

        private static string nameSegmentsGetByID = "Segments.SegmentsGetByID";

        public class SegmentsGetByIDResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Segments.SegmentsGetByIDResult>
        {
            private static string nameSegmentsGetByIDWork = "SegmentsGetByIDResult.SegmentsGetByIDWork";
            public bool SegmentsGetByIDWork(string segmentID, Helper<SegmentsGetByIDResult, SolriVan.iService.WebService.Services.Segments.Segments> webService, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSegmentsGetByIDWork);
                try
                {
                    // Unlike SegmentsGetAll, this operation needs both admin tools and admin
                    // segments rights, and it has no customer-info or message-queue alternatives.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools,
                        tenant.accessRights.rightTabAdminSegments))
                    {
                        return false;
                    }
                    // A user error recorded by the rights check ends the work here with true and
                    // leaves result unfilled. False is kept for calls that failed.
                    if (ierror.HaveUserError())
                    {
                        return true;
                    }

                    // The ID is passed through NotNull and trimmed before validation, so "  abc "
                    // reaches ValidateSegmentID as "abc".
                    segmentID = String.NotNull(segmentID).Trim();

                    SolriVan.Shared.iService.Objects.Segment segmentObject = null;
                    // On success segmentObject is filled in. The user-error check after it must
                    // run before segmentObject is read.
                    if (!SolriVan.Shared.iService.Objects.Segments.ValidateSegmentID(segmentID, false, ref segmentObject,
                        ierror, context))
                    {
                        return false;
                    }
                    if (ierror.HaveUserError())
                    {
                        return true;
                    }

                    // The per-segment admin check needs the validated segmentObject's ID, so it
                    // can only come after validation.
                    if (!AccessControlHelper.CanAdminSegment(callingAgent, segmentObject.segmentID, ierror, context))
                    {
                        return false;
                    }
                    if (ierror.HaveUserError())
                    {
                        return true;
                    }

                    // The segment's default response IDs are copied under shorter result names:
                    // contact creation becomes responseIDCreate, agent notify becomes
                    // responseIDNotify, acknowledgment becomes responseIDAck, and article notify
                    // becomes responseIDArticle.
                    result.name = segmentObject.name;
                    result.description = segmentObject.description;
                    result.isStandard = segmentObject.isStandard;
                    result.queueAllSameContact = segmentObject.queueAllSameContact;
                    result.responseIDCreate = segmentObject.defaultResponseIDContactCreation;
                    result.responseIDNotify = segmentObject.defaultResponseIDAgentNotify;
                    result.responseIDAck = segmentObject.defaultResponseIDAcknowledgment;
                    result.responseIDArticle = segmentObject.defaultResponseIDArticleNotify;
                    result.servicelevelID = segmentObject.servicelevelID;
                    string hiddenSegmentID = null;
                    if (!tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context))
                    {
                        return false;
                    }
                    // A parent equal to the hidden segment is reported as "". For example, a
                    // top-level segment whose parentID matches the hidden ID comes back with
                    // parentID "", while any other parent ID is returned unchanged.
                    result.parentID = segmentObject.parentID.SameID(hiddenSegmentID) ? "" : segmentObject.parentID;
                    return true;
                }
                catch (System.Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        /// <summary>
        /// Retrieves the details about the specified segment.
        /// </summary>
        /// <param name="segmentID">The segment whose details are to be fetched.</param>
        public SolriVan.Shared.iService.Objects.Segments.SegmentsGetByIDResult SegmentsGetByID(string segmentID)
        {
            Context context = new Context(null, ref nameSegmentsGetByID);
            WebServiceHelper<SegmentsGetByIDResult, SolriVan.iService.WebService.Services.Segments.Segments, string> helper =
                new WebServiceHelper<SegmentsGetByIDResult, SolriVan.iService.WebService.Services.Segments.Segments, string>(
                this, sessionID, domainURL, ipAddress);
            // segmentID goes as the extra argument of WebServiceFunction and arrives as the first
            // parameter of SegmentsGetByIDWork.
            helper.WebServiceFunction(helper.result.SegmentsGetByIDWork, SessionManager.VerifySession, logFileName, context,
                segmentID);
            return helper.result.result;
        }
        #endregion
    }
}
