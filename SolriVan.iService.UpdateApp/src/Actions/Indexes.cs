/*
 * Brings a list of table indexes into the wanted state, where each entry says whether its index
 * should exist. DoUpdateIndexes is the entry point and first adds a progress entry to the list
 * box. For Detect it asks Detect whether any index differs from its wanted state and removes the
 * entry when none does; for NoDetect it marks updates without checking; for Do it runs Execute to
 * add or drop each index that differs. Detect and Execute use the same table, column and index
 * checks from Build.Tables. Either stops with false at the first call that reports failure, and
 * exceptions go through IError.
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
    /// Adds or drops indexes by name; the first column is passed to IndexExists along with the
    /// name.
    /// </summary>
    public class Indexes
    {
        /// <summary>
        /// isUnique is never set by either constructor, so it always stays false.
        /// </summary>
        public class Index
        {
            public string tableName;
            public bool isNonclustered;
            public bool isUnique;
            /// <summary>
            /// Key columns in order; both Detect and Execute read element zero, so an empty array
            /// throws inside their try and is routed to ExceptionError.
            /// </summary>
            public string[] columnName;
            public string indexName;
            /// <summary>
            /// Included columns, set only by the second constructor and otherwise passed to
            /// IndexAdd as null.
            /// </summary>
            public string[] includes;
            /// <summary>
            /// True when the index should exist and false when it should be dropped; both methods
            /// act only where the index's presence differs from this.
            /// </summary>
            public bool doAdd;

            /// non unique
            public Index(string tableName, bool isNonclustered, string[] columnName, string indexName, bool doAdd = true)
            {
                this.isNonclustered = isNonclustered;
                this.tableName = tableName;
                this.columnName = columnName;
                this.indexName = indexName;
                this.doAdd = doAdd;
            }

            /// non unique, nonclustered, with includes
            public Index(string tableName, string[] columnName, string indexName, string[] includes, bool doAdd)
            {
                // This overload always builds a nonclustered index, so Execute never drops the
                // table's clustered index for it.
                this.isNonclustered = true;
                this.tableName = tableName;
                this.columnName = columnName;
                this.indexName = indexName;
                this.includes = includes;
                this.doAdd = doAdd;
            }
        }

        #region func
        /// <summary>
        /// Name field for this method's Context, static and passed by ref so whatever the Context
        /// constructor stores there is kept across calls.
        /// </summary>
        private static string nameExecute = null;
        private static bool Execute(
            Index[] indexes,
            Form1.UpdateItem item,
            IListBox listBox,
            IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                for (int index = 0, length = indexes.Length; index < length; index++)
                {
                    Index ind = indexes[index];
                    // For the second of three entries the text reads "2 of 3: " followed by the
                    // index name.
                    item.Progress(listBox, string.Format("{0} of {1}: {2}",
                        index + 1, length, ind.indexName));

                    bool has = false;
                    // Any Build.Tables call that returns false ends the method at once with false;
                    // indexes handled earlier keep their changes and the entry is not marked done.
                    if (!Build.Tables.Exists(ind.tableName, out has, ierror, context))
                        return false;
                    if (has)
                    {
                        // Each HasColumn result overwrites has, and IndexExists sets it again
                        // before it is read.
                        foreach (string column in ind.columnName)
                        {
                            if (!Build.Tables.HasColumn(ind.tableName, column, out has, ierror, context))
                                return false;
                        }

                        if (!Build.Tables.IndexExists(ind.tableName, ind.columnName[0], ind.isUnique, ind.indexName, ref has, ierror, context))
                            return false;
                        // Example: with doAdd true and the index reported present, the values are
                        // equal and nothing is done; with doAdd false and the index present they
                        // differ, which leads to IndexDrop.
                        if (has != ind.doAdd) //differnet
                        {
                            if (ind.doAdd)
                            {
                                // A table holds one clustered index, so the existing one is
                                // dropped before a clustered index is added.
                                if (!ind.isNonclustered)
                                    if (!Build.Tables.IndexDropClustered(ind.tableName, ierror, context))
                                        return false;
                                if (!Build.Tables.IndexAdd(ind.tableName, ind.isNonclustered, ind.isUnique, ind.columnName, ind.indexName, ind.includes, ierror, context))
                                    return false;
                            }
                            else
                            {
                                if (!Build.Tables.IndexDrop(ind.tableName, ind.indexName, ierror, context))
                                    return false;
                            }
                        }
                    }
                }
                // Reached only when every entry was either handled or skipped for a missing table.
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including one from an empty columnName, returns whatever
                // ExceptionError gives for this context.
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameDetect = null;
        /// <summary>
        /// Sets needUpdate to true at the first entry that differs from its wanted state and never
        /// sets it to false, so the caller must start it at false.
        /// </summary>
        private static bool Detect(
            Index[] indexes,
            ref bool needUpdate,
            IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                foreach (Index index in indexes)
                {
                    bool has = false;
                    if (!Build.Tables.Exists(index.tableName, out has, ierror, context))
                        return false;
                    // A missing table counts as an update only for adds; drops on a missing table
                    // move on to the column checks.
                    if (!has && index.doAdd)
                    {
                        needUpdate = true;
                        return true;
                    }

                    // For an add every column is needed; one missing column means the index cannot
                    // be there yet, so work is pending.
                    foreach (string column in index.columnName)
                    {
                        if (!Build.Tables.HasColumn(index.tableName, column, out has, ierror, context))
                            return false;
                        if (!has)
                        {
                            // A missing column on a drop is skipped, since the index cannot be
                            // there to drop.
                            if (!index.doAdd)
                                continue;
                            needUpdate = true;
                            return true;
                        }
                    }

                    if (!Build.Tables.IndexExists(index.tableName, index.columnName[0], index.isUnique, index.indexName, ref has, ierror, context))
                        return false;
                    if (has != index.doAdd) //differnet
                    {
                        needUpdate = true;
                        return true;
                    }
                }

                // Every entry already matches its wanted state, so needUpdate keeps the value it
                // came in with.
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static string nameDoUpdateIndexes = null;
        /// <summary>
        /// Same Detect, NoDetect and Do flow as the other actions; the entry label says "create"
        /// even when the list only drops indexes.
        /// </summary>
        public static bool DoUpdateIndexes(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params Index[] indexes)
        {
            Context context = new Context(caller, ref nameDoUpdateIndexes);
            try
            {
                // Returns false without adding an entry when the form is closing.
                if (Form1.isQuitting)
                    return false;

                // The entry is added for every action; only the Detect branch may take it off
                // again.
                Form1.UpdateItem item = Form1.AddUpdateItem(1,
                    featureName + ": create indices", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool updates = false;
                    if (!Detect(indexes, ref updates, ierror, context))
                        return false;
                    // No index differs, so the entry is removed and haveUpdates is left untouched.
                    if (!updates)
                    {
                        Form1.RemoveUpdateItem(item, listBox);
                        return true;
                    }
                    // haveUpdates is only ever set to true and never cleared, so across calls that
                    // share the same ref it records whether any action had work.
                    haveUpdates = true;
                }
                else if (action == Form1.UpdateAction.NoDetect)
                    haveUpdates = true;

                // Do runs Execute without running Detect first; Execute makes its own comparisons,
                // so indexes already in their wanted state are left alone. A null item skips the
                // work.
                if ((action == Form1.UpdateAction.Do) && (item != null))
                {
                    haveUpdates = true;
                    if (!Execute(indexes,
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
