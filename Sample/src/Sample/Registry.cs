#pragma warning disable 1591
namespace Sample
{
	using System;
	using System.Web;

	// Object-less structure for current Time
	public static class Time
	{
		/// <summary>
		/// Read by TickCount; not used by CurrentTime below, which reads DateTime.Now directly.
		/// </summary>
		internal static Microsoft.VisualBasic.Devices.Clock clock = new Microsoft.VisualBasic.Devices.Clock();
		public static DateTime CurrentTime()
		{
			// Local wall-clock time, so a time difference taken across a daylight-saving change or
			// a clock adjustment can be off by that change.
			return DateTime.Now;
		}

		/// <summary>
		/// Milliseconds since the system started, as an int that wraps around; only differences
		/// between two readings are meaningful.
		/// </summary>
		public static int TickCount()
		{
			return clock.TickCount;
		}

		/// <summary>
		/// A span of milliseconds as hours:minutes:seconds, for example 3723000 gives "1:02:03"
		/// and -5000 gives "-0:00:05".
		/// </summary>
		public static string DisplayTicks(int ticks)
		{
			TimeSpan span = TimeSpan.FromMilliseconds(Math.Abs((long)ticks));
			return string.Format("{0}{1}:{2:D2}:{3:D2}", (ticks < 0) ? "-" : "", (long)span.TotalHours, span.Minutes, span.Seconds);
		}

		/// <summary>
		/// Raises a time earlier than min to min; null stays null.
		/// </summary>
		public static DateTime? KeepAfter(DateTime? time, DateTime min)
		{
			return (time.HasValue && time.Value < min) ? min : time;
		}

		/// <summary>
		/// Lowers a time later than max to max; null stays null.
		/// </summary>
		public static DateTime? KeepBefore(DateTime? time, DateTime max)
		{
			return (time.HasValue && time.Value > max) ? max : time;
		}
	}

	/// <summary>
	/// Settings are stored as string values under HKLM\Software\zendaTra\iService\&lt;appName&gt;.
	/// Writing there, and the CreateSubKey call in both methods, usually needs administrative
	/// rights. Without them an exception is thrown and the methods return false.
	/// </summary>
	public static class Registry
	{
		/// <summary>
		/// value always receives defaultValue first, so it holds something usable even when false
		/// is returned. Returns true when the key is missing or the value was read.
		/// </summary>
		public static bool LoadRegistrySetting(string appName, string valueName, string defaultValue, ref string value)
		{
			value = defaultValue;
			try
			{
				// Registry path
				string keyString = "Software\\zendaTra\\iService\\" + appName;
				// CreateSubKey rather than OpenSubKey, so even a read creates the key if it is
				// absent. The key handle is not disposed here.
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyString);

				// If no key then keep the default value
				if (key == null)
				{
					// The default stays in value and the call still counts as a success.
					return true;
				}

				// Otherwise, get the registry value
				value = key.GetValue(valueName, defaultValue) as string;
			}
			catch (Exception)
			{
				// Any failure (access denied, security) returns false, with value left at
				// defaultValue, or at whatever GetValue returned before the exception was thrown.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only if the value was written as REG_SZ. A null value makes SetValue throw,
		/// which is reported as false.
		/// </summary>
		public static bool SaveRegistrySetting(string appName, string valueName, string value)
		{
			try
			{
				// Registry path
				string keyString = "Software\\zendaTra\\iService\\" + appName;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyString);
				if (key == null)
				{
					return false;
				}

				// Otherwise, set the registry value
				key.SetValue(valueName, value, Microsoft.Win32.RegistryValueKind.String);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
	}
}
