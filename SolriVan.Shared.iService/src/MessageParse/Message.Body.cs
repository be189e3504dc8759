namespace SolriVan.Shared.iService.MessageParse
{
	//
	// The body routines of SolriVan.Shared.Message, for callers that name this class Message.
	//
	public partial class Message
	{
		public static string CreatePlainBody(string html) { return SolriVan.Shared.Message.CreatePlainBody(html); }
		public static string CreateHtmlBody(string plain) { return SolriVan.Shared.Message.CreateHtmlBody(plain); }
		public static string DefaultResponseBody(string composerAddress, string fromAddress, string customerName, string html, string text, string date)
		{ return SolriVan.Shared.Message.DefaultResponseBody(composerAddress, fromAddress, customerName, html, text, date); }
	}
}
