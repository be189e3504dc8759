namespace SolriVan.Shared
{
	//
	// Prefixes of context names.
	//
	public static class AppCode
	{
		public const string iService = "SolriVan.Shared.iService.Objects.";
	}
}
