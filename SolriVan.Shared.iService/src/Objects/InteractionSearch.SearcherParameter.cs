/*
 * Holds the Interactions owner for the CachedResult.Cache that answers InteractionSearch.Search;
 * PerformSearchSinglePart reads tenant statuses through this owner.
 */
using SolriVan;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Objects
{
  //  *****  InteractionSearch.SearcherParameter  *****
  public partial class InteractionSearch
  {
    public class SearcherParameter : CachedResult.Cache<InteractionSearch.SearchResults, InteractionSearch.SearchParam, InteractionSearch.SearcherParameter>
    {
      public Interactions interactions;

      public SearcherParameter(Interactions owner)
      {
        interactions = owner;
      }
    }
  }
}
