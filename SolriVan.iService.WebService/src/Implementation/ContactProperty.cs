/*
 * Prepares and checks contact-property updates for the customer-info web service. Two loops over
 * the tenant's property definitions use the same visibility rule: special-use definitions are
 * skipped, and a definition counts only if it is shared or owned by a segment in an accessible
 * set. One loop gathers multi-valued definitions; the other builds the allowed set that submitted
 * values are validated against. Submitted properties are split into login entries and ordinary
 * properties in an advanced parameter. The setLogins flag in that parameter decides whether
 * SetProperties passes logins on to ContactProperties.SetProperties. Every method wraps its work
 * in a named Context and converts exceptions into ierror.ExceptionError.
 */
using System;
using System.Collections.Generic;

using Sample;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;

using CCPropertyList = SolriVan.Shared.iService.Objects.ContactPropertyDefinition.List;
using IPropertyFilter = SolriVan.Shared.iService.Objects.Properties.IPropertyFilter;
using SetProperty = SolriVan.Shared.iService.Objects.Properties.SetProperty;
using PropertyValue = SolriVan.Shared.iService.Objects.Properties.PropertyValue;
using PropertyLogin = SolriVan.Shared.iService.Objects.Properties.PropertyLogin;
using CustomerInfoSetDetailsAdvancedParameter = SolriVan.Shared.iService.Objects.Properties.CustomerInfoSetDetailsAdvancedParameter;
using CustomerInfoSetDetailsParameter = SolriVan.iService.WebService.Services.CustomerInfo.CustomerInfoSetDetailsParameter;
using Contact = SolriVan.Shared.iService.Objects.Contact;

namespace SolriVan.iService.WebService.Services.Implementation {

  public class ContactProperty {

    static string nameCollectMultiValueProperties = "SolriVan.iService.WebService.Services.Implementation.ContactProperty.CollectMultiValueProperties";
    public static bool CollectMultiValueProperties(ServiceResult resultImpl,
                                                   CCPropertyList properties,
                                                   IError ierror, Context caller)
    {
      var gContext = new Context(caller, ref nameCollectMultiValueProperties);
      try {
        // collect all the multi value property definitions
        Sample.StringSet accessibleSegmentIDs = new Sample.StringSet();
        // The accessible segments here come from the calling agent, unlike ValidateProperties,
        // which receives its set from the caller.
        if (!resultImpl.callingAgent.GetAllSegmentAccess(accessibleSegmentIDs, ierror, gContext))
          return false;
        if (!gContext.connection.CheckRefresh(ierror, gContext, resultImpl.tenant.contactPropertyDefinitions))
          return false;
        // Definitions are refreshed one by one before their flags are read, and a failed refresh
        // stops the whole collection.
        foreach (var propertyDef in resultImpl.tenant.contactPropertyDefinitions.definitionsByID.Values) {
          if (resultImpl.tenant.contactPropertyDefinitions.IsSpecialUse(propertyDef))
            continue;
          if (!gContext.connection.CheckRefresh(ierror, gContext, propertyDef))
            return false;
          // A definition owned by a segment the agent cannot reach is skipped unless it is shared.
          // For example, one owned by segment S2 is left out when the agent has only S1.
          if (!propertyDef.isShared && !accessibleSegmentIDs.Has(propertyDef.ownerSegmentID))
            continue;
          if (propertyDef.allowMultiple)
            properties.Add(propertyDef);
        }
        return true;
      }
      catch (Exception e) {
        return ierror.ExceptionError(gContext, e);
      }
    }

    static string nameCreateAdvancedParameter = "SolriVan.iService.WebService.Services.Implementation.ContactProperty.CreateAdvancedParameter";
    /// <summary>
    /// Rebuilds the login part of advanced from scratch on each call, and appends ordinary
    /// properties to whatever advanced.properties already holds.
    /// </summary>
    public static bool CreateAdvancedParameter(ServiceResult resultImpl,
                                               Contact contact,
                                               CustomerInfoSetDetailsParameter details,
                                               ref CustomerInfoSetDetailsAdvancedParameter advanced,
                                               IError ierror, Context caller)
    {
      var gContext = new Context(caller, ref nameCreateAdvancedParameter);
      try {
        advanced = advanced.KeepNotNull();
        // Cleared first so that setLogins is true only if a "login" property appears in this
        // request.
        advanced.logins = null;
        advanced.setLogins = false;
        foreach (SetProperty propDetail in details.properties) {
          propDetail.values = propDetail.values.KeepNotNull();
          // Each "login" entry replaces advanced.logins with a new list, so if "login" appears
          // twice, only the last one's values are kept.
          if (propDetail.propertyID.Comp("login")) {
            advanced.setLogins = true;
            if (!gContext.connection.CheckRefresh(ierror, gContext, contact))
              return false;
            advanced.logins = new List<PropertyLogin>();
            foreach (var propertyValue in propDetail.values) {
              var message = new PropertyLogin();
              message.name = propertyValue.value.KeepNotNull().Trim();
              // A login that the contact already has keeps its existing type; a new name gets
              // "Email". For example, "x@y" with no match is sent as an Email login.
              Contact.Login loginDetail = contact.logins[message.name];
              if (loginDetail != null)
                message.type = loginDetail.type;
              else
                message.type = "Email";
              advanced.logins.Add(message);
            }
          }
          else { 
            advanced.properties.Add(propDetail);
          }
        }
        return true;
      }
      catch (Exception e) {
        return ierror.ExceptionError(gContext, e);
      }
    }

    static string nameValidateProperties = "SolriVan.iService.WebService.Services.Implementation.ContactProperty.ValidateProperties";
    /// <summary>
    /// Builds the set of definitions the filter and segments allow, then checks each submitted
    /// property against it. Returns false only for internal failures; user problems are recorded in
    /// ierror.
    /// </summary>
    public static bool ValidateProperties(ServiceResult resultImpl,
                                          IPropertyFilter filter,
                                          Sample.StringSet accessibleSegmentIDs,
                                          List<SetProperty> details,
                                          IError ierror, Context caller)
    {
      var gContext = new Context(caller, ref nameValidateProperties);
      try {

        // setup stuff we need before loop
        if (!gContext.connection.CheckRefresh(ierror, gContext, resultImpl.tenant.contactPropertyDefinitions))
          return false;
        // Unlike CollectMultiValueProperties, this list is not limited to multi-valued
        // definitions; the filter decides instead.
        var validProperties = new CCPropertyList();
        foreach (var propertyDef in resultImpl.tenant.contactPropertyDefinitions.definitionsByID.Values) {
          if (resultImpl.tenant.contactPropertyDefinitions.IsSpecialUse(propertyDef))
            continue;
          if (!gContext.connection.CheckRefresh(ierror, gContext, propertyDef))
            return false;
          if (!filter.IncludeProperty(propertyDef))
            continue;
          if (!propertyDef.isShared && !accessibleSegmentIDs.Has(propertyDef.ownerSegmentID))
            continue;
          validProperties.Add(propertyDef);
        }

        foreach (var propDetail in details) {
          // IDs and values are replaced with non-null forms in the caller's list, so later steps
          // see the cleaned entries.
          propDetail.propertyID = propDetail.propertyID.KeepNotNull();
          propDetail.values = propDetail.values.KeepNotNull();

          // Password is handled apart from the definitions. It needs filter permission and exactly
          // one non-blank value: zero values, two values or "  " are each rejected.
          if (propDetail.propertyID.Comp("password")) {
            if (!filter.CanSetPassword())
              return ierror.UserError(gContext, "Can not specify password in contact properties.");
            if (propDetail.values.Count > 1)
              return ierror.UserError(gContext, "Can not specify more than one password.");
            if (propDetail.values.Count < 1)
              return ierror.UserError(gContext, "Must specify a value for password property.");
            if (propDetail.values[0].value.KeepNotNull().Trim().Length < 1)
              return ierror.UserError(gContext, "Password cannot be blank.");
            continue;
          }

          // An ID missing from the allowed list and an ID the filter will not set give the same
          // message.
          ContactPropertyDefinition propDef = validProperties.Get(propDetail.propertyID);
          if (propDef == null)
            return ierror.UserError(gContext, "Invalid property ID specified: {0}", propDetail.propertyID);
          if (!filter.AllowSet(propDef))
            return ierror.UserError(gContext, "Invalid property ID specified: {0}", propDetail.propertyID);

          bool haveValid = false;
          // Checks the values against the definition's value and description types through the
          // shared Properties.ValidateValues.
          if (!ValidateValues(resultImpl, null, propDef.propertyID, propDef.name, propDef.hasDescriptions, propDef.descriptionDetailTypeID,
                     propDef.valueDetailTypeID, propDef.valuePropertyID, propDef.valueSpecialType, propDetail.values, ref haveValid, ierror, gContext))
            return false;
          // When the values are not valid, the loop stops and returns true, and the remaining
          // entries are not checked.
          if (haveValid == false)
            return true;
        }
        return true;
      }
      catch (Exception e) {
        return ierror.ExceptionError(gContext, e);
      }
    }

    static string nameSetProperties = "SolriVan.iService.WebService.Services.Implementation.ContactProperty.SetProperties";
    public static bool SetProperties(ServiceResult resultImpl,
                                     IPropertyFilter filter,
                                     Sample.StringSet accessibleSegmentIDs,
                                     Contact contact,
                                     CustomerInfoSetDetailsAdvancedParameter details,
                                     IError ierror, Context caller)
    {
      var gContext = new Context(caller, ref nameSetProperties);
      try {
        // Logins are passed only when CreateAdvancedParameter saw a "login" property; otherwise
        // null is passed in their place.
        if (details.setLogins)
          return ContactProperties.SetProperties(resultImpl.callingAgent, filter, accessibleSegmentIDs, contact, details.properties, details.logins, ierror, gContext);
        else
          return ContactProperties.SetProperties(resultImpl.callingAgent, filter, accessibleSegmentIDs, contact, details.properties, null, ierror, gContext);
      }
      catch (Exception e) {
        return ierror.ExceptionError(gContext, e);
      }
    }

    static string nameValidateValues = "SolriVan.iService.WebService.Services.Implementation.ContactProperty.ValidateValues";
    /// <summary>
    /// Passes every argument straight to the shared Properties.ValidateValues; resultImpl is not
    /// used, and the only addition is the named context with exception capture.
    /// </summary>
    public static bool ValidateValues(ServiceResult resultImpl,
                                      string contactID,
                                      string propertyID,
                                      string propertyName,
                                      bool hasDescriptions,
                                      string descriptionDetailTypeID,
                                      string valueDetailTypeID,
                                      string valuePropertyDefinitionID,
                                      string valueSpecialType,
                                      List<PropertyValue> values,
                                      ref bool isValid,
                                      IError ierror, Context caller)
    {
      var gContext = new Context(caller, ref nameValidateValues);
      try {
        return SolriVan.Shared.iService.Objects.Properties.ValidateValues(contactID, propertyID, propertyName, hasDescriptions, descriptionDetailTypeID, valueDetailTypeID,
                              valuePropertyDefinitionID, valueSpecialType, values, ref isValid, ierror, gContext);
      }
      catch (Exception e) {
        return ierror.ExceptionError(gContext, e);
      }
    }
  }

}
