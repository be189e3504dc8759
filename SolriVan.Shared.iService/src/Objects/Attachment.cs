using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;


namespace SolriVan.Shared.iService.Objects
{
	/// <summary>
	/// Attachment contains lightweight data for the use of an app that
	/// knows what to do with it.
	/// </summary>
	public class Attachment
	{
		public string name;
		public string fileName;
		public string mimeType;
		public string contentID;
		public string disposition;
		public byte[] data;
	}

	public class AttachmentList
	{
		public string attachmentID;
		public string interactionID;
		public string contentID;
		[CleanThisString()]
		public string name;
		
		/// <summary>
		/// A reserved name that marks an attachment holding the email itself.
		/// </summary>
		public static readonly string specialFileEmail = "email";
	}
}
