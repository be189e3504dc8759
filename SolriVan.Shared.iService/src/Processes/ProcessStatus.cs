/*
 * Keeps one process-wide table of tenant status, keyed by database name, that the purge and agent
 * logout threads both write into under statusLock. Each entry has a slot for agent inactivity and
 * one for interaction purge: the purge overload adds up running totals across ticks, while the
 * other overloads only replace slots that are set, so neither thread erases the other's data.
 */
using FM;
using FM.WebSync;
using FM.WebSync.Server;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Objects;
using Sample;
using System.Data.SqlClient;

namespace SolriVan.Shared.iService.Processes
{
    public class ProcessStatus
    {
        /// <summary>
        /// Changes the passed purge in place, so the caller sees the running totals. Example: a
        /// stored entry with totalMinutes 4 and totalDeleted 10, merged with a tick that deleted 3,
        /// becomes 5 and 13; totalMinutes counts merges, one per tick.
        /// </summary>
        public static void Merge(string name, string id, InteractionPurge.Status purge)
        {
            // An entry with an empty name is dropped and nothing is stored.
            if (CompareID.EmptyID(name))
            {
                return;
            }

            purge.totalMinutes = 1;

            lock (statusLock)
            {
                // The code treats a null from the indexer as a tenant not seen yet.
                ProcessStatus.Tenant d = ProcessStatus.processStatus.tenants[name];
                if (d == null)
                {
                    d = new ProcessStatus.Tenant();
                    d.name = name;
                    d.id = id;
                    d.interactionPurge = purge;

                    ProcessStatus.processStatus.tenants.Add(name, d);
                }
                else
                {
                    // An entry created by the logout thread has no purge slot yet, so the totals
                    // start from this tick.
                    if (d.interactionPurge != null)
                    {
                        purge.totalMinutes += d.interactionPurge.totalMinutes;
                        purge.totalDeleted += d.interactionPurge.totalDeleted;
                        purge.totalDeletedFiles += d.interactionPurge.totalDeletedFiles;
                    }

                    d.interactionPurge = purge;
                }
            }
        }

        public static void Merge(ProcessStatus.Tenant tenant)
        {
            string name = tenant.name;

            if (CompareID.EmptyID(name))
            {
                return;
            }

            lock (statusLock)
            {
                ProcessStatus.Tenant d = ProcessStatus.processStatus.tenants[name];
                if (d == null)
                {
                    // The first entry for a name is the passed object itself, so later merges
                    // write into that object.
                    ProcessStatus.processStatus.tenants.Add(name, tenant);
                }
                else
                {
                    // Only slots that are set replace the stored ones, so a logout merge keeps the
                    // purge data and the reverse.
                    if (tenant.agentInactivity != null)
                    {
                        d.agentInactivity = tenant.agentInactivity;
                    }

                    if (tenant.interactionPurge != null)
                    {
                        d.interactionPurge = tenant.interactionPurge;
                    }
                }
            }
        }

        public static void Merge(ProcessStatus data)
        {
            // Takes no lock of its own; each tenant is locked and merged separately.
            foreach (ProcessStatus.Tenant tenant in data.tenants.Values)
            {
                ProcessStatus.Merge(tenant);
            }
        }

        /// <summary>
        /// Process-wide status shared by the purge and logout threads. Merges into it take statusLock.
        /// </summary>
        public static ProcessStatus processStatus = new ProcessStatus();

        private static readonly object statusLock = new object();

        public StringTable<ProcessStatus.Tenant> tenants = new StringTable<Tenant>();

        public class Tenant
        {
            public string name;
            public string id;
            public AgentLogout.Tenant agentInactivity;
            public InteractionPurge.Status interactionPurge;
        }
    }
}
