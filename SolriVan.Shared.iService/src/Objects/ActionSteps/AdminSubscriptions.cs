/*
 * Implements an action step that adds or removes a mailing-list or campaign value in the
 * subscriptions property of a set of contacts. The nested wrapper class, Encode and Decode move
 * the four field strings between the Angular template, a trimmed new step and the
 * $step(AdminSubscriptions)$ text form. Execute resolves the contact IDs, list ID and campaign ID,
 * checks that any given ID exists and that the agent holds the Tab.Admin.Mailings right, builds
 * the value to store, and hands off by mode to SubscriptionsAdd or SubscriptionsRemove. Both paths
 * update only contacts whose subscription set actually changes, and only those contacts join or
 * leave a given campaign.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps {
  public class AdminSubscriptions : Base, Action.IActionStep {

    public static string memberName = "adminSubscriptions";
    public static string stepParam = "AdminSubscriptions";
    /// <summary>
    /// The ng-model names match the wrapper fields mode, contactIDsField, masslistIDField and
    /// masscampaignIDField, so renaming either side breaks the binding.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminSubscriptions.html"">
    <div class=""row formstep box-bg-white action-step-admin-subscriptions"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Mass Mailing Critiera</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Contact IDs'""><input iservice-id=""InteractionIDs"" type=""text"" value="""" class=""form-control"" ng-model=""step.contactIDsField""></step-input-6>
        <step-input-6 label=""'Mailng List ID'""><input iservice-id=""masslistID"" type=""text"" value="""" class=""form-control"" ng-model=""step.masslistIDField""></step-input-6>
        <step-input-6 label=""'Campaign ID'""><input iservice-id=""masscampaignID"" type=""text"" value="""" class=""form-control"" ng-model=""step.masscampaignIDField""></step-input-6>
      </div></div>
    </div>
  </script>";

    public static ActionsActionAdminSubscriptions wrapperType = null;
    public class ActionsActionAdminSubscriptions {
      public string mode;
      public string contactIDsField;
      public string masslistIDField;
      public string masscampaignIDField;
      /// <summary>
      /// Copies the raw field values unchanged and always succeeds.
      /// </summary>
      public bool Wrap(AdminSubscriptions step, IError ierror, Context context) {
        mode = step.mode;
        contactIDsField = step.contactIDsField;
        masslistIDField = step.masslistIDField;
        masscampaignIDField = step.masscampaignIDField;
        return true;
      }

      static private string nameValidate = "AdminSubscriptions.ActionsActionAdminSubscriptions.Validate";
      /// <summary>
      /// Null fields become empty strings before trimming. The trimmed values are kept in the
      /// wrapper and copied into the new step returned through createdStep.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameValidate);
        try {
          mode = String.NotNull(mode).Trim();
          contactIDsField = String.NotNull(contactIDsField).Trim();
          masslistIDField = String.NotNull(masslistIDField).Trim();
          masscampaignIDField = String.NotNull(masscampaignIDField).Trim();

          AdminSubscriptions createStep = new AdminSubscriptions();
          createStep.mode = mode;
          createStep.contactIDsField = contactIDsField;
          createStep.masslistIDField = masslistIDField;
          createStep.masscampaignIDField = masscampaignIDField;
          createdStep = createStep;
          return true;

        } catch (Exception e) {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    public string mode;
    public string contactIDsField;
    public string masslistIDField;
    public string masscampaignIDField;

    static private string nameEncode = "AdminSubscriptions.Encode";
    /// <summary>
    /// Emits a start marker, the four fields as name/value parameters and an end marker. Decode
    /// reads them back by name.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameEncode);
      try {
        encoded.AppendLine("$step(AdminSubscriptions)$");
        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "contactIDsField", contactIDsField);
        EncodeParameter(encoded, "masslistIDField", masslistIDField);
        EncodeParameter(encoded, "masscampaignIDField", masscampaignIDField);
        encoded.AppendLine("$endstep$");
        return true;

      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameDecode = "AdminSubscriptions.Decode";
    /// <summary>
    /// Fields are matched by name. Unknown names are ignored, a repeated name keeps its last value,
    /// and a missing name leaves the field untouched.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameDecode);
      try {
        List<string> parameterNames = new List<string>();
        List<string> parameterValues = new List<string>();
        Decode(encoded, parameterNames, parameterValues);
        for (int i = 0, iSize = parameterNames.Count; i < iSize; ++i) {
          string param = parameterNames[i];
          string value = parameterValues[i];
          if (Compare.Comp(param, "mode")) {
            mode = value;
          } else if (Compare.Comp(param, "contactIDsField")) {
            contactIDsField = value;
          } else if (Compare.Comp(param, "masslistIDField")) {
            masslistIDField = value;
          } else if (Compare.Comp(param, "masscampaignIDField")) {
            masscampaignIDField = value;
          }
        }
        return true;

      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameSubscriptionsCanModify = "AdminSubscriptions.SubscriptionsCanModify";
    /// <summary>
    /// Fails with a user error when there is no calling agent, the contact has no agentInfo, or the
    /// rights list lacks the tenant's Tab.Admin.Mailings right.
    /// </summary>
    static public bool SubscriptionsCanModify(Contact callingAgent, AccessRights. Right.List accessRights, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameSubscriptionsCanModify);
      try {

        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminMailings.right)) {
          return ierror.UserError(context, "Access denied (Tab.Admin.Mailings).");
        }

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameExecute = "AdminSubscriptions.Execute";
    /// <summary>
    /// The stored field expressions are resolved into locals on each run. Both lookups finish
    /// before the rights check, and mode is resolved last, just before dispatch.
    /// </summary>
    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameExecute, "Subscriptions Admin");
      try {
        if (ierror.HaveUserError()) { return true; }
        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        string[] contactIDs = null;
        if (!Forms.FormInputFinalizeObj(contactIDsField, inputs, results, ref contactIDs, ierror, context)) {
          return false;
        }
        contactIDs = String.NotNull(contactIDs);

        string masslistIDField2 = null, masscampaignIDField2 = null;
        if (!Forms.FormInputFinalize(masslistIDField, inputs, results, ref masslistIDField2, ierror, context) ||
            !Forms.FormInputFinalize(masscampaignIDField, inputs, results, ref masscampaignIDField2, ierror, context)) {
          return false;
        }

        MassMailingList masslist = null;
        // Lookups run even for an empty ID. Only a non-empty ID that finds nothing is an error, so
        // either the list or the campaign may be left blank.
        if (!context.tenant.massMailing.LookForMassList(masslistIDField2, ref masslist, ierror, context)) {
          return false;
        }
        if (CompareID.NotEmpty(masslistIDField2) && masslist == null) {
          return ierror.UserError(context, "Invalid Mailing List ID specified: {0}", masslistIDField2);
        }

        MassMailingCampaign masscampaign = null;
        if (!context.tenant.massMailing.LookForMassCampaign(masscampaignIDField2, ref masscampaign, ierror, context)) {
          return false;
        }
        if (CompareID.NotEmpty(masscampaignIDField2) && masscampaign == null) {
          return ierror.UserError(context, "Invalid Mailing Campaign ID specified: {0}", masscampaignIDField2);
        }

        if (!SubscriptionsCanModify(callingAgent, accessRights, ierror, context)) {
          return false;
        }
        // A refused rights check is recorded as a user error rather than a false return, so this
        // test ends the step quietly.
        if (ierror.HaveUserError()) { return true; }

        // The list ID takes precedence; otherwise the value is "campaign-" plus the campaign ID.
        // For example, a blank list and campaign "42" give "campaign-42", and both blank give "",
        // which the mode checks below reject. When both are given, the list ID is stored but the
        // campaign object is still passed on.
        string propertyValue = CompareID.NotEmpty(masslistIDField2) ? masslistIDField2 :
          (CompareID.NotEmpty(masscampaignIDField2) ? "campaign-" + masscampaignIDField2 : "");

        // The property definitions are refreshed before the subscriptions property is read from
        // them.
        if (!context.connection.CheckRefresh(ierror, context, context.tenant.contactPropertyDefinitions)) {
          return false;
        }
        ContactPropertyDefinition property = context.tenant.contactPropertyDefinitions.propertySubscriptions;

        string cmode = null;
        if (!Forms.FormInputFinalize(mode, inputs, results, ref cmode, ierror, context)) {
          return false;
        }
        // Both modes require a non-empty property value. Any other mode, or a blank value, ends in
        // a user error.
        if (CompareID.SameID(cmode, "remove") && CompareID.NotEmpty(propertyValue)) {
          return SubscriptionsRemove(block, contactIDs, propertyValue, property, masscampaign, ierror, context);
        } else if (CompareID.SameID(cmode, "add") && CompareID.NotEmpty(propertyValue)) {
          return SubscriptionsAdd(block, contactIDs, propertyValue, property, masscampaign, ierror, context);
        } else {
          return ierror.UserError(context, "Invalid mode for subscription admin.");
        }

      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameSubscriptionsRemove = "AdminSubscriptions.SubscriptionsRemove";
    /// <summary>
    /// Loads the listed contacts and removes propertyValue from each one's subscription set.
    /// Contacts without the value are neither saved nor removed from the campaign.
    /// </summary>
    public bool SubscriptionsRemove(Block block, string[] contactIDs, string propertyValue, ContactPropertyDefinition property, MassMailingCampaign masscampaign, IError ierror, Context caller) {

      Context context = new Context(caller, ref nameSubscriptionsRemove, "Remove");
      try {

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        Contact.List contacts = new Contact.List();
        if (!context.tenant.contacts.LoadContacts(contactIDs, contacts, ierror, context)) {
          return false;
        }
        foreach (Contact contact in contacts.Values) {
          // Each contact's properties are refreshed before its current set is read, so the set
          // written back starts from current data.
          if (!context.connection.CheckRefresh(ierror, context, contact.properties)) {
            return false;
          }
          Sample.StringSet propertyValues = contact.properties.GetValueStringSet(property);
          if (propertyValues.Has(propertyValue)) {
            propertyValues.Remove(propertyValue);
            // The whole modified set is written back, stamped with the calling agent.
            if (!contact.properties.SetProperty(callingAgent, property, propertyValues, ierror, context)) {
              return false;
            }
            if (masscampaign != null &&
                !masscampaign.ContactRemove(contact, ierror, context)) {
              return false;
            }
          }
        }

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    static private string nameSubscriptionsAdd = "AdminSubscriptions.SubscriptionsAdd";
    /// <summary>
    /// Mirror of SubscriptionsRemove. A contact that already holds the value is skipped, so
    /// repeating the step neither duplicates the value nor rejoins the campaign.
    /// </summary>
    public bool SubscriptionsAdd(Block block, string[] contactIDs, string propertyValue, ContactPropertyDefinition property, MassMailingCampaign masscampaign, IError ierror, Context caller) {

      Context context = new Context(caller, ref nameSubscriptionsAdd, "Add");
      try {

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        Contact.List contacts = new Contact.List();
        if (!context.tenant.contacts.LoadContacts(contactIDs, contacts, ierror, context)) {
          return false;
        }
        foreach (Contact contact in contacts.Values) {
          if (!context.connection.CheckRefresh(ierror, context, contact.properties)) {
            return false;
          }
          Sample.StringSet propertyValues = contact.properties.GetValueStringSet(property);
          if (!propertyValues.Has(propertyValue)) {
            propertyValues.Add(propertyValue);
            // The set with the added value replaces the stored one, and the change is attributed
            // to the calling agent.
            if (!contact.properties.SetProperty(callingAgent, property, propertyValues, ierror, context)) {
              return false;
            }
            if (masscampaign != null &&
                !masscampaign.ContactJoin(contact, ierror, context)) {
              return false;
            }
          }
        }

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

  }
}
