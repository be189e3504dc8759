/*
 * Keeps a per-tenant cache of form metadata and loaded forms backed by database procedures, plus
 * one static table of built-in forms whose HTML is either an inline string or an embedded assembly
 * resource. Refresh fills the ID set and the per-ID lookup tables once. LookForForm then tries the
 * loaded-form list, the ID set, the built-in table and finally the database, caching only forms
 * read from the database. CreateForm and Delete update the caches after the database call
 * succeeds. Static FormInputFinalize helpers substitute submitted inputs and results into action
 * field text before turning it into a bool, int, topic, interaction, object or HTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using Sample;
using Array = System.Array;

namespace SolriVan.Shared.iService.Objects
{
	public partial class Forms
	{
		//	All form IDs are loaded.
		public StringSet _formIDs;

		//	Indexed by form ID.
		public StringTable<string> _formNameForID = new StringTable<string>();
		/// <summary>
		/// Filled by Refresh alongside _formNameForID. CreateForm sets only the name entry, and
		/// Delete nulls only the name and description entries.
		/// </summary>
		public StringTable<string> _formDescriptionForID = new StringTable<string>();
		public StringTable<string> _formModifierForID = new StringTable<string>();
		public StringTable<DateTime?> _formTimeForID = new StringTable<DateTime?>();

		//	Full loaded forms from the database.
		public Form.List _forms = new Form.List();
		/// <summary>
		/// One conditional submit step of a form in wrapped form: when the input named checkInputID
		/// matches checkValue, submitAction applies.
		/// </summary>
		public class FormsAction
		{
			public string checkInputID;
			public string checkValue;
			/// <summary>
			/// Left null when the source form action has neither an action ID nor a built-in
			/// action.
			/// </summary>
			public Action.ActionsAction submitAction;
			
			/// <summary>
			/// Wraps the arguments in a new list. For example, List(a, b) gives a two-item list and
			/// List() gives an empty one, which suits the actions argument of BuiltInForm.
			/// </summary>
			public static List<FormsAction> List(params FormsAction[] actions) { return new List<FormsAction>(actions); }
		}

		/// <summary>
		/// Carries a form in a serializable shape. Built-in registrations set bodyAssemblyFile
		/// instead of body; FormWrap sets body and leaves bodyAssemblyFile null.
		/// </summary>
		public class FormsGetByIDResult
		{
			public string formID;
			public string name;
			public string description;
			public string body;
			public string bodyAssemblyFile;

			public bool isRegistration;
			public bool isFullPage;
			public string successRedirectUrl;

			/// <summary>
			/// With XmlElement on a list, each item is written as a repeated "action" element with
			/// no wrapping element, and IsNullable=false omits a null list instead of writing an
			/// xsi:nil element.
			/// </summary>
			[System.Xml.Serialization.XmlElement(IsNullable=false,ElementName="action")]
			public List<FormsAction> actions = new List<FormsAction>();
			
			public List<string> errors = new List<string>();
			
			static string nameFormWrap = "FormWrap";
			/// <summary>
			/// Builds a fresh result from a loaded form, so whatever the caller passed in result is
			/// replaced. Each form action is wrapped in order. A tenant action ID wins over a
			/// built-in action. An action with neither keeps only its check fields. A failure
			/// part-way leaves the earlier actions in the list and returns false.
			/// </summary>
			public static bool FormWrap(Form form, ref FormsGetByIDResult result, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFormWrap);
				
				try
				{
					result = new FormsGetByIDResult();
					result.formID = form.formID;
					result.name = form.name;
					// For a built-in form this is the text LookForForm already read from the
					// resource, which is why bodyAssemblyFile is not copied.
					result.body = form.body;
					result.description = form.description;
					result.isRegistration = form.isRegistration;
					result.isFullPage = form.isFullPage;
					result.successRedirectUrl = form.successRedirectUrl;


					foreach (Form.Action formAction in form.actions)
					{
						FormsAction resultAction = new FormsAction();
						// The wrapped action is added before its submit step is filled, so the
						// list keeps source order even when a later load fails.
						result.actions.Add(resultAction);
						resultAction.checkInputID = formAction.checkInputID;
						resultAction.checkValue = formAction.checkValue;
						if (formAction.actionID.NotEmpty())
						{
							Action action = null;
							// The action is loaded through the tenant's action cache. A false
							// return means a serious error, while a missing action is left to
							// LoadAction's own error handling.
							if (!context.tenant.actions.LoadAction(formAction.actionID, ref action, ierror, context))
								return false;
							if (!action.Wrap(ref resultAction.submitAction, ierror, context))
								return false;
						}
						else if (formAction.builtInAction != null)
						{
							if (!formAction.builtInAction.Wrap(ref resultAction.submitAction, ierror, context))
								return false;
						}
					}
					return true;
				}
				catch (Exception e) { return ierror.ExceptionError(context, e); }
			}
		}

		[Serializable]
		public class FormsHeader
		{
			public string name;
			public string value;

			public FormsHeader(string name, string value)
			{
				this.name = name;
				this.value = value;
			}
			
			public FormsHeader()
			{}
		}

		/// <summary>
		/// Output of displaying a form: the rendered body plus redirect, errors and any HTTP-style
		/// name/value headers to send.
		/// </summary>
		public class FormsDisplayResult
		{
			[CleanThisString]
			public string body;
			
			public string successRedirectUrl;
			public List<string> errors = new List<string>();
			public List<string> errorDetails = new List<string>();
			public List<FormsHeader> headers = new List<FormsHeader>();
		}
		[NoInitializeOnUserError]
		public class FormsSubmitResult
		{
			public bool success;
			/// <summary>
			/// Submitted results as key/value pairs drawn from a StringTable.
			/// </summary>
			public StringTable<string>.KeyValue[] results;

			[CleanThisString]
			public FormsDisplayResult redisplayData;
			
			public List<string> errors = new List<string>();
			public List<string> errorDetails = new List<string>();
		}

		/// <summary>
		/// Lists the websites a form deletion would affect; each entry serializes as a "website"
		/// element.
		/// </summary>
		public class FormsDeleteEffectResult
		{
			public int dummyIgnore;

			[System.Xml.Serialization.XmlElement(IsNullable=false,ElementName="website")]
			public List<Websites.WebsitesList> websites = new List<Websites.WebsitesList>();
		}
		#region Built in forms
		
		/// <summary>
		/// Registers the message-queue built-in forms. Each string is a manifest resource name that
		/// LookForForm opens with GetManifestResourceStream the first time the form is requested,
		/// so it must match the embedded resource exactly.
		/// </summary>
		public static void BuiltInWebAppMessageQueue()
		{
			BuiltInFormFromAssembly("messagequeue-managechat", "Built in app message queue manage chat.",
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.messagequeue-managechat.html", null);
			BuiltInFormFromAssembly("messagequeue-managemessage", "Built in app message queue manage messages.",
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.messagequeue-managemessage.html", null);
			BuiltInFormFromAssembly("messagequeue-work-queue", "Template for work queue pages.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.messagequeue-work-queue.html", null);
			BuiltInFormFromAssembly("messagequeue-my-open-quotes", "Template for my open quote page.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.myqueue-my-open-quotes.html", null);
			BuiltInFormFromAssembly("messagequeue-search", "Built in app message queue Search.",
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.messagequeue-search.html", null);
			BuiltInFormFromAssembly("messagequeue", "Message Queue My Queue web application.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.messagequeue.html", null);
			// The resource name is held in a local and passed like the others; the registration is
			// the same as an inline literal.
			string messageQueueAnswerActionsPortalAssemblyFile = "SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.myqueue-answer-actions-portal.html";
			BuiltInFormFromAssembly(
				"ngappbuiltin-myqueue-answer-actions-portal",
				"My Queue answer panel action buttons for a tenant that uses primarily save and resolve.",
				messageQueueAnswerActionsPortalAssemblyFile,
				null
			);
			string messageQueueAnswerActionsAssemblyFile = "SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.myqueue-answer-actions.html";
			BuiltInFormFromAssembly(
				"ngappbuiltin-myqueue-answer-actions",
				"Built in app My Queue answer panel action buttons.",
				messageQueueAnswerActionsAssemblyFile,
				null
			);
			BuiltInFormFromAssembly(
				"ngappbuiltin-myqueue-answer-actions-secure-message-portal",
				"Built in app My Queue answer secure messaging panel action buttons.",
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.myqueue-answer-action-secure-messaging-portal.html",
				null
			);
			BuiltInFormFromAssembly(
				"ngappbuiltin-myqueue-answer-actions-secure-message-portal-notification",
				"Built in app My Queue answer secure Notification template.",
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.myqueue-answer-actions-secure-message-portal-notification.html",
				null
			);
			BuiltInFormFromAssembly("myqueue-answer", "Built in app My Queue answer panel.",
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.messagequeue.myqueue-answer.html",
				null
			);
		}
		/// <summary>
		/// Registers the sample forms by resource name. sample-interaction-property gets an empty
		/// description.
		/// </summary>
		public static void BuiltInSample()
		{
			BuiltInFormFromAssembly("sample-index", "Index page for all form samples.",
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-index", null
			);
			BuiltInFormFromAssembly("sample-multipart-forms", "Section a single form into multiple parts", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-multipart-forms", null
			);
			BuiltInFormFromAssembly("sample-angular-blank", 
				"Empty form using AngularJS and common iService utility JS.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-angular-blank", null
			);
			BuiltInFormFromAssembly("sample-interaction-property", "", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-interaction-property", null
			);
			BuiltInFormFromAssembly("sample-contact-search", 
				"Shows how to use contact search variables and api forms.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-contact-search", null
			);
			BuiltInFormFromAssembly("sample-contact-create", 
			"Shows how to use contact creation variables and api forms.", 
			"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-contact-create", null
			);
			BuiltInFormFromAssembly("sample-chat-ifavailable", "Show usage of $if -chat(available)$.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-chat-ifavailable", null
			);
			BuiltInFormFromAssembly("sample-agent-skills", "List agents which have some given skills.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-agent-skills", null
			);
			BuiltInFormFromAssembly("sample-stockresponses", "List and modify stock responses.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-stockresponses", null
			);
			BuiltInFormFromAssembly("sample-forms", "List and modify forms.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-forms", null
			);
			BuiltInFormFromAssembly("sample-websites", "List and modify websites.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-websites", null
			);
			BuiltInFormFromAssembly("sample-skills", "List and modify skills.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-skills", null
			);
			BuiltInFormFromAssembly("sample-usertypes", "List and modify user types.", 
				"SolriVan.Shared.iService.src.Objects.BuiltInForms.sample.sample-usertypes", null
			);
		}
		
		/// <summary>
		/// Registers four user chat forms, each read from its own embedded resource.
		/// </summary>
		public static void BuiltInUserChat()
		{
			BuiltInFormFromAssembly("chat", "User chat form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.chat.chat.html", null);
			BuiltInFormFromAssembly("chat2", "User chat form v2.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.chat.chat2.html", null);
			BuiltInFormFromAssembly("chat3", "User chat form v3.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.chat.chat3.html", null);
			BuiltInFormFromAssembly("chat-message-portal", "Secure Message portal chat form.", "SolriVan.Shared.iService.src.Objects.BuiltInForms.chat.chat-message-portal.html", null);
		}

		/// <summary>
		/// The one built-in here with an inline body. Its $repeat$ and $value$ tokens are left for
		/// the form renderer, and because body is set, LookForForm never opens a resource for it.
		/// </summary>
		public static void BuiltInDiag()
		{
			BuiltInForm("diag-regex", "All iService variable regular expressions.",
@"<html>
<head>
<style type=""text/css"">
  table { border-collapse: collapse; border-spacing: 0px; }
  td { border-top: 1px solid #000; white-space: nowrap; }
</style>
</head>
<body>
  <table>
    <tr><th>Variable Name</th><th>Pattern</th></tr>
    $repeat -diag(regex)$
    <tr><td>$value -diagregex(name)$</td><td>$value -diagregex(pattern)$</td></tr>
    $endrepeat$
  </table>
</body>
</html>", null
			);
		}
		#endregion

		/// <summary>
		/// Process-wide table keyed by form ID, shared by every tenant and filled from the static
		/// constructor. The lookups in LookForForm and ValidateFormID treat a null entry as "no
		/// built-in form".
		/// </summary>
		public static Sample.StringTable<FormsGetByIDResult> builtInForms;
		/// <summary>
		/// Registers a form whose HTML is given inline. Name is set to the ID, so built-in forms
		/// show their ID as their name.
		/// </summary>
		public static void BuiltInForm(string id, string description, string body, List<FormsAction> actions = null)
		{
			builtInForms = builtInForms.NotNull();
			FormsGetByIDResult form = new FormsGetByIDResult();
			form.formID = id;
			form.name = id;
			form.description = description;
			form.body = body;
			// May stay null; LookForForm runs it through NotNull before looping.
			form.actions = actions;
			builtInForms.Add(id, form);
		}
		/// <summary>
		/// Registers a form whose HTML is loaded later from the embedded resource fileName. Body
		/// stays null, which is the condition LookForForm checks before reading the resource.
		/// </summary>
		public static void BuiltInFormFromAssembly(string id, string description, string fileName, List<FormsAction> actions = null)
		{
			builtInForms = builtInForms.NotNull();
			FormsGetByIDResult form = new FormsGetByIDResult();
			form.formID = id;
			form.name = id;
			form.description = description;
			form.actions = actions;
			form.bodyAssemblyFile = fileName;
			builtInForms.Add(id, form);
		}
		#region Old executable forms

		#region Common

		static string nameFormInputFinalize = "FormInputFinalize";
		/// <summary>
		/// Replaces two kinds of tokens in rawText: input tokens with values from inputs, then
		/// result tokens with values from results. The captured id is trimmed and lowercased before
		/// lookup, so an id of " Email " looks up "email". The keys in both tables must therefore
		/// be lowercase. A null table replaces every token of its kind with an empty string, and a
		/// missing key gives the NotNull form of the table's value.
		/// </summary>
		public static bool FormInputFinalize(string rawText, StringTable<string> inputs, StringTable<string> results, ref string finalText, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameFormInputFinalize);
			try
			{
				finalText = Sample.Regex.actionInputForm.regex.Replace(rawText.NotNull(),
					delegate(System.Text.RegularExpressions.Match match)
					{
						string formID = match.Groups["id"].Value.Trim().ToLower();
						if (inputs == null) return "";
						return inputs[formID].NotNull();
					}
				);

				// Runs on the already substituted text. An input value that itself contains a
				// result token is therefore expanded too.
				finalText = Sample.Regex.actionInputResult.regex.Replace(finalText,
					delegate(System.Text.RegularExpressions.Match match)
					{
						string formID = match.Groups["id"].Value.Trim().ToLower();
						if (results == null) return "";
						return results[formID].NotNull();
					}
				);
				return true;
			}
			catch (Exception ex) { return ierror.ExceptionError(context, ex); }
		}
		static string nameRefresh = "Refresh";
		/// <summary>
		/// Loads the list of form IDs and their metadata once per instance. When _formIDs is
		/// non-null the call returns at once, so later database changes appear only through
		/// CreateForm and Delete.
		/// </summary>
		public bool Refresh(IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh);
			
			try
			{
				if (_formIDs != null) return true;

				// Rows are gathered into a local set and published only at the end. If the read
				// fails part-way, _formIDs stays null and the next call reads again; the per-ID
				// tables are overwritten key by key.
				StringSet formIDs = new StringSet();
				using (SolriVan.Shared.Database.Invocation invocation = SolriVan.Shared.iService.Database.Procedures.iServiceFormsList.Invoke(context.connection, ierror, context))
				{
					// A null invocation means the procedure call already reported its error
					// through ierror.
					if (invocation == null) return false;
					while (invocation.Read())
					{
						string formID = invocation.GetString(0);
						string name = invocation.GetString(1);
						string description = invocation.GetNullableString(2);
						string modifierID = invocation.GetNullableString(3);
						DateTime? modifyTime = invocation.GetNullableValue<DateTime>(4);
						formIDs.Add(formID);
						_formNameForID[formID] = name;
						_formDescriptionForID[formID] = description;
						_formModifierForID[formID] = modifierID;
						_formTimeForID[formID] = modifyTime;
					}
				}

				_formIDs = formIDs;
				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		static string nameLoadForm = "LoadForm";
		/// <summary>
		/// Load form from database. Return an error if the form does not exist.
		/// </summary>
		public bool LoadForm(string formID, bool maybeBuiltIn, ref Form form, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameLoadForm);
			
			try
			{
				if (!LookForForm(formID, maybeBuiltIn, ref form, new UserErrorTrap(ierror), context))
					return false;
				
				if (form == null)
					return ierror.InternalError(context, "Form ID invalid: {0}", formID);

				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		static string nameLookForForm = "LookForForm";
		/// <summary>
		/// returns true and leaves the form untouched for an empty ID, returns true + null form if the form is not found, otherwise returns the found form.
		/// returns false only if a bad error happens.
		/// </summary>
		public bool LookForForm(string formID, bool maybeBuiltIn, ref Form form, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameLookForForm, "Form " + formID.NotNull());
			try
			{
				//	Don't touch form if formID is empty.
				if (CompareID.EmptyID(formID))
					return true;
				//	Just return the loaded form if it is loaded.
				//	Avoids database hit.
				form = _forms.Get(formID);
				// A cached form returns before Refresh runs, so no query is made for forms already
				// loaded.
				if (form != null)
					return true;
				
				//	No database hit unless cache changes (stale).
				if (!Refresh(ierror, context))
					return false;

				// A tenant form with the same ID always takes precedence over a built-in one,
				// because the built-in table is consulted only when the ID is not in _formIDs.
				if (!_formIDs.Has(formID))
				{
					// Not a tenant form and built-ins not allowed: form is left null, which
					// callers such as LoadForm turn into an error.
					if (!maybeBuiltIn)
						return true;

					FormsGetByIDResult builtInForm = builtInForms[formID];
					if (builtInForm == null)
						return true;

					form = new Form(true);
					form.formID = formID;
					form.name = formID;
					form.description = builtInForm.description;
					form.body = builtInForm.body;
					// Every built-in form is full page, and registration and redirect settings
					// keep the Form defaults.
					form.isFullPage = true;
					// Only a form registered with BuiltInFormFromAssembly reaches this branch,
					// because BuiltInForm always sets body.
					if (form.body == null && builtInForm.bodyAssemblyFile != null)
					{
						// The resource is looked up in the assembly containing this code, so the
						// names registered above must be embedded in this same assembly.
						Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
						using (System.IO.Stream file = thisExe.GetManifestResourceStream(builtInForm.bodyAssemblyFile))
						using (System.IO.StreamReader reader = new System.IO.StreamReader(file))
							form.body = reader.ReadToEnd();
					}
					foreach (FormsAction builtInAction in builtInForm.actions.NotNull())
					{
						Form.Action action = new Form.Action();
						form.actions.Add(action);

						action.checkValue = builtInAction.checkValue;
						action.checkInputID = builtInAction.checkInputID;

						// Each built-in action is validated and finished through the action modify
						// helper. The resulting action is stored on the form's action through the
						// SetAction callback, and a validation failure stops the whole lookup with
						// false.
						Action.ModifyHelper helper = new Action.ModifyHelper(builtInAction.submitAction, action.SetAction);
						if (!helper.Validate(ierror, context)) return false;
						if (!helper.FinishBuiltIn(ierror, context)) return false;
					}
					return true;
				}
				// From here on the ID is known to the tenant, so a missing database row is
				// reported as an internal error rather than as not found.
				form = new Form(false);
				form.formID = formID;
				
				//	Form values load.
				using (SolriVan.Shared.Database.Invocation invocation = SolriVan.Shared.iService.Database.Procedures.iServiceFormsGetByID.Invoke(context.connection, CompareID.StringID(formID), ierror, context))
				{
					if (invocation == null) return false;
					// The first result set must hold one form row. Columns 0 to 7 are read by
					// position, so their order must match the procedure's output.
					if (!invocation.Read())
						return ierror.InternalError(context, "No details returned from database.");
							
					form.name = invocation.GetString(0);
					form.description = invocation.GetNullableString(1);
					form.body = invocation.GetNullableString(2);
					form.isRegistration = (bool)invocation.GetValue(3);
					form.isFullPage = (bool)invocation.GetValue(4);
					form.successRedirectUrl = invocation.GetNullableString(5);
					form.modifierID = invocation.GetNullableString(6);
					form.modifyTime = invocation.GetNullableValue<DateTime>(7);
					
					// The second result set holds the form's actions, one row per action, with the
					// action ID in column 0.
					if (!invocation.NextResult())
						return ierror.InternalError(context, "No actions result returned from database.");

					while (invocation.Read())
					{
						Form.Action action = new Form.Action();
						form.actions.Add(action);
						
						action.actionID = invocation.GetString(0);								
						action.checkInputID = invocation.GetNullableString(1);								
						action.checkValue = invocation.GetNullableString(2);								
					}
				}
				
				// Cached only after both result sets are read, so a failed read never leaves a
				// half-built form in _forms.
				_forms.Add(form);
				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		static string nameValidateFormID = "ValidateFormID";
		/// <summary>
		/// Checks an ID against the tenant's form IDs and, when maybeBuiltIn is set, against the
		/// built-in table. An unknown ID is a user error, so the method still returns true and the
		/// caller must check ierror. An empty ID passes only when allowEmpty is set; otherwise it
		/// goes through the set lookup like any other ID.
		/// </summary>
		public static bool ValidateFormID(string formID, bool allowEmpty, bool maybeBuiltIn, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameValidateFormID);
			
			try
			{
				//	Allow empty form ID?
				if (CompareID.EmptyID(formID) && allowEmpty)
					return true;
				
				//	Load forms.
				if (!context.tenant.forms.Refresh(ierror, context))
					return false;
				
				//	Form ID is valid?
				if (!context.tenant.forms._formIDs.Has(formID))
				{
					if (maybeBuiltIn)
						if (builtInForms[formID] != null)
							return true;
					return ierror.UserError(context, "Invalid form ID: {0}", formID);
				}

				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}
		static string nameValidateFormIDGet = "ValidateFormIDGet";
		/// <summary>
		/// Validates and then loads. If any user error is recorded on ierror, whether from this
		/// validation or from earlier, the method returns true without loading and form stays as
		/// passed.
		/// </summary>
		public static bool ValidateFormID(string formID, bool allowEmpty, bool maybeBuiltIn, ref Form form, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameValidateFormIDGet);
			
			try
			{
				//	Allow empty form ID?
				if (CompareID.EmptyID(formID) && allowEmpty)
					return true;

				//	Form ID valid?
				if (!ValidateFormID(formID, allowEmpty, maybeBuiltIn, ierror, context))
					return false;
				
				//	Error in form ID?
				if (ierror.HaveUserError())
					return true;

				//	Load form.
				if (!context.tenant.forms.LoadForm(formID, maybeBuiltIn, ref form, ierror, context))
					return false;

				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}
		static string nameGetFormName = "GetFormName";
		/// <summary>
		/// Reads the cached name after making sure Refresh has run. For a deleted ID the name is
		/// null, because Delete nulls it; for an unknown ID the value is whatever the table gives
		/// for a missing key.
		/// </summary>
		public bool GetFormName(string formID, ref string name, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetFormName);
			
			try
			{
				if (
					!Refresh(ierror, context)
				) return false;
				
				name = _formNameForID[formID];
				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}
		static string nameGetFormDescription = "GetFormDescription";
		/// <summary>
		/// Same pattern as GetFormName, but it returns the cached description in the parentID
		/// argument.
		/// </summary>
		public bool GetFormDescription(string formID, ref string parentID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetFormDescription);
			
			try
			{
				if (
					!Refresh(ierror, context)
				) return false;
				
				parentID = _formDescriptionForID[formID];
				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}
		#endregion
		
		/// <summary>
		/// Orders IDs by form name, ignoring case. For example, "beta" sorts after "Alpha". A null
		/// name, such as one left by Delete, sorts before any non-null name under string.Compare.
		/// </summary>
		private int CompareFormName(string leftID, string rightID)
		{
			return string.Compare(_formNameForID[leftID], _formNameForID[rightID], true);
		}

		static string nameFormsIDSorted = "FormsIDSorted";
		/// <summary>
		/// Appends the sorted IDs to formIDs without clearing it. A list passed in with 2 entries,
		/// when the tenant has 3 forms, comes back with 5.
		/// </summary>
		public bool FormsIDSorted(ref List<string> formIDs, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameFormsIDSorted);
			
			try
			{
				if (
					!Refresh(ierror, context)
				) return false;
				
				// Every live form ID; Delete removes the ID from _formIDs but only nulls its name.
				string[] sorted = _formIDs.Items;
				Array.Sort(sorted, CompareFormName);

				formIDs = formIDs.NotNull();
				formIDs.AddRange(sorted);
				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		static string nameCreateForm = "CreateForm";
		/// <summary>
		/// Refresh must run first so that _formIDs is non-null before the new ID is added to it.
		/// The database assigns the ID, and the new form is cached with only its name, so the
		/// description, modifier and time tables have no entry for it.
		/// </summary>
		public bool CreateForm(string name, ref Form form, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreateForm);
			
			try
			{
				if (
					!Refresh(ierror, context)
				) return false;
				
				form = new Form(false);
				form.name = name;
				
				if (
					!SolriVan.Shared.iService.Database.Procedures.iServiceFormsAdd.SingleResultString(context.connection, name, ref form.formID, ierror, context)
				) return false;

				// Updated only after the add procedure succeeds, so a failed insert leaves the
				// caches unchanged.
				_formIDs.Add(form.formID);
				_forms.Add(form);
				_formNameForID[form.formID] = name;

				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		static string nameDelete = "Delete";
		/// <summary>
		/// Deletes in the database first and touches the caches only on success. The form remains
		/// in _formModifierForID and _formTimeForID.
		/// </summary>
		public bool Delete(Form form, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDelete);
			
			try
			{
				if (
					!SolriVan.Shared.iService.Database.Procedures.iServiceFormsDelete.NoResult(context.connection, CompareID.StringID(form), ierror, context)
				) return false;
				
				_forms.Remove(form);
				_formIDs.Remove(form.formID);
				_formDescriptionForID[form.formID] = null;
				_formNameForID[form.formID] = null;

				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		static string nameCreateDefaultRegistration = "CreateDefaultRegistration";
		/// <summary>
		/// Creates a registration form and returns its new ID even if a later step fails. The ID is
		/// set right after creation, before the body is written.
		/// </summary>
		public bool CreateDefaultRegistration(ref string formID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreateDefaultRegistration);
			
			try
			{
				Form form = null;
				if (
					!CreateForm("Default Registration", ref form, ierror, context)
				) return false;
				
				formID = form.formID;

				// Contact property definitions are refreshed first, because the body embeds the
				// first- and last-name property IDs in the $input -contactProperty tokens.
				if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
					return false;

				ContactPropertyDefinition propertyFirstName = context.tenant.contactPropertyDefinitions.propertyFirstName;
				ContactPropertyDefinition propertyLastName = context.tenant.contactPropertyDefinitions.propertyLastName;

				if (!form.ModifyForm(null,
					form.name, "iService Default Registration",
					"<div class=\"title\">Register New Account</div>" +
					"<table>" +
						"<tr><td>First Name:</td><td>$input -required -contactProperty" + propertyFirstName.propertyID + "'First Name'$</td></tr>\r\n" +
						"<tr><td>Last Name:</td><td>$input -required -contactProperty" + propertyLastName.propertyID + "'Last Name'$</td></tr>\r\n" +
						"<tr><td>Email Address:</td><td>$input -email -required$</td></tr>\r\n" +
						"<tr><td>Password:</td><td>$input -password -required$</td></tr>\r\n" +
						"<tr><td>Password Confirm:</td><td>$input -password -required$</td></tr>\r\n" +
					"</table>",
					true, false, null, null, ierror, context
				)) return false;

				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		//	Convert form into json safe result from form submit.
		static string nameFormsGetByID = "FormsGetByID";
		/// <summary>
		/// Adapter for the form-maker entry point. It takes websiteID, callingAgent and tenant from
		/// the block's locals, builds accessRights with MakeValue, and wraps ierror in a
		/// UserErrorTrap before delegating.
		/// </summary>
		public static bool FormsGetByID(FormMaker.Block arguments, string formID, ref FormsGetByIDResult result, IError ierror, Context caller )
		{
			string websiteID = arguments.GetLocal<string>("websiteID");
			Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");
			AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");
			Tenant tenant = arguments.GetLocal<Tenant>("tenant");
					
			return FormsGetByID(websiteID, callingAgent, accessRights, formID, ref result, new UserErrorTrap(ierror), caller);
		}
		/// <summary>
		/// Loads a tenant form or a built-in form and wraps it for serialization. A form-level user
		/// error returns true and leaves result as passed.
		/// </summary>
		public static bool FormsGetByID(string websiteID, Contact callingAgent, AccessRights.Right.List accessRights, string formID, ref FormsGetByIDResult result, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameFormsGetByID);
			
			try
			{
				Form form = null;
				if (!context.tenant.forms.LoadForm(formID, true, ref form, ierror, context))
					return false;

				if (ierror.HaveUserError())
					return true;

				if (!FormsGetByIDResult.FormWrap(form, ref result, ierror, context))
					return false;

				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}
		static string nameFormInputFinalizeBool = "FormInputFinalizeBool";
		/// <summary>
		/// Substitutes inputs and results into the trimmed field text, trims the outcome, and
		/// decides the bool with FormSubmitter.IsChecked.
		/// </summary>
		public static bool FormInputFinalizeBool(string fieldValue, StringTable<string> inputs, StringTable<string> results, ref bool finalBool, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameFormInputFinalizeBool);
			try
			{
				string final = null;

				if (!FormInputFinalize(fieldValue.NotNull().Trim(), inputs, results, ref final, ierror, context))
					return false;

				final = final.NotNull().Trim();
				finalBool = Sample.FormSubmitter.IsChecked(final);
				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}
		static string nameFormInputFinalizeInt = "FormInputFinalizeInt";
		/// <summary>
		/// Same substitution as the bool version, followed by int.TryParse. Text that does not
		/// parse sets finalInt to 0 and still returns true; for example "  42 " gives 42 and "abc"
		/// gives 0.
		/// </summary>
		public static bool FormInputFinalizeInt(string fieldValue, StringTable<string> inputs, StringTable<string> results, ref int finalInt, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameFormInputFinalizeInt);
			try
			{
				string final = null;

				if (!FormInputFinalize(fieldValue.NotNull().Trim(), inputs, results, ref final, ierror, context))
					return false;

				final = final.NotNull().Trim();
				int.TryParse(final, out finalInt);
				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}
		/// <summary>
		/// Resolves the field to a topic ID with the string overload and then loads that topic. If
		/// that step records a user error, the method stops before loading and topic stays as
		/// passed.
		/// </summary>
		public static bool FormInputTopic(string fieldValue, StringTable<string> inputs, StringTable<string> results, ref Topic topic, IError ierror, Context caller)
		{
			string intTextTopicID = null;
			if (!FormInputTopic(fieldValue, inputs, results, ref intTextTopicID, ierror, caller))
				return false;
			
			if (ierror.HaveUserError()) return true;
			
			if (!caller.tenant.topics.LoadTopic(intTextTopicID, ref topic, ierror, caller))
				return false;
			
			return true;
		}
		static string nameFormInputTopicID = "FormInputTopicID";
		/// <summary>
		/// The topic ID is not trimmed after substitution, unlike the interaction ID, so
		/// surrounding whitespace in a substituted value reaches ValidateTopicID as is.
		/// </summary>
		public static bool FormInputTopic(string fieldValue, StringTable<string> inputs, StringTable<string> results, ref string topicID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameFormInputTopicID, "Field (" + fieldValue + ")");
			try
			{
				if (!FormInputFinalize(fieldValue.NotNull().Trim(), inputs, results, ref topicID, ierror, context))
					return false;

				if (!Topics.ValidateTopicID(topicID, false, ierror, context))
					return false;
				
				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		/// <summary>
		/// Resolves and then loads an interaction. When allowEmpty is set and the resolved ID is
		/// empty, it returns true without loading, so interaction stays as passed.
		/// </summary>
		public static bool FormInputInteraction(string fieldValue, bool allowEmpty, StringTable<string> inputs, StringTable<string> results, ref Interaction interaction, IError ierror, Context context)
		{
			string interactionID = null;

			if (!FormInputInteraction(fieldValue, allowEmpty, inputs, results, ref interactionID, ierror, context))
				return false;

			if (ierror.HaveUserError()) return true;

			if (allowEmpty && interactionID.EmptyID()) return true;

			if (!context.tenant.interactions.LoadInteraction(interactionID, ref interaction, ierror, context))
				return false;

			return true;
		}
		static string nameFormInputInteractionID = "FormInputInteractionID";
		public static bool FormInputInteraction(string fieldValue, bool allowEmpty, StringTable<string> inputs, StringTable<string> results, ref string interactionID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameFormInputInteractionID, "Field (" + fieldValue + ")");
			try
			{
				if (!FormInputFinalize(fieldValue.NotNull().Trim(), inputs, results, ref interactionID, ierror, context))
					return false;

				// Trimmed here so that a substituted value padded with spaces still validates and
				// matches.
				interactionID = interactionID.NotNull().Trim();

				if (!Interactions.ValidateInteractionID(interactionID, allowEmpty, ierror, context))
					return false;

				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		static string nameFormInputFinalizeObj = "FormInputFinalizeT";
		/// <summary>
		/// Substitutes only input tokens, not result tokens, and then deserializes the text as JSON
		/// into T.
		/// </summary>
		static public bool FormInputFinalizeObj<T>(string rawText, StringTable<string> inputs, StringTable<string> results, ref T finalObj, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameFormInputFinalizeObj);
			
			try
			{
				string json = rawText;
				json = Sample.Regex.actionInputForm.regex.Replace(rawText.NotNull(),
					delegate(System.Text.RegularExpressions.Match match)
					{
						string formID = match.Groups["id"].Value.Trim().ToLower();
						if (inputs == null) return "";
						return inputs[formID].NotNull();
					}
				);
				
				try
				{
					finalObj = FM.Json.Deserialize<T>(json);
				}
				catch (Exception e)
				{
					// Only an Int32 parse failure, recognised by the text of the deserializer's
					// message, becomes a user error. Any other deserialization failure is
					// reported as an exception error.
					System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(e.Message, "There was an error deserializing the object of type .*The value '(?<value>[^']*)' cannot be parsed as the type 'Int32'");
					// For example, a message ending in "The value '12x' cannot be parsed as the
					// type 'Int32'" becomes the user error "Invalid integer value: '12x'".
					if (match.Success)
						return ierror.UserError(context, "Invalid integer value: '{0}'", match.Groups["value"].Value);
					return ierror.ExceptionError(context, e);
				}
				
				return true;
			}
			catch (Exception e) { return ierror.ExceptionError(context, e); }
		}

		static string nameFormInputFinalizeHtml = "FormInputFinalizeHtml";
		/// <summary>
		/// Like FormInputFinalize, but an input token without the html group has its value
		/// converted with Message.CreateHtmlBody, while a token with the html group inserts the
		/// value unchanged. Result values are always inserted unchanged. Unlike FormInputFinalize,
		/// there is no null check on inputs or results before they are indexed.
		/// </summary>
		public static bool FormInputFinalizeHtml(string rawHtml, StringTable<string> inputs, StringTable<string> results, ref string finalHtml, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameFormInputFinalizeHtml);
			try
			{
				finalHtml = Sample.Regex.actionInputForm.regex.Replace(rawHtml.NotNull(),
					delegate(System.Text.RegularExpressions.Match match)
					{
						string formID = match.Groups["id"].Value.Trim().ToLower();
						bool haveHtml = match.Groups["html"].Value.Length > 0;
						string resultValue = inputs[formID].NotNull();
						if (!haveHtml) resultValue = Message.CreateHtmlBody(resultValue);
						return resultValue;
					}
				);

				finalHtml = Sample.Regex.actionInputResult.regex.Replace(finalHtml,
					delegate(System.Text.RegularExpressions.Match match)
					{
						string formID = match.Groups["id"].Value.Trim().ToLower();
						return results[formID].NotNull();
					}
				);
				return true;
			}
			catch (Exception ex) { return ierror.ExceptionError(context, ex); }
		}
		#endregion
		/// <summary>
		/// Fills builtInForms before any static member of Forms is used, so every lookup sees the
		/// full table. Each registration calls Add with its ID, and the calls run in the order
		/// listed.
		/// </summary>
		static Forms()
		{
			BuiltInDiag();
			BuiltInAdmin();
			BuiltInSample();
			BuiltInPreviewDialer();
			BuiltInInteractionPrint();
			BuiltInQuoteBoard();
			BuiltInUserChat();
			BuiltInCustomerPortalTreeview();
			BuiltInAgentChat();
			BuiltInAgentEmail();
			BuiltInVueApp();
			BuiltInWebApp();
			BuiltInWebAppMessageQueue();
			BuiltInWebAppDocs();
			BuiltInWebAppCommon();
			BuiltInWebAppAPI();
			BuiltInIntegrationAPI();
			BuiltInWebAppAdmin();
			BuiltInTest();
			BuiltInUrls();
			BuiltInFindAnswer();
			BuiltInCustomerPortalTreeview();
			BuiltInWebAppCustomerInfo();
			BuiltInCreditMemo();
			BuiltInWebAppManageQueue();
		}
	}
}
