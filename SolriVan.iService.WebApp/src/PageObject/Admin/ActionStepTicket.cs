/*
 * Edits a "Create Ticket/Ask A Question" step: one checkbox chooses between an agent ticket and a
 * user-submitted question, and the other fields give contact, subject, topic, body, note,
 * assignee, property group, parent and result name. Page_Load builds the controls, Page_Render
 * lays them out, and SaveData and LoadData copy them to and from the proxy ActionsActionTicket.
 * ActionStep invokes all of these by reflection, running Page_Load before LoadData.
 */
using System.Text;
using SolriVan.iService.WebApp;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
  public class ActionStepTicket : PageObjectDynamic
  {
    /// <summary>
    /// The owning step, set through the constructor that ActionStep.CreatePanel tries first.
    /// </summary>
    public ActionStep container;

    public TextBox contactID;
    public TextBox emailAddress;
    public TextBox assignToID;
    public TextArea bodyHtml;
    public TextArea note;
    public TextBox subject;
    public TextBox topicID;
    public TextBox resultName;
    public CheckBox isTicketNotAskAQuestion;
    public TextBox groupName;
    public TextBox parentID;

    public ActionStepTicket(string ID, PageCommon Page, ActionStep container)
      : base(ID, Page)
    {
      this.container = container;
    }

    public override void Page_Load()
    {
      base.Page_Load();

      contactID = new TextBox(ID + "ContactID", this, "", "contact-id");
      emailAddress = new TextBox(ID + "EmailAddress", this, "", "email-address");
      assignToID = new TextBox(ID + "AssignToID", this, "", "assign-to-id");
      bodyHtml = new TextArea(ID + "BodyHtml", this, "", "body htmleditor");
      note = new TextArea(ID + "Note", this, "", "note");
      subject = new TextBox(ID + "Subject", this, "", "subject");
      topicID = new TextBox(ID + "TopicID", this, "", "topic-id");
      resultName = new TextBox(ID + "ResultName", this, "", "result-name");
      // Unchecked by default, so a new step is saved as an Ask A Question unless the user ticks
      // it; the control's own ID is "IsTicket".
      isTicketNotAskAQuestion = new CheckBox(ID + "IsTicket", this, false, "Agent Ticket (Unchecked for User Submitted Ask A Question)");
      groupName = new TextBox(ID + "GroupName", this, "", "group-name");
      parentID = new TextBox(ID + "ParentID", this, "", "parent-id");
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

      AppendLine(b, "<div class=\"action-step-ticket\">");
      FormatLine(b, "    <h4>Create Ticket/Ask A Question</h4>");
      FormatLine(b, "    {0}<br />", isTicketNotAskAQuestion.Html(true));
      FormatLine(b, "    Contact ID: {0} &nbsp; &nbsp; Contact Email Address: {1}<br />", contactID.Html(true), emailAddress.Html(true));
      FormatLine(b, "    Parent Interaction ID: {0}<br />", parentID.Html(true));
      // Placeholders are reversed so the subject is shown before the topic ID even though topicID
      // is passed first.
      FormatLine(b, "    Subject: {1} &nbsp; &nbsp; Topic ID: {0}<br />", topicID.Html(true), subject.Html(true));
      FormatLine(b, "    Body: <br />");
      FormatLine(b, "    {0}<br />", bodyHtml.HtmlEditor(true));
      FormatLine(b, "    Note:<br />{0}<br />", note.Html(true));
      FormatLine(b, "    Property Group: {0} *Specified with $input ... -group'xxx'$<br />", groupName.Html(true));
      FormatLine(b, "    Assign To Agent ID: {0}<br />", assignToID.Html(true));
      FormatLine(b, "    Result Name: {0}  *Can be referenced in other steps as $result -id'name'$<br />", resultName.Html(true));
      AppendLine(b, "</div>");


      WriteHtml(ref b);
    }

    /// <summary>
    /// Only the ticket payload is set on the new proxy step, which lets ActionStep.LoadData map a
    /// saved step back to Type.ticket.
    /// </summary>
    public SampleProxy.iService.ActionsActionStep SaveData()
    {
      SampleProxy.iService.ActionsActionStep step = new SampleProxy.iService.ActionsActionStep();
      
      step.ticket = new SampleProxy.iService.ActionsActionTicket();

      step.ticket.contactID = contactID.Get();
      step.ticket.emailAddress = emailAddress.Get();
      step.ticket.topicID = topicID.Get();
      step.ticket.subject = subject.Get();
      step.ticket.bodyHtml = bodyHtml.Get();
      step.ticket.note = note.Get();
      step.ticket.assignToID = assignToID.Get();
      step.ticket.resultName = resultName.Get();
      step.ticket.isTicketNotAskAQuestion = isTicketNotAskAQuestion.Get();
      step.ticket.groupName = groupName.Get();
      step.ticket.parentID = parentID.Get();

      return step;
    }


    /// <summary>
    /// Copies the same eleven fields SaveData writes, into controls that the panel's Page_Load must
    /// already have created.
    /// </summary>
    public void LoadData(SampleProxy.iService.ActionsActionTicket step)
    {
      contactID.Set(step.contactID);
      emailAddress.Set(step.emailAddress);
      topicID.Set(step.topicID);
      subject.Set(step.subject);
      bodyHtml.Set(step.bodyHtml);
      note.Set(step.note);
      assignToID.Set(step.assignToID);
      resultName.Set(step.resultName);
      isTicketNotAskAQuestion.Set(step.isTicketNotAskAQuestion);
      groupName.Set(step.groupName);
      parentID.Set(step.parentID);
    }

  }
}
