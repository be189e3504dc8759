/*
 * Error sink passed through calls such as the view builders. The methods that record a user,
 * internal or exception error return a bool that callers hand straight back as their own result.
 */
using System;

namespace SolriVan.Shared
    {
    public interface IError
        {
        bool UserError(Context context, string messageFormat, params object[] messageParams);
        bool HaveUserError();
        void ClearUserError();

        bool HaveDeadlockError();

        bool InternalError(Context context, string messageFormat, params object[] messageParams);

        bool ExceptionError(Context context, Exception e);

        void Trace(Context context, string messageFormat, params object[] messageParams);
        }
    }
