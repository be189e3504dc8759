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
        }
    }
}
