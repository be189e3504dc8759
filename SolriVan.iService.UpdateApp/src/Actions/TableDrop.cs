/*
 * Drops listed tables that still exist as one step of the update list, optionally clearing data
 * first. DoUpdateTableDrop adds the list item and uses Detect to keep it only when a listed table
 * is present. In Do mode it calls Execute. Failures return false, and exceptions go to
 * IError.ExceptionError.
 */
using System;
using SolriVan.Shared.Database.Build;
using Sample.GUI;
using SolriVan.Shared;
using System.Drawing;
using Build = SolriVan.Shared.Database.Build;

namespace SolriVan.iService.UpdateApp.Actions
{
    public class TableDrop
    {
        /// <summary>
        /// Optional hook to clear data before the first table is dropped; returning false aborts
        /// the step.
        /// </summary>
        public delegate bool CleanDataFunc(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller);

        #region func
        private static string nameExecute = null;
        /// <summary>
        /// Drops each named table that still exists and skips names that are already gone. Returns
        /// false at the first failing check, hook or drop, and tables dropped before that stay
        /// dropped.
        /// </summary>
        private static bool Execute(
            string[] tableNames,
            CleanDataFunc cleanFunc,
            Form1.UpdateItem item,
            IListBox listBox,
            IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                for (int index = 0, length = tableNames.Length; index < length; index++)
                {
                    string tableName = tableNames[index];
                    item.Progress(listBox, string.Format("dropping {0} of {1}: {2}", index + 1, length, tableName));
                    bool has = true;
                    if (!Build.Tables.Exists(tableName, out has, ierror, context))
                        return false;
                    if (has)
                    {
                        if (cleanFunc != null)
                        {
                            if (!cleanFunc(item, listBox, ierror, context))
                                return false;
                            // Clearing the local copy makes cleanFunc run only once, before the
                            // first actual drop, and never when no listed table exists.
                            cleanFunc = null;
                        }

                        if (!Build.Tables.Drop(tableName, ierror, context))
                            return false;
                    }
                }
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        private static string nameDetect = null;
        /// <summary>
        /// Sets needUpdate to true once any listed table still exists. It never clears the flag, so
        /// the caller starts it at false.
        /// </summary>
        private static bool Detect(
            string[] tableNames,
            ref bool needUpdate,
            IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                foreach (string tableName in tableNames)
                {
                    bool has = true;
                    if (!Build.Tables.Exists(tableName, out has, ierror, context))
                        return false;
                    if (has)
                    {
                        needUpdate = true;
                        return true;
                    }
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        private static string nameDoUpdateTableDrop = null;
        /// <summary>
        /// Detect keeps the list item only when a listed table is present, and NoDetect marks an
        /// update without checking. Do runs Execute when an item was added. Returns false when
        /// quitting or on any failure.
        /// </summary>
        public static bool DoUpdateTableDrop(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            CleanDataFunc cleanFunc,
            params string[] tableNames)
        {
            Context context = new Context(caller, ref nameDoUpdateTableDrop);
            try
            {
                if (Form1.isQuitting)
                    return false;

                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": drop tables", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool updates = false;
                    if (!Detect(tableNames, ref updates, ierror, context))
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
                    if (!Execute(tableNames, cleanFunc, item, listBox, ierror, context))
                        return false;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }
        #endregion
    }
}
