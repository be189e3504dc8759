/*
 * Lists pending outgoing SMTP messages one page at a time and lets an admin choose a message,
 * delay it by an hour or a day, or remove it after a confirm step. The page of results, the page
 * count and a "last processed" text are kept in a serializable ViewState object held through
 * viewState. A null data field means the results must be fetched again, which GetResults does
 * during Page_LoadComplete. Paging and the Modify links raise ajax events: "Page_<n>" goes to
 * Page_Click through PageLinks, and "Modify_<id>" goes through InvokeCallback. Button handlers
 * change the selected message in the state or call the proxy, then call Update.
 */
namespace SolriVan.iService.WebApp.PageObject.Admin {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web;
    using SampleProxy.iService;
    using SolriVan.Shared;
    using Sample;

    public class SmtpOutPending : PageObjectDynamic {
        public interface IContainer {
            string MakeURL(List<object> arguments);
        }

        IContainer container;
        /// <summary>
        /// Holds the ViewState between requests. The state field below is the object last passed to
        /// its Set, and the handlers change it in place.
        /// </summary>
        ViewStateVar<ViewState> viewState;
        ViewState state;
        /// <summary>
        /// Comes from the constructor and serves as both the page size and the divisor for
        /// pageCount.
        /// </summary>
        int numResultsPerPage;
        public PageLinks resultPageLinks;
        public Button delayDay;
        public Button delayHour;
        public Button remove;
        public Button removeCancel;

        public SmtpOutPending(string ID,
                              PageCommon Page, int numResultsPerPage, IContainer container) : base(ID, Page) {
            this.container = container;
            this.numResultsPerPage = numResultsPerPage;
        }

        public override void Page_Load() {
            base.Page_Load();

            viewState = new ViewStateVar<ViewState>(ID + "State", null, Page);
            // Writing the state straight back means every later handler in this request works on
            // the one object that viewState holds.
            state = viewState.Get().KeepNotNull();
            viewState.Set(state);

            // The "Page_" prefix matches the event string that MakeURL builds, so page links reach
            // Page_Click.
            resultPageLinks = new PageLinks(ID + "PageLinks", this, "page", null, "Page_", Page_Click);

            // The four action buttons are created on every load so their click events can be
            // handled on postback.
            delayDay = new Button(ID + "DelayDay", this, "Delay 1 Day", "delay-day", "DelayDay", DelayDay_Click);
            delayHour = new Button(ID + "DelayHour", this, "Delay 1 Hour", "delay-hour", "DelayHour", DelayHour_Click);
            remove = new Button(ID + "Remove", this, "Remove Permanently", "remove", "Remove", Remove_Click);
            removeCancel = new Button(ID + "RemoveCancel", this, "Don't Remove", "remove-cancel", "RemoveCancel", RemoveCancel_Click);

            // Cached messages get their Page_Load call again when the saved data is reused rather
            // than fetched.
            state.data.KeepNotNull().Page_Load(this);
        }

        public void Page_LoadComplete() {
            // A fetch happens only while visible and with no cached data. Data is cleared by
            // Page_Click, ClearData or a successful removal.
            if (IsVisible() && state.data == null) {
                GetResults();
            }

            base.Page_LoadComplete();
        }

        public void GetResults() {
            // The proxy is given pageNumber - 1, so page 1 asks for index 0.
            var results = Page.proxy.SmtpOutPending(numResultsPerPage, resultPageLinks.pageNumber.Get() - 1);
            results = results.KeepNotNull();
            results.message = results.message.KeepNotNull();

            // This is ceiling division. For example, 250 results at 100 a page gives (250 + 99) /
            // 100 = 3 pages, 200 gives 2 and 0 gives 0.
            state.pageCount = (results.resultCount + numResultsPerPage - 1) / numResultsPerPage;
            state.resultCount = results.resultCount;
            if (results.lastProcessing.HasValue) {
                var timeSince = Time.CurrentTime() - results.lastProcessing.Value;

                if (timeSince.TotalSeconds == 1) {
                    state.timeSinceLast = "1 second ago.";
                } else if (timeSince.TotalSeconds < 60) {
                    // The cast truncates, so 45.7 seconds shows "45 seconds ago."
                    state.timeSinceLast = $"{(int)timeSince.TotalSeconds} seconds ago.";
                } else if (timeSince.TotalMinutes == 1) {
                    state.timeSinceLast = "1 minute ago.";
                } else if (timeSince.TotalMinutes < 60) {
                    // Anything of 60 seconds or more falls through to here. For example, 150
                    // seconds gives a TotalMinutes of 2.5 and shows "2 minutes ago."
                    state.timeSinceLast = $"{(int)timeSince.TotalMinutes} minutes ago.";
                } else if ((timeSince.TotalHours) < 24) {
                    // The added term is TotalMinutes minus TotalHours * 60, divided by 60, which
                    // is zero but for rounding. The shown value is therefore TotalHours to one
                    // decimal, so 90 minutes shows "1.5 hours ago."
                    state.timeSinceLast = string.Format("{0:0.0} hours ago.  Contact administrator.",
                                                        timeSince.TotalHours + (timeSince.TotalMinutes - timeSince.TotalHours * 60) / 60);
                } else {
                    // The same reasoning as for hours applies here, so 36 hours shows "1.5 days
                    // ago."
                    state.timeSinceLast = string.Format("{0:0.0} days ago.  Contact administrator.",
                                                        timeSince.TotalDays + (timeSince.TotalHours - timeSince.TotalDays * 24) / 24);
                }
            } else {
                state.timeSinceLast = "SMTP processing has never been done.  Contact administrator.";
            }

            var messages = new List<Data.Message>();
            foreach (var msg in results.message) {
                // Each proxy row is wrapped in a Message, whose constructor replaces null strings
                // so rendering can call methods on them.
                var item = new Data.Message(msg);
                item.Page_Load(this);
                messages.Add(item);
            }

            // Existing Data is reused if present, so only the message list is replaced.
            var data = state.data.KeepNotNull();
            data.messages = messages.ToArray();

            // Once data is set, HaveData returns true and the next LoadComplete does no further
            // fetch.
            state.data = data;
        }

        public void Page_Render() {
            if (!IsVisible()) {
                return;
            }
            StringBuilder output = new StringBuilder();
            output.AppendLine("<div class=\"smtpout-search-results\">");
            // With no data the panel renders only its empty outer div.
            if (state.data != null) {
                output.FormatLine("    <div class=\"time-since-last\">SMTP Out processing last done: {0}</div>", state.timeSinceLast);
                output.FormatLine("    {0}", resultPageLinks.Html(state.pageCount, MakeURL));
                output.AppendLine("    <table class=\"messages\">");
                output.AppendLine("        <tr class=\"header\">");
                output.FormatLine("            <td class=\"intend-date left\">Intended First Attempt</td>");
                output.FormatLine("            <td class=\"date\">Next Attempt Time</td>");
                output.FormatLine("            <td class=\"message-id\">Message ID</td>");
                output.FormatLine("            <td class=\"ref-id\">Interaction ID</td>");
                output.FormatLine("            <td class=\"to\">To</td>");
                output.FormatLine("            <td class=\"subject\">Subject</td>");
                output.FormatLine("            <td class=\"errors\">Errors</td>");
                output.FormatLine("            <td class=\"action right\">&nbsp;</td>");
                output.AppendLine("        </tr>");
                if ((state.data != null) && (state.data.messages.Length > 0)) {
                    // Rows alternate their class starting with "odd", and the action row under a
                    // message takes that message's class.
                    var even = false;
                    foreach (var msg in state.data.messages) {
                        output.AppendLine("        <tr class=\"message\">");
                        var evenStr = (even ? "even" : "odd");
                        // A missing intended time shows "Pre-5.7", and a missing next-attempt time
                        // shows "Immediately".
                        output.FormatLine("            <td class=\"intend-date left {1}\">{0}</td>", (msg.message.intended.HasValue ? msg.message.intended.Value.ToString() : "Pre-5.7"), evenStr);
                        output.FormatLine("            <td class=\"date {1}\">{0}</td>", (msg.message.when.HasValue ? msg.message.when.Value.ToString() : "Immediately"), evenStr);
                        output.FormatLine("            <td class=\"message-id {1}\">{0}</td>", msg.message.messageID, evenStr);
                        output.FormatLine("            <td class=\"ref-id {1}\">{0}</td>", msg.message.interactionID, evenStr);
                        output.FormatLine("            <td class=\"to {1}\"><a target=\"_blank\" href=\"customer-info#/contact/{2}/summary\">{0}</a></td>", msg.message.to.HtmlEncodeInsertSpaces(), evenStr, msg.message.contactID);
                        output.FormatLine("            <td class=\"subject {1}\">{0}</td>", msg.message.subject.HtmlEncodeInsertSpaces(), evenStr);
                        output.FormatLine("            <td class=\"errors {1}\">{0}</td>", msg.message.numberErrors > 0 ? msg.message.numberErrors.ToString() : "--", evenStr);
                        // The link raises the event "Modify_" + messageID, which InvokeCallback
                        // turns into Modify_Click.
                        output.FormatLine("            <td class=\"action right {0}\">{1}</td>", evenStr, Button.HtmlLink(true, true, "Modify", "modify", PanelID, ID, "Modify_" + msg.message.messageID));
                        output.AppendLine("        </tr>");

                        // This is a reference comparison. It matches because FindMessage returns
                        // an element of this same messages array.
                        if (msg == state.data.actionMessage) {
                            output.FormatLine("        <tr class=\"actions\"><td class=\"actions {0} left right\" colspan=\"7\">", evenStr);
                            // The confirm step shows the Remove and Don't Remove buttons.
                            // Otherwise the two delay links and the first Remove link are shown.
                            if (state.data.isRemoving) {
                                output.FormatLine("            This message will never be sent.<br />{0} {1}",
                                                  remove.HtmlAjax(true), removeCancel.HtmlAjax(true));
                            } else {
                                output.FormatLine("            {0} -- {1} -- {2}", 
                                                  delayHour.HtmlLinkAjax(true), delayDay.HtmlLinkAjax(true), remove.HtmlLinkAjax(true));
                            }

                            output.FormatLine("        </td></tr>");
                        }
                        even = !even;
                    }
                } else {
                    // A colspan of 8 covers all eight header columns.
                    output.FormatLine("        <tr class=\"message\">{0}<td colspan=\"8\" class=\"message left odd name right\">No Pending SMTP Messages</td></tr>", "");
                }
                output.AppendLine("    </table>");
            }
            output.AppendLine("</div>");
            WriteHtml(ref output);
        }

        void Page_Click(int pageNumber) {
            // Clearing the data makes Page_LoadComplete fetch again, and GetResults reads the page
            // from resultPageLinks.pageNumber rather than from this argument.
            state.data = null;
            Update();
        }

        public string MakeURL(PageLinks pageLinks, int resultPageNumber, string eventString) {
            // Builds a javascript link that raises an ajax event such as "Page_3" for page 3 on
            // this panel.
            return string.Format("javascript:{0};", Javascript.AjaxToObj(PanelID, ID, "Page_" + resultPageNumber));
        }

        internal bool HaveData() {
            return state.data != null;
        }

        internal Data GetData() {
            // Gives back the cached data or, when there is none, whatever KeepNotNull returns for
            // a null Data.
            return state.data.KeepNotNull();
        }

        internal void ClearData() {
            state.data = null;
        }

        [Serializable]
        public class Data {
            [Serializable]
            public class Message {
                public SmtpOutList message;

                public Message(SmtpOutList message) {
                    this.message = message;
                    // Nulls are replaced on the proxy's own SmtpOutList object, which this Message
                    // also keeps.
                    message.contactID = message.contactID.KeepNotNull();
                    message.interactionID = message.interactionID.KeepNotNull();
                    message.messageID = message.messageID.KeepNotNull();
                    message.subject = message.subject.KeepNotNull();
                    message.to = message.to.KeepNotNull();
                }

                public void Page_Load(SmtpOutPending owner) { }
            }

            public Message[] messages;
            /// <summary>
            /// actionMessage is the message chosen with Modify. isRemoving marks that the first
            /// Remove click was made and confirmation is awaited.
            /// </summary>
            public Message actionMessage;
            public bool isRemoving;

            public void Page_Load(SmtpOutPending owner) {
                foreach (var msg in messages.KeepNotNull())
                    msg.Page_Load(owner);
            }
        }

        [Serializable]
        class ViewState {
            public Data data;
            public string timeSinceLast;
            public int pageCount;
            public int resultCount;

            public ViewState() {
            }
        }

        public void AddOptions(List<string> options, params object[] arguments) {
        }

        public override void InvokeCallback(string eventString) {
            base.InvokeCallback(eventString);

            // The base handler runs first, and only "Modify_" events are handled here. For
            // example, "Modify_abc" selects the message with ID "abc".
            if (eventString.StartsWith("Modify_")) {
                var messageID = eventString.Substring("Modify_".Length);
                Modify_Click(messageID);
            }
        }

        public void Modify_Click(string messageID) {
            var msg = FindMessage(messageID);
            // An ID that is not in the current page is ignored, and no Update follows.
            if (msg == null) {
                return;
            }

            state.data.actionMessage = msg;
            // Choosing a message drops any pending remove confirmation.
            state.data.isRemoving = false;
        }

        public void DelayDay_Click() {
            // 60 * 24 is 1440 minutes.
            Delay(60 * 24);
        }

        public void DelayHour_Click() {
            Delay(60);
        }

        void Delay(int minutes) {
            var data = state.data.KeepNotNull();

            // With no selected message nothing is done, not even Update.
            if (data.actionMessage == null) {
                return;
            }
            var results = Page.proxy.SmtpOutDelay(data.actionMessage.message.messageID, minutes);
            if (!results.success) {
                Page.ShowErrors(results.errors); 
            } else {
                // On success the row's next-attempt time is updated in place, so the page shows it
                // without fetching again.
                data.actionMessage.message.when = results.sendTime;
            }
            Update();
        }

        public void Remove_Click() {
            var data = state.data.KeepNotNull();

            if (data.actionMessage == null) {
                return;
            }
            // Removal takes two clicks. The first only sets isRemoving to show the confirm row,
            // and the second calls the proxy.
            if (!data.isRemoving) {
                data.isRemoving = true;
            } else {
                var results = Page.proxy.SmtpOutRemove(data.actionMessage.message.messageID);
                if (results.success) {
                    // A fresh ViewState has null data, so the list is fetched again and the
                    // selection is cleared.
                    state = new ViewState();
                    viewState.Set(state);
                } else {
                    Page.ShowErrors(results.errors);
                }
            }
            Update();
        }

        public void RemoveCancel_Click() {
            var data = state.data.KeepNotNull();
            if (data.actionMessage == null) {
                return;
            }
            // Only the confirm step is cancelled, and the message stays selected.
            data.isRemoving = false;
            Update();
        }

        Data.Message FindMessage(string messageID) {
            // IDs are matched with Comp over the cached messages, and null is returned when none
            // match.
            foreach (var msg in state.data.KeepNotNull().messages.KeepNotNull()) {
                if (messageID.Comp(msg.message.messageID)) {
                    return msg;
                }
            }
            return null;
        }
    }
}
