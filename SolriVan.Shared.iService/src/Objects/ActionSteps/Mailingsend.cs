/*
 * Runs an action step that counts or sends a mass mailing to the contacts on the mailing's list.
 * The editor wrapper validates into a new Mailingsend with mode, detailsField and resultName, and
 * Encode and Decode carry these in a $step(Mailingsend)$ block. Execute resolves detailsField into
 * send details and checks the send right, then the mailing's list, message, mailbox and topic. It
 * builds a contact search with GetSearchParameter and, in send mode, starts the send before the
 * search runs. In both modes the search's maxResults is saved under resultName.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Sample;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class Mailingsend : Base, Action.IActionStep
  {
    public static string memberName = "mailingsend";
    public static string stepParam = "Mailingsend";

    /// <summary>
    /// Template fields bind to step.mode, step.detailsField and step.resultName; the note tells
    /// editors how later steps reference the saved result.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""mailingsend.html"">
    <div class=""row formstep box-bg-white action-step-mailingsend"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Mass Mailing Send</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    public class ActionsActionMailingsend
    {
      public string mode;
      public string mailingID;
      public string detailsField;
      public string resultName;

      /// <summary>
      /// The mailing to send is not a step setting; its ID arrives inside the details object that
      /// detailsField resolves to at run time.
      /// </summary>
      public bool Wrap(Mailingsend step, IError ierror, Context context)
      {
        mode = step.mode;
        detailsField = step.detailsField;
        resultName = step.resultName;
        return true;
      }

      static string nameValidate = "MailingsendStep.Validate";

      /// <summary>
      /// All three fields are made non-null and trimmed, then copied into a new step returned
      /// through createdStep. mode stays free text and is only checked against check and send in
      /// Execute.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        var context = new Context(caller, ref nameValidate);
        try
        {
          mode = String.NotNull(mode).Trim();
          detailsField = String.NotNull(detailsField).Trim();
          resultName = String.NotNull(resultName).Trim();

          var step = new Mailingsend();
          step.mode = mode;
          step.detailsField = detailsField;
          step.resultName = resultName;
          createdStep = step;

          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }

    } // class ActionsActionMailingsend
    public static ActionsActionMailingsend wrapperType;

    public string mode;
    public string detailsField;
    public string resultName;

    static string nameEncode = "MailingsendStep.Encode";

    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(Mailingsend)$");

        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "detailsField", detailsField);
        EncodeParameter(encoded, "resultName", resultName);

        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameDecode = "MailingsendStep.Decode";

    /// <summary>
    /// Recognized names are assigned; other names are ignored, and absent ones leave their fields
    /// unchanged.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameDecode);
      try
      {
        var parameterNames = new List<string>();
        var parameterValues = new List<string>();
        Decode(encoded, parameterNames, parameterValues);
        var parameterCount = parameterNames.Count;
        for (var parameterI = 0; parameterI < parameterCount; parameterI++)
        {
          var parameterName = parameterNames[parameterI];
          var parameterValue = parameterValues[parameterI];
          if (Compare.Comp(parameterName, "mode"))
            mode = parameterValue;
          else if (Compare.Comp(parameterName, "detailsField"))
            detailsField = parameterValue;
          else if (Compare.Comp(parameterName, "resultName"))
            resultName = parameterValue;
        } // loop over property values

        return true;

      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameExecute = "MailingsendStep.Execute";

    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameExecute, "Autoresponse Admin");
      try
      {
        // A user error from earlier steps ends this one with true before any lookup.
        if (ierror.HaveUserError())
          return true;
        var results = block.MakeValue<StringTable<string>>("results");
        var callingAgent = block.GetLocal<Contact>("callingAgent");
        var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        var accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");
        var inputs = block.MakeValue<StringTable<string>>("inputs");
        var websiteID = block.GetLocal<string>("websiteID");

        MassMailingMailing.MassMailingSendDetails details = null;
        // detailsField is resolved against inputs and results into a MassMailingSendDetails
        // object. Its mailingID selects the mailing and its optional criteriaID narrows the
        // audience.
        if (!Forms.FormInputFinalizeObj<MassMailingMailing.MassMailingSendDetails>(detailsField, inputs, results, ref details, ierror, context))
          return false;
        details = Pointer.KeepNotNull<MassMailingMailing.MassMailingSendDetails>(details);
        details.mailingID = String.TrimOrNull(details.mailingID);
        details.criteriaID = String.TrimOrNull(details.criteriaID);

        // The send right is checked before the mailing is looked up, and both modes, including
        // check, require it.
        if (!accessRights.Has(context.tenant.accessRights.rightTabMailingsMailingsSend.right))
          return ierror.UserError(context, "Access denied (Tab.Mailings.Mailings.Send)");

        MassMailingMailing mailing = null;
        if (!context.tenant.massMailing.LookForMassMailing(details.mailingID, ref mailing, ierror, context)) return false;
        // Each missing piece ends the step with its own user error, in this order: unknown
        // mailing, no list, no message, no mailbox, then no message topic.
        if (mailing == null)
          return ierror.UserError(context, "Invalid mass mailing mailing ID specified: {0}", details.mailingID);
        if (CompareID.EmptyID(mailing.listID))
          return ierror.UserError(context, "Mailing must have a mailing list specified.");
        if (CompareID.EmptyID(mailing.messageID))
          return ierror.UserError(context, "Mailing must have a message specified.");
        if (CompareID.EmptyID(mailing.mailboxID))
          return ierror.UserError(context, "Mailing has no selected mailbox.");

        MassMailingMessage message = null;
        if (!context.tenant.massMailing.LoadMassMailingMessage(mailing.messageID, ref message, ierror, context)) return false;
        if (CompareID.EmptyID(message.topicID))
          return ierror.UserError(context, "Mailing message must have a topic specified.");
        // Compares the message's topic with the mailing's mailbox segment. A false return aborts,
        // and a user error it records ends the step on the next line.
        if (!Segments.ValidateSameSegmentOfTopicMailbox(message.topicID, "Message's topic", mailing.mailboxID, "selected mailbox", ierror, context))
          return false;
        if (ierror.HaveUserError())
          return true;

        MassMailingCriteria criteria = null;
        // Criteria are optional. With no criteriaID, criteria stays null, so the groups become an
        // empty list and criteriaName is null.
        if (CompareID.NotEmpty(details.criteriaID))
          if (!context.tenant.massMailing.LookForMassCriteria(details.criteriaID, ref criteria, ierror, context)) return false;

        if (ierror.HaveUserError())
          return true;
        List<Search.SearchGroup> criteriaGroups = criteria != null ? criteria.groups : new List<Search.SearchGroup>();
        string criteriaName = criteria?.name;

        ContactSearch.SearchParam searchParam = null;
        if (!GetSearchParameter(callingAgent, mailing, criteriaGroups, accessibleSegmentIDs, ref searchParam, ierror, context)) return false;

        string option = null;
        // mode is resolved through the form as well, so it can come from an input or a result.
        // Example: a resolved "check" only runs the search below and saves its count, while "send"
        // first starts the mailing.
        if (!Forms.FormInputFinalize(mode, inputs, results, ref option, ierror, context))
          return false;
        if (Compare.Comp(option, "check"))
        {
        }
        else if (Compare.Comp(option, "send"))
        {
          // MassMailingSend receives the criteria name and groups, and its MassMailingSent is
          // attached to searchParam before the search. A user error here ends the step without
          // searching.
          MassMailingSent massMailingSent = null;
          if (!context.tenant.massMailing.MassMailingSend(websiteID, callingAgent, mailing, criteriaName, criteriaGroups, ref massMailingSent, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;
          searchParam.massMailing = massMailingSent;
        }
        else
        {
          // Any resolved option other than check or send is a user error.
          return ierror.UserError(context, "Invalid mode for mass mail send.");
        }

        ContactSearch.SearchResults searchResults = null;
        if (!context.tenant.contacts.search.Search(searchParam, ref searchResults, ierror, context))
          return false;
        // Example: a maxResults of 250 is saved as the string "250" under resultName for later
        // steps to read.
        if (!Base.SaveResult(resultName, searchResults.maxResults.ToString(), results, ierror, context))
          return false;
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    static string nameGetSearchParameter = "MailingsendStep.GetSearchParameter";

    /// <summary>
    /// Builds the contact search for a mailing, scoped by the calling agent and accessible segment
    /// IDs. It adds two AND groups: one matches the subscriptions property against the list ID, and
    /// the other matches the opt-out property against the list ID with doInverseSearch set.
    /// Search.ConvertSearchParameter then converts criteriaGroups into the same param. Contact
    /// property definitions go through CheckRefresh first because both property IDs are read from
    /// them.
    /// </summary>
    static bool GetSearchParameter(Contact callingAgent, MassMailingMailing mailing, List<Search.SearchGroup> criteriaGroups, StringSet accessibleSegmentIDs, ref ContactSearch.SearchParam param, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameGetSearchParameter);
      try
      {
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions))
          return false;

        param = new ContactSearch.SearchParam(callingAgent, accessibleSegmentIDs);
        var andGroup0 = new ContactSearch.SearchParam.OrGroup();
        param.andGroups.Add(andGroup0);
        var part1 = new ContactSearch.SearchParam.Part() { doInverseSearch = false, propertyID = context.tenant.contactPropertyDefinitions.propertySubscriptions.propertyID, likeClause = mailing.listID };
        andGroup0.parts.Add(part1);
        var andGroup1 = new ContactSearch.SearchParam.OrGroup();
        param.andGroups.Add(andGroup1);
        var andGroup1Part0 = new ContactSearch.SearchParam.Part() { doInverseSearch = true, propertyID = context.tenant.contactPropertyDefinitions.propertySubscriptionsOptOut.propertyID, likeClause = mailing.listID };
        andGroup1.parts.Add(andGroup1Part0);

        if (!Search.ConvertSearchParameter(criteriaGroups, param, ierror, context))
          return false;
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

  } // class Mailingsend
}
