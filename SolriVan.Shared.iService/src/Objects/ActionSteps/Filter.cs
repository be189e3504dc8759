/*
 * Defines the action step that runs a stored filter against the block's interaction. Its only
 * setting, filterID, is written by Encode between a "$step(filter)$" marker and "$endstep$".
 * Decode reads it back through Base.Decode, and Execute resolves it against the tenant's filters
 * before running the filter. The nested wrapper class carries the same field for editing, and its
 * Validate builds a new step once the ID resolves to a filter.
 */
using System;
using System.Collections.Generic;
using Sample;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class Filter: Base, Action.IActionStep
  {
    public static Filter.ActionsActionFilter wrapperType;
    

    public string                   filterID;


    static string nameEncode = "Filter.Encode";

    public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);

      try
      {
        encoded.AppendLine("$step(filter)$");

        EncodeParameter(encoded, "filterID", filterID);

        encoded.AppendLine("$endstep$");
        
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }



    static string nameDecode = "Filter.Decode";
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        List<string>        names = new List<string>();
        List<string>        values = new List<string>();

        Base.Decode(encoded, names, values);

        int                 count = names.Count;

        for (int i = 0; i < count ; ++i)
        {
          string            name = names[i];
          string            value = values[i];

          // Names are matched with Comp. Unrecognised names are ignored, and if filterID appears
          // more than once the last value wins.
          if (name.Comp("filterID"))
          {
            filterID = value;
          }
        }

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    public static string memberName = "filter";
    /// <summary>
    /// stepParam matches the name inside the "$step(filter)$" marker that Encode writes.
    /// </summary>
    public static string stepParam = "filter";

    static string nameExecute = "Filter.Execute";
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Run Filter");

      try
      {
        SolriVan.Shared.iService.Objects.Filter filter = null;

        if (!context.tenant.filters.LookForFilter(filterID, ref filter, ierror, context))
        {
          return false;
        }

        if (filter == null)
        {
          return ierror.UserError(context, "Invalid filter ID: {0}", filterID);
        }

        // The interaction is read from the block's locals with a null key; when there is none, the
        // step succeeds without running the filter.
        Interaction interaction = block.GetLocal<Interaction>(null);

        if (interaction == null)
        {
          return true;
        }

        // RunFilter can report through changed whether it altered the interaction, but that flag
        // is not passed on; only RunFilter's boolean result is returned.
        bool    changed = false;

        return filter.RunFilter(interaction, block, descriptionCode, ref changed, ierror, context);
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    /// <summary>
    /// Angular template for the step editor; its select binds step.filterID to the id of the entry
    /// chosen from filters.list().
    /// </summary>
    public static string ngActionStepPartial =
@"
  <script type=""text/ng-template"" id=""filter.html"">
    <div class=""row formstep box-bg-white action-step-filter"" ng-controller=""ControllerStepFilter"">
      <div class=""col-md-12"">
        <h4>Run Filter</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Filter'""><select iservice-id=""Filter"" class=""form-control filter-list"" ng-model=""step.filterID"" ng-options=""filter.id as filter.option for filter in filters.list()""></select></step-input-6>
      </div></div>
    </div>
  </script>";




    // [wrapper types]

    public class ActionsActionFilter
    {
      public string                     filterID;
    
      public bool Wrap(Filter step, IError ierror, Context context)
      {
        filterID = step.filterID;
        return true;
      }

      static string nameValidate = "Filter.ActionsActionFilter.Validate";
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);

        try
        {
          // The ID goes through KeepNotNull and Trim before the lookup, so " f1 " is stored and
          // looked up as "f1".
          filterID = filterID.KeepNotNull().Trim();

          Filter step = new Filter {
                    filterID = filterID,
                  };

          SolriVan.Shared.iService.Objects.Filter filter = null;

          if (!context.tenant.filters.LookForFilter(filterID, ref filter, ierror, context))
          {
            return false;
          }

          if (filter == null)
          {
            return ierror.UserError(context, "Invalid filter ID: {0}", filterID);
          }

          // createdStep is set only after the filter is found, so a failed validation leaves the
          // caller's reference unchanged.
          createdStep = step;

          return true;
        }
        catch (Exception e)
        {
          return ierror.ExceptionError(context, e);
        }
      }
    }
  }
}
