/*
 * Expands a repeat block of a form template once per interaction-history row. The rows come from
 * one of five sources chosen by the "historyparam" regex group: a customer's threads, the calling
 * agent's own threads, an interaction's children, the agent's own children of an interaction, or a
 * stored-procedure listing for the agent's account. Each branch first checks that its context
 * (customer, interaction or agent) and access rights are present. A missing item yields empty
 * output with true, while a failed lookup or evaluation returns false. For each row a child
 * FormMaker receives the prefix, index and count, the row is published as a block local, and the
 * evaluated body is appended to repeatedBody.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolriVan;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects.FormMaker;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.SessionState;
namespace SolriVan.Shared.iService.Objects.FormMaker
{
  public class HistorySearch : IRepeat
  {
    /// <summary>
    /// Static name slot passed by ref to each Context this handler creates, so all instances share
    /// it.
    /// </summary>
    static string nameRepeat;
    /// <summary>
    /// Claims a repeat block whenever the pattern captured a non-empty "historyparam" group.
    /// </summary>
    public bool IsRepeatMatch(Match match)
    {
      return match.Groups["historyparam"].Value.Length>0;
    }
    /// <summary>
    /// Returns true when the row holds a property whose ID matches notShowProperty's ID and one of
    /// that property's values matches "True" under CompareID.SameID. A row with no such property,
    /// or no properties at all, gives false.
    /// </summary>
    bool MarkedNotVisible(InteractionPropertyDefinition notShowProperty, InteractionHistory.Row row)
    {
      foreach(Properties.SetProperty setProperty in row.properties)
        if(CompareID.DiffID(setProperty.propertyID, CompareID.GetID(notShowProperty)) == false)
          foreach(Properties.PropertyValue propertyValue in setProperty.values)
            if(CompareID.SameID(propertyValue.value, "True") == true)
              return true;
      return false;
    }
    public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
    {
      // Child context used for error reporting across the whole expansion and passed into every
      // lookup and evaluation.
      Context crepeat = new Context(caller, ref nameRepeat);
      try
      {
        string historyparam = block.match.Groups["historyparam"].Value;
        // Repeat prefix is lower-cased, and TrimOrDefault supplies "history" as its default.
        string repeatprefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "history");
        Shared.Database.Connection connection = block.GetLocal<Shared.Database.Connection>("connection");
        Tenant tenant = block.GetLocal<Tenant>("tenant");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
        if(Compare.Comp(historyparam, "threads") == true)
        {
          Block.ContactSource contactSource = new Block.ContactSource("repeat-history-threads");
          // Customer lookup and customer load must both succeed; a failure in either aborts the
          // whole repeat with false.
          if((block.GetCustomer(block.match, contactSource, ierror, crepeat) == false) ||
            (contactSource.LoadCustomer(block, ierror, crepeat) == false))
            return(false);
          // No customer resolved: the block expands to nothing, and the form keeps evaluating
          // because the result is true.
          if(contactSource.contact == null)
            return(true);
          // The agent needs either the customer-info tab right or the message-queue tab right;
          // lacking both gives empty output rather than an error.
          if((accessRights.Has(tenant.accessRights.rightTabTopCustomerInfo.right) == false) &&
            (accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right) == false))
            return(true);
          // The customer contact is the subject, with the flag false and the calling agent passed
          // alongside.
          InteractionHistory.ThreadsParam historyThreadsParam = new InteractionHistory.ThreadsParam(contactSource.contact, false, callingAgent);
          InteractionHistory.ThreadsResults historyResults = null;
          if(tenant.interactions.history.threads.FindResult
            (historyThreadsParam, ref historyResults, ierror, crepeat) == false)
            return(false);
          InteractionHistory.Row[] historyRows = historyResults.rows.Items;
          // Index ir and total rn go to the child FormMaker so the body can refer to its position;
          // for example, three rows give ir 0, 1, 2 with rn 3 each time.
          for(int ir = 0, rn  = historyRows.Length ; ir < rn ; ir++)
          {
            FormMaker pp = new FormMaker(parent, block, repeatprefix, ir, rn);
            InteractionHistory.Row historyRow = historyRows[ir];
            // The row is set as an unnamed block local before evaluation so handlers inside the
            // body read the current row.
            block.SetLocal<InteractionHistory.Row>(null, historyRow);
            string repeatstr = "";
            if(pp.Evaluate(body, ref repeatstr, ierror, crepeat) == false)
              return(false);
            historyRow = null;
            // Clearing the local after each row leaves no history row visible to template code
            // after the loop.
            block.SetLocal<InteractionHistory.Row>(null, historyRow);
            // Output is concatenated in the order the search returned the rows.
            repeatedBody += repeatstr;
          }
        }
        else if(Compare.Comp(historyparam, "mythreads") == true)
        {
          // mythreads needs a logged-in agent and the my-account right; without either the output
          // is empty.
          if((callingAgent == null) || (accessRights.Has(tenant.accessRights.rightTabTopMyAccount.right) == false))
            return(true);
          // Here the agent itself is the subject, with the flag true and no second contact.
          InteractionHistory.ThreadsParam historyThreadsParam = new InteractionHistory.ThreadsParam(callingAgent, true, null);
          InteractionHistory.ThreadsResults historyResults = null;
          if(tenant.interactions.history.threads.FindResult
            (historyThreadsParam, ref historyResults, ierror, crepeat) == false)
            return(false);
          InteractionHistory.Row[] historyRows = historyResults.rows.Items;
          for(int ir = 0, rn  = historyRows.Length ; ir < rn ; ir++)
          {
            FormMaker pp = new FormMaker(parent, block, repeatprefix, ir, rn);
            InteractionHistory.Row historyRow = historyRows[ir];
            block.SetLocal<InteractionHistory.Row>(null, historyRow);
            string repeatstr = "";
            if(pp.Evaluate(body, ref repeatstr, ierror, crepeat) == false)
              return(false);
            repeatedBody += repeatstr;
          }
        }
        else if(Compare.Comp(historyparam, "children") == true)
        {
          // children resolves an interaction rather than a customer, then lists the rows under it.
          Block.InteractionSource interactionSource = new Block.InteractionSource("repeat-thread-children");
          if((block.GetInteraction(block.match, interactionSource, ierror, crepeat) == false) ||
            (interactionSource.LoadInteraction(block, ierror, crepeat) == false))
            return(false);
          if(interactionSource.interaction == null)
            return(true);
          if((accessRights.Has(tenant.accessRights.rightTabTopCustomerInfo.right) == false) &&
            (accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right) == false))
            return(true);
          // The interaction is the subject, with the flag false and the calling agent passed
          // alongside.
          InteractionHistory.ChildrenParam historyChildrenParam = new InteractionHistory.ChildrenParam(interactionSource.interaction, false, callingAgent);
          InteractionHistory.ChildrenResults historyResults = null;
          if(tenant.interactions.history.children.FindResult
            (historyChildrenParam, ref historyResults, ierror, crepeat) == false)
            return(false);
          InteractionHistory.Row[] historyRows = historyResults.rows.Items;
          for(int ir = 0, rn  = historyRows.Length ; ir < rn ; ir++)
          {
            FormMaker pp = new FormMaker(parent, block, repeatprefix, ir, rn);
            InteractionHistory.Row historyRow = historyRows[ir];
            block.SetLocal<InteractionHistory.Row>(null, historyRow);
            string repeatstr = "";
            if(pp.Evaluate(body, ref repeatstr, ierror, crepeat) == false)
              return(false);
            historyRow = null;
            block.SetLocal<InteractionHistory.Row>(null, historyRow);
            repeatedBody += repeatstr;
          }
        }
        else if(Compare.Comp(historyparam, "mychildren") == true)
        {
          Block.InteractionSource interactionSource = new Block.InteractionSource("repeat-thread-mychildren");
          if((block.GetInteraction(block.match, interactionSource, ierror, crepeat) == false) ||
            (interactionSource.LoadInteraction(block, ierror, crepeat) == false))
            return(false);
          // mychildren needs, in order, a resolved interaction, a logged-in agent and the
          // my-account right; each missing item ends with empty output.
          if(interactionSource.interaction == null)
            return(true);
         if(callingAgent == null)
            return(true);
          if(accessRights.Has(tenant.accessRights.rightTabTopMyAccount.right) == false)
            return(true);
          // Same children search as above, but with the flag true.
          InteractionHistory.ChildrenParam historyChildrenParam = new InteractionHistory.ChildrenParam(interactionSource.interaction, true, callingAgent);
          InteractionHistory.ChildrenResults historyResults = null;
          if(tenant.interactions.history.children.FindResult
            (historyChildrenParam, ref historyResults, ierror, crepeat) == false)
            return(false);
          InteractionHistory.Row[] historyRows = historyResults.rows.Items;
          for(int ir = 0, rn  = historyRows.Length ; ir < rn ; ir++)
          {
            FormMaker pp = new FormMaker(parent, block, repeatprefix, ir, rn);
            block.SetLocal<InteractionHistory.Row>(null, historyRows[ir]);
            string repeatstr = "";
            if(pp.Evaluate(body, ref repeatstr, ierror, crepeat) == false)
              return(false);
            repeatedBody += repeatstr;
          }
        }
        else if(Compare.Comp(historyparam, "myaccount") == true)
        {
          if(callingAgent == null)
            return(true);
          if(accessRights.Has(tenant.accessRights.rightTabTopMyAccount.right) == false)
            return(true);
          // myaccount skips the history searches and reads rows directly through a stored
          // procedure.
          Shared.iService.Objects.Statuses statuses = crepeat.tenant.statuses;
          // Status definitions are refreshed before their IDs are read as procedure arguments.
          if(crepeat.connection.CheckRefresh(ierror, crepeat, statuses) == false)
            return(false);
          InteractionHistory.Row.List rows = new InteractionHistory.Row.List();
          // The procedure receives the agent ID plus the IDs of four statuses: sent,
          // sent-waiting-reply, public note and private note. The using block disposes the
          // invocation once the rows are read.
          using(Shared.Database.Invocation dbc = Database.Procedures.iServiceInteractionsMyAccountAll.Invoke
            (crepeat.connection, CompareID.StringID(callingAgent), CompareID.StringID(statuses.statusSent),
            CompareID.StringID(statuses.statusSentWaitingReply), CompareID.StringID(statuses.statusPublicNote),
            CompareID.StringID(statuses.statusPrivateNote), ierror, crepeat))
          {
            // A null invocation signals that the call could not be made.
            if(dbc == null)
              return(false);
            if(InteractionHistory.ReadSearchResults(dbc, rows, ierror, crepeat) == false)
              return(false);
          }
          // Property definitions are refreshed before the "DoNotReply" lookup below.
          if(crepeat.connection.CheckRefresh(ierror, crepeat, crepeat.tenant.interactionPropertyDefinitions) == false)
            return(false);
          InteractionPropertyDefinition notShowProperty = crepeat.tenant.interactionPropertyDefinitions.definitionsByName["DoNotReply"];
          // Rows whose DoNotReply property is set to "True" are dropped; if no definition of that
          // name is found, every row is kept.
          if(notShowProperty != null)
            foreach(InteractionHistory.Row row in rows.Items)
              if(MarkedNotVisible(notShowProperty, row) == true)
                rows.Remove(row);
          // Items is read after filtering, so the index and count cover only the rows that remain;
          // for example, 5 rows with 2 flagged give rn 3.
          InteractionHistory.Row[] historyRows = rows.Items;
          for(int ir = 0, rn  = historyRows.Length ; ir < rn ; ir++)
          {
            FormMaker pp = new FormMaker(parent, block, repeatprefix, ir, rn);
            block.SetLocal<InteractionHistory.Row>(null, historyRows[ir]);
            string repeatstr = "";
            if(pp.Evaluate(body, ref repeatstr, ierror, crepeat) == false)
              return(false);
            repeatedBody += repeatstr;
          }
        }
        // Unrecognised historyparam values also end here, producing nothing and returning true.
        return(true);
      }
      catch(Exception ee)
      {
        // Exceptions are reported through ExceptionError, and its return value becomes the result.
        return(ierror.ExceptionError(crepeat, ee));
      }
    }
  }
}
