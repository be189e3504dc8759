using System;

namespace SolriVan.Shared.iService.Database
{
/// <summary>
/// <p>Setttings database table version number interface.</p>
/// </summary>
    public static class Version
    {
        /// <summary>
        /// <p>Current master database version number.</p>
        /// </summary>
        public static readonly int masterCurrentVersion = 6;
        /// <summary>
        /// <p>Current tenant database version number. Keep in mind that this value in hardcoded in
        /// the client library and the server. If this value changes there then it must be updated
        /// here and likewise, if it changes here then it must be updated there.</p>
        /// </summary>
        public static readonly int currentVersion = 30;
        /// <summary>
        /// <p>Settings storage tag for the tenant version number.</p>
        /// </summary>
        public static readonly string versionSettingName = "CurrentVersion";
        /// <summary>
        /// The connection name for CreateVersion, kept by reference across calls like the others.
        /// </summary>
        private static string nameCreateVersionConn;
        /// <summary>
        /// <p>Create the database tenant version number tag in the database.</p>
        /// </summary>
        /// <param name="versionNumber">Passed. Version number to save in the database.</param>
        /// <param name="ierror">Passed</param>
        /// <param name="caller">Passed</param>
        /// <returns>bool: false=error, see ierror for details</returns>
        public static bool CreateVersion(int versionNumber, IError ierror, Context caller)
        {
            // The settings table must not exist yet, so this runs once, on a new tenant database.
            // A second call reports an internal error and does not change the stored version.
            Context context = new Context(caller, ref nameCreateVersionConn);
            try
            {
                // Create settings table if it does not exist yet.
                bool exists = false;
                if (!SolriVan.Shared.Database.Build.Tables.Exists(Tables.settings.name, out exists, ierror, context))
                    return false;
                if (exists)
                    return ierror.InternalError(context, "Settings table already exists in the database.");
                // The table is created with the caller's context and not the local one, while the
                // insert below uses the local context's connection.
                if (!Tables.settings.CreateTable(ierror, caller))
                    return false;
                // Save the version number to the database.
                string sql = string.Format("INSERT INTO Settings(name, value) VALUES('{1}', {0})", versionNumber, Version.versionSettingName);
                if (!context.connection.NonQueryCommand(sql, true, ierror, context))
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from building the SQL or running it, is reported
                // through ierror and returns false.
                return ierror.ExceptionError(context, ex);
            }
        }
    }
}
