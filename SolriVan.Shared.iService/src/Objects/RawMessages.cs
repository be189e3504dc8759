/*
 * Fetches a stored raw e-mail message or one of its parse fragments for a tenant, using database
 * procedures. Get calls a remove-for-processing procedure with the message ID and the current time
 * cut to the hour. It prefers the compressed text column over the plain one, then resolves the
 * message's mailbox through the tenant's mailbox list. GetFragment copies one procedure row into a
 * new Fragment. Each method runs under a named Context and turns exceptions into the ierror
 * result.
 */
using System;
using Sample;

namespace SolriVan.Shared.iService.Objects
{
	public class RawMessages : SolriVan.Shared.Database.CachedData
	{
		/// <summary>
		/// Owning tenant; Get looks up the message's mailbox through its mailboxes list.
		/// </summary>
		public Tenant tenant;

		static string nameRefresh = "refresh";
		static string nameGet = "get";
		static string nameGetFragment = "get fragment";


		public RawMessages(Tenant owner)
		{
			tenant = owner;
		}

		/// <summary>
		/// Returns true without touching the connection, so refreshing this object loads nothing.
		/// </summary>
		public override bool Refresh(SolriVan.Shared.Database.Connection connection, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameRefresh);
			try
			{
				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		public bool Get(string rawMessageID, ref string messageText, ref Mailbox mailbox, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGet);
			try
			{
				string mailboxID = null;
				var removeTime = Time.CurrentTime();
				// Strips minutes, seconds and milliseconds, so 14:37:25.500 becomes
				// 14:00:00. The result is passed as the removal time to the procedure.
				removeTime = removeTime.AddMinutes(-removeTime.Minute);
				removeTime = removeTime.AddSeconds(-removeTime.Second);
				removeTime = removeTime.AddMilliseconds(-removeTime.Millisecond);
				// A null invocation returns false without raising a further error, and an empty
				// result means the ID is unknown. Columns read are 0 plain text, 1 compressed text
				// and 2 mailbox ID. When column 1 is not null it is expanded with Text.GUnzip, and
				// column 0 is ignored.
				using (var invocation = Database.Procedures.iServiceRawMessagesRemoveForProcessing.Invoke(context.connection, rawMessageID, removeTime, ierror, context))
				{
					if (invocation == null)
						return false;
					if (!invocation.Read())
						return ierror.InternalError(context, "Invalid message ID.");
					string messageTextNormal = invocation.GetNullableString(0);
					var messageTextCompressed = invocation.GetNullableValue<byte[]>(1, null);
					if (messageTextCompressed != null)
						messageText = Text.GUnzip(messageTextCompressed);
					else
						messageText = String.NotNull(messageTextNormal);
					mailboxID = invocation.GetString(2);
				}
				// Runs after the using block has disposed the reader, so the mailbox lookup never
				// overlaps the open procedure result.
				if (!tenant.mailboxes.LoadMailbox(mailboxID, ref mailbox, ierror, context))
					return false;
				return true;
			}
			catch (Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}

		public bool GetFragment(string fragmentID, ref MessageParse.Fragment fragment, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameGetFragment);
			try
			{
				using (var invocation = Database.Procedures.iServiceRawMessagesFragmentsGet.Invoke(context.connection, fragmentID, ierror, context))
				{
					if (invocation == null)
						return false;

					if (!invocation.Read())
						return ierror.InternalError(context, "Invalid fragment ID: {0}", fragmentID);

					// Replaces whatever Fragment the caller passed. A null or differently typed
					// value in columns 0, 1 or 4 makes its cast throw, which is reported through
					// ExceptionError.
					fragment = new MessageParse.Fragment();

					fragment.start = (Int32)invocation.GetValue(0);
					fragment.end = (Int32)invocation.GetValue(1);
					fragment.encoding = invocation.GetNullableString(2);
					fragment.charset = invocation.GetNullableString(3);
					fragment.isAttachment = (Boolean)invocation.GetValue(4);
					fragment.rawMessageID = invocation.GetString(5);
				}

				return true;
			}
			catch(Exception ex)
			{
				return ierror.ExceptionError(context, ex);
			}
		}
	}
}
