/*
 * Runs an action step that edits another contact's property details, logins and segment membership
 * from form inputs. The nested wrapper class moves the three field expressions between a wrapper
 * object and a step instance: Wrap copies out of a step, and Validate builds a new one. Encode
 * writes the fields as named parameters between step markers, and Decode reads them back by name.
 * Execute resolves each field through the block's inputs and results, checks the segments,
 * compares contact types and applies properties, and commits membership changes last. Execute
 * passes the step itself to SetProperties as the filter, so the isOurself and isGreater flags it
 * sets first decide the filter answers below.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using static SolriVan.Shared.iService.Objects.Action;
using Properties = SolriVan.Shared.iService.Objects.Properties;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class CustomerInfoDetails : Base, IActionStep, Properties.IPropertyFilter
  {
    // Action Handling -----------------------------------------

    public static ActionsActionCustomerInfoDetails wrapperType;

    /// <summary>
    /// Holds the step's three field expressions as plain strings; Validate copies them unchanged
    /// and checks nothing about their content.
    /// </summary>
    public class ActionsActionCustomerInfoDetails
    {
      public string contactID;
      public string detailsField;
      public string membershipField;

      private static string nameValidate;

      public bool Wrap(CustomerInfoDetails step, IError ierror, Context context)
      {
        this.detailsField = step.detailsField;
        this.contactID = step.contactID;
        this.membershipField = step.membershipField;

        return true;
      }

      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        // The context is named from nameValidate, so any exception caught below is reported under
        // that name.
        Context context = new Context(caller, ref nameValidate);

        try
        {
          CustomerInfoDetails step = new CustomerInfoDetails();

          step.detailsField = this.detailsField;
          step.contactID = this.contactID;
          step.membershipField = this.membershipField;

          createdStep = step;
          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }


    // Step Handling -------------------------------------------

    public string contactID;
    public string detailsField;
    public string membershipField;

    // Encode/Decode -------------------------------------------

    public static string memberName = "customerInfoDetails";
    public static string stepParam = "CustomerInfoDetails";

    /// <summary>
    /// Angular template for the step editor; each ng-model binds to a public field of the same
    /// name, so renaming a field also means changing its binding here.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""customerInfoDetails.html"">
    <div class=""row formstep box-bg-white action-step-custinfodetails"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Customer Info Set Details</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Contact ID'""><input iservice-id=""ContactID"" type=""text"" value="""" class=""form-control"" ng-model=""step.contactID""></step-input-6>
        <step-input-6 label=""'Contact Membership'""><input iservice-id=""Membership"" type=""text"" value="""" class=""form-control"" ng-model=""step.membershipField""></step-input-6>
        <step-input-6 label=""'Contact Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
      </div></div>
    </div>
  </script>";

    private static string nameEncode = "CustomerInfoDetails.Encode";
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        // Output has the form $step(CustomerInfoDetails)$, then one encoded parameter per field,
        // then $endstep$; Decode in this class reads the same parameter names.
        encoded.AppendLine("$step(" + stepParam + ")$");

        EncodeParameter(encoded, "contactID", this.contactID);
        EncodeParameter(encoded, "detailsField", this.detailsField);
        EncodeParameter(encoded, "membershipField", this.membershipField);

        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        var names = new List<string>();
        var values = new List<string>();
        // The base Decode fills two parallel lists, so names[i] always pairs with values[i].
        Decode(encoded, names, values);

        for (int i = 0, iCount = names.Count; i < iCount; i++)
        {
          var paramName = names[i];
          var paramValue = values[i];

          // Unknown names are skipped. If a name appears twice, the later value overwrites the
          // earlier one.
          if (Compare.Comp(paramName, "contactID"))
            this.contactID = paramValue;
          else if (Compare.Comp(paramName, "detailsField"))
            this.detailsField = paramValue;
          else if (Compare.Comp(paramName, "membershipField"))
            this.membershipField = paramValue;
        }

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    private static string nameDecode = "CustomerInfoDetails.Decode";


    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Customer Info Set Details");
      try
      {
        // If a user error is already recorded, the step does nothing and returns true; the error
        // stays in ierror for the caller.
        if (ierror.HaveUserError())
          return true;

        var results = block.MakeValue<StringTable<string>>("results");
        var inputs = block.MakeValue<StringTable<string>>("inputs");
        var accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");
        var callingAgent = block.GetLocal<Contact>("callingAgent");
        var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        var modifyRight = accessRights.Has(context.tenant.accessRights.rightTabCustomerInfoModify.right);
        var queueRight = accessRights.Has(context.tenant.accessRights.rightTabTopMessageQueue.right);
        // Either right is enough; access is refused only when the caller holds neither.
        if (!modifyRight && !queueRight)
          return ierror.UserError(context, "Access denied (Tab.CustomerInfo.Modify, Tab.Top.MessageQueue)");

        Properties.CustomerInfoSetDetailsAdvancedParameter details = null;
        // Resolves the details expression against the inputs into a typed object; an empty result
        // leaves details null, which is replaced by a default instance below.
        if (!Forms.FormInputFinalizeObj(this.detailsField, inputs, results, ref details, ierror, context))
          return false;

        // The finalize call can record a user error and still return true, so this check stops the
        // step before any lookup.
        if (ierror.HaveUserError())
          return true;

        if (details == null)
          details = new Properties.CustomerInfoSetDetailsAdvancedParameter();

        string realID = null;
        if (!Forms.FormInputFinalize(this.contactID, inputs, results, ref realID, ierror, context))
          return false;

        Contact subject = null;
        // A true return with a null subject means the lookup worked but found no contact, which is
        // handled next.
        if (!context.tenant.contacts.LookForContact(realID, ref subject, ierror, context))
          return false;

        if (subject == null)
        {
          // Two user errors are recorded, one with the resolved ID and one with the raw field
          // expression, so the message shows both what was looked up and where it came from.
          ierror.UserError(context, "No contact found with ID: {0}", realID);
          return ierror.UserError(context, "Contact ID field value: {0}", this.contactID);
        }

        // Membership is loaded first because the helper below reads subject.segmentIDs as the
        // current list.
        if (!subject.LoadMembership(ierror, context))
          return false;

        List<string> membership = null;
        if (!Forms.FormInputFinalizeObj(this.membershipField, inputs, results, ref membership, ierror, context))
          return false;

        // Null entries are dropped before counting; for example, [null, "S1"] becomes ["S1"],
        // while [null] becomes empty and is rejected.
        membership = membership.KeepNotNull();
        if (membership.Count < 1)
          return ierror.UserError(context, "Must specify membership in at least one segment.");

        // Returns false only if the lookup itself fails; whether the segment exists is reported
        // through valid.
        ModifyIDList.IsValidID IsValidSegmentID = delegate (string ID, ref bool valid)
        {
          Segment segment = null;
          if (!context.tenant.segments.LookForSegment(ID, ref segment, ierror, context))
            return false;

          valid = (segment != null);
          return true;
        };
        ModifyIDList.AddItem AddSegmentID = delegate (string ID)
        {
          return subject.AddSegmentMembership(ID, ierror, context);
        };
        ModifyIDList.RemoveItem RemoveSegmentID = delegate (string ID)
        {
          return subject.RemoveSegmentMembership(ID, ierror, context);
        };

        // The helper gets the current IDs and the three delegates. Validate runs before any
        // property is written, and Commit is the last call, after SetProperties succeeds.
        var segmentHelper = new ModifyIDList.Helper("segment ID", subject.segmentIDs, IsValidSegmentID, AddSegmentID, RemoveSegmentID);

        if (!segmentHelper.Validate(membership, ierror, context))
          return false;

        if (ierror.HaveUserError())
          return true;

        ContactType agentType = null;
        ContactType subjectType = null;
        if (!context.tenant.contactTypes.LoadContactType(callingAgent.typeID, ref agentType, ierror, context))
          return false;
        if (!context.tenant.contactTypes.LoadContactType(subject.typeID, ref subjectType, ierror, context))
          return false;
        // isGreater is set here and later read by CanModifyLogins.
        if (!agentType.IsGreaterThan(subjectType, ref isGreater, ierror, context))
          return false;

        // isOurself is true only when the calling agent has agent info and compares equal to the
        // subject with ==.
        this.isOurself = (callingAgent.agentInfo != null && callingAgent == subject);

        // Logins are passed only when setLogins is true; otherwise null is passed in their place.
        if (!ContactProperties.SetProperties(callingAgent, this, accessibleSegmentIDs, subject, details.properties,
          (details.setLogins ? details.logins : null), ierror, context))
          return false;

        if (!segmentHelper.Commit(ierror, context))
          return false;

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    private static string nameExecute = "CustomerInfoDetails.Step";

    // Properties.IPropertyFilter

    public bool IncludeProperty(ContactPropertyDefinition property)
    {
      // Agent-setting properties are left out unless the agent is editing their own record.
      if (property.isAgentSetting && !isOurself)
        return false;
      return true;
    }

    public bool IncludeProperty(ContactPropertyDefinition property, ContactProperties values)
    {
      return true;
    }
    public bool AllowSet(ContactPropertyDefinition property)
    {
      return true;
    }
    public bool CanSetPassword()
    {
      return this.isOurself;
    }
    public bool CanModifyLogins()
    {
      // Logins can be changed on one's own record, or when the agent's type is greater than the
      // subject's.
      return (this.isOurself || this.isGreater);
    }
    public bool IncludeLogins()
    {
      return true;
    }
    public bool CanSetOpenID()
    {
      // OpenID can never be set through this step.
      return false;
    }
    /// <summary>
    /// Both flags default to false and are set during Execute, so the filter answers depend on
    /// Execute having run first.
    /// </summary>
    private bool isGreater = false;
    private bool isOurself = false;
  }
}
