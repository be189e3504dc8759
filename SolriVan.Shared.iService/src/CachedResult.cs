/*
 * Defines a self-typed pair in which a Cache produces Result objects by asking a fresh Result to
 * compute itself from the cache and a parameter. FindResult builds a new UserResult on every call,
 * passes the cache and parameter to ComputeResult, and copies it into the caller's ref only when
 * computing succeeds; failures and exceptions go through the IError.
 */
using SolriVan.Shared.iService.Objects;

namespace SolriVan.Shared.iService
{
    public class CachedResult
    {
        public abstract class Result<UserResult, UserParam, UserCache> 
            where UserResult : Result<UserResult, UserParam, UserCache>, new()
        {
            public abstract bool ComputeResult(UserCache cache, UserParam param, IError ierror, Context caller);
        }

        public class Cache<UserResult, UserParam, UserCache> 
            where UserResult : Result<UserResult, UserParam, UserCache>, new()
            where UserCache : Cache<UserResult, UserParam, UserCache>
        {
            static string nameFindResult;
            /// <summary>
            /// Computes the result for the parameter (parameters carry no key, so each call computes).
            /// </summary>
            public bool FindResult(UserParam param, ref UserResult result, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameFindResult);
                try
                {
                    UserResult computed = new UserResult();
                    // The cast assumes this instance is the UserCache type itself; any other
                    // subclass throws InvalidCastException, which the catch reports.
                    if (!computed.ComputeResult((UserCache)this, param, ierror, context))
                        return false;
                    result = computed;
                    return true;
                }
                catch (System.Exception e)
                {
                    return ierror.ExceptionError(context, e);
                }
            }
        }
    }
}
