/*
 * Defines a step with no parameters that forwards the block's interaction to an external agent.
 * Encode writes only the step markers and Decode reads nothing, so every encoded instance is
 * identical. Execute picks the target agent, calls Interaction.ForwardExternal and leaves the
 * returned guid in the block for later steps. The nested wrapper class has no fields, and its
 * Validate yields a fresh step unless an exception occurs.
 */
using System;
using Sample;




namespace SolriVan.Shared.iService.Objects.ActionSteps
{
  public class ForwardExternal: Base, Action.IActionStep
  {
    public static ForwardExternal.ActionsActionForwardExternal wrapperType;

    static string nameEncode = "ForwardExternal.Encode";

    public bool Encode(System.Text.StringBuilder encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameEncode);
      
      try
      {
        encoded.AppendLine("$step(forwardexternal)$");
        encoded.AppendLine("$endstep$");

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    static string nameDecode = "ForwardExternal.Decode";
    public bool Decode(string encoded, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameDecode);

      try
      {
        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }



    public static string memberName = "forwardExternal";
    public static string stepParam = "forwardexternal";

    static string nameExecute = "ForwardExternal.Execute";
    public bool Execute(FormMaker.Block block, string descriptionCode, IError ierror, Context caller)
    {
      Context context = new Context(caller, ref nameExecute, "Forward External");

      try
      {
        // Any of these locals may be absent. callingAgent and emailAddress are passed on as read,
        // and a missing interaction ends the step successfully.
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        Interaction interaction = block.GetLocal<Interaction>(null);
        string toAgentEmail = block.GetLocal<string>("emailAddress");
        Tenant          tenant = context.tenant;

        if (interaction == null)
        {
          return true;
        }

        // An interaction already in the resolved status is left alone, and the step still
        // succeeds.
        if (interaction.status == tenant.statuses.statusResolved)
        {
          return true;
        }

        Contact                         toAgent = null;

        // The interaction's assigned agent is the default target. When no emailAddress local is
        // set, toAgent stays whatever this lookup yields, which may be null.
        if (!tenant.contacts.LookForContact(interaction.assignedToID, ref toAgent, ierror, context))
        {
          return false;
        }

        // An emailAddress local replaces the default with the contact whose login email matches
        // it. If none matches, the step ends successfully without forwarding.
        if (toAgentEmail != null)
        {
          if (!tenant.contacts.GetFromLoginEmail(toAgentEmail, ref toAgent, ierror, context))
          {
            return false;
          }

          if (toAgent == null)
          {
            return true;
          }
        }

        string                          guid = null;

        if (!interaction.ForwardExternal(callingAgent, toAgent, descriptionCode, ref guid, ierror, context))
        {
          return false;
        }

        // The guid produced by ForwardExternal is stored under forwardExternalGuid for later steps
        // in the same block.
        block.SetLocal<string>("forwardExternalGuid", guid);

        return true;
      }
      catch (Exception e)
      {
        return ierror.ExceptionError(context, e);
      }
    }




    public static string ngActionStepPartial =
@"
  <script type=""text/ng-template"" id=""forwardExternal.html"">
    <div class=""row formstep box-bg-white action-step-forwardexternal"" ng-controller=""ControllerStep"">
      <div class=""col-md-12"">
        <h4>Forward To External</h4>
      </div>
      <div class=""col-md-12"">
        Interaction will be answerable with f/forward-external by external agents.
      </div>
    </div>
  </script>";

    
    public class ActionsActionForwardExternal
    {
    
      public bool Wrap(ForwardExternal step, IError ierror, Context context)
      {
        return true;
      }

      static string nameValidate = "ForwardExternal.ActionsActionForwardExternal.Validate";
      public bool Validate(Action.ModifyHelper helper, ref Action.IActionStep createdStep, IError ierror, Context caller)
      {
        Context context = new Context(caller, ref nameValidate);

        try
        {
          ForwardExternal step = new ForwardExternal {
                  };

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
