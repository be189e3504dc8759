using System;
using System.IO;

namespace SolriVan.Shared
{
	//
	// Appends error reports to a log file (a relative name is taken from the working directory).
	//
	public static class Log
	{
		private static object fileLock = new object();

		public static void LogToFile(Report report, string fileName)
		{
			if (report == null || string.IsNullOrEmpty(fileName))
				return;
			try
			{
				lock (fileLock)
					File.AppendAllText(fileName, string.Format("{0:yyyy-MM-dd HH:mm:ss}\r\n{1}\r\n", DateTime.Now, report.Display()));
			}
			catch (Exception)
			{
				// Logging never stops the caller.
			}
		}
	}
}
