/*
 * Defines a form action step that creates, changes or deletes a tenant skill, chosen at run time
 * by a mode value of "new", "modify" or "delete". Encode and Decode write and read four configured
 * fields as a $step(AdminSkills)$ text block, and Wrap and Validate copy them through the nested
 * wrapper class. Execute resolves the skill ID, a details object and the mode from the block's
 * inputs and results, then dispatches to SkillsAdd, SkillsModify or SkillsDelete. Each of those
 * three first passes SkillCanModify and refreshes the tenant's skill data before reading it.
 * SkillsAdd ends by calling SkillsModify on the new skill to apply the remaining fields.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using SolriVan.Shared.Database;
using FormMaker = SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class AdminSkills: Base, Action.IActionStep
  {
    /// <summary>
    /// Form input reference for the operation. Execute resolves it and compares the result with
    /// "new", "modify" and "delete".
    /// </summary>
    public string mode;
    /// <summary>
    /// Form input reference for the target skill ID. The modify and delete paths use it, and it is
    /// not passed to SkillsAdd.
    /// </summary>
    public string skillIDField;
    /// <summary>
    /// Form input reference that is finalized into a Skills.SkillsGetByIDResult carrying name,
    /// propertyID and propertyValue.
    /// </summary>
    public string detailsField;
    /// <summary>
    /// Key under which SkillsAdd stores the new skill's ID in the block's results table.
    /// </summary>
    public string resultName;

    /// <summary>
    /// Writes the four fields in a fixed order between the header line and the end line, under the
    /// same names that Decode matches one by one.
    /// </summary>
    public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(AdminSkills)$");
        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "skillIDField", skillIDField);
        EncodeParameter(encoded, "detailsField", detailsField);
        EncodeParameter(encoded, "resultName", resultName);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Unknown names are skipped, and a repeated name keeps its last value because each match
    /// overwrites the field. Fields absent from the text keep whatever value they had before the
    /// call.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameDecode);
      try
      {
        List<string> parameters = new List<string>();
        List<string> values = new List<string>();
        Decode(encoded, parameters, values);
        for (int decodeLoop = 0, decodeN = parameters.Count; decodeLoop < decodeN; decodeLoop++)
        {
          string parameter = parameters[decodeLoop];
          string value = values[decodeLoop];
          if (Compare.Comp(parameter, "mode"))
          {
            mode = value;
            continue;
          }
          if (Compare.Comp(parameter, "skillIDField"))
          {
            skillIDField = value;
            continue;
          }
          if (Compare.Comp(parameter, "detailsField"))
          {
            detailsField = value;
            continue;
          }
          if (Compare.Comp(parameter, "resultName"))
          {
            resultName = value;
            continue;
          }
        } //decodeLoop
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    public static ActionsActionAdminSkills wrapperType;
    public class ActionsActionAdminSkills
    {
      public string mode; //Optional (becomes null)
      public string skillIDField; //Optional (becomes null)
      public string detailsField; //Optional (becomes null)
      public string resultName; //Optional (becomes null)

      public bool Wrap(AdminSkills step, IError ierror, Context context)
      {
        mode = step.mode;
        skillIDField = step.skillIDField;
        detailsField = step.detailsField;
        resultName = step.resultName;
        return true;
      }

      static string nameValidate;
      /// <summary>
      /// Trims every field after String.NotNull, so missing values become trimmed non-null strings,
      /// and leaves the wrapper's own fields trimmed as well. It then hands a newly built
      /// AdminSkills back through createdStep.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          mode = String.NotNull(mode).Trim();
          skillIDField = String.NotNull(skillIDField).Trim();
          detailsField = String.NotNull(detailsField).Trim();
          resultName = String.NotNull(resultName).Trim();
          AdminSkills createdActionStep = new AdminSkills();
          createdActionStep.mode = mode;
          createdActionStep.skillIDField = skillIDField;
          createdActionStep.detailsField = detailsField;
          createdActionStep.resultName = resultName;
          createdStep = createdActionStep;
          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    static string nameEncode; //link for de-obfuscation
    static string nameDecode; //link for de-obfuscation
    static string nameSkillCanModify; //link for de-obfuscation

    /// <summary>
    /// Returns the ierror.UserError result when the caller is missing, has no agentInfo, or lacks
    /// the Admin Skills tab right; otherwise it returns true. Both kinds of failure use the same
    /// message. Each of the three skill operations calls this before touching skill data.
    /// </summary>
    public static bool SkillCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSkillCanModify);
      try
      {
        if (callingAgent == null || callingAgent.agentInfo == null)
        {
          return ierror.UserError(context, "Access denied (Tab.Admin.Skills).");
        }
        if (!accessRights.Has(context.tenant.accessRights.rightTabAdminSkills.right))
        {
          return ierror.UserError(context, "Access denied (Tab.Admin.Skills).");
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    static string nameExecute; //link for de-obfuscation
    /// <summary>
    /// Resolves the inputs in the order skill ID, details, mode, and a false result from any
    /// finalize stops the step. details.name becomes a trimmed non-null string, while propertyID
    /// and propertyValue go through TrimOrNull. For example, mode "delete" with skill ID "S1" goes
    /// to SkillsDelete with "S1", and any mode text other than the three known values gives the
    /// invalid mode user error.
    /// </summary>
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Skill Admin");
      try
      {
        if (ierror.HaveUserError()) { return true; } //inputs OK

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");

        string skillID = null;
        if (!Forms.FormInputFinalize(skillIDField, inputs, results, ref skillID, ierror, context)) { return false; }
        Skills.SkillsGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj(detailsField, inputs, results, ref details, ierror, context)) { return false; }
        details = Sample.Pointer.KeepNotNull(details);
        details.name = String.NotNull(details.name).Trim();
        details.propertyID = String.TrimOrNull(details.propertyID);
        details.propertyValue = String.TrimOrNull(details.propertyValue);
        string mode = null;
        if (!Forms.FormInputFinalize(this.mode, inputs, results, ref mode, ierror, context)) { return false; }
        if (Compare.Comp(mode, "new"))
        {
          return SkillsAdd(block, details, ierror, context);
        }
        else if (Compare.Comp(mode, "modify"))
        {
          return SkillsModify(block, skillID, details, ierror, context);
        }
        else if (Compare.Comp(mode, "delete"))
        {
          return SkillsDelete(block, skillID, ierror, context);
        }
        else
        {
          return ierror.UserError(context, "Invalid mode for skills admin.");
        }
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// The steps run in this order: rights check, non-empty name, refresh of the skill collection,
    /// then a skillsByName lookup that rejects a name already in use. The new ID is saved under
    /// resultName only after CreateSkill succeeds. SkillsModify then applies the property fields,
    /// and because the new skill already carries details.name, the rename checks there are skipped.
    /// </summary>
    public bool SkillsAdd(iService.Objects.FormMaker.Block block, Skills.SkillsGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSkillsAdd, "New");
      try
      {
        var results = block.MakeValue<Sample.StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        if (!SkillCanModify(callingAgent, accessRights, ierror, context)) { return false; }
        // A user error recorded by this point, including one from the rights check, ends the call
        // with true and leaves the error in ierror for the caller.
        if (ierror.HaveUserError()) { return true; } //inputs OK
        if (CompareID.EmptyID(details.name))
        {
          return ierror.UserError(context, "Skill name can not be blank.");
        }
        // The skill collection is refreshed before skillsByName is read, so the duplicate-name
        // check sees current data.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.skills))
        {
          return false;
        }
        if (context.tenant.skills.skillsByName[details.name] != null)
        {
          return ierror.UserError(context, "Skill name '{0}' is already in use.", details.name);
        }
        Skill skill = null;
        if (!context.tenant.skills.CreateSkill(details.name, ref skill, ierror, context))
        {
          return false;
        }
        if (!Base.SaveResult(resultName, skill.skillID, results, ierror, context))
        {
          return false;
        }
        return SkillsModify(block, skill.skillID, details, ierror, context); //modify to set fields
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    static string nameSkillsAdd; //link for de-obfuscation

    /// <summary>
    /// Looks up the skill by ID after a refresh and rejects an unknown ID. A non-null propertyID
    /// must name an existing interaction property definition, while a null one passes a null
    /// definition to skill.Modify. Name, definition and propertyValue are then written together in
    /// one Modify call.
    /// </summary>
    public bool SkillsModify(iService.Objects.FormMaker.Block block, string skillID, Skills.SkillsGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSkillsModify, "Modify");
      try
      {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        if (!SkillCanModify(callingAgent, accessRights, ierror, context)) { return false; }
        if (ierror.HaveUserError()) { return true; } //inputs OK
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.skills))
        {
          return false;
        }
        Skill skill = context.tenant.skills.skillsByID.Get(skillID);
        if (skill == null)
        {
          return ierror.UserError(context, "Invalid skill ID '{0}' specified.", skillID);
        }
        InteractionPropertyDefinition propertyDefinition = null;
        if (details.propertyID != null)
        {
          if (!context.connection.CheckRefresh(ierror, context, context.tenant.interactionPropertyDefinitions))
          {
            return false;
          }
          propertyDefinition = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(details.propertyID);
          if (propertyDefinition == null)
          {
            return ierror.UserError(context, "Invalid interaction property ID specified: {0}", details.propertyID);
          }
        }
        // The name checks run only when the name changes. For example, renaming skill A to "Sales"
        // fails if skill B is already called "Sales", while keeping A's own name skips the lookup
        // entirely.
        if (skill.name.CompareTo(details.name) != 0)
        {
          if (details.name == "")
          {
            return ierror.UserError(context, "Skill name can not be blank.");
          }
          Skill existingSkill = context.tenant.skills.skillsByName[details.name];
          // Casting both sides to object compares references, so any equality operator that Skill
          // may define does not affect this check. Finding the same skill under the new name is
          // allowed.
          if ((object)existingSkill != (object)skill)
          {
            if (existingSkill != null)
            {
              return ierror.UserError(context, "Specified name '{0}' is already being used for another skill.", details.name);
            }
          }
        }
        if (!skill.Modify(details.name, propertyDefinition, details.propertyValue, ierror, context))
        {
          return false;
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    static string nameSkillsModify; //link for de-obfuscation

    /// <summary>
    /// Removes every reference to the skill before deleting it: first from skill sets, then from
    /// agents, then from departments, and finally deletes the skill itself. Any failure returns
    /// false at once, and removals done before that point are not undone here. The skill is deleted
    /// only after all three passes succeed.
    /// </summary>
    public bool SkillsDelete(iService.Objects.FormMaker.Block block, string skillID, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameSkillsDelete, "Delete");
      try
      {
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        if (!SkillCanModify(callingAgent, accessRights, ierror, context)) { return false; }
        if (ierror.HaveUserError()) { return true; } //inputs OK
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.skills))
        {
          return false;
        }
        Skill skill = context.tenant.skills.skillsByID.Get(skillID);
        if (skill == null)
        {
          return ierror.UserError(context, "Invalid skill ID specified: {0}", skillID);
        }

        //Remove from skill sets
        {
          Sample.StringSet referencedSkillSetIDs = new Sample.StringSet();
          // Collects the IDs of the topics that list this skill. Each topic is loaded and its
          // skills are loaded before RemoveSkill is called on it.
          if (!context.tenant.topics.ThatReferenceSkill(skillID, referencedSkillSetIDs, ierror, context)) { return false; }
          foreach (string referencedSkillSetID in referencedSkillSetIDs.Values)
          {
            Topic skillSet = null;
            if (!context.tenant.topics.LoadTopic(referencedSkillSetID, ref skillSet, ierror, context)) { return false; }
            if (!skillSet.LoadSkills(ierror, context)) { return false; }
            if (!skillSet.RemoveSkill(skill.skillID, ierror, context)) { return false; }
          }
        }

        //Remove from agents
        {
          Contact.List contacts = new Contact.List();
          if (!context.tenant.agents.ReferencedBy(skill, contacts, ierror, context)) { return false; }
          foreach (var contact in contacts.Values)
          {
            // Each agent and its properties are refreshed before the skill is removed from that
            // agent.
            if (!context.connection.CheckRefresh(ierror, context, contact, contact.properties))
            {
              return false;
            }
            if (!contact.RemoveSkill(skill.skillID, ierror, context)) { return false; }
          }
        }

        //Remove from departments
        {
          Sample.StringSet referencedDepartmentIDs = new Sample.StringSet();
          if (!context.tenant.departments.ThatReferenceSkill(skillID, referencedDepartmentIDs, ierror, context)) { return false; }
          foreach (string referencedDepartmentID in referencedDepartmentIDs.Values)
          {
            Department department = null;
            if (!context.tenant.departments.LoadDepartment(referencedDepartmentID, ref department, ierror, context)) { return false; }
            if (!department.RemoveSkill(skill.skillID, ierror, context)) { return false; }
          }
        }

        if (!skill.Delete(ierror, context)) { return false; }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    static string nameSkillsDelete; //link for de-obfuscation

    /// <summary>
    /// memberName matches the template id "adminSkills.html" without its extension, and the
    /// template's ng-model names match the wrapper's fields. Keep them matching when renaming.
    /// </summary>
    public static string memberName = "adminSkills";
    public static string stepParam = "AdminSkills";
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminSkills.html"">
    <div class=""row formstep box-bg-white action-step-admin-skills"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Skill</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Skill ID'""><input iservice-id=""skillID"" type=""text"" value="""" class=""form-control"" ng-model=""step.skillIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
  }
}
