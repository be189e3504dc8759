/*
 * Brings single table columns into the wanted state, either adding a column with its type,
 * nullability, default and fill value, or dropping it. DoUpdateTableColumn is the entry point and
 * adds a progress entry labelled by ChangeType. For Detect it runs Detect and removes the entry
 * when nothing differs; for NoDetect it marks updates without checking; for Do it runs Execute.
 * Execute walks the columns in order and calls each column's processFunc next to its add or drop.
 * Any Build.Tables call or callback that returns false stops the run with false, and exceptions go
 * through IError.ExceptionError.
 */
using System;
using SolriVan.Shared.Database.Build;
using Sample.GUI;
using SolriVan.Shared;
using System.Drawing;
using Build = SolriVan.Shared.Database.Build;

namespace SolriVan.iService.UpdateApp.Actions
{
    /// <summary>
    /// Adds or drops single columns. A column whose table is missing is skipped on execute but
    /// counts as pending on detect.
    /// </summary>
    public class TableColumn
    {
        /// <summary>
        /// One column change: the first constructor describes an add and the second a drop, with
        /// doAdd recording which.
        /// </summary>
        public class Column
        {
            /// <summary>
            /// After an add it runs once the column exists, for example to fill data; before a drop
            /// it runs while the column is still there.
            /// </summary>
            public delegate bool ProcessFunc(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller);

            public string tableName;
            public string columnName;
            /// <summary>
            /// Chooses between AddColumn and DropColumn in Execute and sets the wanted presence in
            /// Detect.
            /// </summary>
            public bool doAdd;
            /// <summary>
            /// Type text passed unchanged to AddColumn along with isNull.
            /// </summary>
            public string type;
            public bool isNull;
            /// <summary>
            /// defaultValue and fillValue are passed to AddColumn as given.
            /// </summary>
            public string fillValue; //for adds when isNull = false
            public string defaultValue;
            /// <summary>
            /// Optional callback; when it is null, Execute only adds or drops the column.
            /// </summary>
            public ProcessFunc processFunc;

            public Column(string tableName, string columnName, string typeWithBrackets, bool isNull, string defaultValue = null, string fillValue = null, ProcessFunc processFunc = null)
            {
                this.tableName = tableName;
                this.columnName = columnName;
                // Set to true here and to false in the other constructor; Detect and Execute only
                // read it.
                this.doAdd = true;
                this.type = typeWithBrackets;
                this.isNull = isNull;
                this.defaultValue = defaultValue;
                this.fillValue = fillValue;
                this.processFunc = processFunc;
            }

            /// <summary>
            /// The drop constructor leaves type and defaults null, since AddColumn is never called
            /// for it.
            /// </summary>
            public Column(string tableName, string columnNameToDelete, ProcessFunc processFunc = null)
            {
                this.tableName = tableName;
                this.columnName = columnNameToDelete;
                this.doAdd = false;
                this.type = null;
                this.isNull = false;
                this.defaultValue = null;
                this.fillValue = null;
                this.processFunc = processFunc;
            }
        }

        #region func
        /// <summary>
        /// Static name field for this method's Context, passed by ref so a value the Context
        /// constructor stores there is kept for later calls.
        /// </summary>
        private static string nameExecute = null;
        private static bool Execute(
            Column[] columns,
            Form1.UpdateItem item,
            IListBox listBox,
            IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                for (int index = 0, length = columns.Length; index < length; index++)
                {
                    Column column = columns[index];
                    // Format item 4 comes first, so the third of four adds reads "creating 3 of 4:
                    // " followed by the table and column joined by a dot.
                    item.Progress(listBox, string.Format("{4} {0} of {1}: {2}.{3}",
                        index + 1, length, column.tableName, column.columnName, column.doAdd ? "creating" : "dropping"));

                    bool has = false;
                    // A false return from any Build.Tables call or from processFunc ends the run
                    // at once; columns earlier in the array keep their changes.
                    if (!Build.Tables.Exists(column.tableName, out has, ierror, context))
                        return false;
                    // A missing table is skipped here, while Detect treats it as an update, so a
                    // run can end with Detect still finding work.
                    if (has)
                    {
                        if (!Build.Tables.HasColumn(column.tableName, column.columnName, out has, ierror, context))
                            return false;
                        // Acts only when the column's presence differs from what is wanted; this
                        // makes a rerun do nothing.
                        if (has != column.doAdd) //differnet
                        {
                            if (column.doAdd)
                            {
                                if (!Build.Tables.AddColumn(column.tableName, column.columnName,
                                column.type, column.isNull, column.defaultValue, column.fillValue,
                                ierror, context))
                                    return false;
                                // processFunc runs only after a successful add, so it finds the
                                // new column in place; a column that already exists skips both the
                                // add and the callback.
                                if (column.processFunc != null)
                                    if (!column.processFunc(item, listBox, ierror, context))
                                        return false;
                            }
                            else
                            {
                                // For drops the callback runs first, so it can still read the
                                // column's data.
                                if (column.processFunc != null)
                                    if (!column.processFunc(item, listBox, ierror, context))
                                        return false;

                                if (!Build.Tables.DropColumn(column.tableName, column.columnName, ierror, context))
                                    return false;
                            }
                        }
                    }
                }
                // Marked done only when no column failed.
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e)
            {
                // Exceptions, including any thrown inside processFunc, return whatever
                // ExceptionError gives.
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameDetect = null;
        /// <summary>
        /// Stops at the first column that needs work and sets needUpdate to true; it never resets
        /// it, so the caller starts it at false.
        /// </summary>
        private static bool Detect(
            Column[] columns,
            ref bool needUpdate,
            IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                foreach (Column column in columns)
                {
                    bool has = false;
                    if (!Build.Tables.Exists(column.tableName, out has, ierror, context))
                        return false;
                    // A missing table marks work as pending for drops as well as adds, unlike the
                    // index check, which does this only for adds.
                    if (!has)
                    {
                        needUpdate = true;
                        return true;
                    }
                    if (!Build.Tables.HasColumn(column.tableName, column.columnName, out has, ierror, context))
                        return false;
                    // Example: an add whose column already exists gives equal values and moves on;
                    // a drop whose column exists gives different values and reports work.
                    if (has != column.doAdd) //differnet
                    {
                        needUpdate = true;
                        return true;
                    }
                }
                // Every column is already as wanted, so needUpdate keeps its prior value.
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Gives the entry label: "add" when all columns are adds, "remove" when all are drops,
        /// "alter" when mixed. An empty list gives "remove".
        /// </summary>
        private static string ChangeType(Column[] columns)
        {
            bool add = false;
            bool remove = false;
            foreach (Column column in columns)
                if (column.doAdd)
                    add = true;
                else
                    remove = true;
            // Example: two adds and one drop set both flags and fall through to "alter".
            if (!add)
                return "remove";
            else if (!remove)
                return "add";
            return "alter";
        }

        private static string nameDoUpdateTableColumn = null;
        public static bool DoUpdateTableColumn(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params Column[] columns)
        {
            Context context = new Context(caller, ref nameDoUpdateTableColumn);
            try
            {
                // Returns false before any entry is added when the form is closing.
                if (Form1.isQuitting)
                    return false;

                // When every column is an add, the label is featureName followed by ": add table
                // columns".
                Form1.UpdateItem item = Form1.AddUpdateItem(1,
                    featureName + ": " + ChangeType(columns) + " table columns", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool updates = false;
                    if (!Detect(columns, ref updates, ierror, context))
                        return false;
                    if (!updates)
                    {
                        // Nothing differs, so the entry is taken off and haveUpdates is not
                        // touched.
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    haveUpdates = true;
                }
                else if (action == Form1.UpdateAction.NoDetect)
                    haveUpdates = true;

                // Do skips Detect and relies on Execute's own check of each column; no work runs
                // when AddUpdateItem returned null.
                if ((action == Form1.UpdateAction.Do) && (item != null))
                {
                    // haveUpdates is only ever raised, here and in the branches above, and never
                    // cleared, so it collects results across calls that share the ref.
                    haveUpdates = true;
                    if (!Execute(columns,
                        item, listBox, ierror, context))
                        return false;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }
        #endregion
    }
}
