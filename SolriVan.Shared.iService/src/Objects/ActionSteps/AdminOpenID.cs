/*
 * Defines a form action step that writes three OpenID settings for a tenant: a Google client ID,
 * an Azure client ID and an Azure tenant ID. The step holds one configured value, detailsField.
 * Encode and Decode turn it into and back from a $step(AdminOpenID)$ text block, and the nested
 * wrapper copies it out in Wrap and back into a new step in Validate. At run time Execute resolves
 * detailsField against the block's inputs and results into a Details object, trims its three IDs
 * and hands it to OpenIDModify. OpenIDModify checks the caller's access right before it writes
 * each setting in turn.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using SolriVan.Shared.Database;
using FormMaker = SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class AdminOpenID: Base, Action.IActionStep
  {
    /// <summary>
    /// Form input reference that Execute resolves into a Details object by passing it to
    /// Forms.FormInputFinalizeObj with the block's inputs and results tables.
    /// </summary>
    public string detailsField;

    /// <summary>
    /// Appends a header line, one encoded parameter and an end line. Decode reads the same
    /// parameter name back, so both methods must keep the name "detailsField" in step.
    /// </summary>
    public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(AdminOpenID)$");
        EncodeParameter(encoded, "detailsField", detailsField);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// The base Decode splits the text into parallel name and value lists, and the matching value
    /// is copied into the field. Unknown names are skipped. If a name appears twice, the later
    /// value wins because each match overwrites the field.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      var context = new Context(caller, ref nameDecode);
      try
      {
        List<string> parameters = new List<string>();
        List<string> values = new List<string>();
        Decode(encoded, parameters, values);
        for (int decodeLoop = 0, decodeN = parameters.Count; decodeLoop < decodeN; decodeLoop++)
        {
          string parameter = parameters[decodeLoop];
          string value = values[decodeLoop];
          if (Compare.Comp(parameter, "detailsField"))
          {
            detailsField = value;
            continue;
          }
        } //decodeLoop
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Shape that the detailsField input is finalized into. Execute trims each ID with
    /// String.TrimOrNull before the values reach the tenant settings.
    /// </summary>
    public class Details
    {
      public string googleClientID;
      public string azureClientID;
      public string azureTenantID;
    }

    public static ActionsActionAdminOpenID wrapperType;
    /// <summary>
    /// Flat copy of the step's settings: Wrap fills it from a step, and Validate builds a new
    /// AdminOpenID from it.
    /// </summary>
    public class ActionsActionAdminOpenID
    {
      public string detailsField; //Optional (becomes null)

      public bool Wrap(AdminOpenID step, IError ierror, Context context)
      {
        detailsField = step.detailsField;
        return true;
      }

      static string nameValidate;
      /// <summary>
      /// Runs the wrapper's own field through String.NotNull and Trim, so an absent value becomes a
      /// trimmed non-null string. It then returns a newly built step through createdStep instead of
      /// changing an existing one. Any exception goes to ierror.ExceptionError.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          detailsField = String.NotNull(detailsField).Trim();
          AdminOpenID createdActionStep = new AdminOpenID();
          createdActionStep.detailsField = detailsField;
          createdStep = createdActionStep;
          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }

    static string nameEncode; //link for de-obfuscation
    static string nameDecode; //link for de-obfuscation
    static string nameExecute; //link for de-obfuscation

    /// <summary>
    /// If ierror already holds a user error, the step does nothing and reports true, leaving that
    /// error in place. Otherwise the details object is finalized and its IDs are trimmed, and
    /// OpenIDModify does the write. A false result from finalizing stops the step before any
    /// setting changes.
    /// </summary>
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Open ID Admin");
      try
      {
        if (ierror.HaveUserError()) { return true; } //inputs OK

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");

        Details details = null;
        if (!Forms.FormInputFinalizeObj(detailsField, inputs, results, ref details, ierror, context)) { return false; }
        details = Sample.Pointer.KeepNotNull(details);
        details.googleClientID = String.TrimOrNull(details.googleClientID);
        details.azureClientID = String.TrimOrNull(details.azureClientID);
        details.azureTenantID = String.TrimOrNull(details.azureTenantID);
        return OpenIDModify(block, details, ierror, context);
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    static string nameOpenIDModify; //link for de-obfuscation

    /// <summary>
    /// Checks the Admin OpenID tab right in the block's accessRights before any write, then sets
    /// the Google client ID, the Azure client ID and the Azure tenant ID in that order. A failure
    /// stops the sequence and returns false, and settings already written earlier in the call are
    /// not reverted here.
    /// </summary>
    public bool OpenIDModify(FormMaker.Block block, Details details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameOpenIDModify, "Modify");
      try
      {
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        if (!accessRights.Has(context.tenant.accessRights.rightTabAdminOpenID.right))
        {
          return ierror.UserError(context, "Access denied (Tab.Admin.OpenID).");
        }
        if (!context.tenant.openID.SetSetting(FormMaker.OpenID.googleClientIDName, details.googleClientID, ierror, context))
        {
          return false;
        }
        if (!context.tenant.openID.SetSetting(FormMaker.OpenID.azureClientIDName, details.azureClientID, ierror, context))
        {
          return false;
        }
        if (!context.tenant.openID.SetSetting(FormMaker.OpenID.azureTenantGuid, details.azureTenantID, ierror, context))
        {
          return false;
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// memberName matches the template id "adminOpenID.html" below without its extension, and the
    /// template's ng-model binds step.detailsField, which is the wrapper's field name. Keep these
    /// names matching when renaming either side.
    /// </summary>
    public static string memberName = "adminOpenID";
    public static string stepParam = "AdminOpenID";
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminOpenID.html"">
    <div class=""row formstep box-bg-white action-step-admin-openid"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Open ID</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
      </div></div>
    </div>
  </script>";
  }
}
