/*
 * Works out one value for a form's forward-external placeholder: IsValueMatch accepts a match
 * whose forwardexternalparam group is non-empty, and Value turns that param into text. Value reads
 * its inputs from block locals. With no question set, it finds the question through the
 * interaction search row and then its forward GUID in the database. It then picks the output by
 * param, passes it through the parent's EncodePlain and writes it to value. Any failed step
 * returns false, and ierror records the error.
 */
using System;

using System.Text.RegularExpressions;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    /// <summary>
    /// Supplies values for forwarding an interaction externally: its ID, forward URL and GUID, and
    /// the calling agent's name, e-mail and comments.
    /// </summary>
    public class ForwardExternal : IValue
    {
        static string nameValue;
        public bool IsValueMatch(Match match)
        {
            // Value reads the same group, so a match accepted here always has a non-empty param.
            return match.Groups["forwardexternalparam"].Value.Length > 0;
        }
        public bool Value(
            FormMaker parent, Block block, Match match, ref string value,
            IError ierror, Context caller)
        {
            // Each call wraps caller in a fresh Context named through the static nameValue, and
            // the lookups and errors below go through it.
            Context context = new Context(caller, ref nameValue);
            try
            {
                string param = match.Groups["forwardexternalparam"].Value;
                string forwardUrlFormula = block.GetLocal<string>("forwardUrl");
                string forwardGuid = block.GetLocal<string>("forwardGuid");
                Contact callingAgent = block.GetLocal<Contact>("callingAgent");
                Interaction answer = block.GetLocal<Interaction>("answer");
                SolriVan.Shared.Database.Connection connection = block.GetLocal<SolriVan.Shared.Database.Connection>("connection");

                // value starts empty, so an unrecognised param, or a case with nothing to emit,
                // returns true with an empty string.
                value = "";
                Interaction question = block.GetLocal<Interaction>("question");
                // With no question set, the question is looked up from the current interaction
                // search row, and its forward GUID from the database, replacing any "forwardGuid"
                // local.
                if (question == null)
                {
                    // The row is found by type alone, not by a local name.
                    InteractionSearch.Row searchRow = block.GetLocal<InteractionSearch.Row>();
                    if (searchRow != null)
                    {
                        // A failed lookup aborts. With no search row, question stays null, the
                        // database step is skipped, and "id" yields an empty value.
                        if (!context.tenant.interactions.LookForInteraction(
                            searchRow.interactionID, ref question, ierror, context))
                            return false;
                    }
                    if (question != null)
                    {
                        if (!Database.Procedures.iServiceInteractionsForwardExternalGet.SingleOrNoResultString(
                                context.connection, CompareID.StringID(question),
                                ref forwardGuid, ierror, context))
                            return false;
                    }
                }
                // tell readregex that it extracted a forwardGuid and encrypted data
                if (Compare.Comp(param, "url") || Compare.Comp(param, "guid"))
                {
                    // Flags that a forward GUID was emitted so later processing knows to extract
                    // it.
                    FormMaker.FoundVariables foundVariables = block.MakeValue<FormMaker.FoundVariables>(null);
                    foundVariables.foundForwardExternal = true;
                }
                // Only the first matching param branch runs; the FoundVariables flag above is set
                // independently for "url" and "guid".
                if (Compare.Comp(param, "id"))
                {
                    if (question != null)
                        value = parent.EncodePlain(question.interactionID);
                }
                else if(Compare.Comp(param, "url"))
                {
                    string url = "";
                    // A child FormMaker over the same block evaluates the "forwardUrl" local as a
                    // formula, so that formula can hold placeholders of its own.
                    FormMaker subParent = new FormMaker(parent, block, "", 0, 1);
                    // A null formula is passed through String.NotNull first; an evaluation failure
                    // stops the whole value with false.
                    if (!subParent.Evaluate(String.NotNull(forwardUrlFormula), ref url, ierror, context))
                        return false;
                    value = parent.EncodePlain(url);
                }
                else if(Compare.Comp(param, "guid"))
                {
                    value = parent.EncodePlain(forwardGuid);
                }
                else if(Compare.Comp(param, "agentname"))
                {
                    if (callingAgent != null)
                        callingAgent.ContactName("Agent ", ref value, ierror, context);
                    // With no calling agent, this encodes the empty string from above.
                    value = parent.EncodePlain(value);
                }
                else if(Compare.Comp(param, "agentemail"))
                {
                    if (callingAgent != null)
                        foreach (Contact.Login login in callingAgent.logins.Values)
                        {
                            // The first login of type "Email" is used; with none, value stays
                            // empty.
                            if (CompareID.SameID(login.type,"Email")) {
                                value = parent.EncodePlain(login.name);
                                break;
                            }
                        }
                }
                else if (Compare.Comp(param, "agentcomments"))
                {
                    // With no answer or no composition, agentcomments produces an empty string.
                    if (answer == null || answer.composition == null)
                        return true;
                    
                    string comment = null;
                    // The answer's private note is the comment text; a failed read returns false
                    // with value still empty.
                    if (!answer.composition.GetPrivateNote(ref comment, ierror, context))
                        return false;
                    value = parent.EncodePlain(comment);

                }
                return true;
            }
            catch (Exception e)
            {
                // Exceptions do not propagate: ExceptionError reports them, and its result becomes
                // this method's return value.
                return ierror.ExceptionError(context, e);
            }
            finally
            {
            }

        }
    }
}
