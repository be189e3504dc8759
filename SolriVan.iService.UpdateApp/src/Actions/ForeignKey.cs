/*
 * Reconciles each table's foreign key constraints with a wanted list, as one step of the update
 * list that can be only detected or actually applied. DoUpdateForeignKey adds a progress item to
 * the list. In Detect mode it calls Detect to decide whether the item stays, and in Do mode it
 * calls Execute. Detect and Execute both read the existing constraints per table, index both sets
 * by constraint name and compare them field by field, and Execute then drops, creates or replaces
 * constraints. Failures return false, and exceptions are routed through IError.ExceptionError,
 * whose result is returned.
 */
using System;
using SolriVan.Shared.Database.Build;
using Sample;
using SolriVan.Shared;
using Sample.GUI;
using System.Drawing;
using Build = SolriVan.Shared.Database.Build;
using ForeignKeyConstraint = SolriVan.Shared.Database.Build.Tables.Table.ForeignKeyConstraint;

namespace SolriVan.iService.UpdateApp.Actions
{
    public class ForeignKey
    {
        /// <summary>
        /// Hook run before a table's first constraint change; returning false makes Execute, and so
        /// the whole step, return false.
        /// </summary>
        public delegate bool UpdateFunc();

        /// <summary>
        /// Wanted foreign key state for one table: each listed constraint is kept, created or
        /// replaced, and each existing one not listed is dropped.
        /// </summary>
        public class Table
        {
            public string name;
            public ForeignKeyConstraint[] foreignKeyConstraints;
            /// <summary>
            /// Optional; null means tables are changed with no preparation step.
            /// </summary>
            public UpdateFunc beforeChangeFunc;

            public Table(string name, params ForeignKeyConstraint[] foreignKeyConstraints)
            {
                this.name = name;
                this.foreignKeyConstraints = foreignKeyConstraints;
            }

            public Table(string name, UpdateFunc beforeChangeFunc, params ForeignKeyConstraint[] foreignKeyConstraints)
            {
                this.name = name;
                this.beforeChangeFunc = beforeChangeFunc;
                this.foreignKeyConstraints = foreignKeyConstraints;
            }
        }

        #region func
        /// <summary>
        /// Name slot handed by reference to each Context made in Execute; Detect and
        /// DoUpdateForeignKey keep their own.
        /// </summary>
        private static string nameExecute = null;
        /// <summary>
        /// Returns false at the first failing step, and tables already processed keep their
        /// changes. Example: existing FK_A and FK_B, wanted FK_B with a different cascadeDelete
        /// plus FK_C. This drops FK_A, drops and recreates FK_B, and creates FK_C, with
        /// beforeChangeFunc called once, before FK_A is dropped.
        /// </summary>
        public static bool Execute(
            Form1.UpdateItem item,
            IListBox listBox,
            IError ierror,
            Context caller,
            params Table[] tables)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                for (int index = 0, length = tables.Length; index < length; index++)
                {
                    Table table = tables[index];
                    item.Progress(listBox, string.Format("table {0} of {1}: {2}", index + 1, length, table.name));

                    // Constraints the database currently has on this table, keyed by name.
                    Hashtable<string, ForeignKeyConstraint> exists = new Hashtable<string, ForeignKeyConstraint>();
                    if (!Build.Tables.ExistingConstraintsForeign(table.name, ref exists, ierror, context))
                        return false;

                    // Wanted constraints keyed by name; below, a null lookup result in either
                    // table is read as absent.
                    Hashtable<string, ForeignKeyConstraint> targets = new Hashtable<string, ForeignKeyConstraint>();
                    foreach (ForeignKeyConstraint fk in table.foreignKeyConstraints)
                        targets.Add(fk.name, fk);

                    // Per table flag so beforeChangeFunc runs at most once, just before the first
                    // drop or create, and not at all when the table already matches.
                    bool useFunc = false;
                    // First pass: drop constraints that exist but are not in the wanted list.
                    foreach (ForeignKeyConstraint fk in exists.Values)
                        if (targets[fk.name] == null)
                        {
                            if (!useFunc && (table.beforeChangeFunc != null))
                            {
                                if (!table.beforeChangeFunc())
                                    return false;
                                useFunc = true;
                            }
                            if (!Build.Tables.DropConstraint(table.name, fk.name, ierror, context))
                                return false;
                        }

                    // Second pass: create missing constraints and replace differing ones.
                    foreach (ForeignKeyConstraint fk in targets.Values)
                    {
                        ForeignKeyConstraint existFk = exists[fk.name];
                        if (existFk == null)
                        {
                            if (!useFunc && (table.beforeChangeFunc != null))
                            {
                                if (!table.beforeChangeFunc())
                                    return false;
                                useFunc = true;
                            }
                            if (fk.Create(table.name, ierror, context))
                                continue;
                            return false;
                        }

                        // A same-named constraint with a different column, foreign table, foreign
                        // column or cascade delete setting is dropped and created again rather
                        // than altered.
                        if (!Compare.Comp(fk.columnName, existFk.columnName)
                        || !Compare.Comp(fk.foreignTable, existFk.foreignTable)
                        || !Compare.Comp(fk.foreignColumn, existFk.foreignColumn)
                        || fk.cascadeDelete != existFk.cascadeDelete)
                        {
                            if (!useFunc && (table.beforeChangeFunc != null))
                            {
                                if (!table.beforeChangeFunc())
                                    return false;
                                useFunc = true;
                            }
                            if (!Build.Tables.DropConstraint(table.name, fk.name, ierror, context))
                                return false;
                            if (!fk.Create(table.name, ierror, context))
                                return false;
                        }
                    }
                }
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        private static string nameDetect = null;
        /// <summary>
        /// Uses the same comparisons as Execute but stops at the first difference. It only ever
        /// sets needUpdate to true, so the caller must start it at false; the return value reports
        /// errors, not the answer.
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
                    Hashtable<string, ForeignKeyConstraint> exists = new Hashtable<string, ForeignKeyConstraint>();
                    if (!Build.Tables.ExistingConstraintsForeign(table.name, ref exists, ierror, context))
                        return false;

                    Hashtable<string, ForeignKeyConstraint> targets = new Hashtable<string, ForeignKeyConstraint>();
                    foreach (ForeignKeyConstraint fk in table.foreignKeyConstraints)
                        targets.Add(fk.name, fk);

                    foreach (ForeignKeyConstraint fk in exists.Values)
                        if (targets[fk.name] == null)
                        {
                            needUpdate = true;
                            return true;
                        }

                    foreach (ForeignKeyConstraint fk in targets.Values)
                    {
                        ForeignKeyConstraint existFk = exists[fk.name];
                        if (existFk == null
                        || !Compare.Comp(fk.columnName, existFk.columnName)
                        || !Compare.Comp(fk.foreignTable, existFk.foreignTable)
                        || !Compare.Comp(fk.foreignColumn, existFk.foreignColumn)
                        || fk.cascadeDelete != existFk.cascadeDelete)
                        {
                            needUpdate = true;
                            return true;
                        }
                    }
                }
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        private static string nameDoUpdateForeignKey = null;
        /// <summary>
        /// In Detect mode the list item is removed again when Detect finds nothing. NoDetect marks
        /// an update without checking, and only Do runs Execute. Returns false when quitting or on
        /// any failure.
        /// </summary>
        public static bool DoUpdateForeignKey(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params Table[] tables)
        {
            Context context = new Context(caller, ref nameDoUpdateForeignKey);
            try
            {
                // Stops before any list item is added once the application is quitting.
                if (Form1.isQuitting)
                    return false;

                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": table foreign keys", Color.Red, action, ref updateCurrentIndex, listBox);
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

                // If AddUpdateItem gave no item, nothing runs and the step still returns true.
                if ((action == Form1.UpdateAction.Do) && (item != null))
                {
                    haveUpdates = true;
                    if (!Execute(item, listBox, ierror, context,
                    tables))
                        return false;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }
        #endregion
    }
}
