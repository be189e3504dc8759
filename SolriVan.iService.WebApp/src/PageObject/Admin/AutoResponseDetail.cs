/*
 * Edits one auto response, chosen through the container's SelectedItemID. Page_LoadComplete
 * fetches it through GetDetails once per selection, guarded by the gotDetails view-state flag, so
 * posted edits are not overwritten on later postbacks. Page_Render writes the form into html.
 * Save_Click sends the fields back and clears the flag so the next load fetches the saved values
 * again. Seven checkboxes map to list-name strings through checkboxList. Names the server returns
 * that no checkbox covers are kept in listNames and sent back on save.
 */
namespace SolriVan.iService.WebApp.PageObject.Admin {
    using System;
    using System.Collections.Generic;
    using SampleProxy.iService;
    using Sample;

    /// <summary>
    /// collects user input for an autoresponse or notification
    /// </summary>
    public class AutoResponseDetail : PageObjectSimple {
        /// <summary>
        /// container of this object
        /// </summary>
        public IContainer container;

        public TextBox name;
        public TextBox description;
        public TextBox subject;
        public TextArea bodyHtml;
        public CheckBox noReply;
        public CheckBox isAccountCreation;
        public CheckBox isTopicResponse;
        public CheckBox isAgentNotify;
        public CheckBox isPasswordReset;
        public CheckBox isSecureNotification;
        public CheckBox isAlert;
        public CheckBox isArticleNofify;
        public Button save;
        /// <summary>
        /// Maps each checkbox to the list name used by the proxy; every checkbox passed to
        /// GetCheckbox or SetCheckbox must have an entry here.
        /// </summary>
        public Sample.Hashtable<CheckBox, string> checkboxList = new Sample.Hashtable<CheckBox,string>();
        /// <summary>
        /// True once the current selection's values are in the controls; false forces GetDetails on
        /// the next Page_LoadComplete.
        /// </summary>
        public ViewStateVar<bool> gotDetails;
        /// <summary>
        /// List names from the server that match no checkbox, saved so that Save_Click does not
        /// drop them.
        /// </summary>
        public ViewStateVar<string[]> listNames;

        /// <summary>
        /// info about an autoresponse or notification
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Page"></param>
        /// <param name="container"></param>
        public AutoResponseDetail(string ID, PageCommon Page, IContainer container) : base(ID, Page) {
            this.container = container;
        }

        public override void Page_Load() {
            base.Page_Load();

            // The controls are rebuilt on each request, and the view-state keys derived from ID
            // keep their values between postbacks.
            this.gotDetails            = new ViewStateVar<bool>(ID + "GotDetails", false, Page);
            this.listNames             = new ViewStateVar<string[]>(ID + "ListNames", new string[0], Page);
            name                       = new TextBox(     ID + "Name", this, "", "small");
            description                = new TextBox(     ID + "Description", this, "", "long");
            subject                    = new TextBox(     ID + "Subject", this, "", "long");
            bodyHtml                   = new TextArea(    ID + "BodyHtml", this, "", "wide high htmleditor");
            isAccountCreation          = new CheckBox (   ID + "AccountCreation", this, false, "Contact Creation");
            isTopicResponse            = new CheckBox (   ID + "TopicResponse", this, false, "Message Acknowledgment");
            isAgentNotify              = new CheckBox (   ID + "AgentNotify", this, false, "Agent Notification");
            isPasswordReset            = new CheckBox (   ID + "PasswordReset", this, false, "Password Reset");
            isSecureNotification       = new CheckBox (   ID + "SecureNotification", this, false, "Secure Notification");
            isAlert                    = new CheckBox (   ID + "Alert", this, false, "Alert");
            isArticleNofify            = new CheckBox (   ID + "ArticleNotify", this, false, "Find Answer Article Notify");
            save                       = new Button(      ID + "Save", this, "Save", null, "Save", Save_Click);
            noReply                    = new CheckBox (   ID + "NoReply", this, false, "Use No-Reply From address");

            checkboxList.Add(isAccountCreation, "AccountCreation");
            checkboxList.Add(isAgentNotify, "AgentNotification");
            checkboxList.Add(isAlert, "Alert");
            checkboxList.Add(isArticleNofify, "ArticleNotification");
            checkboxList.Add(isPasswordReset, "PasswordResetNotification");
            checkboxList.Add(isSecureNotification, "SecureMessageNotification");
            checkboxList.Add(isTopicResponse, "TopicAutoResponse");
        }

        public void Page_LoadComplete() {
            if (!IsVisible()) return;

            // Only fetches when the flag is clear, so on an ordinary postback the user's typed
            // values stay in the controls.
            if (!this.gotDetails.Get()) {
                GetDetails();
            }
        }

        /// <summary>
        /// build the html
        /// </summary>
        public void Page_Render() {
            if (!IsVisible()) return;

            var builder = new System.Text.StringBuilder();
            AppendLine(builder, "<div class=\"admin-details property-block\">");
            FormatLine(builder, "    Response Name:<br />{0}<br />", name.Html(true));
            FormatLine(builder, "    Description:<br />{0}<br />", description.Html(true));
            FormatLine(builder, "    Subject:<br />{0}<br />", subject.Html(true));
            FormatLine(builder, "    Html Response Body (Optional):<br />{0}", bodyHtml.HtmlEditor(true));
            FormatLine(builder, "    {0}<br />", noReply.Html(true));
            FormatLine(builder, "    {0}", isAccountCreation.Html(true));
            FormatLine(builder, "    {0}", isTopicResponse.Html(true));
            FormatLine(builder, "    {0}", isAgentNotify.Html(true));
            FormatLine(builder, "    {0}", isPasswordReset.Html(true));
            FormatLine(builder, "    {0}", isSecureNotification.Html(true));
            FormatLine(builder, "    {0}", isAlert.Html(true));
            FormatLine(builder, "    {0}", isArticleNofify.Html(true));
            AppendLine(builder, "    <div class=\"save-button\">");
            FormatLine(builder, "        {0}", save.HtmlPost(true));
            AppendLine(builder, "    </div>");
            AppendLine(builder, "</div>");
            html.Text = builder.ToString();
        }

        public void Save_Click() {
            AutoResponsesGetByIDResult result = new AutoResponsesGetByIDResult();
            result.bodyHtml = bodyHtml.Get();
            result.description = description.Get();
            result.subject = subject.Get();
            result.name = name.Get();
            result.noReply = noReply.Get();
            List<string> saveListNames = new List<string>();
            // Starts from the preserved unknown names, then adds each checked box's name. For
            // example, if the server sent ["Alert", "Custom"], listNames holds ["Custom"], and
            // saving with Alert and Message Acknowledgment checked sends ["Custom", "Alert",
            // "TopicAutoResponse"].
            saveListNames.AddRange(listNames.Get().KeepNotNull());
            GetCheckbox(isAccountCreation, saveListNames);
            GetCheckbox(isAgentNotify, saveListNames);
            GetCheckbox(isAlert, saveListNames);
            GetCheckbox(isArticleNofify, saveListNames);
            GetCheckbox(isPasswordReset, saveListNames);
            GetCheckbox(isSecureNotification, saveListNames);
            GetCheckbox(isTopicResponse, saveListNames);
            result.listName = saveListNames.ToArray();
            BoolWithErrorsResult success = Page.proxy.AutoResponsesModify(container.SelectedItemID(), result);
            // On failure gotDetails stays true, so the rejected entries remain in the form for
            // correction.
            if (!success.success) {
                Page.ShowErrors(success.errors);
                return;
            }
            // The container clears its list cache first, then clearing the flag makes the next
            // load show the values as stored.
            container.ItemModified();
            this.gotDetails.Set(false);
        }

        private void GetCheckbox(CheckBox checkbox, List<string> saveListNames) {
            if (checkbox.Get()) {
                saveListNames.Add(checkboxList[checkbox]);
            }
        }

        /// <summary>
        /// get the auto response information
        /// </summary>
        public void GetDetails() {
            AutoResponsesGetByIDResult info = Page.proxy.AutoResponsesGetByID(container.SelectedItemID()).KeepNotNull();

            // Normalises line breaks to CRLF without doubling them. "a\r\nb\nc" becomes "a\nb\nc"
            // and then "a\r\nb\r\nc".
            info.bodyHtml = info.bodyHtml.KeepNotNull().Replace("\r\n", "\n").Replace("\n", "\r\n");
            info.description = info.description.KeepNotNull();
            info.subject = info.subject.KeepNotNull();
            bodyHtml.Set(info.bodyHtml);
            description.Set(info.description);
            subject.Set(info.subject.KeepNotNull());
            name.Set(info.name);
            noReply.Set(info.noReply);
            // Each SetCheckbox removes the name it matched, so after all seven calls the set holds
            // only names no checkbox covers.
            StringSet listSet = new StringSet();
            listSet.Add(info.listName.KeepNotNull());
            SetCheckbox(isAccountCreation, listSet);
            SetCheckbox(isAgentNotify, listSet);
            SetCheckbox(isAlert, listSet);
            SetCheckbox(isArticleNofify, listSet);
            SetCheckbox(isPasswordReset, listSet);
            SetCheckbox(isSecureNotification, listSet);
            SetCheckbox(isTopicResponse, listSet);
            this.listNames.Set(listSet.GetArray().KeepNotNull());
            gotDetails.Set(true);
        }

        private void SetCheckbox(CheckBox checkbox, StringSet listSet) {
            // A name the set holds turns the box on; removing it afterwards keeps it out of
            // listNames, so saving does not send it twice.
            checkbox.Set(listSet.Has(checkboxList[checkbox]));
            listSet.Remove(checkboxList[checkbox]);
        }

        #region IContainer Members

        /// <summary>
        /// container of this page object
        /// </summary>
        public interface IContainer {
            /// <summary>
            /// frag of the selected item
            /// </summary>
            /// <returns></returns>
            string SelectedItemID();
            /// <summary>
            /// container should clear the list cache
            /// </summary>
            void ItemModified();
        }

        #endregion

        /// <summary>
        /// Called when another item is selected, so the next Page_LoadComplete reloads the controls
        /// for it.
        /// </summary>
        public void SelectedItemChanged() {
            this.gotDetails.Set(false);
        }
    }}
