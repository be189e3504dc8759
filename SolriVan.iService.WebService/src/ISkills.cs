/*
 * Declares the skill contract: list, add by name, fetch, list interaction property definitions,
 * modify with the fetched type, and removal through an effect query and a confirm call.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface ISkills {
        SolriVan.iService.WebService.Services.Skills.SkillsGetAllResult SkillsGetAll();
        
        BoolWithErrorsResult SkillsAdd(string skillName);
        
        SolriVan.Shared.iService.Objects.Skills.SkillsGetByIDResult SkillsGetByID(string skillID);
        
        /// <summary>
        /// addDescription is the only argument, and the call returns the interaction property
        /// definition list type.
        /// </summary>
        SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult SkillsGetProperties(bool addDescription);
        
        BoolWithErrorsResult SkillsModify(string skillID, SolriVan.Shared.iService.Objects.Skills.SkillsGetByIDResult details);
        
        SolriVan.Shared.iService.Objects.Skills.SkillsDeleteEffectResult SkillsDeleteEffect(string skillID);
        
        BoolWithErrorsResult SkillsDeleteConfirm(string skillID);
    }
}

#pragma warning restore 1591
