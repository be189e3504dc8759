/*
 * Registers a new customer contact as an action step by running the current website's registration
 * form over the posted inputs. Execute loads the website, takes the form ID from the website's
 * registration placeholder and evaluates that form in a fresh block. It then reads the contact
 * properties, logins and password from the form's unnamed property group. It creates the contact
 * in the website's segments and applies those values. The new contact's ID and the contact itself
 * are written back into the caller's block. The nested wrapper and Encode/Decode carry no
 * settings, since the step has none.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.FormMaker;

using FormMakerBlock = SolriVan.Shared.iService.Objects.FormMaker.Block;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class Register: Base, Action.IActionStep
  {
    /// <summary>
    /// Edit-side wrapper with nothing to copy; Validate only returns a fresh Register step.
    /// </summary>
    public class ActionsActionRegister
    {

      static string nameValidate = "Validate()";
      public bool     Wrap    (                        Register step,     IError ierror, Context context)     {return true;}

      public bool Validate
      (
        Action.ModifyHelper helper,
        ref Action.IActionStep createdStep,
        IError           ierror,
        Context          caller
      )
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          Register varStep = new Register();
          createdStep                 = varStep;
          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }
    public static ActionsActionRegister wrapperType;

    static string nameEncode   = "Encode()";
    static string nameDecode   = "Decode()";
    static string nameExecute  = "Execute()";
    public bool Encode
    (
      StringBuilder    encoded,
      IError           ierror,
      Context          caller
    )
    {
      Context  context = new Context(caller, ref nameEncode);
      try
      {
        // Only the start and end markers are written, because the step has no fields.
        encoded.AppendLine("$step(" + stepParam + ")$");
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    public bool Decode
    (
      string           encoded,
      IError           ierror,
      Context          caller
    )
    {
      Context     context    = new Context(caller, ref nameDecode  );
      try
      {
        return    true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }

    public bool Execute
    (
      FormMaker.Block  arguments,
      string           descriptionCode,
      IError           ierror,
      Context          caller
    )
    {
      Context     context    = new Context(caller, ref nameExecute , "Register");
      try
      {
        // The website ID and the posted inputs come from the caller's block. The inputs table is
        // created empty if it is absent.
        string                     varWebsiteID_ = arguments.GetLocal < string      > ("websiteID");
        Sample.StringTable<string> varInputs_    = arguments.MakeValue<Sample.StringTable<string>>("inputs");
        Website  website = null;
        if  (!context.tenant.websites.LoadWebsite  (varWebsiteID_,     ref website,  ierror,  context              ))   return false;
        // An empty registration placeholder means the website allows no self-registration, which
        // is reported as a user error, not a failure.
        string   varFormRegistrationID = website.placeholders["registration"];
        if  (Compare.Empty(varFormRegistrationID   ))     return ierror.UserError(context, "New user registration is disabled.");
        Form     varForm_          = null;
        if  (!context.tenant.forms.LoadForm (varFormRegistrationID, false, ref varForm_,    ierror,  context          ))   return false;
        // The form runs in its own block and not in the caller's block. It receives only the
        // inputs, a post flag, the tenant, the connection and an empty property-group table for
        // the form to fill.
        FormMakerBlock     varFormBlock  = new FormMakerBlock(null);
        varFormBlock.SetGlobal    ("inputs",       varInputs_);
        varFormBlock.SetGlobal    ("isPost",       true);
        varFormBlock.SetLocal     ("tenant",       context.tenant);
        varFormBlock.SetLocal     ("connection",   context.connection);
        varFormBlock.MakeValue<Sample.StringTable<FormMaker.FormMaker.PropertyGroup>> ("propertyGroups");
        string   evaluated                   = "";
        FormMaker.FormMaker  formEvaluator   = new FormMaker.FormMaker(varFormBlock);
        if  (!formEvaluator.Evaluate          (varForm_.body,            ref evaluated,     ierror, context    ))     return false;
        // Evaluation fills the property groups and Validate checks the posted values. A user error
        // here, such as a bad input, ends the step with true before any contact is created.
        if  (!formEvaluator.Validate(ierror, context))                                                                 return false;
        if  (ierror.HaveUserError())                     return true;
        // The unnamed property group must be present, because it is the source of the contact's
        // properties, logins and password.
        FormMaker.FormMaker.PropertyGroup varPropertyGroup = FormMaker.FormMaker.GetPropertyGroup("", varFormBlock);
        if  (varPropertyGroup == null)          return ierror.UserError(context, "Invalid contact property group specified in registration form.");
      
        List<Properties.SetProperty> varContactProperties  = varPropertyGroup.ContactProperties();
        List<Properties.PropertyLogin> varLogins           = varPropertyGroup.ContactLogins();
        string                     varPassword             = varPropertyGroup.ContactPassword();
        // At least one login name is required, so a form that yields none is refused before any
        // contact is created.
        if (varLogins.Count < 1)                        return ierror.UserError(context, "No login name specified.");
        ContactType contactType = null;
        // New registrations always get the customer contact type, whatever the form holds.
        if  (!context.tenant.contactTypes.LoadContactTypeName(ContactType.contactTypeCustomer, ref contactType, ierror, context))  return false;

        Contact varContact_ = null;
        if  (!context.tenant.contacts.CreateContact(contactType,     ref varContact_,    ierror,  context))                     return false;
        // The contact joins every segment of the website it registered through, before its
        // properties and logins are set.
        if  (!varContact_.AddSegmentMemberships(website.segmentIDs, ierror, context))                               return false;
        if  (!ContactProperties.SetProperties(varContact_, new Properties.FilterMyAccount(varContact_),  
                   null, varContact_, 
                   varContactProperties, varLogins, 
                   ierror, context))                                                                                return false;
        // The password is set only when the form supplied a non-empty one.
        if  (!Compare.Empty(varPassword))
        {
          if  (!varContact_.PasswordSet(varPassword, ierror, context))                                              return false;
        }
        if  (ierror.HaveUserError())                     return true;
        // The ID goes into the caller's block as a local value and the contact as a global one, so
        // later steps can use either.
        arguments.ReplaceLocal< string        >("registeredContactID", CompareID.GetID(varContact_));
        arguments.SetGlobal   < Contact       >("registeredContact", varContact_     );
        return    true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    public static string memberName   = "register";
    public static string stepParam    = "register";
    /// <summary>
    /// Angular template for the step; its id is memberName followed by .html.
    /// </summary>
    public static string ngActionStepPartial =
@"
  <script type=""text/ng-template"" id=""register.html"">
    <div class=""row formstep box-bg-white action-step-register"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Register New User</h4>
      </div>
      <div class=""col-md-12"">
        Named inputs must be sent that match &#36;input&#36; vars in the registration form for the current website.
      </div>
    </div>
  </script>";
  }
}
