/*
 * Serves a website's forms. FormsDisplay renders a form's body. FormsSubmit renders the body once,
 * logs a contact into a session when the form supplies credentials or an action registers a
 * contact, runs the form's actions, and renders the body again for redisplay. Both find the
 * website, resolve the form ID through the website's placeholder, validate the form, work out
 * which segments the viewer can reach, put those values into the shared scope and evaluate the
 * body with FormMaker. ComputeTimeZoneOffset turns the browser's __TZO__ input into a
 * localTimeOffset scope value, so it must run after inputs is stored in the scope. Scope entries
 * such as callingAgent, sessionID, accessRights and results carry state between this code, the
 * form body and the actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sample;
using SolriVan.Shared;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects;
using FormMaker = SolriVan.Shared.iService.Objects.FormMaker.FormMaker;
using Block = SolriVan.Shared.iService.Objects.FormMaker.Block;
using Contact = SolriVan.Shared.iService.Objects.Contact;

namespace SolriVan.iService.WebService.Services.Forms
{
    public class Forms : IForms
    {
        /// <summary>
        /// Per-request connection details from the constructor. FormsSubmitWork also reads them
        /// through webService.serviceImpl to build a Login service for the same request.
        /// </summary>
        private string domainURL;
        private ISessionOwner sessionID;
        private string ipAddress;
        private string logFileName;

        public System.Web.HttpRequest agentLoginRequest = null;
        public System.Security.Principal.IPrincipal agentLoginUser = null;

        public Forms(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
        {
            this.domainURL = domainURL;
            this.sessionID = sessionID;
            this.ipAddress = ipAddress;
            this.logFileName = logFileName;
        }

        static string nameFormsDisplay = "Services.Forms.Forms.FormsDisplay";
        public Shared.iService.Objects.Forms.FormsDisplayResult FormsDisplay(string formID,
                                                                             StringTable<string> inputs)
        {
            Shared.Context context = new SolriVan.Shared.Context((Context)null, ref nameFormsDisplay);

            var helper = new WebServiceHelper<FormsDisplayResult, Forms, string, StringTable<string>>(this, this.sessionID, this.domainURL, this.ipAddress);
            // FormsDisplayWork receives formID and inputs and fills helper.result, whose result
            // field is returned.
            helper.WebServiceFunction(helper.result.FormsDisplayWork, SessionManager.VerifySession, this.logFileName, context, formID, inputs);

            return helper.result.result;
        }

        static string nameFormsDisplayWork = "Services.Forms.Forms.FormsDisplayResult.FormsDisplayWork";
        /// <summary>
        /// Nested result class whose FormsDisplayWork method does the rendering for FormsDisplay.
        /// </summary>
        public class FormsDisplayResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Forms.FormsDisplayResult> // private is possible when nested but causes trouble when discovering the web method
        {
            public bool FormsDisplayWork(string                                    formID,
                                         StringTable<string>                       inputs,
                                         Helper<FormsDisplayResult, Forms>         webService,
                                         IError                                    ierror,
                                         Context                                   caller)
            {
                Shared.Context context = new Context(caller, ref nameFormsDisplayWork);
                try
                {
                    Website website = null;
                    // The website is found from the request's websiteID. GetPlaceholder may
                    // replace formID in place before the form is validated.
                    if (!context.tenant.websites.LookForWebsite(this.websiteID, ref website, ierror, context))
                        return false;

                    if (!website.GetPlaceholder(formID, ref formID, ierror, context)) return false;

                    SolriVan.Shared.iService.Objects.Form form = null;
                    if (!SolriVan.Shared.iService.Objects.Forms.ValidateFormID(formID, false, true, ref form, ierror, context))
                        return false;

                    // A user error from validation ends the work as handled, with the error left
                    // in ierror.
                    if (ierror.HaveUserError())
                        return true;

                    StringSet accessibleSegmentIDs = new StringSet();
                    // Agents get the segments they have access to. Any caller without agentInfo,
                    // including one with no calling agent, gets the website's own segments.
                    if (this.callingAgent != null && this.callingAgent.agentInfo != null) // only agents have segment access
                    {
                        if (!this.callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context))
                            return false;
                    }
                    else
                    {
                        if (website != null)
                            accessibleSegmentIDs.Add(website.segmentIDs);
                    }

                    // These scope entries are what the form body reads during evaluation. errors
                    // and errorDetails are given the result's own lists, so messages recorded by
                    // the form can reach the reply.
                    scope.SetLocal<string>("formID", form.formID);
                    scope.SetLocal<List<string>>("errors", this.result.errors);
                    scope.SetLocal<List<string>>("errorDetails", this.result.errorDetails);
                    scope.SetLocal<StringTable<string>>("inputs", inputs);

                    scope.SetLocal<StringSet>("accessibleSegmentIDs", accessibleSegmentIDs);
                    // formWebsiteID copies the websiteID entry already held in the scope.
                    scope.SetLocal<string>("formWebsiteID", scope.GetLocal<string>("websiteID"));

                    // Must follow the inputs entry above, because the offset is read from there.
                    ComputeTimeZoneOffset(this.scope);

                    string body = "";
                    List<SolriVan.Shared.iService.Objects.Forms.FormsHeader> headers = new List<SolriVan.Shared.iService.Objects.Forms.FormsHeader>();
                    // The static Evaluate fills body and the header list. successRedirectUrl is
                    // copied from the form unchanged.
                    if (!FormMaker.Evaluate(form.body, true, ref body, headers, scope, ierror, context)) return false;

                    result.successRedirectUrl = form.successRedirectUrl;

                    result.body = body;
                    result.headers = headers;

                    return true;
                }
                catch (Exception exception) { return ierror.ExceptionError(context, exception); }
            }
        }

        /// <summary>
        /// Parses __TZO__ as an optional minus sign followed by hours:minutes, with hours from 0 to
        /// 23 and minutes from 0 to 59. It stores the client offset minus the server's UTC offset
        /// as localTimeOffset.
        /// </summary>
        public static void ComputeTimeZoneOffset(Block scope)
        {
            StringTable<string> inputs = scope.MakeValue<StringTable<string>>("inputs");
            // Set first so that each early return below leaves a zero offset in place.
            scope.SetLocal<TimeSpan>("localTimeOffset", new TimeSpan(0)); // default no offset

            string value = inputs["__TZO__"];

            if (Compare.Empty(value))
                return; // no offset

            bool positive = true;
            string s = "";

            // When a minus is present, the text after the first minus is used and the offset is
            // negative. For example, "-05:30" splits into "" and "05:30".
            string[] neg = value.Split('-');

            if (neg.Length > 1)
            {
                positive = false;
                s = neg[1];
            }
            else
            {
                s = neg[0];
            }

            string[] parts = s.Split(':');

            // Exactly one colon is required. Values such as "5" or "5:30:00" leave the zero
            // offset.
            if (parts.Length != 2)
                return;

            int minutes, hours;

            // A non-numeric part or an out-of-range value, such as "24:00" or "3:75", also leaves
            // the zero offset.
            if (!int.TryParse(parts[0], out hours) ||
                !int.TryParse(parts[1], out minutes) ||
                hours >= 24 ||
                hours < 0 ||
                minutes >= 60 ||
                minutes < 0)
            {
                return;
            }

            // Both parts are negated because TimeSpan(-5, 30, 0) would be -4:30, while
            // TimeSpan(-5, -30, 0) gives the intended -5:30.
            if (!positive)
            {
                minutes = -minutes;
                hours = -hours;
            }

            TimeSpan timeOffset = new TimeSpan(hours, minutes, 0);
            // The server's offset is taken from GetUtcOffset for default(DateTime). Example:
            // "-05:30" on a server reporting +01:00 stores -05:30 - 01:00 = -06:30.
            scope.SetLocal<TimeSpan>("localTimeOffset", timeOffset - System.TimeZone.CurrentTimeZone.GetUtcOffset(default(DateTime)));
        }

        static string nameFormsSubmit = "Services.Forms.Forms.FormsSubmit";
        public Shared.iService.Objects.Forms.FormsSubmitResult FormsSubmit(string                      formID,
                                                                           StringTable<string>         inputs,
                                                                           List<AttachmentUpload>      uploads)
        {
            Context context = new SolriVan.Shared.Context((Context)null, ref nameFormsSubmit);

            // FormsSubmitWork receives formID, inputs and uploads and fills helper.result, which
            // is returned.
            var helper = new WebServiceHelper<FormsSubmitResult, Forms, string, StringTable<string>, List<AttachmentUpload>>(this, this.sessionID, this.domainURL, this.ipAddress);
            helper.WebServiceFunction(helper.result.FormsSubmitWork, SessionManager.VerifySession, this.logFileName, context, formID, inputs, uploads);

            return helper.result.result;
        }

        static string nameFormsSubmitWork = "Services.Forms.Forms.FormsSubmitResult.FormsSubmitWork";
        public class FormsSubmitResult : ServiceResultImpl<SolriVan.Shared.iService.Objects.Forms.FormsSubmitResult>
        {
            public bool FormsSubmitWork(string                      formID,
                                        StringTable<string>         inputs,
                                        List<AttachmentUpload>      uploads,
                                        Helper<FormsSubmitResult, Forms>     webService,
                                        IError                      ierror,
                                        Context                     caller)
            {
                // These reads happen before the try block, so inputs must not be null here. They
                // only build the context label. With pageName "Signup", pageAction "Save" and form
                // ID 42, the label is "[ Signup : Save ] Form Submit (42)". With only one value
                // the brackets hold just that value, and with neither there is no prefix.
                string pageName = SolriVan.Shared.Text.Tag(inputs["_pageName"], 30).Trim();
                string pageAction = SolriVan.Shared.Text.Tag(inputs["_pageAction"], 100).Trim();

                string topic = "";


                if (pageName.Length > 0 && pageAction.Length > 0)
                    topic = "[ " + pageName + " : " + pageAction + " ] ";
                else if (pageName.Length > 0)
                    topic = "[ " + pageName + " ] ";
                else if (pageAction.Length > 0)
                    topic = "[ " + pageAction + " ] ";

                Context context = new Context(caller, ref nameFormsSubmitWork, String.Format(@"{0}Form Submit ({1})", topic, formID));
                try
                {
                    // Same website lookup, placeholder resolution and form validation as
                    // FormsDisplayWork.
                    Website website = null;
                    if (!context.tenant.websites.LookForWebsite(this.websiteID, ref website, ierror, context))
                        return false;

                    if (!website.GetPlaceholder(formID, ref formID, ierror, context)) return false;

                    SolriVan.Shared.iService.Objects.Form form = null;
                    if (!SolriVan.Shared.iService.Objects.Forms.ValidateFormID(formID, false, true, ref form, ierror, context))
                        return false;

                    if (ierror.HaveUserError())
                        return true;

                    // Segment access is worked out as in FormsDisplayWork: the agent's own access,
                    // or the website's segments for anyone else.
                    StringSet accessibleSegmentIDs = new StringSet();
                    if (this.callingAgent != null && this.callingAgent.agentInfo != null) // only agents have segment access
                    {
                        if (!this.callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context))
                            return false;
                    }
                    else
                    {
                        if (website != null)
                            accessibleSegmentIDs.Add(website.segmentIDs);
                    }

                    scope.SetLocal<string>("formID", form.formID);
                    scope.SetLocal<List<string>>("errors", this.result.errors);
                    scope.SetLocal<List<string>>("errorDetails", this.result.errorDetails);

                    // isPost and isAfterAction tell the form body which pass it is in.
                    // isAfterAction is switched to true before the redisplay pass at the end.
                    scope.SetLocal<bool>("isPost", true);
                    scope.SetLocal<bool>("isAfterAction", false);
                    scope.SetLocal<StringTable<string>>("inputs", inputs);
                    scope.SetLocal<List<AttachmentUpload>>("uploads", uploads);

                    scope.SetLocal<StringSet>("accessibleSegmentIDs", accessibleSegmentIDs);
                    scope.SetLocal<string>("formWebsiteID", scope.GetLocal<string>("websiteID"));

                    // Starts empty. An action that registers a contact sets it, and the action
                    // loop checks it after each action to start a session.
                    scope.SetLocal<string>("registeredContactID", "");

                    // Convert "__TZO__" to time offset
                    ComputeTimeZoneOffset(this.scope);

                    // propertyGroups is made available for the first pass and removed again before
                    // the redisplay pass.
                    scope.MakeValue<StringTable<FormMaker.PropertyGroup>>("propertyGroups");

                    // A fresh global results table collects values written during the submission.
                    // Its key/values later become result.results.
                    scope.SetGlobal<StringTable<string>>("results", new StringTable<string>());

                    string body = "";
                    // The FormMaker instance is kept because Validate and the actions below use it
                    // and its rootBlock after this first evaluation.
                    FormMaker maker = new FormMaker(scope);
                    if (!maker.Evaluate(form.body, ref body, ierror, context)) return false;

                    // Evaluating the body is what can set loginName and loginPassword in the
                    // scope. A non-empty value in either one triggers the login below.
                    string loginName = scope.GetLocal<string>("loginName");
                    string loginPassword = scope.GetLocal<string>("loginPassword");

                    // Start processing iService parameters form inputs dealing with session login/logout

                    // Login to existing account
                    // Check for username and password in inputs
                    if (!Compare.Empty(loginName) || !Compare.Empty(loginPassword))
                    {
                        // Perform the login
                        // Because the form self session is in a limboo state due to not being committed, we invoke a login thru the Login class
                        SolriVan.iService.WebService.Services.Login.Login login = new WebService.Services.Login.Login(webService.serviceImpl.domainURL, webService.serviceImpl.sessionID, webService.serviceImpl.ipAddress, webService.serviceImpl.logFileName);
                        // The login runs through a separate Login service built from this
                        // request's domain, session, IP address and log file. Each error it
                        // reports is copied into ierror as a user error, which stops the action
                        // loop before any action runs.
                        SolriVan.iService.WebService.Services.Login.LoginContactResult loginResult = login.LoginContact(loginName, loginPassword);

                        foreach (string error in (loginResult.errors ?? new List<string>()))
                        {
                            ierror.UserError(context, "{0}", error);
                        }

                        if (loginResult.success)
                        {
                            Session session = null;
                            // On success the session is fetched again by its GUID to get the
                            // logged-in contact. That contact replaces callingAgent here and in
                            // the scope, and the scope's sessionID is replaced too.
                            if (!SessionManager.GetSession(webService.sessionID.Session.sessionGuid, ref session, ierror, context))
                                return false;

                            this.callingAgent = session.contact;

                            if (!context.connection.CheckRefresh(ierror, context,
                                                        this.callingAgent))
                                return false;

                            scope.SetLocal<SolriVan.Shared.iService.Objects.Contact>("callingAgent", this.callingAgent);
                            scope.ReplaceLocal<string>("sessionID", webService.sessionID.Session.sessionGuid);

                            // The rights loaded for the request belong to the earlier caller, so
                            // they are rebuilt for the new contact and stored in the scope.
                            this.accessRights = new SolriVan.Shared.iService.Objects.AccessRights.Right.List(); //load the user's new rights as the context is not aware of the success login
                            if (!this.tenant.contactTypes.GetAccessRights(this.callingAgent, this.accessRights, ierror, context))
                                return false;
                            scope.SetLocal<SolriVan.Shared.iService.Objects.AccessRights.Right.List>("accessRights", this.accessRights);
                        }
                    }

                    // Validation of the first pass runs after any login, so the form's checks see
                    // the updated scope.
                    if (!maker.Validate(ierror, context))
                        return false;


                    // Actions run in the form's order. The loop stops at the first user error,
                    // whether it came from login, validation or an earlier action.
                    foreach (SolriVan.Shared.iService.Objects.Form.Action action in form.actions)
                    {
                        if (ierror.HaveUserError())
                            break;

                        // An action with a checkInputID runs only if that input matches checkValue
                        // as a case-insensitive, single-line regex; a missing input is matched as
                        // an empty string. With input plan and checkValue "^pro$", the action runs
                        // for "pro" or "PRO" and is skipped for "basic".
                        if ((action.checkInputID != null) &&
                            (action.checkInputID.Length > 0))
                        {
                            System.Text.RegularExpressions.Regex reMatch = null;
                            try
                            {
                                reMatch = new System.Text.RegularExpressions.Regex(action.checkValue, System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            }
                            catch
                            {
                                // An invalid pattern rolls back the transaction, records a user
                                // error and ends the loop. A failed rollback returns false
                                // instead.
                                if (!context.connection.RollbackTransaction(ierror, context))
                                    return false;

                                ierror.UserError(context, "Invalid regex in action check value: {0}", action.checkValue);
                                break;
                            }

                            string checkValue = Pointer.KeepNotNull(inputs[action.checkInputID]);

                            if (!reMatch.IsMatch(checkValue))
                                continue;
                        }

                        // A built-in action is used directly; otherwise the action is looked up by
                        // actionID. If neither gives an action, the entry is skipped.
                        SolriVan.Shared.iService.Objects.Action selectAction = action.builtInAction;

                        if (selectAction == null &&
                            !tenant.actions.LookForAction(action.actionID, ref selectAction, ierror, context))
                            return false;

                        if (selectAction != null)
                        {
                            // Each action runs against maker.rootBlock from the first evaluation.
                            if (!selectAction.Execute(maker.rootBlock, null, ierror, context))
                                return false;


                            // A non-empty registeredContactID means this action registered a
                            // contact. It is cleared first so later actions do not repeat this
                            // block. The contact is then taken from the registeredContact scope
                            // entry and given a session.
                            if (CompareID.NotEmpty(scope.GetLocal<string>("registeredContactID"))) //will only false if was reset from action
                            {
                                scope.SetLocal<string>("registeredContactID", "");

                                Contact registeredContact = scope.GetLocal<Contact>("registeredContact");

                                // log the user into a new session                                          
                                webService.sessionID.Session.sessionGuid = "";
                                // Create a new session

                                if (!SessionManager.CreateSession(registeredContact,
                                                      domainURL: webService.domainURL,
                                                      ipAddress: webService.ipAddress,
                                                      sessionID: webService.sessionID.Session,
                                                      ierror: ierror,
                                                      caller: context))
                                    return false;

                                // Pings the session procedure with the registered contact's ID,
                                // passed twice, and the current time.
                                string sessionID = null;
                                if (!Procedures.iServiceContactsSessionsPing.SingleResultString(context.connection,
                                                                                                CompareID.StringID(registeredContact),
                                                                                                Time.CurrentTime(),
                                                                                                CompareID.StringID(registeredContact),
                                                                                                ref sessionID,
                                                                                                ierror,
                                                                                                context))
                                    return false;



                                // The scope then switches callingAgent, sessionID and accessRights
                                // to the registered contact, as the login branch does.
                                scope.SetLocal<SolriVan.Shared.iService.Objects.Contact>("callingAgent", registeredContact);
                                scope.ReplaceLocal<string>("sessionID", webService.sessionID.Session.sessionGuid);

                                this.accessRights = new SolriVan.Shared.iService.Objects.AccessRights.Right.List(); //load the user's rights
                                if (!this.tenant.contactTypes.GetAccessRights(registeredContact, this.accessRights, ierror, context))
                                    return false;
                                scope.SetLocal<SolriVan.Shared.iService.Objects.AccessRights.Right.List>("accessRights", this.accessRights);
                            }
                        }

                        // A user error from this action rolls back the transaction and ends the
                        // loop, so later actions do not run. A failed rollback returns false.
                        if (ierror.HaveUserError())
                        {
                            if (context.connection.RollbackTransaction(ierror, context))
                                break;
                            else
                                return false;
                        }
                    }

                    // Redisplay data is built whether or not the actions succeeded, so the form
                    // can be shown again along with its errors.
                    result.redisplayData = new SolriVan.Shared.iService.Objects.Forms.FormsDisplayResult();
                    result.redisplayData.successRedirectUrl = form.successRedirectUrl;

                    result.results = scope.GetLocal<StringTable<string>>("results").KeyValues();

                    // Set before the second evaluation so the form body can tell the redisplay
                    // pass from the first one.
                    scope.ReplaceLocal<bool>("isAfterAction", true);

                    // Dropping the groups lets the redisplay pass build a new set instead of
                    // reusing those from the first pass.
                    scope.RemoveGlobal<StringTable<FormMaker.PropertyGroup>>("propertyGroups"); //brand new repolace groups

                    // The second evaluation uses the static Evaluate and writes the body and
                    // headers straight into redisplayData.
                    if (!FormMaker.Evaluate(form.body, true, ref result.redisplayData.body, result.redisplayData.headers, scope, ierror, context))
                        return false;

                    // The method returns true even when user errors are present. Only success
                    // tells the caller whether the submission went through.
                    result.success = !ierror.HaveUserError();

                    return true;

                }
                catch (Exception exception) { return ierror.ExceptionError(context, exception); }
            }
        }
    }
}
