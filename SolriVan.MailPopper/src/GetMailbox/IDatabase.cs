/*
 * Contract for storing raw message text, either on its own or together with a Mailbox, reporting
 * success as a bool.
 */
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.MailPopper.GetMailbox
{
	public interface IDatabase
	{
		bool InsertRawMessage(string messageText, IError ierror = null, Context caller = null);
		bool InsertRawMessage(string messageText, Mailbox mailbox, IError ierror = null, Context caller = null);
	}
}
