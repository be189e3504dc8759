/*
 * Extracts and decodes one message body span, given by start and end offsets into the whole
 * message text. GetTextData undoes the transfer encoding into bytes, then turns those bytes back
 * into a string with the declared charset; GetBinaryData stops at the bytes. In GetTextData, most
 * decode problems are reported by writing an error message into text and returning true, while
 * false comes only from the quoted-printable helper or from IError. Both methods send unexpected
 * exceptions, such as offsets outside the message, to ExceptionError.
 */
namespace SolriVan.Shared.iService.MessageParse
{
	using System;
	using System.Text;
	using System.Text.RegularExpressions;
	using SolriVan.Shared;

	public class Fragment
	{
		public string rawMessageID;
		/// <summary>
		/// The span is half-open: characters from start up to, but not including, end are used.
		/// </summary>
		public int start;
		public int end;
		public string encoding;
		public string charset;
		public bool isAttachment;

		public bool GetTextData(string entireMessage, ref string text, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetTextData);

			try
			{
				text = entireMessage.Substring(this.start, this.end - this.start);

				// With no transfer encoding, the raw substring is returned unchanged and charset
				// is never consulted.
				if (this.encoding == null)
					return true;

				byte[] data = null;

				if (String.Compare(this.encoding, "base64", true) == 0)
				{
					try
					{
						data = Convert.FromBase64String(text);
					}
					catch (Exception exc)
					{
						// Decode failures are written into the returned text rather than raised,
						// so a broken body still yields a readable message.
						text = "**** Base64 encoded body error ****: " + exc.Message;
						return true;
					}
				}
				else if ((String.Compare(this.encoding, "binary", true) == 0) || (String.Compare(this.encoding, "7bit", true) == 0) || (String.Compare(this.encoding, "8bit", true) == 0))
				{
					// 7bit, 8bit and binary text is re-encoded to UTF-8 bytes and then decoded
					// again with the declared charset.
					data = (new UTF8Encoding()).GetBytes(text);
				}
				else if (String.Compare(this.encoding, "quoted-printable", true) == 0)
				{
					if (!SolriVan.Shared.Message.DecodeQuotedPrintable(text, true, ref data, ierror, context))
						return false;
				}
				else
				{
					text = String.Format("**** Error ****: Unknown encoding '{0}' specified for message body.", this.encoding);
					return true;
				}

				System.Text.Encoding decoder = null;

				// A null charset makes Regex.Match throw, and the catch below falls back to
				// us-ascii. An unknown code page such as "cp9999" also throws from GetEncoding and
				// ends in the same fallback, while "cp1252" gives code page 1252.
				try
				{
					// Charsets named like "cp1252" are mapped to their numeric code page. The
					// regex is not anchored, so any four digits after "cp" anywhere in the name
					// match.
					Match cpMatch = Regex.Match(this.charset, @"cp(?<num>\d\d\d\d)", RegexOptions.IgnoreCase);
					if (cpMatch.Success)
					{
						int code = 0;
						if (int.TryParse(cpMatch.Groups["num"].Value, out code))
						{
							decoder = System.Text.Encoding.GetEncoding(code);
						}
						else
						{
							try
							{
								decoder = System.Text.Encoding.GetEncoding("us-ascii");
							}
							catch
							{ }
						}
					}
					else
					{
						decoder = System.Text.Encoding.GetEncoding(this.charset);
					}
				}
				catch
				{
					try
					{
						decoder = System.Text.Encoding.GetEncoding("us-ascii");
					}
					catch
					{ }
				}
				// decoder is still null only when even the us-ascii lookup failed.
				if (decoder == null)
				{
					text = String.Format("**** Error ****: Unknown character set '{0}' specified.", this.charset);
					return true;
				}
				try
				{
					text = decoder.GetString(data);
				}
				catch
				{
					text = "**** Error ****: Message body was garbled or otherwise impossible to decode with the specified character set.";
					return true;
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		/// <summary>
		/// Unlike GetTextData, a null encoding is not passed through here: every comparison against
		/// it is nonzero, so it reaches the unknown-method InternalError.
		/// </summary>
		public bool GetBinaryData(string entireMessage, ref byte[] data, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetBinaryData);

			try
			{
				string encoded = entireMessage.Substring(this.start, this.end - this.start);

				if (String.Compare(this.encoding, "base64", true) == 0)
				{
					try
					{
						data = Convert.FromBase64String(encoded);
						return true;
					}
					catch
					{
						// Invalid base64 yields an empty attachment rather than an error.
						data = new byte[0];
						return true;
					}
				}
				else if (String.Compare(this.encoding, "7bit", true) == 0 || String.Compare(this.encoding, "8bit", true) == 0 || String.Compare(this.encoding, "binary", true) == 0)
				{
					try
					{
						data = (new UTF8Encoding()).GetBytes(encoded);
						return true;
					}
					catch
					{
						return ierror.InternalError(context, "Failed to extract ascii encoded attachment.");
					}
				}
				else if (String.Compare(this.encoding, "quoted-printable", true) == 0)
				{
					// On success, data holds the decoded bytes and control falls through to the
					// final return true.
					if (!SolriVan.Shared.Message.DecodeQuotedPrintable(encoded, true, ref data, ierror, context))
						return false;
				}
				else
				{
					return ierror.InternalError(context, "Unknown Content-Transfer-Encoding method specified: {0}", this.encoding);
				}
				return true;
			}
			catch (Exception exc)
			{
				return ierror.ExceptionError(context, exc);
			}
		}

		static string nameGetTextData;
		static string nameGetBinaryData;
	}
}
