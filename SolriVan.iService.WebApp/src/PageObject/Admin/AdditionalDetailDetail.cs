/*
 * Edits one additional detail: its name and a list of string values, with Add and Remove changing
 * the list and Save sending both to the server. The item comes from the container's
 * SelectedItemID, and the gotDetails view-state flag records whether the controls already hold
 * that item's server data. Page_LoadComplete fetches only while the flag is false, so edits made
 * across several postbacks are kept; Save and SelectedItemChanged clear the flag so the next
 * visible load fetches again. After a successful save the container is told through ItemModified.
 */
using System;
using System.Web.UI.HtmlControls;
using SampleProxy;
using SampleProxy.iService;
using Sample;
using System.Web;
using System.Web.UI;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class AdditionalDetailDetail : PageObjectSimple
    {
        public interface IContainer
        {
            string SelectedItemID();
            void ItemModified();
        }

        public AdditionalDetailDetail.IContainer container;

        public TextBox name;
        public Listbox<string> values;
        public Button add;
        public TextBox value;
        public Button remove;
        public Button save;

        /// <summary>
        /// False means the controls must be refilled from the server on the next visible load; kept
        /// in view state so it lasts across postbacks.
        /// </summary>
        public ViewStateVar<bool> gotDetails;

        public AdditionalDetailDetail(string ID, PageCommon Page, AdditionalDetailDetail.IContainer container) : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();

            gotDetails = new ViewStateVar<bool>(ID + "GotDetails", false, Page); 

            name = new TextBox(ID + "Name", this, "", "small");
            values = new Listbox<string>(ID + "Values", this, 4, "values");
            add = new Button(ID + "Add", this, "<< Add", "add-button", "Add", Add_Click);
            value = new TextBox(ID + "Value", this, "", "value");
            remove = new Button(ID + "Remove", this, "Remove Value", "remove-button", "Remove", Remove_Click);
            save = new Button(ID + "Save", this, "Save", "save-button", "Save", Save_Click);
        }

        public void Page_LoadComplete()
        {
            // Hidden editors never fetch; the parent panel hides this editor whenever no listed
            // item is selected.
            if (!IsVisible())
                return;
            if (!gotDetails.Get())
            {
                // The fetch runs once per selection, so Add and Remove postbacks find the flag set
                // and keep the edited list.
                AdditionalDetailsGetByIDResult thisDetail = Page.proxy.AdditionalDetailsGetByID(container.SelectedItemID());
                name.Set(thisDetail.name);
                values.SetData(thisDetail.value); 
                gotDetails.Set(true);
            }
        }

        public void Page_Render()
        {
            if (!IsVisible())
                return;

            System.Text.StringBuilder html = new System.Text.StringBuilder();

            AppendLine(html, "<div class=\"admin-details property-block\">");
            FormatLine(html, "    Additional Detail Name:<br />{0}<br />", name.Html(true));
            AppendLine(html, "    Values:<br />");
            AppendLine(html, "    <table class=\"admin-additional-detail\"><tr>");
            AppendLine(html, "        <td class=\"admin-additional-detail\">");
            FormatLine(html, "            {0}", values.Html(true));
            AppendLine(html, "        </td>");
            AppendLine(html, "        <td class=\"admin-additional-detail\">");
            FormatLine(html, "            {0}{1}<br />", add.HtmlAjax(true), value.Html(true));
            FormatLine(html, "            {0}", remove.HtmlAjax(true));
            AppendLine(html, "        </td>");
            AppendLine(html, "    </tr></table>");

            AppendLine(html, "    <div class=\"save-button\">");
            FormatLine(html, "        {0}", save.HtmlPost(true));
            AppendLine(html, "    </div>");
            AppendLine(html, "</div>");

            this.html.Text = html.ToString();

        }

        public void Save_Click()
        {
            // Builds a full record from the controls, so the saved values are exactly what the
            // list shows, including Adds and Removes not yet saved.
            AdditionalDetailsGetByIDResult thisDetail = new AdditionalDetailsGetByIDResult();
            thisDetail.name = name.Get();
            thisDetail.value = values.IDs(); 
            BoolWithErrorsResult result = Page.proxy.AdditionalDetailsModify(container.SelectedItemID(), thisDetail);
            // On failure the errors are shown and the flag stays set, so the edits remain on
            // screen for another try.
            if (!result.success)
            {
                Page.ShowErrors(result.errors);
                return;
            }
            container.ItemModified();
            // Clearing the flag makes the next load refetch, so the editor then shows what the
            // server stored.
            gotDetails.Set(false);
        }

        public void Add_Click()
        {
            // Blank or whitespace-only input is discarded; otherwise the trimmed text is added,
            // e.g. "  red " becomes "red", and the box is emptied.
            if (value.Get().Trim().Length < 1)
            {
                value.Set("");
                return;
            }

            values.AddData(new string[] { value.Get().Trim() });
            value.Set("");
            Update();
        }
        public void Remove_Click()
        {
            values.RemoveSelected();
        }

        /// <summary>
        /// Called by the parent when it selects a newly added item, so the next visible load
        /// fetches that item.
        /// </summary>
        public void SelectedItemChanged()
        {
            gotDetails.Set(false);
        }

    }
}
