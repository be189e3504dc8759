/*
 * Streams one interaction attachment to the browser as a download. Page_Load reads the
 * interaction, forward and file IDs from the request and fetches the attachment through the proxy.
 * It then normalises the attachment's fields, picks a file name and writes the raw bytes with
 * download headers. Finally it ends the response so no page markup follows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SolriVan.iService.WebApp.Site
{
	public class File : WebAppPage
	{
		public File() : base(NavTop.NavTopTab.Home)
		{
		}

		public override void Page_Load(Object sender, EventArgs args)
		{
			base.Page_Load(sender, args);
			SetupSession();

			string interactionID = RequestParam(WebApp.Pages.File.parameterInteractionID);
			string forwardGuid   = RequestParam(WebApp.Pages.File.parameterForwardGuid);
			string fileID        = RequestParam(WebApp.Pages.File.parameterFileID);

			SampleProxy.iService.InteractionGetAttachmentResult interactionAttachment;
			// A forward GUID takes precedence: when one is present, the attachment comes from the
			// external forward call and interactionID is not used.
			if (forwardGuid.Length > 0)
				interactionAttachment = proxy.ForwardExternalGetAttachment(forwardGuid, fileID);
			else
				interactionAttachment = proxy.InteractionGetAttachment(interactionID, fileID);
			// The result and each of its fields pass through KeepNotNull before the Length,
			// Replace and Comp calls below read them.
			interactionAttachment = Sample.Pointer.KeepNotNull<SampleProxy.iService.InteractionGetAttachmentResult>(interactionAttachment);
			interactionAttachment.contents = Sample.Pointer.KeepNotNull(interactionAttachment.contents);
			interactionAttachment.mimeType = Sample.Pointer.KeepNotNull(interactionAttachment.mimeType);
			interactionAttachment.name = Sample.Pointer.KeepNotNull(interactionAttachment.name);
			
			//check for no attachment instead of error
			if (interactionAttachment.contents.Length < 1 && interactionAttachment.name == "")
				return;

			//double quotes around name can cause IE problems
			interactionAttachment.name = interactionAttachment.name.Replace("\"", "");

			//place-holder names
			if (Compare.Comp(interactionAttachment.name, ""))
			{
				// This is reached only when the name is empty after quote removal. The extension
				// follows the MIME type: application/pdf gives "Attachment.pdf", and an unlisted
				// type leaves plain "Attachment".
				interactionAttachment.name = "Attachment";
				//improve names on some of the more popular endings
				if (Compare.Comp(interactionAttachment.mimeType, "message/rfc822"))
					interactionAttachment.name += ".eml";
				else if (Compare.Comp(interactionAttachment.mimeType, "text/message"))
					interactionAttachment.name += ".eml";
				else if (Compare.Comp(interactionAttachment.mimeType, "message/delivery-status"))
					interactionAttachment.name += ".txt";
				else if (Compare.Comp(interactionAttachment.mimeType, "text/plain"))
					interactionAttachment.name += ".txt";
				else if (Compare.Comp(interactionAttachment.mimeType, "text/html"))
					interactionAttachment.name += ".html";
				else if (Compare.Comp(interactionAttachment.mimeType, "text/css"))
					interactionAttachment.name += ".css";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/msword"))
					interactionAttachment.name += ".doc";
				else if (Compare.Comp(interactionAttachment.mimeType, "image/gif"))
					interactionAttachment.name += ".gif";
				else if (Compare.Comp(interactionAttachment.mimeType, "image/jpeg"))
					interactionAttachment.name += ".jpg";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/x-javascript"))
					interactionAttachment.name += ".js";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/pdf"))
					interactionAttachment.name += ".pdf";
				else if (Compare.Comp(interactionAttachment.mimeType, "image/png"))
					interactionAttachment.name += ".png";
				else if (Compare.Comp(interactionAttachment.mimeType, "image/x-png"))
					interactionAttachment.name += ".png";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/rtf"))
					interactionAttachment.name += ".rtf";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/excel"))
					interactionAttachment.name += ".xls";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/x-msexcel"))
					interactionAttachment.name += ".xls";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/xml"))
					interactionAttachment.name += ".xml";
				else if (Compare.Comp(interactionAttachment.mimeType, "text/xml"))
					interactionAttachment.name += ".xml";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/vnd.ms-excel"))
					interactionAttachment.name += ".xml";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/x-compressed"))
					interactionAttachment.name += ".zip";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/x-zip-compressed"))
					interactionAttachment.name += ".zip";
				else if (Compare.Comp(interactionAttachment.mimeType, "application/zip"))
					interactionAttachment.name += ".zip";
			}
			Response.ContentType = interactionAttachment.mimeType;
			// Clear discards output already buffered for the page, so the body holds only the
			// attachment bytes.
			Response.Clear();
			// Quotes were stripped earlier, so the name cannot end the quoted filename value
			// early.
			Response.AppendHeader("Content-Disposition", string.Format("attachment; filename=\"{0}\"", interactionAttachment.name));
			// The length is the byte count of contents, matching exactly what the Write below
			// sends.
			Response.AppendHeader("Content-Length", string.Format("{0}", interactionAttachment.contents.Length));
			Response.AppendHeader("X-Content-Type-Options", "nosniff");
			Response.OutputStream.Write(interactionAttachment.contents, 0, interactionAttachment.contents.Length);
			// Flush sends the bytes, and End stops the rest of the page lifecycle so no markup is
			// appended.
			Response.Flush();
			Response.End();
		}
	}
}
