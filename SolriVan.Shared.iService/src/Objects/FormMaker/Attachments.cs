/*
 * Renders one field of the attachment held in the root block's unnamed local slot. Outside such a
 * context every field is empty. The attachment is refreshed through the block's connection before
 * any field is read. The attachmentparam group then selects the owner interaction ID, the
 * attachment ID or an encoded display name.
 */
using System;
using System.Text.RegularExpressions;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService.Objects.FormMaker
{
public class Attachments: IValue
{
	private static string nameValue = null;

	public bool IsValueMatch(System.Text.RegularExpressions.Match match)
		{
		return match.Groups["attachmentparam"].Value.Length > 0;
		}

	public bool Value(FormMaker parent, Block block, System.Text.RegularExpressions.Match match, ref string value, IError ierror, Context caller)
	{
		Context context = new Context(caller, ref nameValue);
		try
		{
			InteractionAttachment attachment = parent.rootBlock.GetLocal<InteractionAttachment>(null);
			if (attachment == null)
			{
				value = "";
				return true;
			}
			Connection connection = block.GetLocal<Connection>("connection");
			// A failed refresh aborts rendering with false.
			if (!connection.CheckRefresh(ierror, context, attachment))
				return false;

			// The name falls back from fileName to name and then to "attachment"; ownerid and id
			// are returned without encoding.
			string param = match.Groups["attachmentparam"].Value;
			if (SolriVan.Compare.Comp(param, "ownerid"))
				value = attachment.interaction.interactionID;
			else
				if (SolriVan.Compare.Comp(param, "id"))
				value = attachment.attachmentID;
			else
				if (SolriVan.Compare.Comp(param, "name"))
				value = parent.EncodePlain(Sample.Pointer.KeepNotNull(attachment.fileName, Sample.Pointer.KeepNotNull(attachment.name, "attachment")));
			else
				value = "";
			return true; 
		}
		catch (Exception ex)
		{
			return ierror.ExceptionError(context, ex);
		}
	}
}
}
