/*
 * Serves form-template handlers that depend on the current session. If evaluates conditions on
 * login state, postback, action stage and domain authentication. Value renders the calling agent's
 * ID and name, the session ID, login-state figures, and counts of interactions the agent can get
 * or approve. Both read their inputs from block locals. GetLoggedIn stores the login-state result
 * on the block, so several values in one form share a single lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
  public class LoggedIn : IValue, IIf
  {
    /// <summary>
    /// Static name slot shared by every Context that If creates.
    /// </summary>
    static string nameIf;
    public bool IsIfMatch(Match match)
    {
      // Claims a conditional block when any one of six named groups captured text.
      return(match.Groups["loggedin"].Value.Length > 0 || match.Groups["ispostback"].Value.Length > 0 ||
        match.Groups["submitsuccess"].Value.Length > 0 || match.Groups["beforeaction"].Value.Length > 0 ||
        match.Groups["ifdomainuser"].Value.Length > 0 || match.Groups["lasteval"].Value.Length > 0);
    }
    public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
    {
      Context cif = new Context(caller, ref nameIf);
      try
      {
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        bool isPost = block.GetLocal<bool>("isPost");
        bool isAfterAction = block.GetLocal<bool>("isAfterAction");
        bool loggedIn = block.match.Groups["loggedin"].Value.Length > 0;
        bool ispostback = block.match.Groups["ispostback"].Value.Length > 0;
        bool submitsuccess = block.match.Groups["submitsuccess"].Value.Length > 0;
        bool beforeaction = block.match.Groups["beforeaction"].Value.Length > 0;
        bool ifdomainuser = block.match.Groups["ifdomainuser"].Value.Length > 0;
        bool lasteval = block.match.Groups["lasteval"].Value.Length > 0;
        // The groups are tested in a fixed order and the first non-empty one decides. For example,
        // if loggedin and ispostback both captured, only login status counts.
        if(loggedIn == true)
          passed = callingAgent != null;
        else if(ispostback == true)
          passed = isPost;
        else if(submitsuccess == true)
          passed = (isAfterAction == true) && (ierror.HaveUserError() == false);
        else if(beforeaction == true)
          passed = (isPost == false) || (isAfterAction == false);
        else if(lasteval == true)
          passed = isPost == false || isAfterAction == true;
        else if(ifdomainuser)
          passed = HttpContext.Current != null && HttpContext.Current.User.Identity.IsAuthenticated;
        // passed is left untouched when no branch applies; true here only signals that no error
        // occurred.
        return(true);
      }
      catch(Exception ee)
      {
        return(ierror.ExceptionError(cif, ee));
      }
    }
    static string nameValue;
    public bool IsValueMatch(Match match)
    {
      // Claims a value placeholder whenever "loggedinparam" captured text.
      return match.Groups["loggedinparam"].Value.Length > 0;
    }
    public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller)
    {
      Context cvalue = new Context(caller, ref nameValue);
      try
      {
        Shared.Database.Connection connection = block.GetLocal<Shared.Database.Connection>("connection");
        Contact callingAgent = block.GetLocal<Contact>("callingAgent");
        AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
        Tenant tenant = block.GetLocal<Tenant>("tenant");
        string loggedInParam = match.Groups["loggedinparam"].Value;
        Contacts.LoginLoggedInResult loggedIn = null;
        if(Compare.Comp(loggedInParam, "contactid") == true)
        {
          if(callingAgent == null)
            return(true);
          // With no agent the value is left unchanged; otherwise the contact ID is rendered
          // plain-encoded.
          value = parent.EncodePlain(callingAgent.contactID);
        }
        else if(Compare.Comp(loggedInParam, "name") == true)
        {
          if(callingAgent == null)
            return(true);
          // ContactName fills value, taking "User " as its first argument; the result is then
          // plain-encoded.
          if(callingAgent.ContactName("User ", ref value, ierror, caller) == false)
            return(false);
          value = parent.EncodePlain(value);
        }
        else if(Compare.Comp(loggedInParam, "sessionid") == true)
          value = parent.EncodePlain(block.GetLocal<string>("sessionID"));
        else if(Compare.Comp(loggedInParam, "accessibleSegments") == true)
        {
          // Defaults are set before the agent check, so anonymous callers get an empty JSON array
          // here, "false" below and "0" for the counts.
          value="[]";
          if(callingAgent==null) return(true);
          if(GetLoggedIn(block, ref loggedIn, ierror, cvalue)==false) return(false);
          // The segment collection is serialized to JSON with JavaScriptSerializer.
          value=new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(loggedIn.accessibleSegments);
        }
        else if(Compare.Comp(loggedInParam, "isAvailable") == true)
        {
          value="false";
          if(callingAgent==null) return(true);
          if(GetLoggedIn(block, ref loggedIn, ierror, cvalue)==false) return(false);
          value=parent.Encode(loggedIn.isAvailable);
        }
        else if(Compare.Comp(loggedInParam, "numChats") == true)
        {
          value="0";
          if(callingAgent==null) return(true);
          if(GetLoggedIn(block, ref loggedIn, ierror, cvalue)==false) return(false);
          value=parent.Encode(loggedIn.numChats);
        }
        else if(Compare.Comp(loggedInParam, "broadcastHtml") == true)
        {
          if(GetLoggedIn(block, ref loggedIn, ierror, cvalue)==false) return(false);
          // The broadcast message is HTML-encoded rather than plain-encoded.
          value=parent.EncodeHtml(loggedIn.broadcastMessage);
        }
        else if(Compare.Comp(loggedInParam, "numcanget") == true)
        {
          value="0";
          // Needs an agent holding the message-queue right; otherwise the count stays "0".
          if(callingAgent == null || accessRights.Has(tenant.accessRights.rightTabTopMessageQueue.right) == false)
            return(true);
          // Count search with one OR group made of the "can-get-next" part; only totalCount is
          // read from the results.
          InteractionSearch.SearchParam searchParam = new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.Count, callingAgent).AddOrGroup
            (new InteractionSearch.SearchParam.Part("can-get-next", null));
          InteractionSearch.SearchResults searchResults = null;
          if(tenant.interactions.searches.Search(searchParam, ref searchResults, ierror, cvalue) == false)
            return(false);
          value=parent.Encode(searchResults.totalCount);
        }
        else if(Compare.Comp(loggedInParam, "numcanapprove") == true)
        {
          value="0";
          // Same counting pattern, gated by the approve right and using the "can-get-approve"
          // part.
          if(callingAgent == null || accessRights.Has(tenant.accessRights.rightTabMessageQueueApprove.right) == false)
            return(true);
          InteractionSearch.SearchParam searchParam = new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.Count, callingAgent).AddOrGroup
            (new InteractionSearch.SearchParam.Part("can-get-approve", null));
          InteractionSearch.SearchResults searchResults = null;
          if(tenant.interactions.searches.Search(searchParam, ref searchResults, ierror, cvalue) == false)
            return(false);
          value=parent.Encode(searchResults.totalCount);
        }
        // Unknown parameters leave value as the caller passed it.
        return(true);
      }
      catch(Exception ee)
      {
        return(ierror.ExceptionError(cvalue, ee));
      }
    }
    static string nameGetLoggedIn;
    /// <summary>
    /// Looks up an unnamed block local of the login-state type first. On a miss it calls
    /// Contacts.LoginLoggedIn and stores the result under the same unnamed key, so later calls on
    /// this block reuse it. A failed lookup returns false and caches nothing.
    /// </summary>
    public bool GetLoggedIn(Block block, ref Contacts.LoginLoggedInResult loggedIn, IError ierror, Context caller)
    {
      Context cGet = new Context(caller, ref nameGetLoggedIn);
      try
      {
        loggedIn = block.GetLocal<Contacts.LoginLoggedInResult>();
        if(loggedIn == null)
        {
          if(Contacts.LoginLoggedIn(block, ref loggedIn, ierror, caller) == false)
            return(false);
          block.SetLocal<Contacts.LoginLoggedInResult>(null, loggedIn);
        }
        return(true);
      }
      catch(Exception ee)
      {
        return(ierror.ExceptionError(cGet, ee));
      }
    }
  }
}
