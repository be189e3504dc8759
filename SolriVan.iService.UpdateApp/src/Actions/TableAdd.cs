/*
 * Creates missing tables with their constraints and runs an optional default data hook, as steps
 * of the update list. DoUpdateTableAdd detects whether any listed table is missing and, in Do
 * mode, creates them through Execute. DoUpdateTableDefaultData calls the same Execute with no
 * tables, so it only runs its setup hook. In Detect mode it decides from whether another update
 * item is still listed. Failures return false, and exceptions go to IError.ExceptionError.
 */
using System;
using System.Collections.Generic;
using SolriVan.Shared.Database.Build;
using Sample.GUI;
using SolriVan.Shared;
using Sample;
using System.Drawing;
using Build = SolriVan.Shared.Database.Build;
using Table = SolriVan.Shared.Database.Build.Tables.Table;

namespace SolriVan.iService.UpdateApp.Actions
{
    public class TableAdd
    {
        /// <summary>
        /// Optional hook run after tables and constraints exist, used to set up default data;
        /// returning false aborts the step.
        /// </summary>
        public delegate bool SetupDefault(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller);

        #region func
        private static string nameExecute = null;
        /// <summary>
        /// Creates each listed table that does not exist, then their constraints, then runs
        /// setupFunc. Tables that already exist are skipped entirely and their constraints are left
        /// untouched.
        /// </summary>
        private static bool Execute(
            Table[] tables,
            SetupDefault setupFunc,
            Form1.UpdateItem item,
            IListBox listBox,
            IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                //create tables
                List<Table> createdTables = new List<Table>();
                // DoUpdateTableDefaultData calls this with tables null, so the count goes through
                // Pointer.KeepNotNull rather than tables.Length directly.
                for (int index = 0, length = Pointer.KeepNotNull(tables).Length; index < length; index++)
                {
                    Table table = tables[index];
                    item.Progress(listBox, string.Format("creating {0} of {1}: {2}", index + 1, length, table.name));
                    bool has = true;
                    if (!SolriVan.Shared.Database.Build.Tables.Exists(table.name, out has, ierror, context))
                        return false;
                    if (!has)
                    {
                        if (!Build.Tables.CreateTables(new Table[] { table }, ierror, context))
                            return false;
                        // Remember which tables this run made, since only those get constraints in
                        // the second loop.
                        createdTables.Add(table);
                    }
                }

                //create constraints
                for (int index = 0, length = createdTables.Count; index < length; index++)
                {
                    Table table = createdTables[index];
                    item.Progress(listBox, string.Format("foreign keys {0} of {1}: {2}", index + 1, length, table.name));
                    // Constraints are created only after every table in the batch exists, so a
                    // foreign key may point at a table that comes later in the array.
                    if (!SolriVan.Shared.Database.Build.Tables.CreateTableConstraints(new Table[] { table }, ierror, context))
                        return false;
                }

                // DoUpdateTableAdd passes setupFunc as null, so that step only creates tables and
                // constraints.
                if (setupFunc != null)
                    if (!setupFunc(item, listBox, ierror, context))
                        return false;

                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        private static string nameDetect = null;
        /// <summary>
        /// Sets needUpdate to true as soon as one listed table is missing and stops. It never
        /// clears the flag, so the caller starts it at false.
        /// </summary>
        private static bool Detect(
            Table[] tables,
            ref bool needUpdate,
            IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                foreach (Table table in tables)
                {
                    bool has = true;
                    if (!SolriVan.Shared.Database.Build.Tables.Exists(table.name, out has, ierror, context))
                        return false;
                    if (!has)
                    {
                        needUpdate = true;
                        return true;
                    }
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        private static string nameDoUpdateTableAdd = null;
        /// <summary>
        /// Same Detect, NoDetect and Do flow as the other actions, running Execute with no setup
        /// hook.
        /// </summary>
        public static bool DoUpdateTableAdd(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params Table[] tables)
        {
            Context context = new Context(caller, ref nameDoUpdateTableAdd);
            try
            {
                if (Form1.isQuitting)
                    return false;

                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": add tables", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool updates = false;
                    if (!Detect(tables, ref updates, ierror, context))
                        return false;
                    if (!updates)
                    {
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    haveUpdates = true;
                }
                else if (action == Form1.UpdateAction.NoDetect)
                    haveUpdates = true;

                if ((action == Form1.UpdateAction.Do) && (item != null))
                {
                    haveUpdates = true;
                    if (!Execute(tables, null, item, listBox, ierror, context))
                        return false;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        private static string nameDoUpdateTableDefaultData = null;
        /// <summary>
        /// Step that only runs setupFunc. In Detect mode it does not look at the database: it keeps
        /// its list item only while FindUpdateItem still finds an item at tableAddUpdateIndex.
        /// DoUpdateTableAdd removes its own item when no table is missing, so when that index holds
        /// it, default data is set up only alongside newly created tables.
        /// </summary>
        public static bool DoUpdateTableDefaultData(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            SetupDefault setupFunc,
            int tableAddUpdateIndex)
        {
            Context context = new Context(caller, ref nameDoUpdateTableDefaultData);
            try
            {
                if (Form1.isQuitting)
                    return false;

                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName, Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    if (Form1.FindUpdateItem(tableAddUpdateIndex) == null)
                    {
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    haveUpdates = true;
                }
                else if (action == Form1.UpdateAction.NoDetect)
                    haveUpdates = true;

                if ((action == Form1.UpdateAction.Do) && (item != null))
                {
                    haveUpdates = true;
                    // Null tables skip both creation loops, leaving only setupFunc and completion.
                    if (!Execute(null, setupFunc, item, listBox, ierror, context))
                        return false;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }
        #endregion
    }
}
