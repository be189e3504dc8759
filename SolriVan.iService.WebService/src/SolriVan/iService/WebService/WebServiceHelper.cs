/*
 * Adapts work methods that take five or six typed arguments to the HelperBase call flow.
 * WebServiceFunction stores the delegates and arguments in fields and then calls the base
 * WebServiceFunction. The DoWork and DoAnon overrides read those fields back and call the stored
 * delegate, passing the helper itself as the Helper argument. The fields must therefore be set
 * before the base call, and each helper instance holds the arguments of one call at a time.
 */
using SolriVan.Shared;
using SolriVan.iService.WebService.Services;

namespace SolriVan.iService.WebService
{
	/// <summary>
	/// Five-argument variant: its WorkFunc receives the five values, then the helper, the error
	/// sink and the calling context.
	/// </summary>
	public class WebServiceHelper<ResultImpl, ServiceImpl, A, B, C, D, E> : HelperBase<ResultImpl, ServiceImpl>
		where ResultImpl : ServiceResult, IWebServiceResult, new()
	{
		public delegate bool WorkFunc(A a, B b, C c, D d, E e, Helper<ResultImpl, ServiceImpl> webService, IError ierror, Context caller);
		WorkFunc workFunc;
		WorkFunc workFuncAnonymous;
		A a;
		B b;
		C c;
		D d;
		E e;

		public WebServiceHelper(ServiceImpl serviceImpl, ISessionOwner sessionID, string domainURL, string ipAddress)
			: base(serviceImpl, sessionID, domainURL, ipAddress)
		{
		}

		public override bool DoWork(IError ierror, Context caller)
		{
			// Runs the logged-in work delegate with the arguments stored by WebServiceFunction.
			return workFunc(a, b, c, d, e, this, ierror, caller);
		}

		public override bool DoAnon(IError ierror, Context caller)
		{
			// Runs the delegate given for the anonymous path, which is the same as workFunc when
			// the single-delegate overload was used.
			return workFuncAnonymous(a, b, c, d, e, this, ierror, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b, C c, D d, E e)
		{
			// Passes the same delegate for both paths, so logged-in and anonymous calls run
			// identical code.
			return WebServiceFunction(workFunc, workFunc, verifySession, logFileName, caller, a, b, c, d, e);
		}

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b, C c, D d, E e)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;
			this.a = a;
			this.b = b;
			this.c = c;
			this.d = d;
			this.e = e;
			// DoWork and DoAnon read the fields assigned just above, so these assignments have to
			// come before this base call; null fills the base call's second parameter.
			return WebServiceFunction(verifySession, null, logFileName, caller);
		}
	}

	/// <summary>
	/// Same flow as the five-argument helper, with a sixth argument F carried through to the
	/// delegate.
	/// </summary>
	public class WebServiceHelper<ResultImpl, ServiceImpl, A, B, C, D, E, F> : HelperBase<ResultImpl, ServiceImpl>
		where ResultImpl : ServiceResult, IWebServiceResult, new()
	{
		public delegate bool WorkFunc(A a, B b, C c, D d, E e, F f, Helper<ResultImpl, ServiceImpl> webService, IError ierror, Context caller);
		WorkFunc workFunc;
		WorkFunc workFuncAnonymous;
		A a;
		B b;
		C c;
		D d;
		E e;
		F f;

		public WebServiceHelper(ServiceImpl serviceImpl, ISessionOwner sessionID, string domainURL, string ipAddress)
			: base(serviceImpl, sessionID, domainURL, ipAddress)
		{
		}

		public override bool DoWork(IError ierror, Context caller)
		{
			return workFunc(a, b, c, d, e, f, this, ierror, caller);
		}

		public override bool DoAnon(IError ierror, Context caller)
		{
			return workFuncAnonymous(a, b, c, d, e, f, this, ierror, caller);
		}

		public bool WebServiceFunction(WorkFunc workFunc, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b, C c, D d, E e, F f)
		{
			// Single-delegate form: the one work method serves both the logged-in and the
			// anonymous path.
			return WebServiceFunction(workFunc, workFunc, verifySession, logFileName, caller, a, b, c, d, e, f);
		}

		public bool WebServiceFunction(WorkFunc workFunc, WorkFunc workFuncAnonymous, VerifySessionFunc verifySession, string logFileName, Context caller, A a, B b, C c, D d, E e, F f)
		{
			this.workFunc = workFunc;
			this.workFuncAnonymous = workFuncAnonymous;
			this.a = a;
			this.b = b;
			this.c = c;
			this.d = d;
			this.e = e;
			this.f = f;
			// As in the five-argument helper, all seven fields are set before the base call that
			// leads to DoWork or DoAnon.
			return WebServiceFunction(verifySession, null, logFileName, caller);
		}
	}
}
