/*
 * Turns named background processes on or off for listed tenants, as an administrative workflow
 * action step. The step keeps one form expression that resolves to a JSON list of Item, which the
 * wrapper, Encode and Decode carry like the other steps. Execute requires a calling agent with the
 * admin-monitor right and opens a connection to the master database. It refreshes the master's
 * tenant list and, for each item, calls the stored procedure matching the process name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static SolriVan.Shared.iService.Objects.AccessRights;
using SolriVan;
using SolriVan.Shared.iService.Objects.ActionSteps;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  // PROCESSES

  public class Processes : Base, Action.IActionStep
  {
    public static ActionsActionProcesses wrapperType;
    public string itemsField;

    public static string memberName = "processes";
    public static string stepParam = "processes";
    /// <summary>
    /// Editor template with a single input bound to step.itemsField.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""processes.html"">
    <div class=""row formstep box-bg-white action-step-processes"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Processes</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Items'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.itemsField""></step-input-6>
      </div></div>
    </div>
  </script>";
    /// <summary>
    /// One request: which tenant, which process, and whether that process should run.
    /// </summary>
    public class Item
    {
      public string tenantID;
      public string processName;

      public bool enabled;
    }
    public class ActionsActionProcesses
    {
      public string itemsField;

      public bool Wrap (
        Processes step,
        IError ierror,
        Context context
      )
      {
        itemsField = step.itemsField;

        return true;
      }
      private static string nameValidate;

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
          // Null becomes empty and whitespace is trimmed before the expression is copied into the
          // new step.
          itemsField = SolriVan.String.NotNull (itemsField).Trim ();

          Processes step = new Processes();
          step.itemsField = itemsField;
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
        encoded.AppendLine("$step(processes)$");
        EncodeParameter(encoded, "itemsField", itemsField);
        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }
    private static string nameEncode;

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
          // Only itemsField is recognized here; any other name is ignored.
          if (Compare.Comp (name, "itemsField")) itemsField = value;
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

        bool haveAdminMonitorRight = accessRights.Has(context.tenant.accessRights.rightTabAdminMonitor.right);

        // Without a calling agent or the admin-monitor right, nothing is read or changed.
        if (callingAgent == null || !haveAdminMonitorRight)
        {
          return ierror.UserError (context, "Access denied (Tab.Admin.Monitor).");
        }

        List<Item> items = null;
        if (!Forms.FormInputFinalizeObj<List<Item>> (itemsField, inputs, results, ref items, ierror, context)) return false;

        Master iServiceTenantMaster = context.tenant.master;

        Shared.Database.Connection connection = null;
        // Updates go through the master connection rather than the current tenant's, so any tenant
        // in the master list can be targeted.
        if (!iServiceTenantMaster.GetConnection(ref connection, ierror, context)) return false;
        using (connection)
        {
          // Refreshing first lets the tenantsByID lookup below see the master's current tenant
          // list.
          if (!iServiceTenantMaster.CheckRefresh(connection, true, ierror, context)) return false;

          // Items run in order, one procedure call each. A failing item ends the loop, and changes
          // made for earlier items remain.
          foreach (Item item in items)
          {
            Tenant tenant = iServiceTenantMaster.tenantsByID.Get(item.tenantID);
            if (tenant == null) return ierror.UserError (context, "Invalid tenant ID: {0}", item.tenantID);

            // Example: {tenantID "A", processName "agentinactivity", enabled false} calls the
            // agent-inactivity procedure for tenant A with false and then moves to the next item.
            if (CompareID.SameID (item.processName, "agentinactivity"))
            {
              if (Database.Master.Procedures.iServiceTenantsProcessAgentInactivitySet.NoResult(connection, CompareID.StringID (tenant), item.enabled, ierror, context)) continue;
              return false;
            }

            if (CompareID.SameID (item.processName, "interactionPurge"))
            {
              if (Database.Master.Procedures.iServiceTenantsProcessInteractionPurgeSet.NoResult(connection, CompareID.StringID (tenant), item.enabled, ierror, context)) continue;
              return false;
            }

            // A name matching neither process stops the loop with a user error, leaving the items
            // after it unprocessed.
            return ierror.UserError (context, "Process name invalid: {0}", item.processName);
          }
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
