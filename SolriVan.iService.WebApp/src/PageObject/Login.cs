/*
 * Builds the page's login bar and handles its login, logout, agent login, password-reset and
 * registration actions. Page_Load creates the controls and wires each button to a click handler.
 * Page_LoadComplete adjusts the display flags, and Page_Render emits HTML chosen by those flags.
 * The flags live in one serializable ViewState object kept under a panel-specific key, which the
 * handlers change before the next render. The host page opts into extra behaviour by implementing
 * the nested interfaces, and registration is handed to a child Form that reports back through the
 * Form.IContainer members.
 */
using Sample;
using SampleProxy.iService;
using System;
using System.Text;
using System.Web;
namespace SolriVan.iService.WebApp.PageObject
{
    using SolriVan.Shared;
    public class Login : PageObjectDynamic, Form.IContainer
    {
        /// <summary>
        /// A page implementing this gets the agent link (when its user is authenticated); the
        /// message it fills in is shown as an error if the agent is still not logged in afterwards.
        /// </summary>
        public interface ILoginAgent
        {
            void AgentLogin_Click(ref string message);
        }
        /// <summary>
        /// When the page returns true, the login box is forced open on every load and its Cancel
        /// link is hidden.
        /// </summary>
        public interface ILoginBehavior
        {
            bool RequireLogin ();
        }
        /// <summary>
        /// Raised after logout, and after a successful login through the login button, agent login
        /// or registration, once the page's lists have been reset.
        /// </summary>
        public interface ILoginEvent
        {
            void UserLogout ();
            void UserLogin ();
        }
        /// <summary>
        /// Page_Load reads state from viewState and sets it back; every handler and the render pass
        /// then read and change this one instance.
        /// </summary>
        private ViewStateVar<ViewState> viewState;
        private ViewState state;

        #region Local Controls
        private Button loginOpen;
        private Button logout;

        public TextBox loginName;
        public TextBox loginPassword;
        public Button loginButton;
        public Button loginCancel;
        public Button loginAgent;

        public Button forgotPasswordOpen;
        public TextBox forgotEmail;
        public Button forgotSubmit;
        public Button forgotCancel;
        public Button forgotRefresh;

        public Button registerOpen;
        private Form registration;
        #endregion

        public Login (string ID, PageCommon Page)
            : base(ID, Page)
        {}
        public override void Page_Load ()
        {
            base.Page_Load();
            // The key is prefixed with the panel ID, so two Login panels on one page keep separate
            // state.
            viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
            state = viewState.Get().KeepNotNull();
            viewState.Set(state);

            // Each control ID is prefixed with the panel ID to keep it unique per panel, and the
            // last argument is the handler run when the button is clicked.
            loginOpen = new Button(ID + "LoginOpen", this, "Login", "login-open-button", "LoginOpen", LoginOpen_Click);

            logout = new Button(ID + "Logout", this, "Logout", "logout-button", "Logout", Logout_Click);

            loginName = new TextBox(ID + "Name", this, "", "login-name inputbox");
            loginPassword = new TextBox(ID + "Password", this, "", "login-password inputbox");
            loginButton = new Button(ID + "Login", this, "Login", "login-button", "Login", Login_Click);
            loginCancel = new Button(ID + "Cancel", this, "Cancel Login", "cancel-button", "Cancel", Cancel_Click);
            loginAgent = new Button(ID + "Agent", this, "AGENT »", "agent-login-button", "Agent", Agent_Click);

            forgotPasswordOpen = new Button(ID + "ForgotOpen", this, "forgot password »", "forgot-button", "OpenForgot", ForgotOpen_Click);
            forgotEmail = new TextBox(ID + "ForgotEmail", this, "", "reset-email inputbox");
            forgotSubmit = new Button(ID + "ForgotSubmit", this, "Submit", "submit-button", "ForgotSubmit", ForgotSubmit_Click);
            forgotCancel = new Button(ID + "ForgotCancel", this, "Cancel", "reset-cancel", "ForgotCancel", ForgotCancel_Click);
            forgotRefresh = new Button(ID + "ForgotRefresh", this, "Refresh", "reset-refresh", "ForgotRefresh", ForgotRefresh_Click);

            registerOpen = new Button(ID + "RegisterOpen", this, "Register new account »", "register-button", "OpenRegister", RegisterOpen_Click);
            registration = new Form(ID + "_Registration", Page, this);

            // Pressing Enter in either login field acts as a click on loginButton, and Enter in
            // the reset field acts as a click on forgotSubmit.
            loginPassword.enterButton = loginButton;
            loginName.enterButton = loginButton;
            forgotEmail.enterButton = forgotSubmit;

            // The registration form is loaded alongside the panel so that it can take part in the
            // later LoadComplete and Render phases.
            registration.Page_Load();
        }
        public void Page_LoadComplete ()
        {
            if (IsVisible())
            {
                // This is re-applied on every load, so a page that requires login cannot have its
                // box closed, because Cancel is also hidden for it.
                if (RequireLogin())
                    state.showLogin = true;
                if (state.showRegister)
                {
                    // A placeholder is reserved first, and the registration form is then shown at
                    // the spot it marks.
                    AddPlaceholder();
                    registration.Show(true, LastSpot());
                }
            }
            // The panel finishes its own LoadComplete before the child registration form does.
            base.Page_LoadComplete();
            registration.Page_LoadComplete();
        }
        public void Page_Render ()
        {
            if (!IsVisible())
                return;
            StringBuilder cshtm = new StringBuilder();
            AppendLine(cshtm, "<div class=\"ng-cloak login\" ng-controller=\"LoginController\">");

            // The script variable is always written, as an empty string when the user has no
            // chats.
            Page.pageJS += "\r\no2o.originalActiveChatID = '" + ActiveChatID() + "';";

            if (Page.loggedIn.isLoggedIn)
            {
                AppendLine(cshtm, "\r\n<table class=\"loggedin border-box ng-cloak\"><tr>\r\n" +
                    "  <td class=\"gap\"></td>" +
                    (Page.navTop.showLogout ? "\r\n" +
                    "  <td class=\"login-bar logout-button\"></td>" : "") + "\r\n" +
                    "  <td class=\"login-bar user-name\"><span class=\"user-name\" id=\"" + ID + "Hello\">" + Page.navTop.helloMessage + "</span></td>\r\n" +
                    "</tr></table>");
            }
            else
            {
                AppendLine(cshtm, "<table><tr>");
                FormatLine(cshtm, "    <td class=\"login-bar\"><span class=\"user-name\">{0}</span>&nbsp;</td>", Page.navTop.helloMessage);
                if (Page.navTop.showLogin)
                {
                    // With the box collapsed, only a link to open it is rendered, plus a Register
                    // link when a registration form is configured.
                    if (!state.showLogin)
                    {
                        FormatLine(cshtm, "    <td class=\"login-bar\">({0})&nbsp;</td>", loginOpen.HtmlLinkPost());
                        // The same non-empty registrationFormID test guards RegisterOpen_Click, so
                        // the link and its handler agree.
                        if (Page.loggedIn.registrationFormID != null && Page.loggedIn.registrationFormID.Length > 0)
                            FormatLine(cshtm, "<td class=\"login-bar\">({0})&nbsp;</td>", Button.HtmlLink(true, false, "Register", "register-button", PanelID, ID, "OpenRegister"));
                    }
                    else
                    {
                        AppendLine(cshtm, "<td><div class=\"login-embed login-box\">");
                        AppendLine(cshtm, "    <div class=\"login-main-fade spritex\"></div>");
                        AppendLine(cshtm, "    <div class=\"login-main-content password-reset-main-content\">");

                        // Only one view fills the box, chosen in this order: password reset, then
                        // registration, then the login fields.
                        if (state.showPasswordReset)
                        {
                            if (state.resetSent)
                            {
                                FormatLine(cshtm, "        Password reset confirmation email has been sent to the address:");
                                // The address is user input, so it is HTML-encoded before being
                                // echoed.
                                FormatLine(cshtm, "        <div class=\"reset-address\">{0}</div>", HttpUtility.HtmlEncode(forgotEmail.Get()));
                                FormatLine(cshtm, "        Please follow the included instructions, then click to {0} this page.", forgotRefresh.HtmlLink());
                            }
                            else
                            {
                                FormatLine(cshtm, "        <div class=\"reset-instructions\">Please enter the email address associated with your iService account.  We will send you a link so you can change your password.</div><br />{0}<br />", forgotEmail.Html());
                                FormatLine(cshtm, "        <div class=\"reset-submit-button\">{0}</div>", forgotSubmit.HtmlPost());
                                FormatLine(cshtm, "        <div class=\"reset-cancel\">{0}</div>", forgotCancel.HtmlLink());                            }
                        }
                        else if (state.showRegister)
                        {
                            AppendLine(cshtm, "<div class=\"registration\">");
                            WriteHtml(ref cshtm);
                            AppendLine(cshtm, "</div>");
                        }
                        else
                        {
                            FormatLine(cshtm, "        <div class=\"login-label\">Login Email Address:</div><div class=\"login-name-input\">{0}</div>", loginName.Html());
                            FormatLine(cshtm, "        <div class=\"password-label\">Password:</div><div class=\"password-input\">{0}</div>", loginPassword.HtmlPassword());
                            // Focus goes to the password box when a name is already filled in; for
                            // example, after a failed password the user lands on the password
                            // field.
                            Page.bodyAttributes = String.Format("onload=\"javascript:o2o.element('{0}').focus();\"", (loginName.Get().Length > 0) ? loginPassword.ID : loginName.ID);
                            if (Page.loggedIn.isPasswordResetConfigured)
                            {
                                FormatLine(cshtm, "        <div class=\"forgot\">{0}</div>", forgotPasswordOpen.HtmlLink());
                            }
                            FormatLine(cshtm, "        <div class=\"login-button\">{0}</div>", loginButton.HtmlImage());

                            // The agent link requires both that the page implements ILoginAgent
                            // and that the request's user identity is authenticated.
                            if (Page is ILoginAgent && Page.User.Identity.IsAuthenticated)
                            {
                                FormatLine(cshtm, "        <div class=\"agent-login\">{0}</div>", loginAgent.HtmlLink());
                            }

                            if (Page.loggedIn.registrationFormID != null && Page.loggedIn.registrationFormID.Length > 0)
                                FormatLine(cshtm, "        <div class=\"register\">{0}</div>", registerOpen.HtmlLink());
                            if (!RequireLogin())
                                FormatLine(cshtm, "        <div class=\"cancel\">{0}</div>", loginCancel.HtmlLink());
                        }
                        AppendLine(cshtm, "    </div>");
                        AppendLine(cshtm, "</div></td>");
                    }
                }
                AppendLine(cshtm, "</tr>");
                AppendLine(cshtm, "</table>");
            }
            // Inserted without encoding because the text is either a fixed message or built from
            // errors that Login_Click has already HTML-encoded.
            FormatLine(cshtm, "<div id=\"error-messages\" class=\"error-messages\">{0}</div>", state.loginErrorsEncoded);
            AppendLine(cshtm, "</div>");
            WriteHtml(ref cshtm);
            registration.Page_Render();
        }
        /// <summary>
        /// Returns the cookie's chat ID if it matches one of the chats after the first; otherwise
        /// returns the first chat's ID. For example, with chats a, b, c, a cookie of "c" gives "c",
        /// and a cookie of "x" gives "a". It returns "" when there are no chats.
        /// </summary>
        private string ActiveChatID ()
        {
            if (Page.loggedIn.chats.Length > 0)
            {
                HttpCookie activeChatCookie = Page.Request.Cookies["activeChatID"];
                if (activeChatCookie != null)
                {
                    string activeChatID = activeChatCookie.Value;
                    for (int i = 1; i < Page.loggedIn.chats.Length; i++)
                        if (Page.loggedIn.chats[i].id.Comp(activeChatID))
                            return activeChatID;
                }
                return Page.loggedIn.chats[0].id;
            }
            return "";
        }
        private bool RequireLogin ()
        {
            // Returns false for pages that do not implement ILoginBehavior.
            return Page is ILoginBehavior && (Page as ILoginBehavior).RequireLogin();
        }
        /// <summary>
        /// Opening the box always leaves the reset view and clears any earlier errors.
        /// </summary>
        private void LoginOpen_Click ()
        {
            state.showLogin = true;
            state.showPasswordReset = false;
            state.loginErrorsEncoded = "";
            Update();
        }
        private void Logout_Click ()
        {
            // Logout ends the server session, then clears the session cookie in both the response
            // and the current request, so that the SetupSession below starts from no session.
            Page.proxy.LoginLogout();
            Page.Response.Cookies["sid"].Value = "";
            // An expiry of 24 * 100 hours ago, which is 100 days in the past, makes the browser
            // drop the cookie.
            Page.Response.Cookies["sid"].Expires = DateTime.Now - TimeSpan.FromHours((24 * 100));
            if (Page.Request.Cookies["sid"] != null)
                Page.Request.Cookies["sid"].Value = "";
            Page.sessionID = "";
            Page.SetupSession();
            state.showLogin = false;
            Page.panelTopNav.Update();
            if (Page is ILoginEvent)
                (Page as ILoginEvent).UserLogout();
        }
        private void Login_Click ()
        {
            // Update is called before validation, so the panel is refreshed even on the early
            // returns below.
            Update();
            state.loginErrorsEncoded = "";
            string name = loginName.Get().KeepNotNull();
            string pass = loginPassword.Get().KeepNotNull();
            // The name is checked before the password, so when both are empty the focus goes to
            // the name box.
            if (name.Length < 1)
            {
                state.loginErrorsEncoded = "You must enter both your email address and password. Please try again.";
                loginName.takeFocus = true;
                return;
            }
            if (pass.Length < 1)
            {
                state.loginErrorsEncoded = "You must enter both your email address and password. Please try again.";
                loginPassword.takeFocus = true;
                return;
            }
            LoginContactResult result = Page.proxy.LoginContact(loginName.Get(), loginPassword.Get());
            // Success also needs a session GUID from the proxy; if that is missing, control falls
            // to the error branch, which shows the server's errors if there are any.
            if (result.success && Page.proxy.SessionIDValue != null && Page.proxy.SessionIDValue.sessionGuid != null)
            {
                loginName.Set("");
                loginPassword.Set("");
                Page.CheckLogin(Page.proxy.SessionIDValue.sessionGuid);
                Page.panelTopNav.Update();
                // When the page implements ILoginEvent, lists are reset before the event is
                // raised, so its handler sees fresh data.
                if (Page.loggedIn.isLoggedIn)
                    if (Page is ILoginEvent)
                    {
                        Page.ResetAllLists();
                        (Page as ILoginEvent).UserLogin();
                        return;
                    }
            }
            else if (result.errors != null && result.errors.Length != 0)
            {
                // Each server error is HTML-encoded and ended with a line break, appended to
                // whatever text is already there.
                state.loginErrorsEncoded = state.loginErrorsEncoded.KeepNotNull();
                foreach (string error in result.errors)
                    state.loginErrorsEncoded += Page.Server.HtmlEncode(error) + "<br />";
                loginName.takeFocus = true;
            }
        }
        /// <summary>
        /// Cancel resets every view flag and the errors, collapsing the box back to the open-login
        /// link.
        /// </summary>
        private void Cancel_Click ()
        {
            state.showLogin = false;
            state.showRegister = false;
            state.showPasswordReset = false;
            state.loginErrorsEncoded = "";
            Update();
        }
        private void Agent_Click ()
        {
            if (Page is Login.ILoginAgent)
            {
                string message = "";
                (Page as Login.ILoginAgent).AgentLogin_Click(ref message);
                // SetupSession refreshes Page.loggedIn after the page's agent login, and the check
                // that follows depends on it.
                Page.SetupSession();
                if (!Page.loggedIn.isLoggedIn)
                    Page.ShowErrors(new string[] { message });
                else
                    if (Page is ILoginEvent)
                    {
                        Page.ResetAllLists();
                        (Page as ILoginEvent).UserLogin();
                    }
            }
        }
        /// <summary>
        /// Lets other code open the login box; it does nothing when the user is already logged in.
        /// </summary>
        internal void ShowLogin ()
        {
            if (Page.loggedIn.isLoggedIn)
                return;
            state.showLogin = true;
            Update();
        }
        private void ForgotOpen_Click ()
        {
            state.showPasswordReset = true;
            state.showRegister = false;
            state.resetSent = false;
            state.loginErrorsEncoded = "";
            // The reset address is pre-filled from whatever was typed as the login name.
            forgotEmail.Set(loginName.Get());
            forgotEmail.takeFocus = true;
            Update();
        }
        private void RegisterOpen_Click ()
        {
            // Guards against opening registration when no registration form is configured.
            if (Page.loggedIn.registrationFormID.KeepNotNull().Length < 1)
                return;
            state.showLogin = true;
            state.showRegister = true;
            state.showPasswordReset = false;
            state.loginErrorsEncoded = "";
            Update();
        }
        private void ForgotSubmit_Click ()
        {}
        /// <summary>
        /// Only the reset flag is cleared; showLogin stays true, so the login fields render again.
        /// </summary>
        private void ForgotCancel_Click ()
        {
            state.showPasswordReset = false;
            state.loginErrorsEncoded = "";
            Update();
        }
        /// <summary>
        /// Leaves the reset view while showLogin is unchanged, so the login fields are the next
        /// view rendered.
        /// </summary>
        private void ForgotRefresh_Click ()
        {
            state.showPasswordReset = false;
            state.loginErrorsEncoded = "";
        }
        #region Form.IContainer Members
        /// <summary>
        /// The registration Form asks for its definition ID here; it is the same ID the Register
        /// links depend on.
        /// </summary>
        public string GetFormID (Form form)
        {
            return Page.loggedIn.registrationFormID;
        }
        /// <summary>
        /// Only registration is closed; showLogin stays true, so the box falls back to the login
        /// fields.
        /// </summary>
        public void FormCancel (Form form)
        {
            state.showRegister = false;
            Update();
        }
        /// <summary>
        /// Errors are shown in both outcomes. On success, the session is checked, and once logged
        /// in the box closes, the form is cleared, lists are reset and UserLogin is raised. Update
        /// runs in every case.
        /// </summary>
        public void FormOK (Form form, StringTable<string> inputs)
        {
            BoolWithErrorsResult retn = Page.proxy.LoginRegister(inputs.ToProxy()).KeepNotNull();
            if (!retn.success)
            {
                Page.ShowErrors(retn.errors);
            }
            else
            {
                Page.ShowErrors(retn.errors);
                Page.CheckLogin(Page.proxy.SessionIDValue.sessionGuid);
                if (Page.loggedIn.isLoggedIn)
                {
                    state.showRegister = false;
                    state.showLogin = false;
                    registration.Clear();
                    Page.ResetAllLists();
                    if (Page is ILoginEvent)
                        (Page as ILoginEvent).UserLogin();
                }
            }
            Update();
        }
        #endregion
        /// <summary>
        /// Serializable so that it can be stored through ViewStateVar. The flags can be set
        /// together: showPasswordReset takes precedence over showRegister when rendering, and
        /// neither shows unless showLogin is also true.
        /// </summary>
        [Serializable]
        public class ViewState
        {
            public bool showLogin;
            public bool showPasswordReset;
            public bool resetSent;
            public bool showRegister;
            public string loginErrorsEncoded;
        }
    }
}
