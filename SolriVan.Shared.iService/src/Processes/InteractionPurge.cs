/*
 * Deletes old interactions and orphaned files from each tenant database a little at a time on a
 * background thread that ticks every 60 seconds. A per-tenant Work, kept across ticks in a table
 * keyed by tenant ID, holds the interactions older than the configured number of days and the
 * orphan file IDs; FindInteractions refills it about once an hour, and ProcessTenant deletes a
 * slice of each list per tick within a window of at most 15 seconds. Each tick's Status is merged
 * into ProcessStatus, which adds up running totals, and then published over WebSync. Deletions are
 * written to an audit table per tick, and AuditCleanup folds older audit rows into one row per
 * day.
 */
using FM;
using FM.WebSync;
using FM.WebSync.Server;
using SolriVan.Shared.Database;
using SolriVan.Shared.iService.Database;
using SolriVan.Shared.iService.Objects;
using Master = SolriVan.Shared.iService.Objects.Master;
using Tenant = SolriVan.Shared.iService.Objects.Tenant;
using Sample;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using Procedures = SolriVan.Shared.iService.Database.Procedures;

namespace SolriVan.Shared.iService.Processes
{
    public class InteractionPurge
    {
        /// <summary>
        /// Read once per loop pass, so setting it stops the thread within about a second after any
        /// running tick ends.
        /// </summary>
        public static bool quit = false;
        private static string nameInteractionPurgeThreadMain;
        /// <summary>
        /// Replaced by LoadData on every tick, so the tenant list and each tenant's purge flag are
        /// read fresh from the master database.
        /// </summary>
        public Master master;
        private static string nameTick;
        private static string nameLoadData;
        private static string nameProcessTenant;
        private static string nameFindInteractions;
        private static string nameAuditCleanup;

        /// <summary>
        /// One tick's report for one tenant; the counters here cover only this tick until
        /// ProcessStatus.Merge adds the earlier ticks' totals into the same object.
        /// </summary>
        public class Status
        {
            public bool enabledInteractionPurge;
            public string lastInteractionPurgeUtc;
            public int days;
            public string lastSearchUtc;
            public string cutoffUtc;
            public int interactionCount;
            public int fileCount;
            public int numPerTick;
            public int totalMinutes;
            public int totalDeleted;
            public int totalDeletedFiles;
        }

        public void InteractionPurgeThreadMain()
        {
            // Lives as long as the thread, so the found lists and the last search time carry over
            // from tick to tick.
            StringTable<Work> tenantWork = new StringTable<Work>();

            // Next(0, 0) returns 0, so the first tick is due at once.
            DateTime dueTime = DateTime.Now.AddSeconds(new Random("Interaction Purge".GetHashCode()).Next(0, 0));

            while (true)
            {
                if (InteractionPurge.quit)
                {
                    break;
                }

                DateTime tooSoon = DateTime.Now;

                if (tooSoon > dueTime)
                {
                    // Same scheduling as the logout thread with a 60 second step: when the loop
                    // has fallen behind, the next tick is set one second from now. After this step
                    // dueTime is already the next tick's due time.
                    dueTime = dueTime.AddSeconds(60.0);

                    if (dueTime < tooSoon)
                    {
                        dueTime = tooSoon.AddSeconds(1.0);
                    }

                    try
                    {
                        Context context = new Context(null, ref nameInteractionPurgeThreadMain);
                        Report report = Report.CreateReport(context);
                        UserErrorImpl ierror = new UserErrorImpl(report);

                        // dueTime is passed as the tick's hard stop, so tenant deletion windows
                        // never run into the next tick.
                        this.Tick(tenantWork, dueTime, context, ierror);
                    }
                    catch
                    {
                    }
                }

                Thread.Sleep(1000);
            }
        }

        public bool Tick(StringTable<Work> tenantWork, DateTime tickStopTime, Context caller, IError ierror)
        {
            Context context = new Context(caller, ref nameTick);

            try
            {
                if (!this.LoadData(context, ierror))
                {
                    return false;
                }

                foreach (Tenant tenant in this.master.tenantsByID.Values)
                {
                    // Each tenant runs inside its own try with an empty catch, so one tenant's
                    // exception does not stop the rest of the tick.
                    try
                    {
                        // Each tenant gets at most 15 seconds and never past the next due time.
                        // Example: with the next tick due at 10:01:00, a tenant started at
                        // 10:00:20 may run until 10:00:35, one started at 10:00:50 only until
                        // 10:01:00.
                        DateTime tenantEndTime = DateTime.Now.AddSeconds(15.0);
                        if (tenantEndTime > tickStopTime)
                        {
                            tenantEndTime = tickStopTime;
                        }

                        InteractionPurge.Status status = new InteractionPurge.Status();

                        // The code treats a null from the indexer as no entry; the new Work is
                        // added so later ticks reuse it.
                        Work work = tenantWork[tenant.tenantID];
                        if (work == null)
                        {
                            work = new Work();

                            tenantWork.Add(tenant.tenantID, work);
                        }

                        status.enabledInteractionPurge = tenant.processInteractionPurge;

                        // The result is not checked: a failing tenant still has its status merged
                        // and published.
                        this.ProcessTenant(tenant, work, status, tenantEndTime, context, ierror);

                        try
                        {
                            // Merge writes the accumulated totals into status, so it has to come
                            // before Serialize for the published JSON to carry totalMinutes and
                            // totalDeleted over all ticks.
                            ProcessStatus.Merge(tenant.databaseName, tenant.tenantID, status);
                            ProcessStatus.Tenant tenantStatus = new ProcessStatus.Tenant();
                            tenantStatus.name = tenant.databaseName;
                            tenantStatus.id = tenant.tenantID;
                            tenantStatus.interactionPurge = status;

                            string data = Json.Serialize(tenantStatus);

                            WebSyncServer.Publish(String.Concat("/mailmonitor/", tenant.tenantID), data);
                            WebSyncServer.Publish("/mailmonitor/_", data);
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                    }
                }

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
                // A failure to connect to the master, or below to any enabled tenant, makes
                // LoadData return false, which ends the tick before any tenant is processed.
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

                foreach (Tenant tenant in this.master.tenantsByID.Values)
                {
                    if (tenant.processInteractionPurge)
                    {
                        Connection tenantConnection = null;
                        {
                            if (!tenant.GetConnection(ref tenantConnection, ierror, context))
                            {
                                return false;
                            }

                            using (tenantConnection)
                            {
                                context.connection = tenantConnection;
                                context.tenant = tenant;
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

        /// <summary>
        /// Per-tenant state carried between ticks: interactions sorted newest first and consumed
        /// from the end, orphan file IDs, and how many of each to delete per tick.
        /// </summary>
        public class Work
        {
            public class Interaction
            {
                public string interactionID;
                public DateTime timeStamp;
            }

            /// <summary>
            /// Null until the first search. days records the setting that produced cutoff, so a
            /// changed setting forces a new search.
            /// </summary>
            public DateTime? lastSearch;
            public int days;
            public DateTime? cutoff;
            public List<Interaction> interactions = new List<Interaction>();
            public int numPerTickInteractions;
            public List<string> fileIDs = new List<string>();
            public int numPerTickFiles;
        }
    
        /// <summary>
        /// Deserialized from the tenant's "interactionPurge" backend configuration JSON; only days
        /// is read.
        /// </summary>
        public class Settings
        {
            public int days;
        }
    
        public bool ProcessTenant(Tenant tenant, Work work, Status status, DateTime tenantEndTime,
                                 Context caller, IError ierror)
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

                    // Stays null when no row is returned or none deserializes; a row whose JSON
                    // fails is skipped and the last row that succeeds wins.
                    InteractionPurge.Settings settings = null;

                    {
                        Invocation invocation = Procedures.iServiceConfigurationGet.Invoke(context.connection,
                                                                                               "interactionPurge",
                                                                                               null,
                                                                                               "backend",
                                                                                               ierror,
                                                                                               context);
                        if (invocation == null)
                        {
                            return false;
                        }
                        else
                        {
                            using (invocation)
                            {
                                while (invocation.Read())
                                {
                                    string purge     = invocation.GetString(0);
                                    string configKey = invocation.GetNullableString(1);
                                    string configVal = invocation.GetString(2);

                                    try
                                    {
                                        settings = Json.Deserialize<InteractionPurge.Settings>(configVal);
                                    }
                                    catch
                                    {
                                    }                                
                                }
                            }
                        }
                    }

                    // A missing setting or fewer than 180 days reports 0 days and deletes nothing,
                    // even with the tenant flag on. Example: days 90 purges nothing; days 365
                    // purges what is older than a year.
                    if ((settings == null) || (settings.days < 180))
                    {
                        status.days = 0;
                    }
                    else
                    {
                        status.days = settings.days;

                        // Days are reported even for a tenant whose flag is off, but only enabled
                        // tenants search or delete.
                        if (!tenant.processInteractionPurge)
                        {
                            return true;
                        }

                        status.lastInteractionPurgeUtc = DateTime.Now.ToUniversalTime().ToString("o");

                        if (!this.FindInteractions(tenant, settings, work, status, context, ierror))
                        {
                            return false;
                        }

                        status.interactionCount = work.interactions.Count;
                        status.numPerTick = work.numPerTickInteractions;

                        int numDeleted = 0;
                        int highestInteractionID = 0;
                        // Stops after numPerTickInteractions deletions, when the list is empty, or
                        // after the deadline check below.
                        for (int n = 0; (n < work.numPerTickInteractions) && (work.interactions.Count > 0); n++)
                        {
                            try
                            {
                                // Taking from the end of a list sorted newest first deletes the
                                // oldest interactions first.
                                Work.Interaction interaction = work.interactions[work.interactions.Count - 1];
                                // The entry is removed before its delete runs, so one whose delete
                                // throws is dropped and not retried until the next search refills
                                // the list; totalDeleted counts it anyway, while numDeleted counts
                                // only deletes that did not throw.
                                work.interactions.RemoveAt(work.interactions.Count - 1);

                                status.totalDeleted++;

                                Procedures.iServiceInteractionsDelete.NoResult(context.connection,
                                                                               CompareID.StringID(interaction.interactionID), ierror, context);

                                // Committing after each delete when a transaction is open keeps
                                // earlier deletes when a later one throws or the loop breaks.
                                if (tenantConnection.HasTransaction())
                                {
                                    tenantConnection.CommitTransaction(ierror, context);
                                }

                                int iID = 0;
                                // The first numeric ID seeds highestInteractionID and Math.Min
                                // then keeps the smallest: deleted IDs 40, 12, 25 give 12. IDs
                                // that do not parse are skipped; if none parse it stays 0.
                                if (Int32.TryParse(interaction.interactionID, out iID))
                                {
                                    if (highestInteractionID == 0)
                                    {
                                        highestInteractionID = iID;
                                    }
                                    else
                                    {
                                        highestInteractionID = Math.Min(highestInteractionID, iID);
                                    }
                                }

                                numDeleted++;

                                // The deadline is checked after a deletion, so at least one
                                // deletion runs even when the window has already passed.
                                if (DateTime.Now > tenantEndTime)
                                {
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }

                        // One audit row per tick that deleted anything: minute holds midnight of
                        // today's local date and now the time of writing.
                        if (numDeleted > 0)
                        {
                            DateTime now      = DateTime.Now;
                            DateTime minute   = new DateTime(now.Year, now.Month, now.Day);

                            if (!Procedures.iServiceInteractionsPurgeAuditMinute.NoResult(tenantConnection,
                                                                                          minute, now,
                                                                                          numDeleted,
                                                                                          CompareID.StringID(highestInteractionID.ToString()),
                                                                                          ierror, context))
                            {
                                return false;
                            }
                        }

                        // Files follow the same pattern and share the same deadline, so when
                        // interactions used up the window only one file is deleted this tick.
                        for (int n = 0; (n < work.numPerTickFiles) && (work.fileIDs.Count > 0); n++)
                        {
                            try
                            {
                                string fileID = work.fileIDs[work.fileIDs.Count - 1];
                                work.fileIDs.RemoveAt(work.fileIDs.Count - 1);

                                status.totalDeletedFiles++;

                                Procedures.iServiceFilesDelete.NoResult(context.connection,
                                                                        CompareID.StringID(fileID), ierror, context);

                                if (tenantConnection.HasTransaction())
                                {
                                    tenantConnection.CommitTransaction(ierror, context);
                                }

                                if (DateTime.Now > tenantEndTime)
                                {
                                    break;
                                }
                            }
                            catch
                            {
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

        /// <summary>
        /// Refills the Work lists from the database at most about once an hour, or at once when the
        /// days setting changed, and otherwise only reports the previous search in status.
        /// </summary>
        public bool FindInteractions(Tenant tenant, Settings settings, Work work, Status status, 
                                     Context caller, IError ierror)
        {
            Context context = new Context(caller, ref nameFindInteractions);

            try
            {
                DateTime now = DateTime.Now;
                string   currentSearchUtc = now.ToUniversalTime().ToString("o");

                if (work.lastSearch.HasValue && (settings.days == work.days))
                {
                    DateTime nextSearch = work.lastSearch.GetValueOrDefault().AddHours(1.0);
                    // Example: after a search at 10:00:00 the lists are reused until 10:59:05; the
                    // first tick at or after that searches again.
                    DateTime adjustSearch = nextSearch.AddSeconds(-55.0);

                    if (now < adjustSearch)
                    {
                        // The reused search's time and cutoff are reported, so status always shows
                        // when the current lists were built.
                        status.lastSearchUtc = work.lastSearch.GetValueOrDefault().ToUniversalTime().ToString("o");
                        status.cutoffUtc     = work.cutoff.HasValue ? work.cutoff.GetValueOrDefault().ToUniversalTime().ToString("o") : "";

                        return true;
                    }
                }

                // typeFindAnswer is passed to the search, so interaction types are refreshed
                // first.
                if (!context.connection.CheckRefresh(ierror, context,
                                                     tenant.interactionTypes))
                {
                    return false;
                }

                work.lastSearch = now;
                status.lastSearchUtc = currentSearchUtc;
                work.days = settings.days;
                // The cutoff is local now minus the configured days; with days 200 only
                // interactions older than 200 days are returned.
                work.cutoff = now.AddDays(-work.days);

                status.cutoffUtc = work.cutoff.GetValueOrDefault().ToUniversalTime().ToString("o");

                {
                    Invocation invocation = Procedures.iServiceInteractionsSearchPurge.Invoke(context.connection,
                                                                                                    work.cutoff.Value,
                                                                                                    CompareID.StringID(tenant.interactionTypes.typeFindAnswer),
                                                                                                    ierror,
                                                                                                    context);
                    if (invocation == null)
                    {
                        return false;
                    }
                    else
                    {
                        using (invocation)
                        {
                            // The old list is cleared only after the search call succeeded, so a
                            // failed invocation keeps it.
                            work.interactions.Clear();
                            while (invocation.Read())
                            {
                                string   interactionID = invocation.GetString(0);
                                DateTime timeStamp     = (DateTime)invocation.GetValue(1);

                                work.interactions.Add(new Work.Interaction()
                                {
                                    interactionID = interactionID,
                                    timeStamp = timeStamp
                                });
                            }
                        }
                    }
                }

                // Sorting newest first puts the oldest interactions at the end, where
                // ProcessTenant takes them with RemoveAt.
                work.interactions.Sort((Work.Interaction l, Work.Interaction r) => {
                    return r.timeStamp.CompareTo(l.timeStamp);
                });

                // Spreads the list over about 1000 ticks: 2500 interactions give 3 per tick,
                // draining in roughly 1000 minutes at 60 second ticks; 1 to 1000 give 1 per tick,
                // and an empty list gives 0, which skips the loop.
                work.numPerTickInteractions = (int)Math.Ceiling((double)work.interactions.Count / 1000.0);

                {
                    Invocation invocation = Procedures.iServiceFilesFindOrphans.Invoke(context.connection,
                                                                                            ierror,
                                                                                            context);
                    if (invocation == null)
                    {
                        return false;
                    }
                    else
                    {
                        using (invocation)
                        {
                            // The orphan list is replaced on each search, like the interactions,
                            // and gets its own per-tick count below.
                            work.fileIDs.Clear();
                            while (invocation.Read())
                            {
                                string fileID = invocation.GetString(0);
                                work.fileIDs.Add(fileID);
                            }
                        }
                    }
                }

                work.numPerTickFiles = (int)Math.Ceiling((double)work.fileIDs.Count / 1000.0);

                // Audit cleanup runs only with a new search, so about once an hour per tenant.
                if (!AuditCleanup(context, ierror))
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// Accumulates the old audit rows of one day before they are written back as one.
        /// </summary>
        private class AuditDay
        {
            public DateTime day;
            public int total;
            public int interactionID;
        }

        /// <summary>
        /// Reads audit rows from before today's midnight, groups them by day, sums their totals and
        /// keeps the smallest interaction ID, then writes one row per day. Example: two rows for
        /// one day with totals 4 and 6 and IDs 30 and 18 become one write of 10 and 18.
        /// </summary>
        public bool AuditCleanup(Context caller, IError ierror)
        {
            Context context = new Context(caller, ref nameAuditCleanup);

            try
            {
                DateTime now = DateTime.Now;
                DateTime day = new DateTime(now.Year, now.Month, now.Day);

                Hashtable<DateTime,AuditDay> days = new Hashtable<DateTime, AuditDay>();

                {
                    Invocation invocation = Procedures.iServiceInteractionsPurgeAuditOld.Invoke(context.connection,
                                                                                                     day,
                                                                                                     ierror,
                                                                                                     context);
                    if (invocation == null)
                    {
                        return false;
                    }
                    else
                    {
                        using (invocation)
                        {
                            while (invocation.Read())
                            {
                                DateTime oldDay        = invocation.GetDateTime(0);
                                // The casts expect int columns; any other type throws and is
                                // reported by ExceptionError.
                                int      total         = (int)invocation.GetValue(1);
                                int      interactionID = (int)invocation.GetValue(2);

                                // The code treats a null from the indexer as a day not seen yet.
                                AuditDay oldDays = days[oldDay];
                                if (oldDays == null)
                                {
                                    oldDays = new AuditDay()
                                    {
                                        day           = oldDay,
                                        total         = total,
                                        interactionID = interactionID
                                    };

                                    days[oldDay] = oldDays;
                                }
                                else
                                {
                                    oldDays.total         += total;
                                    oldDays.interactionID  = Math.Min(interactionID, oldDays.interactionID);
                                }
                            }
                        }
                    }
                }

                foreach (AuditDay oldDay in days.Values)
                {
                    if (!Procedures.iServiceInteractionsPurgeAuditDay.NoResult(context.connection,
                                                                              oldDay.day, oldDay.total,
                                                                              CompareID.StringID(oldDay.interactionID.ToString()),
                                                                              ierror, context))
                    {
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
