/*
 * Pairs a regex test, IsRepeatMatch, with Repeat, which takes a body string and writes its
 * resulting text to repeatedBody by reference.
 */
using System.Text.RegularExpressions;

namespace SolriVan.Shared.iService.Objects.FormMaker
    {
    public interface IRepeat
        {
        bool IsRepeatMatch(Match match);
        bool Repeat(Shared.iService.Objects.FormMaker.FormMaker parent, Block block, string body, ref string repeatedBody, IError ierror, Context caller);
        }
    }
