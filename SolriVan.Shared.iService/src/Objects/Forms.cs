using System.Diagnostics.CodeAnalysis;
using System.Data.SqlTypes;

using Sample;

namespace SolriVan.Shared.iService.Objects
{
    public partial class Forms
    {
    }
}
