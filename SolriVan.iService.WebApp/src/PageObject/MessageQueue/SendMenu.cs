/*
 * Renders the send-options menu: a Leave Open checkbox, a Send Secure button with a notification
 * dropdown, an Expect Reply checkbox and, for users with the Tab.MessageQueue.SuppressRef right, a
 * Suppress Reference Number checkbox. The Send Secure click goes straight to the container. The
 * container also supplies the notification list whenever the dropdown has no data. While Leave
 * Open is checked, Send Secure, the dropdown and Expect Reply are rendered disabled.
 */
using System.Text;
using Sample;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp.PageObject.MessageQueue
{
    public class SendMenu : PageObjectSimple
    {
        public interface IContainer
        {
            void SendSecure_Click();

            AutoResponsesList[] GetSecureSendNotifications();
        }

        private IContainer container;

        public Dropdown<AutoResponsesList>  notifications;
        public Button                       sendSecure;
        public CheckBox                     expectReply;
        public CheckBox                     leaveOpen;
        public CheckBox                     suppressRefNum;
        public bool                         justUpdated;

        public SendMenu(string ID, PageCommon Page, IContainer container) : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();

            this.notifications = new Dropdown<AutoResponsesList>(ID + "Notifications", this, "combo-in-menu", "responseID", "name", PageCommon.clearListAutoResponses);
            // The click handler is the container's own method, so the container must be set before
            // Page_Load runs.
            this.sendSecure = new Button(ID + "SendSecure", this, "Send Secure (with Notification):", null, "SendSecure", new EventFunc(this.container.SendSecure_Click));
            this.expectReply = new CheckBox(ID + "ExpectReply", this, false, "Expect Customer Reply");
            // Leave Open posts back to LeaveOpen_Click, whose Update re-renders the menu with the
            // other options enabled or disabled to match.
            this.leaveOpen = new CheckBox(ID + "LeaveOpen", this, false, "Leave Open", "LeaveOpen", new EventFunc(this.LeaveOpen_Click), true);
            this.suppressRefNum = new CheckBox(ID + "SuppressRefNum", this, false, "Suppress Reference Number");
        }

        public void Page_LoadComplete()
        {
            // The container is asked for notifications only while the dropdown holds no data.
            // EnsureSomethingSelected then picks an entry.
            if (this.notifications.Get() == null)
            {
                AutoResponsesList[] available = Pointer.KeepNotNull(this.container.GetSecureSendNotifications());
                this.notifications.SetData(available, new string[] { });
                this.notifications.EnsureSomethingSelected();
            }
        }

        public void Page_Render()
        {
            if (!this.IsVisible())
            {
                return;
            }

            StringBuilder html = new StringBuilder();

            // With an empty notification list, Send Secure and the dropdown are disabled even when
            // Leave Open is unchecked.
            bool hasNotifications = Pointer.KeepNotNull(this.notifications.Get()).Length > 0;

            PageObject.AppendLine(html, "        <div class=\"item first-item odd\">");
            PageObject.FormatLine(html, "            {0}", this.leaveOpen.Html(true));
            PageObject.AppendLine(html, "        </div>");

            PageObject.AppendLine(html, "        <div class=\"item even\">");
            PageObject.FormatLine(html, "            {0}<br />{1}", this.sendSecure.HtmlLink(hasNotifications && !leaveOpen.Get(), false), this.notifications.Html(hasNotifications && !leaveOpen.Get()));
            PageObject.AppendLine(html, "        </div>");

            PageObject.AppendLine(html, "        <div class=\"item odd\">");
            PageObject.FormatLine(html, "            {0}", this.expectReply.Html(!leaveOpen.Get()));
            PageObject.AppendLine(html, "        </div>");

            if (Page.accessRights.Has("Tab.MessageQueue.SuppressRef"))
            {
                PageObject.AppendLine(html, "        <div class=\"item even\">");
                PageObject.FormatLine(html, "            {0}", this.suppressRefNum.Html(true));
                PageObject.AppendLine(html, "        </div>");
            }

            // The markup goes straight into this control's html Text rather than through
            // WriteHtml.
            this.html.Text = html.ToString();
        }

        private void LeaveOpen_Click()
        {
            this.Update();
            // This flag is set for code outside this class to read; nothing in this class clears
            // it.
            justUpdated = true;
        }
    }
}
