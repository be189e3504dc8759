using System;
using System.Collections.Generic;
using System.Data;
using Sample.GUI;
using System.Windows.Forms;
using SolriVan.Shared;               // for IError, Context
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects;
using TProcedures = SolriVan.Shared.Database.Procedures;
using TFunctions = SolriVan.Shared.Database.Functions;
using Build_Tables = SolriVan.Shared.Database.Build.Tables;
using iService_Database_Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.iService.UpdateApp.Tenant
{
    public class Version30 : VersionUtil
    {
        private static string nameMailboxEWS;

        /// <summary>
        /// Moves mailbox settings from the old pop/smtp columns into the protocol-neutral in/out
        /// columns, adds the EWS columns, and then drops the old columns. The copy pass must finish
        /// before the drop pass. The drop pass removes the columns that the copy queries read, so
        /// running them the other way round would make every copy query fail.
        /// </summary>
        private static bool MailboxEWS(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            // The context name is stored in the static field passed by ref. Each step method pairs
            // with its own name field.
            Context context = new Context(caller, ref nameMailboxEWS);

            // Currently, we assume that the caller has a transaction pending which will be committed if we return true
            // so we don't need to worry about transactions.  However, if we have to support just an occasional piece
            // of functionality using the detected-and-updated pattern, then we might have to support our own
            // transactions too, and not return the second time around if we detected an update and performed it the
            // first time around.
            try
            {
                // This is set only by the outPassword copy callback. It therefore records whether
                // the column-add pass actually created columns on this run. When the new columns
                // already exist, no callback runs, and the commit and constraint below are
                // skipped.
                bool didEWSUpdate = false;

                // EWS updates
                if (
                    !Actions.TableColumn.DoUpdateTableColumn
                    (
                        "EWS Mailboxes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.TableColumn.Column
                       (
                           "Mailboxes", "inProtocol", "[nvarchar](32)", false, "'pop'", null,
                           (_item, _listBox, _ierror, _context) =>
                           {
                               try
                               {
                                   // This runs once, right after inProtocol is added with the
                                   // default 'pop'. Rows that used IMAP are switched to 'imap',
                                   // and all other rows keep 'pop'.
                                   const string query = @"UPDATE Mailboxes SET inProtocol = 'imap' WHERE useIMAP = 1";
                                   return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                               }
                               catch (Exception ex)
                               {
                                   return _ierror.ExceptionError(_context, ex);
                               }
                           }
                       ),
                        new Actions.TableColumn.Column
                       (
                           "Mailboxes", "outProtocol", "[nvarchar](32)", false, "'smtp'", null,
                           (_item, _listBox, _ierror, _context) =>
                           {
                               try
                               {
                                   // Runs once, after outProtocol is added with the default
                                   // 'smtp'. Only rows with useSmtpAuth = 1 become 'smtpauth'.
                                   const string query = @"UPDATE Mailboxes SET outProtocol = 'smtpauth' WHERE useSmtpAuth = 1";
                                   return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                               }
                               catch (Exception ex)
                               {
                                   return _ierror.ExceptionError(_context, ex);
                               }
                           }
                       ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "inEncrypt", "[bit]", false, "1", null,
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    // Copies the old flag as it is. The column default of 1
                                    // applies only until this update runs.
                                    const string query = @"UPDATE Mailboxes SET inEncrypt = useSSL";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            }
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "outEncrypt", "[bit]", false, "1", null,
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    // outEncrypt is taken from useSmtpAuth, not from useSSL,
                                    // exactly as written in this query.
                                    const string query = @"UPDATE Mailboxes SET outEncrypt = useSmtpAuth";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            }
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "inServer", "[varchar] (1024)", false, null, "'--'",
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    // inServer is created NOT NULL with a '--' value. That value
                                    // is immediately overwritten here by the legacy popServer
                                    // value.
                                    const string query = @"UPDATE Mailboxes SET inServer = popServer";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            }
                        ),
                        new Actions.TableColumn.Column
                       (
                           "Mailboxes", "inPort", "[int]", false, null, "25",
                           (_item, _listBox, _ierror, _context) =>
                           {
                               try
                               {
                                   // The value 25 only fills existing rows so the NOT NULL column
                                   // can be added. This update then replaces it with each row's
                                   // portNumber.
                                   const string query = @"UPDATE Mailboxes SET inPort = portNumber";
                                   return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                               }
                               catch (Exception ex)
                               {
                                   return _ierror.ExceptionError(_context, ex);
                               }
                           }
                       ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "inUsername", "[varchar] (128)", false, null, "'--'",
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    const string query = @"UPDATE Mailboxes SET inUsername = loginName";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            }
                        ),
                        new Actions.TableColumn.Column
                       (
                           "Mailboxes", "inPassword", "[varchar] (128)", false, null, "'--'",
                           (_item, _listBox, _ierror, _context) =>
                           {
                               try
                               {
                                   const string query = @"UPDATE Mailboxes SET inPassword = password";
                                   return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                               }
                               catch (Exception ex)
                               {
                                   return _ierror.ExceptionError(_context, ex);
                               }
                           }
                       ),
                        new Actions.TableColumn.Column
                       (
                           "Mailboxes", "outServer", "[varchar] (1024)", false, null, "'--'",
                           (_item, _listBox, _ierror, _context) =>
                           {
                               try
                               {
                                   const string query = @"UPDATE Mailboxes SET outServer = smtpServer";
                                   return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                               }
                               catch (Exception ex)
                               {
                                   return _ierror.ExceptionError(_context, ex);
                               }
                           }
                       ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "outPort", "[int]", true, null, null,
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    // outPort, outUsername and outPassword are nullable with no
                                    // default. Rows with no legacy SMTP-auth values therefore keep
                                    // NULL here.
                                    const string query = @"UPDATE Mailboxes SET outPort = smtpAuthPort";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            }
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "outUsername", "[varchar] (128)", true, null, null,
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    const string query = @"UPDATE Mailboxes SET outUsername = smtpAuthName";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            }
                        ),
                        new Actions.TableColumn.Column
                       (
                           "Mailboxes", "outPassword", "[varchar] (128)", true, null, null,
                           (_item, _listBox, _ierror, _context) =>
                           {
                               try
                               {
                                   const string query = @"UPDATE Mailboxes SET outPassword = smtpAuthPassword";
                                   if (!_context.connection.NonQueryCommand(query, true, _ierror, _context))
                                       return false;

                                   // outPassword is the last column in the list that copies data.
                                   // Setting the flag here means it is raised only after every
                                   // earlier copy callback has returned true. A failure in any of
                                   // those callbacks makes the whole call return false first.
                                   didEWSUpdate = true;
                                   return true;
                               }
                               catch (Exception ex)
                               {
                                   return _ierror.ExceptionError(_context, ex);
                               }
                           }
                       ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "ewsAppID", "[varchar] (128)", true, null, null, null
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "ewsSecret", "[varchar] (128)", true, null, null, null
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "ewsTenantID", "[varchar] (128)", true, null, null, null
                        )
                    )
                )
                    return false;

                // Drops the legacy columns. This pass runs after the copy pass, so the values are
                // already in the new columns. If any copy failed, the method returned false before
                // reaching this pass, so nothing is dropped without having been copied first.
                if (
                    !Actions.TableColumn.DoUpdateTableColumn
                    (
                        "EWS Mailboxes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "useIMAP"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "useSSL"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "useSmtpAuth"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "popServer"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "portNumber"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "loginName"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "password"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "mailPopGuid"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "smtpServer"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "smtpAuthPort"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "smtpAuthName"
                        ),
                        new Actions.TableColumn.Column
                        (
                            "Mailboxes", "smtpAuthPassword"
                        )
                    )
                )
                    return false;

                // if we had to copy data to the new outPassword, we have to commit the old data.
                // we'll do this now, so that accidents won't invalidate our pop/smtp drops.
                // if we have to rebuild the pop constraints, issues might be seen in the GUI or upgrade log
                if (didEWSUpdate)
                {
                    // The caller's pending transaction is committed so that the copied data and
                    // the dropped columns become permanent before the constraint is added. If the
                    // constraint then fails, the migrated mailbox data is not lost with it.
                    if (!context.connection.CommitTransaction(ierror, context))
                        return false;

                    // inServer and inUsername only hold their final values once the copies above
                    // are committed. Adding the constraint earlier would check the '--'
                    // placeholders instead. Every row left at '--' in both columns would collide,
                    // and the ALTER would fail. Existing rows with the same server and user name
                    // will also make this ALTER fail.
                    const string uniqueConstraint = @"ALTER TABLE [dbo].[Mailboxes] ADD CONSTRAINT [U_Mailboxes_inServerinUsername] UNIQUE NONCLUSTERED ( [inServer] ASC, [inUsername] ASC )";
                    if (!context.connection.NonQueryCommand(uniqueConstraint, true, ierror, context))
                        return false;

                    // The transaction is reopened because the caller expects one to be pending
                    // when this method returns true, and it will commit it. Returning without
                    // reopening it would leave the caller committing a transaction that does not
                    // exist.
                    if (!context.connection.BeginTransaction(ierror, context))
                        return false;
                }


                #region STORED PROCEDURES

                // The Add procedure always writes 'pop' and 'smtp' with empty outbound
                // credentials. Other protocols, encryption flags and EWS values are set afterwards
                // through iServiceMailboxesModify. The generic type arguments must stay in step
                // with the parameter list, one for one.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "EWS Mailboxes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TProcedures.Procedure<IntStringID, String, Int32, String, String, String, Int32>
                        (
                            "iServiceMailboxesAdd", true, Parameters(
                                "@segmentID int",
                                "@inServer nvarchar(1024)",
                                "@inPort int",
                                "@inUsername nvarchar(128)",
                                "@inPassword nvarchar(128)",
                                "@outServer nvarchar(1024)",
                                "@outPort int"
                            ),
                            @"INSERT INTO Mailboxes(segmentID, inProtocol, inServer, inPort, inUsername, inPassword, outProtocol, outServer, outPort, outUsername, outPassword) VALUES(@segmentID, 'pop', @inServer, @inPort, @inUsername, @inPassword, 'smtp', @outServer, @outPort, '', '')
                    SELECT SCOPE_IDENTITY()"
                        ),
                        new TProcedures.Procedure<IntStringID>
                        (
                            "iServiceMailboxesGetByID", false,
                             Parameters(
                                "@mailboxID int"
                            ),
                            @"SELECT segmentID, enabled, displayName, replyTo, topicID, filterID, inProtocol, inServer, inPort, inEncrypt, inUsername, inPassword, outProtocol, outServer, outPort, outEncrypt, outUsername, outPassword, ewsAppID, ewsSecret, ewsTenantID FROM Mailboxes WHERE ID = @mailboxID
                    SELECT COUNT(1) FROM MailboxesUserErrors WHERE mailboxID = @mailboxID"
                        ),
                        new TProcedures.Procedure(
                            "iServiceMailboxesList",
                            false,
                            @"SELECT ID, inUsername, inServer, displayName, replyTo, segmentID FROM Mailboxes"
                        ),
                        new TProcedures.Procedure<IntStringID, String, String, IntStringID, IntStringID, String, String, Int32, Boolean, String, String, String, String, Int32, Boolean, String, String, String, String,String>
                        (
                            "iServiceMailboxesModify", true, Parameters(
                                "@mailboxID int",
                                "@displayName nvarchar(128)",
                                "@replyTo nvarchar(128)",
                                "@topicID int",
                                "@filterID int",
                                "@inProtocol nvarchar(32)",
                                "@inServer nvarchar(1024)",
                                "@inPort int",
                                "@inEncrypt bit",
                                "@inUsername nvarchar(128)",
                                "@inPassword nvarchar(128)",
                                "@outProtocol nvarchar(32)",
                                "@outServer nvarchar(1024)",
                                "@outPort int",
                                "@outEncrypt bit",
                                "@outUsername nvarchar(128)",
                                "@outPassword nvarchar(128)",
                                "@ewsAppID nvarchar(128)",
                                "@ewsSecret nvarchar(128)",
                                "@ewsTenantID nvarchar(128)"
                            ),
                            @"UPDATE Mailboxes SET displayName = @displayName, replyTo = @replyTo, topicID = @topicID, filterID = @filterID, inProtocol = @inProtocol, inServer = @inServer, inPort = @inPort, inEncrypt = @inEncrypt, inUsername = @inUsername, inPassword = @inPassword, outProtocol = @outProtocol, outServer = @outServer, outPort = @outPort, outEncrypt = @outEncrypt, outUsername = @outUsername, outPassword = @outPassword, ewsAppID = @ewsAppID, ewsSecret = @ewsSecret, ewsTenantID = @ewsTenantID WHERE ID = @mailboxID"
                        )
                    )
                )
                    return false;

                #endregion

                #region DELETE PROCEDURES

                // These two procedures read or write mailPopGuid, which is dropped above. They are
                // deleted so that no procedure is left referring to a column that no longer
                // exists.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProceduresDelete
                    (
                        "EWS Mailboxes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        @"iServiceMailboxesSmtpGuidSet",
                        @"iServiceMailboxesSmtpGuidGet"
                    )
                )
                    return false;

                #endregion

                // Returning true leaves the reopened transaction for the caller to commit.
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameSmtpOptimize;
        private static bool SmtpOptimize(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameSmtpOptimize);
            try
            {
                if (
                    !Actions.Indexes.DoUpdateIndexes
                    (
                        "SMTP optimization", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.Indexes.Index("SmtpOut", true, Columns("mailboxID"), "NCI_SmtpOut_mailboxID", true)
                    )
                )
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameSearchLimits;
        private static bool SearchLimits(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameSearchLimits);
            try
            {
                #region STORED PROCEDURES

                // Each search branch keeps at most 2500 distinct IDs, and each excludes IDs
                // already in #PartIDs. This stops earlier branches from being counted twice.
                // SearchProcedureBody is expected to create #access and #PartIDs.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Message Portal", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TProcedures.Procedure<String, Nullable<DateTime>, Nullable<DateTime>, Boolean>("iServiceInteractionsSearchBody", false,
                             Parameters(
                                "@search nvarchar(128)",
                                "@timeStart datetime",
                                "@timeEnd datetime",
                                "@combineResults bit"
                            ),
                            iService_Database_Procedures.SearchProcedureBody(
                                    "DISTINCT TOP 2500 b.interactionID",
                                    "InteractionsBodies b, Interactions i, Topics t, #access a",
                                    "i.ID",
                                    "i.timeStamp",
                                    "b.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND (b.type = 'plain' OR b.type = 'html') AND FREETEXT(b.data, @search) AND i.ID NOT IN (SELECT interactionID from #PartIDs)"
                                ) + "\r\n" +
                                iService_Database_Procedures.SearchProcedureBody(
                                    "DISTINCT TOP 2500 c.interactionID",
                                    "InteractionsCompositions c, Interactions i, Topics t, #access a, FilesText f",
                                    "i.ID",
                                    "i.timeStamp",
                                    "c.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND (c.bodyFileID = f.ID OR c.bodyHtmlFileID = f.ID) AND FREETEXT(f.data, @search) AND c.interactionID NOT IN (SELECT interactionID from #PartIDs)"
                                ) + "\r\n" +
                                iService_Database_Procedures.SearchProcedureBody(
                                    "DISTINCT TOP 2500 e.interactionID",
                                    "InteractionsEmailsBodiesDecoded e, Interactions i, Topics t, #access a, FilesText f",
                                    "i.ID",
                                    "i.timeStamp",
                                    "e.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND e.fileID = f.ID AND FREETEXT(f.data, @search) AND e.interactionID NOT IN (SELECT interactionID from #PartIDs)"
                                )
                        ),
                        new TProcedures.Procedure<String, Nullable<DateTime>, Nullable<DateTime>, Boolean>("iServiceInteractionsSearchNote", false,
                             Parameters(
                                "@search nvarchar(128)",
                                "@timeStart datetime",
                                "@timeEnd datetime",
                                "@combineResults bit"
                            ),
                            iService_Database_Procedures.SearchProcedureBody(
                                    "DISTINCT TOP 2500 b.interactionID",
                                    "InteractionsBodies b, Interactions i, Topics t, #access a",
                                    "i.ID",
                                    "i.timeStamp",
                                    "b.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND b.type = 'note' AND FREETEXT(b.data, @search) AND i.ID NOT IN (SELECT interactionID from #PartIDs)"
                                ) + "\r\n" +
                                iService_Database_Procedures.SearchProcedureBody(
                                    "DISTINCT TOP 2500 c.interactionID",
                                    "InteractionsCompositions c, Interactions i, Topics t, #access a, FilesText f",
                                    "i.ID",
                                    "i.timeStamp",
                                    "c.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND c.noteFileID = f.ID AND FREETEXT(f.data, @search) AND c.interactionID NOT IN (SELECT interactionID from #PartIDs)"
                                )
                        )
                    )
                )
                    return false;
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string namePropertyLength;
        private static bool PropertyLength(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePropertyLength);
            try
            {
                // Each widened column that appears in an index or unique constraint has a before
                // callback and an after callback. The before callback drops the index or
                // constraint, and the after callback recreates it. SQL Server does not allow
                // altering a column that an index depends on. The length of 450 nvarchar
                // characters is 900 bytes, which is the key size SQL Server accepts for an index
                // key on a single column.
                if
                (
                    !Actions.TableAlter.DoUpdateTableAlter
                    (
                        "Property value length", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.TableAlter.Column
                        (
                            "ContactsProperties", "propertyValue", "nvarchar", "450",
                            true,
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    // Only the index is dropped here. ContactsProperties has no
                                    // unique constraint over propertyValue in this step.
                                    const string query = @"DROP INDEX NCI_propertyValue ON ContactsProperties";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            },
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    const string query = @"CREATE NONCLUSTERED INDEX [NCI_propertyValue] ON [ContactsProperties] ([propertyValue])";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            }
                        ),
                        new Actions.TableAlter.Column
                        (
                            "ContactsPropertiesAudit", "propertyValue", "nvarchar", "450",
                            true
                        ),
                        new Actions.TableAlter.Column
                        (
                            "ContactPropertyDefinitions", "tenantDefaultValue", "nvarchar", "450",
                            true
                        ),
                        new Actions.TableAlter.Column
                        (
                            "InteractionsCasesProperties", "propertyValue", "nvarchar", "450",
                            true,
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    // The index and the unique constraint both include
                                    // propertyValue, so both must go before the ALTER. They are
                                    // sent as one batch, so a failure leaves the pair either both
                                    // dropped or both in place, depending on where the error
                                    // occurs.
                                    const string query = @"DROP INDEX NCI_InteractionsCasesProperties_propertyValue ON InteractionsCasesProperties
                                               ALTER TABLE [InteractionsCasesProperties] DROP CONSTRAINT U_InteractionsCasesProperties_threadID_propertyID_propertyValue_valueIndex";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            },
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    // These recreate the same names and column orders that were
                                    // dropped. If the two lists diverge, later steps that drop
                                    // these objects by name will fail. The unique constraint
                                    // covers four columns, and its key also counts against the
                                    // index key size limit. Values near 450 characters in such
                                    // rows can make the constraint creation fail.
                                    const string query = @"CREATE NONCLUSTERED INDEX [NCI_InteractionsCasesProperties_propertyValue] ON [InteractionsCasesProperties] ([propertyValue])
                                               ALTER TABLE [InteractionsCasesProperties] ADD CONSTRAINT [U_InteractionsCasesProperties_threadID_propertyID_propertyValue_valueIndex] UNIQUE NONCLUSTERED ( [threadID] ASC, [propertyID] ASC, [propertyValue] ASC, [valueIndex] ASC )";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            }
                        ),
                        new Actions.TableAlter.Column
                        (
                            "InteractionsCasesPropertiesAudit", "propertyValue", "nvarchar", "450",
                            true
                        ),
                        new Actions.TableAlter.Column
                        (
                            "InteractionsProperties", "propertyValue", "nvarchar", "450",
                            true,
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    const string query = @"DROP INDEX NCI_InteractionsProperties_propertyValue ON InteractionsProperties
                                               ALTER TABLE [InteractionsProperties] DROP CONSTRAINT U_InteractionsProperties_interactionID_propertyID_propertyValue_valueIndex";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            },
                            (_item, _listBox, _ierror, _context) =>
                            {
                                try
                                {
                                    const string query = @"CREATE NONCLUSTERED INDEX [NCI_InteractionsProperties_propertyValue] ON [InteractionsProperties] ([propertyValue])
                                               ALTER TABLE [InteractionsProperties] ADD CONSTRAINT [U_InteractionsProperties_interactionID_propertyID_propertyValue_valueIndex] UNIQUE NONCLUSTERED ( [interactionID] ASC, [propertyID] ASC, [propertyValue] ASC, [valueIndex] ASC )";
                                    return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                                }
                                catch (Exception ex)
                                {
                                    return _ierror.ExceptionError(_context, ex);
                                }
                            }
                        ),
                        new Actions.TableAlter.Column
                        (
                            "InteractionsPropertiesAudit", "propertyValue", "nvarchar", "450",
                            true
                        ),
                        new Actions.TableAlter.Column
                        (
                            "Skills", "propertyValue", "nvarchar", "450",
                            true
                        ),
                        new Actions.TableAlter.Column
                        (
                            "ServiceLevels", "interactionPropertyValue", "nvarchar", "450",
                            true
                        ),
                        new Actions.TableAlter.Column
                        (
                            "ServiceLevels", "contactPropertyValue", "nvarchar", "450",
                            true
                        ),
                        new Actions.TableAlter.Column
                        (
                            "InteractionsStatusAudit", "description", "nvarchar", "512",
                            true
                        )
                    )
                )
                    return false;

                // The functions now declare a return type of nvarchar(450) to match the widened
                // columns. @Result is declared as VARCHAR(900), so non-ASCII characters in a value
                // can be altered before it is returned.
                if
                (
                    !Actions.Functions.DoUpdateStoredFunctions
                    (
                        "Property value length", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TFunctions.Function<int, int>
                        (
                            "fn_GetCasePropertyValue",
                            false,
                            "nvarchar(450)",
                            Parameters(
                                "@interactionID int",
                                "@propertyID int"
                            ),
                            "BEGIN\r\n" +
                            "                      DECLARE @Result VARCHAR(900);\r\n" +
                            "\t\t\t  \r\n" +
                            "                      SELECT @Result = propertyValue \r\n" +
                            "\t\t\t\t\t  FROM InteractionsCasesProperties as ICP\r\n" +
                            "\t\t\t\t\t  INNER JOIN Interactions as I on I.threadRootID = ICP.threadID\r\n" +
                            "\t\t\t\t\t  WHERE ICP.propertyID = @propertyID and\r\n" +
                            "\t\t\t\t\t        I.ID = @interactionID  \r\n" +
                            "\r\n" +
                            "                      RETURN @Result\r\n" +
                            "                    END"
                        ),
                        new TFunctions.Function<int, string>
                        (
                            "fn_GetInteractionPropertyValue",
                            false,
                            "nvarchar(450)",
                            Parameters(
                                "@interactionID int",
                                "@Label nvarchar(128)"
                            ),
                            @"BEGIN
                      DECLARE @rootID INT;
                      DECLARE @rootValue VARCHAR(900);
                      DECLARE @childValue VARCHAR(900);
                      DECLARE @Result VARCHAR(900);

                      IF (
                          (
                            SELECT type
                            FROM Interactions
                            WHERE ID = @interactionID
                            ) IN (
                            [dbo].[fn_GetTypeID]('Find Answer'),
                            [dbo].[fn_GetTypeID]('Unsent Response')
                            )
                          )
                        RETURN @Result

                      IF (
                          (
                            SELECT type
                            FROM Interactions
                            WHERE ID = @interactionID
                            ) IN (
                            [dbo].[fn_GetTypeID]('Ask a Question'),
                            [dbo].[fn_GetTypeID]('Customer Email'),
                            [dbo].[fn_GetTypeID]('Private Email'),
                            [dbo].[fn_GetTypeID]('Ticket')
                            )
                          )
                        AND (
                          (
                            SELECT ThreadRoot.type
                            FROM Interactions AS I
                            INNER JOIN Interactions AS ThreadRoot ON I.threadRootID = ThreadRoot.ID
                            WHERE I.ID = @interactionID
                            ) IN (
                            [dbo].[fn_GetTypeID]('Ask a Question'),
                            [dbo].[fn_GetTypeID]('Customer Email'),
                            [dbo].[fn_GetTypeID]('Private Email'),
                            [dbo].[fn_GetTypeID]('Ticket')
                            )
                          )
                      BEGIN
                        SET @rootID = (
                            SELECT threadRootID
                            FROM Interactions
                            WHERE ID = @interactionID
                            )

                        SELECT @rootValue = IP.propertyValue
                        FROM InteractionsProperties AS IP
                        INNER JOIN InteractionSPropertyDefinitions AS IPD ON IP.propertyID = IPD.ID
                        WHERE IP.interactionID = @rootID
                          AND IPD.NAME = @Label
                          AND IP.valueIndex = 0
                      END

                      SELECT @childValue = IP.propertyValue
                      FROM InteractionsProperties AS IP
                      INNER JOIN InteractionSPropertyDefinitions AS IPD ON IP.propertyID = IPD.ID
                      WHERE IP.interactionID = @interactionID
                        AND IPD.NAME = @Label
                        AND IP.valueIndex = 0

                      SELECT @Result = COALESCE(@childValue, @rootValue);

                      RETURN @Result
                    END"
                        ),
                        new TFunctions.Function<int, string, string>
                        (
                            "fn_GetSpecificContactPropertyValue",
                            false,
                            "nvarchar(450)",
                            Parameters(
                                "@ContactID int",
                                "@Detail nvarchar(128)",
                                "@Label nvarchar(128)"
                            ),
                            @"BEGIN
                    DECLARE @Result VARCHAR(900);
                    SELECT
                    @Result = CP.propertyValue
                    FROM
                    ContactsProperties as CP,
                    ContactPropertyDefinitions as CPD
                    WHERE
                    CP.contactID = @ContactID
                    and CP.propertyID = CPD.ID
                    and CPD.name = @Label
                    and CP.valueDescription = @Detail
                    IF @Result IS NULL
                    SELECT @Result = ''
                    RETURN @Result
                    END"
                        ),
                        new TFunctions.Function<int, string>
                        (
                            "fn_GetContactPropertyValue",
                            false,
                            "nvarchar(450)",
                            Parameters(
                                "@ContactID int",
                                "@Label nvarchar(128)"
                            ),
                            "BEGIN\r\n" +
                            "                    DECLARE @Result VARCHAR(900);\r\n" +
                            "                    SELECT \r\n" +
                            @"                    @Result = CP.propertyValue
                    FROM
                    ContactsProperties as CP,
                    ContactPropertyDefinitions as CPD
                    WHERE
                    CP.contactID = @ContactID
                    and CP.propertyID = CPD.ID
                    and CPD.name = @Label
                    and CP.valueIndex = 0
                    IF @Result IS NULL
                        SELECT @Result = ''
                    RETURN @Result
                    END"
                        )
                    )
                )
                    return false;

                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Property value length", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TProcedures.Procedure<IntStringID, IntStringID, IntStringID, String, Boolean, Boolean, Boolean, Boolean, IntStringID, Boolean, Boolean, Boolean, String>
                        (
                            "iServiceContactPropertyDefinitionsModify", true, Parameters(
                                "@propertyID int",
                                "@valueAdditionalDetailID int",
                                "@valueContactPropertyDefinitionID int",
                                "@valueSpecialType nvarchar(128)",
                                "@isMultiLine bit",
                                "@isShared bit",
                                "@allowMultiple bit",
                                "@hasDescriptions bit",
                                "@descriptionAdditionalDetailID int",
                                "@isOwnerViewable bit",
                                "@isOwnerEditable bit",
                                "@isAgentSetting bit",
                                "@tenantDefaultValue nvarchar(450)"
                            ),
                            @"UPDATE ContactPropertyDefinitions SET isAgentSetting = @isAgentSetting, valueAdditionalDetailID = @valueAdditionalDetailID, valueContactPropertyDefinitionID = @valueContactPropertyDefinitionID, valueSpecialType = @valueSpecialType, isMultiLine = @isMultiLine, isShared = @isShared, allowMultiple = @allowMultiple, hasDescriptions = @hasDescriptions, descriptionAdditionalDetailID = @descriptionAdditionalDetailID, isOwnerViewable = @isOwnerViewable, isOwnerEditable = @isOwnerEditable, tenantDefaultValue = @tenantDefaultValue WHERE ID = @propertyID"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, Int32, DateTime, IntStringID, IntStringID, IntStringID, IntStringID, String, IntStringID>
                        (
                            "iServiceInteractionsCreate", true,
                            Parameters(
                                "@customerContactID int",
                                "@topicID int",
                                "@magic int",
                                "@timeStamp datetime",
                                "@statusID int",
                                "@typeID int",
                                "@assignedToContactID int",
                                "@modifierContactID int",
                                "@description nvarchar(512)",
                                "@descriptionCode int"
                            ),
                            true,
                            @"INSERT INTO Interactions(type, customerContactID, topicID, magic, timeStamp, statusID, assignedToContactID, lastToModifyContactID) VALUES(@typeID, @customerContactID, @topicID, @magic, @timeStamp, @statusID, @assignedToContactID, @modifierContactID)
                    DECLARE @interactionID int
                    SELECT @interactionID = ID FROM Interactions WHERE magic = @magic
                    INSERT INTO InteractionsStatusAudit(interactionID, timeStamp, modifierContactID, assignedToContactID, statusID, topicID, description, descriptionCode) VALUES(@interactionID, @timeStamp, @modifierContactID, @assignedToContactID, @statusID, @topicID, @description, @descriptionCode)
                    SELECT @interactionID"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, String>
                        (
                            "iServiceInteractionsPropertiesFindOldest", false, Parameters(
                                "@interactionID int",
                                "@propertyID int",
                                "@value nvarchar(450)"
                            ),
                            @";WITH properties (interactionID) AS
                    (
                    SELECT ip.interactionID
                    FROM InteractionsProperties as ip
                    WHERE ip.interactionID < @interactionID
                    AND ip.propertyID = @propertyID
                    AND ip.propertyValue = @value
                    UNION ALL
                    SELECT icp.threadID
                    FROM InteractionsCasesProperties as icp
                    WHERE icp.threadID < @interactionID
                    AND icp.propertyID = @propertyID
                    AND icp.propertyValue = @value
                    )--properties
                    SELECT TOP 1 interactionID from properties
                    ORDER BY interactionID ASC"
                        ),
                        new TProcedures.Procedure<IntStringID, String, IntStringID, String>
                        (
                            "iServiceSkillsModify", true, Parameters(
                                "@skillID int",
                                "@name nvarchar(128)",
                                "@propertyID int",
                                "@propertyValue nvarchar(450)"
                            ),
                            @"UPDATE Skills SET name = @name, propertyID = @propertyID, propertyValue = @propertyValue WHERE ID = @skillID"
                        ),
                        new TProcedures.Procedure<IntStringID, String, IntStringID, String, IntStringID, String, Int32>
                        (
                            "iServiceServiceLevelsModify", true, Parameters(
                                "@serviceLevelID int",
                                "@name nvarchar(128)",
                                "@interactionPropertyID int",
                                "@interactionPropertyValue nvarchar(450)",
                                "@contactPropertyID int",
                                "@contactPropertyValue nvarchar(450)",
                                "@minutes int"
                            ),
                            @"UPDATE ServiceLevels SET name = @name, interactionPropertyID = @interactionPropertyID, interactionPropertyValue = @interactionPropertyValue, contactPropertyID = @contactPropertyID, contactPropertyValue = @contactPropertyValue, minutes = @minutes WHERE ID = @serviceLevelID"
                        ),
                        new TProcedures.Procedure<IntStringID, String, Boolean>(
                            "iServiceContactsPropertiesSearch",false,
                            Parameters(
                                "@propertyID int",
                                "@search nvarchar(450)",
                                "@combineResults bit"
                            ),
                            iService_Database_Procedures.ContactSearchProcedureBody(
                                "DISTINCT cp.contactID",
                                "ContactsProperties cp, ContactsSegments cs, #access a",
                                "cp.contactID",
                                "cp.contactID = cs.contactID AND cs.segmentID = a.segmentID AND cp.propertyID = @propertyID AND cp.propertyValue LIKE @search"
                            )
                        ),
                        new TProcedures.Procedure<IntStringID, String, Boolean>(
                            "iServiceContactsPropertiesNotSearch",false,
                            Parameters(
                                "@propertyID int",
                                "@search nvarchar(450)",
                                "@combineResults bit"
                            ),
                            iService_Database_Procedures.ContactSearchProcedureBody(
                                "DISTINCT c.ID",
                                "Contacts c, ContactsSegments cs, #access a",
                                "c.ID",
                                "c.ID = cs.contactID AND cs.segmentID = a.segmentID AND c.ID NOT IN (SELECT cp.contactID FROM ContactsProperties cp WHERE cp.propertyID = @propertyID AND cp.propertyValue LIKE @search)"
                            )
                        ),
                        new TProcedures.Procedure<String, Boolean>(
                            "iServiceContactsPropertiesSearchAll", false,
                            Parameters(
                                "@search nvarchar(450)",
                                "@combineResults bit"
                            ),
                            iService_Database_Procedures.ContactSearchProcedureBody(
                                "DISTINCT cp.contactID",
                                "ContactsProperties cp, ContactsSegments cs, #access a",
                                "cp.contactID",
                                "cp.contactID = cs.contactID AND cs.segmentID = a.segmentID AND cp.propertyValue LIKE @search"
                            )
                        ),
                        new TProcedures.Procedure<String, Nullable<DateTime>, Nullable<DateTime>, Boolean>
                        (
                            "iServiceInteractionsPropertiesSearchAll",false,
                            Parameters(
                                "@search nvarchar(450)",
                                "@timeStart datetime",
                                "@timeEnd datetime",
                                "@combineResults bit"
                            ),
                            iService_Database_Procedures.SearchProcedureBody(
                                "DISTINCT i.ID",
                                "InteractionsProperties ip, Interactions i, Topics t, #access a",
                                "i.ID",
                                "i.timeStamp",
                                "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.ID = ip.interactionID AND ip.propertyValue LIKE @search"
                            ) + "\r\n" +
                            iService_Database_Procedures.SearchProcedureBody(
                                "DISTINCT i.ID",
                                "InteractionsCasesProperties cp, Interactions i, Topics t, #access a",
                                "i.ID",
                                "i.timeStamp",
                                "i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.threadRootID = cp.threadID OR (i.threadRootID IS NULL AND i.ID = cp.threadID)) AND cp.propertyValue LIKE @search"
                            )
                        ),
                        new TProcedures.Procedure<IntStringID, String, Nullable<DateTime>, Nullable<DateTime>, Boolean>
                        (
                            "iServiceInteractionsPropertiesSearch",false,
                            Parameters(
                                "@propertyID int",
                                "@search nvarchar(450)",
                                "@timeStart datetime",
                                "@timeEnd datetime",
                                "@combineResults bit"
                            ),
                            iService_Database_Procedures.SearchProcedureBody(
                                "DISTINCT i.ID",
                                "InteractionsProperties ip, Interactions i, Topics t, #access a",
                                "i.ID",
                                "i.timeStamp",
                                "i.topicID = t.ID AND t.segmentID = a.segmentID AND i.ID = ip.interactionID AND ip.propertyID = @propertyID AND ip.propertyValue LIKE @search"
                            ) + "\r\n" +
                            iService_Database_Procedures.SearchProcedureBody(
                                "DISTINCT i.ID",
                                "InteractionsCasesProperties cp, Interactions i, Topics t, #access a",
                                "i.ID",
                                "i.timeStamp",
                                "i.topicID = t.ID AND t.segmentID = a.segmentID AND (i.threadRootID = cp.threadID OR (i.threadRootID IS NULL AND i.ID = cp.threadID)) AND cp.propertyID = @propertyID AND cp.propertyValue LIKE @search"
                            )
                        )
                    )
                )
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameAgentEmailAdmin;
        private static bool AgentEmailAdmin(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAgentEmailAdmin);
            try
            {
                #region AccessRights
                if
                (
                    !Actions.AccessRight.DoUpdateAccessRight
                    (
                        "Agent Email Admin access right", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        context.tenant.accessRights.rightTabAdminAgentEmail
                    )
                )
                    return false;
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string namePropertyTypes;
        private static bool PropertyTypes(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePropertyTypes);
            try
            {
                // The new datetime2 columns are nullable with no default, so existing rows get
                // NULL and no data is copied.
                if
                (
                    !Actions.TableColumn.DoUpdateTableColumn
                    (
                        "DateTime Property Type", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.TableColumn.Column
                        (
                            "ContactsProperties", "propertyDateTime", "[datetime2]",
                            true, null, null, null
                        ),
                        new Actions.TableColumn.Column
                        (
                            "ContactsPropertiesAudit", "propertyDateTime", "[datetime2]",
                            true, null, null, null
                        ),
                        new Actions.TableColumn.Column
                        (
                            "InteractionsCasesProperties", "propertyDateTime", "[datetime2]",
                            true, null, null, null
                        ),
                        new Actions.TableColumn.Column
                        (
                            "InteractionsCasesPropertiesAudit", "propertyDateTime", "[datetime2]",
                            true, null, null, null
                        ),
                        new Actions.TableColumn.Column
                        (
                            "InteractionsProperties", "propertyDateTime", "[datetime2]",
                            true, null, null, null
                        ),
                        new Actions.TableColumn.Column
                        (
                            "InteractionsPropertiesAudit", "propertyDateTime", "[datetime2]",
                            true, null, null, null
                        )
                    )
                )
                    return false;

                #region STORED PROCEDURES

                // These procedures are redefined to read and write propertyDatetime. The column
                // pass above must have run first, or creating them would fail against the missing
                // column. The order of the parameters must match the generic types, which use
                // nullable types for the optional typed values.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "DateTime Property Type", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TProcedures.Procedure<IntStringID, IntStringID, String, DateTime?, DateTime?, Int32?, Decimal?, String, Int32>
                        (
                            "iServiceContactsPropertiesAdd", true, Parameters(
                                "@contactID int",
                                "@propertyID int",
                                "@value nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@description nvarchar(128)",
                                "@valueIndex int"
                            ),
                            @"INSERT INTO ContactsProperties(contactID, propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, valueIndex) VALUES(@contactID, @propertyID, @value, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @description, @valueIndex)"
                        ),
                        new TProcedures.Procedure<IntStringID>
                        (
                            "iServiceContactsPropertiesGetForContact",false,
                            Parameters(
                                 "@contactID int"
                            ),
                            @"SELECT propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription FROM ContactsProperties WHERE contactID = @contactID ORDER BY propertyID, valueIndex"
                        ),
                        new TProcedures.Procedure<DateTime,IntStringID, IntStringID, IntStringID, String, String, DateTime?, DateTime?, Int32?, Decimal?, String, Boolean, String>
                        (
                            "iServiceContactsPropertiesAuditAdd", true, Parameters(
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@contactID int",
                                "@propertyID int",
                                "@specialField nvarchar(32)",
                                "@propertyValue nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@valueDescription nvarchar(128)",
                                "@created bit",
                                "@description nvarchar(256)"
                            ),
                            @"INSERT INTO ContactsPropertiesAudit(timeStamp, modifierContactID, contactID, propertyID, specialField, created, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, description) VALUES(@timeStamp, @modifierContactID, @contactID, @propertyID, @specialField, @created, @propertyValue, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @valueDescription, @description)"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID>
                        (
                            "iServiceInteractionsHistoryThreads", false, Parameters(
                                "@agentID int",
                                "@contactID int"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #access (segmentID) SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID AND i.ID = i.threadRootID
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Interactions r, Topics t, #access a WHERE i.ID <> i.responseToID AND i.responseToID = r.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID AND i.customerContactID <> r.customerContactID
                    DELETE FROM #AllIDs WHERE dbo.fn_ThreadRootForOwner(interactionID) <> interactionID

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
                        ),
                        new TProcedures.Procedure<IntStringID>(
                            "iServiceInteractionsHistoryChildren", false, Parameters(
                                "@interactionID int"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #AllIDs(interactionID) VALUES(@interactionID)
                    DECLARE @count int
                    WHILE 1 = 1 BEGIN
                        SET @count = (SELECT COUNT(1) FROM #AllIDs)
                        INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i WHERE i.responseToID IN (SELECT interactionID FROM #AllIDs) AND i.ID NOT IN (SELECT interactionID FROM #AllIDs)
                        IF @count = (SELECT COUNT(1) FROM #AllIDs) BREAK
                    END
                    DELETE FROM #AllIDs WHERE interactionID = @interactionID

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID>
                        (
                            "iServiceInteractionsMyAccountThreads",false,
                            Parameters(
                                "@contactID int",
                                "@statusSent int",
                                "@statusSentWaiting int",
                                "@statusPublicNote int",
                                "@statusPrivateNote int"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #access (segmentID) SELECT s.segmentID FROM ContactsSegments s WHERE s.contactID = @contactID AND (s.segmentID NOT IN (SELECT segmentID FROM #access))

                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID AND i.ID = i.threadRootID
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Interactions r, Topics t, #access a WHERE i.ID <> i.responseToID AND i.responseToID = r.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID AND i.customerContactID <> r.customerContactID
                    DELETE FROM #AllIDs WHERE dbo.fn_ThreadRootForOwner(interactionID) <> interactionID
                    EXEC iService_SubMyAccountFilter @statusSent, @statusSentWaiting, @statusPublicNote, @statusPrivateNote

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID>
                        (
                            "iServiceInteractionsMyAccountAll",false,
                            Parameters(
                                "@contactID int",
                                "@statusSent int",
                                "@statusSentWaiting int",
                                "@statusPublicNote int",
                                "@statusPrivateNote int"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #access (segmentID) SELECT s.segmentID FROM ContactsSegments s WHERE s.contactID = @contactID AND (s.segmentID NOT IN (SELECT segmentID FROM #access))

                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = @contactID
                    EXEC iService_SubMyAccountFilter @statusSent, @statusSentWaiting, @statusPublicNote, @statusPrivateNote

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID>(
                            "iServiceInteractionsMyAccountChildren",false,
                            Parameters(
                                "@interactionID int",
                                "@statusSent int",
                                "@statusSentWaiting int",
                                "@statusPublicNote int",
                                "@statusPrivateNote int"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )

                    INSERT INTO #AllIDs(interactionID) VALUES(@interactionID)
                    DECLARE @count int
                    DECLARE @contactID int
                    SELECT @contactID = customerContactID FROM Interactions WHERE ID = @interactionID
                    WHILE 1 = 1 BEGIN
                        SET @count = (SELECT COUNT(1) FROM #AllIDs)
                        INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i WHERE i.customerContactID = @contactID AND i.responseToID IN (SELECT interactionID FROM #AllIDs) AND i.ID NOT IN (SELECT interactionID FROM #AllIDs)
                        IF @count = (SELECT COUNT(1) FROM #AllIDs) BREAK
                    END
                    DELETE FROM #AllIDs WHERE interactionID = @interactionID
                    EXEC iService_SubMyAccountFilter @statusSent, @statusSentWaiting, @statusPublicNote, @statusPrivateNote

                    SELECT i.ID, i.responseToID, i.threadRootID, i.statusID, i.customerContactID, i.timeStamp, i.type, i.resolvedTime
                        FROM Interactions i, #AllIDs a WHERE i.ID = a.interactionID
                    SELECT r.interactionID, t.tag FROM #AllIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT a.interactionID, c.subject FROM InteractionsCompositions c, #AllIDs a WHERE c.interactionID = a.interactionID
                    SELECT a.interactionID, e.subject FROM InteractionsEmails e, #AllIDs a WHERE e.interactionID = a.interactionID

                    --interaction property data
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, InteractionsProperties p WHERE a.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT a.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #AllIDs a, Interactions i, InteractionsCasesProperties p WHERE a.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #AllIDs
                    DROP TABLE #access"
                        ),
                        new TProcedures.Procedure<IntStringID>
                        (
                            "iServiceInteractionsCasesGet", false, Parameters(
                                "@threadID int"
                            ),
                            @"SELECT p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM InteractionsCasesProperties p WHERE p.threadID = @threadID ORDER BY p.propertyID, p.valueIndex"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, String, DateTime?, DateTime?, Int32?, Decimal?, String, Int32>
                        (
                            "iServiceInteractionsCasesPropertiesAdd", true, Parameters(
                                "@threadID int",
                                "@propertyID int",
                                "@value nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@description nvarchar(128)",
                                "@valueIndex int"
                            ),
                            @"INSERT INTO InteractionsCasesProperties(threadID, propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, valueIndex) VALUES(@threadID, @propertyID, @value, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @description, @valueIndex)"
                        ),
                        new TProcedures.Procedure<DateTime, IntStringID, IntStringID, IntStringID, String, DateTime?, DateTime?, Int32?, Decimal?, String, Boolean, String>
                        (
                            "iServiceInteractionsCasesPropertiesAuditAdd", true, Parameters(
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@threadID int",
                                "@propertyID int",
                                "@propertyValue nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@valueDescription nvarchar(128)",
                                "@created bit",
                                "@description nvarchar(256)"
                            ),
                            @"INSERT INTO InteractionsCasesPropertiesAudit(timeStamp, modifierContactID, threadID, propertyID, created, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, description) VALUES(@timeStamp, @modifierContactID, @threadID, @propertyID, @created, @propertyValue, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @valueDescription, @description)"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, String, DateTime?, DateTime?, Int32?, Decimal?, String, Int32>
                        (
                            "iServiceInteractionsPropertiesAdd", true, Parameters(
                                "@interactionID int",
                                "@propertyID int",
                                "@value nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@description nvarchar(128)",
                                "@valueIndex int"
                            ),
                            @"INSERT INTO InteractionsProperties(interactionID, propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, valueIndex) VALUES(@interactionID, @propertyID, @value, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @description, @valueIndex)"
                        ),
                        new TProcedures.Procedure<IntStringID>
                        (
                            "iServiceInteractionsPropertiesGetForInteraction",false,
                            Parameters(
                                 "@interactionID int"
                            ),
                            @"SELECT propertyID, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription FROM InteractionsProperties WHERE interactionID = @interactionID ORDER BY propertyID, valueIndex"
                        ),
                        new TProcedures.Procedure<DateTime, IntStringID, IntStringID, IntStringID, String, DateTime?, DateTime?, Int32?, Decimal?, String, Boolean, String>
                        (
                            "iServiceInteractionsPropertiesAuditAdd", true, Parameters(
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@interactionID int",
                                "@propertyID int",
                                "@propertyValue nvarchar(450)",
                                "@propertyDate datetime",
                                "@propertyDatetime datetime2",
                                "@propertyInt int",
                                "@propertyNumber decimal(28,10)",
                                "@valueDescription nvarchar(128)",
                                "@created bit",
                                "@description nvarchar(256)"
                            ),
                            @"INSERT INTO InteractionsPropertiesAudit(timeStamp, modifierContactID, interactionID, propertyID, created, propertyValue, propertyDate, propertyDatetime, propertyInt, propertyNumber, valueDescription, description) VALUES(@timeStamp, @modifierContactID, @interactionID, @propertyID, @created, @propertyValue, @propertyDate, @propertyDatetime, @propertyInt, @propertyNumber, @valueDescription, @description)"
                        ),
                        new TProcedures.Procedure
                        (
                            "iService_SubInteractionSearchResults", false,
                            @"CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
                        ),
                        new TProcedures.Procedure<IntStringID>
                        (
                            "iServiceInteractionsSearchCompleteInbox",false,
                            Parameters(
                                "@agentID int"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )
                    CREATE TABLE #haveskills ( [skillID] [int] )

                    ----- copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    ----- copied from/modified iServiceInteractionsSearchInbox
                    INSERT INTO #AllIDs (interactionID) SELECT DISTINCT i.ID FROM Interactions i WHERE i.assignedToContactID = @agentID

                    -----copied from/modified iService_SubInteractionSearchAnd
                    SELECT COUNT(1) FROM #AllIDs

                    ----- copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, IntStringID>
                        (
                            "iServiceInteractionsSearchCompleteManageMessage", false,
                             Parameters(
                                "@agentID int",
                                "@statusID1 int",
                                "@statusID2 int"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )
                    CREATE TABLE #haveskills ( [skillID] [int] )

                    ----- copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    ----- copied from/modified iServiceInteractionsSearchStatus
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID1
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID2

                    ----- copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, IntStringID, IntStringID>
                        (
                            "iServiceInteractionsSearchCompleteManageMessage8", false,
                            Parameters(
                                "@agentID int",
                                "@statusID1 int",
                                "@statusID2 int",
                                "@statusID3 int"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )
                    CREATE TABLE #haveskills ( [skillID] [int] )

                    ----- copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    ----- copied from/modified iServiceInteractionsSearchStatus
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID1
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID2
                    INSERT INTO #AllIDs (interactionID) SELECT i.ID FROM Interactions i, Topics t, #access a WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.statusID = @statusID3

                    ----- copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
                        ),
                        new TProcedures.Procedure<IntStringID, String, String, String>
                        (
                            "iServiceInteractionsSearchCompleteOwnersNotes", false,
                            Parameters(
                                "@agentID int",
                                "@ownerLogin nvarchar(128)",
                                "@typeName1 nvarchar(128)",
                                "@typeName2 nvarchar(128)"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )

                    --copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    --copied from iServiceInteractionsSearchOwnerLogin
                    INSERT INTO #PartIDs (interactionID) SELECT DISTINCT i.ID FROM Interactions i, Topics t, #access a, ContactsLogins l WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = l.contactID AND l.name LIKE @ownerLogin

                    --copied from iService_SubInteractionSearchAnd
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs
                    DELETE FROM #PartIDs

                    --copied from iServiceInteractionsSearchType
                    INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM #AllIDs _, Interactions i, Topics t, #access a, InteractionTypes it WHERE _.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.type = it.ID AND it.name = @typeName1

                    --copied from iServiceInteractionsSearchType
                    INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM #AllIDs _, Interactions i, Topics t, #access a, InteractionTypes it WHERE _.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.type = it.ID AND it.name = @typeName2

                    --copied from iService_SubInteractionSearchAnd
                    DELETE FROM #AllIDs
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs
                    DELETE FROM #PartIDs

                    --copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
                        ),
                        new TProcedures.Procedure<IntStringID, String, String, String, IntStringID, String>
                        (
                            "iServiceInteractionsSearchCompleteOwnersNotesRead", false,
                            Parameters(
                                "@agentID int",
                                "@ownerLogin nvarchar(128)",
                                "@typeName1 nvarchar(128)",
                                "@typeName2 nvarchar(128)",
                                "@propertyID int",
                                "@propertyValue nvarchar(450)"
                            ),
                            @"CREATE TABLE #access ( [segmentID] [int] )
                    CREATE TABLE #AllIDs ( [interactionID] [int] )
                    CREATE TABLE #PartIDs ( [interactionID] [int] )

                    --copied from iService_SubComputeAccess
                    INSERT INTO #access (segmentID) 
                    SELECT segmentID FROM dbo.fn_ComputeAgentSegmentAccess(@agentID)

                    --copied from iServiceInteractionsSearchOwnerLogin
                    INSERT INTO #PartIDs (interactionID) SELECT DISTINCT i.ID FROM Interactions i, Topics t, #access a, ContactsLogins l WHERE i.topicID = t.ID AND t.segmentID = a.segmentID AND i.customerContactID = l.contactID AND l.name LIKE @ownerLogin

                    --copied from iService_SubInteractionSearchAnd
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs
                    DELETE FROM #PartIDs

                    --copied from iServiceInteractionsSearchType
                    INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM #AllIDs _, Interactions i, Topics t, #access a, InteractionTypes it WHERE _.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.type = it.ID AND it.name = @typeName1

                    --copied from iServiceInteractionsSearchType
                    INSERT INTO #PartIDs (interactionID) SELECT i.ID FROM #AllIDs _, Interactions i, Topics t, #access a, InteractionTypes it WHERE _.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND i.type = it.ID AND it.name = @typeName2

                    --copied from iService_SubInteractionSearchAnd
                    DELETE FROM #AllIDs
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs
                    DELETE FROM #PartIDs

                    --copied from iServiceInteractionsPropertiesSearch
                    INSERT INTO #PartIDs (interactionID) SELECT DISTINCT ip.interactionID FROM #AllIDs _, InteractionsProperties ip, Interactions i, Topics t, #access a WHERE _.interactionID = i.ID AND ip.interactionID = i.ID AND i.topicID = t.ID AND t.segmentID = a.segmentID AND ip.propertyID = @propertyID AND ip.propertyValue LIKE @propertyValue

                    --copied from iService_SubInteractionSearchAnd
                    DELETE FROM #AllIDs
                    INSERT INTO #AllIDs (interactionID) SELECT interactionID FROM #PartIDs

                    --copied from iService_SubInteractionSearchResults
                    CREATE TABLE #ResultIDs ( [interactionID] [int] )
                    INSERT INTO #ResultIDs (interactionID) SELECT DISTINCT TOP 2500 i.interactionID FROM #AllIDs i ORDER BY i.interactionID DESC

                    SELECT r.interactionID, i.timeStamp, i.statusID, i.topicID, i.type, i.customerContactID, i.assignedToContactID, i.resolvedByContactID, i.resolvedTime, t.segmentID, i.threadRootID FROM #ResultIDs r, Interactions i, Topics t WHERE r.interactionID = i.ID AND i.topicID = t.ID
                    SELECT r.interactionID, t.tag FROM #ResultIDs r, InteractionsTags t WHERE r.interactionID = t.interactionID
                    SELECT r.interactionID, e.subject, e.fromAddress FROM #ResultIDs r, InteractionsEmails e WHERE r.interactionID = e.interactionID
                    SELECT r.interactionID, c.subject FROM #ResultIDs r, InteractionsCompositions c WHERE r.interactionID = c.interactionID
                    SELECT r.interactionID, q.fromEmail FROM #ResultIDs r, InteractionsQuestions q WHERE r.interactionID = q.interactionID

                    CREATE TABLE #ContactIDs ( [contactID] [int] )
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.customerContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.resolvedByContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.resolvedByContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    INSERT INTO #ContactIDs (contactID) SELECT DISTINCT i.assignedToContactID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID AND i.assignedToContactID NOT IN (SELECT contactID FROM #ContactIDs)
                    CREATE TABLE #ReturnIDs ( [contactID] [int] )
                    INSERT INTO #ReturnIDs (contactID) SELECT DISTINCT contactID FROM #ContactIDs
                    SELECT i.contactID, l.name, l.type FROM #ReturnIDs i, ContactsLogins l WHERE i.contactID = l.contactID
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'First Name'
                    SELECT i.contactID, p.propertyValue FROM #ReturnIDs i, ContactsProperties p, ContactPropertyDefinitions d WHERE i.contactID = p.contactID AND p.propertyID = d.ID AND d.name = 'Last Name'
                    DROP TABLE #ReturnIDs
                    DROP TABLE #ContactIDs

                    CREATE TABLE #TopicIDs ( [topicID] [int] )
                    INSERT INTO #TopicIDs (topicID) SELECT DISTINCT i.topicID FROM #ResultIDs r, Interactions i WHERE i.ID = r.interactionID
                    SELECT t.ID, t.name FROM #TopicIDs i, Topics t WHERE t.ID = i.topicID
                    DROP TABLE #TopicIDs

                    --find answers data.
                    SELECT a.interactionID, a.viewCount, a.ratingCount1, a.ratingCount2, a.ratingCount3, a.ratingCount4, a.ratingCount5, a.isPublic FROM #ResultIDs i, InteractionsFindAnswers a WHERE i.interactionID = a.interactionID

                    --forward external data
                    SELECT e.interactionID FROM #ResultIDs i, InteractionsForwardExternal e WHERE i.interactionID = e.interactionID

                    --chat data
                    SELECT c.interactionID, c.startTime FROM #ResultIDs i, InteractionsChats c WHERE i.interactionID = c.interactionID

                    --interaction property data
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, InteractionsProperties p WHERE r.interactionID = p.interactionID ORDER BY p.interactionID, p.propertyID, p.valueIndex
                    SELECT r.interactionID, p.propertyID, p.propertyValue, p.propertyDate, p.propertyDatetime, p.propertyInt, p.propertyNumber, p.valueDescription FROM #ResultIDs r, Interactions i, InteractionsCasesProperties p WHERE r.interactionID = i.ID AND (i.ID = p.threadID OR i.threadRootID = p.threadID) ORDER BY p.threadID, p.propertyID, p.valueIndex

                    DROP TABLE #ResultIDs
                    exec iService_SubInteractionSearchResultsCleanup"
                        )
                    )
                )
                    return false;

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameForwardExternal;
        private static bool ForwardExternal(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameForwardExternal);
            try
            {
                #region STORED PROCEDURES

                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Forward External", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TProcedures.Procedure<IntStringID,String>
                        (
                            "iServiceInteractionsForwardExternalCreate", true, Parameters(
                                "@interactionID int",
                                "@guid nvarchar(128)"
                            ),
                            @"DECLARE @old nvarchar(128)
                    SELECT TOP 1 @old = guid FROM InteractionsForwardExternal WHERE interactionID = @interactionID
                    IF @old IS NOT NULL SELECT @old
                    ELSE BEGIN
                        INSERT INTO InteractionsForwardExternal(interactionID, guid) VALUES(@interactionID, @guid)
                        SELECT @guid
                    END"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID, DateTime, IntStringID, String, IntStringID>
                        (
                            "iServiceInteractionsSetStatus", true, Parameters(
                                "@interactionID int",
                                "@topicID int",
                                "@statusID int",
                                "@typeID int",
                                "@assignedToContactID int",
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@description nvarchar(512)",
                                "@descriptionCode int"
                            ),
                            @"IF (SELECT COUNT(1) FROM Interactions i WHERE i.ID = @interactionID AND i.topicID = @topicID AND (i.assignedToContactID = @assignedToContactID OR (i.assignedToContactID IS NULL AND @assignedToContactID IS NULL)) AND i.statusID = @statusID) = 0
                    BEGIN
                        INSERT INTO InteractionsStatusAudit(interactionID, timeStamp, modifierContactID, topicID, assignedToContactID, statusID, description, descriptionCode) VALUES(@interactionID, @timeStamp, @modifierContactID, @topicID, @assignedToContactID, @statusID, @description, @descriptionCode)
                    END
                    UPDATE Interactions SET topicID = @topicID, statusID = @statusID, type = @typeID, assignedToContactID = @assignedToContactID, lastToModifyContactID = @modifierContactID WHERE ID = @interactionID"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID, DateTime, IntStringID, IntStringID, String, IntStringID>
                        (
                            "iServiceInteractionsSetStatusResolved", true, Parameters(
                                "@interactionID int",
                                "@topicID int",
                                "@statusID int",
                                "@typeID int",
                                "@assignedToContactID int",
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@resolvedByInteractionID int",
                                "@description nvarchar(512)",
                                "@descriptionCode int"
                            ),
                            @"IF (SELECT COUNT(1) FROM Interactions i WHERE ID = @interactionID AND topicID = @topicID AND (i.assignedToContactID = @assignedToContactID OR (i.assignedToContactID IS NULL AND @assignedToContactID IS NULL)) AND statusID = @statusID) = 0
                        INSERT INTO InteractionsStatusAudit(interactionID, timeStamp, modifierContactID, topicID, assignedToContactID, statusID, description, descriptionCode) VALUES(@interactionID, @timeStamp, @modifierContactID, @topicID, @assignedToContactID, @statusID, @description, @descriptionCode)
                    UPDATE Interactions SET resolvedTime = @timeStamp, resolvedByContactID = @modifierContactID, resolvedByInteractionID = @resolvedByInteractionID, topicID = @topicID, statusID = @statusID, type = @typeID, assignedToContactID = @assignedToContactID, lastToModifyContactID = @modifierContactID WHERE ID = @interactionID"
                        ),
                        new TProcedures.Procedure<IntStringID, IntStringID, IntStringID, IntStringID, IntStringID, DateTime, IntStringID, IntStringID, String, IntStringID>
                        (
                            "iServiceInteractionsSetStatusApproved", true, Parameters(
                                "@interactionID int",
                                "@topicID int",
                                "@statusID int",
                                "@typeID int",
                                "@assignedToContactID int",
                                "@timeStamp datetime",
                                "@modifierContactID int",
                                "@resolvedByInteractionID int",
                                "@description nvarchar(512)",
                                "@descriptionCode int"
                            ),
                            @"IF (SELECT COUNT(1) FROM Interactions i WHERE ID = @interactionID AND topicID = @topicID AND (i.assignedToContactID = @assignedToContactID OR (i.assignedToContactID IS NULL AND @assignedToContactID IS NULL)) AND statusID = @statusID) = 0
                        INSERT INTO InteractionsStatusAudit(interactionID, timeStamp, modifierContactID, topicID, assignedToContactID, statusID, description, descriptionCode) VALUES(@interactionID, @timeStamp, @modifierContactID, @topicID, @assignedToContactID, @statusID, @description, @descriptionCode)
                    UPDATE Interactions SET approvedByContactID = @modifierContactID, resolvedByInteractionID = @resolvedByInteractionID, topicID = @topicID, statusID = @statusID, type = @typeID, assignedToContactID = @assignedToContactID, lastToModifyContactID = @modifierContactID WHERE ID = @interactionID"
                        )
                    )
                )
                    return false;
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameDeletionAudit;
        private static bool DeletionAudit(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDeletionAudit);
            try
            {
                #region TABLES

                // The DeletionAudit table is created only when it is absent. The column step that
                // follows makes objectSegment nullable on databases that already have the table.
                if
                (
                    !Actions.TableAdd.DoUpdateTableAdd
                    (
                        "Deletion audit", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Build_Tables.Table
                        (
                                "DeletionAudit", Build_Tables.Fields(
                                    "[ID] [int] IDENTITY(1, 1) NOT NULL",
                                    "[timeStamp] [datetime2] NOT NULL",
                                    "[modifierContactID] [int] NULL",
                                    "[objectID] [int] NOT NULL",
                                    "[objectType] [nvarchar] (32) NOT NULL",
                                    "[objectSegment] [nvarchar] (128) NOT NULL",
                                    "[objectDescription] [nvarchar] (512) NULL",
                                    "[description] [nvarchar] (512) NULL"
                                ),
                                Build_Tables.Constraints(
                                    @"CONSTRAINT [U_DeletionAudit_objectIDobjectType] UNIQUE NONCLUSTERED ([objectID], [objectType])"
                                ),
                                Build_Tables.ForeignKeys(
                                    new Build_Tables.Table.ForeignKeyConstraint("FK_DeletionAudit_modifierContactID", "modifierContactID", "Contacts", "ID")
                                )
                        )
                    )
                )
                    return false;
                if
                (
                    !Actions.TableColumn.DoUpdateTableColumn
                    (
                        "Deletion audit", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                           new Actions.TableColumn.Column
                           (
                               "DeletionAudit", "objectSegment", "[nvarchar] (128)", true, null, null, null
                           )
                    )
                )
                    return false;

                #endregion

                #region STORED PROCEDURES

                // The @timeStamp parameter is datetime2 here to match the column, unlike the other
                // audit procedures, which take datetime.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Deletion audit", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TProcedures.Procedure<DateTime, IntStringID, IntStringID, String, String, String, String>
                        (
                            "iServiceDeletionAuditAdd", true, Parameters(
                                "@timeStamp datetime2",
                                "@modifierContactID int",
                                "@objectID int",
                                "@objectType nvarchar(32)",
                                "@objectSegment nvarchar(128)",
                                "@objectDescription nvarchar(512)",
                                "@description nvarchar(512)"
                            ),
                            @"INSERT INTO DeletionAudit(timeStamp, modifierContactID, objectID, objectType, objectSegment, objectDescription, description) VALUES(@timeStamp, @modifierContactID, @objectID, @objectType, @objectSegment, @objectDescription, @description)"
                        )
                    )
                )
                    return false;

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameDeadlockFixes;
        private static bool DeadlockFixes(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDeadlockFixes);
            try
            {
                #region STORED PROCEDURES

                // Rows are touched only when the computed minutes differ, which reduces the number
                // of rows locked. The index on threadRootID and statusID that follows supports
                // this WHERE clause.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Deadlock fixes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TProcedures.Procedure<IntStringID, IntStringID>
                        (
                            "iServiceServiceLevelsUpdateCase", true, Parameters(
                                "@threadID int",
                                "@statusID int"
                            ),
                            @"UPDATE Interactions SET priorityMinutes = [dbo].fn_InteractionServiceLevelMinutes(ID) WHERE threadRootID = @threadID AND statusID = @statusID AND priorityMinutes <> [dbo].fn_InteractionServiceLevelMinutes(ID)"
                        )
                    )
                )
                    return false;

                #endregion

                #region INDEXES

                if
                (
                    !Actions.Indexes.DoUpdateIndexes
                    (
                        "Deadlock fixes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.Indexes.Index("Interactions", true, Columns("threadRootID", "statusID"), "NCI_Interactions_threadRootID_statusID", true)
                    )
                )
                    return false;

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameTopicDeletion;
        private static bool TopicDeletion(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameTopicDeletion);
            try
            {
                #region INDEXES

                // The index on topicID lets deletes against Topics look up the audit rows that
                // refer to a topic without scanning the whole table.
                if
                (
                    !Actions.Indexes.DoUpdateIndexes
                    (
                        "Topic deletion", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.Indexes.Index("InteractionsStatusAudit", true, Columns("topicID"), "NCI_InteractionsStatusAudit_topicID", true)
                    )
                )
                    return false;

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameConfigurationAPI;
        private static bool ConfigurationAPI(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameConfigurationAPI);
            try
            {
                #region TABLES

                // Databases that already have the table get the application column added with
                // 'agentapp' filling the existing rows. The unique constraint is then swapped to
                // include application. The drop must run before the add, or the old narrower
                // constraint would still block rows that share a name and website but differ in
                // application.
                if
                (
                    !Actions.TableAdd.DoUpdateTableAdd
                    (
                        "Configuration API", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Build_Tables.Table
                        (
                                "Configuration", Build_Tables.Fields(
                                    "[name] [nvarchar] (256) NOT NULL",
                                    "[application] [nvarchar] (256) NOT NULL",
                                    "[websiteID] [int] NULL",
                                    "[json] [nvarchar] (max) NOT NULL"
                                ),
                                Build_Tables.Constraints(
                                    @"CONSTRAINT [U_Configuration_nameWebsiteID] UNIQUE NONCLUSTERED ([name], [application], [websiteID])"
                                ),
                                Build_Tables.ForeignKeys(
                                        new Build_Tables.Table.ForeignKeyConstraint("FK_Configuration_websiteID", "websiteID", "Websites", "ID")
                                )
                        )
                    )
                )
                    return false;
                if
                (
                    !Actions.TableColumn.DoUpdateTableColumn
                    (
                        "Configuration API", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.TableColumn.Column
                       (
                           "Configuration", "application", "[nvarchar] (256)", false, null, "'agentapp'", null
                       )
                    )
                )
                    return false;

                #endregion

                #region Remove unique constraint to replace with optional one

                if
                (
                    !Actions.UniqueRemove.DoUpdateUniqueRemove
                    (
                        "Configuration API", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.UniqueRemove.Constraint(){ tableName = "Configuration", constraintName = "U_Configuration_nameWebsiteID" }
                    )
                )
                    return false;

                #endregion

                #region Create unique constraint

                if
                (
                    !Actions.UniqueAdd.DoUpdateUniqueAdd
                    (
                        "Configuration API", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Actions.UniqueAdd.Constraint("Configuration", "U_Configuration_nameApplicationWebsiteID", "[name], [application], [websiteID]")
                    )
                )
                    return false;

                #endregion

                #region STORED PROCEDURES

                if
                 (
                     !Actions.Procedures.DoUpdateStoredProcedures
                     (
                         "Configuration API", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                         new TProcedures.Procedure<IntStringID, String>
                         (
                             "iServiceConfigurationForWebsite", false, Parameters(
                                  "@websiteID int",
                                  "@application nvarchar(256)"
                             ),
                             @"SELECT name, websiteID, json FROM Configuration WHERE (websiteID = @websiteID OR websiteID IS NULL) AND application = @application"
                          ),
                         new TProcedures.Procedure<String, String>
                         (
                             "iServiceConfigurationForName", false, Parameters(
                     "@name nvarchar(256)",
                                  "@application nvarchar(256)"
                             ),
                             @"SELECT name, websiteID, json FROM Configuration WHERE name = @name AND application = @application"
                         ),
                         new TProcedures.Procedure<String, IntStringID, String>
                         (
                             "iServiceConfigurationGet", false, Parameters(
                     "@name nvarchar(256)",
                                 "@websiteID int",
                                 "@application nvarchar(256)"
                             ),
                             @"SELECT name, websiteID, json FROM Configuration WHERE @name = name AND (websiteID IS NULL OR websiteID = @websiteID) AND application = @application"
                         ),
                         new TProcedures.Procedure<String, IntStringID, String, String>
                         (
                             "iServiceConfigurationSave", false, Parameters(
                         "@name nvarchar(256)",
                                 "@websiteID int",
                                  "@application nvarchar(256)",
                                  "@json nvarchar(max)"
                             ),
                             "IF (SELECT COUNT(1) FROM Configuration WHERE @name = name AND @application = application AND (websiteID IS NULL AND @websiteID IS NULL OR websiteID = @websiteID)) > 0\r\n" +
                             @"                        UPDATE Configuration SET json = @json WHERE name = @name AND application = @application AND (websiteID IS NULL AND @websiteID IS NULL OR websiteID = @websiteID)
                    ELSE
                        INSERT INTO Configuration(name, websiteID, application, json) VALUES(@name, @websiteID, @application, @json)"
                         )
                     )
                 )
                    return false;

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameInteractionPurge;
        private static bool InteractionPurge(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameInteractionPurge);
            try
            {
                #region Tables

                if
                (
                    !Actions.TableAdd.DoUpdateTableAdd
                    (
                        "Interaction purge", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Build_Tables.Table
                        (
                                "InteractionsPurgeAudit", Build_Tables.Fields(
                                    "[ID] [int] IDENTITY (1, 1) NOT NULL",
                                    "[day] [datetime2] NOT NULL",
                                    "[time] [datetime2] NULL",
                                    "[count] [int] NOT NULL",
                                    "[interactionID] [int] NOT NULL"
                                ),
                                Build_Tables.Constraints(
                                    "CONSTRAINT [PK_InteractionsPurgeAudit] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
                                ),
                                Build_Tables.ForeignKeys(),
                                Build_Tables.Indexes(
                                       new Build_Tables.Table.Index(true, Columns("day"), "NCI_InteractionsPurgeAudit_day")
                                )
                        )
                    )
                )
                    return false;

                #endregion

                #region STORED PROCEDURES

                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Interaction purge", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TProcedures.Procedure<DateTime, IntStringID>
                        (
                            "iServiceInteractionsSearchPurge", false, Parameters(
                            "@timeCutoff datetime",
                                "@typeExclude int"
                            ),
                            @"SELECT i.ID, i.timeStamp FROM Interactions i WHERE i.timeStamp < @timeCutoff AND i.type <> @typeExclude"
                        ),
                        new TProcedures.Procedure<IntStringID>
                        (
                            "iServiceInteractionsDelete", true, Parameters(
                            "@ID int"
                            ),
                            @" --Disown dependency in any child interactions
                    DECLARE @parentOfDeleted int
                    SELECT @parentOfDeleted = responseToID FROM Interactions WHERE ID = @ID
                    UPDATE Interactions SET responseToID = @parentOfDeleted WHERE responseToID = @ID
                    DECLARE @rootOfDeleted int
                    SELECT @rootOfDeleted = threadRootID FROM Interactions WHERE ID = @ID
                    UPDATE Interactions SET threadRootID = @rootOfDeleted WHERE threadRootID = @ID
                    IF (SELECT COUNT (1) FROM Interactions WHERE (responseToID = @ID OR threadRootID = @ID) AND ID <> @ID) > 0
                    BEGIN
                        DECLARE @newParent int
                        SELECT TOP 1 @newParent = ID FROM Interactions WHERE (threadRootID = @ID OR responseToID = @ID) AND ID <> @ID ORDER BY ID
                        UPDATE Interactions SET responseToID = @newParent WHERE responseToID = @ID
                        UPDATE Interactions SET threadRootID = @newParent WHERE threadRootID = @ID
                        DELETE FROM InteractionsCasesProperties WHERE threadID = @newParent
                        DELETE FROM InteractionsCasesPropertiesAudit WHERE threadID = @newParent
                        UPDATE InteractionsCasesProperties SET threadID = @newParent WHERE threadID = @ID
                        UPDATE InteractionsCasesPropertiesAudit SET threadID = @newParent WHERE threadID = @ID
                    END

                    --RawMessages,RawMessagesFragments,FilesRawMessages deleted through db CASCADE of FilesRawMessage
                    DELETE FRM FROM FilesRawMessages AS FRM
                                INNER JOIN RawMessages AS RM ON FRM.ID=RM.textFileID
                                INNER JOIN InteractionsEmails AS IE ON RM.ID=IE.rawMessageID
                            WHERE IE.interactionID = @ID
                                       
                    --Delete the other references to Interaction
                    DELETE FROM InteractionsFindAnswers WHERE interactionID = @ID
                    DELETE FROM InteractionsFindAnswersFeedback WHERE interactionID = @ID
                    DELETE FROM InteractionsAttachments WHERE interactionID = @ID
                    DELETE FROM SmtpOut WHERE ID IN (SELECT smtpMessageID FROM InteractionsResponses WHERE interactionID = @ID)
                    DELETE FROM InteractionsCompositions WHERE interactionID = @ID
                    DELETE FROM InteractionsEmails WHERE interactionID = @ID
                    DELETE FROM InteractionsEmailsBodiesDecoded WHERE interactionID = @ID
                    DELETE FROM InteractionsBodies WHERE interactionID = @ID
                    DELETE FROM InteractionsForwardExternal WHERE interactionID = @ID
                    DELETE FROM InteractionsProperties WHERE interactionID = @ID
                    DELETE FROM InteractionsPropertiesAudit WHERE interactionID = @ID
                    DELETE FROM InteractionsCasesProperties WHERE threadID = @ID
                    DELETE FROM InteractionsCasesPropertiesAudit WHERE threadID = @ID
                    DELETE FROM InteractionsQuestions WHERE interactionID = @ID
                    DELETE FROM InteractionsResponses WHERE interactionID = @ID
                    DELETE FROM InteractionsStatusAudit WHERE interactionID = @ID
                    DELETE FROM InteractionsChats WHERE interactionID = @ID
                    DELETE FROM InteractionsTags WHERE interactionID = @ID
                    DELETE FROM MassMailingClicks WHERE linkID IN (SELECT ID FROM MassMailingLinks WHERE interactionID = @ID)
                    DELETE FROM MassMailingLinks WHERE interactionID = @ID
                    UPDATE MassMailing SET articleID = null WHERE articleID = @ID
                    UPDATE MassMailingOut SET interactionID = null WHERE interactionID = @ID
                    UPDATE SmtpOut SET interactionIDAttachments = NULL WHERE interactionIDAttachments = @ID
                    UPDATE Interactions SET resolvedByInteractionID = NULL WHERE resolvedByInteractionID = @ID
                    DELETE FROM Interactions WHERE ID = @ID"
                        ),
                        new TProcedures.Procedure<DateTime, DateTime, Int32, IntStringID>
                        (
                            "iServiceInteractionsPurgeAuditMinute", true, Parameters(
                                "@day datetime2",
                                "@time datetime2",
                                "@count int",
                                "@interactionID int"
                            ),
                            @"INSERT INTO InteractionsPurgeAudit(day, time, count, interactionID) VALUES(@day, @time, @count, @interactionID)"
                        ),
                        new TProcedures.Procedure<DateTime>
                        (
                            "iServiceInteractionsPurgeAuditOld", false, Parameters(
                                "@day datetime2"
                            ),
                            @"SELECT day, count, interactionID FROM InteractionsPurgeAudit WHERE day <> @day AND time IS NOT NULL"
                        ),
                        new TProcedures.Procedure<DateTime, Int32, IntStringID>
                        (
                            "iServiceInteractionsPurgeAuditDay", true, Parameters(
                                "@day datetime2",
                                "@count int",
                                "@interactionID int"
                            ),
                            @"INSERT INTO InteractionsPurgeAudit(day, count, interactionID) VALUES(@day, @count, @interactionID)
                    DELETE FROM InteractionsPurgeAudit WHERE day = @day AND time IS NOT NULL"
                        ),
                        new TProcedures.Procedure
                        (
                            "iServiceFilesFindOrphans", false,
                            @"SELECT ID FROM Files WHERE ID NOT IN (SELECT fileID FROM InteractionsAttachments WHERE fileID IS NOT NULL)"
                        ),
                        new TProcedures.Procedure<IntStringID>
                        (
                            "iServiceFilesDelete", false, Parameters(
                                "@fileID int"
                            ),
                            @"DELETE FROM Files WHERE ID = @fileID"
                        )
                    )
                )
                    return false;

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameAPIForms;
        private static bool APIForms(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAPIForms);
            try
            {
                #region STORED PROCEDURES

                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "API Forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new TProcedures.Procedure<IntStringID>
                        (
                            "iServiceAlertsConditionsClear", true, Parameters(
                                "@alertID int"
                            ),
                            "CREATE TABLE #List (unansweredID INT)\r\n" +
                            @"                    INSERT INTO #List (unansweredID) SELECT conditionUnansweredID FROM AlertsConditions WHERE ownerAlertID = @alertID
                    DELETE FROM AlertsConditions WHERE ownerAlertID = @alertID
                    DELETE FROM AlertsConditionsUnansweredTopics WHERE conditionUnansweredID IN (SELECT unansweredID FROM #List)
                    DELETE FROM AlertsConditionsUnanswered WHERE ID IN (SELECT unansweredID FROM #List)"
                        ),
                        new TProcedures.Procedure<IntStringID>
                        (
                            "iServiceAlertsDelete", false, Parameters(
                                "@alertID int"
                            ),
                            @"EXEC iServiceAlertsConditionsClear @alertID
                    DELETE FROM Alerts WHERE ID = @alertID
                    EXEC iServiceActionsCleanup"
                        )
                    )
                )
                    return false;

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        private static string nameDoUpdates;
        public static bool DoUpdates(ref Int32 version, Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDoUpdates);
            try
            {
                // Databases already past version 30 skip this step. Every change below is detected
                // and applied one by one, so a database at exactly 30 still runs through them all.
                if (version > 30)
                    return true;

                // A database below 30 is expected to lack these changes. Finding them missing is
                // then normal, so detect-and-fail is relaxed to no-detect. A database at exactly
                // 30 keeps detect-and-fail, so any missing change there is reported.
                if (version < 30 && Form1.UpdateAction.DetectAndFail == action)
                    action = Form1.UpdateAction.NoDetect;

                // The order of the steps matters. MailboxEWS commits and reopens the caller's
                // transaction part way through, so every step before it belongs to an earlier
                // transaction than the steps after it.
                if (!MailboxEWS(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!SearchLimits(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!PropertyLength(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!SmtpOptimize(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!AgentEmailAdmin(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!PropertyTypes(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!ForwardExternal(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!DeletionAudit(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!DeadlockFixes(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!TopicDeletion(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!ConfigurationAPI(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!InteractionPurge(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!APIForms(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }
    }
}
