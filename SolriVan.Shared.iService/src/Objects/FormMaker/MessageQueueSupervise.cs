/*
 * Builds per-topic open and pending interaction counts for the message queue supervision view and
 * expands a repeat block once per topic. TopicsGetAll reads both counts from one stored procedure.
 * It then walks the standard segments in the accessible set and adds an entry for each non-deleted
 * topic in tree order. Repeat renders the block body once for each entry, with the entry stored in
 * a block local.
 */
using System;
using FM;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolriVan;
using SolriVan.Shared.Database;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
	public class MessageQueueSupervise: IRepeat
	{
		/// <summary>
		/// Row handed to the template for one topic: its ID plus the counts taken from the two
		/// result sets.
		/// </summary>
		public class List
		{
			public string topicID;
			
			public int openCount;
			public int pendingCount;
		}
		
		static string nameTopicsGetAll = null;
		/// <summary>
		/// Appends to result rather than replacing it. Returns true with nothing added when the
		/// supervise right is missing, and false on any lookup or query failure.
		/// </summary>
		public static bool TopicsGetAll(Block scope, List<List> result, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameTopicsGetAll);
			try
			{
				Tenant tenant = scope.GetLocal<Tenant>("tenant"); // must
				AccessRights.Right.List accessRights = scope.MakeValue<AccessRights.Right.List>("accessRights"); // must
				Connection connection = scope.GetLocal<Connection>("connection"); // must
				Sample.StringSet accessibleSegmentIDs = scope.MakeValue<Sample.StringSet>("accessibleSegmentIDs"); // must

				if (!accessRights.Has(tenant.accessRights.rightTabMessageQueueSupervise.right))
					return true;
				
				Sample.StringTable<int> openCounts = new Sample.StringTable<int>();
				Sample.StringTable<int> pendingCounts = new Sample.StringTable<int>();

				// Must succeed before the status IDs are taken from tenant.statuses for the query
				// arguments.
				if (!connection.CheckRefresh(ierror, context, tenant.statuses))
					return false;

				// The procedure gets the unassigned, queued and pending status IDs. It returns two
				// result sets, each a topic ID with a count: open counts first, pending counts
				// second.
				using (Invocation query = Database.Procedures.iServiceInteractionSuperviseCounts.Invoke(connection, CompareID.StringID(tenant.statuses.statusUnassigned), CompareID.StringID(tenant.statuses.statusQueued), CompareID.StringID(tenant.statuses.statusPending), ierror, context))
				{
					if (query == null)
						return false;
					while (query.Read()) 
					{
						string topicID = query.GetString(0);
						// The cast expects the column to hold a boxed int; any other type throws
						// InvalidCastException, which the catch below reports.
						openCounts[topicID] = (int)query.GetValue(1);
					}
					// A missing second result set is reported as an internal error rather than
					// treated as zero counts.
					if (!query.NextResult())
						return ierror.InternalError(context, "No pending counts result.");
					while (query.Read()) 
					{
						string topicID = query.GetString(0);
						pendingCounts[topicID] = (int)query.GetValue(1);
					}
				}

				List<string> segmentIDs = null;
				if (!tenant.segments.SegmentIDsSorted(ref segmentIDs, ierror, context)) return false;
				foreach (string segmentID in segmentIDs)
				{
					bool isStandard = false;
					if (!tenant.segments.GetSegmentIsStandard(segmentID, ref isStandard, ierror, context)) return false;
					// Only segments that are both standard and in the accessible set contribute
					// topics.
					if (isStandard)
						if (accessibleSegmentIDs.Has(segmentID)) 
				{
					List<string> topicIDs = null;
					if (!context.tenant.topics.TopicsIDSortedTree(segmentID,
						delegate (string tID, ref bool include)
					{
						bool isDeleted = false;
						if (!context.tenant.topics.GetTopicIsDeleted(tID, ref isDeleted, ierror, context)) return false;
						include = !isDeleted;
						return true;
					}, ref topicIDs, ierror, context)) return false;
					foreach (string topicID in topicIDs)
					{
						result.Add(new List() {topicID = topicID, openCount = openCounts[topicID], pendingCount = pendingCounts[topicID]});
					}
					}
				}
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}

		static string nameRepeat = null;
		public bool IsRepeatMatch(Match match)
		{
			// Selected when the topics parameter compares equal to mqsupervise; the default repeat
			// prefix is topic.
			return Compare.Comp(match.Groups["topicsparam"].Value, "mqsupervise");
		}
		
		public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRepeat);
			try
			{
				string repeatPrefix = String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "topic");
				
				List<List> topics = new List<List>();
				if (!TopicsGetAll(block, topics, ierror, context)) return false;
					
				for (int I = 0, S = topics.Count; I < S; ++I)
				{
					FormMaker formMaker = new FormMaker(parent, block, repeatPrefix, I, S);
				
					// repeatSuperviseTopic holds the whole row, not just the ID, so the body can
					// show both counts.
					block.SetLocal("repeatSuperviseTopic", topics[I]);
					string trepeatedBody = "";
					if (!formMaker.Evaluate(body, ref trepeatedBody, ierror, context)) return false;
					repeatedBody += trepeatedBody;
				}
				return true;
			}
			catch (Exception exception)
			{
				return ierror.ExceptionError(context, exception);
			}
		}
	}
}
