using System;
using System.IO;

namespace SolriVan.Shared
{
	//
	// Appends error reports to a log file (a relative name is taken from the program's directory).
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
				string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
				lock (fileLock)
					File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss}\r\n{1}\r\n", DateTime.Now, report.Display()));
			}
			catch (Exception)
			{
				// Logging never stops the caller.
			}
		}
	}
}
