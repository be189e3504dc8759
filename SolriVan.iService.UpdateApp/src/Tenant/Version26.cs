/*
 * Upgrades a tenant database from schema version 26 to version 27. DoUpdates calls each feature
 * step in a fixed order, passing the same action, list-box index and haveUpdates flag to each one.
 * It stops at the first step that returns false and raises the stored version only after the last
 * step. Each step hands table, column, procedure, function, foreign-key or access-right
 * definitions to shared update helpers. Some of those definitions carry a conversion callback that
 * moves existing data: CannedPhrases into StockResponses, plain bodies into HTML, and resolve
 * times into Interactions. A separate bracket fix scans AutoResponses and StockResponses bodies
 * and rewrites bracket placeholders into $Name$ markers.
 */
using SolriVan.iService.UpdateApp.Actions;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;
using static SolriVan.Shared.Database.Build.Tables;
using static SolriVan.Shared.Database.Procedures;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.AccessRights;
using Sample;
using Sample.GUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Database = SolriVan.Shared.Database;
using Procedures = SolriVan.iService.UpdateApp.Actions.Procedures;
using Procedure = SolriVan.Shared.Database.Procedures.Procedure;
using Functions = SolriVan.iService.UpdateApp.Actions.Functions;
using Interaction = SolriVan.Shared.iService.Objects.Interaction;
using Regex = System.Text.RegularExpressions.Regex;

namespace SolriVan.iService.UpdateApp.Tenant
{
    /// <summary>
    /// Each method here has a matching static string field that holds its context name. That string
    /// is passed by ref to the Context constructor together with the caller's context. Each method
    /// also wraps its body in a try whose catch returns ierror.ExceptionError, so a thrown
    /// exception turns into that method's bool result. The feature steps, such as RichTextEditing
    /// or IMAP, are private and are reached only through DoUpdates. StockResponsesConvert,
    /// AutoResponsesConvert, FindAnswersConvert and ComputeResolveTimes are public static and share
    /// one signature: an UpdateItem, a list box, an error sink and the caller's context.
    /// </summary>
    public class Version26 : VersionUtil
    {
        /// <summary>
        /// One row read from CannedPhrases, held in memory until it is inserted into
        /// StockResponses. IDs are kept as strings and converted again when written.
        /// </summary>
        private class StockResponse
        {
            /// <summary>
            /// The CannedPhrases ID, read with GetString. It is inserted as the explicit
            /// StockResponses ID while IDENTITY_INSERT is on, so the new row carries the same
            /// number instead of a freshly generated identity value. This is how the step keeps
            /// references to the old phrase pointing at the copied row.
            /// </summary>
            public string ID;
            public string ownerSegmentID;
            /// <summary>
            /// Read and written the same way as ownerSegmentID. A non-null value must match an
            /// existing Contacts ID through FK_StockResponses_ownerContactID, otherwise the insert
            /// for this row fails.
            /// </summary>
            public string ownerContactID;
            public string name;
            public string bodyHtml;
            /// <summary>
            /// Copied unchanged into the magic column. Because that column is UNIQUE, the database
            /// rejects a second copied row that carries the same value, and that insert is where
            /// the conversion stops. A row is never given a new magic value here.
            /// </summary>
            public int magic;
        }

        /// <summary>
        /// One auto response that needs its bodyHtml rebuilt from the plain body.
        /// </summary>
        private class AutoResponse
        {
            /// <summary>
            /// The AutoResponses ID as a string. It is turned back into a procedure argument with
            /// CompareID.StringID when the row is written through iServiceAutoResponsesModify.
            /// </summary>
            public string ID;
            /// <summary>
            /// Read only so it can be sent back with the value just read, because the Modify call
            /// writes it together with the new bodyHtml.
            /// </summary>
            public string description;
            /// <summary>
            /// Handled like description: the subject read from the row is resent unchanged.
            /// </summary>
            public string subject;
            /// <summary>
            /// Rows are collected only after this is set to Message.CreateHtmlBody(body). So every
            /// list entry carries freshly built HTML, and no blank value is ever written back. A
            /// stored "\r\n\r\n" counts as blank, because removing CRLFs leaves an empty string of
            /// length 0.
            /// </summary>
            public string bodyHtml;
            /// <summary>
            /// Taken from the raw column value by a direct bool cast, then passed back unchanged
            /// with the other values of the row.
            /// </summary>
            public bool noReply;
        }

        /// <summary>
        /// Turns bracket-style placeholders into $Name$ markers for whatever regex patterns are
        /// given to DoUpdateVariables. Each pattern is applied with IgnoreCase, and each match is
        /// cut down to its inner text. At the start, one character is dropped when the match begins
        /// with '&lt;', otherwise four for '&amp;lt;'. At the end, one is dropped for '&gt;',
        /// otherwise four for '&amp;gt;'. For example, "&amp;lt;First Name&amp;gt;" has length 18,
        /// so Substring(4, 14 - 4) gives "$First Name$". "&lt;Today&gt;" gives Substring(1, 5) and
        /// "$Today$". The mixed "&lt;Ref&amp;gt;" has length 8, giving Substring(1, 3) and "$Ref$".
        /// </summary>
        public class RemoveVariableBracket
        {
            /// <summary>
            /// Rewrites each bracket placeholder into the $Name$ marker form, first in
            /// AutoResponses and then in StockResponses. Only rows where at least one pattern
            /// matched are collected, so unchanged bodies are never written back. Every write
            /// happens after its reader is disposed, so no update runs while that result set is
            /// still open.
            /// </summary>
            private static string nameExecute = "RemoveVariableBracket/Execute"; private static bool Execute(string[] variables, Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameExecute); try { Hashtable<string, string> responseIDs = new Hashtable<string, string> { }; using (Database.Invocation iv = context.connection.Execute("SELECT ID, bodyHtml FROM AutoResponses", false, ierror, context)) { while (iv.Read()) { string responseID = iv.GetString(0); string bodyHTml = iv.GetString(1); item.Progress(listBox, string.Format("Checking auto response ID: {0}", responseID)); foreach (string variable in variables) { if (Regex.IsMatch(bodyHTml, variable, RegexOptions.IgnoreCase)) { bodyHTml = Regex.Replace(bodyHTml, variable, match => { int startOffset = match.Value.StartsWith("<") ? 1 : 4; int endOffset = match.Value.EndsWith(">") ? match.Value.Length - 1 : match.Value.Length - 4; return "$" + match.Value.Substring(startOffset, endOffset - startOffset) + "$"; }, RegexOptions.IgnoreCase); responseIDs[responseID] = bodyHTml; } } } } foreach (string responseID in responseIDs.Keys) { string bodyHtmlString = responseIDs[responseID]; item.Progress(listBox, string.Format("Updating auto response ID: {0}", responseID)); if (!Shared.iService.Database.Procedures.iServiceAutoResponsesSetBody.NoResult(context.connection, CompareID.StringID(responseID), bodyHtmlString, ierror, context)) return false; } responseIDs.Clear(); using (Database.Invocation iv = context.connection.Execute("SELECT ID, bodyHtml FROM StockResponses", false, ierror, context)) { while (iv.Read()) { string responseID = iv.GetString(0); string bodyHTml = iv.GetString(1); item.Progress(listBox, string.Format("Checking stock response ID: {0}", responseID)); foreach (string variable in variables) { if (Regex.IsMatch(bodyHTml, variable, RegexOptions.IgnoreCase)) { bodyHTml = Regex.Replace(bodyHTml, variable, match => { int startOffset = match.Value.StartsWith("<") ? 1 : 4; int endOffset = match.Value.EndsWith(">") ? match.Value.Length - 1 : match.Value.Length - 4; return "$" + match.Value.Substring(startOffset, endOffset - startOffset) + "$"; }, RegexOptions.IgnoreCase); responseIDs[responseID] = bodyHTml; } } } } foreach (string responseID in responseIDs.Keys) { string bodyHtmlString = responseIDs[responseID]; item.Progress(listBox, string.Format("Updating stock response ID: {0}", responseID)); if (!Shared.iService.Database.Procedures.iServiceStockResponsesSetBody.NoResult(context.connection, CompareID.StringID(responseID), bodyHtmlString, ierror, context)) return false; } item.Complete(listBox, "done"); return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

            /// <summary>
            /// Reports that an update is needed as soon as one body matches any pattern, and stops
            /// scanning there. If CannedPhrases still exists, its phrases have not yet been copied
            /// into StockResponses, so the update is flagged without scanning anything.
            /// </summary>
            private static string nameDetect = "RemoveVariableBracket/Detect"; private static bool Detect(string[] variables, Form1.UpdateItem item, IListBox listBox, ref bool needUpdate, IError ierror, Context caller) { Context context = new Context(caller, ref nameDetect); try { bool ret = true; if (!Database.Build.Tables.Exists("CannedPhrases", out ret, ierror, context)) return false; if (ret) { needUpdate = true; return true; } using (Database.Invocation iv = context.connection.Execute("SELECT ID, bodyHtml FROM AutoResponses", false, ierror, context)) { while (iv.Read()) { string responseID = iv.GetString(0); string bodyHTml = iv.GetString(1); item.Progress(listBox, string.Format("Checking auto response ID: {0}", responseID)); foreach (string variable in variables) { if (Regex.IsMatch(bodyHTml, variable, RegexOptions.IgnoreCase)) { needUpdate = true; item.Progress(listBox, null); return true; } } } } using (Database.Invocation iv = context.connection.Execute("SELECT ID, bodyHtml FROM StockResponses", false, ierror, context)) { while (iv.Read()) { string responseID = iv.GetString(0); string bodyHTml = iv.GetString(1); item.Progress(listBox, string.Format("Checking stock response ID: {0}", responseID)); foreach (string variable in variables) { if (Regex.IsMatch(bodyHTml, variable, RegexOptions.IgnoreCase)) { needUpdate = true; item.Progress(listBox, null); return true; } } } } return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

            /// <summary>
            /// Detect scans the data and removes the list item again when nothing matches. NoDetect
            /// skips the scan and always counts as an update. Execute runs only for Do and only
            /// when an item was created.
            /// </summary>
            private static string nameDoUpdateVariables = "RemoveVariableBracket/DoUpdateVariables"; public static bool DoUpdateVariables(string featureName, Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller, params string[] variables) { Context context = new Context(caller, ref nameDoUpdateVariables); try { if (Form1.isQuitting) return false; Form1.UpdateItem item = Form1.AddUpdateItem(1, featureName + ": update variables", System.Drawing.Color.Red, action, ref updateCurrentIndex, listBox); if (action == Form1.UpdateAction.Detect) { bool needUpdate = false; if (!Detect(variables, item, listBox, ref needUpdate, ierror, context)) return false; if (!needUpdate) { Form1.RemoveUpdateItem(item, listBox); return true; } haveUpdates = true; } else if (action == Form1.UpdateAction.NoDetect) { haveUpdates = true; } if (action == Form1.UpdateAction.Do && item != null) { haveUpdates = true; if (!Execute(variables, item, listBox, ierror, context)) return false; } return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }
        }

        /// <summary>
        /// Adds rich text support in six steps whose order matters. StockResponses is created
        /// first, then CannedPhrases is copied into it and dropped. Next, articles are converted
        /// when InteractionsFindAnswers gets isHtml, and HTML bodies are filled in when the
        /// AutoResponses body column is handled. After that the stock response, auto response and
        /// article procedures are installed, and finally the RawMessagesFragments foreign key is
        /// added. The two conversion callbacks are passed as method groups, so they run inside the
        /// helpers rather than here.
        /// </summary>
        static string nameRichTextEditing = "Version26.0/RichTextEditing"; static bool RichTextEditing(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameRichTextEditing);
            // Every step gets the feature label "Rich Text Editor" and the same action,
            // updateCurrentIndex and haveUpdates references. Each helper can therefore advance the
            // shared list index and raise haveUpdates for the whole run. The first helper that
            // returns false ends this method with false, and the helpers after it are not called.
            try {
                // magic is UNIQUE and NOT NULL, so every stock response needs its own value. The
                // owner columns may be null, but any value set must exist in Segments or Contacts.
                if (!TableAdd.DoUpdateTableAdd
                    (
                        "Rich Text Editor", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Table
                        (
                            "StockResponses",
                            Fields
                            (
                                "[ID] [int] IDENTITY (1, 1) NOT NULL",
                                "[ownerSegmentID] [int] NULL",
                                "[ownerContactID] [int] NULL",
                                "[name] [nvarchar] (256) NOT NULL",
                                "[bodyHtml] [ntext] NULL",
                                "[magic] [int] NOT NULL UNIQUE NONCLUSTERED"
                            ),
                            Constraints
                            (
                                "CONSTRAINT [PK_StockResponses] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
                            ),
                            ForeignKeys
                            (
                                new Table.ForeignKeyConstraint("FK_StockResponses_ownerSegmentID", "ownerSegmentID", "Segments", "ID"),
                                new Table.ForeignKeyConstraint("FK_StockResponses_ownerContactID", "ownerContactID", "Contacts", "ID")
                            )
                        )
                    )
                )
                    return false;

                // The table is dropped only after StockResponsesConvert has run. StockResponses
                // must already have been added above so the copy has somewhere to go.
                if (!TableDrop.DoUpdateTableDrop("Rich Text Editor",
                    action,
                    ref updateCurrentIndex,
                    ref haveUpdates,
                    listBox,
                    ierror,
                    context,
                    StockResponsesConvert,
                    "CannedPhrases"))
                    return false;

                // Adding isHtml triggers FindAnswersConvert, which converts the existing articles.
                if (!TableColumn.DoUpdateTableColumn
                    (
                        "Rich Text Editor", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TableColumn.Column("InteractionsFindAnswers", "isHtml", FindAnswersConvert)
                    )
                )
                    return false;

                // The conversion is tied to the body column of AutoResponses.
                if (!TableColumn.DoUpdateTableColumn
                    (
                        "Rich Text Editor", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TableColumn.Column("AutoResponses", "body", AutoResponsesConvert)
                    )
                )
                    return false;

                // iServiceAutoResponsesAdd and iServiceInteractionsAttachmentsAddFromFile find the
                // new row again by its identifying values (name and segment, or file, interaction
                // and name) to return its ID.
                if (!Procedures.DoUpdateStoredProcedures
                    (
                        "Rich Text Editor", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Procedure
                        (
                            "iServiceStockResponsesListSegment",
                            false,
                            "SELECT ID, name FROM StockResponses"
                        ),
                        new Procedure<IntStringID, string, string>
                        (
                            "iServiceStockResponsesModify",
                            true,
                            Parameters("@stockResponseID int", "@name nvarchar(128)", "@bodyHtml ntext"),
                            "UPDATE StockResponses SET bodyHtml = @bodyHtml, name = @name WHERE ID = @stockResponseID"
                        ),
                        Shared.iService.Database.Procedures.iServiceStockResponsesDelete,
                        Shared.iService.Database.Procedures.iServiceInteractionsFindAnswersCreate,
                        Shared.iService.Database.Procedures.iServiceInteractionsAttachmentsAddFromFile,
                        new Procedure<IntStringID, bool>
                        (
                            "iServiceInteractionsFindAnswersModify",
                            true,
                            Parameters("@interactionID int", "@isPublic bit"),
                            "UPDATE InteractionsFindAnswers SET isPublic = @isPublic WHERE interactionID = @interactionID"
                        ),
                        new Procedure<IntStringID>
                        (
                           "iServiceAutoResponsesGetByID",
                            false,
                            Parameters("@responseID int"),
                            "SELECT description, subject, bodyHtml, noReply FROM AutoResponses WHERE ID = @responseID"
                        ),
                        Shared.iService.Database.Procedures.iServiceAutoResponsesModify,
                        new Procedure<IntStringID>
                        (
                            "iServiceInteractionsFindAnswersGet",
                            false,
                            Parameters("@interactionID int"),
                            @"SELECT f.viewCount, f.ratingCount1, f.ratingCount2, f.ratingCount3, f.ratingCount4, f.ratingCount5, f.isPublic, (SELECT TOP 1 a.timeStamp FROM InteractionsCompositionsAudit a WHERE a.interactionID = @interactionID ORDER BY a.timeStamp DESC) AS modifiedTime FROM InteractionsFindAnswers f WHERE f.interactionID = @interactionID
                    SELECT TOP 1 modifierContactID FROM InteractionsStatusAudit WHERE interactionID = @interactionID ORDER BY timeStamp ASC"
                        ),
                        Shared.iService.Database.Procedures.iServiceAutoResponsesAdd,
                        Shared.iService.Database.Procedures.iServiceAutoResponsesSetBody,
                        Shared.iService.Database.Procedures.iServiceStockResponsesSetBody
                    )
                )
                    return false;

                // Declares FK_RawMessagesFragments_rawMessageID, so each fragment's rawMessageID
                // is tied to an ID in RawMessages. It runs last in this feature, after the table,
                // column and procedure steps above. When it returns false, the method returns
                // false with those earlier steps already called.
                if (!ForeignKey.DoUpdateForeignKey
                    (
                        "Rich Text Editor", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                       new ForeignKey.Table
                        (
                            "RawMessagesFragments",
                            new Table.ForeignKeyConstraint("FK_RawMessagesFragments_rawMessageID", "rawMessageID", "RawMessages", "ID")
                        )
                    )
                )
                    return false;

                // Reached only when all six helper calls have returned true. DoUpdates then
                // continues with FixBracketVariables, which relies on the StockResponses table and
                // the SetBody procedures installed above.
                return true;
            } catch (Exception error)
            {
                // An exception thrown by any helper lands here. ExceptionError gets the context
                // built from nameRichTextEditing, and its bool becomes this method's result.
                // DoUpdates stops on a false result just as it does when a helper returns false.
                return ierror.ExceptionError(context, error);
            }
        }

        /// <summary>
        /// Copies every CannedPhrases row into StockResponses. This runs as the conversion step
        /// before CannedPhrases is dropped, so the source table still exists at this point. All
        /// rows are read into memory first, so no inserts run while the reader is open. When
        /// bodyHtml is null, or is blank after removing CRLFs and trimming, the plain body is
        /// turned into HTML instead. A row with neither keeps a null bodyHtml. Every body is then
        /// passed through HtmlBodyContents. IDENTITY_INSERT is switched on so each phrase keeps its
        /// old ID and existing references stay valid. The insert procedure is created before the
        /// switch, and the switch is turned off only after every row is in. magic is cast straight
        /// to int because the target column is NOT NULL and UNIQUE.
        /// </summary>
        private static string nameStockResponsesConvert = "Version26/StockResponsesConvert"; public static bool StockResponsesConvert(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameStockResponsesConvert); try { List<StockResponse> stockResponses = new List<StockResponse> { }; using (Database.Invocation iv = context.connection.Execute("SELECT ID, ownerSegmentID, ownerContactID, name, body, bodyHtml, magic FROM CannedPhrases", false, ierror, context)) { if (iv == null) return false; while (iv.Read()) { StockResponse stockResponse = new StockResponse { }; stockResponse.ID = iv.GetString(0); stockResponse.ownerSegmentID = iv.GetNullableString(1); stockResponse.ownerContactID = iv.GetNullableString(2); stockResponse.name = iv.GetString(3); string body = iv.GetNullableString(4); stockResponse.bodyHtml = iv.GetNullableString(5); stockResponse.magic = (int)iv.GetValue(6); if (stockResponse.bodyHtml == null || stockResponse.bodyHtml.Replace("\r\n", "").Trim().Length < 1) if (body != null) stockResponse.bodyHtml = Message.CreateHtmlBody(body); stockResponse.bodyHtml = Message.HtmlBodyContents(stockResponse.bodyHtml); stockResponses.Add(stockResponse); } } Procedure<IntStringID, IntStringID, IntStringID, string, string, int> iServiceStockResponsesAdd = new Procedure<IntStringID, IntStringID, IntStringID, string, string, int>( "iServiceStockResponsesAdd", true, Parameters( "@ID int", "@ownerSegmentID int", "@ownerContactID int", "@name nvarchar(128)", "@bodyHtml ntext", "@magic int" ), true, "INSERT INTO StockResponses(ID, ownerSegmentID, ownerContactID, name, bodyHtml, magic) VALUES(@ID, @ownerSegmentID, @ownerContactID, @name, @bodyHtml, @magic)" ); if (!Procedures.Execute(new ProcedureBase[] { iServiceStockResponsesAdd }, null, item, listBox, ierror, context)) return false; if (!context.connection.NonQueryCommand("SET IDENTITY_INSERT StockResponses ON", false, ierror, context)) return false; foreach (StockResponse stockResponse in stockResponses) if (!iServiceStockResponsesAdd.NoResult(context.connection, CompareID.StringID(stockResponse.ID), CompareID.StringID(stockResponse.ownerSegmentID), CompareID.StringID(stockResponse.ownerContactID), stockResponse.name, stockResponse.bodyHtml, stockResponse.magic, ierror, context)) return false; if (!context.connection.NonQueryCommand("SET IDENTITY_INSERT StockResponses OFF", false, ierror, context)) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// Fills in bodyHtml only for auto responses whose bodyHtml is empty (or only CRLFs and
        /// spaces) and whose plain body is not null. All other rows are left untouched. The full
        /// Modify procedure is used, so description, subject and noReply are written back with the
        /// values just read.
        /// </summary>
        private static string nameAutoResponsesConvert = "Version26/AutoResponsesConvert"; public static bool AutoResponsesConvert(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameAutoResponsesConvert); try { List<AutoResponse> autoResponses = new List<AutoResponse> { }; using (Database.Invocation iv = context.connection.Execute("SELECT ID, description, subject, body, bodyHtml, noReply FROM AutoResponses", false, ierror, context)) { if (iv == null) return false; while (iv.Read()) { AutoResponse autoResponse = new AutoResponse { }; autoResponse.ID = iv.GetString(0); autoResponse.description = iv.GetString(1); autoResponse.subject = iv.GetString(2); string body = iv.GetString(3); autoResponse.bodyHtml = iv.GetString(4); autoResponse.noReply = (bool)iv.GetValue(5); if (autoResponse.bodyHtml == null || autoResponse.bodyHtml.Replace("\r\n", "").Trim().Length < 1) { if (body != null) { autoResponse.bodyHtml = Message.CreateHtmlBody(body); autoResponses.Add(autoResponse); } } } } Procedure<IntStringID, string, string, string, bool> iServiceAutoResponsesModify = Shared.iService.Database.Procedures.iServiceAutoResponsesModify; if (!Procedures.Execute(new ProcedureBase[] { iServiceAutoResponsesModify }, null, item, listBox, ierror, context)) return false; foreach (AutoResponse autoResponse in autoResponses) if (!iServiceAutoResponsesModify.NoResult(context.connection, CompareID.StringID(autoResponse.ID), autoResponse.description, autoResponse.subject, autoResponse.bodyHtml, autoResponse.noReply, ierror, context)) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// Converts each knowledge-base article still marked isHtml = 0. The body file becomes the
        /// "question" HTML and the note file becomes the "answer" HTML. The ID is parsed as an int
        /// before it is joined into the SQL, so only a number ever reaches the statement text. An
        /// ID that does not parse, or an interaction with no InteractionsCompositions row, stops
        /// the whole conversion with an error.
        /// </summary>
        private static string nameFindAnswersConvert = "Version26/FindAnswersConvert"; public static bool FindAnswersConvert(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameFindAnswersConvert); try { List<string> interactionIDs = new List<string> { }; if (!context.connection.ArrayOfStrings("SELECT interactionID from InteractionsFindAnswers WHERE isHtml = 0", false, ref interactionIDs, ierror, context)) return false; foreach (string interactionID in interactionIDs) { string bodyFileID; string noteFileID; int interactionNumber; if (!int.TryParse(interactionID, out interactionNumber)) return ierror.InternalError(context, "Error reading article question/answer."); using (Database.Invocation iv = context.connection.Execute("SELECT bodyFileID, noteFileID FROM InteractionsCompositions WHERE interactionID = " + interactionNumber.ToString(), false, ierror, context)) { if (!iv.Read()) return ierror.InternalError(context, "Error reading article question/answer."); bodyFileID = iv.GetNullableString(0); noteFileID = iv.GetNullableString(1); } string bodyText = null; string noteText = null; if (!context.tenant.files.GetFileText(bodyFileID, ref bodyText, ierror, context)) return false; if (!context.tenant.files.GetFileText(noteFileID, ref noteText, ierror, context)) return false; bodyText = Message.CreateHtmlBody(bodyText); noteText = Message.CreateHtmlBody(noteText); Interaction interaction = new Interaction(true) { interactionID = interactionID }; if (!interaction.AddBody(bodyText, "question", ierror, context)) return false; if (!interaction.AddBody(noteText, "answer", ierror, context)) return false; } return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// Supplies the placeholder patterns to DoUpdateVariables, which applies them to each body
        /// in the order listed. Every pattern opens with '&lt;' or '&amp;lt;' and closes with
        /// '&gt;' or '&amp;gt;'. " ?" lets multi-word names appear with or without one space, so
        /// "&lt;FirstName&gt;" and "&amp;lt;first name&amp;gt;" both match. "Alert Items" requires
        /// a closing bracket straight after Items, so it cannot swallow "&lt;Alert Items End&gt;".
        /// Contact Property allows an optional dash or space, then digits or a quoted name:
        /// "&lt;Contact Property-12&gt;" becomes "$Contact Property-12$". Interaction Property also
        /// allows repeated -sephtml or -sepplain options, which stay inside the marker.
        /// </summary>
        private static string nameFixBracketVariables = "Version26.0/FixBracketVariables"; private static bool FixBracketVariables(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameFixBracketVariables); try { if (!RemoveVariableBracket.DoUpdateVariables("Fix bracket variables", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, "([<]|(&lt;))Today([>]|(&gt;))", "([<]|(&lt;))Company([>]|(&gt;))", "([<]|(&lt;))Mailbox([>]|(&gt;))", "([<]|(&lt;))name([>]|(&gt;))", "([<]|(&lt;))first ?name([>]|(&gt;))", "([<]|(&lt;))Last ?Name([>]|(&gt;))", "([<]|(&lt;))Email([>]|(&gt;))", "([<]|(&lt;))Password([>]|(&gt;))", "([<]|(&lt;))Contact ?Property([- ]?((\\d+)|'([^']+)'))?([>]|(&gt;))", "([<]|(&lt;))Ref([>]|(&gt;))", "([<]|(&lt;))Original ?Date([>]|(&gt;))", "([<]|(&lt;))Original ?Time([>]|(&gt;))", "([<]|(&lt;))Original ?Subject([>]|(&gt;))", "([<]|(&lt;))Original ?Body([>]|(&gt;))", "([<]|(&lt;))Quoted ?Question([>]|(&gt;))", "([<]|(&lt;))Reset ?URL([>]|(&gt;))", "([<]|(&lt;))Reset ?GUID([>]|(&gt;))", "([<]|(&lt;))Reset ?IP([>]|(&gt;))", "([<]|(&lt;))Alert ?Items([>]|(&gt;))", "([<]|(&lt;))Alert ?Items ?End([>]|(&gt;))", "([<]|(&lt;))Alert ?Name([>]|(&gt;))", "([<]|(&lt;))Alert ?Count([>]|(&gt;))", "([<]|(&lt;))Alert ?Item ?ID([>]|(&gt;))", "([<]|(&lt;))Alert ?Item ?Agent([>]|(&gt;))", "([<]|(&lt;))Alert ?Item ?Name([>]|(&gt;))", "([<]|(&lt;))Alert ?Item ?Email([>]|(&gt;))", "([<]|(&lt;))Alert ?Item ?Subject([>]|(&gt;))", "([<]|(&lt;))Alert ?Item ?Time([>]|(&gt;))", "([<]|(&lt;))Alert ?Item ?Date([>]|(&gt;))", "([<]|(&lt;))Forward ?URL([>]|(&gt;))", "([<]|(&lt;))Forward ?ID([>]|(&gt;))", "([<]|(&lt;))Forward ?GUID([>]|(&gt;))", "([<]|(&lt;))Notify ?Response ?ID([>]|(&gt;))", "([<]|(&lt;))Notify ?Response ?Body([>]|(&gt;))", "([<]|(&lt;))Interaction ?Property([- ]?((\\d+)|'([^']+)'))?( +((-sephtml ?'([^']*)')|(-sepplain ?'([^']*)')))*([>]|(&gt;))", "([<]|(&lt;))Forwarding ?Agent ?Name([>]|(&gt;))", "([<]|(&lt;))Forwarding ?Agent ?Email([>]|(&gt;))", "([<]|(&lt;))Forwarding ?Agent ?Private ?Comments([>]|(&gt;))", "([<]|(&lt;))Article ?URL([>]|(&gt;))", "([<]|(&lt;))Article ?ID([>]|(&gt;))", "([<]|(&lt;))Topic ?ID([>]|(&gt;))")) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// Adds four SMTP authentication columns to Mailboxes in one helper call. useSmtpAuth is
        /// passed false together with a "0" value, as the IMAP step does for its bit column.
        /// smtpAuthPort, smtpAuthName and smtpAuthPassword are passed true and no values, so this
        /// step gives existing mailboxes no port, name or password. No conversion callback is
        /// attached, so no existing rows are touched by code here.
        /// </summary>
        private static string nameSmtpAuth = "Version26.0/SmtpAuth"; private static bool SmtpAuth(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameSmtpAuth); try { if (!TableColumn.DoUpdateTableColumn ( "SMTP Auth", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new TableColumn.Column("Mailboxes", "useSmtpAuth", "[bit]", false, null, "0", null), new TableColumn.Column("Mailboxes", "smtpAuthPort", "[int]", true, null, null, null), new TableColumn.Column("Mailboxes", "smtpAuthName", "[nvarchar](256)", true, null, null, null), new TableColumn.Column("Mailboxes", "smtpAuthPassword", "[nvarchar](256)", true, null, null, null) ) ) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        private static string nameReportsProcedures = "Version26.0/ReportsProcedures"; private static bool ReportsProcedures(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameReportsProcedures); try { if (!Functions.DoUpdateStoredFunctions("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Database.Functions.Function<int>( "fn_GetInteractionEmailBody", false, "VARCHAR(max)", Parameters("@label nvarchar(32)"), @"BEGIN
                    DECLARE @Result varchar(max)
                    SELECT @Result = COALESCE(
                       (SELECT FT.data
                          FROM   InteractionsEmailsBodiesDecoded AS IEBD
                                   INNER JOIN
                                   FilesText AS FT ON FT.ID = IEBD.fileID
                        WHERE  IEBD.interactionID = @label AND IEBD.isPlain=1
                        ),
                       (SELECT FT.data
                          FROM   InteractionsEmailsBodiesDecoded AS IEBD
                                   INNER JOIN
                                   FilesText AS FT ON FT.ID = IEBD.fileID
                        WHERE  IEBD.interactionID = @label AND IEBD.isPlain=0
                        ))
                    RETURN @Result
                    END"),
                new Database.Functions.Function<int, DateTime, DateTime>
                (
                    "fn_GetThreadAgeWorkHours", false, "int", Parameters("@interaction INT", "@Open TIME", "@Close TIME"),
                     @"BEGIN
                    DECLARE @StartTime DATETIME 
                    DECLARE @TheDay DATETIME 
                    DECLARE @EndTime DATETIME 
                    DECLARE @WorkDay INT 
                    DECLARE @Result INT 
                    DECLARE @WeekDay INT 
                    DECLARE @StartDatePart DATE 
                    DECLARE @StartTimePart TIME 
                    DECLARE @EndDatePart DATE 
                    DECLARE @EndTimePart TIME 

                    SELECT @StartTime = timestamp from Interactions where ID = @interaction 
                    SELECT top 1 @EndTime = timestamp from InteractionsStatusAudit where StatusID in (3,4) AND interactionID = @interaction ORDER BY timestamp Desc 
                    SET @WorkDay = DATEDIFF(second, @Open, @Close) 


                    SET @StartDatePart = CAST(@StartTime as DATE) 
                    SET @StartTimePart = CAST(@StartTime as TIME) 
                    SET @EndDatePart = CAST(@EndTime as DATE) 
                    SET @EndTimePart = CAST(@EndTime as TIME) 

                    IF @StartTimePart > @Close and @StartTimePart <= '23:59:59' BEGIN 
                    SET @StartTimePart = @Open 
                    SET @StartDatePart = CAST(DateAdd(d, 1, @StartDatePart) as DATE) 
                    END	
                    IF @StartTimePart >= '00:00:00' and @StartTimePart < @Open BEGIN 
                    SET @StartTimePart = @Open 
                    END	
                    IF @EndTimePart > @Close and @EndTimePart <= '23:59:59' BEGIN 
                    SET @EndTimePart = @Close 
                    END	
                    IF @EndTimePart >= '00:00:00' and @EndTimePart < @Open BEGIN 
                    SET @EndTimePart = @Close 
                    SET @EndDatePart = CAST(DateAdd(d, -1, @EndDatePart) as DATE) 
                    END	

                    IF ((DATEPART(dw, @StartDatePart) + @@DATEFIRST) % 7) in (0,1) BEGIN 
                    SET @StartDatePart = CAST(DateAdd(d, 2 - ((DATEPART(dw, @StartDatePart) + @@DATEFIRST) % 7), @StartDatePart) as DATE) 
                    SET @StartTimePart = @Open 
                    END 
                    IF ((DATEPART(dw, @EndDatePart) + @@DATEFIRST) % 7) in (0,1) BEGIN 
                    SET @EndDatePart = CAST(DateAdd(d, 2 - ((DATEPART(dw, @EndDatePart) + @@DATEFIRST) % 7), @EndDatePart) as DATE) 
                    SET @EndTimePart = @Open 
                    END 

                    SET @Result = 0 

                    WHILE @StartDatePart <= @EndDatePart BEGIN 
                    IF ((DATEPART(dw, @StartDatePart) + @@DATEFIRST) % 7) not in (0,1) BEGIN 
                    SET @Result = @Result + @WorkDay 
                    END 
                    SET @StartDatePart = CAST(DateAdd(d, 1, @StartDatePart) as DATE) 
                    END 

                    SET @Result = @Result - DATEDIFF(second, @EndTimePart, @Close) 
                    SET @Result = @Result - DATEDIFF(second, @Open, @StartTimePart) 

                    RETURN @Result
                    END"
                )
            )
            ) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// Adds the broadcast right from the tenant's access rights.
        /// </summary>
        private static string nameChatBroadcast = "Version26.0/ChatBroadcast"; private static bool ChatBroadcast(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameChatBroadcast); try { if (!AccessRight.DoUpdateAccessRight("Chat Broadcast", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, context.tenant.accessRights.rightChatBroadcast)) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// Adding resolvedTime triggers ComputeResolveTimes, which back-fills the existing rows.
        /// </summary>
        private static string nameInteractionResolveTime = "Version26.0/InteractionResolveTime"; private static bool InteractionResolveTime(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameInteractionResolveTime); try { if (!TableColumn.DoUpdateTableColumn ( "Interaction resolve time", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new TableColumn.Column("Interactions", "resolvedTime", "[datetime]", true, null, null, ComputeResolveTimes) ) ) return false; if (!Procedures.DoUpdateStoredProcedures("Web/DB time sync", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, Shared.iService.Database.Procedures.iServiceSmtpOutDelay)) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// Sets resolvedTime only for resolved interactions that do not have one yet, so running it
        /// again leaves earlier values in place. The value is the timestamp of the latest status
        /// audit entry of any status. It stays null for interactions with no audit rows.
        /// </summary>
        private static string nameComputeResolveTimes = "Version26/ComputeResolveTimes"; public static bool ComputeResolveTimes(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameComputeResolveTimes); try { item.Progress(listBox, "Compute resolve times for existing interactions..."); if (!context.connection.NonQueryCommand(string.Format("UPDATE Interactions SET resolvedTime = (SELECT TOP 1 [timeStamp] FROM InteractionsStatusAudit WHERE interactionID = [Interactions].[ID] ORDER BY [timeStamp] DESC)" + "\r\n" + "WHERE ID IN (select ID FROM Interactions WHERE resolvedByContactID IS NOT NULL AND resolvedTime IS NULL)"), false, ierror, context)) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// The useIMAP column is added as a non-null bit with 0 as its value.
        /// </summary>
        private static string nameIMAP = "Version26.0/IMAP"; private static bool IMAP(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameIMAP); try { if (!TableColumn.DoUpdateTableColumn ( "IMAP", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new TableColumn.Column("Mailboxes", "useIMAP", "[bit]", false, "0", "0", null) ) ) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// In both agent lookups, an agent is left out if any one needed skill is missing from that
        /// agent's computed skills. The temp tables are filled by the sub procedures, so they must
        /// be created before the EXEC calls.
        /// </summary>
        private static string nameSkillUniqueFix = "Version26.0/SkillUniqueFix"; private static bool SkillUniqueFix(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameSkillUniqueFix); try { if (!Procedures.DoUpdateStoredProcedures
            (
                "Skills UNIQUE fix", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                Shared.iService.Database.Procedures.iServiceAgentsGetForTopic,
                Shared.iService.Database.Procedures.iServiceAgentsGetForInteraction,
                new Procedure<IntStringID, IntStringID, IntStringID, IntStringID>
                (
                    "iService_SubMyAccountFilter",
                    false,
                    Parameters("@statusSent int", "@statusSentWaiting int", "@statusPublicNote int", "@statusPrivateNote int"),
                    @"CREATE TABLE #FilterIDs ( [interactionID] [int] )
                    INSERT INTO #FilterIDs (interactionID) SELECT DISTINCT z.interactionID FROM #AllIDs z, InteractionsEmails e, Interactions i WHERE z.interactionID = e.interactionID AND e.interactionID = i.ID AND i.statusID <> @statusPrivateNote
                    INSERT INTO #FilterIDs (interactionID) SELECT DISTINCT z.interactionID FROM #AllIDs z, InteractionsResponses r WHERE z.interactionID = r.interactionID AND r.wasToCustomer = 1 AND z.interactionID NOT IN (SELECT interactionID FROM #FilterIDs)
                    INSERT INTO #FilterIDs (interactionID) SELECT DISTINCT z.interactionID FROM #AllIDs z, InteractionsQuestions q WHERE z.interactionID = q.interactionID AND z.interactionID NOT IN (SELECT interactionID FROM #FilterIDs)
                    INSERT INTO #FilterIDs (interactionID) SELECT DISTINCT z.interactionID FROM #AllIDs z, InteractionsCompositions c, Interactions i WHERE i.ID = z.interactionID AND i.ID = c.interactionID AND (i.statusID = @statusSent OR i.statusID = @statusSentWaiting OR i.statusID = @statusPublicNote) AND z.interactionID NOT IN (SELECT z.interactionID FROM #AllIDs z, InteractionsResponses r WHERE z.interactionID = r.interactionID AND r.wasToCustomer = 0) AND z.interactionID NOT IN (SELECT interactionID FROM #FilterIDs)
                    DELETE FROM #AllIDs
                    INSERT INTO #AllIDs (interactionID) SELECT DISTINCT interactionID FROM #FilterIDs
                    DROP TABLE #FilterIDs"
                )
            )
            ) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }

        /// <summary>
        /// Does nothing once the database is past version 26. When it is below 26, the earlier
        /// steps have not run yet, so the schema cannot be checked and Detect is turned into
        /// NoDetect. RichTextEditing must run before FixBracketVariables, because the bracket fix
        /// reads StockResponses and calls the SetBody procedures that RichTextEditing creates. The
        /// version is raised to 27 only after every step has succeeded.
        /// </summary>
        private static string nameDoUpdates = "Version26.0/DoUpdates"; public static bool DoUpdates(ref int version, Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller) { Context context = new Context(caller, ref nameDoUpdates); try { if (version > 26) return true; if (version < 26 && action == Form1.UpdateAction.Detect) action = Form1.UpdateAction.NoDetect; if (!RichTextEditing(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false; if (!FixBracketVariables(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false; if (!SmtpAuth(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false; if (!ReportsProcedures(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false; if (!ChatBroadcast(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false; if (!InteractionResolveTime(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false; if (!IMAP(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false; if (!SkillUniqueFix(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false; if (!Actions.Version.DoUpdateVersion(ref version, 27, action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false; return true; } catch (Exception error) { return ierror.ExceptionError(context, error); } }
    }
}
