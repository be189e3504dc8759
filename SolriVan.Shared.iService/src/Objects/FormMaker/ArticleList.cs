/*
 * Fetches pages of knowledge-base articles for form templates and serves three kinds of tag: a
 * repeat that renders its body once per article, an if that tests whether a query finds any
 * article, and a value that prints one field of the current article. Repeat and If read their
 * options from named groups on block.match and resolve them through the Parameter helpers against
 * the block's "inputs" and "results" tables. They then call one of three fetchers, and each
 * fetcher checks a "messageSearches" table before querying. Repeat stores each article as the
 * local "repeatFindAnswerArticleList", and Value reads that local back through parent.rootBlock.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
public class ArticleList: IRepeat, IIf, IValue
{
	/// <summary>
	/// Each method that builds a Context passes its own one of these names by reference.
	/// </summary>
	private static string nameTopicArticles = null;
	private static string nameAllArticles = null;
	private static string nameSearchArticles = null;
	private static string nameGetTopicID = null;
	private static string nameRepeat = null;
	private static string nameIf = null;

	/// <summary>
	/// If input is a key in "inputs", the trimmed value of that entry is parsed; otherwise the text
	/// itself is parsed. For example, "pagefield" with inputs["pagefield"] = " 3 " gives 3, and "4"
	/// gives 4 when no such key exists. Empty or unparsable text returns false and leaves value
	/// untouched, so callers can preset a default and ignore the result.
	/// </summary>
	public static bool ParameterInteger(string input, Block block, ref int value)
	{
		if (SolriVan.Compare.Empty(input))
			return false;
		Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
		if (inputs.ContainsKey(input))
			input = inputs[input].Trim();
		int parsed;
		if (!int.TryParse(input, out parsed))
			return false;
		value = parsed;
		return true;
	}
	/// <summary>
	/// Looks input up in "inputs", then in "results", and otherwise passes the text through. It
	/// does not trim and never reports failure.
	/// </summary>
	public static void ParameterString(string input, Block block, out string value)
	{
		Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
		Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
		if (inputs.ContainsKey(input))
			input = inputs[input];
		else
			if (results.ContainsKey(input))
				input = results[input];
		value = input;
	}

	/// <summary>
	/// Turns a comma-separated list of ThreadSortColumn names into an array with one entry per
	/// name, each name trimmed. sort is replaced by the new array before any name is parsed. The
	/// loop returns false at the first name that does not parse, and the later entries are left at
	/// the enum default.
	/// </summary>
	public static bool ParameterSort(string input, Block block, ref MessageSearch.ThreadSortColumn[] sort)
	{
		Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
		if (inputs.ContainsKey(input))
			input = inputs[input].Trim();
		string[] sortStrings = input.Split(',');
		sort = new MessageSearch.ThreadSortColumn[sortStrings.Length];
		for (int i = 0; i < sortStrings.Length; i++)
		{
			if (!Reflection.TryParseEnum(sortStrings[i].Trim(), ref sort[i]))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Empty input returns false without touching value; otherwise FormSubmitter.IsChecked judges
	/// the text, or its "inputs" value.
	/// </summary>
	public static bool ParameterBool(string input, Block block, ref bool value)
	{
		if (SolriVan.Compare.Empty(input))
			return false;
		Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
		if (inputs.ContainsKey(input))
			input = inputs[input].Trim();
		value = Sample.FormSubmitter.IsChecked(input);
		return true;
	}

	/// <summary>
	/// Returns one zero-based page of articles under topicID. On a cache miss it reads websiteID,
	/// callingAgent and accessRights from the block and runs MessageSearch.Articles with no search
	/// string. Only a successful result is stored, so a failed search runs again on the next call.
	/// </summary>
	public static bool TopicArticles(Block block, string topicID, bool recursive, int numResultsPerPage, int pageNumber, MessageSearch.ThreadSortColumn[] sort, ref MessageSearch.MessageSearchResult articles, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameTopicArticles);
		try
		{
			// Results are cached in a global table keyed by topic, recursive flag, page, page size
			// and sort, e.g. "fatopics-7-True-0-2500-…".
			Sample.StringTable<MessageSearch.MessageSearchResult> articleSearch = block.MakeGlobal<Sample.StringTable<MessageSearch.MessageSearchResult>>("messageSearches");
			string id = string.Format("fatopics-{0}-{1}-{2}-{3}-{4}", topicID, recursive, pageNumber, numResultsPerPage, Sample.Array.ToString(sort));
			// A null entry means nothing is cached under this key.
			articles = articleSearch[id];
			if (articles != null)
				return true;
			Connection connection = block.GetLocal<Connection>("connection");
			Tenant tenant = block.GetLocal<Tenant>("tenant");
			string websiteID = block.GetLocal<string>("websiteID");
			Contact callingAgent = block.GetLocal<Contact>("callingAgent");
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			articles = new MessageSearch.MessageSearchResult();
			if (!MessageSearch.Articles(websiteID, callingAgent, accessRights, topicID, recursive, null, numResultsPerPage, pageNumber, sort, articles, ierror, context))
				return false;
			articleSearch[id] = articles;
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}

	/// <summary>
	/// Follows the same caching pattern across all topics through MessageSearch.ArticlesAll.
	/// string.Format writes a null search as empty text, so a null search and an empty search share
	/// the key "fatopics-all-0-2500-&lt;sort&gt;-".
	/// </summary>
	public static bool AllArticles(Block block, string searchString, int numResultsPerPage, int pageNumber, MessageSearch.ThreadSortColumn[] sort, ref MessageSearch.MessageSearchResult articles, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameAllArticles);
		try
		{
			Sample.StringTable<MessageSearch.MessageSearchResult> articleSearch = block.MakeGlobal<Sample.StringTable<MessageSearch.MessageSearchResult>>("messageSearches");
			string id = string.Format("fatopics-all-{0}-{1}-{2}-{3}", pageNumber, numResultsPerPage, Sample.Array.ToString(sort), searchString);
			articles = articleSearch[id];
			if (articles != null)
				return true;
			string websiteID = block.GetLocal<string>("websiteID");
			Contact callingAgent = block.GetLocal<Contact>("callingAgent");
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			articles = new MessageSearch.MessageSearchResult();
			if (!MessageSearch.ArticlesAll(websiteID, callingAgent, accessRights, searchString, numResultsPerPage, pageNumber, sort, articles, ierror, context))
				return false;
			articleSearch[id] = articles;
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}

	/// <summary>
	/// topicID is trimmed and made non-null first, so " 7" and "7" share a key. The "fasearch-"
	/// prefix keeps these keys apart from the topic-listing keys.
	/// </summary>
	public static bool SearchArticles(Block block, string topicID, bool recursive, string searchString, int numResultsPerPage, int pageNumber, MessageSearch.ThreadSortColumn[] sort, ref MessageSearch.MessageSearchResult articles, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameSearchArticles);
		try
		{
			topicID = SolriVan.String.NotNull(topicID).Trim();
			Sample.StringTable<MessageSearch.MessageSearchResult> articleSearch = block.MakeValue<Sample.StringTable<MessageSearch.MessageSearchResult>>("messageSearches");
			string id = string.Format("fasearch-{0}-{1}-{2}-{3}-{4}-{5}", topicID, recursive, pageNumber, numResultsPerPage, Sample.Array.ToString(sort), searchString);
			articles = articleSearch[id];
			if (articles != null)
				return true;
			Connection connection = block.GetLocal<Connection>("connection");
			Tenant tenant = block.GetLocal<Tenant>("tenant");
			string websiteID = block.GetLocal<string>("websiteID");
			Contact callingAgent = block.GetLocal<Contact>("callingAgent");
			AccessRights.Right.List accessRights = block.MakeValue<AccessRights.Right.List>("accessRights");
			articles = new MessageSearch.MessageSearchResult();
			if (!MessageSearch.Articles(websiteID, callingAgent, accessRights, topicID, recursive, searchString, numResultsPerPage, pageNumber, sort, articles, ierror, context))
				return false;
			articleSearch[id] = articles;
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}

	public bool IsRepeatMatch(System.Text.RegularExpressions.Match match)
		{
		return match.Groups["articlelist"].Value.Length > 0;
		}

	/// <summary>
	/// A non-empty group value is resolved through ParameterString and kept only if it parses as an
	/// int: a field holding "12" gives "12", and one holding "news" gives null. With no group
	/// value, it falls back to the FindAnswersTopicList stored with a null key, such as the one set
	/// by a topic repeat. If neither exists, topicID keeps the caller's value.
	/// </summary>
	private bool GetTopicID(FormMaker formMaker, Block block, System.Text.RegularExpressions.Match match, string matchGroupName, ref string topicID, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameGetTopicID);
		try
		{
			string topicSource = match.Groups[matchGroupName].Value.Trim();
			if (!SolriVan.Compare.Empty(topicSource))
			{
				ParameterString(topicSource, block, out topicID);
				int n = 0;
				if (!int.TryParse(topicID, out n))
					topicID = null;
				return true;
			}
			FindAnswers.FindAnswersTopicList topic = block.GetLocal<FindAnswers.FindAnswersTopicList>(null);
			if (topic != null)
			{
				topicID = topic.topicID;
				return true;
			}
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}

	/// <summary>
	/// Page number defaults to 1 and page size to 2500. The helpers' results are ignored, so an
	/// empty or unparsable page or page size, or an empty recursion value, leaves its default.
	/// </summary>
	public bool Repeat(FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameRepeat);
		try
		{
			string param = block.match.Groups["articlelistparam"].Value;
			string repeatPrefix = SolriVan.String.TrimOrDefault(block.match.Groups["repeatprefix"].Value.ToLower(), "faarticle");
			string paramSearchid = block.match.Groups["Psearchid"].Value.Trim();
			string paramPagenum = block.match.Groups["Ppagenum"].Value.Trim();
			string paramPerpage = block.match.Groups["Pperpage"].Value.Trim();
			string paramSort = block.match.Groups["Psort"].Value.Trim();
			string paramRecursive = block.match.Groups["Precursive"].Value.Trim();
			int pageNumber = 1;
			int numResultsPerPage = 2500;
			MessageSearch.ThreadSortColumn[] sort = null;
			bool recursive = true;
			ParameterInteger(paramPagenum, block, ref pageNumber);
			ParameterInteger(paramPerpage, block, ref numResultsPerPage);
			ParameterSort(paramSort, block, ref sort);
			ParameterBool(paramRecursive, block, ref recursive);
			string searchString = null;
			Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
			// The search text comes only from an inputs field named by Psearchid, and blank text
			// becomes null.
			if (paramSearchid.Length > 0 && inputs.ContainsKey(paramSearchid))
				searchString = SolriVan.String.TrimOrNull(inputs[paramSearchid]);
			string topicID = null;
			if (!GetTopicID(parent, block, block.match, "Ptopic", ref topicID, ierror, context))
				return false;
			// With no usable topic, all articles are searched and recursion is not passed on. With
			// a topic, an empty search lists the topic and a non-empty one searches inside it. The
			// tag's 1-based page is reduced by one, so page 1 asks the fetchers for page 0.
			MessageSearch.MessageSearchResult articles = null;
			if (SolriVan.CompareID.EmptyID(topicID))
			{
				if (!AllArticles(block, searchString, numResultsPerPage, pageNumber - 1, sort, ref articles, ierror, context))
					return false;
			}
			else
				if (SolriVan.Compare.Empty(searchString))
			{
				if (!TopicArticles(block, topicID, recursive, numResultsPerPage, pageNumber - 1, sort, ref articles, ierror, context))
					return false;
			}
			else
				if (!SearchArticles(block, topicID, recursive, searchString, numResultsPerPage, pageNumber - 1, sort, ref articles, ierror, context))
				return false;
			// Guards both the result and its list so the count can be read whichever fetch ran.
			articles = Sample.Pointer.KeepNotNull(articles);
			articles.interactions = Sample.Pointer.KeepNotNull(articles.interactions);
			int articleCount = articles.interactions.Count;
			for (int n = 0; n < articleCount; n++)
			{
				MessageSearch.MessageSearchResultList article = articles.interactions[n];
				// The child FormMaker receives the index and the total, which IferRepeat's "more"
				// test compares.
				FormMaker repeatFormMaker = new FormMaker(parent, block, repeatPrefix, n, articleCount);
				// The article is stored before the body is evaluated so that Value tags in the
				// body can read it; after the loop, the last article stays set.
				block.SetLocal("repeatFindAnswerArticleList", article);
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

	public bool IsIfMatch(System.Text.RegularExpressions.Match match)
		{
		return match.Groups["ifarticlelistparam"].Value.Length > 0;
		}

	/// <summary>
	/// Sets passed to whether the chosen query finds at least one article on the page. The page
	/// size defaults to 100 rather than the 2500 that Repeat uses, so an if and a repeat over one
	/// topic build different cache keys unless Pperpage is given.
	/// </summary>
	public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameIf);
		try
		{
			string param = block.match.Groups["ifarticlelistparam"].Value;
			string paramSearchid = block.match.Groups["Psearchid"].Value.Trim();
			string paramPagenum = block.match.Groups["Ppagenum"].Value.Trim();
			string paramPerpage = block.match.Groups["Pperpage"].Value.Trim();
			string paramSort = block.match.Groups["Psort"].Value.Trim();
			string paramRecursive = block.match.Groups["Precursive"].Value.Trim();
			int pageNumber = 1;
			int numResultsPerPage = 100;
			MessageSearch.ThreadSortColumn[] sort = null;
			bool recursive = true;
			ParameterInteger(paramPagenum, block, ref pageNumber);
			ParameterInteger(paramPerpage, block, ref numResultsPerPage);
			ParameterSort(paramSort, block, ref sort);
			ParameterBool(paramRecursive, block, ref recursive);
			string topicID = null;
			if (!GetTopicID(parent, block, block.match, "Ptopic", ref topicID, ierror, context))
				return false;
			MessageSearch.MessageSearchResult articles = null;
			// "topic" lists the topic. "search" searches it when the Psearchid field holds
			// non-blank text and lists it otherwise. Any other value runs no query.
			if (SolriVan.Compare.Comp(param, "topic"))
			{
				if (!TopicArticles(block, topicID, recursive, numResultsPerPage, pageNumber - 1, sort, ref articles, ierror, context))
					return false;
			}
			else
				if (SolriVan.Compare.Comp(param, "search"))
			{
				Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
				string search = "";
				if (paramSearchid.Length > 0 && inputs.ContainsKey(paramSearchid))
					search = inputs[paramSearchid].Trim();
				if (search.Length < 1)
					{
					if (!TopicArticles(block, topicID, recursive, numResultsPerPage, pageNumber - 1, sort, ref articles, ierror, context))
						return false;
				}
				else
					if (!SearchArticles(block, topicID, recursive, search, numResultsPerPage, pageNumber - 1, sort, ref articles, ierror, context))
					return false;
			}
			articles = Sample.Pointer.KeepNotNull(articles);
			articles.interactions = Sample.Pointer.KeepNotNull(articles.interactions);
			passed = articles.interactions.Count > 0;
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}

	public bool IsValueMatch(System.Text.RegularExpressions.Match match)
		{
		return match.Groups["articlelistparam"].Value.Length > 0;
		}

	/// <summary>
	/// With no current article, or an unknown field name, the value is an empty string and the call
	/// still succeeds. Rating is formatted with one decimal, so 3.96 prints as "4.0".
	/// </summary>
	public bool Value(FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref string value, IError ierror, Context caller)
	{
		MessageSearch.MessageSearchResultList article = parent.rootBlock.GetLocal<MessageSearch.MessageSearchResultList>("repeatFindAnswerArticleList");
		if (article == null)
		{
			value = "";
			return true;
		}
		string param = match.Groups["articlelistparam"].Value;
		if (SolriVan.Compare.Comp(param, "id"))
			value = parent.EncodePlain(article.interactionID);
		else
			if (SolriVan.Compare.Comp(param, "subject"))
			value = parent.EncodePlain(article.subject);
		else
			if (SolriVan.Compare.Comp(param, "date"))
			value = parent.Encode(article.date);
		else
			if (SolriVan.Compare.Comp(param, "topicname"))
			value = parent.EncodePlain(article.topicName);
		else
			if (SolriVan.Compare.Comp(param, "topicid"))
			value = parent.EncodePlain(article.topicID);
		else
			if (SolriVan.Compare.Comp(param, "rating"))
			value = parent.EncodePlain(article.rating.ToString("0.0"));
		else
			if (SolriVan.Compare.Comp(param, "viewcount"))
			value = parent.Encode(article.viewCount);
		else
			if (SolriVan.Compare.Comp(param, "public"))
			value = parent.EncodePlain(article.isPublicAnswer ? "public" : "private");
		else
			value = "";
		return true;
	}
}
}
