/*
 * Keeps one tenant's segment catalog in memory and answers segment questions from it. Refresh
 * reads the full segment list once into ID, name, parent and standard-flag tables, and most
 * lookups call it first. Full Segment objects are read on demand by LookForSegment from one
 * multi-result procedure and kept in _segments. The segment carrying the reserved hidden name is
 * the root of the tree: SegmentIDsSortedTree walks down from it with siblings sorted by name, and
 * SegmentsList shows its direct children as parentless rows. The static validators reach the
 * tenant's instance through context.tenant.segments.
 */
using System;
using Sample;
using System.Collections.Generic;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
    public class Segments
    {
        /// <summary>
        /// Stays null until Refresh finishes a read, and a non-null value marks the catalog as
        /// loaded, so the database list is read at most once per instance.
        /// </summary>
        public Sample.StringSet _segmentIDs;

        /// <summary>
        /// Root of the segment tree, found by the reserved name in Refresh or set by CreateSegment
        /// when a segment with no parent is created.
        /// </summary>
        public string _hiddenGlobalSegmentID;

        /// <summary>
        /// The four tables are filled together by Refresh, one entry per row; the parent table
        /// holds null for a row whose parent column is null.
        /// </summary>
        public Sample.StringTable<string> _segmentNameForID = new Sample.StringTable<string>();
        /// <summary>
        /// If two rows share a name, the row read later overwrites the earlier one in this table.
        /// </summary>
        public Sample.StringTable<string> _segmentIDForName = new Sample.StringTable<string>();
        public Sample.StringTable<string> _segmentParentIDForID = new Sample.StringTable<string>();
        public Sample.StringTable<bool> _segmentIsStandardForID = new Sample.StringTable<bool>();
        /// <summary>
        /// Fully read Segment objects; once a segment is here, LookForSegment returns it without
        /// touching the database.
        /// </summary>
        public Segment.List _segments = new Segment.List();

		/// <summary>
		/// Refresh finds the root by this name, and CreateSegment accepts a segment with no parent
		/// only under this name.
		/// </summary>
		public static readonly string hiddenGlobalParentSegmentName = "*** Hidden Global Parent ***";

		/// <summary>
		/// Row shape for segment listings, where parentID "" marks a segment that sits directly
		/// under the hidden root.
		/// </summary>
		public class SegmentsList
        {
            public string segmentID;
            public string name;
            public bool isStandard;
            public string parentID = "";
            private static string nameAllSegmentsSortedTree;
            /// <summary>
            /// Appends one row per segment in tree order; the filter decides for each ID, and a
            /// filter returning false stops the whole call with false.
            /// </summary>
            public static bool AllSegmentsSortedTree ( Sample.Array.Filter<string> filter, List<Segments.SegmentsList> segments, IError ierror, Context caller )
            {
				Context context = new Context ( caller, ref nameAllSegmentsSortedTree );
				try
				{
					List<string> ids = new List<string>();
					// Order comes from SegmentIDsSortedTree: each parent's children are sorted by
					// name under it.
					if ( !context.tenant.segments.SegmentIDsSortedTree ( ref ids, ierror, context ) ) return false;
					string segmentID = null;
		            if (!context.tenant.segments.GetHiddenSegmentID(ref segmentID, ierror, context)) return false;
                    foreach ( string id in ids )
					{
						if ( filter != null )
						{
							// only_if starts false, so a filter that returns true without setting
							// it leaves the ID out.
							bool only_if = false;
							if ( !filter( id, ref only_if ) ) return false;
							if ( !only_if ) continue;
						}
						Segments.SegmentsList s = new SegmentsList();
						s.segmentID = id;
						segments.Add ( s );
						if ( !context.tenant.segments.GetSegmentName ( id, ref s.name, ierror, context ) ) return false;
						if ( !context.tenant.segments.GetSegmentIsStandard ( id, ref s.isStandard, ierror, context ) ) return false;
						if ( !context.tenant.segments.GetSegmentParentID ( id, ref s.parentID, ierror, context ) ) return false;
                        // Example: a segment whose parent is the hidden root gets parentID "", so
                        // callers see top-level segments as parentless, while deeper segments keep
                        // their real parent ID.
                        if (CompareID.SameID(s.parentID, segmentID)) s.parentID = "";
					}
					return true;
				}
				catch ( Exception e )
				{
					return ierror.ExceptionError ( context, e );
				}
			}
            private static string nameSegmentList;
            /// <summary>
            /// Same rows as AllSegmentsSortedTree, but for the given IDs in the caller's order,
            /// with no filter and no sorting.
            /// </summary>
            public static bool SegmentList(IEnumerable<string> segmentIDs, List<Segments.SegmentsList> segments, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameSegmentList);
				try
				{
                    string id = null;
                    if (!context.tenant.segments.GetHiddenSegmentID(ref id, ierror, context)) return false;
                    foreach (string segmentID in segmentIDs)
				    {
                        Segments.SegmentsList s = new SegmentsList();
						s.segmentID = segmentID;
						segments.Add ( s );
						if ( !context.tenant.segments.GetSegmentName ( segmentID, ref s.name, ierror, context ) ) return false;
						if ( !context.tenant.segments.GetSegmentIsStandard ( segmentID, ref s.isStandard, ierror, context ) ) return false;
						if ( !context.tenant.segments.GetSegmentParentID ( segmentID, ref s.parentID, ierror, context ) ) return false;
                        if (CompareID.SameID(s.parentID, id)) s.parentID = "";
                    }
                    return true;
				}
				catch ( Exception e )
				{
					return ierror.ExceptionError ( context, e );
				}
			}
		}

        public class SegmentsGetByIDResult
        {
            public string name = "";
            public string description = "";
            public string parentID = "";
            public bool isStandard;
            public string servicelevelID;
            public bool queueAllSameContact;
			public string mailboxID;
			public string responseIDAck;
			public string responseIDNotify;
            public string responseIDCreate;
            public string responseIDArticle;
        }
		private static string nameRefresh;
        /// <summary>
        /// After the first successful read, later calls return at once, so the tables change after
        /// that only through CreateSegment's cache updates.
        /// </summary>
        public bool Refresh(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRefresh);
            try
            {
				if ( _segmentIDs != null ) return true;
                // The set is kept only after the read completes, so a failed read is tried again
                // on the next call.
                StringSet segmentIDs = new StringSet();
                // Columns: 0 segment ID, 1 name, 2 nullable parent ID, 3 standard flag as bool.
                using (Invocation invocation = Procedures.iServiceSegmentsList.Invoke(context.connection, ierror, context))
                {
                    // A null invocation means the failure has already been recorded in ierror.
                    if (invocation == null) return false;
                    while (invocation.Read())
                    {
                        string segmentID = invocation.GetString(0);
                        string name = invocation.GetString(1);
                        string parentID = invocation.GetNullableString(2);
                        bool isStandard = (bool)invocation.GetValue(3);
                        segmentIDs.Add(segmentID);
                        _segmentIDForName[name] = segmentID;
                        _segmentNameForID[segmentID] = name;
                        _segmentParentIDForID[segmentID] = parentID;
                        _segmentIsStandardForID[segmentID] = isStandard;
                    }
                }
                _segmentIDs = segmentIDs;
                //Load hidden global parent
                _hiddenGlobalSegmentID = _segmentIDForName[hiddenGlobalParentSegmentName];
                // Outside setup, an empty root ID is an internal error; during setup it is
                // accepted and the loaded tables are kept.
                if (!context.doingSetup && CompareID.EmptyID(_hiddenGlobalSegmentID))
                    return ierror.InternalError(context, "Failed to find the global hidden segment.");
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
		private static string nameLoadSegment;
		/// <summary>
		/// Turns LookForSegment's "not found" into an internal error, so both an empty ID and an ID
		/// missing from the catalog fail here.
		/// </summary>
		public bool LoadSegment ( string segmentID, ref Segment segment, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameLoadSegment );
			try
			{
				if ( !LookForSegment ( segmentID, ref segment, ierror, context ) ) return false;
				if ( segment == null ) return ierror.InternalError ( context, "Segment ID invalid: {0}", segmentID );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameLookForSegment;
		/// <summary>
		/// Returns true with segment null for an empty ID or an ID missing from the catalog; false
		/// only means a failure.
		/// </summary>
		public bool LookForSegment ( string segmentID, ref Segment segment, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameLookForSegment, "Segment " + Sample.Pointer.KeepNotNull ( segmentID ) );
			try
			{
				// Cache hit first, which avoids both Refresh and the database.
				segment = _segments.Get ( segmentID );
				if ( segment != null ) return true;
				if ( CompareID.EmptyID ( segmentID ) ) return true;
				if ( !Refresh ( ierror, context ) ) return false;
				if ( !_segmentIDs.Has ( segmentID ) ) return true;
				segment = new Segment();
				segment.segmentID = segmentID;
				// The name comes from the catalog table, not from the procedure's row.
				segment.name = _segmentNameForID[segmentID];
				// The procedure returns six result sets in a fixed order: segment row, child IDs,
				// filters, mailbox IDs, auto responses, topics. Each NextResult below must succeed
				// in that order.
				using ( Invocation invocation = Procedures.iServiceSegmentsGetByID.Invoke ( context.connection, CompareID.StringID ( segmentID ), ierror, context ) )
				{
					if ( invocation == null ) return false;
					// The ID is in the catalog but no row came back, which is treated as an
					// internal error.
					if ( !invocation.Read() ) return ierror.InternalError ( context, "Segment has invalid segment ID." );
					segment.parentID = invocation.GetNullableString(0);
					segment.description = invocation.GetNullableString(1);
					segment.isStandard = (bool)invocation.GetValue(2);
					segment.servicelevelID = invocation.GetNullableString(3);
                    segment.queueAllSameContact = (bool)invocation.GetValue(4);
					segment.mailboxID = invocation.GetNullableString(5);
					segment.defaultResponseIDAcknowledgment = invocation.GetNullableString(6);
					segment.defaultResponseIDContactCreation = invocation.GetNullableString(7);
					segment.defaultResponseIDAgentNotify = invocation.GetNullableString(8);
					segment.defaultResponseIDArticleNotify = invocation.GetNullableString(9);
					if ( !invocation.NextResult() ) return ierror.InternalError ( context, "No child segment data." );
					while ( invocation.Read() )
					{
						segment.childrenIDs.Add ( invocation.GetString(0) );
					}
					if ( !invocation.NextResult() ) return ierror.InternalError ( context, "No filter name data." );
					while ( invocation.Read() )
					{
						string filterID = invocation.GetString(0);
						string name = invocation.GetString(1);
						// Keyed by name, so a repeated filter name keeps the last filter ID read.
						segment._filterIDForName[name] = filterID;
					}
					if ( !invocation.NextResult() ) return ierror.InternalError ( context, "No mailbox ID data." );
					while ( invocation.Read() )
					{
						segment._mailboxIDs.Add ( invocation.GetString(0) );
					}
					if ( !invocation.NextResult() ) return ierror.InternalError ( context, "No auto response data." );
					while ( invocation.Read() )
					{
						string responseID = invocation.GetString(0);
						string name = invocation.GetString(1);
						segment._autoResponseIDForName[name] = responseID;
					}
					if ( !invocation.NextResult() ) return ierror.InternalError ( context, "No topic data." );
					while ( invocation.Read() )
					{
						string topicID = invocation.GetString(0);
                        string parentID = invocation.GetNullableString(1);
                        string name = invocation.GetString(2);
						segment._topicNameForID[topicID] = name;
                        // A topic with an empty parent becomes the root topic; if several have
                        // none, the last one read wins.
                        if (CompareID.EmptyID(parentID)) segment.rootTopicID = topicID;
					}
				}
				// Cached only after every result set was read, so a failure part-way caches
				// nothing.
				_segments.Add ( segment );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameValidateSegmentID;
		/// <summary>
		/// An ID missing from the catalog is a user error; an empty ID passes only when allowEmpty
		/// is set, and otherwise goes on to the catalog check.
		/// </summary>
		public static bool ValidateSegmentID ( string segmentID, bool allowEmpty, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameValidateSegmentID );
			try
			{
				// & evaluates both sides, but both are plain bools, so the result is the same as
				// &&.
				if ( CompareID.EmptyID ( segmentID ) & allowEmpty ) return true;
				if ( !context.tenant.segments.Refresh ( ierror, context ) ) return false;
				if ( !context.tenant.segments._segmentIDs.Has ( segmentID ) ) return ierror.UserError ( context, "Invalid segment ID: {0}", segmentID );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameValidateSegmentIDGet;
		/// <summary>
		/// Also loads the segment; for an allowed empty ID the segment is left as the caller passed
		/// it.
		/// </summary>
		public static bool ValidateSegmentID ( string segmentID, bool allowEmpty, ref Segment segment, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameValidateSegmentIDGet );
			try
			{
				if ( CompareID.EmptyID ( segmentID ) & allowEmpty ) return true;
				if ( !ValidateSegmentID ( segmentID, allowEmpty, ierror, context ) ) return false;
				// On a user error this returns true without loading, so callers must check
				// HaveUserError before using segment.
				if ( ierror.HaveUserError() ) return true;
				if ( !context.tenant.segments.LoadSegment ( segmentID, ref segment, ierror, context ) ) return false;
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameValidateSameSegmentOfTopicMailbox;
		/// <summary>
		/// descTopic and descMailbox build the message; for example "Topic" and "Mailbox" give
		/// "Topic and Mailbox must be in the same segment."
		/// </summary>
		public static bool ValidateSameSegmentOfTopicMailbox ( string topicID, string descTopic, string mailboxID, string descMailbox, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameValidateSameSegmentOfTopicMailbox );
			try
			{
				string segmentIDTopic = null;
				string segmentIDMailbox = null;
				if ( !context.tenant.topics.GetTopicSegmentID ( topicID, ref segmentIDTopic, ierror, context ) ) return false;
				if ( !context.tenant.mailboxes.GetMailboxSegmentID ( mailboxID, ref segmentIDMailbox, ierror, context ) ) return false;
				if ( CompareID.DiffID ( segmentIDTopic, segmentIDMailbox ) ) return ierror.UserError ( context, descTopic + " and " + descMailbox + " must be in the same segment." );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameValidateUniqueName;
		/// <summary>
		/// Passes when no segment has the name, or when the one that has it is
		/// segmentIDAllowedToHaveIt; renaming segment S to its own current name passes because S
		/// already owns it.
		/// </summary>
		public static bool ValidateUniqueName ( string name, string segmentIDAllowedToHaveIt, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameValidateUniqueName );
			try
			{
				string segmentIDHaveIt = context.tenant.segments._segmentIDForName[name];
				if ( CompareID.NotEmpty ( segmentIDHaveIt ) && CompareID.DiffID ( segmentIDHaveIt, segmentIDAllowedToHaveIt ) ) return ierror.UserError ( context, "Segment name '{0}' is already in use.", name );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameGetSegmentName;
		/// <summary>
		/// This getter and the two below run Refresh, then read the catalog table for the ID.
		/// </summary>
		public bool GetSegmentName ( string segmentID, ref string name, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameGetSegmentName );
			try
			{
				if ( !Refresh ( ierror, context ) ) return false;
				name = _segmentNameForID[segmentID];
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameGetSegmentParentID;
		public bool GetSegmentParentID ( string segmentID, ref string parentID, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameGetSegmentParentID );
			try
			{
				if ( !Refresh ( ierror, context ) ) return false;
				parentID = _segmentParentIDForID[segmentID];
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameGetSegmentIsStandard;
		public bool GetSegmentIsStandard ( string segmentID, ref bool isStandard, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameGetSegmentIsStandard );
			try
			{
				if ( !Refresh ( ierror, context ) ) return false;
				isStandard = _segmentIsStandardForID[segmentID];
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameGetAllSegmentIDs;
		/// <summary>
		/// Adds every catalog ID to the caller's set, keeping the entries already there.
		/// </summary>
		public bool GetAllSegmentIDs ( Sample.StringSet segmentIDs, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameGetAllSegmentIDs );
			try
			{
				if ( !Refresh ( ierror, context ) ) return false;
				segmentIDs.Add ( _segmentIDs );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
        private static string nameGetHiddenSegmentID;
        /// <summary>
        /// During setup this can be empty, because Refresh accepts a missing root in that mode.
        /// </summary>
        public bool GetHiddenSegmentID(ref string segmentID, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameGetHiddenSegmentID);
            try
            {
                if (!Refresh(ierror, context)) return false;
                segmentID = _hiddenGlobalSegmentID;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
        /* Return spam topic in given segment */
        private static string nameGetSpamTopicID;
		/// <summary>
		/// Scans all topics through a filter delegate, including a topic only when both its segment
		/// and its name match.
		/// </summary>
		public bool GetSpamTopicID ( string targetSegmentID, ref string topicID, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameGetSpamTopicID );
			try
			{
				List<string> topicIDs = new List<string>();
				if ( !context.tenant.topics.TopicsIDs ( delegate ( string ID, ref bool include )
				{
					string segmentID = null;
					string name = null;
					if ( !context.tenant.topics.GetTopicSegmentID ( ID, ref segmentID, ierror, context ) ) return false;
					if ( !context.tenant.topics.GetTopicName ( ID, ref name, ierror, context ) ) return false;
					include = CompareID.SameID ( segmentID, targetSegmentID ) && SolriVan.Compare.Comp ( name, Topics.topicNameSpam );
					return true;
				}, ref topicIDs, ierror, context ) ) return false;
				// The first match is used, and null is returned when nothing matched.
				topicID = topicIDs.Count > 0 ? topicIDs[0] : null;
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameLoadSegmentList;
		/// <summary>
		/// Stops at the first ID that fails; segments loaded before it stay in the caller's list,
		/// and an unknown ID fails through LoadSegment's internal error.
		/// </summary>
		public bool LoadSegmentList ( Sample.StringSet segmentIDs, Segment.List segments, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameLoadSegmentList );
			try
			{
				foreach ( string entry in segmentIDs.Values )
				{
					Segment segment = null;
					if ( !LoadSegment ( entry, ref segment, ierror, context ) ) return false;
					segments.Add ( segment );
				}
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameLoadSegmentAll;
		public bool LoadSegmentAll ( Segment.List segments, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameLoadSegmentAll );
			try
			{
				// Refresh first so _segmentIDs is non-null before it is iterated.
				if ( !Refresh ( ierror, context ) ) return false;
				return LoadSegmentList ( _segmentIDs, segments, ierror, context );
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameCreateSegment;
		public bool CreateSegment ( string name, string parentID, string description, bool isStandard, ref Segment segment, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameCreateSegment );
			try
			{
				// Also needed so _segmentIDs is non-null for the Add below.
				if ( !Refresh ( ierror, context ) ) return false;
				name = name.Trim();
                // A segment with no parent must carry the reserved name, compared after trimming:
                // "Sales" with an empty parent is rejected, while "*** Hidden Global Parent ***"
                // is accepted and becomes the root at the end.
                if (CompareID.EmptyID(parentID) && name.CompareTo(hiddenGlobalParentSegmentName) != 0) return ierror.InternalError(context, "Can't use reserved segment name.");
				segment = new Segment();
				if ( !segment.Create ( context.connection, parentID, name, description, isStandard, ierror, context ) ) return false;
				// Cache updates
				_segmentIDs.Add ( segment.segmentID );
				_segmentIDForName[name] = segment.segmentID;
				_segmentNameForID[segment.segmentID] = name;
				// Standard defaults are created after caching, so a failure here returns false
				// with the segment already created and cached.
				if ( isStandard && !segment.CreateDefaultStandardObjects ( ierror, context ) ) return false;
                if (CompareID.EmptyID(parentID)) _hiddenGlobalSegmentID = segment.segmentID;
                return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e);
			}
		}
		private static string nameThatReferenceAutoResponse;
		public bool ThatReferenceAutoResponse ( string responseID, StringSet segmentIDs, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameThatReferenceAutoResponse );
			try
			{
				List<string> ids = new List<string>();
                // The procedure returns the segment IDs tied to this response ID, and they are
                // added to the caller's set.
                if ( !Procedures.iServiceAutoResponsesDeleteEffectSegments.ArrayOfStrings(context.connection, CompareID.StringID(responseID), ref ids, ierror, context ) ) return false;
				segmentIDs.Add ( ids );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private static string nameNamesSortedJoined;
		public bool NamesSortedJoined ( StringSet segmentIDs, string separator, ref string names, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameNamesSortedJoined );
			try
			{
				if ( !Refresh ( ierror, context ) ) return false;
				// A set, so two IDs with the same name give that name once before the names are
				// sorted and joined with separator.
				StringSet _names = new StringSet();
				foreach ( string segmentID in segmentIDs.Values )
				{
					_names.Add ( _segmentNameForID[segmentID] );
				}
				names = _names.ItemsSortedJoined ( separator );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
		private int CompareSegmentName ( string leftID, string rightID )
		{
			// Case-insensitive name order: "alpha" sorts before "Beta".
			return string.Compare ( _segmentNameForID[leftID], _segmentNameForID[rightID], true );
		}
		/* Return all segments dependent, in order */
		private bool ChildSegmentIDs ( string parentID, ref string[] childIDs )
		{
			// Children are found by a reverse lookup on the parent table, then sorted by name.
			childIDs = _segmentParentIDForID.KeysOfItem ( parentID );
			System.Array.Sort ( childIDs, CompareSegmentName );
			return true;
		}
        private static string nameSegmentIDsSortedTree;
		public bool SegmentIDsSortedTree ( ref List<string> segmentIDs, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameSegmentIDsSortedTree );
			try
			{
				if ( !Refresh ( ierror, context ) ) return false;
				// Sample.Array.Tree starts at the hidden root and calls ChildSegmentIDs for each
				// node to get its children.
				if ( !Sample.Array.Tree( _hiddenGlobalSegmentID, ref segmentIDs, ChildSegmentIDs, null ) ) return false;
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
        private static string nameSegmentIDsSorted;
        /// <summary>
        /// Appends every catalog ID, then sorts the whole list, including entries the caller
        /// already had.
        /// </summary>
        public bool SegmentIDsSorted ( ref List<string> segmentIDs, IError ierror, Context caller )
		{
			Context context = new Context ( caller, ref nameSegmentIDsSorted );
			try
			{
				segmentIDs = SolriVan.String.NotNull ( segmentIDs );
				if ( !Refresh ( ierror, context ) ) return false;
				segmentIDs.AddRange ( _segmentIDs.Values );
				segmentIDs.Sort ( CompareSegmentName );
				return true;
			}
			catch ( Exception e )
			{
				return ierror.ExceptionError ( context, e );
			}
		}
        private static string nameSegmentIDsSortedSet;
        /// <summary>
        /// Sorts only the given IDs, then appends them after the caller's existing entries, which
        /// keep their place.
        /// </summary>
        public bool SegmentIDsSorted(IEnumerable<string> unsortedIDs, ref List<string> segmentIDs, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameSegmentIDsSortedSet);
            try
            {
                List<string> ids = new List<string>();
                if (!Refresh(ierror, context)) return false;
                ids.AddRange(unsortedIDs);
                ids.Sort(CompareSegmentName);
                segmentIDs = SolriVan.String.NotNull(segmentIDs);
                segmentIDs.AddRange(ids);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
        private static string nameValidateSegmentIDs;
        /// <summary>
        /// Checks a requested segment list before anything is created with it: every ID must name
        /// a segment, and there must be at least one. Each failure is a user error.
        /// </summary>
        public bool ValidateSegmentIDs(List<string> segmentIDs, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValidateSegmentIDs);
            try
            {
                // LookForSegment gives null for an empty or unknown ID, which marks it invalid; a
                // database failure aborts validation.
                ModifyIDList.IsValidID isValidID = delegate (string ID, ref bool valid)
                {
                    Segment segment = null;
                    if (!LookForSegment(ID, ref segment, ierror, context))
                        return false;
                    valid = segment != null;
                    return true;
                };
                if (!new ModifyIDList.Helper("segment ID", null, isValidID, null, null).Validate(segmentIDs, ierror, context))
                    return false;
                // Returning here lets the Helper's user errors reach the caller without adding the
                // count check's error as well.
                if (ierror.HaveUserError())
                    return true;
                // An empty list is a user error even though there was no invalid ID to report.
                if (segmentIDs.Count < 1)
                    return ierror.UserError(context, "Must include at least one segment.");
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
