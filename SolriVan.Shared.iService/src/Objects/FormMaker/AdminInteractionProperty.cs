/*
 * Expands interaction-property tokens in FormMaker templates. Repeat loads every interaction
 * property definition and evaluates the body once for each, with that definition's ID stored in
 * the "repeatIntPropertyID" block local. Value first resolves one property through a
 * Block.InteractionPropertySource, then returns a single encoded attribute chosen by the
 * intpropertyparam group. Boolean fields default to "false" and JSON fields to "[]". Delete
 * effects and the type list additionally need a calling agent with agentInfo and the admin
 * interaction-properties tab right.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.FormMaker {

///<summary>The token for getting information on interaction properties.</summary>
public class AdminInteractionProperty : IRepeat, IValue {

private static string nameRepeat = "FormMaker.AdminInteractionProperty.Repeat";
private static string nameValue = "FormMaker.AdminInteractionProperty.Value";

public bool IsRepeatMatch(Match match) {
// Only the "admin" value of intpropertiesparam starts a repeat.
return Compare.Comp(match.Groups["intpropertiesparam"].Value, "admin");
}

public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller) {
Context context = new Context(caller, ref nameRepeat);
try {
// The prefix comes from the repeatprefix group, with "intprop" supplied as the default.
string prefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "intprop");
Tenant tenant = block.GetLocal<Tenant>("tenant");
string websiteID = block.GetLocal<string>("websiteID");
Contact callingAgent = block.GetLocal<Contact>("callingAgent");
AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
Connection connection = block.GetLocal<Connection>("connection");
InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult allResult = new InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAllResult();
List<InteractionPropertyDefinition> properties = new List<InteractionPropertyDefinition>();
// GetAll fills the properties list, which drives the loop, and also receives allResult; a false
// result stops the repeat before any output.
if ( ! InteractionPropertyDefinitions.InteractionPropertyDefinitionsGetAll(block, properties, allResult, ierror, context) )
return false;
for ( int i = 0, end = properties.Count; i < end; i++ ) {
FormMaker repeater = new FormMaker(parent, block, prefix, i, end);
// The local is overwritten on every pass so nested tokens see the current definition's ID.
block.SetLocal("repeatIntPropertyID", properties[i].propertyID);
string repeat = string.Empty;
if ( ! repeater.Evaluate(body, ref repeat, ierror, context) )
return false;
repeatedBody += repeat;
}
return true;
} catch ( System.Exception exception ) {
return ierror.ExceptionError(context, exception);
}
}

public bool IsValueMatch(Match match) {
return match.Groups["intpropertyparam"].Value.Length > 0;
}

public bool Value(FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller) {
Context context = new Context(caller, ref nameValue);
try {
// Clearing value first means parameters that set no default return an empty string when no
// property is found or the parameter matches no branch.
value = string.Empty;
Block.InteractionPropertySource source = new Block.InteractionPropertySource("value-intproperty");
// The property is resolved and loaded before the parameter is examined, so a failed lookup or load
// returns false for every parameter.
if ( ! block.GetInteractionProperty(match, source, ierror, context) )
return false;
if ( ! source.LoadInteractionProperty(block, ierror, context) )
return false;
Tenant tenant = block.GetLocal<Tenant>("tenant");
AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
Connection connection = block.GetLocal<Connection>("connection");
Sample.StringSet segmentIDs = block.MakeValue<Sample.StringSet>("accessibleSegmentIDs");
Contact callingAgent = block.GetLocal<Contact>("callingAgent");
string parameter = match.Groups["intpropertyparam"].Value;
if ( Compare.Comp(parameter, "id") ) {
if ( source.property == null )
return true;
value = parent.EncodePlain(source.property.propertyID);
}
else if ( Compare.Comp(parameter, "name") ) {
if ( source.property == null )
return true;
value = parent.EncodePlain(source.property.name);
}
else if ( Compare.Comp(parameter, "shared") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.isShared);
}
else if ( Compare.Comp(parameter, "isrequired") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.isRequired);
}
else if ( Compare.Comp(parameter, "iseditable") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.isOwnerEditable);
}
else if ( Compare.Comp(parameter, "isviewable") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.isOwnerViewable);
}
else if ( Compare.Comp(parameter, "isdate") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.IsDate());
}
else if ( Compare.Comp(parameter, "isdatetime") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.IsDatetime());
}
else if ( Compare.Comp(parameter, "isnumber") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.IsNumber());
}
else if ( Compare.Comp(parameter, "isinteger") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.IsInteger());
}
else if ( Compare.Comp(parameter, "purpose") ) {
if ( source.property == null )
return true;
value = parent.EncodePlain(source.property.purpose);
}
else if ( Compare.Comp(parameter, "isfindanswer") ) {
value = "false";
if ( source.property == null )
return true;
// The flag is true when the property's purpose equals the FindAnswer type constant under
// Compare.Comp. The question flag below works the same way.
value = parent.Encode(Compare.Comp(source.property.purpose, InteractionPropertyDefinition.typePropertyTypeFindAnswer));
}
else if ( Compare.Comp(parameter, "isquestion") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(Compare.Comp(source.property.purpose, InteractionPropertyDefinition.typePropertyTypeQuestion));
}
else if ( Compare.Comp(parameter, "allowmultiple") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.allowMultiple);
}
else if ( Compare.Comp(parameter, "hasdescription") ) {
value = "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.hasDescriptions);
}
else if ( Compare.Comp(parameter, "ismultiline") ) {
value= "false";
if ( source.property == null )
return true;
value = parent.Encode(source.property.isMultiLine);
}
else if ( Compare.Comp(parameter, "segmentID") ) {
if ( source.property == null )
return true;
value = parent.EncodePlain(source.property.segmentID);
}
else if ( Compare.Comp(parameter, "segmentname") ) {
if ( source.property == null )
return true;
// The segment ID is turned into a name through the tenant's segments before encoding.
if ( ! tenant.segments.GetSegmentName(source.property.segmentID, ref value, ierror, context) )
return false;
value = parent.EncodePlain(value);
}
else if ( CompareID.SameID(parameter, "type") ) {
if ( source.property == null )
return true;
// The type is chosen in order: a detail type ID gives "detail" plus that ID, for example
// "detail7". Otherwise a value property definition gives "property" plus its propertyID. Failing
// both, valueSpecialType is used as it stands.
string typeID = CompareID.NotEmpty(source.property.detailTypeID) ? "detail" + source.property.detailTypeID :
source.property.valuePropertyDefinition != null ? "property" + source.property.valuePropertyDefinition.propertyID : source.property.valueSpecialType;
value = parent.EncodePlain(typeID);
}
else if ( CompareID.SameID(parameter, "typedescription") ) {
if ( source.property == null )
return true;
// The description type is "detail" plus descriptionDetailTypeID when that ID is set, otherwise
// "text".
string typeID = CompareID.NotEmpty(source.property.descriptionDetailTypeID) ? "detail" + source.property.descriptionDetailTypeID : "text";
value = parent.EncodePlain(typeID);
}
else if ( CompareID.SameID(parameter, "deleteeffects") ) {
value = "[]";
if ( source.property == null )
return true;
// Without a calling agent that has agentInfo and the admin interaction-properties tab right, the
// result stays "[]".
if ( callingAgent == null || callingAgent.agentInfo == null || ! accessRights.Has(context.tenant.accessRights.rightTabAdminInteractionProperties.right) )
return true;
InteractionPropertyDefinitions.InteractionPropertyDefinitionsDeleteEffectResult deleteEffects = new InteractionPropertyDefinitions.InteractionPropertyDefinitionsDeleteEffectResult();
// For fills the result object for this property, and the whole object is serialized to JSON.
if ( ! deleteEffects.For(source.property, ierror, context) )
return false;
value = parent.EncodeJson(new JavaScriptSerializer().Serialize(deleteEffects));
}
else if ( CompareID.SameID(parameter, "typelist") ) {
value = "[]";
// When the calling agent has no agentInfo or lacks the admin interaction-properties tab right, the
// type list stays "[]".
if ( callingAgent == null || callingAgent.agentInfo == null ||
( ! accessRights.Has(context.tenant.accessRights.rightTabAdminInteractionProperties.right) &&
! accessRights.Has(context.tenant.accessRights.rightTabAdminInteractionProperties.right) ) )
return true;
List<ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList> typesList = new List<ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList>();
// SQL types are listed first, in sorted key order, each with its name. Detail list types follow
// with typeID "detail" plus the detail ID, giving entries such as {name, typeID}.
foreach ( string typeID in Properties.sqlTypes.KeysSorted() ) {
string name = Properties.sqlTypes[typeID];
typesList.Add(new ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList() { name= name, typeID= typeID });
}
List<string> detailIDs = new List<string>();
if ( ! tenant.lists.DetailIDsSorted(ref detailIDs, ierror, context) )
return false;
foreach ( string detailID in detailIDs ) {
ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList listType = new ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList();
listType.typeID = "detail" + detailID;
// The detail name is written straight into listType.name through the ref argument, and a failed
// lookup abandons the whole list.
if ( ! tenant.lists.GetDetailName(detailID, ref listType.name, ierror, context) )
return false;
typesList.Add(listType);
}
value = parent.EncodeJson(new JavaScriptSerializer().Serialize(typesList));
}
return true;
} catch ( System.Exception exception ) {
return ierror.ExceptionError(context, exception);
}
}

} // End of AdminInteractionProperty class.

} // End of namespace.
