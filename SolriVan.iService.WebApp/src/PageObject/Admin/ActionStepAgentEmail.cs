/*
 * Edits a "Create Agent Email" step for ActionStep: Page_Load creates the input controls,
 * Page_Render lays them out as HTML, and SaveData and LoadData copy each field to and from the
 * proxy ActionsActionAgentEmail. ActionStep calls these members by reflection, and its CreatePanel
 * runs Page_Load before LoadData, so the controls exist before they are filled.
 */
using System.Text;
using SolriVan.iService.WebApp;

namespace SolriVan.iService.WebApp.PageObject.Admin
{
  public class ActionStepAgentEmail : PageObjectDynamic
  {
    /// <summary>
    /// The owning step, passed by ActionStep.CreatePanel through the three-argument constructor.
    /// </summary>
    public ActionStep container;

    public TextBox contactID;
    public TextBox emailAddress;
    public TextBox notificationID;
    public TextBox mailboxID;
    public TextBox cc;
    public TextBox bcc;
    public TextArea bodyHtml;
    public TextArea note;
    public TextBox subject;
    public TextBox topicID;
    public TextBox resultName;
    public CheckBox isSecure;
    public CheckBox addSubjectRefNum;
    public CheckBox expectingResponse;
    public TextBox groupName;
    public TextBox parentID;
    public CheckBox onlyPlain;

    public ActionStepAgentEmail(string ID, PageCommon Page, ActionStep container)
      : base(ID, Page)
    {
      this.container = container;
    }

    /// <summary>
    /// Every field is created here rather than in the constructor, so none of them can be used
    /// before this runs.
    /// </summary>
    public override void Page_Load()
    {
      base.Page_Load();

      contactID = new TextBox(ID + "ContactID", this, "", "contact-id");
      emailAddress = new TextBox(ID + "EmailAddress", this, "", "email-address");
      cc = new TextBox(ID + "cc", this, "", "cc");
      bcc = new TextBox(ID + "bcc", this, "", "bcc");
      notificationID = new TextBox(ID + "NotificationID", this, "", "notification-id");
      mailboxID = new TextBox(ID + "MailboxID", this, "", "mailbox-id");
      bodyHtml = new TextArea(ID + "BodyHtml", this, "", "body htmleditor");
      note = new TextArea(ID + "Note", this, "", "note");
      subject = new TextBox(ID + "Subject", this, "", "subject");
      topicID = new TextBox(ID + "TopicID", this, "", "topic-id");
      resultName = new TextBox(ID + "ResultName", this, "", "result-name");
      isSecure = new CheckBox(ID + "IsSecure", this, false, "Send As Secure Email");
      // Adding the reference number and plain-text-only output start checked; secure sending and
      // expecting a response start unchecked.
      addSubjectRefNum = new CheckBox(ID + "AddSubjectRefNum", this, true, "Add Reference Number To Subject Line");
      onlyPlain = new CheckBox(ID + "OnlyPlain", this, true, "Generate Only A Plain Text Body");
      expectingResponse = new CheckBox(ID + "ExpectingResponse", this, false, "Expect Customer Response");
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

      AppendLine(b, "<div class=\"action-step-agentemail\">");
      FormatLine(b, "    <h4>Create Agent Email</h4>");
      FormatLine(b, "    {0} -- Secure Message Notification ID: {1}<br />", isSecure.Html(true), notificationID.Html(true));
      FormatLine(b, "    {0}<br />", expectingResponse.Html(true));
      FormatLine(b, "    From Mailbox ID: {0}<br />", mailboxID.Html(true));
      FormatLine(b, "    To Contact ID: {0} &nbsp; &nbsp; Contact Email Address: {1}<br />", contactID.Html(true), emailAddress.Html(true));
      FormatLine(b, "    Parent Interaction ID: {0}<br />", parentID.Html(true));
      FormatLine(b, "    CC: {0}<br />", cc.Html(true));
      FormatLine(b, "    BCC: {0}<br />", bcc.Html(true));
      // Placeholders are used out of order so the subject box appears before the topic ID box even
      // though topicID is passed first.
      FormatLine(b, "    Subject: {1} &nbsp; &nbsp; Topic ID: {0}<br />", topicID.Html(true), subject.Html(true));
      FormatLine(b, "    {0}<br />", addSubjectRefNum.Html(true));
      // The {2} slot puts the plain-text-only checkbox next to the Body label, ahead of the editor
      // and the note.
      FormatLine(b, "    Body: {2}<br />{0}<br />Note:<br />{1}<br />", bodyHtml.HtmlEditor(true), note.Html(true), onlyPlain.Html(true));
      FormatLine(b, "    Property Group: {0} *Specified with $input ... -group'xxx'$<br />", groupName.Html(true));
      FormatLine(b, "    Result Name: {0}  *Can be referenced in other steps as $result -id'name'$<br />", resultName.Html(true));
      AppendLine(b, "</div>");


      WriteHtml(ref b);
    }

    /// <summary>
    /// Sets only the agentEmail payload on a new proxy step; ActionStep.LoadData later recognises
    /// the type by that property being non-null, so saving and loading round-trip to the same panel
    /// type.
    /// </summary>
    public SampleProxy.iService.ActionsActionStep SaveData()
    {
      SampleProxy.iService.ActionsActionStep step = new SampleProxy.iService.ActionsActionStep();

      step.agentEmail = new SampleProxy.iService.ActionsActionAgentEmail();
      step.agentEmail.addSubjectRefNum = addSubjectRefNum.Get();
      step.agentEmail.onlyPlain = onlyPlain.Get();
      step.agentEmail.bcc = bcc.Get();
      step.agentEmail.bodyHtml = bodyHtml.Get();
      step.agentEmail.cc = cc.Get();
      step.agentEmail.contactID = contactID.Get();
      step.agentEmail.emailAddress = emailAddress.Get();
      step.agentEmail.expectingResponse = expectingResponse.Get();
      step.agentEmail.isSecure = isSecure.Get();
      step.agentEmail.mailboxID = mailboxID.Get();
      step.agentEmail.note = note.Get();
      step.agentEmail.notificationID = notificationID.Get();
      step.agentEmail.resultName = resultName.Get();
      step.agentEmail.subject = subject.Get();
      step.agentEmail.topicID = topicID.Get();
      step.agentEmail.groupName = groupName.Get();
      step.agentEmail.parentID = parentID.Get();

      return step;
    }


    /// <summary>
    /// Receives only the agentEmail payload, which ActionStep.LoadData has already taken out of the
    /// proxy step; it copies the same fields SaveData writes.
    /// </summary>
    public void LoadData(SampleProxy.iService.ActionsActionAgentEmail step)
    {
      addSubjectRefNum.Set(step.addSubjectRefNum);
      onlyPlain.Set(step.onlyPlain);
      bcc.Set(step.bcc);
      bodyHtml.Set(step.bodyHtml);
      cc.Set(step.cc);
      contactID.Set(step.contactID);
      emailAddress.Set(step.emailAddress);
      expectingResponse.Set(step.expectingResponse);
      isSecure.Set(step.isSecure);
      mailboxID.Set(step.mailboxID);
      note.Set(step.note);
      notificationID.Set(step.notificationID);
      resultName.Set(step.resultName);
      subject.Set(step.subject);
      topicID.Set(step.topicID);
      groupName.Set(step.groupName);
      parentID.Set(step.parentID);
    }

  }
}
