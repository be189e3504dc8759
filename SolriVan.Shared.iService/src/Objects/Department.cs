/*
 * Department keeps one department's ID, name and its skill and segment ID sets, and changes them
 * through stored procedures. Each method builds a Context from the caller and its own static name
 * field, then runs a procedure on context.connection. Only when the procedure succeeds does it
 * update the department's fields or the tenant's department indexes (_departments, _departmentIDs,
 * _departmentIDForName). A failed procedure returns false, and a thrown exception is passed to
 * ierror.ExceptionError, whose result is returned.
 */
#pragma warning disable 108

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;


namespace SolriVan.Shared.iService.Objects
{
	public class Department
	{
		public string						departmentID;
		public string						name;
		/// <summary>
		/// These sets start empty and change only when a matching database add or remove succeeds.
		/// </summary>
		public Sample.StringSet				skillIDs 	= new Sample.StringSet();
		public Sample.StringSet				segmentIDs	= new Sample.StringSet();

		/// <summary>
		/// ByIDList reads each department's ID and name through these two overrides.
		/// </summary>
		public class List : ByIDList<Department>
		{
			///<inheritdoc/>
			public override string GetID(Department obj)
			{
				return obj.departmentID;
			}
			
			/// <inheritdoc cref="ByIDList.GetName" />
			public override string GetName(Department obj)
			{
				return obj.name;
			}
		}

		public Department()
		{
		}

		/// <summary>
		/// Passed by reference to each new Context. There is one such static field per method,
		/// shared by every Department instance.
		/// </summary>
		private static string nameModify;
		
		/// <summary>
		/// Writes to the database first; the name-to-ID map changes only after that write succeeds.
		/// </summary>
		public bool Modify(string name, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameModify);
			try
			{
				// A false result leaves this.name and the name map unchanged, so memory still
				// matches the last successful write.
				if (!iServiceDepartmentsModify.NoResult(context.connection, CompareID.StringID(this), 
						name, ierror, context))
				{
					return false;
				}
				// When the name is unchanged, for example "Sales" to "Sales", the map is left
				// alone and the method still returns true.
				if (name.CompareTo(this.name) != 0)
				{
					// The old name is cleared before renaming, so a lookup never finds two names
					// for one department.
					context.tenant.departments._departmentIDForName[this.name] = null;
					this.name = name;
					context.tenant.departments._departmentIDForName[this.name] = departmentID;
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
		
		private static string nameAddSegment;
		
		/// <summary>
		/// Adding a segment also writes an audit row naming the agent. Removal writes one too, with
		/// the flag set to false.
		/// </summary>
		public bool AddSegment(Contact callingAgent, string segmentID, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameAddSegment);
			try
			{
				if (!iServiceDepartmentsSegmentsAdd.NoResult(context.connection, CompareID.StringID(this), 
						CompareID.StringID(segmentID), ierror, context))
				{
					return false;
				}
				// The audit call runs only after the add succeeds. If the audit fails, the method
				// returns false and segmentIDs does not gain the ID.
				if (!iServiceDepartmentsSegmentsAuditAdd.NoResult(context.connection, Time.CurrentTime(),
						CompareID.StringID(callingAgent), CompareID.StringID(this), true, 
						CompareID.StringID(segmentID), ierror, context))
				{
					return false;
				}
				segmentIDs.Add(segmentID);
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
		
		private static string nameRemoveSegment;
		
		/// <summary>
		/// Follows the same order as AddSegment: the procedure, then the audit row, then the set.
		/// If any step fails, segmentIDs keeps the ID.
		/// </summary>
		public bool RemoveSegment(Contact callingAgent, string segmentID, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameRemoveSegment);
			try
			{
				if (!iServiceDepartmentsSegmentsRemove.NoResult(context.connection, CompareID.StringID(this), 
						CompareID.StringID(segmentID), ierror, context))
				{
					return false;
				}
				if (!iServiceDepartmentsSegmentsAuditAdd.NoResult(context.connection, Time.CurrentTime(),
						CompareID.StringID(callingAgent), CompareID.StringID(this), false, 
						CompareID.StringID(segmentID), ierror, context))
				{
					return false;
				}
				segmentIDs.Remove(segmentID);
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
		
		private static string nameAddSkill;
		
		public bool AddSkill(string skillID, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameAddSkill);
			try
			{
				if (!iServiceDepartmentsSkillsAdd.NoResult(context.connection, CompareID.StringID(this), 
						CompareID.StringID(skillID), ierror, context))
				{
					return false;
				}
				// The in-memory set is updated only after the database call succeeds.
				skillIDs.Add(skillID);
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
		
		private static string nameRemoveSkill;
		
		/// <summary>
		/// segmentIDs is not touched here. Only the skill rows and skillIDs change, and skillIDs
		/// changes only after the procedure succeeds.
		/// </summary>
		public bool RemoveSkill(string skillID, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameRemoveSkill);
			try
			{
				if (!iServiceDepartmentsSkillsRemove.NoResult(context.connection, CompareID.StringID(this), 
						CompareID.StringID(skillID), ierror, context))
				{
					return false;
				}
				skillIDs.Remove(skillID);
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
		
		private static string nameFindAgents;
		
		/// <summary>
		/// Appends to agents, which is created if null, so existing entries are kept.
		/// </summary>
		public bool FindAgents(ref Contact.List agents, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameFindAgents);
			try
			{
				agents = Sample.Pointer.KeepNotNull(agents);
				var agentIDs = new List<string>();
				// All agent IDs are fetched first and then looked up one by one. If a lookup
				// fails, the method returns false and keeps the agents already appended. For
				// example, with IDs a and b, a failure on b leaves agents holding only a's
				// contact.
				if (!iServiceAgentsDepartmentsFindAgents.ArrayOfStrings(context.connection, CompareID.StringID(this),
						ref agentIDs, ierror, context))
				{
					return false;
				}
				foreach (var agentID in agentIDs)
				{
					Contact agent = null;
					if (!context.tenant.contacts.LookForContact(agentID, ref agent, ierror, context))
					{
						return false;
					}
					// A lookup that finds no contact still adds its null result to the list.
					agents.Add(agent);
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameDelete;
		
		public bool Delete(IError ierror, Context caller)
		{
			// If the delete fails, the department stays in every tenant index.
			var context = new Context(caller, ref nameDelete);
			try
			{
				if (!iServiceDepartmentsDelete.NoResult(context.connection, CompareID.StringID(this), ierror, context))
				{
					return false;
				}
				// The in-memory indexes are cleared only after the database delete succeeds.
				context.tenant.departments._departments.Remove(this);
				context.tenant.departments._departmentIDs.Remove(departmentID);
				// The name entry is set to null rather than removed, as Modify does for an old
				// name.
				context.tenant.departments._departmentIDForName[name] = null;
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}
	}
}
