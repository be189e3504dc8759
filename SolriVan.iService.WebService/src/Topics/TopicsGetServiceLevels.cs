/*
 * Lists the service levels a topic can use, as name and ID pairs, for callers with the topics
 * admin page rights. The service level collection is refreshed before enumeration and each level
 * is refreshed in turn. Only levels tied to neither a contact property nor an interaction property
 * are included.
 */
using System;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.Database;
using SolriVan.Shared;


namespace SolriVan.iService.WebService.Services.Topics
{
    using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
    /// <summary>
    /// Interface to the one.iService web service for topics.
    /// </summary>
    public partial class Topics : ITopics
    {
        #pragma warning disable 1591
        public class TopicsGetServiceLevelsResult : ServiceResultImpl<SolriVan.iService.WebService.Services.ServiceLevels.ServiceLevelsGetAllResult>
        {
            private static string nameTopicsGetServiceLevelsWork = null;
            public bool TopicsGetServiceLevelsWork(Helper<TopicsGetServiceLevelsResult, Topics> webService, IError ierror, Context caller)
            {
                Context C = new Context(caller, ref nameTopicsGetServiceLevelsWork);
                try { 
                    // Ensure caller has access to this page
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsTopics)) return false;
                    if (ierror.HaveUserError()) return true;
                    // Refreshing first keeps serviceLevelsByID current for the loop; a failed
                    // refresh returns false before any entry is added.
                    if (!C.connection.CheckRefresh(ierror, C, tenant.serviceLevels))
                        return false;
                    foreach (ServiceLevel serviceLvl in tenant.serviceLevels.serviceLevelsByID.Values)
                    {
                        if (!C.connection.CheckRefresh(ierror, C, serviceLvl))
                            return false;
                        // Levels bound to either kind of property are omitted; both must be null
                        // for a level to be listed.
                        if (serviceLvl.contactProperty == null && serviceLvl.interactionProperty == null)
                        {
                            SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsList rec = new SolriVan.Shared.iService.Objects.ServiceLevels.ServiceLevelsList();
                            rec.name = serviceLvl.name;
                            rec.serviceLevelID = serviceLvl.serviceLevelID;
                            result.serviceLevels.Add(rec);
                        }
                    }
                    return true;
                } catch (Exception e) { return ierror.ExceptionError(C, e); }
            }
        }
        #pragma warning restore 1591
    }
}
