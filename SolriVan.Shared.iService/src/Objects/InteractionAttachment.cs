/*
 * Describes one attachment that belongs to an interaction. Refresh fills its metadata from one
 * database row. TryGetData then returns the attachment's bytes, either from a stored file or by
 * extracting a fragment of a raw message, depending on which ID Refresh filled in. The nested List
 * indexes attachments by attachmentID and by name. Every method reports failures through IError
 * and returns false, and it turns exceptions into ExceptionError results instead of throwing.
 */
using System;
using System.Collections.Generic;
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

	public class InteractionAttachment : SolriVan.Shared.Database.CachedData
	{
		public InteractionAttachment(Interaction owner)
		{
			interaction = owner;
		}

		/////////////////
		// Structures
		/////////////////

		public class List : SolriVan.Shared.iService.Objects.ByIDList<InteractionAttachment>
		{
			public override string GetID(InteractionAttachment obj) { return obj.attachmentID; }
			public override string GetName(InteractionAttachment obj) { return obj.name; }
		}

		/////////////////
		// Properties
		/////////////////

		public Interaction interaction;
		public string attachmentID;
		public string fragmentID;
		public string fileID;
		public string name;
		public string fileName;
		public string contentID;
		public string mimeType;

		/////////////
		// Methods
		/////////////

		static string nameRefresh = "InteractionAttachment.Refresh";
		/// <summary>
		/// Reads only the first row of the result, and the column order is fixed: name, MIME type,
		/// file name, content ID, file ID, fragment ID. Name is read as a required string and the
		/// rest may be null. If no row comes back, the attachment ID is put into an internal error
		/// and the fields keep their previous values.
		/// </summary>
		public override bool Refresh(SolriVan.Shared.Database.Connection connection, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh);
			try
			{
				using (SolriVan.Shared.Database.Invocation _invocation = SolriVan.Shared.iService.Database.Procedures.iServiceInteractionsAttachmentsGet.Invoke(connection, SolriVan.CompareID.StringID(this), ierror, context))
				{
					if (_invocation == null) return false; // error
					if (!_invocation.Read()) return ierror.InternalError(context, "No record returned, maybe invalid attachment ID: {0}", attachmentID);
					name = _invocation.GetString(0);
					mimeType = _invocation.GetNullableString(1);
					fileName = _invocation.GetNullableString(2);
					contentID = _invocation.GetNullableString(3);
					fileID = _invocation.GetNullableString(4);
					fragmentID = _invocation.GetNullableString(5);
				}
				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameTryGetData = "InteractionAttachment.TryGetData";
		/// <summary>
		/// fileID takes precedence, so a fragmentID is used only when fileID is null. On success,
		/// data may still be null, when the raw message behind the fragment is empty, so callers
		/// must check for null before using the bytes.
		/// </summary>
		public bool TryGetData(ref byte[] data, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameTryGetData);
			try
			{
				if (fileID != null)
				{
					if (!context.tenant.files.GetFileBinary(fileID, ref data, ierror, context)) return false;
				}
				else if (fragmentID != null)
				{
					Fragment fragment = null;
					// do not refresh, this is a write-once 
					if (!context.tenant.rawMessages.GetFragment(fragmentID, ref fragment, ierror, context)) return false;
					string rawMessage = null;
					Mailbox mailbox = null;
					if (!context.tenant.rawMessages.Get(fragment.rawMessageID, ref rawMessage, ref mailbox, ierror, context)) return false;
					// An empty raw message counts as success with no data, rather than as an
					// error.
					if (SolriVan.CompareID.EmptyID(rawMessage))
					{
						data = null;
						return true;
					}
					if (!fragment.GetBinaryData(rawMessage, ref data, ierror, context)) return false;
				}
				else return ierror.InternalError(context, "Attachment has no file or raw message contents.");
				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}
	}


}
