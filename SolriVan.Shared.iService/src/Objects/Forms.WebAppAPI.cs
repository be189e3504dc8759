/*
 * Registers the built-in web app API forms by calling BuiltInFormFromAssembly once per form, with
 * an id, a short description, a dotted resource path under the BuiltInForms.api namespace and
 * either a FormsAction list or null. Every FormsAction built here keys on the same input id,
 * "api", and differs only in its checkValue pattern and its submitAction. A submitAction is a list
 * of steps, and each step sets exactly one typed step object. The step settings are mostly
 * template strings: $form -id'name'$ names a submitted input, and $result -id'name'$ names a value
 * that an earlier step in the same list stored under its resultName. That second kind of token
 * ties the multi-step actions to the order of their steps.
 */
using System;
using System.Collections.Generic;

namespace SolriVan.Shared.iService.Objects
{
    public partial class Forms
    {
		//-------------------------------------------------------------------------------
		// Built-In Web App API Forms
		//-------------------------------------------------------------------------------
		public static void BuiltInWebAppAPI()
		{
			//-------------------------------------------------------------------------------
			// Login Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-login"
				, "Login related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.login"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// Every login entry checks the same input, "api", so the value of that
							// one input is the only thing that separates the five entries. Each
							// pattern is wrapped in ^ and $ as an anchored regular expression.
							// With that anchoring "logout" matches this entry, while "logoutnow"
							// or "xlogout" match none of them.
							checkInputID = "api"
							, checkValue = "^logout$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The logout step is built with an empty initializer.
											// The action therefore passes no form inputs to it,
											// and a request needs nothing beyond api=logout to
											// select it.
											logout = new ActionSteps.Logout.ActionsActionLogout()
											{
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^resetsend$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// Both settings are template tokens and not values.
											// emailAddress names the submitted input emailAddress,
											// and resetUrl names the input resetUrl. No resultName
											// is set, so this action leaves no named result
											// behind.
											passwordResetSend = new ActionSteps.PasswordResetSend.ActionsActionPasswordResetSend()
											{
												emailAddress = "$form -id'emailAddress'$"
												, resetUrl = "$form -id'resetUrl'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^resetconfirm$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The second half of the reset flow is a separate
											// entry with its own pattern. It takes the confirmGuid
											// and newPassword inputs, while resetsend takes an
											// email address and a URL. The two are selected by
											// different api values and share no settings.
											passwordResetConfirm = new ActionSteps.PasswordResetConfirm.ActionsActionPasswordResetConfirm()
											{
												confirmGuid = "$form -id'confirmGuid'$"
												, newPassword = "$form -id'newPassword'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^register$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// Like logout, register is built with an empty
											// initializer. This entry names no form inputs for the
											// step.
											register = new ActionSteps.Register.ActionsActionRegister()
											{
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^registeropenid$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The value "registeropenid" runs the LoginOpenID step
											// and not the Register step used just above. The
											// setting idToken reads the input named token, not
											// idToken, so a client must submit the input under the
											// name token.
											loginOpenID = new ActionSteps.LoginOpenID.ActionsActionLoginOpenID()
											{
												idToken = "$form -id'token'$"
												, provider = "$form -id'provider'$"
											}
										}
									}
								)
							}
						}
					}
				)
			);

			//-------------------------------------------------------------------------------
			// Agent Chat Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-agentchat"
				, "Agent chat related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.agentchat"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// The agent chat entries follow the same shape: one step per entry,
							// picked by the anchored value of "api". The values "end" and "send"
							// also appear in the user chat form below. They are separate lists
							// under different form ids, so the shared names do not meet in one
							// list.
							checkInputID = "api"
							, checkValue = "^toggleavail$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The availability toggle is built with no settings. A
											// request needs only api=toggleavail, and no
											// interaction id or other input is passed.
											chatToggleAvailability = new ActionSteps.ChatToggleAvailability.ActionsActionChatToggleAvailability()
											{
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^end$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// On the agent side a chat is ended by interactionID.
											// The user chat form's end entry builds the same
											// ChatEnd step class but sets chatGuid instead, so the
											// one step type is configured by two different
											// identifiers.
											chatEnd = new ActionSteps.ChatEnd.ActionsActionChatEnd()
											{
												interactionID = "$form -id'interactionID'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^answer$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// answer takes no inputs. It stores what ChatGetNext
											// produces under the result name interactionID. That
											// is the same name the end, forward and send entries
											// in this form read back as a form input, so a client
											// has to submit the value again under that name on its
											// next call.
											chatGetNext = new ActionSteps.ChatGetNext.ActionsActionChatGetNext()
											{
												resultName = "interactionID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^forward$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// All four forward settings are taken unchanged from
											// the form: interactionID, mode, assignToID and
											// topicID. The entry fixes none of them, so every
											// combination the client submits reaches the step as
											// is.
											chatForward = new ActionSteps.ChatForward.ActionsActionChatForward()
											{
												interactionID = "$form -id'interactionID'$"
												, mode = "$form -id'mode'$"
												, assignToID = "$form -id'assignToID'$"
												, topicID = "$form -id'topicID'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^send$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The message token carries an extra -isHtml flag that
											// none of the other tokens in this form use, and it
											// fills the setting messageHtml. The user chat send
											// entry uses the same flag on the same input name.
											chatSend = new ActionSteps.ChatSend.ActionsActionChatSend()
											{
												interactionID = "$form -id'interactionID'$"
												, messageHtml = "$form -id'message' -isHtml$"
											}
										}
									}
								)
							}
						}
					}
				)
			);

			//-------------------------------------------------------------------------------
			// User Chat Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-userchat"
				, "User chat related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.userchat"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// aaq is a two-step action. The contact step stores its result as
							// contactID, and the ticket step reads it back through $result
							// -id'contactID'$, so the contact step has to stay first. The ticket
							// step sets isTicketNotAskAQuestion to false, uses the same email
							// input for emailAddress, takes subject, body and topicID from the
							// form, and attaches the fixed note "From offline chat".
							checkInputID = "api"
							, checkValue = "^aaq$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The contact is searched by the email input, and the
											// properties input is passed as propertiesField.
											// ignoreBlankFields is set to true for this lookup.
											// The find answer aaq entry leaves it unset, so the
											// two aaq actions differ in that flag.
											contactFindCreate = new ActionSteps.ContactFindCreate.ActionsActionContactFindCreate()
											{
												emailSearch = "$form -id'email'$"
												, propertiesField = "$form -id'properties'$"
												, ignoreBlankFields = true
												, resultName = "contactID"
											}
										}
										, new Action.ActionsActionStep {
											ticket = new ActionSteps.Ticket.ActionsActionTicket()
											{
												isTicketNotAskAQuestion = false
												, emailAddress = "$form -id'email'$"
												, contactID = "$result -id'contactID'$"
												, subject = "$form -id'subject'$"
												, bodyHtml = "$form -id'body'$"
												, topicID = "$form -id'topicID'$"
												, note = "From offline chat"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^start$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// start begins with the same contact step as aaq and
											// then passes that contactID to ChatCreate. The new
											// chat is stored under two result names, chatID and
											// chatGuid. chatGuid is also the form input name that
											// keepalive, end and send read below, which ties the
											// later calls to the value this step saves.
											contactFindCreate = new ActionSteps.ContactFindCreate.ActionsActionContactFindCreate()
											{
												emailSearch = "$form -id'email'$"
												, propertiesField = "$form -id'properties'$"
												, ignoreBlankFields = true
												, resultName = "contactID"
											}
										}
										, new Action.ActionsActionStep {
											chatCreate = new ActionSteps.ChatCreate.ActionsActionChatCreate()
											{
												contactID = "$result -id'contactID'$"
												, subject = "$form -id'subject'$"
												, bodyHtml = "$form -id'body'$"
												, topicID = "$form -id'topicID'$"
												, resultIDName = "chatID"
												, resultGuidName = "chatGuid"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^keepalive$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// keepalive, end and send in this form all identify
											// the chat by the chatGuid input, never by
											// interactionID as the agent form does.
											chatKeepAlive = new ActionSteps.ChatKeepAlive.ActionsActionChatKeepAlive()
											{
												chatGuid = "$form -id'chatGuid'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^end$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// This is the same ChatEnd step class as in the agent
											// form, set up with chatGuid in place of
											// interactionID.
											chatEnd = new ActionSteps.ChatEnd.ActionsActionChatEnd()
											{
												chatGuid = "$form -id'chatGuid'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^send$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The send is identified by chatGuid. Apart from that
											// field it matches the agent send entry, with the
											// message token carrying -isHtml into messageHtml.
											chatSend = new ActionSteps.ChatSend.ActionsActionChatSend()
											{
												chatGuid = "$form -id'chatGuid'$"
												, messageHtml = "$form -id'message' -isHtml$"
											}
										}
									}
								)
							}
						}
					}
				)
			);

			//-------------------------------------------------------------------------------
			// Stock Response Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"stockresponse-list-full"
				, "List of stock responses with body data."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.stockresponse-list-full"
				, null
			);

			// Both stock response forms pass null for the action list, so they register an id, a
			// description and a resource path with no submit actions. They differ only in id,
			// description and resource path.
			BuiltInFormFromAssembly(
				"stockresponse-list-names"
				, "List of stock responses without body data."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.stockresponse-list-names"
				, null
			);

			//-------------------------------------------------------------------------------
			// Message Queue My Queue Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-mq-myqueue"
				, "Message Queue My Queue related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.mq-myqueue"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// Apart from the two get entries, every message queue entry below uses
							// the same three settings: interactionIDs and answer from the form,
							// and the result stored as responseID. Only the step type, plus
							// isPublic for the note entries, separates them.
							checkInputID = "api"
							, checkValue = "^getnext$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// getnext takes no inputs and stores what it fetches
											// under interactionID, the same result name the agent
											// chat answer entry uses.
											messageQueueGetNext = new ActionSteps.MessageQueueGetNext.ActionsActionMessageQueueGetNext()
											{
												resultName = "interactionID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^getapprove$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// getapprove has the same shape as getnext but a
											// different step class. Both store their result under
											// interactionID, so a caller reads either one from the
											// same name.
											messageQueueGetApprove = new ActionSteps.MessageQueueGetApprove.ActionsActionMessageQueueGetApprove()
											{
												resultName = "interactionID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^saveresolve$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// saveresolve passes the interactionIDs and answer
											// inputs through the two Field settings and stores its
											// result as responseID.
											messageQueueSaveResolve = new ActionSteps.MessageQueueSaveResolve.ActionsActionMessageQueueSaveResolve()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^unqueue$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// unqueue is set up exactly like saveresolve. The step
											// class is the only difference.
											messageQueueUnqueue = new ActionSteps.MessageQueueUnqueue.ActionsActionMessageQueueUnqueue()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^qareject$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// qareject is also set up like saveresolve, with the
											// same inputs and the same responseID result name.
											messageQueueQAReject = new ActionSteps.MessageQueueQAReject.ActionsActionMessageQueueQAReject()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^(assign|getthis)$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The pattern uses an alternation inside the anchors,
											// so both "assign" and "getthis" run this one
											// MessageQueueAssign step. Because the anchors sit
											// outside the group, "assignx" or "xgetthis" match
											// neither.
											messageQueueAssign = new ActionSteps.MessageQueueAssign.ActionsActionMessageQueueAssign()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^changesegment$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// changesegment uses the same three settings as the
											// other queue entries. Nothing on this entry names a
											// segment separately; only interactionIDs and answer
											// are passed.
											messageQueueChangeSegment = new ActionSteps.MessageQueueChangeSegment.ActionsActionMessageQueueChangeSegment()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^forwardexternal$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// forwardexternal is again set up with interactionIDs,
											// answer and responseID, and has its own step class.
											messageQueueForwardExternal = new ActionSteps.MessageQueueForwardExternal.ActionsActionMessageQueueForwardExternal()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^changetopic$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// changetopic follows the same layout. No topic input
											// is named on the entry itself, only interactionIDs
											// and answer.
											messageQueueChangeTopic = new ActionSteps.MessageQueueChangeTopic.ActionsActionMessageQueueChangeTopic()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^markspam$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// markspam follows the same layout and stores its
											// result as responseID.
											messageQueueMarkSpam = new ActionSteps.MessageQueueMarkSpam.ActionsActionMessageQueueMarkSpam()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^(savedraft|autosave)$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// savedraft and autosave share this one entry through
											// the alternation. An autosave request therefore
											// builds exactly the same step with exactly the same
											// settings as an explicit draft save.
											messageQueueSaveDraft = new ActionSteps.MessageQueueSaveDraft.ActionsActionMessageQueueSaveDraft()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^(send|sendleaveopen)$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// send and sendleaveopen both run this same
											// MessageQueueSend step with identical settings.
											// Nothing in this entry itself tells the two values
											// apart.
											messageQueueSend = new ActionSteps.MessageQueueSend.ActionsActionMessageQueueSend()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^savenotepublic$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// isPublic is a string, not a bool. Here it is the
											// literal "true", in savenoteprivate it is "false",
											// and in plain savenote it is the form's public input.
											// The three note entries differ only in where that one
											// setting comes from.
											messageQueueSaveNote = new ActionSteps.MessageQueueSaveNote.ActionsActionMessageQueueSaveNote()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, isPublic = "true"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^savenoteprivate$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// This is the private counterpart of savenotepublic:
											// the same MessageQueueSaveNote step and inputs with
											// isPublic fixed to "false".
											messageQueueSaveNote = new ActionSteps.MessageQueueSaveNote.ActionsActionMessageQueueSaveNote()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, isPublic = "false"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^savenote$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// With the value "savenote" the visibility is left to
											// the submitted public input, passed as the token
											// string. For example, a request with public=false
											// should end up like savenoteprivate, but only if the
											// step reads that input the same way as the literal.
											messageQueueSaveNote = new ActionSteps.MessageQueueSaveNote.ActionsActionMessageQueueSaveNote()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, answerField = "$form -id'answer'$"
												, isPublic = "$form -id'public'$"
												, resultName = "responseID"
											}
										}
									}
								)
							}
						}
					}
				)
			);

			//-------------------------------------------------------------------------------
			// Interaction History Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-history"
				, "Interaction History related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.history"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// The history entries take a single interactionID input, unlike the
							// queue entries, which use the interactionIDs field settings.
							checkInputID = "api"
							, checkValue = "^propertyset$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// propertyset sends two separate inputs to one step:
											// values goes to propertyValue and caseValues goes to
											// caseValue. No result name is set.
											interactionHistoryProperties = new ActionSteps.InteractionHistoryProperties.ActionsActionInteractionHistoryProperties()
											{
												interactionID = "$form -id'interactionID'$"
												, propertyValue = "$form -id'values'$"
												, caseValue = "$form -id'caseValues'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^delete$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// delete removes by the interactionID input. The find
											// answer form also has an anchored ^delete$ entry, but
											// that one acts on articleID, and the two live under
											// different form ids.
											interactionDelete = new ActionSteps.InteractionDelete.ActionsActionInteractionDelete()
											{
												interactionID = "$form -id'interactionID'$"
											}
										}
									}
								)
							}
						}
					}
				)
			);

			//-------------------------------------------------------------------------------
			// Customer Info Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"custinfo-summary-data"
				, "Customer Info summary tab data."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.custinfo-summary-data"
				, null
			);

			// The customer info search data form, like the summary data form above it, passes null
			// and so carries no submit actions of its own.
			BuiltInFormFromAssembly(
				"custinfo-search-data"
				, "Customer Info data returned when doing customer search."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.custinfo-search-data"
				, null
			);

			// The customer info actions cover creating emails, tickets and notes and editing
			// contact details. Several of them pair a contact step with a later step that reads
			// its contactID.
			BuiltInFormFromAssembly(
				"webapp-api-custinfo"
				, "Customer Info related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.custinfo"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// createemail sends only the details input to AgentEmail and stores
							// the new interaction as interactionID. No contact step runs first and
							// no contactID is set on the step.
							checkInputID = "api"
							, checkValue = "^createemail$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The AgentEmail step here gets fullDetails alone.
											// Compare forwardemail below, which adds a contactID
											// from its own earlier contact step.
											agentEmail = new ActionSteps.AgentEmail.ActionsActionAgentEmail()
											{
												fullDetails = "$form -id'details'$"
												, resultName = "interactionID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^forwardemail$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// forwardemail searches or creates the contact by the
											// email input with validateEmail set to true and
											// stores it as contactID. The following AgentEmail
											// step reads that value through $result
											// -id'contactID'$, so the step order must be kept.
											contactFindCreate = new ActionSteps.ContactFindCreate.ActionsActionContactFindCreate()
											{
												emailSearch = "$form -id'email'$"
												, resultName = "contactID"
												, validateEmail = true
											}
										}
										, new Action.ActionsActionStep {
											agentEmail = new ActionSteps.AgentEmail.ActionsActionAgentEmail()
											{
												contactID = "$result -id'contactID'$"
												, fullDetails = "$form -id'details'$"
												, resultName = "interactionID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^createticket$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// createticket sends the whole details input as
											// fullDetails and stores the new interaction as
											// interactionID. No contact lookup runs first.
											ticket = new ActionSteps.Ticket.ActionsActionTicket()
											{
												fullDetails = "$form -id'details'$"
												, resultName = "interactionID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^createnote$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// createnote has the same shape as createticket but
											// uses the Note step, with the same details input and
											// the same interactionID result name.
											note = new ActionSteps.Note.ActionsActionNote()
											{
												fullDetails = "$form -id'details'$"
												, resultName = "interactionID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^contactnote$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// contactnote looks up the contact by the contactID
											// input through idSearch and passes the properties
											// input. The contact step sets no resultName, and the
											// note step reads no $result token; it gets only the
											// details input.
											contactFindCreate = new ActionSteps.ContactFindCreate.ActionsActionContactFindCreate()
											{
												idSearch = "$form -id'contactID'$"
												, propertiesField = "$form -id'properties'$"
											}
										}
										, new Action.ActionsActionStep {
											note = new ActionSteps.Note.ActionsActionNote()
											{
												fullDetails = "$form -id'details'$"
												, resultName = "interactionID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^setdetails$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// setdetails writes the details and membership inputs
											// for the contact named by the contactID form input.
											// It runs a single step with no lookup first.
											customerInfoDetails = new ActionSteps.CustomerInfoDetails.ActionsActionCustomerInfoDetails()
											{
												detailsField = "$form -id'details'$"
												, membershipField = "$form -id'membership'$"
												, contactID = "$form -id'contactID'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^setsubscriptions"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The subscriptions input is applied to the contact
											// named by the contactID form input. The step sets no
											// result name.
											customerInfoSubscriptions = new ActionSteps.CustomerInfoSubscriptions.ActionsActionCustomerInfoSubscriptions()
											{
												subscriptionsField = "$form -id'subscriptions'$"
												, contactID = "$form -id'contactID'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^newcontact$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// newcontact passes the literal "new" to idSearch
											// instead of a form input and stores the result as
											// contactID. The details step then reads that id
											// through $result -id'contactID'$, while setdetails
											// takes contactID directly from the form.
											contactFindCreate = new ActionSteps.ContactFindCreate.ActionsActionContactFindCreate()
											{
												idSearch = "new"
												, resultName = "contactID"
											}
										}
										, new Action.ActionsActionStep {
											customerInfoDetails = new ActionSteps.CustomerInfoDetails.ActionsActionCustomerInfoDetails()
											{
												detailsField = "$form -id'details'$"
												, membershipField = "$form -id'membership'$"
												, contactID = "$result -id'contactID'$"
											}
										}
									}
								)
							}
						}
					}
				)
			);

			//-------------------------------------------------------------------------------
			// Message Queue Search Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-mq-search"
				, "Message Queue Search related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.mq-search"
				, null
			);

			//-------------------------------------------------------------------------------
			// Find Answer Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-findanswer"
				, "Find answer related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.findanswer"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// The find answer aaq uses the destEmail input both for the contact
							// search and for the ticket's emailAddress. Its ticket step gets
							// fullDetails from the details input instead of separate subject and
							// body inputs as in the user chat aaq.
							checkInputID = "api"
							, checkValue = "^aaq$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The contact is stored as contactID and read back by
											// the ticket step, so this step has to run first.
											// ignoreBlankFields is not set here, unlike the user
											// chat aaq.
											contactFindCreate = new ActionSteps.ContactFindCreate.ActionsActionContactFindCreate()
											{
												emailSearch = "$form -id'destEmail'$"
												, propertiesField = "$form -id'properties'$"
												, resultName = "contactID"
											}
										}
										, new Action.ActionsActionStep {
											ticket = new ActionSteps.Ticket.ActionsActionTicket()
											{
												contactID = "$result -id'contactID'$"
												, emailAddress = "$form -id'destEmail'$"
												, isTicketNotAskAQuestion = false
												, fullDetails = "$form -id'details'$"
												, resultName = "interactionID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^mydetailsset$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// mydetailsset passes only the details input. Unlike
											// setdetails in the customer info form, no contactID
											// is named.
											myAccountDetails = new ActionSteps.MyAccountDetails.ActionsActionMyAccountDetails()
											{
												detailsField = "$form -id'details'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^mysubscriptionsset$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// mysubscriptionsset likewise passes only the
											// subscriptions input, with no contactID, in contrast
											// to setsubscriptions in the customer info form.
											myAccountSubscriptions = new ActionSteps.MyAccountSubscriptions.ActionsActionMyAccountSubscriptions()
											{
												subscriptionsField = "$form -id'subscriptions'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^subscribe$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// subscribe takes only the articleID input and sets no
											// result name.
											findAnswerSubscribe = new ActionSteps.FindAnswerSubscribe.ActionsActionFindAnswerSubscribe()
											{
												articleID = "$form -id'articleID'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^feedback$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// feedback passes articleID and the rating input as
											// the raw token strings. The entry fixes no range or
											// format for rating.
											findAnswerFeedback = new ActionSteps.FindAnswerFeedback.ActionsActionFindAnswerFeedback()
											{
												articleID = "$form -id'articleID'$"
												, rating = "$form -id'rating'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^create$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// create builds an article from the details input and
											// stores its id as articleID. That is the same name
											// the subscribe, feedback, modify, sendnotification
											// and delete entries read as a form input.
											findAnswerCreate = new ActionSteps.FindAnswerCreate.ActionsActionFindAnswerCreate()
											{
												detailsField = "$form -id'details'$"
												, resultName = "articleID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^modify$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// modify takes both articleID and details from the
											// form. It needs an existing article id, whereas
											// create produces one.
											findAnswerModify = new ActionSteps.FindAnswerModify.ActionsActionFindAnswerModify()
											{
												articleID = "$form -id'articleID'$"
												, detailsField = "$form -id'details'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^sendnotification$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The result is stored under the fixed name "count",
											// so the caller always reads it back from the same
											// key.
											findAnswerSendNotification = new ActionSteps.FindAnswerSendNotification.ActionsActionFindAnswerSendNotification()
											{
												articleID = "$form -id'articleID'$"
												, resultName = "count"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^delete$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// delete here acts on articleID. It has the same
											// pattern as the history form's delete but belongs to
											// a different form id and a different step class.
											findAnswerDelete = new ActionSteps.FindAnswerDelete.ActionsActionFindAnswerDelete()
											{
												articleID = "$form -id'articleID'$"
											}
										}
									}
								)
							}
						}
					}
				)
			);

			//-------------------------------------------------------------------------------
			// Message Queue Manage Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-mq-managemessage"
				, "Message Queue Manage Messages related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.mq-managemessage"
				, null
			);

			// The manage messages and manage chats forms pass null, so neither registers submit
			// actions here.
			BuiltInFormFromAssembly(
				"webapp-api-mq-managechats"
				, "Message Queue Manage Chat related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.mq-managechats"
				, null
			);

			//-------------------------------------------------------------------------------
			// Admin Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-admin"
				, "Admin actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.admin"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// Most admin entries share one layout: mode from the form, an id input
							// passed as an ...IDField setting, details, and the result stored
							// under the same name as the id input. For example, skills reads
							// skillID and stores skillID. The first two entries and a few others
							// below depart from this layout.
							checkInputID = "api"
							, checkValue = "^configurationsave$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// configurationsave passes the items and application
											// inputs and sets neither a mode nor a result name.
											configurationSave = new ActionSteps.ConfigurationSave.ActionsActionConfigurationSave()
											{
												itemsField = "$form -id'items'$"
												, applicationField = "$form -id'application'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^processessave$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// processessave passes only the items input to the
											// Processes step.
											processes = new ActionSteps.Processes.ActionsActionProcesses()
											{
												itemsField = "$form -id'items'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^forms$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// forms uses AdminForms with mode, formID and details,
											// and stores the result as formID. The entry sets no
											// accessRight.
											adminForms = new ActionSteps.AdminForms.ActionsActionAdminForms()
											{
												mode = "$form -id'mode'$"
												, formIDField = "$form -id'formID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "formID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^agentemailform$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// agentemailform builds the same AdminForms step with
											// the same inputs as forms. The only added setting is
											// the fixed accessRight "Tab.Admin.AgentEmailForm".
											adminForms = new ActionSteps.AdminForms.ActionsActionAdminForms()
											{
												accessRight = "Tab.Admin.AgentEmailForm"
												, mode = "$form -id'mode'$"
												, formIDField = "$form -id'formID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "formID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^websites$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// websites uses AdminWebsites with mode, websiteID and
											// details, and stores the result as websiteID. It sets
											// no accessRight.
											adminWebsites = new ActionSteps.AdminWebsites.ActionsActionAdminWebsites()
											{
												mode = "$form -id'mode'$"
												, websiteIDField = "$form -id'websiteID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "websiteID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^agentemailwebsite$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// agentemailwebsite matches websites except for
											// accessRight. It uses the same
											// "Tab.Admin.AgentEmailForm" string as agentemailform,
											// not a separate website right.
											adminWebsites = new ActionSteps.AdminWebsites.ActionsActionAdminWebsites()
											{
												accessRight = "Tab.Admin.AgentEmailForm"
												, mode = "$form -id'mode'$"
												, websiteIDField = "$form -id'websiteID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "websiteID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^skills$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// skills follows the shared admin layout: skillID in
											// and skillID out.
											adminSkills = new ActionSteps.AdminSkills.ActionsActionAdminSkills()
											{
												mode = "$form -id'mode'$"
												, skillIDField = "$form -id'skillID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "skillID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^stockresponses$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// stockresponses reads stockID and stores stockID.
											adminStockResponses = new ActionSteps.AdminStockResponses.ActionsActionAdminStockResponses()
											{
												mode = "$form -id'mode'$"
												, stockIDField = "$form -id'stockID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "stockID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^usertypes$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// usertypes adds a fourth input. replaceTypeIDField is
											// filled from the input named replacetypeID, written
											// with a lowercase t, which differs from the casing of
											// usertypeID.
											adminUsertypes = new ActionSteps.AdminUsertypes.ActionsActionAdminUsertypes()
											{
												mode = "$form -id'mode'$"
												, usertypeIDField = "$form -id'usertypeID'$"
												, detailsField = "$form -id'details'$"
												, replaceTypeIDField = "$form -id'replacetypeID'$"
												, resultName = "usertypeID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^notifications$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The api value and the input use the word
											// notifications, notificationID, but the step class is
											// AdminAutoresponses. The result is stored as
											// notificationID.
											adminAutoresponses = new ActionSteps.AdminAutoresponses.ActionsActionAdminAutoresponses()
											{
												mode = "$form -id'mode'$"
												, notificationIDField = "$form -id'notificationID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "notificationID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^departments$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// departments reads departmentID and stores
											// departmentID.
											adminDepartments = new ActionSteps.AdminDepartments.ActionsActionAdminDepartments()
											{
												mode = "$form -id'mode'$"
												, departmentIDField = "$form -id'departmentID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "departmentID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^masslists$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// masslists reads masslistID and stores masslistID.
											// The masssubscriptions entry below reads the same
											// input name.
											adminMassLists = new ActionSteps.AdminMassLists.ActionsActionAdminMassLists()
											{
												mode = "$form -id'mode'$"
												, masslistIDField = "$form -id'masslistID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "masslistID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^masscampaigns$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// masscampaigns reads masscampaignID and stores
											// masscampaignID. That input name is also used by
											// masssubscriptions.
											adminMassCampaigns = new ActionSteps.AdminMassCampaigns.ActionsActionAdminMassCampaigns()
											{
												mode = "$form -id'mode'$"
												, masscampaignIDField = "$form -id'masscampaignID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "masscampaignID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^masscriterias$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// masscriterias reads masscriteriaID and stores
											// masscriteriaID.
											adminMassCriterias = new ActionSteps.AdminMassCriterias.ActionsActionAdminMassCriterias()
											{
												mode = "$form -id'mode'$"
												, masscriteriaIDField = "$form -id'masscriteriaID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "masscriteriaID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^massmailings$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// massmailings reads massmailingID and stores
											// massmailingID.
											adminMassMailings = new ActionSteps.AdminMassMailings.ActionsActionAdminMassMailings()
											{
												mode = "$form -id'mode'$"
												, massmailingIDField = "$form -id'massmailingID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "massmailingID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^massmessages$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// massmessages reads massmessageID and stores
											// massmessageID.
											adminMassMessages = new ActionSteps.AdminMassMessages.ActionsActionAdminMassMessages()
											{
												mode = "$form -id'mode'$"
												, massmessageIDField = "$form -id'massmessageID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "massmessageID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^masssubscriptions$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// masssubscriptions departs from the layout. It has no
											// details input and no result name, and it takes
											// contactIDs, masslistID and masscampaignID together
											// with mode.
											adminSubscriptions = new ActionSteps.AdminSubscriptions.ActionsActionAdminSubscriptions()
											{
												mode = "$form -id'mode'$"
												, contactIDsField = "$form -id'contactIDs'$"
												, masslistIDField = "$form -id'masslistID'$"
												, masscampaignIDField = "$form -id'masscampaignID'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^segments$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// segments reads segmentID and stores segmentID.
											adminSegments = new ActionSteps.AdminSegments.ActionsActionAdminSegments()
											{
												mode = "$form -id'mode'$"
												, segmentIDField = "$form -id'segmentID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "segmentID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^mailboxes$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// mailboxes reads mailboxID and stores mailboxID.
											adminMailboxes = new ActionSteps.AdminMailboxes.ActionsActionAdminMailboxes()
											{
												mode = "$form -id'mode'$"
												, mailboxIDField = "$form -id'mailboxID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "mailboxID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^topics$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// topics reads topicID and stores topicID.
											adminTopics = new ActionSteps.AdminTopics.ActionsActionAdminTopics()
											{
												mode = "$form -id'mode'$"
												, topicIDField = "$form -id'topicID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "topicID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^filters$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// filters reads filterID and stores filterID.
											adminFilters = new ActionSteps.AdminFilters.ActionsActionAdminFilters()
											{
												mode = "$form -id'mode'$"
												, filterIDField = "$form -id'filterID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "filterID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^servicelevels$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// servicelevels reads servicelevelID and stores
											// servicelevelID.
											adminServiceLevels = new ActionSteps.AdminServiceLevels.ActionsActionAdminServiceLevels()
											{
												mode = "$form -id'mode'$"
												, servicelevelIDField = "$form -id'servicelevelID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "servicelevelID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^intproperties$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// intproperties and contactproperties both read the
											// propertyID input into definitionIDField and store
											// the result as propertyID. They differ only in step
											// class.
											adminInteractionProperties = new ActionSteps.AdminInteractionProperties.ActionsActionAdminInteractionProperties()
											{
												mode = "$form -id'mode'$"
												, definitionIDField = "$form -id'propertyID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "propertyID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^contactproperties$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// contactproperties has the same inputs and result
											// name as intproperties, but builds the
											// AdminContactProperties step.
											adminContactProperties = new ActionSteps.AdminContactProperties.ActionsActionAdminContactProperties()
											{
												mode = "$form -id'mode'$"
												, definitionIDField = "$form -id'propertyID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "propertyID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^listsadmin$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The api value is listsadmin, while the input and
											// result name are listID.
											adminLists = new ActionSteps.AdminLists.ActionsActionAdminLists()
											{
												mode = "$form -id'mode'$"
												, listIDField = "$form -id'listID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "listID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^alerts$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// alerts reads alertID and stores alertID.
											adminAlerts = new ActionSteps.AdminAlerts.ActionsActionAdminAlerts()
											{
												mode = "$form -id'mode'$"
												, alertIDField = "$form -id'alertID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "alertID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^smtpoutmodify$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// smtpoutmodify takes the messageID input, fills
											// minutesField from the input named delay, and stores
											// its result as sendtime, not under an id name.
											adminSmtpOut = new ActionSteps.AdminSmtpOut.ActionsActionAdminSmtpOut()
											{
												mode = "$form -id'mode'$"
												, messageIDField = "$form -id'messageID'$"
												, minutesField = "$form -id'delay'$"
												, resultName = "sendtime"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^agents$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// agents uses the shared layout with agentID, and the
											// mode comes from the form.
											adminAgents = new ActionSteps.AdminAgents.ActionsActionAdminAgents()
											{
												mode = "$form -id'mode'$"
												, agentIDField = "$form -id'agentID'$"
												, detailsField = "$form -id'details'$"
												, resultName = "agentID"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^agentmodify$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// agentmodify fixes mode to the literal "modify" and
											// adds the settings input. The second step then writes
											// customer info for the same agent by passing the
											// agentID form input as contactID, with detailsField
											// taken from the custinfo input, not from details.
											// Neither step reads the other's result.
											adminAgents = new ActionSteps.AdminAgents.ActionsActionAdminAgents()
											{
												mode = "modify"
												, agentIDField = "$form -id'agentID'$"
												, detailsField = "$form -id'details'$"
												, settingsField = "$form -id'settings'$"
												, resultName = "agentID"
											}
										}
										, new Action.ActionsActionStep {
											customerInfoDetails = new ActionSteps.CustomerInfoDetails.ActionsActionCustomerInfoDetails()
											{
												detailsField = "$form -id'custinfo'$"
												, membershipField = "$form -id'membership'$"
												, contactID = "$form -id'agentID'$"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^openidset$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// openidset passes only the details input and sets no
											// mode, id or result name.
											adminOpenID = new ActionSteps.AdminOpenID.ActionsActionAdminOpenID()
											{
												detailsField = "$form -id'details'$"
											}
										}
									}
								)
							}
						}
					}
				)
			);

			//-------------------------------------------------------------------------------
			// Mailing Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-mailing"
				, "Mass mailing related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.mailing"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// The mailing form has a single entry, selected by api=send.
							checkInputID = "api"
							, checkValue = "^send$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// The send step takes mode and details from the form
											// and stores its result as count, the same result name
											// the find answer sendnotification entry uses.
											mailingsend = new ActionSteps.Mailingsend.ActionsActionMailingsend()
											{
												mode = "$form -id'mode'$"
												, detailsField = "$form -id'details'$"
												, resultName = "count"
											}
										}
									}
								)
							}
						}
					}
				)
			);

			//-------------------------------------------------------------------------------
			// My Account Forms
			//-------------------------------------------------------------------------------
			BuiltInFormFromAssembly(
				"webapp-api-myaccount"
				, "My Account related actions."
				, "SolriVan.Shared.iService.src.Objects.BuiltInForms.api.myaccount"
				, FormsAction.List(
					new FormsAction[] {
						new FormsAction()
						{
							// The three my account entries all use CustomerStatusSet on the
							// interactionIDs input. Each one fixes a status name and the string
							// value "True", so no entry here sets a status back to false.
							checkInputID = "api"
							, checkValue = "^setread$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// setread sets the status named HasBeenRead. The value
											// is the string "True" with a capital T, not a bool.
											customerStatusSet = new ActionSteps.CustomerStatusSet.ActionsActionCustomerStatusSet()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, name = "HasBeenRead"
												, value = "True"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^setdeleted$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// setdeleted uses the same step and value as setread,
											// with the status name Deleted.
											customerStatusSet = new ActionSteps.CustomerStatusSet.ActionsActionCustomerStatusSet()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, name = "Deleted"
												, value = "True"
											}
										}
									}
								)
							}
						}
						, new FormsAction()
						{
							checkInputID = "api"
							, checkValue = "^setarchived$"
							, submitAction = new Action.ActionsAction()
							{
								steps = Action.ActionsActionStep.List(
									new Action.ActionsActionStep[] {
										new Action.ActionsActionStep {
											// setarchived uses the status name Archived and the
											// same string value "True".
											customerStatusSet = new ActionSteps.CustomerStatusSet.ActionsActionCustomerStatusSet()
											{
												interactionIDsField = "$form -id'interactionIDs'$"
												, name = "Archived"
												, value = "True"
											}
										}
									}
								)
							}
						}
					}
				)
			);
		}
	}
}
