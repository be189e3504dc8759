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
  public class FindAnswerDelete: Base, IActionStep
  {
    /*** DO NOT EDIT SECTION: Base ***/
    public static ActionsActionFindAnswerDelete wrapperType;

    /*** DO NOT EDIT SECTION: Members ***/
    public string                         articleID;

    /*** DO NOT EDIT SECTION: Main Functions ***/
    private   static  string  nameEncode  = "findanswerdelete encode";
    private   static  string  nameDecode  = "findanswerdelete decode";
    private   static  string  nameExecute = "findanswerdelete execute";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context  context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(findanswerdelete)$");
        EncodeParameter(encoded, "articleID", this.articleID);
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
        }
        return true;
      }
      catch (Exception ex) { return ierror.ExceptionError(context, ex); }
    }

    public static string memberName = "findAnswerDelete";
    public static string stepParam = "findanswerdelete";
    public static string ngActionStepPartial =
      "\r\n" +
      "  <script type=\"text/ng-template\" id=\"findAnswerDelete.html\">\r\n" +
      "    <div class=\"row formstep box-bg-white action-step-findanswerdelete\" ng-controller=\"ControllerStep\">\r\n" +
      "      <div class=\"col-md-12\">\r\n" +
      "        <h4>Find Answer Delete</h4>\r\n" +
      "      </div>\r\n" +
      "      <div class=\"col-md-12\"><div class=\"row\">\r\n" +
      "        <step-input-6 label=\"'Article ID'\"><input iservice-id=\"IntID\" type=\"text\" value=\"\" class=\"form-control\" ng-model=\"step.articleID\"></step-input-6>\r\n" +
      "      </div></div>\r\n" +
      "    </div>\r\n" +
      "  </script>";

    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context     context = new Context(caller, ref nameExecute, "Find Answer Delete");
      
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

        if (!one.Delete(callingAgent, ierror, context)) return false;

        return true;
      }
      catch (Exception ex) { return ierror.ExceptionError(context, ex); }
    }

    /*** DO NOT EDIT SECTION: ActionsActionFindAnswerDelete ***/
    public class ActionsActionFindAnswerDelete
    {
      private   static  string  nameValidate  = "findanswerdelete validate";

      public string                     articleID;

      public bool Wrap(FindAnswerDelete step, IError ierror, Context context)
      {
        this.articleID = step.articleID;
        return true;
      }

      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context   context = new Context(caller, ref nameValidate);
        try
        {
          FindAnswerDelete           other = new FindAnswerDelete();
          other.articleID = this.articleID;
          createdStep = other;
          return true;
        }
        catch (Exception ex) { return ierror.ExceptionError(context, ex); }
      }    
    }
  }
}
