using System;

namespace SolriVan.Shared
{
	//
	// Extends class IError with error message monitoring.
	// Whenever an error is encountered, an external
	// watch function will be invoked to inspect the
	// errors.
	//
	public class UserErrorMonitor : IError
	{
		public delegate void WatchErrorFunc(string error);

		/// <summary>
		/// Called on every user error; it must not be null, or UserError throws before forwarding.
		/// </summary>
		WatchErrorFunc		watchFunc = null;
		IError				ierror = null;
        
		public UserErrorMonitor(WatchErrorFunc watchFunc, IError ierror)
		{
			this.watchFunc = watchFunc;
			this.ierror = ierror;
		}

		//
		// IError
		//
		public bool UserError(Context context, string messageFormat, params object[] messageParams) 
		{
			string error;

			try {
				// The watcher gets the same formatted text the inner handler will build, falling
				// back to the raw format string.
				error = string.Format(messageFormat, messageParams);
			}
			catch {
				error = messageFormat;
			}

			watchFunc(error);

			// The watcher runs first, so it sees the message even if the inner handler then fails.
			return ierror.UserError(context, messageFormat, messageParams);
		}


		//
		// IError
		//
		public bool HaveUserError() 
		{ 
			return ierror.HaveUserError(); 
		}
		
		//
		// IError
		//
		public void ClearUserError() 
		{
			ierror.ClearUserError();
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
