/*
 * Answers two iteration tests for repeat bodies. "more" passes on every iteration except the last.
 * "checked" reports whether the current subscription list or campaign is on the list, and passes
 * whenever a current article is set.
 */
using System.Text.RegularExpressions;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
public class IferRepeat: IIf
{
	public bool IsIfMatch(System.Text.RegularExpressions.Match match)
		{
		return match.Groups["more"].Value.Length > 0 || match.Groups["checked"].Value.Length > 0;
		}

	public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
	{
		if (block.match.Groups["more"].Value.Length > 0)
			{
				// iterationNum is zero-based: with iterationCount 3, iterations 0 and 1 pass and
				// iteration 2 fails.
				passed = (parent.iterationNum < (parent.iterationCount - 1));
		}
		else
			if (block.match.Groups["checked"].Value.Length > 0)
				{
			SolriVan.Shared.iService.Objects.MyAccount.MyAccountSubscribedArticleList repeatArticle = parent.rootBlock.GetLocal<SolriVan.Shared.iService.Objects.MyAccount.MyAccountSubscribedArticleList>("repeatArticle");
			SolriVan.Shared.iService.Objects.MyAccount.MyAccountSubscriptionList repeatCampaign = parent.rootBlock.GetLocal<SolriVan.Shared.iService.Objects.MyAccount.MyAccountSubscriptionList>("repeatCampaign");
			SolriVan.Shared.iService.Objects.MyAccount.MyAccountSubscriptionList repeatList = parent.rootBlock.GetLocal<SolriVan.Shared.iService.Objects.MyAccount.MyAccountSubscriptionList>("repeatList");
			// A list takes precedence over a campaign, and a campaign over an article; with none
			// set, passed keeps the caller's value.
			if (repeatList != null)
				passed = repeatList.isOnList;
			else
				if (repeatCampaign != null)
				passed = repeatCampaign.isOnList;
			else
				if (repeatArticle != null)
				passed = true;
		}
		return true;
	}
}
}
