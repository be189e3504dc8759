/*
 * Logs the calling agent out as an action step and then drops the step's argument block to
 * anonymous access rights. The nested wrapper type builds a new step from edited settings. Encode
 * and Decode move the step to and from its text form, and Execute does the run-time work against
 * the shared argument block. The step has no settings, so its text form is only a start marker and
 * an end marker.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class Logout: Base, Action.IActionStep
  {
    /// <summary>
    /// Edit-side wrapper for the step; since a logout has no settings, Wrap copies nothing and
    /// Validate only hands back a fresh Logout.
    /// </summary>
    public class ActionsActionLogout
    {

      static string nameValidate = "Validate()";
      public bool     Wrap    (                        Logout step,     IError ierror, Context context)     {return true;}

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
          Logout varStep = new Logout();
          createdStep                 = varStep;
          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }
    public static ActionsActionLogout wrapperType;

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
        // The opening marker names the step by stepParam, and the end marker follows at once
        // because there are no fields to write between them.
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
        // Nothing is read from the encoded text, because the step holds no fields to restore.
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
      Context     context    = new Context(caller, ref nameExecute , "Logout");
      try
      {
        Contact  varContact = arguments.GetLocal<Contact> ("callingAgent");
        Tenant   varTenant  = arguments.GetLocal<Tenant>  ("tenant");
        if (!context.connection.CheckRefresh(ierror, context, varContact))                              return false;
        // With no calling agent in the block the step changes nothing and still reports success.
        if (varContact != null)
        {
          if (!context.connection.CheckRefresh(ierror, context, varTenant.descriptionCodes))            return false;
          // The logout is recorded with the tenant's logout description code, which is why the
          // description codes are refreshed first.
          if (!varContact.Logout(varContact, varTenant.descriptionCodes.codeLogout.codeID, false, ierror, context)) return false;
          if (!Agents.PublishUpdate(varContact, 
                  ierror, context))                                                                     return false;
          // The agent is removed from the block only after logout and publishing have both
          // succeeded, so an earlier failure leaves the block as it was.
          arguments.ReplaceLocal<Contact>  ("callingAgent", null);
          // Rights are rebuilt from the anonymous contact type and replace the block's
          // accessRights, so later reads of the block no longer carry the departed agent's rights.
          AccessRights.Right.List rights  = new AccessRights.Right.List();
          if (!varTenant.contactTypes.GetAccessRights(ContactType.contactTypeAnonymous, rights, ierror, context)) return false;
          arguments.ReplaceLocal<AccessRights.Right.List>       ("accessRights", rights  );
        }
        return    true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    public static string memberName   = "logout";
    public static string stepParam    = "logout";
    /// <summary>
    /// Angular template shown for this step; its id is memberName followed by .html.
    /// </summary>
    public static string ngActionStepPartial =
@"
  <script type=""text/ng-template"" id=""logout.html"">
    <div class=""row formstep box-bg-white action-step-login"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Logout</h4>
      </div>
      <div class=""col-md-12"">
        Logged in user will be logged out.
      </div>
    </div>
  </script>";
  }
}
