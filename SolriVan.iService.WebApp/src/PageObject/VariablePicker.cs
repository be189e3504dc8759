/*
 * Builds the HTML for a tabbed picker whose links, on mouse-down, call the client-side
 * variablePicker.insertText to put a template tag or a canned text into the element named by
 * destID. Html writes up to three tabs and their panels: message variables, stock responses and
 * form variables. It picks which one starts visible from the show flags and fills each panel from
 * the set VariableKind and FormKind flags plus the page's accessible properties, lists and
 * campaigns. Stock responses come from a service form returned as JSON, split into segment and
 * agent groups, and cached in per-picker ViewStateVar fields. SetSegment clears the segment cache
 * and the search button refetches and filters both groups, so each changes what the next Html call
 * renders.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using Sample;
using System.Text;
using SolriVan.Shared;
using static SolriVan.iService.WebApp.PageObject.PageObject;

using proxy = SampleProxy.iService;
using Reflection = SolriVan.Shared.Reflection;

namespace SolriVan.iService.WebApp.PageObject
{
    /// <summary>
    /// Configuration lives in public fields that Html reads at render time, so any field changed
    /// before Html is called takes effect in that render.
    /// </summary>
    public class VariablePicker
    {
        /// <summary>
        /// The values are distinct powers of two so several kinds combine in variableKinds. Html
        /// lists one group per set flag, in ascending value order, because Enum.GetNames returns
        /// names sorted by value.
        /// </summary>
        [Flags]
        public enum VariableKind
        {
            Contact = 1,
            Question = 2,
            Answer = 4,
            Links = 8,
            Time = 16
        }

        /// <summary>
        /// Same scheme for the form tab: each set bit in formKinds adds one group. For example,
        /// Basic | Lists = 9 shows the Basic group and then the Lists group.
        /// </summary>
        [Flags]
        public enum FormKind
        {
            Basic = 1,
            Contact = 2,
            Interaction = 4,
            Lists = 8,
            Campaigns = 16,
            Conditionals = 32,
            LoggedIn = 64,
            MyAccount = 128,
            AskAQuestion = 256,
            FindAnswers = 512
        }

        /// <summary>
        /// One canned response as deserialized from the service JSON, with the lowercase public
        /// fields receiving the values. It is Serializable because arrays of it are stored in
        /// ViewStateVar fields.
        /// </summary>
        [Serializable]
        public class Stock
        {
            public string id;
            public string name;
            public string description;
            public string bodyHtml;

            public string ID { get { return id; } set { id = value; } }
            public string Name { get { return name; } set { name = value; } }

            /// <summary>
            /// An empty search matches everything. Otherwise a case-insensitive substring of
            /// bodyHtml or name is enough, and description is never searched. For example, "REFUND"
            /// matches a response named "Refund policy" even when its body lacks the word.
            /// </summary>
            public bool Matches(string search)
            {
                if (Compare.Empty(search))
                    return true;
                // The body is searched as stored, markup included, so a search for a tag name such
                // as "table" can match HTML bodies.
                if (CompareID.NotEmpty(bodyHtml) && bodyHtml.IndexOf(search, StringComparison.OrdinalIgnoreCase) != -1)
                    return true;
                if (CompareID.NotEmpty(name) && name.IndexOf(search, StringComparison.OrdinalIgnoreCase) != -1)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Shape of each element of the JSON array returned for stock responses. GetStockResponses
        /// expects exactly two of them, segment first and agent second.
        /// </summary>
        [Serializable]
        public class StockGroup
        {
            public string name;
            public List<Stock> responses;
        }


        /// <summary>
        /// Prefix for every element id and view-state key this picker writes, so two pickers on one
        /// page need different IDs.
        /// </summary>
        public string ID;
        private PageObject owner;
        /// <summary>
        /// Client-side id of the element that receives inserted text; it is passed into every
        /// onclick and onmousedown handler the picker writes.
        /// </summary>
        public string destID;
        /// <summary>
        /// These flags choose which tabs render. showVariablesFirst only decides whether the
        /// Variables tab starts active.
        /// </summary>
        public bool showMessageVariables = true;
        public bool showFormVariables = false;
        public bool showStockResponses = true;
        /// <summary>
        /// Read only in the Links group, where it adds the unsubscribe and url-definition entries.
        /// </summary>
        public bool showUnsubscribeLinks = true;
        public bool showVariablesFirst = true;
        public VariableKind variableKinds;
        public FormKind formKinds;
        /// <summary>
        /// When set, adds the &lt;a&gt; and &lt;img&gt; link variants and makes stock bodies go in
        /// as HTML rather than plain text.
        /// </summary>
        public bool isHtml;
        /// <summary>
        /// Cached segment and agent responses, where null means not yet fetched. Html refetches
        /// both when either one is null.
        /// </summary>
        public ViewStateVar<Stock[]> responsesAgent;
        public ViewStateVar<Stock[]> responsesSegment;
        /// <summary>
        /// Segment sent with each stock-response request. It starts empty and is changed through
        /// SetSegment.
        /// </summary>
        public ViewStateVar<string> segmentID;
        public TextBox searchString;
        public Button searchButton;

        /// <summary>
        /// State keys and control ids are all derived from ID. For example, ID "Pick" gives
        /// view-state keys PickStockAgent, PickStockSegment and PickSegmentID.
        /// </summary>
        public VariablePicker(string ID, PageObject owner, VariableKind variableKinds, FormKind formKinds, bool isHtml, string destID)
        {
            this.ID = ID;
            this.variableKinds = variableKinds;
            this.formKinds = formKinds;
            this.isHtml = isHtml;
            this.destID = destID;
            this.owner = owner;
            responsesAgent = new ViewStateVar<Stock[]>(ID + "StockAgent", null, ((PageObject)owner).Page);
            responsesSegment = new ViewStateVar<Stock[]>(ID + "StockSegment", null, ((PageObject)owner).Page);
            segmentID = new ViewStateVar<string>(ID + "SegmentID", "", ((PageObject)owner).Page);
            searchButton = new Button(ID + "Search", owner, "Search", "search", ID + "StockSearch", Search_Click);
            searchString = new TextBox(ID + "SegmentSearch", owner, "", "segment-search");
            // Ties the search textbox to the search button through enterButton; the button's click
            // handler is Search_Click.
            searchString.enterButton = searchButton;
        }

        /// <summary>
        /// Appends the whole picker markup to html in a fixed order: tab strip, then the Variables,
        /// Stock and Form panels for whichever show flags are set. It calls the service when either
        /// stock cache is null.
        /// </summary>
        public void Html(StringBuilder html)
        {
            FormatLine(html, "<div id=\"{0}\" class=\"variable-picker\">", ID);

            AppendLine(html, "    <table class=\"picker-tabs\"><tr>");

            // At most one of these is true. Variables wins only when showVariablesFirst is set,
            // then Stock, then Form. For example, showVariablesFirst false with showStockResponses
            // true makes Stock active and renders the other panels with the hidden class.
            bool theVAR = showMessageVariables && showVariablesFirst;
            bool theSTOCK = showStockResponses && !theVAR;
            bool theFORM = showFormVariables && !theVAR && !theSTOCK;

            // Each tab passes its own tab id and panel id to pickerTabClick. The panels written
            // below use the matching {ID}_Vars, {ID}_Stock and {ID}_Form ids.
            if (showMessageVariables)
                FormatLine(html, "        <td id=\"{0}_TabVars\" class=\"picker-tab {1}\"><div class=\"tab-label\"><a href=\"\" onclick=\"variablePicker.pickerTabClick('{0}', '{0}_TabVars', '{0}_Vars', '{2}'); return false;\">Variables</a></div></td><td class=\"tab-divider\"></td>", ID, theVAR ? "active" : "inactive", destID);
            if (showStockResponses)
                FormatLine(html, "        <td id=\"{0}_TabStock\" class=\"picker-tab {1}\"><div class=\"tab-label\"><a href=\"\" onclick=\"variablePicker.pickerTabClick('{0}', '{0}_TabStock', '{0}_Stock', '{2}'); return false;\">Stock&nbsp;Responses</a><div></td><td class=\"tab-divider\"></td>", ID, theSTOCK ? "active" : "inactive", destID);
            if (showFormVariables)
                FormatLine(html, "        <td id=\"{0}_TabForm\" class=\"picker-tab {1}\"><div class=\"tab-label\"><a href=\"\" onclick=\"variablePicker.pickerTabClick('{0}', '{0}_TabForm', '{0}_Form', '{2}'); return false;\">Form&nbsp;Variables</a><div></td><td class=\"tab-divider\"></td>", ID, theFORM ? "active" : "inactive", destID);
            AppendLine(html, "    <td class=\"tab-filler\">&nbsp;</td></tr></table>");

            if (showMessageVariables)
            {
                // Inactive panels are still rendered in full and only marked hidden.
                FormatLine(html, "    <div id=\"{0}_Vars\" class=\"choices variables{1}\">", ID, theVAR ? "" : " hidden");
                // Only the first group actually emitted gets first-group, whichever flag it
                // belongs to.
                bool theFirstType = true;
                // Iterates names rather than values so the group heading can show the enum name as
                // is.
                foreach (string typeName in Enum.GetNames(typeof(VariableKind)))
                {
                    VariableKind type = Reflection.ParseEnum<VariableKind>(typeName);
                    // Each type here is a single flag, so this is a plain bit test against the
                    // selected kinds.
                    if ((variableKinds & type) != 0)
                    {
                        FormatLine(html, "    <div class=\"group{0}\">", theFirstType ? " first-group" : "");
                        FormatLine(html, "    <div class=\"group-name\">{0}</div>", typeName);
                        // odd and first are passed by ref through HtmlItem, so odd/even row
                        // classes alternate across every item in the group.
                        bool theOdd = true;
                        bool theFirst = true;

                        if (type == VariableKind.Contact)
                        {
                            HtmlItem(html, ref theOdd, ref theFirst, "Name", "$value -customer(name)$");
                            proxy.PropertyGroup thePrevGroup = null;
                            // A segment heading is written whenever the owning group object
                            // differs by reference from the previous property's. Properties of one
                            // group therefore get a single heading only if they come out adjacent.
                            foreach (proxy.Property theProp in owner.Page.AccessibleContactProperties)
                            {
                                proxy.PropertyGroup theGroup = owner.Page.ContactPropertyOwner(theProp);
                                if (object.ReferenceEquals(theGroup, thePrevGroup) == false)
                                {
                                    thePrevGroup = theGroup;
                                    FormatLine(html, "<div class=\"segment\">{0}:</div>", HttpUtility.HtmlEncode(thePrevGroup.name));
                                }
                                // The property name goes through ScriptLiteral because it lands
                                // inside a single-quoted JavaScript string within an HTML
                                // attribute. The \' sequences are JavaScript escapes that become
                                // plain quotes around the name in the inserted tag.
                                HtmlItem(html, ref theOdd, ref theFirst, theProp.name, string.Format("$value -customer(property\\'{0}\\')$", ScriptLiteral(theProp.name)));
                            }
                        }
                        else if (type == VariableKind.Answer || type == VariableKind.Question)
                        {
                            // Question and Answer share these six entries; only the Answer group
                            // adds Quoted Question. With both flags set, the entries appear once
                            // in each group.
                            HtmlItem(html, ref theOdd, ref theFirst, "Email", "$value -question(fromemail)$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Reference Number", "$value -question(ref)$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Original Date", "$value -question(date)$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Original Time", "$value -question(time)$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Subject", "$value -question(subject)$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Original Body", "$value -question(body)$");
                            if (type == VariableKind.Answer)
                                HtmlItem(html, ref theOdd, ref theFirst, "Quoted Question", "$value -question(quotedbody)$");
                        }
                        else if (type == VariableKind.Links)
                        {
                            // These entries insert the literal words changeme and setme inside the
                            // tag text.
                            HtmlItem(html, ref theOdd, ref theFirst, "Link", "$link changeme$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Link w/ Url", "$link changeme -url \\'changeme\\'$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Link My Account Subscriptions", "$link myaccount -url \\'Form.aspx?formID=setme\\'$");
                            if (showUnsubscribeLinks)
                            {
                                HtmlItem(html, ref theOdd, ref theFirst, "Link Unsubscribe", "$link unsub$");
                                HtmlItem(html, ref theOdd, ref theFirst, "Link Url Definition", "$link changeme -url \\'changeme\\' -def$");
                            }
                            if (isHtml)
                            {
                                // HtmlItem HTML-encodes labels, so "<a></a>" shows as literal text
                                // in the list.
                                HtmlItem(html, ref theOdd, ref theFirst, "<a></a> Link", "$linka changeme -text \\'changeme\\'$");
                                HtmlItem(html, ref theOdd, ref theFirst, "<a></a> Link w/Url", "$linka changeme  -text \\'changeme\\' -url \\'changeme\\'$");
                                HtmlItem(html, ref theOdd, ref theFirst, "<a></a> Link My Account Subscriptions", "$linka myaccount -text \\'changeme\\' -url \\'Form.aspx?formID=setme\\'$");
                                if (showUnsubscribeLinks)
                                    HtmlItem(html, ref theOdd, ref theFirst, "<a></a> Link Unsubscribe", "$linka unsub -text \\'changeme\\'$");
                                HtmlItem(html, ref theOdd, ref theFirst, "<img /> Viewed Tracking Image", "$linkimg viewed$");
                            }
                        }
                        else if (type == VariableKind.Time)
                        {
                            // Time offers a single entry.
                            HtmlItem(html, ref theOdd, ref theFirst, "Today", "$value -today$");
                        }
                        AppendLine(html, "    </div>");
                        theFirstType = false;
                    }
                }
                AppendLine(html, "    </div>");
            }

            if (showStockResponses)
            {
                // Either cache being null triggers one fetch that refills both. So SetSegment,
                // which clears only the segment cache, also replaces any filtered agent list left
                // by a search.
                if (responsesAgent.Get() == null || responsesSegment.Get() == null)
                {
                    StockGroup segment = null;
                    StockGroup agent = null;
                    // Both refs start null and segment.responses is read right after, so this
                    // relies on GetStockResponses handing back non-null groups and lists.
                    GetStockResponses(owner.Page.proxy, segmentID.Get(), ref segment, ref agent);
                    responsesSegment.Set(segment.responses.ToArray());
                    responsesAgent.Set(agent.responses.ToArray());
                }

                FormatLine(html, "    <div id=\"{0}_Stock\" class=\"choices stock{1}\">", ID, theSTOCK ? "" : " hidden");
                // The search box and its button render inside the Stock panel, above both response
                // groups.
                FormatLine(html, "{0}", searchString.Html(true));

                FormatLine(html, "{0}", searchButton.HtmlAjax(true));
                AppendLine(html, "        <div class=\"group first-group\">");
                FormatLine(html, "        <div class=\"group-name\">Segment Responses</div>");
                HtmlStockItems(html, responsesSegment.Get());
                AppendLine(html, "        </div>");
                AppendLine(html, "        <div class=\"group\">");
                AppendLine(html, "        <div class=\"group-name\">Agent Responses</div>");
                HtmlStockItems(html, responsesAgent.Get());
                AppendLine(html, "        </div>");
                AppendLine(html, "    </div>");
            }

            if (showFormVariables)
            {
                // The Form panel follows the same tab and group pattern as the Variables panel,
                // driven by formKinds.
                FormatLine(html, "    <div id=\"{0}_Form\" class=\"choices variables{1}\">", ID, theFORM ? "" : " hidden");
                AppendLine(html, "    Add -required to any $input$ to make the field required.<br/>");
                bool theFirstType = true;
                foreach (string typeName in Enum.GetNames(typeof(FormKind)))
                {
                    FormKind type = Reflection.ParseEnum<FormKind>(typeName);
                    if ((formKinds & type) != 0)
                    {
                        FormatLine(html, "    <div class=\"group{0}\">", theFirstType ? " first-group" : "");
                        FormatLine(html, "    <div class=\"group-name\">{0}</div>", typeName);
                        bool theOdd = true;
                        bool theFirst = true;

                        if (type == FormKind.Basic)
                        {
                            // Each template carries the literal placeholder id text for the user
                            // to replace.
                            HtmlItem(html, ref theOdd, ref theFirst, "Any Field", "$input -id\\'enteruniquenamehere\\'$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Any Text Area", "$input -textarea -id\\'enteruniquenamehere\\'$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Form Login", "$loginname -id\\'enterniquenamehere\\'$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Form Password", "$loginpassword -id\\'enterniquenamehere\\'$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Error Message", "$errormessage$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Form ID", "$value -formID$");
                        }
                        else if (type == FormKind.Contact)
                        {
                            // Three label/value pairs give one row: Email Address followed by
                            // bracketed Confirm and Self List links.
                            HtmlItem(html, ref theOdd, ref theFirst, "Email Address", "$input -email -id\\'enteruniquenamehere\\'$", "Confirm", "$input -email -id\\'enteruniquenamehere\\' -confirm\\'uniquenameofwhatthisconfirms\\'$", "Self List", "$input -email(self) -id\\'enteruniquenamehere\\'$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Password", "$input -password -id\\'enteruniquenamehere\\'$", "Confirm", "$input -password -id\\'enteruniquenamehere\\' -confirm\\'uniquenameofwhatthisconfirms\\'$");
                            proxy.PropertyGroup thePrevGroup = null;
                            foreach (proxy.Property theProp in owner.Page.AccessibleContactProperties)
                            {
                                proxy.PropertyGroup theGroup = owner.Page.ContactPropertyOwner(theProp);
                                if (object.ReferenceEquals(theGroup, thePrevGroup) == false)
                                {
                                    thePrevGroup = theGroup;
                                    FormatLine(html, "<div class=\"segment\">{0}:</div>", HttpUtility.HtmlEncode(thePrevGroup.name));
                                }
                                // Properties with descriptions get a second Desc link whose tag
                                // adds -description. The property id follows -contactProperty with
                                // no separator; for example, id 7 named City gives
                                // -contactProperty7\'City\'.
                                if (theProp.hasDescriptions == false)
                                    HtmlItem(html, ref theOdd, ref theFirst, theProp.name, string.Format("$input -contactProperty{0}\\'{1}\\' -id\\'enteruniquenamehere\\'$", theProp.propertyID, ScriptLiteral(theProp.name)));
                                else
                                    HtmlItem(html, ref theOdd, ref theFirst, theProp.name, string.Format("$input -contactProperty{0}\\'{1}\\' -id\\'enteruniquenamehere\\'$", theProp.propertyID, ScriptLiteral(theProp.name)), "Desc", string.Format("$input -contactProperty{0}\\'{1}\\' -id\\'enteruniquenamehere\\' -description\\'uniquenameofwhatthisdescribes\\'$", theProp.propertyID, ScriptLiteral(theProp.name)));

                            }
                        }
                        else if (type == FormKind.Interaction)
                        {
                            HtmlItem(html, ref theOdd, ref theFirst, "Subject", "$input -id\\'enteruniquenamehere\\'$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Body", "$input -textarea -id\\'enteruniquenamehere\\'$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Note", "$input -textarea -id\\'enteruniquenamehere\\'$");
                            // This entry inserts raw file inputs rather than a template tag. The
                            // &quot; entities become quotes once the browser decodes the
                            // attribute, and each \r\n reaches JavaScript as a newline escape.
                            HtmlItem(html, ref theOdd, ref theFirst, "File Upload", "<input type=&quot;file&quot; name=&quot;enteruniquenamehereA&quot; />\\r\\n<input type=&quot;file&quot; name=&quot;enteruniquenamehereB&quot; />\\r\\n");
                            // Interaction properties use the same one-or-two-link scheme as
                            // contact properties, but without group headings.
                            foreach (proxy.InteractionPropertyDefinitionsList theProp in owner.Page.AccessibleInteractionProperties)
                            {
                                if (theProp.hasDescriptions == false)
                                    HtmlItem(html, ref theOdd, ref theFirst, theProp.name, string.Format("$input -interactionProperty{0}\\'{1}\\' -id\\'enteruniquenamehere\\'$", theProp.propertyID, ScriptLiteral(theProp.name)));
                                else
                                    HtmlItem(html, ref theOdd, ref theFirst, theProp.name, string.Format("$input -interactionProperty{0}\\'{1}\\' -id\\'enteruniquenamehere\\'$", theProp.propertyID, ScriptLiteral(theProp.name)), "Desc", string.Format("$input -interactionProperty{0}\\'{1}\\' -id\\'enteruniquenamehere\\' -description\\'uniquenameofwhatthisdescribes\\'$", theProp.propertyID, ScriptLiteral(theProp.name)));
                            }
                        }
                        else if (type == FormKind.Lists)
                        {
                            // One entry per accessible mailing list; the list id is appended
                            // directly to -addtolist.
                            foreach (proxy.MassMailingListList theList in owner.Page.AccessibleMailingLists)
                                HtmlItem(html, ref theOdd, ref theFirst, theList.name, string.Format("$input -addtolist{0}\\'{1}\\' -id\\'enteruniquenamehere\\'$", theList.listID, ScriptLiteral(theList.name)));
                        }
                        else if (type == FormKind.Campaigns)
                        {
                            // One entry per accessible campaign; the campaign id is appended
                            // directly to -addtocampaign.
                            foreach (proxy.MassMailingCampaignList theItem in owner.Page.AccessibleCampaigns)
                                HtmlItem(html, ref theOdd, ref theFirst, theItem.name, string.Format("$input -addtocampaign{0}\\'{1}\\' -id\\'enteruniquenamehere\\'$", theItem.campaignID, ScriptLiteral(theItem.name)));
                        }
                        else if (type == FormKind.Conditionals)
                        {
                            // Each \r\n reaches JavaScript as a newline escape, so these
                            // conditionals insert as several lines. The With Else link adds an
                            // $else$ branch.
                            HtmlItem(html, ref theOdd, ref theFirst, "Logged In", "$if -loggedin$\\r\\n$endif$\\r\\n", "With Else", "$if -loggedin$\\r\\n$else$\\r\\n$endif$\\r\\n");
                            HtmlItem(html, ref theOdd, ref theFirst, "Post", "$if -ispostback$\\r\\n$endif$\\r\\n", "With Else", "$if -ispostback$\\r\\n$else$\\r\\n$endif$\\r\\n");
                            HtmlItem(html, ref theOdd, ref theFirst, "Submit Success", "$if -submitsuccess$\\r\\n$endif$\\r\\n", "With Else", "$if -submitsuccess$\\r\\n$else$\\r\\n$endif$\\r\\n");
                        }
                        else if (type == FormKind.MyAccount)
                        {
                            // Each entry inserts a full if/repeat/else block with the per-item
                            // values and a checkbox-style input.
                            HtmlItem(html, ref theOdd, ref theFirst, "Mailing Lists", "$if -myaccountlists$\\r\\n$repeat -myaccountlists$\\r\\n  $value -myaccountlist(id)$\\r\\n  $value -myaccountlist(name)$\\r\\n  $value -myaccountlist(description)$\\r\\n  $input -id\\'enteruniquenamehere\\' -myaccount(list)$\\r\\n$endrepeat$\\r\\n$else$\\r\\nNo Mailing Lists\\r\\n$endif$\\r\\n");
                            HtmlItem(html, ref theOdd, ref theFirst, "Campaigns", "$if -myaccountcampaigns$\\r\\n$repeat -myaccountcampaigns$\\r\\n  $value -myaccountcampaign(id)$\\r\\n  $value -myaccountcampaign(name)$\\r\\n  $value -myaccountcampaign(description)$\\r\\n  $input -id\\'enteruniquenamehere\\' -myaccount(campaign)$\\r\\n$endrepeat$\\r\\n$else$\\r\\nNo Campaigns\\r\\n$endif$\\r\\n");
                            HtmlItem(html, ref theOdd, ref theFirst, "Articles", "$if -myaccountarticles$\\r\\n$repeat -myaccountarticles$\\r\\n  $value -myaccountarticle(id)$\\r\\n  $value -myaccountarticle(subject)$\\r\\n  $value -myaccountarticle(topic)$\\r\\n  $input -id\\'enteruniquenamehere\\' -myaccount(article)$\\r\\n$endrepeat$\\r\\n$else$\\r\\nNo Article Subscriptions\\r\\n$endif$\\r\\n");
                        }
                        else if (type == FormKind.LoggedIn)
                        {
                            // Values for the current logged-in session.
                            HtmlItem(html, ref theOdd, ref theFirst, "User Name", "$value -loggedin(name)$");
                            HtmlItem(html, ref theOdd, ref theFirst, "User Contact ID", "$value -loggedin(contactid)$");
                            HtmlItem(html, ref theOdd, ref theFirst, "Session ID", "$value -loggedin(sessionID)$");
                        }
                        else if (type == FormKind.AskAQuestion)
                        {
                            // Single input tag listing public topics.
                            HtmlItem(html, ref theOdd, ref theFirst, "Public Topics", "$input -id\\'enteruniquenamehere\\' -topics$");
                        }
                        else if (type == FormKind.FindAnswers)
                        {
                            // The flat and tree variants print the same topic fields. The tree
                            // version nests one further repeat level for child topics.
                            HtmlItem(html, ref theOdd, ref theFirst, "Topics - Flat", "$repeat -topics(findanswer)$\\r\\n  $value -topic(id)$\\r\\n  $value -topic(parentid)$\\r\\n  $value -topic(name)$\\r\\n  $value -topic(messagecount)$\\r\\n  $value -topic(segmentid)$\\r\\n  $value -topic(segmentname)$\\r\\n  $value -topic(visibility)$\\r\\n$endrepeat$\\r\\n");
                            HtmlItem(html, ref theOdd, ref theFirst, "Topics - Tree", "$repeat -topictree(findanswer)$\\r\\n  $value -topic(id)$\\r\\n  $value -topic(parentid)$\\r\\n  $value -topic(name)$\\r\\n  $value -topic(messagecount)$\\r\\n  $value -topic(segmentid)$\\r\\n  $value -topic(segmentname)$\\r\\n  $value -topic(visibility)$\\r\\n  $if -topictree(findanswer)$\\r\\n    $repeat -topictree(findanswer)$\\r\\n      $value -topic(id)$\\r\\n      $value -topic(parentid)$\\r\\n      $value -topic(name)$\\r\\n      $value -topic(messagecount)$\\r\\n      $value -topic(segmentid)$\\r\\n      $value -topic(segmentname)$\\r\\n      $value -topic(visibility)$\\r\\n    $endrepeat$\\r\\n  $endif$\\r\\n$endrepeat$\\r\\n");
                            // The -P parameters reference other inputs by name, plus fixed page 1,
                            // 100 per page and reverse date sort.
                            HtmlItem(html, ref theOdd, ref theFirst, "Article List For Topic", "$if -articlelist(topic) -Ptopic\\'nameofinputwithtopicID\\' -Ppagenum\\'1\\' -Pperpage\\'100\\' -Psort\\'DATE_REVERSE\\'$\\r\\n$repeat -articlelist(topic) -Ptopic\\'nameofinputwithtopicID\\' -Ppagenum\\'1\\' -Pperpage\\'100\\' -Psort\\'DATE_REVERSE\\'$\\r\\n  $value -articlelist(id)$\\r\\n  $value -articlelist(subject)$\\r\\n  $value -articlelist(date)$\\r\\n  $value -articlelist(topicid)$\\r\\n  $value -articlelist(topicname)$\\r\\n  $value -articlelist(rating)$\\r\\n  $value -articlelist(viewcount)$\\r\\n  $value -articlelist(public)$\\r\\n$endrepeat$\\r\\n$else$\\r\\nNo Articles\\r\\n$endif$\\r\\n");
                            HtmlItem(html, ref theOdd, ref theFirst, "Article Search Results In Topic", "$if -articlelist(search) -Ptopic\\'nameofinputwithtopicID\\' -Psearchid\\'nameofinputwithsearchterms\\' -Ppagenum\\'1\\' -Pperpage\\'100\\' -Psort\\'DATE_REVERSE\\'$\\r\\n$repeat -articlelist(search) -Ptopic\\'nameofinputwithtopicID\\' -Psearchid\\'nameofinputwithsearchterms\\' -Ppagenum\\'1\\' -Pperpage\\'100\\' -Psort\\'DATE_REVERSE\\'$\\r\\n  $value -articlelist(id)$\\r\\n  $value -articlelist(subject)$\\r\\n  $value -articlelist(date)$\\r\\n  $value -articlelist(topicid)$\\r\\n  $value -articlelist(topicname)$\\r\\n  $value -articlelist(rating)$\\r\\n  $value -articlelist(viewcount)$\\r\\n  $value -articlelist(public)$\\r\\n$endrepeat$\\r\\n$else$\\r\\nNo Articles\\r\\n$endif$\\r\\n");
                            HtmlItem(html, ref theOdd, ref theFirst, "Article Data", "$if -article -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(id) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(subject) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(date) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(question) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(answer) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(public) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(segmentid) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(segmentname) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(topicid) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(topicname) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(viewcount) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(rating) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(myrating) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $value -article(creatorname) -Pid\\'nameofinputwitharticleID\\'$\\r\\n  $if -attachments -Pid\\'nameofinputwitharticleID\\'$\\r\\n    $repeat -attachments -Pid\\'nameofinputwitharticleID\\'$\\r\\n      $value -attachment(id)$\\r\\n      $value -attachment(ownerid)$\\r\\n      $value -attachment(name)$\\r\\n    $endrepeat$\\r\\n  $else$\\r\\n    No attachments.\\r\\n  $endif$\\r\\n$else$\\r\\nNo Article Found\\r\\n$endif$\\r\\n");
                        }

                        AppendLine(html, "    </div>");
                        theFirstType = false;
                    }
                }
                AppendLine(html, "    </div>");
            }

            AppendLine(html, "</div>");
        }

        /// <summary>
        /// Asks the service to render a fixed form name, with the segment id as its only parameter,
        /// and reads the form body as JSON. When the result is not a two-element array, segment and
        /// agent keep whatever the caller passed in.
        /// </summary>
        public static void GetStockResponses(SampleProxy.iService.iService proxy, string segmentID, ref StockGroup segment, ref StockGroup agent)
        {
            SampleProxy.iService.FormsDisplayResult theResult = proxy.FormsDisplay("dotnetapp-json-stockresponses", Ext.Array(Ext.KV("segmentID", segmentID)));
            // MaxJsonLength is raised well above the serializer's default so large response bodies
            // can be deserialized.
            List<StockGroup> theGroups = new JavaScriptSerializer { MaxJsonLength = 20000000 }.Deserialize<List<StockGroup>>(theResult.body);
            if (theGroups != null && theGroups.Count == 2)
            {
                segment = theGroups[0];
                agent = theGroups[1];
            }
            // Callers pass null refs and read .responses right after, so these four lines are what
            // they depend on for usable values.
            segment = String.NotNull(segment);
            segment.responses = String.NotNull(segment.responses);
            agent = String.NotNull(agent);
            agent.responses = String.NotNull(agent.responses);
        }

        /// <summary>
        /// Only a change of segment clears the cache, so calling this with the current id costs no
        /// refetch. A new id makes the next Html call fetch both groups.
        /// </summary>
        public void SetSegment(string segmentID)
        {
            if (!Compare.Comp(segmentID, this.segmentID.Get()))
            {
                this.segmentID.Set(segmentID);
                responsesSegment.Set(null);
            }
        }

        /// <summary>
        /// Each response yields one row with two links. The name link inserts a $stock$ tag that
        /// refers to the response by id and name. The Text link inserts the body, copied from a
        /// hidden textarea.
        /// </summary>
        private void HtmlStockItems(StringBuilder html, Stock[] responses)
        {
            bool theOdd = true;
            bool theFirst = true;

            // responses must not be null; Html always passes arrays built with ToArray.
            foreach (Stock response in responses)
            {
                FormatLine(html, "<div class=\"item {0}{1}\">", theOdd ? "odd" : "even", theFirst ? " first-item" : "");
                FormatLine(html, "<a href=\"\" onclick=\"javascript:variablePicker.focusAfterInsert('{1}'); return false;\" onmousedown=\"javascript:variablePicker.insertText('{1}', '{2}'); \">{0}</a>", HttpUtility.HtmlEncode(response.name), destID, string.Format("$stock -id\\'{0}\\' -name\\'{1}\\'$", ScriptLiteral(response.id), ScriptLiteral(response.name)));
                // In HTML mode, bodies lose their CRLF pairs. In plain mode, the body is converted
                // through Message.CreatePlainBody instead.
                string theBody = Pointer.KeepNotNull(isHtml ? Pointer.KeepNotNull(response.bodyHtml).Replace("\r\n", "") : Message.CreatePlainBody(response.bodyHtml));
                // The body is HTML-encoded into the textarea, so the browser decodes it back to
                // the original text, which the Text link reads with jQuery val(). The id is
                // attribute-encoded where written and script-encoded in the selector. Response ids
                // need to be unique for each lookup to find its own textarea.
                FormatLine(html, "<div class=\"all-text\"><div class=\"hidden\"><textarea id=\"{2}\">{1}</textarea></div><a href=\"\" onclick=\"javascript:variablePicker.focusAfterInsert('{0}'); return false;\" onmousedown=\"javascript:variablePicker.insertText('{0}', $('#{3}').val());\">Text</a></div>", destID, HttpUtility.HtmlEncode(theBody), HttpUtility.HtmlAttributeEncode(ID + "_StockText" + response.id), ScriptLiteral(ID + "_StockText" + response.id));
                AppendLine(html, "</div>");
                theOdd = !theOdd;
                theFirst = false;
            }
        }

        /// <summary>
        /// JavaScript-escapes first, then HTML-attribute-encodes, the reverse of the order in which
        /// the browser undoes them: it decodes the attribute before running the script. A quote in
        /// the value therefore cannot end the surrounding single-quoted string.
        /// </summary>
        private static string ScriptLiteral(string value)
        {
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value));
        }

        /// <summary>
        /// variables holds label/value pairs and needs an even length; the first pair is written
        /// plainly and each further pair is wrapped in " &amp;nbsp; (" and ")". Values go into the
        /// script unencoded, so callers pass text already safe inside a single-quoted JavaScript
        /// string in an HTML attribute. Labels are HTML-encoded. After the row, odd flips and first
        /// clears for the caller's next item.
        /// </summary>
        private void HtmlItem(StringBuilder html, ref bool odd, ref bool first, params string[] variables)
        {
            FormatLine(html, "<div class=\"item {0}{1}\">", odd ? "odd" : "even", first ? " first-item" : "");
            string pre = "";
            string post = "";
            for (int i = 0; i < variables.Length; i += 2)
            {
                string label = variables[i];
                string variable = variables[i + 1];
                // Insertion happens on mousedown. The click handler only refocuses the destination
                // and returns false, so the empty href does not reload the page.
                FormatLine(html, "{3}<a href=\"\" onclick=\"javascript:variablePicker.focusAfterInsert('{0}'); return false;\" onmousedown=\"javascript:variablePicker.insertText('{0}', '{1}'); \">{2}</a>{4}", destID, variable, HttpUtility.HtmlEncode(label), pre, post);
                pre = " &nbsp; (";
                post = ")";
            }
            AppendLine(html, "</div>");
            odd = !odd;
            first = false;
        }

        /// <summary>
        /// Always refetches from the service instead of filtering the cached arrays, so a broader
        /// search after a narrower one finds the dropped responses again. The filtered arrays are
        /// written back to both caches; since they are not null, the next Html renders them without
        /// refetching.
        /// </summary>
        private void Search_Click()
        {
            StockGroup segment = null;
            StockGroup agent = null;
            GetStockResponses(owner.Page.proxy, segmentID.Get(), ref segment, ref agent);
            string search = searchString.Get();
            // Iterates a copy, because removing from the List being enumerated would throw.
            foreach (Stock response in segment.responses.ToArray())
                if (response.Matches(search) == false)
                    segment.responses.Remove(response);
            foreach (Stock response in agent.responses.ToArray())
                if (response.Matches(search) == false)
                    agent.responses.Remove(response);
            // An empty search keeps every response, which restores the full lists in the cache.
            responsesSegment.Set(segment.responses.ToArray());
            responsesAgent.Set(agent.responses.ToArray());
        }
    }
}
