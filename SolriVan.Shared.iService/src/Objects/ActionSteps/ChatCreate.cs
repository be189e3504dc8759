/*
 * Defines a scripted action step that opens a new chat interaction on behalf of a logged-in agent.
 * The nested wrapper copies the step's fields with Wrap. Its Validate normalizes them and builds a
 * fresh step, requiring a contact ID and a topic ID. Encode and Decode turn the step into, and
 * back from, a $step(chatCreate)$ ... $endstep$ block of named parameters. Execute resolves each
 * stored field against the run's inputs and results, checks the values and creates the chat
 * through InteractionChat.CreateChat. It then adds the contact to the topic's segment, saves the
 * new interaction's ID and GUID under the configured result names and publishes an updated chat
 * count.
 */
using Sample;
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.Objects.AgentEmail;
using static SolriVan.Shared.iService.Database.Procedures;
using static SolriVan.Shared.iService.Objects.Action;
using SolriVan;
using System.Net.Mail;


namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class ChatCreate : Base, IActionStep
  {
    #pragma warning disable 0162, 0219
    #pragma warning disable 1591


    #region Fields

    /// <summary>
    /// These are stored values, not final ones. Execute resolves contactID, groupName, subject and
    /// bodyHtml with the form input helpers and topicID with FormInputTopic. resultIDName and
    /// resultGuidName are the names of result entries.
    /// </summary>
    public string groupName;
    public string contactID;
    public string topicID;
    public string subject;
    public string bodyHtml;
    public string resultIDName;
    public string resultGuidName;

    private static string nameEncode;
    private static string nameDecode;
    private static string nameExecute;

    #endregion


    #region Wrapper

    /// <summary>
    /// Wrapper copy of the step's public fields. Wrap fills it from an existing step, and Validate
    /// goes the other way by producing a new ChatCreate from its values.
    /// </summary>
    public class ActionsActionChatCreate
    {
      // required for wrapping an action step

      public string groupName;
      public string contactID;
      public string topicID;
      public string subject;
      public string bodyHtml;
      public string resultIDName;
      public string resultGuidName;

      private static string nameValidate;


      public bool Wrap(
          ChatCreate step,
          IError ierror,
          Context context)
      {
        this.bodyHtml = step.bodyHtml;
        this.contactID = step.contactID;
        this.resultIDName = step.resultIDName;
        this.resultGuidName = step.resultGuidName;
        this.subject = step.subject;
        this.topicID = step.topicID;
        this.groupName = step.groupName;

        return true;
      }

      public bool Validate(
          ModifyHelper helper,
          ref IActionStep createdStep,
          IError ierror,
          Context caller)
      {
        Context context = new Context(caller, ref nameValidate);

        try
        {
          // Normalize before checking, so the Length tests below cannot see null. groupName is
          // lowercased here, and Execute lowercases the resolved group the same way. The two
          // result names go through TrimOrNull instead of KeepNotNull.
          this.contactID = this.contactID.KeepNotNull().Trim();
          this.bodyHtml = this.bodyHtml.KeepNotNull();
          this.resultIDName = this.resultIDName.TrimOrNull();
          this.resultGuidName = this.resultGuidName.TrimOrNull();
          this.subject = this.subject.KeepNotNull();
          this.topicID = this.topicID.KeepNotNull().Trim();
          this.groupName = this.groupName.KeepNotNull().Trim().ToLower();

          // Only contact ID and topic ID are required at this stage. A blank subject or body
          // passes validation and is rejected only when Execute runs.
          if (this.contactID.Length < 1)
          {
            return ierror.UserError(context, "Must set value for contact ID.");
          }

          if (this.topicID.Length < 1)
          {
            return ierror.UserError(context, "Must set value for topic ID.");
          }


          // A new step is built rather than handing back the wrapper, so createdStep carries the
          // normalized values. On a user error createdStep is left untouched.
          ChatCreate step = new ChatCreate();
          step.contactID = this.contactID;
          step.topicID = this.topicID;

          step.subject = this.subject;
          step.bodyHtml = this.bodyHtml;
          step.resultIDName = this.resultIDName;
          step.resultGuidName = this.resultGuidName;
          step.groupName = this.groupName;

          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    public static ActionsActionChatCreate wrapperType;

    #endregion


    #region Constructors

    public ChatCreate()
      : base()
    {
      // required default constructor
    }

    #endregion


    #region Step Interface

    /// <summary>
    /// Writes the header line, one parameter per field and then the end marker. Decode looks for
    /// the same parameter names, so a rename here must be made there too.
    /// </summary>
    public bool Encode(
        StringBuilder encoded,
        IError ierror,
        Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        encoded.AppendLine("$step(chatCreate)$");

        Base.EncodeParameter(encoded, "contactID", this.contactID);
        Base.EncodeParameter(encoded, "topicID", this.topicID);

        Base.EncodeParameter(encoded, "subject", this.subject);
        Base.EncodeParameter(encoded, "bodyHtml", this.bodyHtml);
        Base.EncodeParameter(encoded, "resultIDName", this.resultIDName);
        Base.EncodeParameter(encoded, "resultGuidName", this.resultGuidName);
        Base.EncodeParameter(encoded, "groupName", this.groupName);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Fills fields from the name/value pairs that Base.Decode extracts. Names that match nothing
    /// are ignored, and a field with no pair keeps its current value. If a name appears twice, the
    /// later value overwrites the earlier one.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        List<string> names = new List<string>();
        List<string> scriptValues = new List<string>();
        Base.Decode(encoded, names, scriptValues);

        for (int iField = 0, nFields = names.Count; iField < nFields; iField++)
        {
          string name = names[iField];
          string scriptValue = scriptValues[iField];

          if (Compare.Comp(name, "contactID") == true)
          {
            this.contactID = scriptValue;
          }
          else if (Compare.Comp(name, "topicID") == true)
          {
            this.topicID = scriptValue;
          }
          else if (Compare.Comp(name, "subject") == true)
          {
            this.subject = scriptValue;
          }
          else if (Compare.Comp(name, "bodyHtml") == true)
          {
            this.bodyHtml = scriptValue;
          }

          else if (Compare.Comp(name, "resultIDName") == true)
          {
            this.resultIDName = scriptValue;
          }
          else if (Compare.Comp(name, "resultGuidName") == true)
          {
            this.resultGuidName = scriptValue;
          }
          else if (Compare.Comp(name, "groupName") == true)
          {
            this.groupName = scriptValue;
          }


          // deprecated
          else if (Compare.Comp(name, "body") == true)
          {
            // A plain body from older scripts is converted to HTML with Message.CreateHtmlBody. If
            // both body and bodyHtml are present, whichever comes later in the text wins.
            this.bodyHtml = Message.CreateHtmlBody(scriptValue);
          }
          else if (Compare.Comp(name, "resultName") == true)
          {
            // The older single result name maps onto resultIDName.
            this.resultIDName = scriptValue;
          }
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    // indicates the name of this formactionstep, in case the client needs to distinguish between different actionsteps in formactions json.
    public static string memberName = "chatCreate";
    public static string stepParam = "chatcreate";

    /// <summary>
    /// Angular template for this step's form. Each ng-model names a step field such as
    /// step.contactID, so renaming a field means changing its binding here as well.
    /// </summary>
    public static string ngActionStepPartial =
  @"
  <script type=""text/ng-template"" id=""chatCreate.html"">
    <div class=""row formstep box-bg-white action-step-chatcreate"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Create Chat</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'To Contact ID'""><input iservice-id=""Contact"" type=""text"" value="""" class=""form-control"" ng-model=""step.contactID""></step-input-6>
        <step-input-6 label=""'Subject'""><input iservice-id=""Subject"" type=""text"" value="""" class=""form-control"" ng-model=""step.subject""></step-input-6>
        <step-input-6 label=""'Topic ID'""><input type=""text"" value="""" class=""form-control"" ng-model=""step.topicID""></step-input-6>
        <step-input-12 label=""'Body'""><div class=""contains-editor""><textarea class=""form-control htmleditor"" ckeditor iservice-id=""Body"" ng-model=""step.bodyHtml""></textarea></div></step-input-12>
        <step-input-6 label=""'Property Group'""><input iservice-id=""Group"" type=""text"" value="""" class=""form-control"" ng-model=""step.groupName""> *Specified with &#36;input ... -group'xxx'&#36;</step-input-6>
        <step-input-6 label=""'Result ID Name'""><input iservice-id=""ResultID"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultIDName""> (ID of the created chat interaction.)</step-input-6>
        <step-input-6 label=""'Result GUID Name'""><input iservice-id=""ResultGuid"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultGuidName""> (Security GUID of the created chat interaction.)</step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// Returns false only when a helper fails or an exception is caught. Problems the user must fix
    /// go through ierror.UserError. A user error recorded before or during the run makes the method
    /// return true early without creating anything.
    /// </summary>
    public bool Execute(Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Create Chat");

      try
      {
        Tenant tenant = context.tenant;

        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");

        AccessRights.Right.List accessRights = arguments.MakeValue<AccessRights.Right.List>("accessRights");

        StringTable<string> results = arguments.MakeValue<StringTable<string>>("results");
        string websiteID = arguments.GetLocal<string>("websiteID");


        StringTable<string> inputs = arguments.MakeValue<StringTable<string>>("inputs");
        List<AttachmentUpload> uploads = arguments.MakeValue<List<AttachmentUpload>>("uploads");


        // An earlier step may already have recorded a user error. In that case this step does
        // nothing and returns true rather than false.
        if (ierror.HaveUserError() == true)
        {
          return true;
        }


        string contactBox = null;
        // Each FormInputFinalize call fills its box variable from the stored value together with
        // inputs and results. The body uses the HTML variant.
        if (Forms.FormInputFinalize(this.contactID, inputs, results, ref contactBox, ierror, context) == false)
        {
          return false;
        }


        string groupBox = null;
        if (Forms.FormInputFinalize(this.groupName, inputs, results, ref groupBox, ierror, context) == false)
        {
          return false;
        }


        string subjectBox = null;
        if (Forms.FormInputFinalize(this.subject, inputs, results, ref subjectBox, ierror, context) == false)
        {
          return false;
        }


        string bodyHtmlBox = null;
        if (Forms.FormInputFinalizeHtml(this.bodyHtml, inputs, results, ref bodyHtmlBox, ierror, context) == false)
        {
          return false;
        }


        // Resolved values are normalized like the stored ones in Validate: null becomes empty,
        // values are trimmed and the group is lowercased. The body itself is not trimmed, but its
        // blank test below trims a copy, so a body of only spaces is rejected while leading spaces
        // are kept.
        contactBox = contactBox.KeepNotNull().Trim();
        groupBox = groupBox.KeepNotNull().Trim().ToLower();
        subjectBox = subjectBox.KeepNotNull().Trim();
        bodyHtmlBox = bodyHtmlBox.KeepNotNull();


        if (subjectBox.Length < 1)
        {
          return ierror.UserError(context, "Subject can not be blank.");
        }

        if (bodyHtmlBox.Trim().Length < 1)
        {
          return ierror.UserError(context, "Note body can not be blank.");
        }

        // The agent check comes after the subject and body checks. A caller who is not logged in
        // and gives a blank subject therefore gets the subject error first.
        if (callingAgent == null)
        {
          return ierror.UserError(context, "Must be logged in.");
        }


        // Collects the segments the agent has access to. CreateChat receives this set together
        // with accessRights.
        StringSet callingAgentSegmentAccess = new StringSet();
        if (callingAgent.GetAllSegmentAccess(callingAgentSegmentAccess, ierror, context) == false)
        {
          return false;
        }


        // find the contact
        Contact contact = null;
        // EvaluateContact receives both the resolved text and the stored value, plus a label. The
        // check right after it stops the step if a user error has been recorded at this point.
        if (EvaluateContact(contactBox, this.contactID, "Contact", ref contact, ierror, context) == false)
        {
          return false;
        }

        if (ierror.HaveUserError() == true)
        {
          return true;
        }



        string topicIDBox = null;
        // The topic ID is resolved with its own helper rather than FormInputFinalize and is not
        // trimmed here. Its segment ID is looked up next and used both by CreateChat and for the
        // contact's membership.
        if (Forms.FormInputTopic(this.topicID, inputs, results, ref topicIDBox, ierror, context) == false)
        {
          return false;
        }

        if (ierror.HaveUserError() == true)
        {
          return true;
        }


        string topicSegmentID = null;
        if (context.tenant.topics.GetTopicSegmentID(topicIDBox, ref topicSegmentID, ierror, context) == false)
        {
          return false;
        }




        Interaction interaction = null;


        // get property group
        FormMaker.FormMaker.PropertyGroup propertyGroup = FormMaker.FormMaker.GetPropertyGroup(groupBox, arguments);
        // The property group is optional. If no group matches groupBox, both lists stay empty. The
        // same group is read twice, with false for the primary list and true for the secondary
        // one, and both lists go to CreateChat.
        List<Properties.SetProperty> primaryProperties = new List<Properties.SetProperty>();
        if (propertyGroup != null)
        {
          if (propertyGroup.InteractionProperties(primaryProperties, false, ierror, context) == false)
          {
            return false;
          }
        }

        List<Properties.SetProperty> secondaryProperties = new List<Properties.SetProperty>();
        if (propertyGroup != null)
        {
          if (propertyGroup.InteractionProperties(secondaryProperties, true, ierror, context) == false)
          {
            return false;
          }
        }


        // A description code passed in by the caller is kept. Only a null falls back to the
        // chat-start code, read after CheckRefresh on tenant.descriptionCodes.
        if (descriptionCode == null)
        {
          if (context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes) == false)
          {
            return false;
          }

          descriptionCode = tenant.descriptionCodes.codeChatStart.codeID;
        }


        // extract images
        if (AgentEmailCreateDetails.ExtractInlineImages(ref bodyHtmlBox, uploads, ierror, context) == false)
        {
          return false;
        }


        // ExtractInlineImages took bodyHtmlBox by ref along with the uploads list, so CreateChat
        // receives the body and uploads as that call left them. A new chat is created with zero
        // duration seconds.
        int durationSecs = 0;

        // CreateChat fills interaction through its ref parameter. The code after this reads
        // interactionID, chat.chatGuid and topicID from it.
        if (InteractionChat.CreateChat(
            arguments,
            tenant,
            websiteID,
            contactBox,
            topicSegmentID,
            topicIDBox,
            subjectBox,
            bodyHtmlBox,
            primaryProperties,
            secondaryProperties,
            uploads,
            descriptionCode,
            durationSecs,
            callingAgent,
            callingAgentSegmentAccess,
            accessRights,
            ref interaction,
            ierror,
            context) == false)
        {
          return false;
        }


        // Memberships are loaded before segmentIDs is tested. The contact is added to the topic
        // segment only when it is not already a member, so running the step again adds no second
        // membership.
        if (contact.LoadMembership(ierror, context) == false)
        {
          return false;
        }

        if (contact.segmentIDs.Has(topicSegmentID) == false)
        {
          if (contact.AddSegmentMembership(topicSegmentID, ierror, context) == false)
          {
            return false;
          }
        }


        // return id of the interaction in the result variable

        if (Base.SaveResult(this.resultIDName, interaction.interactionID, results, ierror, context) == false)
        {
          return false;
        }


        if (Base.SaveResult(this.resultGuidName, interaction.chat.chatGuid, results, ierror, context) == false)
        {
          return false;
        }


        // The count is published for the topic stored on the created interaction, not for
        // topicIDBox.
        if (Chats.PublishUpdateChatCount(interaction.topicID, null, ierror, context) == false)
        {
          return false;
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    #endregion
    #pragma warning restore 0162, 0219
    #pragma warning restore 1591
  }
}
