/*
 * Upgrades a tenant database from version 25 to 26. DoUpdates runs a fixed chain of feature steps
 * and stops at the first one that returns false; only after all succeed does it stamp version 26.
 * The action, updateCurrentIndex and haveUpdates values pass through every step by ref. Each step
 * hands table, column, index, foreign key and stored procedure lists to shared update helpers, and
 * some also pass conversion callbacks (FormActionConvert, ActionStepConvert, DecodeEmailBodies,
 * CreateAuditDescriptionCodes) that move existing data into the new layout. Every method opens a
 * named Context under its caller and turns an exception into the result of ierror.ExceptionError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Sample;
using Sample.GUI;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using static SolriVan.Shared.Database.Functions;
using static SolriVan.Shared.Database.Procedures;
using SolriVan.Shared.Database.Build;
using static SolriVan.Shared.Database.Build.Tables;
using SolriVan.Shared.iService;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.ActionSteps;
using SolriVan.iService.UpdateApp.Actions;
using static SolriVan.iService.UpdateApp.Actions.Functions;
using static SolriVan.iService.UpdateApp.Actions.TableAdd;
using static SolriVan.iService.UpdateApp.Actions.TableColumn;
using static SolriVan.iService.UpdateApp.Actions.TableDrop;
using Indexes = SolriVan.iService.UpdateApp.Actions.Indexes;
using static SolriVan.iService.UpdateApp.Actions.Version;
using Action = SolriVan.Shared.iService.Objects.Action;
using Procedures = SolriVan.iService.UpdateApp.Actions.Procedures;
using Procedure = SolriVan.Shared.Database.Procedures.Procedure;

namespace SolriVan.iService.UpdateApp.Tenant
{
    /// <summary>
    /// All methods and fields here are static. Every step method shares one signature so DoUpdates
    /// can call them in sequence, and each has a matching static name string that labels its
    /// Context.
    /// </summary>
    public class Version25 : VersionUtil
    {
        /// <summary>
        /// Context label for ReportsProcedures. The Context constructor takes its name by ref,
        /// which a string literal cannot satisfy, so every label in this class is a static field.
        /// </summary>
        static string nameReportsProcedures = "Version25 ReportsProcedures";

        /// <summary>
        /// Installs five shared stored functions under the "Reports" heading. It returns true only
        /// when the helper succeeds; a false helper result or an exception makes DoUpdates stop
        /// before any later step.
        /// </summary>
        static bool ReportsProcedures(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            // Built from the caller's Context and this step's label, so errors reported through
            // ierror here are tied to this step.
            Context context = new Context(caller, ref nameReportsProcedures);
            try
            {
                // The function objects come from Shared.iService.Database.Functions, so their SQL
                // bodies are defined there; the array only chooses which ones this step applies
                // and in what order.
                if (!DoUpdateStoredFunctions("Reports", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new FunctionBase[] {
                    Shared.iService.Database.Functions.fn_GetParentStatusID,
                    Shared.iService.Database.Functions.fn_GetInteractionPropertyID,
                    Shared.iService.Database.Functions.fn_GetInteractionSubject,
                    Shared.iService.Database.Functions.fn_GetInteractionPropertyDateValue,
                    Shared.iService.Database.Functions.fn_ContactLabel}))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for MassInteractionDelete.
        /// </summary>
        static string nameMassInteractionDelete = "Version25 MassInteractionDelete";

        /// <summary>
        /// Installs a batch delete procedure for interactions and adds indexes on columns that hold
        /// interaction IDs.
        /// </summary>
        static bool MassInteractionDelete(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMassInteractionDelete);
            try
            {
                // The procedure pastes @WhereClause verbatim after WHERE, so callers pass a
                // complete predicate, optionally ending in ORDER BY. It copies up to @Max matching
                // IDs into #List, whose identity rownum numbers them 1..n, walks rownum calling
                // iServiceInteractionsDelete once per ID, then returns how many rows still match.
                // The count query turns 'order by' into '--' because ORDER BY is invalid beside
                // count(*). Example: @Max 50 and 'statusID = 3 order by ID' delete the first 50 by
                // ID, and the count runs as 'WHERE statusID = 3 -- ID'. With @Max 0 nothing is
                // deleted.
                if (!Procedures.DoUpdateStoredProcedures("Mass Interaction Delete", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    new Procedure<string, int>("iServiceInteractionsMassDelete", true, Parameters("@WhereClause nvarchar(512)", "@Max INT"), @"SET NOCOUNT ON; 

                    DECLARE @RowCount INT 
                    DECLARE @MaxRows INT 
                    DECLARE @theID INT 
                    DECLARE @SearchStr NVARCHAR(640) 
                    DECLARE @ReturnStr NVARCHAR(640) 

                    CREATE TABLE #List (rownum INT IDENTITY (1,1) PRIMARY KEY NOT NULL, theID INT) 
                    SELECT @SearchStr = 'INSERT INTO #List (theID) SELECT TOP ' + CAST(@Max AS NVARCHAR) + ' ID FROM dbo.Interactions WHERE ' + @WhereClause 
                    EXEC (@SearchStr) 

                    SELECT @RowCount = 1 
                    SELECT @MaxRows = count(*) FROM #List 

                    WHILE @RowCount <= @MaxRows 
                    BEGIN 
                    SELECT @theID = theID FROM #List WHERE rownum = @RowCount 
                    EXEC dbo.iServiceInteractionsDelete @theID 
                    SELECT @RowCount = @RowCount + 1 
                    END 

                    DROP TABLE #List 

                    SELECT @SearchStr = 'SELECT count(*) FROM dbo.Interactions WHERE ' + REPLACE(@WhereClause, 'order by', '--') 

                    SET NOCOUNT ON; 

                    EXEC (@SearchStr)") }))
                    return false;

                // Every indexed column here holds an interaction ID, such as threadRootID,
                // resolvedByInteractionID or interactionID. Throughout this class the boolean
                // argument pairs true with NCI_ names and false with CI_ names.
                if (!Indexes.DoUpdateIndexes("Mass Interaction Delete", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Indexes.Index[] {
                    new Indexes.Index("Interactions", true, Columns("threadRootID"), "NCI_Interactions_threadRootID"),
                    new Indexes.Index("Interactions", true, Columns("resolvedByInteractionID"), "NCI_Interactions_resolvedByInteractionID"),
                    new Indexes.Index("InteractionsFindAnswersFeedback", false, Columns("interactionID"), "CI_InteractionsFindAnswersFeedback_interactionID"),
                    new Indexes.Index("InteractionsAttachments", true, Columns("interactionID"), "NCI_InteractionsAttachments_interactionID"),
                    new Indexes.Index("InteractionsEmails", false, Columns("interactionID"), "CI_InteractionsEmails_interactionID"),
                    new Indexes.Index("InteractionsForwardExternal", false, Columns("interactionID"), "CI_InteractionsForwardExternal_interactionID"),
                    new Indexes.Index("InteractionsPropertiesAudit", false, Columns("interactionID"), "CI_InteractionsPropertiesAudit_interactionID"),
                    new Indexes.Index("SmtpOut", true, Columns("interactionIDAttachments"), "NCI_SmtpOut_interactionIDAttachments")}))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for FindAnswerForms.
        /// </summary>
        static string nameFindAnswerForms = "Version25 FindAnswerForms";

        /// <summary>
        /// Reinstalls the shared iServiceFindAnswersCounts procedure, listed under the "Find
        /// Answers Forms" heading.
        /// </summary>
        static bool FindAnswerForms(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameFindAnswerForms);
            try
            {
                if (!Procedures.DoUpdateStoredProcedures("Find Answers Forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    Shared.iService.Database.Procedures.iServiceFindAnswersCounts,
                    }))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for MultiActionForms.
        /// </summary>
        static string nameMultiActionForms = "Version25 MultiActionForms";

        /// <summary>
        /// Moves forms from one action each to several, and actions from rows in per-step tables to
        /// a steps list saved on the action. The call order matters: FormsActions must exist before
        /// FormActionConvert fills it, the Actions.steps column and new iServiceActionsModify are
        /// installed before ActionStepConvert saves each action, and the old procedures named after
        /// the dropped tables are removed last.
        /// </summary>
        static bool MultiActionForms(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMultiActionForms);
            try
            {
                // FormsActions links a form to any number of actions, with optional checkInputID
                // and checkValue per link. iServiceFormsGetByID below reads a form's links ORDER
                // BY ID, so the identity ID also fixes the order in which a form's actions come
                // back.
                if (!DoUpdateTableAdd("Multi-Action Forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Table[] {
                    new Table("FormsActions", Fields(
                        "[ID] [int] IDENTITY (1, 1) NOT NULL",
                        "[formID] [int] NOT NULL",
                        "[actionID] [int] NOT NULL",
                        "[checkInputID] [nvarchar] (1024) NULL",
                        "[checkValue] [nvarchar] (1024) NULL"),
                        Constraints("CONSTRAINT [PK_FormsActions] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"),
                        ForeignKeys(
                            new Table.ForeignKeyConstraint("FK_FormsActions_formID", "formID", "Forms", "ID"),
                            new Table.ForeignKeyConstraint("FK_FormsActions_actionID", "actionID", "Actions", "ID")),
                        Tables.Indexes(
                            new Table.Index(true, Columns("formID"), "NCI_FormsActions_formID"),
                            new Table.Index(true, Columns("actionID"), "NCI_FormsActions_actionID"))
             )}))
                    return false;

                // The Forms.actionID entry carries FormActionConvert as its callback, which copies
                // each existing single action link into FormsActions; Actions gains the ntext
                // steps column.
                if (!DoUpdateTableColumn("Multi-Action Forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Column[] {
                    new Column("Forms", "actionID", FormActionConvert),
                    new Column("Actions", "steps", "[ntext]", true)}))
                    return false;

                // Installed here, ahead of the table drop, so its new definition is in place
                // before ActionStepConvert runs in the next call.
                if (!Procedures.DoUpdateStoredProcedures("Multi-Action Forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    Shared.iService.Database.Procedures.iServiceActionsModify}))
                    return false;

                // ActionStepConvert is passed as the callback; it reads ActionsSteps and the step
                // tables listed here to rebuild actions' steps, so these tables' rows are the
                // conversion's only source.
                if (!DoUpdateTableDrop("Multi-Action Forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, ActionStepConvert, new string[] {
                    "ActionsSteps",
                    "ActionsAgentEmail",
                    "ActionsChangeTopics",
                    "ActionsContactFindCreate",
                    "ActionsFilter",
                    "ActionsForwardExternal",
                    "ActionsInteractionPropertySet",
                    "ActionsInteractionResolve",
                    "ActionsInteractionSetParent",
                    "ActionsMyAccountSubscriptions",
                    "ActionsNote",
                    "ActionsSelectAgentsList",
                    "ActionsSelectAgents",
                    "ActionsSendAutoResponses",
                    "ActionsTicket" }))
                    return false;

                // New and updated procedures for the multi-action layout. The inline
                // iServiceFormsGetByID returns two result sets: the form's own row, then its
                // FormsActions links (actionID, checkInputID, checkValue) in ID order.
                if (!Procedures.DoUpdateStoredProcedures("Multi-Action Forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    Shared.iService.Database.Procedures.iServiceActionsDelete,
                    Shared.iService.Database.Procedures.iServiceActionsGet,
                    Shared.iService.Database.Procedures.iServiceActionsCleanup,
                    new Procedure<IntStringID>("iServiceFormsGetByID", false, Parameters("@formID int"), @"SELECT name, description, body, isRegistration, isFullPage, successRedirectUrl FROM Forms WHERE ID = @formID
                    SELECT actionID, checkInputID, checkValue FROM FormsActions WHERE formID = @formID ORDER BY ID ASC"),
                    Shared.iService.Database.Procedures.iServiceFormsActionAdd,
                    Shared.iService.Database.Procedures.iServiceFormsActionClear,
                    Shared.iService.Database.Procedures.iServiceFiltersDeleteEffects,
                    Shared.iService.Database.Procedures.iServiceInteractionsPropertyDefinitionsDeleteEffects,
                    Shared.iService.Database.Procedures.iServiceFiltersDelete}))
                    return false;

                // Removes the per-step get, add and modify procedures named after the dropped
                // tables, plus iServiceFormsSetAction.
                if (!Procedures.DoUpdateStoredProceduresDelete("Multi-Action Forms", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new string[] {
                    "iServiceAutoResponsesDeleteEffectAlerts",
                    "iServiceActionsStepsGet",
                    "iServiceActionsStepsClear",
                    "iServiceActionsStepsSet",
                    "iServiceActionsAgentEmailGet",
                    "iServiceActionsAgentEmailAdd",
                    "iServiceActionsAgentEmailModify",
                    "iServiceActionsFilterGet",
                    "iServiceActionsFilterAdd",
                    "iServiceActionsFilterModify",
                    "iServiceActionsChangeTopicsGet",
                    "iServiceActionsChangeTopicsAdd",
                    "iServiceActionsChangeTopicsModify",
                    "iServiceActionsContactFindCreateGet",
                    "iServiceActionsContactFindCreateAdd",
                    "iServiceActionsContactFindCreateModify",
                    "iServiceActionsForwardExternalGet",
                    "iServiceActionsForwardExternalAdd",
                    "iServiceActionsForwardExternalModify",
                    "iServiceActionsTicketGet",
                    "iServiceActionsTicketAdd",
                    "iServiceActionsTicketModify",
                    "iServiceActionsNoteGet",
                    "iServiceActionsNoteAdd",
                    "iServiceActionsNoteModify",
                    "iServiceActionsSendAutoResponsesGet",
                    "iServiceActionsSendAutoResponsesAdd",
                    "iServiceActionsSendAutoResponsesModify",
                    "iServiceActionsInteractionPropertySetGet",
                    "iServiceActionsInteractionPropertySetAdd",
                    "iServiceActionsInteractionPropertySetModify",
                    "iServiceActionsInteractionResolveAdd",
                    "iServiceActionsInteractionSetParentGet",
                    "iServiceActionsInteractionSetParentAdd",
                    "iServiceActionsInteractionSetParentModify",
                    "iServiceActionsMyAccountSubscriptionsGet",
                    "iServiceActionsMyAccountSubscriptionsAdd",
                    "iServiceActionsMyAccountSubscriptionsModify",
                    "iServiceActionsSelectAgentsListGet",
                    "iServiceActionsSelectAgentsAdd",
                    "iServiceActionsSelectAgentsListAdd",
                    "iServiceActionsSelectAgentsListRemove",
                    "iServiceFormsSetAction" }))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for FormActionConvert.
        /// </summary>
        static string nameFormActionConvert = "Version25 FormActionConvert";

        /// <summary>
        /// Column callback: inserts one FormsActions row per form whose actionID is set, leaving
        /// checkInputID and checkValue NULL. Example: Forms rows (ID 7, actionID 12) and (ID 8,
        /// actionID NULL) yield the single link formID 7, actionID 12. The copy runs entirely in
        /// SQL, so no form data passes through this process.
        /// </summary>
        public static bool FormActionConvert(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameFormActionConvert);
            try
            {
                item.Progress(listBox, "copying form action IDs");
                if (!context.connection.NonQueryCommand("INSERT INTO FormsActions(formID, actionID) SELECT ID, actionID FROM Forms WHERE actionID IS NOT NULL", false, ierror, context))
                        return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for ActionStepConvert.
        /// </summary>
        static string nameActionStepConvert = "Version25 ActionStepConvert";

        /// <summary>
        /// Rebuilds each action's ordered steps from the old tables. Phase one loads every step
        /// table into a StringTable keyed by step ID; phase two walks ActionsSteps in owner then
        /// order sequence, creating one Action per ownerActionID and appending the referenced step
        /// objects; phase three saves each Action with Modify. Any query failure or dangling step
        /// ID returns before phase three, so no action is saved from a partial read.
        /// </summary>
        public static bool ActionStepConvert(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameActionStepConvert);
            try
            {
                // Runs CheckRefresh on the tenant's cached interaction property definitions before
                // any step object is built; a false result ends the conversion.
                if (!context.connection.CheckRefresh(ierror, context, new CachedData[] {
                    context.tenant.interactionPropertyDefinitions
                    }))
                    return false;

                // Reads are positional: each GetString or GetValue index matches the column's
                // place in the SELECT list, so reordering a SELECT means changing its indexes too.
                // The Boolean casts assume those bit columns never come back NULL.
                StringTable<AgentEmail> agentEmails = new StringTable<AgentEmail>();
                item.Progress(listBox, "converting actions: loading ActionsAgentEmail steps");
                using (var instance = context.connection.Execute(@"SELECT ID, contactID, emailAddress, topicID, subject, body, note, resultName, isSecure, addSubjectRefNum, expectingResponse, notificationID, mailboxID, cc, bcc, groupName, parentID FROM ActionsAgentEmail", false, ierror, context))
                {
                    // A null Invocation means the query did not run; returning false here stops
                    // the conversion before any action is saved.
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        AgentEmail item_ = new AgentEmail();
                        // The step is stored under its ID string, the same string that
                        // ActionsSteps rows hold in their step ID columns and that the lookups
                        // below use.
                        agentEmails.Add(ID, item_);

                        item_._contactID = instance.GetString(1);
                        item_._emailAddress = instance.GetString(2);
                        item_._topicID = instance.GetString(3);
                        item_._subject = instance.GetString(4);
                        item_._bodyHtml = instance.GetString(5);
                        item_._note = instance.GetString(6);
                        // resultName is read as a nullable string, as are groupName and parentID
                        // below, unlike the underscore-prefixed fields.
                        item_.resultName = instance.GetNullableString(7);
                        item_.isSecure = (Boolean)instance.GetValue(8);
                        item_._addSubjectRefNum = (Boolean)instance.GetValue(9);
                        item_._expectingResponse = (Boolean)instance.GetValue(10);
                        item_._notificationID = instance.GetString(11);
                        item_._mailboxID = instance.GetString(12);
                        item_._cc = instance.GetString(13);
                        item_._bcc = instance.GetString(14);
                        item_.groupName = instance.GetNullableString(15);
                        item_._parentID = instance.GetNullableString(16);
                    }
                }

                // Ticket steps load the same way; column 7, assignToID, has no AgentEmail
                // counterpart, and there are no cc, bcc or mailbox fields.
                StringTable<Ticket> tickets = new StringTable<Ticket>();
                item.Progress(listBox, "converting actions: loading ActionsTicket steps");
                using (var instance = context.connection.Execute(@"SELECT ID, contactID, emailAddress, topicID, subject, body, note, assignToID, resultName, isTicketNotAskAQuestion, groupName, parentID FROM ActionsTicket", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        Ticket item_ = new Ticket();
                        tickets.Add(ID, item_);

                        item_._contactID = instance.GetString(1);
                        item_._emailAddress = instance.GetString(2);
                        item_._topicID = instance.GetString(3);
                        item_._subject = instance.GetString(4);
                        item_._bodyHtml = instance.GetString(5);
                        item_._note = instance.GetString(6);
                        item_._assignToID = instance.GetString(7);
                        item_.resultName = instance.GetNullableString(8);
                        item_.isTicketNotAskAQuestion = (Boolean)instance.GetValue(9);
                        item_.groupName = instance.GetNullableString(10);
                        item_._parentID = instance.GetNullableString(11);
                    }
                }

                // Note steps have no emailAddress column; column 7 carries isPublic.
                StringTable<Note> notes = new StringTable<Note>();
                item.Progress(listBox, "converting actions: loading ActionsNote steps");
                using (var instance = context.connection.Execute(@"SELECT ID, contactID, topicID, subject, body, note, resultName, isPublic, groupName, parentID FROM ActionsNote", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        Note item_ = new Note();
                        notes.Add(ID, item_);

                        item_._contactID = instance.GetString(1);
                        item_._topicID = instance.GetString(2);
                        item_._subject = instance.GetString(3);
                        item_._bodyHtml = instance.GetString(4);
                        item_._note = instance.GetString(5);
                        item_.resultName = instance.GetNullableString(6);
                        item_.isPublic = (Boolean)instance.GetValue(7);
                        item_.groupName = instance.GetNullableString(8);
                        item_._parentID = instance.GetNullableString(9);
                    }
                }

                // ContactFindCreate steps keep the two search strings, resultName,
                // ignoreBlankFields and groupName on the new object.
                StringTable<ContactFindCreate> contactFindCreates = new StringTable<ContactFindCreate>();
                item.Progress(listBox, "converting actions: loading ActionsContactFindCreate steps");
                using (var instance = context.connection.Execute(@"SELECT ID, emailSearch, idSearch, doPropertyUpdate, resultName, ignoreBlankFields, groupName FROM ActionsContactFindCreate", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        ContactFindCreate item_ = new ContactFindCreate();
                        contactFindCreates.Add(ID, item_);

                        item_.emailSearch = instance.GetNullableString(1);
                        item_.idSearch = instance.GetNullableString(2);
                        Boolean doPropertyUpdate = (Boolean)instance.GetValue(3);
                        item_.resultName = instance.GetNullableString(4);
                        item_.ignoreBlankFields = (Boolean)instance.GetValue(5);
                        item_.groupName = instance.GetNullableString(6);
                    }
                }

                // ChangeTopics steps carry only the target topicID.
                StringTable<ChangeTopic> changeTopics = new StringTable<ChangeTopic>();
                item.Progress(listBox, "converting actions: loading ActionsChangeTopics steps");
                using (var instance = context.connection.Execute(@"SELECT ID, topicID FROM ActionsChangeTopics", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        ChangeTopic item_ = new ChangeTopic();
                        changeTopics.Add(ID, item_);

                        item_.topicID = instance.GetString(1);
                    }
                }

                // Filter steps carry only the filterID.
                StringTable<Filter> filters = new StringTable<Filter>();
                item.Progress(listBox, "converting actions: loading ActionsFilter steps");
                using (var instance = context.connection.Execute(@"SELECT ID, filterID FROM ActionsFilter", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        Filter item_ = new Filter();
                        filters.Add(ID, item_);

                        item_.filterID = instance.GetString(1);
                    }
                }

                // SendAutoResponses steps carry the autoResponseID and mailboxID.
                StringTable<SendAutoResponse> sendAutoResponses = new StringTable<SendAutoResponse>();
                item.Progress(listBox, "converting actions: loading ActionsSendAutoResponses steps");
                using (var instance = context.connection.Execute(@"SELECT ID, autoResponseID, mailboxID FROM ActionsSendAutoResponses", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        SendAutoResponse item_ = new SendAutoResponse();
                        sendAutoResponses.Add(ID, item_);

                        item_.autoResponseID = instance.GetString(1);
                        item_.mailboxID = instance.GetString(2);
                    }
                }

                // The table's actionID column becomes changeActionID on the step; it is not the
                // owning action, since ownership comes only from ActionsSteps.
                StringTable<InteractionSetParent> interactionSetParents = new StringTable<InteractionSetParent>();
                item.Progress(listBox, "converting actions: loading ActionsInteractionSetParent steps");
                using (var instance = context.connection.Execute(@"SELECT ID, propertyID, actionID FROM ActionsInteractionSetParent", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        InteractionSetParent item_ = new InteractionSetParent();
                        interactionSetParents.Add(ID, item_);

                        item_.propertyID = instance.GetString(1);
                        item_.changeActionID = instance.GetString(2);
                    }
                }

                // propertyID, doAdd, value and description are copied onto the step object.
                StringTable<InteractionPropertySet> interactionPropertySets = new StringTable<InteractionPropertySet>();
                item.Progress(listBox, "converting actions: loading ActionsInteractionPropertySet steps");
                using (var instance = context.connection.Execute(@"SELECT ID, propertyID, doAdd, value, valueDate, description, isThreadProperty FROM ActionsInteractionPropertySet", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        InteractionPropertySet item_ = new InteractionPropertySet();
                        interactionPropertySets.Add(ID, item_);

                        item_.propertyID = instance.GetString(1);
                        item_.doAdd = (Boolean)instance.GetValue(2);
                        item_.value = instance.GetNullableString(3);
                        DateTime? valueDate = instance.GetNullableValue<DateTime>(4);
                        item_.description = instance.GetNullableString(5);
                    }
                }

                // ForwardExternal rows carry only an ID, so each step object is created empty and
                // serves as a lookup target for ActionsSteps.
                StringTable<ForwardExternal> forwardExternals = new StringTable<ForwardExternal>();
                item.Progress(listBox, "converting actions: loading ActionsForwardExternal steps");
                using (var instance = context.connection.Execute(@"SELECT ID FROM ActionsForwardExternal", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        ForwardExternal item_ = new ForwardExternal();
                        forwardExternals.Add(ID, item_);

                    }
                }

                // InteractionResolve steps, like ForwardExternal, are empty objects keyed by ID.
                StringTable<InteractionResolve> interactionResolves = new StringTable<InteractionResolve>();
                item.Progress(listBox, "converting actions: loading ActionsInteractionResolve steps");
                using (var instance = context.connection.Execute(@"SELECT ID FROM ActionsInteractionResolve", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        InteractionResolve item_ = new InteractionResolve();
                        interactionResolves.Add(ID, item_);

                    }
                }

                // MyAccountSubscriptions steps are likewise empty objects keyed by ID.
                StringTable<MyAccountSubscriptions> myAccountSubscriptions = new StringTable<MyAccountSubscriptions>();
                item.Progress(listBox, "converting actions: loading ActionsMyAccountSubscriptions steps");
                using (var instance = context.connection.Execute(@"SELECT ID FROM ActionsMyAccountSubscriptions", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        MyAccountSubscriptions item_ = new MyAccountSubscriptions();
                        myAccountSubscriptions.Add(ID, item_);

                    }
                }

                // ActionsSelectAgentsList has one row per recipient, so rows are grouped by
                // actionSelectAgentID, and a null from the indexer is treated as an unseen ID.
                // Example: rows (5,101), (5,102), (9,101) give two steps, "5" with recipients 101
                // and 102 and "9" with 101. Only IDs with at least one list row get an entry.
                StringTable<SelectAgents> selectAgents = new StringTable<SelectAgents>();
                item.Progress(listBox, "converting actions: loading ActionsSelectAgentsList steps");
                using (var instance = context.connection.Execute(@"SELECT actionSelectAgentID, contactID FROM ActionsSelectAgentsList", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        SelectAgents item_ = selectAgents[ID];
                        if (item_ == null)
                        {
                            item_ = new SelectAgents();
                            selectAgents.Add(ID, item_);
                        }

                        item_.recipientIDs.Add(instance.GetString(1));
                    }
                }

                // Each ActionsSteps row is one step of ownerActionID. Sorting by owner then
                // [order] makes the appends below follow each action's stored order. Example: rows
                // (3, order 2, note 40) and (3, order 1, ticket 8) produce action 3 with steps
                // ticket 8 then note 40.
                item.Progress(listBox, "converting actions: loading ActionsSteps data");
                StringTable<Action> actions = new StringTable<Action>();
                using (var instance = context.connection.Execute(@"SELECT ownerActionID, actionAgentEmailID, actionChangeTopicsID, actionContactFindCreateID, actionFilterID, actionForwardExternalID, actionInteractionPropertySetID, actionInteractionResolveID, actionInteractionSetParentID, actionMyAccountSubscriptionsID, actionNoteID, actionSelectAgentsID, actionSendAutoResponsesID, actionTicketID FROM ActionsSteps ORDER BY [ownerActionID], [order] ASC", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string ID = instance.GetString(0);
                        // An owner's first row creates its Action; the indexer assignment stores
                        // it for that owner's later rows.
                        Action item_ = actions[ID];
                        if (item_ == null)
                        {
                            item_ = new Action();
                            item_.actionID = ID;
                            actions[ID] = item_;
                        }

                        // Columns 1 to 13 are checked in SELECT order and the first non-null one
                        // decides the step type; continue skips the rest, so any further non-null
                        // column in the same row is ignored. A row with all thirteen NULL adds no
                        // step, though its Action still exists and is saved with whatever steps it
                        // has.
                        string id;
                        if ((id = instance.GetNullableString(1)) != null)
                        {
                            // A step ID not found in the loaded table ends the conversion with
                            // ierror.InternalError's result, naming that ID; no action has been
                            // saved yet at this point.
                            if (agentEmails[id] == null)
                                return ierror.InternalError(context, "Invalid action AgentEmail step ID: {0}", id);

                            item_.steps.Add(agentEmails[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(2)) != null)
                        {
                            if (changeTopics[id] == null)
                                return ierror.InternalError(context, "Invalid action ChangeTopic step ID: {0}", id);

                            item_.steps.Add(changeTopics[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(3)) != null)
                        {
                            if (contactFindCreates[id] == null)
                                return ierror.InternalError(context, "Invalid action ContactFindCreate step ID: {0}", id);

                            item_.steps.Add(contactFindCreates[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(4)) != null)
                        {
                            if (filters[id] == null)
                                return ierror.InternalError(context, "Invalid action Filter step ID: {0}", id);

                            item_.steps.Add(filters[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(5)) != null)
                        {
                            if (forwardExternals[id] == null)
                                return ierror.InternalError(context, "Invalid action ForwardExternal step ID: {0}", id);

                            item_.steps.Add(forwardExternals[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(6)) != null)
                        {
                            if (interactionPropertySets[id] == null)
                                return ierror.InternalError(context, "Invalid action InteractionPropertySet step ID: {0}", id);

                            item_.steps.Add(interactionPropertySets[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(7)) != null)
                        {
                            if (interactionResolves[id] == null)
                                return ierror.InternalError(context, "Invalid action InteractionResolve step ID: {0}", id);

                            item_.steps.Add(interactionResolves[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(8)) != null)
                        {
                            if (interactionSetParents[id] == null)
                                return ierror.InternalError(context, "Invalid action InteractionSetParent step ID: {0}", id);

                            item_.steps.Add(interactionSetParents[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(9)) != null)
                        {
                            if (myAccountSubscriptions[id] == null)
                                return ierror.InternalError(context, "Invalid action MyAccountSubscriptions step ID: {0}", id);

                            item_.steps.Add(myAccountSubscriptions[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(10)) != null)
                        {
                            if (notes[id] == null)
                                return ierror.InternalError(context, "Invalid action Note step ID: {0}", id);

                            item_.steps.Add(notes[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(11)) != null)
                        {
                            // SelectAgents entries exist only for IDs found in
                            // ActionsSelectAgentsList, so this lookup depends on that grouping
                            // above.
                            if (selectAgents[id] == null)
                                return ierror.InternalError(context, "Invalid action SelectAgents step ID: {0}", id);

                            item_.steps.Add(selectAgents[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(12)) != null)
                        {
                            if (sendAutoResponses[id] == null)
                                return ierror.InternalError(context, "Invalid action SendAutoResponses step ID: {0}", id);

                            item_.steps.Add(sendAutoResponses[id]);
                            continue;
                        }

                        if ((id = instance.GetNullableString(13)) != null)
                        {
                            if (tickets[id] == null)
                                return ierror.InternalError(context, "Invalid action Ticket step ID: {0}", id);

                            item_.steps.Add(tickets[id]);
                            continue;
                        }

                    }
                }

                // Copying the values into a list gives a count and an index for the progress text,
                // for example "saving action 3 of 40: 17". Actions with no ActionsSteps rows never
                // enter the table and are not saved here.
                List<Action> allActions = new List<Action>(actions.Values);
                for (int i = 0, i_max = allActions.Count; i < i_max; i++)
                {
                    Action actionItem = allActions[i];
                    item.Progress(listBox, String.Format("converting actions: saving action {0} of {1}: {2}", i+1, i_max, actionItem.actionID));

                    // Each action is saved with its own rebuilt steps list; the first failure
                    // stops the loop after the earlier actions' Modify calls have already run.
                    if (!actionItem.Modify(actionItem.steps, ierror, context))
                        return false;
                }

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for RoundRobinAssignment.
        /// </summary>
        static string nameRoundRobinAssignment = "Version25 RoundRobinAssignment";

        /// <summary>
        /// Adds AgentsOptions.lastTimeQueued before installing the shared procedures that set and
        /// get the last queued time.
        /// </summary>
        static bool RoundRobinAssignment(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRoundRobinAssignment);
            try
            {
                if (!DoUpdateTableColumn("Round Robin Assignment", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Column[] {
                    new Column("AgentsOptions", "lastTimeQueued", "[datetime]", true)}))
                    return false;

                if (!Procedures.DoUpdateStoredProcedures("Round Robin Assignment", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    Shared.iService.Database.Procedures.iServiceAgentsOptionsLastQueuedSet,
                    Shared.iService.Database.Procedures.iServiceAgentsOptionsLastQueuedGet}))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for AutoCC.
        /// </summary>
        static string nameAutoCC = "Version25 AutoCC";

        /// <summary>
        /// Adds the ntext reCC column to InteractionsEmails before installing
        /// iServiceInteractionsEmailsGet, whose inline query selects reCC as its fourth column.
        /// </summary>
        static bool AutoCC(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAutoCC);
            try
            {
                if (!DoUpdateTableColumn("Auto CC", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Column[] {
                    new Column("InteractionsEmails", "reCC", "[ntext]", true)}))
                    return false;

                if (!Procedures.DoUpdateStoredProcedures("Auto CC", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    Shared.iService.Database.Procedures.iServiceInteractionsEmailsCreate,
                    new Procedure<IntStringID>("iServiceInteractionsEmailsGet", false, Parameters("@interactionID int"), @"SELECT rawMessageID, subject, fromAddress, reCC FROM InteractionsEmails WHERE interactionID = @interactionID")}))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for DecodedEmailBodies.
        /// </summary>
        static string nameDecodedEmailBodies = "Version25 DecodedEmailBodies";

        /// <summary>
        /// Splits raw message text out of FilesText into FilesRawMessages and replaces
        /// InteractionsEmailsBodies with InteractionsEmailsBodiesDecoded. DecodeEmailBodies, passed
        /// as the drop callback, does the data move; the procedures after it are installed only
        /// when the drop step succeeds.
        /// </summary>
        static bool DecodedEmailBodies(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDecodedEmailBodies);
            try
            {
                // FilesRawMessages keys each stored text by a unique 32-character hash, so
                // identical texts are stored once. InteractionsEmailsBodiesDecoded links an
                // interaction to a FilesText row, with a unique magic value and an isPlain flag.
                if (!DoUpdateTableAdd("Decoded Message Bodies", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Table("FilesRawMessages", Fields(
                            "[ID] [int] IDENTITY (1, 1) NOT NULL",
                            "[hash] [char] (32) NOT NULL UNIQUE NONCLUSTERED",
                            "[data] [ntext] NOT NULL"),
                            Constraints("CONSTRAINT [PK_FilesRawMessages] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"),
                            ForeignKeys(),
                            Tables.Indexes()),
                        new Table("InteractionsEmailsBodiesDecoded", Fields(
                            "[ID] [int] IDENTITY (1, 1) NOT NULL",
                            "[magic] [int] NOT NULL UNIQUE NONCLUSTERED",
                            "[interactionID] [int] NOT NULL",
                            "[fileID] [int] NOT NULL",
                            "[isPlain] [bit] NOT NULL"),
                            Constraints("CONSTRAINT [PK_InteractionsEmailsBodiesDecoded] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"),
                            ForeignKeys(
                                new Table.ForeignKeyConstraint("FK_InteractionsEmailsBodiesDecoded_fileID", "fileID", "FilesText", "ID"),
                                new Table.ForeignKeyConstraint("FK_InteractionsEmailsBodiesDecoded_interactionID", "interactionID", "Interactions", "ID")),
                            Tables.Indexes(
                                new Table.Index(true, Columns("interactionID"), "NCI_InteractionsEmailsBodiesDecoded_interactionID")))
                    ))
                    return false;

                // The join reads RawMessages.textFileID as a FilesRawMessages ID, which holds once
                // MoveRawMessages has repointed that column during the drop step below.
                if (!Procedures.DoUpdateStoredProcedures("Decoded Message Bodies", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    new Procedure<IntStringID>("iServiceRawMessagesGetText", false, Parameters("@ID int"), @"SELECT f.data FROM RawMessages r, FilesRawMessages f WHERE r.ID = @ID AND r.textFileID = f.ID")}))
                    return false;

                if (!DoUpdateTableDrop("Decoded Message Bodies", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, DecodeEmailBodies, new string[] {
                    "InteractionsEmailsBodies"}))
                    return false;

                // iServiceFormsDelete clears website registration references, then deletes the
                // form's FormsActions rows before the form, since FK_FormsActions_formID points at
                // Forms; it needs FormsActions and iServiceActionsCleanup from MultiActionForms.
                // iServiceFilesRawMessagesAdd returns the new ID by looking it up through the
                // unique hash, so an existing hash makes its insert fail.
                if (!Procedures.DoUpdateStoredProcedures("Decoded Message Bodies", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    new Procedure<IntStringID>("iServiceFormsDelete", true, Parameters("@formID int"), @"UPDATE Websites SET registrationFormID = null WHERE registrationFormID = @formID
                    DELETE FROM FormsActions WHERE formID = @formID
                    DELETE FROM Forms WHERE ID = @formID
                    EXEC iServiceActionsCleanup"),
                    new Procedure<IntStringID>("iServiceInteractionsEmailsBodiesDecodedGet", false, Parameters("@interactionID int"), @"SELECT ID, isPlain FROM InteractionsEmailsBodiesDecoded WHERE interactionID = @interactionID"),
                    new Procedure<string, string>("iServiceFilesRawMessagesAdd", true, Parameters("@hash char(32)", "@data ntext"), @"INSERT INTO FilesRawMessages(hash, data) VALUES(@hash, @data)
                    SELECT ID FROM FilesRawMessages WHERE hash = @hash"),
                    Shared.iService.Database.Procedures.iServiceFilesRawMessagesFind}))
                    return false;

                // Removes the three procedures built on the InteractionsEmailsBodies table.
                if (!Procedures.DoUpdateStoredProceduresDelete("Decoded Message Bodies", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new string[] {
                    "iServiceInteractionsEmailsBodiesAdd",
                    "iServiceInteractionsEmailsBodiesGet",
                    "iServiceInteractionsEmailsBodiesGetFragment" }))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// One RawMessages row during the move: its ID, the FilesText row it points at now, and
        /// that text's hash, the key used to find its FilesRawMessages row.
        /// </summary>
        class RawMessage
        {
            public string rawMessageID;
            public string filesTextID;
            public string hash;
        }

        /// <summary>
        /// Context label for MoveRawMessages.
        /// </summary>
        static string nameMoveRawMessages = "Version25 MoveRawMessages";

        /// <summary>
        /// Moves raw message text out of FilesText into FilesRawMessages and repoints
        /// RawMessages.textFileID. It prunes unreferenced rows, copies each distinct hash once,
        /// commits, then in a new transaction lifts the textFileID constraints, updates every row,
        /// and restores the constraints with the key now pointing at FilesRawMessages. It returns
        /// false on any failure, or when Form1.isQuitting is set during either loop.
        /// </summary>
        public static bool MoveRawMessages(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMoveRawMessages);

            try
            {
                item.Progress(listBox, String.Format("Deleting unreferenced Raw Messages..."));
                // Fragments are pruned first, so a raw message whose only reference was an unused
                // fragment also goes in the second statement.
                if (!context.connection.NonQueryCommand(@"DELETE FROM RawMessagesFragments WHERE ID NOT IN (SELECT rawMessageFragmentID FROM InteractionsAttachments) AND 
                                                           ID NOT IN (SELECT rawMessageFragmentID FROM InteractionsEmailsBodies)
                    DELETE FROM RawMessages WHERE ID NOT IN (SELECT rawMessageID FROM InteractionsEmails) AND
                                                  ID NOT IN (SELECT rawMessageID FROM RawMessagesFragments)", true, ierror, context))
                    return false;

                item.Progress(listBox, String.Format("Reading raw message info"));
                List<RawMessage> rawList = new List<RawMessage>();
                // The join keeps only raw messages whose textFileID matches a FilesText row; each
                // one is repointed in the update loop below.
                using (Invocation instance = context.connection.Execute(@"SELECT rm.[ID], rm.textFileID, ft.[hash] FROM RawMessages rm, FilesText ft WHERE rm.textFileID = ft.[ID]", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        RawMessage item_ = new RawMessage();
                        item_.rawMessageID = instance.GetString(0);
                        item_.filesTextID = instance.GetString(1);
                        item_.hash = instance.GetString(2);
                        rawList.Add(item_);
                    }
                }

                // Hashes already in FilesRawMessages, so a shared text or a rerun does not copy
                // the same hash twice.
                StringSet hashes = new StringSet();
                item.Progress(listBox, String.Format("Reading existing FilesRawMessages hashes..."));
                using (Invocation instance = context.connection.Execute(@"SELECT [hash] FROM FilesRawMessages", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string hash = instance.GetString(0);
                        hashes.Add(hash);
                    }
                }

                // Ends the current transaction before the copy loop; a new one begins only after
                // all copies are made.
                if (!context.connection.CommitTransaction(ierror, context))
                    return false;

                for (int i = 0, i_max = rawList.Count; i < i_max; i++)
                {
                    if (Form1.isQuitting)
                        return false;

                    RawMessage item_ = rawList[i];
                    // Copying goes by hash, not by raw message: after the first copy the hash is
                    // added to the set. Example: three raw messages whose texts share one hash
                    // cause a single insert.
                    if (!hashes.Has(item_.hash))
                    {
                        item.Progress(listBox, String.Format("Moving raw message data {0} of {1}", i + 1, i_max));

                        // INSERT...SELECT copies hash and data inside the database by FilesText
                        // ID, so the text itself is never read into this process.
                        string insertCommand = String.Format(@"INSERT INTO FilesRawMessages([hash], data) SELECT [hash], [data] FROM FilesText WHERE ID = {0}", item_.filesTextID);
                        if (!context.connection.NonQueryCommand(insertCommand, true, ierror, context))
                            return false;

                        hashes.Add(item_.hash);
                    }
                }

                // Maps every stored hash to its FilesRawMessages ID; hash is unique in that table,
                // so Add never meets a repeated key.
                Hashtable<string, string> rmHashes = new Hashtable<string, string>();
                item.Progress(listBox, String.Format("Reading all FilesRawMessages hashes..."));
                using (Invocation instance = context.connection.Execute(@"SELECT ID, [hash] FROM FilesRawMessages", false, ierror, context))
                {
                    if (instance == null)
                        return false;

                    while (instance.Read())
                    {
                        string hashID = instance.GetString(0);
                        string hash = instance.GetString(1);
                        rmHashes.Add(hash, hashID);
                    }
                }

                // The repointing below runs in one transaction, committed at the end.
                if (!context.connection.BeginTransaction(ierror, context))
                    return false;

                item.Progress(listBox, String.Format("Removing table constraints..."));
                // The table list names only the mailbox key, leaving no key on textFileID while
                // its values are switched to IDs from a different table.
                if (!ForeignKey.Execute(item, listBox, ierror, context,
                    new ForeignKey.Table("RawMessages",
                        new Table.ForeignKeyConstraint("FK_RawMessages_mailboxID", "mailboxID", "Mailboxes", "ID"))))
                    return false;

                // The unique constraint is dropped because the two tables' identity IDs overlap:
                // if row A still holds FilesText ID 5 and row B is updated to FilesRawMessages ID
                // 5 first, the two would collide mid-loop.
                if (!Tables.DropConstraintUnique("RawMessages", "textFileID", ierror, context))
                    return false;

                for (int i = 0, i_max = rawList.Count; i < i_max; i++)
                {
                    if (Form1.isQuitting)
                        return false;

                    item.Progress(listBox, String.Format("Updating raw message file ID {0} of {1}", i + 1, i_max));
                    RawMessage item_ = rawList[i];

                    // Every hash in rawList was either already present or copied above, so the
                    // lookup finds an ID for each row.
                    string updateCommand = String.Format(@"UPDATE RawMessages SET [textFileID] = {0} WHERE ID = {1}", rmHashes[item_.hash], item_.rawMessageID);
                    if (!context.connection.NonQueryCommand(updateCommand, true, ierror, context))
                        return false;
                }

                item.Progress(listBox, String.Format("Restoring RawMessages table constraints..."));
                // Restored with textFileID now keyed to FilesRawMessages under
                // FK_RawMessages_filesRawMessageID.
                if (!ForeignKey.Execute(item, listBox, ierror, context,
                    new ForeignKey.Table("RawMessages",
                        new Table.ForeignKeyConstraint("FK_RawMessages_mailboxID", "mailboxID", "Mailboxes", "ID"),
                        new Table.ForeignKeyConstraint("FK_RawMessages_filesRawMessageID", "textFileID", "FilesRawMessages", "ID"))))
                    return false;

                if (!Tables.CreateConstraintUnique("RawMessages", "textFileID", "U_RawMessages_textFileID", ierror, context))
                    return false;

                if (!context.connection.CommitTransaction(ierror, context))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameDecodeEamilBodies = "Version25 DecodeEamilBodies";

        /// <summary>
        /// Drop callback for InteractionsEmailsBodies. It commits first because SQL Server does not
        /// allow full-text index DDL inside a user transaction, drops the full-text index keyed on
        /// PK_FilesText if there is one, runs MoveRawMessages, clears the old body table, prunes
        /// FilesText rows that nothing refers to, rebuilds the full-text index and begins a
        /// transaction again before returning.
        /// </summary>
        public static bool DecodeEmailBodies(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDecodeEamilBodies);
            
            try
            {
                if (!context.connection.CommitTransaction(ierror, context))
                    return false;

                int indexCount = 0;
                // Counts full-text indexes whose key index is PK_FilesText, so the DROP runs only
                // when such an index exists and a run without one does not fail.
                if (!context.connection.ScalarCommandInt("select COUNT(1) from sys.indexes i, sys.fulltext_indexes ft WHERE i.object_id = ft.object_id AND ft.unique_index_id = i.index_id AND i.name = 'PK_FilesText'", false, ref indexCount, ierror, context))
                    return false;

                if (indexCount > 0)
                    if (!context.connection.NonQueryCommand("DROP FULLTEXT INDEX ON FilesText", true, ierror, context))
                        return false;

                // MoveRawMessages commits its own work before returning, so the statements below
                // again run outside a transaction until the BeginTransaction at the end.
                if (!MoveRawMessages(item, listBox, ierror, context))
                    return false;

                item.Progress(listBox, String.Format("Reading email body data."));

                item.Progress(listBox, String.Format("Removing old message fragments."));
                // Empties InteractionsEmailsBodies, the table DecodedEmailBodies lists for
                // dropping.
                if (!context.connection.NonQueryCommand(@"DELETE FROM InteractionsEmailsBodies
                                                 DELETE FROM RawMessagesFragments WHERE ID IN (SELECT rawMessageFragmentID FROM InteractionsEmailsBodies)", true, ierror, context))
                    return false;

                item.Progress(listBox, String.Format("Deleting old FilesText data."));
                // FilesText keeps only rows still referenced by compositions, decoded bodies or
                // SmtpOut messages; raw message text now lives in FilesRawMessages, so its old
                // rows are removed here.
                if (!context.connection.NonQueryCommand(@"DELETE FROM FilesText WHERE ID NOT IN (SELECT bodyFileID FROM InteractionsCompositions) AND
                                                                             ID NOT IN (SELECT bodyHtmlFileID FROM InteractionsCompositions) AND
                                                                             ID NOT IN (SELECT noteFileID FROM InteractionsCompositions) AND
                                                                             ID NOT IN (SELECT fileID FROM InteractionsEmailsBodiesDecoded) AND
                                                                             ID NOT IN (SELECT bodyFileID FROM SmtpOut) AND
                                                                             ID NOT IN (SELECT bodyHtmlFileID FROM SmtpOut)", true, ierror, context))
                    return false;

                item.Progress(listBox, String.Format("Re-creating Full Text Index..."));
                // Recreated on the same PK_FilesText key index that the count above checks for,
                // after the pruning has shrunk the table.
                if (!context.connection.NonQueryCommand("CREATE FULLTEXT INDEX ON FilesText(data Language 1033) KEY INDEX PK_FilesText WITH CHANGE_TRACKING AUTO", true, ierror, context))
                    return false;

                // Reopens a transaction to balance the commit at entry, so the caller gets one
                // back.
                if (!context.connection.BeginTransaction(ierror, context))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for AuditDescriptionCodes.
        /// </summary>
        static string nameAuditDescriptionCodes = "Version25 AuditDescriptionCodes";

        /// <summary>
        /// Adds audit description codes: the lookup table, an int descriptionCode column on
        /// InteractionsStatusAudit, procedures that create interactions with a code and add or list
        /// codes, default rows, an index, and the audit table's foreign keys. The default rows are
        /// written before the foreign key to AuditDescriptionCodes is set.
        /// </summary>
        static bool AuditDescriptionCodes(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAuditDescriptionCodes);
            try
            {
                // Saved before DoUpdateTableAdd can change updateCurrentIndex through its ref
                // parameter, so DoUpdateTableDefaultData below receives the index from where this
                // step began.
                int indexSetup = updateCurrentIndex;
                if (!DoUpdateTableAdd("Audit Description Codes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        new Table("AuditDescriptionCodes", Fields(
                            "[ID] [int] IDENTITY(1, 1) NOT NULL",
                            "[name] [nvarchar] (256) NOT NULL UNIQUE NONCLUSTERED"),
                            Constraints("CONSTRAINT [PK_AuditDescriptionCodes] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"),
                            ForeignKeys(),
                            Tables.Indexes())
                    ))
                    return false;

                if (!DoUpdateTableColumn("Audit Description Codes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Column[] {
                    new Column("InteractionsStatusAudit", "descriptionCode", "[int]", true)}))
                    return false;

                // The ten generic type arguments match the ten SQL parameters one to one. The
                // procedure inserts the interaction, finds its ID by magic, writes the first audit
                // row with @descriptionCode, and returns that ID in its final SELECT.
                if (!Procedures.DoUpdateStoredProcedures("Audit Description Codes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    new Procedure<IntStringID, IntStringID, int, DateTime, IntStringID, IntStringID, IntStringID, IntStringID, string, IntStringID>("iServiceInteractionsCreate", true, Parameters("@customerContactID int", "@topicID int", "@magic int", "@timeStamp datetime", "@statusID int", "@typeID int", "@assignedToContactID int", "@modifierContactID int", "@description nvarchar(256)", "@descriptionCode int"), true, @"INSERT INTO Interactions(type, customerContactID, topicID, magic, timeStamp, statusID, assignedToContactID, lastToModifyContactID) VALUES(@typeID, @customerContactID, @topicID, @magic, @timeStamp, @statusID, @assignedToContactID, @modifierContactID)
                    DECLARE @interactionID int
                    SELECT @interactionID = ID FROM Interactions WHERE magic = @magic
                    INSERT INTO InteractionsStatusAudit(interactionID, timeStamp, modifierContactID, assignedToContactID, statusID, topicID, description, descriptionCode) VALUES(@interactionID, @timeStamp, @modifierContactID, @assignedToContactID, @statusID, @topicID, @description, @descriptionCode)
                    SELECT @interactionID"),

                    Shared.iService.Database.Procedures.iServiceInteractionTypesAdd,

                    Shared.iService.Database.Procedures.iServiceAuditDescriptionCodesAdd,

                    Shared.iService.Database.Procedures.iServiceAuditDescriptionCodesList}))
                    return false;

                // CreateAuditDescriptionCodes fills the new table through the tenant's
                // descriptionCodes object.
                if (!DoUpdateTableDefaultData("Audit Description Codes: set default data", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                    CreateAuditDescriptionCodes,
                    indexSetup))
                    return false;

                if (!Indexes.DoUpdateIndexes("Audit Description Codes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Indexes.Index[] {
                    new Indexes.Index("InteractionsStatusAudit", true, Columns("descriptionCode"), "NCI_InteractionsStatusAudit_descriptionCode")}))
                    return false;

                // Lists the audit table's keys to interactions, topics, contacts and status, and
                // the new FK_InteractionsStatusAudit_descriptionCode to AuditDescriptionCodes.
                if (!ForeignKey.DoUpdateForeignKey("Audit Description Codes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ForeignKey.Table[] {
                        new ForeignKey.Table("InteractionsStatusAudit", 
                            new Table.ForeignKeyConstraint("FK_InteractionsStatusAudit_interactionID", "interactionID", "Interactions", "ID"),
                            new Table.ForeignKeyConstraint("FK_InteractionsStatusAudit_topicID", "topicID", "Topics", "ID"),
                            new Table.ForeignKeyConstraint("FK_InteractionsStatusAudit_assignedToContactID", "assignedToContactID", "Contacts", "ID"),
                            new Table.ForeignKeyConstraint("FK_InteractionsStatusAudit_modifierContactID", "modifierContactID", "Contacts", "ID"),
                            new Table.ForeignKeyConstraint("FK_InteractionsStatusAudit_descriptionCode", "descriptionCode", "AuditDescriptionCodes", "ID"),
                            new Table.ForeignKeyConstraint("FK_InteractionsStatusAudit_statusID", "statusID", "Status", "ID")) }))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Default-data callback: asks context.tenant.descriptionCodes to SetupDefault and passes a
        /// failure on as false.
        /// </summary>
        public static bool CreateAuditDescriptionCodes(Form1.UpdateItem item, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateAuditDescriptionCodes);

            try
            {
                if (!context.tenant.descriptionCodes.SetupDefault(ierror, context))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameCreateAuditDescriptionCodes = "Version25 CreateAuditDescriptionCodes";

        static string nameInteractionContactSearch = "Version25 InteractionContactSearch";

        /// <summary>
        /// Reinstalls the shared iServiceInteractionsSearchOwnerLogin procedure.
        /// </summary>
        static bool InteractionContactSearch(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameInteractionContactSearch);
            try
            {
                if (!Procedures.DoUpdateStoredProcedures("Interaction Contact Search", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    Shared.iService.Database.Procedures.iServiceInteractionsSearchOwnerLogin}))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameMailboxErrorsIndexes = "Version25 MailboxErrorsIndexes";

        /// <summary>
        /// Reinstalls iServiceMailboxesUserErrorsGet and indexes SmtpOutFailure.smtpMessageID and
        /// MailboxesUserErrors.timeStamp.
        /// </summary>
        static bool MailboxErrorsIndexes(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMailboxErrorsIndexes);
            try
            {
                if (!Procedures.DoUpdateStoredProcedures("Mailbox Errors Indexes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    Shared.iService.Database.Procedures.iServiceMailboxesUserErrorsGet}))
                    return false;

                if (!Indexes.DoUpdateIndexes("Mailbox Errors Indexes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Indexes.Index[] {
                    new Indexes.Index("SmtpOutFailure", true, Columns("smtpMessageID"), "NCI_SmtpOutFailure_smtpMessageID"),
                    new Indexes.Index("MailboxesUserErrors", true, Columns("timeStamp"), "NCI_MailboxesUserErrors_timeStamp")}))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameInteractionHistoryRoots = "Version25 InteractionHistoryRoots";

        /// <summary>
        /// Reinstalls the shared fn_ThreadRootForOwner function under the thread roots heading.
        /// </summary>
        static bool InteractionHistoryRoots(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameInteractionHistoryRoots);
            try
            {
                if (!DoUpdateStoredFunctions("Interaction History Thread Roots", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new FunctionBase[] {
                    Shared.iService.Database.Functions.fn_ThreadRootForOwner,
                    }))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        static string nameAgentAccessSearch = "Version25 AgentAccessSearch";

        /// <summary>
        /// Both inline procedures create #allaccess and #allskills before calling
        /// iService_SubComputeAccessAll and iService_SubComputeSkillsAll, which lets those nested
        /// procedures see the temp tables. They return agents with access to the topic's segment,
        /// minus any agent lacking a needed skill: a topic needing skills 1 and 2 keeps an agent
        /// holding both and drops one holding only 1. The interaction version also requires skills
        /// whose property value matches one of the interaction's properties.
        /// </summary>
        static bool AgentAccessSearch(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameAgentAccessSearch);
            try
            {
                if (!Procedures.DoUpdateStoredProcedures("Agent Access Search", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[] {
                    new Procedure<IntStringID>("iServiceAgentsGetForTopic", false, Parameters("@topicID int"), @"CREATE TABLE #allaccess (agentID int, segmentID int )
                    CREATE TABLE #allskills (agentID int, skillID int )
                    EXEC iService_SubComputeAccessAll
                    EXEC iService_SubComputeSkillsAll
                    CREATE TABLE #needskills (skillID int )
                    INSERT INTO #needskills (skillID) SELECT ts.skillID FROM TopicsSkills ts WHERE ts.ownerTopicID = @topicID
                    SELECT DISTINCT ao.contactID FROM AgentsOptions ao, #allaccess aa, Topics t WHERE ao.contactID = aa.agentID AND aa.segmentID = t.segmentID AND t.ID = @topicID 
	                    AND ao.contactID NOT IN (SELECT ao.contactID FROM AgentsOptions ao, #needskills ns WHERE ns.skillID NOT IN (SELECT skillID FROM #allskills s WHERE s.agentID = ao.contactID))
                    DROP TABLE #needskills
                    DROP TABLE #allskills
                    DROP TABLE #allaccess"),
                    new Procedure<IntStringID>("iServiceAgentsGetForInteraction", false, Parameters("@interactionID int"), @"CREATE TABLE #allaccess (agentID int, segmentID int )
                    CREATE TABLE #allskills (agentID int, skillID int )
                    EXEC iService_SubComputeAccessAll
                    EXEC iService_SubComputeSkillsAll
                    CREATE TABLE #needskills (skillID int )
                    INSERT INTO #needskills (skillID) SELECT DISTINCT ts.skillID FROM Interactions i, Topics t, TopicsSkills ts WHERE i.ID = @interactionID AND i.topicID = t.ID AND t.ID = ts.ownerTopicID
                    INSERT INTO #needskills (skillID) SELECT DISTINCT s.ID FROM InteractionsProperties ip, InteractionsPropertyDefinitions d, Skills s WHERE ip.interactionID = @interactionID AND ip.propertyID = d.ID AND d.ID = s.propertyID AND ip.propertyValue = s.propertyValue
                    SELECT DISTINCT ao.contactID FROM AgentsOptions ao, #allaccess aa, Interactions i, Topics t WHERE i.ID = @interactionID AND i.topicID = t.ID AND ao.contactID = aa.agentID AND aa.segmentID = t.segmentID
                        AND ao.contactID NOT IN (SELECT ao.contactID FROM AgentsOptions ao, #needskills ns WHERE ns.skillID NOT IN (SELECT skillID FROM #allskills s WHERE s.agentID = ao.contactID))
                    DROP TABLE #needskills
                    DROP TABLE #allskills
                    DROP TABLE #allaccess"),
                    Shared.iService.Database.Procedures.iServiceAgentsGetForSegment}))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Context label for DoUpdates.
        /// </summary>
        static string nameDoUpdates = "Version25 DoUpdates";

        /// <summary>
        /// Entry for this version. Steps run in a fixed order, and the order matters:
        /// DecodedEmailBodies installs iServiceFormsDelete, which uses FormsActions and
        /// iServiceActionsCleanup from MultiActionForms. Only after every step succeeds does
        /// DoUpdateVersion move version to 26 by ref.
        /// </summary>
        public static bool DoUpdates(ref int version, Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameDoUpdates);
            try
            {
                // A database already past 25 needs nothing from this class. Example: version 26
                // returns true with no steps run or listed.
                if (version > 25)
                    return true;

                // Below 25, a Detect request runs every step here as NoDetect; at exactly 25 the
                // caller's action passes through unchanged. Example: version 24 with Detect runs
                // all twelve steps with NoDetect.
                if (version < 25 && action == Form1.UpdateAction.Detect)
                    action = Form1.UpdateAction.NoDetect;

                if (!ReportsProcedures(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!MassInteractionDelete(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!FindAnswerForms(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!MultiActionForms(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!RoundRobinAssignment(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!AutoCC(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!DecodedEmailBodies(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!AuditDescriptionCodes(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!InteractionContactSearch(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!MailboxErrorsIndexes(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!InteractionHistoryRoots(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                if (!AgentAccessSearch(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                // Reached only when all twelve steps have returned true; version is updated
                // through its ref parameter for the caller's next version check.
                if (!DoUpdateVersion(ref version, 26, action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context))
                    return false;

                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }
    }
}
