using System;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.MailPopper.GetMailbox
{
	/// <summary>
	/// Moves the messages of one mailbox from its server into the database: each message is
	/// stored first and only then marked for deletion on the server.
	/// </summary>
	public class ForReal
	{
		private Popper popper;
		private IDatabase database;

		private ForReal(Popper popper, IDatabase database)
		{
			this.popper = popper;
			this.database = database;
		}

		static string nameCreate;
		/// <summary>
		/// Returns null on failure.
		/// </summary>
		public static ForReal Create(Popper popper, IDatabase database, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameCreate);
			try
			{
				if (popper == null || database == null)
				{
					ierror.InternalError(context, "Popper and database are both required.");
					return null;
				}
				return new ForReal(popper, database);
			}
			catch (Exception e)
			{
				ierror.ExceptionError(context, e);
				return null;
			}
		}

		static string nameRun;
		/// <summary>
		/// Adds the number of messages stored to numRead. A mailbox problem (server, login,
		/// protocol) is a user error: the run stops there and returns true.
		/// </summary>
		public bool Run(Mailbox mailbox, ref int numRead, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRun);
			try
			{
				if (!popper.Open(ierror, context))
					return false;
				if (ierror.HaveUserError())
					return true;

				for (int index = 0; index < popper.Count; index++)
				{
					string messageText = null;
					if (!popper.GetMessageText(index, ref messageText, ierror, context))
						return false;
					if (ierror.HaveUserError())
						return true;

					if (!database.InsertRawMessage(messageText, mailbox, ierror, context))
						return false;
					if (RuntimeOptions.poppedMessageCopy != null && !RuntimeOptions.poppedMessageCopy.InsertRawMessage(messageText, mailbox, ierror, context))
						return false;

					if (!popper.DeleteMessage(index, ierror, context))
						return false;
					numRead++;
					if (ierror.HaveUserError())
						return true;
				}
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}
