/*
 * Answers two read-only department queries for a session-checked web call. Each public method
 * builds a WebServiceHelper with SessionManager.VerifySession and the matching nested Work method,
 * then returns the payload that Work wrote into the helper's result object. Both Work methods
 * check admin-tools and departments rights before anything else, and report a denial as a handled
 * call. GetByID copies one department's name, segment IDs and skill IDs. GetAll fills one list
 * entry per department.
 */
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using Sample;
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Xml.Serialization;

namespace SolriVan.iService.WebService.Services.Departments
{
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    /// <summary>
    /// Serialized wrapper. Each list entry is written as a "department" element, and null entries
    /// are not emitted as nil.
    /// </summary>
    public class DepartmentsGetAllResult
    {
        /// <summary>
        /// Omitting the wrapper name here would change the element name clients parse.
        /// </summary>
        [XmlElement(IsNullable=false, ElementName="department")]
        public List<SolriVan.Shared.iService.Objects.Departments.DepartmentsList> departments = new List<SolriVan.Shared.iService.Objects.Departments.DepartmentsList>();
    }


    /// <summary>
    /// Read-only department calls. They need admin-tools and departments rights, but no
    /// segment-level check.
    /// </summary>
    public class Departments : IDepartments
    {
        /// <summary>
        /// These four values are held only to be handed to each WebServiceHelper the public methods
        /// build.
        /// </summary>
        private string domainURL;
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;
        /// <summary>
        /// Passed by ref to the Context constructor as the name of the public call.
        /// </summary>
        static string nameDepartmentsGetByID;
        static string nameDepartmentsGetAll;


        public Departments(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }


        /// <summary>
        /// Nested under Departments, it shares its name with the shared payload type, so that type
        /// is always written fully qualified.
        /// </summary>
        public class DepartmentsGetByIDResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Departments.DepartmentsGetByIDResult>
        {
            static string nameDepartmentsGetByIDWork;
            public bool DepartmentsGetByIDWork(
                string departmentID,
                Helper<DepartmentsGetByIDResult, Departments> webService,
                IError ierror,
                Context caller)
            {
                Context context = new Context(caller, ref nameDepartmentsGetByIDWork);

                try
                {
                    // Both rights must be held. A false return here means the check itself failed,
                    // not that access was refused.
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminDepartments))
                        return false;
                    // A refusal is recorded as a user error. Returning true marks the call as
                    // handled, so the caller sees that error rather than an internal failure.
                    if (ierror.HaveUserError())
                        return true;

                    // A null ID is made empty before trimming, so a missing ID reaches the lookup
                    // as "" and not null.
                    departmentID = Pointer.KeepNotNull(departmentID).Trim();

                    Department department = null;

                    // A false return means the lookup failed, and the error is already in ierror.
                    if (!tenant.departments.LookForDepartment(departmentID, ref department, ierror, context))
                        return false;

                    // The lookup succeeds even when nothing matches, so an unknown ID is reported
                    // here as a user error.
                    if (department == null)
                        return ierror.UserError(context, "Invalid department ID specified.");

                    // Only the name and the two ID lists are copied into the payload.
                    result.name = department.name;

                    // Segment and skill IDs are copied from the sets' values, and order follows
                    // the set.
                    foreach (string segmentID in department.segmentIDs.Values)
                        result.segmentIDs.Add(segmentID);

                    foreach (string skillID in department.skillIDs.Values)
                        result.skillIDs.Add(skillID);

                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        /// <summary>
        /// Runs through the helper so that the session check comes with the call, and the Work
        /// method fills the returned payload.
        /// </summary>
        public SolriVan.Shared.iService.Objects.Departments.DepartmentsGetByIDResult DepartmentsGetByID(string departmentID)
        {
            Context context;

            context = new Context(null, ref nameDepartmentsGetByID);

            WebServiceHelper<DepartmentsGetByIDResult, Departments, string> webServiceHelper = new WebServiceHelper<DepartmentsGetByIDResult, Departments, string>(this, sessionID, domainURL, ipAddress);

            // The helper passes departmentID through to DepartmentsGetByIDWork as its first
            // argument.
            webServiceHelper.WebServiceFunction(webServiceHelper.result.DepartmentsGetByIDWork, SessionManager.VerifySession, logFileName, context, departmentID);

            // Returns whatever payload the Work method wrote into the helper's result object.
            return webServiceHelper.result.result;
        }


        // GetAll

        public class DepartmentsGetAllResult : ServiceResultImpl<Services.Departments.DepartmentsGetAllResult>
        {
            static string nameDepartmentsGetAllWork;
            /// <summary>
            /// Takes HelperBase rather than Helper, matching a helper built with no call arguments.
            /// </summary>
            public bool DepartmentsGetAllWork(
                HelperBase<DepartmentsGetAllResult, Departments> webService,
                IError ierror,
                Context caller)
            {
                Context context = new Context(caller, ref nameDepartmentsGetAllWork);

                try
                {
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminDepartments))
                        return false;
                    if (ierror.HaveUserError())
                        return true;

                    List<string> departmentIDs = new List<string>();

                    // An empty department list still succeeds with no entries. Entries follow the
                    // sorted ID order.
                    if (!context.tenant.departments.DepartmentIDsSorted(ref departmentIDs, ierror, context))
                        return false;
                    // Builds one list entry per ID in departmentIDs and appends it to
                    // result.departments, in the same order.
                    if (!SolriVan.Shared.iService.Objects.Departments.DepartmentsList.DepartmentList(departmentIDs, result.departments, ierror, context))
                        return false;

                    return true;
                }
                catch (Exception exception)
                {
                    return ierror.ExceptionError(context, exception);
                }
            }
        }

        public Services.Departments.DepartmentsGetAllResult DepartmentsGetAll()
        {
            Context context;

            context = new Context(null, ref nameDepartmentsGetAll);

            // Only two type arguments are given, because this call takes no parameters to forward.
            WebServiceHelper<DepartmentsGetAllResult, Departments> webServiceHelper = new WebServiceHelper<DepartmentsGetAllResult, Departments>(this, sessionID, domainURL, ipAddress);

            webServiceHelper.WebServiceFunction(webServiceHelper.result.DepartmentsGetAllWork, SessionManager.VerifySession, logFileName, context);

            return webServiceHelper.result.result;
        }


    }
}
