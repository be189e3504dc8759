/*
 * Provides the notify-response value tag. id prints a bracketed notify number; body and
 * bodyatstart print the quoted question wrapped in answer markers tagged with a fresh GUID, using
 * HTML breaks or CRLF to match the output encoding.
 */
using System;

using System.Text.RegularExpressions;

using Sample;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    public class NotifyAlerts : IValue
    {
        /// <summary>
        /// Argument 0 is the GUID shared by the begin and end markers, and argument 1 is the quoted
        /// body. These forms leave blank lines between the begin marker and the quote.
        /// </summary>
        static readonly string answerHerePlain = "==== Begin Answer ==== {0}\r\n\r\n\r\n{1}\r\n==== End Answer ==== {0}";
        static readonly string answerHereHtml = "==== Begin Answer ==== {0}<br /><br /><br />{1}<br />==== End Answer ==== {0}";
        /// <summary>
        /// The at-start forms have only an end marker after the quote.
        /// </summary>
        static readonly string answerStartPlain = "{1}\r\n==== End Answer ==== {0}";
        static readonly string answerStartHtml = "{1}<br />==== End Answer ==== {0}";

        static string nameValue;
        public bool IsValueMatch(Match match)
        {
            return match.Groups["notifyresponseparam"].Value.Length > 0;
        }
        public bool Value(
            FormMaker parent, Block block, Match match, ref string value,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameValue);
            try
            {
                string param = match.Groups["notifyresponseparam"].Value;

                if (Compare.Comp(param, "id"))
                {
                    // Example: notifyID 123 yields [Notify#: 123], plain-encoded.
                    string notifyID = Pointer.KeepNotNull(block.GetLocal<string>("notifyID"));
                    value = parent.EncodePlain(
                        string.Format("[Notify#: {0}]", notifyID));
                }
                else
                {
                    Interaction question = block.GetLocal<Interaction>("question");
                    SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");

                    // A new GUID is made for each tag, so the markers from two tags differ.
                    string guid = Magic.GetMagicGuid();
                    string quoteBody = "";
                    // With no question, the quote stays empty and the markers are still produced.
                    if (parent.Encoding == FormMaker.OutputEncoding.Html)
                    {
                        if (question != null
                                && !question.GetHtmlBodyQuoted(ref quoteBody, ierror, context))
                            return false;
                    }
                    else
                    {
                        if (question != null
                                && !question.GetPlainBodyQuoted(ref quoteBody, ierror, context))
                            return false;
                    }

                    if (Compare.Comp(param, "body"))
                    {
                        // This text is not passed through the parent's encoders.
                        value = string.Format(
                            parent.Encoding == FormMaker.OutputEncoding.Html
                                ? answerHereHtml : answerHerePlain, guid, quoteBody);
                    }
                    else if (Compare.Comp(param, "bodyatstart"))
                    {
                        value = string.Format(
                            parent.Encoding == FormMaker.OutputEncoding.Html
                                ? answerStartHtml : answerStartPlain, guid, quoteBody);
                    }
                    else
                    {
                        // Any other parameter yields an empty string.
                        value = "";
                    }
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
