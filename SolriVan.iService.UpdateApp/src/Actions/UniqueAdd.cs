/*
 * Adds named unique constraints to tables when they do not yet exist. DoUpdateUniqueAdd drives the
 * work by update action. Detect asks SQL Server through OBJECT_ID whether each named unique
 * constraint exists in the dbo schema. Execute repeats that check for each constraint and issues
 * ALTER TABLE ... ADD CONSTRAINT ... UNIQUE for the ones missing. Names are escaped with the two
 * helpers before they are placed into the SQL text. Failures return false, and exceptions go
 * through ierror.ExceptionError.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using System.Drawing;


using Sample.GUI;

using StringID = System.Int32;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;

namespace SolriVan.iService.UpdateApp.Actions
{
    public class UniqueAdd
    {
        /***********************************************************************/
        #region DoUpdateUniqueAdd

        public class Constraint
        {
            /// <summary>
            /// One constraint to add: the table, the constraint name and the columns it covers.
            /// </summary>
            public string tableName;
            public string constraintName;
            /// <summary>
            /// Placed inside UNIQUE ( ... ) exactly as written, so it must already be a valid
            /// comma-separated column list, for example "[TenantID], [Code]".
            /// </summary>
            public string columnNames;

            public Constraint(string tableName, string constraintName, string columnNames)
            {
                this.tableName = tableName;
                this.constraintName = constraintName;
                this.columnNames = columnNames;
            }
        }

        /// <summary>
        /// Escapes a name for use inside square brackets by doubling each ']'. For example, "a]b"
        /// becomes "a]]b". Null stays null.
        /// </summary>
        private static string SqlName(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Escapes a value for a single-quoted string literal by doubling each quote. For example,
        /// "it's" becomes "it''s". Null stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private static string nameDetectConstraint = new Context().Subroutine("DetectConstraint");

        private static bool Detect(Constraint[] constraints, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetectConstraint);
            try
            {
                foreach (Constraint constraint in constraints)
                {
                    // The name sits in a bracketed identifier inside a string literal, so both
                    // escapes apply, bracket first: "a]b'c" becomes "a]]b'c", then "a]]b''c".
                    // OBJECT_ID with type 'UQ' yields NULL when no unique constraint of that name
                    // exists in dbo.
                    string commandText = string.Format(
                        "SELECT OBJECT_ID('dbo.[{0}]', 'UQ')",
                        SqlText(SqlName(constraint.constraintName))
                    );
                    using (Invocation invocation = context.connection.Execute(commandText, false, ierror, context))
                    {
                        // A null invocation means the query could not be run, and the method fails
                        // with it.
                        if (invocation == null)
                        {
                            return false;
                        }
                        // No row and a NULL id both count as missing. The first missing constraint
                        // ends the scan.
                        if (!invocation.Read())
                        {
                            needUpdate = true;
                            return true;
                        }
                        int? id = invocation.GetNullableValue<int>(0);
                        if (id == null)
                        {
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

        private static string nameExecuteConstraint = new Context().Subroutine("ExecuteConstraint");

        private static bool Execute(Constraint[] constraints, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecuteConstraint);
            try
            {
                for (int iConstraint = 0, nConstraint = constraints.Length;
                    iConstraint < nConstraint;
                    iConstraint++
                )
                {
                    Constraint constraint = constraints[iConstraint];
                    // Progress text. For example, the first of two constraints shows "Adding
                    // constraint 1 of 2: UQ_Code".
                    item.Progress(listBox, string.Format("Adding constraint {0} of {1}: {2}", iConstraint + 1, nConstraint, constraint.constraintName));
                    bool needsConstraint = false;
                    string commandText = string.Format(
                        "SELECT OBJECT_ID('dbo.[{0}]', 'UQ')",
                        SqlText(SqlName(constraint.constraintName))
                    );
                    // Each constraint is checked again just before adding, so ones that already
                    // exist are skipped and a rerun does not try to add them twice.
                    using (Invocation invocation = context.connection.Execute(commandText, false, ierror, context))
                    {
                        if (invocation == null)
                        {
                            return false;
                        }
                        if (!invocation.Read())
                        {
                            needsConstraint = true;
                        }
                        int? id = invocation.GetNullableValue<int>(0);
                        if (id == null)
                        {
                            needsConstraint = true;
                        }
                    }
                    if (needsConstraint)
                    {
                        // Table and constraint names are only bracket-escaped here, because they
                        // appear as identifiers, not inside string literals.
                        commandText = string.Format(
                            "ALTER TABLE [{0}] ADD CONSTRAINT [{1}] UNIQUE ({2})",
                            SqlName(constraint.tableName),
                            SqlName(constraint.constraintName),
                            constraint.columnNames
                        );
                        if (!context.connection.NonQueryCommand(commandText, true, ierror, context))
                        {
                            return false;
                        }
                    }
                }

                // Done is shown only after every constraint was checked and, where needed, added.
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameDoUpdateUniqueAdd = new Context().Subroutine("DoUpdateUniqueAdd");

        public static bool DoUpdateUniqueAdd(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params Constraint[] constraints
        )
        {
            Context context = new Context(caller, ref nameDoUpdateUniqueAdd);
            try
            {
                // A closing form stops the update before any list item is added.
                if (Form1.isQuitting)
                {
                    return false;
                }
                // In Detect mode the item is removed when every constraint already exists. In
                // NoDetect mode it stays.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": add unique constraint", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(constraints, ref needUpdate, ierror, context))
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
                // Constraints are added only for Do with an item present. haveUpdates is set
                // before Execute and stays true if Execute fails.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;
                    if (!Execute(constraints, item, listBox, ierror, context))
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
