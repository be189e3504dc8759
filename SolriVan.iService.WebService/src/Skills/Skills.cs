/*
 * Provides the skill administration web operations: listing skills, reading one skill, listing the
 * interaction properties a skill can use, renaming or re-linking a skill, adding one, previewing a
 * deletion and carrying it out. Each public method builds a WebServiceHelper from the stored
 * connection values and runs a nested result class's work method through WebServiceFunction, with
 * SessionManager.VerifySession as the session check. Work methods follow one order: rights check,
 * input trimming, CheckRefresh of the tenant collection they read, lookup, then copying into
 * result or changing data. Deletion first removes the skill from every topic, contact and
 * department that references it, then deletes the skill.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;
using Sample;
using static Sample.Pointer;

namespace SolriVan.iService.WebService.Services.Skills
{
	using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
	/// <summary>
	/// The constructor values are stored only to be passed on. domainURL, sessionID and ipAddress
	/// go to each WebServiceHelper, and logFileName goes to each WebServiceFunction call.
	/// </summary>
	public class Skills : ISkills
	{
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public Skills(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		#region SkillsGetAll

		private static string nameSkillsGetAll = "Skills.SkillsGetAll";

		/// <summary>
		/// Wraps the serializable SkillsGetAllResult payload. helper.result in SkillsGetAll is of
		/// this type, and helper.result.result is returned to the client.
		/// </summary>
		public class SkillsGetAllResult : ServiceResultImpl<SolriVan.iService.WebService.Services.Skills.SkillsGetAllResult>
		{
			private static string nameSkillsGetAllWork = "SkillsGetAllResult.SkillsGetAllWork";
			public bool SkillsGetAllWork(HelperBase<SolriVan.iService.WebService.Services.Skills.Skills.SkillsGetAllResult, SolriVan.iService.WebService.Services.Skills.Skills> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameSkillsGetAllWork);
				try
				{
					// Listing skills needs only the admin tools right. Every other operation in
					// this class also needs the admin skills right.
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools))
					{
						return false;
					}
					// A user error from the rights check ends the work with true and leaves result
					// empty. False means that a call failed.
					if (ierror.HaveUserError())
					{
						return true;
					}

					// The skills collection is refreshed before it is read, so the list reflects
					// its state after CheckRefresh.
					if (!(context.connection.CheckRefresh(ierror, context, tenant.skills)))
					{
						return false;
					}

					// Only the ID and name are copied for each skill. Entries come in the order
					// skillsByID.Values yields them, and nothing here sorts them.
					foreach (SolriVan.Shared.iService.Objects.Skill skill in tenant.skills.skillsByID.Values)
					{
						SolriVan.Shared.iService.Objects.Skills.SkillsList skillsList = new SolriVan.Shared.iService.Objects.Skills.SkillsList();
						skillsList.skillID = skill.skillID;
						skillsList.name = skill.name;
						result.skills.Add(skillsList);
					}

					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Gets the list of all the skills in the system.
		/// </summary>
		public SolriVan.iService.WebService.Services.Skills.SkillsGetAllResult SkillsGetAll()
		{
			Context context = new Context(null, ref nameSkillsGetAll);
			WebServiceHelper<SkillsGetAllResult, SolriVan.iService.WebService.Services.Skills.Skills> helper = new WebServiceHelper<SkillsGetAllResult, SolriVan.iService.WebService.Services.Skills.Skills>(
				this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SkillsGetAllWork, SessionManager.VerifySession, logFileName, context);
			return helper.result.result;
		}
		#endregion

		#region SkillsGetByID

		private static string nameSkillsGetByID = "Skills.SkillsGetByID";

		public class SkillsGetByIDResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Skills.SkillsGetByIDResult>
		{
			private static string nameSkillsGetByIDWork = "SkillsGetByIDResult.SkillsGetByIDWork";
			/// <summary>
			/// skillID arrives from the extra argument that SkillsGetByID passes to
			/// WebServiceFunction.
			/// </summary>
			public bool SkillsGetByIDWork(string skillID, Helper<SkillsGetByIDResult, SolriVan.iService.WebService.Services.Skills.Skills> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameSkillsGetByIDWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSkills))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}

					// Trimming means " 42 " is looked up as "42".
					skillID = KeepNotNull(skillID).Trim();

					if (!(context.connection.CheckRefresh(ierror, context, tenant.skills)))
					{
						return false;
					}
					// An ID not found in skillsByID becomes a user error rather than a failure.
					SolriVan.Shared.iService.Objects.Skill skill = tenant.skills.skillsByID.Get(skillID);
					if (skill == null)
					{
						return ierror.UserError(context, "Invalid skill ID specified.");
					}
					// The single skill is refreshed as well, after the collection, before its name
					// and property fields are read.
					if (!(context.connection.CheckRefresh(ierror, context, skill)))
					{
						return false;
					}

					result.name = skill.name;

					// A skill with no linked property reports propertyID as null, and
					// propertyValue is copied whatever its value.
					result.propertyID = skill.property == null ? null : skill.property.propertyID;
					result.propertyValue = skill.propertyValue;

					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Retrieves the details about the specified skill.
		/// </summary>
		/// <param name="skillID">The skill whose details are to be fetched.</param>
		public SolriVan.Shared.iService.Objects.Skills.SkillsGetByIDResult SkillsGetByID(string skillID)
		{
			Context context = new Context(null, ref nameSkillsGetByID);
			WebServiceHelper<SkillsGetByIDResult, SolriVan.iService.WebService.Services.Skills.Skills, string> helper
				= new WebServiceHelper<SkillsGetByIDResult, SolriVan.iService.WebService.Services.Skills.Skills, string>(
				this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SkillsGetByIDWork, SessionManager.VerifySession, logFileName, context,
				skillID);
			return helper.result.result;
		}

		#endregion

		#region SkillsGetProperties

		private static string nameSkillsGetProperties = "Skills.SkillsGetProperties";

		public class SkillsGetPropertiesResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult>
		{
			private static string nameSkillsGetPropertiesWork = "SkillsGetPropertiesResult.SkillsGetPropertiesWork";
			/// <summary>
			/// addDescription controls only the display name of each entry. It does not change
			/// which properties are listed.
			/// </summary>
			public bool SkillsGetPropertiesWork(bool addDescription, Helper<SkillsGetPropertiesResult, SolriVan.iService.WebService.Services.Skills.Skills> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameSkillsGetPropertiesWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSkills))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}

					// The definitions collection must be refreshed before it is walked below.
					if (!context.connection.CheckRefresh(ierror, context, tenant.interactionPropertyDefinitions))
					{
						return false;
					}
					// The hidden segment ID is fetched once, outside the loop, and used to label
					// definitions that belong to it.
					string hiddenSegmentID = null;
					if (!tenant.segments.GetHiddenSegmentID(ref hiddenSegmentID, ierror, context))
					{
						return false;
					}
					// Entries are produced in name order, and each definition is refreshed before
					// it is used.
					foreach (SolriVan.Shared.iService.Objects.InteractionPropertyDefinition definition in tenant.interactionPropertyDefinitions.definitionsByID.ItemsSortedByName())
					{
						if (!context.connection.CheckRefresh(ierror, context, definition))
						{
							return false;
						}
						// Definitions whose purpose is the find-answer type are never offered for
						// skills and are skipped.
						if (definition.purpose.SameID(SolriVan.Shared.iService.Objects.InteractionPropertyDefinition.typePropertyTypeFindAnswer))
						{
							continue;
						}
						SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsList baseList = null;
						// ForProperty builds the list entry for this definition. Any suffixes are
						// appended to the name it sets.
						if (!SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsList.ForProperty(definition, ref baseList, ierror, context))
						{
							return false;
						}
						if (addDescription)
						{
							string segmentName = null;
							// The segment name is looked up for every definition when descriptions
							// are on, including hidden-segment ones whose name is then not used.
							if (!tenant.segments.GetSegmentName(definition.segmentID, ref segmentName, ierror, context))
							{
								return false;
							}
							// For example, "Priority" in segment "Sales" with purpose "P" becomes
							// "Priority  (Sales) (P)". In the hidden segment it becomes "Priority
							// (Global) (P)".
							baseList.name += definition.segmentID.SameID(hiddenSegmentID) ? " (Global)" : "  (" + segmentName + ")";
							baseList.name += " (" + definition.purpose + ")";
						}
						result.properties.Add(baseList);
					}
					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Retrieves the list of all the interaction properties.
		/// </summary>
		public SolriVan.Shared.iService.Objects.InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult
			SkillsGetProperties(bool addDescription)
		{
			Context context = new Context(null, ref nameSkillsGetProperties);
			WebServiceHelper<SkillsGetPropertiesResult, SolriVan.iService.WebService.Services.Skills.Skills, bool> helper
				= new WebServiceHelper<SkillsGetPropertiesResult, SolriVan.iService.WebService.Services.Skills.Skills, bool>(
				this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SkillsGetPropertiesWork, SessionManager.VerifySession, logFileName, context,
				addDescription);
			return helper.result.result;
		}

		#endregion

		#region SkillsModify

		private static string nameSkillsModify = "Skills.SkillsModify";

		public class SkillsModifyResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameSkillsModifyWork = "SkillsModifyResult.SkillsModifyWork";
			/// <summary>
			/// details carries the new name, property ID and property value. The skill is changed
			/// only after every check passes.
			/// </summary>
			public bool SkillsModifyWork(string skillID, SolriVan.Shared.iService.Objects.Skills.SkillsGetByIDResult details, Helper<SkillsModifyResult, SolriVan.iService.WebService.Services.Skills.Skills> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameSkillsModifyWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSkills))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}

					// All inputs are normalized before any check: the ID and name are trimmed, and
					// propertyValue goes through KeepNotNull.
					skillID = KeepNotNull(skillID).Trim();
					details = KeepNotNull(details);
					details.name = KeepNotNull(details.name).Trim();
					// propertyID goes through TrimOrNull. When the result is null, no property is
					// looked up.
					details.propertyID = details.propertyID.TrimOrNull();
					details.propertyValue = KeepNotNull(details.propertyValue);

					// The check runs on the trimmed name, so "   " is rejected.
					if (details.name == "")
					{
						return ierror.UserError(context, "Skill name can not be blank.");
					}

					if (!(context.connection.CheckRefresh(ierror, context, tenant.skills)))
					{
						return false;
					}
					SolriVan.Shared.iService.Objects.Skill skill = tenant.skills.skillsByID.Get(skillID);
					if (skill == null)
					{
						return ierror.UserError(context, "Invalid skill ID '{0}' specified.", skillID);
					}

					SolriVan.Shared.iService.Objects.InteractionPropertyDefinition property = null;
					// With no propertyID, property stays null and is passed to Modify as null.
					if (details.propertyID != null)
					{
						if (!(context.connection.CheckRefresh(ierror, context, tenant.interactionPropertyDefinitions)))
						{
							return false;
						}
						property = tenant.interactionPropertyDefinitions.definitionsByID.Get(details.propertyID);
						if (property == null)
						{
							// An unknown property ID stops the request with a user error before
							// any name check or change is made.
							return ierror.UserError(context, "Invalid interaction property ID specified: {0}", details.propertyID);
						}
					}

					// The name conflict lookup runs only when the name changes, so saving a skill
					// under its current name never conflicts with itself.
					if (skill.name.CompareTo(details.name) != 0)
					{
						SolriVan.Shared.iService.Objects.Skill conflictingSkill = tenant.skills.skillsByName[details.name];
						// A conflict exists only when the name maps to a different skill. For
						// example, renaming skill A to "Sales" while skill B is named "Sales" is
						// rejected.
						if (conflictingSkill != skill && conflictingSkill != null)
						{
							return ierror.UserError(context, "Specified name '{0}' is already being used for another skill.", details.name);
						}
					}

					// Name, property and value are applied in one Modify call once all checks have
					// passed.
					if (!skill.Modify(details.name, property, details.propertyValue, ierror, context))
					{
						return false;
					}

					// success is set only after Modify returns true.
					result.success = true;

					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Modifies the details of an existing skill.
		/// </summary>
		/// <param name="skillID">The skill being modified.</param>
		/// <param name="details">The details on the skill.</param>
		public SolriVan.iService.WebService.Services.BoolWithErrorsResult SkillsModify(string skillID,
			SolriVan.Shared.iService.Objects.Skills.SkillsGetByIDResult details)
		{
			Context context = new Context(null, ref nameSkillsModify);
			WebServiceHelper<SkillsModifyResult, SolriVan.iService.WebService.Services.Skills.Skills,
				string, SolriVan.Shared.iService.Objects.Skills.SkillsGetByIDResult> helper
				= new WebServiceHelper<SkillsModifyResult, SolriVan.iService.WebService.Services.Skills.Skills,
				string, SolriVan.Shared.iService.Objects.Skills.SkillsGetByIDResult>(
				this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SkillsModifyWork, SessionManager.VerifySession, logFileName, context,
				skillID, details);
			return helper.result.result;
		}

		#endregion

		#region SkillsAdd

		private static string nameSkillsAdd = "Skills.SkillsAdd";

		/// <summary>
		/// Payload for SkillsAdd. On success, its result member carries the new skill's ID.
		/// </summary>
		private class SkillsAddResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameSkillsAddWork = "SkillsAddResult.SkillsAddWork";

			public bool SkillsAddWork(string skillName, Helper<SkillsAddResult, SolriVan.iService.WebService.Services.Skills.Skills> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameSkillsAddWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSkills))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}

					// The name is trimmed before both the blank check and the duplicate check, so
					// " Sales " is treated as "Sales".
					skillName = KeepNotNull(skillName).Trim();

					if (skillName == "")
					{
						return ierror.UserError(context, "Skill name can not be blank.");
					}

					if (!(context.connection.CheckRefresh(ierror, context, tenant.skills)))
					{
						return false;
					}
					// The name must not already be present in skillsByName. The collection is
					// refreshed first so this check sees its current state.
					if (tenant.skills.skillsByName[skillName] != null)
					{
						return ierror.UserError(context, "Skill name '{0}' is already in use.", skillName);
					}

					SolriVan.Shared.iService.Objects.Skill skillObject = null;
					// CreateSkill fills skillObject, whose ID is then returned to the client.
					if (!(tenant.skills.CreateSkill(skillName, ref skillObject, ierror, context)))
					{
						return false;
					}

					result.success = true;
					result.result = skillObject.skillID;

					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Adds a new skill.
		/// </summary>
		/// <param name="skillName">The name of the skill.</param>
		public BoolWithErrorsResult SkillsAdd(string skillName)
		{
			Context context = new Context(null, ref nameSkillsAdd);
			WebServiceHelper<SkillsAddResult, SolriVan.iService.WebService.Services.Skills.Skills, string> helper
				= new WebServiceHelper<SkillsAddResult, SolriVan.iService.WebService.Services.Skills.Skills, string>(
				this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SkillsAddWork, SessionManager.VerifySession, logFileName, context,
				skillName);
			return helper.result.result;
		}

		#endregion

		#region SkillsDeleteEffect

		private static string nameSkillsDeleteEffect = "Skills.SkillsDeleteEffect";

		public class SkillsDeleteEffectResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Skills.SkillsDeleteEffectResult>
		{
			private static string nameSkillsDeleteEffectWork = "SkillsDeleteEffectResult.SkillsDeleteEffectWork";
			/// <summary>
			/// Reports what deleting the skill would affect. The report is built by result.For once
			/// the skill is found.
			/// </summary>
			public bool SkillsDeleteEffectWork(string skillID, Helper<SkillsDeleteEffectResult, SolriVan.iService.WebService.Services.Skills.Skills> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameSkillsDeleteEffectWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSkills))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}

					skillID = KeepNotNull(skillID).Trim();

					if (!(context.connection.CheckRefresh(ierror, context, tenant.skills)))
					{
						return false;
					}
					SolriVan.Shared.iService.Objects.Skill skill = tenant.skills.skillsByID.Get(skillID);
					if (skill == null)
					{
						return ierror.UserError(context, "Invalid skill ID specified.");
					}

					// The report's contents come entirely from For, called with the resolved
					// skill.
					if (!result.For(skill, ierror, context))
					{
						return false;
					}

					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Retrieves the effect that deleting a skill would have.
		/// </summary>
		/// <param name="skillID">The skill that would be deleted.</param>
		public SolriVan.Shared.iService.Objects.Skills.SkillsDeleteEffectResult SkillsDeleteEffect(string skillID)
		{
			Context context = new Context(null, ref nameSkillsDeleteEffect);
			WebServiceHelper<SkillsDeleteEffectResult, SolriVan.iService.WebService.Services.Skills.Skills, string> helper
				= new WebServiceHelper<SkillsDeleteEffectResult, SolriVan.iService.WebService.Services.Skills.Skills, string>(
				this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SkillsDeleteEffectWork, SessionManager.VerifySession, logFileName, context,
				skillID);
			return helper.result.result;
		}
		#endregion

		#region SkillsDeleteConfirm

		private static string nameSkillsDeleteConfirm = "Skills.SkillsDeleteConfirm";

		private class SkillsDeleteConfirmResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameSkillsDeleteConfirmWork = "SkillsDeleteConfirmResult.SkillsDeleteConfirmWork";
			/// <summary>
			/// Removes every reference to the skill, then deletes it. Each step stops the whole
			/// operation at its first failure.
			/// </summary>
			public bool SkillsDeleteConfirmWork(string skillID, Helper<SkillsDeleteConfirmResult, SolriVan.iService.WebService.Services.Skills.Skills> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameSkillsDeleteConfirmWork);
				try
				{
					if (!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, tenant.accessRights.rightTabTopAdminTools,
						tenant.accessRights.rightTabAdminSkills))
					{
						return false;
					}
					if (ierror.HaveUserError())
					{
						return true;
					}

					skillID = KeepNotNull(skillID).Trim();

					if (!(context.connection.CheckRefresh(ierror, context, tenant.skills)))
					{
						return false;
					}
					SolriVan.Shared.iService.Objects.Skill skill = tenant.skills.skillsByID.Get(skillID);
					if (skill == null)
					{
						return ierror.UserError(context, "Invalid skill ID specified: {0}", skillID);
					}

					// Topics are found by ID first, then each one is loaded and changed in turn.
					StringSet topicsReferencing = new StringSet();
					if (!tenant.topics.ThatReferenceSkill(skillID, topicsReferencing, ierror, context))
					{
						return false;
					}
					foreach (string topicID in topicsReferencing.Values)
					{
						SolriVan.Shared.iService.Objects.Topic topic = null;
						// The topic's skills must be loaded before RemoveSkill is called on it.
						if (!tenant.topics.LoadTopic(topicID, ref topic, ierror, context))
						{
							return false;
						}
						if (!topic.LoadSkills(ierror, context))
						{
							return false;
						}
						if (!topic.RemoveSkill(skill.skillID, ierror, context))
						{
							return false;
						}
					}

					// Contacts that reference the skill are collected through the agents
					// collection.
					SolriVan.Shared.iService.Objects.Contact.List contactsReferencing = new SolriVan.Shared.iService.Objects.Contact.List();
					if (!tenant.agents.ReferencedBy(skill, contactsReferencing, ierror, context))
					{
						return false;
					}
					foreach (SolriVan.Shared.iService.Objects.Contact contact in contactsReferencing.Values)
					{
						// Each contact and its properties are refreshed before the skill is
						// removed from it.
						if (!context.connection.CheckRefresh(ierror, context, contact, contact.properties))
						{
							return false;
						}

						if (!contact.RemoveSkill(skill.skillID, ierror, context))
						{
							return false;
						}
					}

					// Departments are handled like topics: first their IDs are gathered, then each
					// one is loaded and changed.
					StringSet departmentsReferencing = new StringSet();
					if (!tenant.departments.ThatReferenceSkill(skillID, departmentsReferencing, ierror, context))
					{
						return false;
					}
					foreach (string departmentID in departmentsReferencing.Values)
					{
						SolriVan.Shared.iService.Objects.Department department = null;
						if (!(context.tenant.departments.LoadDepartment(departmentID, ref department, ierror, context)))
						{
							return false;
						}

						if (!department.RemoveSkill(skill.skillID, ierror, context))
						{
							return false;
						}
					}

					// This will be called once. It takes care of the skill itself.
					if (!skill.Delete(ierror, context))
					{
						return false;
					}

					// success is set only after every reference has been removed and Delete has
					// returned true.
					result.success = true;

					return true;
				}
				catch (System.Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Deletes a skill.
		/// </summary>
		/// <param name="skillID">The skill that is to be deleted.</param>
		public SolriVan.iService.WebService.Services.BoolWithErrorsResult SkillsDeleteConfirm(string skillID)
		{
			Context context = new Context(null, ref nameSkillsDeleteConfirm);
			WebServiceHelper<SkillsDeleteConfirmResult, SolriVan.iService.WebService.Services.Skills.Skills, string> helper
				= new WebServiceHelper<SkillsDeleteConfirmResult, SolriVan.iService.WebService.Services.Skills.Skills, string>(
				this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.SkillsDeleteConfirmWork, SessionManager.VerifySession, logFileName, context,
				skillID);
			return helper.result.result;
		}
		#endregion
	}
}
