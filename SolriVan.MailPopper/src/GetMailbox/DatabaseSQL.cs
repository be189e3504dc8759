using System;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.MailPopper.GetMailbox
{
	/// <summary>
	/// Stores popped messages in the tenant database of the calling context.
	/// </summary>
	public static class DatabaseSQL
	{
		static string nameDoInsertRawMessage;
		/// <summary>
		/// Saves the text once as a raw-message file (the same text is stored only once), adds a
		/// RawMessages row for the mailbox and commits, so the message is kept before the popper
		/// deletes it on the server.
		/// </summary>
		public static bool DoInsertRawMessage(string messageText, Mailbox mailbox, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameDoInsertRawMessage);
			try
			{
				bool created = false;
				string fileID = null;
				if (!context.tenant.files.CreateFileRawMessage(messageText, ref created, ref fileID, ierror, context))
					return false;

				string rawMessageID = null;
				if (!SolriVan.Shared.iService.Database.Procedures.iServiceRawMessagesInsert.SingleResultString(context.connection, CompareID.StringID(fileID), CompareID.StringID(mailbox), Sample.Time.CurrentTime(), ref rawMessageID, ierror, context))
					return false;

				return context.connection.CommitTransaction(ierror, context);
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
