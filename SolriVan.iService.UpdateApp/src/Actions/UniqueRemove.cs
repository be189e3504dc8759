/*
 * Drops named unique constraints that still exist, the reverse of adding them.
 * DoUpdateUniqueRemove chooses between two paths by update action. Detect reports that an update
 * is needed as soon as OBJECT_ID finds one named constraint in the dbo schema. Execute checks each
 * constraint again and drops only those present, through Tables.DropConstraint. Progress and
 * completion are shown on the list item that DoUpdateUniqueRemove adds. Any failure returns false,
 * and exceptions are passed to ierror.ExceptionError.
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
    public class UniqueRemove
    {
        /***********************************************************************/
        #region DoUpdateUniqueRemove

        public class Constraint
        {
            /// <summary>
            /// There is no constructor, so callers set both fields, for example with an object
            /// initializer. constraintName is used for the lookup, and both fields are passed to
            /// DropConstraint.
            /// </summary>
            public string tableName;
            public string constraintName;
        }

        /// <summary>
        /// Applies both escapes in one pass, because the name lands in a bracketed identifier
        /// inside a string literal. For example, "a]b'c" becomes "a]]b''c". Null stays null.
        /// </summary>
        private static string SqlObjectName(string value)
        {
            return value == null ? null : value.Replace("]", "]]").Replace("'", "''");
        }

        private static string nameDetectConstraint = new Context().Subroutine("DetectConstraint");

        private static bool Detect(Constraint[] constraints, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetectConstraint);
            try
            {
                foreach (Constraint constraint in constraints)
                {
                    string commandText = string.Format(
                        "SELECT OBJECT_ID('dbo.[{0}]', 'UQ')",
                        SqlObjectName(constraint.constraintName)
                    );
                    using (Invocation invocation = context.connection.Execute(commandText, false, ierror, context))
                    {
                        if (invocation == null)
                        {
                            return false;
                        }
                        // Only a row with a non-NULL id means the constraint exists. No row, or a
                        // NULL id, means it is already gone, and the loop moves on to the next
                        // constraint.
                        if (invocation.Read())
                        {
                            int? id = invocation.GetNullableValue<int>(0);
                            if (id != null)
                            {
                                // One constraint that still exists is enough to need the update.
                                needUpdate = true;
                                return true;
                            }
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
                    // Progress text. For example, the first of two constraints shows "Removing
                    // constraint 1 of 2: UQ_Code".
                    item.Progress(listBox, string.Format("Removing constraint {0} of {1}: {2}", iConstraint + 1, nConstraint, constraint.constraintName));
                    bool needsConstraintRemoved = false;
                    string commandText = string.Format(
                        "SELECT OBJECT_ID('dbo.[{0}]', 'UQ')",
                        SqlObjectName(constraint.constraintName)
                    );
                    using (Invocation invocation = context.connection.Execute(commandText, false, ierror, context))
                    {
                        if (invocation == null)
                        {
                            return false;
                        }
                        if (invocation.Read())
                        {
                            int? id = invocation.GetNullableValue<int>(0);
                            if (id != null)
                            {
                                needsConstraintRemoved = true;
                            }
                        }
                    }
                    // Constraints not found are skipped, so a rerun after a partial removal drops
                    // only what is left.
                    if (needsConstraintRemoved)
                    {
                        if (!Tables.DropConstraint(constraint.tableName, constraint.constraintName, ierror, context))
                        {
                            return false;
                        }
                    }
                }

                // Done is shown only after every constraint was checked and, where present,
                // dropped.
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameDoUpdateUniqueRemove = new Context().Subroutine("DoUpdateUniqueRemove");

        public static bool DoUpdateUniqueRemove(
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
            Context context = new Context(caller, ref nameDoUpdateUniqueRemove);
            try
            {
                // A closing form stops the update before any list item is added.
                if (Form1.isQuitting)
                {
                    return false;
                }
                // In Detect mode the item is removed when none of the constraints exist any more.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": remove unique constraint", Color.Red, action, ref updateCurrentIndex, listBox);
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
                // Constraints are dropped only for Do with an item present. haveUpdates is set
                // first and stays true if Execute fails.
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
