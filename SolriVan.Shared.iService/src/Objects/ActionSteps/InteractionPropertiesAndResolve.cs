/*
 * Defines three workflow action steps that work on interactions. One sets a single interaction
 * property or adds to a multi-valued one. One applies message and case property sets to an
 * interaction chosen through form inputs, after an access check. One moves interactions to the
 * resolved status. Each step writes itself between "$step(name)$" and "$endstep$" markers with
 * Encode, reads itself back with Decode, and runs through Execute against a FormMaker Block that
 * supplies the calling agent and the targets; a nested wrapper class builds a fresh step from
 * edited fields, and an AngularJS template string drives its editor.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
using SolriVan;

using Sample;
using Regex = System.Text.RegularExpressions.Regex;
using SolriVan.Shared.iService.Objects.FormMaker;
using SolriVan.Shared.iService.Database;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  /// <summary>
  /// Sets one interaction property, named by propertyID, on the interaction or search rows found in
  /// the block's locals. The value and description may be literal text or a /exprmatch reference
  /// into a regex match stored in the block. With doAdd set, the value is added to a multi-valued
  /// property instead of replacing it.
  /// </summary>
  public class InteractionPropertySet : Base, Action.IActionStep
  {
    public static ActionsActionInteractionPropertySet wrapperType;
    /// <summary>
    /// memberName equals the id of the template in ngActionStepPartial without ".html", and
    /// stepParam equals the name inside the $step(...)$ marker that Encode writes.
    /// </summary>
    public static string memberName = "interactionPropertySet";
    public static string stepParam = "interactionpropertyset";
    public string propertyID;
    public string value;
    public string description;
    public bool doAdd;
    /// <summary>
    /// Writes the start marker, the three string parameters through EncodeParameter, doAdd as a raw
    /// line of "doAdd:True" or "doAdd:False", and then the end marker. Decode must recognize the
    /// same names for a round trip to restore the step.
    /// </summary>
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(interactionpropertyset)$");
        EncodeParameter(encoded, "propertyID", propertyID);
        EncodeParameter(encoded, "value", value);
        EncodeParameter(encoded, "description", description);
        encoded.AppendFormat("doAdd:{0}\r\n", doAdd);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        var names = new List<string>();
        var values = new List<string>();
        // Base.Decode fills names and values as parallel lists, so index i pairs a name with its
        // value. Names not matched below are ignored, and fields absent from the text keep their
        // current values.
        Base.Decode(encoded, names, values);
        for(int i = 0, end = names.Count; i < end; ++i)
        {
          string name = names[i];
          string value = values[i];

          if(Compare.Comp(name, "propertyID"))
          {
            this.propertyID = value;
          }
          else if(Compare.Comp(name, "value"))
          {
            this.value = value;
          }
          else if(Compare.Comp(name, "description"))
          {
            this.description = value;
          }
          else if(Compare.Comp(name, "doAdd"))
          {
            // doAdd goes through FormSubmitter.IsChecked, while Encode wrote it with bool
            // formatting as True or False.
            this.doAdd = Sample.FormSubmitter.IsChecked(value);
          }
        }
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }

    public bool Execute(SolriVan.Shared.iService.Objects.FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Set Interaction Property");
      try
      {
        // The calling agent, an optional list of search rows and an optional single interaction
        // all come from the block's locals. Either target may be null. When both are present, both
        // are updated, the list first.
        Contact agent = block.GetLocal<Contact>("callingAgent");
        InteractionSearch.Row.List interactions = block.GetLocal<InteractionSearch.Row.List>();
        Interaction interaction = block.GetLocal<Interaction>();
        InteractionPropertyDefinition property = null;
        // Resolves propertyID to its definition. A false return is a hard failure, while a user
        // error recorded during the lookup ends the step with true and changes nothing.
        if(!Base.GetInteractionPropertyID(this.propertyID, ref property, ierror, context))
        {
          return false;
        }
        if(ierror.HaveUserError())
        {
          return true;
        }
        // value and description start as the stored text; GetValue replaces each one only when it
        // holds a /exprmatch command.
        string value = this.value;
        string description = this.description;

        if(!GetValue(block, this.value, ref value, ierror, context))
        {
          return false;
        }

        if(!GetValue(block, this.description, ref description, ierror, context))
        {
          return false;
        }
        // Typed parsing: for each type flag the property reports, the value must parse, or the
        // step returns true without writing anything. A bad value is therefore skipped, not
        // reported; for example, an integer property given "12a" ends at the integer check with no
        // update.
        DateTime? date = null;
        if(property.IsDate())
        {
          DateTime outDate;
          // Date properties accept anything DateTime.TryParse understands in the current culture,
          // then fall back to the MMM-DD-YY form, so "Mar-05-24" yields 5 March 2024.
          if(DateTime.TryParse(value, out outDate) || DateMMMDDYY.TryParse(value, ref outDate))
          {
            date = outDate;
          }
          else
          {
            return true;
          }
        }
        DateTime? datetime = null;
        if(property.IsDatetime())
        {
          DateTime outDatetime;
          // Date-time properties have no MMM-DD-YY fallback, so only DateTime.TryParse decides.
          if(DateTime.TryParse(value, out outDatetime))
          {
            datetime = outDatetime;
          }
          else
          {
            return true;
          }
        }
        int? integer = null;
        if(property.IsInteger())
        {
          int outInt;
          if(!int.TryParse(value, out outInt))
          {
            return true;
          }
          integer = outInt;
        }
        Decimal? number = null;
        if(property.IsNumber())
        {
          Decimal outDecimal;
          if(!Decimal.TryParse(value, out outDecimal))
          {
            return true;
          }
          number = outDecimal;
        }

        // The raw string is kept alongside whichever typed value was parsed; the typed slots for
        // the other types stay null.
        Properties.PropertyValue newValue = new Properties.PropertyValue(description, value, date, datetime, integer, number);

        // Properties without descriptions get a null description, whatever the step supplied.
        if(!property.hasDescriptions)
        {
          newValue.description = null;
        }

        // An empty value has two outcomes. With doAdd there is nothing to add, so the step ends.
        // Without doAdd, newValue becomes null, and DoInteraction then writes the property with an
        // empty value list.
        if(CompareID.EmptyID(newValue.value))
        {
          if(this.doAdd)
          {
            return true;
          }
          else
          {
            newValue = null;
          }
        }

        if(interactions != null && !DoInteractions(property, interactions, newValue, agent, ierror, context))
        {
          return false;
        }
        if(interaction != null && !DoInteraction(property, interaction, newValue, agent, ierror, context))
        {
          return false;
        }
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }

    private static string nameEncode = "Encode";
    private static string nameDecode = "Decode";
    private static string nameExecute = "Execute";
    
    private static string nameGetValue = "GetValue";
    private bool GetValue(SolriVan.Shared.iService.Objects.FormMaker.Block block, string defValue, ref string value, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameGetValue);
      try
      {
        // A null stored value stays null and is passed on as is.
        if(value == null)
        {
          return true;
        }

        // Only a whole-string match of "/exprmatch name" counts as a command. Any other text is
        // taken from defValue, which Execute passes as the same stored text.
        Match m = commandExprMatch.Match(value);
        if(m.Success)
        {
          // k is the group reference written after the command; from here on, m holds the regex
          // match stored in the block's locals.
          string k = m.Groups[1].Value;
          m = block.GetLocal<Match>();
          // The named group is tried first. If it did not succeed, a numeric k within the group
          // count selects a group by index, and anything else yields an empty string. Example:
          // "/exprmatch order" against a stored match whose group order captured "1234" sets value
          // to "1234".
          if(m.Groups[k].Success)
          {
            value = m.Groups[k].Value;
          }
          else
          {
            int ik;
            if(Int32.TryParse(k, out ik) && m != null && m.Groups.Count > ik)
            {
              value = m.Groups[ik].Value;
            }
            else
            {
              value = "";
            }
          }
        }
        else
        {
          value = defValue;
        }

        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }
    /// <summary>
    /// Case-insensitive and anchored at both ends, with optional spaces around the reference; \w*
    /// also allows an empty reference.
    /// </summary>
    static Regex commandExprMatch = new Regex(@"^/exprmatch\s*(\w*)\s*$", RegexOptions.IgnoreCase);

    private static string nameDoInteractions = "DoInteractions";
    private bool DoInteractions(InteractionPropertyDefinition property, InteractionSearch.Row.List interactions, Properties.PropertyValue newValue, Contact agent, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDoInteractions);
      try
      {
        // Each row's interactionID is looked up through the tenant's interaction cache and updated
        // in turn. The first failure stops the loop, and rows already processed stay changed.
        foreach(InteractionSearch.Row row in interactions.Values)
        {
          Interaction interaction = null;
          if(!context.tenant.interactions.LookForInteraction(row.interactionID, ref interaction, ierror, context))
          {
            return false;
          }
          if(!DoInteraction(property, interaction, newValue, agent, ierror, context))
          {
            return false;
          }
        }
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }
    
    private static string nameDoInteraction = "DoInteraction";
    private bool DoInteraction(InteractionPropertyDefinition definition, Interaction interaction, Properties.PropertyValue newValue, Contact agent, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDoInteraction, "Interaction " + interaction.interactionID);
      try
      {
        // Refreshes the cached interaction before its thread or properties are read.
        if(!context.connection.CheckRefresh(ierror, context, new SolriVan.Shared.Database.CachedData[] {interaction}))
        {
          return false;
        }

        List<Properties.PropertyValue> addValues = new List<Properties.PropertyValue>();

        // Adding applies only to properties that allow multiple values. For any other property, or
        // when doAdd is false, the write below replaces the whole property with just newValue.
        if(doAdd && definition.allowMultiple)
        {
          Properties.PropertyValue[] allValues;
          // Case properties live on the interaction's case, found by threadID. When no case is
          // found, nothing is done for this interaction and true is returned.
          if(definition.IsCase())
          {
            InteractionCase ccase = null;
            if(!context.tenant.cases.LookForCase(interaction.threadID, ref ccase, ierror, context))
            {
              return false;
            }
            if(ccase == null)
            {
              return true;
            }
            allValues = ccase.GetValueItems(definition);
          }
          else
          {
            if(!context.connection.CheckRefresh(ierror, context, new SolriVan.Shared.Database.CachedData[] {interaction.properties}))
            {
              return false;
            }
            allValues = interaction.properties.GetValueItems(definition);
          }
          // Existing values are copied into addValues so that the replacement keeps them. If one
          // already compares equal to newValue, the method returns true without writing, so a
          // duplicate is never added.
          foreach(Properties.PropertyValue value in allValues)
          {
            addValues.Add(value);
            if(value.CompareTo(newValue) == 0)
            {
              return true;
            }
          }
        }
        if(newValue != null)
        {
          addValues.Add(newValue);
        }

        // The write replaces the property's whole value list. When adding, that list is the
        // existing values plus newValue; otherwise it is just newValue, or empty when newValue is
        // null.
        Properties.SetProperty replace = new Properties.SetProperty
        {
          propertyID = definition.propertyID,
          values = addValues
        };
        List<Properties.SetProperty> elements = new List<Properties.SetProperty>() { replace };

        // The case is looked up again here because the earlier lookup ran only on the adding path.
        if(definition.IsCase())
        {
          InteractionCase ccase = null;
          if(!context.tenant.cases.LookForCase(interaction.threadID, ref ccase, ierror, context))
          {
            return false;
          }
          if(ccase == null)
          {
            return true;
          }
          if(!ccase.SetThreadProperties(elements, agent, ierror, context))
          {
            return false;
          }
        }
        else
        {
          if(!InteractionProperties.SetMessageProperties(interaction, elements, true, agent, ierror, context))
          {
            return false;
          }
        }

        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }

    private static string nameValidate = "Validate";
    /// <summary>
    /// Editable form of the step. Wrap copies a step's fields out, and Validate normalizes the
    /// edited fields, checks that the property resolves and builds a new step.
    /// </summary>
    public class ActionsActionInteractionPropertySet
    {
      public string propertyID;
      public string value;
      public string description;
      public bool doAdd;

      public bool Wrap(InteractionPropertySet step, IError ierror, Context context)
      {
        this.propertyID = step.propertyID;
        this.doAdd = step.doAdd;
        this.value = step.value;
        this.description = step.description;
        return true;
      }
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate, "Interaction Property Set");
        try
        {
          // propertyID is made non-null through KeepNotNull before trimming, while description and
          // value pass through TrimOrNull.
          this.propertyID = Pointer.KeepNotNull(this.propertyID).Trim();
          this.description = Pointer.TrimOrNull(this.description);
          this.value = Pointer.TrimOrNull(this.value);

          var step = new InteractionPropertySet();
          InteractionPropertyDefinition property = null;
          if(!Base.GetInteractionPropertyID(this.propertyID, ref property, ierror, context))
          {
            return false;
          }
          // A user error from the property lookup returns true with createdStep unchanged, so
          // callers must check the error before using it.
          if(ierror.HaveUserError())
          {
            return true;
          }
          step.propertyID = this.propertyID;
          step.doAdd = doAdd;
          step.value = this.value;
          step.description = this.description;
          createdStep = step;
          return true;
        }
        catch(Exception exec)
        {
          return ierror.ExceptionError(context, exec);
        }
      }
    }
    /// <summary>
    /// AngularJS editor template. Its ng-model bindings use the same field names as the wrapper,
    /// and the property dropdown takes its options from intProperties.list().
    /// </summary>
    static public string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""interactionPropertySet.html"">
    <div class=""row formstep box-bg-white action-step-interactionpropertyset"" ng-controller=""ControllerStepInteractionPropertySet"">
      <div class=""col-md-12"">
        <h4>Set Interaction Property</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Property'""><select iservice-id=""Property"" class=""form-control property-list"" ng-model=""step.propertyID"" ng-options=""property.id as property.option for property in intProperties.list()""></select></step-input-6>
        <step-input-6 label=""'Value'""><input iservice-id=""Value"" type=""text"" value="""" class=""form-control"" ng-model=""step.value""></step-input-6>
        <step-input-6 label=""'Description'""><input iservice-id=""Description"" type=""text"" value="""" class=""form-control"" ng-model=""step.description""></step-input-6>
        <step-input-6 label=""'Add To Multivalue Property'""><input iservice-id=""DoAdd"" type=""checkbox"" class=""form-control flat-red"" ng-model=""step.doAdd""></step-input-6>
      </div></div>
    </div>
  </script>";
    public class DateMMMDDYY
    {
      /// <summary>
      /// Unanchored and case-insensitive, so the pattern is found anywhere in the text; the day and
      /// the year must each be exactly two digits.
      /// </summary>
      public static Regex dateMMMDDYY = new Regex(@"(?<m>Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)-(?<d>\d\d)-(?<y>\d\d)", RegexOptions.IgnoreCase);
      public static bool TryParse(string value, ref DateTime date)
      {
        try
        {
          Match m = dateMMMDDYY.Match(value);
          if(m.Success)
          {
            // The month name is changed to a leading capital so that "mar" and "MAR" both compare
            // as "Mar". Because the regex allows only the twelve names, the final 12 is reached
            // only by "Dec".
            string leftmonth = m.Groups["m"].Value.Substring(0, 1).ToUpperInvariant() + m.Groups["m"].Value.Substring(1).ToLowerInvariant();
            int month = (
                leftmonth.CompareTo("Jan") == 0 ? 1 :
                leftmonth.CompareTo("Feb") == 0 ? 2 :
                leftmonth.CompareTo("Mar") == 0 ? 3 :
                leftmonth.CompareTo("Apr") == 0 ? 4 :
                leftmonth.CompareTo("May") == 0 ? 5 :
                leftmonth.CompareTo("Jun") == 0 ? 6 :
                leftmonth.CompareTo("Jul") == 0 ? 7 :
                leftmonth.CompareTo("Aug") == 0 ? 8 :
                leftmonth.CompareTo("Sep") == 0 ? 9 :
                leftmonth.CompareTo("Oct") == 0 ? 10 :
                leftmonth.CompareTo("Nov") == 0 ? 11 :
                12);
            string leftday = m.Groups["d"].Value;
            int day = 0;
            if(!int.TryParse(leftday, out day))
            {
              return false;
            }
            string leftyear = m.Groups["y"].Value;
            int year = 0;
            if(!int.TryParse(leftyear, out year))
            {
              return false;
            }
            // The year group is always two digits, so this windowing always applies: 31 to 99
            // become 1931 to 1999, and 00 to 30 become 2000 to 2030.
            if(year <= 99 && year > 30)
            {
              year += 1900;
            }
            else if(year <= 99)
            {
              year += 2000;
            }
            // An impossible date such as Feb-30-24 makes the constructor throw, and the catch
            // turns that into false; a null input ends the same way through Regex.Match.
            DateTime dateValue = new DateTime(year, month, day);
            date = dateValue;
            return true;
          }
          return false;
        }
        catch
        {
          return false;
        }
      }
    }
  }

  /// <summary>
  /// Applies message-level and case-level property sets, parsed from form inputs, to one
  /// interaction picked by interactionID. The calling agent must hold the modify-history right or
  /// be the interaction's customer.
  /// </summary>
  public class InteractionHistoryProperties : Base, Action.IActionStep
  {
    public static ActionsActionInteractionHistoryProperties wrapperType;
    public static string memberName = "interactionHistoryProperties";
    public static string stepParam = "interactionhistoryproperties";
    public string interactionID;
    public string propertyValue;
    public string caseValue;
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(interactionhistoryproperties)$");
        EncodeParameter(encoded, "interactionID", interactionID);
        EncodeParameter(encoded, "propertyValue", propertyValue);
        EncodeParameter(encoded, "caseValue", caseValue);
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        var names = new List<string>();
        var values = new List<string>();
        // Same parallel-list decoding as the property step: unknown names are ignored, and absent
        // fields keep their values.
        Base.Decode(encoded, names, values);
        for(int i = 0, end = names.Count; i < end; ++i)
        {
          string name = names[i];
          string value = values[i];

          if(Compare.Comp(name, "interactionID"))
          {
            this.interactionID = value;
          }
          else if(Compare.Comp(name, "propertyValue"))
          {
            this.propertyValue = value;
          }
          else if(Compare.Comp(name, "caseValue"))
          {
            this.caseValue = value;
          }
        }
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }

    private static string nameEncode = "Encode";
    private static string nameDecode = "Decode";
    private static string nameExecute = "Execute";
    public bool Execute(SolriVan.Shared.iService.Objects.FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "History Set Property");
      try
      {
        Tenant tenant = context.tenant;
        // The form inputs and results feed the Forms helpers below, which resolve the interaction
        // and turn propertyValue and caseValue into property sets.
        StringTable<string> results = block.MakeValue<StringTable<string>>("results");
        StringTable<string> inputs = block.MakeValue<StringTable<string>>("inputs");
        Contact agent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        StringSet accessibleSegmentIDs = block.MakeValue<StringSet>("accessibleSegmentIDs");

        if(ierror.HaveUserError())
        {
          return true;
        }

        Interaction interaction = null;
        // A user error from resolving the interaction ends the step with true before any access
        // check.
        if(!Forms.FormInputInteraction(this.interactionID, false, inputs, results, ref interaction, ierror, context))
        {
          return false;
        }
        if(ierror.HaveUserError())
        {
          return true;
        }

        // The tenant's access-rights cache is refreshed so the modify-history right compared below
        // is current.
        if(!context.connection.CheckRefresh(ierror, context, new SolriVan.Shared.Database.CachedData[] {tenant.accessRights}))
        {
          return false;
        }
        bool isRight = accessRights.Has(tenant.accessRights.rightTabCustomerInfoModifyHistory.right);
        bool isCustomer = interaction.Customer == agent;
        if(!isRight && !isCustomer)
        {
          return ierror.UserError(context, "Access denied (Tab.CustomerInfo.ModifyHistory).");
        }

        List<Properties.SetProperty> propertySets = null;
        if(!Forms.FormInputFinalizeObj<List<Properties.SetProperty>>(this.propertyValue, inputs, results, ref propertySets, ierror, context))
        {
          return false;
        }
        List<Properties.SetProperty> caseSets = null;
        if(!Forms.FormInputFinalizeObj<List<Properties.SetProperty>>(this.caseValue, inputs, results, ref caseSets, ierror, context))
        {
          return false;
        }

        if(ierror.HaveUserError())
        {
          return true;
        }

        // At least one of the two sets must be non-empty; with both missing or empty, the step
        // fails with a user error.
        if((propertySets == null || propertySets.Count < 1) && (caseSets == null || caseSets.Count < 1))
        {
          return ierror.UserError(context, "Invalid message/case properties.");
        }

        if(!context.connection.CheckRefresh(ierror, context, new SolriVan.Shared.Database.CachedData[] {context.tenant.statuses}))
        {
          return false;
        }
        // The message counts as writeable only in unassigned, queued or pending status, and the
        // negation of that flag is passed to CheckMessageProperties.
        bool writeable = interaction.status == context.tenant.statuses.statusUnassigned || interaction.status == context.tenant.statuses.statusQueued || interaction.status == context.tenant.statuses.statusPending;

        // Message properties are checked and written before the case is touched, so a failure in
        // the case stage leaves the message update in place.
        using(SubContext subcontext = new SubContext(context, "Update Message " + interaction.interactionID))
        {
          if(!InteractionProperties.CheckMessageProperties(interaction, interaction.topicID, interaction.Customer.contactID, agent, interaction.InteractionKind(), !writeable, propertySets, accessibleSegmentIDs, ierror, context))
          {
            return false;
          }
          if(ierror.HaveUserError())
          {
            return true;
          }
          if(!InteractionProperties.SetMessageProperties(interaction, propertySets, true, agent, ierror, context))
          {
            return false;
          }
          if(ierror.HaveUserError())
          {
            return true;
          }
        }

        using(SubContext subcontext = new SubContext(context, "Update Case " + interaction.threadID))
        {
          // writable starts true. It becomes false when the stored procedure, given the thread ID
          // and the unassigned and queued status IDs, returns a count above zero.
          bool writable = true;
          int count = 0;
          if(!context.connection.CheckRefresh(ierror, context, new SolriVan.Shared.Database.CachedData[] {context.tenant.statuses, context.tenant.descriptionCodes}))
          {
            return false;
          }
          if(!SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsCasesIsOpen.SingleResult<int>(context.connection, CompareID.StringID(interaction.threadID), CompareID.StringID(context.tenant.statuses.statusUnassigned), CompareID.StringID(context.tenant.statuses.statusQueued), null, ref count, ierror, context))
          {
            return false;
          }
          if(count > 0)
          {
            writable = false;
          }
          if(!InteractionCase.CheckThreadProperties(interaction.threadID, interaction.topicID, interaction.Customer.contactID, agent, writable, caseSets, accessibleSegmentIDs, ierror, context))
          {
            return false;
          }
          if(ierror.HaveUserError())
          {
            return true;
          }
          // The case is loaded only after its property sets pass CheckThreadProperties.
          InteractionCase hcase = null;
          if(!context.tenant.cases.LoadCase(interaction.threadID, ref hcase, ierror, context))
          {
            return false;
          }
          if(!hcase.SetThreadProperties(caseSets, agent, ierror, context))
          {
            return false;
          }
          if(ierror.HaveUserError())
          {
            return true;
          }
        }

        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }


    private static string nameValidate = "Validate";
    /// <summary>
    /// Validate trims all three fields, making them non-null through KeepNotNull, and builds the
    /// step without other checks; the references are resolved only when Execute runs.
    /// </summary>
    public class ActionsActionInteractionHistoryProperties
    {
      public string interactionID;
      public string propertyValue;
      public string caseValue;

      public bool Wrap(InteractionHistoryProperties step, IError ierror, Context context)
      {
        this.interactionID = step.interactionID;
        this.propertyValue = step.propertyValue;
        this.caseValue = step.caseValue;
        return true;
      }
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate, "Properties Set");
        try
        {
          this.interactionID = Pointer.KeepNotNull(this.interactionID).Trim();
          this.propertyValue = Pointer.KeepNotNull(this.propertyValue).Trim();
          this.caseValue = Pointer.KeepNotNull(this.caseValue).Trim();

          var step = new InteractionHistoryProperties();
          step.interactionID = this.interactionID;
          step.propertyValue = this.propertyValue;
          step.caseValue = this.caseValue;
          createdStep = step;
          return true;
        }
        catch(Exception exec)
        {
          return ierror.ExceptionError(context, exec);
        }
      }
    }
    /// <summary>
    /// AngularJS editor template with three text inputs bound to the wrapper's field names.
    /// </summary>
    static public string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""interactionHistoryProperties.html"">
    <div class=""row formstep box-bg-white action-step-interaction-history-properties"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Interaction History Properties</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Interaction ID'""><input iservice-id=""IntID"" type=""text"" value="""" class=""form-control"" ng-model=""step.interactionID""></step-input-6>
        <step-input-6 label=""'Message Values'""><input iservice-id=""Value"" type=""text"" value="""" class=""form-control"" ng-model=""step.propertyValue""></step-input-6>
        <step-input-6 label=""'Case Values'""><input iservice-id=""Case"" type=""text"" value="""" class=""form-control"" ng-model=""step.caseValue""></step-input-6>
      </div></div>
    </div>
  </script>";
  }


  /// <summary>
  /// Resolves interactions. The step takes no parameters, so encoding writes only the markers and
  /// decoding ignores its input.
  /// </summary>
  public class InteractionResolve : Base, Action.IActionStep
  {
    public static ActionsActionInteractionResolve wrapperType;
    public static string memberName = "interactionResolve";
    public static string stepParam = "interactionresolve";
    public bool Encode(StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(interactionresolve)$");
        encoded.AppendLine("$endstep$");
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }

    public bool Execute(SolriVan.Shared.iService.Objects.FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Resolve Interaction");
      try
      {
        Contact agent = block.GetLocal<Contact>("callingAgent");
        InteractionSearch.Row.List interactions = block.GetLocal<InteractionSearch.Row.List>();
        Interaction interaction = block.GetLocal<Interaction>();

        // Same target rules as the property step: the search rows first, then the single
        // interaction, each only when present. The caller's descriptionCode is passed through to
        // the status change.
        if(interactions != null && !DoInteractions(interactions, agent, descriptionCode, ierror, context))
        {
          return false;
        }
        if(interaction != null && !DoInteraction(interaction, agent, descriptionCode, ierror, context))
        {
          return false;
        }
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }

    private static string nameEncode = "Encode";
    private static string nameDecode = "Decode";
    private static string nameExecute = "Execute";
    
    private static string nameDoInteractions = "DoInteractions";
    private bool DoInteractions(InteractionSearch.Row.List interactions, Contact agent, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDoInteractions);
      try
      {
        // Stops at the first interaction that fails to load or to resolve; interactions already
        // handled stay resolved.
        foreach(InteractionSearch.Row row in interactions.Values)
        {
          Interaction interaction = null;
          if(!context.tenant.interactions.LookForInteraction(row.interactionID, ref interaction, ierror, context))
          {
            return false;
          }
          if(!DoInteraction(interaction, agent, descriptionCode, ierror, context))
          {
            return false;
          }
        }
        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }
    
    private static string nameDoInteraction = "DoInteraction";
    private bool DoInteraction(Interaction interaction, Contact agent, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDoInteraction, "Interaction " + interaction.interactionID);
      try
      {
        // The interaction and the tenant's status table are refreshed together, so statusResolved
        // and the topic and type read below are current.
        if(!context.connection.CheckRefresh(ierror, context, new SolriVan.Shared.Database.CachedData[] {interaction, context.tenant.statuses}))
        {
          return false;
        }

        // The agent's ID comes from CompareID.GetID and is passed with the tenant's resolved
        // status.
        if(!interaction.SetStatusResolved(interaction.topicID, null, context.tenant.statuses.statusResolved, interaction.type, CompareID.GetID(agent), descriptionCode, interaction, ierror, context))
        {
          return false;
        }

        return true;
      }
      catch(Exception exec)
      {
        return ierror.ExceptionError(context, exec);
      }
    }

    private static string nameValidate = "Validate";
    /// <summary>
    /// The step has no fields, so Wrap copies nothing and Validate creates a new empty step.
    /// </summary>
    public class ActionsActionInteractionResolve
    {
      public bool Wrap(InteractionResolve step, IError ierror, Context context)
      {
        return true;
      }
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);
        try
        {
          var step = new InteractionResolve();
          createdStep = step;
          return true;
        }
        catch(Exception exec)
        {
          return ierror.ExceptionError(context, exec);
        }
      }
    }

    /// <summary>
    /// Static template that shows only an explanatory line and has no inputs.
    /// </summary>
    static public string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""interactionResolve.html"">
    <div class=""row formstep box-bg-white action-step-interactionresolve"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Resolve Interaction</h4>
      </div>
      <div class=""col-md-12"">
        Interaction will be set to Resolved status.
      </div>
    </div>
  </script>";
  }
}
