using static SolriVan.Shared.iService.Objects.AccessRights;
using FM;
using System;
using System.Collections.Generic;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.FormMaker;
using static SolriVan.Shared.iService.Objects.Action;
using Sample;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Net.Mail;
using Contact    = SolriVan.Shared.iService.Objects.Contact;
using CompareID  = SolriVan.CompareID;
using Compare    = SolriVan.Compare;
using String     = SolriVan.String;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class FindAnswerModify: Base, IActionStep
  {
    /*** DO NOT EDIT SECTION: Base ***/
    public static ActionsActionFindAnswerModify wrapperType;

    /*** DO NOT EDIT SECTION: Members ***/
    public string                         detailsField;
    public string                         articleID;

    /*** DO NOT EDIT SECTION: Main Functions ***/
    private   static  string  nameEncode  = "findanswermodify encode";
    private   static  string  nameDecode  = "findanswermodify decode";
    private   static  string  nameExecute = "findanswermodify execute";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context  context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(findanswermodify)$");
        EncodeParameter(encoded, "articleID", this.articleID);
        EncodeParameter(encoded, "detailsField", this.detailsField);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception ex) { return ierror.ExceptionError(context, ex); }
    }

    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context  context = new Context(caller, ref nameDecode);
      try
      {
        List<string>  names = new List<string>();
        List<string>  values = new List<string>();
        Decode(encoded, names, values);
        for(int i = 0, len = names.Count; i < len; i++)
        {
          string  name = names[i];
          string  value = values[i];
          if(Compare.Comp(name, "detailsField")) this.detailsField = value;
          else if(Compare.Comp(name, "articleID")) this.articleID = value;
        }
        return true;
      }
      catch (Exception ex) { return ierror.ExceptionError(context, ex); }
    }

    public static string memberName = "findAnswerModify";
    public static string stepParam = "findanswermodify";
    public static string ngActionStepPartial =
      "\r\n" +
      "  <script type=\"text/ng-template\" id=\"findAnswerModify.html\">\r\n" +
      "    <div class=\"row formstep box-bg-white action-step-findanswermodify\" ng-controller=\"ControllerStep\">\r\n" +
      "      <div class=\"col-md-12\">\r\n" +
      "        <h4>Find Answer Modify</h4>\r\n" +
      "      </div>\r\n" +
      "      <div class=\"col-md-12\"><div class=\"row\">\r\n" +
      "        <step-input-6 label=\"'Article ID'\"><input iservice-id=\"IntID\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.articleID\"></step-input-6>\r\n" +
      "        <step-input-6 label=\"'Article Details'\"><input iservice-id=\"Details\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.detailsField\"></step-input-6>\r\n" +
      "      </div></div>\r\n" +
      "    </div>\r\n" +
      "  </script>";

    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context     context = new Context(caller, ref nameExecute, "Find Answer Modify");

      try
      {
        if(ierror.HaveUserError()) return true;
        Contact                 callingAgent = block.GetLocal<Contact>("callingAgent");
        StringTable<string>     results               = block.MakeValue<StringTable<string>>("results");
        StringTable<string>     inputs                = block.MakeValue<StringTable<string>>("inputs");
        Right.List              accessRights          = block.MakeValue<Right.List>("accessRights");
        StringSet               accessibleSegmentIDs  = block.MakeValue<StringSet>("accessibleSegmentIDs");

        if(ierror.HaveUserError()) return true;
        if(!accessRights.Has(context.tenant.accessRights.rightTabFindAnswersModify.right))
          return ierror.UserError(context, "Access denied: {0}", context.tenant.accessRights.rightTabFindAnswersModify.name);

        string          intID = null;
        if(!Forms.FormInputFinalize(this.articleID, inputs, results, ref intID, ierror, context)) return false;
        intID = String.NotNull(intID).Trim();

        Interaction     one = null;
        if(!context.tenant.interactions.LookForInteraction(intID, ref one, ierror, context)) return false;
        if(one == null || one.composition == null || one.composition.findAnswer == null) 
          return ierror.UserError(context, "Invalid article ID: {0}", intID);
        if(!accessibleSegmentIDs.Has(one.segmentID)) return ierror.UserError(context, "Segment access denied.");

        FindAnswers.Details           details = null;
        if(!FindAnswers.GetDetails(block, this.detailsField, ref details, ierror, context)) return false;
        if(ierror.HaveUserError()) return true;

        Topic                         topic = null;
        if(!context.tenant.topics.LookForTopic(details.topicID, ref topic, ierror, context)) return false;
        if(topic == null) return ierror.UserError(context, "Invalid topic ID: {0}", details.topicID);
        if(!accessibleSegmentIDs.Has(topic.segmentID)) return ierror.UserError(context, "Segment access denied.");

        bool            isStandard = false;
        if (!context.tenant.segments.GetSegmentIsStandard(topic.segmentID, ref isStandard, ierror, context)) return false;
        if (!isStandard) return ierror.UserError(context, "Can not put article in non-standard segment.");
        if(details.subject.Length < 1) return ierror.UserError(context, "Subject can not be blank.");
        if(details.questionHtml.Length < 1) return ierror.UserError(context, "Question can not be blank.");
        if(details.answerHtml.Length < 1) return ierror.UserError(context, "Answer can not be blank.");

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.descriptionCodes))
          return false;
        descriptionCode = context.tenant.descriptionCodes.codeSaveArticle.codeID;
        if(!InteractionProperties.CheckMessageProperties(one, details.topicID, null, callingAgent, Interaction.Kind.FindAnswer, true, details.properties, accessibleSegmentIDs, ierror, context))
          return false;
        if(ierror.HaveUserError()) return true;
        if(!InteractionProperties.SetMessageProperties(one, details.properties, true, callingAgent, ierror, context))
          return false;
        if(ierror.HaveUserError()) return true;

        if(!iServiceInteractionsCompositionsModify.NoResult(context.connection, CompareID.StringID(one), details.subject, true, ierror, context))
          return false;
        if(!one.SetStatus(topic.topicID, one.assignedToID, one.status, one.type, CompareID.GetID(callingAgent), descriptionCode, ierror, context)) 
          return false;
        if(!one.composition.findAnswer.Modify(details.isPublic, details.questionHtml, details.answerHtml, ierror, context)) 
          return false;

        // Figure out what the attachments are
        InteractionAttachment[]             haveAttachments = one.attachmentsByID.Items;

        // Add
        if(!one.AddAttachments(details.uploads, ierror, context))
          return false;

        // Remove
        Set<InteractionAttachment>          needAttachments = new Set<InteractionAttachment>();
        foreach(string needAttachmentID in details.attachments)
        {
          InteractionAttachment             attachment = one.attachmentsByID.Get(needAttachmentID);
          if(attachment == null) return ierror.UserError(context, "Invalid attachment ID specified: {0}", needAttachmentID);
          needAttachments.Add(attachment);
        }
        foreach(InteractionAttachment haveAttachment in haveAttachments)
        {
          if(needAttachments.Has(haveAttachment)) continue;
          if(!one.RemoveAttachment(haveAttachment, ierror, context))
            return false;
        }

        return true;
      }
      catch (Exception ex) { return ierror.ExceptionError(context, ex); }
    }

    /*** DO NOT EDIT SECTION: ActionsActionFindAnswerModify ***/
    public class ActionsActionFindAnswerModify
    {
      private   static  string  nameValidate  = "findanswermodify validate";

      public string                     articleID;
      public string                     detailsField;


      public bool Wrap(FindAnswerModify step, IError ierror, Context context)
      {
        this.detailsField = step.detailsField;
        this.articleID = step.articleID;
        return true;
      }

      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context   context = new Context(caller, ref nameValidate);
        try
        {
          FindAnswerModify           other = new FindAnswerModify();
          other.articleID = this.articleID;
          other.detailsField = this.detailsField;
          createdStep = other;
          return true;
        }
        catch (Exception ex) { return ierror.ExceptionError(context, ex); }
      }    
    }
 }
}
