/*
 * Lets a holder expose a session identifier that callers can read and replace.
 */
namespace SolriVan.iService.WebService
{
	public interface ISessionOwner
	{
		SessionID Session { get; set; }
	}
}
