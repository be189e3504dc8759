/*
 * Builds the topic tree for find answers. MakeTopicList checks the caller's right, works out which
 * standard segments the caller may see, and reads topic counts from a stored procedure. A row is
 * kept when its segment is visible, the topic is not personal, and the topic is public or the
 * caller is an agent. The kept topics are linked through a parent-to-children table. AddTopics
 * then flattens the tree depth first into result.topics, each parent before its children. When
 * recursive is set, each count is then rolled up into its ancestors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using SolriVan.Shared.iService.Database;
using Sample;
using System.Xml.Serialization;
using Pointer = Sample.Pointer;

namespace SolriVan.Shared.iService.Objects
{
	public class FindAnswers
	{
		public class FindAnswersTopicList
		{
			public string name;
			public string topicID;
			public string parentID;
			public int messageCount;
			public string segmentID;
			public string segmentName;
			public string visibility;
		}

		public class FindAnswersGetTopicsResult
		{
			[XmlElement(IsNullable = false, ElementName = "topic")]
			public List<FindAnswersTopicList> topics =
				new List<FindAnswersTopicList>();
		}

		[XmlIgnore]
		private static string nameGetAccessibleSegments =
			"FindAnswers.GetAccessibleSegments";

		[XmlIgnore]
		private static string nameMakeTopicList =
			"FindAnswers.MakeTopicList";

		/// <summary>
		/// Agents get every segment they have access to. Otherwise a non-empty website ID adds that
		/// website's segments. With neither, the set is left as it was, so no extra segments become
		/// visible.
		/// </summary>
		public static bool GetAccessibleSegments(
			string websiteID,
			Contact callingAgent,
			ref StringSet accessibleSegmentIDs,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameGetAccessibleSegments
					);
			try
			{
				bool isAgent =
					callingAgent != null &&
					callingAgent.agentInfo != null;

				accessibleSegmentIDs =
					Pointer.KeepNotNull<StringSet>(accessibleSegmentIDs);

				if (isAgent)
				{
					if (!callingAgent.GetAllSegmentAccess(
						accessibleSegmentIDs,
						ierror,
						context
						))
					{
						return false;
					}
				}
				else if (CompareID.NotEmpty(websiteID))
				{ // A public find answers.
					Website website = null;
					if (!context.tenant.websites.LoadWebsite(
						websiteID,
						ref website,
						ierror,
						context
						))
					{
						return false;
					}

					accessibleSegmentIDs.Add(
						website.segmentIDs
						);
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// One kept row of the counts procedure, buffered so that segment names are looked up after
		/// the procedure's reader has been disposed.
		/// </summary>
		public class TopicRecord
		{
			public string segmentID;
			public string topicID;
			public string parentID;
			public string topicName;
			public bool isPublic;
			public int countPublic;
			public int countPrivate;
		}

		public static bool MakeTopicList(
			string websiteID,
			Contact callingAgent,
			AccessRights.Right.List accessRights,
			bool recursive,
			ref FindAnswersGetTopicsResult result,
			IError ierror,
			Context caller
			)
		{
			Context context =
				new Context(
					caller,
					ref nameMakeTopicList
					);
			try
			{
				result =
					Pointer.KeepNotNull<FindAnswersGetTopicsResult>(result);

				bool haveAccess = false;
				if (!AccessRights.HaveAllAccessRights(
					ref haveAccess,
					accessRights,
					ierror,
					context,
					context.tenant.accessRights.rightTabTopFindAnswers
					))
				{
					return false;
				}
				// Without the find-answers right, result is returned unchanged and the call counts
				// as a success.
				if (!haveAccess)
				{
					return true;
				}

				StringSet accessibleSegmentIDs = new StringSet();
				if (!GetAccessibleSegments(
					websiteID,
					callingAgent,
					ref accessibleSegmentIDs,
					ierror,
					context
					))
				{
					return false;
				}

				#region Performance: maintain only pure strings.
#pragma warning disable 0618

				foreach (string segmentID in accessibleSegmentIDs.Items)
				{
					bool isStandard = false;
					if (!context.tenant.segments.GetSegmentIsStandard(
						segmentID,
						ref isStandard,
						ierror,
						context
						))
					{
						return false;
					}
					// Only standard segments stay visible.
					if (!isStandard)
					{
						accessibleSegmentIDs.Remove(segmentID);
					}
				}

#pragma warning restore 0618
				#endregion

				bool isAgent = false;
				if (!Contact.IsAgent(
					callingAgent,
					ref isAgent,
					ierror,
					context
					))
				{
					return false;
				}

				StringTable<FindAnswersTopicList> topicListAll =
					new StringTable<FindAnswersTopicList>();
				StringTable<List<FindAnswersTopicList>> topicChildren =
					new StringTable<List<FindAnswersTopicList>>();
				List<FindAnswersTopicList> topicListRoots =
					new List<FindAnswersTopicList>();

				List<TopicRecord> records =
					new List<TopicRecord>();
				using (Shared.Database.Invocation invocation =
					Procedures.iServiceFindAnswersCounts.Invoke(
					context.connection,
					ierror,
					context
					))
				{
					if (invocation == null)
					{
						return
							ierror.InternalError(
								context,
								"Error invoking stored procedure."
								);
					}

					while (invocation.Read())
					{ // Stored procedure returns counting records of topics.
						string segmentID =
							invocation.GetString(0);
						string topicID =
							invocation.GetString(1);
						string parentID =
							invocation.GetNullableString(2);
						string name =
							invocation.GetNullableString(3);
						bool isPublic =
							(bool)invocation.GetValue(4);
						bool isPersonal =
							(bool)invocation.GetValue(5);
						int countPublic =
							invocation.GetNullableValue<int>(6, 0);
						int countPrivate =
							invocation.GetNullableValue<int>(7, 0);
						// Personal topics are never listed, and private topics are listed only for
						// agents.
						if (
							accessibleSegmentIDs.Has(segmentID) &&
							!isPersonal
							)
						{
							if (isPublic || isAgent)
							{
								records.Add(
									new TopicRecord()
									{
										segmentID = segmentID,
										topicID = topicID,
										parentID = parentID,
										topicName = name,
										isPublic = isPublic,
										countPublic = countPublic,
										countPrivate = countPrivate,
									});
							}
						}
					}
				}

				foreach (TopicRecord record in records)
				{
					FindAnswersTopicList topicList =
						new FindAnswersTopicList();
					topicList.topicID = record.topicID;
					topicList.name = record.topicName;
					topicList.parentID = record.parentID;
					topicList.segmentID = record.segmentID;
					if (!context.tenant.segments.GetSegmentName(
						record.segmentID,
						ref topicList.segmentName,
						ierror,
						context
					))
					{
						return false;
					}
					topicList.visibility =
						record.isPublic ? "public" : "private";
					// Agents count private messages as well. Example: 3 public and 2 private
					// messages give 5 for an agent and 3 for anyone else.
					topicList.messageCount =
						record.countPublic + (isAgent ? record.countPrivate : 0);

					topicListAll.Add(record.topicID, topicList);
					// A topic with a parent is reached only through that parent, so a topic whose
					// parent row was filtered out never reaches the result.
					if (record.parentID == null)
					{
						topicListRoots.Add(topicList);
					}
					else
					{
						List<FindAnswersTopicList> children =
							topicChildren[record.parentID] =
							Pointer.KeepNotNull<List<FindAnswersTopicList>>(
							topicChildren[record.parentID]);

						children.Add(topicList);
					}
				}

				// Root topics are ordered by segment name with a case-sensitive compare, while
				// AddTopics orders children by topic name ignoring case.
				topicListRoots.Sort(
					(
						FindAnswersTopicList left,
						FindAnswersTopicList right
					) => string.Compare(left.segmentName, right.segmentName)
					);

				AddTopics(
					topicListRoots,
					topicChildren,
					isAgent,
					result
					);


				if (recursive)
				{ // Add to parents from bottom up.
					// Parents come before their descendants in result.topics, so walking backward
					// adds each topic's count to its parent only after that count already includes
					// its own descendants. Example: A(1) > B(2) > C(4) gives B 6 and A 7.
					for (
						int topicIndex = result.topics.Count - 1;
						topicIndex >= 0;
						topicIndex--
						)
					{
						FindAnswersTopicList topicList =
							result.topics[topicIndex];
						FindAnswersTopicList topicListParent =
							topicList.parentID == null
							? null
							: topicListAll[topicList.parentID];
						if (topicListParent != null)
						{
							topicListParent.messageCount +=
								topicList.messageCount;
						}
					}
				}

				return true;
			}
			catch (Exception exception)
			{
				return
					ierror.ExceptionError(
						context,
						exception
						);
			}
		}

		/// <summary>
		/// Depth-first pre-order: appends each topic, then sorts its children in place and appends
		/// them, recursing through topicChildren.
		/// </summary>
		private static void AddTopics(
			List<FindAnswersTopicList> topics,
			StringTable<List<FindAnswersTopicList>> topicChildren,
			bool isAgent,
			FindAnswersGetTopicsResult result
			)
		{
			foreach (FindAnswersTopicList topic in topics)
			{
				result.topics.Add(topic);
				List<FindAnswersTopicList> children =
					#region Performance: maintain only pure strings.
#pragma warning disable 0618

					topicChildren[topic.topicID];

#pragma warning restore 0618
					#endregion
				if (children != null)
				{
					children.Sort(
						(
							FindAnswersTopicList left,
							FindAnswersTopicList right
						) => string.Compare(left.name, right.name, true)
						);

					AddTopics(
						children,
						topicChildren,
						isAgent,
						result
						);
				}
			}
		}
	}
}
