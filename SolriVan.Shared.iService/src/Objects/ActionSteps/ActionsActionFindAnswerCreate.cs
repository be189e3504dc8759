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
  public class FindAnswerCreate: Base, IActionStep
  {
    /*** DO NOT EDIT SECTION: Base ***/
    public static ActionsActionFindAnswerCreate wrapperType;

    /*** DO NOT EDIT SECTION: Members ***/
    public string                         detailsField;
    public string                         resultName;

    /*** DO NOT EDIT SECTION: Main Functions ***/
    private   static  string  nameEncode  = "findanswercreate encode";
    private   static  string  nameDecode  = "findanswercreate decode";
    private   static  string  nameExecute = "findanswercreate execute";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context  context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(findanswercreate)$");
        EncodeParameter(encoded, "detailsField", this.detailsField);
        EncodeParameter(encoded, "resultName", this.resultName);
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
          else if(Compare.Comp(name, "resultName")) this.resultName = value;
        }
        return true;
      }
      catch (Exception ex) { return ierror.ExceptionError(context, ex); }
    }

    public static string memberName = "findAnswerCreate";
    public static string stepParam = "findanswercreate";
    public static string ngActionStepPartial =
      "\r\n" +
      "  <script type=\"text/ng-template\" id=\"findAnswerCreate.html\">\r\n" +
      "    <div class=\"row formstep box-bg-white action-step-findanswercreate\" ng-controller=\"ControllerStep\">\r\n" +
      "      <div class=\"col-md-12\">\r\n" +
      "        <h4>Find Answer Create</h4>\r\n" +
      "      </div>\r\n" +
      "      <div class=\"col-md-12\"><div class=\"row\">\r\n" +
      "        <step-input-6 label=\"'Article Details'\"><input iservice-id=\"Details\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.detailsField\"></step-input-6>\r\n" +
      "        <step-input-6 label=\"'Result Name'\"><input iservice-id=\"Result\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.resultName\">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>\r\n" +
      "      </div></div>\r\n" +
      "    </div>\r\n" +
      "  </script>";

    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context     context = new Context(caller, ref nameExecute, "Find Answer Create");
      
      try
      {
        if(ierror.HaveUserError()) return true;
        Contact                 callingAgent = block.GetLocal<Contact>("callingAgent");
        StringTable<string>     results               = block.MakeValue<StringTable<string>>("results");
        StringTable<string>     inputs                = block.MakeValue<StringTable<string>>("inputs");
        Right.List              accessRights          = block.MakeValue<Right.List>("accessRights");
        StringSet               accessibleSegmentIDs  = block.MakeValue<StringSet>("accessibleSegmentIDs");

        if(ierror.HaveUserError()) return true;
        if(!accessRights.Has(context.tenant.accessRights.rightTabFindAnswersCreate.right))
          return ierror.UserError(context, "Access denied: {0}", context.tenant.accessRights.rightTabFindAnswersCreate.name);

        FindAnswers.Details           details = null;
        if(!FindAnswers.GetDetails(block, this.detailsField, ref details, ierror, context)) return false;
        if(ierror.HaveUserError()) return true;

        Topic                         topic = null;
        if(!context.tenant.topics.LookForTopic(details.topicID, ref topic, ierror, context)) return false;
        if(topic == null) return ierror.UserError(context, "Invalid topic ID: {0}", details.topicID);
        if(!accessibleSegmentIDs.Has(topic.segmentID)) return ierror.UserError(context, "Segment access denied.");
        if(details.subject.Length < 1) return ierror.UserError(context, "Subject can not be blank.");
        if(details.questionHtml.Length < 1) return ierror.UserError(context, "Question can not be blank.");
        if(details.answerHtml.Length < 1) return ierror.UserError(context, "Answer can not be blank.");
        if(!InteractionProperties.CheckMessageProperties(null, details.topicID, null, callingAgent, Interaction.Kind.FindAnswer, true, details.properties, accessibleSegmentIDs, ierror, context))
          return false;
        if(ierror.HaveUserError()) return true;

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.descriptionCodes))
          return false;
        descriptionCode = context.tenant.descriptionCodes.codeSaveArticle.codeID;

        Interaction                   article = null;
        if(!InteractionFindAnswer.MakeFindAnswer(topic, details.subject, details.questionHtml, details.answerHtml, 
          details.isPublic, callingAgent, descriptionCode, 0, ref article, ierror, context))
          return false;
        if(!InteractionProperties.SetMessageProperties(article, details.properties, true, callingAgent, ierror, context))
          return false;
        if(ierror.HaveUserError()) return true;

        if(!article.AddAttachments(details.uploads, ierror, context))
          return false;
        if(ierror.HaveUserError()) return true;

        if(!SaveResult(this.resultName, article.interactionID, results, ierror, context)) return false;

        return true;
      }
      catch (Exception ex) { return ierror.ExceptionError(context, ex); }
    }

    /*** DO NOT EDIT SECTION: ActionsActionFindAnswerCreate ***/
    public class ActionsActionFindAnswerCreate
    {
      private   static  string  nameValidate  = "findanswercreate validate";

      public string             detailsField;
      public string             resultName;

      public bool Wrap(FindAnswerCreate step, IError ierror, Context context)
      {
        this.detailsField = step.detailsField;
        this.resultName = step.resultName;
        return true;
      }

      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context   context = new Context(caller, ref nameValidate);
        try
        {
          FindAnswerCreate           other = new FindAnswerCreate();
          other.detailsField = this.detailsField;
          other.resultName = this.resultName;
          createdStep = other;
          return true;
        }
        catch (Exception ex) { return ierror.ExceptionError(context, ex); }
      }    
    }
 }
}
