/*
 * Keeps a tenant's department data in memory: a set of department IDs, a name-to-ID table and a
 * cache of fully loaded Department objects. Refresh fills the ID set and name table from the
 * all-departments procedure once and does not reload after that. LookForDepartment loads one
 * department's name, skill IDs and segment IDs on demand and keeps the result. The static
 * validators have no instance of their own and reach the tenant's instance through
 * fr.tenant.departments. Any method that reads the ID set or the name table calls Refresh first,
 * and every method reports failure by returning false with the error recorded through ierror.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml.Serialization;

using Sample;

using SolriVan;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
	

namespace SolriVan.Shared.iService.Objects
{
	public class Departments
	{
// name -> departmentID

		public StringTable<string> _departmentIDForName = new StringTable<string> ();
		/// <summary>
		/// Cache of departments whose full detail has been read. LookForDepartment and
		/// CreateDepartment add to it; it is checked before any query is made.
		/// </summary>
		public Department.List _departments = new Department.List ();


		#region Refresh

		/// <summary>
		/// Stays null until the first Refresh that succeeds, so a non-null value also marks the
		/// tables as loaded. Code that reads it must call Refresh first.
		/// </summary>
		public StringSet _departmentIDs;

		static string nameRefresh = "iService.Objects.Departments.Refresh";
		public bool Refresh (IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameRefresh);
			try
			{
				// Refresh never reloads once it has succeeded. Departments added later only appear
				// if something updates these fields directly, as CreateDepartment does.
				if (_departmentIDs != null)
				{
					return true;
				}

				// Filled in a local set and stored only after the query succeeds, so a failed
				// load is tried again on the next call.
				StringSet departmentIDs = new StringSet ();

				// Each row holds the department ID in column 0 and the name in column 1. A null
				// Invocation is treated as a failed call.
				using (Invocation i1 = iServiceDepartmentsGetAll.Invoke (fr.connection, ierror, fr))
				{
					if (i1 == null) return false;

					while (i1.Read ()) {
						string departmentID = i1.GetString (0);
						string name = i1.GetString (1);

						departmentIDs.Add (departmentID);
						// The name table is written row by row, while the ID set is only stored
						// once the read completes. If a load is interrupted, its name entries
						// remain and are overwritten by name on the retry.
						_departmentIDForName [name] = departmentID;
					}
				}

				_departmentIDs = departmentIDs;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		#endregion

		#region LoadDepartment

		/// <summary>
		/// A stricter form of LookForDepartment. An empty or unknown ID makes LookForDepartment
		/// return true with a null department, and this method turns that into an internal error.
		/// </summary>
		public bool LoadDepartment (string departmentID, ref Department department, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameLoadDepartment);
			try
			{
				if (!LookForDepartment (departmentID, ref department, ierror, fr))
				{
					return false;
				}

				if (department == null)
				{
					return ierror.InternalError (fr, "Department ID invalid: {0}", departmentID);
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}
		static string nameLoadDepartment = "iService.Objects.Departments.LoadDepartment";

		#endregion
		#region LookForDepartment

		static string nameLookForDepartment = "iService.Objects.Departments.LookForDepartment";
		/// <summary>
		/// Returns true with a null department for an empty or unknown ID; false means a load
		/// failed. The lookup order is the cache, then the empty check, then Refresh and the ID
		/// set, and only then the database.
		/// </summary>
		public bool LookForDepartment (string departmentID, ref Department department, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameLookForDepartment, "Department " + Pointer.KeepNotNull (departmentID));
			try
			{
				department = _departments.Get (departmentID);

				if (department != null)
				{
					return true;
				}

				// An empty ID never reaches the database. department stays null, as the cache
				// lookup just returned.
				if (CompareID.EmptyID (departmentID))
				{
					return true;
				}

				if (!Refresh (ierror, fr))
				{
					return false;
				}

				// An ID that is not in the loaded set succeeds with a null department, and the
				// caller decides whether that is an error.
				if (! _departmentIDs.Has (departmentID))
				{
					return true;
				}

				// If any later step fails, the caller's reference still holds this partly filled
				// object, and it is not cached.
				department = new Department ();
				department.departmentID = departmentID;
				
				// The procedure must return three result sets in this order: one row with the
				// name, then skill IDs, then segment IDs. NextResult moves between them, and a
				// missing set counts as an internal error.
				using (Invocation i0 = iServiceDepartmentsGetByID.Invoke (fr.connection, CompareID.StringID (departmentID), ierror, fr))
				{
					if (i0 == null) return false;

					if (!i0.Read ())
					{
						return ierror.InternalError (fr, "No basic data returned.");
					}

					department.name = i0.GetString (0);

					if (!i0.NextResult ())
					{
						return ierror.InternalError (fr, "No skill data returned.");
					}

					while (i0.Read ()) {
						string skillID = i0.GetString (0);

						department.skillIDs.Add (skillID);
					}

					if (!i0.NextResult ())
					{
						return ierror.InternalError (fr, "No segment data returned.");
					}

					while (i0.Read ()) {
						string segmentID = i0.GetString (0);

						department.segmentIDs.Add (segmentID);
					}
				}

				// The department is cached only after all three sets have been read.
				_departments.Add (department);

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		#endregion

		#region ValidateDepartmentID

		static string nameValidateDepartmentID = "iService.Objects.Departments.ValidateDepartmentID";
		/// <summary>
		/// Checks the ID against the current tenant's loaded ID set. An empty ID passes without
		/// loading anything only when allowEmpty is true; otherwise it is checked against the set
		/// like any other value.
		/// </summary>
		static public bool ValidateDepartmentID (string departmentID, bool allowEmpty, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameValidateDepartmentID);
			try
			{
				if (CompareID.EmptyID (departmentID) && allowEmpty)
				{
					return true;
				}
				
				if (! fr.tenant.departments.Refresh (ierror, fr))
				{
					return false;
				}
				
				if (!fr.tenant.departments._departmentIDs.Has (departmentID))
				{
					return ierror.UserError (fr, "Invalid department ID: {0}", departmentID);
				}
				
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		static string nameValidateDepartmentIDGet = "iService.Objects.Departments.ValidateDepartmentID";
		/// <summary>
		/// Validates the ID and then loads its Department. An empty ID with allowEmpty set returns
		/// true and leaves department unchanged.
		/// </summary>
		static public bool ValidateDepartmentID (string departmentID, bool allowEmpty, ref Department department, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameValidateDepartmentIDGet);
			try
			{
				if (CompareID.EmptyID (departmentID) && allowEmpty)
				{
					return true;
				}
				
				if (! ValidateDepartmentID (departmentID, allowEmpty, ierror, fr))
				{
					return false;
				}
					
				// A true result from the validation above does not by itself show the ID was
				// accepted. The recorded user error is checked so that no load is attempted for a
				// rejected ID, and department is left unchanged.
				if (ierror.HaveUserError ())
				{
					return true;
				}
				
				if (! fr.tenant.departments.LoadDepartment (departmentID, ref department, ierror, fr))
				{
					return false;
				}
				
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		#endregion

		#region ValidateUniqueName

		static string nameValidateUniqueName = "iService.Objects.Departments.ValidateUniqueName";
		/// <summary>
		/// Passes when the name is unused or is held by departmentIDAllowedToHaveIt, so a rename
		/// can keep its own name. This calls Refresh first, so the name table is loaded before it
		/// is read.
		/// </summary>
		static public bool ValidateUniqueName (string name, string departmentIDAllowedToHaveIt, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameValidateUniqueName);
			try
			{
				if (! fr.tenant.departments.Refresh (ierror, fr))
				{
					return false;
				}

				// Only a non-empty ID found for the name can fail the check. For example, if
				// "Sales" belongs to D1, renaming D1 passes because DiffID(D1, D1) is false, while
				// another department taking "Sales" fails.
				string departmentID = fr.tenant.departments._departmentIDForName [name];

				if (CompareID.NotEmpty (departmentID))
				{
					if (CompareID.DiffID (departmentID, departmentIDAllowedToHaveIt))
					{
						return ierror.UserError (fr, "Department name '{0}' is already in use.", name);
					}
				}

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		#endregion

		#region GetDepartmentName

		static string nameGetDepartmentName = "iService.Objects.Departments.GetDepartmentName";
		/// <summary>
		/// Reverse lookup of the names that map to the ID, keeping the first. An ID with no name
		/// gives a null name and still returns true.
		/// </summary>
		public bool GetDepartmentName (string departmentID, ref string name, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameGetDepartmentName);
			try
			{
				if (!Refresh (ierror, fr))
				{
					return false;
				}

				string[] names = _departmentIDForName.KeysOfItem (departmentID);

				name = names.Length > 0 ? names [0] : null;

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}
		#endregion

		/// <summary>
		/// With XmlElement on a list, XmlSerializer writes each item as its own repeated skillID or
		/// segmentID element, with no wrapping element.
		/// </summary>
		public class DepartmentsGetByIDResult
		{
			public string name;
			[XmlElement (IsNullable = false, ElementName = "skillID")]
			public List<string> skillIDs = new List<string> ();
			[XmlElement (IsNullable = false, ElementName = "segmentID")]
			public List<string> segmentIDs = new List<string> ();
		}

		public class DepartmentsList
		{
			static string nameDepartmentList = "iService.Objects.Departments.DepartmentList";
			/// <summary>
			/// Builds one entry per ID, in input order. Each entry is added to result before its
			/// name is looked up, so a failure partway leaves the earlier entries and the current
			/// one, which has only its ID, in result.
			/// </summary>
			static public bool DepartmentList (IEnumerable<string> departmentIDs, List<DepartmentsList> result, IError ierror, Context caller)
			{
				Context fr = new Context (caller, ref nameDepartmentList);
				try
				{
					foreach (string departmentID in departmentIDs)
					{
						DepartmentsList departmentItem = new DepartmentsList ();
						result.Add (departmentItem);
						departmentItem.departmentID = departmentID;
						if (!fr.tenant.departments.GetDepartmentName (departmentID, ref departmentItem.name, ierror, fr))
						{
							return false;
						}
					}
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError (fr, e);
				}
			}

			public string departmentID;
			public string name;
		}

		#region DepartmentsDeleteEffectResult
		public class DepartmentsDeleteEffectResult
		{
			static string nameFor = "iService.Objects.Departments.DepartmentsDeleteEffectResult.For";
			/// <summary>
			/// Fills agentIDs from the department delete-effect procedure for the given department.
			/// Each ID is serialized as a repeated agentID element.
			/// </summary>
			public bool For (Department department, IError ierror, Context caller)
			{
				Context fr = new Context (caller, ref nameFor);
				try
				{
					if (!iServiceDepartmentsDeleteEffectAgents.ArrayOfStrings (fr.connection, CompareID.StringID (department), ref agentIDs, ierror, fr))
					{
						return false;
					}
	
					return true;
				}
				catch (Exception e)
				{
					return ierror.ExceptionError (fr, e);
				}
			}
			[XmlElement (IsNullable = false, ElementName = "agentID")]
			public List<string> agentIDs = new List<string> ();
		}
		#endregion

		static string nameCreateDepartment = "iService.Objects.Departments.CreateDepartment";
		/// <summary>
		/// Refresh runs first so that _departmentIDs is not null when the new ID is added to it
		/// below. The new ID comes back from the add procedure, and then all three in-memory tables
		/// are updated. Name uniqueness is checked separately, by ValidateUniqueName.
		/// </summary>
		public bool CreateDepartment (string name, ref Department department, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameCreateDepartment);
			try
			{
				if (!Refresh (ierror, fr))
				{
					return false;
				}

				department = new Department ();

				if (! iServiceDepartmentsAdd.SingleResultString (
					fr.connection, name, ref department.departmentID, ierror, fr))
				{
					return false;
				}
			
				department.name = name;

				_departments.Add (department);

				_departmentIDs.Add (department.departmentID);

				_departmentIDForName [name] = department.departmentID;
			
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		static string nameThatReferenceSkill = "iService.Objects.Departments.ThatReferenceSkill";
		/// <summary>
		/// Adds the IDs of departments returned by the skill delete-effect procedure to the
		/// caller's set without clearing what it already holds.
		/// </summary>
		public bool ThatReferenceSkill (string skillID, StringSet departmentIDs, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameThatReferenceSkill);
			try
			{
				List<string> d = new List<string> ();
				if (!iServiceSkillsDeleteEffectDepartments.ArrayOfStrings (fr.connection, CompareID.StringID (skillID), ref d, ierror, fr))
				{
					return false;
				}
				departmentIDs.Add (d);

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		static string nameDepartmentIDsSorted = "iService.Objects.Departments.DepartmentIDsSorted";
		/// <summary>
		/// Appends department IDs ordered by name, ignoring case. For example, names "beta" and
		/// "Alpha" give Alpha's ID and then beta's. The list goes through String.NotNull first, and
		/// entries are appended, so existing ones stay.
		/// </summary>
		public bool DepartmentIDsSorted (ref List<string> departmentIDs, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameDepartmentIDsSorted);
			try
			{
				departmentIDs = String.NotNull (departmentIDs);

				if (! Refresh (ierror, fr))
				{
					return false;
				}

				List<string> names = new List<string> ();

				names.AddRange (_departmentIDForName.Keys);

				names.Sort (
					delegate (string l, string r)
					{
						return string.Compare (l, r, true);
					});

				foreach (string name in names)
				{
					departmentIDs.Add (_departmentIDForName [name]);
				}
		
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		static string nameDepartmentNames = "iService.Objects.Departments.DepartmentNames";
		/// <summary>
		/// Turns each ID into its first name, skips IDs with no name, and joins the distinct names
		/// with the separator in the order ItemsSortedJoined produces. For example, two IDs named
		/// "Sales" and "Billing" give both names in one string.
		/// </summary>
		public bool DepartmentNames (StringSet departmentIDs, string separator, ref string names, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameDepartmentNames);
			try
			{
				StringSet values = new StringSet ();

				if (! Refresh (ierror, fr))
				{
					return false;
				}
			
				foreach (string departmentID in departmentIDs.Values)
				{
					string[] cnames = _departmentIDForName.KeysOfItem (departmentID);
				
					if (cnames.Length > 0)
					{
						values.Add (cnames [0]);
					}
				}
			
				names = values.ItemsSortedJoined (separator);

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}	
	}
}
