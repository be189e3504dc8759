using Microsoft.Win32;
using SolriVan.Shared.iService.Objects;
using System;
using System.Windows.Forms;

namespace SolriVan.Shared.iService.Install
{
    public static class Directory
    {
        static string nameSetWorking;
        /// <summary>
        /// Call this in your Main() to find where the root program install directory was placed.
        /// Used when paths in configuration files are relative.
        /// Can be pre-empted with the specialWorkingDir parameter, used for offline testing when the Registry Key is not available.
        /// </summary>
        /// <param name="specialWorkingDir">Usually null</param>
        public static bool SetWorking(string specialWorkingDir, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameSetWorking);

            string installPath=null;
            if (specialWorkingDir != null)
            {
                installPath = specialWorkingDir;
            }
            else
            {
                if (!GetPath(ref installPath, ierror, context))
                    return false;
            }
            // Note: this changes the current directory for the whole process.
            try
            {
                System.Environment.CurrentDirectory = installPath;
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
        static string nameGetPath;
        /// <summary>
        /// Gets installPath from the MailPopper key in the Local Machine hive.
        /// </summary>
        public static bool GetPath(ref string installPath, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameGetPath);
            try
            {
                // Find out where the installation actually is.
                var appKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\zendaTra\iService\MailPopper");
                if (appKey == null)
                    return ierror.InternalError(context, "MailPopper registry key does not exist in LOCAL_MACHINE hive.");

                installPath = appKey.GetValue("InstallPath") as string;
                if (installPath == null)
                    return ierror.InternalError(context, "No 'InstallPath' registry was found.");

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
