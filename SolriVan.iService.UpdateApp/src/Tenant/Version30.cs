/*
 * Applies, or checks for, the tenant database changes grouped under version 30: new and widened
 * columns, new tables, indexes, unique constraints, one access right, and refreshed or removed
 * stored procedures and functions. DoUpdates, the only public entry, returns at once above version
 * 30 and otherwise runs thirteen private steps in a fixed order, stopping at the first that
 * returns false. Each step wraps the caller's Context, describes its changes as values and hands
 * them to Actions helpers, passing the progress index and haveUpdates flag by reference.
 * Exceptions become the result of ierror.ExceptionError. Only MailboxEWS commits and begins
 * transactions itself.
 */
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
    /// <summary>
    /// Every member is static, so no instance is needed and each name field below is a single slot
    /// shared by all calls of its method.
    /// </summary>
    public class Version30 : VersionUtil
    {
        /// <summary>
        /// Handed by reference to the Context constructor at the start of MailboxEWS and used
        /// nowhere else in this class; each of the other name fields follows the same pattern for
        /// its own method.
        /// </summary>
        private static string nameMailboxEWS;

        /// <summary>
        /// Moves mailbox settings to a new set of columns in ordered stages: add the new in/out
        /// columns with callbacks that copy from the old ones, name the old columns in a second
        /// call, refresh four mailbox procedures, then pass two procedure names to the delete
        /// helper. Between the column stages and the procedures, if the last copy ran, it commits,
        /// adds a unique constraint on (inServer, inUsername) and opens a fresh transaction. Any
        /// false result stops the method with false, so the later stages are skipped.
        /// </summary>
        private static bool MailboxEWS(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            // The commit, the constraint statement and the begin further down all run on this
            // wrapped context's connection.
            Context context = new Context(caller, ref nameMailboxEWS);

            // Currently, we assume that the caller has a transaction pending which will be committed if we return true
            // so we don't need to worry about transactions.  However, if we have to support just an occasional piece
            // of functionality using the detected-and-updated pattern, then we might have to support our own
            // transactions too, and not return the second time around if we detected an update and performed it the
            // first time around.
            try
            {
                // Captured by the outPassword callback, which sets it only after its UPDATE
                // succeeds; because the lambda captures the variable itself, that assignment is
                // visible to the check after the second column call. It stays false whenever that
                // callback does not run.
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
                                   // Only rows with useIMAP = 1 are touched: a mailbox with
                                   // useIMAP = 1 gets 'imap', while one with useIMAP = 0 keeps
                                   // whatever inProtocol it already has.
                                   const string query = @"UPDATE Mailboxes SET inProtocol = 'imap' WHERE useIMAP = 1";
                                   // NonQueryCommand's boolean result becomes the callback's
                                   // result, so a failed UPDATE reaches the helper as false.
                                   return _context.connection.NonQueryCommand(query, true, _ierror, _context);
                               }
                               catch (Exception ex)
                               {
                                   // The exception is caught inside the callback, so the helper
                                   // receives the result of ExceptionError as an ordinary return
                                   // value instead of the exception reaching the outer catch of
                                   // MailboxEWS.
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
                                   // Same pattern as inProtocol: only rows with useSmtpAuth = 1
                                   // become 'smtpauth', and the rest are not changed by this
                                   // statement.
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
                                    // No WHERE clause, so every row is copied: a row with useSSL =
                                    // 0 gets inEncrypt = 0 and one with useSSL = 1 gets 1.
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
                                    // Takes its value from useSmtpAuth for every row; for example
                                    // a row with useSmtpAuth = 1 gets outEncrypt = 1.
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
                                    // Each remaining callback copies one old column into its new
                                    // counterpart for all rows: popServer to inServer, portNumber
                                    // to inPort, loginName to inUsername, password to inPassword,
                                    // smtpServer to outServer, smtpAuthPort to outPort and
                                    // smtpAuthName to outUsername.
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
                                   // This is the last column with a copy callback, and it is the
                                   // only place that sets didEWSUpdate.
                                   const string query = @"UPDATE Mailboxes SET outPassword = smtpAuthPassword";
                                   // On a false result the callback returns before setting the
                                   // flag, so a failed copy here leaves the commit-and-constraint
                                   // stage unrun.
                                   if (!_context.connection.NonQueryCommand(query, true, _ierror, _context))
                                       return false;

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

                // Names the old mailbox columns under the same label, giving only table and
                // column. Eleven of these twelve are the sources read by the callbacks of the
                // previous call (mailPopGuid is read by none of them), so keep this call after
                // that one while those callbacks read them.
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
                    // Commits the caller's pending transaction, including the copied mailbox data,
                    // ahead of the schema change below; if the commit fails, false is returned and
                    // the constraint is not attempted.
                    if (!context.connection.CommitTransaction(ierror, context))
                        return false;

                    // Runs between the commit and the begin, so it executes outside any
                    // transaction opened here. Adding a UNIQUE constraint fails when existing rows
                    // repeat a pair: two mailboxes both with inServer 'host' and inUsername 'user'
                    // make this statement fail, and the method then returns false through
                    // NonQueryCommand's result or the outer catch.
                    const string uniqueConstraint = @"ALTER TABLE [dbo].[Mailboxes] ADD CONSTRAINT [U_Mailboxes_inServerinUsername] UNIQUE NONCLUSTERED ( [inServer] ASC, [inUsername] ASC )";
                    if (!context.connection.NonQueryCommand(uniqueConstraint, true, ierror, context))
                        return false;

                    // Reopens a transaction before continuing, since the caller commits a pending
                    // transaction when this method returns true; the procedure updates below then
                    // run inside it.
                    if (!context.connection.BeginTransaction(ierror, context))
                        return false;
                }


                #region STORED PROCEDURES

                // The four mailbox procedures are refreshed only after both column stages and,
                // when it ran, the constraint stage have succeeded; any false before this line
                // returns without reaching them.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "EWS Mailboxes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Shared.iService.Database.Procedures.iServiceMailboxesAdd,
                        Shared.iService.Database.Procedures.iServiceMailboxesGetByID,
                        Shared.iService.Database.Procedures.iServiceMailboxesList,
                        Shared.iService.Database.Procedures.iServiceMailboxesModify
                    )
                )
                    return false;

                #endregion

                #region DELETE PROCEDURES

                // Unlike the procedure objects passed above, these two are given only as name
                // strings.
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

                // Reached only when every stage returned true, whether or not the constraint stage
                // ran.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception thrown outside the callbacks, from the helpers or the connection
                // calls, ends here, and the result of ExceptionError becomes the method's result.
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Name slot for the Context created in SmtpOptimize.
        /// </summary>
        private static string nameSmtpOptimize;
        /// <summary>
        /// Describes one index, NCI_SmtpOut_mailboxID, on SmtpOut.mailboxID and passes it to the
        /// index helper; it returns true only if that helper does.
        /// </summary>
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

        /// <summary>
        /// Name slot for the Context created in SearchLimits.
        /// </summary>
        private static string nameSearchLimits;
        /// <summary>
        /// Refreshes the body and note search procedures under the label 'Message Portal', which
        /// differs from the method name; it adds no tables, columns or indexes.
        /// </summary>
        private static bool SearchLimits(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameSearchLimits);
            try
            {
                #region STORED PROCEDURES

                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Message Portal", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Shared.iService.Database.Procedures.iServiceInteractionsSearchBody,
                        Shared.iService.Database.Procedures.iServiceInteractionsSearchNote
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

        /// <summary>
        /// Name slot for the Context created in PropertyLength.
        /// </summary>
        private static string namePropertyLength;
        /// <summary>
        /// Widens property value columns to nvarchar(450) across the contact, case, interaction,
        /// skill and service level tables, and InteractionsStatusAudit.description to
        /// nvarchar(512), then refreshes four functions and ten procedures. The order is fixed:
        /// columns first, then functions, then procedures, and a false from any helper stops the
        /// rest.
        /// </summary>
        private static bool PropertyLength(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePropertyLength);
            try
            {
                // At nvarchar's two bytes per character, 450 characters come to 900 bytes, and 512
                // to 1024 bytes for the status audit description. Each column given two callbacks
                // has an index or constraint on it; the first callback removes it and the second
                // recreates it with the same name and column list, so anything added to one
                // callback of a pair must be added to the other too.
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
                                    // Drops the index on ContactsProperties.propertyValue; the
                                    // partner callback recreates NCI_propertyValue on that same
                                    // single column.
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
                                    // Two statements in one command text: the index is dropped
                                    // first, then the unique constraint over (threadID,
                                    // propertyID, propertyValue, valueIndex). Both include
                                    // propertyValue, and SQL Server will not alter a column an
                                    // index depends on; the recreate callback restores both in the
                                    // same order.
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
                                    // Recreates the index and then the unique constraint; the
                                    // constraint fails to add if any two rows share the same
                                    // thread, property, value and valueIndex, and that failure
                                    // comes back as this callback's result either way.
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
                                    // Same drop pair as for InteractionsCasesProperties, with
                                    // interactionID in place of threadID in the unique constraint.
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

                // The four property value functions are refreshed only after every column change
                // above has succeeded.
                if
                (
                    !Actions.Functions.DoUpdateStoredFunctions
                    (
                        "Property value length", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Shared.iService.Database.Functions.fn_GetCasePropertyValue,
                        Shared.iService.Database.Functions.fn_GetInteractionPropertyValue,
                        Shared.iService.Database.Functions.fn_GetSpecificContactPropertyValue,
                        Shared.iService.Database.Functions.fn_GetContactPropertyValue
                    )
                )
                    return false;

                // Ten procedures follow the functions under the same label; a false from the
                // functions helper returns before any of them is reached.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Property value length", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Shared.iService.Database.Procedures.iServiceContactPropertyDefinitionsModify,
                        Shared.iService.Database.Procedures.iServiceInteractionsCreate,
                        Shared.iService.Database.Procedures.iServiceInteractionsPropertiesFindOldest,
                        Shared.iService.Database.Procedures.iServiceSkillsModify,
                        Shared.iService.Database.Procedures.iServiceServiceLevelsModify,
                        Shared.iService.Database.Procedures.iServiceContactsPropertiesSearch,
                        Shared.iService.Database.Procedures.iServiceContactsPropertiesNotSearch,
                        Shared.iService.Database.Procedures.iServiceContactsPropertiesSearchAll,
                        Shared.iService.Database.Procedures.iServiceInteractionsPropertiesSearchAll,
                        Shared.iService.Database.Procedures.iServiceInteractionsPropertiesSearch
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

        /// <summary>
        /// Name slot for the Context created in AgentEmailAdmin.
        /// </summary>
        private static string nameAgentEmailAdmin;
        /// <summary>
        /// Adds one access right, read from the tenant's access rights on this method's own
        /// context, through the access right helper. Reading context.tenant happens inside the try,
        /// so a failure there is reported through ierror like any other.
        /// </summary>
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

        /// <summary>
        /// Name slot for the Context created in PropertyTypes.
        /// </summary>
        private static string namePropertyTypes;
        /// <summary>
        /// Adds a datetime2 column propertyDateTime to the contact, case and interaction property
        /// tables and to each one's audit table, six columns in all, and then refreshes twenty
        /// procedures.
        /// </summary>
        private static bool PropertyTypes(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref namePropertyTypes);
            try
            {
                // All six columns go through one helper call with identical arguments apart from
                // the table name, and none has a callback, so no existing data is copied into them
                // by this step.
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

                // Runs only after the column call has succeeded.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "DateTime Property Type", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Shared.iService.Database.Procedures.iServiceContactsPropertiesAdd,
                        Shared.iService.Database.Procedures.iServiceContactsPropertiesGetForContact,
                        Shared.iService.Database.Procedures.iServiceContactsPropertiesAuditAdd,
                        Shared.iService.Database.Procedures.iServiceInteractionsHistoryThreads,
                        Shared.iService.Database.Procedures.iServiceInteractionsHistoryChildren,
                        Shared.iService.Database.Procedures.iServiceInteractionsMyAccountThreads,
                        Shared.iService.Database.Procedures.iServiceInteractionsMyAccountAll,
                        Shared.iService.Database.Procedures.iServiceInteractionsMyAccountChildren,
                        Shared.iService.Database.Procedures.iServiceInteractionsCasesGet,
                        Shared.iService.Database.Procedures.iServiceInteractionsCasesPropertiesAdd,
                        Shared.iService.Database.Procedures.iServiceInteractionsCasesPropertiesAuditAdd,
                        Shared.iService.Database.Procedures.iServiceInteractionsPropertiesAdd,
                        Shared.iService.Database.Procedures.iServiceInteractionsPropertiesGetForInteraction,
                        Shared.iService.Database.Procedures.iServiceInteractionsPropertiesAuditAdd,
                        Shared.iService.Database.Procedures.iService_SubInteractionSearchResults,
                        Shared.iService.Database.Procedures.iServiceInteractionsSearchCompleteInbox,
                        Shared.iService.Database.Procedures.iServiceInteractionsSearchCompleteManageMessage,
                        Shared.iService.Database.Procedures.iServiceInteractionsSearchCompleteManageMessage8,
                        Shared.iService.Database.Procedures.iServiceInteractionsSearchCompleteOwnersNotes,
                        Shared.iService.Database.Procedures.iServiceInteractionsSearchCompleteOwnersNotesRead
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

        /// <summary>
        /// Name slot for the Context created in ForwardExternal.
        /// </summary>
        private static string nameForwardExternal;
        /// <summary>
        /// Refreshes four interaction procedures under the 'Forward External' label and adds no
        /// schema objects of its own.
        /// </summary>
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
                        Shared.iService.Database.Procedures.iServiceInteractionsForwardExternalCreate,
                        Shared.iService.Database.Procedures.iServiceInteractionsSetStatus,
                        Shared.iService.Database.Procedures.iServiceInteractionsSetStatusResolved,
                        Shared.iService.Database.Procedures.iServiceInteractionsSetStatusApproved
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

        /// <summary>
        /// Name slot for the Context created in DeletionAudit.
        /// </summary>
        private static string nameDeletionAudit;
        /// <summary>
        /// Creates the DeletionAudit table, lists its objectSegment column in a separate call, then
        /// refreshes iServiceDeletionAuditAdd, each stage running only if the one before returned
        /// true.
        /// </summary>
        private static bool DeletionAudit(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDeletionAudit);
            try
            {
                #region TABLES

                // The unique constraint allows one row per object ID and type: a second row for ID
                // 7 with the same objectType is rejected, while ID 7 under another type is
                // accepted. modifierContactID is nullable and, when set, must match a Contacts.ID
                // through the foreign key.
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
                // objectSegment is already in the table definition above; this entry names the
                // same column and type again under the same label.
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

                // Never reached if either table step returns false.
                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Deletion audit", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Shared.iService.Database.Procedures.iServiceDeletionAuditAdd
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

        /// <summary>
        /// Name slot for the Context created in DeadlockFixes.
        /// </summary>
        private static string nameDeadlockFixes;
        /// <summary>
        /// Refreshes iServiceServiceLevelsUpdateCase and then adds a two-column index on
        /// Interactions (threadRootID, statusID); the procedure comes first, and a false there
        /// skips the index.
        /// </summary>
        private static bool DeadlockFixes(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDeadlockFixes);
            try
            {
                #region STORED PROCEDURES

                if
                (
                    !Actions.Procedures.DoUpdateStoredProcedures
                    (
                        "Deadlock fixes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Shared.iService.Database.Procedures.iServiceServiceLevelsUpdateCase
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

        /// <summary>
        /// Name slot for the Context created in TopicDeletion.
        /// </summary>
        private static string nameTopicDeletion;
        /// <summary>
        /// Adds a single index on InteractionsStatusAudit.topicID and nothing else.
        /// </summary>
        private static bool TopicDeletion(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameTopicDeletion);
            try
            {
                #region INDEXES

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

        /// <summary>
        /// Name slot for the Context created in ConfigurationAPI.
        /// </summary>
        private static string nameConfigurationAPI;
        /// <summary>
        /// Builds the Configuration table, lists its application column, replaces the unique
        /// constraint U_Configuration_nameWebsiteID with U_Configuration_nameApplicationWebsiteID,
        /// and refreshes four configuration procedures, in that order.
        /// </summary>
        private static bool ConfigurationAPI(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameConfigurationAPI);
            try
            {
                #region TABLES

                // The table as created already carries application, a foreign key from websiteID
                // to Websites.ID, and a unique constraint over (name, application, websiteID)
                // under its older name, which the next steps remove and add again under a new
                // name.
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
                // Has to come before the new constraint below, which lists [application]; creating
                // a constraint on a column that does not exist fails.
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

                // Removes the constraint by the name the table definition above gives it; its
                // replacement follows in the next step.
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

                // In SQL Server a unique constraint treats NULLs as equal, so with websiteID NULL
                // only one row may exist per name and application: two rows ('theme', 'agentapp',
                // NULL) clash, while the same pair with websiteID 1 and websiteID 2 does not.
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

                // Refreshed last, once the table, column and both constraint steps have returned
                // true.
                if
                 (
                     !Actions.Procedures.DoUpdateStoredProcedures
                     (
                         "Configuration API", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                         Shared.iService.Database.Procedures.iServiceConfigurationForWebsite,
                         Shared.iService.Database.Procedures.iServiceConfigurationForName,
                         Shared.iService.Database.Procedures.iServiceConfigurationGet,
                         Shared.iService.Database.Procedures.iServiceConfigurationSave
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

        /// <summary>
        /// Name slot for the Context created in InteractionPurge.
        /// </summary>
        private static string nameInteractionPurge;
        /// <summary>
        /// Creates the InteractionsPurgeAudit table with a clustered primary key on ID and a
        /// nonclustered index on day, then refreshes seven procedures.
        /// </summary>
        private static bool InteractionPurge(Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameInteractionPurge);
            try
            {
                #region Tables

                // Build_Tables.ForeignKeys() is called with no arguments, so this table declares
                // no foreign keys; its index on day is declared with the table itself rather than
                // through the separate index helper used by other steps.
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
                        Shared.iService.Database.Procedures.iServiceInteractionsSearchPurge,
                        Shared.iService.Database.Procedures.iServiceInteractionsDelete,
                        Shared.iService.Database.Procedures.iServiceInteractionsPurgeAuditMinute,
                        Shared.iService.Database.Procedures.iServiceInteractionsPurgeAuditOld,
                        Shared.iService.Database.Procedures.iServiceInteractionsPurgeAuditDay,
                        Shared.iService.Database.Procedures.iServiceFilesFindOrphans,
                        Shared.iService.Database.Procedures.iServiceFilesDelete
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

        /// <summary>
        /// Name slot for the Context created in APIForms.
        /// </summary>
        private static string nameAPIForms;
        /// <summary>
        /// Refreshes the two alert procedures under the 'API Forms' label; it is the last step
        /// DoUpdates runs.
        /// </summary>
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
                        Shared.iService.Database.Procedures.iServiceAlertsConditionsClear,
                        Shared.iService.Database.Procedures.iServiceAlertsDelete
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

        /// <summary>
        /// Name slot for the Context created in DoUpdates.
        /// </summary>
        private static string nameDoUpdates;
        /// <summary>
        /// Entry point for version 30: runs all thirteen steps in order, threading
        /// updateCurrentIndex and haveUpdates by reference through each so their changes build up
        /// across steps. version is taken by reference but never assigned here, and action is a
        /// value parameter, so relaxing it below affects only this call.
        /// </summary>
        public static bool DoUpdates(ref Int32 version, Form1.UpdateAction action, ref Int32 updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDoUpdates);
            try
            {
                // For example, a database at 31 returns true without any step running, while one
                // at 30 or below runs every step.
                if (version > 30)
                    return true;

                // A database below 30 is expected to lack these changes. Finding them missing is
                // then normal, so Detect is relaxed to NoDetect. A database at exactly
                // 30 keeps Detect, so any missing change there is reported.
                if (version < 30 && Form1.UpdateAction.Detect == action)
                    action = Form1.UpdateAction.NoDetect;

                // The first false ends the chain, skipping every later step and returning false to
                // the caller; since MailboxEWS runs first, its commit and reopened transaction,
                // when they happen, come before any other step.
                if (!MailboxEWS(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                // SearchLimits runs second, ahead of PropertyLength and SmtpOptimize, so the run
                // order here is not the order in which the steps are declared.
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

                // Reached only when all thirteen steps returned true.
                return true;
            }
            catch (Exception ex)
            {
                // An exception here, outside the steps' own catches, is reported through ierror
                // and its result returned.
                return ierror.ExceptionError(context, ex);
            }
        }
    }
}
