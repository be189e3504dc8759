/*
 * Registers the built-in forms for the credit memo and quote board plugins, a Zapier integration
 * API, interaction printing, a tree-view customer portal and the admin web application. Most forms
 * are registered by passing an id, a description and an assembly resource name to
 * BuiltInFormFromAssembly. The API forms also pass a list of FormsAction entries. Each entry tests
 * one input value against a pattern and, on a match, runs an ordered chain of steps whose "$form
 * -id'…'$" and "$result -id'…'$" placeholders pull in form fields and earlier step results. The
 * credit memo method adds more actions after registration by reading the form back from
 * builtInForms, so it depends on registration storing the form under its id.
 */
using System;
using System.Linq;
using System.Reflection;
using static SolriVan.Shared.iService.Objects.ActionSteps.AgentEmail;
using static SolriVan.Shared.iService.Objects.ActionSteps.MessageQueueAssign;
using static SolriVan.Shared.iService.Objects.ActionSteps.MessageQueueChangeTopic;
using static SolriVan.Shared.iService.Objects.ActionSteps.MessageQueueSaveNote;
using static SolriVan.Shared.iService.Objects.ActionSteps.MessageQueueSend;
using static SolriVan.Shared.iService.Objects.ActionSteps.MessageQueueUnqueue;
using static SolriVan.Shared.iService.Objects.ActionSteps.Note;
using static SolriVan.Shared.iService.Objects.ActionSteps.Ticket;
using Sample;
using static SolriVan.Shared.iService.Objects.Action;

namespace SolriVan.Shared.iService.Objects {
    public partial class Forms {

        /// <summary>
        /// Registers five content forms for the credit memo plugin, then the action form, then
        /// appends one note action for each numbered note input to that action form.
        /// </summary>
        public static void BuiltInCreditMemo() {
            BuiltInFormFromAssembly("credit-memo-body", "html inserted into agentapp-plugins-body", "SolriVan.Shared.iService.src.Objects.BuiltInForms.credit_memo.credit-memo-body.html");
            BuiltInFormFromAssembly("submit-credit-memo", "Customer info submit credit memo.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.credit_memo.submit-credit-memo.html");
            BuiltInFormFromAssembly("credit-memo-js", "JS for credit memo plugin.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.credit_memo.credit-memo.js");
            BuiltInFormFromAssembly("credit-memo-approval", "Customer info submit credit memo.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.credit_memo.credit-memo-approval.html");
            BuiltInFormFromAssembly("credit-memo-answer", "Credit Memo interaction answering form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.credit_memo.credit-memo-answer.html");

            // The lookup after registration repeats this id as a string literal instead of using
            // the constant, so both places must be changed together.
            const string id = "webapp-api-creditmemo";
            const string description = "Actions for credit memo plugin.";
            const string sLocation = "SolriVan.Shared.iService.src.Objects.BuiltInForms.credit_memo.webapp-api-creditmemo";
            // All four actions test the same "api" input with anchored patterns, so a request runs
            // only the chain whose api value equals the word exactly. For example, api=pre runs
            // the approver email, the topic change and the reassignment in that order, while
            // api=presubmit matches none of them.
            FormsAction[] faArr = {
                new FormsAction {
                    // The ticket step stores its result as ticketID, and both emails read it back
                    // through "$result -id'ticketID'$" as their parentID. The ticket step must
                    // therefore stay first in the chain. The approver and submitter emails differ
                    // only in which form field supplies their details.
                    checkInputID = "api",
                    checkValue = "^submit$",
                    submitAction = new ActionsAction {
                        steps = ActionsActionStep.List(
                            new ActionsActionStep {
                                ticket = new ActionsActionTicket {
                                    fullDetails = "$form -id'ticket'$",
                                    resultName = "ticketID",
                                    validateAvailability = false
                                }
                            },
                            new ActionsActionStep {
                                agentEmail = new ActionsActionAgentEmail {
                                    fullDetails = "$form -id'emailApprover'$",
                                    addSubjectRefNum = true,
                                    parentID = "$result -id'ticketID'$"
                                }
                            },
                            new ActionsActionStep {
                                agentEmail = new ActionsActionAgentEmail {
                                    fullDetails = "$form -id'emailSubmitter'$",
                                    addSubjectRefNum = true,
                                    parentID = "$result -id'ticketID'$"
                                }
                            }
                        )
                    }
                }, new FormsAction {
                    checkInputID = "api",
                    checkValue = "^pre$",
                    submitAction = new ActionsAction {
                        steps = ActionsActionStep.List(
                            new ActionsActionStep {
                                agentEmail = new ActionsActionAgentEmail {
                                    fullDetails = "$form -id'emailApprover'$",
                                    addSubjectRefNum = true
                                }
                            },
                            new ActionsActionStep {
                                messageQueueChangeTopic = new ActionsActionMessageQueueChangeTopic {
                                    interactionIDsField = "$form -id'interactionIDs'$",
                                    answerField = "$form -id'changetopic'$",
                                    resultName = "responseID"
                                }
                            },
                            new ActionsActionStep {
                                messageQueueAssign = new ActionsActionMessageQueueAssign {
                                    interactionIDsField = "$form -id'interactionIDs'$",
                                    answerField = "$form -id'reassign'$",
                                    resultName = "responseID",
                                    validateAvailability = false
                                }
                            }
                        )
                    }
                }, new FormsAction {
                    checkInputID = "api",
                    checkValue = "^final$",
                    submitAction = new ActionsAction {
                        steps = ActionsActionStep.List(
                            new ActionsActionStep {
                                messageQueueSaveNote = new ActionsActionMessageQueueSaveNote {
                                    interactionIDsField = "$form -id'interactionIDs'$",
                                    answerField = "$form -id'savenote'$",
                                    isPublic = "$form -id'public'$",
                                    resultName = "noteID"
                                }
                            },
                            new ActionsActionStep {
                                messageQueueChangeTopic = new ActionsActionMessageQueueChangeTopic {
                                    interactionIDsField = "$form -id'interactionIDs'$",
                                    answerField = "$form -id'changetopic'$",
                                    resultName = "responseID"
                                }
                            },
                            new ActionsActionStep {
                                messageQueueUnqueue = new ActionsActionMessageQueueUnqueue {
                                    interactionIDsField = "$form -id'interactionIDs'$",
                                    answerField = "$form -id'unqueue'$",
                                    resultName = "responseID"
                                }
                            }
                        )
                    }
                }, new FormsAction {
                    checkInputID = "api",
                    checkValue = "^reject$",
                    submitAction = new ActionsAction {
                        steps = ActionsActionStep.List(new ActionsActionStep {
                            messageQueueSend = new ActionsActionMessageQueueSend {
                                interactionIDsField = "$form -id'interactionIDs'$",
                                answerField = "$form -id'send'$",
                                resultName = "responseID"
                            }
                        })
                    }
                }
            };
            // Of the other chains, pre emails the approver with no parent and then changes the
            // topic and reassigns the interactions listed in interactionIDs. Final saves a note,
            // with its visibility taken from the public field, then changes the topic and
            // unqueues. Reject only sends a reply from the send field.
            BuiltInFormFromAssembly(id, description, sLocation, FormsAction.List(faArr));
            // The form is read back after registration so the loop below can add to the action
            // list of the stored instance. The loop works only because BuiltInFormFromAssembly
            // stores the form under this key.
            var form = builtInForms["webapp-api-creditmemo"];
            // Creates actions for the inputs submitnote0 through submitnote99. A note field
            // numbered 100 or higher has no matching action and is ignored.
            for (var i = 0; i < 100; i++) {
                // Interpolation fills only {i}, and the dollar signs inside the text stay literal.
                // For i = 3 the details become "$form -id'submitnote3'$", which is the text of the
                // submitnote3 input. parentID attaches each note to the ticketID result.
                var step = new ActionsActionStep {
                    note = new ActionsActionNote {
                        fullDetails = $"$form -id'submitnote{i}'$",
                        parentID = "$result -id'ticketID'$"
                    }
                };
                // Each action watches its own note input, and the pattern "." needs at least one
                // character. An empty note field therefore triggers nothing, while each filled one
                // creates its own note step.
                var form3 = new FormsAction {
                    checkInputID = $"submitnote{i}",
                    checkValue = ".",
                    submitAction = new ActionsAction {steps = ActionsActionStep.List(step)}
                };
                // The note actions are appended after the four api actions, so those keep their
                // earlier positions in the list.
                form.actions.Add(form3);
            }
        }

        /// <summary>
        /// Registers the Zapier integration form. Here api=createnote creates a note and
        /// api=createticket creates a ticket, both from the details field, and each reports its new
        /// record under the result name interactionID.
        /// </summary>
        public static void BuiltInIntegrationAPI() {

            var id = "integration-api-zapier";
            var description = "Forms for Zapier integration.";
            var sLocation = "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.zapier";
            FormsAction[] faArr = {
                new FormsAction {
                    // Neither step sets a parentID, unlike the credit memo submit chain, so the
                    // created note or ticket is not linked to any earlier result.
                    checkInputID = "api",
                    checkValue = "^createnote$",
                    submitAction = new ActionsAction {
                        steps = ActionsActionStep.List(
                            new ActionsActionStep {
                                note = new ActionsActionNote {
                                    fullDetails = "$form -id'details'$",
                                    resultName = "interactionID"
                                }
                            }
                        )
                    }
                }, new FormsAction {
                    checkInputID = "api",
                    checkValue = "^createticket$",
                    submitAction = new ActionsAction {
                        steps = ActionsActionStep.List(
                            new ActionsActionStep {
                                ticket = new ActionsActionTicket {
                                    fullDetails = "$form -id'details'$",
                                    resultName = "interactionID"
                                }
                            }
                        )
                    }
                }
            };
            BuiltInFormFromAssembly(id, description, sLocation, FormsAction.List(faArr));
        }

        /// <summary>
        /// Registers the quote board content forms: the body, the script, the full-page admin, the
        /// CSS head and three answer panels. The action form is registered last.
        /// </summary>
        public static void BuiltInQuoteBoard() {
            BuiltInFormFromAssembly("quote-board-body", "HTML for quote board plugin.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.quote_board.quote-board-body.html");
            BuiltInFormFromAssembly("quote-board-js", "JS for quote board plugin.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.quote_board.quote-board.js");
            BuiltInFormFromAssembly("quote-board-admin", "Full page quote board plugin admin.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.quote_board.quote-board-admin.html");
            BuiltInFormFromAssembly("quote-board-head", "CSS for quote board plugin.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.quote_board.quote-board-head.html");
            BuiltInFormFromAssembly("quote-request-answer",
                "Quote Request Answer panel.",
                "SolriVan.Shared.iService.src.Objects.BuiltInForms.quote_board.quote-request-answer.html");
            BuiltInFormFromAssembly("quote-pending-answer",
                "Quote Pending Answer panel.",
                "SolriVan.Shared.iService.src.Objects.BuiltInForms.quote_board.quote-pending-answer.html");
            BuiltInFormFromAssembly("quote-save-resolve",
                "Quote Pending Save Resolve panel.",
                "SolriVan.Shared.iService.src.Objects.BuiltInForms.quote_board.quote-save-resolve.html");

            var id = "webapp-api-quoteboard";
            var description = "Actions for quote board plugin.";
            var sLocation = "SolriVan.Shared.iService.src.Objects.BuiltInForms.quote_board.webapp-api-quoteboard";
            FormsAction[] faArr = {
                new FormsAction {
                    // The send chain first replies to the interactions in interactionIDs with the
                    // answer field, then creates a ticket from the ticket field. The ticket step
                    // uses no "$result" placeholder, so the two steps share only the submitted
                    // form values.
                    checkInputID = "api",
                    checkValue = "^send$",
                    submitAction = new ActionsAction {
                        steps = ActionsActionStep.List(
                            new ActionsActionStep {
                                messageQueueSend = new ActionsActionMessageQueueSend {
                                    interactionIDsField = "$form -id'interactionIDs'$",
                                    answerField = "$form -id'answer'$",
                                    resultName = "responseID"
                                }
                            },
                            new ActionsActionStep {
                                ticket = new ActionsActionTicket {
                                    fullDetails = "$form -id'ticket'$",
                                    resultName = "interactionID"
                                }
                            }
                        )
                    }
                }
            };
            BuiltInFormFromAssembly(id, description, sLocation, FormsAction.List(faArr));
        }

        /// <summary>
        /// Registers the single interaction print form with no actions attached.
        /// </summary>
        public static void BuiltInInteractionPrint()
        {
            BuiltInFormFromAssembly("ang-interaction-print", "Form for printing interaction details.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.interaction-print.html");
        }

        /// <summary>
        /// Registers the tree-view customer portal page as one resource-backed form with no
        /// actions.
        /// </summary>
        public static void BuiltInCustomerPortalTreeview() {
            BuiltInFormFromAssembly("customerportal-treeview", "Customer Portal, Tree view version.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.customerportal-treeview.html");
        }

        /// <summary>
        /// Builds one text block from every ngActionStepPartial field in the executing assembly, so
        /// a step type's partial is included just by declaring that field.
        /// </summary>
        private static string GetStepPartials() {
            // GetField with only a name finds public fields, and GetValue(null) needs the field to
            // be static. A value that is not a string becomes null through "as", which adds only a
            // separator. Because the seed is "", partials "A" and "B" give "\nA\nB", and an
            // assembly with no such fields gives "". Partials appear in the order GetTypes returns
            // the types.
            return Assembly.GetExecutingAssembly().GetTypes().Where(t => t.GetField("ngActionStepPartial") != null)
                .Select(t => t.GetField("ngActionStepPartial").GetValue(null) as string).Aggregate("", (left, right) => left + "\n" + right);
        }

        /// <summary>
        /// Registers the admin web application: first the step partials form, then each admin page
        /// from its resource. Several descriptions repeat, such as the five Mass Mailing pages, so
        /// only the ids tell the forms apart.
        /// </summary>
        public static void BuiltInWebAppAdmin()
        {
            // This form is built with BuiltInForm from the reflected string rather than from a
            // resource name. Its content is recomputed by reflection each time this method runs.
            BuiltInForm("admin-formsteps", "Angular partials for all form step types.", GetStepPartials());
            BuiltInFormFromAssembly("admin", "Admin web application.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.admin.html");
            BuiltInFormFromAssembly("admin-agent", "Agent Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.agent.html");
            BuiltInFormFromAssembly("admin-alert", "Alert Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.alert.html");
            BuiltInFormFromAssembly("admin-creditmemoadmin", "Admin Manage form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.credit-memo-admin.html");
            BuiltInFormFromAssembly("admin-department", "Department Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.department.html");
            BuiltInFormFromAssembly("admin-form", "Form Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.form.html");
            BuiltInFormFromAssembly("admin-js", "JS for admin page that uses variables.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.admin-js");
            BuiltInFormFromAssembly("admin-list", "List (Additional Details) Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.list.html");
            BuiltInFormFromAssembly("admin-manageagentemail", "Admin Manage form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.manageform.html");
            BuiltInFormFromAssembly("admin-masscampaign", "Mass Mailing Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.masscampaign.html");
            BuiltInFormFromAssembly("admin-masscriteria", "Mass Mailing Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.masscriteria.html");
            BuiltInFormFromAssembly("admin-masslist", "Mass Mailing Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.masslist.html");
            BuiltInFormFromAssembly("admin-massmailing", "Mass Mailing Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.massmailing.html");
            BuiltInFormFromAssembly("admin-massmessage", "Mass Mailing Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.massmessage.html");
            BuiltInFormFromAssembly("admin-monitor", "Monitor admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.monitor.html");
            BuiltInFormFromAssembly("admin-openid", "Open ID admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.openid.html");
            BuiltInFormFromAssembly("admin-segment", "Segment Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.segment.html");
            BuiltInFormFromAssembly("admin-segment-contactproperty", "Segment Contact Properties Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.segment-contactproperty.html");
            BuiltInFormFromAssembly("admin-segment-filter", "Segment Filters Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.segment-filter.html");
            BuiltInFormFromAssembly("admin-segment-intproperty", "Segment Interaction Properties Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.segment-intproperty.html");
            BuiltInFormFromAssembly("admin-segment-mailbox", "Segment Mailboxes Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.segment-mailbox.html");
            BuiltInFormFromAssembly("admin-segment-notification", "Segment Notifications Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.segment-notification.html");
            BuiltInFormFromAssembly("admin-segment-stock", "Segment Stock Responses Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.segment-stock.html");
            BuiltInFormFromAssembly("admin-segment-topic", "Segment Topics Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.segment-topic.html");
            BuiltInFormFromAssembly("admin-servicelevel", "Service Level Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.servicelevel.html");
            BuiltInFormFromAssembly("admin-skill", "Skill Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.skill.html");
            BuiltInFormFromAssembly("admin-smtpout", "SMTP Out Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.smtpout.html");
            BuiltInFormFromAssembly("admin-usertype", "User Type Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.usertype.html");
            BuiltInFormFromAssembly("admin-website", "Website Admin form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.website.html");
            // This page sits in the same admin resource folder but its id has no "admin-" prefix,
            // so any lookup by that prefix will not find it.
            BuiltInFormFromAssembly("quote-admin", "Admin Quote Board Form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.ng.admin.quote-admin.html");
        }
    }
}
