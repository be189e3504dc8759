/*
 * Implements an action step that lets an agent with the admin-lists right create, modify or delete
 * an additional-detail list from a form block. Execute reads the list ID, the details and the mode
 * through the input names the step stores, then dispatches to ListsAdd, ListsModify or
 * ListsDelete. ListsAdd creates the list, saves its new ID under resultName and then hands off to
 * ListsModify to set its name and values. Each path checks access through ListCanModify and stops,
 * returning true, once a user error has been recorded. Encode and Decode write and read the four
 * settings, and the nested ActionsActionAdminLists class carries them to and from the editor form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolriVan;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class AdminLists : Base, Action.IActionStep
  {
    public static ActionsActionAdminLists wrapperType = null;
    /// <summary>
    /// Name of the form input that supplies the mode, not the mode itself; Execute looks it up
    /// through FormInputFinalize.
    /// </summary>
    public string mode;
    /// <summary>
    /// Input names, like mode, that Execute resolves to the list ID and to the details object.
    /// </summary>
    public string listIDField;
    public string detailsField;
    /// <summary>
    /// Key under which ListsAdd stores the ID of a newly created list in the block's results table.
    /// </summary>
    public string resultName;

    private static string nameEncode = "AdminLists.Encode";
    /// <summary>
    /// Appends one step block: the opening tag, the four settings through EncodeParameter, and the
    /// closing tag, in the form Decode reads back.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // The step tag is stepParam, the name the loader reads the step back by.
        encoded.AppendLine("$step(AdminLists)$");

        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "listIDField", listIDField);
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

    private static string nameDecode = "AdminLists.Decode";
    /// <summary>
    /// Assigns each decoded value to the field whose name matches its type. Unknown types are
    /// skipped, and a field missing from the text keeps its current value.
    /// </summary>
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> parameterTypes = new List<string>();
        List<string> parameters = new List<string>();
        Decode(encoded, parameterTypes, parameters);

        for (int i = 0, count = parameterTypes.Count; i < count; ++i)
        {
          string type = parameterTypes[i];
          string value = parameters[i];
          if (Compare.Comp(type, "mode"))
          {
            mode = value;
          }
          else if (Compare.Comp(type, "listIDField"))
          {
            listIDField = value;
          }
          else if (Compare.Comp(type, "detailsField"))
          {
            detailsField = value;
          }
          else if (Compare.Comp(type, "resultName"))
          {
            resultName = value;
          }
        }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameListCanModify = "AdminLists.Execute";
    public static bool ListCanModify(Contact callingAgent, AccessRights.Right.List accessRights, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameListCanModify);
      try
      {
        // Denies access when there is no calling agent, when the agent has no agent info, or when
        // the rights list lacks the tenant's admin-lists right; the user error is returned to the
        // caller as the result.
        if (callingAgent == null || callingAgent.agentInfo == null || !accessRights.Has(context.tenant.accessRights.rightTabAdminLists.right))
        {
          return ierror.UserError(context, "Access denied (Tab.Admin.AdditionalDetails).");
        }
        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameExecute = "AdminLists.Execute";
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "List Admin");
      try
      {
        // If an earlier step has already recorded a user error, nothing is done and the run counts
        // as handled.
        if (ierror.HaveUserError())
        {
          return true;
        }

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");

        string listID = null;
        if (!Forms.FormInputFinalize(this.listIDField, inputs, results, ref listID, ierror, context))
        {
          return false;
        }

        Lists.AdditionalDetailsGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj<Lists.AdditionalDetailsGetByIDResult>(this.detailsField, inputs, results, ref details, ierror, context))
        {
          return false;
        }
        // The details input may be absent, so null details, name and values are replaced with
        // empty ones and the name is trimmed before any mode uses them.
        details = String.NotNull(details);
        details.name = String.NotNull(details.name).Trim();
        details.values = String.NotNull(details.values);

        string mode = null;
        if (!Forms.FormInputFinalize(this.mode, inputs, results, ref mode, ierror, context))
        {
          return false;
        }

        // Only "new", "modify" and "delete" are accepted. For example, "new" creates the list and
        // then applies the details through ListsModify; any other text yields a user error.
        if (Compare.Comp(mode, "new"))
        {
          return ListsAdd(block, details, ierror, context);
        }
        else if (Compare.Comp(mode, "modify"))
        {
          return ListsModify(block, listID, details, ierror, context);
        }
        else if (Compare.Comp(mode, "delete"))
        {
          return ListsDelete(block, listID, ierror, context);
        }

        return ierror.UserError(context, "Invalid mode for list admin.");
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameListsAdd = "AdminLists.ListsAdd";
    public bool ListsAdd(FormMaker.Block block, Lists.AdditionalDetailsGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameListsAdd, "New");
      try
      {
        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        if (!ListCanModify(callingAgent, accessRights, ierror, context))
        {
          return false;
        }

        if (ierror.HaveUserError())
        {
          return true;
        }

        // The name is trimmed again here because ListsAdd is public and may be called directly
        // with untrimmed details; a blank name is rejected before anything is created.
        details.name = String.NotNull(details.name).Trim();
        if (CompareID.EmptyID(details.name))
        {
          return ierror.UserError(context, "Additional detail name can not be blank.");
        }

        // A null list ID is passed because the list does not exist yet, while ListsModify passes
        // the list's own ID.
        if (!Lists.ValidateUniqueness(details.name, null, ierror, context))
        {
          return false;
        }

        if (ierror.HaveUserError())
        {
          return true;
        }

        AdditionalDetail detailType = null;
        if (!context.tenant.lists.CreateAdditionalDetail(details.name, ref detailType, ierror, context))
        {
          return false;
        }

        // The new ID is saved before the details are applied, so it is already in the results even
        // if ListsModify later stops with a user error.
        if (!SaveResult(resultName, detailType.listID, results, ierror, context))
        {
          return false;
        }

        // Creation only sets the name; the values are added through the same path that handles
        // modification.
        return ListsModify(block, detailType.listID, details, ierror, context);
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameListsModify = "AdminLists.ListsModify";
    public bool ListsModify(FormMaker.Block block, string listID, Lists.AdditionalDetailsGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameListsModify, "Modify");
      try
      {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        if (!ListCanModify(callingAgent, accessRights, ierror, context))
        {
          return false;
        }

        // Each validator can record a user error and still return true, so these checks stop the
        // run without changes while leaving the error to be reported.
        if (ierror.HaveUserError())
        {
          return true;
        }

        AdditionalDetail detailType = null;
        if (!Lists.ValidateDetailID(listID, false, ref detailType, ierror, context))
        {
          return false;
        }

        if (ierror.HaveUserError())
        {
          return true;
        }

        if (!Lists.ValidateUniqueness(details.name, listID, ierror, context))
        {
          return false;
        }

        if (ierror.HaveUserError())
        {
          return true;
        }

        // The helper starts from the list's current values and calls these delegates for each
        // value to add or remove. Validate only works out the differences, and nothing changes
        // until Commit.
        ModifyIDList.AddItem AddValue = (value) => { return detailType.AddValue(value, ierror, context); };
        ModifyIDList.RemoveItem RemoveValue = (value) => { return detailType.RemoveValue(value, ierror, context); };
        ModifyIDList.Helper valueIDsHelper = new ModifyIDList.Helper("value", detailType.values, null, AddValue, RemoveValue);
        if (!valueIDsHelper.Validate(details.values, ierror, context))
        {
          return false;
        }

        if (ierror.HaveUserError())
        {
          return true;
        }

        // Standard lists are matched by their current stored name. The checks come after Validate
        // so that removeItemIDs is filled, and before Rename and Commit so that a rejected change
        // leaves the list untouched.
        foreach (Lists.Standard stdDetail in Lists.standardValues)
        {
          if (Compare.Comp(stdDetail.name, detailType.name))
          {
            if (!stdDetail.canModify)
            {
              return ierror.UserError(context, "Standard List '{0}' can not be modified.", stdDetail.name);
            }

            // A rename is refused only when the list's name flag forbids it. A standard list with
            // canModify true and canModifyName false accepts value changes but rejects a new name.
            if (!Compare.Comp(stdDetail.name, details.name) && !stdDetail.canModifyName)
            {
              return ierror.UserError(context, "Standard List '{0}' can not be renamed.", stdDetail.name);
            }

            foreach (Lists.Standard.Value stdValue in stdDetail.values)
            {
              if (!stdValue.canModify)
              {
                // Only values marked unmodifiable are guarded, and only against removal; adding
                // values to a standard list is still allowed.
                if (valueIDsHelper.removeItemIDs.Has(stdValue.value))
                {
                  return ierror.UserError(context, "Value '{0}' can not be removed.", stdValue.value);
                }
              }
            }
          }
        }

        // Rename is called only when the stored name differs from the requested one.
        if (detailType.name.CompareTo(details.name) != 0)
        {
          if (!detailType.Rename(details.name, ierror, context))
          {
            return false;
          }
        }

        if (!valueIDsHelper.Commit(ierror, context))
        {
          return false;
        }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    private static string nameListsDelete = "AdminLists.ListsDelete";
    public bool ListsDelete(FormMaker.Block block, string listID, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameListsDelete, "Delete");
      try
      {
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        if (!ListCanModify(block.GetLocal<Contact>("callingAgent"), accessRights, ierror, context))
        {
          return false;
        }

        if (ierror.HaveUserError())
        {
          return true;
        }

        AdditionalDetail detailType = null;
        if (!Lists.ValidateDetailID(listID, false, ref detailType, ierror, context))
        {
          return false;
        }

        if (ierror.HaveUserError())
        {
          return true;
        }

        // Any list whose name matches a standard list is refused, whatever its canModify flags
        // say.
        foreach (Lists.Standard stdDetail in Lists.standardValues)
        {
          if (Compare.Comp(stdDetail.name, detailType.name))
          {
            return ierror.UserError(context, "Standard List '{0}' can not be deleted.", stdDetail.name);
          }
        }

        if (!context.tenant.lists.Delete(detailType, ierror, context))
        {
          return false;
        }

        return true;
      }
      catch (Exception exception)
      {
        return ierror.ExceptionError(context, exception);
      }
    }

    /// <summary>
    /// memberName matches the template id adminLists.html, and stepParam matches the tag that
    /// Encode writes.
    /// </summary>
    public static string memberName = "adminLists";
    public static string stepParam = "AdminLists";
    /// <summary>
    /// The editor markup binds each input to the step field of the same name through ng-model, so
    /// these names have to stay in step with the wrapper fields below.
    /// </summary>
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminLists.html"">
    <div class=""row formstep box-bg-white action-step-admin-lists"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Lists</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'List ID'""><input iservice-id=""ListID"" type=""text"" value="""" class=""form-control"" ng-model=""step.listIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";

    /// <summary>
    /// Carries the step's four settings to and from the editor: Wrap copies them out of a step, and
    /// Validate builds a new step from them.
    /// </summary>
    public class ActionsActionAdminLists
    {
      public string mode;
      public string listIDField;
      public string detailsField;
      public string resultName;

      private static string nameValidate = "AdminLists.ActionsActionAdminLists.Execute";
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          // Null settings become empty strings and surrounding spaces are removed before they are
          // copied into the new step, which is handed back through createdStep.
          this.mode = String.NotNull(this.mode).Trim();
          this.listIDField = String.NotNull(this.listIDField).Trim();
          this.detailsField = String.NotNull(this.detailsField).Trim();
          this.resultName = String.NotNull(this.resultName).Trim();

          AdminLists newStep = new AdminLists();
          newStep.mode = this.mode;
          newStep.listIDField = this.listIDField;
          newStep.detailsField = this.detailsField;
          newStep.resultName = this.resultName;
          createdStep = newStep;

          return true;
        }
        catch (Exception exception)
        {
          return ierror.ExceptionError(context, exception);
        }
      }

      /// <summary>
      /// Copies the fields as they are, without trimming, and always succeeds.
      /// </summary>
      public bool Wrap(AdminLists step, IError ierror, Context context)
      {
        this.mode = step.mode;
        this.listIDField = step.listIDField;
        this.detailsField = step.detailsField;
        this.resultName = step.resultName;

        return true;
      }
    }
  }
}
