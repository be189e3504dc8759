/*
 * Contract for a service result: setup that reports success as a bool, collecting and clearing
 * error messages, and cleanup.
 */
using SolriVan.Shared;

namespace SolriVan.iService.WebService
{
	public interface IWebServiceResult
	{
		bool Initialize(bool fromUserError, IError ierror, Context caller);
		void AddResultError(Context context, string messageFormat, params object[] messageParams);
		void ClearResultErrors();
		void Clean();
	}
}
