/*
 * Provides diagnostic tags for the form maker. DiagnosticRegex repeats its body over every
 * variable of every VariableRegex that reflection finds on Sample.Regex, or over the built-in
 * forms sorted by key. Its value tag prints the current variable's name or pattern.
 * DiagnosticValue repeats over the entries of the block's inputs table and prints the current key
 * or value. Each repeat stores its current item as a block local under a null name before
 * evaluating the body, and the value tags read that null-named local back; the regex one reads it
 * from the parent's root block.
 */
using System;
using System.Collections.Generic;

using System.Text.RegularExpressions;

using Sample;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
    public class DiagnosticRegex : IRepeat, IValue
    {
        static string nameRepeat;

        /// <summary>
        /// Only the regex and builtinforms parameters are handled as repeats by this class.
        /// </summary>
        public bool IsRepeatMatch(Match match)
        {
            string param = match.Groups["diagparam"].Value;
            return Compare.Comp(param, "regex")
                || Compare.Comp(param, "builtinforms");
        }
        public bool Repeat(
            FormMaker parent, Block block,
            string body, ref string repeatedBody,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRepeat);
            try
            {
                string param = block.match.Groups["diagparam"].Value;
                string repeatPrefix = String.TrimOrDefault(
                        block.match.Groups["repeatprefix"].Value.ToLower(), "diag");

                // repeatLimit is the total number of variables over all regex objects, summed
                // first so every sub-maker gets the full count. count is the running index across
                // the nested loops. Example: objects with 3 and 2 variables give repeatLimit 5 and
                // indices 0 to 4.
                int repeatLimit = 0;
                int count = 0;
                if (Compare.Comp(param, "regex"))
                {
                    List<Sample.Regex.VariableRegex> regexes = new List<Sample.Regex.VariableRegex>();
                    regexes.AddRange(
                        Reflection.GetStaticObjects<Sample.Regex.VariableRegex>(
                            typeof(Sample.Regex)));

                    foreach (Sample.Regex.VariableRegex variableRegex in regexes)
                        repeatLimit += variableRegex.variables.Length;
                    foreach (Sample.Regex.VariableRegex variableRegex in regexes)
                    {
                        foreach (Sample.Regex.VariableRegex.Variable variable in variableRegex.variables)
                        {
                            // The sub-maker takes the index before count is incremented, so the
                            // first variable gets index 0.
                            FormMaker subParent = new FormMaker(parent, block, repeatPrefix, count, repeatLimit);
                            count += 1;
                            // The item is stored under a null name, the same name Value reads it
                            // from.
                            block.SetLocal<Sample.Regex.VariableRegex.Variable>(
                                null, variable);
                            string repeatElement = "";
                            if (!subParent.Evaluate(body, ref repeatElement, ierror, context))
                                return false;
                            repeatedBody += repeatElement;
                        }
                    }
                }
                else if (Compare.Comp(param, "builtinforms"))
                {
                    // Built-in forms are iterated in key order. Each one is one repetition, with
                    // its array index and the array length as the count.
                    Forms.FormsGetByIDResult[] forms = Forms.builtInForms.ItemsSortedByKey();

                    for (int i=0; i<forms.Length; i+=1)
                    {
                        FormMaker subParent = new FormMaker(parent, block, repeatPrefix, i, forms.Length);
                        count += 1;
                        block.SetLocal<Forms.FormsGetByIDResult>(
                            null, forms[i]);
                        string repeatElement = "";
                        if (!subParent.Evaluate(body, ref repeatElement, ierror, context))
                            return false;
                        repeatedBody += repeatElement;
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

        public bool IsValueMatch(Match match)
        {
            return match.Groups["diagregexparam"].Value.Length > 0;
        }
        public bool Value(
            FormMaker parent, Block block, Match match, ref string value,
            IError ierror, Context caller)
        {
            // Reads from the parent's root block rather than from this block. If no variable is
            // stored there, value is left unchanged and true is returned.
            Sample.Regex.VariableRegex.Variable variable = parent.rootBlock.GetLocal<Sample.Regex.VariableRegex.Variable>(null);

            if (variable == null)
                return true;

            string param = match.Groups["diagregexparam"].Value;
            // The name is plain-encoded, while the pattern comes from patternHtml and is
            // HTML-encoded.
            if (Compare.Comp(param, "name"))
                value = parent.EncodePlain(variable.name);
            else if (Compare.Comp(param, "pattern"))
                value = parent.EncodeHtml(variable.patternHtml);
                
            return true;
        }
    }
    /// <summary>
    /// Repeats over the block's inputs table and exposes each entry's key and value to the body.
    /// </summary>
    public class DiagnosticValue : IRepeat, IValue
    {
        static string nameRepeat;

        public bool IsRepeatMatch(Match match)
        {
            string param = match.Groups["diagparam"].Value;
            return Compare.Comp(param, "inputs");
        }
        public bool Repeat(
            FormMaker parent, Block block,
            string body, ref string repeatedBody,
            IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRepeat);
            try
            {
                string param = block.match.Groups["diagparam"].Value;
                string repeatPrefix = String.TrimOrDefault(
                        block.match.Groups["repeatprefix"].Value.ToLower(), "diag");

                if (Compare.Comp(param, "inputs"))
                {
                    // Each key/value pair of inputs becomes one repetition, indexed from 0 with
                    // the array length as the count.
                    StringTable<string>.KeyValue[] keyValues
                        = block.MakeValue<StringTable<string>>("inputs").KeyValues();

                    for (int i=0; i<keyValues.Length; i+=1)
                    {
                        FormMaker subParent = new FormMaker(parent, block, repeatPrefix, i, keyValues.Length);
                        block.SetLocal<StringTable<string>.KeyValue>(null, keyValues[i]);
                        string repeatElement = "";
                        if (!subParent.Evaluate(body, ref repeatElement, ierror, context))
                            return false;
                        repeatedBody += repeatElement;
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

        public bool IsValueMatch(Match match)
        {
            return match.Groups["diaginputparam"].Value.Length > 0;
        }
        public bool Value(
            FormMaker parent, Block block, Match match, ref string value,
            IError ierror, Context caller)
        {
            // Reads the entry that Repeat stored under a null name. If there is none, value is
            // left unchanged.
            StringTable<string>.KeyValue input = block.GetLocal<StringTable<string>.KeyValue>(null);

            if (input == null)
                return true;

            string param = match.Groups["diaginputparam"].Value;
            if (Compare.Comp(param, "name"))
                value = parent.EncodePlain(input.key);
            else if (Compare.Comp(param, "value"))
                value = parent.EncodePlain(input.value);
                
            return true;
        }
    }
}
