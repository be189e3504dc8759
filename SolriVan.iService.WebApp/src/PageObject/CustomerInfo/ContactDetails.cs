/*
 * Shows and edits a contact's property groups and, optionally, the contact's segment membership.
 * View state records whether details were fetched and how many PropertyGroup controls exist, so
 * Page_Load can rebuild the same groups before events run. Page_LoadComplete fetches details from
 * the host when the panel is visible and they are not loaded yet, rebuilding the groups.
 * Save_Click collects values from every group, saves them through the host, and, if there are no
 * errors, saves segment membership and marks details for refetch.
 */
namespace SolriVan.iService.WebApp.PageObject.CustomerInfo
{
    using Sample;
    using SampleProxy.iService;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class ContactDetails : PageObjectComplex
    {
        /// <summary>
        /// Groups in display order; their index is part of each group's control ID.
        /// </summary>
        public List<PropertyGroup> groups = new List<PropertyGroup>();
        private IContainer container;
        private ViewStateVar<ViewState> viewState;
        private ViewState state;
        public Button save;
        private bool isPropertyBlock;
        private string saveButtonText;
        private bool showSegments;
        /// <summary>
        /// Segment checkboxes, used only when showSegments is set.
        /// </summary>
        private CheckboxList<SegmentsList> segments;

        public ContactDetails(string ID, PageCommon Page, IContainer container, bool isPropertyBlock, string saveButtonText, bool showSegments) : base(ID, Page, 1)
        {
            this.container = container;
            this.isPropertyBlock = isPropertyBlock;
            this.saveButtonText = saveButtonText;
            this.showSegments = showSegments;
        }

        private PropertyGroup CreateGroup()
        {
            // The ID comes from the current count, so the third group is "_Group2"; groups must be
            // created in the same order on every postback.
            int num = this.groups.Count;
            PropertyGroup item = new PropertyGroup(this.ID + "_Group" + num.ToString(), base.Page);
            item.Page_Load();
            this.groups.Add(item);
            item.Show(true, base.spot[0].Controls);
            return item;
        }

        public void ViewNewContact()
        {
            // Forces Page_LoadComplete to fetch details again for a newly viewed contact.
            this.state.gotDetails = false;
        }

        public void Page_LoadComplete()
        {
            // The segment list is loaded only when segments are shown and the list has no data
            // yet.
            if ((this.segments.Get() == null) && this.showSegments)
            {
                this.segments.AddData(Pointer.KeepNotNull(base.Page.proxy.SegmentsGetAll()));
            }
            if (this.IsVisible() && !this.state.gotDetails)
            {
                this.RetrieveDetails();
            }
        }

        public void Page_Render()
        {
            if (this.IsVisible())
            {
                StringBuilder html = new StringBuilder();
                FormatLine(html, "<div class=\"contact-details{0}\">", new object[] { this.isPropertyBlock ? " property-block" : "" });
                if (this.showSegments)
                {
                    AppendLine(html, "    <table class=\"contact-details\"><tr><td class=\"contact-details-left\">");
                }
                this.WriteHtml(ref html);
                if (this.showSegments)
                {
                    AppendLine(html, "    </td><td class=\"contact-details-right\">");
                    FormatLine(html, "        Segment Membership:<br />{0}", new object[] { this.segments.Html(true) });
                    AppendLine(html, "    </td></tr></table>");
                }
                AppendLine(html, "    <div class=\"save-button\">");
                FormatLine(html, "        {0}", new object[] { this.save.HtmlPost(true) });
                AppendLine(html, "    </div>");
                AppendLine(html, "</div>");
                this.WriteHtml(ref html);
                foreach (PropertyGroup group in this.groups)
                {
                    group.Page_Render(true);
                }
            }
        }

        public override void Page_Load()
        {
            base.Page_Load();
            this.viewState = new ViewStateVar<ViewState>(this.ID + "State", null, base.Page);
            // On first load the view state is empty; a new ViewState is created and stored so the
            // fields below always have an object.
            this.state = Pointer.KeepNotNull(this.viewState.Get());
            this.viewState.Set(this.state);
            this.save = new Button(this.ID + "Save", this, this.saveButtonText, null, "Save", new EventFunc(this.Save_Click));
            this.segments = new CheckboxList<SegmentsList>(this.ID + "Segments", this, null, "segmentID", "name", "parentID", new ClearData<SegmentsList>(PageCommon.clearListSegments));
            // Recreates as many groups as the last fetch produced, so their posted values and
            // events are found before RetrieveDetails or Save_Click runs.
            for (int i = 0; i < this.state.numGroups; i++)
            {
                this.CreateGroup();
            }
        }

        private void RetrieveDetails()
        {
            CustomerInfoGetDetailsResult result = Pointer.KeepNotNull(this.container.GetDetails(this));
            result.group = Pointer.KeepNotNull(result.group);
            result.segmentID = Pointer.KeepNotNull(result.segmentID);
            // The old group controls are removed before rebuilding, so a contact with fewer groups
            // leaves no stale ones behind.
            base.spot[0].Controls.Clear();
            this.groups.Clear();
            this.state.numGroups = result.group.Length;
            for (int i = 0; i < result.group.Length; i++)
            {
                PropertyGroup group = this.CreateGroup();
                // Only the final group is flagged as last; for example, with 3 groups only index 2
                // gets true.
                group.IsLastGroup(i == (result.group.Length - 1));
                group.SetProperties(result.group[i]);
            }
            this.segments.Check(result.segmentID);
            this.state.gotDetails = true;
        }

        protected void Save_Click()
        {
            List<SetProperty> details = new List<SetProperty>();
            // Starts as null and stays null unless a group supplies login values, in which case
            // the host receives null instead of an empty array.
            List<PropertyLogin> list2 = null;
            foreach (PropertyGroup group in this.groups)
            {
                group.AssembleValues(details, ref list2);
            }
            CustomerInfoSetDetailsResult result = this.container.SetDetails(this, details.ToArray(), (list2 == null) ? null : list2.ToArray());
            base.Page.ShowErrors(result.errors);
            // Segment membership is saved only after the property save reports no errors.
            if (Pointer.KeepNotNull(result.errors).Length == 0)
            {
                if (this.showSegments)
                {
                    BoolWithErrorsResult result2 = base.Page.proxy.ContactsMembership(this.container.SelectedContactID(this), this.segments.Checked());
                    base.Page.ShowErrors(result2.errors);
                    // If the membership save fails, gotDetails stays true, so the agent's entered
                    // values are not replaced by a refetch.
                    if (!result2.success)
                    {
                        return;
                    }
                }
                // Successful saves force a fresh fetch on the next load so the form shows the
                // stored values.
                this.state.gotDetails = false;
            }
        }

        /// <summary>
        /// Kept in view state; numGroups must match the groups rebuilt in Page_Load.
        /// </summary>
        [Serializable]
        private class ViewState
        {
            public bool gotDetails;
            public int numGroups;
        }
        
        public interface IContainer
        {
            CustomerInfoGetDetailsResult GetDetails(object control);
            CustomerInfoSetDetailsResult SetDetails(object control, SetProperty[] details, PropertyLogin[] logins);
            string SelectedContactID(PageObject panel);
        }
    }
}
