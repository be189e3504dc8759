/*
 * Keeps an in-memory picture of the tenants recorded in a master database, and creates that
 * database and new tenants. Refresh rebuilds three lookups (by ID, name and domain) from two
 * procedure results, reusing Tenant objects already known by ID. CheckRefresh opens a connection
 * and hands the refresh decision to CachedData.CheckRefresh. GetConnection builds the connect
 * string once, filling any unset server, database, user or password from the web.config app
 * settings. CreateMaster and NewTenant chain creation steps in a fixed order. Each public method
 * reports failure by returning false through IError instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Web.Configuration;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;
using SolriVan.Shared.iService;
using Sample;
using Sample.GUI;

namespace SolriVan.Shared.iService.Objects
{
    public class Master : SolriVan.Shared.Database.CachedData
    {
        public string serverName;
        public string masterDatabaseName;
        public string databaseUserName;
        public string databasePassword;

        public string connectString;

        /// <summary>
        /// Tenant.List is keyed by tenant ID. The two string tables are filled alongside it, so the
        /// same Tenant object is reachable by name and by domain.
        /// </summary>
        public Tenant.List tenantsByID = new Tenant.List();
        public StringTable<Tenant> tenantsByName = new StringTable<Tenant>();
        public StringTable<Tenant> tenantsByDomain = new StringTable<Tenant>();

        /// <summary>
        /// Each of these is passed by ref to the Context constructor in the method of the matching
        /// name.
        /// </summary>
        static string nameCheckRefresh;
        static string nameRefresh;
        static string nameProcessingStatus;
        static string nameGetConnection;
        static string nameCreateMaster;
        static string nameCreateObjects;
        static string nameUpdateProcedures;
        static string nameCreateDefaultValues;
        static string nameNewTenant;

        public Master()
            {
            }

        /// <summary>
        /// Only the four credential fields are passed on. The copy starts with empty tenant lookups
        /// and a null connectString, so it builds its own connect string on first use.
        /// </summary>
        public Master CopyMaster()
        {
            return new Master(
                serverName,
                masterDatabaseName,
                databaseUserName,
                databasePassword
                );
        }

        /// <summary>
        /// Any argument left null here is filled later from app settings by GetConnection, because
        /// that method only reads settings for null fields.
        /// </summary>
        public Master(
            string serverName,
            string databaseName,
            string userName,
            string password
            )
        {
            this.serverName = serverName;
            this.masterDatabaseName = databaseName;
            this.databaseUserName = userName;
            this.databasePassword = password;
        }

        public bool CheckRefresh(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCheckRefresh);

            Connection connection = null;
            if (!GetConnection(ref connection, ierror, context))
                return false;
            // The connection is disposed when the CachedData check returns, whether or not a
            // refresh ran.
            using (connection)
            {
                context.connection = connection;
                return CachedData.CheckRefresh(connection, ierror, caller, this);
            }
        }

        public override bool Refresh(
            Connection connection,
            IError ierror,
            Context caller
            )
        {
            Context context = new Context(caller, ref nameRefresh);
            try
            {
                using (Invocation invocation = SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsGetAll.Invoke(connection, ierror, context))
                {
                    if (invocation == null)
                        return false;
                    // The old list is kept so that tenants already loaded keep their object and
                    // state. For example, if A was loaded before and the master now returns A and
                    // B, A's object is reused and only B is built new. An ID the master no longer
                    // returns drops out.
                    Tenant.List oldTenantsByID = tenantsByID;

                    tenantsByID = new Tenant.List();
                    // The name and domain tables are cleared in place, while tenantsByID is
                    // replaced with a new list.
                    tenantsByName.Clear();
                    tenantsByDomain.Clear();

                    while (invocation.Read())
                    {
                        string id = invocation.GetString(0);
                        string name = invocation.GetString(1);

                        Tenant tenant = oldTenantsByID.Get(id);
                        if (tenant == null)
                        {
                            tenant = new Tenant(
                                this,
                                name,
                                serverName,
                                masterDatabaseName,
                                databaseUserName,
                                databasePassword
                                );
                            tenant.tenantID = id;
                        }
                        // The URL is reread on every refresh, even for reused tenants, so a change
                        // in the master shows up here. The column may be null.
                        tenant.webServiceUrl = invocation.GetNullableString(2);

                        tenantsByID.Add(tenant);
                        // If two rows carry the same name, the later row wins in the name table.
                        tenantsByName[name] = tenant;
                    }
                }
                // Domains are read after tenants because each domain row must resolve to a tenant
                // loaded in the first pass. An unknown tenant ID stops the refresh with the
                // lookups only partly filled.
                using (Invocation invocation = SolriVan.Shared.iService.Database.Master.Procedures.iServiceDomainsGetAll.Invoke(connection, ierror, context))
                {
                    if (invocation == null)
                        return false;
                    while (invocation.Read())
                    {
                        string tenantID = invocation.GetString(0);
                        string domain = invocation.GetString(1);
                        Tenant tenant = tenantsByID.Get(tenantID);
                        if (tenant == null)
                            return ierror.InternalError(
                                context,
                                "Invalid tenantID read from master database Domains table: {0}",
                                tenantID
                                );
                        // A domain listed twice maps to the tenant of its last row.
                        tenantsByDomain[domain] = tenant;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Flags are applied to the tenants held since the last Refresh. Columns 1 and 2 must hold
        /// booleans; any other value makes the cast throw, and the catch below reports it.
        /// </summary>
        public bool ProcessingStatus(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameProcessingStatus);
            try
            {
                Connection connection = null;
                if (!GetConnection(ref connection, ierror, context))
                    return false;
                using (connection)
                {
                    using (Invocation invocation = SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsProcessAgentInactivityGet.Invoke(connection, ierror, context))
                    {
                        if (invocation == null)
                            return false;
                        while (invocation.Read())
                        {
                            string id = invocation.GetString(0);
                            Tenant tenant = tenantsByID.Get(id);
                            tenant.processAgentInactivity = (bool)invocation.GetValue(1);
                            tenant.processInteractionPurge = (bool)invocation.GetValue(2);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool GetConnection(
            ref Connection connection,
            IError ierror,
            Context caller
            )
        {
            Context context = new Context(caller, ref nameGetConnection);
            try
            {
                // Once built, the connect string is reused. Later changes to the four fields have
                // no effect until connectString is set back to null. A connect string assigned
                // directly to the public field bypasses the fields entirely.
                if (this.connectString != null)
                {
                    connection = new Connection(this.connectString);
                    return true;
                }

                // Settings are read only for fields still null, so values given to the constructor
                // take precedence.
                if (serverName == null)
                    serverName = WebConfigurationManager.AppSettings["databaseServerName"];

                if (masterDatabaseName == null)
                    masterDatabaseName = WebConfigurationManager.AppSettings["databaseDatabaseName"];
                if (databaseUserName == null)
                    databaseUserName = WebConfigurationManager.AppSettings["databaseUserName"];
                if (databasePassword == null)
                    databasePassword = WebConfigurationManager.AppSettings["databasePassword"];

                // With fields S, D, U and P this yields "server=S;database=D;user
                // id=U;password=P".
                this.connectString = string.Format(
                    "server={0};database={1};user id={2};password={3}",
                    serverName,
                    masterDatabaseName,
                    databaseUserName,
                    databasePassword
                );
                connection = new Connection(this.connectString);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /*
            This method creates the master database for a new iService installation.
            If the database already exists, it is an error.
        */
        public bool CreateMaster(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateMaster);
            try
            {
                bool exists;
                // A false return means the existence check itself failed. A true return with
                // exists set means the database is already there and creation must stop.
                if (!SolriVan.Shared.Database.Build.Database.Exists(
                        serverName,
                        masterDatabaseName,
                        databaseUserName,
                        databasePassword,
                        out exists,
                        ierror,
                        context))
                    return false;
                if (exists)
                    return ierror.InternalError(context, "Can't create a new database because one already exists.");

                if (!SolriVan.Shared.Database.Build.Database.Create(
                        serverName,
                        masterDatabaseName,
                        databaseUserName,
                        databasePassword,
                        ierror,
                        context))
                    return false;

                // This opens a connection to the database just created. The helpers below receive
                // only the context, so the connection travels in context.connection.
                Connection connection = null;
                if (!GetConnection(ref connection, ierror, context))
                    return false;

                using (connection)
                {
                    context.connection = connection;
                    if (!CreateObjects(ierror, context))
                        return false;
                    if (!CreateDefaultValues(ierror, context))
                        return false;
                    return true;
                }
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Order matters: first the version record, then tables, then procedures. The first failing
        /// step stops the rest.
        /// </summary>
        bool CreateObjects(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateObjects);
            if (!SolriVan.Shared.iService.Database.Version.CreateVersion(SolriVan.Shared.iService.Database.Version.masterCurrentVersion, ierror, context))
                return false;
            if (!SolriVan.Shared.Database.Build.Tables.CreateDatabaseTables(ierror, context, typeof(SolriVan.Shared.iService.Database.Master.Tables)))
                return false;
            if (!UpdateProcedures(ierror, context))
                return false;
            return true;
        }

        public bool UpdateProcedures(
            IError ierror,
            Context caller
            )
        {
            Context context = new Context(caller, ref nameUpdateProcedures);
            if (!Procedure.CreateDatabaseProcedures(ierror, context, typeof(SolriVan.Shared.iService.Database.Master.Procedures)))
                return false;

            // Only tenants loaded by the last Refresh are visited. The context's connection and
            // tenant are replaced for each one. The first tenant that fails stops the loop,
            // leaving later tenants unchanged.
            foreach (Tenant tenant in tenantsByID.Values)
            {
                Connection connection = null;
                if (!tenant.GetConnection(ref connection, ierror, context))
                    return false;
                using (connection)
                {
                    context.connection = connection;
                    context.tenant = tenant;
                    if (!tenant.UpdateProcedures(ierror, context))
                        return false;
                }
            }
            return true;
        }

        bool CreateDefaultValues(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateDefaultValues);
            try
            {
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// The tenant is assigned to the ref parameter before its database is created, so a caller
        /// still receives the object if a later step fails.
        /// </summary>
        public bool NewTenant(
            string tenantName,
            bool canChangeAgentMax,
            string webServiceURL,

            IStatusLabel progres,
            ref Tenant tenant,
            IError ierror,
            Context caller)
        {
            Context context = new Context(caller, ref nameNewTenant);
            try
            {
                // The flag is set before any other step so every nested call made with this
                // context sees it.
                context.doingSetup = true;
                // Refreshing first lets the duplicate-name check see the current master contents,
                // not a stale cache.
                if (!CheckRefresh(ierror, context))
                    return false;
                // An existing entry under the same name rejects the request before any database is
                // created.
                if (tenantsByName[tenantName] != null)
                    return ierror.InternalError(context, "A Tenant with name '{0}' already exists.", tenantName);
                tenant = new Tenant(
                    this,
                    tenantName,
                    serverName,
                    masterDatabaseName,
                    databaseUserName,
                    databasePassword
                    );
                if (!tenant.CreateDatabase(progres, ierror, context))
                    return false;
                {
                    // The master connection lives in its own block and is disposed before the
                    // tenant connection is opened.
                    Connection iServiceConnection = null;
                    if (!GetConnection(ref iServiceConnection, ierror, context))
                        return false;
                    using (iServiceConnection)
                    {
                        // The procedure returns the new tenant ID into tenant.tenantID. The tenant
                        // is added to the lookups only after that, so the ID-keyed list holds it
                        // under the assigned ID.
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsAdd.SingleResultString(iServiceConnection, tenantName, ref tenant.tenantID, ierror, context))
                            return false;
                        tenantsByName[tenant.name] = tenant;
                        tenantsByID.Add(tenant);
                        // Both master settings are keyed by the tenant's string ID: POP mailbox
                        // mode starts as "disabled", and the web service URL is stored as given.
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsMailboxPopModeSet.NoResult(iServiceConnection, CompareID.StringID(tenant), "disabled", ierror, context))
                            return false;
                        if (!SolriVan.Shared.iService.Database.Master.Procedures.iServiceTenantsSetWebServiceUrl.NoResult(iServiceConnection, CompareID.StringID(tenant), webServiceURL, ierror, context))
                            return false;
                    }
                }
                {
                    Connection tenantConnection = null;
                    if (!tenant.GetConnection(ref tenantConnection, ierror, context))
                        return false;
                    using (tenantConnection)
                    {

                        // From here on, calls run against the tenant's own database through the
                        // context.
                        context.connection = tenantConnection;
                        context.tenant = tenant;
                        if (canChangeAgentMax)
                        {
                            // The setting is written as "1" only when changing the agent maximum
                            // is allowed. Otherwise nothing is written here.
                            if (!SolriVan.Shared.iService.Database.Procedures.iServiceSettingsSet.NoResult(context.connection, Agents.maximumAgentChangeSettingName, "1", ierror, context))
                                return false;
                        }
                        // New tenants start with the default agent and chat agent maxima, passing
                        // false as the third argument.
                        if (!tenant.agents.SetMaxAgents(Agents.defaultMaximumAgentCount, Agents.defaultMaximumChatAgentCount, false, ierror, context))
                            return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
