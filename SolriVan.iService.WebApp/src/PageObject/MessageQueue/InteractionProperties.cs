/*
 * Builds a list of property group page objects and keeps their count in view state, so the same
 * groups can be rebuilt on each postback. ShowProperties replaces the list from server data, and
 * Page_Load recreates that many empty groups on the next request. Page_Render writes a wrapper and
 * then lets each group render itself. AssembleValues gathers every group's values into one array.
 */
using System.Collections.Generic;
using System.Text;
using SampleProxy.iService;
using SolriVan.iService.WebApp.PageObject.CustomerInfo;
using PropertyGroup = SolriVan.iService.WebApp.PageObject.CustomerInfo.PropertyGroup;

namespace SolriVan.iService.WebApp.PageObject.MessageQueue {
    public class InteractionProperties : PageObjectComplex {
        public ViewStateVar<int> numGroups;
        public List<PropertyGroup> groups = new List<PropertyGroup>();
        private bool showGroupHeaders = true;
        public InteractionProperties(string ID, PageCommon Page, bool showGroupHeaders) : base(ID, Page, 1) {
            this.showGroupHeaders = showGroupHeaders;
        }
        public override void Page_Load() {
            base.Page_Load();
            // Created before the loop that reads it; the default of 0 means a first request builds
            // no groups.
            numGroups = new ViewStateVar<int>(ID + "NumGroups", 0, Page);
            // Recreates as many groups as the last request had, so their IDs, ending in _Group0,
            // _Group1 and so on, match again.
            for (int i = 0; i < numGroups.Get(); i++) CreateGroup();
        }
        public void Page_Render() {
            if (!IsVisible()) return;
            StringBuilder p = new StringBuilder();
            AppendLine(p, "<div class=\"answer-properties\">");
            if (showGroupHeaders) {
                AppendLine(p, "    <h4>Properties</h4>");
            }
            WriteHtml(ref p);
            AppendLine(p, "</div>");
            WriteHtml(ref p);
            foreach (PropertyGroup group in groups) group.Page_Render(showGroupHeaders);
        }
        private PropertyGroup CreateGroup() {
            // The index comes from the current count, so groups are numbered 0, 1, 2 in order of
            // creation, as Page_Load expects.
            int i = groups.Count;
            PropertyGroup g = new PropertyGroup(ID + "_Group" + i.ToString(), Page);
            g.Page_Load();
            groups.Add(g);
            g.Show(true, spot[0].Controls);
            return g;
        }
        public void ShowProperties(SampleProxy.iService.PropertyGroup[] groups) {
            groups = Sample.Pointer.KeepNotNull(groups);
            // Both the controls and the list are cleared, so numbering in CreateGroup restarts at
            // 0.
            spot[0].Controls.Clear();
            this.groups.Clear();
            // Stored so the next Page_Load rebuilds the same number of groups; with 3 server
            // groups only the group at index 2 is flagged as last.
            numGroups.Set(groups.Length);
            for (int i=0; i < groups.Length; i++) {
                PropertyGroup g = CreateGroup();
                g.IsLastGroup(i == groups.Length - 1);
                g.SetProperties(groups[i]);
            }
        }
        public SetProperty[] AssembleValues() {
            List<SetProperty> set = new List<SetProperty>();
            List<PropertyLogin> logins = null;
            // logins starts as null and is passed by reference through every group, so all groups
            // share whatever list one of them sets.
            foreach (PropertyGroup group in groups) group.AssembleValues(set, ref logins);
            return set.ToArray();
        }
    }
}
