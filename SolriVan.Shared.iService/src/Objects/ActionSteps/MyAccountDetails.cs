/*
 * Runs an action step that lets the calling agent update their own account properties and logins.
 * The nested wrapper class copies the single details expression to and from a step instance.
 * Encode and Decode write and read that one parameter between step markers. Execute does nothing
 * when there is no calling agent and refuses without the My Account right. Otherwise it resolves
 * the details, applies them to the agent through a My Account filter with the agent's own segment
 * membership, and then publishes the updated agent.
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
  public class MyAccountDetails : Base, IActionStep
  {
    public static ActionsActionMyAccountDetails wrapperType;
    /// <summary>
    /// Holds only the details expression; Validate copies it into a new step without checking it.
    /// </summary>
    public class ActionsActionMyAccountDetails
    {
      public string detailsField;

      private static string nameValidate;

      public bool Wrap(MyAccountDetails step, IError ierror, Context context)
      {
        this.detailsField = step.detailsField;

        return true;
      }

      public bool Validate(ModifyHelper helper, ref IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);

        try
        {
          MyAccountDetails step = new MyAccountDetails();

          step.detailsField = this.detailsField;

          createdStep = step;
          return true;
        }
        catch (Exception e) { return ierror.ExceptionError(context, e); }
      }
    }



    // Step Handling -------------------------------------------

    public string detailsField;


    // Encode/Decode -------------------------------------------

    public static string memberName = "myAccountDetails";
    public static string stepParam = "MyAccountDetails";

    /// <summary>
    /// Editor template whose single input binds to step.detailsField.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""myAccountDetails.html"">
    <div class=""row formstep box-bg-white action-step-mydetailsdetails"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>My Account Set Details</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Contact Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
      </div></div>
    </div>
  </script>";

    private static string nameEncode = "MyAccountDetails.Encode";
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        // Output has the form $step(MyAccountDetails)$, then the detailsField parameter, then
        // $endstep$.
        encoded.AppendLine("$step(" + stepParam + ")$");

        EncodeParameter(encoded, "detailsField", this.detailsField);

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
        Decode(encoded, names, values);

        for (int i = 0, iCount = names.Count; i < iCount; i++)
        {
          var paramName = names[i];
          var paramValue = values[i];

          // Only detailsField is read; any other decoded name is ignored, and a repeated name
          // keeps its last value.
          if (Compare.Comp(paramName, "detailsField"))
            this.detailsField = paramValue;
        }

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    private static string nameDecode = "MyAccountDetails.Decode";


    public bool Execute(Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Customer Info Set Details");
      try
      {
        // If a user error is already recorded, the step does nothing and returns true, leaving
        // that error for the caller.
        if (ierror.HaveUserError())
          return true;

        var results = block.MakeValue<StringTable<string>>("results");
        var inputs = block.MakeValue<StringTable<string>>("inputs");

        var callingAgent = block.GetLocal<Contact>("callingAgent");
        var accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");

        // This case is when "My Account" is accessed via a keyword instance
        if (callingAgent == null)
          return true;
          
        // Rights are checked in the form handler, but may be accessed via alternate means
        if (!accessRights.Has(context.tenant.accessRights.rightTabTopMyAccount.right))
          return ierror.UserError(context, "Access denied (Tab.Top.MyAccount)");

        Properties.CustomerInfoSetDetailsAdvancedParameter details = null;
        // Resolves the details expression against the block's inputs and results into the typed
        // parameter object.
        if (!Forms.FormInputFinalizeObj(this.detailsField, inputs, results, ref details, ierror, context))
          return false;

        // The agent's own segment memberships are collected and passed to SetProperties in the
        // accessible-segments position.
        var membership = new StringSet();
        if (!callingAgent.GetMembershipList(membership, ierror, context))
          return false;

        var filter = new Properties.FilterMyAccount(callingAgent);
        // The agent is passed as both the caller and the contact being changed, and logins are
        // passed only when setLogins is true.
        if (!ContactProperties.SetProperties(callingAgent, filter, membership, callingAgent, details.properties,
          (details.setLogins ? details.logins : null), ierror, context))
          return false;
        // The update is published only after SetProperties succeeds; a failure there returns
        // before publishing.
        if (!Agents.PublishUpdate(callingAgent, ierror, context))
          return false;

        return true;
      }
      catch (Exception e) { return ierror.ExceptionError(context, e); }
    }
    private static string nameExecute = "MyAccountDetails.Step";
  }
}
