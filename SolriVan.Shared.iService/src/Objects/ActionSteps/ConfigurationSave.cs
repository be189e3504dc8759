/*
 * Saves named configuration entries as a workflow action step, each entry being JSON text for an
 * application and optionally a website. The step keeps two form expressions. The nested wrapper
 * copies them to and from the step editor, Encode and Decode turn them into a marked text block
 * and back, and Execute resolves them against the form inputs at run time. Execute checks every
 * item before saving any. It then writes either to another tenant's database, which only the
 * backend application may do and only with extra rights, or to the current tenant's connection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;
using static SolriVan.Shared.iService.Objects.AccessRights;
using SolriVan;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  // CONFIGURATION SAVE

  public class ConfigurationSave : Base, Action.IActionStep
  {
    public static ActionsActionConfigurationSave wrapperType;
    /// <summary>
    /// Form expression that must resolve to a JSON list of Item when Execute runs; applicationField
    /// resolves to the application name the same way.
    /// </summary>
    public string itemsField;
    public string applicationField;

    public static string memberName = "configurationSave";
    /// <summary>
    /// Matches the opening marker Encode writes, "$step(configurationsave)$".
    /// </summary>
    public static string stepParam = "configurationsave";
    /// <summary>
    /// Angular template for the step editor. Its id is memberName plus ".html", and its two inputs
    /// bind to step.itemsField and step.applicationField, the same names the wrapper class exposes.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""configurationSave.html"">
    <div class=""row formstep box-bg-white action-step-configuration-save"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Configuration Save</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Items'""><input iservice-id=""Items"" type=""text"" value="""" class=""form-control"" ng-model=""step.itemsField""></step-input-6>
        <step-input-6 label=""'Application'""><input iservice-id=""Application"" type=""text"" value="""" class=""form-control"" ng-model=""step.applicationField""></step-input-6>
      </div></div>
    </div>
  </script>";
    public class Item
    {
      public string name;
      public string websiteID;
      /// <summary>
      /// Raw JSON text; Execute only checks that it parses and then saves it unchanged.
      /// </summary>
      public string data;
    }
    public class ActionsActionConfigurationSave
    {
      public string itemsField;
      public string applicationField;

      /// <summary>
      /// Copies the step's expressions into the wrapper for editing; Validate goes the other way.
      /// </summary>
      public bool Wrap (
        ConfigurationSave step,
        IError ierror,
        Context context
      )
      {
        itemsField = step.itemsField;
        applicationField = step.applicationField;

        return true;
      }
      private static string nameValidate;

      /// <summary>
      /// Builds a fresh step from the edited wrapper and returns it through createdStep. Only
      /// itemsField is normalized (null becomes empty, whitespace is trimmed), while
      /// applicationField passes through as entered.
      /// </summary>
      public bool Validate(
        Action.ModifyHelper helper,
        ref Action.IActionStep createdStep,
        IError ierror,
        Shared.Context caller
      )
      {
        Shared.Context context = new SolriVan.Shared.Context(caller, ref nameValidate);
        try
        {
          itemsField = SolriVan.String.NotNull (itemsField).Trim ();

          ConfigurationSave step = new ConfigurationSave();
          step.itemsField = itemsField;
          step.applicationField = applicationField;

          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError (context, e);
        }
      }
    }

    public bool Encode(StringBuilder encoded, IError ierror, Shared.Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(configurationsave)$");
        EncodeParameter(encoded, "itemsField", itemsField);
        EncodeParameter(encoded, "applicationField", applicationField);
        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    private static string nameEncode;

    /// <summary>
    /// The base Decode splits the block into parallel name and value lists, and matching names are
    /// assigned here. Unknown names are ignored, and a repeated name keeps its last value.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Shared.Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> parameterNames = new List<string>();
        List<string> parameterValues = new List<string>();
        Decode (encoded, parameterNames, parameterValues);

        int parameterCount = parameterNames.Count;
        for (int i = 0; i < parameterCount; ++i)
        {
          string name = parameterNames[i];
          string value = parameterValues[i];
          if (Compare.Comp (name, "itemsField")) itemsField = value;
          if (Compare.Comp (name, "applicationField")) applicationField = value;
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    private static string nameDecode;

    public bool Execute(SolriVan.Shared.iService.Objects.FormMaker.Block arguments, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Configuration Save");
      try
      {
        StringTable<string> results = arguments.MakeValue<StringTable<string>> ("results");
        StringTable<string> inputs = arguments.MakeValue<StringTable<string>> ("inputs");
        StringSet accessibleSegmentIDs = arguments.MakeValue<StringSet> ("accessibleSegmentIDs");
        Right.List accessRights = arguments.MakeValue<Right.List> ("accessRights");
        Contact callingAgent = arguments.GetLocal<Contact>("callingAgent");

        bool haveTopAdminToolsRight = accessRights.Has(context.tenant.accessRights.rightTabTopAdminTools.right);

        // Both a calling agent and the top admin-tools right are required before any input is read
        // or anything is saved.
        if (callingAgent == null || !haveTopAdminToolsRight)
        {
          return ierror.UserError (context, "Access denied (Tab.Top.AdminTools).");
        }

        List<Item> items = null;
        if (!Forms.FormInputFinalizeObj<List<Item>> (itemsField, inputs, results, ref items, ierror, context)) return false;

        string application = null;
        if (!Forms.FormInputFinalize(applicationField, inputs, results, ref application, ierror, context)) return false;
        if (CompareID.EmptyID (application)) return ierror.UserError (context, "Configuration application can not be blank.");

        // TENANT ID NEXT

        string tenantID = null;
        // The tenant ID comes from the form input with id tenantID rather than from a step field;
        // after trimming, a blank value becomes null.
        if (!Forms.FormInputFinalize("$form -id'tenantID'$", inputs, results, ref tenantID, ierror, context)) return false;
        tenantID = SolriVan.String.TrimOrNull (tenantID);

        // This loop only normalizes and validates, so one bad item stops the whole batch before
        // any entry is written.
        foreach (Item item in items)
        {
          item.name = SolriVan.String.NotNull (item.name).Trim ();
          // A blank website ID becomes null, meaning the entry applies to the application as a
          // whole.
          item.websiteID = SolriVan.String.TrimOrNull (item.websiteID);

          if (CompareID.EmptyID (item.name)) return ierror.UserError (context, "Configuration name can not be blank.");

          Website website = null;
          if (item.websiteID != null)
          {
            // Backend entries cannot target a website, which is why the cross-tenant save below
            // passes null for the website.
            if (CompareID.SameID (application, "backend")) return ierror.UserError (context, "Website must be null for backend application.");
            if (!context.tenant.websites.LookForWebsite(item.websiteID, ref website, ierror, context)) return false;
            if (website == null) return ierror.UserError (context, "Invalid website ID: {0}", item.websiteID);
          }

          try
          {
            // Deserializing into object is only a parse check. The result is discarded, and any
            // parse exception becomes the user error below.
            object test = (new JavaScriptSerializer ()).Deserialize<object> (item.data);
          }
          catch
          {
            return ierror.UserError (context, "Invalid JSON object.");
          }
        }

        // SPECIAL CASE SAVING CROSS TENANT

        if (CompareID.SameID (application, "backend"))
        {
          if (!accessRights.Has(context.tenant.accessRights.rightTabAdminMonitor.right)) return ierror.UserError (context, "Access denied (Tab.Admin.Monitor).");
          // Cross-tenant path. Example: with application "backend", tenantID "T2" and current
          // tenant "T1", both monitor rights are needed. Every item is then written to T2's own
          // connection and the method returns without touching T1.
          if (CompareID.NotEmpty (tenantID) && CompareID.DiffID (tenantID, context.tenant.tenantID))
          {
            if (!accessRights.Has(context.tenant.accessRights.rightTabAdminMonitorAll.right)) return ierror.UserError (context, "Access denied (Tab.Admin.Monitor.All");
            Tenant tenant = context.tenant.master.tenantsByID.Get(tenantID);
            if (tenant == null) return ierror.UserError (context, "Invalid tenantID specified: {0}", tenantID);
            Shared.Database.Connection connection = null;
            if (!tenant.GetConnection(ref connection, ierror, context)) return false;
            using (connection)
            {
              foreach (Item item in items)
              {
                if (!Database.Procedures.iServiceConfigurationSave.NoResult(connection, item.name, null, application, item.data, ierror, context)) return false;
              }
            }
            return true;
          }
        }
        // Reached by backend saves for the current tenant and by every other application. A tenant
        // ID naming another tenant is refused here, because only the backend path above may cross
        // tenants. An empty tenant ID, or the current tenant's own ID, passes.
        if (CompareID.NotEmpty (tenantID) && CompareID.DiffID (tenantID, context.tenant.tenantID)) return ierror.UserError (context, "TenantID can not be specified.");

        // DO SAVE ON SAME TENANT

        foreach (Item item in items)
        {
          // Items are saved one at a time. If one fails, nothing here rolls back the items already
          // saved.
          if (!Database.Procedures.iServiceConfigurationSave.NoResult(context.connection, item.name, CompareID.StringID (item.websiteID), application, item.data, ierror, context)) return false;
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    private static string nameExecute;
  }
}
