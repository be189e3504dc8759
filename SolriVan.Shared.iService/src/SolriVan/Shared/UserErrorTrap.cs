using System;

namespace SolriVan.Shared
{
	//
	// Extends class IError with error messages for
	// the user. A UserError could be a message
	// and show a popup message on the client.
	//
	// Typically intended to show errors that are
	// related to user input.
	//
	public class UserErrorTrap : IError
	{
		/// <summary>
		/// Inner handler receiving every call except user errors, which are captured locally and
		/// not forwarded.
		/// </summary>
		public IError		ierror;
		public string		userErrorMessage = null;

		public UserErrorTrap(IError ierror)
		{
			this.ierror = ierror;
		}

		//
		// IError
		//
		public bool UserError(Context context, string messageFormat, params object[] messageParams) 
		{
			try {
				userErrorMessage = string.Format(messageFormat, messageParams);
			}
			catch {
				userErrorMessage = messageFormat;
			}

			return true; // Return true, non-fatal, by default.
		}

		//
		// IError
		//
		public bool HaveUserError() 
		{ 
			// Also sees user errors the inner handler already held before this trap wrapped it.
			return (userErrorMessage != null || ierror.HaveUserError()); 
		}
		
		//
		// IError
		//
		public void ClearUserError() 
		{
			// Only the local message is cleared, so HaveUserError can stay true if the inner
			// handler holds one.
			userErrorMessage = null;
		}

		//
		// IError
		//
		public bool HaveDeadlockError() 
		{ 
			return ierror.HaveDeadlockError(); 
		}
		
		//
		// IError
		// 
		// A fatal application error.
		//
		public bool InternalError(Context context, string messageFormat, params object[] messageParams) 
		{
			return ierror.InternalError(context, messageFormat, messageParams);
		}

		//
		// IError
		//
		public bool ExceptionError(Context context, Exception e) 
		{
			return ierror.ExceptionError(context, e);
		}
        
		//
		// IError
		//
		// For tracing.
		//
		public void Trace(Context context, string messageFormat, params object[] messageParams) 
		{
			ierror.Trace(context, messageFormat, messageParams);
		}
	}
}
