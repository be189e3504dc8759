/*
 * Runs a workflow step that merges subscription choices into the My Account contact's saved set.
 * The step holds one setting, subscriptionsField, which the nested editor class copies out in Wrap
 * and back in Validate. Encode writes that setting between step markers keyed by stepParam, and
 * Decode reads it back by parameter name. Execute loads the contact's current set, resolves the
 * field against the block's inputs and results, merges the result in, and saves the set.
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
  /// <summary>
  /// Workflow step that lets the contact bound to My Account merge new subscription choices into
  /// their existing set.
  /// </summary>
  public class MyAccountSubscriptions : Base, IActionStep
  {
    // Action Handling -----------------------------------------

    public static ActionsActionMyAccountSubscriptions wrapperType;

    public class ActionsActionMyAccountSubscriptions
    {
      public string subscriptionsField;

      private static string nameValidate;

      /// <summary>
      /// Copies the step's setting into the editor form so it can be shown for editing; it always
      /// returns true.
      /// </summary>
      public bool Wrap(MyAccountSubscriptions step, IError ierror, Context context)
      {
        this.subscriptionsField = step.subscriptionsField;

        return true;
      }

      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);

        try
        {
          MyAccountSubscriptions step = new MyAccountSubscriptions();

          // The value is copied as typed, with no trimming or checking, so a null or blank field
          // passes validation here.
          step.subscriptionsField = this.subscriptionsField;

          createdStep = step;
          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }



    // Step Handling -------------------------------------------

    public string subscriptionsField;

    // Encode/Decode -------------------------------------------

    public static string memberName = "myAccountSubscriptions";
    /// <summary>
    /// This marker is lower case and differs from the class name; saved forms depend on this exact
    /// value.
    /// </summary>
    public static string stepParam = "mysubscriptions";

    /// <summary>
    /// The ng-model binding step.subscriptionsField must match the field name for the editor to
    /// round-trip through Wrap and Validate.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""myAccountSubscriptions.html"">
    <div class=""row formstep box-bg-white action-step-myaccountsubscriptions"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>My Account Subscriptions</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Data gathered from &#36;input&#36; vars, or supplied in bulk in form field'""><input iservice-id=""Subscription"" type=""text"" value="""" class=""form-control"" ng-model=""step.subscriptionsField""></step-input-6>
      </div></div>
    </div>
  </script>";

    private static string nameEncode = "MyAccountSubscriptions.Encode";
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        // For example, a field value of "x" encodes as the line $step(mysubscriptions)$, then the
        // subscriptionsField parameter, then $endstep$.
        encoded.AppendLine("$step(" + stepParam + ")$");

        EncodeParameter(encoded, "subscriptionsField", this.subscriptionsField);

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
        // This overload splits the encoded text into parallel lists, so names[i] and values[i]
        // describe the same parameter.
        Decode(encoded, names, values);

        for (int i = 0, iCount = names.Count; i < iCount; i++)
        {
          var paramName = names[i];
          var paramValue = values[i];

          // Unknown names are ignored, and a repeated name leaves the last value. If the name is
          // absent, the field keeps whatever value it already had.
          if (Compare.Comp(paramName, "subscriptionsField"))
            this.subscriptionsField = paramValue;
        }

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    private static string nameDecode = "MyAccountSubscriptions.Decode";


    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "My Account Subscriptions");
      try
      {
        var tenant = context.tenant;

        MyAccount.FormSubscription subSet = null;
        // The target contact comes from the My Account context, not from a contact ID field.
        if (!MyAccountVars.LoadSubscriptions(block, ref subSet, ierror, context))
          return false;

        // A user error reported during loading ends the step with true, so the caller can show the
        // message instead of treating it as a failure.
        if (ierror.HaveUserError())
          return true;
          
        // A missing set or a set without a contact is reported as a user error, since there is no
        // one to update.
        if (subSet == null || subSet.contact == null)
          return ierror.UserError(context, "No target contact found.");

        var results = block.MakeValue<StringTable<string>>("results");
        var inputs = block.MakeValue<StringTable<string>>("inputs");

        MyAccount.MyAccountSetSubscriptionsParameter subscriptions = null;
        // The field text, which may hold $input$ variables, is resolved against the block's inputs
        // and results into a subscription parameter object.
        if (!Forms.FormInputFinalizeObj(this.subscriptionsField, inputs, results, ref subscriptions, ierror, context))
          return false;

        // The field's values are merged into the loaded set rather than replacing it, then saved
        // in one call.
        if (!subSet.set.Merge(subscriptions, ierror, context))
          return false;

        // Nothing is saved unless the merge succeeds, so a failed merge leaves the stored
        // subscriptions unchanged.
        if (!subSet.contact.SetSubscriptions(subSet.set, ierror, context))
          return false;

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    private static string nameExecute = "MyAccountSubscriptions.Step";
 }
}
