/*
 * Renders topic data into form templates, either as a repeated block over many topics or as one
 * field of a single topic. Repeat gathers topic IDs from the caller's accessible standard
 * segments, in segment name order. It then evaluates the block body once per topic through a
 * nested FormMaker, handing each pass its topic through the block local "repeatTopicID". Value
 * resolves a topic through Block.GetTopic into a TopicSource and picks the field from the
 * "topicparam" group. Both methods signal failure by returning false. Exceptions are routed to
 * IError.ExceptionError.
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
	/// <summary>
	/// Template handler for topics: Repeat walks topics segment by segment, Value renders one field
	/// of the topic chosen by the match.
	/// </summary>
	public class AdminTopic : IRepeat, IValue
	{
		/// <summary>
		/// Reads only the topicsparam group. Repeat re-reads the same group to choose its branch,
		/// so the words accepted here must stay in step with the "deleted" check there.
		/// </summary>
		public bool IsRepeatMatch( Match match )
		{
			// Repeats for "admin" (topics that are not deleted) and for "deleted".
			return ( SolriVan.Compare.Comp( match.Groups[ "topicsparam" ].Value, "admin" ) || SolriVan.Compare.Comp( match.Groups[ "topicsparam" ].Value, "deleted" ) );
		}
		/// <summary>
		/// Static and passed by reference to each Context built in Repeat, so every call on every
		/// instance shares this one field.
		/// </summary>
		private static string nameRepeat;
		/// <summary>
		/// Appends to repeatedBody and never clears it, so text already there is kept. On a false
		/// return, any rows evaluated before the failure have already been appended.
		/// </summary>
		public bool Repeat( FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller )
		{
			Context context = new Context( caller, ref nameRepeat );
			try {
				// The prefix is lower-cased, falls back to "topic" through TrimOrDefault, and is
				// passed to each nested FormMaker together with the row index and the total count.
				string repeatPrefix = SolriVan.String.TrimOrDefault( block.match.Groups[ "repeatprefix" ].Value.ToLower(), "topic" );
				// Any accepted value other than "deleted" (that is, "admin") takes the non-deleted
				// branch below.
				bool deleted = SolriVan.Compare.Comp( block.match.Groups[ "topicsparam" ].Value, "deleted" );

				// Collects IDs from every segment in turn; its final order is the order the rows
				// render in.
				List<string> topicIDs = new List<string>();

				Tenant tenant = block.GetLocal<Tenant>( "tenant" );
				// The right list and the accessible segment set come from the block through
				// MakeValue, while the tenant is read as a plain local.
				AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>( "accessRights" );
				SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>( "connection" );
				Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
				// A caller without any of these three tab rights gets no rows, and the call still
				// succeeds.
				if ( !accessRights.Has( tenant.accessRights.rightTabTopAdminTools.right ) && !accessRights.Has( tenant.accessRights.rightTabTopMessageQueue.right ) && !accessRights.Has( tenant.accessRights.rightTabTopCustomerInfo.right ) )
					return true;

				Segment.List segments = new Segment.List();
				// Fills segments from the accessible segment IDs. A false return here ends the
				// repeat before any row is rendered.
				if ( !tenant.segments.LoadSegmentList( accessibleSegmentIDs, segments, ierror, context ) ) return false;

				// Segments are visited by name and only standard ones are used, so each segment's
				// topics stay together in segment name order.
				foreach ( Segment segment in segments.ItemsSortedByName() ) {
					// Non-standard segments contribute no topics in either branch.
					if ( !segment.isStandard )
						continue;
					if ( !deleted ) {
						// Non-deleted topics come in the tree order TopicsIDSortedTree produces
						// for the segment; the filter keeps only topics not marked deleted.
						if ( !tenant.topics.TopicsIDSortedTree( segment.segmentID, delegate( string tID, ref bool include ) { bool isDeleted = false; if ( !tenant.topics.GetTopicIsDeleted( tID, ref isDeleted, ierror, context ) ) return false; include = !isDeleted; return true; }, ref topicIDs, ierror, context ) ) return false;
					}
					else { // deleted
						// A fresh list per segment keeps the name sort below inside this segment.
						// Sorting topicIDs as a whole would interleave topics from different
						// segments.
						List<string> deletedTopicIDs = new List<string>();
						// Deleted topics have no tree, so all topics are scanned and kept only
						// when deleted and owned by the current segment.
						if ( !tenant.topics.TopicsIDs( delegate( string tID, ref bool include ) { string segmentID = null; if ( !tenant.topics.GetTopicSegmentID( tID, ref segmentID, ierror, context ) ) return false; bool isDeleted = false; if ( !tenant.topics.GetTopicIsDeleted( tID, ref isDeleted, ierror, context ) ) return false; include = isDeleted && SolriVan.CompareID.SameID( segmentID, segment.segmentID ); return true; }, ref deletedTopicIDs, ierror, context ) ) return false;
						// Sorted by name; a failed name lookup in the comparer is ignored and
						// leaves that name empty, so such a topic sorts as an empty name.
						deletedTopicIDs.Sort( delegate( string l, string r ) { string lName = ""; string rName = ""; tenant.topics.GetTopicName( l, ref lName, ierror, context ); tenant.topics.GetTopicName( r, ref rName, ierror, context ); return SolriVan.Compare.CompTo( lName, rName ); } );
						// Appended only after sorting, so this segment's deleted topics follow
						// those of the segments named before it.
						topicIDs.AddRange( deletedTopicIDs );
					}
				}

				// count is read once and handed to every FormMaker as the row total. For example,
				// three topics give the passes i = 0, 1 and 2, each told count 3.
				for ( int i = 0, count = topicIDs.Count ; i < count ; i++ ) {
					// Each row gets its own FormMaker, built from the same parent and block but
					// with its own index.
					FormMaker eval = new FormMaker( parent, block, repeatPrefix, i, count );
					// Each nested evaluation reads the current topic through this local, so it
					// must be set before Evaluate.
					block.SetLocal( "repeatTopicID", topicIDs[ i ] );
					// Starts empty each pass, so only this row's output is appended. A failed
					// Evaluate stops the loop at once.
					string repeatedValue = "";
					if ( !eval.Evaluate( body, ref repeatedValue, ierror, context ) ) return false;
					repeatedBody += repeatedValue;
				}
				return true;
			}
			catch ( Exception x ) {
				// Whatever ExceptionError returns becomes the result of Repeat.
				return ierror.ExceptionError( context, x );
			}
		}

		/// <summary>
		/// Any non-empty qualifier matches, even an unknown one; Value then leaves an unknown
		/// qualifier as an empty string and still returns true.
		/// </summary>
		public bool IsValueMatch( Match match )
		{
			return match.Groups[ "topicparam" ].Value.Length > 0;
		}

		/// <summary>
		/// Shared across all calls in the same way as nameRepeat, and passed by reference to each
		/// Context built in Value.
		/// </summary>
		private static string nameValue;
		/// <summary>
		/// Writes the rendered field into value and returns true, including when no topic is found.
		/// It returns false only when a lookup or load fails.
		/// </summary>
		public bool Value( FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller )
		{
			Context context = new Context( caller, ref nameValue );
			try {
				// Cleared first so that an unknown qualifier or a topic that cannot be found
				// yields an empty string.
				value = "";

				// GetTopic fills whichever of this source's members fit the match. The branches
				// below test those members to decide where a field is read from.
				Block.TopicSource topicSource = new Block.TopicSource( "value-topic" );
				if ( !block.GetTopic( match, topicSource, ierror, context ) ) return false;
				string qualify = match.Groups[ "topicparam" ].Value;
				// Each qualifier tries the sources in a fixed order: a bare topic ID, then the
				// preloaded list rows, and only then a full topic load. The first one present
				// wins.
				if ( SolriVan.Compare.Comp( qualify, "id" ) ) {
					// The ID is encoded through EncodePlain whichever source supplied it.
					if ( topicSource.topicID != null ) value = parent.EncodePlain( topicSource.topicID );
					else if ( topicSource.findAnswerTopic != null ) value = parent.EncodePlain( topicSource.findAnswerTopic.topicID );
					else if ( topicSource.adminTopic != null ) value = parent.EncodePlain( topicSource.adminTopic.topicID );
					else if ( topicSource.superviseTopic != null ) value = parent.EncodePlain( topicSource.superviseTopic.topicID );
					else if ( topicSource.interactionSearch != null ) value = parent.EncodePlain( topicSource.interactionSearch.topicID );
					else if ( topicSource.messageSearch != null ) value = parent.EncodePlain( topicSource.messageSearch.topicID );
					else if ( topicSource.interactionList != null ) value = parent.EncodePlain( topicSource.interactionList.topicID );
					else {
						if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
						// A load that succeeds but finds no topic leaves value empty and still
						// reports success.
						if ( topicSource.topic == null ) return true;
						value = parent.EncodePlain( topicSource.topic.topicID );
					}
				}
				else if ( SolriVan.Compare.Comp( qualify, "parentid" ) ) {
					if ( topicSource.topicID != null ) {
						// value doubles as the lookup buffer here and is then encoded in place.
						// Rows from searches and lists are not consulted for the parent ID, so
						// those sources fall through to a full load.
						if ( !context.tenant.topics.GetTopicParentID( topicSource.topicID, ref value, ierror, context ) ) return false;
						value = parent.EncodePlain( value );
					}
					else if ( topicSource.findAnswerTopic != null ) value = parent.EncodePlain( topicSource.findAnswerTopic.parentID );
					else if ( topicSource.adminTopic != null ) value = parent.EncodePlain( topicSource.adminTopic.parentID );
					else {
						if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
						if ( topicSource.topic == null ) return true;
						value = parent.EncodePlain( topicSource.topic.parentID );
					}
				}
				else if ( SolriVan.Compare.Comp( qualify, "name" ) ) {
					if ( topicSource.topicID != null ) {
						// The name is read straight from storage when only a bare ID is known; the
						// other sources carry it on their rows.
						if ( !context.tenant.topics.GetTopicName( topicSource.topicID, ref value, ierror, context ) ) return false;
						value = parent.EncodePlain( value );
					}
					else if ( topicSource.findAnswerTopic != null ) value = parent.EncodePlain( topicSource.findAnswerTopic.name );
					else if ( topicSource.adminTopic != null ) value = parent.EncodePlain( topicSource.adminTopic.name );
					else if ( topicSource.interactionSearch != null ) value = parent.EncodePlain( topicSource.interactionSearch.topicName );
					else if ( topicSource.messageSearch != null ) value = parent.EncodePlain( topicSource.messageSearch.topicName );
					else if ( topicSource.interactionList != null ) value = parent.EncodePlain( topicSource.interactionList.topicName );
					else {
						if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
						if ( topicSource.topic == null ) return true;
						value = parent.EncodePlain( topicSource.topic.name );
					}
				}
				else if ( SolriVan.Compare.Comp( qualify, "messagecount" ) ) {
					// Counts exist only on certain list rows; every other source renders "0".
					value = "0";
					// Unlike most fields, the count goes through Encode rather than EncodePlain.
					if ( topicSource.findAnswerTopic != null ) value = parent.Encode( topicSource.findAnswerTopic.messageCount );
				}
				else if ( SolriVan.Compare.Comp( qualify, "segmentid" ) ) {
					if ( topicSource.topicID != null ) {
						// Search rows carry a segment ID, but message-search rows do not, so that
						// source falls through to a full load.
						if ( !context.tenant.topics.GetTopicSegmentID( topicSource.topicID, ref value, ierror, context ) ) return false;
						value = parent.EncodePlain( value );
					}
					else if ( topicSource.findAnswerTopic != null ) value = parent.EncodePlain( topicSource.findAnswerTopic.segmentID );
					else if ( topicSource.adminTopic != null ) value = parent.EncodePlain( topicSource.adminTopic.segmentID );
					else if ( topicSource.interactionSearch != null ) value = parent.EncodePlain( topicSource.interactionSearch.segmentID );
					else if ( topicSource.interactionList != null ) value = parent.EncodePlain( topicSource.interactionList.segmentID );
					else {
						if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
						if ( topicSource.topic == null ) return true;
						value = parent.EncodePlain( topicSource.topic.segmentID );
					}
				}
				else if ( SolriVan.Compare.Comp( qualify, "segmentname" ) ) {
					if ( topicSource.topicID != null ) {
						string segmentID = null;
						// Needs two lookups, the segment ID first and then its name. A failure of
						// either one returns false with value left unencoded.
						if ( !context.tenant.topics.GetTopicSegmentID( topicSource.topicID, ref segmentID, ierror, context ) ) return false;
						if ( !context.tenant.segments.GetSegmentName( segmentID, ref value, ierror, context ) ) return false;
						value = parent.EncodePlain( value );
					}
					else if ( topicSource.findAnswerTopic != null ) value = parent.EncodePlain( topicSource.findAnswerTopic.segmentName );
					else if ( topicSource.adminTopic != null ) value = parent.EncodePlain( topicSource.adminTopic.segmentName );
					else {
						if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
						if ( topicSource.topic == null ) return true;
						if ( !context.tenant.segments.GetSegmentName( topicSource.topic.segmentID, ref value, ierror, context ) ) return false;
						value = parent.EncodePlain( value );
					}
				}
				else if ( SolriVan.Compare.Comp( qualify, "visibility" ) ) {
					if ( topicSource.topicID != null ) {
						// A failed lookup returns early, so this DELETED starting value is never
						// rendered.
						Topic.Visibility visibility = Topic.Visibility.DELETED;
						if ( !context.tenant.topics.GetTopicVisibility( topicSource.topicID, ref visibility, ierror, context ) ) return false;
						// Renders the enum name in lower case. Row sources hand over their
						// visibility text as it is stored.
						value = parent.EncodePlain( visibility.ToString().ToLower() );
					}
					else if ( topicSource.findAnswerTopic != null ) value = parent.EncodePlain( topicSource.findAnswerTopic.visibility );
					else if ( topicSource.adminTopic != null ) value = parent.EncodePlain( topicSource.adminTopic.visibility );
					else {
						if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
						if ( topicSource.topic == null ) return true;
						// Deleted is checked before public, so a topic flagged both ways renders
						// "deleted".
						if ( topicSource.topic.isDeleted ) value = parent.EncodePlain( "deleted" );
						else if ( topicSource.topic.isPublic ) value = parent.EncodePlain( "public" );
						else value = parent.EncodePlain( "private" );
					}
				}
				else if ( SolriVan.Compare.Comp( qualify, "selectoptionprefix" ) ) {
					// This qualifier always needs the full topic, because the prefix depends on
					// walking its parents.
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					// A root topic gets an empty prefix; the segment name looked up here is not
					// used in the value.
					if ( SolriVan.Compare.Empty( topicSource.topic.parentID ) ) {
						string segmentName = null;
						if ( !context.tenant.segments.GetSegmentName( topicSource.topic.segmentID, ref segmentName, ierror, context ) ) return false;
						value = parent.EncodePlain( "" );
					}
					else {
						// descendant is replaced by each parent as LoadTopic writes through the
						// ref argument.
						Topic descendant = topicSource.topic; value = "";
						// Adds ". . " per ancestor, so a grandchild of a root gets ". . . . ".
						// Each step loads the parent from storage, and the loop stops at a topic
						// with no parent ID.
						while ( SolriVan.CompareID.NotEmpty( descendant.parentID ) ) { value += ". . "; if ( !context.tenant.topics.LoadTopic( descendant.parentID, ref descendant, ierror, context ) ) return false; }
						// The dot string is encoded only once the walk has finished.
						value = parent.EncodePlain( value );
					}
				}
				else if ( SolriVan.Compare.Comp( qualify, "opencount" ) ) {
					value = "0";
					// Both counts exist only on supervise rows; approvecount renders their
					// pendingCount.
					if ( topicSource.superviseTopic != null ) value = parent.Encode( topicSource.superviseTopic.openCount );
				}
				else if ( SolriVan.Compare.Comp( qualify, "approvecount" ) ) {
					value = "0";
					if ( topicSource.superviseTopic != null ) value = parent.Encode( topicSource.superviseTopic.pendingCount );
				}
				else if ( SolriVan.CompareID.SameID( qualify, "answerproperties" ) || SolriVan.CompareID.SameID( qualify, "questionproperties" ) || SolriVan.CompareID.SameID( qualify, "caseproperties" ) || SolriVan.CompareID.SameID( qualify, "findanswerproperties" ) ) {
					// If no topic is found, this "[]" is returned without passing through
					// EncodeJson.
					value = "[]";
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					// The calling agent is read from the block only to decide the isAgent flag
					// passed to the property lookup.
					Contact callingAgent = block.GetLocal<Contact>( "callingAgent" );
					Sample.StringSet accessibleSegmentIDs = block.MakeValue<Sample.StringSet>( "accessibleSegmentIDs" );
					// Visibility is taken for the whole tree, not only this topic.
					Topic.Visibility visibility = Topic.Visibility.PRIVATE;
					if ( !context.tenant.topics.GetTopicTreeVisibility( topicSource.topic.topicID, ref visibility, ierror, context ) ) return false;
					// A public tree lets the topic's own segment count as accessible, even for
					// callers outside it. The segment is added to the block's shared set only for
					// this lookup and taken out again afterwards.
					bool addedSegment = false;
					if ( visibility == Topic.Visibility.PUBLIC && !accessibleSegmentIDs.Has( topicSource.topic.segmentID ) ) {
						accessibleSegmentIDs.Add( topicSource.topic.segmentID );
						addedSegment = true;
					}
					bool isAgent = false;
					// Removes the borrowed segment before returning false, so the shared set is
					// left as it was found.
					if ( !Contact.IsAgent( callingAgent, ref isAgent, ierror, context ) ) {
						if ( addedSegment ) accessibleSegmentIDs.Remove( topicSource.topic.segmentID );
						return false;
					}
					// Answer properties are the default match; the other three qualifiers switch
					// it.
					InteractionPropertyDefinition.PropertyDefinitionMatch propertyMatch = InteractionPropertyDefinition.IsAnswer;
					if ( SolriVan.CompareID.SameID( qualify, "questionproperties" ) ) { propertyMatch = InteractionPropertyDefinition.IsQuestion; }
					if ( SolriVan.CompareID.SameID( qualify, "caseproperties" ) ) { propertyMatch = InteractionPropertyDefinition.IsCase; }
					if ( SolriVan.CompareID.SameID( qualify, "findanswerproperties" ) ) { propertyMatch = InteractionPropertyDefinition.IsFindAnswer; }
					// Filled by GetTopicInteractionProperties and serialised whole once that call
					// returns.
					var propGroups = new List<Properties.PropertyGroup>();
					// The finally block takes the borrowed segment out again whether the lookup
					// succeeds, fails or throws.
					try {
						if ( !Properties.GetTopicInteractionProperties( topicSource.topic.topicID, propertyMatch, null, accessibleSegmentIDs, isAgent, propGroups, ierror, context ) ) return false;
					}
					finally {
						if ( addedSegment ) accessibleSegmentIDs.Remove( topicSource.topic.segmentID );
					}
					// The JSON text is built with JavaScriptSerializer and then passed through
					// EncodeJson, rather than EncodePlain, for output.
					value = parent.EncodeJson( new JavaScriptSerializer().Serialize( propGroups ) );
				}
				else if ( SolriVan.Compare.Comp( qualify, "skills" ) ) {
					value = "[]";
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					// skillIDs is read only after LoadSkills succeeds; a failed load returns false
					// with "[]" still set.
					if ( !topicSource.topic.LoadSkills( ierror, context ) ) return false;
					// Only the dictionary values are serialised, in the dictionary's enumeration
					// order.
					List<string> skillIDs = new List<string>( topicSource.topic.skillIDs.Values );
					value = parent.EncodeJson( new JavaScriptSerializer().Serialize( skillIDs ) );
				}
				else if ( SolriVan.Compare.Comp( qualify, "skillnames" ) ) {
					// Defaults to an empty string rather than "[]" because this field renders as
					// text, not as a JSON array.
					value = "";
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					if ( !topicSource.topic.LoadSkills( ierror, context ) ) return false;
					// Names are joined with ", " in sorted order.
					if ( !context.tenant.skills.NamesSortedJoined( topicSource.topic.skillIDs, ", ", ref value, ierror, context ) ) return false;
					value = parent.EncodePlain( value );
				}
				else if ( SolriVan.Compare.Comp( qualify, "properties" ) ) {
					value = "[]";
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					// Follows the same pattern as skills: load the topic, load its properties,
					// then serialise the dictionary's values.
					if ( !topicSource.topic.LoadProperties( ierror, context ) ) return false;
					List<string> propertyIDs = new List<string>( topicSource.topic.propertyIDs.Values );
					value = parent.EncodeJson( new JavaScriptSerializer().Serialize( propertyIDs ) );
				}
				else if ( SolriVan.Compare.Comp( qualify, "propertynames" ) ) {
					value = "";
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					if ( !topicSource.topic.LoadProperties( ierror, context ) ) return false;
					// Names are resolved through the interaction property definitions rather than
					// the skills store.
					if ( !context.tenant.interactionPropertyDefinitions.NamesSortedJoined( topicSource.topic.propertyIDs, ", ", ref value, ierror, context ) ) return false;
					value = parent.EncodePlain( value );
				}
				else if ( SolriVan.Compare.Comp( qualify, "autoResponseID" ) ) {
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					value = parent.EncodePlain( topicSource.topic.autoResponseID );
				}
				else if ( SolriVan.Compare.Comp( qualify, "neverAutoResponse" ) ) {
					// Starts as "false" so that a missing topic still renders a boolean. A found
					// topic's flag goes through Encode.
					value = "false";
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					value = parent.Encode( topicSource.topic.neverAutoResponse );
				}
				else if ( SolriVan.Compare.Comp( qualify, "agentNotifyID" ) ) {
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					value = parent.EncodePlain( topicSource.topic.agentNotifyID );
				}
				else if ( SolriVan.Compare.Comp( qualify, "neverAgentNotify" ) ) {
					value = "false";
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					value = parent.Encode( topicSource.topic.neverAgentNotify );
				}
				else if ( SolriVan.Compare.Comp( qualify, "filterID" ) ) {
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					// Reads the topic's aaqFilterID field.
					value = parent.EncodePlain( topicSource.topic.aaqFilterID );
				}
				else if ( SolriVan.Compare.Comp( qualify, "serviceLevelID" ) ) {
					if ( !topicSource.LoadTopic( block, ierror, context ) ) return false;
					if ( topicSource.topic == null ) return true;
					value = parent.EncodePlain( topicSource.topic.serviceLevelID );
				}
				// Reached both after a matched qualifier and when none matched; in the second case
				// value is still the empty string set at the start.
				return true;
			}
			catch ( Exception x ) {
				return ierror.ExceptionError( context, x );
			}
		}
	}
}
