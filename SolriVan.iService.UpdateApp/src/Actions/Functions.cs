/*
 * Brings stored database functions in line with a list of function definitions, shown as one row
 * of the update list box. DoUpdateStoredFunctions is the entry point and picks a path by
 * UpdateAction. Detect compares the database with the definitions. NoDetect assumes work is
 * pending without checking. Do runs Execute to drop and create the modules. A failed step makes a
 * method return false, and a thrown exception becomes the result of IError.ExceptionError.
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

	public class Functions
	{
		/// <summary>
		/// Hold the per-method names; each method passes its own field by reference to the Context
		/// it creates.
		/// </summary>
		static string nameExecute;
		static string nameDetect;
		static string nameDoUpdateStoredFunctions;

		/// <summary>
		/// Drops the listed names first, then creates each definition in order. It stops at the
		/// first failure, so later modules are left untouched, and the row is marked done only
		/// after all succeed.
		/// </summary>
		static bool Execute(FunctionBase[] createFunctions, string[] deleteFunctionNames, UpdateItem item, IListBox listBox, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameExecute);
			try
			{
				if (!Function.DropIfExists(deleteFunctionNames, ierror, context))
					return false;

				var functions = createFunctions.KeepNotNull();
				for (int i = 0, fn = functions.Length; i < fn; ++i)
				{
					var createFunction = functions[i];
					// For three functions, the second step shows "2 of 3: " followed by its name.
					item.Progress(listBox, string.Format("{0} of {1}: {2}", i + 1, fn, createFunction.name));
					if (!createFunction.CreateSqlModule(ierror, context))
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
		/// Sets needUpdate to true at the first sign of change and returns at once. It never resets
		/// the flag to false, so the caller must start it false.
		/// </summary>
		static bool Detect(FunctionBase[] createFunctions, string[] deleteFunctionNames, ref bool needUpdate, IError ierror, Context caller)
		{
			var context = new Context(caller, ref nameDetect);
			try
			{
				foreach (var createFunction in createFunctions.KeepNotNull())
				{
					// Exists and GetText take out parameters; the locals are still given
					// starting values before the calls.
					bool exists = false;
					if (!Function.Exists(createFunction.name, out exists, ierror, context))
						return false;

					if (!exists)
					{
						needUpdate = true;
						return true; // Нет функции.
					}
					// Функция есть, сравнить с тем что будет и если различается, то надо обновить.
					string oldText = null;
					if (!Function.GetText(createFunction.name, out oldText, ierror, context))
						return false;

					var newText = createFunction.MakeCreateCommandText();
					// An existing function whose stored text differs from the freshly built create
					// text counts as out of date.
					if (!Compare.StringSensitive(oldText, newText))
					{
						needUpdate = true;
						return true;
					}
				}
				foreach (var deleteFunctionName in deleteFunctionNames.KeepNotNull())
				{
					bool exists = false;
					if (!Function.Exists(deleteFunctionName, out exists, ierror, context))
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
		/// haveUpdates is only ever raised here, never cleared, so it can gather results across
		/// several calls.
		/// </summary>
		public static bool DoUpdateStoredFunctions(string featureName, UpdateAction action,
			ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller, params FunctionBase[] functions)
		{
			var context = new Context(caller, ref nameDoUpdateStoredFunctions);
			try
			{
				if (isQuitting)
					return false;
				var item = AddUpdateItem(1, featureName + ": update functions", Color.Red, action, ref updateCurrentIndex, listBox);
				if (action == UpdateAction.Detect)
				{
					bool needUpdate = false;
					if (!Detect(createFunctions: functions, deleteFunctionNames: null, ref needUpdate, ierror, context))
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
					if (!Execute(createFunctions: functions, deleteFunctionNames: null, item, listBox, ierror, context))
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
