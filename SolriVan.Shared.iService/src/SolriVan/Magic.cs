using System;

namespace SolriVan
{
	//
	// Random values: "magic" numbers for the [magic] int UNIQUE columns (Connection.Invoke retries
	// with a fresh one on a UNIQUE KEY clash) and GUID strings for job locks, salts and tokens.
	//
	public static class Magic
	{
		private static Random random = new Random();

		public static int GetMagic()
		{
			lock (random)
				return random.Next(1, int.MaxValue);
		}

		public static string GetMagicGuid()
		{
			return Guid.NewGuid().ToString();
		}
	}
}
