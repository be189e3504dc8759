/*
 * Turns a tree of parsed MIME parts into the bodies and attachments of a Message. Body.Parse_
 * sends a part to Untyped when it has no MIME type and to Typed otherwise. Typed chooses a handler
 * by content type, and the multipart handlers call Body.Parse_ again on their children. Text parts
 * pass through SetBody_, which sets up the part's Fragment and gets its text, and are then added
 * to message.bodiesPlain or message.bodiesHtml. Other parts go through ParseAttachment_ into
 * message.attachments. Every method returns false to stop at once, while user errors are recorded
 * in ierror and callers check HaveUserError before they go on.
 */
namespace SolriVan.Shared.iService.MessageParse
{
	using System;
	using System.Collections.Generic;
	using System.Text;

	class Body
	{
		/// <summary>
		/// A null mimeType means the part had no Content-Type header (see BodyPart.Parse_), so the
		/// content is not labelled and Untyped has to guess it from the raw text.
		/// </summary>
		public static bool Parse_(Message message, BodyPart allParts, string rawMessage, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameParseBody);

			if (allParts.mimeType == null)
			{
				if (!Untyped.Parse_(message, allParts, rawMessage, ierror, context))
					return false;
			}
			else
			{
				if (!Typed.Parse_(message, allParts, rawMessage, ierror, context))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the part's text through SetBody_ and appends it to message.bodiesPlain; it uses no
		/// state of its own beyond the message.
		/// </summary>
		static bool SetBodyPlain_(Message message, BodyPart part, string rawMessage, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetBodyPlain);

			string data = null;

			if (!SetBody_(message, part, ref data, ierror, context))
				return false;

			// SetBody_ can record a user error and still return true, so nothing is added then,
			// but the call counts as handled and parsing is not stopped.
			if (ierror.HaveUserError())
				return true;

			message.bodiesPlain.Add(data);

			return true;
		}

		static bool SetBodyHtml_(Message message, BodyPart part, string rawMessage, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetBodyHtml);

			string data = null;

			if (!SetBody_(message, part, ref data, ierror, context))
				return false;

			if (ierror.HaveUserError())
				return true;

			// The two-character pair is replaced first, so the Â in front of a no-break space
			// collapses into the same &nbsp; and is not left behind by the single-character pass.
			data = data.Replace("Â\u00A0", "&nbsp;");
			data = data.Replace("\u00A0", "&nbsp;");

			message.bodiesHtml.Add(data);

			return true;
		}

		/// <summary>
		/// Records a leaf part as an Attachment that stores only the part's body offsets, MIME
		/// type, names and transfer encoding, without decoding the content. The message only gets
		/// the attachment if every header check below passes.
		/// </summary>
		public static bool ParseAttachment_(Message message, BodyPart attachmentPart, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameParseAttachment);

			Attachment attachment = new Attachment();

			attachment.fragment.start = attachmentPart.bodyStart;
			attachment.fragment.end = attachmentPart.bodyEnd;
			attachment.mimeType = attachmentPart.mimeType;

			if (FindKeyValueSimple(attachmentPart.headers, "Content-ID", ref attachment.contentID))
			{
				// The enclosing angle brackets are each removed only if present, so "<id@host>"
				// becomes "id@host" and a bare "id@host" is kept as it is.
				if (attachment.contentID[0] == '<')
					attachment.contentID = attachment.contentID.Substring(1);
				if (attachment.contentID[attachment.contentID.Length - 1] == '>')
					attachment.contentID = attachment.contentID.Substring(0, attachment.contentID.Length - 1);
			}

			// Only the first ';' token of Content-Disposition is compared, so "attachment;
			// filename=a.pdf" is read as "attachment". An absent header is treated like "inline".
			string contentDisposition = attachmentPart.FirstHeaderValue("Content-Disposition", ';');
			contentDisposition = SolriVan.String.NotNull(contentDisposition).Trim();
			if (SolriVan.Compare.Empty(contentDisposition))
			{
				attachment.fragment.isAttachment = false;
			}
			else if (SolriVan.Compare.Comp(contentDisposition, "attachment"))
			{
				attachment.fragment.isAttachment = true;
			}
			else if (SolriVan.Compare.Comp(contentDisposition, "inline"))
			{
				attachment.fragment.isAttachment = false;
			}
			else
			{
				return ierror.UserError(context, "Unrecognized attachment disposition: {0}", contentDisposition);
			}

			// The filename parameter is looked up in the whole Content-Disposition header, and the
			// name parameter in Content-Type; either can be left null.
			HeaderLine fileNameInfo = attachmentPart.headers.FindKey("Content-Disposition");
			if (fileNameInfo != null)
			{
				attachment.fileName = fileNameInfo.FindTokenizedValue(';', "filename");
			}

			HeaderLine nameInfo = attachmentPart.headers.FindKey("Content-Type");
			if (nameInfo == null)
			{
				return ierror.UserError(context, "No 'Content-Type' header in attachment.");
			}
			attachment.name = nameInfo.FindTokenizedValue(';', "name");

			// A missing or blank Content-Transfer-Encoding leaves the encoding null, and it is
			// then taken as 7bit. The check below ignores case, so "BASE64" passes.
			FindKeyValueSimple(attachmentPart.headers, "Content-Transfer-Encoding", ref attachment.fragment.encoding);
			if (attachment.fragment.encoding == null)
				attachment.fragment.encoding = "7bit";
			if ((String.Compare(attachment.fragment.encoding, "base64", true) != 0) && (String.Compare(attachment.fragment.encoding, "7bit", true) != 0) && (String.Compare(attachment.fragment.encoding, "8bit", true) != 0) && (String.Compare(attachment.fragment.encoding, "binary", true) != 0) && (String.Compare(attachment.fragment.encoding, "quoted-printable", true) != 0))
			{
				return ierror.UserError(context, "Unknown Content-Transfer-Encoding method specified: {0}", attachment.fragment.encoding);
			}

			message.attachments.Add(attachment);

			return true;
		}

		/// <summary>
		/// Builds part.fragment from the body offsets and fills body from the raw message through
		/// Fragment.GetTextData. The transfer encoding and charset are checked only when a
		/// non-blank Content-Transfer-Encoding header exists; otherwise the fragment is left with
		/// no encoding or charset set.
		/// </summary>
		static bool SetBody_(Message message, BodyPart part, ref string body, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameSetBody);

			part.fragment = new Fragment();
			part.fragment.start = part.bodyStart;
			part.fragment.end = part.bodyEnd;

			if (FindKeyValueSimple(part.headers, "Content-Transfer-Encoding", ref part.fragment.encoding))
			{
				if (!SolriVan.Compare.Comp(part.fragment.encoding, "base64")
					&& !SolriVan.Compare.Comp(part.fragment.encoding, "binary")
					&& !SolriVan.Compare.Comp(part.fragment.encoding, "7bit")
					&& !SolriVan.Compare.Comp(part.fragment.encoding, "8bit")
					&& !SolriVan.Compare.Comp(part.fragment.encoding, "quoted-printable"))
				{
					// A blank encoding falls back to 7bit here; any other value that is not in the
					// list stops with a user error.
					if (SolriVan.Compare.Empty(part.fragment.encoding))
						part.fragment.encoding = "7bit";
					else
					{
						return ierror.UserError(context, "Unknown encoding '{0}' specified for message body.", part.fragment.encoding);
					}
				}

				part.fragment.charset = part.GetHeaderValue("Content-Type", ';', "charset");

				if (part.fragment.charset == null)
				{
					part.fragment.charset = "us-ascii";
				}

				System.Text.Encoding checkEncoder = null;
				// If the named charset cannot be resolved, us-ascii is tried instead, so the error
				// below is raised only when even us-ascii is not available. fragment.charset keeps
				// the name from the header either way.
				try
				{
					checkEncoder = System.Text.Encoding.GetEncoding(part.fragment.charset);
				}
				catch
				{
					try
					{
						checkEncoder = System.Text.Encoding.GetEncoding("us-ascii");
					}
					catch
					{ }
				}
				if (checkEncoder == null)
				{
					return ierror.UserError(context, "Unknown character set '{0}' specified in message body's Content-Type field.", part.fragment.charset);
				}
			}

			if (!part.fragment.GetTextData(message.rawMessage, ref body, ierror, context))
				return false;

			return true;
		}

		/// <summary>
		/// Reads only the first decoded line of the header, trimmed. It returns false when the
		/// header is absent, and also when it is present but blank, in which case value has already
		/// been overwritten with an empty string.
		/// </summary>
		static bool FindKeyValueSimple(Headers headers, string key, ref string value)
		{
			HeaderLine headerLine = headers.FindKey(key);
			if (headerLine == null)
				return false;

			value = headerLine.decodedValueLines[0].Trim();
			if (value.Length < 1)
				return false;

			return true;
		}

		class Untyped
		{
			public static bool Parse_(Message message, BodyPart allParts, string rawMessage, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameParse);

				if (allParts.childParts.Count > 0)
				{
					return ierror.UserError(context, "Unexpected child parts found.");
				}

				// Untyped content counts as HTML only when the body is longer than six characters
				// and begins with exactly "<html>", compared with case; any other content, even
				// "<HTML>", is stored as plain text.
				if ((allParts.bodyEnd - allParts.bodyStart) > 6 && String.Compare(rawMessage.Substring(allParts.bodyStart, 6), "<html>") == 0)
				{
					if (!SetBodyHtml_(message, allParts, rawMessage, ierror, context))
						return false;

					return true;
				}

				if (!SetBodyPlain_(message, allParts, rawMessage, ierror, context))
					return false;

				return true;
			}

			static string nameParse;
		}

		class Typed
		{
			class MultipartReport
			{
				/// <summary>
				/// Report bodies (text/plain and multipart/alternative) go into the message bodies,
				/// and every other child is kept as a text attachment named from its
				/// Content-Description.
				/// </summary>
				public static bool Parse_(Message message, BodyPart allParts, string rawMessage, IError ierror, Context caller)
				{
					Context context = new Context(caller, ref nameParse);

					// Starts at -1 so that the first child, once incremented, is number 0, and so
					// a part with no description is named "Report part #0".
					int partNumber = -1;

					foreach (BodyPart reportPart in allParts.childParts)
					{
						partNumber++;

						if (reportPart.IsType("multipart/alternative"))
						{
							if (!MultipartAlternative.Parse_(message, reportPart, rawMessage, ierror, context))
								return false;

							if (ierror.HaveUserError())
								return true;
						}
						else if (reportPart.IsType("text/plain"))
						{
							if (!TextPlain.Parse_(message, reportPart, rawMessage, ierror, context))
								return false;

							if (ierror.HaveUserError())
								return true;
						}
						else
						{
							string contentDescription = null;
							if (!FindKeyValueSimple(reportPart.headers, "Content-Description", ref contentDescription))
								contentDescription = String.Format("Report part #{0}", partNumber);

							Attachment attachment = new Attachment();

							attachment.fragment.start = reportPart.bodyStart;
							attachment.fragment.end = reportPart.bodyEnd;
							attachment.mimeType = reportPart.mimeType;
							attachment.fragment.isAttachment = true;
							// These attachments are always labelled 7bit us-ascii and named
							// "<description>.txt", whatever their own headers say.
							attachment.fileName = contentDescription + ".txt";
							attachment.name = contentDescription;
							attachment.fragment.encoding = "7bit";
							attachment.fragment.charset = "us-ascii";

							message.attachments.Add(attachment);
						}
					}

					return true;
				}

				static string nameParse;
			}

			class TextPlain
			{
				public static bool Parse_(Message message, BodyPart allParts, string rawMessage, IError ierror, Context caller)
				{
					Context context = new Context(caller, ref nameParse);

					if (allParts.childParts.Count > 0)
					{
						return ierror.UserError(context, "Unexpected child parts found.");
					}

					if (!SetBodyPlain_(message, allParts, rawMessage, ierror, context))
						return false;

					return true;
				}

				static string nameParse;
			}

			class TextHtml
			{
				public static bool Parse_(Message message, BodyPart allParts, string rawMessage, IError ierror, Context caller)
				{
					Context context = new Context(caller, ref nameParse);

					if (allParts.childParts.Count > 0)
					{
						return ierror.UserError(context, "Unexpected child parts found.");
					}

					if (!SetBodyHtml_(message, allParts, rawMessage, ierror, context))
						return false;

					return true;
				}

				static string nameParse;
			}

			class MultipartMixedOrRelated
			{
				/// <summary>
				/// The first child is parsed as the body through Body.Parse_. All other descendants
				/// are walked breadth-first, and only the leaves become attachments. For children
				/// [text, alternative{plain, html}, pdf], the text is the body, and the attachments
				/// come out in the order pdf, plain, html.
				/// </summary>
				public static bool Parse_(Message message, BodyPart allParts, string rawMessage, IError ierror, Context caller)
				{
					Context context = new Context(caller, ref nameParse);

					if (allParts.childParts.Count < 1)
					{
						return ierror.UserError(context, "No child parts found in {0} message.", allParts.mimeType);
					}

					BodyPart firstPart = allParts.childParts[0] as BodyPart;
					if (!Body.Parse_(message, firstPart, rawMessage, ierror, context))
						return false;

					List<BodyPart> parts = new List<BodyPart>();
					List<BodyPart> attachments = new List<BodyPart>();

					for (int partIndex = 1; partIndex < allParts.childParts.Count; partIndex++)
					{
						parts.Add(allParts.childParts[partIndex] as BodyPart);
					}

					// The list is used as a queue: the front part is removed and its children are
					// appended at the back, so container parts are expanded but never added as
					// attachments themselves.
					while (parts.Count > 0)
					{
						BodyPart currentPart = parts[0];

						parts.RemoveAt(0);

						foreach (BodyPart part in currentPart.childParts)
						{
							parts.Add(part);
						}

						if (currentPart.childParts.Count < 1)
						{
							attachments.Add(currentPart);
						}
					}

					foreach (BodyPart attachment in attachments)
					{
						if (!ParseAttachment_(message, attachment, ierror, caller))
							return false;
					}

					return true;
				}

				static string nameParse;
			}

			class MultipartAlternative
			{
				/// <summary>
				/// Every alternative is parsed through Body.Parse_, so both a plain and an html
				/// version end up in the message and none is chosen over the other.
				/// </summary>
				public static bool Parse_(Message message, BodyPart allParts, string rawMessage, IError ierror, Context caller)
				{
					Context context = new Context(caller, ref nameParse);

					if (allParts.childParts == null)
					{
						return ierror.UserError(context, "No child parts in multipart/alternative message.");
					}

					foreach (BodyPart part in allParts.childParts)
					{
						if (!Body.Parse_(message, part, rawMessage, ierror, context))
							return false;
					}

					return true;
				}

				static string nameParse;
			}

			/// <summary>
			/// IsType matches the whole MIME type and ignores case. A bare "text" is handled as
			/// plain text, and multipart/signed is handled like mixed, with its first child as the
			/// body. Any type not listed, such as image/png, makes the whole part a single
			/// attachment.
			/// </summary>
			public static bool Parse_(Message message, BodyPart topPart, string rawMessage, IError ierror, Context caller)
			{
				Context context = new Context(caller, ref nameParse);

				if (topPart.IsType("text/plain") || topPart.IsType("text"))
				{
					if (!TextPlain.Parse_(message, topPart, rawMessage, ierror, context))
						return false;
				}
				else if (topPart.IsType("text/html"))
				{
					if (!TextHtml.Parse_(message, topPart, rawMessage, ierror, context))
						return false;
				}
				else if (topPart.IsType("multipart/alternative"))
				{
					if (!MultipartAlternative.Parse_(message, topPart, rawMessage, ierror, context))
						return false;
				}
				else if (topPart.IsType("multipart/mixed") || topPart.IsType("multipart/related") || topPart.IsType("multipart/signed"))
				{
					if (!MultipartMixedOrRelated.Parse_(message, topPart, rawMessage, ierror, context))
						return false;
				}
				else if (topPart.IsType("multipart/report"))
				{
					if (!MultipartReport.Parse_(message, topPart, rawMessage, ierror, context))
						return false;
				}
				else
				{
					if (!ParseAttachment_(message, topPart, ierror, caller))
						return false;
				}

				return true;
			}

			static string nameParse;
		}

		/// <summary>
		/// Each of these is passed by ref to the Context built at the start of the matching method.
		/// </summary>
		static string nameParseBody;
		static string nameSetBodyPlain;
		static string nameSetBodyHtml;
		static string nameParseAttachment;
		static string nameSetBody;
	}
}
