/*
 * Parses and stores the header block of a part. ParseHeaders reads lines until the first empty
 * line, starts a HeaderLine for each "key: value" line, and attaches each line that begins with
 * whitespace to the current HeaderLine. Values pass through DecodeHeaderLine, which expands one
 * "=?charset?Q|B?text?=" encoded word. Lookups return the first header that matches, ignoring
 * case.
 */
namespace SolriVan.Shared.iService.MessageParse
{
	using System;
	using System.Text;
	using System.Collections;

	public class Headers
	{
		/// <summary>
		/// A HeaderLine with no value lines is refused, so code that reads decodedValueLines[0]
		/// from a stored header always finds one.
		/// </summary>
		public bool Add(HeaderLine line, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameAdd);

			if (line.decodedValueLines.Count < 1)
				return ierror.UserError(context, "Header line has no value: {0}", line.key);

			lines.Add(line);

			return true;
		}

		public HeaderLine Add(string key, string value)
		{
			return new HeaderLine { key = key, decodedValueLines = { value } };
		}

		public static bool ParseHeaders(string rawMessage, ref int messageBodyStart, Headers headers, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameParseHeaders);

			try
			{
				int messageIndex = messageBodyStart;

				string line = SolriVan.Shared.Text.GetNextLine(rawMessage, ref messageIndex);
				HeaderLine headerLine = null;

				while ((line != null) && (line != ""))
				{
					// A line that begins with a tab or space continues the previous header. If no
					// header came before it, the header block is malformed.
					if ((line[0] == '\t') || (line[0] == ' '))
					{
						if (headerLine == null)
						{
							return ierror.UserError(context, "Malformed header line found.  Started with whitespace but not part of another header line: {0}", line);
						}

						string decoded = null;

						if (!DecodeHeaderLine(line, ref decoded, ierror, context))
							return false;

						headerLine.AddValueLine(decoded);
					}
					else
					{
						headerLine = new HeaderLine();

						if (!ParseHeaderLine(line, headerLine, ierror, context))
							return false;
						// After a user error, the partial headers are kept and messageBodyStart is
						// not moved.
						if (ierror.HaveUserError())
							return true;

						if (!headers.Add(headerLine, ierror, context))
							return false;
					}

					line = SolriVan.Shared.Text.GetNextLine(rawMessage, ref messageIndex);
				}

				// The index is now past the empty line that ended the loop, or wherever
				// GetNextLine stopped at the end of the text.
				messageBodyStart = messageIndex;

				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		static bool ParseHeaderLine(string line, HeaderLine headerLine, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameParseHeaderLine);

			try
			{
				int colonIndex = line.IndexOf(':');

				if (colonIndex == -1)
				{
					return ierror.UserError(context, "Could not find colon in header line: {0}", line);
				}

				headerLine.key = line.Substring(0, colonIndex);

				string decoded = null;

				if (!DecodeHeaderLine(line.Substring(colonIndex + 1), ref decoded, ierror, context))
					return false;

				headerLine.AddValueLine(decoded);

				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		/// <summary>
		/// Replaces only the first encoded word of the form "=?charset?Q?text?=" or
		/// "=?charset?B?text?=" and keeps the text around it. For " =?iso-8859-1?Q?caf=E9?= x", the
		/// charset is "iso-8859-1" and the text is "caf=E9", and the result is " " + decoded + "
		/// x".
		/// </summary>
		static bool DecodeHeaderLine(string line, ref string decoded, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDecodeHeaderLine);

			try
			{
				int encodeStart = line.IndexOf("=?");
				int qIndex = (encodeStart == -1) ? -1 : line.IndexOf("?Q?", encodeStart + 2, StringComparison.OrdinalIgnoreCase);
				// Q is searched for first, and B only when no "?Q?" follows "=?", so a line that
				// has both treats its first encoded word as Q.
				int bIndex = (encodeStart == -1 || qIndex != -1) ? -1 : line.IndexOf("?B?", encodeStart + 2, StringComparison.OrdinalIgnoreCase);
				int q_b_Index = (qIndex == -1) ? bIndex : qIndex;
				int encodingEnd = (q_b_Index == -1) ? -1 : line.IndexOf("?=", q_b_Index + 3);

				// Without a complete "=?...?X?...?=" sequence, the line is returned as it is.
				if ((encodeStart == -1) || (q_b_Index == -1) || (encodingEnd == -1))
				{
					decoded = line;
					return true;
				}

				string text = line.Substring(encodeStart + 2, encodingEnd - encodeStart - 2);

				string encoding = null; ;
				bool isQPrint = (qIndex != -1);

				encoding = line.Substring(encodeStart + 2, q_b_Index - encodeStart - 2);
				text = line.Substring(q_b_Index + 3, encodingEnd - q_b_Index - 3);

				System.Text.Encoding encoder = null;
				try
				{
					encoder = System.Text.Encoding.GetEncoding(encoding);
				}
				catch
				{
					// An unknown charset name is not an error; the line is kept as it is.
					decoded = line;
					return true;
				}

				if (isQPrint)
				{
					if (!SolriVan.Shared.Message.DecodeQuotedPrintable(text, encoder, false, ref decoded, ierror, context))
						return false;
				}
				else
				{
					if (!SolriVan.Shared.Message.DecodeBase64(text, encoder, ref decoded, ierror, context))
						return false;
				}

				decoded = line.Substring(0, encodeStart) + decoded + line.Substring(encodingEnd + 2);

				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		/// <summary>
		/// A linear scan that ignores case; with duplicate keys, only the first header stored is
		/// found.
		/// </summary>
		public HeaderLine FindKey(string key)
		{
			foreach (HeaderLine candidate in lines)
			{
				if (String.Compare(key, candidate.key, true) == 0)
				{
					return candidate;
				}
			}

			return null;
		}

		public string FindWholeKeyValue(string key)
		{
			HeaderLine headerLine = FindKey(key);
			if (headerLine != null)
			{
				return headerLine.FullValue();
			}
			return null;
		}

		ArrayList lines = new ArrayList();

		static string nameAdd;
		static string nameParseHeaders;
		static string nameParseHeaderLine;
		static string nameDecodeHeaderLine;
	}
}
