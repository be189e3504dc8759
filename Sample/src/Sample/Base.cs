/*
 * Small shared helpers plus the import program's logging. Pointer replaces null or blank values
 * with defaults, Reflection calls a public method by name and formats an assembly's build stamp,
 * and Program checks a login through the service proxy and appends messages to per-input log
 * files. The four log methods share one private writer and keep one flag per kind, so each kind
 * writes its timestamp header once until LogStateReset clears all four flags.
 */
using System;
using System.Reflection;

namespace Sample
{
  public static class Pointer
  {
    public static string KeepNotNull (string variable)
    {
      return (variable == null) ? "" : variable;
    }

    /// <summary>
    /// Null, empty or whitespace-only input gives null and anything else comes back trimmed, so "
    /// a " gives "a" and "   " gives null.
    /// </summary>
    public static string TrimOrNull (string value)
    {
      if (value == null)
        return null;
      value = value.Trim ();
      if (value.Length < 1)
        return null;
      return value;
    }

    public static string KeepNotNull (string variable, string defaultValue)
    {
      return (variable == null) ? defaultValue : variable;
    }

    public static T KeepNotNull<T> (T variable) where T : class, new()
    {
      return (variable == null) ? new T () : variable;
    }

    public static T KeepNotNull<T> (T variable, T defValue)
    {
      return (variable == null) ? defValue : variable;
    }

    public static T[] KeepNotNull<T> (T[] array)
    {
      return (array == null) ? new T[0] : array;
    }

    /// <summary>
    /// Counts the arguments that are not null, so NonNullCount("a", null, 3) returns 2 and a call
    /// with no arguments returns 0.
    /// </summary>
    public static int NonNullCount (params object[] refs)
    {
      int c = 0;
      foreach (object x in refs) {
        if (x != null)
          c++;
      }
      return c;
    }
  }

  public static class Reflection
  {
    /// <summary>
    /// Finds only a public method on the object's runtime type. A missing method returns null,
    /// which looks the same as a method that itself returned null.
    /// </summary>
    public static object MethodInvoke (object onObject, string methodName, params object [] parameters)
    {
      MethodInfo method = onObject.GetType ().GetMethod (methodName);
      if (method == null)
        return null;
      return method.Invoke (onObject, parameters);
    }

    public static string PrettyVersionString (Assembly assembly)
    {
      string releaseTag = System.Diagnostics.FileVersionInfo.GetVersionInfo (assembly.Location).ProductVersion;

      string[] assemblyVersionParts = assembly.GetName ().Version.ToString ().Split ('.');
      // Only a four-part version is decoded; any other shape gives an empty string.
      if (assemblyVersionParts.Length == 4) {
        int buildDay = 0; // from Jan 1, 2000
        int buildSecs = 0;
        if (int.TryParse (assemblyVersionParts [2], out buildDay) &&
            int.TryParse (assemblyVersionParts [3], out buildSecs)) {
          DateTime buildDate = new DateTime (2000, 1, 1);
          buildDate = buildDate.AddDays (buildDay);
          // The fourth part counts units of two seconds. For version 1.0.100.3600, 100 days after
          // the base date is 2000-04-10 and 7200 seconds is 02:00:00, giving "tag - 2000.04.10 -
          // 02:00:00".
          buildDate = buildDate.AddSeconds (buildSecs * 2);
          return string.Format ("{0} - {1}.{2}.{3} - {4}", releaseTag, buildDate.Year.ToString ("D4"), buildDate.Month.ToString ("D2"), buildDate.Day.ToString ("D2"), buildDate.TimeOfDay);
        }
      }
      return "";
    }
  }

  public class Program
  {
    public static bool logToConsoleAlso = true;

    /// <summary>
    /// Returns true only when the call completes and reports success. On failure, error receives
    /// either a fixed message or the exception's message; on success it is left untouched.
    /// </summary>
    public static bool Login (SampleProxy.iService.iService proxy, string userName, string userPassword, ref string error)
    {
      try {
        SampleProxy.iService.BoolWithErrorsResult login = proxy.LoginContact (userName, userPassword);
        if (!login.success) {
          error = "Login name/password not recognized.";
          return false;
        }
      } catch (Exception e) {
        error = e.Message;
        return false;
      }
      return true;
    }

    /// <summary>
    /// The flag belongs to the log kind, not to one input file. After one input's log gets the
    /// header, another input's log of the same kind gets none until LogStateReset.
    /// </summary>
    static bool printedTimestampFile = false;
    static bool printedTimestampContact = false;
    static bool printedTimestampEmail = false;
    static bool printedTimestampResults = false;

    public static void LogStateReset ()
    {
      printedTimestampFile = printedTimestampContact = printedTimestampEmail = printedTimestampResults = false;
    }

    public static void LogEmailError (string inputFileName, string error)
    {
      LogError ("AgentEmailErrors.", "Error processing", ref printedTimestampEmail, inputFileName, error);
    }

    public static void LogContactError (string inputFileName, string error)
    {
      LogError ("ContactImportErrors.", "Error processing", ref printedTimestampContact, inputFileName, error);
    }

    public static void LogFileError (string inputFileName, string error)
    {
      LogError ("FileProcessing.", "Error processing", ref printedTimestampFile, inputFileName, error);
    }

    public static void ResultFileLog (string inputFileName, string message)
    {
      LogError ("Results.", "Finished", ref printedTimestampResults, inputFileName, message);
    }

    /// <summary>
    /// The log is written next to the input file as logName plus the file name plus .log, and a
    /// null file name writes logName plus "log" in the working directory.
    /// </summary>
    private static void LogError (string logName, string messagePreamble, ref bool printedTimestamp, string inputFileName, string error)
    {
      string errorMessage = String.Format ("{2} {0}: {1}", inputFileName, error, messagePreamble);
      if (logToConsoleAlso) {
        System.Console.WriteLine (errorMessage);
      }

      string fileName = inputFileName;
      string folderName = "";
      string errorFileName;

      if (inputFileName != null) {
        folderName = System.IO.Path.GetDirectoryName (inputFileName);
        fileName = System.IO.Path.GetFileName (inputFileName);
        errorFileName = System.IO.Path.Combine (folderName, logName + fileName + ".log");
      } else {
        errorFileName = logName + "log";
      }

      try {
        using (System.IO.StreamWriter writer = System.IO.File.AppendText (errorFileName)) {
          // The flag is set only after the file has opened, so a failed open leaves it false and
          // the next call tries the header again.
          if (!printedTimestamp) {
            writer.WriteLine ("");
            writer.WriteLine ("At: " + DateTime.Now.ToString ("u"));
            printedTimestamp = true;
          }
          writer.WriteLine (errorMessage);
        }
      } catch {
        // ignored, since we already logged to Console
      }
    }

    /// <summary>
    /// Joins the messages with no separator; an empty array gives an empty string.
    /// </summary>
    public static string Errors (string [] errors)
    {
      string s = "";
      foreach (string e in errors)
        s += e;
      return s;
    }
  }
}
