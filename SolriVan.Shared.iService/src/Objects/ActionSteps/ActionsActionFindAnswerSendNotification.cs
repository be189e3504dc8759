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
  public class FindAnswerSendNotification: Base, IActionStep
  {
    /*** DO NOT EDIT SECTION: Base ***/
    public static ActionsActionFindAnswerSendNotification wrapperType;

    /*** DO NOT EDIT SECTION: Members ***/
    public string                         articleID;
    public string                         resultName;

    /*** DO NOT EDIT SECTION: Main Functions ***/
    private   static  string  nameEncode  = "findanswersendnotification encode";
    private   static  string  nameDecode  = "findanswersendnotification decode";
    private   static  string  nameExecute = "findanswersendnotification execute";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context  context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(findanswersendnotification)$");
        EncodeParameter(encoded, "articleID", this.articleID);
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
          if(Compare.Comp(name, "articleID")) this.articleID = value;
          else if(Compare.Comp(name, "resultName")) this.resultName = value;
        }
        return true;
      }
      catch (Exception ex) { return ierror.ExceptionError(context, ex); }
    }

    public static string memberName = "findAnswerSendNotification";
    public static string stepParam = "findanswersendnotification";
    public static string ngActionStepPartial =
      "\r\n" +
      "  <script type=\"text/ng-template\" id=\"findAnswerSendNotification.html\">\r\n" +
      "    <div class=\"row formstep box-bg-white action-step-findanswersendnotification\" ng-controller=\"ControllerStep\">\r\n" +
      "      <div class=\"col-md-12\">\r\n" +
      "        <h4>Find Answer Send Notification</h4>\r\n" +
      "      </div>\r\n" +
      "      <div class=\"col-md-12\"><div class=\"row\">\r\n" +
      "        <step-input-6 label=\"'Article ID'\"><input iservice-id=\"IntID\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.articleID\"></step-input-6>\r\n" +
      "        <step-input-6 label=\"'Result Name'\"><input iservice-id=\"Result\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.resultName\">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>\r\n" +
      "      </div></div>\r\n" +
      "    </div>\r\n" +
      "  </script>";

    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context     context = new Context(caller, ref nameExecute, "Find Answer Send Notification");

      try
      {
        if(ierror.HaveUserError()) return true;
        Contact                 callingAgent = block.GetLocal<Contact>("callingAgent");
        StringTable<string>     results               = block.MakeValue<StringTable<string>>("results");
        StringTable<string>     inputs                = block.MakeValue<StringTable<string>>("inputs");
        Right.List              accessRights          = block.MakeValue<Right.List>("accessRights");
        StringSet               accessibleSegmentIDs  = block.MakeValue<StringSet>("accessibleSegmentIDs");
        string                  websiteID = block.GetLocal<string>("websiteID");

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

        Segment     segment = null;
        if(!context.tenant.segments.LoadSegment(one.segmentID, ref segment, ierror, context)) return false;
        if(CompareID.EmptyID(segment.defaultResponseIDArticleNotify)) 
          return ierror.UserError(context, "Find Answer update notification not configured in segment '{0}'.", segment.name);

        MassMailingSent     massMailingSent = null;
        if (!context.tenant.massMailing.MassMailingSend(websiteID, callingAgent, one, segment.defaultResponseIDArticleNotify,
          ref massMailingSent, ierror, context))
          return false;

        if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
          return false;
        ContactSearch.SearchParam.Part    part = new ContactSearch.SearchParam.Part();
        part.doInverseSearch = false;
        part.propertyID = context.tenant.contactPropertyDefinitions.propertySubscriptions.propertyID;
        part.likeClause = "article-" + one.interactionID;
        ContactSearch.SearchParam.OrGroup     orGroup = new ContactSearch.SearchParam.OrGroup();
        orGroup.parts.Add(part);

        ContactSearch.SearchParam   searchParam = null;
        searchParam = new ContactSearch.SearchParam(callingAgent, accessibleSegmentIDs);
        searchParam.andGroups.Add(orGroup);
        searchParam.massMailing = massMailingSent;

        ContactSearch.SearchResults     results2 = null;
        if (!context.tenant.contacts.search.Search(searchParam, ref results2, ierror, context))
          return false;

        if(!SaveResult(this.resultName, results2.maxResults.ToString(), results, ierror, context)) return false;

        return true;
      }
      catch (Exception ex) { return ierror.ExceptionError(context, ex); }
    }

    /*** DO NOT EDIT SECTION: ActionsActionFindAnswerSendNotification ***/
    public class ActionsActionFindAnswerSendNotification
    {
      private   static  string  nameValidate  = "findanswersendnotification validate";

      public string                     articleID;
      public string                     resultName;

      public bool Wrap(FindAnswerSendNotification step, IError ierror, Context context)
      {
        this.articleID = step.articleID;        
        this.resultName = step.resultName;
        return true;
      }

      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context   context = new Context(caller, ref nameValidate);
        try
        {
          FindAnswerSendNotification           other = new FindAnswerSendNotification();
          other.articleID = this.articleID;
          other.resultName = this.resultName;
          createdStep = other;
          return true;
        }
        catch (Exception ex) { return ierror.ExceptionError(context, ex); }
      }    
    }
 }
}
