using System;

namespace SolriVan.Shared
{
	//
	// Message for UI.
	//
	public class UserErrorDetails
	{
		public string description;
	}

	//
	// Extends class IError with error messages for
	// the user. A UserError could be a message
	// and show a popup message on the client.
	//
	// Typically intended to show errors that are
	// related to user input.
	//
	public class UserErrorImpl : IError
	{
		public string		userErrorMessage = null;
		public Report		error;

		public UserErrorImpl(Report error)
		{
			this.error = error;
		}

		//
		// IError
		//
		public bool UserError(Context context, string messageFormat, params object[] messageParams) 
		{
			try {
				// A format string that does not match its arguments is stored unformatted rather
				// than throwing.
				userErrorMessage = string.Format(messageFormat, messageParams);
			}
			catch {
				userErrorMessage = messageFormat;
			}

			// A user error is non-fatal, so callers may continue; HaveUserError reports it
			// afterwards.
			return true; // Return true, non-fatal, by default.
		}

		//
		// IError
		//
		public bool HaveUserError() 
		{ 
			return (userErrorMessage != null); 
		}
		
		//
		// IError
		//
		public void ClearUserError() 
		{
			userErrorMessage = null;
		}


		//
		// IError
		//
		public bool HaveDeadlockError() 
		{ 
			// Deadlock state lives on the shared Report, not on this object.
			return error.isDeadlockError; 
		}
		
		//
		// IError
		// 
		// A fatal application error.
		//
		public bool InternalError(Context context, string messageFormat, params object[] messageParams) 
		{
			// Report.Error always returns false, so internal errors are always fatal to the
			// caller.
			return error.Error(context, messageFormat, messageParams);
		}

		//
		// IError
		//
		public bool ExceptionError(Context context, Exception e) 
		{
			return error.Error(context, e);
		}
        
		//
		// IError
		//
		// For tracing.
		//
		public void Trace(Context context, string messageFormat, params object[] messageParams) 
		{
			error.Trace(context, messageFormat, messageParams);
		}
	}
}
