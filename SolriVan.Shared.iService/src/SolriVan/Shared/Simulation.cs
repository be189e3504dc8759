namespace SolriVan.Shared
{
	//
	// Hook for tests that drive mail processing: null in a running service. Time.CurrentTime reads
	// the wall clock, so advancing time means waiting.
	//
	public class Simulation
	{
		public static Simulation simulation = null;

		//
		// Waits the given milliseconds, so that the next timestamp differs from the last one
		// (SQL Server datetime keeps about 3 ms).
		//
		public void AdvanceTime(int milliseconds)
		{
			System.Threading.Thread.Sleep(milliseconds);
		}
	}
}
