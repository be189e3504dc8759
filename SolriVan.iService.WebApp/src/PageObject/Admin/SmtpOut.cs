/*
 * Shows the admin view of outgoing SMTP mail as a tab strip with a single Pending tab, backed by
 * an SmtpOutPending panel showing 100 messages a page. Page_Load creates the tab state, the button
 * and the panel, and on a first request reads the tab from the "smtpout" query value.
 * Page_LoadComplete redirects or shows the panel, and Page_Render writes the tab strip before the
 * panel renders. Links go through the container with a QueryParameters appended, and AddOptions
 * turns it into a query option.
 */
namespace SolriVan.iService.WebApp.PageObject.Admin {
    using System.Collections.Generic;
    using System.Text;
    using SampleProxy.iService;
    using Sample;

    public class SmtpOut : PageObjectDynamic, SmtpOutPending.IContainer {
        public interface IContainer {
            string MakeURL(List<object> arguments);
        }
        public IContainer container;
        public ViewStateVar<Tab> selectedTab;

        public enum Tab {
            pending,
            recent
        }

        public ButtonTab<Tab> tabPending;

        public SmtpOutPending panelPending;

        public SmtpOut(string ID, PageCommon Page, IContainer container) : base(ID, Page) {
            this.container = container;
        }

        public override void Page_Load() {
            base.Page_Load();

            // Kept in view state under ID + "Tab" and defaults to Tab.pending.
            selectedTab = new ViewStateVar<Tab>(ID + "Tab", Tab.pending, Page);

            tabPending = new ButtonTab<Tab>(ID + "Pending", this, "Pending", "Pending", selectedTab, "Tab.Admin.SmtpOut", Tab.pending);

            // 100 is the page size the panel uses both for the proxy query and for its page count.
            panelPending = new SmtpOutPending(ID + "_Pending", Page, 100, this);

            // Only a first request takes the tab from the query string. Postbacks keep the tab
            // saved in view state.
            if (!Page.IsPostBack) {
                selectedTab.Set(Page.RequestParam(parameterTab).ParseEnum<Tab>());
            }

            if (!Page.loggedIn.isLoggedIn) {
                Page.panelLogin.ShowLogin();
            }

            panelPending.Page_Load();
        }

        public void Page_LoadComplete() {
            if (Page.loggedIn.isLoggedIn && IsVisible()) {
                // When FindAllowedTab returns false for the pending button, the request is
                // redirected to Default.aspx.
                if (!ButtonTab<Tab>.FindAllowedTab(selectedTab, tabPending)) {
                    Page.Response.Redirect("Default.aspx");
                }
                AddPlaceholder();

                panelPending.Show((selectedTab.Get() == Tab.pending), LastSpot());
            }

            // These run even for a logged-out user or a hidden object, so the panel still finishes
            // its lifecycle.
            base.Page_LoadComplete();
            panelPending.Page_LoadComplete();
        }

        public void Page_Render() {
            if (!Page.loggedIn.isLoggedIn || !IsVisible()) {
                return;
            }
            StringBuilder output = new StringBuilder();
            output.AppendLine("<div class=\"admin-smtpout\">");
            RenderTabs1Open(ref output, null);
            output.FormatLine("{0}", tabPending.HtmlPageTab(MakeURL(Tab.pending), selectedTab.Get()));

            RenderTabs23Close(ref output, "admin-smtpout-main-content");            
            output.AppendLine("</div>");
            WriteHtml(ref output);

            panelPending.Page_Render();
        }

        public static readonly string parameterTab = "smtpout";
        public class QueryParameters {
            public Tab tab;

            public QueryParameters(Tab tab) {
                this.tab = tab;
            }
        }

        public void AddOptions(List<string> options, params object[] arguments) {
            foreach (var argument in arguments) {
                if (argument is QueryParameters parameters) {
                    // Pending is the default and is left out of the URL. Any other value, for
                    // example recent, adds "smtpout=recent".
                    if (parameters.tab != Tab.pending) {
                        options.Add(string.Format("{0}={1}", parameterTab, parameters.tab));
                    }
                }
            }
            panelPending.AddOptions(options, arguments);
        }

        public string MakeURL(Tab whichTab) {
            return container.MakeURL(new QueryParameters(whichTab).Make<object>());
        }

        public string MakeURL(List<object> arguments) {
            // This changes the caller's list, so links from the panel carry the current tab.
            arguments.Add(new QueryParameters(selectedTab.Get()));
            return container.MakeURL(arguments);
        }
    }
}
