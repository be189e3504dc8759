using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;
using SolriVan;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps {
  /// <summary>
  /// This action find or creates contact.
  /// </summary>
  public class ContactFindCreate : Base, Action.IActionStep, Properties.IPropertyFilter {
    /// <summary>Wrapper funcionality for terse JSON serialization</summary>
    public static ActionsActionContactFindCreate wrapperType = null;

    /// <summary>The search paramater for the group to use (all form input values can be relplaced with &#36;if(form ref)...&#36; </summary>
    public string groupName;

    /// <summary>The search paramater for the email to find (all form input values can be relplaced with &#36;if(form ref)...&#36; </summary>
    public string emailSearch;
    /// <summary>The search paramater for the contact ID to find (all form input values can be relplaced with &#36;if(form ref)...&#36; </summary>
    public string idSearch;

    /// <summary>Allows form properties to leave the existing values for each property if that form property field is blank.</summary>
    public bool ignoreBlankFields;

    /// <summary>Validate the email string into an email-only string.</summary>
    public bool validateEmail;

    /// <summary>Property data to store relted to the contact that is selected (all form input values can be relplaced with &#36;if(form ref)...&#36; ).</summary>
    public string propertiesField;

    /// <summary>Name of the &#36;result(name)&#36; where the contact ID found/created will be place.</summary>
    public string resultName;

    #region Instance

    /// <summary>
    /// This is set per run in Execute and read back through CanModifyLogins while SetProperties
    /// runs, so it is only meaningful during Execute.
    /// </summary>
    private bool canModifyLogins;

    #endregion
    #region Static Strings

    private static string nameEncode = Class.Name(typeof(ContactFindCreate), "Encode");
    private static string nameDecode = Class.Name(typeof(ContactFindCreate), "Decode");
    private static string nameExecute = Class.Name(typeof(ContactFindCreate), "Execute");
    private static string nameGetContact = Class.Name(typeof(ContactFindCreate), "GetContact");



    #endregion
    #region Interface Methods

    /// <summary>
    /// Encode the parameters of the action step into a formated string.
    /// </summary>
    /// <param name="encoded">The string we append our information too.</param>
    /// <param name="ierror">Error object to manage errors.</param>
    /// <param name="caller">Call stack object to track errors.</param>
    /// <returns>Returns true if no errors occured, or false if an error occured.</returns>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameEncode);
      try {
        encoded.AppendLine("$step(findcreatecontact)$");

        EncodeParameter(encoded, "emailSearch", emailSearch);
        EncodeParameter(encoded, "idSearch", idSearch);
        EncodeParameter(encoded, "resultName", resultName);
        EncodeParameter(encoded, "propertiesField", propertiesField);
        EncodeParameter(encoded, "groupName", groupName);
        // The booleans are written with the default bool formatting ("True"/"False"), and Decode
        // reads them back through IsChecked.
        encoded.AppendFormat("ignoreBlankFields:{0}\r\n", ignoreBlankFields);
        encoded.AppendFormat("validateEmail:{0}\r\n", validateEmail);

        encoded.AppendLine("$endstep$");

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Decode the string into the objects parameterrs.
    /// </summary>
    /// <param name="encoded">The encoded string that represents the object's parameters.</param>
    /// <param name="ierror">Error object to manage errors.</param>
    /// <param name="caller">Call stack object to track errors.</param>
    /// <returns>Returns true if no errors occured, or false if an error occured.</returns>
    public bool Decode(string encoded, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameDecode);
      try {
        List<string> names = new List<string>();
        List<string> values = new List<string>();
        Base.Decode(encoded, names, values);
        int length = names.Count;
        for(int index=0; index<length; index++) {
          string name = names[index];
          string value = values[index];
          // The name comparisons must match the names used in Encode exactly; any other name is
          // skipped.
          if(Compare.Comp(name, "emailSearch"))
            this.emailSearch = value;
          else if(Compare.Comp(name, "idSearch"))
            this.idSearch = value;
          else if(Compare.Comp(name, "resultName"))
            this.resultName = value;
          else if(Compare.Comp(name, "propertiesField"))
            this.propertiesField = value;
          else if(Compare.Comp(name, "groupName"))
            this.groupName = value;
          else if(Compare.Comp(name, "ignoreBlankFields"))
            this.ignoreBlankFields = FormSubmitter.IsChecked(value);
          else if(Compare.Comp(name, "validateEmail"))
            this.validateEmail = FormSubmitter.IsChecked(value);
        }

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Execute the action using the given set of arguments.
    /// </summary>
    /// <param name="block">Object containing all our arguments (e.g., callingAgent, tenant, interaction objects to act on).</param>
    /// <param name="descriptionCode">Description code to store for this interaction step (optional/can be blank)</param>
    /// <param name="ierror">Error object to manage errors.</param>
    /// <param name="caller">Call stack object to track errors.</param>
    /// <returns></returns>
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameExecute, "Contact Find/Create");
      try {
        // User errors are checked both before and after the block values are made, so a user error
        // raised at either point ends the step as a reported user error.
        if (ierror.HaveUserError())
          return true;

        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        // MakeValue is used for shared tables such as results and createdContacts, so later steps
        // in the same block see entries added here.
        StringTable<string> results = block.MakeValue<StringTable<string>>("results");
        string websiteID = block.GetLocal<string>("websiteID");
        Hashtable<string, CreatedContact> createdContacts = block.MakeValue<Hashtable<string, CreatedContact>>("createdContacts");
        StringTable<string> inputs = block.MakeValue<StringTable<string>>("inputs");

        if (ierror.HaveUserError())
          return true;

        StringSet accessibleSegmentIDs = new StringSet();

        // An agent's access covers all segments it can reach; without an agent, a website's
        // segments are used; with neither, the set stays empty and new contacts get no segment
        // memberships.
        if (callingAgent != null && callingAgent.agentInfo != null) {
          if (!callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, context))
            return false;
        } else if (CompareID.NotEmpty(websiteID)) {
          Website webSite = null;
          if (!context.tenant.websites.LoadWebsite(websiteID, ref webSite, ierror, context))
            return false;

          accessibleSegmentIDs.Add(webSite.segmentIDs);
        }

        // Extract and format our fields to use as inputs to the actual c# routines we intend to call to do the action.
        string emailSearch = null;
        string groupName = null;
        string idSearch = null;
        List<Properties.SetProperty> propertyList = null;

        if (!Forms.FormInputFinalize(this.emailSearch, inputs, results, ref emailSearch, ierror, context))
          return false;

        if (!Forms.FormInputFinalize(this.groupName, inputs, results, ref groupName, ierror, context))
          return false;

        if (!Forms.FormInputFinalize(this.idSearch, inputs, results, ref idSearch, ierror, context))
          return false;

        // Properties are parsed only when the field is set; otherwise propertyList stays null
        // until the NotNull call below.
        if (CompareID.NotEmpty(propertiesField) && !Forms.FormInputFinalizeObj<List<Properties.SetProperty>>(this.propertiesField, inputs, results, ref propertyList, ierror, context))
          return false;

        emailSearch = Pointer.TrimOrNull(emailSearch);
        // The group name is trimmed and lower-cased to match the form's group keys, e.g. " Signup
        // " becomes "signup".
        groupName = Pointer.KeepNotNull(groupName).Trim().ToLower();
        idSearch = Pointer.TrimOrNull(idSearch);
        propertyList = String.NotNull(propertyList);

        // Look for a property group, if it exsits we combined all required sets to our existing rew set.
        FormMaker.FormMaker.PropertyGroup propertyGroup = FormMaker.FormMaker.GetPropertyGroup(groupName, block);

     // MAIN CALL - Get a Contact ID for the action.
        string contactID = null;
        // GetContact may return true with a user error and no ID, which is caught by the check
        // that follows.
        if (!GetContact(idSearch, emailSearch, accessibleSegmentIDs, propertyGroup, results, createdContacts, ref contactID, ierror, context))
          return false;

        // No error but didn't get an ID, exit now because user error occured.
        if (ierror.HaveUserError())
          return true;

        // Attempt to lookup a contact object.
        Contact contact = null;
        if (!context.tenant.contacts.LookForContact(contactID, ref contact, ierror, context))
          return false;

        // With no calling agent (for example a website form), the found contact acts as its own
        // caller, and it is stored back in the block so later steps use it too.
        if (callingAgent == null) {
          callingAgent = contact;
          block.ReplaceLocal<Contact>("callingAgent", callingAgent);
        }

        // Add our website as a valid segment for the lookup contact if we can add the website to the contact.
        if (Object.ReferenceEquals(callingAgent, contact) && CompareID.NotEmpty(websiteID)) {
          Website webSite = null;
          if (!context.tenant.websites.LoadWebsite(websiteID, ref webSite, ierror, context))
            return false;

          accessibleSegmentIDs.Add(webSite.segmentIDs);

          if (!contact.AddSegmentMemberships(webSite.segmentIDs, ierror, context))
            return false;
        }

        // Create a named result if we're asked do to so.
        if (!Base.SaveResult(this.resultName, contactID, results, ierror, context))
          return false;

        // Check to see if we can modify the login credentials for this contact.
        ContactType callingContactType = null;
        ContactType otherContactType = null;

        canModifyLogins = false;
        // Login edits need the caller's contact type to rank above the target's; IsGreaterThan
        // sets canModifyLogins to that result.
        if (!context.tenant.contactTypes.LoadContactType(callingAgent.typeID, ref callingContactType, ierror, context))
          return false;

        if (!context.tenant.contactTypes.LoadContactType(contact.typeID, ref otherContactType, ierror, context))
          return false;

        if (!callingContactType.IsGreaterThan(otherContactType, ref canModifyLogins, ierror, context))
          return false;

        canModifyLogins = canModifyLogins || Object.ReferenceEquals(callingAgent, contact); // Special case, it's you modifying your own contact, this is always allowed.

        // Combine our form-based group properties with the user's assigned properties that we're going to set;
        List<Properties.SetProperty> properties = (propertyGroup != null)?propertyGroup.ContactProperties():new List<Properties.SetProperty>();
        // Group properties come after the configured ones in the list, so SetProperties sees both
        // sets together.
        propertyList.AddRange(properties);
        // With ignoreBlankFields set, entries with no values are dropped so existing values are
        // kept, instead of being cleared by blanks.
        if (ignoreBlankFields) {
          List<Properties.SetProperty> working = new List<Properties.SetProperty>();
          foreach (Properties.SetProperty test in propertyList) {
            if(test.values != null && test.values.Count > 0)
              working.Add(test);
          }
          propertyList = working;
        }


        // Combine our form-based logins with the user's assigned logins that we're going to set;
        List<Properties.PropertyLogin> logins = (propertyGroup != null)?propertyGroup.ContactLogins():null;
        // For an email lookup, a group with fewer than two logins is dropped, because GetContact
        // has already set the email login; two or more are still applied.
        if (idSearch == null && emailSearch != null && logins != null && logins.Count < 2)
          logins = null;

        if(!ContactProperties.SetProperties(callingAgent, this, accessibleSegmentIDs, contact, propertyList, logins, ierror, context))
          return false;

        // Handle post-actions for this group.
        if (propertyGroup != null) {
          if (propertyGroup.mailingListAdds.Count > 0 || propertyGroup.campaignAdds.Count > 0) {
            if (!context.connection.CheckRefresh(ierror, context, context.tenant.massMailing, context.tenant.contactPropertyDefinitions))
              return false;

            // Campaign membership is tracked in the same subscription set as mailing lists, with
            // the key "campaign-" plus the campaign ID.
            StringSet subscribedMailingLists = contact.properties.GetValueStringSet(context.tenant.contactPropertyDefinitions.propertySubscriptions);

            foreach (var subscribe in propertyGroup.campaignAdds) {
              string campaignID = subscribe.listID;
              // Unchecked entries are skipped, so this step only adds subscriptions and never
              // removes any.
              if(subscribe.isChecked) { // Only subscribe, we don't unsubscribe.
                MassMailingCampaign campaign = context.tenant.massMailing.campaignsByID.Get(subscribe.listID);
                if(campaign == null)
                  return ierror.UserError(context, "Invalid campaign ID specified: {0} In: {1}", campaignID, context.UserDescription());

                if(!context.connection.CheckRefresh(ierror, context, campaign))
                  return false;

                // Access needs at least one shared segment between the caller's set and the
                // campaign's segments.
                if(!accessibleSegmentIDs.HasIntersection(campaign.segmentIDs))
                  return ierror.UserError(context, "Access denied for campaign: {0}", context.UserDescription());

                string campaignIDPrefix = "campaign-" + campaignID;
                // ContactJoin runs only when the key is missing, so running this again does not
                // add the contact to the campaign a second time.
                if (!subscribedMailingLists.Has(campaignIDPrefix)) { // Don't add this more than once to the campaign, or dupe entries will occur for campaign!!
                  if(!campaign.ContactJoin(contact, ierror, context))
                    return false;
                }

                subscribedMailingLists.Add(campaignIDPrefix);
              }
            }

            foreach (var subscribe in propertyGroup.mailingListAdds) {
              string listID = subscribe.listID;
              if (subscribe.isChecked) { // Only subscribe, we don't unsubscribe.
                MassMailingList list = context.tenant.massMailing.listsByID.Get(listID);
                if (list == null)
                  return ierror.UserError(context, "Invalid mailing list ID specified: {0} In: {1}", listID, context.UserDescription());

                if (!context.connection.CheckRefresh(ierror, context, list))
                  return false;

                if (!accessibleSegmentIDs.HasIntersection(list.segmentIDs))
                  return ierror.UserError(context, "Access denied for mailing list: {0}", context.UserDescription());

                // Mailing lists have no join call; they are added to the set only, and the set is
                // saved once below.
                subscribedMailingLists.Add(list.listID);
              }
            }

            // The updated set is written once after both loops, so an error part way through
            // leaves the stored subscriptions unchanged.
            if (!contact.properties.SetProperty(callingAgent, context.tenant.contactPropertyDefinitions.propertySubscriptions, subscribedMailingLists, ierror, context))
              return false;
          }
        }

        return true;
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }

    private bool GetContact(string idSearch, string emailSearch, StringSet accessibleSegmentIDs, FormMaker.FormMaker.PropertyGroup group, StringTable<string> results, Hashtable<string, CreatedContact> createdContacts, ref string contactID, IError ierror, Context caller) {
      Context context = new Context(caller, ref nameGetContact);
      try {
        // The literal ID "new" always creates a customer contact, with no login and no password.
        if (CompareID.SameID(idSearch, "new")) {
          ContactType contactType = null;

          // Create.
          if (!context.tenant.contactTypes.LoadContactTypeName(ContactType.contactTypeCustomer, ref contactType, ierror, context))
            return false;

          Contact contact = null;
          if (!context.tenant.contacts.CreateContact(contactType, ref contact, ierror, context))
            return false;

          contactID = contact.contactID;

          // Add access to our available segments to the contact (so new contact belongs to the correct segment(s)).
          if (!contact.AddSegmentMemberships(accessibleSegmentIDs, ierror, context))
            return false;

          CreatedContact createdContact = new CreatedContact();
          createdContact.contactID = contact.contactID; createdContact.haveSentMessage = false;
          // Adding the same ID twice would clash, but a newly created contact always has a new ID.
          createdContacts.Add(contact.contactID, createdContact);

          return true;
        } else if (idSearch != null) {
          // Get supplied contact ID
          bool isValidID = false;
          if (!context.tenant.contacts.CheckContactID(idSearch, ref isValidID, ierror, context))
            return false;

          // The message shows both the final ID and the configured search text, so form
          // substitutions can be traced.
          if (!isValidID)
            return ierror.UserError(context,"Contact not found with contact ID search: {0} ({1}): {2}", idSearch, this.idSearch, context.UserDescription());

          contactID = idSearch;

          return true;
        } else if (emailSearch != null) {
          if (this.validateEmail) {
            // Validate given email field.
            List<Shared.iService.MessageParse.EmailAddress> list = new List<Shared.iService.MessageParse.EmailAddress>();
            if(!Shared.iService.MessageParse.EmailAddresses.ParseAddresses(emailSearch, list, ierror, context))
              return false;

            if(ierror.HaveUserError())
              return true;

            if(list.Count != 1)
              return ierror.UserError(context, "Must specify a single email address: {0}", emailSearch);

            emailSearch = list[0].address;
          }

          Contact contact = null;
          // Only existing login emails are matched; when none matches, the code below creates a
          // new contact with that email.
          if (!context.tenant.contacts.GetFromLoginEmail(emailSearch, ref contact, ierror, context))
            return false;

          if (contact != null) {
            contactID = contact.contactID;
            return true;
          }

          // Create.
          ContactType contactType = null;
          if (!context.tenant.contactTypes.LoadContactTypeName(ContactType.contactTypeCustomer, ref contactType, ierror, context))
            return false;

          if (!context.tenant.contacts.CreateContact(contactType, ref contact, ierror, context))
            return false;

          contactID = contact.contactID;

          if (!contact.LoginNameAddOrUpdate(contact, emailSearch, "Email", ierror, context))
            return false;

          // Without a group password, a random one is set, so every contact created by email gets
          // a password.
          string password = group != null ? group.ContactPassword() : null;
          if(password != null && password.Length > 0) {
            if (!contact.PasswordSet(password, ierror, context))
              return false;
          } else {
            if (!contact.PasswordSet(Contact.GenerateRandomPassword(), ierror, context))
              return false;
          }

          // Add access to our available segments to the contact (so new contact belongs to the correct segment(s)).
          if (!contact.AddSegmentMemberships(accessibleSegmentIDs, ierror, context))
            return false;

          CreatedContact createdContact = new CreatedContact();
          createdContact.contactID = contact.contactID; createdContact.haveSentMessage = false;
          createdContacts.Add(contact.contactID, createdContact);


          return true;
        } else {
          // Both branches raise user errors; the first adds the message that nothing is configured
          // before the general "not found" message.
          if(this.emailSearch == null && this.idSearch == null)
            ierror.UserError(context, "No search parameter configured: {0}", context.UserDescription());

          return ierror.UserError(context, "No contact found: {0}", context.UserDescription());
        }
      } catch (Exception e) {
        return ierror.ExceptionError(context, e);
      }
    }


    #endregion
    #region Interface IPropertyFilter

    /// <summary>Determine if we'll include this property in validation and set all results. Agent settings are excluded.</summary>
    /// <param name="property">Property definition to answer if we'll include this property in the containered properties.</param>
    /// <returns>Returns true if valid to include property to set, otherwise false.</returns>
    public bool IncludeProperty(ContactPropertyDefinition property) {
      // Agent settings are never set by this step, whatever the form sends.
      if (property.isAgentSetting)
        return false;

      return true;
    }

    /// <summary>Determine if we'll include this property as a valid field (e.g., can contain a value or invalid data as specified).</summary>
    /// <param name="property">Property definition to answer if we'll include this property in the containered properties.</param>
    /// <param name="values">Property values associated with the property being checked.</param>
    /// <returns>Returns true if valid to include property as valid field (e.g., can contain a value), otherwise false. Note: Always returns true.</returns>
    public bool IncludeProperty(ContactPropertyDefinition property, ContactProperties values) {
      return true;
    }

    /// <summary>Determine whether we can alter (use/set) this value into the associated set</summary>
    ///	<returns>Determines whether to allow this property to be read/written to a set. Always returns true.</returns>
    public bool AllowSet(ContactPropertyDefinition property) {
      return true;
    }

    /// <summary>Determines whether the caller can set a contact's password.</summary>                                        
    /// <returns>Returns if we can set a contact's password. Always returns false.</returns>
    public bool CanSetPassword() {
      // Passwords are never set through property input; they are only set during creation in
      // GetContact.
      return false;
    }

    /// <summary>Determines whether the caller can set/add/update a contact's login name.</summary>
    /// <returns>Returns if we can set existing/new logins, as determined during execution.</returns>
    public bool CanModifyLogins() {
      return canModifyLogins;
    }

    /// <summary>Determines whether any contact's login names have been included in logins.Validate call. Always returns true.</summary>
    /// <returns>Returns if we can set set logins. Always returns true.</returns>
    public bool IncludeLogins() {
      return true;
    }

    /// <summary>Determines whether the caller can set a contact's OpenID.</summary>
    /// <returns>Returns if we can set a contact's OpenID. Always returns false.</returns>
    public bool CanSetOpenID() {
      return false;
    }

    #endregion
    #region Properties
    #region Helper Structs

    /// <summary>
    /// Created contact information.
    /// </summary>
    public class CreatedContact {
      /// <summary>Created contact ID.</summary>
      public string contactID;
      
      /// <summary>Have we sent the initial (first) message to the contact.</summary>
      public bool haveSentMessage;
    }



    #endregion
    #region Angular

    /// <summary>Text representation of "contactFindCreate" for controller and template naming.</summary>
    public static string memberName = "contactFindCreate";

    /// <summary>Text representation of "findcreatecontact" for controller and template naming.</summary>
    public static string stepParam = "findcreatecontact";

    /// <summary>Partial template for this step to be included into the full action step list.</summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""contactFindCreate.html"">
    <div class=""row formstep box-bg-white action-step-contactfindcreate"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Find/Create Contact</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Find By Email'""><input iservice-id=""Email"" type=""text"" value="""" class=""form-control"" ng-model=""step.emailSearch""></step-input-6>
        <step-input-6 label=""'Ensure Valid Email Address'""><input type=""checkbox"" class=""form-control flat-red"" ng-model=""step.validateEmail""></step-input-6>
        <step-input-6 label=""'OR Find By Contact ID'""><input iservice-id=""IDSearch"" type=""text"" value="""" class=""form-control"" ng-model=""step.idSearch""></step-input-6>
        <step-input-6 label=""'Property Group'""><input iservice-id=""Group"" type=""text"" value="""" class=""form-control"" ng-model=""step.groupName"">*Specified with &#36;input ... -group'xxx'&#36;</step-input-6>
        <step-input-6 label=""'Leave existing values when properties in form are blank'""><input iservice-id=""IgnoreBlank"" type=""checkbox"" class=""form-control flat-red"" ng-model=""step.ignoreBlankFields""></step-input-6>
        <step-input-6 label=""'Contact Properties'""><input iservice-id=""Properties"" type=""text"" value="""" class=""form-control"" ng-model=""step.propertiesField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value=""contactID"" class=""form-control"" ng-model=""step.resultName"">*Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>"; // end-ngActionStep
    #endregion
    #endregion
    #region Helper Classes
    /// <summary>
    /// Helper class that allows for strongly typed serialization of this class in terse encoded format
    /// via the JavaScriptSerializer. 
    /// Wrapper class represents how the action step is stored inside the database for this action when action:"findcreatecontact".
    /// Note: This is required for our remote interface integration.
    /// </summary>
    public class ActionsActionContactFindCreate {
      public string groupName;
      public string emailSearch;
      public string idSearch;
      public bool ignoreBlankFields;
      public bool validateEmail;
      public string propertiesField;
      public string resultName;

      #region Static Strings

      private static string nameValidate = Class.Name(typeof(ActionsActionContactFindCreate), "Validate");
      #endregion
      /// <summary>
      /// Wrap a step into JSON object to send serialized into a remote call to this site.
      /// </summary>
      /// <param name="step">Object to wrap.</param>
      /// <param name="ierror">Error object to manage errors.</param>
      /// <param name="context">Call stack object to track errors.</param>
      /// <returns>Returns true if no errors occured, or false if an error occured.</returns>
      public bool Wrap(ContactFindCreate step, IError ierror, Context context) {
        this.emailSearch = step.emailSearch;
        this.idSearch = step.idSearch;
        this.ignoreBlankFields = step.ignoreBlankFields;
        this.validateEmail = step.validateEmail;
        this.propertiesField = step.propertiesField;
        this.resultName = step.resultName;
        this.groupName = step.groupName;

        return true;
      }

      /// <summary>
      /// Validate the object and convert into a object that represents the array of arguments for the action step.
      /// </summary>
      /// <param name="helper">Helper object that will let us append access to referenced content into a remote pull operation.</param>
      /// <param name="createdStep">Out variable that will recieve the converted object ready for action step execution.</param>
      /// <param name="ierror">Error object to manage errors.</param>
      /// <param name="caller">Call stack object to track errors.</param>
      /// <returns>Returns true if no errors occured, or false if an error occured.</returns>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller) {
        Context context = new Context(caller, ref nameValidate);
        try {
          this.emailSearch = Pointer.TrimOrNull(emailSearch);
          this.idSearch = Pointer.TrimOrNull(idSearch);
          this.groupName = Pointer.KeepNotNull(this.groupName).Trim().ToLower();

          if((this.idSearch == null && this.emailSearch == null))
            return ierror.UserError(context, "Must set either email search or ID search parameter.");

          if (this.idSearch != null && this.emailSearch != null)
            return ierror.UserError(context, "Can not set both email search and ID search parameter.");

          ContactFindCreate step = new ContactFindCreate();

          step.emailSearch = this.emailSearch;
          step.idSearch = this.idSearch;
          step.ignoreBlankFields = this.ignoreBlankFields;
          step.validateEmail = this.validateEmail;
          step.resultName = this.resultName;
          step.propertiesField = this.propertiesField;
          step.groupName = this.groupName;

          createdStep = step;
          return true;
        } catch (Exception e) {
          return ierror.ExceptionError(context, e);
        }
      }
    }
    #endregion
  }
}
