/*
 * Implements an action step that creates, modifies or deletes a tenant's websites, following the
 * same encode, decode, template and wrapper pattern as AdminForms. Execute resolves the website
 * ID, a details object and the mode from the block's inputs and results, normalizes the details,
 * and dispatches to WebsitesAdd, WebsitesModify or WebsitesDelete, each of which first calls
 * WebsiteCanModify. WebsitesModify runs all of its checks before it changes anything. It checks
 * name and domain uniqueness, the requested domain and segment lists, that the password reset
 * mailbox and auto response fall within the website's resulting segments, and the placeholder form
 * IDs. Only then does it write the website and commit the domain and segment changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.iService.Objects.FormMaker;
using static SolriVan.Shared.iService.Objects.Action;


namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class AdminWebsites : Base, IActionStep
  {
    public static ActionsActionAdminWebsites wrapperType;

    /// <summary>
    /// memberName matches the template id in ngActionStepPartial, and stepParam matches the tag
    /// that Encode writes.
    /// </summary>
    public static string memberName = "adminWebsites";
    public static string stepParam = "AdminWebsites";

    /// <summary>
    /// Optional name of a right that can stand in for the admin websites tab right in
    /// WebsiteCanModify; Validate turns a blank value into null.
    /// </summary>
    public string accessRight;
    public string mode;
    public string websiteIDField;
    public string detailsField;
    public string resultName;

    private static string nameEncode;
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // Writes the header tag, the five parameters in a fixed order and the end tag; Decode
        // reads them back in any order.
        encoded.AppendLine("$step(AdminWebsites)$");
        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "websiteIDField", websiteIDField);
        EncodeParameter(encoded, "accessRight", accessRight);
        EncodeParameter(encoded, "detailsField", detailsField);
        EncodeParameter(encoded, "resultName", resultName);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }
    private static string nameDecode;
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> keys = new List<string>();
        List<string> vals = new List<string>();
        // keys and vals come back as parallel lists, which the loop below indexes together.
        Decode(encoded, keys, vals);

        int numberOfArguments = keys.Count;
        for (int i = 0; i < numberOfArguments; i += 1)
        {
          string key = keys[i];
          string val = vals[i];

          // Unmatched keys are skipped, a repeated key keeps its last value, and a missing key
          // leaves its field unchanged.
          if (Compare.Comp(key, "mode")) { mode = val; }
          else if (Compare.Comp(key, "websiteIDField")) { websiteIDField = val; }
          else if (Compare.Comp(key, "accessRight")) { accessRight = val; }
          else if (Compare.Comp(key, "detailsField")) { detailsField = val; }
          else if (Compare.Comp(key, "resultName")) { resultName = val; }
        }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    /// <summary>
    /// Editor template; each ng-model names a field of this class, and &amp;#36; displays as a
    /// dollar sign in the result name hint.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminWebsites.html"">
    <div class=""row formstep box-bg-white action-step-admin-websites"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Website</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Custom Modify Access Right'""><input iservice-id=""Access"" type=""text"" value="""" class=""form-control"" ng-model=""step.accessRight""> *Optional</step-input-6>
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Website ID'""><input iservice-id=""WebsiteID"" type=""text"" value="""" class=""form-control"" ng-model=""step.websiteIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// Wrapper that mirrors the step's settings: Wrap copies them in from a step, and Validate
    /// trims them and returns a new AdminWebsites through createdStep.
    /// </summary>
    public class ActionsActionAdminWebsites
    {
      private static string nameValidate;

      public bool Wrap(AdminWebsites step, IError ierror, Context context)
      {
        mode = step.mode;
        websiteIDField = step.websiteIDField;
        accessRight = step.accessRight;
        detailsField = step.detailsField;
        resultName = step.resultName;

        return true;
      }
      public string accessRight;
      public string mode;
      public string websiteIDField;
      public string detailsField;
      public string resultName;
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          mode = String.NotNull(mode).Trim();
          websiteIDField = String.NotNull(websiteIDField).Trim();
          // Only accessRight may end up null; the rest become trimmed, non-null strings.
          accessRight = String.TrimOrNull(accessRight);
          detailsField = String.NotNull(detailsField).Trim();
          resultName = String.NotNull(resultName).Trim();

          AdminWebsites step = new AdminWebsites();
          step.mode = mode;
          step.websiteIDField = websiteIDField;
          step.accessRight = accessRight;
          step.detailsField = detailsField;
          step.resultName = resultName;

          createdStep = step;
          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }
    }

    private static string nameWebsiteCanModify;
    public bool WebsiteCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameWebsiteCanModify);
      try
      {
        // An agent with agent info and the tenant's admin websites tab right passes directly.
        // Otherwise the custom right must be non-empty, be found in rightsByName and be held by
        // such an agent; any other case records the access denied user error.
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminWebsites.right))
        {
          if (CompareID.NotEmpty(accessRight))
          {
            AccessRights.Right right = context.tenant.accessRights.rightsByName[accessRight];
            if (right != null && callingAgent != null && callingAgent.agentInfo != null && accessRights.Has(right))
            {
              return true;
            }
          }
          return ierror.UserError(context, "Access denied (Tab.Admin.Websites).");
        }
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameExecute;
    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Website Admin");
      try
      {
        // A user error already recorded stops the step. True is returned because false is used
        // throughout to signal a hard failure.
        if (ierror.HaveUserError()) { return true; }

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");

        string whichWebsiteID = null;
        if (!Forms.FormInputFinalize(websiteIDField, inputs, results, ref whichWebsiteID, ierror, context)) { return false; }

        Websites.WebsitesGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj<Websites.WebsitesGetByIDResult>(detailsField, inputs, results, ref details, ierror, context)) { return false; }

        // details and its text and list members are made non-null, so the later Length checks and
        // foreach loops need no null guards.
        details = Sample.Pointer.KeepNotNull(details);

        details.domains = String.NotNull(details.domains);
        details.name = String.NotNull(details.name).Trim();
        // The two password reset IDs become null when blank rather than empty strings.
        details.passwordResetMailboxID = String.TrimOrNull(details.passwordResetMailboxID);
        details.passwordResetNotificationID = String.TrimOrNull(details.passwordResetNotificationID);
        details.placeholders = String.NotNull(details.placeholders);
        details.segmentIDs = String.NotNull(details.segmentIDs);
        details.spamPolicyUrl = String.NotNull(details.spamPolicyUrl).Trim();
        details.style = String.NotNull(details.style);
        // Trailing slashes are removed after trimming, so a root URL ending in "/site//" is stored
        // ending in "/site".
        details.rootUrl = String.NotNull(details.rootUrl).Trim().TrimEnd(new char[] { '/' });

        string whichMode = null;
        // Mode is resolved last, so even delete mode needs the website ID and details fields to
        // resolve.
        if (!Forms.FormInputFinalize(mode, inputs, results, ref whichMode, ierror, context)) { return false; }

        if (Compare.Comp(whichMode, "new"))
        {
          return WebsitesAdd(block, details, ierror, context);
        }
        else if (Compare.Comp(whichMode, "modify"))
        {
          return WebsitesModify(block, whichWebsiteID, details, ierror, context);
        }
        else if (Compare.Comp(whichMode, "delete"))
        {
          return WebsitesDelete(block, whichWebsiteID, ierror, context);
        }

        // Any mode that matches none of new, modify or delete ends here.
        return ierror.UserError(context, "Invalid mode for website admin.");
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameWebsitesAdd;
    public bool WebsitesAdd(Block block, Websites.WebsitesGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameWebsitesAdd, "New");
      try
      {
        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        if (!WebsiteCanModify(callingAgent, accessRights, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        // The name is checked here before creation and again in WebsitesModify. ValidateUniqueName
        // gets null here, where WebsitesModify passes the website's own ID.
        if (details.name.Length < 1)
        {
          return ierror.UserError(context, "Website name can not be blank.");
        }

        if (!Websites.ValidateUniqueName(details.name, null, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        Website website = null;
        if (!context.tenant.websites.CreateWebsite(details.name, ref website, ierror, context)) { return false; }

        // A null website or a user error raised during creation ends the step with nothing written
        // to results.
        if (website == null || ierror.HaveUserError()) { return true; }


        // The new ID goes into results under resultName before WebsitesModify applies the details,
        // so it is already recorded if that call stops on a user error.
        if (!SaveResult(resultName, website.websiteID, results, ierror, context)) { return false; }

        return WebsitesModify(block, website.websiteID, details, ierror, context);
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }


    private static string nameWebsitesModify;
    public bool WebsitesModify(Block block, string websiteID, Websites.WebsitesGetByIDResult details, IError ierror, Context caller)
    {
        Context context = new Context(caller, ref nameWebsitesModify, "Modify");
      try
      {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        // domainURL is read from the block's locals and used below to refuse removing the domain
        // that this request is using.
        string domainURL = block.GetLocal<string>("domainURL");
        

        if (!WebsiteCanModify(callingAgent, accessRights, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        Website website = null;
        if (!Websites.ValidateWebsiteID(websiteID, false, ref website, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        if (details.name.Length < 1)
        {
          return ierror.UserError(context, "Website name can not be blank.");
        }

        // The root URL has already been trimmed and stripped of trailing slashes in Execute, so a
        // value of only slashes also fails here.
        if (details.rootUrl.Length < 1)
        {
          return ierror.UserError(context, "Website root URL can not be blank.");
        }

        if (!Websites.ValidateUniqueName(details.name, websiteID, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        // Each requested domain must be unique to this website; the first clash stops the method
        // before any change is made.
        foreach (string name in details.domains)
        {
          if (!Websites.ValidateUniqueDomain(name, websiteID, ierror, context)) { return false; }
          if (ierror.HaveUserError()) { return true; }
        }
        
        // An empty style is passed on as null.
        if (details.style.Length < 1) { details.style = null; }


        // The domain helper is built from website.domainURLs plus add and remove delegates bound
        // to this website. Its removeItemIDs and addItemIDs are read after Validate, and its
        // Commit is called only once every check below has passed.
        ModifyIDList.AddItem actionDomainsAdd = delegate(string value) { return website.AddDomain(value, ierror, context); };
        ModifyIDList.RemoveItem actionDomainsRemove = delegate(string value) { return website.RemoveDomain(value, ierror, context); };
        ModifyIDList.Helper domains = new ModifyIDList.Helper("domain url", website.domainURLs, null, actionDomainsAdd, actionDomainsRemove);

        if (!domains.Validate(details.domains, ierror, context)) { return false; }
        if (ierror.HaveUserError()) { return true; }

        // A request that would remove the domain named in domainURL is rejected.
        if (domains.removeItemIDs.Has(domainURL))
        {
          return ierror.UserError(context, "Cannot delete the domain '{0}' which is being used to request the domain removal.", domainURL);
        }


        // A segment ID counts as valid only when LookForSegment finds a segment; a false return
        // from the lookup is passed on as a failure.
        ModifyIDList.IsValidID validateSegment = delegate (string ID, ref bool valid)
        {
          Segment segment = null;
          if (!context.tenant.segments.LookForSegment(ID, ref segment, ierror, context)) { return false; }
          valid = segment != null;
          return true;
        };
        ModifyIDList.AddItem actionSegmentsAdd = delegate(string ID) { return website.AddSegment(ID, ierror, context); };
        ModifyIDList.RemoveItem actionSegmentsRemove = delegate(string ID) { return website.RemoveSegment(ID, ierror, context); };
        ModifyIDList.Helper segments = new ModifyIDList.Helper("segment ID", website.segmentIDs, validateSegment, actionSegmentsAdd, actionSegmentsRemove);

        if (!segments.Validate(details.segmentIDs, ierror, context)) { return false; }
        if (ierror.HaveUserError()) { return true; }


        Mailbox mailbox = null;
        if (!Mailboxes.ValidateMailboxID(details.passwordResetMailboxID, true, ref mailbox, ierror, context)) { return false; }
        if (ierror.HaveUserError()) { return true; }
        // The mailbox's segment must be in the website's segment set as it will be after the
        // change: either being added, or already present and not being removed. For example, with
        // current segments {A}, a request that removes A and adds B rejects a mailbox in A and
        // accepts one in B.
        if (mailbox != null)
        {
          if ((!website.segmentIDs.Has(mailbox.segmentID) && !segments.addItemIDs.Has(mailbox.segmentID)) ||
            (website.segmentIDs.Has(mailbox.segmentID) && segments.removeItemIDs.Has(mailbox.segmentID)))
          {
            return ierror.UserError(context, "Specified password reset mailbox is not in one of the website's segments.");
          }
        }


        AutoResponse notification = null;
        if (!AutoResponses.ValidateAutoResponseID(details.passwordResetNotificationID, true, ref notification, ierror, context)) { return false; }
        if (ierror.HaveUserError()) { return true; }
        if (notification != null)
        {
          // The same segment rule as for the mailbox, applied to the auto response's segment.
          if ((!website.segmentIDs.Has(notification.segmentID) && !segments.addItemIDs.Has(notification.segmentID)) ||
            (website.segmentIDs.Has(notification.segmentID) && segments.removeItemIDs.Has(notification.segmentID)))
          {
            return ierror.UserError(context, "Specified password reset auto response is not in one of the website's segments.");
          }
        }


        Sample.StringTable<string> placeholders = new Sample.StringTable<string>();

        // Builds the placeholder table to save. An empty value is stored as an empty entry only
        // for a name found in Website.builtinPlaceholders, and is otherwise dropped. A non-empty
        // value must be a valid form ID and is stored only when it differs from the built-in value
        // for that name.
        foreach (Websites.WebsitesGetByIDResult.Placeholder placeholder in details.placeholders)
        {
          if (Compare.Comp(placeholder.value, ""))
          {
            if (Website.builtinPlaceholders[placeholder.name] != null)
            {
              placeholders.Add(placeholder.name, "");
            }

            continue;
          }

          if (!Forms.ValidateFormID(placeholder.value, true, true, ierror, context)) { return false; }

          // When the form ID check records a user error, a further user error naming the
          // placeholder is added.
          if (ierror.HaveUserError())
          {
            return ierror.UserError(context, string.Format("Invalid form ID for placeholder name: {0}", placeholder.name));
          }

          string builtinPlaceholder = Website.builtinPlaceholders[placeholder.name];

          if (!Compare.Comp(placeholder.value, builtinPlaceholder))
          {
            placeholders.Add(placeholder.name, placeholder.value);
          }

          // The registration placeholder must point to a form whose isRegistration flag is set.
          if (Compare.Comp(placeholder.name, "registration"))
          {
            Form form = null;
            if (!context.tenant.forms.LoadForm(placeholder.value, true, ref form, ierror, context)) { return false; }
            if (!form.isRegistration)
            {
              return ierror.UserError(context, "Specified form ID {0} is not a registration form.", form.formID);
            }
          }
        }


        // Every check has passed by this point; the website fields are written first, then the
        // domain changes and then the segment changes are committed.
        if (!website.ModifyWebsite(details.name, details.style, details.alsoUseDefaultCSS,
          details.passwordResetMailboxID, details.passwordResetNotificationID, details.rootUrl, details.spamPolicyUrl, placeholders,
            ierror, context)) { return false; }


        if (!domains.Commit(ierror, context)) { return false; }

        if (!segments.Commit(ierror, context)) { return false; }


        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameWebsitesDelete;
    public bool WebsitesDelete(Block block, string websiteID, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameWebsitesDelete, "Delete");
      try
      {
        Tenant tenant = block.GetLocal<Tenant>("tenant");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        // currentWebsiteID comes from the block's websiteID local, and this step refuses to delete
        // the website with that ID.
        string currentWebsiteID = block.GetLocal<string>("websiteID");

        if (!WebsiteCanModify(callingAgent, accessRights, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        if (CompareID.SameID(websiteID, currentWebsiteID))
        {
          return ierror.UserError(context, "Can't delete the current website.");
        }

        Website website = null;
        if (!Websites.ValidateWebsiteID(websiteID, false, ref website, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        // Uses the tenant from the block's locals rather than context.tenant.
        if (!tenant.websites.Delete(website, ierror, context)) { return false; }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

  }
}
