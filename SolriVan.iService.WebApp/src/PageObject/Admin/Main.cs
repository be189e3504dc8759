/*
 * Top-level admin page object that shows a row of tab links and the panel for the selected tab,
 * acting as container for six child panels. The selected tab comes from the admin query parameter
 * on first load and is kept in view state. Page_LoadComplete redirects to Default.aspx when
 * FindAllowedTab fails or the user lacks the admin-tools right, and then shows only the matching
 * panel. To build URLs, children add their QueryParameters, MakeURL appends the current tab, and
 * AddOptions turns the entries into query options, including those of every child panel.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SolriVan.Shared;

using Sample;

//========================================
using F=SolriVan.iService.WebApp.PageObject;
using Reflection = SolriVan.Shared.Reflection;
//========================================
namespace SolriVan.iService.WebApp.PageObject.Admin
{
//========================================
public class Main : F.PageObjectDynamic, Segment.IContainer, Skill.IContainer, UserType.IContainer, AdditionalDetail.IContainer, Alert.IContainer, SmtpOut.IContainer
{
//========================================
public interface IContainer
//========================================
{
	string MakeURL(List<object> arguments);
}
//========================================
public enum Tab
//========================================
{
	segment,
	skill,
	usertype,
	detail,
	alert,
	help,
	smtpout,
	/// <summary>
	/// This tab has a link but no panel here, so selecting it shows none of the six panels.
	/// </summary>
	openid,
}
//========================================

static public readonly string parameterMode = "admin";

public class QueryParameters
{
//====================================
	public Tab tab;

	public QueryParameters(
		Tab tab
	)
	{
		this.tab = tab;
	}
}

public IContainer container;

public Segment panelSegment;
public Skill panelSkill;
public UserType panelUserType;
public AdditionalDetail panelAdditionalDetail;
public Alert panelAlert;
public SmtpOut panelSmtpOut;

public ViewStateVar<Tab> selectedTab;
public F.ButtonTab<Tab> tabSegment;
public F.ButtonTab<Tab> tabSkill;
public F.ButtonTab<Tab> tabUserType;
public F.ButtonTab<Tab> tabAdditionalDetail;
public F.ButtonTab<Tab> tabAlert;
public F.ButtonTab<Tab> tabSmtpOut;
public F.ButtonTab<Tab> tabOpenID;

public Main(
	string ID,
	PageCommon Page,
	IContainer container
) : base(ID, Page)
{
	this.container = container;
}

public override void Page_Load()
{
	base.Page_Load();

	selectedTab = new ViewStateVar<Tab>(
		ID + "Mode",
		Tab.segment,
		Page
	);
	tabSegment = new F.ButtonTab<Tab>(
		ID + "Segment",
		this,
		"Segments",
		"Segment",
		selectedTab,
		"Tab.Admin.Segments",
		Tab.segment
	) { justLink = true };
	tabSkill = new F.ButtonTab<Tab>(
		ID + "Skill",
		this,
		"Skills",
		"Skill",
		selectedTab,
		"Tab.Admin.Skills",
		Tab.skill
	) { justLink = true };
	tabUserType = new F.ButtonTab<Tab>(
		ID + "UserType",
		this,
		"User Types",
		"UserType",
		selectedTab,
		"Tab.Admin.UserTypes",
		Tab.usertype
	) { justLink = true };
	tabAdditionalDetail = new F.ButtonTab<Tab>(
		ID + "AdditionalDetail",
		this,
		"Additional Details",
		"AdditionalDetail",
		selectedTab,
		"Tab.Admin.AdditionalDetails",
		Tab.detail
	) { justLink = true };
	tabAlert = new F.ButtonTab<Tab>(
		ID + "Alert",
		this,
		"Alerts",
		"Alert",
		selectedTab,
		"Tab.Admin.Alerts",
		Tab.alert
	) { justLink = true };
	tabSmtpOut = new F.ButtonTab<Tab>(
		ID + "SmtpOut",
		this,
		"SMTP Out",
		"SmtpOut",
		selectedTab,
		"Tab.Admin.SmtpOut",
		Tab.smtpout
	) { justLink = true };
	tabOpenID = new F.ButtonTab<Tab>(
		ID + "OpenID",
		this,
		"OpenID",
		"OpenID",
		selectedTab,
		"Tab.Admin.OpenID",
		Tab.openid
	) { justLink = true };
	panelSegment = new Segment(
		ID + "_Segment",
		Page,
		this
	);
	panelSkill = new Skill(
		ID + "_Skill",
		Page,
		this
	);
	panelUserType = new UserType(
		ID + "_UserType",
		Page,
		this
	);
	panelAdditionalDetail = new AdditionalDetail(
		ID + "_AdditionalDetail",
		Page,
		this
	);
	panelAlert = new Alert(
		ID + "_Alert",
		Page,
		this
	);
	panelSmtpOut = new SmtpOut(
		ID + "_SmtpOut",
		Page,
		this
	);
	if (!Page.IsPostBack)
	{
		// Only the first request reads the admin parameter; postbacks keep the view-state tab.
		selectedTab.Set(Reflection.ParseEnum<Tab>(Page.RequestParam(parameterMode)));
	}
	// Visitors who are not logged in get the login panel, and Page_LoadComplete and Page_Render
	// skip the admin content for them.
	if (!Page.loggedIn.isLoggedIn)
	{
		Page.panelLogin.ShowLogin();
	}
	panelSegment.Page_Load();
	panelSkill.Page_Load();
	panelUserType.Page_Load();
	panelAdditionalDetail.Page_Load();
	panelAlert.Page_Load();
	panelSmtpOut.Page_Load();
}

public void Page_LoadComplete()
{
	if (Page.loggedIn.isLoggedIn && IsVisible())
	{
		// Redirects when FindAllowedTab returns false for these tabs or the user lacks the
		// admin-tools right.
		if (!F.ButtonTab<Tab>.FindAllowedTab(
			selectedTab,
			new F.ButtonTab<Tab>[] {
				tabSegment,
				tabSkill,
				tabUserType,
				tabAdditionalDetail,
				tabAlert,
				tabSmtpOut,
				tabOpenID
			}
		) || !Page.accessRights.Has("Tab.Top.AdminTools"))
			Page.Response.Redirect("Default.aspx");

		// A single placeholder is added and every panel receives the same spot; only the panel
		// whose tab matches selectedTab is shown.
		AddPlaceholder();
		panelSegment.Show(selectedTab.Get() == Tab.segment, LastSpot());
		panelSkill.Show(selectedTab.Get() == Tab.skill, LastSpot());
		panelUserType.Show(selectedTab.Get() == Tab.usertype, LastSpot());
		panelAdditionalDetail.Show(selectedTab.Get() == Tab.detail, LastSpot());
		panelAlert.Show(selectedTab.Get() == Tab.alert, LastSpot());
		panelSmtpOut.Show(selectedTab.Get() == Tab.smtpout, LastSpot());
	}

	base.Page_LoadComplete();

	panelSegment.Page_LoadComplete();
	panelSkill.Page_LoadComplete();
	panelUserType.Page_LoadComplete();
	panelAdditionalDetail.Page_LoadComplete();
	panelAlert.Page_LoadComplete();
	panelSmtpOut.Page_LoadComplete();
}


public void Page_Render()
{
	if (!Page.loggedIn.isLoggedIn || !IsVisible()) return;

	StringBuilder o = new StringBuilder();

	AppendLine(o, "<div class=\"main-page admin-main ng-cloak\">");

	RenderTabs1Open(ref o, null);

	// Each tab gets its own URL plus the selected tab, so the current tab can be marked.
	FormatLine(o, "{0}", tabSegment.HtmlPageTab(MakeURL(Tab.segment), selectedTab.Get()));
	FormatLine(o, "{0}", tabSkill.HtmlPageTab(MakeURL(Tab.skill), selectedTab.Get()));
	FormatLine(o, "{0}", tabUserType.HtmlPageTab(MakeURL(Tab.usertype), selectedTab.Get()));
	FormatLine(o, "{0}", tabAdditionalDetail.HtmlPageTab(MakeURL(Tab.detail), selectedTab.Get()));
	FormatLine(o, "{0}", tabAlert.HtmlPageTab(MakeURL(Tab.alert), selectedTab.Get()));
	FormatLine(o, "{0}", tabSmtpOut.HtmlPageTab(MakeURL(Tab.smtpout), selectedTab.Get()));
	FormatLine(o, "{0}", tabOpenID.HtmlPageTab(MakeURL(Tab.openid), selectedTab.Get()));

	RenderTabs23Close(ref o, "admin-main-content");

	AppendLine(o, "</div>");

	WriteHtml(ref o);

	panelSegment.Page_Render();
	panelSkill.Page_Render();
	panelUserType.Page_Render();
	panelAdditionalDetail.Page_Render();
	panelAlert.Page_Render();
	panelSmtpOut.Page_Render();
}



public string MakeURL(Tab whichTab)
{
	// Example: Tab.alert gives the key "admin-alert"; a non-empty entry under that key in
	// Page.tabUrls is used as the URL instead of building one.
	string tokenKey = "admin-" + whichTab.ToString();

	if(SolriVan.String.NotNull(Page.tabUrls[tokenKey]).Length>0)
		return Page.tabUrls[tokenKey];
		
	var a = Sample.Array.Make<object>(
		new QueryParameters(
			whichTab
		)
	);

	return container.MakeURL(a);
}

public void AddOptions(List<string> options, params object[] arguments)
{
	foreach (object item in arguments)
	{
		QueryParameters p = item as QueryParameters;
		// Tab.segment is the zero value and the view-state default, so it is left out of the URL;
		// Tab.alert adds admin=alert.
		if (p != null && p.tab != 0)
			options.Add(string.Format("{0}={1}", parameterMode, p.tab));
	}
	// Every child panel sees the same arguments and adds only the options it recognises.
	panelSegment.AddOptions(options, arguments);
	panelSkill.AddOptions(options, arguments);
	panelUserType.AddOptions(options, arguments);
	panelAdditionalDetail.AddOptions(options, arguments);
	panelAlert.AddOptions(options, arguments);
	panelSmtpOut.AddOptions(options, arguments);
}

public string MakeURL(List<object> arguments)
{
	// Appends the current tab to the caller's list, so links built by child panels keep the admin
	// tab.
	arguments.Add(
		new QueryParameters(
			selectedTab.Get()
		)
	);

	return container.MakeURL(arguments);
}
//========================================
}
//========================================
}
//========================================
