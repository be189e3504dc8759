/*
 * Loads the knowledge-base topic list once per block and renders a template body for every topic.
 * LoadFindAnswerTopics keeps the list on the block under a null local key, and TopicTree reuses
 * that list. Repeat stores each topic with a null key before evaluating the body, which is where
 * ArticleList's topic lookup and TopicTree read the current topic.
 */
using System;
using System.Collections.Generic;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
public class FindAnswerTopics: IRepeat
{
	private static string nameLoadFindAnswerTopics = null;
	private static string nameRepeat = null;

	/// <summary>
	/// Returns the list already stored on the block, or builds it with FindAnswers.MakeTopicList
	/// and stores it so that later tags skip the query. A failed build stores nothing.
	/// </summary>
	public static bool LoadFindAnswerTopics(Block block, ref FindAnswers.FindAnswersGetTopicsResult data, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameLoadFindAnswerTopics);
		try
		{
			data = block.GetLocal<FindAnswers.FindAnswersGetTopicsResult>(null);
			if (data != null)
				return true;
			Connection connection = block.GetLocal<Connection>("connection");
			Tenant tenant = block.GetLocal<Tenant>("tenant");
			string websiteID = block.GetLocal<string>("websiteID");
			Contact callingAgent = block.GetLocal<Contact>("callingAgent");
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			if (!FindAnswers.MakeTopicList(websiteID, callingAgent, accessRights, false, ref data, ierror, context))
				return false;
			block.SetLocal(null, data);
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}

	public bool IsRepeatMatch(System.Text.RegularExpressions.Match match)
		{
		return SolriVan.Compare.Comp(match.Groups["topicsparam"].Value, "findanswer");
		}

	public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameRepeat);
		try
		{
			string repeatPrefix = SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "fatopic");
			FindAnswers.FindAnswersGetTopicsResult topics = null;
			if (!LoadFindAnswerTopics(block, ref topics, ierror, context))
				return false;
			// Each topic's index and the total go to the child FormMaker for iteration tests such
			// as IferRepeat's "more".
			int topicCount = topics.topics.Count;
			for (int n = 0; n < topicCount; n++)
			{
				FormMaker repeatFormMaker = new FormMaker(parent, block, repeatPrefix, n, topicCount);
				FindAnswers.FindAnswersTopicList topic = topics.topics[n];
				block.SetLocal(null, topic);
				string bodyIteration = "";
				if (!repeatFormMaker.Evaluate(body, ref bodyIteration, ierror, context))
					return false;
				repeatedBody += bodyIteration;
			}
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}
}
}
