/*
 * Edits a "Find/Create Contact" step: it looks a contact up by email or by contact ID and can keep
 * existing values when form fields are blank. Controls are made in Page_Load, shown by
 * Page_Render, and copied to and from the proxy ActionsActionContactFindCreate by SaveData and
 * LoadData, all called by ActionStep through reflection.
 */
using System.Text;
using SolriVan.iService.WebApp;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
  public class ActionStepContactFindCreate : PageObjectDynamic
  {
    public ActionStep container;

    public TextBox emailSearch;
    public TextBox idSearch;
    public CheckBox ignoreBlankFields;
    public TextBox resultName;
    public TextBox groupName;
    public TextBox parentID;

    public ActionStepContactFindCreate(string ID, PageCommon Page, ActionStep container)
      : base(ID, Page)
    {
      this.container = container;
    }

    public override void Page_Load()
    {
      base.Page_Load();

      emailSearch = new TextBox(ID + "EmailSearch", this, "", "email-search");
      idSearch = new TextBox(ID + "IDSearch", this, "", "id-search");
      // Starts checked, so by default blank form properties leave the contact's existing values as
      // they are.
      ignoreBlankFields = new CheckBox(ID + "IgnoreBlankFields", this, true, "Leave existing values when properties in form are blank.");
      resultName = new TextBox(ID + "ResultName", this, "", "result-name");
      groupName = new TextBox(ID + "GroupName", this, "", "group-name");
    }

    public void Page_LoadComplete()
    {
      if (IsVisible())
      {
      }

      base.Page_LoadComplete();
    }

    public void Page_Render()
    {
      if (!IsVisible()) return;

      StringBuilder b = new StringBuilder();

      AppendLine(b, "<div class=\"action-step-contactfindcreate\">");
      FormatLine(b, "    <h4>Find/Create Contact</h4>");
      // Both search boxes are offered side by side; the screen text presents them as alternatives.
      FormatLine(b, "    Find By Email: {0} &nbsp; OR &nbsp; Find By Contact ID: {1} <br />", emailSearch.Html(true), idSearch.Html(true));
      FormatLine(b, "    Property Group: {0} *Specified with $input ... -group'xxx'$<br />", groupName.Html(true));
      FormatLine(b, "    {0}<br />", ignoreBlankFields.Html(true));
      FormatLine(b, "    Result Name: {0}  *Can be referenced in other steps as $result -id'name'$<br />", resultName.Html(true));
      AppendLine(b, "</div>");


      WriteHtml(ref b);
    }

    /// <summary>
    /// Only contactFindCreate is set on the new proxy step, which is the property
    /// ActionStep.LoadData checks to pick this panel type again.
    /// </summary>
    public SampleProxy.iService.ActionsActionStep SaveData()
    {
      SampleProxy.iService.ActionsActionStep step = new SampleProxy.iService.ActionsActionStep();
      
      step.contactFindCreate = new SampleProxy.iService.ActionsActionContactFindCreate();

      step.contactFindCreate.ignoreBlankFields = ignoreBlankFields.Get();

      step.contactFindCreate.emailSearch = emailSearch.Get();
      step.contactFindCreate.idSearch = idSearch.Get();
      step.contactFindCreate.resultName = resultName.Get();

      step.contactFindCreate.groupName = groupName.Get();

      return step;
    }


    /// <summary>
    /// Expects the panel's Page_Load to have run already, because it writes into the controls
    /// created there.
    /// </summary>
    public void LoadData(SampleProxy.iService.ActionsActionContactFindCreate step)
    {
      ignoreBlankFields.Set(step.ignoreBlankFields);

      emailSearch.Set(step.emailSearch);
      idSearch.Set(step.idSearch);
      resultName.Set(step.resultName);

      groupName.Set(step.groupName);
    }

  }
}
