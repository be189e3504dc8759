namespace SolriVan
{
	//
	// Names of profiled functions, for Context names.
	//
	public class Profiler
	{
		public static readonly Profiler Global = new Profiler();

		public string NameToID(string name)
		{
			return string.Intern(name);
		}
	}
}
