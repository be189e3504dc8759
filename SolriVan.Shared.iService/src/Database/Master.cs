/*
 * Holds, as SQL text in static fields, the schema for the master database's Tenants, Domains and
 * Settings tables and the named procedures that read and write them. Tables gives each table's
 * columns and constraints as raw SQL fragments, and Procedures pairs each procedure name with its
 * parameter list and statement body. Most procedures take a tenant ID and touch one column of that
 * tenant's row. Each of the six background jobs has procedures to get its guid, set its guid and
 * set its last-run time, and SMTP also has one that reads that time back. Settings is a global
 * name/value store written with an update-then-insert upsert.
 */
using System;
using System.Data.SqlClient;

#pragma warning disable 162

namespace SolriVan.Shared.iService.Database
    {
    /// <summary>
    /// Schema and stored procedures for the master database that lists tenants, their mail domains,
    /// global settings and per-tenant job state.
    /// </summary>
    public static class Master
        {
        /// <summary>
        /// Each field and constraint entry is a SQL fragment written out as text, so the column
        /// names used inside the Procedures statements must match these strings exactly, including
        /// case where the database collation is case-sensitive.
        /// </summary>
        public class Tables : Shared.Database.Build.Tables
            {
            /// <summary>
            /// A domain can belong to only one tenant, because of the UNIQUE constraint. The
            /// foreign key means Tenants must exist before Domains.
            /// </summary>
            public static Table domains = new Table
                (
                "Domains",
                Fields
                    (
                    "[tenantID] [int] NOT NULL",
                    "[domain] [nvarchar] (256) NOT NULL UNIQUE NONCLUSTERED"
                    ),
                Constraints
                    (
                    ),
                ForeignKeys
                    (
                    new Table.ForeignKeyConstraint("FK_Domains_tenantID", "tenantID", "Tenants", "ID")
                    )
                );

            public static Table settings = new Table
                (
                "Settings",
                Fields
                    (
                    "[name] [nvarchar](256) NOT NULL UNIQUE NONCLUSTERED",
                    "[value] [nvarchar](1024) NOT NULL"
                    ),
                Constraints
                    (
                    ),
                ForeignKeys
                    (
                    )
                );

            /// <summary>
            /// Each background job has a time column and a guid column. The procedures below get
            /// and set these per tenant.
            /// </summary>
            public static Table tenants = new Table
                (
                "Tenants",
                Fields
                    (
                    "[ID] [int] IDENTITY (1, 1) NOT NULL",
                    "[tenantName] [nvarchar] (128) NOT NULL UNIQUE NONCLUSTERED",
                    "[webServiceUrl] [nvarchar] (256) NULL",
                    "[timeLastSmtpSend] [datetime] NULL",
                    "[smtpSendGuid] [nvarchar] (64) NULL",
                    "[timeLastMassMailing] [datetime] NULL",
                    "[massMailingGuid] [nvarchar] (64) NULL",
                    "[timeLastMailboxGetAll] [datetime] NULL",
                    "[mailboxGetAllGuid] [nvarchar] (64) NULL",
                    "[timeLastProcessRawMail] [datetime] NULL",
                    "[processRawMailGuid] [nvarchar] (64) NULL",
                    "[timeLastCampaigns] [datetime] NULL",
                    "[campaignsGuid] [nvarchar] (64) NULL",
                    "[alertsGuid] [nvarchar] (64) NULL",
                    "[timeLastAlerts] [datetime] NULL",
                    "[mailboxPopMode] [nvarchar] (16) NULL",
                    "[processAgentInactivity] [bit] NOT NULL CONSTRAINT [DF_Tenants_processAgentInactivity] DEFAULT (1)",
                    "[processInteractionPurge] [bit] NOT NULL CONSTRAINT [DF_Tenants_processInteractionPurge] DEFAULT (0)"
                    ),
                Constraints
                    (
                    "CONSTRAINT [PK_Tenants] PRIMARY KEY CLUSTERED ([ID]) ON [PRIMARY]"
                    ),
                ForeignKeys
                    (
                    )
                );
            }

        public class Procedures : SolriVan.Shared.Database.Procedures
            {
            /// <summary>
            /// Fails with a unique-key violation if the domain is already registered to any tenant.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceDomainsAdd = new Procedure<IntStringID, string>
                (
                "iServiceDomainsAdd",
                true,
                Parameters
                    (
                    "@tenantID int",
                    "@domain nvarchar(256)"
                    ),
                "INSERT INTO Domains(tenantID, domain) VALUES(@tenantID, @domain)"
                );

            /// <summary>
            /// Returns every tenant-domain pair with no filter. A tenant with three domains appears
            /// in three rows, and a tenant with no domains does not appear at all.
            /// </summary>
            public static Procedure iServiceDomainsGetAll = new Procedure
                (
                "iServiceDomainsGetAll",
                false,
                "SELECT tenantID, domain FROM Domains"
                );

            /// <summary>
            /// Both the tenant and the domain must match, so a request that names the wrong tenant
            /// deletes nothing and raises no error. Because domain alone is unique, at most one row
            /// is removed.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceDomainsRemove = new Procedure<IntStringID, string>
                (
                "iServiceDomainsRemove",
                true,
                Parameters
                    (
                    "@tenantID int",
                    "@domain nvarchar(256)"
                    ),
                "DELETE FROM Domains WHERE tenantID = @tenantID AND domain = @domain"
                );

            /// <summary>
            /// Returns no row when the name is not stored, so callers must treat an empty result as
            /// "not set". Because name is unique, at most one row is returned.
            /// </summary>
            public static Procedure<string> iServiceSettingsGet = new Procedure<string>
                (
                "iServiceSettingsGet",
                false,
                Parameters
                    (
                    "@name nvarchar(256)"
                    ),
                "SELECT value FROM Settings WHERE name = @name"
                );

            /// <summary>
            /// Updates the value when the name already exists, otherwise inserts a new setting.
            /// </summary>
            public static Procedure<string, string> iServiceSettingsSet = new Procedure<string, string>
                (
                "iServiceSettingsSet",
                true,
                Parameters
                    (
                    "@name nvarchar(256)",
                    "@value nvarchar(1024)"
                    ),
                "UPDATE Settings SET value = @value WHERE name = @name \r\nIF @@ROWCOUNT = 0 INSERT INTO Settings(name, value) VALUES(@name, @value)"
                );

            /// <summary>
            /// Returns the new ID by looking it up by name, which works because tenantName is
            /// unique.
            /// </summary>
            public static Procedure<string> iServiceTenantsAdd = new Procedure<string>
                (
                "iServiceTenantsAdd",
                true,
                Parameters
                    (
                    "@name nvarchar(128)"
                    ),
                "INSERT INTO Tenants(tenantName) VALUES(@name) \r\nSELECT ID FROM Tenants WHERE tenantName = @name"
                );

            /// <summary>
            /// Domains are deleted first, because the foreign key blocks deleting a tenant that
            /// still has domains.
            /// </summary>
            public static Procedure<IntStringID> iServiceTenantsDelete = new Procedure<IntStringID>
                (
                "iServiceTenantsDelete",
                true,
                Parameters
                    (
                    "@tenantID int"
                    ),
                "DELETE FROM Domains WHERE tenantID = @tenantID \r\nDELETE FROM Tenants WHERE ID = @tenantID"
                );

            /// <summary>
            /// webServiceUrl is NULL for every tenant until iServiceTenantsSetWebServiceUrl runs,
            /// because iServiceTenantsAdd inserts only tenantName.
            /// </summary>
            public static Procedure iServiceTenantsGetAll = new Procedure
                (
                "iServiceTenantsGetAll",
                false,
                "SELECT ID, tenantName, webServiceUrl FROM Tenants"
                );

            /// <summary>
            /// Overwrites the URL unconditionally. An ID that matches no tenant updates zero rows,
            /// and SQL Server reports no error for that.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceTenantsSetWebServiceUrl = new Procedure<IntStringID, string>
                (
                "iServiceTenantsSetWebServiceUrl",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@url nvarchar(256)"
                    ),
                "UPDATE Tenants SET webServiceUrl = @url WHERE ID = @tenantID"
                );

            /// <summary>
            /// Returns NULL for a tenant whose SMTP guid was never set, and no row at all for an ID
            /// that matches no tenant. Callers have to tell these two cases apart if they care.
            /// </summary>
            public static Procedure<IntStringID> iServiceTenantsSmtpGuidGet = new Procedure<IntStringID>
                (
                "iServiceTenantsSmtpGuidGet",
                false,
                Parameters
                    (
                    "@tenantID int"
                    ),
                "SELECT smtpSendGuid FROM Tenants WHERE ID = @tenantID"
                );

            public static Procedure<IntStringID, DateTime> iServiceTenantsSmtpSetTime = new Procedure<IntStringID, DateTime>
                (
                "iServiceTenantsSmtpSetTime",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@time datetime"
                    ),
                "UPDATE Tenants SET timeLastSmtpSend = @time WHERE ID = @tenantID"
                );

            /// <summary>
            /// SMTP is the only job here that has a procedure reading its time column back. The
            /// other jobs' time columns are written by their SetTime procedures, but none of these
            /// procedures reads them.
            /// </summary>
            public static Procedure<IntStringID> iServiceTenantsSmtpGetTime = new Procedure<IntStringID>
                (
                "iServiceTenantsSmtpGetTime",
                false,
                Parameters
                    (
                    "@tenantID int"
                    ),
                "SELECT timeLastSmtpSend FROM Tenants WHERE ID = @tenantID"
                );

            /// <summary>
            /// Replaces the SMTP guid for one tenant. Passing NULL clears it, because the column
            /// allows NULL. If the value is the text form of a Guid, its 36 characters fit within
            /// the column's 64.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceTenantsSmtpGuidSet = new Procedure<IntStringID, string>
                (
                "iServiceTenantsSmtpGuidSet",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@guid nvarchar(64)"
                    ),
                "UPDATE Tenants SET smtpSendGuid = @guid WHERE ID = @tenantID"
                );

            /// <summary>
            /// Reads massMailingGuid, which is NULL for a new tenant until
            /// iServiceTenantsMassMailingGuidSet writes it.
            /// </summary>
            public static Procedure<IntStringID> iServiceTenantsMassMailingGuidGet = new Procedure<IntStringID>
                (
                "iServiceTenantsMassMailingGuidGet",
                false,
                Parameters
                    (
                    "@tenantID int"
                    ),
                "SELECT massMailingGuid FROM Tenants WHERE ID = @tenantID"
                );

            /// <summary>
            /// Writes massMailingGuid for one tenant. An ID that matches no tenant changes nothing
            /// and raises no error.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceTenantsMassMailingGuidSet = new Procedure<IntStringID, string>
                (
                "iServiceTenantsMassMailingGuidSet",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@guid nvarchar(64)"
                    ),
                "UPDATE Tenants SET massMailingGuid = @guid WHERE ID = @tenantID"
                );

            /// <summary>
            /// Records timeLastMassMailing with the caller's time. None of these procedures reads
            /// it back.
            /// </summary>
            public static Procedure<IntStringID, DateTime> iServiceTenantsMassMailingSetTime = new Procedure<IntStringID, DateTime>
                (
                "iServiceTenantsMassMailingSetTime",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@time datetime"
                    ),
                "UPDATE Tenants SET timeLastMassMailing = @time WHERE ID = @tenantID"
                );

            /// <summary>
            /// mailboxPopMode is NULL for a new tenant, because iServiceTenantsAdd sets only
            /// tenantName and the column has no default. Callers must handle NULL as the unset
            /// case.
            /// </summary>
            public static Procedure<IntStringID> iServiceTenantsMailboxPopModeGet = new Procedure<IntStringID>
                (
                "iServiceTenantsMailboxPopModeGet",
                false,
                Parameters
                    (
                    "@tenantID int"
                    ),
                "SELECT mailboxPopMode FROM Tenants WHERE ID = @tenantID"
                );

            /// <summary>
            /// The parameter and the column are both nvarchar(16), so a mode string longer than 16
            /// characters does not fit.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceTenantsMailboxPopModeSet = new Procedure<IntStringID, string>
                (
                "iServiceTenantsMailboxPopModeSet",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@mailboxPopMode nvarchar(16)"
                    ),
                "UPDATE Tenants SET mailboxPopMode = @mailboxPopMode WHERE ID = @tenantID"
                );

            /// <summary>
            /// The procedure name here omits "Guid", unlike the field name; the database object is
            /// created under this string.
            /// </summary>
            public static Procedure<IntStringID> iServiceTenantsMailboxGetAllGuidGet = new Procedure<IntStringID>
                (
                "iServiceTenantsMailboxGetAllGet",
                false,
                Parameters
                    (
                    "@tenantID int"
                    ),
                "SELECT mailboxGetAllGuid FROM Tenants WHERE ID = @tenantID"
                );

            /// <summary>
            /// Unlike its getter, this setter's database name keeps "Guid". When looking up the
            /// pair in the database, search by these strings, not by the field names.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceTenantsMailboxGetAllGuidSet = new Procedure<IntStringID, string>
                (
                "iServiceTenantsMailboxGetAllGuidSet",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@guid nvarchar(64)"
                    ),
                "UPDATE Tenants SET mailboxGetAllGuid = @guid WHERE ID = @tenantID"
                );

            /// <summary>
            /// Records timeLastMailboxGetAll for one tenant, using the time the caller supplies.
            /// </summary>
            public static Procedure<IntStringID, DateTime> iServiceTenantsMailboxGetAllSetTime = new Procedure<IntStringID, DateTime>
                (
                "iServiceTenantsMailboxGetAllSetTime",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@time datetime"
                    ),
                "UPDATE Tenants SET timeLastMailboxGetAll = @time WHERE ID = @tenantID"
                );

            /// <summary>
            /// The procedure name here also omits "Guid"; the database object is created under this
            /// string.
            /// </summary>
            public static Procedure<IntStringID> iServiceTenantsProcessRawMailGuidGet = new Procedure<IntStringID>
                (
                "iServiceTenantsProcessRawMailGet",
                false,
                Parameters
                    (
                    "@tenantID int"
                    ),
                "SELECT processRawMailGuid FROM Tenants WHERE ID = @tenantID"
                );

            /// <summary>
            /// This setter's database name keeps "Guid" while its getter's does not, so the pair
            /// does not share a naming pattern in the database.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceTenantsProcessRawMailGuidSet = new Procedure<IntStringID, string>
                (
                "iServiceTenantsProcessRawMailGuidSet",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@guid nvarchar(64)"
                    ),
                "UPDATE Tenants SET processRawMailGuid = @guid WHERE ID = @tenantID"
                );

            /// <summary>
            /// Records timeLastProcessRawMail for one tenant. No procedure here reads it back.
            /// </summary>
            public static Procedure<IntStringID, DateTime> iServiceTenantsProcessRawMailSetTime = new Procedure<IntStringID, DateTime>
                (
                "iServiceTenantsProcessRawMailSetTime",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@time datetime"
                    ),
                "UPDATE Tenants SET timeLastProcessRawMail = @time WHERE ID = @tenantID"
                );

            /// <summary>
            /// Reads campaignsGuid, which is NULL until iServiceTenantsCampaignsGuidSet writes it.
            /// An unknown ID yields no row.
            /// </summary>
            public static Procedure<IntStringID> iServiceTenantsCampaignsGuidGet = new Procedure<IntStringID>
                (
                "iServiceTenantsCampaignsGuidGet",
                false,
                Parameters
                    (
                    "@tenantID int"
                    ),
                "SELECT campaignsGuid FROM Tenants WHERE ID = @tenantID"
                );

            /// <summary>
            /// Overwrites campaignsGuid for one tenant. An unmatched ID updates zero rows.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceTenantsCampaignsGuidSet = new Procedure<IntStringID, string>
                (
                "iServiceTenantsCampaignsGuidSet",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@guid nvarchar(64)"
                    ),
                "UPDATE Tenants SET campaignsGuid = @guid WHERE ID = @tenantID"
                );

            /// <summary>
            /// Records timeLastCampaigns with the caller's time.
            /// </summary>
            public static Procedure<IntStringID, DateTime> iServiceTenantsCampaignsSetTime = new Procedure<IntStringID, DateTime>
                (
                "iServiceTenantsCampaignsSetTime",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@time datetime"
                    ),
                "UPDATE Tenants SET timeLastCampaigns = @time WHERE ID = @tenantID"
                );

            /// <summary>
            /// Reads alertsGuid for one tenant. In the table definition, alertsGuid is declared
            /// before timeLastAlerts, the reverse of the other jobs' column order, but each
            /// statement here names its column explicitly, so the order does not matter to these
            /// statements.
            /// </summary>
            public static Procedure<IntStringID> iServiceTenantsAlertsGuidGet = new Procedure<IntStringID>
                (
                "iServiceTenantsAlertsGuidGet",
                false,
                Parameters
                    (
                    "@tenantID int"
                    ),
                "SELECT alertsGuid FROM Tenants WHERE ID = @tenantID"
                );

            /// <summary>
            /// Overwrites alertsGuid for one tenant. Passing NULL clears it.
            /// </summary>
            public static Procedure<IntStringID, string> iServiceTenantsAlertsGuidSet = new Procedure<IntStringID, string>
                (
                "iServiceTenantsAlertsGuidSet",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@guid nvarchar(64)"
                    ),
                "UPDATE Tenants SET alertsGuid = @guid WHERE ID = @tenantID"
                );

            /// <summary>
            /// Records timeLastAlerts with the caller's time. None of these procedures reads it
            /// back.
            /// </summary>
            public static Procedure<IntStringID, DateTime> iServiceTenantsAlertsSetTime = new Procedure<IntStringID, DateTime>
                (
                "iServiceTenantsAlertsSetTime",
                false,
                Parameters
                    (
                    "@tenantID int",
                    "@time datetime"
                    ),
                "UPDATE Tenants SET timeLastAlerts = @time WHERE ID = @tenantID"
                );

            /// <summary>
            /// Returns both per-tenant flags for every tenant in a single result.
            /// </summary>
            public static Procedure iServiceTenantsProcessAgentInactivityGet = new Procedure
                (
                "iServiceTenantsProcessAgentInactivityGet",
                false,
                "SELECT ID, processAgentInactivity, processInteractionPurge FROM Tenants"
                );

            /// <summary>
            /// The flag argument is true here, as it is for the domain add and remove, settings set
            /// and tenant add and delete procedures. It is false for every job guid and time
            /// setter. New tenants start with processAgentInactivity = 1 from the column default,
            /// and the bool argument is stored in a bit column as 1 or 0.
            /// </summary>
            public static Procedure<IntStringID, bool> iServiceTenantsProcessAgentInactivitySet = new Procedure<IntStringID, bool>
                (
                "iServiceTenantsProcessAgentInactivitySet",
                true,
                Parameters
                    (
                    "@tenantID int",
                    "@processAgentInactivity bit"
                    ),
                "UPDATE Tenants SET processAgentInactivity = @processAgentInactivity WHERE ID = @tenantID"
                );

            /// <summary>
            /// processInteractionPurge defaults to 0, so it is off for a new tenant until this sets
            /// it to true. No procedure reads it for a single tenant; it comes back only in the
            /// all-tenants read of iServiceTenantsProcessAgentInactivityGet.
            /// </summary>
            public static Procedure<IntStringID, bool> iServiceTenantsProcessInteractionPurgeSet = new Procedure<IntStringID, bool>
                (
                "iServiceTenantsProcessInteractionPurgeSet",
                true,
                Parameters
                    (
                    "@tenantID int",
                    "@processInteractionPurge bit"
                    ),
                "UPDATE Tenants SET processInteractionPurge = @processInteractionPurge WHERE ID = @tenantID"
                );
            }
        }
    }
