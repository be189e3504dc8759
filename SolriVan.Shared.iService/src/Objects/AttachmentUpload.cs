/*
 * Plain data holder for one uploaded attachment: its name, MIME type, content ID and raw bytes.
 * CreateComposition receives a list of these and hands them to the new interaction's
 * AddAttachments.
 */
using SolriVan;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.iService.MessageParse;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects
{
	public class AttachmentUpload
	{

		/////////////////
		// Properties
		/////////////////

		public string name;
		public string mimeType;
		public string contentID;
		public byte[] contents;
	}
}
