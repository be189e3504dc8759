/*
 * Caches skills for a tenant. Skills holds the skill list indexed by ID and by name, and each
 * Skill loads its own interaction property and value on demand through its Refresh. Skills.Refresh
 * reloads only IDs and names, and reuses existing Skill objects so per-skill data already loaded
 * survives. Lookups refresh the collection first, and the individual skill too when its property
 * is needed. Modify, Delete and CreateSkill change the database before the in-memory indexes. The
 * nested result classes gather what a skill delete would affect and list skills for output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;
using SolriVan;

namespace SolriVan.Shared.iService.Objects
{
/// <summary>
/// Loads its property fields separately from its ID and name: Skills.Refresh sets skillID and name,
/// and this object's Refresh fills property and propertyValue.
/// </summary>
public class Skill: CachedData
{
public string					skillID;
public string					name;
public InteractionPropertyDefinition		property;
public string					propertyValue;

private static string		nameRefresh;
public override
                        bool		Refresh(
                                        Connection	connection,
                                        IError		ierror,
                                        Context		caller)
                                        {
// The skill ID is added to the context text, with Pointer.KeepNotNull guarding against a null ID,
// so errors identify the skill.
Context context = new Context(caller, ref nameRefresh, "Skill " + Pointer.KeepNotNull(skillID));
try
    {
    string	propertyID	= null;
    using (var invocation = iServiceSkillsGetByID.Invoke(connection, CompareID.StringID(this), ierror, context))
        {
        if (invocation == null)
            return false;
        // The get-by-ID procedure must return a row for a cached skill, so an empty result is
        // treated as an internal error, not as a missing skill.
        if (!invocation.Read())
            return ierror.InternalError(context, "No data returned from database.");

        propertyID	= invocation.GetNullableString(0);
        // propertyValue is stored straight away, even if the property ID that follows turns out to
        // be invalid.
        propertyValue	= invocation.GetNullableString(1);
        }

    // A null property ID clears the property field and is not an error.
    if (propertyID != null)
        {
        // The property ID is resolved against the tenant's interaction property definitions after
        // they are refreshed, so property always refers to the shared cached definition object or
        // is null.
        if (!connection.CheckRefresh(ierror, context, context.tenant.interactionPropertyDefinitions))
            return false;

        property   = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(propertyID);
        if (property == null)
            return ierror.InternalError(context, "Read invalid interaction property ID from database: {0}", propertyID);
        }
    else
        property = null;
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}

private static string	nameModify;
/// <summary>
/// Saves the new name, property and value to the database first, and changes the in-memory state
/// only when that call succeeds. The name index is updated through context.tenant.skills, so this
/// skill must belong to the tenant in the context.
/// </summary>
public bool			Modify(
                                        string				newName,
                                        InteractionPropertyDefinition	property,
                                        string				propertyValue,
                                        IError				ierror,
                                        Context				caller)
                                        {
Context context = new Context(caller, ref nameModify);
try
    {
    if (!iServiceSkillsModify.NoResult(context.connection, CompareID.StringID(this), newName, CompareID.StringID(property), propertyValue, ierror, context))
        return false;
    // The old name's entry is cleared before the new one is set, so a rename leaves no stale key.
    // When the name is unchanged, the entry is cleared and then set back to this skill.
    context.tenant.skills.skillsByName[name]	= null;		// In case renaming
    name					= newName;
    context.tenant.skills.skillsByName[name]	= this;
    this.property                               = property;
    this.propertyValue                          = propertyValue;
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end Modify

private static string	nameDelete;
/// <summary>
/// Deletes the skill in the database and then removes it from both of the tenant's indexes. If the
/// database call fails, the cache is left unchanged.
/// </summary>
public bool			Delete(
                                        IError				ierror,
                                        Context				caller)
                                        {
Context context = new Context(caller, ref nameDelete);
try
    {
    if (!iServiceSkillsDelete.NoResult(context.connection, CompareID.StringID(this), ierror, context))
        return false;
    context.tenant.skills.skillsByID.Remove(this);
    context.tenant.skills.skillsByName.Remove(name);
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end Delete

/// <summary>
/// ID-keyed list of skills. Entries are keyed by skillID and named by name.
/// </summary>
public class List : ByIDList<Skill>
    {
    public override string	GetID(Skill obj)	{ return obj.skillID; }
    public override string	GetName(Skill obj)	{ return obj.name; }
    }
}

/// <summary>
/// Keeps skillsByID and skillsByName in step. Both hold the same Skill objects and are rebuilt
/// together in Refresh.
/// </summary>
public class Skills : CachedData
{
public Skill.List			skillsByID	= new Skill.List();
public StringTable<Skill>			skillsByName	= new StringTable<Skill>();

private static string	nameRefresh;
public override
                        bool			Refresh(
                                        Connection		connection,
                                        IError			ierror,
                                        Context			caller)
                                        {
Context context = new Context(caller, ref nameRefresh);
try
    {
    using (Invocation invocation = iServiceSkillsList.Invoke(connection, ierror, context))
        {
        if (invocation == null)
            return false;

        // As with service levels, the old list is used only to reuse existing Skill objects by ID,
        // so a skill's loaded property survives a refresh. Rows that have disappeared are dropped,
        // and when two rows share a name the later one wins in the name index.
        Skill.List	oldSkills = skillsByID;
        skillsByID = new Skill.List();
        skillsByName.Clear();
        while (invocation.Read())
            {
            string	skillID      = invocation.GetString(0);
            string	name         = invocation.GetString(1);
            Skill	skill	     = oldSkills.Get(skillID);
            if (skill == null)
                {
                skill = new Skill();
                skill.skillID    = skillID;
                }
            skill.name = name;
            skillsByID.Add(skill);
            skillsByName[name] = skill;
            }
        return true;
        }
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end refresh

public class SkillsDeleteEffectResult
        {
        [XmlElement(IsNullable = false, ElementName = "topic")]
        public List<Topics.TopicsList>		topics		      = new List<Topics.TopicsList>();
        [XmlElement(IsNullable = false, ElementName = "agent")]
        public List<Agents.AgentsList>		agents                = new List<Agents.AgentsList>();
        [XmlElement(IsNullable = false, ElementName = "department")]
        public List<Departments.DepartmentsList> departments	      = new List<Departments.DepartmentsList>();

    private static string	nameFor;
    /// <summary>
    /// Fills the three lists with the agents, departments and topics that reference skill, in that
    /// order. Results are appended to whatever the lists already hold, and the first failure
    /// returns false with the lists partly filled.
    /// </summary>
    public bool			For(
                                        Skill			skill,
                                        IError			ierror,
                                        Context			caller)
                                        {
    Context context = new Context(caller, ref nameFor);
    try
        {
        Contact.List	which		= new Contact.List();
        // Agents are found as contacts and converted one by one. Departments and topics are found
        // as ID sets and then converted to list entries in bulk.
        if (!context.tenant.agents.ReferencedBy(skill, which, ierror, context))
            return false;
        foreach (Contact agent in which.Values)
            if (!Agents.AgentsList.For(agent, false, agents, ierror, context))
                return false;

        StringSet	set		= new StringSet();
        if (!context.tenant.departments.ThatReferenceSkill(skill.skillID, set, ierror, context))
            return false;
        if (!Departments.DepartmentsList.DepartmentList(set.Values, departments, ierror, context))
            return false;

        StringSet	set2		= new StringSet();
        if (!context.tenant.topics.ThatReferenceSkill(skill.skillID, set2, ierror, context))
            return false;
        if (!Topics.TopicsList.TopicList(set2.Values, topics, ierror, context))
            return false;

        return true;
        }
    catch (Exception exception)
        {
        return ierror.ExceptionError(context, exception);
        }
    }
    }

public class SkillsGetByIDResult
        {
        public string		name;
        public string		propertyID;
        public string		propertyValue;
        }

private static string	nameGetSkill;
/// <summary>
/// A missing skill is not an error: the method returns true with skill null. A found skill is
/// refreshed individually, so its property and propertyValue are current when it is returned.
/// </summary>
public bool			GetSkill(
                                        string			skillID,
                                        ref Skill		skill,
                                        IError			ierror,
                                        Context			caller)
                                        {
Context context = new Context(caller, ref nameGetSkill);
try
    {
    if (!context.connection.CheckRefresh(ierror, context, this))
        return false;
    skill = skillsByID.Get(skillID);
    if (skill == null)
        return true;

    if (!context.connection.CheckRefresh(ierror, context, skill))
        return false;
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end GetSkill

private static string	nameCreateSkill;
/// <summary>
/// Same pattern as service level creation. The duplicate-name check runs against the current index
/// without a refresh, the ID comes from the add procedure, and both indexes are updated only after
/// the add succeeds.
/// </summary>
public bool			CreateSkill(
                                        string			skillName,
                                        ref Skill		skill,
                                        IError			ierror,
                                        Context			caller)
                                        {
Context context = new Context(caller, ref nameCreateSkill);
try
    {
    if (skillsByName[skillName] != null)
        return ierror.InternalError(context, "Can't create a skill with the same name as an existing skill.");

    skill = new Skill();
    if (!iServiceSkillsAdd.SingleResultString(context.connection, skillName, ref skill.skillID, ierror, context))
        return false;	// Don't bother setting skill to null in case of error.
                        // The whole Tenant will be discarded in case of error.
    skill.name = skillName;
    skillsByID.Add(skill);
    skillsByName[skillName] = skill;

    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end CreateSkill

private static string	nameLoadContacts;
/// <summary>
/// Resolves each ID through GetSkill and appends the skills found. Unknown IDs are skipped
/// silently, and the first failure returns false with the skills found so far already added.
/// </summary>
public bool		LoadSkills(
                                        List<string>	skillIDs,
                                        Skill.List	skills,
                                        IError		ierror,
                                        Context		caller)
                                        {
Context context  = new Context(caller, ref nameLoadContacts);
try
    {
    foreach (string skillID in skillIDs)
        {
        Skill skill = null;
        if (!GetSkill(skillID, ref skill, ierror, context))
            return false;
        if (skill != null)
            skills.Add(skill);
        }
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end LoadSkills

private static string	nameNamesSortedJoined;
/// <summary>
/// Maps IDs to skill names, skipping IDs not in the cache, and leaves the ordering and joining of
/// the names to StringSet.ItemsSortedJoined with the given separator.
/// </summary>
public bool			NamesSortedJoined(
                                        StringSet	skillIDs,
                                        string		separator,
                                        ref string	names,
                                        IError		ierror,
                                        Context		caller)
                                        {
Context context = new Context(caller, ref nameNamesSortedJoined);
try
    {
    if (!context.connection.CheckRefresh(ierror, context, this))
        return false;

    StringSet	set = new StringSet();
    foreach (string skillID in skillIDs.Values)
        {
        Skill	skill = skillsByID.Get(skillID);
        if (skill != null)
            set.Add(skill.name);
        }

    names = set.ItemsSortedJoined(separator);
    return true;
    }
catch (Exception exception)
    {
    return ierror.ExceptionError(context, exception);
    }
}	// end NamesSortedJoined

public class SkillsList
        {
        public string		skillID;
        public string		name;

        private static string	nameSkillList;
        /// <summary>
        /// Unlike ServiceLevelList, an unknown ID here is reported as an internal error and stops
        /// the loop, leaving the entries already added in skills.
        /// </summary>
        public static bool		SkillList(
                                        StringSet		skillIDs,
                                        List<SkillsList>	skills,
                                        IError			ierror,
                                        Context			caller)
                                        {
        Context		context = new Context(caller, ref nameSkillList);
        try
            {
            if (!context.connection.CheckRefresh(ierror, context, context.tenant.skills))
                return false;

            foreach (string skillID in skillIDs.Values)
                {
                Skill	skill		= context.tenant.skills.skillsByID.Get(skillID);
                if (skill == null)
                    return ierror.InternalError(context, "Invalid skill ID read from database: {0}", skillID);
                SkillsList	list	= new SkillsList();
                list.skillID			= skill.skillID;
                list.name			= skill.name;
                skills.Add(list);
                }

            return true;
            }
        catch (Exception exception)
            {
            return ierror.ExceptionError(context, exception);
            }
        }
        }
}	// end class Skills
}	// end namespace SolriVan.Shared.iService.Objects
