using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Web;

namespace SolriVan.Shared
{
	//
	// Text helpers: lines, header tokens, names, HTML and compression.
	//
	public static class Text
	{
		//
		// The line starting at pos, without its line break; pos moves past the break. Null at the end.
		//
		public static string GetNextLine(string text, ref int pos)
		{
			if (text == null || pos >= text.Length)
				return null;
			int end = text.IndexOf('\n', pos);
			string line;
			if (end < 0)
			{
				line = text.Substring(pos);
				pos = text.Length;
			}
			else
			{
				line = text.Substring(pos, end - pos);
				pos = end + 1;
			}
			return line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line;
		}

		//
		// Joins the lines and splits them at the separator (not inside quotes); tokens are trimmed,
		// empty ones dropped. E.g. "text/plain; name=\"a;b.txt\"" gives "text/plain", "name=\"a;b.txt\"".
		//
		public static List<string> TokenizeList(List<string> lines, char separator)
		{
			List<string> tokens = new List<string>();
			StringBuilder token = new StringBuilder();
			bool quoted = false;
			foreach (char c in string.Join("", lines == null ? new string[0] : lines.ToArray()))
			{
				if (c == '"')
					quoted = !quoted;
				if (c == separator && !quoted)
				{
					AddToken(tokens, token);
					continue;
				}
				token.Append(c);
			}
			AddToken(tokens, token);
			return tokens;
		}

		private static void AddToken(List<string> tokens, StringBuilder token)
		{
			string text = token.ToString().Trim();
			if (text.Length > 0)
				tokens.Add(text);
			token.Length = 0;
		}

		//
		// The value of the first "key=value" token whose key matches (any case), without quotes;
		// null when there is none.
		//
		public static string FindValueForKey(List<string> tokens, string key)
		{
			foreach (string token in tokens)
			{
				int equals = token.IndexOf('=');
				if (equals < 0 || !string.Equals(token.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
					continue;
				string value = token.Substring(equals + 1).Trim();
				if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
					value = value.Substring(1, value.Length - 2);
				return value;
			}
			return null;
		}

		//
		// HTML-encodes text and lets long words (addresses, URLs) wrap by putting a zero-width
		// space after every 20 characters without a space.
		//
		public static string HtmlEncodeInsertSpaces(string text)
		{
			if (string.IsNullOrEmpty(text))
				return "";
			StringBuilder result = new StringBuilder();
			int run = 0;
			foreach (char c in text)
			{
				run = char.IsWhiteSpace(c) ? 0 : run + 1;
				result.Append(HttpUtility.HtmlEncode(c.ToString()));
				if (run == 20)
				{
					result.Append("&#8203;");
					run = 0;
				}
			}
			return result.ToString();
		}

		//
		// Text cut to at most maxLength characters; "" for null.
		//
		public static string Tag(string text, int maxLength)
		{
			if (text == null)
				return "";
			return text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		//
		// "s" unless the count is 1.
		//
		public static string Plural(int count)
		{
			return count == 1 ? "" : "s";
		}

		//
		// Splits a display name, "First [Middle] Last" or "Last, First [Middle]"; parts not present
		// stay null.
		//
		public static void ParseNames(string displayName, ref string first, ref string last, ref string middle)
		{
			string name = (displayName ?? "").Trim().Trim('"', '\'').Trim();
			int comma = name.IndexOf(',');
			if (comma >= 0)
			{
				string lastPart = name.Substring(0, comma).Trim();
				if (lastPart.Length > 0)
					last = lastPart;
				name = name.Substring(comma + 1).Trim();
			}
			string[] parts = name.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return;
			first = parts[0];
			int end = parts.Length;
			if (comma < 0 && parts.Length > 1)
			{
				last = parts[parts.Length - 1];
				end--;
			}
			if (end > 1)
				middle = string.Join(" ", parts, 1, end - 1);
		}

		//
		// UTF-8 text compressed with gzip.
		//
		public static byte[] GZip(string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text ?? "");
			using (MemoryStream output = new MemoryStream())
			{
				using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
					zip.Write(data, 0, data.Length);
				return output.ToArray();
			}
		}

		//
		// Text from GZip; null for null, "" for no data.
		//
		public static string GUnzip(byte[] data)
		{
			if (data == null)
				return null;
			if (data.Length == 0)
				return "";
			using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
				return reader.ReadToEnd();
		}
	}
}
