/*
 * Pairs a regex test, IsValueMatch, with Value, which receives that match and writes its result to
 * value by reference.
 */
using System.Text.RegularExpressions;

namespace SolriVan.Shared.iService.Objects.FormMaker
    {
    public interface IValue
        {
        bool IsValueMatch(Match match);
        bool Value(Shared.iService.Objects.FormMaker.FormMaker parent, Block block, Match match, ref string value, IError ierror, Context caller);
        }
    }
