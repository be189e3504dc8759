/*
 * Inserts XML elements into an xml column of rows chosen by key. Each Node names the table, the
 * key column and key value that pick the rows, the xml column, a container path, and the element's
 * tag and inner XML. DoUpdateXMLData runs Detect or Execute depending on the update action. Detect
 * checks that the table exists and then queries the column with exist() for the element. Execute
 * applies an XML DML insert for every node. Identifiers are bracket-escaped, and text placed in
 * string literals has its quotes doubled.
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
    public class XMLData
    {
        /***********************************************************************/
        #region DoUpdateXMLData

        public class Node
        {
            public string tableName;

            /// <summary>
            /// Key column whose value, dataID, selects the rows to change.
            /// </summary>
            public string columnNameID;
            /// <summary>
            /// Column holding XML; both exist() and modify() are called on it.
            /// </summary>
            public string columnNameValue;

            public string dataID;
            /// <summary>
            /// Detect prefixes this path with '/', while Execute uses it as written. With
            /// "Settings" and tag "Mode", Detect tests '/Settings/Mode' and Execute inserts into
            /// (Settings)[1].
            /// </summary>
            public string dataPathContainer;
            public string xmlTag;
            /// <summary>
            /// Inner content of the new element, placed between its opening and closing tag.
            /// </summary>
            public string xmlData;

            public Node(
                string tableName,

                string columnNameID,
                string columnNameValue,

                string dataID,
                string dataPathContainer,
                string xmlTag,
                string xmlData
                )
            {
                this.tableName = tableName;

                this.columnNameID = columnNameID;
                this.columnNameValue = columnNameValue;

                this.dataID = dataID;
                this.dataPathContainer = dataPathContainer;
                this.xmlTag = xmlTag;
                this.xmlData = xmlData;
            }
        }

        /// <summary>
        /// Escapes a name for use inside square brackets by doubling each ']'. Null stays null.
        /// </summary>
        private static string SqlName(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Escapes a value for a single-quoted string literal by doubling each quote. Null stays
        /// null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private static string nameExecute = new SolriVan.Shared.Context().Subroutine("Execute");
        private static string nameDetect = new SolriVan.Shared.Context().Subroutine("Detect");
        private static string nameDoUpdateXMLData = new SolriVan.Shared.Context().Subroutine("DoUpdateXMLData");

        private static bool Execute(Node[] nodes, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameExecute);
            try
            {
                for (int iNode = 0, nNodes = nodes.Length; iNode < nNodes; iNode++)
                {
                    Node node = nodes[iNode];
                    item.Progress(listBox, string.Format("creating {0} of {1}: {2}.{3}{4}/{5}", iNode + 1, nNodes
                        , node.tableName, node.dataID, node.dataPathContainer, node.xmlTag
                    ));
                    // Builds a statement such as UPDATE [Config] SET
                    // [Data].modify('insert(<Mode>on</Mode>) into (Settings)[1]') WHERE [ID] =
                    // '7'. The element goes into the first node the path matches, in every row the
                    // key selects. No existence check precedes this insert; only Detect checks.
                    string commandText = string.Format(
                        "UPDATE [{0}] SET [{1}].modify('insert(<{2}>{3}</{2}>) into ({4})[1]') WHERE [{5}] = '{6}'",
                        SqlName(node.tableName),
                        SqlName(node.columnNameValue),
                        SqlText(node.xmlTag),
                        SqlText(node.xmlData),
                        SqlText(node.dataPathContainer),
                        SqlName(node.columnNameID),
                        SqlText(node.dataID)
                    );
                    if (!context.connection.NonQueryCommand(commandText, false, ierror, context))
                    {
                        return false;
                    }
                }
                // Done is shown only after the insert for every node succeeded.
                item.Complete(listBox, "done");
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        private static bool Detect(Node[] nodes, ref bool needUpdate, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDetect);
            try
            {
                foreach (Node node in nodes)
                {
                    bool isTableExist;
                    // A missing table counts as needing the update, and is reported before any
                    // query that would refer to it.
                    if (!Tables.Exists(node.tableName, out isTableExist, ierror, context))
                    {
                        return false;
                    }
                    if (!isTableExist)
                    {
                        needUpdate = true;
                        return true;
                    }
                    // exist() returns 1 when the path matches in the selected row and 0 when it
                    // does not.
                    string commandText = string.Format(
                        "SELECT [{0}].exist('/{1}/{2}') FROM [{3}] WHERE [{4}] = '{5}'",
                        SqlName(node.columnNameValue), SqlText(node.dataPathContainer), SqlText(node.xmlTag), SqlName(node.tableName),
                        SqlName(node.columnNameID), SqlText(node.dataID)
                    );
                    object obj = null;
                    if (!context.connection.ScalarCommand(commandText, false, ref obj, ierror, context))
                    {
                        return false;
                    }
                    // Only a false bool marks a missing element. A result that is not a bool
                    // leaves needUpdate unchanged, and the next node is checked.
                    if (obj is bool)
                    {
                        if (!(bool)obj)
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

        public static bool DoUpdateXMLData(
            string featureName,
            Form1.UpdateAction action,
            ref int updateCurrentIndex,
            ref bool haveUpdates,
            IListBox listBox,
            IError ierror,
            Context caller,
            params Node[] nodes
        )
        {
            Context context = new Context(caller, ref nameDoUpdateXMLData);
            try
            {
                // A closing form stops the update before any list item is added.
                if (Form1.isQuitting)
                {
                    return false;
                }
                // In Detect mode the item is removed when every node's element is already present.
                Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": create xml data", Color.Red, action, ref updateCurrentIndex, listBox);
                if (action == Form1.UpdateAction.Detect)
                {
                    bool needUpdate = false;
                    if (!Detect(nodes, ref needUpdate, ierror, context))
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
                // Inserts run only for Do with an item present. haveUpdates is set before Execute
                // and stays true if Execute fails.
                if (action == Form1.UpdateAction.Do && item != null)
                {
                    haveUpdates = true;
                    if (!Execute(nodes, item, listBox, ierror, context))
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
