/*
 * Runs a background loop that, every 30 seconds, reloads the tenant list and, for each tenant with
 * agent inactivity processing turned on, logs out or pings inactive agents. Tick calls LoadData
 * first, which replaces master and refreshes the description codes and agents of each enabled
 * tenant; ProcessTenant then opens a fresh tenant connection and uses those codes. Each tenant's
 * result is published as JSON over WebSync to the tenant's own channel and to a shared one, and
 * the whole tick is then merged into ProcessStatus.processStatus, which the purge thread also
 * writes.
 */
using SolriVan.Shared.iService.Objects;
using Sample;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using SolriVan.Shared;
using SolriVan.Shared.Database;
using FM;
using FM.WebSync;
using FM.WebSync.Server;

namespace SolriVan.Shared.iService.Processes
{
    public class AgentLogout
    {
        /// <summary>
        /// Read once per loop pass, so setting it stops the thread within about a second after any
        /// running tick ends.
        /// </summary>
        public static bool quit = false;
        private static string nameAgentLogoutThreadMain;
        /// <summary>
        /// Replaced by LoadData on every tick; Tick and ProcessTenant read the tenants from it
        /// afterwards.
        /// </summary>
        public Master master;
        private static string nameTick;
        private static string nameLoadData;
        private static string nameProcessTenant;

        /// <summary>
        /// One tenant's agent inactivity result, serialized into the published JSON and kept as the
        /// agentInactivity slot of ProcessStatus.
        /// </summary>
        public class Tenant
        {
            public bool enabledAgentInactivity;
            public string lastAgentInactivityUtc;
            public List<string> lastAgentInactivityMessage = new List<string>();
        }

        public StringTable<string> tenantSetting = new StringTable<string>();

        public void AgentLogoutThreadMain()
        {
            // Next(0, 0) returns 0, so the first tick is due at once.
            DateTime dueTime = DateTime.Now.AddSeconds(new Random("Agent Inactivity".GetHashCode()).Next(0, 0));

            while (true)
            {
                if (AgentLogout.quit)
                {
                    break;
                }

                DateTime tooSoon = DateTime.Now;

                if (tooSoon > dueTime)
                {
                    // Due times step by 30 seconds from the last due time; when the loop has
                    // fallen behind, the next one is set a second from now instead of running
                    // missed ticks back to back. Example: due 12:00:00 but checked at 12:01:10,
                    // the step gives 12:00:30, which has passed, so the next is 12:01:11.
                    dueTime = dueTime.AddSeconds(30.0);

                    if (dueTime < tooSoon)
                    {
                        dueTime = tooSoon.AddSeconds(1.0);
                    }

                    // Each tick gets its own context, report and error sink; the empty catch keeps
                    // the thread alive when a tick throws.
                    try
                    {
                        Context context = new Context(null, ref nameAgentLogoutThreadMain);
                        Report report = Report.CreateReport(context);
                        UserErrorImpl ierror = new UserErrorImpl(report);

                        this.Tick(context, ierror);
                    }
                    catch
                    {
                    }
                }

                // Polling once a second, rather than sleeping until dueTime, lets quit be noticed
                // quickly.
                Thread.Sleep(1000);
            }
        }

        public bool Tick(Context caller, IError ierror)
        {
            Context context = new Context(caller, ref nameTick);

            try
            {

                // ProcessTenant reads the description codes that LoadData refreshes, so this must
                // run first; a failure here skips the whole tick.
                if (!this.LoadData(context, ierror))
                {
                    return false;
                }

                ProcessStatus data = new ProcessStatus();

                foreach (Objects.Tenant tenant in this.master.tenantsByID.Values)
                {
                    ProcessStatus.Tenant tenantStatus = new ProcessStatus.Tenant();
                    tenantStatus.name = tenant.databaseName;
                    tenantStatus.id = tenant.tenantID;
                    tenantStatus.agentInactivity = new Tenant();
                    data.tenants.Add(tenantStatus.name, tenantStatus);

                    tenantStatus.agentInactivity.enabledAgentInactivity = tenant.processAgentInactivity;

                    // The round-trip ("o") UTC timestamp is taken before processing starts.
                    if (tenant.processAgentInactivity)
                    {
                        tenantStatus.agentInactivity.lastAgentInactivityUtc = DateTime.Now.ToUniversalTime().ToString("o");

                        // A failing tenant returns at once, so later tenants are not processed or
                        // published and nothing from this tick is merged.
                        if (!this.ProcessTenant(tenant, tenantStatus.agentInactivity, context, ierror))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        tenantStatus.agentInactivity.lastAgentInactivityMessage.Add(string.Format("Disabled."));
                    }

                    string data2 = Json.Serialize(tenantStatus);

                    // Each tenant is published as soon as it is done, before the merge at the end.
                    WebSyncServer.Publish(String.Concat("/mailmonitor/", tenant.tenantID), data2);
                    WebSyncServer.Publish("/mailmonitor/_", data2);
                }

                // For tenants already present, the merge replaces only the agentInactivity slot,
                // so purge data written by the other thread stays.
                ProcessStatus.Merge(data);

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        public bool LoadData(Context caller, IError ierror)
        {
            Context context = new Context(caller, ref nameLoadData);

            try
            {
                this.master = new Master();

                Connection masterConnection = null;
                if (!this.master.GetConnection(ref masterConnection, ierror, context))
                {
                    return false;
                }

                using (masterConnection)
                {
                    if (!this.master.CheckRefresh(masterConnection, true, ierror, context))
                    {
                        return false;
                    }

                    if (!this.master.ProcessingStatus(ierror, context))
                    {
                        return false;
                    }
                }

                foreach (Objects.Tenant tenant in this.master.tenantsByID.Values)
                {
                    // Only enabled tenants get a connection and a refresh of descriptionCodes and
                    // agents; the connection is disposed when the using block ends.
                    if (tenant.processAgentInactivity)
                    {
                        Connection tenantConnection = null;
                        {
                            if (!tenant.GetConnection(ref tenantConnection, ierror, context))
                            {
                                return false;
                            }

                            using (tenantConnection)
                            {
                                // The refresh calls read the connection and tenant from the
                                // context.
                                context.connection = tenantConnection;
                                context.tenant = tenant;

                                if (!tenantConnection.CheckRefresh(ierror, context,
                                                                   tenant.descriptionCodes))
                                {
                                    return false;
                                }

                                if (!tenantConnection.CheckRefresh(ierror, context,
                                                                   tenant.agents))
                                {
                                    return false;
                                }
                            }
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

        public bool ProcessTenant(Objects.Tenant tenant, Tenant status, Context caller, IError ierror)
        {
            Context context = new Context(caller, ref nameProcessTenant);

            try
            {
                Connection tenantConnection = null;
                if (!tenant.GetConnection(ref tenantConnection, ierror, context))
                {
                    return false;
                }

                using (tenantConnection)
                {
                    context.connection = tenantConnection;
                    context.tenant = tenant;

                    // The mail processor code's ID is passed to LogoutInactiveAgents, which fills
                    // the two counters.
                    string agentProcessorDescriptionCodeID = tenant.descriptionCodes.codeMailProcessor.codeID;

                    int loggedOut = 0;
                    int pinged    = 0;
                    if (!Agents.LogoutInactiveAgents(agentProcessorDescriptionCodeID,
                                                     ref loggedOut, ref pinged,
                                                     ierror, context))
                    {
                        return false;
                    }

                    // The counts land in the status message, for example "Completed: Logged Out 2,
                    // Pinged 5".
                    status.lastAgentInactivityMessage.Add(string.Format("Completed: Logged Out {0}, Pinged {1}", loggedOut, pinged));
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
