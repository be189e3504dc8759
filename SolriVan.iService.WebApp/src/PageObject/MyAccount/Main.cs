/*
 * The customer's "My Account" page and its subscriptions panel. Main keeps the selected tab in
 * view state, defaulting to history and, on a first request, taken from the "mode" query
 * parameter. It creates the History, ContactDetails, Subscriptions and Password panels and
 * forwards load, load-complete and render calls to them. As their container it answers their data
 * requests with proxy calls for the logged-in account. Subscriptions fetches the account's list,
 * campaign and article subscriptions once and caches them in view state, rebuilding checkbox rows
 * from that cache on each request, and Save posts back the checked IDs.
 */
using System;
using System.Collections.Generic;
using Sample;
using System.Text;
using System.Web;
using SolriVan.Shared;
using SolriVan.iService.WebApp.PageObject.CustomerInfo;
using Reflection = SolriVan.Shared.Reflection;

namespace SolriVan.iService.WebApp.PageObject.MyAccount
{
    using SampleProxy = SampleProxy.iService;
    /// <summary>
    /// Each row's checkbox ID comes from its position in its list, so rows must be rebuilt in the
    /// same order on every request (lists, then campaigns, then articles) or posted checkbox values
    /// would attach to the wrong items.
    /// </summary>
    public class Subscriptions : PageObjectDynamic
    {
        public List<ListRow>       listRows     = new List<ListRow>();
        public List<ListRow>       campaignRows = new List<ListRow>();
        public List<ArticleRow>    articleRows  = new List<ArticleRow>();
        IContainer                 container;
        /// <summary>
        /// Cached server result; null means it has not been fetched yet or was discarded after a
        /// save, which makes Page_LoadComplete fetch it again.
        /// </summary>
        ViewStateVar<SampleProxy.MyAccountGetSubscriptionsResult>  details;
        public Button              save;

        public Subscriptions(string ID, PageCommon Page, IContainer container)
        :
        base(ID, Page)
        {
            this.container      = container;
        }
        /// <summary>
        /// One mailing-list or campaign entry with the checkbox that shows and edits membership.
        /// </summary>
        public class ListRow
        {
            public SampleProxy.MyAccountSubscriptionList item;
            public CheckBox                         onList;
        }
        /// <summary>
        /// One subscribed article; its checkbox starts checked and unchecking it removes the
        /// subscription on save.
        /// </summary>
        public class ArticleRow
        {
            public SampleProxy.MyAccountSubscribedArticleList   item;
            public CheckBox                                 subscribed;
        }
        public override void Page_Load()
        {
            base.Page_Load();
            details             = new ViewStateVar<SampleProxy.MyAccountGetSubscriptionsResult>(ID + "Details", null, Page);
            save                = new Button(ID + "Save", this, "Save Subscriptions", null, "Save", Save_Click);
            // Rebuilds the rows from the cached result so the checkboxes exist before posted
            // values are read; on a first visit the cache is empty and no rows are made here.
            foreach(var item in details.Get().KeepNotNull().list.KeepNotNull())
                CreateRow(item);
            foreach(var item in details.Get().KeepNotNull().campaign.KeepNotNull())
                CreateRowCampaign(item);
            foreach(var item in details.Get().KeepNotNull().article.KeepNotNull())
                CreateRow(item);
        }
        public void Page_LoadComplete()
        {
            // Fetches only when the panel is shown and nothing is cached, so hidden panels cost no
            // server call.
            if(IsVisible() && details.Get() == null)
                RetrieveDetails();
            base.Page_LoadComplete();
        }
        public void Page_Render()
        {
            if(!IsVisible())
                return;
            StringBuilder               html = new StringBuilder();
            AppendLine(html, "<div class=\"my-account-subscriptions\">");
            AppendLine(html, "    <div class=\"group-header\">Mailing List Subscriptions</div>");
            AppendLine(html, "    <table class=\"mailing-lists\">");
            AppendLine(html, "        <tr class=\"header\"><td class=\"name\">Name</td><td class=\"description\">Description</td><td class=\"subscribed\">Member Of</td></tr>");
            foreach(var item in listRows)
            {
                AppendLine(html, "        <tr class=\"item\">");
                FormatLine(html, "            <td class=\"name\">{0}</td>",        HttpUtility.HtmlEncode(item.item.name));
                FormatLine(html, "            <td class=\"description\">{0}</td>", HttpUtility.HtmlEncode(item.item.description));
                FormatLine(html, "            <td class=\"subscribed\">{0}</td>",  item.onList.Html());
                AppendLine(html, "        </tr>");
            }
            // An empty table still gets one placeholder row saying there is nothing to list.
            if (listRows.Count < 1)
            {
                AppendLine(html, "    <tr class=\"item\"><td class=\"name\">No Lists Exist</td><td class=\"description\">&nbsp;</td><td class=\"subscribed\">&nbsp;</td></tr>");
            }
            AppendLine(html, "        </table>");

            AppendLine(html, "    <div class=\"group-header\">Campaign Subscriptions</div>");
            AppendLine(html, "    <table class=\"mailing-lists\">");
            AppendLine(html, "        <tr class=\"header\"><td class=\"name\">Name</td><td class=\"description\">Description</td><td class=\"subscribed\">Member Of</td></tr>");
            foreach(var item in campaignRows)
            {
                AppendLine(html, "        <tr class=\"item\">");
                FormatLine(html, "            <td class=\"name\">{0}</td>", HttpUtility.HtmlEncode(item.item.name));
                FormatLine(html, "            <td class=\"description\">{0}</td>", HttpUtility.HtmlEncode(item.item.description));
                FormatLine(html, "            <td class=\"subscribed\">{0}</td>", item.onList.Html());
                AppendLine(html, "        </tr>");
            }
            if (campaignRows.Count < 1)
            {
                AppendLine(html, "    <tr class=\"item\"><td class=\"name\">No Campaigns Exist</td><td class=\"description\">&nbsp;</td><td class=\"subscribed\">&nbsp;</td></tr>");
            }
            AppendLine(html, "        </table>");

            // The Save button and error area sit between the campaign and article tables, but
            // saving sends all three sets, including the articles.
            AppendLine(html, "    <div class=\"save-button\">");
            FormatLine(html, "        {0}",  save.HtmlPost());
            AppendLine(html, "    </div>");
            FormatLine(html, "    <div class=\"error-messages\">{0}</div>", Page.errorsEncoded);
            AppendLine(html, "    <div class=\"group-header\">Find Answer Article Subscriptions</div>");
            AppendLine(html, "    <table class=\"article-subscriptions\">");
            AppendLine(html, "        <tr class=\"header\"><td class=\"topic\">Topic</td><td class=\"subject\">Subject</td><td class=\"unsubscribe\">&nbsp;</td></tr>");
            foreach(var item in articleRows)
            {
                AppendLine(html, "        <tr class=\"item\">");
                FormatLine(html, "            <td class=\"topic\">{0}</td>",       HttpUtility.HtmlEncode(item.item.topicName));
                FormatLine(html, "            <td class=\"subject\">{0}</td>",     HttpUtility.HtmlEncode(item.item.subject));
                FormatLine(html, "            <td class=\"unsubscribe\">{0}</td>", item.subscribed.Html());
                AppendLine(html, "        </tr>");
            }
            if (articleRows.Count < 1)
            {
                AppendLine(html, "    <tr class=\"item\"><td class=\"topic\">None Subscribed</td><td class=\"subject\">&nbsp;</td><td class=\"unsubscribe\">&nbsp;</td></tr>");
            }
            AppendLine(html, "        </table>");
            AppendLine(html, "</div>");
            WriteHtml(ref html);
        }
        void RetrieveDetails()
        {
            // The three arrays are passed through KeepNotNull and written back, so the stored
            // result carries the normalized arrays.
            SampleProxy.MyAccountGetSubscriptionsResult  deets   = Page.proxy.MyAccountGetSubscriptions().KeepNotNull();
            deets.list          = deets.list.KeepNotNull();
            deets.article       = deets.article.KeepNotNull();
            deets.campaign      = deets.campaign.KeepNotNull();
            // Rows may already exist from the cached result when the cache was cleared after a
            // save; clearing avoids duplicates and keeps the indexes starting at zero.
            listRows.Clear();
            articleRows.Clear();
            campaignRows.Clear();
            foreach(var item in deets.list)
                CreateRow(item);
            foreach(var item in deets.campaign)
                CreateRowCampaign(item);
            foreach(var item in deets.article)
                CreateRow(item);
            // Stored last, after the rows are built, so later requests rebuild the same rows from
            // view state in Page_Load.
            details.Set(deets);
        }
        void CreateRow(SampleProxy.MyAccountSubscriptionList     item)
        {
            ListRow                     x   = new ListRow();
            x.item              = item;
            // The index is the count before adding, e.g. the third list row gets checkbox ID ID +
            // "In2".
            int                         id  = listRows.Count;
            x.onList            = new CheckBox(ID + "In" + id.ToString(), this, item.isOnList, "");
            listRows.Add(x);
        }
        /// <summary>
        /// Campaign entries share the list item type but use their own row list and the "Campaign"
        /// ID prefix, so their indexes do not clash with list rows.
        /// </summary>
        void CreateRowCampaign(SampleProxy.MyAccountSubscriptionList     item)
        {
            ListRow                     x   = new ListRow();
            x.item              = item;
            int                         id  = campaignRows.Count;
            x.onList            = new CheckBox(ID + "Campaign" + id.ToString(), this, item.isOnList, "");
            campaignRows.Add(x);
        }
        void CreateRow(SampleProxy.MyAccountSubscribedArticleList   item)
        {
            ArticleRow                  x   = new ArticleRow();
            x.item              = item;
            int                         id  = articleRows.Count;
            // Listed articles are by definition subscribed, so every checkbox starts checked.
            x.subscribed        = new CheckBox(ID + "Article" + id.ToString(), this, true, "");
            articleRows.Add(x);
        }
        /// <summary>
        /// Sends the full set of checked IDs for each kind rather than changes; anything unchecked
        /// is left out of the request.
        /// </summary>
        public void Save_Click()
        {
            List<string> lists = new List<string>();
            foreach (var item in listRows)
            {
                if (item.onList.Get())
                {
                    lists.Add(item.item.listID);
                }
            }
            List<string> campaigns = new List<string>();
            foreach (var item in campaignRows)
            {
                if (item.onList.Get())
                {
                    campaigns.Add(item.item.listID);
                }
            }
            List<string>                articles     = new List<string>();
            // Article IDs are sent with an "article-" prefix, e.g. article 42 becomes
            // "article-42".
            foreach(var item in articleRows)
                if(item.subscribed.Get())
                    articles.Add("article-" + item.item.articleID);
            SampleProxy.MyAccountSetSubscriptionsParameter
                                        x           = new SampleProxy.MyAccountSetSubscriptionsParameter();
            x.listID            = lists.ToArray();
            x.campaignID        = campaigns.ToArray();
            x.articleID         = articles.ToArray();
            SampleProxy.BoolWithErrorsResult
                                        y           = Page.proxy.MyAccountSetSubscriptions(x).KeepNotNull();
            // On failure the cache and rows are kept, so the user's checkbox choices stay on
            // screen next to the errors.
            if(!y.success)
            {
                Page.ShowErrors(y.errors);
                return;
            }
            // After a successful save the cache is dropped, so the next Page_LoadComplete fetches
            // the saved state again while the panel is visible.
            ViewNewContact();
        }
        public void ViewNewContact()
        {
            details.Set(null);
        }
        public interface IContainer
        {
        }
    }


    /// <summary>
    /// Besides hosting the tabs, Main is the container for its child panels and for the login
    /// events, so all of their data calls go through the proxy methods below for the logged-in
    /// account.
    /// </summary>
    public class Main : PageObjectDynamic, ContactDetails.IContainer, History.IContainer, Subscriptions.IContainer, Login.ILoginEvent
    {
        /// <summary>
        /// Query-string key for the tab; AddOptions writes it and Page_Load reads it.
        /// </summary>
        public static readonly string   parameterMode    = "mode";
        public IContainer               container;
        /// <summary>
        /// Kept in view state so postbacks stay on the same tab; defaults to history.
        /// </summary>
        public ViewStateVar<Mode>       selectedTab;
        public ButtonTab<Mode>          tabHistory;
        public ButtonTab<Mode>          tabContact;
        public ButtonTab<Mode>          tabSubscriptions;
        public ButtonTab<Mode>          tabStockResponses;
        public ButtonTab<Mode>          tabPassword;
        public History                    panelHistory;
        public ContactDetails             panelContact;
        public Subscriptions              panelSubscriptions;
        public Password                   panelPassword;

        /// <summary>
        /// Wrapped in the argument list passed to container.MakeURL, which hands the arguments back
        /// to AddOptions to become query options.
        /// </summary>
        public class QueryParameters
        {
            public Mode whichMode;

            public QueryParameters(Mode whichMode)
            {
                this.whichMode      = whichMode;
            }
        }
        public Main(string ID, PageCommon Page, IContainer container)
        :
        base(ID, Page)
        {
            this.container         = container;
        }
        public override void Page_Load()
        {
            base.Page_Load();
            selectedTab         = new ViewStateVar<Mode>(ID + "Mode", Mode.history, Page);
            tabHistory          = new ButtonTab<Mode>(ID + "History", this, "Interaction History", "History", selectedTab,  Mode.history);
            tabContact          = new ButtonTab<Mode>(ID + "Contact", this, "My Details", "Contact", selectedTab, Mode.contact);
            tabSubscriptions    = new ButtonTab<Mode>(ID + "Subscriptions", this, "My Subscriptions", "Subscriptions", selectedTab, Mode.subscriptions);
            // Unlike the other tabs this one takes an extra string key, and it has no panel on
            // this page, so selecting it shows none of the four panels below.
            tabStockResponses   = new ButtonTab<Mode>(ID + "StockResponses", this, "My Stock Responses", "StockResponses", selectedTab, "Tab.MyAccount.Phrases", Mode.stock);
            tabPassword         = new ButtonTab<Mode>(ID + "Password", this, "Change Password", "Password", selectedTab, Mode.password);
            panelHistory        = new History(ID + "_History", Page, this);
            panelContact        = new ContactDetails(ID + "_Contact", Page, this, false, "Save", false);
            panelSubscriptions  = new Subscriptions(ID + "_Subscriptions", Page, this);
            panelPassword       = new Password(ID + "_Password", Page);
            
            // The URL chooses the tab only on the first request; afterwards the view-state value
            // wins, so clicking a tab is not undone by the original URL.
            if(!Page.IsPostBack)
                selectedTab.Set(Reflection.ParseEnum<Mode>(Page.RequestParam(parameterMode)));
            if(!Page.loggedIn.isLoggedIn)
                this.Page.panelLogin.ShowLogin();
            // The child panels are created and loaded on every request so that their controls
            // exist before posted values and events are processed.
            panelHistory.Page_Load();
            panelContact.Page_Load();
            panelSubscriptions.Page_Load();
            panelPassword.Page_Load();
        }
        public void Page_LoadComplete()
        {
            if(Page.loggedIn.isLoggedIn && IsVisible())
            {
                // If FindAllowedTab returns false for the selected tab, or the user lacks the
                // top-level My Account right, the user is sent to the default page.
                if(!ButtonTab<Mode>.FindAllowedTab(selectedTab, new ButtonTab<Mode>[] { tabContact, tabSubscriptions, tabHistory, tabStockResponses, tabPassword}) ||
                    !Page.accessRights.Has("Tab.Top.MyAccount"))
                    Page.Response.Redirect("Default.aspx");
                    
                AddPlaceholder();
                // Exactly the panel matching the selected tab is shown; each is placed at the spot
                // returned by LastSpot after the placeholder is added.
                panelHistory.Show(selectedTab.Get() == Mode.history, LastSpot());
                panelContact.Show(selectedTab.Get() == Mode.contact, LastSpot());
                panelSubscriptions.Show(selectedTab.Get() == Mode.subscriptions, LastSpot());
                panelPassword.Show(selectedTab.Get() == Mode.password, LastSpot());
            }
            base.Page_LoadComplete();
            panelHistory.Page_LoadComplete();
            panelContact.Page_LoadComplete();
            panelSubscriptions.Page_LoadComplete();
        }

        public void Page_Render()
        {
            // Anonymous users see nothing from this page; Page_Load has already shown the login
            // panel for them.
            if(!Page.loggedIn.isLoggedIn || !IsVisible())
                return;
            StringBuilder       html        = new StringBuilder();

            AppendLine(html, "<div class=\"main-page my-account\">");
            RenderTabs1Open(ref html, null);
            FormatLine(html, "{0}", tabHistory.HtmlPageTab(MakeURL(Mode.history), selectedTab.Get()));
            FormatLine(html, "{0}", tabContact.HtmlPageTab(MakeURL(Mode.contact), selectedTab.Get()));
            FormatLine(html, "{0}", tabSubscriptions.HtmlPageTab(MakeURL(Mode.subscriptions), selectedTab.Get()));
            FormatLine(html, "{0}", tabStockResponses.HtmlPageTab(MakeURL(Mode.stock), selectedTab.Get()));
            FormatLine(html, "{0}", tabPassword.HtmlPageTab(MakeURL(Mode.password), selectedTab.Get()));

            RenderTabs2Body(ref html, "my-account-main-content");

            // The help link follows the selected tab, with a general My Account link as the
            // fallback.
            string helpLink = selectedTab.Get() == Mode.history      ? "http://docs.example/guides/user/index.html?interaction_history_tab.htm" :
                                selectedTab.Get() == Mode.stock      ? "http://docs.example/guides/user/index.html?stock_responses_tab.htm" :
                                selectedTab.Get() == Mode.password   ? "http://docs.example/guides/user/index.html?change_password_tab.htm" :
                                selectedTab.Get() == Mode.subscriptions ? "http://docs.example/guides/user/index.html?my_subscriptions_tab.htm" :
                                selectedTab.Get() == Mode.contact    ? "http://docs.example/guides/user/index.html?my_details_tab.htm" :
                                "http://docs.example/guides/user/index.html?my_account_tab.htm";
            FormatLine(html, "    <div class=\"help-link\">{0}</div>", PageCommon.HelpHtml(helpLink, Page.rootPath));
            // Tab markup is written in two flushes around RenderTabs3Close, and the panels render
            // after the page's own markup.
            WriteHtml(ref html);
            RenderTabs3Close(ref html);
            AppendLine(html, "</div>");
            WriteHtml(ref html);
            panelHistory.Page_Render();
            panelContact.Page_Render();
            panelSubscriptions.Page_Render();
            panelPassword.Page_Render();
        }
        public string MakeURL(Mode whichMode)
        {
            // Example: MakeURL(Mode.subscriptions) yields a URL with "mode=subscriptions", while
            // MakeURL(Mode.history) adds no mode option.
            List<object>    arguments   = Sample.Array.Make( (object)(new QueryParameters(whichMode)) );
            return container.MakeURL(arguments);
        }
        public void AddOptions(List<string> options, params object[] arguments)
        {
            foreach(object arg in arguments)
            {
                QueryParameters parms    = arg as QueryParameters;
                // History is the default tab, so it is left out of URLs; other modes are written
                // by enum name, which Page_Load parses back.
                if(parms != null && parms.whichMode != Mode.history)
                    options.Add(String.Format("{0}={1}", parameterMode, parms.whichMode));
            }
        }
        public string SelectedContactID()
        {
            return Page.loggedIn.contactID;
        }
        public SampleProxy.InteractionHistoryGetThreadsResult GetThreads(History panel, int numResultsPerPage, int pageNumber, SampleProxy.ThreadSortColumn[] sort, bool useCached)
        {
            return Page.proxy.MyAccountHistoryGetThreads(numResultsPerPage, pageNumber, sort, useCached);
        }
        public SampleProxy.InteractionHistoryGetThreadsResult GetChildren(History panel, string threadRootID)
        {
            return Page.proxy.MyAccountHistoryGetThreadAll(threadRootID);
        }
        public SampleProxy.StatusAuditRecord[] GetStatusHistory(string interactionID)
        {
            return Page.proxy.InteractionGetStatusAudit(interactionID);
        }
        public SampleProxy.InteractionHistoryGetDetailsResult GetInteractionDetails(string interactionID)
        {
            return Page.proxy.MyAccountHistoryGetDetails(interactionID);
        }
        public SampleProxy.CustomerInfoGetDetailsResult GetDetails(object control)
        {
            return Page.proxy.MyAccountGetDetails();
        }
        public SampleProxy.CustomerInfoSetDetailsResult SetDetails(object control, SampleProxy.SetProperty[] properties, SampleProxy.PropertyLogin[] logins)
        {
            // Cached email-address lists for this contact are reset before the save so later reads
            // do not show old addresses.
            Page.ResetLists(PageCommon.clearListEmailAddresses, Page.loggedIn.contactID);
            SampleProxy.CustomerInfoSetDetailsAdvancedParameter         aparms  = new SampleProxy.CustomerInfoSetDetailsAdvancedParameter();
            aparms.login        = logins;
            aparms.property     = properties;
            // setLogins records whether a login array was passed, so a null array is sent with the
            // flag false.
            aparms.setLogins    = (logins != null);
            return Page.proxy.MyAccountSetDetailsAdvanced(aparms);
        }
        public string SelectedContactID(PageObject panel)
        {
            return Page.loggedIn.contactID;
        }
        public string[] GetCustomerEmails()  { return GetCustomerEmails(Page); }
        /// <summary>
        /// Returns the login names from the first property group that has any logins and ignores
        /// later groups. Example: groups [no logins], [a, b], [c] give ["a", "b"]; with no logins
        /// at all it returns an empty array. ActionForwardAnswer uses this for its default
        /// recipients.
        /// </summary>
        public static string[] GetCustomerEmails(PageCommon Page)
        {
            SampleProxy.CustomerInfoGetDetailsResult         customerDetails = Page.proxy.MyAccountGetDetails().KeepNotNull();
            foreach(SampleProxy.PropertyGroup item in customerDetails.group.KeepNotNull())
            {
                if(item.login != null && item.login.Length > 0)
                {
                    List<string>        logins = new List<string>();
                    foreach(SampleProxy.PropertyLogin login in item.login)
                        logins.Add(login.name);
                    return                      logins.ToArray();
                }
            }
            return new string[0];
        }
        public void ResetStockResponseLists()
        {
            // The stock-response list key is the contact ID with a "Con" prefix.
            Page.ResetLists(PageCommon.clearListStockResponses, "Con" + Page.loggedIn.contactID);
        }
        public void UserLogout()
        {
        }
        /// <summary>
        /// After a login, each data panel is told a new contact is being viewed; for Subscriptions
        /// this discards the cached details so the new account's data is fetched.
        /// </summary>
        public void UserLogin()
        {
            panelHistory.ViewNewContact();
            panelContact.ViewNewContact();
            panelSubscriptions.ViewNewContact();
        }
        public interface IContainer
        {
            string MakeURL(List<object> arguments);
        }
        /// <summary>
        /// Tab values; history is the default in view state and the one left out of URLs.
        /// </summary>
        public enum Mode
        {
            history,
            contact,
            subscriptions,
            stock,
            password
        }

    }
}
