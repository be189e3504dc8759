/*
 * Wraps one named view-state entry of a page as a typed value. The constructor seeds it only when
 * the entry is missing or null, so a value restored on postback is kept.
 */
namespace SolriVan.iService.WebApp
{
	using SampleProxy.iService;

	public class ViewStateVar<T>
	{
		public System.Web.UI.StateBag viewState;
		public string name;

		public ViewStateVar(string name, T initialValue, PageCommon page)
		{
			this.name = name;
			this.viewState = page.ViewState;
			if (viewState[name] == null)
				viewState[name] = initialValue;
		}

		public T Get()
		{
			return (T) viewState[name];
		}

		public void Set(T value)
		{
			viewState[name] = value;
		}

		public override string ToString()
		{
			return Get().ToString();
		}
	}

}
