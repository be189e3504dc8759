/*
 * Brings existing table columns to a wanted type, length and nullability. DoUpdateTableAlter takes
 * a list of Column descriptions and, depending on the update action, either asks Detect whether
 * any column differs or has Execute alter the differing ones. Progress is reported through an
 * entry in the update list box. Detect and Execute apply the same three-part comparison against
 * the definition read by Tables.GetColumnType, so any column Detect flags is one Execute changes.
 * Columns whose definition comes back null are skipped by both, so this code never creates a
 * column.
 */
using System;
using System.Data.SqlClient;

using System.Drawing;


using Sample.GUI;

using StringID = System.Int32;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;

namespace SolriVan.iService.UpdateApp.Actions
{
    public class TableAlter
    {
        /***********************************************************************/
        #region DoUpdateTableAlter

        public class Column
        {
            /// <summary>
            /// Target definition for one column, compared field by field with the column's current
            /// definition.
            /// </summary>
            public string tableName;
            public string columnName;
            public string type;
            public string typeLength;
            public bool isNull;
            /// <summary>
            /// Optional hooks around the alteration: beforeFunc runs before SetColumnType and
            /// afterFunc runs after it. Either one returning false stops the whole run.
            /// </summary>
            public ProcessFunc beforeFunc;
            public ProcessFunc afterFunc;

            public delegate bool ProcessFunc(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller);

            /// <summary>
            /// Leaves both hooks null, which Execute treats as nothing to run.
            /// </summary>
            public Column(string tableName, string columnName, string type, string typeLength, bool isNull)
            {
                this.tableName = tableName;
                this.columnName = columnName;
                this.type = type;
                this.typeLength = typeLength;
                this.isNull = isNull;
            }

            public Column(string tableName, string columnName, string type, string typeLength, bool isNull, ProcessFunc beforeFunc, ProcessFunc afterFunc)
            {
                this.tableName = tableName;
                this.columnName = columnName;
                this.type = type;
                this.typeLength = typeLength;
                this.isNull = isNull;
                this.beforeFunc = beforeFunc;
                this.afterFunc = afterFunc;
            }
        }

        private static string nameExecute = new SolriVan.Shared.Context().Subroutine("Execute");
        private static string nameDetect = new SolriVan.Shared.Context().Subroutine("Detect");
        private static string nameDoUpdateTableAlter = new SolriVan.Shared.Context().Subroutine("DoUpdateTableAlter");

        private static bool Execute(Column[] columns, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                for (int iColumn = 0, nColumns = columns.Length; iColumn < nColumns; iColumn++)
                {
                    Column column = columns[iColumn];
                    // Progress text. For example, the second of three columns Orders.Note shows
                    // "Altering 2 of 3: Orders.Note".
                    item.Progress(listBox, string.Format("Altering {0} of {1}: {2}.{3}", iColumn + 1, nColumns
                        , column.tableName, column.columnName
                    ));
                    Tables.Table.ColumnDef columnDef = null;
                    if (!Tables.GetColumnType(column.tableName, column.columnName, ref columnDef, ierror, context))
                    {
                        return false;
                    }
                    // A null definition means no such column was found. It is skipped, not
                    // created.
                    if (columnDef != null)
                    {
                        // A column is altered when its type, length or nullability differs. If all
                        // three already match, the column is left untouched and costs only the
                        // lookup, so a rerun changes nothing.
                        if (!Compare.Comp(columnDef.type, column.type) || CompareID.DiffID(column.typeLength, columnDef.length) || columnDef.isNullable != column.isNull)
                        {
                            if (column.beforeFunc != null && !column.beforeFunc(item, listBox, ierror, context))
                            {
                                return false;
                            }
                            // The definition read from the table is overwritten with the target
                            // values and sent back. Any other fields it carries go back as they
                            // were read.
                            columnDef.isNullable = column.isNull;
                            columnDef.type = column.type;
                            columnDef.length = column.typeLength;
                            if (!Tables.SetColumnType(column.tableName, column.columnName, columnDef, CompareID.NotEmpty(column.typeLength), ierror, context))
                            {
                                return false;
                            }
                            if (column.afterFunc != null && !column.afterFunc(item, listBox, ierror, context))
                            {
                                return false;
                            }
                        }
                    }
                }
                // Done is shown only when every column was checked, and altered if needed, without
                // a failure.
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static bool Detect(Column[] columns, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                foreach (Column column in columns)
                {
                    Tables.Table.ColumnDef columnDef = null;
                    if (!Tables.GetColumnType(column.tableName, column.columnName, ref columnDef, ierror, context))
                    {
                        return false;
                    }
                    if (columnDef != null)
                    {
                        if (!Compare.Comp(columnDef.type, column.type) || CompareID.DiffID(column.typeLength, columnDef.length) || columnDef.isNullable != column.isNull)
                        {
                            // The first difference is enough, so the remaining columns are not
                            // read.
                            needUpdate = true;
                            return true;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public static bool DoUpdateTableAlter(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params Column[] columns
        )
        {
            Context context = new Context(caller, ref nameDoUpdateTableAlter);
            try
            {
                // A closing form stops the update before any list item is added.
                if (Form1.isQuitting)
                {
                    return false;
                }
                // In Detect mode the item is removed when no column differs. In NoDetect mode it
                // stays, and haveUpdates is set without checking.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": alter table columns", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(columns, ref needUpdate, ierror, context))
                    {
                        return false;
                    }
                    if (!needUpdate)
                    {
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    haveUpdates = true;
                }
                else if (action == Form1.UpdateAction.NoDetect)
                {
                    haveUpdates = true;
                }
                // Alteration happens only for Do and only when an item was returned. haveUpdates
                // is set before Execute, so it stays true if Execute fails.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;
                    if (!Execute(columns, item, listBox, ierror, context))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        #endregion
        /***********************************************************************/
    }



}
