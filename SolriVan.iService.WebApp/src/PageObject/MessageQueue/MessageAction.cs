using Sample;
using SampleProxy.iService;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SolriVan.Shared;
using Regex = System.Text.RegularExpressions.Regex;

namespace SolriVan.iService.WebApp.PageObject.MessageQueue
{
    #region MessageAction class

    /// <summary>
    /// Abstract class describing the basic structure of a message queue action.
    /// </summary>
    public abstract class MessageAction : PageObjectDynamic, StockResponse.IContainer
    {
        #region Inner classes / Enums / Interfaces

        /// <summary>
        /// An interface declaring the methods (callbacks) that the container must implement.
        /// </summary>
        public interface IContainer
        {
            bool ShowPropertyGroupHeader();
            /// <summary>
            /// The container decides which segment applies to this panel; the stock responses are
            /// filtered by it.
            /// </summary>
            string GetSegmentID(MessageAction panel);
            bool ShowStockResponses();
        }

        /// <summary>
        /// Some actions can choose to allow preview mode
        /// </summary>
        public interface IPreview
        {
            bool ShowPreview(MessageAction action);
        }

        /// <summary>
        /// Since there are different possible preview tabs, this allows them to be identified numerically
        /// </summary>
        protected enum PreviewType
        {
            Draft,
            Plain,
            Html,
            Question
        }

        /// <summary>
        /// Declares the state that is persisted in the web page's view state.
        /// </summary>
        [Serializable]
        protected class ViewState
        {
            /// <summary>
            /// Persisted across postbacks so the attachment checkboxes can be rebuilt before their
            /// posted values are read.
            /// </summary>
            public AttachmentList[] attachmentData;
            public string segmentID;
            public PreviewType previewPane;
            public int submitMagic = Magic.GetMagic();
        }

        #endregion

        #region Properties and members

        protected IContainer p;
        private IPreview previewImpl;
        private ViewStateVar<ViewState> viewState;
        protected ViewState state;

        // Body
        protected bool isNoteRte = false;
        protected TextArea bodyHtml;
        protected TextArea bodyPreview;
        private Button draftPane;
        private Button plainPane;
        private Button htmlPane;

        // Additional Notes
        protected TextArea notes;

        // Headers
        protected Dropdown<string> to;
        protected Dropdown<string> from;
        protected TextBox cc;
        protected TextBox bcc;
        protected TextBox subject;
        protected TextBox subjectPrefix;

        // Attachments
        public FileUpload attachUpload;
        public List<CheckBox> attachments = new List<CheckBox>();

        // Properties
        private InteractionProperties interactionProperties;
        protected StockResponse panelStockResponses;

        #endregion

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="container">The container implementing the callbacks.</param>
        public MessageAction(string ID,
            PageCommon Page,
            IContainer container) : base(ID, Page)
        {
            p = container;
            // The container may also implement IPreview. If it does not, previewImpl stays null
            // and previews are turned off.
            previewImpl = container as IPreview;
        }

        /// <summary>
        /// Process data and actions on load, along with any child controls.
        /// </summary>
        public override void Page_Load()
        {
            base.Page_Load();

            // The key uses the panel ID so that several action panels on one page each keep
            // separate persisted state.
            viewState = new ViewStateVar<ViewState>($"{ID}State", null, Page);
            // On first load the view state holds nothing, so a default ViewState is created and
            // stored back straight away. Later code can then use state without null checks.
            state = viewState.Get().KeepNotNull();
            viewState.Set(state);

            bodyHtml = new TextArea($"{ID}Body", this, "", $"entry htmleditor");
            bodyPreview = new TextArea($"{ID}_PreviewBody", this, "", $"hidden");
            notes = new TextArea($"{ID}Notes", this, "", $"entry{(isNoteRte ? " htmleditor" : "")}");
            to = new Dropdown<string>($"{ID}To", this, $"entry");
            from = new Dropdown<string>($"{ID}From", this, $"entry");
            cc = new TextBox($"{ID}CC", this, "", $"entry");
            bcc = new TextBox($"{ID}BCC", this, "", $"entry");
            subject = new TextBox($"{ID}Subject", this, "", $"entry");
            subjectPrefix = new TextBox($"{ID}SubjectPrefix", this, "", $"entry-prefix");
            attachUpload = new FileUpload($"{ID}Attach", this, $"answer-attachments");
            draftPane = new Button($"{ID}Draft", this, "Draft Body", null, "PaneDraft", PaneDraft_Click);
            plainPane = new Button($"{ID}Plain", this, "Final Plain Text", null, "PanePlain", PanePlain_Click);
            htmlPane = new Button($"{ID}Html", this, "Final HTML", null, "PaneHtml", PaneHtml_Click);
            // Checkboxes have to be rebuilt from persisted attachmentData on every load, because
            // their posted values can only be read once the controls exist. Passing false leaves
            // ticks to come from the post rather than forcing them on.
            CreateAttachmentCheckboxes(false);

            interactionProperties = new InteractionProperties($"{ID}_Properties", Page, p.ShowPropertyGroupHeader());
            panelStockResponses = new StockResponse($"{ID}_StockResponses", Page, this);
            // The child panels are loaded after this panel's own controls and after the
            // StockResponse panel has been created with this object as its container.
            interactionProperties.Page_Load();
            panelStockResponses.Page_Load();
        }

        public virtual void Page_LoadComplete()
        {
            if (IsVisible())
            {
                LoadComplete_Menu();

                if (ShowStockResponses())
                {
                    // A placeholder must be added before LastSpot is called, so the stock-response
                    // panel renders in its own new spot.
                    AddPlaceholder();
                    panelStockResponses.Show(true, LastSpot());
                }

                // The properties panel gets a placeholder spot only when there is at least one
                // property group; otherwise it is explicitly hidden.
                if (interactionProperties.numGroups.Get() > 0)
                {
                    AddPlaceholder();
                    interactionProperties.Show(true, LastSpot());
                }
                else
                {
                    interactionProperties.Show(false, null);
                }
            }

            // The base and child LoadComplete calls run even when this panel is hidden.
            base.Page_LoadComplete();
            panelStockResponses.Page_LoadComplete();
        }

        protected bool ShowStockResponses()
        {
            return p.ShowStockResponses();
        }

        public virtual void LoadComplete_Menu()
        {
        }

        /// <summary>
        /// Prepare HTML for the panel.
        /// </summary>
        public virtual void Page_Render()
        {
            if (!IsVisible()) return;

            StringBuilder html = new StringBuilder();

            // Open main div area
            AppendLine(html, $"<div class=\"mq-answer hide-selects-from-menu\">");

            // Menus render either before the headers or at the very end, never both, depending on
            // ShowMenusAtEnd.
            if (!ShowMenusAtEnd())
                RenderMenus(ref html);

            // Headers area
            RenderHeaders(ref html);

            // Stock responses
            if (ShowStockResponses())
                WriteHtml(ref html);

            // Body area
            RenderBody(ref html);

            // Interaction properties
            if (interactionProperties.IsVisible())
                WriteHtml(ref html);

            // Menus (at the end)
            if (ShowMenusAtEnd())
                RenderMenus(ref html);

            // Close main div area
            AppendLine(html, $"</div>");
            WriteHtml(ref html);

            // Child panels render after this panel's closing div has been written.
            interactionProperties.Page_Render();
            panelStockResponses.Page_Render();
        }

        protected virtual bool ShowMenusAtEnd()
        {
            return false;
        }

        /// <summary>
        /// Internal 
        /// Writes the HTML for the Body, Attachments and Additional Notes section.
        /// </summary>
        /// <param name="html"></param>
        protected virtual void RenderBody(ref StringBuilder html)
        {
            AppendLine(html, $"    <div class=\"body\">");
            // Without an IPreview container, or when it declines, only the plain editor is shown
            // and previewPane is ignored.
            if (!ShowPreview(this))
            {
                FormatLine(html, "        <div class=\"no-preview\">{0}</div>", bodyHtml.HtmlEditor());
            }
            else
            {
                AppendLine(html, $"        <table class=\"titled-block\">");

                // Switches between Draft, Final Plain Text and Final HTML preview
                AppendLine(html, $"            <tr><td class=\"titled-block-title titled-block-td\"><div class=\"title\"><p><table class=\"finalize-tabs\"><tr>");
                // The argument disables the link for the tab that is already active, so it renders
                // as plain text.
                FormatLine(html, "                <td class=\"titled-block-td\">{0}</td>", draftPane.HtmlLinkAjax(state.previewPane != PreviewType.Draft));
                FormatLine(html, "                <td class=\"titled-block-td\">{0}</td>", plainPane.HtmlLinkAjax(state.previewPane != PreviewType.Plain));
                FormatLine(html, "                <td class=\"titled-block-td\">{0}</td>", htmlPane.HtmlLinkAjax(state.previewPane != PreviewType.Html));
                AppendLine(html, $"            </tr></table></p><div class=\"icon sprite\"></div></div></td></tr>");

                AppendLine(html, $"            <tr>");
                if (state.previewPane == PreviewType.Draft)
                {
                    FormatLine(html, "            <td class=\"draft titled-block-td\">{0}</td>", bodyHtml.HtmlEditor());
                }
                else if (state.previewPane == PreviewType.Plain)
                {
                    FormatLine(html, "            <td class=\"preview titled-block-td\"><iframe id=\"{0}\"></iframe>{1}</td>", $"{ID}_PreviewBodyFramePlain", bodyPreview.Html());
                }
                else if (state.previewPane == PreviewType.Html ||
                    state.previewPane == PreviewType.Question)
                {
                    FormatLine(html, "            <td class=\"preview titled-block-td\"><iframe id=\"{0}\"></iframe>{1}</td>", $"{ID}_PreviewBodyFrameHtml", bodyPreview.Html());
                }
                AppendLine(html, $"            </tr>");
                AppendLine(html, $"        </table>");
            }
            AppendLine(html, $"    </div>");

            AppendLine(html, $"    <div class=\"notes\">");
            AppendLine(html, $"        <table class=\"titled-block\">");
            AppendLine(html, $"            <tr><td class=\"titled-block-border titled-block-td\"></td></tr>");
            AppendLine(html, $"            <tr><td class=\"titled-block-title titled-block-td\"><div class=\"title\"><p>Private Comments</p><div class=\"icon sprite\"></div></div></td></tr>");
            FormatLine(html, "            <tr><td class=\"text titled-block-td\">{0}</td></tr>", notes.Html(true));
            AppendLine(html, $"            <tr><td class=\"titled-block-border titled-block-td\"></td></tr>");
            AppendLine(html, $"        </table>");
            AppendLine(html, $"    </div>");
        }

        #endregion

        #region HTML Rendering

        protected virtual bool ShouldShowAgentNotes()
        {
            return true;
        }

        /// <summary>
        /// Overridable to suppress the "To:" line from the page (maybe telephone calls don't need it).
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldShowTo()
        {
            return true;
        }

        /// <summary>
        /// Overridable to suppress the "From:" line from the page (maybe telephone calls don't need it).
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldShowFrom()
        {
            // From, CC and BCC are shown only when the agent holds the matching access right; To
            // is shown by default.
            return Page.accessRights.Has("Tab.MessageQueue.From");
        }

        protected virtual bool ShouldShowCC()
        {
            return Page.accessRights.Has("Tab.MessageQueue.CC");
        }
        protected virtual string RenderCCLabel()
        {
            return RenderHeaderLineLabel("CC:");
        }

        protected virtual bool ShouldShowBCC()
        {
            return Page.accessRights.Has("Tab.MessageQueue.BCC");
        }

        /// <summary>
        /// Internal 
        /// Writes the HTML for all panel headers.
        /// </summary>
        /// <param name="html"></param>
        protected void RenderHeaders(ref StringBuilder html)
        {
            AppendLine(html, $"    <div class=\"headers\">");

            if (ShouldShowFrom())
            {
                AppendLine(html, $"        <div class=\"line\"><table class=\"line\"><tr>");
                RenderFromData(ref html);
                AppendLine(html, $"        </tr></table></div>");
            }

            if (ShouldShowTo())
            {
                AppendLine(html, $"        <div class=\"line\"><table class=\"line\"><tr>");
                RenderToData(ref html);
                AppendLine(html, $"        </tr></table></div>");
            }

            if (ShouldShowCC())
            {
                AppendLine(html, $"        <div class=\"line\"><table class=\"line\"><tr>");
                FormatLine(html, "            {0}", RenderCCLabel());
                FormatLine(html, "            <td class=\"data\">{0}</td>", cc.Html());
                AppendLine(html, $"        </tr></table></div>");
            }

            if (ShouldShowBCC())
            {
                AppendLine(html, $"        <div class=\"line\"><table class=\"line\"><tr>");
                FormatLine(html, "            {0}", RenderHeaderLineLabel("BCC:"));
                FormatLine(html, "            <td class=\"data\">{0}</td>", bcc.Html());
                AppendLine(html, $"        </tr></table></div>");
            }

            AppendLine(html, $"        <div class=\"line\"><table class=\"line\"><tr>");
            RenderSubject(ref html);
            AppendLine(html, $"        </tr></table></div>");
            RenderAttachmentsHeader(ref html);
            AppendLine(html, $"    </div>");
        }

        /// <summary>
        /// The text is inserted as raw markup with no encoding.
        /// </summary>
        protected string RenderHeaderLineLabel(string text) =>
            $"<td class=\"label\"><table><tr><td>{text}</td></tr></table></td>";

        /// <summary>
        /// Overridable to change the body text of a header line
        /// </summary>
        /// <param name="html"></param>
        protected virtual void RenderToData(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", RenderHeaderLineLabel("To:"));
            FormatLine(html, "            <td class=\"data\">{0}</td>", to.Html());
        }

        /// <summary>
        /// Overridable to change the body text of a header line
        /// </summary>
        /// <param name="html"></param>
        protected virtual void RenderFromData(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", RenderHeaderLineLabel("From:"));
            FormatLine(html, "            <td class=\"data\">{0}</td>", from.Html());
        }

        /// <summary>
        /// Overridable to custom render the attachment header line.
        /// </summary>
        /// <param name="html"></param>
        protected virtual void RenderAttachmentsHeader(ref StringBuilder html)
        {
            AppendLine(html, $"        <div class=\"line attachments\"><table class=\"line\"><tr>");
            FormatLine(html, "            {0}", RenderHeaderLineLabel(""));
            AppendLine(html, $"            <td class=\"data\">");

            foreach (CheckBox c in attachments)
                FormatLine(html, "            {0}<br />", c.Html());

            FormatLine(html, "                {0}", attachUpload.Html());
            AppendLine(html, $"            </td>");

            AppendLine(html, $"        </tr></table></div>");
        }

        /// <summary>
        /// Overridable to customly render the subject line.
        /// </summary>
        /// <param name="html"></param>
        protected virtual void RenderSubject(ref StringBuilder html)
        {
            FormatLine(html, "            {0}", RenderHeaderLineLabel("Subject:"));
            FormatLine(html, "            <td class=\"data-prefix\">{0}</td>", subjectPrefix.Html(false));
            FormatLine(html, "            <td class=\"data\">{0}</td>", subject.Html());
        }

        #endregion

        #region Other shared public methods

        /// <summary>
        /// Shows a new message in the panel.  The web service result must be complete in content, except for the response_id field.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public virtual void ShowMessage(MessageQueueGetDetailsResult message, ref string bodyHtmlWithContentIDs)
        {
            SanitizeDetails(message); // so we can skip null checks

            // If there is no answer
            // SetQuoteBodyHTML will check if textHtml is empty and generate html from text when it is in fact empty
            // In test cases this seemed to work as well as quoting body html
            // such as necessary in i2-2174
            string bodyHtml = message.responseBodyHtml;
            // An empty saved response means nothing has been drafted yet, so the original message
            // is quoted instead. SanitizeDetails has already made this string non-null, which is
            // why Length can be read directly.
            if (bodyHtml.Length < 1)
            {
                string composerAddress = message.composerAddress;
                if (Compare.Comp(message.composerAddress, message.fromAddress))
                    composerAddress = message.customerName + " <" + message.fromAddress + ">";
                // quote the original as instructed
                bodyHtml = QuoteBodyHtml(message.textHtmlBody, message.textBody, composerAddress, Page.AdjustTimeZone(message.timeStamp));
            }

            // Correct for odd, but reproducible problem where if left unprocessed "<mailto:" Gets converted to an actual link by the textarea control
            bodyHtml = Regex.Replace(bodyHtml, "<mailto:", "&lt;mailto:", RegexOptions.IgnoreCase);

            // The caller gets the body before inline image sources are rewritten, so it keeps the
            // original Content-ID references; only the copy placed in the editor points at this
            // web server.
            bodyHtmlWithContentIDs = bodyHtml;

            //
            // For Inline images, make the source refer to our web server and
            // for those images referred to via Content ID's
            // the source points appropriately to the Attachment with the right id
            // send it to our respone page to be handled
            bodyHtml = AlterInlineImageReferences(bodyHtml, message.attachment);
            // Inline images may refer to the original message's attachments or to attachments
            // already saved on the draft response, so both lists are applied in turn.
            bodyHtml = AlterInlineImageReferences(bodyHtml, message.responseAttachment);

            this.bodyHtml.Set(bodyHtml);
            this.notes.Set(message.responseNote);
            this.subject.Set(message.responseSubject);
            this.subjectPrefix.Set(message.subjectPrefix);
            this.to.SetData(message.customerEmails, new string[] { message.customerID });
            this.to.Select(message.fromAddress);
            this.cc.Set("");
            this.bcc.Set("");
            state.attachmentData = message.responseAttachment;
            // This runs after attachmentData is replaced, so the checkboxes match the new message
            // and start checked.
            CreateAttachmentCheckboxes(true);
            state.segmentID = message.segmentID;

            panelStockResponses.Reset();
        }

        public static void SanitizeDetails(MessageQueueGetDetailsResult details)
        {
            // Note: We get all the strings from the web service
            // when sending the data, if the data is null we won't get it back.

            details.attachment = details.attachment.KeepNotNull();
            details.customerEmails = details.customerEmails.KeepNotNull<string>();
            details.customerID = details.customerID.KeepNotNull();
            details.customerName = details.customerName.KeepNotNull();
            details.fromAddress = details.fromAddress.KeepNotNull();
            // This runs after fromAddress has been made non-null, so a missing composer address
            // falls back to the sender's address rather than to null.
            details.composerAddress = details.composerAddress.KeepNotNull(details.fromAddress);
            details.interactionType = details.interactionType.KeepNotNull("Question");
            details.threadType = details.threadType.KeepNotNull("Question");
            details.threadID = details.threadID.KeepNotNull();
            details.threadPropertyGroup = details.threadPropertyGroup.KeepNotNull();
            details.propertyGroup = details.propertyGroup.KeepNotNull();
            details.responseAttachment = details.responseAttachment.KeepNotNull();
            details.responseBodyHtml = details.responseBodyHtml.KeepNotNull();
            details.responseNote = details.responseNote.KeepNotNull();
            details.responsePropertyGroup = details.responsePropertyGroup.KeepNotNull();
            details.responseSubject = details.responseSubject.KeepNotNull();
            details.subject = details.subject.KeepNotNull();
            details.subjectPrefix = details.subjectPrefix.KeepNotNull();
            details.textBody = details.textBody.KeepNotNull();
            details.textHtmlBody = details.textHtmlBody.KeepNotNull();
            details.topicName = details.topicName.KeepNotNull();
            details.unsentResponseID = details.unsentResponseID.KeepNotNull();

            // Each body is first collapsed to bare "\n" and then expanded, so text with mixed
            // endings ends up with CRLF only; expanding directly would turn an existing "\r\n"
            // into "\r\r\n".
            details.responseBodyHtml = details.responseBodyHtml.Replace("\r\n", "\n").Replace("\n", "\r\n");
            details.responseNote = details.responseNote.Replace("\r\n", "\n").Replace("\n", "\r\n");
            details.textBody = details.textBody.Replace("\r\n", "\n").Replace("\n", "\r\n");
            details.textHtmlBody = details.textHtmlBody.Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        /// <summary>
        /// Resets the form to allow the creation of a new message.
        /// </summary>
        public virtual void ResetMessage()
        {
            // Unlike ClearFields, this also empties the prefix, the To/From lists, the attachments
            // and the properties.
            bodyHtml.Set("");
            notes.Set("");
            subject.Set("");
            subjectPrefix.Set("");
            cc.Set("");
            bcc.Set("");
            to.SetData(null);
            to.Select(null);
            from.SetData(null);
            from.Select(null);

            // Setting attachmentData to null is allowed; CreateAttachmentCheckboxes treats it as
            // an empty list.
            state.attachmentData = null;
            CreateAttachmentCheckboxes(true);

            interactionProperties.ShowProperties(null);
        }

        public virtual void ShowMessage(FindAnswersGetDetailsResult message)
        {
            // After this call the fields used below are non-null.
            SanitizeDetails(message); // so we can skip null checks

            this.bodyHtml.Set(message.questionHtml);
            this.notes.Set(message.answerHtml);
            this.subject.Set(message.subject);
            state.attachmentData = message.attachment;
            CreateAttachmentCheckboxes(true);
            state.segmentID = message.segmentID;

            panelStockResponses.Reset();
        }

        public static void SanitizeDetails(FindAnswersGetDetailsResult details)
        {
            details.attachment = details.attachment.KeepNotNull();
            details.interactionID = details.interactionID.KeepNotNull();
            details.propertyGroup = details.propertyGroup.KeepNotNull();
            details.segmentID = details.segmentID.KeepNotNull();
            details.segmentName = details.segmentName.KeepNotNull();
            details.subject = details.subject.KeepNotNull();
            details.answerHtml = details.answerHtml.KeepNotNull();
            details.questionHtml = details.questionHtml.KeepNotNull();
            details.topicID = details.topicID.KeepNotNull();
            details.topicName = details.topicName.KeepNotNull();
            details.answerHtml = details.answerHtml.Replace("\r\n", "\n").Replace("\n", "\r\n");
            details.questionHtml = details.questionHtml.Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        /// <summary>
        /// Internal
        /// Resets the attachment list to see changes in data, check them for sending.
        /// </summary>
        /// <param name="initialShowing">Whether the checkboxes start out checked.</param>
        private void CreateAttachmentCheckboxes(bool initialShowing)
        {
            attachments.Clear();
            foreach (AttachmentList attachment in state.attachmentData.KeepNotNull())
            {
                // Attachments with a Content ID are inline images referenced from the body, so
                // they get no checkbox. Only attachments without one can be picked or dropped by
                // the agent.
                if (attachment.contentID == null || attachment.contentID.Length <= 0)
                {
                    // The checkbox ID ends with the attachment ID. UploadAttachments recovers that
                    // ID by stripping the same "{ID}Attachment_" prefix, so both places must use
                    // the same format.
                    CheckBox checkbox = new CheckBox($"{ID}Attachment_{attachment.attachmentID}", this, true, attachment.name);
                    if (initialShowing)
                        checkbox.Set(true);
                    attachments.Add(checkbox);
                }
            }
        }

        #endregion

        #region Message creation actions

        /// <summary>
        /// The function that is called from the menu bar to clear the forms
        /// and create a blank new message.
        /// </summary>
        public virtual void ClearFields()
        {
            bodyHtml.Set("");
            notes.Set("");
            subject.Set("");
            cc.Set("");
            bcc.Set("");
            // A fresh submit value is taken each time the form is cleared. This value is also set
            // when the ViewState is first created.
            state.submitMagic = Magic.GetMagic();
        }

        /// <summary>
        /// Views a new message as Create New.
        /// </summary>
        public void ViewNewContact()
        {
            // ClearFields does not touch the subject prefix or the attachments, and neither does
            // this method.
            ClearFields();
            to.SetData(null);
            from.SetData(null);
        }

        protected void UploadAttachments(AgentEmailCreateDetails details)
        {
            AttachmentUpload[] uploads = null;
            string[] alreadyUploadedIDs = null;
            UploadAttachments(ref uploads, ref alreadyUploadedIDs);
            details.upload = uploads;
            details.attachments = alreadyUploadedIDs;
        }

        protected void UploadAttachments(FindAnswersSetDetails details)
        {
            AttachmentUpload[] uploads = null;
            string[] alreadyUploadedIDs = null;
            UploadAttachments(ref uploads, ref alreadyUploadedIDs);
            details.upload = uploads;
            details.attachments = alreadyUploadedIDs;
        }

        protected void UploadAttachments(MessageQueueAnswer answer)
        {
            AttachmentUpload[] uploads = null;
            string[] alreadyUploadedIDs = null;
            UploadAttachments(ref uploads, ref alreadyUploadedIDs);
            answer.upload = uploads;
            answer.attachments = alreadyUploadedIDs;
        }

        /// <summary>
        /// Collects newly posted files as uploads and the IDs of ticked existing attachments. The
        /// three overloads above only copy these two arrays onto their own request types.
        /// </summary>
        protected void UploadAttachments(
            ref AttachmentUpload[] uploads,
            ref string[] alreadyUploadedIDs)
        {
            List<AttachmentUpload> uploadList = new List<AttachmentUpload>();
            foreach (HttpPostedFile file in attachUpload.postedFiles)
            {
                AttachmentUpload upload = new AttachmentUpload();
                upload.name = file.FileName;
                upload.mimeType = file.ContentType;
                upload.contents = new byte[file.ContentLength];
                // The posted file is copied into a buffer the size of ContentLength, and each file
                // in the upload control becomes one AttachmentUpload entry.
                file.InputStream.Read(upload.contents, 0, file.ContentLength);
                uploadList.Add(upload);
            }
            // With nothing posted and no boxes ticked, both outputs are empty arrays rather than
            // null.
            uploads = uploadList.ToArray();

            List<string> alreadyUploadedIDList = new List<string>();

            string prefix = $"{ID}Attachment_";
            foreach (CheckBox attach in attachments)
            {
                if (attach.Get())
                {
                    // This relies on every checkbox ID having been built in
                    // CreateAttachmentCheckboxes with this prefix. For example,
                    // "Panel1Attachment_42" yields "42".
                    string attachID = attach.ID.Substring(prefix.Length);
                    alreadyUploadedIDList.Add(attachID);
                }
            }
            alreadyUploadedIDs = alreadyUploadedIDList.ToArray();
        }

        /// <summary>
        /// Sets the body text to a quoted and prepared HTML text area, meant to be edited over a jQueryUI dialog.
        /// </summary>
        /// <param name="bodyHtml"></param>
        /// <param name="bodyPlain"></param>
        /// <param name="authorName"></param>
        /// <param name="timeStamp"></param>
        public void SetQuoteBodyHtml(string bodyHtml, string bodyPlain, string authorName, DateTime timeStamp)
        {
            this.bodyHtml.Set(QuoteBodyHtml(bodyHtml, bodyPlain, authorName, timeStamp));
        }

        /// <summary>
        /// Internal.
        /// </summary>
        /// <param name="bodyHtml"></param>
        /// <param name="bodyPlain"></param>
        /// <param name="authorName"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public string QuoteBodyHtml(string bodyHtml, string bodyPlain, string authorName, DateTime timeStamp)
        {
            // A missing HTML body falls back to HTML built from the plain text, so a plain-only
            // message can still be quoted.
            if (bodyHtml == null || bodyHtml.Length < 1)
                bodyHtml = SolriVan.Shared.Message.CreateHtmlBody(bodyPlain);

            // Two leading line breaks leave room above the quoted text for the agent's reply.
            return "<br/><br/>" + SolriVan.Shared.Message.QuoteBodyHtml(bodyHtml, authorName, timeStamp.ToString());
        }

        #endregion

        #region ActionPanel methods

        public string GetAnswerTextAreaID()
        {
            return bodyHtml.ID;
        }

        public string GetSegmentID()
        {
            return p.GetSegmentID(this);
        }

        public void SegmentChanged()
        {
            panelStockResponses.Reset();
        }

        public InteractionProperties GetProperties()
        {
            return interactionProperties;
        }

        /// <summary>
        /// Returns false when the container does not implement IPreview.
        /// </summary>
        private bool ShowPreview(MessageAction action) =>
            previewImpl != null && previewImpl.ShowPreview(action);

        /// <summary>
        /// Subclasses override this to supply the final text. The tab handlers call it with false
        /// for plain text and true for HTML.
        /// </summary>
        public virtual string GetPreview(bool isHtmlNotPlain) => "-- No Preview Available --";

        #endregion

        #region Draft/Preview pane methods

        public string GetBodyID() => bodyHtml.ID;

        private void PaneDraft_Click()
        {
            // Setting previewPane only picks which tab RenderBody draws; Update then refreshes the
            // panel.
            state.previewPane = PreviewType.Draft;
            Update();
        }

        private void PanePlain_Click()
        {
            state.previewPane = PreviewType.Plain;
            // The plain-text preview is HTML-encoded before being placed into the hidden field.
            // The HTML preview below is stored as returned by GetPreview.
            bodyPreview.Set(HttpUtility.HtmlEncode(GetPreview(false)));
            Update();
        }

        private void PaneHtml_Click()
        {
            state.previewPane = PreviewType.Html;
            bodyPreview.Set(GetPreview(true));
            Update();
        }

        /// <summary>
        /// Resets the state to show the Draft tab when switching between threads
        /// </summary>
        public void PreviewOff()
        {
            state.previewPane = PreviewType.Draft;
        }

        #endregion

        public abstract void RenderMenus(ref StringBuilder html);
    }

    #endregion
}
