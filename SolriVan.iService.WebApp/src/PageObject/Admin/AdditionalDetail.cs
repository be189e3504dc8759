/*
 * Lists additional details and lets an admin open one for editing or create a new one, switching
 * among a table, a detail editor and a new-item form. The selected item ID and the show-new flag
 * live in view state, are seeded from the "detailID" request parameter on first load, and change
 * through the IContainer callbacks the child panels call. Page_LoadComplete decides which children
 * are visible and reserves a placeholder for each; Page_Render writes its markup in chunks lined
 * up with those placeholders before each child renders. URLs are built by passing QueryParameters
 * up to the container, and AddOptions turns this panel's own ones into query options.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using SampleProxy;
using SampleProxy.iService;
using Sample;
using System.Web;
using System.Web.UI;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
    public class AdditionalDetail : PageObjectDynamic, AdditionalDetailDetail.IContainer, AdditionalDetailNew.IContainer, Table<AdditionalDetailsList>.IContainer
    {
        /// <summary>
        /// Carries one URL option together with the panel it belongs to, so AddOptions can ignore
        /// parameters meant for other panels.
        /// </summary>
        public class QueryParameters
        {
            public AdditionalDetail panel;
            public string itemID = "";

            public QueryParameters(string itemID, AdditionalDetail panel)
            {
                this.itemID = itemID;
                this.panel = panel;
            }
        }
        /// <summary>
        /// Query parameter holding the selected item ID; the value optionNewItem in it means the
        /// new-item form is open.
        /// </summary>
        public static readonly string parameterItemID = "detailID";
        public static readonly string optionNewItem = "new";

        public AdditionalDetail.IContainer container;

        public Button newItem;

        /// <summary>
        /// Kept as ViewStateVar values so the selection and the open-form state survive postbacks.
        /// </summary>
        public ViewStateVar<string> selectedItemID;
        public ViewStateVar<bool> showNew;

        public Table<AdditionalDetailsList> panelList;
        public AdditionalDetailDetail panelDetails;
        public AdditionalDetailNew panelNew;

        public AdditionalDetail(string ID, PageCommon Page, AdditionalDetail.IContainer container)
            : base(ID, Page)
        {
            this.container = container;
        }

        public override void Page_Load()
        {
            base.Page_Load();
            selectedItemID = new ViewStateVar<string>(ID + "SelectedID", null, Page);
            showNew = new ViewStateVar<bool>(ID + "ShowNew", false, Page);

            newItem = new Button(ID + "New", this, "New Additional Detail", "new", "New", New_Click);

            panelNew = new AdditionalDetailNew(ID + "_New", Page, this);
            panelList = new Table<AdditionalDetailsList>(ID + "_List", Page, this, new string[] { "Additional Detail Name" }, new string[] { "name" }, 0, PageCommon.clearListAdditionalDetails);
            panelDetails = new AdditionalDetailDetail(ID + "_Details", Page, this);

            // On the first request the state comes from the URL: "?detailID=new" sets
            // selectedItemID to "new" and showNew to true, while "?detailID=12" selects item 12
            // with the form closed. On postbacks the view-state values are kept.
            if (!Page.IsPostBack)
            {
                selectedItemID.Set(Page.RequestParam(parameterItemID));
                showNew.Set(selectedItemID.Get() == optionNewItem);
            }

            panelDetails.Page_Load();
            panelNew.Page_Load();
            panelList.Page_Load();
        }

        public void Page_LoadComplete()
        {
            if (IsVisible())
            {
                // The list is loaded first because HaveAny and HaveItem below read it.
                panelList.LoadItems();
                if (panelList.HaveAny())
                {
                    AddPlaceholder();
                    panelList.Show(true, LastSpot());
                }
                else
                {
                    panelList.Show(false, null);
                }
                // A selection not found in the list is dropped; for a "?detailID=new" request this
                // clears the "new" marker as long as no item has that ID, while showNew still
                // keeps the form open.
                if (selectedItemID.Get() != null &&
                    !panelList.HaveItem(selectedItemID.Get()))
                {
                    selectedItemID.Set(null);
                }

                // The new-item form and the detail editor are never shown together; the form takes
                // precedence when showNew is set.
                if (showNew.Get())
                {
                    AddPlaceholder();
                    panelNew.Show(true, LastSpot());
                    panelDetails.Show(false, null);
                }
                else
                {
                    panelNew.Show(false, null);

                    if (panelList.HaveItem(selectedItemID.Get()))
                    {
                        AddPlaceholder();
                        panelDetails.Show(true, LastSpot());
                    }
                    else
                    {
                        panelDetails.Show(false, null);
                    }
                }
            }

            // Children complete after the Show calls above, so panelDetails.Page_LoadComplete
            // already knows whether it is visible and skips its server fetch when hidden.
            base.Page_LoadComplete();
            panelDetails.Page_LoadComplete();
            panelNew.Page_LoadComplete();
        }

        public void Page_Render()
        {
            if (!IsVisible())
                return;
            System.Text.StringBuilder html = new System.Text.StringBuilder();

            AppendLine(html, "<div class=\"admin-object admin-additional-detail\">");
            // Each WriteHtml in this method matches, in order, a placeholder added in
            // Page_LoadComplete (list, then form or editor), flushing the markup that belongs
            // before that child; changing one side without the other shifts markup around the
            // children.
            if (panelList.IsVisible())
            {
                WriteHtml(ref html);
            }
            else
            {
                AppendLine(html, "    <div class=\"empty-list\">No Additional Details</div>");
            }
            if (showNew.Get())
            {
                WriteHtml(ref html);
            }
            else
            {
                // The New button posts to the URL built with itemID "new", so reloading that URL
                // reopens the form.
                FormatLine(html, "    <div class=\"new-button\">{0}</div>", newItem.HtmlPost(MakeURL(true), true));
                if (panelDetails.IsVisible())
                {
                    WriteHtml(ref html);
                }
            }
            AppendLine(html, "</div>");
            WriteHtml(ref html);

            // Children render after this panel's own markup, each into the placeholder it was
            // given.
            panelNew.Page_Render();
            panelList.Page_Render();
            panelDetails.Page_Render();
        }

        public void New_Click()
        {
            showNew.Set(true);
            // Gives the new form's name box focus when the form appears.
            panelNew.name.takeFocus = true;
        }
        public AdditionalDetailsList[] GetItems()
        {
            return Page.proxy.AdditionalDetailsGetAll();
        }
        /// <summary>
        /// Builds the link for one table row by wrapping the row's detailID in QueryParameters
        /// tagged with this panel.
        /// </summary>
        public string MakeURL(AdditionalDetailsList item)
        {
            List<object> arguments = Sample.Array.Make<object>(new QueryParameters(item.detailID, this));
            return container.MakeURL(arguments);
        }
        public string ItemID(AdditionalDetailsList item)
        {
            return item.detailID;
        }
        /// <summary>
        /// No additional detail has a parent, so every row is reported without one.
        /// </summary>
        public string ParentID(AdditionalDetailsList item)
        {
            return null;
        }
        public bool IsSelected(AdditionalDetailsList item)
        {
            return item.detailID == selectedItemID.Get();
        }
        public void CancelNewItem()
        {
            showNew.Set(false);
        }
        /// <summary>
        /// Called by the new-item form after a successful add: closes the form, resets the shared
        /// additional-detail and contact-property lists, makes the editor fetch again, and selects
        /// the new ID so the editor opens on it.
        /// </summary>
        public void ItemAdded(string itemID)
        {
            showNew.Set(false);
            Page.ResetLists(PageCommon.clearListAdditionalDetails);
            Page.ResetLists(PageCommon.clearListContactProperties);
            panelDetails.SelectedItemChanged();
            selectedItemID.Set(itemID);
        }
        /// <summary>
        /// True puts "new" in the link; false uses the current selection, so a selection of "12"
        /// yields detailID=12 through AddOptions.
        /// </summary>
        public string MakeURL(bool showNewItem)
        {
            return container.MakeURL(Sample.Array.Make<object>(new QueryParameters(showNewItem ? optionNewItem : selectedItemID.Get(), this)));
        }

        /// <summary>
        /// Only parameters created by this panel count, and an empty itemID adds nothing;
        /// QueryParameters("12", this) adds "detailID=12".
        /// </summary>
        public void AddOptions(List<string> options, params object[] arguments)
        {
            foreach (object o in arguments)
            {
                QueryParameters p = o as QueryParameters;
                if (p != null && p.panel == this)
                {
                    if (p.itemID != "")
                    {
                        options.Add(string.Format("{0}={1}", parameterItemID, p.itemID));
                    }
                }
            }
        }

        public string SelectedItemID()
        {
            return selectedItemID.Get();
        }

        /// <summary>
        /// Called by the editor after a save; resets the same two lists as ItemAdded but leaves the
        /// selection and form state alone.
        /// </summary>
        public void ItemModified()
        {
            Page.ResetLists(PageCommon.clearListAdditionalDetails);
            Page.ResetLists(PageCommon.clearListContactProperties);
        }

        /// <summary>
        /// Passes argument lists straight to the outer container without adding options of its own.
        /// </summary>
        public string MakeURL(List<object> arguments)
        {
            return container.MakeURL(arguments);
        }

        public interface IContainer
        {
            string MakeURL(List<object> arguments);
        }
    }
}
