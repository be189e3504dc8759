/*
 * Renders and tests the children of the current knowledge-base topic. Repeat and If both load the
 * full topic list through FindAnswerTopics.LoadFindAnswerTopics. Each topic's parentID is compared
 * with the topicID of the FindAnswersTopicList stored with a null key on parent.rootBlock, and
 * KeepNotNull covers the case where none is stored. Repeat renders its body for each matching
 * child, while If only asks whether one exists.
 */
using System;
using System.Text.RegularExpressions;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
public class TopicTree: IRepeat, IIf
{
	private static string nameRepeat = null;
	private static string nameIf = null;

	public bool IsRepeatMatch(System.Text.RegularExpressions.Match match)
		{
		return match.Groups["topictree"].Value.Length > 0;
		}

	public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameRepeat);
		try
		{
			string param = block.match.Groups["topictreeparam"].Value;
			string repeatPrefix = SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "fatopic");
			FindAnswers.FindAnswersGetTopicsResult topics = null;
			if (!FindAnswerTopics.LoadFindAnswerTopics(block, ref topics, ierror, context))
				return false;
			FindAnswers.FindAnswersTopicList parentTopic = Sample.Pointer.KeepNotNull(parent.rootBlock.GetLocal<FindAnswers.FindAnswersTopicList>(null));
			int topicCount = topics.topics.Count;
			for (int n = 0; n < topicCount; n++)
			{
				FindAnswers.FindAnswersTopicList topic = topics.topics[n];
				// n and topicCount count the whole topic list, not just the children emitted. The
				// child FormMaker's iteration numbers can therefore skip values, and IferRepeat's
				// "more" compares against the full count.
				if (!SolriVan.CompareID.DiffID(topic.parentID, parentTopic.topicID))
				{
					FormMaker repeatFormMaker = new FormMaker(parent, block, repeatPrefix, n, topicCount);
					// The child is stored with a null key before the body is evaluated so that
					// nested tags can read it.
					block.SetLocal(null, topic);
					string bodyIteration = "";
					if (!repeatFormMaker.Evaluate(body, ref bodyIteration, ierror, context))
						return false;
					repeatedBody += bodyIteration;
				}
			}
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}

	public bool IsIfMatch(System.Text.RegularExpressions.Match match)
		{
		return match.Groups["iftopictree"].Value.Length > 0;
		}

	public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameIf);
		try
		{
			FindAnswers.FindAnswersGetTopicsResult topics = null;
			if (!FindAnswerTopics.LoadFindAnswerTopics(block, ref topics, ierror, context))
				return false;
			FindAnswers.FindAnswersTopicList parentTopic = Sample.Pointer.KeepNotNull(parent.rootBlock.GetLocal<FindAnswers.FindAnswersTopicList>(null));
			int topicCount = topics.topics.Count;
			for (int n = 0; n < topicCount; n++)
			{
				FindAnswers.FindAnswersTopicList topic = topics.topics[n];
				// Passes as soon as one topic has the current topic as its parent and stops
				// scanning; with no child, passed keeps the caller's value.
				if (SolriVan.CompareID.SameID(topic.parentID, parentTopic.topicID))
				{
					passed = true;
					break;
				}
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
