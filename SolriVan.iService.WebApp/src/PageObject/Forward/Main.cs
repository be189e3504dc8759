/*
 * Serves the page on which an outside helper answers a forwarded message identified by a GUID. On
 * load-complete the GUID is taken from the "id" request parameter, the message details are fetched
 * once through the proxy and kept in view state, and an answer panel and a message info panel are
 * shown. An unknown GUID clears both the details and the GUID. Rendering picks one of three
 * states: a thank-you after sending, a not-found notice when no GUID is held, or the answer
 * layout, which adds identity fields for visitors who are not logged in. The panels call back
 * through the container interfaces to read message data, build the answer and submit it with the
 * visitor's email and name.
 */
using SampleProxy.iService;
using System;
using System.Text;
using SolriVan.iService.WebApp.PageObject.MessageQueue;
using Sample;
using SolriVan.iService.WebApp.PageObject.FindAnswers;

namespace SolriVan.iService.WebApp.PageObject.Forward {
    public partial class Main : PageObjectDynamic, ActionForwardAnswer.IContainer, MessageAction.IContainer, MessageInfo.IContainer, MessageInfo.IForwardExternal {
        /// <summary>
        /// Name of the request parameter that Page_LoadComplete reads to find the message GUID.
        /// </summary>
        public static readonly string parameterID = "id";

        public Main.IContainer container;

        protected TextBox messageGuid;
        protected TextBox agentEmail;
        protected TextBox agentEmailConfirm;
        protected TextBox nameFirst;
        protected TextBox nameLast;

        /// <summary>
        /// Kept in view state so details fetched once survive postbacks; null means nothing is
        /// loaded yet or the GUID was not found.
        /// </summary>
        public ViewStateVar<MessageQueueGetDetailsResult> details;

        /// <summary>
        /// Becomes true in ActionDone; after that, loading is skipped and Page_Render shows only
        /// the thank-you text.
        /// </summary>
        private ViewStateVar<bool> sentAnswer;

        private ActionForwardAnswer answer;
        private MessageInfo messageInfo;

        public Main(string ID, PageCommon Page, Main.IContainer container) : base(ID, Page) {
            this.container = container;
        }

        public override void Page_Load() {
            base.Page_Load();

            // Every view-state variable and control is built here, so Page_LoadComplete,
            // Page_Render and the container callbacks assume Page_Load has already run.
            sentAnswer = new ViewStateVar<bool>(ID+"Sent", false, Page);
            details = new ViewStateVar<MessageQueueGetDetailsResult>(ID + "Details", null, Page);

            messageGuid = new TextBox(ID + "MessageGuid", this, "", "message-guid inputbox");
            agentEmail = new TextBox(ID + "Email", this, "", "email-address inputbox");
            agentEmailConfirm = new TextBox(ID + "EmailConfirm", this, "", "email-address inputbox");
            nameFirst = new TextBox(ID + "NameFirst", this, "", "name-first inputbox");
            nameLast = new TextBox(ID + "NameLast", this, "", "name-last inputbox");

            // Each panel gets this object as its container, which is how it reaches CreateAnswer,
            // SubmitAnswer and the getters below; each also needs its own Page_Load call.
            answer = new ActionForwardAnswer(ID + "_Answer", Page, this);
            messageInfo = new MessageInfo(ID + "_Info", Page, this);

            answer.Page_Load();
            messageInfo.Page_Load();
        }

        public void Page_LoadComplete() {
            if (IsVisible() && !sentAnswer.Get()) {
                // The request value is used only while the text box is empty, so a GUID already
                // held on postback wins over the URL; surrounding spaces are trimmed.
                if (messageGuid.Get().Length < 1 && Page.Request.Params[Main.parameterID] != null) messageGuid.Set(Page.Request.Params[Main.parameterID].Trim());
                // The proxy is called only when no details are cached yet, so later postbacks
                // reuse the view-state copy instead of fetching again.
                if (details.Get() == null && messageGuid.Get().Length > 0) {
                    details.Set(Pointer.KeepNotNull(Page.proxy.ForwardExternalGetDetails(messageGuid.Get())));
                    // Details invalid, identifier GUID not found
                    if (details.Get().interactionID == null) {
                        // Clearing the GUID as well makes Page_Render show the
                        // unrecognized-identifier notice.
                        details.Set(null);
                        messageGuid.Set("");
                    }
                    else {
                        MessageAction.SanitizeDetails(details.Get());
                        // The question properties go under key A and the answer properties under
                        // key B; CreateAnswer later reads back only group A.
                        messageInfo.ShowProperties("A", details.Get().propertyGroup, "Question Properties", false);
                        messageInfo.ShowProperties("B", details.Get().responsePropertyGroup, "Answer Properties", false);
                        string err = null;
                        answer.ShowMessage(details.Get(), ref err);
                    }
                }
                if (details.Get() != null) {
                    AddPlaceholder();
                    answer.Show(true, LastSpot());
                    AddPlaceholder();
                    messageInfo.Show(true, LastSpot());
                }
            }
            // The base and panel load-complete steps run even when the page is hidden or the
            // answer has already been sent.
            base.Page_LoadComplete();
            answer.Page_LoadComplete();
            messageInfo.Page_LoadComplete();
        }


        public void Page_Render() {
            if (!IsVisible()) return;
            StringBuilder html = new StringBuilder();

            AppendLine(html, "<div class=\"main-page forward-external\">");
            // The order of these checks decides the display: a sent answer beats a missing GUID,
            // and the answer layout appears only when a GUID and its details are both held.
            if (sentAnswer.Get() == true) {
                AppendLine(html, "Thank you, your answer has been received.  <br />Your assistance has been greatly appreciated.");
            }
            else if (messageGuid.Get().Length < 1) {
                AppendLine(html, "The specified message identifier is unrecognized or out of date.<br />");
                AppendLine(html, "The message might already have been answered.<br />");
                AppendLine(html, "If you believe this is an error, please check the URL you are attempting to access or contact the iService agent that forwarded you the request for assistance.");
            }
            else if (details.Get() != null) {
                // The identity fields are shown only to visitors who are not logged in, and
                // SubmitAnswer validates them under the same condition.
                if (!Page.loggedIn.isLoggedIn) {
                    AppendLine(html, "Please confirm your information:<br />");
                    FormatLine(html, "Email Address: {0}<br />", agentEmail.Html(true));
                    FormatLine(html, "Email Address: {0}(Confirm)<br />", agentEmailConfirm.Html(true));
                    FormatLine(html, "First Name: {0}(Optional)<br />", nameFirst.Html(true));
                    FormatLine(html, "Last Name: {0}(Optional)<br />", nameLast.Html(true));
                }
                AppendLine(html, "<div class=\"answer-background\">");
                AppendLine(html, "    <table class=\"answer-layout\"><tr>");
                AppendLine(html, "        <td class=\"answer-layout answer-left\">");
                AppendLine(html, "            <div class=\"answer-left-content\">");
                WriteHtml(ref html);
                AppendLine(html, "            </div>");
                AppendLine(html, "        </td><td class=\"answer-layout answer-right\">");
                AppendLine(html, "            <div class=\"answer-right-content\">");
                WriteHtml(ref html);
                AppendLine(html, "            </div>");
                AppendLine(html, "        </td>");
                AppendLine(html, "    </tr></table>");
                AppendLine(html, "</div>");
            }
            AppendLine(html, "</div>");

            WriteHtml(ref html);
            answer.Page_Render();
            messageInfo.Page_Render();
        }

        /// <summary>
        /// A panel calls this when its action finishes; clearing that panel and setting sentAnswer
        /// makes the next render show the thank-you text.
        /// </summary>
        public void ActionDone(MessageAction panel) {
            panel.ClearFields();
            sentAnswer.Set(true);
            Update();
        }

        /// <summary>
        /// Starts the answer from the values of property group A, the question properties set up in
        /// Page_LoadComplete, and marks it as a single update rather than a mass update.
        /// </summary>
        public MessageQueueAnswer CreateAnswer() {
            MessageQueueAnswer answer = new MessageQueueAnswer();
            answer.messageProperty = messageInfo.AssembleValues("A");
            answer.isMassUpdate = false;
            return answer;
        }

        /// <summary>
        /// For visitors who are not logged in, a blank confirmation address, or Compare.Comp
        /// rejecting the two trimmed addresses, returns a result with one error and makes no proxy
        /// call; logged-in users skip both checks.
        /// </summary>
        public BoolWithErrorsResult SubmitAnswer(MessageQueueAnswer answer) {
            if (!Page.loggedIn.isLoggedIn) {
                if (agentEmailConfirm.Get().Trim().Length < 1) {
                    var result = new BoolWithErrorsResult();
                    result.errors = new string[] { "Please enter your email address." };
                    return result;
                }
                if (!Compare.Comp(agentEmail.Get().Trim(), agentEmailConfirm.Get().Trim())) {
                    var result = new BoolWithErrorsResult();
                    result.errors = new string[] { "Please ensure email address is entered correctly." };
                    return result;
                }
            }
            var fei = new ForwardExternalAgentInfo();
            // The address comes from the trimmed confirmation box, while the first and last names
            // are sent as typed.
            fei.emailAddress = agentEmailConfirm.Get().Trim();
            fei.nameFirst = nameFirst.Get();
            fei.nameLast = nameLast.Get();
            return Pointer.KeepNotNull(Page.proxy.ForwardExternalAnswer(messageGuid.Get(), fei, answer));
        }

        public bool ShowPropertyGroupHeader() {
            return false;
        }
        


        /// <summary>
        /// These getters read the cached details for the panels, and the reference number is simply
        /// the interaction ID; the four address getters return null.
        /// </summary>
        public string SelectedInteractionID(MessageInfo messageInfo) { return Pointer.KeepNotNull(details.Get()).interactionID; }
        public string GetReferenceNumber(MessageInfo messageInfo) { return SelectedInteractionID(messageInfo); }
        public AttachmentList[] GetAttachments(MessageInfo messageInfo) { return Pointer.KeepNotNull(details.Get()).attachment; }
        public string GetInteractionSegment(MessageInfo messageInfo) { return Pointer.KeepNotNull(details.Get()).segmentName; }
        public string GetInteractionTopic(MessageInfo messageInfo) { return Pointer.KeepNotNull(details.Get()).topicName; }
        public string GetInteractionTopicID(MessageInfo messageInfo) { return Pointer.KeepNotNull(details.Get()).topicID; }
        public string GetInteractionStatus(MessageInfo messageInfo) { return Pointer.KeepNotNull(details.Get()).status.ToString(); }
        public string GetAddressFrom(MessageInfo messageInfo) { return null; }
        public string GetAddressTo(MessageInfo messageInfo) { return null; }
        public string GetAddressCC(MessageInfo messageInfo) { return null; }
        public string GetAddressBCC(MessageInfo messageInfo) { return null; }
        public string GetSegmentID(MessageAction panel) { return Pointer.KeepNotNull(details.Get()).segmentID; }
        public SetProperty[] AssembleAnswerValues(MessageAction panel) { return panel.GetProperties().AssembleValues(); }

        /// <summary>
        /// Returns the GUID held in the text box, which is empty once an unknown GUID has been
        /// cleared.
        /// </summary>
        public string GetForwardExternalGuid() { return messageGuid.Get(); }
        public bool ShowStockResponses() { return false; }

        public interface IContainer {
        }
    }
}
