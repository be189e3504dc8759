/*
 * Shows an admin screen with two tabs, filters and groups, each backed by its own child panel.
 * Page_Load must run first because it creates the tab state, the tab buttons and both panels, and
 * on a first request it takes the tab from the query string. Page_LoadComplete then decides which
 * panel is shown, and Page_Render writes the tab strip before letting each panel render. Links are
 * built by appending a QueryParameters for the tab to the argument list and handing the list to
 * the container. AddOptions turns those arguments back into query options and passes them on to
 * both panels.
 */
namespace SolriVan.iService.WebApp.PageObject.Admin {
    using System.Collections.Generic;
    using System.Text;
    using SolriVan.Shared;
    using Sample;

    public class Filter : PageObjectDynamic, FilterGroup.IContainer, FilterFilter.IContainer {
        public enum Tab {
            filter,
            group
        }
        public interface IContainer {
            string MakeURL(List<object> arguments);
            string SelectedSegmentID();
        }
        public Filter.IContainer container;
        public FilterFilter panelFilters;
        public FilterGroup panelGroups;
        /// <summary>
        /// Kept in view state under ID + "Tab" and defaults to Tab.filter. The two tab buttons and
        /// the panel choice all read it.
        /// </summary>
        public ViewStateVar<Tab> selectedTab;
        public ButtonTab<Tab> tabGroups;
        public ButtonTab<Tab> tabFilters;

        public Filter(string ID, PageCommon Page, Filter.IContainer container) : base(ID, Page) {
            this.container = container;
        }

        public override void Page_Load() {
            base.Page_Load();

            // Must be created before the tab buttons, because each button is given this variable
            // to read and set.
            selectedTab = new ViewStateVar<Tab>(ID + "Tab", Tab.filter, Page);

            tabFilters = new ButtonTab<Tab>(ID + "Filters", this, "Filters", "Filters", selectedTab, Tab.filter);
            tabGroups = new ButtonTab<Tab>(ID + "Groups", this, "Groups", "Groups", selectedTab, Tab.group);

            // Both panels get this object as their container, so any link they build goes through
            // MakeURL(List) below and keeps the current tab.
            panelFilters = new FilterFilter(ID + "_Filters", Page, this);
            panelGroups = new FilterGroup(ID + "_Groups", Page, this);

            // Only a first request reads the filterTab query value. On postbacks the tab saved in
            // view state stands.
            if (!Page.IsPostBack) {
                selectedTab.Set(Page.RequestParam(parameterFilterTab).ParseEnum<Tab>());
            }

            // A logged-out user gets the login panel. The child panels are still loaded so their
            // own lifecycle stays intact.
            if (!Page.loggedIn.isLoggedIn) {
                Page.panelLogin.ShowLogin();
            }

            panelFilters.Page_Load();
            panelGroups.Page_Load();
        }

        public void Page_LoadComplete() {
            if (Page.loggedIn.isLoggedIn && IsVisible()) {
                // When FindAllowedTab returns false for the two buttons, the request is redirected
                // to Default.aspx before anything is shown.
                if (!ButtonTab<Tab>.FindAllowedTab(selectedTab, tabFilters, tabGroups)) {
                    Page.Response.Redirect("Default.aspx");
                }
                AddPlaceholder();

                // Each panel gets Show with true only when its tab is the selected one. Both
                // receive LastSpot() after AddPlaceholder, so the visible panel fills that spot.
                panelFilters.Show((selectedTab.Get() == Tab.filter), LastSpot());
                panelGroups.Show((selectedTab.Get() == Tab.group), LastSpot());
            }

            // The base and child LoadComplete steps run even when the user is logged out or this
            // object is hidden.
            base.Page_LoadComplete();
            panelFilters.Page_LoadComplete();
            panelGroups.Page_LoadComplete();
        }

        public void Page_Render() {
            // Returning here also skips rendering of both child panels.
            if (!Page.loggedIn.isLoggedIn || !IsVisible()) {
                return;
            }
            StringBuilder output = new StringBuilder();
            output.AppendLine("<div class=\"admin-filter\">");
            RenderTabs1Open(ref output, null);

            // Each tab link is made for its own tab, not the current one, so clicking it switches
            // the tab.
            output.FormatLine("{0}", tabFilters.HtmlPageTab(MakeURL(Tab.filter), selectedTab.Get()));
            output.FormatLine("{0}", tabGroups.HtmlPageTab(MakeURL(Tab.group), selectedTab.Get()));

            RenderTabs23Close(ref output, "admin-filter-main-content");
            output.AppendLine("</div>");
            WriteHtml(ref output);

            panelFilters.Page_Render();
            panelGroups.Page_Render();
        }

        public static readonly string parameterFilterTab = "filterTab";
        public class QueryParameters {
            public Tab tab;

            public QueryParameters(Tab tab) {
                this.tab = tab;
            }
        }

        public void AddOptions(List<string> options, params object[] arguments) {
            foreach (var argument in arguments) {
                if (argument is QueryParameters parameters) {
                    // Only group is written, because filter is the default. For example, a group
                    // tab gives "filterTab=group", and a filter tab adds no option at all.
                    if (parameters.tab == Tab.group) {
                        options.Add(string.Format("{0}={1}", parameterFilterTab, parameters.tab));
                    }
                }
            }
            // The same arguments go on to both panels so they can add their own options.
            panelFilters.AddOptions(options, arguments);
            panelGroups.AddOptions(options, arguments);
        }

        public string MakeURL(Tab whichTab) {
            return container.MakeURL(new QueryParameters(whichTab).Make<object>());
        }

        public string MakeURL(List<object> arguments) {
            // This changes the caller's list by adding the current tab, so panel links keep the
            // user on the same tab.
            arguments.Add(new QueryParameters(selectedTab.Get()));
            return container.MakeURL(arguments);
        }

        public string SelectedSegmentID() {
            return container.SelectedSegmentID();
        }
    }
}
