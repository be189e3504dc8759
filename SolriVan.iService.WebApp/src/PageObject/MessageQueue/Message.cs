/*
 * Shows one queued message as a property panel (MessageInfo) beside a reply editor (MessageAnswer)
 * with a variable picker, and acts as the container both children call back into. Page_Load
 * restores the cached message details and attachments from view state and creates the children.
 * Page_LoadComplete then loads the message if none is cached and places the children into the two
 * spots. Clearing state.message in SelectedInteractionChanged, AnswerReset or NewMessage makes the
 * next LoadMessage fetch the details again from the server. Sending a reply restores inline image
 * references, cleans the HTML and submits it for the interaction the host has selected.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SampleProxy.iService;
using SolriVan.iService.WebApp.PageObject.CustomerInfo;

namespace SolriVan.iService.WebApp.PageObject.MessageQueue {
    public class Message : PageObjectComplex, MessageInfo.IContainer, MessageAnswer.IContainer, MessageAction.IContainer, MessageAction.IPreview {
        private ViewStateVar<ViewState> viewState;
        public ViewState state;
        private IContainer container;
        private VariablePicker variablePicker;
        private MessageInfo messageInfo;
        private MessageAnswer answer;

        public override PageObject GetContainer() { return container as PageObject; }
        public Message(string ID, PageCommon Page, IContainer container) : base(ID, Page, 2) 
        { this.container = container; }

        public override void Page_Load() {
            base.Page_Load();
            // The state is written back right after it is read, so view state holds an entry under
            // this ID even on a first request.
            viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
            state = Sample.Pointer.KeepNotNull(viewState.Get());
            viewState.Set(state);
            // The children are created and loaded before the picker, because the picker is built
            // with the answer's body ID.
            messageInfo = new MessageInfo(ID + "_Info", Page, this);
            answer = new MessageAnswer(ID + "_Answer", Page, this);
            messageInfo.Page_Load();
            answer.Page_Load();
            // The variable kinds are combined as flags; the picker is tied to the answer body
            // through answer.GetBodyID().
            variablePicker = new VariablePicker(ID + "Variables", this, VariablePicker.VariableKind.Contact | VariablePicker.VariableKind.Answer | VariablePicker.VariableKind.Links | VariablePicker.VariableKind.Time, default(VariablePicker.FormKind), true, answer.GetBodyID());
            variablePicker.showUnsubscribeLinks = false;
            variablePicker.showVariablesFirst = false;
        }

        public void Page_LoadComplete() {
            // Runs first, so the children already have the message data when they are shown and
            // their own LoadComplete steps run; the answer goes into spot 0 and the info into spot
            // 1.
            LoadMessage();
            messageInfo.Show(IsVisible(), spot[1].Controls);
            answer.Show(IsVisible(), spot[0].Controls);
            answer.Page_LoadComplete();
            messageInfo.Page_LoadComplete();
        }
        public void LoadMessage() {
            // The server is queried only when no message is cached, so a postback for the same
            // message reuses state.message.
            if (state.message == null) {
                string messageID = Sample.Pointer.KeepNotNull(container.SelectedInteractionID());
                GetMessage(messageID);
            }
        }
        public void Page_Render() {
            if (!IsVisible()) return;
            StringBuilder p = new StringBuilder();
            AppendLine(p, "<div class=\"answer-background\">");
            AppendLine(p, "    <table class=\"answer-layout\"><tr>");
            AppendLine(p, "        <td class=\"answer-layout answer-left\">");
            AppendLine(p, "            <div class=\"answer-left-content\">");
            WriteHtml(ref p);
            AppendLine(p, "            </div>");
            AppendLine(p, "        </td><td class=\"answer-layout answer-right\">");
            AppendLine(p, "            <table class=\"titled-block\">");
            AppendLine(p, "                <tr><td class=\"titled-block-border titled-block-td\"></td></tr>");
            AppendLine(p, "                <tr><td class=\"titled-block-title titled-block-td\"><div class=\"title\"><p>Message Properties</p><div class=\"icon sprite\"></div></div></td></tr>");
            AppendLine(p, "            </table>");
            AppendLine(p, "            <div class=\"answer-right-content\">");
            WriteHtml(ref p);
            AppendLine(p, "            </div>");
            variablePicker.Html(p);
            AppendLine(p, "        </td>");
            AppendLine(p, "    </tr></table>");
            AppendLine(p, "</div>");
            WriteHtml(ref p);
            // The children render after the two-column layout markup has been written.
            messageInfo.Page_Render();
            answer.Page_Render();
        }
        private void GetMessage(string messageID) {
            // An empty ID means no message is selected; the picker's segment is cleared and
            // nothing is fetched.
            if (messageID.Length < 1) {
                variablePicker.SetSegment(null);
                return;
            }
            MessageQueueGetDetailsResult message = null;
            string messageText = null;
            // Fills both message and messageText by reference; messageText is used here only to
            // derive the attachment list below.
            MessageAnswer.MessageQueueGetDetails(Page, messageID, answer, messageInfo, ref message, ref messageText);
            state.message = message = Sample.Pointer.KeepNotNull(message);
            // The attachment list is computed once from the message attachments and text and
            // cached with the message in state.
            state.attachments = RemoveInlineImageAttachments(message.attachment, messageText);
            // The picker's segment follows the loaded message.
            variablePicker.SetSegment(message.segmentID);
        }
        public void SelectedInteractionChanged(MessageAction panel) { 
            // Dropping the cached message forces LoadMessage to fetch fresh details before the
            // host is told of the edit.
            state.message = null;
            container.SelectedInteractionEdited();
        }
        public void ActionDone(MessageAction panel) { container.SelectedInteractionGone(); }
        public void AnswerReset(MessageAction panel) { state.message = null; }
        // MessageInfo.IContainer implementation.
        public string SelectedInteractionID(MessageInfo messageInfo) { return container.SelectedInteractionID(); }
        /// <summary>
        /// These members return null, so no reference number, topic, operator or addresses come
        /// from this container.
        /// </summary>
        public string GetReferenceNumber(MessageInfo messageInfo) { return null; }
        /// <summary>
        /// Reads the cached message, so it relies on LoadMessage having run earlier in the request.
        /// </summary>
        public string QuestionStatus(MessageAction panel) { return Sample.Pointer.KeepNotNull(state.message).status; }
        public AttachmentList[] GetAttachments(MessageInfo messageInfo) { return Sample.Pointer.KeepNotNull(state.attachments); }
        public string SelectedCustomerID() { return Sample.Pointer.KeepNotNull(Sample.Pointer.KeepNotNull(state.message).customerID); }
        public string GetInteractionSegment(MessageInfo messageInfo) { return Sample.Pointer.KeepNotNull(Sample.Pointer.KeepNotNull(state.message).segmentName); }
        public string GetInteractionTopic(MessageInfo messageInfo) { return null; }
        public string GetInteractionTopicID(MessageInfo messageInfo) { return null; }
        public string GetInteractionOperator(MessageInfo messageInfo) { return null; }
        public string GetInteractionStatus(MessageInfo messageInfo) { return Sample.Pointer.KeepNotNull(state.message).status.ToString(); }
        public string GetAddressFrom(MessageInfo messageInfo) { return null; }
        public string GetAddressTo(MessageInfo messageInfo) { return null; }
        public string GetAddressCC(MessageInfo messageInfo) { return null; }
        public string GetAddressBCC(MessageInfo messageInfo) { return null; }
        // MessageAction.IContainer implementation.
        public AgentsList[] GetReassignAgents(MessageAction panel) {
            // Agents are queried for whatever interaction the host currently has selected.
            return Page.proxy.MessageQueueGetAgents(container.SelectedInteractionID());
        }
        public AutoResponsesList[] GetNotifications(MessageAction panel) {
            // Only auto responses of type SecureMessageNotification for the selected interaction
            // are requested.
            return Page.proxy.AutoResponsesFiltered(Proxy.AutoResponsesFilter(Util.Strings("SecureMessageNotification"), null, null, container.SelectedInteractionID(), false));
        }
        public string GetTopicID(MessageAction panel) { return Sample.Pointer.KeepNotNull(state.message).topicID; }
        public string GetReCC(MessageAction panel) { return Sample.Pointer.KeepNotNull(state.message).reCC; }
        public string GetSegmentID(MessageAction panel) { return Sample.Pointer.KeepNotNull(state.message).segmentID; }
        // MessageAnswer.IContainer implementation:
        public MessageQueueAnswer CreateAnswer(MessageAction panel) {
            // Thread and message properties are assembled from the same MessageInfo with the keys
            // R and A; AssembleAnswerValues uses B.
            return new MessageQueueAnswer { threadProperty = messageInfo.AssembleValues("R"), messageProperty = messageInfo.AssembleValues("A"), isMassUpdate = false };
        }
        public BoolWithErrorsResult SendAnswer(MessageQueueAnswer answer, MessageAction panel) {
            // Restore inline image references that were hidden to prevent IS to upload inline images as attachments.
            List<string> attachments = new List<string>(answer.attachments);
            // Only the response-attachment call below gets the attachments list, so only that call
            // can change the list written back into answer.attachments.
            answer.bodyHtml = RestoreInlineImageReferences(answer.bodyHtml, Sample.Pointer.KeepNotNull(state.message).attachment, null);
            answer.bodyHtml = RestoreInlineImageReferences(answer.bodyHtml, Sample.Pointer.KeepNotNull(state.message).responseAttachment, attachments);
            answer.attachments = attachments.ToArray();
            // Cleaned after the image references are restored, so the restored markup is cleaned
            // too.
            answer.bodyHtml = SolriVan.String.Clean(answer.bodyHtml);
            BoolWithErrorsResult result = Page.proxy.MessageQueueAnswerMyQueue(container.SelectedInteractionID(), answer);
            // Errors are shown to the user before the result is returned to the calling panel.
            Page.ShowErrors(result.errors);
            return result;
        }
        public bool ShowPropertyGroupHeader() { return true; }
        public SetProperty[] AssembleAnswerValues(MessageAction panel) { return messageInfo.AssembleValues("B"); }
        public bool ShowPreview(MessageAction action) { return true; }
        public bool ShowStockResponses() { return false; }
        public void NewMessage() {
            // Turns off the answer preview and drops the cached message so the next load fetches
            // again.
            answer.PreviewOff();
            state.message = null;
        }
        /// <summary>
        /// Implemented by the host that owns the selected interaction and is told when it is edited
        /// or gone.
        /// </summary>
        public interface IContainer {
            string SelectedInteractionID();
            void SelectedInteractionGone();
            void SelectedInteractionEdited();
        }
        /// <summary>
        /// Marked serializable so it can be kept in view state through viewState across requests.
        /// </summary>
        [Serializable]
        public class ViewState {
            public MessageQueueGetDetailsResult message;
            public AttachmentList[] attachments;
        }
    }
}
