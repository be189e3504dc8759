/*
 * Updates a tenant database from schema version 28 to 29 by running a fixed chain of steps.
 * DoUpdates is the public entry; it calls eleven private step methods in order and then asks
 * Actions.Version.DoUpdateVersion to record version 29. Each step builds a child Context named
 * after itself and passes the same action, the by-ref updateCurrentIndex counter, the by-ref
 * haveUpdates flag, the list box and the error sink to Actions helpers. The first helper or step
 * that returns false, or an exception handled by ierror, ends the chain, so the version call is
 * reached only after every step has succeeded.
 */
using System;

namespace SolriVan.iService.UpdateApp.Tenant {
	/// <summary>
	/// The step set for version 28. Columns and Parameters are called without qualification and
	/// there is no using static directive, so they come from VersionUtil or one of its bases.
	/// </summary>
	public class Version28 : VersionUtil {
		#region Variables

		/// <summary>
		/// The Context constructor takes the method name by ref, and a nameof expression is a
		/// constant that cannot be passed by ref, so each name is kept in a static field.
		/// </summary>
		private static string nameSmtpOptimize		= nameof(SmtpOptimize);
		private static string nameCCLength			= nameof(CCLength);
		private static string nameLazyLoadOptimize	= nameof(LazyLoadOptimize);
		private static string nameReportsProcedures	= nameof(ReportsProcedures);
		private static string nameWebsitePlaceholders = nameof(WebsitePlaceholders);
		private static string nameContactDelete = nameof(ContactDelete);
		private static string nameOptimize = nameof(Optimize);
		private static string nameRegistrationForms = nameof(RegistrationForms);
		private static string nameRequiredProperties = nameof(RequiredProperties);
		private static string nameMailProcessor = nameof(MailProcessor);
		private static string nameFormModifyTime = nameof(FormModifyTime);

		#endregion

		/// <summary>
		/// Same pattern for the public entry point, so its Context is also labelled with the
		/// method's name.
		/// </summary>
		private static string nameDoUpdates			= nameof(DoUpdates);

		/// <summary>
		/// Adds a nullable-looking refString nvarchar(256) column to SmtpOut, then drops the stored
		/// procedure iServiceInteractionsResponsesSetMessage. Both calls use the label "Smtp
		/// Optimize", which is the text the helpers receive for this step.
		/// </summary>
		private static bool SmtpOptimize(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			// Chains this step's Context under the caller's. Every helper below gets this child
			// Context, not the caller's.
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameSmtpOptimize);
			try {
				// The column change comes before the procedure delete. A false return from either
				// helper is passed straight up, so the procedure is not touched if the column step
				// fails.
				if (!Actions.TableColumn.DoUpdateTableColumn("Smtp Optimize", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.TableColumn.Column("SmtpOut", "refString", "[nvarchar](256)", true))) { return false; }

				if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Smtp Optimize", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new [] { "iServiceInteractionsResponsesSetMessage" })) { return false; }

				return true;
			} catch (Exception ex) {
				// Any exception thrown by a helper ends here. The bool that ExceptionError returns
				// becomes this step's result, and that in turn decides whether DoUpdates goes on.
				return ierror.ExceptionError(context, ex);
			}
		}



		/// <summary>
		/// Alters the CC and BCC columns of InteractionsResponses to ntext, then rebuilds
		/// iServiceInteractionsResponsesCreate. The procedure is rebuilt only after both columns
		/// have been altered.
		/// </summary>
		private static bool CCLength(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameCCLength);
			try {
				if (!Actions.TableAlter.DoUpdateTableAlter("Unlimited CC Length", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.TableAlter.Column("InteractionsResponses", "CC", "ntext", null, true),
					new Actions.TableAlter.Column("InteractionsResponses", "BCC", "ntext", null, true))
				) { return false; }

				// Runs only if the table alter returned true, so the rebuilt procedure is never
				// created against the old column types.
				if (!Actions.Procedures.DoUpdateStoredProcedures("Unlimited CC Length", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					Shared.iService.Database.Procedures.iServiceInteractionsResponsesCreate
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Re-creates eleven read and list procedures, then drops twelve others. All twenty-three
		/// changes are reported under one label.
		/// </summary>
		private static bool LazyLoadOptimize(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameLazyLoadOptimize);
			try {
				if (!Actions.Procedures.DoUpdateStoredProcedures("Lazy object loading optimization", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					Shared.iService.Database.Procedures.iServiceMailingListListsGetByID,
					Shared.iService.Database.Procedures.iServiceFiltersGetByID,
					Shared.iService.Database.Procedures.iServiceFiltersList,
					Shared.iService.Database.Procedures.iServiceSegmentsGetByID,
					Shared.iService.Database.Procedures.iServiceWebsitesGetAll,
					Shared.iService.Database.Procedures.iServiceAutoResponsesGetByID,
					Shared.iService.Database.Procedures.iServiceAutoResponsesList,
					Shared.iService.Database.Procedures.iServiceAlertsConditionsUnansweredGetByID,
					Shared.iService.Database.Procedures.iServiceTopicsList,
					Shared.iService.Database.Procedures.iServiceTopicsGetByID,
					Shared.iService.Database.Procedures.iServiceSegmentsList
				)) { return false; }

				// The deletes run after the new procedures are in place. If the create call fails,
				// nothing is dropped and the old procedures stay.
				if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Lazy object loading optimization", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new [] { "iServiceWebsitesSegmentsGetForWebsite", "iServiceMailingListListsSegmentsGet", "iServiceSegmentsGetChildren", "iServiceFiltersGroupsGetChildren", "iServiceFiltersOwners", "iServiceSegmentsGetDefaultMailbox", "iServiceMailboxesOwners", "iServiceWebsitesDomainsGetForWebsite", "iServiceSegmentsGetDefaultAutoResponses", "iServiceAutoResponsesOwners", "iServiceAlertsConditionsUnansweredTopicsGet", "iServiceTopicsOwners" })) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Builds the reporting objects in dependency order. The ReportOptions table comes first,
		/// then the random-ID view, then the table's seed row, then the XML element values inside
		/// that row, and last the nine stored functions.
		/// </summary>
		private static bool ReportsProcedures(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameReportsProcedures);
			try {
				int update;
				// Records the counter before DoUpdateTableAdd advances it. The earlier value is
				// handed to the default-data step, while every other call keeps using the live
				// by-ref counter.
				update = updateCurrentIndex;
				// ReportOptions is keyed by name through a clustered primary key, so only one row
				// per name, such as OperatingHours, can exist.
				if (!Actions.TableAdd.DoUpdateTableAdd("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Build.Tables.Table("ReportOptions", Shared.Database.Build.Tables.Fields(new []{"[name] [nvarchar] (128) NOT NULL","[values] [xml] NOT NULL"}), Shared.Database.Build.Tables.Constraints(new []{"CONSTRAINT [PK_ReportOptions] PRIMARY KEY CLUSTERED ([name])"}), Shared.Database.Build.Tables.ForeignKeys())
				)) { return false; }

				// The view only wraps select newid(). SQL Server does not allow NEWID inside a
				// user-defined function, and a view is the usual way round that. Creating the view
				// here, before the functions, lets any of them select from it.
				if (!Actions.Views.DoUpdateViews("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Build.Views.View("vw_getNewRandomID", "select newid() as new_id")
				)) { return false; }

				// The delegate holds the seeding work. DoUpdateTableDefaultData gets it together
				// with the saved index, not the live one.
				if (!Actions.TableAdd.DoUpdateTableDefaultData("Reports: set default data", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _caller) {
						// Seeds one OperatingHours row whose values column holds a
						// DefaultParameters document with StartTime, EndTime, ExcludeWeekends and
						// MaxMinutes1 through MaxMinutes7. Because name is the primary key,
						// running this insert a second time for the same table would fail on a
						// duplicate key.
						string sql = "INSERT INTO [dbo].[ReportOptions] ([name], [values]) VALUES ('OperatingHours','<DefaultParameters><StartTime>09:00:00</StartTime><EndTime>17:00:00</EndTime><ExcludeWeekends>1</ExcludeWeekends><MaxMinutes1>120</MaxMinutes1><MaxMinutes2>240</MaxMinutes2><MaxMinutes3>360</MaxMinutes3><MaxMinutes4>480</MaxMinutes4><MaxMinutes5>960</MaxMinutes5><MaxMinutes6>1440</MaxMinutes6><MaxMinutes7>1920</MaxMinutes7></DefaultParameters>')";
						// Runs on the connection of the enclosing step's context, not on the
						// _caller the delegate receives. A false result from NonQueryCommand
						// becomes the delegate's false result.
						if (!context.connection.NonQueryCommand(sql, true, ierror, context)) { return false; }
						return true;
					}, update)
				) { return false; }

				// Each node names the ReportOptions row whose name column equals OperatingHours,
				// its values column, the /DefaultParameters parent and one MaxMinutes element. The
				// seven values repeat the ones written by the insert above, from 120 for
				// MaxMinutes1 up to 1920 for MaxMinutes7.
				if (!Actions.XMLData.DoUpdateXMLData("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes1", "120"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes2", "240"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes3", "360"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes4", "480"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes5", "960"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes6", "1440"),
					new Actions.XMLData.Node("ReportOptions", "name", "values", "OperatingHours", "/DefaultParameters", "MaxMinutes7", "1920")
				)) { return false; }

				// Runs last in this step, so the table, the seed row and the view already exist
				// when the functions are created.
				if (!Actions.Functions.DoUpdateStoredFunctions("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					Shared.iService.Database.Functions.fn_GetTopicTree,
					Shared.iService.Database.Functions.fn_GetTypeID,
					Shared.iService.Database.Functions.fn_GetInteractionEmailBody,
					Shared.iService.Database.Functions.fn_GetThreadAgeWorkHours,
					Shared.iService.Database.Functions.fn_GetRandomResponseByAgent,
					Shared.iService.Database.Functions.fn_SSRSStringToTable,
					Shared.iService.Database.Functions.fn_GetFirstResponseTimestamp,
					Shared.iService.Database.Functions.fn_GetFirstResponseInteractionID,
					Shared.iService.Database.Functions.fn_GetFirstResponseAgentID
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Creates WebsitesPlaceholders, moves every website's registration form ID into it as a
		/// placeholder row, then rebuilds the website and form procedures. The order is fixed: the
		/// table must exist before the copy, and the copy runs before procedures that work with
		/// placeholders are rebuilt.
		/// </summary>
		private static bool WebsitePlaceholders(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameWebsitePlaceholders);
			try {
				// The table has no primary key, and the empty Constraints() call is where one
				// would go. The only link is a foreign key from websiteID to Websites.ID, backed
				// by an index on websiteID.
				if (!Actions.TableAdd.DoUpdateTableAdd("Website placeholders table", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Build.Tables.Table("WebsitesPlaceholders", Shared.Database.Build.Tables.Fields(new []{"[websiteID] [int] NOT NULL","[name] [nvarchar] (256) NOT NULL","[value] [nvarchar] (256) NOT NULL"}), Shared.Database.Build.Tables.Constraints(), Shared.Database.Build.Tables.ForeignKeys(new Shared.Database.Build.Tables.Table.ForeignKeyConstraint("FK_WebsitesPlaceholders_websiteID", "websiteID", "Websites", "ID")), Shared.Database.Build.Tables.Indexes(new Shared.Database.Build.Tables.Table.Index(true, Columns("websiteID"), "NCI_WebsitesPlaceholders_websiteID")))
				)) { return false; }

				if (!Actions.TableColumn.DoUpdateTableColumn("Website placeholders table", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.TableColumn.Column("Websites", "registrationFormID", new Actions.TableColumn.Column.ProcessFunc( delegate(Form1.UpdateItem _item, Sample.GUI.IListBox _listBox, SolriVan.Shared.IError _ierror, SolriVan.Shared.Context _context) {
						try {
							// Each website with a non-null registrationFormID gets one row named
							// 'registration', with the form ID stored in the nvarchar value
							// column. For example, website 5 with form 12 gives the row (5,
							// 'registration', '12'). Websites with no form get no row.
							string sql = "INSERT INTO WebsitesPlaceholders (websiteID, name, value) SELECT ID, 'registration', registrationFormID FROM Websites WHERE registrationFormID IS NOT NULL";
							return _context.connection.NonQueryCommand(sql, true, _ierror, _context);
						} catch (Exception ex) {
							// The delegate has its own try block, so a failing copy is reported
							// through _ierror and returned as false. The exception does not reach
							// the step's outer catch.
							return _ierror.ExceptionError(_context, ex);
						}
					} ))
				)) { return false; }

				// These six procedures are rebuilt only after the placeholder table and its data
				// exist. They include the add and remove procedures for placeholders and the
				// website and form delete procedures.
				if (!Actions.Procedures.DoUpdateStoredProcedures("Website placeholders table", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					Shared.iService.Database.Procedures.iServiceWebsitesGetByID,
					Shared.iService.Database.Procedures.iServiceWebsitesPlaceholdersAdd,
					Shared.iService.Database.Procedures.iServiceWebsitesDelete,
					Shared.iService.Database.Procedures.iServiceWebsitesPlaceholdersRemove,
					Shared.iService.Database.Procedures.iServiceFormsDelete,
					Shared.iService.Database.Procedures.iServiceWebsitesModify
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool ContactDelete(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameContactDelete);
			try {
				// In the SQL, contacts found in vw_ContactsAgentsList are never deleted. Type 1
				// raises an error for them, and types 2 and 3 leave them out of
				// #ContactDeleteList. The interaction mass delete and the contact delete run in
				// one transaction with XACT_ABORT on, and an error rolls both back. The Cleanup
				// label drops the temporary table if it exists, and failed type 2 or 3 validation
				// jumps straight there.
				if (!Actions.Procedures.DoUpdateStoredProcedures("Contact Delete", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure<int, string>("iServiceContactsDelete", false, Parameters(new []{"@contactRangeType int","@contactRange nvarchar(640)","@contactPropertyValue nvarchar(640)"}), "BEGIN\r\n                        SET NOCOUNT ON;\r\n                        SET XACT_ABORT ON; --Rollback on any errors or warnings, not including RAISEERRORs\r\n                        DECLARE @intMassDeleteClause nvarchar(640)\r\n                        DECLARE @contactDeleteStmt   nvarchar(640)\r\n                        DECLARE @contactCount        nvarchar(640)\r\n                        DECLARE @contactPropertyID\t int\r\n    \r\n\t\t\t\t\t\tIF @contactRangeType NOT IN (1,2,3)\r\n                            BEGIN;\r\n                                RAISERROR('@contactRangeType must be 1 (single contact), 2 (date), or 3 (contact property)', 18, 0);\r\n                                RETURN;\r\n                            END; --@contactRangeType NOT IN (1,2,3)\r\n    \r\n                        IF  @contactRangeType = 1       --single contact delete\r\n                            BEGIN\r\n\t\t\t\t\t\t\t\t\tBEGIN TRY\r\n\t\t\t\t\t\t\t\t\t\tSELECT CAST(@contactRange AS int)\r\n\t\t\t\t\t\t\t\t\tEND TRY\r\n\t\t\t\t\t\t\t\t\tBEGIN CATCH\r\n\t\t\t\t\t\t\t\t\t\tIF ERROR_NUMBER() = 245\r\n\t\t\t\t\t\t\t\t\t\t\tBEGIN\r\n\t\t\t\t\t\t\t\t\t\t\t\tRAISERROR('Range type specified as single contact, but contact is not an integer', 18, 0);\r\n\t\t\t\t\t\t\t\t\t\t\t\tRETURN\r\n\t\t\t\t\t\t\t\t\t\t\tEND \r\n\t\t\t\t\t\t\t\t\tEND CATCH    \r\n                                IF (SELECT CAST(@contactRange AS int)) IN (SELECT contactID FROM vw_ContactsAgentsList)\r\n                                    BEGIN;\r\n                                        RAISERROR('Cannot delete contact which has an agent record', 18, 0);\r\n                                        RETURN\r\n                \r\n                                    END;\r\n\r\n                                SET @intMassDeleteClause = 'customerContactID = ' + @contactRange \r\n                                SET @contactDeleteStmt = 'DELETE FROM [dbo].[Contacts] WHERE ID = ' + @contactRange\r\n                            END --@contactRangeType = 1\r\n                        IF  @contactRangeType IN (2,3)  --ranged contact deletes  \r\n                            BEGIN\r\n        \r\n                            CREATE TABLE #ContactDeleteList\t(contactID int PRIMARY KEY NOT NULL)\r\n                            SET @intMassDeleteClause = 'customerContactID IN (SELECT contactID FROM #ContactDeleteList)'\r\n                            SET @contactDeleteStmt = 'DELETE FROM [dbo].[Contacts] WHERE ID IN (SELECT contactID FROM #ContactDeleteList)'        \r\n                            IF @contactRangeType = 2  --delete by contact creation date \r\n                                BEGIN\r\n                                    BEGIN TRY\r\n                                        SELECT CAST(@contactRange AS date)\r\n                                    END TRY\r\n                                    BEGIN CATCH\r\n                                        IF ERROR_NUMBER() = 245\r\n                                            BEGIN\r\n                                                RAISERROR('Range type specified as date, but contact range is not a date', 18, 0);\r\n                                                GOTO Cleanup;\r\n                                            END\r\n                                    END CATCH         \r\n\r\n                                INSERT INTO #ContactDeleteList SELECT ID FROM [dbo].[Contacts]\r\n                                WHERE ID IN \r\n                                (\r\n                                  SELECT contactID FROM [dbo].[ContactsPropertiesAudit]\r\n                                  WHERE specialField = 'login'\r\n                                  AND\tcreated = 1\r\n                                  AND\ttimeStamp < @contactRange \r\n                                  AND   contactID NOT IN (SELECT contactID FROM [dbo].[vw_ContactsAgentsList])\r\n                                )\r\n            \r\n                                SET @contactCount = (SELECT CAST(COUNT(contactID) as nvarchar) FROM #ContactDeleteList)\r\n                                RAISERROR ('Deleting %s contacts from tenant..', 0, 1, @contactCount) WITH NOWAIT\r\n                                END -- @contactRangeType = 2\r\n        \r\n                            IF  @contactRangeType = 3  --delete by contact property \r\n                                BEGIN\r\n\t\t\t\t\t\t\t\tSELECT @contactPropertyID = ID FROM ContactPropertyDefinitions WHERE name = @contactRange\r\n                                        IF @contactPropertyID IS NULL\r\n                                            BEGIN\r\n                                                RAISERROR('Range type specified as contact property, but property %s not found', 18, 0, @contactRange);\r\n                                                GOTO Cleanup;\r\n\t\t\t\t\t\t\t\t\t\t\tEND\r\n   \r\n                                INSERT INTO #ContactDeleteList SELECT ID FROM [dbo].[Contacts]\r\n                                WHERE ID IN \r\n                                (\r\n                                  SELECT contactID FROM [dbo].[ContactsPropertiesAudit]\r\n                                  WHERE specialField = 'login'\r\n                                  AND\tcreated = 1\r\n                                  AND   contactID NOT IN (SELECT contactID FROM [dbo].[vw_ContactsAgentsList])\r\n                                )\r\n                                AND ID IN\r\n                                (\r\n\t\t\t\t\t\t\t\t  SELECT contactID FROM [dbo].[ContactsProperties]\r\n\t\t\t\t\t\t\t\t  WHERE propertyID = @contactPropertyID\r\n\t\t\t\t\t\t\t\t  AND propertyValue = @contactPropertyValue \r\n\t\t\t\t\t\t\t\t)\r\n\t\t\t\t\t\t\t\t\r\n                                SET @contactCount = (SELECT CAST(COUNT(contactID) as nvarchar) FROM #ContactDeleteList)\r\n                                RAISERROR ('Deleting %s contacts from tenant..', 0, 1, @contactCount) WITH NOWAIT\r\n                                END -- @contactRangeType = 3 \r\n                            \r\n\r\n                            END --@contactRangeType IN (2,3)\r\n\r\n                            BEGIN TRANSACTION --Start Delete Batch\r\n                            BEGIN TRY\r\n                                --used in the CATCH block to echo the error back\r\n                                DECLARE @ErrorMessage nvarchar(400), @ErrorNumber int, @ErrorSeverity int, @ErrorState int, @ErrorLine int\r\n\r\n                                --Delete customer's related interactions\r\n                                EXEC [dbo].[iServiceInteractionsMassDelete] @IntMassDeleteClause, 999999\r\n                \r\n                                --Delete customer contact. Cascades through multiple tables in schema with FK to ContactID\r\n                                EXEC (@contactDeleteStmt)\r\n            \r\n                                COMMIT TRANSACTION            --End Delete Batch\r\n                            END TRY\r\n        \r\n                            BEGIN CATCH\r\n\r\n                                --will echo back the complete original error message\r\n                                SELECT @ErrorMessage = N'Error %d, Line %d, Message: '+ERROR_MESSAGE(),@ErrorNumber = ERROR_NUMBER(),@ErrorSeverity = ERROR_SEVERITY(),@ErrorState = ERROR_STATE(),@ErrorLine = ERROR_LINE()\r\n            \r\n                                RAISERROR (@ErrorMessage, @ErrorSeverity, @ErrorState, @ErrorNumber,@ErrorLine)\r\n            \r\n                                ROLLBACK TRANSACTION;\r\n            \r\n                            END CATCH\r\n\r\n                            Cleanup:\r\n                            IF OBJECT_ID('tempdb..#ContactDeleteList') IS NOT NULL\r\n                                DROP TABLE #ContactDeleteList\r\n                    END")
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Groups two changes. The first is a set of My Queue changes: two indexes, two rebuilt
		/// stock-response procedures and two dropped history procedures. The second is the SMTP
		/// retry procedures, reported under their own label.
		/// </summary>
		private static bool Optimize(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameOptimize);
			try {
				// Adds an index on MailboxesUserErrors.mailboxID and one on
				// ContactsSessions.contactID. Their names mark one as NCI and the other as CI, and
				// the two differ in the second argument.
				if (!Actions.Indexes.DoUpdateIndexes("My Queue Optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.Indexes.Index("MailboxesUserErrors", true, Columns("mailboxID"), "NCI_MailboxesUserErrors_mailboxID", true),
					new Actions.Indexes.Index("ContactsSessions", false, Columns("contactID"), "CI_ContactsSessions_contactID", true)
				)) { return false; }

				if (!Actions.Procedures.DoUpdateStoredProcedures("My Queue Optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					Shared.iService.Database.Procedures.iServiceStockResponsesGetByID,
					Shared.iService.Database.Procedures.iServiceStockResponsesList
				)) { return false; }

				// Drops the two history procedures only after the stock-response procedures have
				// been rebuilt successfully.
				if (!Actions.Procedures.DoUpdateStoredProceduresDelete("My Queue Optimizations", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new [] { "iService_SubInteractionHistoryResults", "iService_SubInteractionHistoryFilterNotifies" })) { return false; }

				// Rebuilt last. If any My Queue change fails, the SMTP retry procedures are left
				// as they were.
				if (!Actions.Procedures.DoUpdateStoredProcedures("SMTP Retry Cycle", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					Shared.iService.Database.Procedures.iServiceSmtpOutErrorRetry,
					Shared.iService.Database.Procedures.iServiceSmtpOutError
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Rewrites variables that match a $button token pattern, using a replacement delegate.
		/// There is no schema change in this step, only a VariableAlter pass.
		/// </summary>
		private static bool RegistrationForms(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameRegistrationForms);
			try {
				// Matches $button followed by zero or more space-separated options and then a
				// closing $. The options are -submit, -cancel, -ok, -link, -id 'x' and -text 'x'.
				// For example, "$button -submit -text 'Send'$" matches, with the submit and text
				// groups set, and so does a bare "$button$". A quoted value that contains an
				// apostrophe does not match, because of [^'].
				string pattern = "[$]button( +((?<submit>-submit)|(?<cancel>-cancel)|(?<ok>-ok)|(?<link>-link)|(-id *'(?<id>[^']+)')|(-text *('(?<text>[^']+)'))))*[$]";
				// The delegate returns an empty string for every match and ignores the captured
				// groups.
				if (!Actions.VariableAlter.DoUpdateVariables("Registration forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.VariableAlter.Variable(pattern, delegate(System.Text.RegularExpressions.Match match) {
					return "";
				} ))) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		private static bool RequiredProperties(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameRequiredProperties);
			try {
				// Unlike the nullable columns in other steps, this column passes false and two "0"
				// values to the Column constructor.
				if (!Actions.TableColumn.DoUpdateTableColumn("Required Properties", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.TableColumn.Column("InteractionsPropertyDefinitions", "isRequired", "[bit]", false, "0", "0")
				)) { return false; }

				// The new body inserts the definition with valueSpecialType fixed to 'text', then
				// returns the ID by looking the row up by @name.
				if (!Actions.Procedures.DoUpdateStoredProcedures("Required Properties", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Shared.Database.Procedures.Procedure<IntStringID, string, bool, bool, bool, bool>("iServiceInteractionsPropertyDefinitionsAdd", true, Parameters(new []{"@ownerSegmentID int","@name nvarchar(128)","@isMultiLine bit","@isShared bit","@allowMultiple bit","@isRequired bit"}), "INSERT INTO InteractionsPropertyDefinitions(valueSpecialType, ownerSegmentID, name, isMultiLine, isShared, allowMultiple, isRequired) VALUES('text', @ownerSegmentID, @name, @isMultiLine, @isShared, @allowMultiple, @isRequired)\r\n                    SELECT ID FROM InteractionsPropertyDefinitions WHERE name = @name")
				)) { return false; }

				if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Smtp Optimize", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new [] { "iServiceInteractionsResponsesSetMessage" })) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Only grants or updates two admin monitor access rights. Both rights are read from
		/// context.tenant.accessRights, so the tenant must already be set on the context chain.
		/// </summary>
		private static bool MailProcessor(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameMailProcessor);
			try {
				if (!Actions.AccessRight.DoUpdateAccessRight("Mail Processor", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					context.tenant.accessRights.rightTabAdminMonitor,
					context.tenant.accessRights.rightTabAdminMonitorAll
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Adds modifierID and modifyTime columns to Forms, then rebuilds the list, get-by-ID and
		/// modify procedures. The procedures are rebuilt only after both columns exist, since they
		/// may read or write them.
		/// </summary>
		private static bool FormModifyTime(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameFormModifyTime);
			try {
				if (!Actions.TableColumn.DoUpdateTableColumn("Form modify time", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					new Actions.TableColumn.Column("Forms", "modifierID", "[int]", true),
					new Actions.TableColumn.Column("Forms", "modifyTime", "[datetime]", true)
				)) { return false; }
				if (!Actions.Procedures.DoUpdateStoredProcedures("Form modify time", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
					Shared.iService.Database.Procedures.iServiceFormsList,
					Shared.iService.Database.Procedures.iServiceFormsGetByID,
					Shared.iService.Database.Procedures.iServiceFormsModify
				)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}

		/// <summary>
		/// Returns true at once for tenants already past 28 and runs nothing. Otherwise it runs all
		/// eleven steps and then records version 29. The version is passed by ref to
		/// DoUpdateVersion, so any change it makes is seen by the caller, which can go on to the
		/// next version.
		/// </summary>
		public static bool DoUpdates(ref int version, Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, Sample.GUI.IListBox listBox, SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller) {
			SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameDoUpdates);
			try {
				// A version above 28 means these changes are already in place, so returning true
				// lets the caller's version chain carry on.
				if (version > 28) { return true; }
				// An older tenant passes through every earlier version's steps first. Here a
				// Detect run is switched to NoDetect, so these steps count as pending without
				// first being detected against the current schema. A Do run, or a run
				// that starts at exactly 28, keeps its action unchanged.
				if (version < 28 && action == Form1.UpdateAction.Detect) { action = Form1.UpdateAction.NoDetect; }

				// The steps run in this fixed order and share the counter and flag by ref. The
				// first step that returns false stops the rest, and the version bump below is
				// skipped.
				if (!SmtpOptimize(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!CCLength(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!LazyLoadOptimize(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!ReportsProcedures(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!WebsitePlaceholders(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!ContactDelete(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!Optimize(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!RegistrationForms(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!RequiredProperties(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!MailProcessor(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }
				if (!FormModifyTime(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }

				// Reached only after all eleven steps have returned true. It gets the same
				// possibly switched action as the steps, with 29 as the target.
				if (!Actions.Version.DoUpdateVersion(ref version, 29, action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) { return false; }

				return true;
			} catch (Exception ex) {
				return ierror.ExceptionError(context, ex);
			}
		}
	}
}
