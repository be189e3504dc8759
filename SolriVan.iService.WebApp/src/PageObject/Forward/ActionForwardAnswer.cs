/*
 * A message-queue action panel that forwards an answer to a customer by email. On menu load it
 * gives a logged-in user default recipient emails, and it renders only a Submit button, placed
 * after the fields. On click it copies the panel's fields into a new answer marked
 * send-and-resolve, submits it through the container and shows any errors. On success it clears
 * the fields and reports to the container that the action is done.
 */
using System.Text;

namespace SolriVan.iService.WebApp.PageObject.Forward
{
    using SampleProxy = SampleProxy.iService;
    public class ActionForwardAnswer : MessageQueue.MessageAction
    {
        protected IContainer        container;
        protected Button            submitAnswer;


        public ActionForwardAnswer(string ID, PageCommon Page, IContainer container) : base(ID, Page, container)
        {
            this.container  = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();
            
            submitAnswer = new Button(ID + "Submit", this, "Submit Answer", "submit-button", "Submit", Submit_Click);
        }

        public override void LoadComplete_Menu()
        {
            // Defaults are applied only while the recipient field is empty, so a choice the user
            // already made is not overwritten on later requests.
            if(Page.loggedIn.isLoggedIn && to.Get() == null)
            {
                to.SetData(MyAccount.Main.GetCustomerEmails(Page), new[] { Page.loggedIn.contactID });
                to.EnsureSomethingSelected();
            }
            base.LoadComplete_Menu();
        }
        
        public override void RenderMenus(ref StringBuilder html)
        {
            AppendLine(html, "    <div class=\"menu\">");
            FormatLine(html, "        <div class=\"root private\">");
            FormatLine(html, "            {0}", submitAnswer.HtmlPost());
            AppendLine(html, "        </div>");
            AppendLine(html, "    </div>");
        }
        /// <summary>
        /// BCC and From fields are hidden for this action.
        /// </summary>
        protected override bool ShouldShowBCC()
        {
            return false;
        }
        protected override bool ShouldShowFrom()
        {
            return false;
        }
        /// <summary>
        /// True places the menu with the Submit button after the message fields.
        /// </summary>
        protected override bool ShowMenusAtEnd()
        {
            return true;
        }
        void Submit_Click()
        {
            var                     answer              = container.CreateAnswer();
            answer.isMassUpdate                         = false;
            // Attachments are uploaded into the answer before the remaining fields are copied and
            // it is submitted.
            UploadAttachments(answer);
            answer.bodyHtml                             = bodyHtml.Get();
            answer.note                                 = notes.Get();
            answer.subject                              = subject.Get();
            answer.destEmail                            = to.Selected();
            answer.action                               = SampleProxy.MessageQueueAnswerAction.SEND_RESOLVE;
            answer.answerProperty                       = container.AssembleAnswerValues(this);
            SampleProxy.BoolWithErrorsResult    results = container.SubmitAnswer(answer);
            // Errors are shown on every attempt, but fields are cleared only on success, so a
            // failed submit keeps what the user typed.
            Page.ShowErrors(results.errors);
            if (results.success)
            {
                ClearFields();
                container.ActionDone(this);
            }
        }
        /// <summary>
        /// Supplied by the hosting page: creates the answer object, builds its extra property
        /// values from this panel, submits it and is told when the action is finished.
        /// </summary>
        public interface IContainer : MessageQueue.MessageAction.IContainer
        {
            SampleProxy.MessageQueueAnswer      CreateAnswer();
            SampleProxy.BoolWithErrorsResult    SubmitAnswer(SampleProxy.MessageQueueAnswer answer);
            void                                ActionDone(MessageQueue.MessageAction panel);
            SampleProxy.SetProperty[]           AssembleAnswerValues(MessageQueue.MessageAction panel);
        }
    }
}
