using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace SolriVan.Shared
{
	//
	// Message body routines: plain text <-> HTML, quoting for replies, and MIME transfer decodings.
	// MessageParse.Message forwards the body routines here.
	//
	public static class Message
	{
		private static string nameDecodeQuotedPrintable;
		private static string nameDecodeQuotedPrintableText;
		private static string nameDecodeBase64;

		private static readonly Regex dropBlocks = new Regex(@"<(head|style|script|title)\b[^>]*>.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex lineBreaks = new Regex(@"<br\s*/?>|</(p|div|tr|li|h[1-6]|blockquote|pre|table)\s*>", RegexOptions.IgnoreCase);
		private static readonly Regex listItems = new Regex(@"<li\b[^>]*>", RegexOptions.IgnoreCase);
		private static readonly Regex tags = new Regex(@"<!--.*?-->|<[^>]*>", RegexOptions.Singleline);
		private static readonly Regex spaces = new Regex(@"[ \t\r\n]+");
		private static readonly Regex blankLines = new Regex(@"(\r\n){3,}");
		private static readonly Regex bodyContents = new Regex(@"<body\b[^>]*>(?<contents>.*)</body\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		//
		// Plain text of an HTML body: blocks and <br> become line breaks, tags are dropped and
		// entities decoded. "" for null.
		//
		public static string CreatePlainBody(string html)
		{
			if (string.IsNullOrEmpty(html))
				return "";
			string text = dropBlocks.Replace(html, "");
			text = spaces.Replace(text, " ");
			text = lineBreaks.Replace(text, m => m.Value + "\r\n");
			text = listItems.Replace(text, "* ");
			text = tags.Replace(text, "");
			text = HttpUtility.HtmlDecode(text).Replace('\u00a0', ' ');
			string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
			for (int i = 0; i < lines.Length; i++)
				lines[i] = lines[i].Trim();
			return blankLines.Replace(string.Join("\r\n", lines), "\r\n\r\n").Trim();
		}

		//
		// HTML body for plain text: encoded, line breaks kept. Null for null.
		//
		public static string CreateHtmlBody(string plain)
		{
			if (plain == null)
				return null;
			return HttpUtility.HtmlEncode(plain).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br />\r\n");
		}

		//
		// What is inside <body>...</body>, or the whole text when there is no body element.
		//
		public static string HtmlBodyContents(string html)
		{
			if (string.IsNullOrEmpty(html))
				return "";
			Match match = bodyContents.Match(html);
			return match.Success ? match.Groups["contents"].Value : html;
		}

		//
		// Plain reply quote: "On <when>, <from> wrote:" and the body with "> " before each line.
		//
		public static string QuoteBody(string body, string from, DateTime when)
		{
			StringBuilder quote = new StringBuilder();
			quote.AppendFormat("\r\n\r\nOn {0}, {1} wrote:\r\n", when, from);
			foreach (string line in (body ?? "").Replace("\r\n", "\n").Split('\n'))
				quote.Append("> ").Append(line).Append("\r\n");
			return quote.ToString();
		}

		//
		// HTML reply quote: "On <when>, <author> wrote:" and the body in a blockquote.
		//
		public static string QuoteBodyHtml(string html, string author, string when)
		{
			return string.Format("<div>On {0}, {1} wrote:</div>\r\n<blockquote style=\"margin:0 0 0 .8ex;border-left:1px #ccc solid;padding-left:1ex\">{2}</blockquote>",
				HttpUtility.HtmlEncode(when), HttpUtility.HtmlEncode(author), HtmlBodyContents(html));
		}

		//
		// Reply body an agent starts from: a greeting to the customer, room for the answer, and the
		// question quoted (its HTML body, else its plain body).
		//
		public static string DefaultResponseBody(string composerAddress, string fromAddress, string customerName, string html, string text, string date)
		{
			string author = string.IsNullOrEmpty(customerName) ? fromAddress : customerName + " <" + fromAddress + ">";
			string greeting = string.IsNullOrEmpty(customerName) ? "Hello," : "Dear " + HttpUtility.HtmlEncode(customerName) + ",";
			string question = string.IsNullOrEmpty(html) ? CreateHtmlBody(text) : html;
			return string.Format("<p>{0}</p>\r\n<p>&nbsp;</p>\r\n<p>&nbsp;</p>\r\n{1}", greeting, QuoteBodyHtml(question, author, date));
		}

		//
		// Quoted-printable bytes (RFC 2045): "=XX" is a byte, "=" at a line end a soft break. In
		// headers (isBody false, RFC 2047 "Q") "_" is a space.
		//
		public static bool DecodeQuotedPrintable(string text, bool isBody, ref byte[] data, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDecodeQuotedPrintable);
			try
			{
				List<byte> bytes = new List<byte>();
				text = text ?? "";
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					if (c == '=' && IsHex(text, i + 1) && IsHex(text, i + 2))
					{
						bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
						i += 2;
					}
					else if (c == '=' && text.Substring(i + 1).StartsWith("\r\n"))
						i += 2;
					else if (c == '=' && text.Substring(i + 1).StartsWith("\n"))
						i += 1;
					else if (c == '_' && !isBody)
						bytes.Add((byte)' ');
					else if (c < 256)
						bytes.Add((byte)c);
					else
						bytes.AddRange(Encoding.UTF8.GetBytes(c.ToString()));
				}
				data = bytes.ToArray();
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		private static bool IsHex(string text, int index)
		{
			return index < text.Length && Uri.IsHexDigit(text[index]);
		}

		public static bool DecodeQuotedPrintable(string text, Encoding encoder, bool isBody, ref string decoded, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDecodeQuotedPrintableText);
			try
			{
				byte[] data = null;
				if (!DecodeQuotedPrintable(text, isBody, ref data, ierror, context))
					return false;
				decoded = encoder.GetString(data);
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}

		public static bool DecodeBase64(string text, Encoding encoder, ref string decoded, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDecodeBase64);
			try
			{
				decoded = encoder.GetString(Convert.FromBase64String(text ?? ""));
				return true;
			}
			catch (FormatException)
			{
				return ierror.UserError(context, "Invalid base64 encoded text: {0}", text);
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
