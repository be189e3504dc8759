/*
 * Expands agent tokens in FormMaker templates. Repeat fetches the agents that the calling agent
 * may see, stores each list row as the block's untyped AgentsList local, and evaluates the body
 * once per row. It appends every result to repeatedBody. Value answers one named field per call.
 * Inside a Repeat it reads the stored row where that row carries the field; otherwise it uses
 * GetAgent to resolve a full Contact from a reassign local, the current row, or the match's
 * customer source. Errors return false through IError, while a missing or non-agent contact
 * returns true and leaves value at its default.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.ActionSteps;
using Sample;

namespace SolriVan.Shared.iService.Objects.FormMaker {

///<summary>The token for getting information on agents.</summary>
public class AdminAgent: IRepeat, IValue {

/// <summary>
/// Each static name is passed by reference to the Context created at the start of its method,
/// labelling that method in error reporting.
/// </summary>
private static string nameRepeat = "FormMaker.AdminAgent.Repeat";
private static string nameValue = "FormMaker.AdminAgent.Value";
private static string nameGetAgent = "FormMaker.AdminAgent.GetAgent";

/// <summary>
/// The same agentsparam value is read again in Repeat, where "chat" also narrows the list to agents
/// with the tenant's chat rights.
/// </summary>
public bool IsRepeatMatch(Match match) {
return
Compare.Comp(match.Groups["agentsparam"].Value, "admin") ||
Compare.Comp(match.Groups["agentsparam"].Value, "chat");
}

public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller) {
Context context = new Context(caller, ref nameRepeat);
try {
// The repeat prefix is lowercased, and String.TrimOrDefault supplies "agent" as its default; child
// FormMakers use it to name loop values.
string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "agent");
Tenant tenant = block.GetLocal<Tenant>("tenant");
string websiteID = block.GetLocal<string>("websiteID");
Contact callingAgent = block.GetLocal<Contact>("callingAgent");
AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
Connection connection = block.GetLocal<Connection>("connection");
AccessRights.SystemRight[] systemRights = null;
// Only the chat form passes system rights; for "admin", systemRights stays null when it reaches
// AgentsGetAll.
if ( Compare.Comp(block.match.Groups["agentsparam"].Value, "chat") ) {
systemRights = tenant.accessRights.agentRightsChat;
}
Agents.AgentsGetAllResult allResult = new Agents.AgentsGetAllResult();
// AgentsGetAll fills allResult.agents for this website, using the calling agent and the access
// rights; a false result stops the whole repeat before any output is appended.
if ( ! Agents.AgentsGetAll(websiteID, callingAgent, accessRights, systemRights, ref allResult, ierror, context) )
return false;
for ( int i = 0, end = allResult.agents.Count; i < end; i++ ) {
// Each child FormMaker gets the index i and the count end, so nested tokens can see their
// position, for example 0 of 3 for the first of three agents.
FormMaker repeater = new FormMaker(parent, block, prefix, i, end);
// Value and GetAgent read this row through GetLocal<AgentsList>() with no key. It is overwritten
// on each pass, so tokens in the body always see the current agent.
block.SetLocal<Agents.AgentsList>(null, allResult.agents[i]);
string repeat = string.Empty;
if ( ! repeater.Evaluate(body, ref repeat, ierror, context) )
return false;
// Output is appended, so text already in repeatedBody is kept. With zero agents nothing is added
// and the method still returns true.
repeatedBody += repeat;
}
return true;
} catch ( System.Exception exception ) {
return ierror.ExceptionError(context, exception);
}
}

public bool IsValueMatch(Match match) {
return match.Groups["agentparam"].Value.Length > 0;
}

public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller) {
Context context = new Context(caller, ref nameValue);
try {
string parameter = match.Groups["agentparam"].Value;
// The row is non-null only inside a Repeat. In that case the id, name, email, login, available and
// name-list fields come straight from it, without loading the contact.
Agents.AgentsList repeatAgent = block.GetLocal<Agents.AgentsList>();
Contact callingAgent = block.GetLocal<Contact>("callingAgent");
AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
Contact agent = null;
// Every branch that calls GetAgent returns true without touching value when no agent is found or
// the contact has no agentInfo. Here that leaves whatever value the caller passed in.
if ( Compare.Comp(parameter, "id") ) {
if ( repeatAgent != null ) {
value = parent.EncodePlain(repeatAgent.contactID);
} else {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
value = parent.EncodePlain(agent.contactID);
}
}
else if ( Compare.Comp(parameter, "firstname") ) {
if ( repeatAgent != null ) {
value = parent.EncodePlain(repeatAgent.firstName);
} else {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
Tenant tenant = block.GetLocal<Tenant>("tenant");
// The first name is the first value of the tenant's first-name contact property on the loaded
// agent.
value = parent.EncodePlain(agent.properties.FirstValue(tenant.contactPropertyDefinitions.propertyFirstName));
}
}
else if ( Compare.Comp(parameter, "lastname") ) {
if ( repeatAgent != null ) {
value = parent.EncodePlain(repeatAgent.lastName);
} else {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
Tenant tenant = block.GetLocal<Tenant>("tenant");
value = parent.EncodePlain(agent.properties.FirstValue(tenant.contactPropertyDefinitions.propertyLastName));
}
}
else if ( Compare.Comp(parameter, "email") ) {
if ( repeatAgent != null ) {
value = parent.EncodePlain(repeatAgent.emailAddress);
} else {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
// BestEmail picks one address from the agent's logins, and String.NotNull is applied to its result
// before encoding.
value = parent.EncodePlain(String.NotNull(BestEmails.BestEmail(agent.logins)));
}
}
else if ( Compare.Comp(parameter, "usertypeID") ) {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
value = parent.EncodePlain(agent.typeID);
}
else if ( Compare.Comp(parameter, "domainuser") ) {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
value = parent.EncodePlain(agent.agentInfo.windowsLoginName);
}
else if ( Compare.Comp(parameter, "isloggedin") ) { // true or false
// Setting "false" first means the no-agent path still yields a boolean string.
value = "false";
if ( repeatAgent != null ) {
value = parent.Encode(repeatAgent.isLoggedIn);
} else {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
Connection connection = block.GetLocal<Connection>("connection");
// Session info has to be loaded before agentInfo.session is read on the next step.
if ( ! agent.LoadSessionInfo(ierror, context) )
return false;
value = parent.Encode(agent.agentInfo.session.isActive);
}
}
else if ( Compare.Comp(parameter, "doemptyinbox") ) {
value = "false";
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
Connection connection = block.GetLocal<Connection>("connection");
bool doEmpty = false;
if ( ! agent.EmptyInboxWhenLoggedOut(ref doEmpty, ierror, context) )
return false;
value = parent.Encode(doEmpty);
}
else if ( Compare.Comp(parameter, "doreceivenotify") ) {
value = "false";
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
Connection connection = block.GetLocal<Connection>("connection");
bool doReceive = false;
if ( ! agent.ReceiveNotifications(ref doReceive, ierror, context) )
return false;
value = parent.Encode(doReceive);
}
else if ( Compare.Comp(parameter, "canchat") ) {
value = "false";
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
// All of the agent's right IDs are gathered into a set, and "canchat" is true only if the set
// contains the tenant's chat-answer right ID.
Sample.StringSet rightIDs = new StringSet();
if ( ! agent.GetAllRights(rightIDs, ierror, context) )
return false;
value = parent.Encode(rightIDs.Has(context.tenant.accessRights.rightChatAnswer.right.rightID));
}
else if ( Compare.Comp(parameter, "timeout") ) {
// The default timeout is set as text first so that the no-agent path returns it. The same default
// is passed into InactivityTimeout, which can replace it.
value = ContactPropertyDefinitions.defaultAgentSettingInactivityTimeoutMinutes.ToString();
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
Connection connection = block.GetLocal<Connection>("connection");
int timeOut = ContactPropertyDefinitions.defaultAgentSettingInactivityTimeoutMinutes;
if ( ! agent.InactivityTimeout(ref timeOut, ierror, context) )
return false;
value = parent.Encode(timeOut);
}
else if ( Compare.Comp(parameter, "departmentnames") ) {
if ( repeatAgent != null ) {
value = parent.EncodePlain(repeatAgent.departmentNames);
} else {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
// Without the admin-agents tab right, value keeps what the caller passed. Names are joined with ",
// ", for example "Sales, Support".
if ( ! accessRights.Has( context.tenant.accessRights.rightTabAdminAgents.right ) )
return true;
if ( ! context.tenant.departments.DepartmentNames(agent.agentInfo.departmentIDs, ", ", ref value, ierror, context) )
return false;
value = parent.EncodePlain(value);
}
}
else if ( Compare.Comp(parameter, "segmentnames") ) {
if ( repeatAgent != null ) {
// The repeat row supplies segentsNames already joined, so no lookup or rights check applies on
// this path.
value = parent.EncodePlain(repeatAgent.segentsNames);
} else {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
if ( ! accessRights.Has( context.tenant.accessRights.rightTabAdminAgents.right ) )
return true;
if ( ! context.tenant.segments.NamesSortedJoined(agent.agentInfo.segmentIDs, ", ", ref value, ierror, context) )
return false;
value = parent.EncodePlain(value);
}
}
else if ( Compare.Comp(parameter, "skillnames") ) {
if ( repeatAgent != null ) {
value = parent.EncodePlain(repeatAgent.skillsNames);
} else {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
if ( ! accessRights.Has( context.tenant.accessRights.rightTabAdminAgents.right ) )
return true;
if ( ! context.tenant.skills.NamesSortedJoined(agent.agentInfo.skillIDs, ", ", ref value, ierror, context) )
return false;
value = parent.EncodePlain(value);
}
}
else if ( Compare.Comp(parameter, "isavailable") ) {
value = "false";
if ( repeatAgent != null ) {
value = parent.Encode(repeatAgent.isAvailable);
} else {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
// In the non-repeat path, availability also requires the admin-agents tab right; without it the
// result stays "false".
if ( ! accessRights.Has( context.tenant.accessRights.rightTabAdminAgents.right ) )
return true;
value = parent.Encode(agent.agentInfo.isAvailable);
}
}
else if ( Compare.Comp(parameter, "lastactivity") ) {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
if ( ! accessRights.Has( context.tenant.accessRights.rightTabAdminAgents.right ) )
return true;
// The session must be loaded to read lastActivity.
if ( ! agent.LoadSessionInfo(ierror, context) )
return false;
// An agent whose lastActivity equals Agents.noActivityTime gets an empty string. Other agents get
// the time converted to UTC in round-trip "o" format, which is not passed through the parent's
// encoders.
if ( agent.agentInfo.session.lastActivity.CompareTo(Agents.noActivityTime) == 0 ) {
value = "";
} else {
value = agent.agentInfo.session.lastActivity.ToUniversalTime().ToString("o");
}
}
else if ( Compare.Comp(parameter, "displayname") ) {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
Connection connection = block.GetLocal<Connection>("connection");
// "Agent " is handed to ContactName along with the agent, and the returned name is then
// plain-encoded.
if ( ! agent.ContactName("Agent ", ref value, ierror, context) )
return false;
value = parent.EncodePlain(value);
}
else if ( Compare.Comp(parameter, "fullname") ) {
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
Connection connection = block.GetLocal<Connection>("connection");
if ( ! agent.FullName(ref value, ierror, context) )
return false;
value = parent.EncodePlain(value);
}
else if ( Compare.Comp(parameter, "allskills") ) {
// JSON branches start from "[]" so a missing agent yields an empty array. Otherwise the collected
// strings are serialized by JavaScriptSerializer, for example ["a","b"], and passed through
// EncodeJson.
value = "[]";
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
List<string> skills = new List<string>();
// Here GetAllSkills fills the list. The "skills" branch below instead copies only
// agentInfo.skillIDs.
if ( ! agent.GetAllSkills(skills, ierror, context) )
return false;
value = parent.EncodeJson(new JavaScriptSerializer().Serialize(skills));
}
else if ( Compare.Comp(parameter, "allsegments") ) {
value = "[]";
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
List<string> allSegments = new List<string>();
StringSet rightIDs = new StringSet();
// Segment access IDs are gathered into a StringSet, and its Values are copied into the list for
// serialization.
if ( ! agent.GetAllSegmentAccess(rightIDs, ierror, context) )
return false;
allSegments = new List<string>(rightIDs.Values);
value = parent.EncodeJson(new JavaScriptSerializer().Serialize(allSegments));
}
else if ( Compare.Comp(parameter, "skills") ) {
value = "[]";
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
List<string> skills = new List<string>(agent.agentInfo.skillIDs.Values);
value = parent.EncodeJson(new JavaScriptSerializer().Serialize(skills));
}
else if ( Compare.Comp(parameter, "segments") ) {
value = "[]";
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
List<string> segments = new List<string>(agent.agentInfo.segmentIDs.Values);
value = parent.EncodeJson(new JavaScriptSerializer().Serialize(segments));
}
else if ( Compare.Comp(parameter, "departments") ) {
value = "[]";
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
List<string> departments = new List<string>(agent.agentInfo.departmentIDs.Values);
value = parent.EncodeJson(new JavaScriptSerializer().Serialize(departments));
}
else if ( Compare.Comp(parameter, "settings") ) {
value = "[]";
if ( ! GetAgent(block, match, ref agent, ierror, context) )
return false;
if ( agent == null || agent.agentInfo == null )
return true;
List<Properties.PropertyGroup> customerProperties = new List<Properties.PropertyGroup>();
// CollectAgentSettings fills property groups for this agent as seen by the calling agent, and
// PropertiesAll renders them with false as its last argument.
if ( ! Properties.CollectAgentSettings(block, agent, customerProperties, callingAgent, ierror, context) )
return false;
value = Property.PropertiesAll(parent, customerProperties, false);
}
else if ( Compare.Comp(parameter, "agentsnum") ) {
value = "0";
// The count and maximum fields need AgentCanRead for the calling agent; without it they return
// "0".
if ( ! AdminAgents.AgentCanRead(callingAgent, accessRights, context) )
return true;
int num = 0;
if ( ! Agents.CountAgents(context.tenant.accessRights.agentRights, ref num, ierror, context) )
return false;
value = parent.Encode(num);
}
else if ( Compare.Comp(parameter, "agentschat") ) {
value = "0";
if ( ! AdminAgents.AgentCanRead(callingAgent, accessRights, context) )
return true;
int num = 0;
// The chat count passes the tenant's chat agent rights where the plain count passes agentRights.
if ( ! Agents.CountAgents(context.tenant.accessRights.agentRightsChat, ref num, ierror, context) )
return false;
value = parent.Encode(num);
}
else if ( Compare.Comp(parameter, "agentsmax") ) {
value = "0";
if ( ! AdminAgents.AgentCanRead(callingAgent, accessRights, context) )
return true;
// CheckRefresh on tenant.agents runs before either maximum is read, and a failure returns false.
if ( ! context.connection.CheckRefresh(ierror, context, context.tenant.agents) )
return false;
value = parent.Encode(context.tenant.agents.maximumAgentCount);
}
else if ( Compare.Comp(parameter, "agentsmaxchat") ) {
value = "0";
if ( ! AdminAgents.AgentCanRead(callingAgent, accessRights, context) )
return true;
if ( ! context.connection.CheckRefresh(ierror, context, context.tenant.agents) )
return false;
value = parent.Encode(context.tenant.agents.maximumChatAgentCount);
}
return true;
} catch ( System.Exception exception ) {
return ierror.ExceptionError(context, exception);
}
}

///<summary>Find the current agent for the FormMaker token, usually from a repeat loop. Returns agent=null if not found.</summary>
public bool GetAgent(Block block, Match match, ref Contact agent, IError ierror, Context caller) {
Context context = new Context(caller, ref nameGetAgent);
try {
// A "repeatReassignAgent" local takes precedence over every other source.
agent = block.GetLocal<Contact>("repeatReassignAgent");
if ( agent != null ) // For the generic ReassignAgent token.
return true;
Agents.AgentsList repeatAgent = block.GetLocal<Agents.AgentsList>();
if ( repeatAgent != null ) {
Tenant tenant = block.GetLocal<Tenant>("tenant");
Connection connection = block.GetLocal<Connection>("connection");
// Inside a Repeat the row's contactID is looked up in the tenant contacts. The method returns true
// even if agent stays null, and this path does not check agentInfo.
if ( ! tenant.contacts.LookForContact(repeatAgent.contactID, ref agent, ierror, context) )
return false;
return true;
}
// Outside a repeat, the contact comes from the match through a "value-agent" source. It is
// assigned only if it has agentInfo, so contacts that are not agents leave agent null.
Block.ContactSource source = new Block.ContactSource("value-agent");
if ( ! block.GetCustomer(match, source, ierror, context) )
return false;
if ( ! source.LoadCustomer(block, ierror, context) )
return false;
if ( source.contact != null && source.contact.agentInfo != null )
agent = source.contact;
return true;
} catch ( System.Exception exception ) {
return ierror.ExceptionError(context, exception);
}
}

} // End of AdminAgent class.

} // End of namespace.
