/*
 * Serializable payload of SkillsGetAll, holding one SkillsList entry per skill, each written as a
 * "skill" XML element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolriVan.iService.WebService.Services.Skills
{
    public class SkillsGetAllResult
    {
        [XmlElement(IsNullable = false, ElementName = "skill")]
        public List<SolriVan.Shared.iService.Objects.Skills.SkillsList> skills = new List<SolriVan.Shared.iService.Objects.Skills.SkillsList>();
    }
}
