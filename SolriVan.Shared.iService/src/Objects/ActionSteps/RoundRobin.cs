/*
 * Defines an action step that reassigns interactions to one agent of a chosen department. Among
 * agents whose availability setting is checked, it picks one with no date, or else the one with
 * the earliest date returned by the last-queued procedure. The nested wrapper carries the
 * department and agent-setting IDs to and from the editor: Wrap copies them out of a step, and
 * Validate trims and resolves them before building a new RoundRobin. Encode and Decode store the
 * two IDs as named parameters between step markers. At run time Execute resolves both IDs and
 * sends the block's search-result list and its single interaction through DoInteraction, which
 * calls FindAgent and sets a queued status.
 */
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml.Serialization;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public partial class RoundRobin : Base, Shared.iService.Objects.Action.IActionStep
  {
    /// <summary>
    /// Same text as the Angular template id below, roundRobin.html.
    /// </summary>
    public static string memberName = "roundRobin";
    /// <summary>
    /// Same text as the tag Encode writes, $step(roundrobin)$.
    /// </summary>
    public static string stepParam = "roundrobin";

    public static ActionsActionRoundRobin wrapperType;
 
    //////////////////////////////////////////////////////////////////////////

    public string       departmentID;
    public string       agentSettingID;

    //////////////////////////////////////////////////////////////////////////
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""roundRobin.html"">
    <div class=""row formstep box-bg-white action-step-roundrobin"" ng-controller=""ControllerStepRoundRobin"">
      <div class=""col-md-12"">
        <h4>Round Robin Assignment</h4>
      </div>
      <div class=""col-md-12""><div class=""row"">
        <step-input-6 label=""'Department'""><select iservice-id=""Department"" class=""form-control"" ng-model=""step.departmentID"" ng-options=""department.id as department.name for department in departments.list()""></select></step-input-6>
        <step-input-6 label=""'Agent Setting for Availability'""><select iservice-id=""AgentSetting"" class=""form-control"" ng-model=""step.agentSettingID"" ng-options=""property.id as property.option for property in contactProperties.list() | filter:{ isAgentSetting: true }""></select></step-input-6>
      </div></div>
    </div>
  </script>";
 
    public class ActionsActionRoundRobin
    {
      /// <summary>
      /// The template binds these as step.departmentID and step.agentSettingID, so the names must
      /// stay in step with it.
      /// </summary>
      public string       departmentID;
      public string       agentSettingID;

      //////////////////////////////////////////////////////////////////////

      public bool Wrap(RoundRobin step, Shared.IError ierror, Context context)
      {
        // Wrap only copies the two IDs; nothing is checked until Validate runs.
        this.departmentID			 = step.departmentID;
        this.agentSettingID		 = step.agentSettingID;

        return true;
      }

      //////////////////////////////////////////////////////////////////////

      static string nameValidate = "RoundRobin.Actions.Validate";
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, Shared.IError ierror, Context caller)
      {
        Context	context = new Context(caller, ref nameValidate);
        try
        {
          // The IDs are trimmed before lookup, and the trimmed values are what get stored in the
          // new step.
          departmentID   = Pointer.KeepNotNull(departmentID).Trim();
          agentSettingID = Pointer.KeepNotNull(agentSettingID).Trim();

          RoundRobin      rb = new RoundRobin();

          Department      department     = null;
          // A false return from either lookup aborts validation with failure.
          if (!GetDepartment(departmentID, ref department, ierror, context))
            return false;

          ContactPropertyDefinition       agentSetting  = null;
          if (!GetAgentSetting(agentSettingID, ref agentSetting, ierror, context))
            return false;

          // Any user error already on ierror, including one recorded before this call, ends
          // validation with true but leaves createdStep unset, so no step is produced.
          if (ierror.HaveUserError())
            return true;

          rb.departmentID       = departmentID;
          rb.agentSettingID     = agentSettingID;

          // createdStep is assigned only on this path, after both lookups succeed and no user
          // error is present.
          createdStep = rb;

          return true;
        }
        catch (Exception Ex)
        {
          return ierror.ExceptionError(context, Ex);
        }
      }

    }

    //////////////////////////////////////////////////////////////////////////

    static string nameEncode = "RoundRobin.Encode";
    public bool Encode(StringBuilder encoded, Shared.IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        // The output is a block opened by this tag and closed by $endstep$, with one named
        // parameter per field; Decode reads the same two names back.
        encoded.AppendLine("$step(roundrobin)$");

        EncodeParameter(encoded, "departmentID",    departmentID);
        EncodeParameter(encoded, "agentSettingID",  agentSettingID);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }
 
    //////////////////////////////////////////////////////////////////////////

    static string nameDecode = "RoundRobin.Decode";
    public bool Decode(string encoded, Shared.IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> keywords = new List<string>();
        List<string> values  = new List<string>();
        // The keyword and value lists are filled together and read by the same index below.
        Decode(encoded, keywords, values);

        for (int i = 0, count = keywords.Count; i < count; ++i)
        {
          string    kw = keywords[i];
          string    v  = values[i];

          // Names are matched with Compare.Comp. Unknown keywords are skipped, and if a name
          // appears twice the later value wins.
          if (Compare.Comp(kw, "departmentID"))
            departmentID = v;
          else if (Compare.Comp(kw, "agentSettingID"))
            agentSettingID = v;
        }

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }

    //////////////////////////////////////////////////////////////////////////

    static string nameExecute = "RoundRobin.Execute";

    public bool Execute(Block block, string descriptionCode, Shared.IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, descriptionCode: "Round Robin Assignment");
      try
      {
        // callingAgent is only passed on, and is used as the acting agent in the status change.
        Contact       callingAgent      = block.GetLocal<Contact>("callingAgent");

        Department        department    = null;
        if (!GetDepartment(departmentID, ref department, ierror, context))
          return false;

        ContactPropertyDefinition       agentSetting      = null;
        if (!GetAgentSetting(agentSettingID, ref agentSetting, ierror, context))
          return false;

        // A user error from either lookup returns true without touching any interaction.
        if (ierror.HaveUserError())
          return true;

        InteractionSearch.Row.List    interactions        = block.GetLocal<InteractionSearch.Row.List>();
        // The search-result list is handled first and the single interaction second. Either may be
        // absent, and a null one is simply skipped.
        if (!(interactions == null || DoInteractions(block, interactions, department, agentSetting, callingAgent, descriptionCode, ierror, context)))
          return false;

        Interaction   interaction = block.GetLocal<Interaction>();

        if (!(interaction == null || DoInteraction(block, interaction, department, agentSetting, callingAgent, descriptionCode, ierror, context)))
          return false;

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }

    //////////////////////////////////////////////////////////////////////////

    static string nameFindAgent = "RoundRobin.FindAgent";

    /// <summary>
    /// Returns true with assignTo unchanged when no eligible agent is found, so callers must treat
    /// a null contact as nothing to assign.
    /// </summary>
    public bool FindAgent(Department department, ContactPropertyDefinition agentSetting, ref Contact assignTo, Shared.IError ierror, Context caller)
    {
      Context	        context         = new Context(caller, ref nameFindAgent);
      try
      {
        string lastAssigned = null;
        DateTime? last = null;

        // Each row read holds the agent ID, the agent's availability setting value and a nullable
        // date.
        using (Invocation invocation = iServiceAgentsOptionsLastQueuedGet.Invoke(context.connection, CompareID.StringID(department), CompareID.StringID(agentSetting), ierror, context))
        {
          if (invocation == null)
            return false;

          while (invocation.Read())
          {
            string agentid = invocation.GetString(0);
            // Skips a row for the agent who is already the current candidate.
            if (CompareID.SameID(lastAssigned, agentid))
              continue;

            // Agents whose setting value is not checked are passed over.
            if (!FormSubmitter.IsChecked(invocation.GetString(1)))
              continue;

            DateTime? lastDateTime = invocation.GetNullableValue<DateTime>(2);
            // An agent with no date wins at once and ends the scan; otherwise the strictly
            // earliest date wins, so ties keep the first row. For rows A 10:00, B 09:00, C null
            // the result is C; for A 10:00, B 09:00 alone it is B.
            if (lastDateTime == null)
            {
              lastAssigned = agentid;
              break;
            }
            else if (last == null || lastDateTime.GetValueOrDefault() < last.GetValueOrDefault())
            {
              last = lastDateTime;
              lastAssigned = agentid;
            }
          }
        }

        if (lastAssigned == null)
          return true;
  
        // Cleared before the lookup, so assignTo holds only the contact resolved for the chosen
        // ID.
        assignTo = null;
        if (!context.tenant.contacts.LookForContact(lastAssigned, ref assignTo, ierror, context))
          return false;

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }

    //////////////////////////////////////////////////////////////////////////

    static string nameDoInteractions = "RoundRobin.DoInteractions";

    private bool DoInteractions(FormMaker.Block block, InteractionSearch.Row.List interactions, Department department, ContactPropertyDefinition agentSetting, Contact agent, string descriptionCode, Shared.IError ierror, Context caller)
    {
      Context	    context = new Context(caller, ref nameDoInteractions);
      try
      {
        // Each row is looked up by interactionID and sent through DoInteraction. The first failure
        // stops the loop, and interactions handled before it stay reassigned.
        foreach (InteractionSearch.Row row in interactions.Values)
        {
          Interaction interaction = null;
          if (!context.tenant.interactions.LookForInteraction(row.interactionID, ref interaction, ierror, context))
            return false;
          if (!DoInteraction(block, interaction, department, agentSetting, agent, descriptionCode, ierror, context))
            return false;
        }

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }
 
    //////////////////////////////////////////////////////////////////////////


    static string nameDoInteraction = "RoundRobin.DoInteraction";

    private bool DoInteraction(FormMaker.Block block, Interaction interaction, Department department, ContactPropertyDefinition agentSetting, Contact callingAgent, string descriptionCode, Shared.IError ierror, Context caller)
    {
      Context 	context = new Context(caller, ref nameDoInteraction, $"Interaction {interaction.interactionID}");

      try
      {
        // The interaction is refreshed against the tenant's statuses before its assignedToID is
        // read.
        if (!context.connection.CheckRefresh(ierror, context, interaction, context.tenant.statuses))
          return false;

        string currentAssignedToID = interaction.assignedToID;

        Contact         contact   = null;
        // FindAgent runs once per interaction, so each interaction gets its own query.
        if (!FindAgent(department, agentSetting, ref contact, ierror, context))
          return false;

        if (contact == null)
          return true;

        // When the chosen agent already holds the interaction, nothing changes and no notification
        // is sent.
        if (CompareID.SameID(CompareID.GetID(contact), currentAssignedToID))
          return true;

        // Reassigns with the queued status while keeping the topic and type, and records the
        // calling agent and descriptionCode.
        if (!interaction.SetStatus(interaction.topicID, CompareID.GetID(contact), context.tenant.statuses.statusQueued, interaction.type, CompareID.GetID(callingAgent), descriptionCode, ierror, context))
          return false;

        Alert   alert = block.GetLocal<Alert>();
        // A notification goes out only when the block carries an Alert. The mail is sent through
        // the interaction's segment, and the alert object itself is not passed on.
        if (alert != null)
        {
          Segment segment = null;
          if (!context.tenant.segments.LoadSegment(interaction.segmentID, ref segment, ierror, context))
            return false;
          if (!segment.SmtpSendAgentNotification(block, interaction, null, null, descriptionCode, ierror, context))
            return false;
          if (ierror.HaveUserError())
            return true;
          return true;
        }

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }
  }
}
