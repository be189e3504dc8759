// Tests of the web-app page objects (008): a panel page is built the way Web Forms builds it, with a
// request whose posted fields the test chooses, and the panels' own code renders HTML and answers
// the posted __EVENTOBJECT__/__EVENTNAME__ pair. No web service is called.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using PlaceHolder = System.Web.UI.WebControls.PlaceHolder;
using SampleProxy.iService;
using SolriVan.iService.WebApp;
using SolriVan.iService.WebApp.PageObject;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Each test builds its own page through NewPage, which points HttpContext.Current at a new
    /// request, so no test reads another's posted fields; the proxy is made once for the whole
    /// class in proxyFirst.
    /// </summary>
    public class WebAppTests
    {
        // ---- a panel page on a request with chosen form fields ----

        sealed class TestPage : PageCommon
        {
            public TestPage() : base(NavTop.NavTopTab.Admin) { haveCommonObjects = false; }
        }

        // The page's web service client reads its XML mappings once, before any request exists.
        static readonly iService proxyFirst = new iService();

        // The posted form is put into the request as the runtime's own form collection.
        static TestPage NewPage(params string[] formPairs)
        {
            // The page is constructed while HttpContext.Current is null, so nothing in its
            // constructor can reach the previous test's request.
            HttpContext.Current = null;
            var page = new TestPage();
            var request = new HttpRequest("Admin.aspx", "http://localhost/Admin.aspx", "");
            // HttpRequest gives no setter for its form, so the private field is filled with an
            // instance of the field's own runtime type, made through its non-public constructor;
            // Post later relies on that type's Unprotect method.
            var formField = typeof(HttpRequest).GetField("form", BindingFlags.Instance | BindingFlags.NonPublic);
            var form = (NameValueCollection)Activator.CreateInstance(formField.FieldType, true);
            // formPairs is read as name, value, name, value, so callers pass an even count.
            for (int i = 0; i < formPairs.Length; i += 2)
                form.Add(formPairs[i], formPairs[i + 1]);
            formField.SetValue(request, form);
            var context = new HttpContext(request, new HttpResponse(new StringWriter()));
            HttpContext.Current = context;
            // The page keeps its context, request and response in these private Page fields;
            // setting them directly lets page.Request and page.Response return this request
            // without the Web Forms pipeline.
            foreach (var f in new[] { "_context", "_request", "_response" })
            {
                var field = typeof(System.Web.UI.Page).GetField(f, BindingFlags.Instance | BindingFlags.NonPublic);
                field.SetValue(page, f == "_context" ? (object)context : f == "_request" ? (object)request : context.Response);
            }
            return page;
        }

        // Posts the same form again to the same page, as a postback restores view state.
        static void Post(TestPage page, string objectID, string eventName)
        {
            var form = page.Request.Form;
            // Unprotect is looked up by name and invoked only if present; it makes the runtime's
            // form collection writable again so the Set calls below can change it.
            form.GetType().GetMethod("Unprotect", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(form, null);
            form.Set("__EVENTOBJECT__", objectID);
            form.Set("__EVENTNAME__", eventName);
            // The same page object and its panels are reused on every post, so state from earlier
            // posts, such as the sort column or closed rows, carries over to the next one.
            page.Page_LoadComplete(page, EventArgs.Empty);
        }

        /// <summary>
        /// Supplies the rows to Table; IsSelected marks only segment "2", MakeURL gives each row a
        /// link, and ParentID lets the item test build child rows.
        /// </summary>
        sealed class Segments : Table<SegmentsList>.IContainer
        {
            public SegmentsList[] items;
            public SegmentsList[] GetItems() { return items; }
            public string MakeURL(SegmentsList item) { return "Admin.aspx?segment=" + item.segmentID; }
            public string ItemID(SegmentsList item) { return item.segmentID; }
            public string ParentID(SegmentsList item) { return item.parentID; }
            public bool IsSelected(SegmentsList item) { return item.segmentID == "2"; }
        }

        static SegmentsList Seg(string id, string name, string parent = null)
        {
            return new SegmentsList { segmentID = id, name = name, parentID = parent };
        }

        static Table<SegmentsList> ShownTable(TestPage page, Segments segments)
        {
            // The column titles pair with the field names by position; the table starts sorted on
            // column 0, name, and is tied to the clearListSegments set that ClearSet tests reset.
            var table = new Table<SegmentsList>("T", page, segments, new[] { "Name", "ID" }, new[] { "name", "segmentID" }, 0, PageCommon.clearListSegments);
            // Page_Load, LoadItems and Show are called in the order the page lifecycle runs them.
            table.Page_Load();
            table.LoadItems();
            table.Show(true, new PlaceHolder().Controls);
            return table;
        }

        static string[] Cells(Table<SegmentsList> table, string column)
        {
            // The table is rendered fresh on each call, so the cells reflect the latest post.
            table.Page_Render();
            // The pattern takes the text of each td whose class starts with the column name, with
            // or without a link around it, and drops empty cells; for the first test the name
            // column gives alpha, beta, Gamma.
            return Regex.Matches(table.html.Text, "<td class=\"" + column + "[^\"]*\">(?:<a href=\"[^\"]*\">)?([^<]*)")
                .Cast<Match>().Select(m => m.Groups[1].Value).Where(v => v != "").ToArray();
        }

        // ---- jobs ----

        [Fact]
        public void PostedSortEventReachesTheTableAndReordersItsRows()
        {
            var page = NewPage();
            var table = ShownTable(page, new Segments { items = new[] { Seg("3", "beta"), Seg("1", "Gamma"), Seg("2", "alpha") } });

            // Sorting by name ignores case: Gamma comes after beta, though an ordinal comparison
            // would put capital G before lowercase letters.
            Assert.Equal(new[] { "alpha", "beta", "Gamma" }, Cells(table, "name"));
            table.Page_Render();
            Assert.Contains("<tr class=\"item-table-item item-table-selected\">", table.html.Text);
            Assert.Contains("<a href=\"Admin.aspx?segment=2\">alpha</a>", table.html.Text);
            // Sort_<n> names a column by its position, so Sort_1 is the ID column.
            Assert.Contains("o2o.ajaxToObj('T__Updater', 'T', 'Sort_1');", table.html.Text);

            // The first post on a column sorts it ascending, a second post on the same column
            // reverses it: 1, 2, 3 and then 3, 2, 1.
            Post(page, "T", "Sort_1");
            Assert.Equal(new[] { "1", "2", "3" }, Cells(table, "segmentid"));
            Post(page, "T", "Sort_1");
            Assert.Equal(new[] { "3", "2", "1" }, Cells(table, "segmentid"));
            // Moving to column 0 sorts ascending by name again.
            Post(page, "T", "Sort_0");
            Assert.Equal(new[] { "alpha", "beta", "Gamma" }, Cells(table, "name"));

            // an object ID no panel has, or a sort suffix that is no number, changes nothing
            Post(page, "nobody", "Sort_1");
            Post(page, "T", "Sort_x");
            // The name order checked here is the one left by the Sort_0 post, so it shows both
            // later posts left it as it was.
            Assert.Equal(new[] { "alpha", "beta", "Gamma" }, Cells(table, "name"));
        }

        [Fact]
        public void PostedItemEventClosesAndOpensChildRows()
        {
            var page = NewPage();
            // Rows 5 and 4 are children of 1; row 9 names parent 7, which is not in the list.
            var table = ShownTable(page, new Segments { items = new[] { Seg("1", "Sales"), Seg("5", "West", "1"), Seg("4", "East", "1"), Seg("9", "Orphan", "7") } });

            // rows start open; a row whose parent is not in the list is never shown
            Assert.Equal(new[] { "Sales", "East", "West" }, Cells(table, "name"));
            // Children appear under their parent sorted by name, East before West, though West
            // comes first in the items; the parent row gets a collapse button that posts
            // Item_<id>.
            Assert.Contains("<div class=\"button sprite collapse\" onclick=\"javascript:o2o.ajaxToObj('T__Updater', 'T', 'Item_1');;\"></div>", table.html.Text);

            // Item_1 toggles row 1: the first post closes it, leaving only Sales, and its button
            // turns to expand.
            Post(page, "T", "Item_1");
            Assert.Equal(new[] { "Sales" }, Cells(table, "name"));
            Assert.Contains("sprite expand", table.html.Text);

            // A second post on the same row opens it again.
            Post(page, "T", "Item_1");
            Assert.Equal(new[] { "Sales", "East", "West" }, Cells(table, "name"));
        }

        [Fact]
        public void ClearSetMakesTheTableFetchItsRowsAgain()
        {
            var page = NewPage();
            var segments = new Segments { items = new[] { Seg("1", "Sales") } };
            var table = ShownTable(page, segments);

            segments.items = new[] { Seg("1", "Sales"), Seg("2", "Support") };
            // The table keeps the rows it fetched, so a second LoadItems still shows only Sales
            // after the container changed.
            table.LoadItems();
            Assert.Equal(new[] { "Sales" }, Cells(table, "name"));
            // ResetLists with the topics set does not touch a table tied to the segments set.
            page.ResetLists(PageCommon.clearListTopics);
            table.LoadItems();
            Assert.Equal(new[] { "Sales" }, Cells(table, "name"));

            // Only the set the table was built with makes the next LoadItems fetch its rows again,
            // giving Sales and Support.
            page.ResetLists(PageCommon.clearListSegments);
            table.LoadItems();
            Assert.Equal(new[] { "Sales", "Support" }, Cells(table, "name"));
        }

        [Fact]
        public void LoginBoxOpensOnItsEventAndRefusesAMissingPasswordWithoutCallingTheService()
        {
            // The form posts a name and an empty password.
            var page = NewPage("LoginName", "ann@example.com", "LoginPassword", "");
            page.proxy.Url = "http://127.0.0.1:9/none";
            page.loggedIn = new LoginLoggedInResult { contactName = "", chats = new InteractionList[0], isPasswordResetConfigured = true };
            page.navTop.ShowTabs(page);
            var login = new Login("Login", page);
            login.Page_Load();

            // LoginOpen opens the box, then Login submits it; with the password empty the submit
            // is refused with the message asserted below, before the proxy is used.
            Post(page, "Login", "LoginOpen");
            Post(page, "Login", "Login");
            var spot = new PlaceHolder();
            // The remaining lifecycle steps run in page order, then the box's markup is read from
            // the first literal control it puts into a fresh holder.
            login.Show(true, spot.Controls);
            login.Page_LoadComplete();
            login.Page_Render();
            var holder = new PlaceHolder();
            login.InstantiateIn(holder);
            string html = ((System.Web.UI.LiteralControl)holder.Controls[0]).Text;

            // The posted name is written back into its field, and Enter in that field clicks the
            // LoginLogin button.
            Assert.Contains("<input id=\"LoginName\" name=\"LoginName\" type=\"text\" value=\"ann@example.com\" class=\"text login-name inputbox\" onkeydown=\"javascript:var key = event.which || event.keyCode;if (key == 13) {o2o.element('LoginLogin').click();", html);
            Assert.Contains("<input id=\"LoginPassword\" name=\"LoginPassword\" type=\"password\" value=\"\"", html);
            Assert.Contains("<input style=\"visibility: hidden; position: absolute;\" id=\"LoginPassword_TakeFocusNow\"", html);
            Assert.Contains("<div id=\"error-messages\" class=\"error-messages\">You must enter both your email address and password. Please try again.</div>", html);
            Assert.Contains("forgot password &#187;", html);
            Assert.Contains("o2o.postbackToObj('Login', 'Cancel');", html);
            // The page body's onload attribute focuses the password field, not the name field that
            // already holds a value.
            Assert.Equal("onload=\"javascript:o2o.element('LoginPassword').focus();\"", page.bodyAttributes);
        }

        [Fact]
        public void PageLinksShowNearbyPagesAndFollowAPostedPageEvent()
        {
            var page = NewPage();
            // A table with no columns owns the links; its ID L is what a posted event must name to
            // reach them.
            var owner = new Table<SegmentsList>("L", page, new Segments(), null, new string[0], 0, null);
            owner.Page_Load();
            int told = 0;
            // The callback records the page number it is given.
            var links = new PageLinks("P", owner, "page", null, "Page_", n => told = n);
            links.pageNumber.Set(10);

            // The lambda builds each href from the link's event name, and line breaks are
            // normalised so the expected text can use a plain newline.
            string html = links.Html(20, (l, n, e) => "#" + e).Replace(Environment.NewLine, "\n");
            // With page 10 of 20 the links hold pages 1 and 2, page 9 before the current one, 11
            // and 12 after it, and 19 and 20; each longer run of hidden pages becomes "...", and
            // the current page is plain text.
            Assert.Equal("<div class=\"pages-links\">\nPage: <a href=\"#Page_1\">1</a> <a href=\"#Page_2\">2</a> ... <a href=\"#Page_9\">9</a> 10 "
                + "<a href=\"#Page_11\">11</a> <a href=\"#Page_12\">12</a> ... <a href=\"#Page_19\">19</a> <a href=\"#Page_20\">20</a></div>\n", html);
            // a gap of one page is filled rather than shown as "..."
            links.pageNumber.Set(5);
            // At page 5 of 7, pages 1, 2 and 4 are shown anyway, so the single hidden page 3 is
            // linked in place of "...".
            Assert.Contains("<a href=\"#Page_3\">3</a> <a href=\"#Page_4\">4</a> 5", links.Html(7, (l, n, e) => "#" + e));

            // Page_3 posted to the owner L reaches the links: the callback gets 3 and the stored
            // page number changes to 3.
            Post(page, "L", "Page_3");
            Assert.Equal(3, told);
            Assert.Equal(3, links.pageNumber.Get());
        }

        [Fact]
        public void DropdownRendersItsItemsAndTakesThePostedChoice()
        {
            // The form posts 4 for the field D, the dropdown's own ID.
            var page = NewPage("D", "4");
            var owner = new Table<SegmentsList>("O", page, new Segments(), null, new string[0], 0, null);
            owner.Page_Load();
            var dropdown = new Dropdown<SegmentsList>("D", owner, "segments", "segmentID", "name", PageCommon.clearListSegments, "Pick", () => { }, true);
            // 4 sits under 1 and 6 under 4, so Html indents East by one level and North by two.
            dropdown.SetData(new[] { Seg("1", "Sales"), Seg("4", "East & West", "1"), Seg("6", "North", "4"), Seg("2", "Support") });

            // Selected reads the posted value 4, which matches an item.
            Assert.Equal("4", dropdown.Selected());
            // Each level adds two dots, the & in a name is encoded, the change handler defers the
            // ajax post with setTimeout, and the option matching the posted value is marked
            // selected.
            Assert.Equal("<select name=\"D\" id=\"D\" class=\"segments\" onchange=\"javascript:setTimeout('o2o.ajaxToObj(\\'O__Updater\\', \\'O\\', \\'Pick\\');', 0);\">\r\n"
                + "    <option value=\"1\">Sales</option>\r\n"
                + "    <option selected=\"selected\" value=\"4\">. . East &amp; West</option>\r\n"
                + "    <option value=\"6\">. . . . North</option>\r\n"
                + "    <option value=\"2\">Support</option>\r\n</select>\r\n", dropdown.Html(true, "parentID").Replace(Environment.NewLine, "\r\n"));

            // removing an item drops the items under it as well
            dropdown.RemoveItem("4", "parentID");
            // Removing 4 takes 6 with it because 6's parentID is 4, leaving 1 and 2.
            Assert.Equal(new[] { "1", "2" }, dropdown.Get().Select(s => s.segmentID).ToArray());
            // With 4 gone no option matches the posted choice, so none is marked; Html(false)
            // renders the box disabled.
            Assert.DoesNotContain("selected=", dropdown.Html(false));
            Assert.Contains("disabled=\"disabled\"", dropdown.Html(false));
        }

        [Fact]
        public void TopBarShowsTheTabsTheUserHasRightsTo()
        {
            var page = NewPage();
            page.loggedIn = new LoginLoggedInResult { isLoggedIn = true, contactName = "Ann <Admin>" };
            // The user gets rights to two top tabs; tabUrls maps each tab's key to the path that
            // is joined to rootPath.
            page.accessRights.Add("Tab.Top.MessageQueue");
            page.accessRights.Add("Tab.Top.FindAnswers");
            page.tabUrls["messagequeue-myqueue"] = "messagequeue";
            page.tabUrls["find-answers"] = "FindAnswers.aspx";
            page.rootPath = "../";

            var nav = new NavTop(NavTop.NavTopTab.FindAnswers);
            nav.ShowTabs(page);
            // No right was added for the cust-info tab, and it does not appear.
            Assert.DoesNotContain("cust-info", nav.tabsHtml);
            Assert.Contains("<td class=\"message-queue\"><a class=\"off\" id=\"tabMessageQueue\" href=\"../messagequeue\">", nav.tabsHtml);
            // The tab the bar was made for gets class on; the others get off.
            Assert.Contains("<td class=\"find-answers\"><a class=\"on\" id=\"tabFindAnswers\" href=\"../FindAnswers.aspx\">", nav.tabsHtml);
            // The contact name is HTML-encoded inside the greeting.
            Assert.Equal("Hello, Ann &lt;Admin&gt;!", nav.helloMessage);
            Assert.True(nav.showLogout);
            Assert.False(nav.showLogin);

            var blank = new NavTop(NavTop.NavTopTab.Blank);
            // The blank bar shows no tabs, no greeting and no logout, even for a logged-in user.
            blank.ShowTabs(page);
            Assert.Equal("", blank.tabsHtml);
            Assert.Equal("", blank.helloMessage);
            Assert.False(blank.showLogout);
        }

        [Fact]
        public void PageStateWrittenForThePageIsReadBackFromThePost()
        {
            var page = NewPage();
            page.pageState["b"] = 1;
            page.pageStateEncoders["b"] = () => "x,y:z";
            page.pageState["a"] = 2;
            page.pageStateEncoders["a"] = () => "é";
            page.pageState["c"] = 3;
            // PageStateWrite calls each encoder and stores the joined result, HTML-encoded, in
            // pageStateAll, so b, added before a, still comes second.
            page.PageStateWrite();
            // keys in order, each value as base64 of its UTF-8 text; a key with no encoder is left out
            Assert.Equal("a:" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("é")) + ",b:" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("x,y:z")),
                HttpUtility.HtmlDecode(page.pageStateAll));

            // The written text goes back in as the posted __JSTATE__ field, with an extra entry
            // that has no colon.
            var next = NewPage("__JSTATE__", HttpUtility.HtmlDecode(page.pageStateAll) + ",junk");
            next.PageStateRead();
            Assert.Equal("é", next.pageStateEncoded["a"]);
            Assert.Equal("x,y:z", next.pageStateEncoded["b"]);
            // The entry with no key:value form is not stored.
            Assert.Null(next.pageStateEncoded["junk"]);

            // clearing by prefix drops every key that starts with it and keeps the others
            page.pageState["bb"] = 4;
            page.ClearPageState("b");
            // Clearing "b" removes both b and bb, leaving a and c.
            Assert.Equal(new[] { "a", "c" }, page.PageStateKeys.Cast<string>().OrderBy(k => k).ToArray());
        }

        [Fact]
        public void ListboxTakesThePostedSelectionAndAPostThatSelectsNothing()
        {
            var page = NewPage();
            var owner = new Table<SegmentsList>("O", page, new Segments(), null, new string[0], 0, null);
            owner.Page_Load();
            var listbox = new Listbox<SegmentsList>("L", owner, 4, "values", "segmentID", "name");
            listbox.SetData(new[] { Seg("1", "Sales"), Seg("2", "Support"), Seg("3", "West") });
            // Select takes several IDs; here 1 and 3 are marked selected.
            listbox.Select("1", "3");
            Assert.Contains("<option selected=\"selected\" value=\"3\">West</option>", listbox.Html());

            // the next post is read by a listbox made again under the same ID, as on a postback
            var form = page.Request.Form;
            form.GetType().GetMethod("Unprotect", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(form, null);
            // The hidden inputs of the rendered listbox are copied into the form, so the listbox
            // made again sees what the page would post back.
            foreach (var field in Regex.Matches(listbox.Html(), "<input type=\"hidden\" name=\"([^\"]*)\" value=\"([^\"]*)\"").Cast<Match>())
                form.Set(field.Groups[1].Value, field.Groups[2].Value);
            // The posted L field picks 2 alone, and the remade box reports only that.
            form.Set("L", "2");
            Assert.Equal(new[] { "2" }, new Listbox<SegmentsList>("L", owner, 4, "values", "segmentID", "name").Selected());
            // a browser posts no field for a box with nothing selected
            form.Remove("L");
            // Without the L field the remade box reports no selection, not the 1 and 3 chosen
            // before.
            Assert.Empty(new Listbox<SegmentsList>("L", owner, 4, "values", "segmentID", "name").Selected());
        }

        [Fact]
        public void LoginBoxDoesNotWriteATypedPasswordBackIntoThePage()
        {
            // The name is empty and a password is typed.
            var page = NewPage("LoginName", "", "LoginPassword", "s3cret");
            page.proxy.Url = "http://127.0.0.1:9/none";
            page.loggedIn = new LoginLoggedInResult { contactName = "", chats = new InteractionList[0] };
            page.navTop.ShowTabs(page);
            var login = new Login("Login", page);
            login.Page_Load();

            Post(page, "Login", "LoginOpen");
            Post(page, "Login", "Login");
            login.Show(true, new PlaceHolder().Controls);
            login.Page_LoadComplete();
            login.Page_Render();
            var holder = new PlaceHolder();
            login.InstantiateIn(holder);
            string html = ((System.Web.UI.LiteralControl)holder.Controls[0]).Text;

            // the name was missing, so the box is shown again, empty, and view state keeps no password
            Assert.Contains("<input id=\"LoginPassword\" name=\"LoginPassword\" type=\"password\" value=\"\"", html);
            Assert.DoesNotContain("s3cret", html);
            // View state keeps the field as an empty string rather than the typed text.
            Assert.Equal("", page.ViewState["LoginPassword"]);
        }

        // ---- date properties: the picked date is what is saved, and a stored date is shown again ----

        [Fact]
        public void InteractionPropertyStepSavesAndReloadsThePickedDate()
        {
            // SValue and SDate_Date are the text and date fields under step S; the text field
            // holds old text.
            var page = NewPage("SValue", "old text", "SDate_Date", "2024-03-05");
            var step = new SolriVan.iService.WebApp.PageObject.Admin.ActionStepInteractionPropertySet("S", page);
            step.Page_Load();
            step.properties.SetData(new[] { new InteractionPropertyDefinitionsList { propertyID = "7", name = "Due", isDate = true } });
            step.properties.Select("7");
            // For a property with isDate set, SaveData takes the value from the date field, not
            // the text field, written as 2024-03-05.
            var saved = step.SaveData().interactionPropertySet;
            Assert.Equal("2024-03-05", saved.value);

            // A fresh step on a page with no posted fields shows only what LoadData puts in.
            var again = new SolriVan.iService.WebApp.PageObject.Admin.ActionStepInteractionPropertySet("S", NewPage());
            again.Page_Load();
            again.LoadData(saved);
            // LoadData parses the saved text back into the date field: 2024-03-05 becomes 5 March
            // 2024.
            Assert.Equal(new DateTime(2024, 3, 5), again.valueDate.Get());
        }

        [Fact]
        public void ContactDatePropertyShowsItsDateAndSendsThePickedOne()
        {
            var page = NewPage();
            var property = new SolriVan.iService.WebApp.PageObject.CustomerInfo.Property("P", page);
            property.Page_Load();
            property.SetProperty(new Property { propertyID = "9", name = "Birthday", isDate = true,
                value = new[] { new PropertyValue { value = "2020-01-02", valueDateUtc = "2020-01-02T00:00:00.000Z" } } });
            // GetValueDate reads the stored date 2020-01-02 as 2 January 2020.
            Assert.Equal(new DateTime(2020, 1, 2), property.values[0].GetValueDate());

            property.values[0].valueDate.Set(new DateTime(2024, 3, 5));
            var sent = new System.Collections.Generic.List<SetProperty>();
            // After a new date is picked, AssembleValues sends it as both the value and the
            // valueDateUtc text.
            property.AssembleValues(sent);
            Assert.Equal("2024-03-05", sent[0].value.Single().value);
            Assert.Equal("2024-03-05", sent[0].value.Single().valueDateUtc);
        }

        [Fact]
        public void SearchRowsKeepTheirParameterNamesAfterARowIsRemoved()
        {
            var page = NewPage();
            // num=3 in the page's extra parameters gives three search rows.
            page.extraParams["num"] = "3";
            var fields = new SolriVan.iService.WebApp.PageObject.CustomerInfo.SearchContactFields("F", page, null);
            fields.Page_Load();
            fields.searchFields[0].searchString.Set("ann");
            fields.searchFields[1].searchString.Set("bob");
            fields.searchFields[2].searchString.Set("cy");

            // Removing the first row leaves bob and cy; the count drops to 2, their options are
            // renumbered s0 and s1, and their parameterField names follow the new positions,
            // field0 and field1.
            fields.RemoveField(fields.searchFields[0]);
            var arguments = new System.Collections.Generic.List<object>();
            fields.AddArguments(arguments);
            var options = new System.Collections.Generic.List<string>();
            fields.AddOptions(options, arguments.ToArray());
            Assert.Contains("num=2", options);
            Assert.Contains("s0=bob", options);
            Assert.Contains("s1=cy", options);
            Assert.Equal(new[] { "field0", "field1" }, fields.searchFields.Select(f => f.parameterField).ToArray());
        }
    }
}
