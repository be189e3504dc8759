/*
 * Builds search criteria for knowledge-base articles and inbox listings, runs them through the
 * tenant's interaction search, filters rows by topic access, and turns the survivors into
 * serializable result objects. Articles and ArticlesAll collect topic IDs into one group of
 * "find-answer" fields, optionally add a text group, and hand off to ArticleSearch. ArticleSearch
 * converts the groups with ConvertSearchParameter, searches, and prunes rows with CheckAccess.
 * StoreResults then sorts the rows with ListComparer and copies one page into MessageSearchResult,
 * while InteractionSearch and ListInbox run agent searches directly. Each method taking an IError
 * returns false after a failure is reported to ierror and true otherwise, and user errors are
 * detected separately through HaveUserError.
 */
using SolriVan.Shared.iService.Objects.FormMaker;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Sample;
using Array = System.Array;


namespace SolriVan.Shared.iService.Objects
{
	public class MessageSearch {
		/// <summary>
		/// Passed by reference to each Context created in Articles and used nowhere else; every
		/// method below has its own field of this kind.
		/// </summary>
		private static string nameArticles;
		/// <summary>
		/// If the topic's segment is not accessible, this returns true and leaves result untouched.
		/// With recursive false, only topicID's own answers get a field. With recursive true,
		/// descendants are added when their parent is already in the set.
		/// </summary>
		public static bool Articles(string websiteID, Contact callingAgent, AccessRights.Right.List accessRights, string topicID, bool recursive, string searchString, 
			int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, MessageSearchResult result, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameArticles);
			try {
				bool isAgent = false;
				// isAgent decides whether non-public topics and answers count as visible, both in
				// the tree callback and later in ArticleSearch.
				if(!Contact.IsAgent(callingAgent, ref isAgent, ierror, context))
					return false;
				Sample.StringSet accessibleSegmentIDs = null;
				if(!FindAnswers.GetAccessibleSegments(websiteID, callingAgent, ref accessibleSegmentIDs, ierror, context))
					return false;
				// ConvertSearchParameter turns each SearchGroup into an OrGroup added to
				// search.andGroups, so all topic fields share one group and the text fields form a
				// second one.
				Search.SearchAdvancedParameter parameter = new Search.SearchAdvancedParameter();
				Search.SearchGroup group = new Search.SearchGroup();
				parameter.groups.Add(group);
				string topicSegmentID = null;
				if(!context.tenant.topics.GetTopicSegmentID(topicID, ref topicSegmentID, ierror, context))
					return false;
				// A topic outside every accessible segment is not an error: the caller simply gets
				// no rows stored.
				if(!accessibleSegmentIDs.Has(topicSegmentID))
					return true;
				List<string> treeIDs = new List<string>();
				// The callback passes CheckAccess's canSee back through include, so topics hidden
				// from this caller are filtered while the tree is built.
				if(!context.tenant.topics.TopicsIDSortedTree(topicSegmentID, (string tID, ref bool include) => {
					if(!CheckAccess(tID, isAgent, accessibleSegmentIDs, ref include, ierror, context))
						return false;
					return true;
				}, ref treeIDs, ierror, context))
					return false;
				// This set holds the topics whose answers are searched, and it starts with topicID
				// itself.
				Sample.StringSet deniedTopicIDs = new Sample.StringSet();
				deniedTopicIDs.Add(topicID);
				// A child is added only if its parent is already in the set when the child is
				// reached, so descendants are picked up when treeIDs lists parents before
				// children. For example, with topic 5, child 7 and grandchild 9, 7 joins because 5
				// is present, then 9 because 7 is.
				foreach(string treeTopicID in treeIDs) {
					// With recursive false, no tree topic other than topicID can be added. If no
					// tree topic gets a field, the first group stays empty and
					// ConvertSearchParameter records a user error.
					if(SolriVan.CompareID.DiffID(treeTopicID, topicID) & recursive) {
						string parentTopicID = null;
						if(!context.tenant.topics.GetTopicParentID(treeTopicID, ref parentTopicID, ierror, context))
							return false;
						if(deniedTopicIDs.Has(parentTopicID))
							deniedTopicIDs.Add(treeTopicID);
					}
					if(deniedTopicIDs.Has(treeTopicID))
						group.fields.Add(new Search.SearchParameterField("entire", "find-answer", treeTopicID));
				}
				// A null searchString adds no text group, so the search lists every answer in the
				// chosen topics.
				if(searchString != null) {
					group = new Search.SearchGroup();
					parameter.groups.Add(group);
					// With "anywhere", subject is wrapped in % on both sides, while body and note
					// take the raw text and must not be blank.
					group.fields.Add(new Search.SearchParameterField("anywhere", "subject", searchString));
					group.fields.Add(new Search.SearchParameterField("anywhere", "body", searchString));
					group.fields.Add(new Search.SearchParameterField("anywhere", "note", searchString));
				}
				return ArticleSearch(websiteID, callingAgent, accessRights, accessibleSegmentIDs, isAgent, parameter, searchString == null, numResultsPerPage, pageNumber, sort, result, ierror, context);
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameArticlesAll;
		/// <summary>
		/// Like Articles, but each accessible segment ID is used as a tree root, and every topic
		/// passing CheckAccess is added with no parent-chain check and no recursive option.
		/// </summary>
		public static bool ArticlesAll(string websiteID, Contact callingAgent, AccessRights.Right.List accessRights, string searchString, 
			int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, MessageSearchResult result, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameArticlesAll);
			try {
				bool isAgent = false;
				if(!Contact.IsAgent(callingAgent, ref isAgent, ierror, context))
					return false;
				Sample.StringSet accessibleSegmentIDs = null;
				if(!FindAnswers.GetAccessibleSegments(websiteID, callingAgent, ref accessibleSegmentIDs, ierror, context))
					return false;
				Search.SearchAdvancedParameter parameter = new Search.SearchAdvancedParameter();
				Search.SearchGroup group = new Search.SearchGroup();
				parameter.groups.Add(group);
				// With no accessible segments, or none yielding topics, the first group stays
				// empty and ConvertSearchParameter records a user error.
				foreach(string topicSegmentID in accessibleSegmentIDs.Values) {
					List<string> treeIDs = new List<string>();
					if(!context.tenant.topics.TopicsIDSortedTree(topicSegmentID, (string tID, ref bool include) => {
						if(!CheckAccess(tID, isAgent, accessibleSegmentIDs, ref include, ierror, context))
							return false;
						return true;
					}, ref treeIDs, ierror, context))
						return false;
					foreach(string treeTopicID in treeIDs)
						group.fields.Add(new Search.SearchParameterField("entire", "find-answer", treeTopicID));
				}
				if(searchString != null) {
					group = new Search.SearchGroup();
					parameter.groups.Add(group);
					group.fields.Add(new Search.SearchParameterField("anywhere", "subject", searchString));
					group.fields.Add(new Search.SearchParameterField("anywhere", "body", searchString));
					group.fields.Add(new Search.SearchParameterField("anywhere", "note", searchString));
				}
				return ArticleSearch(websiteID, callingAgent, accessRights, accessibleSegmentIDs, isAgent, parameter, searchString == null, numResultsPerPage, pageNumber, sort, result, ierror, context);
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameArticleSearch;
		/// <summary>
		/// Runs the converted search, then drops a row when its topic fails CheckAccess, when it is
		/// not a find-answers row, or when it is non-public and the caller is not an agent.
		/// StoreResults receives whatever remains.
		/// </summary>
		public static bool ArticleSearch(string websiteID, Contact callingAgent, AccessRights.Right.List accessRights, Sample.StringSet accessibleSegmentIDs, bool isAgent, Search.SearchAdvancedParameter parameter, 
			bool useCache, 
			int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, MessageSearchResult result, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameArticleSearch);
			try {
				InteractionSearch.SearchParam search;
				// Agents search as their own contact; everyone else searches by website ID.
				if(isAgent)
					search = new InteractionSearch.SearchParam(SolriVan.Shared.iService.Objects.InteractionSearch.SearchParam.SearchType.Full, callingAgent);
				else
					search = new InteractionSearch.SearchParam(SolriVan.Shared.iService.Objects.InteractionSearch.SearchParam.SearchType.Full, websiteID);
				if(!ConvertSearchParameter(parameter, search, ierror, context))
					return false;
				// Conversion problems such as empty groups or bad IDs are user errors. Returning
				// true lets the caller read ierror's message instead of treating this as a
				// failure, and result stays untouched.
				if(ierror.HaveUserError())
					return true;
				InteractionSearch.SearchResults searchResults = new InteractionSearch.SearchResults();
				if(!context.tenant.interactions.searches.Search(search, ref searchResults, ierror, context))
					return false;
				// These two sets cache CheckAccess outcomes per topicID, so each distinct topic is
				// looked up at most once, and rows with an already denied topic are removed
				// without another lookup.
				Sample.StringSet accessableTopics= new Sample.StringSet();
				Sample.StringSet deniedTopics = new Sample.StringSet();
				foreach(InteractionSearch.Row row in searchResults.rows.Items) {
					if(deniedTopics.Has(row.topicID)) {
						searchResults.rows.Remove(row);
						continue;
					}
					if(!accessableTopics.Has(row.topicID)) {
						bool canSee = false;
						if(!CheckAccess(row.topicID, isAgent, accessibleSegmentIDs, ref canSee, ierror, context))
							return false;
						if(canSee)
							accessableTopics.Add(row.topicID);
						else {
							deniedTopics.Add(row.topicID);
							searchResults.rows.Remove(row);
							continue;
						}
					}
					// Topic access is checked first, so a visible topic stays cached even when
					// this particular row is then dropped as a non-article or private answer.
					if(!row.isFindAnswers) {
						searchResults.rows.Remove(row);
						continue;
					}
					if(!row.findAnswersIsPublic && !isAgent) {
						searchResults.rows.Remove(row);
						continue;
					}
				}
				// Passing null for interactionIDToShow keeps the requested pageNumber.
				return StoreResults(searchResults, numResultsPerPage, pageNumber, sort, result, null, ierror, context);
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameCheckAccess;
		/// <summary>
		/// Sets canSee and returns true, returning false only when a topic lookup fails. A topic
		/// outside the accessible segments is never visible. Otherwise its tree visibility must not
		/// be DELETED, and it must be PUBLIC unless the caller is an agent. For example, a topic
		/// whose visibility is neither PUBLIC nor DELETED is visible to an agent but not to a
		/// website visitor.
		/// </summary>
		public static bool CheckAccess(string topicID, bool isAgent, Sample.StringSet accessibleSegmentIDs, ref bool canSee, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameCheckAccess);
			try {
				string topicSegmentID = null;
				if(!context.tenant.topics.GetTopicSegmentID(topicID, ref topicSegmentID, ierror, context))
					return false;
				if(!accessibleSegmentIDs.Has(topicSegmentID)) {
					canSee = false;
					return true;
				}
				// Starts as DELETED so canSee comes out false if the lookup succeeds without
				// assigning it.
				Topic.Visibility visibility = Topic.Visibility.DELETED;
				if(!context.tenant.topics.GetTopicTreeVisibility(topicID, ref visibility, ierror, context))
					return false;
				canSee = visibility != Topic.Visibility.DELETED && (visibility == Topic.Visibility.PUBLIC || isAgent);
				return true;
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameConvertSearchParameter;
		/// <summary>
		/// Appends one OrGroup per parameter group and one Part per field, mapping fieldID to a
		/// propertyID and building likeClause from where and the text. The first invalid group or
		/// field returns ierror.UserError, leaving search partly filled. Each field's searchString
		/// and fieldID are passed through KeepNotNull and written back onto the caller's objects.
		/// </summary>
		public static bool ConvertSearchParameter(Search.SearchAdvancedParameter parameter, InteractionSearch.SearchParam search, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameConvertSearchParameter);
			try {
				foreach(Search.SearchGroup parameterGroup in parameter.groups) {
					// An empty group is rejected before any OrGroup is added for it.
					if(parameterGroup.fields.Count < 1) {
						return ierror.UserError(context, "Search groups can not contain zero search fields.");
					}
					InteractionSearch.SearchParam.OrGroup group = new SolriVan.Shared.iService.Objects.InteractionSearch.SearchParam.OrGroup();
					search.andGroups.Add(group);
					foreach(Search.SearchParameterField parameterField in parameterGroup.fields) {
						parameterField.searchString = Sample.Pointer.KeepNotNull(parameterField.searchString);
						parameterField.fieldID = Sample.Pointer.KeepNotNull(parameterField.fieldID);
						InteractionSearch.SearchParam.Part part = new SolriVan.Shared.iService.Objects.InteractionSearch.SearchParam.Part();
						group.parts.Add(part);
						// "anywhere" and "end" get a leading %, while "anywhere" and "start" get a
						// trailing one unless the clause is exactly "%". For example, "anywhere"
						// with "refund" gives "%refund%"; with empty text it stays "%", not "%%".
						// Any other where value uses the text unchanged.
						part.likeClause = "";
						if(SolriVan.Compare.Comp(parameterField.where, "anywhere") || SolriVan.Compare.Comp(parameterField.where, "end"))
							part.likeClause = "%";
						part.likeClause += parameterField.searchString;
						if(part.likeClause != "%")
							if(SolriVan.Compare.Comp(parameterField.where, "anywhere") || SolriVan.Compare.Comp(parameterField.where, "start"))
								part.likeClause += "%";
						// Several fieldIDs below overwrite likeClause with the raw text or an ID,
						// discarding the % wrapping built above.
						string searchString = parameterField.searchString;
						// fieldIDs matched by none of these branches are treated as custom
						// interaction property IDs in the final else.
						if(SolriVan.Compare.Comp(parameterField.fieldID, "all")) {
							part.propertyID = "all";
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "subject")) {
							part.propertyID = "subject";
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "attachment-name")) {
							part.propertyID = "attachment-name";
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "body")) {
							// body and note use the raw text rather than the % pattern, and an
							// empty or whitespace-only string is a user error.
							part.propertyID = "body";
							part.likeClause = searchString;
							if(searchString.Trim().Length < 1) {
								return ierror.UserError(context, "Must specify search string for 'body'.");
							}
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "note")) {
							part.propertyID = "note";
							part.likeClause = searchString;
							if(searchString.Trim().Length < 1) {
								return ierror.UserError(context, "Must specify search string for 'note'.");
							}
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "ID")) {
							part.propertyID = "ID";
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "segment")) {
							part.propertyID = "segment";
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "assign")) {
							part.propertyID = "assign";
							// assign, resolve, topic and find-answer require text that
							// IntStringID.Validate accepts, and the raw text becomes the clause.
							if(!SolriVan.IntStringID.Validate(parameterField.searchString)) {
								return ierror.UserError(context, "Assigned To search string must be an integer ID.");
							}
							part.likeClause = parameterField.searchString;
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "resolve")) {
							part.propertyID = "resolve";
							if(!SolriVan.IntStringID.Validate(parameterField.searchString)) {
								return ierror.UserError(context, "Resolved By search string must be an integer ID.");
							}
							part.likeClause = parameterField.searchString;
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "topic")) {
							part.propertyID = "topic";
							if(!SolriVan.IntStringID.Validate(parameterField.searchString)) {
								return ierror.UserError(context, "Topic search string must be an integer ID.");
							}
							part.likeClause = parameterField.searchString;
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "status")) {
							part.propertyID = "status";
							// A value Validate rejects is tried as a status name after refreshing
							// the statuses cache, and the matched status's ID becomes the clause.
							// An unknown name gives the same "integer ID" error message.
							if(!SolriVan.IntStringID.Validate(parameterField.searchString)) {
								if(!context.connection.CheckRefresh(ierror, context, context.tenant.statuses))
									return false;
								Statuses.Status statusRow = context.tenant.statuses.statusByName[parameterField.searchString];
								if(statusRow == null) {
									return ierror.UserError(context, "Status search string must be an integer ID.");
								}
								part.likeClause = statusRow.statusID;
							}
							else
								part.likeClause = parameterField.searchString;
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "type")) {
							part.propertyID = "type";
							part.likeClause = parameterField.searchString;
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "find-answer")) {
							part.propertyID = "find-answer";
							if(!SolriVan.IntStringID.Validate(parameterField.searchString)) {
								return ierror.UserError(context, "Find answer topic search string must be an integer ID.");
							}
							part.likeClause = parameterField.searchString;
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "not-findanswers")) {
							part.propertyID = "not-findanswers";
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "->threads")) {
							part.propertyID = "->threads";
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "ownerlogin")) {
							part.propertyID = "ownerlogin";
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "ownerid")) {
							part.propertyID = "ownerid";
							part.likeClause = parameterField.searchString;
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "unresolved-topic")) {
							part.propertyID = "unresolved-topic";
							part.likeClause = parameterField.searchString;
						} else if(SolriVan.Compare.Comp(parameterField.fieldID, "unresolved-customer")) {
							part.propertyID = "unresolved-customer";
							part.likeClause = parameterField.searchString;
						} else {
							// The definition is looked up after a cache refresh, and its own
							// propertyID is stored, which may differ from the fieldID supplied.
							if(!context.connection.CheckRefresh(ierror, context, context.tenant.interactionPropertyDefinitions))
								return false;
							InteractionPropertyDefinition propertyDefinition = context.tenant.interactionPropertyDefinitions.definitionsByID.Get(parameterField.fieldID);
							if(propertyDefinition == null) {
								return ierror.UserError(context, "Invalid interaction property ID specified: {0}", parameterField.fieldID);
							}
							part.propertyID = propertyDefinition.propertyID;
						}
						// Every part gets the parameter's single time window, so the same limits
						// are repeated on each field.
						part.timeStart = parameter.timeStart;
						part.timeEnd = parameter.timeEnd;
					}
				}
				return true;
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameStoreResults;
		/// <summary>
		/// Sorts all rows with ListComparer, optionally switches to the page holding
		/// interactionIDToShow, and appends one entry per row on that page to result.interactions.
		/// resultCount is the total row count, not the page size, and a null searchResults is
		/// treated as zero rows.
		/// </summary>
		public static bool StoreResults(InteractionSearch.SearchResults searchResults, 
			int numResultsPerPage, int pageNumber, ThreadSortColumn[] sort, MessageSearchResult result, string interactionIDToShow, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameStoreResults);
			try {
				if(!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes))
					return false;

				InteractionSearch.Row[] rows = searchResults != null ? searchResults.rows.Items : new InteractionSearch.Row[0];
				Array.Sort(rows, new ListComparer(sort));
				// The first matching row's zero-based index picks the page by integer division.
				// For example, with 25 per page a match at index 57 gives page 2 (indexes 50 to
				// 74). If there is no match, pageNumber is kept.
				if(!SolriVan.Compare.Empty(interactionIDToShow)) {
					for(int rowIndex = 0, rowsLength = rows.Length; rowIndex < rowsLength; rowIndex++)
						if(SolriVan.CompareID.SameID(rows[rowIndex].interactionID, interactionIDToShow)) {
							pageNumber = rowIndex / numResultsPerPage;
							break;
						}
				}
				// The page actually shown is reported back, because it may differ from the page
				// requested.
				result.pageNumber = pageNumber;
				// For example, with 10 rows and 4 per page, page 1 covers indexes 4 to 7 and page
				// 2 covers 8 and 9. A page past the end makes firstIndex at least lastIndex, so
				// nothing is added while resultCount still reports 10.
				int firstIndex = numResultsPerPage * pageNumber;
				int lastIndex = Math.Min(firstIndex + numResultsPerPage, rows.Length);
				for(int rowIndex = firstIndex; rowIndex < lastIndex; rowIndex++) {
					MessageSearchResultList messageResult = new MessageSearchResultList();
					InteractionSearch.Row row = rows[rowIndex];
					messageResult.interactionID = row.interactionID;
					// GetInteractionDate picks the resolved time for the listed agent and note
					// types and the row timestamp otherwise.
					if(!GetInteractionDate(row.timeStamp, row.resolvedTime, row.typeID, ref messageResult.date, ierror, context))
						return false;
					messageResult.subject = row.subject;
					messageResult.fromAddress = row.customerEmail;
					messageResult.customerName = row.customerName;
					messageResult.customerID = row.customerID;
					if(!GetInteractionStatus(row.statusID, ref messageResult.status, ierror, context))
						return false;

					// The type name, falling back to "Unknown" through SolriVan.String.NotNull
					// when it is null.
					messageResult.type = SolriVan.String.NotNull(SolriVan.String.NotNull(context.tenant.interactionTypes.typesByID.Get(row.typeID)).name, "Unknown");
					messageResult.tags = row.tags.Items;
					messageResult.agentName = row.operatorName == null ? "" : row.operatorName;
					messageResult.agentID = row.assignedToID;

					// The entry is added to the list before its remaining fields are assigned;
					// those assignments still land on the same object.
					result.interactions.Add(messageResult);
					messageResult.rating = row.findAnswersRating;
					messageResult.viewCount = row.findAnswersViewCount;
					messageResult.topicName = row.topicName;
					messageResult.topicID = row.topicID;
					// Marked as a public answer only when the row is a find-answers row and that
					// answer is public.
					messageResult.isPublicAnswer = row.isFindAnswers && row.findAnswersIsPublic;
					messageResult.properties = row.properties;
				}
				result.resultCount = rows.Length;
				return true;
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}

		/// <summary>
		/// One row of a result page as filled by StoreResults. Fields are public so the
		/// XmlSerializer used for MessageSearchResult can write them.
		/// </summary>
		[CleanThisClass]
		public class MessageSearchResultList {
			public string interactionID;
			[CleanThisString]
			public string subject;
			public DateTime date;
			public string topicID;
			public string topicName;
			public string customerID;
			[CleanThisString]
			public string customerName;
			[CleanThisString]
			public string fromAddress;
			[CleanThisString]
			public string agentName;
			public string agentID;
			public string type;
			public string status;
			public string[] tags;
			public List<Properties.SetProperty> properties;
			public float rating;
			public int viewCount;
			public bool isPublicAnswer;
		}

		/// <summary>
		/// interactions is serialized with each entry as a "result" element. pageNumber is the page
		/// actually shown, and resultCount counts every row before paging.
		/// </summary>
		[CleanThisClass]
		public class MessageSearchResult {
			public int resultCount;
			public int pageNumber;

			[CleanThisList]
			[XmlElement(IsNullable = false, ElementName = "result")]
			public List<MessageSearchResultList> interactions = new List<MessageSearchResultList>();
			public List<string> errors = new List<string>();
		}
		
		/// <summary>
		/// Each column has an ascending value and a _REVERSE value that swaps the operands in
		/// ListComparer.
		/// </summary>
		public enum ThreadSortColumn {
			SUBJECT, SUBJECT_REVERSE,
			FROM, FROM_REVERSE,
			EMAIL, EMAIL_REVERSE,
			DATE, DATE_REVERSE,
			OPERATOR, OPERATOR_REVERSE,
			TOPIC, TOPIC_REVERSE,
			RATING, RATING_REVERSE,
			COUNT, COUNT_REVERSE
		}

		/// <summary>
		/// Applies the sort columns in array order, and the first non-zero difference decides. A
		/// null or empty array orders by timeStamp ascending. Text columns compare ignoring case
		/// via string.Compare(..., true), while TOPIC uses CompareTo and SUBJECT uses subjectRaw.
		/// For example, {DATE_REVERSE, SUBJECT} puts the newest first and breaks timestamp ties by
		/// subject.
		/// </summary>
		public class ListComparer : IComparer<InteractionSearch.Row> {
			private ThreadSortColumn[] sortOrder;

			public ListComparer(ThreadSortColumn[] sortOrder) {
				this.sortOrder = sortOrder;
			}

			public int Compare(InteractionSearch.Row left, InteractionSearch.Row right) {
				if(sortOrder != null && sortOrder.Length > 0) {
					foreach(ThreadSortColumn column in sortOrder) {
						int diff;
						switch(column) {
							case ThreadSortColumn.DATE_REVERSE:
								diff = right.timeStamp.CompareTo(left.timeStamp);
								break;
							case ThreadSortColumn.DATE:
								diff = left.timeStamp.CompareTo(right.timeStamp);
								break;
							case ThreadSortColumn.EMAIL_REVERSE:
								diff = string.Compare(right.customerEmail, left.customerEmail, true);
								break;
							case ThreadSortColumn.EMAIL:
								diff = string.Compare(left.customerEmail, right.customerEmail, true);
								break;
							case ThreadSortColumn.COUNT_REVERSE:
								diff = right.findAnswersViewCount.CompareTo(left.findAnswersViewCount);
								break;
							case ThreadSortColumn.COUNT:
								diff = left.findAnswersViewCount.CompareTo(right.findAnswersViewCount);
								break;
							case ThreadSortColumn.RATING_REVERSE:
								diff = right.findAnswersRating.CompareTo(left.findAnswersRating);
								break;
							case ThreadSortColumn.RATING:
								diff = left.findAnswersRating.CompareTo(right.findAnswersRating);
								break;
							case ThreadSortColumn.OPERATOR_REVERSE:
								diff = string.Compare(right.operatorName, left.operatorName, true);
								break;
							case ThreadSortColumn.OPERATOR:
								diff = string.Compare(left.operatorName, right.operatorName, true);
								break;
							case ThreadSortColumn.FROM_REVERSE:
								diff = string.Compare(right.customerName, left.customerName, true);
								break;
							case ThreadSortColumn.FROM:
								diff = string.Compare(left.customerName, right.customerName, true);
								break;
							case ThreadSortColumn.TOPIC_REVERSE:
								diff = right.topicName.CompareTo(left.topicName);
								break;
							case ThreadSortColumn.TOPIC:
								diff = left.topicName.CompareTo(right.topicName);
								break;
							case ThreadSortColumn.SUBJECT_REVERSE:
								diff = string.Compare(right.subjectRaw, left.subjectRaw, true);
								break;
							case ThreadSortColumn.SUBJECT:
								diff = string.Compare(left.subjectRaw, right.subjectRaw, true);
								break;
							// Values outside the enum yield -1 whichever row is on the left.
							default:
								diff = -1;
								break;
						}
						if(0 != diff)
							return diff;
					}
					// Rows equal on every listed column compare as 0. Array.Sort is not stable, so
					// their relative order afterward is not fixed.
					return 0;
				} else {
					return left.timeStamp.CompareTo(right.timeStamp);
				}

				
			}


		}

		/// <summary>
		/// Inbox entry. ListInbox fills it straight from search rows, including segmentID, threadID
		/// and properties. ForInteraction fills it from a loaded Interaction and adds the chat
		/// preview, but leaves threadID and properties unset. isDeleted is set by neither.
		/// </summary>
		[CleanThisClass]
		public class InteractionList {
			public string id;
			public string customerID;
			[CleanThisString]
			public string customerName;
			[CleanThisString]
			public string fromAddress;
			public DateTime date;
			[CleanThisString]
			public string subject;
			public string type;
			public string status;
			public string[] tags;
			public string topicID;
			public string topicName;

			public string segmentID;
			public string threadID;

			public List<Properties.SetProperty> properties;

			public string previewText;
			public bool previewIsAgent;

			public bool isDeleted;

			private static string nameForInteraction;
			/// <summary>
			/// Copies fields from the interaction, resolving the customer's name, the subject and
			/// the topic name through calls that can fail. fromAddress is the name of any one
			/// customer login, or null when there are none.
			/// </summary>
			public bool ForInteraction(Interaction interaction, IError ierror, Context caller) {
				Context context = new Context(caller, ref nameForInteraction);
				try {
					id = interaction.interactionID;
					customerID = interaction.Customer.contactID;
					type = interaction.type.name;
					status = interaction.status.name;
					tags = interaction.tags.Items;
					if(!interaction.Customer.ContactName("Customer", ref customerName, ierror, context))
						return false;
					fromAddress = interaction.Customer.logins.Count < 1 ? null : interaction.Customer.logins.GetAny().name;
					date = interaction.timeStamp;
					if(!interaction.GetSubject(ref subject, ierror, context))
						return false;
					topicID = interaction.topicID;
					if(!context.tenant.topics.GetTopicName(interaction.topicID, ref topicName, ierror, context))
						return false;
					segmentID = interaction.segmentID;

					// The preview uses the last chat message, prefixed "ME:" when its sender
					// differs from the customer and "CUST:" otherwise, followed by the plain-text
					// body. The 30-character cut includes the prefix, so "CUST:" plus a
					// 40-character message keeps the first 25 message characters.
					if(interaction.chat != null && interaction.chat.messages.Count > 0) {
						InteractionChat.ChatMessage chatMessage = interaction.chat.messages[interaction.chat.messages.Count - 1];
						previewIsAgent = SolriVan.CompareID.DiffID(chatMessage.contactID, interaction.Customer);
						previewText = (previewIsAgent ? "ME:" : "CUST:") + Message.CreatePlainBody(chatMessage.messageHtml);
						previewText = previewText.Substring(0, Math.Min(30, previewText.Length));
					}
					return true;
				} catch(Exception exc) {
					return ierror.ExceptionError(context, exc);
				}
			}
		}

		private static string nameGetInteractionDate;
		/// <summary>
		/// result is set to createTime before the cache refresh, so it holds that value even when
		/// false is returned. Only the seven listed types switch to resolvedTime, and only when it
		/// has a value.
		/// </summary>
		public static bool GetInteractionDate(DateTime createTime, DateTime? resolvedTime, string typeID, ref DateTime result, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetInteractionDate);
			try {
				result = createTime;
				InteractionTypes iTypes = context.tenant.interactionTypes;
				if(!context.connection.CheckRefresh(ierror, context, iTypes))
					return false;
				if(SolriVan.CompareID.SameID(typeID, iTypes.typeAgentResponse.typeID)
					|| SolriVan.CompareID.SameID(typeID, iTypes.typeSecureResponse.typeID)
					|| SolriVan.CompareID.SameID(typeID, iTypes.typeNote.typeID)
					|| SolriVan.CompareID.SameID(typeID, iTypes.typePrivateNote.typeID)
					|| SolriVan.CompareID.SameID(typeID, iTypes.typeResolveNote.typeID)
					|| SolriVan.CompareID.SameID(typeID, iTypes.typeAgentEmail.typeID)
					|| SolriVan.CompareID.SameID(typeID, iTypes.typeSecureEmail.typeID))
					if(resolvedTime != null)
						result = resolvedTime.Value;
				return true;
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameGetInteractionStatus;
		/// <summary>
		/// A status ID with no match gives "Unknown". This method reads statusByID without
		/// refreshing the statuses cache itself.
		/// </summary>
		public static bool GetInteractionStatus(string statusID, ref string result, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameGetInteractionStatus);
			try {
				Statuses.Status status = context.tenant.statuses.statusByID.Get(statusID);
				if(status == null)
					result = "Unknown";
				else
					result = status.name;
				return true;
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameInteractionSearch;
		/// <summary>
		/// Verifies both message-queue rights first. A user error from that check or from
		/// conversion returns true with result untouched. Otherwise it refreshes the status and
		/// type caches and searches as callingAgent.
		/// </summary>
		public static bool InteractionSearch(string websiteID, Contact callingAgent, AccessRights.Right.List accessRights, Sample.StringSet accessibleSegmentIDs, Search.SearchAdvancedParameter parameter, ref InteractionSearch.SearchResults result, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameInteractionSearch);
			try {
				if(!AccessRights.VerifyAllAccessRights(accessRights, ierror, context, context.tenant.accessRights.rightTabTopMessageQueue, context.tenant.accessRights.rightTabMessageQueueSearch)) {
					return false;
				}
				if(ierror.HaveUserError()) {
					return true;
				}

				// KeepAfter and KeepBefore are applied with these bounds to both times and written
				// back into the caller's parameter, which ConvertSearchParameter then copies onto
				// every part.
				DateTime min = new DateTime(1753, 1, 1);
				parameter.timeStart = Time.KeepAfter(parameter.timeStart, min);
				parameter.timeEnd = Time.KeepAfter(parameter.timeEnd, min);
				DateTime max = new DateTime(9999, 12, 31);
				parameter.timeStart = Time.KeepBefore(parameter.timeStart, max);
				parameter.timeEnd = Time.KeepBefore(parameter.timeEnd, max);

				if(!context.connection.CheckRefresh(ierror, context, context.tenant.statuses)) {
					return false;
				}
				if(!context.connection.CheckRefresh(ierror, context, context.tenant.interactionTypes)) {
					return false;
				}
				InteractionSearch.SearchParam search = new InteractionSearch.SearchParam(SolriVan.Shared.iService.Objects.InteractionSearch.SearchParam.SearchType.Full, callingAgent);
				if(!ConvertSearchParameter(parameter, search, ierror, context)) {
					return false;
				}
				if(ierror.HaveUserError()) {
					return true;
				}
				if(!context.tenant.interactions.searches.Search(search, ref result, ierror, context)) {
					return false;
				}
				return true;
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}

		private static string nameListInbox;

		/// <summary>
		/// Overload for callers that don't need the total; the count is discarded.
		/// </summary>
		public static bool ListInbox(Block scope, ThreadSortColumn[] sort, List<InteractionList> result, IError ierror, Context caller) {
			int totalCount = 0;
			return ListInbox(scope, sort, result, ref totalCount, ierror, caller);
		}
		

		/// <summary>
		/// Reads callingAgent and tenant from scope's locals, searches the "inbox" part, sorts, and
		/// appends one entry per row without paging. result is appended to, not cleared. totalCount
		/// is the full row count, and a null sort becomes DATE ascending.
		/// </summary>
		public static bool ListInbox(Block scope, ThreadSortColumn[] sort, List<InteractionList> result, ref int totalCount, IError ierror, Context caller) {
			Context context = new Context(caller, ref nameListInbox);
			try {
				// Both caches are refreshed through context, while the names below are read from
				// the tenant taken from scope.
				if(!context.connection.CheckRefresh(ierror, context, context.tenant.statuses, context.tenant.interactionTypes))
					return false;
				Contact callingAgent = scope.GetLocal<Contact>("callingAgent");
				Tenant tenant = scope.GetLocal<Tenant>("tenant");
				sort = Sample.Pointer.KeepNotNull(sort, new ThreadSortColumn[] { ThreadSortColumn.DATE });
				InteractionSearch.SearchParam search = new InteractionSearch.SearchParam(SolriVan.Shared.iService.Objects.InteractionSearch.SearchParam.SearchType.Full, callingAgent);
				// A single group holding the "inbox" part with an empty clause.
				search.AddOrGroup(new InteractionSearch.SearchParam.Part("inbox", ""));
				InteractionSearch.SearchResults searchResults = null;
				if(!tenant.interactions.searches.Search(search, ref searchResults, ierror, context))
					return false;

				totalCount = searchResults.rows.Count;
				InteractionSearch.Row[] rows = searchResults.rows.Items;
				Array.Sort(rows, new ListComparer(sort));
				foreach(InteractionSearch.Row row in rows) {
					InteractionList item = new InteractionList();
					item.id = row.interactionID;
					item.customerID = row.customerID;
					item.date = row.timeStamp;
					item.topicID = row.topicID;
					item.topicName = row.topicName;
					item.subject = row.subject;
					item.customerName = row.customerName;
					item.fromAddress = row.customerEmail;
					item.segmentID = row.segmentID;
					item.threadID = row.threadID;
					// Type and status names fall back to "Unknown" when null, as in StoreResults.
					item.type = SolriVan.String.NotNull(SolriVan.String.NotNull(tenant.interactionTypes.typesByID.Get(row.typeID)).name, "Unknown");
					item.status = SolriVan.String.NotNull(SolriVan.String.NotNull(tenant.statuses.statusByID.Get(row.statusID)).name, "Unknown");
					item.tags = row.tags.Items;
					item.properties = row.properties;
					result.Add(item);
				}
				return true;
			} catch(Exception exc) {
				return ierror.ExceptionError(context, exc);
			}
		}
	}
}
