/*
 * Splits a raw message into a tree of MIME parts given by character offsets into one shared
 * string. Parse_ reads the part's headers, moves bodyStart past them, takes the MIME type and
 * boundary from Content-Type, and then makes and parses one child BodyPart for each span between
 * boundary lines. The helper methods read values from the parsed headers.
 */
namespace SolriVan.Shared.iService.MessageParse
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class BodyPart
	{
		/// <summary>
		/// headersStart and bodyStart both begin at the part's start; Parse_ later moves bodyStart
		/// past the headers, so RawHeaders gives the empty string until Parse_ has run.
		/// </summary>
		public BodyPart(int bodyStart, int bodyEnd)
		{
			this.bodyStart = bodyStart;
			this.bodyEnd = bodyEnd;
			this.headersStart = bodyStart;

			mimeType = null;
			boundary = null;
			childParts = new ArrayList();
			headers = new Headers();
		}

		public string RawHeaders(string entireMessage)
		{
			return entireMessage.Substring(headersStart, bodyStart - headersStart);
		}

		public bool Parse_(string entireMessage, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameParse);

			this.mimeType = null;
			this.boundary = null;

			// ParseHeaders moves bodyStart by ref to the first character after the blank line that
			// ends the headers.
			if (!Headers.ParseHeaders(entireMessage, ref bodyStart, headers, ierror, context))
				return false;
			if (ierror.HaveUserError())
				return true;

			HeaderLine contentType = headers.FindKey("Content-Type");

			if (contentType == null)
				return true;

			List<string> tokens = SolriVan.Shared.Text.TokenizeList(contentType.decodedValueLines, ';');

			if (tokens.Count < 1)
				return ierror.UserError(context, "Malformed 'Content-Type' header in message.");

			this.mimeType = tokens[0];

			this.boundary = SolriVan.Shared.Text.FindValueForKey(tokens, "boundary");
			if (this.boundary == null)
				return true;

			// A delimiter line must end in CRLF. The first one must fit within bodyEnd, or the
			// part is left without children.
			string boundaryStart = "--" + this.boundary + "\r\n";
			int subMessageStart = entireMessage.IndexOf(boundaryStart, bodyStart);
			if ((subMessageStart == -1) || ((subMessageStart + boundaryStart.Length) > bodyEnd))
				return true;

			string boundaryEnd = "--" + this.boundary + "--";
			// The closing "--boundary--" is searched for from the first delimiter onward; if it is
			// absent, bodyEnd ends the last child.
			int nextBoundaryStart = entireMessage.IndexOf(boundaryEnd, subMessageStart);
			if ((nextBoundaryStart == -1) && (subMessageStart < bodyEnd))
				nextBoundaryStart = bodyEnd;

			// Each child runs from just after one delimiter to the next delimiter or the close.
			// For "--x\r\nA\r\n--x\r\nB\r\n--x--" the children are "A\r\n" and "B\r\n". Empty
			// spans are skipped.
			int partBodyStart = subMessageStart + boundaryStart.Length;
			while (true)
			{
				int partBodyEnd = entireMessage.IndexOf(boundaryStart, partBodyStart);
				if ((partBodyEnd == -1) || (partBodyEnd >= nextBoundaryStart))
					partBodyEnd = nextBoundaryStart;
				if (partBodyStart < partBodyEnd)
				{
					BodyPart part = new BodyPart(partBodyStart, partBodyEnd);

					childParts.Add(part);

					if (!part.Parse_(entireMessage, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;
				}
				if (partBodyEnd == nextBoundaryStart)
					break;

				partBodyStart = partBodyEnd + boundaryStart.Length;
			}

			return true;
		}

		public bool IsType(string type)
		{
			if (mimeType == null)
				return false;
			return String.Compare(type, mimeType, true) == 0;
		}

		public string FirstHeaderValue(string headerKey, char tokenSeparator)
		{
			HeaderLine headerLine = headers.FindKey(headerKey);
			if (headerLine == null)
				return null;

			List<string> tokens = SolriVan.Shared.Text.TokenizeList(headerLine.decodedValueLines, tokenSeparator);
			if (tokens.Count < 1)
				return null;

			return tokens[0];
		}

		public string GetHeaderValue(string headerKey, char tokenSeparator, string valueKey)
		{
			HeaderLine headerLine = headers.FindKey(headerKey);
			if (headerLine == null)
				return null;

			return headerLine.FindTokenizedValue(tokenSeparator, valueKey);
		}

		public Headers headers;
		public int headersStart;
		public int bodyStart;
		public int bodyEnd;
		public string mimeType;
		string boundary;
		public Fragment fragment;
		public ArrayList childParts;

		static string nameParse;
	}
}
