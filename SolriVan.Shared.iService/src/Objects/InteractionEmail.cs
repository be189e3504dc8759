/*
 * Reads the raw text and mailbox ID of a stored email from the database, keyed only by
 * rawMessageID. Neither method reads subject, fromAddress or reCC; those fields only carry data
 * for other code.
 */
using System;
using System.Web.Script.Serialization;
using SolriVan;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService;
using SolriVan.Shared.iService.Database;
using static SolriVan.Shared.iService.Database.Procedures;




namespace SolriVan.Shared.iService.Objects
{
	////////////////////////////////
	// EMAIL
	////////////////////////////////

	public class InteractionEmail
	{
		public InteractionEmail(Interaction owner)
		{
			interaction = owner;
		}

		public Interaction interaction;
		public string rawMessageID;
		public string subject;
		public string fromAddress;
		public string reCC;

		static string nameGetRawMessage = "InteractionEmail.GetRawMessage";
		/// <summary>
		/// Compressed content wins over the text column when both are present; a missing text gives
		/// an empty string, never null.
		/// </summary>
		public bool GetRawMessage(ref string message, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetRawMessage);
			try
			{
				// Only the first row is used. Column 0 holds plain text and column 1 holds
				// compressed bytes. With no row at all, the call fails with an internal error
				// rather than giving empty text.
				using (SolriVan.Shared.Database.Invocation _invocation = SolriVan.Shared.iService.Database.Procedures.iServiceRawMessagesGetText.Invoke(context.connection, SolriVan.CompareID.StringID(rawMessageID), ierror, context))
				{
					if (_invocation == null) return false; // error
					if (!_invocation.Read()) return ierror.InternalError(context, "Invalid message ID.");
					string messageString = _invocation.GetNullableString(0);
					byte[] messageBinary = _invocation.GetNullableValue<byte[]>(1, null);
					if (messageBinary != null)
						message = Text.GUnzip(messageBinary);
					else
						message = SolriVan.String.NotNull(messageString);
				}
				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}

		static string nameGetMailbox = "InteractionEmail.GetMailbox";
		public bool GetMailbox(ref string mailboxID, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetMailbox);
			try
			{
				// The mailbox ID is looked up through rawMessageID alone, so this works even when
				// the other fields are unset.
				if (!SolriVan.Shared.iService.Database.Procedures.iServiceRawMessagesGetMailboxID.SingleResultString(context.connection, SolriVan.CompareID.StringID(rawMessageID), ref mailboxID, ierror, context)) return false;

				return true;
			}
			catch (Exception x) { return ierror.ExceptionError(context, x); }
		}
	}


}
