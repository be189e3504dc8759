/*
 * Keeps stored procedures in line with definitions and has a second entry point for deletions.
 * DoUpdateStoredProcedures passes only definitions to create, and DoUpdateStoredProceduresDelete
 * passes only names to drop, each with null for the other list; both share Detect and Execute. In
 * Detect mode a row is added, checked against the database, and removed again if nothing differs.
 * In Do mode the row shows progress while Execute drops and then creates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;
using Sample.GUI;
using Sample;

namespace SolriVan.iService.UpdateApp.Actions
{
	using static Form1;
	using UpdateItem = Form1.UpdateItem;
	using UpdateAction = Form1.UpdateAction;

	public class Procedures
	{
		static string nameExecute;
		static string nameDetect;
		static string nameDoUpdateStoredProcedures;
		static string nameDoUpdateStoredProceduresDelete;

		/// <summary>
		/// Drops are issued before creates, so a name in both lists is dropped and then created
		/// again. The first failed create returns false and skips the remaining procedures and the
		/// done mark.
		/// </summary>
		public static bool Execute(ProcedureBase[] createProcedures, string[] deleteProcedureNames, UpdateItem item, IListBox listBox, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameExecute);
			try
			{
				if (!Procedure.DropIfExists(deleteProcedureNames, ierror, context))
					return false;

				var procedures = createProcedures.KeepNotNull();
				for (int i = 0, n = procedures.Length; i < n; ++i)
				{
					var createProcedure = procedures[i];
					// Progress text counts from one: with four procedures the last step shows "4
					// of 4: " and its name.
					item.Progress(listBox, string.Format("{0} of {1}: {2}", i + 1, n, createProcedure.name));
					if (!createProcedure.CreateSqlModule(ierror, context))
						return false;
				}

				item.Complete(listBox, "done");
				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Returns false when a query fails; otherwise true means the check finished, and
		/// needUpdate tells whether anything differs.
		/// </summary>
		static bool Detect(ProcedureBase[] createProcedures, string[] deleteProcedureNames, ref bool needUpdate, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameDetect);
			try
			{
				foreach (var createProcedure in createProcedures.KeepNotNull())
				{
					// A missing procedure alone is enough to need an update, so its text is not
					// read.
					if (!Procedure.Exists(createProcedure.name, out bool exists, ierror, context))
						return false;

					if (!exists)
					{
						needUpdate = true;
						return true; // Нет процедуры.
					}
					// Процедура есть, сравнить с тем что будет и если различается, то надо обновить.
					if (!Procedure.GetText(createProcedure.name, out string oldText, ierror, context))
						return false;

					var newText = createProcedure.MakeCreateCommandText();
					if (!Compare.StringSensitive(oldText, newText))
					{
						needUpdate = true;
						return true;
					}
				}
				// Names to delete need an update only while at least one of them still exists; if
				// none exists, needUpdate is left as it was.
				foreach (var deleteProcedureName in deleteProcedureNames.KeepNotNull())
				{
					if (!Procedure.Exists(deleteProcedureName, out bool exists, ierror, context))
						return false;

					if (exists)
					{
						needUpdate = true;
						return true;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}
		/// <summary>
		/// Raises haveUpdates but never clears it, so the caller's flag gathers results of several
		/// calls. In Do mode Execute runs only when AddUpdateItem returned a row.
		/// </summary>
		public static bool DoUpdateStoredProcedures(string featureName, UpdateAction action,
			ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller, params ProcedureBase[] procedures)
		{
			var context = new Context(caller, ref nameDoUpdateStoredProcedures);
			try
			{
				// Stops with a failure result while the form is quitting, before any row is added.
				if (isQuitting)
					return false;
				var item = AddUpdateItem(1, featureName + ": update procedures", Color.Red, action, ref updateCurrentIndex, listBox);
				if (action == UpdateAction.Detect)
				{
					bool needUpdate = false;
					if (!Detect(createProcedures: procedures, deleteProcedureNames: null, ref needUpdate, ierror, context))
						return false;

					if (!needUpdate)
					{
						RemoveUpdateItem(item, listBox);
						return true;
					}
					haveUpdates = true;
				}
				else if (action == UpdateAction.NoDetect)
					haveUpdates = true;

				if (action == UpdateAction.Do && item != null)
				{
					haveUpdates = true;
					if (!Execute(createProcedures: procedures, deleteProcedureNames: null, item, listBox, ierror, context))
						return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}
		/// <summary>
		/// Same flow as the update method, but Detect and Execute receive only names to drop, so in
		/// Do mode nothing is created.
		/// </summary>
		public static bool DoUpdateStoredProceduresDelete(string featureName, UpdateAction action,
			ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller, params string[] procedures)
		{
			var context = new Context(caller, ref nameDoUpdateStoredProceduresDelete);
			try
			{
				if (isQuitting)
					return false;
				var item = AddUpdateItem(1, featureName + ": delete procedures", Color.Red, action, ref updateCurrentIndex, listBox);
				if (action == UpdateAction.Detect)
				{
					bool needUpdate = false;
					if (!Detect(createProcedures: null, deleteProcedureNames: procedures, ref needUpdate, ierror, context))
						return false;

					if (!needUpdate)
					{
						RemoveUpdateItem(item, listBox);
						return true;
					}
					haveUpdates = true;
				}
				else if (action == UpdateAction.NoDetect)
					haveUpdates = true;

				if (action == UpdateAction.Do && item != null)
				{
					haveUpdates = true;
					if (!Execute(createProcedures: null, deleteProcedureNames: procedures, item, listBox, ierror, context))
						return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}
	}
}
