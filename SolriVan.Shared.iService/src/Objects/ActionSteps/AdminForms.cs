/*
 * Implements an action step that creates, modifies or deletes a tenant's forms. The step's five
 * settings are written out by Encode, read back by Decode, edited through the Angular template in
 * ngActionStepPartial, and checked by the nested wrapper's Validate, which builds a fresh step
 * from them. At run time Execute resolves the form ID, a details object and the mode from the
 * block's inputs and results, normalizes the details, then dispatches to FormsAdd, FormsModify or
 * FormsDelete. Each of those first calls FormCanModify. FormsAdd creates the form, stores its new
 * ID under resultName and then hands the same details to FormsModify.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan.Shared.iService.Objects.FormMaker;
using static SolriVan.Shared.iService.Objects.Action;


namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class AdminForms : Base, IActionStep
  {
    public static ActionsActionAdminForms wrapperType;

    /// <summary>
    /// memberName matches the template id in ngActionStepPartial, and stepParam matches the tag
    /// that Encode writes.
    /// </summary>
    public static string memberName = "adminForms";
    public static string stepParam = "AdminForms";

    /// <summary>
    /// Optional name of a right that can stand in for the admin forms tab right in FormCanModify;
    /// Validate turns a blank value into null.
    /// </summary>
    public string accessRight;
    /// <summary>
    /// mode, formIDField and detailsField hold field references that Execute resolves through the
    /// Forms.FormInputFinalize helpers at run time; resultName names the results entry that
    /// FormsAdd writes.
    /// </summary>
    public string mode;
    public string formIDField;
    public string detailsField;
    public string resultName;

    private static string nameEncode;
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // Output is a $step(AdminForms)$ header, one parameter per field in a fixed order, then
        // $endstep$; Decode accepts the parameters in any order.
        encoded.AppendLine("$step(AdminForms)$");
        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "formIDField", formIDField);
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
        // The three-argument Decode fills keys and vals as parallel lists, so the loop pairs entry
        // i of one with entry i of the other.
        Decode(encoded, keys, vals);

        int numberOfArguments = keys.Count;
        for (int i = 0; i < numberOfArguments; i += 1)
        {
          string key = keys[i];
          string val = vals[i];

          // Unknown keys are ignored, a repeated key keeps its last value, and a field missing
          // from the text keeps its current value.
          if (Compare.Comp(key, "mode")) { mode = val; }
          else if (Compare.Comp(key, "formIDField")) { formIDField = val; }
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
    /// Editor template for the step; each ng-model binds to the field of the same name on this
    /// class, and &amp;#36; displays as a dollar sign in the hint.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminForms.html"">
    <div class=""row formstep box-bg-white action-step-admin-forms"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Forms</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Custom Modify Access Right'""><input iservice-id=""Access"" type=""text"" value="""" class=""form-control"" ng-model=""step.accessRight""> *Optional</step-input-6>
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Form ID'""><input iservice-id=""FormID"" type=""text"" value="""" class=""form-control"" ng-model=""step.formIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// Wrapper that mirrors the step's five settings as plain fields: Wrap copies them in from a
    /// step, and Validate normalizes them and returns a new AdminForms through createdStep.
    /// </summary>
    public class ActionsActionAdminForms
    {
      private static string nameValidate;

      public bool Wrap(AdminForms step, IError ierror, Context context)
      {
        mode = step.mode;
        formIDField = step.formIDField;
        accessRight = step.accessRight;
        detailsField = step.detailsField;
        resultName = step.resultName;

        return true;
      }
      public string accessRight;
      public string mode;
      public string formIDField;
      public string detailsField;
      public string resultName;
      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          mode = String.NotNull(mode).Trim();
          formIDField = String.NotNull(formIDField).Trim();
          // Only accessRight can end up null; the other fields become trimmed, non-null strings.
          // FormCanModify checks accessRight with CompareID.NotEmpty before looking it up.
          accessRight = String.TrimOrNull(accessRight);
          detailsField = String.NotNull(detailsField).Trim();
          resultName = String.NotNull(resultName).Trim();

          AdminForms step = new AdminForms();
          step.mode = mode;
          step.formIDField = formIDField;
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

    private static string nameFormCanModify;
    public bool FormCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameFormCanModify);
      try
      {
        // Access is granted at once when a calling agent with agent info holds the tenant's admin
        // forms tab right. Otherwise the custom right is tried: it must be non-empty, be found in
        // rightsByName and be held by an agent with agent info. For example, an agent without the
        // tab right who holds the right named in accessRight passes, but with accessRight blank
        // the same agent gets the access denied user error.
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminForms.right))
        {
          if (CompareID.NotEmpty(accessRight))
          {
            AccessRights.Right right = context.tenant.accessRights.rightsByName[accessRight];
            if (right != null && callingAgent != null && callingAgent.agentInfo != null && accessRights.Has(right))
            {
              return true;
            }
          }
          return ierror.UserError(context, "Access denied (Tab.Admin.Forms).");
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
      Context context = new Context(caller, ref nameExecute, "Form Admin");
      try
      {
        // Across these methods a false return signals a hard failure, while an already recorded
        // user error makes the method return true without doing more work.
        if (ierror.HaveUserError()) { return true; }

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");

        string whichFormID = null;
        // The form ID is resolved first, then the details object; both are resolved against the
        // block's inputs and results.
        if (!Forms.FormInputFinalize(formIDField, inputs, results, ref whichFormID, ierror, context)) { return false; }

        Forms.FormsGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj<Forms.FormsGetByIDResult>(detailsField, inputs, results, ref details, ierror, context)) { return false; }

        // Guards against null details and null members, so later code can call Trim, read Length
        // and loop over actions without null checks.
        details = Sample.Pointer.KeepNotNull(details);

        details.name = Sample.Pointer.KeepNotNull(details.name).Trim();
        details.description = Sample.Pointer.KeepNotNull(details.description);
        details.body = Sample.Pointer.KeepNotNull(details.body);
        details.successRedirectUrl = Sample.Pointer.TrimOrNull(details.successRedirectUrl);
        details.actions = Sample.Pointer.KeepNotNull(details.actions);
        // isFullPage is not taken from the input: a registration form is never full page, and
        // every other form is.
        details.isFullPage = !details.isRegistration;

        // Line endings are normalized to CRLF in two passes so that existing CRLF pairs are not
        // doubled. For example, "a\nb\r\nc" becomes "a\r\nb\r\nc", whereas replacing "\n" alone
        // would turn the second break into "\r\r\n".
        details.body = details.body.Replace("\r\n", "\n").Replace("\n", "\r\n");

        string whichMode = null;
        // Mode is resolved after the details, so even delete mode needs detailsField to resolve
        // without error.
        if (!Forms.FormInputFinalize(mode, inputs, results, ref whichMode, ierror, context)) { return false; }

        if (Compare.Comp(whichMode, "new"))
        {
          return FormsAdd(block, details, ierror, context);
        }
        else if (Compare.Comp(whichMode, "modify"))
        {
          return FormsModify(block, whichFormID, details, ierror, context);
        }
        else if (Compare.Comp(whichMode, "delete"))
        {
          return FormsDelete(block, whichFormID, ierror, context);
        }

        // Any mode that matches none of new, modify or delete ends here.
        return ierror.UserError(context, "Invalid mode for form admin.");
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameFormsAdd;
    public bool FormsAdd(Block block, Forms.FormsGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameFormsAdd, "New");
      try
      {
        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        // The same permission check runs again in FormsModify, which this method calls after
        // creating the form.
        if (!FormCanModify(callingAgent, accessRights, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        Form form = null;
        if (!context.tenant.forms.CreateForm(details.name, ref form, ierror, context)) { return false; }

        // A null form with no error, or a user error raised during creation, ends the step quietly
        // with nothing written to results.
        if (form == null || ierror.HaveUserError()) { return true; }


        // The new ID is written to results before the details are applied, so it is already
        // recorded if FormsModify then stops on a user error.
        if (!SaveResult(resultName, form.formID, results, ierror, context)) { return false; }

        return FormsModify(block, form.formID, details, ierror, context);
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameFormsModify;
    public bool FormsModify(Block block, string formID, Forms.FormsGetByIDResult details, IError ierror, Context caller)
    {
        Context context = new Context(caller, ref nameFormsModify, "Modify");
      try
      {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        if (!FormCanModify(callingAgent, accessRights, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        Form form = null;
        // The form must resolve from formID before anything is changed.
        if (!Forms.ValidateFormID(formID, false, false, ref form, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }


        // details.name was trimmed in Execute, so a name made only of spaces is also rejected
        // here.
        if (details.name.Length < 1)
        {
          return ierror.UserError(context, "Form name can not be blank.");
        }

        List<Form.Action> actions = new List<Form.Action>();
        List<ModifyHelper> helpers = new List<ModifyHelper>();

        // Each submitted action becomes a Form.Action carrying its check value and input ID, and a
        // ModifyHelper receives the action's SetAction as its callback. Every helper is validated
        // before any helper's Modify runs, so if one action fails validation, no Modify call is
        // made.
        foreach (Forms.FormsAction detailsAction in details.actions)
        {
          Form.Action action = new Form.Action();
          actions.Add(action);

          action.checkValue = detailsAction.checkValue;
          action.checkInputID = detailsAction.checkInputID;

          ModifyHelper helper = new ModifyHelper(detailsAction.submitAction, new ModifyHelper.SetActionFunc(action.SetAction));
          helpers.Add(helper);

          if (!helper.Validate(ierror, context)) { return false; }

          if (ierror.HaveUserError()) { return true; }
        }

        foreach (ModifyHelper helper in helpers)
        {
          if (!helper.Modify(ierror, context)) { return false; }
        }

        // The form is written only after all action helpers have run, using the action list built
        // above.
        if (!form.ModifyForm(callingAgent, details.name, details.description, details.body,
          details.isRegistration, details.isFullPage, details.successRedirectUrl, actions, ierror, context)) { return false; }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameFormsDelete;
    public bool FormsDelete(Block block, string formID, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameFormsDelete, "Delete");
      try
      {
        // The tenant comes from the block's locals here, whereas FormsAdd uses context.tenant.
        Tenant tenant = block.GetLocal<Tenant>("tenant");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");

        if (!FormCanModify(callingAgent, accessRights, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        Form form = null;
        if (!Forms.ValidateFormID(formID, false, false, ref form, ierror, context)) { return false; }

        if (ierror.HaveUserError()) { return true; }

        // Deletion happens only after the permission check and the ID validation have both passed
        // without a user error.
        if (!tenant.forms.Delete(form, ierror, context)) { return false; }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

  }
}
