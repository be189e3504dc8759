/*
 * Passes an if tag when a named field's value matches a pattern written in the tag. Case is
 * ignored, and Singleline lets '.' match newlines.
 */
using System;
using System.Text.RegularExpressions;
using SolriVan.Shared;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
public class IferFieldRegex: IIf
{
	private static string nameIf = null;

	public bool IsIfMatch(System.Text.RegularExpressions.Match match)
		{
		return match.Groups["fieldregexid"].Value.Length > 0;
		}

	public bool If(FormMaker parent, Block block, ref bool passed, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameIf);
		try
		{
			string fieldRegexID = block.match.Groups["fieldregexid"].Value.Trim();
			string fieldRegex = block.match.Groups["fieldregex"].Value;
			Regex regex = null;
			try
				{
				regex = new Regex(fieldRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}
			catch
			{
				// A pattern that fails to compile is reported as a user error that quotes the
				// whole tag.
				return ierror.UserError(context, "Invalid regex in: {0}", block.match.Value);
			}
			// The field is looked up in inputs before results. A missing field is matched as an
			// empty string, so a pattern such as ^$ passes.
			string fieldValue = "";
			Sample.StringTable<string> inputs = block.MakeValue<Sample.StringTable<string>>("inputs");
			Sample.StringTable<string> results = block.MakeValue<Sample.StringTable<string>>("results");
			if (inputs.ContainsKey(fieldRegexID))
				fieldValue = inputs[fieldRegexID];
			else
				if (results.ContainsKey(fieldRegexID))
				fieldValue = results[fieldRegexID];
			// passed is only ever set to true, so a failed match leaves the caller's value.
			if (regex.IsMatch(fieldValue))
				passed = true;
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}
}
}
