/*
 * Edits a find-answers entry as a question and answer pair by reusing the message action panel. It
 * hides the From, To, CC and BCC rows, shows the subject, presents the inherited body editor as
 * the question and the notes editor as the answer, and adds a Save button and a Public check box.
 * ShowMessage loads a result into these fields, and GetDetails copies them back into a
 * FindAnswersSetDetails. The container supplies the topic ID and performs the save.
 */
using SampleProxy.iService;
using System.Text;

namespace SolriVan.iService.WebApp.PageObject.FindAnswers {
    public class AnswerEdit : SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction {
        public interface IContainer : SolriVan.iService.WebApp.PageObject.MessageQueue.MessageAction.IContainer {
            string GetTopicID(AnswerEdit panel);
            void Save_Click(AnswerEdit panel);
        }

        protected AnswerEdit.IContainer container;

        protected CheckBox isPublic;

        protected Button save;

        public AnswerEdit(string ID, PageCommon Page, AnswerEdit.IContainer container) : base(ID, Page, container) {
            this.container = container;
            isNoteRte = true;
        }

        public override void ClearFields() {
            base.ClearFields();
            isPublic.Set(false);
        }

        /// <summary>
        /// The Save button and the Public check box are created only here, so ClearFields,
        /// RenderMenus, ShowMessage and GetDetails all need Page_Load to have run first or they
        /// meet null fields.
        /// </summary>
        public override void Page_Load() {
            base.Page_Load();
            save = new Button(ID + "Save", this, "Save", "save-no-menu-button", "Save", new EventFunc(Save_Click));
            isPublic = new CheckBox(ID + "IsPublic", this, false, "Public");
        }

        public override void RenderMenus(ref StringBuilder html) {
            AppendLine(html, "    <div class=\"menu\">");
            FormatLine(html, "        <div class=\"root public\">");
            FormatLine(html, "            {0}", save.HtmlImage(true));
            AppendLine(html, "        </div>");
            AppendLine(html, "    </div>");
            AppendLine(html, "    <div class=\"options\">");
            FormatLine(html, "        {0}", isPublic.Html(true));
            AppendLine(html, "    </div>");
        }

        protected override bool ShouldShowBCC() {
            return false;
        }

        protected override bool ShouldShowCC() {
            return false;
        }

        protected override bool ShouldShowTo() {
            return false;
        }

        protected override bool ShouldShowFrom() {
            return false;
        }

        /// <summary>
        /// Writes a label cell and a data cell for the subject, with no row tags of its own.
        /// </summary>
        protected override void RenderSubject(ref StringBuilder html) {
            FormatLine(html, "            {0}", RenderHeaderLineLabel("Subject:"));
            FormatLine(html, "            <td class=\"data\">{0}</td>", subject.Html(true));
        }

        /// <summary>
        /// The inherited bodyHtml editor holds the question and the notes editor holds the answer,
        /// which matches how GetDetails maps them to questionText and answerText.
        /// </summary>
        protected override void RenderBody(ref StringBuilder html) {
            AppendLine(html, "    <div class=\"body\">");
            FormatLine(html, "        Question:<br /><div class=\"no-preview\">{0}</div>", bodyHtml.HtmlEditor(true));
            AppendLine(html, "    </div>");
            AppendLine(html, "    <div class=\"body\">");
            FormatLine(html, "        Answer:<br /><div class=\"no-preview\">{0}</div>", notes.HtmlEditor(true));
            AppendLine(html, "    </div>");
        }

        public override void ShowMessage(FindAnswersGetDetailsResult message) {
            base.ShowMessage(message);
            isPublic.Set(message.isPublic);
        }

        /// <summary>
        /// The container performs the save, and Update then redraws the panel with whatever state
        /// the save left.
        /// </summary>
        void Save_Click() { container.Save_Click(this); Update(); }
        void IsHtml_Check() { Update(); }
        
        /// <summary>
        /// Copies the current field values into the request. UploadAttachments gets the same
        /// details object, so it can add to it before the public flag, the container's topic ID and
        /// the shared submit magic are set.
        /// </summary>
        internal void GetDetails(FindAnswersSetDetails details) {
            details.subject = subject.Get();
            details.questionText = bodyHtml.Get();
            details.answerText = notes.Get();
            UploadAttachments(details);
            details.isPublic = isPublic.Get();
            details.topicID = container.GetTopicID(this);
            details.magic = state.submitMagic;
         }
    }
}
