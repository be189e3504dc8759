/*
 * Serves the Find Answers knowledge-base web methods: listing topics with article counts,
 * searching articles, and creating, reading, rating, subscribing to, editing and announcing
 * updates to an article. Each public method builds a WebServiceHelper around a nested result class
 * and hands it that class's Work method, then returns whatever the Work method left in the
 * helper's result. Work methods report system failures by returning false. They report user-facing
 * problems through ierror and still return true, so every step checks ierror.HaveUserError()
 * before going on. The static CheckReadAccess and CheckWriteAccess helpers resolve IDs to an
 * article and topic and apply right, visibility and segment checks. Subscribe and update
 * notification instead run AccessControlHelper tests against the FindAnswers instance and then
 * read the article from its answer field.
 */
using System;
using System.Collections;
using SolriVan.Shared;
#pragma warning disable IDE1006
using System.Data.SqlTypes;
using SolriVan.Shared.Database;
using SolriVan.iService.WebService.Services;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.AgentEmail;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using Sample;
using System.Web.Services;
using System.Xml.Serialization;
using System.Collections.Generic;
#pragma warning restore IDE1006
namespace SolriVan.iService.WebService.Services.FindAnswers {
	using AccessRights = SolriVan.Shared.iService.Objects.AccessRights;
	using Search = SolriVan.Shared.iService.Objects.Search;
	using MessageSearch = SolriVan.Shared.iService.Objects.MessageSearch;
	using Interaction = SolriVan.Shared.iService.Objects.Interaction;
	using Contact = SolriVan.Shared.iService.Objects.Contact;
	/// <summary>
	/// The instance is passed into AccessControlHelper article tests through the ITopic,
	/// IInteraction and IAccessibleSegmentIDs interfaces. The Subscribe and notification work
	/// methods later read answer and accessibleSegmentIDs from it through webService.serviceImpl.
	/// Those fields therefore carry state from the access check to the work that follows on the
	/// same instance.
	/// </summary>
	public class FindAnswers: IFindAnswers, AccessControlHelper.ITopic, AccessControlHelper.IAccessibleSegmentIDs, AccessControlHelper.IInteraction
	{
		//implements IFindAnswers for web service interface. includes security checks, initialization and other high level work
		//that is required for all access to web services.
		//
		public class FindAnswersGetTopicsResult: ServiceResultImpl<SolriVan.Shared.iService.Objects.FindAnswers.FindAnswersGetTopicsResult>
		{
			/// <summary>
			/// Each nameX static like this one is handed by reference to the Context constructor of
			/// its method; the same pattern repeats for every method below.
			/// </summary>
			private static string nameFindAnswersGetTopicsWork=null;
			/// <summary>
			/// Builds result.topics in the order of the tenant's sorted segments and then each
			/// segment's sorted topic tree. Only segments the caller can access and that are
			/// standard are included. Each entry carries parent, segment, visibility, display name
			/// and the number of articles tagged to the topic that the caller may see.
			/// </summary>
			public bool FindAnswersGetTopicsWork(string language, bool recursive, Helper<FindAnswersGetTopicsResult, 
					FindAnswers> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFindAnswersGetTopicsWork);
				try {
					if(!AccessRights.VerifyAllAccessRights(this.accessRights, ierror, context, 
							tenant.accessRights.rightTabTopFindAnswers))
						return false;

					// A user error from the rights check is reported through ierror with a true
					// return, so the caller gets the message and an empty topic list rather than a
					// system failure.
					if(ierror.HaveUserError())
						return true;

					StringSet segmentIDs=new StringSet();
					// segmentIDs limits which segments are listed below; segments outside it are
					// skipped even though every segment ID is walked.
					if(!SolriVan.Shared.iService.Objects.FindAnswers.GetAccessibleSegments(this.websiteID, 
							this.callingAgent, ref segmentIDs, ierror, context))
						return false;
					if(!context.connection.CheckRefresh(ierror, context, tenant.statuses))
						return false;
					// Maps topic ID to the same entry object added to result.topics, so the
					// recursive pass below can find a parent's entry and raise its count in place.
					Hashtable<string, SolriVan.Shared.iService.Objects.FindAnswers.FindAnswersTopicList> dict=
							new Hashtable<string, SolriVan.Shared.iService.Objects.FindAnswers.FindAnswersTopicList>();
					bool agent=false;
					// The agent flag decides both which topics pass the tree filter and whether
					// private articles are dropped from the counts.
					if(!SolriVan.Shared.iService.Objects.Contact.IsAgent(this.callingAgent, ref agent, ierror, context))
						return false;

					List<string> allSegIDs=new List<string>();
					if(!context.tenant.segments.SegmentIDsSorted(ref allSegIDs, ierror, context))
						return false;

					foreach(string segID in allSegIDs)
					{
						if(segmentIDs.Has(segID))
						{
							bool isStandard=false;
							if(!context.tenant.segments.GetSegmentIsStandard(segID, ref isStandard, ierror, context))
								return false;

							if(isStandard)
							{
								List<string> topIDsInSeg=new List<string>();
								// Filter applied to each topic in the segment tree: a topic is
								// kept only if it is not deleted and is either public or the
								// caller is an agent. For example, a private, undeleted topic is
								// kept for an agent and skipped for a non-agent. A false return
								// from a lookup aborts the whole tree walk.
								if(!context.tenant.topics.TopicsIDSortedTree(segID, delegate(string ID, ref bool include) {
										bool isDeleted=false;
										if(!context.tenant.topics.GetTopicIsDeleted(ID, ref isDeleted, ierror, context))
											return false;

										bool isPublic=false;
										if(!context.tenant.topics.GetTopicIsPublic(ID, ref isPublic, ierror, context)) 
											return false;

										include=!isDeleted&&(isPublic||agent);
										return true;
									}, ref topIDsInSeg, ierror, context))
								{
									return false;
								}
								
								foreach(string topID in topIDsInSeg)
								{
									SolriVan.Shared.iService.Objects.FindAnswers.FindAnswersTopicList topData=
											new SolriVan.Shared.iService.Objects.FindAnswers.FindAnswersTopicList();
									topData.topicID=topID;
										
									if(!context.tenant.topics.GetTopicParentID(topID, ref topData.parentID, 
											ierror, context))
										return false;

									if(!context.tenant.topics.GetTopicSegmentID(topID, ref topData.segmentID, ierror, context)) 
										return false;

									Topic.Visibility visibility=0;
									if(!context.tenant.topics.GetTopicTreeVisibility(topID, ref visibility, ierror, context))
										return false;

									// Stored as the lower-case enum name, so Visibility.PUBLIC
									// becomes "public" in the result.
									topData.visibility=visibility.ToString().ToLower();

									if(!context.tenant.topics.GetTopicName(topID, ref topData.name, ierror, context))
										return false;

									// Root topics, whose parent ID is empty, are shown with their
									// segment's name in front. For example, segment "Billing" and
									// topic "Refunds" give "Billing -- Refunds".
									if(CompareID.EmptyID(topData.parentID))
									{
										string segName=null;
										if(!context.tenant.segments.GetSegmentName(topData.segmentID, ref segName, ierror, context))
											return false;

										topData.name=segName+" -- "+topData.name;
									}

									// Counts the articles in this topic by running a full search
									// as the calling agent with one OR group holding a single
									// "find-answer" part keyed by the topic ID.
									InteractionSearch.SearchParam param=new 
											InteractionSearch.SearchParam(InteractionSearch.SearchParam.
											SearchType.Full, this.callingAgent);
									InteractionSearch.SearchParam.OrGroup group=new InteractionSearch.SearchParam.OrGroup();
									param.andGroups.Add(group);
									group.parts.Add(new InteractionSearch.SearchParam.Part("find-answer", topID));
									InteractionSearch.SearchResults results=new InteractionSearch.SearchResults();
									if(!this.tenant.interactions.searches.Search(param, ref results, ierror, context))
										return false;

									// Non-agents only count public articles, so private rows are
									// removed from the results before Count is read.
									if(!agent)
									{
										foreach(InteractionSearch.Row row in results.rows.Items)
										{
											if(!row.findAnswersIsPublic)
												results.rows.Remove(row);
										}
									}
										
									topData.messageCount=results.rows.Count;

									this.result.topics.Add(topData);
									dict.Add(topData.topicID, topData);
								}
							}
						}
					}

					// Walks the list from the end and adds each child's count to its parent's
					// entry. When a topic precedes its children in the list, their counts are
					// already folded in before its own total is passed up. For example, A(2), its
					// child B(3) and B's child C(1) listed as A, B, C become C=1, B=4, A=6.
					if(recursive)
					{
						for(int i=this.result.topics.Count-1; i>=0; i--)
						{
							SolriVan.Shared.iService.Objects.FindAnswers.FindAnswersTopicList topic=this.result.topics[i];
							if(CompareID.NotEmpty(topic.parentID))
								dict[topic.parentID].messageCount+=topic.messageCount;
						}
					}

					return true;
				}
				catch(Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}
		}
		//
		public class FindAnswersSearchResult: ServiceResultImpl<SolriVan.Shared.iService.Objects.MessageSearch.MessageSearchResult>
		{
			private static string nameFindAnswersSearchWork=null;
			/// <summary>
			/// Runs an article search from advanced search parameters, keeps only rows the caller
			/// may see, and pages and sorts them into result through MessageSearch.StoreResults.
			/// </summary>
			public bool FindAnswersSearchWork(Search.SearchAdvancedParameter parameter, int numResultsPerPage, 
					int pageNumber, MessageSearch.ThreadSortColumn[] sort, bool useCached, string articleIDToShow, Helper<FindAnswersSearchResult, 
					FindAnswers> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFindAnswersSearchWork);
				try {
					// Null arguments are replaced with empty values so the checks and conversion
					// below never see null.
					parameter=Pointer.KeepNotNull(parameter);
					parameter.groups=Pointer.KeepNotNull(parameter.groups);
					sort=Pointer.KeepNotNull(sort);
					articleIDToShow=Pointer.KeepNotNull(articleIDToShow);

					// Page size must be 1 to 1000 and the page number zero or more; for example, 0
					// results per page or page -1 is rejected as a user error.
					if(numResultsPerPage<1||numResultsPerPage>1000||pageNumber<0)
						return ierror.UserError(context, "Invalid page number or number of results per page.");

					if(parameter.groups.Count<1)
						return ierror.UserError(context, "Must specify at least one search field group.");

					// Both ends of the time range are clamped into the range a SQL Server datetime
					// column can hold, first from below and then from above. A default
					// DateTime.MinValue start therefore becomes the lowest storable value instead
					// of failing in the database.
					DateTime minValue=new DateTime(1753, 01, 01);
					parameter.timeStart=Time.KeepAfter(parameter.timeStart, minValue);
					parameter.timeEnd=Time.KeepAfter(parameter.timeEnd, minValue);

					DateTime maxValue=new DateTime(9999, 12, 31);
					parameter.timeStart=Time.KeepBefore(parameter.timeStart, maxValue);
					parameter.timeEnd=Time.KeepBefore(parameter.timeEnd, maxValue);

					bool agent=false;
					if(!Contact.IsAgent(this.callingAgent, ref agent, ierror, context))
						return false;

					StringSet accessibleSegmentIDs=new StringSet();
					if(!SolriVan.Shared.iService.Objects.FindAnswers.GetAccessibleSegments(this.websiteID, 
							this.callingAgent, ref accessibleSegmentIDs, ierror, context))
						return false;

					InteractionSearch.SearchParam param;
					// Agents search with their own identity; anyone else searches scoped to the
					// website ID.
					if(agent)
						param=new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.
								Full, this.callingAgent);
					else
						param=new InteractionSearch.SearchParam(InteractionSearch.SearchParam.SearchType.
								Full, this.websiteID);

					// Conversion problems in the search fields come back as user errors, which are
					// returned with true just after this.
					if(!MessageSearch.ConvertSearchParameter(parameter, param, ierror, context))
						return false;

					if(ierror.HaveUserError())
						return true;

					InteractionSearch.SearchResults results=new InteractionSearch.SearchResults();
					if(!this.tenant.interactions.searches.Search(param, ref results, ierror, context))
						return false;
						
					// Caches the visibility result per topic so the tree visibility is read once
					// for each distinct topic among the rows. Only the non-agent path fills these
					// sets.
					StringSet publicTopics=new StringSet();
					StringSet privateTopics=new StringSet();

					foreach(InteractionSearch.Row row in results.rows.Items)
					{
						// A row in a topic already found non-public is dropped without another
						// lookup.
						if(privateTopics.Has(row.topicID))
						{
							results.rows.Remove(row);
							continue;
						}

						if(!publicTopics.Has(row.topicID)&&!agent)
						{
							Topic.Visibility visibility=0;
							if(!context.tenant.topics.GetTopicTreeVisibility(row.topicID, ref visibility, ierror, 
									context))
								return false;

							// Any topic whose tree visibility is not PUBLIC hides all of its rows
							// from non-agents.
							if(visibility!=Topic.Visibility.PUBLIC)
							{
								privateTopics.Add(row.topicID);
								results.rows.Remove(row);
								continue;
							}

							publicTopics.Add(row.topicID);
						}

						// Rows that are not Find Answers articles are removed for every caller,
						// agents included.
						if(!row.isFindAnswers)
						{
							results.rows.Remove(row);
							continue;
						}
							
						// Non-agents also lose individual private articles that sit inside public
						// topics.
						if(!row.findAnswersIsPublic&&!agent)
						{
							results.rows.Remove(row);
							continue;
						}
					}

					return MessageSearch.StoreResults(results, numResultsPerPage, pageNumber, sort, this.result, 
							articleIDToShow, ierror, context);
				}
				catch(Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}
		}
		//
		public class FindAnswersCreateResult: ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameFindAnswersCreateWork=null;
			/// <summary>
			/// Creates a new article in details.topicID. The article holds subject, question and
			/// answer text, a public flag and uploads, and the new interaction ID is returned in
			/// result.result.
			/// </summary>
			public bool FindAnswersCreateWork(FindAnswersSetDetails details, Helper<FindAnswersCreateResult, 
					FindAnswers> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFindAnswersCreateWork, "Find Answers Create");
				try {
					details=Pointer.KeepNotNull(details);
					// Unlike subject, the topic ID goes through TrimOrNull rather than
					// KeepNotNull.
					details.topicID=Pointer.TrimOrNull(details.topicID);
					details.subject=Pointer.KeepNotNull(details.subject).Trim();
					details.attachments=Pointer.KeepNotNull(details.attachments);
					details.uploads=Pointer.KeepNotNull(details.uploads);
					details.properties=Pointer.KeepNotNull(details.properties);

					// Normalises line endings to CRLF: first every CRLF is folded to LF, then
					// every LF expanded. "a\r\nb\nc" becomes "a\r\nb\r\nc" without turning an
					// existing CRLF into CR CR LF.
					details.questionText=Pointer.KeepNotNull(details.questionText).Replace("\r\n", "\n").Replace("\n", "\r\n");
					details.answerText=Pointer.KeepNotNull(details.answerText).Replace("\r\n", "\n").Replace("\n", "\r\n");

					Interaction dummyInteraction=null;
					Topic topic=null;
					StringSet accessibleSegmentIDs=null;
					// Requires the create right and write access to the target topic. topic is
					// filled from details.topicID and later passed to MakeFindAnswer.
					if(!FindAnswers.CheckWriteAccess(this, null, details.topicID, true, ref accessibleSegmentIDs, 
							ref dummyInteraction, ref topic, ierror, context))
						return false;

					if(ierror.HaveUserError())
						return true;

					// Blank-field checks run only after access has passed, so a caller without
					// access sees the access error first.
					if(details.subject.Length<1)
						return ierror.UserError(context, "Subject can not be blank.");

					if(details.questionText.Length<1)
						return ierror.UserError(context, "Question can not be blank.");

					if(details.answerText.Length<1)
						return ierror.UserError(context, "Answer can not be blank.");

					// Inline images in the question and answer HTML are moved into
					// details.uploads, so they are attached by AddAttachments below together with
					// the caller's uploads.
					if(!AgentEmailCreateDetails.ExtractInlineImages(ref details.questionText, details.uploads, ierror, 
							context))
						return false;

					if(!AgentEmailCreateDetails.ExtractInlineImages(ref details.answerText, details.uploads, ierror, context))
						return false;

					if(!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
						return false;

					// The tenant's save-article description code is refreshed first and passed to
					// the create call.
					string descriptionCode=tenant.descriptionCodes.codeSaveArticle.codeID;

					// On success dummyInteraction refers to the newly created article.
					// AddAttachments and the returned ID below both depend on it.
					if(!InteractionFindAnswer.MakeFindAnswer(topic, details.subject, details.questionText, 
							details.answerText, details.isPublic, this.callingAgent, descriptionCode, details.magic, 
							ref dummyInteraction, ierror, context))
						return false;

					if(!dummyInteraction.AddAttachments(details.uploads, ierror, context))
						return false;

					if(ierror.HaveUserError())
						return true;


					this.result.result=dummyInteraction.interactionID;
					this.result.success=true;
					return true;
				}
				catch(Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}
		}
		//
		public class FindAnswersGetDetailsResult: ServiceResultImpl<SolriVan.iService.WebService.Services.FindAnswers.FindAnswersGetDetailsResult>
		{
			private static string nameFindAnswersGetDetailsWork=null;
			/// <summary>
			/// Returns one article's question and answer HTML and its metadata. It records a view
			/// and reports the caller's feedback state and subscription state. The creator's name
			/// is included when one is set.
			/// </summary>
			public bool FindAnswersGetDetailsWork(string interactionID, Helper<FindAnswersGetDetailsResult, 
					FindAnswers> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFindAnswersGetDetailsWork);
				try {
					interactionID=Pointer.KeepNotNull(interactionID).Trim();

					Interaction interaction=null;
					Topic topic=null;
					StringSet accessibleSegmentIDs=null;

					// Read access needs the top Find Answers right, read access to the article's
					// topic and read access to the article itself. A public topic and public
					// article pass for any caller.
					if(!FindAnswers.CheckReadAccess(this, interactionID, null, ref accessibleSegmentIDs, 
							ref interaction, ref topic, ierror, context))
						return false;
					if(ierror.HaveUserError())
						return true;

					// Either body may be absent; the matching HTML field is then left unset rather
					// than treated as an error.
					Interaction.Body body=interaction.GetBody("question");
					if(body!=null)
					{
						if(!body.GetText(ref this.result.questionHtml, ierror, context))
							return false;
					}

					body=interaction.GetBody("answer");
					if(body!=null)
					{
						if(!body.GetText(ref this.result.answerHtml, ierror, context))
							return false;
					}
					
					if(!interaction.composition.findAnswer.Viewed(ierror, context))
						return false;

					// GetFeedback requires a timestamp reference, but the value it returns here is
					// not put in the result.
					DateTime timeStamp=Time.CurrentTime();
					if(!interaction.composition.findAnswer.GetFeedback(this.callingAgent, 
							webService.sessionID.Session.sessionGuid, webService.ipAddress, ref this.result.feedbackCaller, 
							ref this.result.feedbackIPAddress, ref timeStamp, ierror, context))
						return false;

					this.result.subject=interaction.composition.subject;
					this.result.isPublic=interaction.composition.findAnswer.isPublic;
					this.result.topicID=topic.topicID;
					this.result.topicName=topic.name;
					// Uses the article's last modification time when there is one, otherwise the
					// interaction's own timestamp.
					this.result.timeStamp=interaction.composition.findAnswer.modifiedTime??interaction.timeStamp;
					this.result.segmentID=interaction.segmentID;
					if(!context.tenant.segments.GetSegmentName(interaction.segmentID, ref this.result.segmentName,
							ierror, context))
						return false;

					this.result.interactionID=interaction.interactionID;
					this.result.viewCount=interaction.composition.findAnswer.viewCount;
					this.result.ratingAverage=interaction.composition.findAnswer.ratingAverage;
					// Subscription state exists only for a known contact. It is true when the
					// contact's subscriptions property holds "article-" plus the interaction ID,
					// the same key Subscribe writes.
					if(this.callingAgent!=null)
					{
						if(!context.connection.CheckRefresh(ierror, context, this.callingAgent.properties, 
								this.tenant.contactPropertyDefinitions))
							return false;

						StringSet subscriptions=this.callingAgent.properties.GetValueStringSet(
								this.tenant.contactPropertyDefinitions.propertySubscriptions);
						this.result.isSubscribed=subscriptions.Has("article-"+interaction.interactionID);
					}

					if(!interaction.GetAttachments(this.result.attachments, ierror, context))
						return false;

					// The creator's name is looked up only when a creator ID is stored; otherwise
					// creatorName keeps its default.
					if(CompareID.NotEmpty(interaction.composition.findAnswer.creatorID))
					{
						Contact creatorContact=null;
						if(!context.tenant.contacts.LookForContact(interaction.composition.findAnswer.creatorID, ref creatorContact, 
								ierror, context))
							return false;

						if(!creatorContact.ContactName("Contact ", ref this.result.creatorName, ierror, context))
							return false;
					}

					return true;
				} catch(Exception ex)
				{
					return ierror.ExceptionError(context, ex);
				}
			}
		}
		//
		public class FindAnswersSubmitFeedbackResult: ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameFindAnswersSubmitFeedbackWork=null;
			/// <summary>
			/// Records a 1–5 rating for an article the caller can read. Anonymous callers are
			/// throttled when their earlier feedback is too recent.
			/// </summary>
			public bool FindAnswersSubmitFeedbackWork(string interactionID, int rating, Helper<FindAnswersSubmitFeedbackResult, 
					FindAnswers> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFindAnswersSubmitFeedbackWork);
				try {
					interactionID=Pointer.KeepNotNull(interactionID).Trim();

					Interaction interaction=null;
					StringSet accessibleSegmentIDs=null;
					Topic topic=null;
					if(!FindAnswers.CheckReadAccess(this, interactionID, null, ref accessibleSegmentIDs, 
							ref interaction, ref topic, ierror, context))
						return false;
					if(ierror.HaveUserError())
						return true;

					// The range check follows the access check, so an unreadable article reports
					// access denied even with a bad rating.
					if(rating<1||rating>5)
						return ierror.UserError(context, "Rating must be in range 1 through 5.");

					int useKey=0;
					int anonKey=0;
					DateTime timeStamp=Time.CurrentTime();
					// Looks up existing feedback for this contact, session and IP address. A
					// non-zero anonKey means anonymous feedback already exists, and timeStamp then
					// holds when it was given.
					if(!interaction.composition.findAnswer.GetFeedback(this.callingAgent, 
							webService.sessionID.Session.sessionGuid, webService.ipAddress, ref useKey, ref anonKey, ref timeStamp, 
							ierror, context))
						return false;

					// For anonymous callers with earlier feedback, a new rating is refused if the
					// earlier one is no more than two minutes old. At 10:00, feedback from 09:59
					// is refused (09:59 ≥ 09:58), while feedback from 09:57 is accepted.
					if(this.callingAgent==null&&anonKey!=0)
					{
						//  spam detection for anonymous contacts. ED-2261
						DateTime minTime=Time.CurrentTime().AddMinutes(-2);
						if(timeStamp>=minTime)
							return ierror.UserError(context, "Feedback already submitted from this IP address recently.");
					}

					if(!interaction.composition.findAnswer.SubmitFeedback(this.callingAgent, webService.sessionID.Session.sessionGuid,
							webService.ipAddress, rating, ierror, context))
						return false;

					this.result.success=true;
					return true;
				} catch(Exception ex)
				{
					return ierror.ExceptionError(context, ex);
				}
			}
		}
		//
		public class FindAnswersSubscribeResult: ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameCheckAccess=null;
			/// <summary>
			/// Builds two AccessControlHelper test lists, both containing the Find Answers and
			/// subscribe system rights. One is paired with agent article access and the other with
			/// contact article access, each given this FindAnswers instance for the interaction and
			/// segment state.
			/// </summary>
			public bool CheckAccess(FindAnswers findAnswers, string interactionID, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameCheckAccess);
				try {
					AccessControlHelper.AccessRights sysRights=new AccessControlHelper.AccessRights(
							this.tenant.accessRights.rightTabTopFindAnswers, 
							this.tenant.accessRights.rightTabFindAnswersSubscribe);

					AccessControlHelper.AgentArticleAccess agentAccess=new AccessControlHelper.AgentArticleAccess(interactionID,
							findAnswers, findAnswers, true);

					AccessControlHelper.ContactArticleAccess contactAccess=new AccessControlHelper.ContactArticleAccess(interactionID,
							findAnswers, findAnswers, true);

					if(!AccessControlHelper.CheckAccess(this, new AccessControlHelper.Test[][] { 
							new AccessControlHelper.Test[] { sysRights, agentAccess }, 
							new AccessControlHelper.Test[] { sysRights, contactAccess } }, ierror, context))
						return false;

					return true;
				} catch(Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}

			private static string nameFindAnswersSubscribeWork=null;
			/// <summary>
			/// Adds "article-" plus the interaction ID to the caller's subscriptions contact
			/// property unless it is already there. This is the same key that GetDetails reports
			/// and update notifications search for.
			/// </summary>
			public bool FindAnswersSubscribeWork(string interactionID, Helper<FindAnswersSubscribeResult, 
					FindAnswers> webService, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFindAnswersSubscribeWork, "Find Answers Subscribe");
				try {
					interactionID=Pointer.KeepNotNull(interactionID).Trim();


					if(!CheckAccess(webService.serviceImpl, interactionID, ierror, context))
						return false;

					if(ierror.HaveUserError())
						return true;

					// The article is taken from the service instance's answer field, which the
					// access tests were able to fill through its Interaction property.
					Interaction interaction=webService.serviceImpl.answer;

					if(!context.connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions))
						return false;

					StringSet subscriptions=this.callingAgent.properties
							.GetValueStringSet(this.tenant.contactPropertyDefinitions.propertySubscriptions);

					string subscriptionKey="article-"+interaction.interactionID;
					// Subscribing twice is not an error; an existing key leaves the property
					// untouched and still reports success.
					if(!subscriptions.Has(subscriptionKey))
					{
						// Copies the current property items and appends the new key, so existing
						// subscriptions are kept when the whole list is written back.
						List<ContactProperties.Value.Item> items=new List<ContactProperties.Value.Item>(
								this.callingAgent.properties.GetValueItems(
								this.tenant.contactPropertyDefinitions.propertySubscriptions));

						items.Add(new ContactProperties.Value.Item() { value=subscriptionKey });

						if(!this.callingAgent.properties.SetProperty(this.callingAgent, 
								this.tenant.contactPropertyDefinitions.propertySubscriptions, items, ierror, context))
							return false;
					}

					this.result.success=true;
					return true;
				} catch(Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}
		}
		//
		public class FindAnswersSetDetailsResult: ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameFindAnswersSetDetailsWork=null;
			/// <summary>
			/// Edits an existing article and can move it to another topic. It updates subject,
			/// question, answer, public flag and properties, and it adds uploads while keeping only
			/// the attachment IDs listed in details.attachments.
			/// </summary>
			public bool FindAnswersSetDetailsWork(string interactionID, FindAnswersSetDetails details, Helper<FindAnswersSetDetailsResult, FindAnswers> webService, 
					IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFindAnswersSetDetailsWork, "Set Details");
				try {
					interactionID=Pointer.KeepNotNull(interactionID).Trim();
					details=Pointer.KeepNotNull(details);
					details.topicID=Pointer.KeepNotNull(details.topicID).Trim();
					details.subject=Pointer.KeepNotNull(details.subject).Trim();
					details.attachments=Pointer.KeepNotNull(details.attachments);
					details.uploads=Pointer.KeepNotNull(details.uploads);
					details.properties=Pointer.KeepNotNull(details.properties);

					details.questionText=Pointer.KeepNotNull(details.questionText).Replace("\r\n", "\n").Replace("\n", "\r\n");
					details.answerText=Pointer.KeepNotNull(details.answerText).Replace("\r\n", "\n").Replace("\n", "\r\n");

					//  dummy parameters.
					Interaction answerA=null;
					Topic topicA=null;
					StringSet accessibleSegmentIDsA=null;
					Topic promotionTopicC=null;
					// First check: the destination topic named in details.topicID must pass the
					// create right and topic write access. promotionTopicC receives that topic,
					// and answerA stays null here because no article ID is given.
					if(!FindAnswers.CheckWriteAccess(this, null, details.topicID, true, ref accessibleSegmentIDsA, ref answerA, 
							ref promotionTopicC, ierror, context))
						return false;

					if(ierror.HaveUserError())
						return true;

					// Second check: the article itself must pass the modify right, topic and
					// article write access. answerA is filled, and topicA becomes the article's
					// current topic. Both checks share accessibleSegmentIDsA.
					if(!FindAnswers.CheckWriteAccess(this, interactionID, null, false, ref accessibleSegmentIDsA, ref answerA, 
							ref topicA, ierror, context))
						return false;


					if(ierror.HaveUserError())
						return true;

					// Errors raised inside this block are labelled with the article's interaction
					// ID.
					using(new SubContext(context, string.Format("Interaction {0}", answerA.interactionID)))
					{
						bool isStandard=false;
						// Articles may only be placed in standard segments, matching the segments
						// GetTopics lists.
						if(!context.tenant.segments.GetSegmentIsStandard(promotionTopicC.segmentID, ref isStandard, ierror, context))
							return false;

						if(!isStandard)
							return ierror.UserError(context, "Can not put article in non-standard segment.");

						if(details.subject.Length<1)
							return ierror.UserError(context, "Subject can not be blank.");

						// Question and answer are trimmed only for this check; the stored text
						// keeps its surrounding whitespace.
						if(details.questionText.Trim().Length<1)
							return ierror.UserError(context, "Question can not be blank.");

						if(details.answerText.Trim().Length<1)
							return ierror.UserError(context, "Answer can not be blank.");

						if(!context.connection.CheckRefresh(ierror, context, tenant.descriptionCodes))
							return false;

						string descriptionCode=tenant.descriptionCodes.codeSaveArticle.codeID;

						// Validates the submitted properties as a modification of a FindAnswer
						// interaction in the destination topic, with no assignee and limited to
						// the accessible segments.
						if(!InteractionProperties.CheckMessageProperties(answerA, 
								promotionTopicC.topicID, 
								null, //  no assigned to for articles
								this.callingAgent, 
								Interaction.Kind.FindAnswer, 
								true, //  is modify
								details.properties, 
								accessibleSegmentIDsA, 
								ierror, context))
							return false;

						if(ierror.HaveUserError())
							return true;

						if(!AgentEmailCreateDetails.ExtractInlineImages(ref details.questionText, details.uploads, ierror, 
								context))
							return false;

						if(!AgentEmailCreateDetails.ExtractInlineImages(ref details.answerText, details.uploads, ierror, 
								context))
							return false;

						// Saves the article only after every validation and image extraction above
						// has succeeded.
						if(!FindAnswers.UpdateArticle(this, answerA, promotionTopicC, details, descriptionCode, ierror, 
								context))
							return false;


						if(ierror.HaveUserError())
							return true;

						this.result.success=true;
					}
					return true;
				} catch(Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}
		}
		//
		public class FindAnswersSendUpdateNotificationResult: ServiceResultImpl<BoolWithErrorsResult>
		{
			private static string nameCheckAccess=null;
			/// <summary>
			/// Only agent article access is tested here, together with the subscribe-notify right;
			/// unlike Subscribe there is no contact alternative.
			/// </summary>
			public bool CheckAccess(FindAnswers findAnswers, string interactionID, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameCheckAccess);
				try {
					AccessControlHelper.AccessRights sysRights=new AccessControlHelper.AccessRights(
							this.tenant.accessRights.rightTabTopFindAnswers, 
							this.tenant.accessRights.rightTabFindAnswersSubscribeNotify);

					AccessControlHelper.AgentArticleAccess agentAccess=new AccessControlHelper.AgentArticleAccess(interactionID,
							findAnswers, findAnswers, true);

					if(!AccessControlHelper.CheckAccess(this, new AccessControlHelper.Test[][] { 
							new AccessControlHelper.Test[] { sysRights, agentAccess } }, ierror, context))
						return false;

					return true;
				} catch(Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}

			private static string nameFindAnswersSendUpdateNotificationWork=null;
			/// <summary>
			/// Sends the segment's configured update notice for an article to the contacts
			/// subscribed to it. result.result reports the number of matching contacts as a string.
			/// </summary>
			public bool FindAnswersSendUpdateNotificationWork(string interactionID, Helper<FindAnswersSendUpdateNotificationResult, FindAnswers> webService, 
					IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameFindAnswersSendUpdateNotificationWork, "Find Answer Updated Notify");
				try {
					interactionID=Pointer.KeepNotNull(interactionID).Trim();

					if(!CheckAccess(webService.serviceImpl, interactionID, ierror, context))
						return false;

					if(ierror.HaveUserError())
						return true;

					Interaction interaction=webService.serviceImpl.answer;
					// Segment IDs gathered on the service instance during the access check scope
					// the contact search below.
					StringSet accessibleSegmentIDs=webService.serviceImpl.accessibleSegmentIDs;

					Segment segment=null;
					if(!context.tenant.segments.LoadSegment(interaction.segmentID, ref segment, ierror, context))
						return false;

					// A segment without a default article-notify response ID cannot send notices,
					// and the user error names that segment.
					if(CompareID.EmptyID(segment.defaultResponseIDArticleNotify))
						return ierror.UserError(context, "Find Answer update notification not configured in segment '{0}'.", 
								segment.name);

					MassMailingSent massMailingSent=null;
					// Creates the mass mailing record first, because the contact search below is
					// tied to it through param.massMailing.
					if(!this.tenant.massMailing.MassMailingSend(this.websiteID, this.callingAgent, interaction, 
							segment.defaultResponseIDArticleNotify, ref massMailingSent, ierror, context))
						return false;

					SolriVan.Shared.iService.Objects.ContactSearch.SearchParam param=null;
					if(!GetSearchParameter(interaction, accessibleSegmentIDs, ref param, ierror, context))
						return false;

					param.massMailing=massMailingSent;

					SolriVan.Shared.iService.Objects.ContactSearch.SearchResults contacts=null;
					if(!this.tenant.contacts.search.Search(param, ref contacts, ierror, context))
						return false;

					// maxResults from the contact search is what the caller receives as the count.
					this.result.result=contacts.maxResults.ToString();
					this.result.success=true;
					return true;
				} catch(Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}

			private static string nameGetSearchParameter=null;
			/// <summary>
			/// Builds a contact search with a single OR group. Its one part matches the
			/// subscriptions property against "article-" plus the article's ID, limited to the
			/// given accessible segments.
			/// </summary>
			private bool GetSearchParameter(Interaction answer, StringSet accessibleSegmentIDs, ref ContactSearch.SearchParam param, 
					IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameGetSearchParameter);
				try {
					if(!context.connection.CheckRefresh(ierror, context, tenant.contactPropertyDefinitions))
						return false;

					param=new ContactSearch.SearchParam(this.callingAgent, accessibleSegmentIDs);
					ContactSearch.SearchParam.OrGroup group=new ContactSearch.SearchParam.OrGroup();
					param.andGroups.Add(group);
					ContactSearch.SearchParam.Part part=new ContactSearch.SearchParam.Part();
					group.parts.Add(part);
					part.doInverseSearch=false;
					part.propertyID=this.tenant.contactPropertyDefinitions.propertySubscriptions.propertyID;
					part.likeClause="article-"+answer.interactionID;

					return true;
				}
				catch(Exception e) {
					return ierror.ExceptionError(context, e);
				}
			}
		}

		/// <summary>
		/// Request details given at construction and passed to every WebServiceHelper the public
		/// methods create.
		/// </summary>
		private string domainURL;
		private ISessionOwner sessionID;
		private string ipAddress;
		private string logFileName;

		/// <summary>
		/// Backing for the access-control interfaces; AccessControlHelper tests and the work
		/// methods exchange the topic, article and segment set through these.
		/// </summary>
		public Topic Topic { get { return this.topic; } set { this.topic=value; } }
		public Interaction Interaction { get { return this.answer; } set { this.answer=value; } }
		public StringSet AccessibleSegmentIDs { get { return this.accessibleSegmentIDs; } set { this.accessibleSegmentIDs=value; } }
		Topic topic=null;
		Interaction answer=null;
		StringSet accessibleSegmentIDs=null;
		
		public FindAnswers(string domainURL, ISessionOwner sessionID, string ipAddress, string logFileName)
		{
			this.domainURL=domainURL;
			this.sessionID=sessionID;
			this.ipAddress=ipAddress;
			this.logFileName=logFileName;
		}

		private static string nameCheckReadAccessTopic=null;
		/// <summary>
		/// A public topic passes for anyone. Otherwise the caller must be a contact with agentInfo
		/// whose accessible segments include the topic's segment. Any other case is a user error
		/// "Access denied."
		/// </summary>
		private static bool CheckReadAccessTopic(ServiceResult resultImpl, Topic topic, ref StringSet accessibleSegmentIDs, 
				IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCheckReadAccessTopic);

			try {
				if(topic.isPublic)
					return true;

				if(resultImpl.callingAgent!=null&&resultImpl.callingAgent.agentInfo!=null)
				{
					if(!SolriVan.Shared.iService.Objects.FindAnswers.GetAccessibleSegments(resultImpl.websiteID, 
							resultImpl.callingAgent, ref accessibleSegmentIDs, ierror, context))
						return false;

					if(accessibleSegmentIDs.Has(topic.segmentID))
						return true;
				}

				return ierror.UserError(context, "Access denied.");
			}
			catch(Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCheckWriteAccessTopic=null;
		/// <summary>
		/// Same as the read check but with no public shortcut. Writing always needs an agent whose
		/// accessible segments contain the topic's segment.
		/// </summary>
		private static bool CheckWriteAccessTopic(ServiceResult resultImpl, Topic topic, ref StringSet accessibleSegmentIDs, 
				IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCheckWriteAccessTopic);

			try {
				if(resultImpl.callingAgent.agentInfo!=null)
				{
					if(!SolriVan.Shared.iService.Objects.FindAnswers.GetAccessibleSegments(resultImpl.websiteID, 
							resultImpl.callingAgent, ref accessibleSegmentIDs, ierror, context))
						return false;

					if(accessibleSegmentIDs.Has(topic.segmentID))
						return true;
				}

				return ierror.UserError(context, "Access denied.");
			}
			catch(Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCheckReadAccessAnswer=null;
		/// <summary>
		/// The interaction must carry Find Answers composition data. A public article then passes
		/// for anyone, while a private one needs an agent with access to the article's segment.
		/// Non-article interactions are denied.
		/// </summary>
		private static bool CheckReadAccessAnswer(ServiceResult resultImpl, Interaction interaction, ref StringSet accessibleSegmentIDs, 
				IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCheckReadAccessAnswer);

			try {
				if(interaction.composition!=null&&interaction.composition.findAnswer!=null)
				{
					if(interaction.composition.findAnswer.isPublic)
						return true;

					if(resultImpl.callingAgent!=null&&resultImpl.callingAgent.agentInfo!=null)
					{
						if(!SolriVan.Shared.iService.Objects.FindAnswers.GetAccessibleSegments(resultImpl.websiteID, 
								resultImpl.callingAgent, ref accessibleSegmentIDs, ierror, context))
							return false;

						if(accessibleSegmentIDs.Has(interaction.segmentID))
							return true;
					}
				}

				return ierror.UserError(context, "Access denied.");
			}
			catch(Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCheckWriteAccessAnswer=null;
		/// <summary>
		/// Requires Find Answers composition data and an agent with access to the article's
		/// segment, whether the article is public or not.
		/// </summary>
		private static bool CheckWriteAccessAnswer(ServiceResult resultImpl, Interaction interaction, ref StringSet accessibleSegmentIDs, 
				IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCheckWriteAccessAnswer);

			try {
				if(interaction.composition!=null&&interaction.composition.findAnswer!=null)
				{
					if(resultImpl.callingAgent.agentInfo!=null)
					{
						if(!SolriVan.Shared.iService.Objects.FindAnswers.GetAccessibleSegments(resultImpl.websiteID, 
								resultImpl.callingAgent, ref accessibleSegmentIDs, ierror, context))
							return false;

						if(accessibleSegmentIDs.Has(interaction.segmentID))
							return true;
					}
				}

				return ierror.UserError(context, "Access denied.");
			}
			catch(Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCheckReadAccess=null;
		/// <summary>
		/// Resolves answerID and topicID through CheckIDs, then applies the topic check and the
		/// article check in turn. Either ID may be null to skip that object. The resolved article,
		/// topic and segment set come back through the ref parameters.
		/// </summary>
		private static bool CheckReadAccess(ServiceResult resultImpl, string answerID, string topicID, 
				ref StringSet accessibleSegmentIDs, ref Interaction answer, ref Topic topic, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCheckReadAccess);

			try {
				if(!AccessRights.VerifyAllAccessRights(
						resultImpl.accessRights, 
						ierror, 
						context, 
						resultImpl.tenant.accessRights.rightTabTopFindAnswers))
					return false;

				if(ierror.HaveUserError())
					return true;

				//  if ID param is non-NULL then it must be valid and also the security checks on the respective message must pass.
				if(!AccessControlHelper.CheckIDs(resultImpl, answerID, ref answer, ierror, context))
					return false;

				if(!AccessControlHelper.CheckIDs(resultImpl, topicID, ref topic, ierror, context))
					return false;

				if(ierror.HaveUserError())
					return true;

				// When an article was resolved, its own topic replaces any topic looked up from
				// topicID. The topic check therefore applies to where the article actually lives.
				if(answer!=null)
					topic=answer.topic;

				if(topic!=null)
				{
					if(!CheckReadAccessTopic(resultImpl, topic, ref accessibleSegmentIDs, ierror, context))
						return false;

					if(ierror.HaveUserError())
						return true;
				}

				if(answer!=null)
				{
					if(!CheckReadAccessAnswer(resultImpl, answer, ref accessibleSegmentIDs, ierror, context))
						return false;

					ierror.HaveUserError();
					return true;
				}

				return true;
			}
			catch(Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameCheckWriteAccess=null;
		/// <summary>
		/// Works like CheckReadAccess but uses the write checks. It also requires the create right
		/// when isCreateNotModify is true and the modify right otherwise, on top of the top Find
		/// Answers right.
		/// </summary>
		private static bool CheckWriteAccess(ServiceResult resultImpl, string answerID, string topicID, bool isCreateNotModify, 
				ref StringSet accessibleSegmentIDs, ref Interaction answer, ref Topic topic, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCheckWriteAccess);

			try {
				AccessRights.SystemRight requiredRight=isCreateNotModify ? resultImpl.tenant.accessRights.
						rightTabFindAnswersCreate : resultImpl.tenant.accessRights.rightTabFindAnswersModify;

				if(!AccessRights.VerifyAllAccessRights(
						resultImpl.accessRights, 
						ierror, 
						context, 
						resultImpl.tenant.accessRights.rightTabTopFindAnswers,
						requiredRight))
					return false;

				if(ierror.HaveUserError())
					return true;

				//  if ID param is non-NULL then it must be valid and also the security checks on the respective message must pass.
				if(!AccessControlHelper.CheckIDs(resultImpl, answerID, ref answer, ierror, context))
					return false;

				if(!AccessControlHelper.CheckIDs(resultImpl, topicID, ref topic, ierror, context))
					return false;

				if(ierror.HaveUserError())
					return true;

				if(answer!=null)
					topic=answer.topic;

				if(topic!=null)
				{
					if(!CheckWriteAccessTopic(resultImpl, topic, ref accessibleSegmentIDs, ierror, context))
						return false;

					if(ierror.HaveUserError())
						return true;
				}

				if(answer!=null)
				{
					if(!CheckWriteAccessAnswer(resultImpl, answer, ref accessibleSegmentIDs, ierror, context))
						return false;

					ierror.HaveUserError();
					return true;
				}

				return true;
			}
			catch(Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		private static string nameFindAnswersGetTopics=null;
		/// <summary>
		/// Each public web method follows the same shape. It builds a helper typed to its result
		/// class and arguments, and passes the work method, SessionManager.VerifySession, the log
		/// file name and the arguments to WebServiceFunction. It then returns the result object the
		/// work method filled.
		/// </summary>
		public SolriVan.Shared.iService.Objects.FindAnswers.FindAnswersGetTopicsResult FindAnswersGetTopics(string language, bool recursive)
		{
			Context context = new Context(null, ref nameFindAnswersGetTopics);


			WebServiceHelper<FindAnswersGetTopicsResult, FindAnswers, string, bool> helper=
					new WebServiceHelper<FindAnswersGetTopicsResult, FindAnswers, string, bool>(this, this.sessionID, this.domainURL, 
					this.ipAddress);
			helper.WebServiceFunction(helper.result.FindAnswersGetTopicsWork, SessionManager.VerifySession, this.logFileName, 
					context, language, recursive);
			return helper.result.result;
		}

		private static string nameFindAnswersSearch=null;
		/// <summary>
		/// useCached is passed through to FindAnswersSearchWork along with the paging and sort
		/// arguments.
		/// </summary>
		public SolriVan.Shared.iService.Objects.MessageSearch.MessageSearchResult FindAnswersSearch(Search.SearchAdvancedParameter parameter, 
				int numResultsPerPage, int pageNumber, 
				MessageSearch.ThreadSortColumn[] sort, bool useCached, string articleIDToShow)
		{
			Context context = new Context(null, ref nameFindAnswersSearch);

			WebServiceHelper<FindAnswersSearchResult, FindAnswers, Search.SearchAdvancedParameter, int, int, 
					MessageSearch.ThreadSortColumn[], bool, string> helper=
					new WebServiceHelper<FindAnswersSearchResult, FindAnswers, Search.SearchAdvancedParameter, int, int, MessageSearch.ThreadSortColumn[], 
					bool, string>(this, this.sessionID, this.domainURL, this.ipAddress);
			helper.WebServiceFunction(helper.result.FindAnswersSearchWork, SessionManager.VerifySession, this.logFileName, 
					context, parameter, numResultsPerPage, pageNumber, sort, useCached, articleIDToShow);
			return helper.result.result;
		}

		private static string nameFindAnswersCreate=null;
		public BoolWithErrorsResult FindAnswersCreate(FindAnswersSetDetails details)
		{
			Context context = new Context(null, ref nameFindAnswersCreate);

			WebServiceHelper<FindAnswersCreateResult, FindAnswers, FindAnswersSetDetails> helper=
					new WebServiceHelper<FindAnswersCreateResult, FindAnswers, FindAnswersSetDetails>(this, this.sessionID, 
					this.domainURL, this.ipAddress);
			helper.WebServiceFunction(helper.result.FindAnswersCreateWork, SessionManager.VerifySession, 
					this.logFileName, context, details);
			return helper.result.result;
		}

		private static string nameFindAnswersGetDetails=null;
		public SolriVan.iService.WebService.Services.FindAnswers.FindAnswersGetDetailsResult FindAnswersGetDetails(string interactionID)
		{
			Context context = new Context(null, ref nameFindAnswersGetDetails);

			WebServiceHelper<FindAnswersGetDetailsResult, FindAnswers, string> helper=
					new WebServiceHelper<FindAnswersGetDetailsResult, FindAnswers, string>(this, this.sessionID, this.domainURL, 
					this.ipAddress);
			helper.WebServiceFunction(helper.result.FindAnswersGetDetailsWork, SessionManager.VerifySession, this.logFileName, 
					context, interactionID);
			return helper.result.result;
		}

		private static string nameFindAnswersSubmitFeedback=null;
		public BoolWithErrorsResult FindAnswersSubmitFeedback(string interactionID, int rating)
		{
			Context context = new Context(null, ref nameFindAnswersSubmitFeedback);

			WebServiceHelper<FindAnswersSubmitFeedbackResult, FindAnswers, string, int> helper=
					new WebServiceHelper<FindAnswersSubmitFeedbackResult, FindAnswers, string, int>(this, this.sessionID, 
					this.domainURL, this.ipAddress);
			helper.WebServiceFunction(helper.result.FindAnswersSubmitFeedbackWork, SessionManager.VerifySession, this.logFileName, 
					context, interactionID, rating);
			return helper.result.result;
		}

		private static string nameFindAnswersSubscribe=null;
		public BoolWithErrorsResult FindAnswersSubscribe(string interactionID)
		{
			Context context = new Context(null, ref nameFindAnswersSubscribe);

			WebServiceHelper<FindAnswersSubscribeResult, FindAnswers, string> helper=
					new WebServiceHelper<FindAnswersSubscribeResult, FindAnswers, string>(this, this.sessionID, 
					this.domainURL, this.ipAddress);
			helper.WebServiceFunction(helper.result.FindAnswersSubscribeWork, SessionManager.VerifySession, this.logFileName, 
					context, interactionID);
			return helper.result.result;
		}

		private static string nameFindAnswersSetDetails=null;
		/// <summary>
		/// interactionID selects the article to edit, and details.topicID gives the topic it should
		/// end up in.
		/// </summary>
		public BoolWithErrorsResult FindAnswersSetDetails(string interactionID, FindAnswersSetDetails details)
		{
			Context context = new Context(null, ref nameFindAnswersSetDetails);

			WebServiceHelper<FindAnswersSetDetailsResult, FindAnswers, string, FindAnswersSetDetails> helper=
					new WebServiceHelper<FindAnswersSetDetailsResult, FindAnswers, string, FindAnswersSetDetails>(this, 
					this.sessionID, this.domainURL, this.ipAddress);
			helper.WebServiceFunction(helper.result.FindAnswersSetDetailsWork, SessionManager.VerifySession, 
					this.logFileName, context, interactionID, details);
			return helper.result.result;
		}

		private static string nameFindAnswersSendUpdateNotification=null;
		public BoolWithErrorsResult FindAnswersSendUpdateNotification(string interactionID)
		{
			Context context = new Context(null, ref nameFindAnswersSendUpdateNotification);

			WebServiceHelper<FindAnswersSendUpdateNotificationResult, FindAnswers, string> helper=
					new WebServiceHelper<FindAnswersSendUpdateNotificationResult, FindAnswers, string>(this, this.sessionID, 
					this.domainURL, this.ipAddress);
			helper.WebServiceFunction(helper.result.FindAnswersSendUpdateNotificationWork, SessionManager.VerifySession, 
					this.logFileName, context, interactionID);
			return helper.result.result;
		}





		private static string nameUpdateArticle=null;
		/// <summary>
		/// Writes an edited article. It sets the subject, moves the article to topic while keeping
		/// assignee, status and type, and updates public flag and texts. It then reconciles
		/// attachments, and it is shared by any caller that already passed write checks.
		/// </summary>
		public static bool UpdateArticle(ServiceResult resultImpl, Interaction interaction, Topic topic, FindAnswersSetDetails details, 
				string descriptionCode, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameUpdateArticle);
			try {
				if(!context.connection.CheckRefresh(ierror, context, resultImpl.tenant.statuses))
					return false;

				// Subject is written through the compositions-modify procedure keyed by the
				// interaction's ID.
				if(!iServiceInteractionsCompositionsModify.NoResult(context.connection, CompareID.StringID(interaction), 
						details.subject, true, ierror, context))
					return false;

				// SetStatus is what moves the article to the destination topic. The remaining
				// arguments re-pass the current values and the save-article description code.
				if(!interaction.SetStatus(topic.topicID, interaction.assignedToID, interaction.status, interaction.type, 
						CompareID.GetID(resultImpl.callingAgent), descriptionCode, ierror, context))
					return false;

				if(!interaction.composition.findAnswer.Modify(details.isPublic, details.questionText, details.answerText, ierror, 
						context))
					return false;

				//  find attachments to remove.
				InteractionAttachment[] oldAttachments=interaction.attachmentsByID.Items;
				// Existing attachments are captured before uploads are added. New uploads are
				// therefore never in oldAttachments and cannot be removed by the reconciliation
				// below.
				if(!interaction.AddAttachments(details.uploads, ierror, context))
					return false;

				Sample.Set<InteractionAttachment> attSet=new Sample.Set<InteractionAttachment>();

				// details.attachments lists the existing attachment IDs to keep. An ID that does
				// not belong to this article stops with a user error, after the uploads have
				// already been added.
				foreach(string id in details.attachments)
				{
					InteractionAttachment att=interaction.attachmentsByID.Get(id);
					if(att==null)
						return ierror.UserError(context, "Invalid attachment ID specified: {0}", id);

					attSet.Add(att);
				}

				// Every previously existing attachment not named in the keep list is removed. With
				// attachments a1 and a2, keep list ["a1"] and one upload u, the article ends with
				// a1 and u.
				foreach(InteractionAttachment attachment in oldAttachments)
				{
					if(!attSet.Has(attachment))
					{
						if(!interaction.RemoveAttachment(attachment, ierror, context))
							return false;
					}
				}


				return true;
			} catch(Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}
	}


}
