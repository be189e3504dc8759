/*
 * Plugs into the FormMaker template engine as both a repeat handler and a value handler for admin
 * views of contact property definitions. IsRepeatMatch claims a repeat block when its
 * "contactpropertiesparam" group is "admin". Repeat then loads every definition and evaluates the
 * block body once per definition, publishing that definition's ID as the block local
 * "repeatContactPropertyID". IsValueMatch claims any match with a non-empty "contactpropertyparam"
 * group, and Value resolves one property through the block and renders the requested attribute.
 * Both methods signal failure by returning false, and they route exceptions through
 * ierror.ExceptionError.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects.ActionSteps;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
	public class AdminContactProperty : IRepeat, IValue
	{
		public bool IsRepeatMatch( Match match )
		{
			return ( SolriVan.Compare.Comp( match.Groups[ "contactpropertiesparam" ].Value, "admin" ) );
		}
		/// <summary>
		/// Static, so every instance shares it; it is passed by reference to each Context that
		/// Repeat builds.
		/// </summary>
		private static string nameRepeat;
		public bool Repeat( FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller )
		{
			Context context = new Context( caller, ref nameRepeat );
			try
			{
				// The prefix is lowercased, and TrimOrDefault falls back to "contactprop" when the
				// group yields nothing usable.
				string repeatPrefix = SolriVan.String.TrimOrDefault( block.match.Groups[ "repeatprefix" ].Value.ToLower(), "contactprop" );
				Tenant tenant = block.GetLocal<Tenant>( "tenant" );
				string websiteID = block.GetLocal<string>( "websiteID" );
				Contact callingAgent = block.GetLocal<Contact>( "callingAgent" );
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>( "accessRights" );
				SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>( "connection" );

				List<ContactPropertyDefinitions.Definition> definitions = new List<ContactPropertyDefinitions.Definition>();
				// If loading fails, the method returns false before any output is produced. An
				// empty definition list skips the loop, so repeatedBody is left unchanged and the
				// method returns true.
				if ( !ContactPropertyDefinitions.ContactPropertyDefinitionsGetAll( block, definitions, ierror, context ) )
					return false;

				// Each pass builds a child FormMaker from the prefix, index i and total count. It
				// sets the local before Evaluate, so the body sees the current definition's ID and
				// not the previous one.
				for ( int i = 0, count = definitions.Count ; i < count ; i++ ) {
					FormMaker eval = new FormMaker( parent, block, repeatPrefix, i, count );
					block.SetLocal( "repeatContactPropertyID", definitions[ i ].propertyID );
					string repeatedValue = "";
					// A failure part way through returns false, but repeatedBody keeps the text
					// already appended for earlier definitions.
					if ( !eval.Evaluate( body, ref repeatedValue, ierror, context ) )
						return false;
					// The text is appended rather than assigned, so anything the caller placed in
					// repeatedBody is kept ahead of the repeated output.
					repeatedBody += repeatedValue;
				}
				return true;
			}
			catch ( Exception x ) {
				return ierror.ExceptionError( context, x );
			}
		}

		/// <summary>
		/// Any non-empty qualifier is accepted here. Qualifiers that no branch in Value recognises
		/// still succeed, with an empty value.
		/// </summary>
		public bool IsValueMatch( Match match )
		{
			return match.Groups[ "contactpropertyparam" ].Value.Length > 0;
		}

		private static string nameValue;
		public bool Value( FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller )
		{
			Context context = new Context( caller, ref nameValue );
			try
			{
				// The value is cleared up front, so an early return with true yields an empty
				// string unless the branch has already set a default.
				value = "";

				Block.ContactPropertySource contactPropertySource = new Block.ContactPropertySource( "value-contactproperty" );
				// The property is located from the match and then loaded. A failure at either step
				// returns false.
				if ( !block.GetContactProperty( match, contactPropertySource, ierror, context ) ) return false;
				if ( !contactPropertySource.LoadContactProperty( block, ierror, context ) ) return false;

				Tenant tenant = block.GetLocal<Tenant>( "tenant" );
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>( "accessRights" );
				SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>( "connection" );
				Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
				Contact callingAgent = block.GetLocal<Contact>( "callingAgent" );

				// Boolean qualifiers set "false" before the null check, so a missing property
				// renders as "false" rather than empty; for example, "isdate" with no property
				// gives "false". Text qualifiers leave the value empty instead.
				string qualify = match.Groups[ "contactpropertyparam" ].Value;
				if ( SolriVan.Compare.Comp( qualify, "id" ) ) {
					if ( contactPropertySource.property == null ) return true;
					value = parent.EncodePlain( contactPropertySource.property.propertyID );
				}
				else if ( SolriVan.Compare.Comp( qualify, "name" ) ) {
					if ( contactPropertySource.property == null ) return true;
					value = parent.EncodePlain( contactPropertySource.property.name );
				}
				else if ( SolriVan.Compare.Comp( qualify, "shared" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.isShared );
				}
				else if ( SolriVan.Compare.Comp( qualify, "iseditable" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.isOwnerEditable );
				}
				else if ( SolriVan.Compare.Comp( qualify, "isviewable" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.isOwnerViewable );
				}
				else if ( SolriVan.Compare.Comp( qualify, "isdate" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.IsDate() );
				}
				else if ( SolriVan.Compare.Comp( qualify, "isdatetime" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.IsDatetime() );
				}
				else if ( SolriVan.Compare.Comp( qualify, "isnumber" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.IsNumber() );
				}
				else if ( SolriVan.Compare.Comp( qualify, "isinteger" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.IsInteger() );
				}
				else if ( SolriVan.Compare.Comp( qualify, "purpose" ) ) {
					if ( contactPropertySource.property == null ) return true;
					// A property with isAgentSetting true renders "Agent", and any other property
					// renders "Contact".
					value = parent.EncodePlain( contactPropertySource.property.isAgentSetting ? "Agent" : "Contact" );
				}
				else if ( SolriVan.Compare.Comp( qualify, "allowmultiple" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.allowMultiple );
				}
				else if ( SolriVan.Compare.Comp( qualify, "hasdescription" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.hasDescriptions );
				}
				else if ( SolriVan.Compare.Comp( qualify, "ismultiline" ) ) {
					value = "false";
					if ( contactPropertySource.property == null ) return true;
					value = parent.Encode( contactPropertySource.property.isMultiLine );
				}
				else if ( SolriVan.Compare.Comp( qualify, "segmentID" ) ) {
					if ( contactPropertySource.property == null ) return true;
					value = parent.EncodePlain( contactPropertySource.property.ownerSegmentID );
				}
				else if ( SolriVan.Compare.Comp( qualify, "segmentname" ) ) {
					if ( contactPropertySource.property == null ) return true;
					string segmentID = null;
					// The hidden segment ID is read from context.tenant, while the name lookup
					// below uses the block's tenant local.
					if ( !context.tenant.segments.GetHiddenSegmentID( ref segmentID, ierror, context ) )
						return false;
					// A property owned by the hidden segment renders as "Global" without a name
					// lookup.
					if ( SolriVan.CompareID.SameID( contactPropertySource.property.ownerSegmentID, segmentID ) ) {
						value = parent.EncodePlain( "Global" );
						return true;
					}
					// GetSegmentName writes the raw name straight into value, which is then
					// encoded in place.
					if ( !tenant.segments.GetSegmentName( contactPropertySource.property.ownerSegmentID, ref value, ierror, context ) )
						return false;
					value = parent.EncodePlain( value );
				}
				else if ( SolriVan.CompareID.SameID( qualify, "type" ) ) {
					if ( contactPropertySource.property == null ) return true;
					// A detail type ID takes precedence, then a value property ID, then the
					// special type. For example, a valueDetailTypeID of "7" gives "detail7"
					// whatever the other two fields hold.
					string type =
						SolriVan.CompareID.NotEmpty( contactPropertySource.property.valueDetailTypeID ) ?
						"detail" + contactPropertySource.property.valueDetailTypeID :
						SolriVan.CompareID.NotEmpty( contactPropertySource.property.valuePropertyID ) ?
						"property" + contactPropertySource.property.valuePropertyID :
						contactPropertySource.property.valueSpecialType;
					value = parent.EncodePlain( type );
				}
				else if ( SolriVan.CompareID.SameID( qualify, "typedescription" ) ) {
					if ( contactPropertySource.property == null ) return true;
					// When there is no description detail type, the result is the fixed string
					// "text".
					string typeDescription =
						SolriVan.CompareID.NotEmpty( contactPropertySource.property.descriptionDetailTypeID ) ?
						"detail" + contactPropertySource.property.descriptionDetailTypeID :
						 "text";
					value = parent.EncodePlain( typeDescription );
				}
				else if ( SolriVan.CompareID.SameID( qualify, "defaultvalue" ) ) {
					if ( contactPropertySource.property == null ) return true;
					// The tenant default passes through String.NotNull before it is encoded.
					value = parent.EncodePlain( SolriVan.String.NotNull( contactPropertySource.property.tenantDefaultValue ) );
				}
				else if ( SolriVan.CompareID.SameID( qualify, "deleteeffects" ) ) {
					// The default "[]" means a missing property yields an empty JSON array with
					// success.
					value = "[]";
					if ( contactPropertySource.property == null ) return true;
					// The permission check runs only once a property exists. A denied check
					// returns false rather than an empty array.
					if ( !AdminInteractionProperties.CanInteractionProperty( callingAgent, accessRights, ierror, context ) )
						return false;
					var delete_effects = new ContactPropertyDefinitions.ContactPropertyDefinitionsDeleteEffectResult();
					if ( !delete_effects.For( contactPropertySource.property, ierror, context ) )
						return false;
					// The filled result object is serialized with JavaScriptSerializer and handed
					// to EncodeJson.
					value = parent.EncodeJson( new JavaScriptSerializer().Serialize( delete_effects ) );
				}
				else if ( SolriVan.CompareID.SameID( qualify, "typelist" ) ) {
					value = "[]";
					// Callers with no agent, no agentInfo, or no admin interaction properties
					// right get "[]" and success rather than an error.
					if ( callingAgent == null || callingAgent.agentInfo == null || ( !accessRights.Has( context.tenant.accessRights.rightTabAdminInteractionProperties.right ) && !accessRights.Has( context.tenant.accessRights.rightTabAdminInteractionProperties.right ) ) ) return true;
					List<ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList> json = new List<ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList>();
					// SQL types come first, in key-sorted order, each named from the sqlTypes map.
					// Tenant detail lists follow as "detail" plus their ID, the same form the
					// "type" branch produces, so a property's type value matches one entry's
					// typeID.
					foreach ( string sqlTypeID in Properties.sqlTypes.KeysSorted() ) {
						string sqlType = Properties.sqlTypes[ sqlTypeID ];
						json.Add( new ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList() { name = sqlType, typeID = sqlTypeID } );
					}
					List<string> detailIDs = new List<string>();
					if ( !tenant.lists.DetailIDsSorted( ref detailIDs, ierror, context ) ) return false;
					foreach ( string detailID in detailIDs ) {
						ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList type = new ContactPropertyDefinitions.ContactPropertyDefinitionsTypesList();
						type.typeID = "detail" + detailID;
						// The name is written directly into the entry's field by reference. A
						// failed lookup aborts the whole list with false.
						if ( !tenant.lists.GetDetailName( detailID, ref type.name, ierror, context ) ) return false;
						json.Add( type );
					}
					value = parent.EncodeJson( new JavaScriptSerializer().Serialize( json ) );
				}
				// Unrecognised qualifiers arrive here with value still empty.
				return true;
			}
			catch ( Exception x ) {
				return ierror.ExceptionError( context, x );
			}
		}
	}
}
