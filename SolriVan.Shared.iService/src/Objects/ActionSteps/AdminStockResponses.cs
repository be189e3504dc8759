/*
 * Defines a form action step that creates, edits or deletes a stock response, selected at run time
 * by a mode of "new", "modify" or "delete". A stock response belongs either to one agent, through
 * contactID, or to a segment, through segmentID, and each operation checks the caller's rights
 * against that owner. Encode, Decode and the nested wrapper carry four configured fields, written
 * under a $step(AdminStockResponses)$ header. Execute resolves the inputs, normalizes the details
 * and looks up the existing stock response when an ID is given. It then dispatches to
 * StockResponsesAdd, StockResponsesModify or StockResponsesDelete.
 */
using System;
using System.Collections.Generic;
using SolriVan;
using SolriVan.Shared.Database;
using FormMaker = SolriVan.Shared.iService.Objects.FormMaker;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class AdminStockResponses: Base, Action.IActionStep
  {
    public string mode;
    /// <summary>
    /// Form input reference for an existing stock response ID. The modify and delete branches need
    /// it, and it is not passed to StockResponsesAdd.
    /// </summary>
    public string stockIDField;
    /// <summary>
    /// Form input reference that is finalized into a StockResponses.StockResponsesGetByIDResult
    /// carrying name, description, bodyHtml, contactID and segmentID.
    /// </summary>
    public string detailsField;
    /// <summary>
    /// Key for the new stock response's ID in the results table. StockResponsesAdd skips saving
    /// when this key is empty.
    /// </summary>
    public string resultName;

    /// <summary>
    /// Writes the four fields between the header line and the end line, under the same names that
    /// Decode looks for.
    /// </summary>
    public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(AdminStockResponses)$");
        EncodeParameter(encoded, "mode", mode);
        EncodeParameter(encoded, "stockIDField", stockIDField);
        EncodeParameter(encoded, "detailsField", detailsField);
        EncodeParameter(encoded, "resultName", resultName);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    /// <summary>
    /// Names not listed here are skipped, and a repeated name keeps its last value. Fields missing
    /// from the text keep their earlier values.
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
          if (Compare.Comp(parameter, "mode"))
          {
            mode = value;
            continue;
          }
          if (Compare.Comp(parameter, "stockIDField"))
          {
            stockIDField = value;
            continue;
          }
          if (Compare.Comp(parameter, "detailsField"))
          {
            detailsField = value;
            continue;
          }
          if (Compare.Comp(parameter, "resultName"))
          {
            resultName = value;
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

    public static ActionsActionAdminStockResponses wrapperType;
    public class ActionsActionAdminStockResponses
    {
      public string mode; //Optional (becomes null)
      public string stockIDField; //Optional (becomes null)
      public string detailsField; //Optional (becomes null)
      public string resultName; //Optional (becomes null)

      public bool Wrap(AdminStockResponses step, IError ierror, Context context)
      {
        mode = step.mode;
        stockIDField = step.stockIDField;
        detailsField = step.detailsField;
        resultName = step.resultName;
        return true;
      }

      static string nameValidate;
      /// <summary>
      /// Leaves the wrapper's fields trimmed and non-null, then returns a newly built step through
      /// createdStep.
      /// </summary>
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          mode = String.NotNull(mode).Trim();
          stockIDField = String.NotNull(stockIDField).Trim();
          detailsField = String.NotNull(detailsField).Trim();
          resultName = String.NotNull(resultName).Trim();
          AdminStockResponses createdActionStep = new AdminStockResponses();
          createdActionStep.mode = mode;
          createdActionStep.stockIDField = stockIDField;
          createdActionStep.detailsField = detailsField;
          createdActionStep.resultName = resultName;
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
    /// A user error that is already present makes the step return true without doing any work.
    /// Inputs are finalized in the order stock ID, details, mode, and any false result stops the
    /// step.
    /// </summary>
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Stock Response Admin");
      try
      {
        if (ierror.HaveUserError()) { return true; } //inputs OK

        Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
        Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");

        string stockID = null;
        if (!Forms.FormInputFinalize(stockIDField, inputs, results, ref stockID, ierror, context)) { return false; }
        StockResponses.StockResponsesGetByIDResult details = null;
        if (!Forms.FormInputFinalizeObj(detailsField, inputs, results, ref details, ierror, context)) { return false; }
        details = Sample.Pointer.KeepNotNull(details);
        details.name = String.NotNull(details.name).Trim();
        details.description = String.NotNull(details.description).Trim();
        details.bodyHtml = String.NotNull(details.bodyHtml).Trim();
        // Line endings are normalized to CRLF in two passes. Collapsing CRLF to LF first keeps
        // existing pairs from becoming CR CR LF; for example "a\r\nb\nc" becomes "a\nb\nc" and
        // then "a\r\nb\r\nc".
        details.bodyHtml = details.bodyHtml.Replace("\r\n", "\n").Replace("\n", "\r\n");
        details.contactID = String.TrimOrNull(details.contactID);
        details.segmentID = String.TrimOrNull(details.segmentID);
        StockResponse stock = null;
        // The lookup runs only for a non-empty ID. If stock is still null afterwards, the modify
        // and delete branches report an invalid ID, while "new" does not use it.
        if (CompareID.NotEmpty(stockID))
        {
          if (!context.tenant.stockResponses.LookForStockResponse(stockID, ref stock, ierror, context))
          {
            return false;
          }
        }
        string mode = null;
        if (!Forms.FormInputFinalize(this.mode, inputs, results, ref mode, ierror, context)) { return false; }
        if (Compare.Comp(mode, "new"))
        {
          return StockResponsesAdd(block, details, ierror, context);
        }
        else if (Compare.Comp(mode, "modify"))
        {
          if (stock == null)
          {
            return ierror.UserError(context, "Invalid stock response ID: {0}", stockID);
          }
          return StockResponsesModify(block, stock, details, ierror, context);
        }
        else if (Compare.Comp(mode, "delete"))
        {
          if (stock == null)
          {
            return ierror.UserError(context, "Invalid stock response ID: {0}", stockID);
          }
          return StockResponsesDelete(block, stock, ierror, context);
        }
        else
        {
          return ierror.UserError(context, "Invalid mode for stock response admin.");
        }
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    static string nameStockResponsesAdd; //link for de-obfuscation

    /// <summary>
    /// The owner comes from details: a non-empty contactID takes precedence over segmentID, and
    /// with neither the call fails. CreateStockResponse makes the record from the name and owner
    /// IDs, then Modify writes name, description and body. The new ID is saved only when resultName
    /// is not empty.
    /// </summary>
    public bool StockResponsesAdd(FormMaker.Block block, StockResponses.StockResponsesGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameStockResponsesAdd, "New");
      try
      {
        var results = block.MakeValue<Sample.StringTable<string>>("results");

        //Verify that the specified agent is allowed
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        if (details.name.Length < 1)
        {
          return ierror.UserError(context, "Stock response name can not be blank.");
        }
        // Creating for another agent, or with no calling agent, needs the Admin Agents right;
        // creating for yourself does not. The contact must then be found and pass Contact.IsAgent.
        // For example, caller C1 creating for C2 without that right gets the access denied error.
        if (CompareID.NotEmpty(details.contactID))
        {
          if (callingAgent == null || CompareID.DiffID(callingAgent.contactID, details.contactID))
          {
            if (!accessRights.Has(context.tenant.accessRights.rightTabAdminAgents.right))
            {
              return ierror.UserError(context, "Access denied to specified agent: {0}.", details.contactID);
            }
          }
          Contact contact = null;
          if (!context.tenant.contacts.LookForContact(details.contactID, ref contact, ierror, context))
          {
            return false;
          }
          bool isAgent = false;
          if (!Contact.IsAgent(contact, ref isAgent, ierror, context))
          {
            return false;
          }
          if (!isAgent)
          {
            return ierror.UserError(context, "Specified contact ID is not an agent.");
          }
        }
        else if (CompareID.NotEmpty(details.segmentID))
        {
          // A segment owner needs both the Admin Segments right and the segment's presence in the
          // block's accessibleSegmentIDs set.
          if (!accessRights.Has(context.tenant.accessRights.rightTabAdminSegments.right))
          {
            return ierror.UserError(context, "Access denied to segment.");
          }
          if (!accessibleSegmentIDs.Has(details.segmentID))
          {
            return ierror.UserError(context, "Access denied to segment.");
          }
        }
        else
        {
          return ierror.UserError(context, "Can't create stock response.");
        }
        StockResponse stockResponse = null;
        if (!context.tenant.stockResponses.CreateStockResponse(details.name, details.segmentID, details.contactID, ref stockResponse, ierror, context))
        {
          return false;
        }
        if (!stockResponse.Modify(details.name, details.description, details.bodyHtml, ierror, context))
        {
          return false;
        }
        if (CompareID.NotEmpty(resultName))
        {
          if (!Base.SaveResult(resultName, stockResponse.stockResponseID, results, ierror, context))
          {
            return false;
          }
        }
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }

    static string nameStockResponsesModify; //link for de-obfuscation

    /// <summary>
    /// Rights are checked against the owner stored on the existing stock response, not against
    /// details. Only name, description and bodyHtml are written, so an edit does not move a
    /// response to another agent or segment.
    /// </summary>
    public bool StockResponsesModify(FormMaker.Block block, StockResponse stock, StockResponses.StockResponsesGetByIDResult details, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameStockResponsesModify, "Modify");
      try
      {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        if (details.name.Length < 1)
        {
          return ierror.UserError(context, "Stock response name can not be blank.");
        }
        // Uses the same owner rule as creation. Editing another agent's response needs the Admin
        // Agents right, and a segment response needs the Admin Segments right plus an accessible
        // segment.
        if (CompareID.NotEmpty(stock.contactID))
        {
          if (callingAgent == null || CompareID.DiffID(callingAgent.contactID, stock.contactID))
          {
            if (!accessRights.Has(context.tenant.accessRights.rightTabAdminAgents.right))
            {
              return ierror.UserError(context, "Access denied to agent stock response.");
            }
          }
        }
        else if (CompareID.NotEmpty(stock.segmentID))
        {
          if (!accessRights.Has(context.tenant.accessRights.rightTabAdminSegments.right))
          {
            return ierror.UserError(context, "Access denied to segment stock response.");
          }
          if (!accessibleSegmentIDs.Has(stock.segmentID))
          {
            return ierror.UserError(context, "Access denied to segment stock response.");
          }
        }
        if (!stock.Modify(details.name, details.description, details.bodyHtml, ierror, context))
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

    static string nameStockResponsesDelete; //link for de-obfuscation

    /// <summary>
    /// Applies the same owner checks as StockResponsesModify to the stored response, then removes
    /// it through the tenant's stockResponses collection. Unlike edit and create, no name check
    /// runs here.
    /// </summary>
    public bool StockResponsesDelete(FormMaker.Block block, StockResponse stock, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameStockResponsesDelete, "Delete");
      try
      {
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        if (CompareID.NotEmpty(stock.contactID))
        {
          if (callingAgent == null || CompareID.DiffID(callingAgent.contactID, stock.contactID))
          {
            if (!accessRights.Has(context.tenant.accessRights.rightTabAdminAgents.right))
            {
              return ierror.UserError(context, "Access denied to agent stock response.");
            }
          }
        }
        else if (CompareID.NotEmpty(stock.segmentID))
        {
          if (!accessRights.Has(context.tenant.accessRights.rightTabAdminSegments.right))
          {
            return ierror.UserError(context, "Access denied to segment stock response.");
          }
          if (!accessibleSegmentIDs.Has(stock.segmentID))
          {
            return ierror.UserError(context, "Access denied to segment stock response.");
          }
        }
        if (!context.tenant.stockResponses.Delete(stock, ierror, context))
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
    /// memberName matches the template id "adminStockResponses.html" without its extension, and the
    /// template's ng-model names match the wrapper's fields. Keep them matching when renaming.
    /// </summary>
    public static string memberName = "adminStockResponses";
    public static string stepParam = "AdminStockResponses";
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""adminStockResponses.html"">
    <div class=""row formstep box-bg-white action-step-admin-stockresponses"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Admin Stock Response</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Mode'""><input iservice-id=""Mode"" type=""text"" value="""" class=""form-control"" ng-model=""step.mode""></step-input-6>
        <step-input-6 label=""'Stock Response ID'""><input iservice-id=""WebsiteID"" type=""text"" value="""" class=""form-control"" ng-model=""step.stockIDField""></step-input-6>
        <step-input-6 label=""'Details'""><input iservice-id=""Details"" type=""text"" value="""" class=""form-control"" ng-model=""step.detailsField""></step-input-6>
        <step-input-6 label=""'Result Name'""><input iservice-id=""Result"" type=""text"" value="""" class=""form-control"" ng-model=""step.resultName"">  *Can be referenced in other steps as &#36;result -id'name'&#36;</step-input-6>
      </div></div>
    </div>
  </script>";
  }
}
