/*
 * Shows and edits one filter, the one whose ID the container reports as selected. When visible,
 * the filter is fetched from the service once, using a view-state flag, and copied into text
 * boxes, match check boxes and an Action sub-panel. Save collects those values back, including the
 * action from the sub-panel, and sends them with FiltersModify. A successful save tells the
 * container and clears the flag, so the next load re-reads the stored values. Rendering writes the
 * form and leaves the Action panel's spot between the match options and the save button.
 */
namespace SolriVan.iService.WebApp.PageObject.Admin {
    public class FilterFilterDetail : PageObjectDynamic, Action.IActionLimitSegment {
        public FilterFilterDetail.IContainer container;
        public TextBox name;
        public TextBox description;
        public TextBox expression;
        public CheckBox matchSubject;
        public CheckBox matchBody;
        public CheckBox matchTo;
        public CheckBox matchFrom;
        public CheckBox matchContactProperty;
        public CheckBox matchAttachments;
        public Button save;

        public Action panelAction;

        /// <summary>
        /// Records that the form already holds the server's values, so later postbacks do not
        /// overwrite the user's edits. Save_Click and SelectedItemChanged reset it to force a
        /// reload.
        /// </summary>
        public ViewStateVar<bool> gotDetails;

        public FilterFilterDetail(string ID, PageCommon Page, FilterFilterDetail.IContainer container)
                : base(ID, Page) {
            this.container = container;
        }

        public override void Page_Load() {
            base.Page_Load();
            gotDetails = new ViewStateVar<bool>(ID + "GotDetails", false, Page);
            name = new TextBox(ID+"Name", this, "", "small");
            description = new TextBox(ID+"Description", this, "", "long");
            expression = new TextBox(ID+"Expression", this, "", "long");
            matchSubject = new CheckBox(ID+"MatchSubject", this, false, "Subject");
            matchBody = new CheckBox(ID+"MatchBody", this, false, "Body");
            matchTo = new CheckBox(ID + "MatchTo", this, false, "Mailbox Name");
            matchFrom = new CheckBox(ID + "MatchFrom", this, false, "From");
            matchContactProperty = new CheckBox(ID + "MatchContactProperty", this, false, "Contact Properties");
            matchAttachments = new CheckBox(ID + "MatchAttachments", this, false, "Text Attachments");
            save = new Button(ID+"Save", this, "Save", null, "Save", Save_Click);
            panelAction = new Action(ID + "_Action", Page, this);
            panelAction.Page_Load();
        }

        public void Page_LoadComplete() {
            if(IsVisible()) {
                // Fetching only when the flag is clear keeps posted edits intact. After a save or
                // a selection change, the flag is false and the form is refilled.
                if(!gotDetails.Get())
                    GetDetails();
                // The Action panel is shown whenever details are visible, and its spot matches the
                // WriteHtml call inside the filter-action div in Page_Render.
                AddPlaceholder();
                panelAction.Show(true, LastSpot());
            }
            base.Page_LoadComplete();
            panelAction.Page_LoadComplete();
        }

        public void Page_Render() {
            if(! IsVisible())
                return;
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            AppendLine(text, "<div class=\"admin-details property-block admin-filterfilter-details\">");
            FormatLine(text, "    Name:<br />{0}<br />", name.Html(true));
            FormatLine(text, "    Description:<br />{0}<br />", description.Html(true));
            FormatLine(text, "    Expression:<br />{0}<br />", expression.Html(true));
            AppendLine(text, "    Match In:<br />");
            AppendLine(text, "    <table><tr>");
            FormatLine(text, "        <td class=\"details-column\">{0}</td>", matchSubject.Html(true));
            FormatLine(text, "        <td class=\"details-column\">{0}</td>", matchBody.Html(true));
            FormatLine(text, "        <td class=\"details-column\">{0}</td>", matchTo.Html(true));
            FormatLine(text, "        <td class=\"details-column\">{0}</td>", matchFrom.Html(true));
            FormatLine(text, "        <td class=\"details-column\">{0}</td>", matchContactProperty.Html(true));
            FormatLine(text, "        <td class=\"details-column\">{0}</td>", matchAttachments.Html(true));
            AppendLine(text, "    </tr></table>");
            AppendLine(text, "    Filter Action:");
            AppendLine(text, "    <div class=\"filter-action\">");
            WriteHtml(ref text);
            AppendLine(text, "    </div>");
            AppendLine(text, "    <div class=\"save-button\">");
            FormatLine(text, "        {0}", save.HtmlPost(true));
            AppendLine(text, "    </div>");
            FormatLine(text, "    <div class=\"error-messages\">{0}</div>", Page.errorsEncoded);
            AppendLine(text, "</div>");
            WriteHtml(ref text);
            panelAction.Page_Render();
        }

        /// <summary>
        /// Builds a complete record from the current controls, not a partial update. Each match
        /// flag and the action from panelAction.SaveAction are included.
        /// </summary>
        public void Save_Click() {
            SampleProxy.iService.FiltersGetByIDResult detailsToSave = new SampleProxy.iService.FiltersGetByIDResult();
            detailsToSave.name = name.Get();
            detailsToSave.description = description.Get();
            detailsToSave.expression = expression.Get();
            detailsToSave.matchBody = matchBody.Get();
            detailsToSave.matchFrom = matchFrom.Get();
            detailsToSave.matchContactProperty = matchContactProperty.Get();
            detailsToSave.matchAttachments = matchAttachments.Get();
            detailsToSave.matchSubject = matchSubject.Get();
            detailsToSave.matchTo = matchTo.Get();
            detailsToSave.action = panelAction.SaveAction();
            // The filter to modify is whatever the container reports as selected at the time of
            // the click.
            SampleProxy.iService.BoolWithErrorsResult r = Page.proxy.FiltersModify(container.SelectedItemID(), detailsToSave);
            // On failure, gotDetails stays set, so the user's unsaved values remain in the form
            // alongside the errors.
            if(! r.success) {
                Page.ShowErrors(r.errors);
                return;
            }
            container.ItemModified();
            gotDetails.Set(false);
        }

        /// <summary>
        /// Missing strings, the action and its step list are replaced via KeepNotNull before being
        /// copied into the controls and handed to LoadAction.
        /// </summary>
        public void GetDetails() {
            SampleProxy.iService.FiltersGetByIDResult details = Page.proxy.FiltersGetByID(container.SelectedItemID());
            details.description = Sample.Pointer.KeepNotNull(details.description);
            details.expression = Sample.Pointer.KeepNotNull(details.expression);
            details.name = Sample.Pointer.KeepNotNull(details.name);
            details.action = Sample.Pointer.KeepNotNull(details.action);
            details.action.step = Sample.Pointer.KeepNotNull(details.action.step);
            name.Set(details.name);
            description.Set(details.description);
            expression.Set(details.expression);
            matchTo.Set(details.matchTo);
            matchSubject.Set(details.matchSubject);
            matchFrom.Set(details.matchFrom);
            matchContactProperty.Set(details.matchContactProperty);
            matchAttachments.Set(details.matchAttachments);
            matchBody.Set(details.matchBody);
            panelAction.LoadAction(details.action);
            gotDetails.Set(true);
        }
        /// <summary>
        /// Called by the container when another filter is selected, so the next visible load
        /// fetches that filter instead of keeping stale values.
        /// </summary>
        public void SelectedItemChanged() {
            gotDetails.Set(false);
        }
        #region Container Interface:
        /// <summary>
        /// Satisfies Action.IActionLimitSegment by passing on the container's selected segment to
        /// the Action panel.
        /// </summary>
        public string GetSegmentID() {
            return container.SelectedSegmentID();
        }
        #endregion
        public interface IContainer {
            string SelectedItemID();
            string SelectedSegmentID();
            void ItemModified();
        }
    }
}
