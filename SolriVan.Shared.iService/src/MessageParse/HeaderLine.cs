/*
 * Holds one header field: the key before the colon and one decoded value line for the first line
 * and for each continuation line. The continuation lines keep their leading whitespace, and
 * FullValue joins all the lines with no separator.
 */
namespace SolriVan.Shared.iService.MessageParse
{
	using System.Collections.Generic;
	using System.Text;

	public class HeaderLine
	{
		public string key;
		public List<string> decodedValueLines = new List<string>();

		public string FullValue()
		{
			StringBuilder value = new StringBuilder();

			foreach (string decodedValueLine in this.decodedValueLines)
			{
				value.Append(decodedValueLine);
			}

			return value.ToString();
		}

		public void AddValueLine(string decodedValue)
		{
			this.decodedValueLines.Add(decodedValue);
		}

		public string FindTokenizedValue(char tokenSeparator, string key)
		{
			return SolriVan.Shared.Text.FindValueForKey(SolriVan.Shared.Text.TokenizeList(this.decodedValueLines, tokenSeparator), key);
		}
	}
}
