/*
 * Brings a tenant database from schema version 27 to 28 by running a fixed sequence of update
 * groups. Each group is a static method that hands table, column, index, foreign-key, view,
 * stored-procedure, function, lookup-value or template-variable definitions to the shared Actions
 * helpers. DoUpdates is the only public entry point: it skips everything when the version is
 * already past 27, then calls the groups in order and finally passes 28 to the version step. Every
 * group threads the same action, progress index, haveUpdates flag, list box and error sink through
 * its steps, and it stops at the first step that returns false. Some groups depend on database
 * objects that earlier groups create, so the call order matters.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SolriVan.Shared;
using iServiceDatabase = SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;
using Table = SolriVan.Shared.Database.Build.Tables.Table;
using static SolriVan.Shared.Database.Functions;
using static SolriVan.Shared.Database.Procedures;
using Procedure = SolriVan.Shared.Database.Procedures.Procedure;
using Sample.GUI;

namespace SolriVan.iService.UpdateApp.Tenant
{
    /// <summary>
    /// Extends VersionUtil. Every member is static, and DoUpdates is the only one declared public;
    /// the other methods are reached only through it.
    /// </summary>
    public class Version27 : VersionUtil
    {
        /// <summary>
        /// There is one name per method, passed by ref into the Context constructor at the top of
        /// the matching method. A ref argument needs an assignable variable, so these are static
        /// fields and could not be declared const.
        /// </summary>
        static string nameChat = "Chat";
        static string nameFormsEngine = "FormsEngine";
        static string nameCascadingDelete = "CascadingDelete";
        static string nameCompositionAuditRemove = "CompositionAuditRemove";
        static string nameHelpLinks = "HelpLinks";
        static string nameContactDelete = "ContactDelete";
        static string nameInteractionSearch = "InteractionSearch";
        static string nameStockResponseLoad = "StockResponseLoad";
        static string nameVariableCleanup = "VariableCleanup";
        static string nameMessageQueueForm = "MessageQueueForm";
        static string nameGetAllContact = "GetAllContact";
        static string nameFindAnswerOptimization = "FindAnswerOptimization";
        static string nameInteractionSearchURL = "InteractionSearchURL";
        static string nameLazySessionLoading = "LazySessionLoading";
        static string nameContactTypeLoading = "ContactTypeLoading";
        static string nameDoUpdates = "DoUpdates";

        /// <summary>
        /// Installs chat support. This covers agent availability and capacity columns, an
        /// availability audit table, per-interaction chat and message tables, the chat procedures,
        /// the Chat interaction type, its statuses and description codes, and two access rights.
        /// Steps run in source order. The first step that returns false ends the group with false,
        /// and the later steps do not run.
        /// </summary>
        static bool Chat(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            // The child context is built from the caller's context. Every step and the catch block
            // receive it, and it also supplies the tenant access rights read in the last step.
            Context context = new Context(caller, ref nameChat);
            try
            {
                // Adds AgentsOptions.isAvailable as a bit and AgentsOptions.maxChats as an int,
                // with the value strings "0" and "4" respectively. StockResponses.description is
                // added as nvarchar(256) without value strings.
                if (!Actions.TableColumn.DoUpdateTableColumn("Chat", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.TableColumn.Column[]
                {
                    new Actions.TableColumn.Column("AgentsOptions", "isAvailable", "[bit]", false, "0", "0", null),
                    new Actions.TableColumn.Column("StockResponses", "description", "[nvarchar] (256)", true),
                    new Actions.TableColumn.Column("AgentsOptions", "maxChats", "[int]", false, "4", "4", null)
                })) return false;
                // Creates three tables. AgentsAvailabilityAudit has two links to Contacts: the
                // contact whose availability changed and a nullable modifier. InteractionsChats
                // allows at most one row per interaction through the UNIQUE constraint on
                // interactionID. InteractionsChatsMessages holds many rows per interaction, keyed
                // by an identity ID. The interactionID keys of both chat tables carry the extra
                // true argument; the Contacts links do not.
                if (!Actions.TableAdd.DoUpdateTableAdd("Chat", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Table[]
                {
                    new Table("AgentsAvailabilityAudit",
                        Tables.Fields
                        (
                            "[ID] [int] IDENTITY (1, 1) NOT NULL",
                            "[modifyTime] [datetime] NOT NULL",
                            "[modifierContactID] [int] NULL",
                            "[contactID] [int] NOT NULL",
                            "[isAvailable] [bit] NOT NULL"
                        ),
                        Tables.Constraints
                        (
                            "CONSTRAINT [PK_AgentsAvailabilityAudit] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
                        ),
                        Tables.ForeignKeys
                        (
                            new Table.ForeignKeyConstraint("FK_AgentsAvailabilityAudit_contactID", "contactID", "Contacts", "ID"),
                            new Table.ForeignKeyConstraint("FK_AgentsAvailabilityAudit_modifierContactID", "modifierContactID", "Contacts", "ID")
                        )
                    ),
                    new Table("InteractionsChats",
                        Tables.Fields
                        (
                            "[interactionID] [int] NOT NULL UNIQUE NONCLUSTERED",
                            "[chatGuid] [nvarchar] (64) NULL",
                            "[startTime] [datetime] NULL"
                        ),
                        Tables.Constraints(),
                        Tables.ForeignKeys
                        (
                            new Table.ForeignKeyConstraint("FK_InteractionsChats_interactionID",
                                "interactionID", "Interactions", "ID", true)
                        ),
                        Tables.Indexes
                        (
                            new Table.Index(false, Columns("interactionID"), "CI_InteractionsChats_interactionID"),
                            new Table.Index(true, Columns("chatGuid"), "CI_InteractionsChats_chatGuid")
                        )
                    ),
                    new Table("InteractionsChatsMessages",
                        Tables.Fields
                        (
                            "[ID] [int] IDENTITY (1, 1) NOT NULL",
                            "[interactionID] [int] NOT NULL",
                            "[contactID] [int] NOT NULL",
                            "[time] [datetime] NOT NULL",
                            "[messageHtml] [ntext] NOT NULL"
                        ),
                        Tables.Constraints
                        (
                            "CONSTRAINT [PK_InteractionsChatsMessages] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
                        ),
                        Tables.ForeignKeys
                        (
                            new Table.ForeignKeyConstraint("FK_InteractionsChatsMessages_interactionID",
                                "interactionID", "Interactions", "ID", true),
                            new Table.ForeignKeyConstraint("FK_InteractionsChatsMessages_contactID",
                                "contactID", "Contacts", "ID")
                        ),
                        Tables.Indexes
                        (
                            new Table.Index(true, Columns("interactionID"), "CI_InteractionsChatsMessages_interactionID")
                        )
                    )
                })) return false;
                // keepAliveTime is a separate column step that targets InteractionsChats after the
                // table step above. It therefore has to follow that step, which is the one that
                // defines the table.
                if (!Actions.TableColumn.DoUpdateTableColumn("Chat", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.TableColumn.Column[]
                {
                    new Actions.TableColumn.Column("InteractionsChats", "keepAliveTime", "[datetime]", true)
                })) return false;
                // Installs the listed procedures, mostly from shared definitions. Two are written
                // inline with an IntStringID type argument: a website lookup that returns one row
                // of style, password-reset and registration settings, and an auto-response lookup
                // that returns two result sets (the response fields, then its include-list names).
                if (!Actions.Procedures.DoUpdateStoredProcedures("Chat", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    Shared.iService.Database.Procedures.iServiceAgentsGetForChat,
                    Shared.iService.Database.Procedures.iServiceInteractionsChatsCreate,
                    Shared.iService.Database.Procedures.iServiceInteractionsSearchType,
                    Shared.iService.Database.Procedures.iServiceInteractionsSearchInbox,
                    new Procedure<IntStringID>("iServiceWebsitesGetByID", false,
                        Parameters
                        (
                            "@websiteID int"
                        ),
                    "SELECT name, style, passwordResetMailboxID, passwordResetAutoResponseID, alsoUseDefaultCSS, urlForwardExternal, urlFindAnswerArticle, spamPolicyUrl, registrationFormID FROM Websites WHERE ID = @websiteID"),
                    //Chat procedures.
                    Shared.iService.Database.Procedures.iServiceInteractionsChatsAnswer,
                    Shared.iService.Database.Procedures.iServiceInteractionsChatsFind,
                    Shared.iService.Database.Procedures.iServiceInteractionsChatsKeepAlive,
                    Shared.iService.Database.Procedures.iServiceInteractionsChatsGetOld,
                    Shared.iService.Database.Procedures.iServiceDepartmentsGetByID,
                    Shared.iService.Database.Procedures.iServiceStockResponsesModify,
                    new Procedure<IntStringID>("iServiceAutoResponsesGetByID", false,
                        Parameters
                        (
                            "@responseID int"
                        ),
                    @"SELECT name, description, subject, bodyHtml, noReply FROM AutoResponses WHERE ID = @responseID
                    SELECT listName FROM AutoResponsesIncludeList WHERE responseID = @responseID"),
                    Shared.iService.Database.Procedures.iServiceInteractionsChatsMessage,
                    Shared.iService.Database.Procedures.iService_SubMyAccountFilter,
                    Shared.iService.Database.Procedures.iServiceAgentsOptionsSetAvailable
                })) return false;
                // Removes ten procedures by name, after the install step above has succeeded. None
                // of the removed names is among the ones installed there.
                if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Chat", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new string[]
                {
                    "iServiceInteractionsAttachmentsList",
                    "iServiceInteractionsCompositionsGet",
                    "iServiceInteractionsEmailsGet",
                    "iServiceInteractionsEmailsBodiesDecodedGet",
                    "iServiceInteractionsFindAnswersGet",
                    "iServiceInteractionsQuestionsGet",
                    "iServiceInteractionsResponsesGet",
                    "iServiceDepartmentsSkillsGet",
                    "iServiceDepartmentsSegmentsGet",
                    "iServiceAutoResponsesIncludeListGet"
                })) return false;
                // Registers one interaction type, named Chat.
                if (!Actions.InteractionType.DoUpdateInteractionType("Chat", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Strings
                        (
                            "Chat"
                        )
                    )) return false;
                // Adds the two chat statuses: a waiting one and an in-progress one.
                if (!Actions.InteractionStatus.DoUpdateInteractionStatus("Chat", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Strings
                        (
                            "ChatWaiting",
                            "ChatInProgress"
                        )
                    )) return false;
                // Adds four description codes, passed exactly as written: one without spaces and
                // three with spaces.
                if (!Actions.DescriptionCode.DoUpdateDescriptionCode("Chat", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context,
                        Strings
                        (
                            "ChatStart",
                            "Chat Get Next",
                            "Chat Dead",
                            "Chat End"
                        )
                    )) return false;
                // The rights are read from context.tenant.accessRights, so the context built at
                // the start of the method must carry a tenant. The two rights cover answering
                // chats and the chat supervision tab.
                if (!Actions.AccessRight.DoUpdateAccessRight("Chat", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new AccessRights.SystemRight[]
                {
                    context.tenant.accessRights.rightChatAnswer,
                    context.tenant.accessRights.rightTabMessageQueueSuperviseChat
                })) return false;
                // Reached only when all nine steps above returned true.
                return true;
            }
            catch (Exception e)
            {
                // Any exception from a step is passed to ierror.ExceptionError, and its return
                // value becomes the group's result. DoUpdates then stops or continues according to
                // that value.
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Rewrites form template variables from the $Name$ style into $value -source(field)$,
        /// $repeat$ and $stock$ forms, then adds MassMailing.websiteID and reinstalls four
        /// mass-mailing procedures. The property patterns choose their output from named groups.
        /// "$Contact Property 12$" gives "$value -customer(property12)$", "$Interaction
        /// Property-'Region'$" gives "$value -question(property'Region')$", and a bare "$Contact
        /// Property$" gives "$value -customer(property)$". "$value -answer(property) 7$" is folded
        /// into "$value -answer(property7)$".
        /// </summary>
        static bool FormsEngine(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameFormsEngine);
            try
            {
                // Each Variable pairs a regex with a delegate that builds the replacement from the
                // Match. [$] is a literal dollar sign and " ?" makes each inner space optional, so
                // both "$Alert Item ID$" and "$AlertItemID$" become "$value -alertitem(id)$". The
                // stock pattern accepts < or $ independently on each side and needs an id starting
                // with 1-9 or a quoted name, repeated. For example, "<stock 5>" gives "$stock
                // -id'5'$", "$stock 'Greeting'$" gives "$stock -name'Greeting'$", and "<stock 0>"
                // is not matched.
                if (!Actions.VariableAlter.DoUpdateVariables("Form processing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.VariableAlter.Variable[]
                {
                    //Alert
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Items[$]", delegate(Match match) { return "$repeat -alertitems$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Items ?End[$]", delegate(Match match) { return "$endrepeat$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Name[$]", delegate(Match match) { return "$value -alert(name)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Count[$]", delegate(Match match) { return "$value -alert(count)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Item ?ID[$]", delegate(Match match) { return "$value -alertitem(id)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Item ?Agent[$]", delegate(Match match) { return "$value -alertitem(agent)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Item ?Name[$]", delegate(Match match) { return "$value -alertitem(name)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Item ?Email[$]", delegate(Match match) { return "$value -alertitem(email)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Item ?Subject[$]", delegate(Match match) { return "$value -alertitem(subject)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Item ?Time[$]", delegate(Match match) { return "$value -alertitem(time)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Alert ?Item ?Date[$]", delegate(Match match) { return "$value -alertitem(date)$"; }),
                    //Confirmation 
                    new Actions.VariableAlter.Variable(@"[$]Today[$]", delegate(Match match) { return "$value -today$"; }),
                    //Notify
                    new Actions.VariableAlter.Variable(@"[$]Notify ?Response ?ID[$]", delegate(Match match) { return "$value -notifyresponse(id)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Notify ?Response ?Body[$]", delegate(Match match) { return "$value -notifyresponse(body)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Notify ?Response ?Body ?At ?Start[$]", delegate(Match match) { return "$value -notifyresponse(bodyatstart)$"; }),
                    //Outbound
                    new Actions.VariableAlter.Variable(@"[$]Forward ?URL[$]", delegate(Match match) { return "$value -forwardexternal(url)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Forward ?ID[$]", delegate(Match match) { return "$value -forwardexternal(id)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Forward ?GUID[$]", delegate(Match match) { return "$value -forwardexternal(guid)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Forwarding ?Agent ?Name[$]", delegate(Match match) { return "$value -forwardexternal(agentname)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Forwarding ?Agent ?Email[$]", delegate(Match match) { return "$value -forwardexternal(agentemail)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Forwarding ?Agent ?Private ?Comments[$]", delegate(Match match) { return "$value -forwardexternal(agentcomments)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Reset ?URL[$]", delegate(Match match) { return "$value -passwordreset(url)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Reset ?GUID[$]", delegate(Match match) { return "$value -passwordreset(guid)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Reset ?IP[$]", delegate(Match match) { return "$value -passwordreset(ipaddress)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Ref[$]", delegate(Match match) { return "$value -question(ref)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Original ?Subject[$]", delegate(Match match) { return "$value -question(subject)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Original ?Date[$]", delegate(Match match) { return "$value -question(date)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Original ?Time[$]", delegate(Match match) { return "$value -question(time)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Original ?Body[$]", delegate(Match match) { return "$value -question(body)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Quoted ?Question[$]", delegate(Match match) { return "$value -question(quotedbody)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Article ?URL[$]", delegate(Match match) { return "$value -article(url)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Article ?ID[$]", delegate(Match match) { return "$value -article(id)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Topic ?ID[$]", delegate(Match match) { return "$value -article(topicid)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Email[$]", delegate(Match match) { return "$value -question(fromemail)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Mailbox[$]", delegate(Match match) { return "$value -question(mailbox)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]name[$]", delegate(Match match) { return "$value -customer(name)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Company[$]", delegate(Match match) { return "$value -customer(company)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]first ?name[$]", delegate(Match match) { return "$value -customer(firstname)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Last ?Name[$]", delegate(Match match) { return "$value -customer(lastname)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Password[$]", delegate(Match match) { return "$value -customer(password)$"; }),
                    //Multi formatted contact and question properties
                    new Actions.VariableAlter.Variable(@"[$]Contact ?Property([- ]?((?<id>\d+)|'(?<name>[^']+)'))?[$]",
                        delegate(Match match) { return match.Groups["id"].Value.Length > 0 ? "$value -customer(property" + match.Groups["id"].Value + ")$" : match.Groups["name"].Value.Length > 0 ? "$value -customer(property'" + match.Groups["name"].Value + "')$" : "$value -customer(property)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]Interaction ?Property([- ]?((?<id>\d+)|'(?<name>[^']+)'))?[$]",
                        delegate(Match match) { return match.Groups["id"].Value.Length > 0 ? "$value -question(property" + match.Groups["id"].Value + ")$" : match.Groups["name"].Value.Length > 0 ? "$value -question(property'" + match.Groups["name"].Value + "')$" : "$value -question(property)$"; }),
                    new Actions.VariableAlter.Variable(@"[$]value +(-(?<propsourceparam>(customer|question|answer)) *(\((property)\)) *((?<propid>\d+)|('(?<propname>[^']+)')))[$]",
                        delegate(Match match) { return match.Groups["propid"].Value.Length > 0 ? "$value -" + match.Groups["propsourceparam"].Value + "(property" + match.Groups["propid"].Value + ")$" : match.Groups["propname"].Value.Length > 0 ? "$value -" + match.Groups["propsourceparam"].Value + "(property'" + match.Groups["propname"].Value + "')$" : "$value -" + match.Groups["propsourceparam"].Value + "(property)$"; }),
                    //Stock responses
                    new Actions.VariableAlter.Variable(@"[<$]stock ?((?<id>[1-9]\d*)|('(?<name>[^']+)'))+[>$]", delegate(Match match) { string id = match.Groups["id"].Value; string name = match.Groups["name"].Value; return "$stock" + (id.Length > 0 ? " -id'" + id + "'" : "") + (name.Length > 0 ? " -name'" + name + "'" : "") + "$"; })
                })) return false;
                // Adds the int column MassMailing.websiteID ahead of the procedure step. A failure
                // here leaves the mass-mailing procedures unchanged, although the variable rewrite
                // has already run.
                if (!Actions.TableColumn.DoUpdateTableColumn("Form processing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.TableColumn.Column[]
                {
                    new Actions.TableColumn.Column("MassMailing", "websiteID", "[int]", true)
                })) return false;
                // Reinstalls the mass-mailing article, mailing, campaign and read procedures from
                // their shared definitions.
                if (!Actions.Procedures.DoUpdateStoredProcedures("Form processing", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    //Mass mailing creation.
                    Shared.iService.Database.Procedures.iServiceMassMailingCreateArticleUpdate,
                    Shared.iService.Database.Procedures.iServiceMassMailingCreateMailing,
                    Shared.iService.Database.Procedures.iServiceMassMailingCreateCampaign,
                    Shared.iService.Database.Procedures.iServiceMassMailingGet
                })) return false;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Redefines foreign keys on eight tables, giving the FKCD_-named ones the trailing true
        /// argument. It then adds indexes on the referencing columns and installs
        /// iServiceInteractionsMassDelete. ContactDelete's procedure executes that procedure, so
        /// this group must run before ContactDelete.
        /// </summary>
        static bool CascadingDelete(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCascadingDelete);
            try
            {
                // Each Actions.ForeignKey.Table lists every constraint wanted on one table, mixing
                // FK_ keys without the flag and FKCD_ keys with true. InteractionsChats and
                // InteractionsChatsMessages are the tables that the Chat group creates. Their
                // interactionID keys appear here under FKCD_ names, so Chat has to run first.
                if (!Actions.ForeignKey.DoUpdateForeignKey("Cascading Deletes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.ForeignKey.Table[]
                {
                    new Actions.ForeignKey.Table("InteractionsAttachments",
                        new Table.ForeignKeyConstraint("FK_InteractionsAttachments_interactionID", "interactionID", "Interactions", "ID"),
                        new Table.ForeignKeyConstraint("FKCD_InteractionsAttachments_rawMessageFragmentID", "rawMessageFragmentID", "RawMessagesFragments", "ID", true),
                        new Table.ForeignKeyConstraint("FK_InteractionsAttachments_fileID", "fileID", "Files", "ID")),
                    new Actions.ForeignKey.Table("InteractionsEmails",
                        new Table.ForeignKeyConstraint("FKCD_InteractionsEmails_rawMessageID", "rawMessageID", "RawMessages", "ID", true),
                        new Table.ForeignKeyConstraint("FK_InteractionsEmails_interactionID", "interactionID", "Interactions", "ID")),
                    new Actions.ForeignKey.Table("InteractionsResponses",
                        new Table.ForeignKeyConstraint("FK_InteractionsResponses_interactionID", "interactionID", "Interactions", "ID"),
                        new Table.ForeignKeyConstraint("FKCD_InteractionsResponses_smtpMessageID", "smtpMessageID", "SmtpOut", "ID", true),
                        new Table.ForeignKeyConstraint("FK_InteractionsResponses_autoResponseID", "autoResponseID", "AutoResponses", "ID")),
                    new Actions.ForeignKey.Table("SmtpOutFailure",
                        new Table.ForeignKeyConstraint("FKCD_SmtpOutFailure_smtpMessageID", "smtpMessageID", "SmtpOut", "ID", true)),
                    new Actions.ForeignKey.Table("RawMessages",
                        new Table.ForeignKeyConstraint("FK_RawMessages_mailboxID", "mailboxID", "Mailboxes", "ID"),
                        new Table.ForeignKeyConstraint("FKCD_RawMessages_filesRawMessageID", "textFileID", "FilesRawMessages", "ID", true)),
                    new Actions.ForeignKey.Table("RawMessagesFragments",
                        new Table.ForeignKeyConstraint("FKCD_RawMessagesFragments_rawMessageID", "rawMessageID", "RawMessages", "ID", true)),
                    new Actions.ForeignKey.Table("InteractionsChats",
                        new Table.ForeignKeyConstraint("FKCD_InteractionsChats_interactionID", "interactionID", "Interactions", "ID", true)),
                    new Actions.ForeignKey.Table("InteractionsChatsMessages",
                        new Table.ForeignKeyConstraint("FKCD_InteractionsChatsMessages_interactionID", "interactionID", "Interactions", "ID", true),
                        new Table.ForeignKeyConstraint("FK_InteractionsChatsMessages_contactID", "contactID", "Contacts", "ID"))
                })) return false;
                // Adds eight indexes. Three are on child columns that the FKCD_ keys above point
                // from: rawMessageID, smtpMessageID and rawMessageFragmentID.
                // InteractionsCompositions gets four: one on interactionID and one on each of its
                // three file ID columns.
                if (!Actions.Indexes.DoUpdateIndexes("Cascading Deletes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.Indexes.Index[]
                {
                    new Actions.Indexes.Index("InteractionsEmails", Columns("rawMessageID"), "NCI_InteractionsEmails_rawMessageID_interactionID", Columns("interactionID"), true),
                    new Actions.Indexes.Index("InteractionsResponses", true, Columns("smtpMessageID"), "NCI_InteractionsResponses_smtpMessageID", true),
                    new Actions.Indexes.Index("MassMailingLinks", Columns("interactionID"), "NCI_MassMailingLinks_interactionID_ID", Columns("ID"), true),
                    new Actions.Indexes.Index("InteractionsAttachments", Columns("rawMessageFragmentID"), "NCI_InteractionsAttachments_rawMessageFragmentID_ID", Columns("ID"), true),
                    new Actions.Indexes.Index("InteractionsCompositions", false, Columns("interactionID"), "CI_InteractionsCompositions_interactionID", true),
                    new Actions.Indexes.Index("InteractionsCompositions", true, Columns("bodyFileID"), "NCI_InteractionsCompositions_bodyFileID", true),
                    new Actions.Indexes.Index("InteractionsCompositions", true, Columns("bodyHtmlFileID"), "NCI_InteractionsCompositions_bodyHtmlFileID", true),
                    new Actions.Indexes.Index("InteractionsCompositions", true, Columns("noteFileID"), "NCI_InteractionsCompositions_noteFileID", true)
                })) return false;
                // The procedure copies at most @Max matching interaction IDs into #List, skipping
                // interactions whose type is named Find Answer. It deletes them one by one through
                // iServiceInteractionsDelete, then returns a count of the interactions still
                // matching. @WhereClause is appended after "AND", so it must be a complete
                // predicate. For the count query, REPLACE turns a trailing "order by i.ID" into
                // "-- i.ID". Example: @Max 3 with five matching interactions deletes three and
                // returns 2.
                if (!Actions.Procedures.DoUpdateStoredProcedures("Cascading Deletes", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    new Procedure<string, int>("iServiceInteractionsMassDelete", true,
                        Parameters
                        (
                            "@WhereClause nvarchar(512)",
                            "@Max INT"
                        ),
                    @"SET NOCOUNT ON; 

                    DECLARE @RowCount INT 
                    DECLARE @MaxRows INT 
                    DECLARE @theID INT 
                    DECLARE @SearchStr NVARCHAR(640) 
                    DECLARE @ReturnStr NVARCHAR(640) 

                    CREATE TABLE #List (rownum INT IDENTITY (1,1) PRIMARY KEY NOT NULL, theID INT) 
                    --Note: Prevents FindAnswers (type 10) from being deleted
                    SELECT @SearchStr = 'INSERT INTO #List (theID) SELECT TOP ' + CAST(@Max AS NVARCHAR) + ' i.ID FROM dbo.Interactions i, dbo.InteractionTypes t WHERE i.type = t.ID AND t.name != ''Find Answer'' AND ' + @WhereClause 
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

                    SELECT @SearchStr = 'SELECT count(*) FROM dbo.Interactions i, dbo.InteractionTypes t WHERE i.type = t.ID AND t.name != ''Find Answer'' AND ' + REPLACE(@WhereClause, 'order by', '--') 

                    SET NOCOUNT ON; 

                    EXEC (@SearchStr)")
                })) return false;
                // Reached once the foreign keys, the indexes and the mass-delete procedure have
                // all been handled.
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// In order: adds InteractionsFindAnswers.modifyTime as a datetime column, drops the
        /// InteractionsCompositionsAudit table, then reinstalls
        /// iServiceInteractionsFindAnswersModify.
        /// </summary>
        static bool CompositionAuditRemove(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCompositionAuditRemove);
            try
            {
                if (!Actions.TableColumn.DoUpdateTableColumn("Composition Audit Remove", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.TableColumn.Column[]
                {
                    new Actions.TableColumn.Column("InteractionsFindAnswers", "modifyTime", "[datetime]", true)
                })) return false;
                // The drop step takes the table names in its string array; the argument before it
                // is null, as in the HelpLinks drop step.
                if (!Actions.TableDrop.DoUpdateTableDrop("Composition Audit Remove", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, null, new string[]
                {
                    "InteractionsCompositionsAudit"
                })) return false;
                // Reinstalled last, after the column exists and the audit table is gone.
                if (!Actions.Procedures.DoUpdateStoredProcedures("Composition Audit Remove", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    Shared.iService.Database.Procedures.iServiceInteractionsFindAnswersModify
                })) return false;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Removes the three ApplicationData procedures, then the ApplicationData table itself.
        /// </summary>
        static bool HelpLinks(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameHelpLinks);
            try
            {
                // The procedures go first, so the table drop runs only after every procedure in
                // this set that carries its name has been removed.
                if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Help Links", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new string[]
                {
                    "iServiceApplicationDataGet",
                    "iServiceApplicationDataList",
                    "iServiceApplicationDataSet"
                })) return false;
                if (!Actions.TableDrop.DoUpdateTableDrop("Help Links", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, null, new string[]
                {
                    "ApplicationData"
                })) return false;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Rebuilds the foreign keys that point at Contacts, giving the FKCD_-named ones the true
        /// flag. It then defines vw_ContactsAgentsList and installs iServiceContactsDelete, which
        /// uses both that view and iServiceInteractionsMassDelete from CascadingDelete. The view
        /// step has to precede the procedure step.
        /// </summary>
        static bool ContactDelete(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameContactDelete);
            try
            {
                // In each table, the Contacts link naming the row's own contact gets an FKCD_ name
                // and true. Links that record a modifier or an agent, such as modifierContactID
                // and personalizationAgentID, keep FK_ names. MassMailingOut also carries a
                // delegate that sets interactionID to null wherever it no longer matches an
                // Interactions row, so that existing data fits FK_MassMailingOut_interactionID.
                // The delegate returns false when that update command fails.
                if (!Actions.ForeignKey.DoUpdateForeignKey("Contact Delete", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.ForeignKey.Table[]
                {
                    new Actions.ForeignKey.Table("AgentsDepartments",
                        new Table.ForeignKeyConstraint("FKCD_AgentsDepartments_contactID", "contactID", "Contacts", "ID", true),
                        new Table.ForeignKeyConstraint("FK_AgentsDepartments_departmentID", "departmentID", "Departments", "ID")),
                    new Actions.ForeignKey.Table("AgentsOptions",
                        new Table.ForeignKeyConstraint("FKCD_AgentsOptions_contactID", "contactID", "Contacts", "ID", true)),
                    new Actions.ForeignKey.Table("AgentsSegments",
                        new Table.ForeignKeyConstraint("FKCD_AgentsSegments_contactID", "contactID", "Contacts", "ID", true),
                        new Table.ForeignKeyConstraint("FK_AgentsSegments_segmentID", "segmentID", "Segments", "ID")),
                    new Actions.ForeignKey.Table("AgentsSkills",
                        new Table.ForeignKeyConstraint("FKCD_AgentsSkills_contactID", "contactID", "Contacts", "ID", true),
                        new Table.ForeignKeyConstraint("FK_AgentsSkills_skillID", "skillID", "Skills", "ID")),
                    new Actions.ForeignKey.Table("StockResponses",
                        new Table.ForeignKeyConstraint("FK_StockResponses_ownerSegmentID", "ownerSegmentID", "Segments", "ID"),
                        new Table.ForeignKeyConstraint("FKCD_StockResponses_ownerContactID", "ownerContactID", "Contacts", "ID", true)),
                    new Actions.ForeignKey.Table("ContactsLogins",
                        new Table.ForeignKeyConstraint("FKCD_ContactsLogins_contactID", "contactID", "Contacts", "ID", true)),
                    new Actions.ForeignKey.Table("ContactsPassword", 
                        new Table.ForeignKeyConstraint("FKCD_ContactsPassword_contactID", "contactID", "Contacts", "ID", true)),
                    new Actions.ForeignKey.Table("ContactsProperties",
                        new Table.ForeignKeyConstraint("FKCD_ContactsProperties_contactID", "contactID", "Contacts", "ID", true),
                        new Table.ForeignKeyConstraint("FK_ContactsProperties_propertyID", "propertyID", "ContactPropertyDefinitions", "ID")),
                    new Actions.ForeignKey.Table("ContactsPropertiesAudit",
                        new Table.ForeignKeyConstraint("FK_ContactsPropertiesAudit_modifierContactID", "modifierContactID", "Contacts", "ID"),
                        new Table.ForeignKeyConstraint("FKCD_ContactsPropertiesAudit_contactID", "contactID", "Contacts", "ID", true),
                        new Table.ForeignKeyConstraint("FK_ContactsPropertiesAudit_propertyID", "propertyID", "ContactPropertyDefinitions", "ID")),
                    new Actions.ForeignKey.Table("ContactsSegments",
                        new Table.ForeignKeyConstraint("FKCD_ContactsSegments_contactID", "contactID", "Contacts", "ID", true),
                        new Table.ForeignKeyConstraint("FK_ContactsSegments_segmentID", "segmentID", "Segments", "ID")),
                    new Actions.ForeignKey.Table("ContactsSessions",
                        new Table.ForeignKeyConstraint("FKCD_ContactsSessions_contactID", "contactID", "Contacts", "ID", true)),
                    new Actions.ForeignKey.Table("ContactsSessionsAudit",
                        new Table.ForeignKeyConstraint("FKCD_ContactsSessionsAudit_contactID", "contactID", "Contacts", "ID", true),
                        new Table.ForeignKeyConstraint("FK_ContactsSessionsAudit_modifierContactID", "modifierContactID", "Contacts", "ID")),
                    new Actions.ForeignKey.Table("ContactWindowsNames",
                        new Table.ForeignKeyConstraint("FKCD_ContactWindowsNames_contactID", "contactID", "Contacts", "ID", true)),
                    new Actions.ForeignKey.Table("InteractionsAttachmentsPending",
                        new Table.ForeignKeyConstraint("FKCD_InteractionsAttachmentsPending_agentContactID", "agentContactID", "Contacts", "ID", true),
                        new Table.ForeignKeyConstraint("FK_InteractionsAttachmentsPending_fileID", "fileID", "Files", "ID")),
                    new Actions.ForeignKey.Table("SmtpOut",
                        new Table.ForeignKeyConstraint("FK_SmtpOut_mailboxID", "mailboxID", "Mailboxes", "ID"),
                        new Table.ForeignKeyConstraint("FK_SmtpOut_bodyFileID", "bodyFileID", "FilesText", "ID"),
                        new Table.ForeignKeyConstraint("FK_SmtpOut_bodyHtmlFileID", "bodyHtmlFileID", "FilesText", "ID"),
                        new Table.ForeignKeyConstraint("FKCD_SmtpOut_personalizationContactID", "personalizationContactID", "Contacts", "ID", true),
                        new Table.ForeignKeyConstraint("FK_SmtpOut_personalizationAgentID", "personalizationAgentID", "Contacts", "ID"),
                        new Table.ForeignKeyConstraint("FK_SmtpOut_personalizationMailingID", "personalizationMailingID", "MassMailing", "ID"),
                        new Table.ForeignKeyConstraint("FK_SmtpOut_interactionIDAttachments", "interactionIDAttachments", "Interactions", "ID")),
                    new Actions.ForeignKey.Table("Sessions",
                        new Table.ForeignKeyConstraint("FKCD_Sessions_contactID", "contactID", "Contacts", "ID", true)),
                    new Actions.ForeignKey.Table("MassMailingClicks", 
                        new Table.ForeignKeyConstraint("FK_MassMailingClicks_linkID", "linkID", "MassMailingLinks", "ID"), 
                        new Table.ForeignKeyConstraint("FKCD_MassMailingClicks_contactID", "contactID", "Contacts", "ID", true)), 
                    new Actions.ForeignKey.Table("MassMailingCampaignsStatus",
                        new Table.ForeignKeyConstraint("FK_MassMailingCampaignsStatus_campaignID", "campaignID", "MassMailingCampaigns", "ID"), 
                        new Table.ForeignKeyConstraint("FKCD_MassMailingCampaignsStatus_contactID", "contactID", "Contacts", "ID", true)),
                    new Actions.ForeignKey.Table("MassMailingOut", delegate() {string updateString = "UPDATE MassMailingOut SET interactionID = null WHERE interactionID NOT IN (SELECT ID FROM Interactions)"; if(!context.connection.NonQueryCommand(updateString, true, ierror, context)) return false; return true; },
                        new Table.ForeignKeyConstraint("FK_MassMailingOut_mailingID", "mailingID", "MassMailing", "ID"), 
                        new Table.ForeignKeyConstraint("FK_MassMailingOut_interactionID", "interactionID", "Interactions", "ID"), 
                        new Table.ForeignKeyConstraint("FKCD_MassMailingOut_contactID", "contactID", "Contacts", "ID", true))
                })) return false;
                // The view unions contact IDs found in several places. These are: modifiers in the
                // properties and sessions audit tables (rows where a contact modified itself are
                // excluded), assignees in InteractionsStatusAudit, DepartmentsSegmentsAudit
                // modifiers, SmtpOut personalization agents, and resolvers and assignees on
                // Interactions. UNION removes duplicates, so each ID appears once.
                // iServiceContactsDelete rejects or leaves out any contact listed here.
                if (!Actions.Views.DoUpdateViews("Contact Delete", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Views.View[]
                {
                    new Views.View
                    (
                        "vw_ContactsAgentsList",
                        @"SELECT DISTINCT modifierContactID AS contactID
                        FROM [dbo].[ContactsPropertiesAudit]
                        WHERE modifierContactID IS NOT NULL
                        AND   contactID != modifierContactID 
                    UNION 
                        SELECT DISTINCT modifierContactID  
                        FROM [dbo].[ContactsSessionsAudit]
                        WHERE modifierContactID IS NOT NULL
                        AND contactID != modifierContactID
                    UNION 
                        SELECT  DISTINCT ISA.assignedToContactID  
                        FROM [dbo].[InteractionsStatusAudit] AS ISA 
                        INNER JOIN dbo.Interactions AS I ON I.ID = ISA.ID
                        WHERE  ISA.assignedToContactID    IS NOT NULL 
                    UNION
                        SELECT DISTINCT modifierContactID 
                        FROM DepartmentsSegmentsAudit 
                    UNION
                        SELECT DISTINCT personalizationAgentID
                        FROM [dbo].[SmtpOut]
                        WHERE personalizationAgentID IS NOT NULL
                    UNION
                        SELECT distinct resolvedByContactID  
                        FROM [dbo].[Interactions]
                        WHERE resolvedByContactID IS NOT NULL
                    UNION
                        SELECT distinct assignedToContactID  
                        FROM [dbo].[Interactions]
                        WHERE assignedToContactID IS NOT NULL"
                    )
                })) return false;
                // With @contactRangeType 1, @contactRange is one contact ID, and an ID found in
                // the view raises an error. With type 2, it is a cutoff: contacts whose
                // login-creation audit row is older are collected, excluding view members, and a
                // progress message reports the count. Any other type raises a severity-18 error.
                // Both modes build a customerContactID predicate and a Contacts delete, then run
                // them in one transaction: interactions first, limited to 999999, then the
                // contacts. A failure is re-raised with its number and line, and the transaction
                // rolls back. Example: type 1 with '42' deletes contact 42's interactions, then
                // contact 42.
                if (!Actions.Procedures.DoUpdateStoredProcedures("Contact Delete", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    new Procedure<int, string>("iServiceContactsDelete", false,
                        Parameters
                        (
                            "@contactRangeType int",
                            "@contactRange nvarchar(640)"
                        ),
                    @"BEGIN
                        SET NOCOUNT ON;
                        SET XACT_ABORT ON; --Rollback on any errors or warnings, not including RAISEERRORs
                        DECLARE @intMassDeleteClause nvarchar(640)
                        DECLARE @contactDeleteStmt   nvarchar(640)
                        DECLARE @contactCount        nvarchar(640)
    
                        IF @contactRangeType NOT IN (1,2)
                    --  IF @contactRangeType NOT IN (1,2,3)
                            BEGIN;
                                RAISERROR('@contactRangeType must be 1 (single contact), 2 (date), or 3 (contact property)', 18, 0);
                                RETURN;
                            END; --@contactRangeType NOT IN (1,2)
    
                        IF  @contactRangeType = 1       --single contact delete
                            BEGIN
                                BEGIN TRY
                                    SELECT CAST(@contactRange AS int)
                                END TRY
                                BEGIN CATCH
                                    IF ERROR_NUMBER() = 245 
                                        BEGIN
                                            RAISERROR('Range type specified as single contact, but contact is not an integer', 18, 0);
                                            RETURN
                                        END 
                                END CATCH    
                                IF (SELECT CAST(@contactRange AS int)) IN (SELECT contactID FROM vw_ContactsAgentsList)
                                    BEGIN;
                                        RAISERROR('Cannot delete contact which has an agent record', 18, 0);
                                        RETURN
                
                                    END;
                                SET @intMassDeleteClause = 'customerContactID = ' + @contactRange 
                                SET @contactDeleteStmt = 'DELETE FROM [dbo].[Contacts] WHERE ID = ' + @contactRange
                            END --@contactRangeType = 1
                        IF  @contactRangeType IN (2,3)  --ranged contact deletes  
                            BEGIN
        
                            CREATE TABLE #ContactDeleteList	(contactID int PRIMARY KEY NOT NULL)
                            SET @intMassDeleteClause = 'customerContactID IN (SELECT contactID FROM #ContactDeleteList)'
                            SET @contactDeleteStmt = 'DELETE FROM [dbo].[Contacts] WHERE ID IN (SELECT contactID FROM #ContactDeleteList)'        
                            IF @contactRangeType = 2  --delete by contact creation date 
                                BEGIN
                                    BEGIN TRY
                                        SELECT CAST(@contactRange AS date)
                                    END TRY
                                    BEGIN CATCH
                                        IF ERROR_NUMBER() = 241
                                            BEGIN
                                                RAISERROR('Range type specified as date, but contact range is not a date', 18, 0);
                                                GOTO Cleanup;
                                            END
                                    END CATCH         

                                INSERT INTO #ContactDeleteList SELECT ID FROM [dbo].[Contacts]
                                WHERE ID IN 
                                (
                                  SELECT contactID FROM [dbo].[ContactsPropertiesAudit]
                                  WHERE specialField = 'login'
                                  AND	created = 1
                                  AND	timeStamp < @contactRange 
                                  AND   contactID NOT IN (SELECT contactID FROM [dbo].[vw_ContactsAgentsList])
                                )
            
                                SET @contactCount = (SELECT CAST(COUNT(contactID) as nvarchar) FROM #ContactDeleteList)
                                RAISERROR ('Deleting %s contacts from tenant..', 0, 1, @contactCount) WITH NOWAIT
                                END -- @contactRangeType = 2
        
                            /*IF  @contactRangeType = 3  --delete by contact property (NOT YET)
                                BEGIN
                                     THROW 51000, 'Range type for contact property is not yet implemented', 1;
                                END -- @contactRangeType = 3 
                            */

                            END --@contactRangeType IN (2,3)

                            BEGIN TRANSACTION --Start Delete Batch
                            BEGIN TRY
                                --used in the CATCH block to echo the error back
                                DECLARE @ErrorMessage nvarchar(400), @ErrorNumber int, @ErrorSeverity int, @ErrorState int, @ErrorLine int

                                --Delete customer's related interactions
                                EXEC [dbo].[iServiceInteractionsMassDelete] @IntMassDeleteClause, 999999
                
                                --Delete customer contact. Cascades through multiple tables in schema with FK to ContactID
                                EXEC (@contactDeleteStmt)
            
                                COMMIT TRANSACTION            --End Delete Batch
                            END TRY
        
                            BEGIN CATCH

                                --will echo back the complete original error message
                                SELECT @ErrorMessage = N'Error %d, Line %d, Message: '+ERROR_MESSAGE(),@ErrorNumber = ERROR_NUMBER(),@ErrorSeverity = ERROR_SEVERITY(),@ErrorState = ERROR_STATE(),@ErrorLine = ERROR_LINE()
            
                                RAISERROR (@ErrorMessage, @ErrorSeverity, @ErrorState, @ErrorNumber,@ErrorLine)
            
                                ROLLBACK TRANSACTION;
            
                            END CATCH

                            Cleanup:
                            IF OBJECT_ID('tempdb..#ContactDeleteList') IS NOT NULL
                                DROP TABLE #ContactDeleteList
                    END")
                })) return false;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Adds a single index on Interactions.topicID; the group has no other step.
        /// </summary>
        static bool InteractionSearch(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameInteractionSearch);
            try
            {
                if (!Actions.Indexes.DoUpdateIndexes("Interaction Search", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.Indexes.Index[]
                {
                    new Actions.Indexes.Index("Interactions", true, Columns("topicID"), "NCI_Interactions_topicID", true)
                })) return false;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Runs two steps: one procedure is removed by name, then one is reinstalled from its
        /// shared definition. Both report under the "Message Queue form" label, the same label that
        /// MessageQueueForm uses.
        /// </summary>
        static bool StockResponseLoad(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameStockResponseLoad);
            try
            {
                //Agent load optimization, remove unneeded load data.
                if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Message Queue form", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new string[]
                {
                    "iServiceStockResponsesListSegment"
                })) return false;
                //Cache contact property definitions.
                if (!Actions.Procedures.DoUpdateStoredProcedures("Message Queue form", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    Shared.iService.Database.Procedures.iServiceContactPropertyDefinitionsGetByID
                })) return false;
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Rewrites the attachments form of $repeat$ and $if$ variables into the
        /// -interaction(attachments) form. An optional -Pid option is kept, whether it was written
        /// before or after -attachments.
        /// </summary>
        static bool VariableCleanup(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameVariableCleanup);
            try
            {
                // "$repeat -Pid'3' -attachments$" and "$repeat -attachments -Pid '3' $" both
                // become "$repeat -interaction(attachments) -Pid'3'$". Pid is named in two places,
                // so Groups["Pid"].Value holds the last capture. When Compare.Empty reports that
                // value as empty, the -Pid option is left out.
                if (!Actions.VariableAlter.DoUpdateVariables("Form Variable Cleanup", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.VariableAlter.Variable[]
                {
                    new Actions.VariableAlter.Variable(@"[$]repeat( +-Pid *'(?<Pid>[^']+)')?( +-attachments)( +-Pid *'(?<Pid>[^']+)')? *[$]", delegate(Match match) { string pid = match.Groups["Pid"].Value; return "$repeat -interaction(attachments)" + (Compare.Empty(pid) ? "" : " -Pid'" + pid + "'") + "$"; }), 
                    new Actions.VariableAlter.Variable(@"[$]if( +-Pid *'(?<Pid>[^']+)')?( +-attachments)( +-Pid *'(?<Pid>[^']+)')? *[$]", delegate(Match match) { string pid = match.Groups["Pid"].Value; return "$if -interaction(attachments)" + (Compare.Empty(pid) ? "" : " -Pid'" + pid + "'") + "$"; })
                })) return false;
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Reinstalls two procedures from their shared definitions: the supervise counts and a
        /// search-results priority helper.
        /// </summary>
        static bool MessageQueueForm(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMessageQueueForm);
            try
            {
                if (!Actions.Procedures.DoUpdateStoredProcedures("Message Queue form", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    Shared.iService.Database.Procedures.iServiceInteractionSuperviseCounts,
                    Shared.iService.Database.Procedures.iService_SubInteractionSearchResultsPriorityIds
                })) return false;
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Adds Segments.queueAllSameContact as a bit with value strings "0", then reinstalls the
        /// segment read and modify procedures.
        /// </summary>
        static bool GetAllContact(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetAllContact);
            try
            {
                // The column step comes first, because the inline SELECT below names
                // queueAllSameContact and needs the column to exist.
                if (!Actions.TableColumn.DoUpdateTableColumn("Get All Contact", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.TableColumn.Column[]
                {
                    new Actions.TableColumn.Column("Segments", "queueAllSameContact", "[bit]", false, "0", "0", null)
                })) return false;
                // The inline procedure returns one row of five segment fields for @segmentID,
                // ending with the new column. An unknown ID returns no row.
                if (!Actions.Procedures.DoUpdateStoredProcedures("Get All Contact", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    //Fixing a bug where the newly added field SegmentQueueAllSameContact didn't get read.
                    new Procedure<IntStringID>("iServiceSegmentsGetByID", false,
                        Parameters(
                            "@segmentID int"
                        ),
                    "SELECT parentSegmentID, description, isStandard, defaultServiceLevelID, queueAllSameContact FROM Segments WHERE ID = @segmentID"),
                    Shared.iService.Database.Procedures.iServiceSegmentsModify
                })) return false;
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Reinstalls two procedures that compute agent access and skills, then three functions:
        /// two from shared definitions and fn_GetInteractionAssignedTime defined inline.
        /// </summary>
        static bool FindAnswerOptimization(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameFindAnswerOptimization);
            try
            {
                // The procedure step runs before the function step. A failure here ends the group
                // with the functions unchanged.
                if (!Actions.Procedures.DoUpdateStoredProcedures("Find Answer Optimization", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    Shared.iService.Database.Procedures.iService_SubComputeAccess,
                    Shared.iService.Database.Procedures.iService_SubComputeSkills,
                })) return false;
                // fn_GetInteractionAssignedTime returns the timeStamp of one
                // InteractionsStatusAudit row for the interaction that has statusID 2 and an
                // assignee. When @assignment is 'last', the first ORDER BY key sorts descending
                // and TOP 1 takes the latest row. For any other value that key is NULL on every
                // row, so the ascending second key picks the earliest. Example with 09:00, 10:00
                // and 11:00: 'last' gives 11:00 and 'first' gives 09:00. No matching row leaves
                // the result NULL.
                if (!Actions.Functions.DoUpdateStoredFunctions("Find Answer Optimization", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new FunctionBase[]
                {
                    Shared.iService.Database.Functions.fn_ComputeAgentSegmentAccess,
                    Shared.iService.Database.Functions.fn_ComputeAgentSkillAccess,
                        new Function<int, string>("fn_GetInteractionAssignedTime", false, "datetime",
                        Parameters("@interactionID int, @assignment varchar(5)"),
                    @"BEGIN
	                    DECLARE @AssignedTime datetime
	                    SELECT TOP 1 @AssignedTime = timeStamp
	                    FROM InteractionsStatusAudit
	                    WHERE interactionID = @interactionID	AND
		                      statusID = 2						AND
		                      assignedToContactID IS NOT NULL
	                    ORDER BY
		                    CASE WHEN @assignment = 'last' THEN timeStamp END DESC, 
		                    CASE WHEN 1=1 THEN timeStamp END  
	                    RETURN @AssignedTime
                    END")
                })) return false;
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Rewrites stored interaction-search links from the num/where0/field0/s0 query form into
        /// the w1/f1/t1 form.
        /// </summary>
        static bool InteractionSearchURL(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameInteractionSearchURL);
            try
            {
                // Neither pattern holds a regex metacharacter, so each matches only that exact
                // text. The second entry covers the same link written with &amp; as it appears in
                // HTML. Example: "mode=search&num=1&where0=entire&field0=ID&s0=" becomes
                // "mode=search&w1=entire&f1=ID&t1=", and whatever follows, such as the searched
                // ID, lies outside the match.
                if (!Actions.VariableAlter.DoUpdateVariables("Interaction Search URLs", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new Actions.VariableAlter.Variable[] 
                {
                    new Actions.VariableAlter.Variable("mode=search&num=1&where0=entire&field0=ID&s0=", delegate(Match match) { return "mode=search&w1=entire&f1=ID&t1="; }), 
                    new Actions.VariableAlter.Variable("mode=search&amp;num=1&amp;where0=entire&amp;field0=ID&amp;s0=", delegate(Match match) { return "mode=search&amp;w1=entire&amp;f1=ID&amp;t1="; }) 
                })) return false;
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Reinstalls only iServiceAgentsOptionsGet, from its shared definition.
        /// </summary>
        static bool LazySessionLoading(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameLazySessionLoading);
            try
            {
                if (!Actions.Procedures.DoUpdateStoredProcedures("Lazy Session Loading", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    Shared.iService.Database.Procedures.iServiceAgentsOptionsGet
                })) return false;
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// Installs iServiceContactTypesGetID from its shared definition and
        /// iServiceContactTypesGetName inline, then removes iServicePermissionsGetForType.
        /// </summary>
        static bool ContactTypeLoading(Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameContactTypeLoading);
            try
            {
                // The inline procedure resolves @typeName to an ID and returns two result sets:
                // the ID row, then the type's right IDs from Permissions. An unknown name leaves
                // @typeID NULL, so both sets come back empty. If several rows share the name, the
                // variable assignment keeps only one of them.
                if (!Actions.Procedures.DoUpdateStoredProcedures("Lazy contact type loading", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new ProcedureBase[]
                {
                    Shared.iService.Database.Procedures.iServiceContactTypesGetID,
                    new Procedure<string>("iServiceContactTypesGetName", true, 
                        Parameters(
                            "@typeName nvarchar(128)"
                        ),
                    @"DECLARE @typeID int
                    SELECT @typeID = ID FROM ContactTypes WHERE typeName = @typeName
                    SELECT ID FROM ContactTypes WHERE ID = @typeID
                    SELECT rightID FROM Permissions WHERE typeID = @typeID")
                })) return false;
                // Dropped only after the inline procedure above has been installed. That
                // procedure's second result set reads Permissions by typeID.
                if (!Actions.Procedures.DoUpdateStoredProceduresDelete("Lazy contact type loading", action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context, new string[]
                {
                    "iServicePermissionsGetForType"
                })) return false;
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(context, ex);
            }
        }

        /// <summary>
        /// version decides whether anything runs and is passed by ref to the final version step.
        /// updateCurrentIndex and haveUpdates are shared by ref with every group, so each step sees
        /// the values left by the previous one. Returns false as soon as any group fails, leaving
        /// the later groups and the version step unrun.
        /// </summary>
        public static bool DoUpdates(ref int version, Form1.UpdateAction action, ref int updateCurrentIndex, ref bool haveUpdates, IListBox listBox, IError ierror, Context caller)
        {
            // Every group receives this context as its caller and builds its own child context
            // from it.
            Context context = new Context(caller, ref nameDoUpdates);
            try
            {
                // A database already past 27 returns true here without running any group. At
                // exactly 27, the action is used as given.
                if (version > 27) return true;
                // Below version 27, a Detect request is run as NoDetect in every group; other
                // actions pass through unchanged. Example: version 26 with Detect runs all fifteen
                // groups with NoDetect.
                if (version < 27 && action == Form1.UpdateAction.Detect) action = Form1.UpdateAction.NoDetect;
                // Chat runs first because CascadingDelete later redefines keys on the
                // InteractionsChats tables that Chat creates.
                if (!Chat(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!FormsEngine(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                // CascadingDelete must precede ContactDelete, whose iServiceContactsDelete
                // procedure executes the iServiceInteractionsMassDelete procedure installed here.
                if (!CascadingDelete(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!CompositionAuditRemove(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!HelpLinks(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                // ContactDelete also needs vw_ContactsAgentsList, which it creates itself before
                // installing its procedure.
                if (!ContactDelete(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!InteractionSearch(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!StockResponseLoad(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!VariableCleanup(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!MessageQueueForm(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!GetAllContact(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!FindAnswerOptimization(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!InteractionSearchURL(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!LazySessionLoading(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                if (!ContactTypeLoading(action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                // Version 28 is passed to the version step only after every group has returned
                // true; version goes in by ref.
                if (!Actions.Version.DoUpdateVersion(ref version, 28, action, ref updateCurrentIndex, ref haveUpdates, listBox, ierror, context)) return false;
                return true;
            }
            catch (Exception e)
            {
                // An exception anywhere in the sequence, including in the version step, becomes
                // the result through ierror.ExceptionError.
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
