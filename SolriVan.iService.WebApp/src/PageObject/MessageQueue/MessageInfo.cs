/*
 * Shows an interaction's details: header fields and attachments pulled from the container on each
 * visible render, then named blocks of MessageProperty children, some of them editable, and a
 * TicketAssign control. Blocks are kept in view state as PropertyBlock records holding names,
 * counts and flags. Their child controls and buttons are not serialized and are rebuilt in
 * Page_Load from numProperties and canEdit. Page_LoadComplete adds one placeholder for each block
 * that has properties, plus one for ticket assignment, and Page_Render calls WriteHtml in the same
 * order so that markup and child output interleave. Editing, cancelling and saving are delegated
 * to a container that implements IEditProperties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Sample;
using SampleProxy.iService;
using SolriVan.iService.WebApp.PageObject.CustomerInfo;
using SolriVan.iService.WebApp.Pages;
using PropertyGroup = SampleProxy.iService.PropertyGroup;
using Property = SampleProxy.iService.Property;

namespace SolriVan.iService.WebApp.PageObject.MessageQueue
{
    public class MessageInfo : PageObjectDynamic, TicketAssign.IContainer
    {
        /// <summary>
        /// Supplies everything the header section shows. Each getter is called with this
        /// MessageInfo on every visible render.
        /// </summary>
        public interface IContainer
        {
            string SelectedInteractionID(MessageInfo messageInfo);

            string GetReferenceNumber(MessageInfo messageInfo);

            AttachmentList[] GetAttachments(MessageInfo messageInfo);

            string GetInteractionSegment(MessageInfo messageInfo);

            string GetInteractionTopic(MessageInfo messageInfo);

            string GetInteractionTopicID(MessageInfo messageInfo);

            string GetInteractionStatus(MessageInfo messageInfo);

            string GetAddressFrom(MessageInfo messageInfo);

            string GetAddressTo(MessageInfo messageInfo);

            string GetAddressCC(MessageInfo messageInfo);

            string GetAddressBCC(MessageInfo messageInfo);
        }

        /// <summary>
        /// When the container implements this interface, attachment links are built from its
        /// forward GUID instead of the selected interaction ID.
        /// </summary>
        public interface IForwardExternal
        {
            string GetForwardExternalGuid();
        }

        private IContainer container;

        /// <summary>
        /// One named group of properties. Only the plain fields survive in view state; properties
        /// and the three buttons are [NonSerialized] and must be recreated on each request.
        /// </summary>
        [Serializable]
        private class PropertyBlock : IComparable<PropertyBlock>
        {
            public string                               name;
            /// <summary>
            /// Count of the properties last shown. Page_Load uses it to rebuild the same number of
            /// MessageProperty controls.
            /// </summary>
            public int                                  numProperties;
            [NonSerialized] public List<MessageProperty> properties = new List<MessageProperty>();
            public string                               header;
            public bool                                 canEdit;
            public bool                                 editing;
            /// <summary>
            /// Error markup set through EditPropertiesSave and written into the page as it stands.
            /// </summary>
            public string                               errorsEncoded;
            [NonSerialized] public Button               edit;
            [NonSerialized] public Button               cancel;
            [NonSerialized] public Button               save; 

            #region IComparable<PropertyBlock> Members

            public int CompareTo(PropertyBlock other)
            {
                // Orders blocks by name, with Pointer.KeepNotNull applied to both names before
                // they are compared.
                return Pointer.KeepNotNull(this.name).CompareTo(Pointer.KeepNotNull(other.name));
            }

            #endregion
        }

        private ViewStateVar<List<PropertyBlock>> blocks;

        public MessageInfo(string ID, PageCommon Page, IContainer container) : base(ID, Page)
        {
            this.container = container;
        }

        private TicketAssign ticketAssign;

        public override void Page_Load()
        {
            base.Page_Load();

            // The list starts empty on a first request. Later requests get back the blocks added
            // by ShowProperties.
            this.blocks = new ViewStateVar<List<PropertyBlock>>(ID + "Properties", new List<PropertyBlock>(), Page);
            this.ticketAssign = new TicketAssign(ID + "_TicketAssign", Page,this);

            foreach (PropertyBlock parent in this.blocks.Get())
            {
                string baseName = "_Prop" + parent.name;
                // A non-serialized field is not restored with the block, so this gives the block a
                // list before controls are added to it.
                parent.properties = Pointer.KeepNotNull(parent.properties);
                for (int i = 0; i < parent.numProperties; i++)
                {
                    // CreateProperty derives IDs from list position, so rebuilding in order
                    // reproduces the IDs that ShowProperties assigned: ID + "_Prop" + name +
                    // index.
                    this.CreateProperty(parent.properties, baseName);
                }
                if (parent.canEdit)
                {
                    // These IDs and handlers match the ones made in GetOrCreatePropertyBlock, so a
                    // click on a button rendered earlier finds the same button on postback.
                    parent.edit = new Button(ID + baseName + "Edit", this, "Edit Properties", "edit-button", "Edit", new EventFunc(this.Edit_Click));
                    parent.cancel = new Button(ID + baseName + "Cancel", this, "Cancel", "cancel-button", "Cancel", new EventFunc(this.Cancel_Click));
                    parent.save = new Button(ID + baseName + "Save", this, "Save", "save-button", "Save", new EventFunc(this.Save_Click));
                }
            }

            this.ticketAssign.Page_Load();
        }

        public void Page_LoadComplete()
        {
            if (this.IsVisible())
            {
                foreach (PropertyBlock parent in this.blocks.Get())
                {
                    // Each block with properties gets its own placeholder, so WriteHtml in
                    // Page_Render lines up with the properties shown here. The two loops must visit
                    // the blocks in the same order.
                    if (parent.properties.Count > 0)
                        this.AddPlaceholder();
                    foreach (MessageProperty property in parent.properties)
                    {
                        property.Show(true, this.LastSpot());
                    }
                }
                // ShowTicketAssign is asked again in Page_Render. Both calls must give the same
                // answer within a request, or the placeholders and the WriteHtml calls fall out of
                // step.
                if (this.container is IAssignToAgent && ((IAssignToAgent)this.container).ShowTicketAssign(this))
                {
                    this.AddPlaceholder();
                    this.ticketAssign.Show(true, this.LastSpot());
                }
            }

            base.Page_LoadComplete();
            this.ticketAssign.Page_LoadComplete();
        }

        public void Page_Render()
        {
            if (this.IsVisible())
            {
                StringBuilder html = new StringBuilder();

                PageObject.AppendLine(html, "<div class=\"message-info\">");

                this.ShowSectionIfPresent(html, "Interaction ID: ", this.container.GetReferenceNumber(this));
                this.ShowSectionIfPresent(html, "From: ", this.container.GetAddressFrom(this));
                this.ShowSectionIfPresent(html, "To: ", this.container.GetAddressTo(this));
                this.ShowSectionIfPresent(html, "CC: ", this.container.GetAddressCC(this));
                this.ShowSectionIfPresent(html, "BCC: ", this.container.GetAddressBCC(this));
                this.ShowSectionIfPresent(html, "Segment Name: ", this.container.GetInteractionSegment(this));
                this.ShowSectionIfPresent(html, "Topic Name: ", this.container.GetInteractionTopic(this));
                this.ShowSectionIfPresent(html, "Status: ", this.container.GetInteractionStatus(this));
             
                // The attachments section is left out when the container returns no attachments.
                SampleProxy.iService.AttachmentList[] attachments = Pointer.KeepNotNull<SampleProxy.iService.AttachmentList>(this.container.GetAttachments(this));
                if (attachments.Length > 0)
                {
                    PageObject.AppendLine(html, "    <p>" +
                        "<span class=\"section\">Attachments:</span>");
                    if (this.container is IForwardExternal)
                    {
                        PageObject.FormatLine(html, "    <br/>{0}</p>", File.MakeForwardAttachmentHtml(attachments, ((IForwardExternal)this.container).GetForwardExternalGuid(),"<br />"));   
                    }
                    else
                    {
                        PageObject.FormatLine(html, "    <br/>{0}</p>", File.MakeAttachmentHtml(attachments, this.container.SelectedInteractionID(this),"<br />"));
                    }
                }

                foreach (PropertyBlock parent in this.blocks.Get())
                {
                    // An editable block with no properties still shows its heading and Edit link.
                    // It gets no WriteHtml call because Page_LoadComplete gave it no placeholder.
                    if (parent.properties.Count > 0 || parent.canEdit)
                    {
                        PageObject.FormatLine(html, "    <p><span class=\"section\">{0}:</span></p>", parent.header);
                        PageObject.AppendLine(html, "    <div class=\"message-properties\">");

                        if (parent.properties.Count > 0)
                            WriteHtml(ref html);

                        // While editing, Save and Cancel replace the Edit link. editing is only
                        // set on blocks with canEdit, so those buttons exist.
                        if (parent.editing)
                        {
                            PageObject.FormatLine(html, "{0} {1}", parent.save.HtmlLinkAjax(true), parent.cancel.HtmlLinkAjax(true));
                        }
                        else if (parent.canEdit)
                        {
                            PageObject.FormatLine(html, "{0}", parent.edit.HtmlLinkAjax(true));
                        }
                        PageObject.AppendLine(html, "    </div>");
                    }

                    // Errors are shown even when the block's section above was skipped.
                    if (parent.errorsEncoded != null)
                    {
                        PageObject.FormatLine(html, "<div class=\"error-messages\">{0}</div>", parent.errorsEncoded);
                    }
                }

                if (this.container is IAssignToAgent && ((IAssignToAgent)this.container).ShowTicketAssign(this))
                {
                    WriteHtml(ref html);
                }

                PageObject.AppendLine(html, "</div>");

                WriteHtml(ref html);

            }

            // Children are rendered whether or not this control is visible.
            foreach (PropertyBlock parent in this.blocks.Get())
            {
                foreach (MessageProperty child in parent.properties)
                {
                    child.Page_Render();
                }
            }

            this.ticketAssign.Page_Render();
        }

        private void ShowSectionIfPresent(StringBuilder html, string label, string value)
        {
            // Null and empty values skip the whole line. Any other value is HTML-encoded before
            // output.
            if (value != null && value.Length > 0)
            {
                PageObject.FormatLine(html, "    <p><span class=\"section\">{0}</span>{1}</p>", label, System.Web.HttpUtility.HtmlEncode(value));
            }
        }

        /// <summary>
        /// Removes only the first block whose name matches by Compare.Comp. Its child controls are
        /// not touched and no Update is issued.
        /// </summary>
        public void RemoveProperties(string blockName)
        {
            List<PropertyBlock> properties = blocks.Get();
            for (int i = 0; i < properties.Count; ++i)
            {
                if (Compare.Comp(blockName, properties[i].name))
                {
                    properties.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the first block whose name matches by Compare.Comp, or null if none does.
        /// </summary>
        private PropertyBlock GetPropertyBlock(string blockName)
        {
            foreach (PropertyBlock parent in this.blocks.Get())
            {
                if (Compare.Comp(blockName, parent.name))
                {
                    return parent;
                }
            }
            return null;
        }

        /// <summary>
        /// An existing block is returned unchanged, so canEdit only takes effect when the block is
        /// first created.
        /// </summary>
        private PropertyBlock GetOrCreatePropertyBlock(string blockName, bool canEdit)
        {
            PropertyBlock block = this.GetPropertyBlock(blockName);
            if (block != null)
            {
                return block;
            }

            block = new PropertyBlock();
            block.name = blockName;
            block.canEdit = canEdit;
            if (block.canEdit)
            {
                string baseName = "_Prop" + block.name;
                block.edit = new Button(ID + baseName + "Edit", this, "Edit Properties", "edit-button", "Edit", new EventFunc(this.Edit_Click));
                block.cancel = new Button(ID + baseName + "Cancel", this, "Cancel", "cancel-button", "Cancel", new EventFunc(this.Cancel_Click));
                block.save = new Button(ID + baseName + "Save", this, "Save", "save-button", "Save", new EventFunc(this.Save_Click));
            }
            // New blocks go at the end, which sets their order on the page.
            this.blocks.Get().Add(block);

            return block;
        }

        /// <summary>
        /// Replaces a block's properties and creates the block if needed. Each Property in every
        /// group becomes one MessageProperty, flattened in order: groups of 2 and 3 properties give
        /// _Prop{name}0 through _Prop{name}4 and a numProperties of 5. A null array leaves the
        /// block empty with numProperties set to 0.
        /// </summary>
        public void ShowProperties(string blockName, PropertyGroup[] properties, string heading, bool canEdit = false)
        {
            PropertyBlock block = this.GetOrCreatePropertyBlock(blockName, canEdit);
            block.properties.Clear();

            if (properties != null)
            {
                string baseName = "_Prop" + block.name;

                foreach (PropertyGroup group in properties)
                {
                    foreach (Property property in group.property)
                    {
                        MessageProperty messageProperty = this.CreateProperty(block.properties, baseName);
                        messageProperty.SetProperty(property);
                        messageProperty.Update();
                    }
                }
            }

            block.numProperties = block.properties.Count;
            block.header = heading;

            this.Update();
        }

        private MessageProperty CreateProperty(List<MessageProperty> properties, string baseName)
        {
            int num = properties.Count;

            MessageProperty property = new MessageProperty(ID + baseName + num.ToString(), this.Page);
            properties.Add(property);
            property.Page_Load();

            return property;
        }

        public SetProperty[] AssembleValues(string blockName)
        {
            PropertyBlock block = this.GetPropertyBlock(blockName);
            if (block == null)
            {
                // Unknown block names yield an empty array rather than null.
                return new SetProperty[] { };
            }
            List<SetProperty> result = new List<SetProperty>();
            foreach (MessageProperty property in block.properties)
            {
                // Each property appends its own SetProperty entries to the shared result list.
                property.AssembleValues(result);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Does nothing unless the container implements IEditProperties. It acts on the first block
        /// with canEdit set and then stops: it switches that block to editing, clears its errors,
        /// and reloads it with the container's editable properties while keeping its header and
        /// canEdit.
        /// </summary>
        private void Edit_Click()
        {
            if (!(this.container is IEditProperties))
            {
                return;
            }

            foreach (PropertyBlock block in this.blocks.Get())
            {
                if (block.canEdit)
                {
                    block.editing = true;
                    block.errorsEncoded = null;
                    PropertyGroup[] properties = Pointer.KeepNotNull<PropertyGroup>(((IEditProperties)this.container).EditableProperties(this));
                    this.ShowProperties(block.name, properties, block.header, block.canEdit);
                    this.Update();
                    break;
                }
            }
        }

        /// <summary>
        /// Leaves editing mode on the first editable block and hands the cancel to the container.
        /// The block's properties are not reloaded here.
        /// </summary>
        private void Cancel_Click()
        {
            if (!(this.container is IEditProperties))
            {
                return;
            }

            foreach (PropertyBlock block in this.blocks.Get())
            {
                if (block.canEdit)
                {
                    block.editing = false;
                    block.errorsEncoded = null;
                    ((IEditProperties)this.container).EditPropertiesCancel(this);
                    this.Update();
                    break;
                }
            }
        }

        private void Save_Click()
        {
            if (!(this.container is IEditProperties))
            {
                return;
            }

            this.Page.ShowErrors(null);

            foreach (PropertyBlock block in this.blocks.Get())
            {
                if (block.canEdit)
                {
                    block.errorsEncoded = null;
                    // The container fills errorsEncoded through the ref parameter. A false result
                    // keeps the block in editing mode so the values can be corrected and saved
                    // again.
                    if (((IEditProperties)this.container).EditPropertiesSave(this, ref block.errorsEncoded))
                    {
                        block.editing = false;
                    }
                    this.Update();
                    break;
                }
            }
        }

        public interface IEditProperties
        {
            PropertyGroup[] EditableProperties(MessageInfo messageInfo);

            void EditPropertiesCancel(MessageInfo messageInfo);

            bool EditPropertiesSave(MessageInfo messageInfo, ref string errorsEncoded);
        }

        public interface IAssignToAgent
        {
            bool ShowTicketAssign(MessageInfo messageInfo);
        }

        public string GetSelectedTopic()
        {
            return ((IContainer)this.container).GetInteractionTopicID(this);
        }

        /// <summary>
        /// Returns null before Page_Load has created ticketAssign, or while it has no
        /// assignToAgent. Otherwise returns that control's current selection.
        /// </summary>
        public string GetAssignToAgent()
        {
            if (this.ticketAssign == null || this.ticketAssign.assignToAgent == null)
            {
                return null;
            }
            return this.ticketAssign.assignToAgent.Selected();
        }
    }
}
