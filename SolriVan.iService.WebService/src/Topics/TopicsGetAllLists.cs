/*
 * Lists the skills a topic may be linked to, as name and ID pairs, for callers holding the topics
 * admin page rights. The tenant's skill collection is refreshed before it is walked, each skill is
 * refreshed in turn, and only skills without a property are included.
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
        public class TopicsGetSkillsResult : ServiceResultImpl<SolriVan.iService.WebService.Services.Skills.SkillsGetAllResult>
        {
            private static string nameTopicsGetSkillsWork = null;
            public bool TopicsGetSkillsWork(Helper<TopicsGetSkillsResult, Topics> webService, IError ierror, Context caller)
            {
                Context C = new Context(caller, ref nameTopicsGetSkillsWork);
                try { 
                // Ensure caller has access to this page
                    if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, C, tenant.accessRights.rightTabTopAdminTools, tenant.accessRights.rightTabAdminSegments, tenant.accessRights.rightTabSegmentsTopics)) return false;
                    if (ierror.HaveUserError()) return true;
                    // Refreshing the collection first makes skillsByID current before it is
                    // enumerated; a false return aborts the list.
                    if (!C.connection.CheckRefresh(ierror, C, tenant.skills))
                        return false;
                    foreach (Skill skill in tenant.skills.skillsByID.Values)
                    {
                        if (!C.connection.CheckRefresh(ierror, C, skill))
                            return false;
                        // Skills that carry a property are left out; only those with a null
                        // property reach the result.
                        if (skill.property == null)
                        {
                            SolriVan.Shared.iService.Objects.Skills.SkillsList rec = new SolriVan.Shared.iService.Objects.Skills.SkillsList();
                            rec.name = skill.name;
                            rec.skillID = skill.skillID;
                            result.skills.Add(rec);
                        }
                    }
                    return true;
                } catch (Exception e) { return ierror.ExceptionError(C, e); }
            }
        }
        #pragma warning restore 1591
    }
}
