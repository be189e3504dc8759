/*
 * Pairs a regex test, IsIfMatch, with If, which writes its outcome to passed by reference.
 */
using System.Text.RegularExpressions;

namespace SolriVan.Shared.iService.Objects.FormMaker
    {
    public interface IIf
        {
        bool IsIfMatch(Match match);
        bool If(Shared.iService.Objects.FormMaker.FormMaker parent, Block block, ref bool passed, IError ierror, Context caller);
        }
    }
