/*
 * Defines an action step that turns a fixed list of agent IDs into a list of agent contacts stored
 * on the form block. Validate, on the nested wrapper, checks each posted agentID against the
 * tenant's agent list and copies the accepted IDs into a new step's recipientIDs; Wrap copies them
 * back out for the editor. Encode writes one recipientID parameter per entry and Decode appends
 * each one back, so order and duplicates survive a round trip. Execute looks every ID up again and
 * keeps only those that still resolve to a contact and are still agents.
 */
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.FormMaker;
using Sample;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public partial class SelectAgents : Base, Shared.iService.Objects.Action.IActionStep
  {
    /// <summary>
    /// Same text as the template id selectAgents.html.
    /// </summary>
    public static string memberName = "selectAgents";
    /// <summary>
    /// Same text as the tag Encode writes, $step(selectagents)$.
    /// </summary>
    public static string stepParam = "selectagents";

    public static ActionsActionSelectAgents wrapperType;

    //////////////////////////////////////////////////////////////////////////

    public List<string> recipientIDs = new List<string>();
 
    //////////////////////////////////////////////////////////////////////////
    public static string ngActionStepPartial = @"
  <script type=""text/ng-template"" id=""selectAgents.html"">
    <div class=""row formstep box-bg-white action-step-selectagents"" ng-controller=""ControllerStepSelectAgent"">
      <div class=""col-md-12"">
        <h4>Select Agents</h4>
      </div>
      <div class=""col-md-12"">
        <div class=""agent-list checkbox-list"" ng-repeat=""agent in agents.list()"" iservice-id-prefix=""'Agent'"">
          <label><input iservice-id=""Selected"" type=""checkbox"" class=""form-control flat-red"" checklist-model=""step.agentIDs"" checklist-value=""agent.id""> {{ agent.name }}</label>
        </div>
      </div>
    </div>
  </script>";

    public class ActionsActionSelectAgents
    {
      public bool dummy;

      /// <summary>
      /// Serialised as one agentID element per entry. The template's checklist binds step.agentIDs,
      /// which is this field, with each agent's id.
      /// </summary>
      [XmlElement(IsNullable = false, ElementName = "agentID")]
      public List<string> agentIDs = new List<string>();

      //////////////////////////////////////////////////////////////////////

      public bool Wrap(SelectAgents step, Shared.IError ierror, Context context)
      {
        // AddRange appends, so calling Wrap again on the same wrapper adds to the list instead of
        // replacing it.
        agentIDs.AddRange(step.recipientIDs);

        return true;
      }

      //////////////////////////////////////////////////////////////////////

      static string nameValidate = "SelectAgents.Actions.Validate";
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, Shared.IError ierror, Context caller)
      {
        Context	context = new Context(caller, ref nameValidate, descriptionCode: "Select Agents");
        try
        {
          agentIDs = Pointer.KeepNotNull(agentIDs);

          SelectAgents st = new SelectAgents();

          // The agent list is refreshed once before the loop, so every ID is checked against
          // current data.
          if (!context.connection.CheckRefresh(ierror, context, context.tenant.agents))
            return false;

          foreach (string agentID in agentIDs)
          {
            // The first unknown ID ends validation with a user error and no step is created.
            // Duplicates are not removed, and an empty list yields a step with no recipients.
            if (!context.tenant.agents.agentsIDs.Has(agentID))
              return ierror.UserError(context, "Invalid agent ID specified: {0}: {1}", agentID, context.UserDescription());
            Contact       contact = null;
            // Only a false return aborts. The contact found is not kept; only the ID is stored.
            if (!context.tenant.contacts.LookForContact(agentID, ref contact, ierror, context))
              return false;
            st.recipientIDs.Add(agentID);
          }

          createdStep = st;

          return true;
        }
        catch (Exception Ex)
        {
          return ierror.ExceptionError(context, Ex);
        }
      }
 
    }

    //////////////////////////////////////////////////////////////////////////

    static string nameEncode = "SelectAgents.Encode";
    public bool Encode(StringBuilder encoded, Shared.IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      try
      {
        encoded.AppendLine("$step(selectagents)$");

        // One parameter per entry, in list order.
        foreach (string rec in recipientIDs)
          EncodeParameter(encoded, "recipientID",  rec);

        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }
 
    //////////////////////////////////////////////////////////////////////////

    static string nameDecode = "SelectAgents.Decode";
    public bool Decode(string encoded, Shared.IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);
      try
      {
        List<string> keywords = new List<string>();
        List<string> values  = new List<string>();
        Decode(encoded, keywords, values);

        for (int i = 0, count = keywords.Count; i < count; ++i)
        {
          string    kw = keywords[i];
          string    v  = values[i];

          // Each recipientID is appended to whatever the list already holds, so decoding into a
          // step that already has entries adds to them.
          if (Compare.Comp(kw, "recipientID"))
            recipientIDs.Add(v);
        }

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }

    //////////////////////////////////////////////////////////////////////////

    static string nameExecute = "SelectAgents.Execute";

    public bool Execute(Block block, string descriptionCode, Shared.IError ierror, Context caller)
    {
      Context	context = new Context(caller, ref nameExecute);

      try
      {
        Contact.List  recipients = new Contact.List();

        Agents        agents    = context.tenant.agents;

        if (!context.connection.CheckRefresh(ierror, context, agents))
          return false;

        foreach (string recipientID in recipientIDs)
        {
          Contact contact = null;
          if (!context.tenant.contacts.LookForContact(recipientID, ref contact, ierror, context))
            return false;
          // IDs whose contact is not found, or which are no longer agents, are dropped without
          // failing the step.
          if (contact != null && agents.agentsIDs.Has(recipientID))
          {
            recipients.Add(contact);
          }
        }

        // The list is stored under a null name even when it is empty.
        block.SetLocal(null, recipients);

        return true;
      }
      catch (Exception Ex)
      {
        return ierror.ExceptionError(context, Ex);
      }
    }

  }
}
