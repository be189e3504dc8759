using System;
using SolriVan.Shared;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.ActionSteps;
using Sample;
using Contact = SolriVan.Shared.iService.Objects.Contact;

namespace SolriVan.iService.WebService.Services.Login
{
	/// <summary>
	/// A login result; success carries the contact ID in result and the new session Guid in the
	/// SessionID header.
	/// </summary>
	public class LoginContactResult : BoolWithErrorsResult
	{
	}

	/// <summary>
	/// Service object for customer and agent login sessions. It follows the same helper and session
	/// pattern as the skill service; every call also works for anonymous callers.
	/// </summary>
	public class Login : ILogin
	{
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		public Login(string domainURL, ISessionOwner sessionID, string ipAddress)
			: this(domainURL, sessionID, ipAddress, null)
		{
		}

		public Login(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL = domainURL;
			this.sessionID = sessionID;
			this.ipAddress = ipAddress;
			this.logFileName = logFileName;
		}

		static string nameStartSession = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login:StartSession");
		/// <summary>
		/// Puts a session for the contact into the caller's SessionID header (an existing one of the
		/// same contact and IP address is reused) and pings the contact's session activity.
		/// </summary>
		private static bool StartSession<R>(Contact contact, Helper<R, Login> webService, IError ierror, Context caller)
			where R : ServiceResultImpl<LoginContactResult>, new()
		{
			Context context = new Context(caller, ref nameStartSession);
			try
			{
				webService.sessionID.Session.sessionGuid = null;
				if (!SessionManager.CreateSession(contact, webService.domainURL, webService.ipAddress, webService.sessionID.Session, ierror, context))
					return false;
				string pingGuid = null;
				if (!Procedures.iServiceContactsSessionsPing.SingleResultString(context.connection, CompareID.StringID(contact), Time.CurrentTime(), CompareID.StringID(contact), ref pingGuid, ierror, context))
					return false;
				webService.result.result.success = true;
				webService.result.result.result = contact.contactID;
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameLoginContact = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login:LoginContact");

		public class LoginContactWorkResult : ServiceResultImpl<LoginContactResult>
		{
			private static string nameLoginContactWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login.LoginContactWorkResult:LoginContactWork");
			public bool LoginContactWork(string loginEmailAddress, string givenPassword, Helper<LoginContactWorkResult, Login> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoginContactWork);
				try
				{
					loginEmailAddress = Pointer.KeepNotNull(loginEmailAddress).Trim();
					givenPassword = Pointer.KeepNotNull(givenPassword);

					// One message for an unknown login, a contact without a password and a wrong
					// password, so a caller cannot tell which logins exist.
					Contact contact = null;
					if (loginEmailAddress.Length > 0 && !tenant.contacts.GetFromLoginEmail(loginEmailAddress, ref contact, ierror, context))
						return false;
					if (contact == null)
						return ierror.UserError(context, "Invalid login or password.");
					if (!context.connection.CheckRefresh(ierror, context, contact))
						return false;
					// The stored hash is MD5(saltGuid + password), as written by Contact.PasswordSet.
					string givenHash = null;
					if (!Hash.ComputeMD5(contact.saltGuid + givenPassword, ref givenHash, ierror, context))
						return false;
					if (CompareID.EmptyID(contact.passwordHash) || !string.Equals(givenHash, contact.passwordHash, StringComparison.OrdinalIgnoreCase))
						return ierror.UserError(context, "Invalid login or password.");

					return StartSession(contact, webService, ierror, context);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Logs a contact in by login e-mail address and password.
		/// </summary>
		public LoginContactResult LoginContact(string loginEmailAddress, string givenPassword)
		{
			Context context = new Context(null, ref nameLoginContact);
			var helper = new WebServiceHelper<LoginContactWorkResult, Login, string, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.LoginContactWork, SessionManager.VerifySession, logFileName, context, loginEmailAddress, givenPassword);
			return helper.result.result;
		}

		private static string nameLoginWindowsUser = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login:LoginWindowsUser");

		public class LoginWindowsUserResult : ServiceResultImpl<LoginContactResult>
		{
			private static string nameLoginWindowsUserWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login.LoginWindowsUserResult:LoginWindowsUserWork");
			public bool LoginWindowsUserWork(string windowsUserName, Helper<LoginWindowsUserResult, Login> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoginWindowsUserWork);
				try
				{
					// Only agents carry a Windows login name; the agents table maps it to the agent.
					if (!context.connection.CheckRefresh(ierror, context, tenant.agents))
						return false;
					Contact agent = null;
					if (!tenant.contacts.LookForContact(tenant.agents.agentsByWindowsLoginName[Pointer.KeepNotNull(windowsUserName).Trim()], ref agent, ierror, context))
						return false;
					if (agent == null)
						return ierror.UserError(context, "Unknown Windows user: {0}", windowsUserName);

					return StartSession(agent, webService, ierror, context);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Logs in the agent whose Windows login name is given (the web site's NTLM login); the
		/// session Guid is put into the owner's Session.
		/// </summary>
		public bool LoginWindowsUser(string windowsUserName, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameLoginWindowsUser);
			try
			{
				var helper = new WebServiceHelper<LoginWindowsUserResult, Login, string>(this, sessionID, domainURL, ipAddress);
				return helper.WebServiceFunction(helper.result.LoginWindowsUserWork, SessionManager.VerifySession, logFileName, context, windowsUserName)
					&& helper.result.result.success;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		private static string nameLoginLoggedIn = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login:LoginLoggedIn");

		public class LoginLoggedInResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Contacts.LoginLoggedInResult>
		{
			private static string nameLoginLoggedInWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login.LoginLoggedInResult:LoginLoggedInWork");
			public bool LoginLoggedInWork(HelperBase<LoginLoggedInResult, Login> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoginLoggedInWork);
				try
				{
					return SolriVan.Shared.iService.Objects.Contacts.LoginLoggedIn(scope, ref result, ierror, context);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Tells who is logged in on this session, with the site settings for that contact.
		/// </summary>
		public SolriVan.Shared.iService.Objects.Contacts.LoginLoggedInResult LoginLoggedIn()
		{
			Context context = new Context(null, ref nameLoginLoggedIn);
			var helper = new WebServiceHelper<LoginLoggedInResult, Login>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.LoginLoggedInWork, SessionManager.VerifySession, logFileName, context);
			return helper.result.result;
		}

		private static string nameLoginLogout = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login:LoginLogout");

		public class LoginLogoutResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameLoginLogoutWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login.LoginLogoutResult:LoginLogoutWork");
			public bool LoginLogoutWork(HelperBase<LoginLogoutResult, Login> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoginLogoutWork);
				try
				{
					// An anonymous caller has nothing to log out of.
					if (callingAgent == null)
						return true;
					if (!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
						return false;
					if (!callingAgent.Logout(callingAgent, tenant.descriptionCodes.codeLogout.codeID, false, ierror, context))
						return false;
					result.success = true;
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Ends every session of the calling contact; false for an anonymous caller or on failure.
		/// </summary>
		public bool LoginLogout()
		{
			Context context = new Context(null, ref nameLoginLogout);
			var helper = new WebServiceHelper<LoginLogoutResult, Login>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.LoginLogoutWork, SessionManager.VerifySession, logFileName, context);
			return helper.result.result.success;
		}

		private static string nameLoginRegister = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login:LoginRegister");

		public class LoginRegisterResult : ServiceResultImpl<LoginContactResult>
		{
			private static string nameLoginRegisterWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login.LoginRegisterResult:LoginRegisterWork");
			public bool LoginRegisterWork(StringTable<string> inputs, Helper<LoginRegisterResult, Login> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameLoginRegisterWork);
				try
				{
					// The Register step evaluates the website's registration form over these inputs.
					scope.SetGlobal("inputs", Pointer.KeepNotNull(inputs));
					if (!new Register().Execute(scope, null, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					return StartSession(scope.GetLocal<Contact>("registeredContact"), webService, ierror, context);
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Registers a new customer from the registration form's inputs and logs it in.
		/// </summary>
		public BoolWithErrorsResult LoginRegister(StringTable<string> inputs)
		{
			Context context = new Context(null, ref nameLoginRegister);
			var helper = new WebServiceHelper<LoginRegisterResult, Login, StringTable<string>>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.LoginRegisterWork, SessionManager.VerifySession, logFileName, context, inputs);
			return helper.result.result;
		}

		private static string namePasswordResetSubmit = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login:PasswordRe_setSubmit");

		public class PasswordResetSubmitResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string namePasswordResetSubmitWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login.PasswordResetSubmitResult:PasswordResetSubmitWork");
			public bool PasswordResetSubmitWork(string loginEmailAddress, string linkUrl, Helper<PasswordResetSubmitResult, Login> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref namePasswordResetSubmitWork);
				try
				{
					// The step mails the reset link for the account with this login address.
					if (!PasswordResetSend.PasswordReset(scope, Pointer.KeepNotNull(loginEmailAddress), Pointer.KeepNotNull(linkUrl), ierror, context))
						return false;
					result.success = !ierror.HaveUserError();
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Starts a password reset: mails a confirmation link built on linkUrl to the login address.
		/// </summary>
		public BoolWithErrorsResult PasswordRe_setSubmit(string loginEmailAddress, string linkUrl)
		{
			Context context = new Context(null, ref namePasswordResetSubmit);
			var helper = new WebServiceHelper<PasswordResetSubmitResult, Login, string, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.PasswordResetSubmitWork, SessionManager.VerifySession, logFileName, context, loginEmailAddress, linkUrl);
			return helper.result.result;
		}

		private static string namePasswordResetConfirm = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login:PasswordRe_setConfirm");

		public class PasswordResetConfirmResult : ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string namePasswordResetConfirmWork = Profiler.Global.NameToID("SolriVan.iService.WebService.Services.Login.Login.PasswordResetConfirmResult:PasswordResetConfirmWork");
			public bool PasswordResetConfirmWork(string confirmGuid, string newPassword, Helper<PasswordResetConfirmResult, Login> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref namePasswordResetConfirmWork);
				try
				{
					// The step checks the confirmation code and its age, then sets the new password.
					if (!PasswordResetConfirm.PasswordConfirm(scope, Pointer.KeepNotNull(confirmGuid), Pointer.KeepNotNull(newPassword), ierror, context))
						return false;
					result.success = !ierror.HaveUserError();
					return true;
				}
				catch (Exception exception)
				{
					return ierror.ExceptionError(context, exception);
				}
			}
		}

		/// <summary>
		/// Finishes a password reset with the code from the mailed link.
		/// </summary>
		public BoolWithErrorsResult PasswordRe_setConfirm(string confirmGuid, string newPassword)
		{
			Context context = new Context(null, ref namePasswordResetConfirm);
			var helper = new WebServiceHelper<PasswordResetConfirmResult, Login, string, string>(this, sessionID, domainURL, ipAddress);
			helper.WebServiceFunction(helper.result.PasswordResetConfirmWork, SessionManager.VerifySession, logFileName, context, confirmGuid, newPassword);
			return helper.result.result;
		}
	}
}
