namespace SolriVan.Shared
{
	//
	// MIME type helpers, on MimeKit's table of types.
	//
	public static class Mime
	{
		//
		// The file extension for a MIME type with its dot, e.g. ".pdf" for "application/pdf";
		// "" for an unknown type.
		//
		public static string GetExtension(string mimeType)
		{
			string extension = null;
			if (mimeType == null || !MimeKit.MimeTypes.TryGetExtension(mimeType.Trim(), out extension))
				return "";
			return extension;
		}
	}
}
