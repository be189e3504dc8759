/*
 * Reads and writes string settings under a per-application subkey of the local-machine Software
 * hive. When access is refused, loading falls back to a default and saving gives up silently, so
 * both let the program run without registry rights. Loading also falls back to the default when
 * the key is missing, and other exceptions go through IError.
 */
using Microsoft.Win32;
using SolriVan.Shared.iService.Objects;
using System;

namespace SolriVan.Shared.iService.Install
{
    public static class Registry
    {
        static string nameLoadRegistrySetting;
        public static bool LoadRegistrySetting(string appName, string valueName, string defaultValue, ref string value, IError ierror, Context caller)
        {
            var context = new Context(caller, ref nameLoadRegistrySetting);

            // Set first, so the missing-key and access-refused paths both return the default.
            value = defaultValue;

            try
            {
                RegistryKey appKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\zendaTra\iService\" + appName);
                if (appKey == null)
                    return true;

                // The default comes back when the value name is absent, but a value stored as a
                // non-string kind, such as a DWORD, yields null through the as cast rather than
                // the default.
                value = appKey.GetValue(valueName, defaultValue) as string;

                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true; // Accept the default - the access you want to be able to make is probably not needed.
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        static string nameSaveRegistrySetting;
        public static bool SaveRegistrySetting(string appName, string valueName, string value, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameSaveRegistrySetting);
            try
            {
                // CreateSubKey opens the key for writing, creating it and any missing parent keys
                // if needed.
                RegistryKey appKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\zendaTra\iService\" + appName);
                    
                if (appKey == null)
                    return ierror.InternalError(context, "Failed to create registry key");

                appKey.SetValue(valueName, value, RegistryValueKind.String);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true; // accept failure silently - we'll just operate w/o remembering things between executions.
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
