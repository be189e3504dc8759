/*
 * Caches a tenant's audit description codes by ID and by name, and binds a fixed set of well-known
 * names to dedicated fields. Refresh reloads all codes, reusing Code objects by ID, then looks
 * each well-known name up in the name table and stores the result in its field; with strict
 * checking, any missing name fails the refresh. Create adds one code to the database and to both
 * tables. SetupDefault calls Create for every well-known name and fills the fields by reference. A
 * tenant whose codes lack these names cannot pass a strict Refresh until they exist.
 */
using System;

using SolriVan.Shared.iService.Database;

namespace SolriVan.Shared.iService.Objects
{
	public class AuditDescriptionCodes : SolriVan.Shared.Database.CachedData
	{
		public Tenant		tenant;

		/// <summary>
		/// Each value is both the name SetupDefault creates and the key Refresh looks up, so a code
		/// is matched by this string and not by the field's name; for example codeResetPassword
		/// resolves from a code named Password Reset.
		/// </summary>
		public static readonly string	nameSaveResolve = "Save Resolve";
		public static readonly string	nameSaveDraft = "Save Draft";
		public static readonly string	nameUnqueue = "Unqueue";
		public static readonly string	nameReassign = "Reassign";
		public static readonly string	nameQAReject = "QA Reject";
		public static readonly string	nameForwardToSegment = "Forward To Segment";
		public static readonly string	nameChangeTopic = "Change Topic";
		public static readonly string	nameForwardExternal = "Forward External";
		public static readonly string	nameMarkSpam = "Mark As Spam";
		public static readonly string	nameSendAnswer = "Send Answer";
		public static readonly string	nameSendAnswerExpectReply = "Send Answer Expect Reply";
		public static readonly string	nameSendAnswerSecure = "Send Answer Secure";
		public static readonly string	nameSendAnswerSecureExpectReply = "Send Answer Secure Expect Reply";
		public static readonly string	nameSavePrivateNote = "Save Private Note";
		public static readonly string	nameSavePublicNote = "Save Public Note";
		public static readonly string	nameMailProcessor = "Mail Processor";
		/// <summary>
		/// Changing a value here without renaming the stored code leaves its field null after
		/// Refresh and makes a strict Refresh fail.
		/// </summary>
		public static readonly string	nameDataImport = "Data Import";
		public static readonly string	nameExternalAgentSend = "External Agent Send";
		public static readonly string	nameLogoutAgent = "Logout Agent";
		public static readonly string	nameSendAgentEmail = "Send Agent Email";
		public static readonly string	nameSendAgentEmailSecure = "Send Agent Email Secure";
		public static readonly string	nameCreateTicket = "Create Ticket";
		public static readonly string	nameGetNext = "Get Next";
		public static readonly string	nameGetNextApprove = "Get Next Approve";
		public static readonly string	nameFinalizeComposition = "Finalize Composition";
		public static readonly string	nameSaveArticle = "Save Article";
		public static readonly string	nameResetPassword = "Password Reset";
		public static readonly string	nameAskAQuestion = "Ask A Question";
		public static readonly string	nameLogout = "Logout";
		public static readonly string	nameChatStart = "ChatStart";
		public static readonly string	nameChatGetNext = "Chat Get Next";
		public static readonly string	nameChatDead = "Chat Dead";
		public static readonly string	nameChatEnd = "Chat End";

		/// <summary>
		/// One audit description code: its database ID and its name.
		/// </summary>
		public class Code
		{
			public string		codeID;
			public string		name;

			/// <summary>
			/// Indexes codes by codeID for Get and Remove lookups.
			/// </summary>
			public class List : ByIDList<Code>
			{
				public override string GetID(Code obj)
				{
					return obj.codeID;
				}
			}
		}

		/// <summary>
		/// Both tables share the same Code objects; Refresh and Create fill them together.
		/// </summary>
		public Code.List		codesByID = new Code.List();
		public Sample.StringTable<Code>	codesByName = new Sample.StringTable<Code>();

		/// <summary>
		/// Each field is null until Refresh resolves it or SetupDefault creates it, and may stay
		/// null after a non-strict Refresh when its name is absent. Adding a well-known code takes
		/// a name constant, a field, a lookup line, a strict-check term and a Create line, all kept
		/// alike.
		/// </summary>
		public Code				codeSaveResolve;
		public Code				codeSaveDraft;
		public Code				codeUnqueue;
		public Code				codeReassign;
		public Code				codeQAReject;
		public Code				codeForwardToSegment;
		public Code				codeChangeTopic;
		public Code				codeForwardExternal;
		public Code				codeMarkSpam;
		public Code				codeSendAnswer;
		public Code				codeSendAnswerExpectReply;
		public Code				codeSendAnswerSecure;
		public Code				codeSendAnswerSecureExpectReply;
		public Code				codeSavePrivateNote;
		public Code				codeSavePublicNote;
		public Code				codeMailProcessor;
		public Code				codeDataImport;
		public Code				codeExternalAgentSend;
		public Code				codeLogoutAgent;
		public Code				codeSendAgentEmail;
		public Code				codeSendAgentEmailSecure;
		public Code				codeCreateTicket;
		public Code				codeGetNext;
		public Code				codeGetNextApprove;
		public Code				codeFinalizeComposition;
		public Code				codeSaveArticle;
		public Code				codeResetPassword;
		public Code				codeAskAQuestion;
		public Code				codeLogout;
		public Code				codeChatStart;
		public Code				codeChatGetNext;
		public Code				codeChatDead;
		public Code				codeChatEnd;

		public AuditDescriptionCodes(Tenant owner)
		{
			tenant = owner;
		}

		private static string nameRefresh = "AuditDescriptionCodes.Refresh";
		/// <summary>
		/// This form always checks strictly.
		/// </summary>
		public override bool Refresh(SolriVan.Shared.Database.Connection connection, IError ierror, Context caller)
		{
			return Refresh(connection, true, ierror, caller);
		}

		public override bool Refresh(SolriVan.Shared.Database.Connection connection, bool strictChecking, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh);
			try
			{
				using (SolriVan.Shared.Database.Invocation invocation = Procedures.iServiceAuditDescriptionCodesList.Invoke(connection, ierror, context))
				{
					if (invocation == null)
						return false;

					// Reusing Code objects by ID keeps references already held in the fields and
					// by callers pointing at the same objects, now with updated names; codes no
					// longer returned drop out of both tables.
					Code.List oldCodesByID = codesByID;

					codesByID = new Code.List();
					codesByName.Clear();

					while (invocation.Read())
					{
						string id = invocation.GetString(0);
						string name = invocation.GetString(1);
						Code code = oldCodesByID.Get(id);

						if (code == null)
						{
							code = new Code();
							code.codeID = id;
						}
						code.name = name;
						codesByID.Add(code);
						// If two rows share a name, the later row owns the name entry.
						codesByName[name] = code;
					}
				}

				// A name absent from the table yields null here; the strict check below catches
				// it.
				codeSaveResolve = codesByName[nameSaveResolve];
				codeSaveDraft = codesByName[nameSaveDraft];
				codeUnqueue = codesByName[nameUnqueue];
				codeReassign = codesByName[nameReassign];
				codeQAReject = codesByName[nameQAReject];
				codeForwardToSegment = codesByName[nameForwardToSegment];
				codeChangeTopic = codesByName[nameChangeTopic];
				codeForwardExternal = codesByName[nameForwardExternal];
				codeMarkSpam = codesByName[nameMarkSpam];
				codeSendAnswer = codesByName[nameSendAnswer];
				codeSendAnswerExpectReply = codesByName[nameSendAnswerExpectReply];
				codeSendAnswerSecure = codesByName[nameSendAnswerSecure];
				codeSendAnswerSecureExpectReply = codesByName[nameSendAnswerSecureExpectReply];
				codeSavePrivateNote = codesByName[nameSavePrivateNote];
				codeSavePublicNote = codesByName[nameSavePublicNote];
				codeMailProcessor = codesByName[nameMailProcessor];
				codeDataImport = codesByName[nameDataImport];
				codeExternalAgentSend = codesByName[nameExternalAgentSend];
				codeLogoutAgent = codesByName[nameLogoutAgent];
				codeSendAgentEmail = codesByName[nameSendAgentEmail];
				codeSendAgentEmailSecure = codesByName[nameSendAgentEmailSecure];
				codeCreateTicket = codesByName[nameCreateTicket];
				codeGetNext = codesByName[nameGetNext];
				codeGetNextApprove = codesByName[nameGetNextApprove];
				codeFinalizeComposition = codesByName[nameFinalizeComposition];
				codeSaveArticle = codesByName[nameSaveArticle];
				codeResetPassword = codesByName[nameResetPassword];
				codeAskAQuestion = codesByName[nameAskAQuestion];
				codeLogout = codesByName[nameLogout];
				codeChatStart = codesByName[nameChatStart];
				codeChatGetNext = codesByName[nameChatGetNext];
				codeChatDead = codesByName[nameChatDead];
				codeChatEnd = codesByName[nameChatEnd];

				// The fields are already reassigned when this check fails, so a failed strict
				// refresh still leaves the missing codes null and the rest resolved.
				if (strictChecking)
					if (codeSaveResolve == null
						|| codeSaveDraft == null
						|| codeUnqueue == null
						|| codeReassign == null
						|| codeQAReject == null
						|| codeForwardToSegment == null
						|| codeChangeTopic == null
						|| codeForwardExternal == null
						|| codeMarkSpam == null
						|| codeSendAnswer == null
						|| codeSendAnswerExpectReply == null
						|| codeSendAnswerSecure == null
						|| codeSendAnswerSecureExpectReply == null
						|| codeSavePrivateNote == null
						|| codeSavePublicNote == null
						|| codeMailProcessor == null
						|| codeDataImport == null
						|| codeExternalAgentSend == null
						|| codeLogoutAgent == null
						|| codeSendAgentEmail == null
						|| codeSendAgentEmailSecure == null
						|| codeCreateTicket == null
						|| codeGetNext == null
						|| codeGetNextApprove == null
						|| codeFinalizeComposition == null
						|| codeSaveArticle == null
						|| codeResetPassword == null
						|| codeAskAQuestion == null
						|| codeLogout == null
						|| codeChatStart == null
						|| codeChatGetNext == null
						|| codeChatDead == null
						|| codeChatEnd == null
						)
						return ierror.InternalError(context, "Failed to get hard-coded audit description code references.");

				// A non-strict refresh reaches here even when some fields are null.
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCreate = "AuditDescriptionCodes.Create";
		public bool Create(string codeName, ref Code code, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreate);
			try
			{
				// The duplicate-name test below reads only cached names, so the cache is checked
				// for refresh first.
				if (!context.connection.CheckRefresh(false, ierror, context, this))
					return false;

				// Refusing duplicate names keeps each name mapped to exactly one code.
				if (codesByName[codeName] != null)
					return ierror.InternalError(context, "Can't create a audit description code with the same name as an existing code.");

				// code is assigned before the insert, so on failure the caller's variable holds a
				// Code that is in neither table.
				code = new Code();
				// The add procedure writes the new ID into code.codeID.
				if (!Procedures.iServiceAuditDescriptionCodesAdd.SingleResultString(context.connection, codeName, ref code.codeID, ierror, context))
					return false;

				code.name = codeName;
				codesByID.Add(code);
				codesByName[codeName] = code;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameSetupDefault = "AuditDescriptionCodes.SetupDefault";
		/// <summary>
		/// Any name already present makes the run fail at that name, because Create refuses
		/// duplicates.
		/// </summary>
		public bool SetupDefault(IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetupDefault);
			try
			{
				// Each call fills its field through the ref parameter. The first failure ends the
				// run with the earlier codes already created, and a rerun then stops at the first
				// of those. Example: if the fifth Create fails, four codes exist and a second
				// SetupDefault fails at Save Resolve.
				if (!Create(nameSaveResolve, ref codeSaveResolve, ierror, context))								return false;
				if (!Create(nameSaveDraft, ref codeSaveDraft, ierror, context))									return false;
				if (!Create(nameUnqueue, ref codeUnqueue, ierror, context))										return false;
				if (!Create(nameReassign, ref codeReassign, ierror, context))									return false;
				if (!Create(nameQAReject, ref codeQAReject, ierror, context))									return false;
				if (!Create(nameForwardToSegment, ref codeForwardToSegment, ierror, context))					return false;
				if (!Create(nameChangeTopic, ref codeChangeTopic, ierror, context))								return false;
				if (!Create(nameForwardExternal, ref codeForwardExternal, ierror, context))						return false;
				if (!Create(nameMarkSpam, ref codeMarkSpam, ierror, context))									return false;
				if (!Create(nameSendAnswer, ref codeSendAnswer, ierror, context))								return false;
				if (!Create(nameSendAnswerExpectReply, ref codeSendAnswerExpectReply, ierror, context))			return false;
				if (!Create(nameSendAnswerSecure, ref codeSendAnswerSecure, ierror, context))					return false;
				if (!Create(nameSendAnswerSecureExpectReply, ref codeSendAnswerSecureExpectReply, ierror, context)) return false;
				if (!Create(nameSavePrivateNote, ref codeSavePrivateNote, ierror, context))						return false;
				if (!Create(nameSavePublicNote, ref codeSavePublicNote, ierror, context))						return false;
				if (!Create(nameMailProcessor, ref codeMailProcessor, ierror, context))							return false;
				if (!Create(nameDataImport,ref codeDataImport , ierror, context))								return false;
				if (!Create(nameExternalAgentSend, ref codeExternalAgentSend, ierror, context))					return false;
				if (!Create(nameLogoutAgent, ref codeLogoutAgent, ierror, context))								return false;
				if (!Create(nameSendAgentEmail, ref codeSendAgentEmail, ierror, context))						return false;
				if (!Create(nameSendAgentEmailSecure, ref codeSendAgentEmailSecure, ierror, context))			return false;
				if (!Create(nameCreateTicket, ref codeCreateTicket, ierror, context))							return false;
				if (!Create(nameGetNext,ref codeGetNext, ierror, context))										return false;
				if (!Create(nameGetNextApprove,ref codeGetNextApprove, ierror, context))						return false;
				if (!Create(nameFinalizeComposition,ref codeFinalizeComposition, ierror, context))				return false;
				if (!Create(nameSaveArticle, ref codeSaveArticle, ierror, context))								return false;
				if (!Create(nameResetPassword, ref codeResetPassword, ierror, context))							return false;
				if (!Create(nameAskAQuestion, ref codeAskAQuestion, ierror, context))							return false;
				if (!Create(nameLogout, ref codeLogout, ierror, context))										return false;
				if (!Create(nameChatStart, ref codeChatStart, ierror, context))									return false;
				if (!Create(nameChatGetNext, ref codeChatGetNext, ierror, context))								return false;
				if (!Create(nameChatDead, ref codeChatDead, ierror, context))									return false;
				if (!Create(nameChatEnd, ref codeChatEnd, ierror, context))										return false;

				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
