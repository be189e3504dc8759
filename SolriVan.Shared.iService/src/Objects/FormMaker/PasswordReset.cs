/*
 * Supplies the password-reset value tag. url evaluates the resetUrl local as a template through a
 * child form maker and plain-encodes the result. guid and ipaddress plain-encode the resetGuid and
 * ipAddress locals, and any other parameter yields an empty string.
 */
using System;

using System.Text.RegularExpressions;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    public class PasswordReset : IValue
    {
        static string nameValue;
        public bool IsValueMatch(Match match)
        {
            return match.Groups["passwordresetparam"].Value.Length > 0;
        }
        public bool Value(
            FormMaker parent, Block block, Match match, ref string value,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValue);
            try
            {
                string param = match.Groups["passwordresetparam"].Value;
                value = "";

                if (Compare.Comp(param, "url"))
                {
                    string urlFormula = block.GetLocal<string>("resetUrl");
                    
                    string url = "";
                    // The URL formula is itself a template. It is evaluated as a single
                    // repetition, index 0 of 1, with an empty prefix, so it can contain other
                    // tags; a null formula is first passed through String.NotNull.
                    FormMaker subParent = new FormMaker(parent, block, "", 0, 1);
                    if (!subParent.Evaluate(String.NotNull(urlFormula), ref url, ierror, context))
                        return false;
                    value = parent.EncodePlain(url);
                }
                else if(Compare.Comp(param, "guid"))
                {
                    value = parent.EncodePlain(block.GetLocal<string>("resetGuid"));
                }
                else if(Compare.Comp(param, "ipaddress"))
                {
                    value = parent.EncodePlain(block.GetLocal<string>("ipAddress"));
                }
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
            finally
            {
            }

        }
    }
}
