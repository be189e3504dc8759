using System.Data.SqlClient;
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.Exchange;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.Web.Internet.Content;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Holds no members and takes part in nothing shown here.
	/// </summary>
	public class Forms
	{
	}
}
