using System;

namespace SolriVan.Shared.iService.Database
{
/// <summary>
/// Interface to a new tenant.
/// </summary>
    public static class Tenant
    {
        /// <summary>
        /// The connection name is cached here by reference, so every call to CreateObjects shares
        /// one name, set up on the first call.
        /// </summary>
        private static string nameCreateObjectsConnection;
        /// <summary>
        /// <p>Create database objects for a tenant, includes database tables, procedures and views.</p>
        /// </summary>
        /// <param name="ierror">Passed</param>
        /// <param name="caller">Passed</param>
        /// <returns>bool: false=error, see ierror for details</returns>
        public static bool CreateObjects(IError ierror, Context caller)
        {
            // Tables are built first, then procedures and then views. Procedures and views can
            // refer to tables, and the views here read from each other. The first step to fail
            // ends the run and leaves the earlier objects in place.
            Context context = new Context(caller, ref nameCreateObjectsConnection);
            // Create tables.
            if (!SolriVan.Shared.Database.Build.Tables.CreateDatabaseTables(ierror, context, new Type[] { typeof(Tables) }))
                return false;
            // Create functions, which the procedures call.
            if (!SolriVan.Shared.Database.Build.Function.CreateDatabaseFunctions(ierror, context, new Type[] { typeof(Functions) }))
                return false;
            // Create procedures.
            if (!CreateProcedures(ierror, context))
                return false;
            // Create views.
            if (!SolriVan.Shared.Database.Build.Views.CreateDatabaseViews(ierror, context, new Type[] { typeof(Views) }))
                return false;
            return true;
        }

        private static string nameCreateProcedures;
		/// <summary>
		/// <p>Create procedures in a tenant database.</p>
		/// </summary>
		/// <param name="ierror">Passed</param>
		/// <param name="caller">Passed</param>
		/// <returns>bool: false=error, see ierror for details</returns>
        public static bool CreateProcedures(IError ierror, Context caller)
        {
            // The procedures get their own context, so they can also be created without
            // CreateObjects.
            Context context = new Context(caller, ref nameCreateProcedures);
            // Create procedures.
            if (!SolriVan.Shared.Database.Build.Procedure.CreateDatabaseProcedures(ierror, context, new Type[] { typeof(Procedures) }))
                return false;
            return true;
        }
    }
}
