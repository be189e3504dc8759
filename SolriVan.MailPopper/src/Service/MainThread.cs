/*
 * Runs the service's supervising loop: it reads the master databases from a config file, polls
 * each one for its tenants, and keeps a set of worker threads running for every tenant.
 * CreateMainThread first publishes the monitor IPC server and then starts this object on its own
 * thread with a one-second period. Each work pass reloads tenant lists, starts five fixed workers
 * for each newly seen tenant, starts or stops the mailbox worker when a tenant's pop mode changes,
 * and quits the threads of tenants that are no longer listed. The tenants list and each tenant's
 * thread list are shared with the monitor proxy, which reads them under their SyncRoot locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using static SolriVan.Shared.iService.Database.Master.Procedures;
using SolriVan.Shared.iService.Objects;

namespace SolriVan.MailPopper.Service
{
    // This is the top level thread which coordinates and monitors all the child threads.
    public class MainThread : Thread
    {
        public static bool debugReprocessFailed = false;

        // Worker callbacks.
        private SolriVan.MailPopper.ProcessRawMail.FromWebService processRawMail;
        /// <summary>
        /// Each callback is handed to the matching worker's StartThread; CreateSingleThreads uses
        /// all but mailboxGetAll for every new tenant, while mailboxGetAll is used only by the work
        /// loop when a tenant's pop mode is enabled.
        /// </summary>
        private SolriVan.MailPopper.Smtp.FromWebService smtpSend;
        private SolriVan.MailPopper.MassMailing.FromWebService massMailing;
        private SolriVan.MailPopper.Campaigns.FromWebService campaigns;
        private SolriVan.MailPopper.MailboxGetAll.FromWebService mailboxGetAll;
        private SolriVan.MailPopper.Alerts.FromWebService alerts;

        /// <summary>
        /// Flat list of tenants from all master databases that currently own running threads; it is
        /// rebuilt at the end of each work pass, and every method here that reads or changes it
        /// locks its SyncRoot.
        /// </summary>
        public List <Tenant> tenants = new List <Tenant>();
        private Monitor.Server monitorServer = new Monitor.Server();
        private List <Master> masterDatabases = new List <Master>();

        /// <summary>
        /// Set by both the constructor and SetupMonitorServer; while it is null the monitor proxy
        /// reports no threads.
        /// </summary>
        public static MainThread instance = null;
        public static string mainThreadStatus = "";

        // This private constructor is here just in case any other objects
        //	need access to the instance of this thread.
        private MainThread
            (
                SolriVan.MailPopper.ProcessRawMail.FromWebService processRawMail
                ,SolriVan.MailPopper.Alerts.FromWebService alerts
                ,SolriVan.MailPopper.Smtp.FromWebService smtpSend
                ,SolriVan.MailPopper.MassMailing.FromWebService massMailing
                ,SolriVan.MailPopper.Campaigns.FromWebService campaigns
                ,SolriVan.MailPopper.MailboxGetAll.FromWebService mailboxGetAll
            )
        {
            instance = this;

            this.processRawMail = processRawMail;
            this.alerts = alerts;
            this.smtpSend = smtpSend;
            this.massMailing = massMailing;
            this.campaigns = campaigns;
            this.mailboxGetAll = mailboxGetAll;
        }

        private static readonly string logFileName = "MailPopper.Service.MainThread.log";

        /// <summary>
        /// Shared by every worker created here; each StartThread call takes a fresh NextStart value
        /// from it, divided by 1000.
        /// </summary>
        private FibonacciSpan startTimeGenerator = new FibonacciSpan(60000000);

        public static bool CreateMainThread
            (
                SolriVan.MailPopper.ProcessRawMail.FromWebService processRawMail
                ,SolriVan.MailPopper.Alerts.FromWebService alerts
                ,SolriVan.MailPopper.Smtp.FromWebService smtpSend
                ,SolriVan.MailPopper.MassMailing.FromWebService massMailing
                ,SolriVan.MailPopper.Campaigns.FromWebService campaigns
                ,SolriVan.MailPopper.MailboxGetAll.FromWebService mailboxGetAll
                ,ref MainThread thread
                , IError ierror
                , Context caller
            )
        {
            Context context = new Context(caller, ref nameCreateMainThread);
            try
            {
                thread = new MainThread(
                    processRawMail
                    ,alerts
                    ,smtpSend
                    ,massMailing
                    ,campaigns
                    ,mailboxGetAll
                    );
                // The monitor server is set up before the thread starts, so proxy calls can reach
                // the instance from the start; a failure here returns before any thread exists.
                if (!thread.monitorServer.SetupMonitorServer(thread, ierror, context))
                    return false;
                mainThreadStatus = "Initializing...";
                // Starts the supervising thread with no initial delay and a 1000 ms period: init
                // reads the config, each work call rescans tenants, and quit stops every tenant's
                // threads.
                if (!thread.CreateAndStartThread(
                        thread.MainThreadWorkFunc
                        , thread.MainThreadInitFunc
                        , thread.MainThreadQuitFunc
                        , "MailPopper.Service.MainThread"
                        , 0
                        , 1000
                        , logFileName
                        , ierror, context
                    ))
                    return false;
                return true;
            }
            catch(Exception e) { return ierror.ExceptionError(context, e); }
        }
        private static string nameCreateMainThread = nameof(CreateMainThread);

        /// <summary>
        /// Pairs one master database's connection details with the tenants found in it and a time
        /// gate that limits how often that tenant list is reloaded.
        /// </summary>
        public class Master
        {
            public Master(SolriVan.Shared.iService.Objects.Master master)
            {
                this.master = master;
                checkTime = System.DateTime.Now;
            }

            public bool LoadTenantList(MainThread main, IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameLoadTenantList);
                try
                {
                    // Don't refresh if it's too soon.
                    if (System.DateTime.Now < checkTime)
                        return true;
                    // The next reload is allowed 10 seconds later; within that window the method
                    // returns true and leaves the table as it was, so the caller keeps the
                    // previous tenants. Because checkTime starts at the construction time, the
                    // first call goes straight through.
                    checkTime = System.DateTime.Now + refresh;

                    // A new master object is built from the stored server, database and
                    // credentials on each reload, and CheckRefresh fills its tenantsByID list; on
                    // failure the old tenant table stays in place.
                    master = new SolriVan.Shared.iService.Objects.Master(master.serverName, master.masterDatabaseName, master.databaseUserName, master.databasePassword);
                    if (!master.CheckRefresh(ierror, context))
                        return false;

                    // Existing Tenant objects are carried into the new table so their threads keep
                    // running; IDs no longer listed simply drop out, and MainThreadWorkFunc later
                    // quits their threads.
                    Sample.StringTable <Tenant> newTenants = new Sample.StringTable<Tenant>();
                    foreach (string tenantID in master.tenantsByID.IDs)
                    {
                        // A null result means the ID was not in the previous table, so the tenant
                        // is new.
                        Tenant tenant = tenants[tenantID];
                        if (tenant == null)
                        {
                            SolriVan.Shared.iService.Objects.Tenant tenantService = master.tenantsByID.Get(tenantID);
                            // New tenant so create threads for it.
                            tenant = new Tenant(this, tenantID);
                            tenant.tenantID = tenantService.tenantID;
                            tenant.name = tenantService.name;
                            tenant.databaseName = tenantService.databaseName;
                            tenant.webServiceUrl = tenantService.webServiceUrl;
                            // If starting the workers fails, those already added are told to quit
                            // and the reload stops with false; the old table is kept, so the same
                            // tenant is seen as new again on a later reload.
                            if (!main.CreateSingleThreads(tenant, ierror, context))
                            {
                                tenant.Quit();
                                return false;
                            }
                        }
                        newTenants.Add(tenantID, tenant);
                    }
                    tenants = newTenants;
                    return true;
                }
                catch(Exception e) { return ierror.ExceptionError(context, e); }
            }
            public SolriVan.Shared.iService.Objects.Master master;
            public System.DateTime checkTime;

            private TimeSpan refresh = new TimeSpan(0, 0, 10);
            public Sample.StringTable <Tenant> tenants = new Sample.StringTable<Tenant>();
            private static string nameLoadTenantList = nameof(LoadTenantList);
        }

        /// <summary>
        /// One tenant's identity, its pop mode and the workers running for it; tenantThreads is the
        /// list the monitor indexes and Quit signals, and it is locked through its SyncRoot
        /// whenever threads are added, removed or walked.
        /// </summary>
        public class Tenant
        {
            public Master master;
            public string tenantID;			// servcie ID for this tenant.
            public string name;				// common name for this tenant.
            public string databaseName;		// from clients database list.
            public string webServiceUrl;

            public ProcessorThread processor;
            public SmtpThread smtp;
            public MassMailingThread mailing;
            public MailboxGetAllThread mailboxGetAll;
            public CampaignsThread campaigns;
            public AlertsThread alerts;

            public enum MailPopperMode
            {
                Disabled = 0,
                Serial = 1
            }

            /// <summary>
            /// Starts as Disabled, the enum's zero value, until GetMailPopMode reads the database,
            /// so a tenant stored as serial gets its mailbox worker on its first work pass.
            /// </summary>
            public MailPopperMode mailPopperMode;

            public List <Thread> tenantThreads = new List <Thread>();

            public Tenant(Master master, string tenantID)
            {
                this.master = master;
                this.tenantID = tenantID;
            }

            public void Quit()
            {
                // Only signals each thread to stop; it neither waits for them nor removes them
                // from the list.
                lock (((ICollection)tenantThreads).SyncRoot)
                {
                    foreach (Thread thread in tenantThreads)
                        thread.Quit();
                }
            }

            public bool GetMailPopMode(IError ierror, Context caller)
            {
                Context context = new Context(caller, ref nameGetMailPopMode);
                try
                {
                    Connection connection = null;
                    if (!master.master.GetConnection(ref connection, ierror, context))
                        return false;
                    string mode = null;
                    using (connection)
                    {
                        // The connection is disposed by the using block right after this single
                        // query; if mode is left null, the tenant falls back to Disabled below.
                        if (!iServiceTenantsMailboxPopModeGet.SingleOrNoResultString(connection, CompareID.StringID(tenantID), ref mode, ierror, context))
                            return false;
                    }
                    // Only a value matching "serial" turns the mailbox worker on; any other value
                    // gives Disabled.
                    if (Compare.Comp(mode, "serial"))
                        mailPopperMode = MailPopperMode.Serial;
                    else
                        mailPopperMode = MailPopperMode.Disabled;   // default.
                    return true;
                }
                catch(Exception e) { return ierror.ExceptionError(context, e); }
            }

            private static string nameGetMailPopMode = nameof(GetMailPopMode);

        }

        /// <summary>
        /// Starts the five workers every tenant has, in a fixed order: raw mail processing, SMTP
        /// sending, mass mailing, campaigns and alerts. Each gets its tenant, a period of the
        /// RuntimeOptions seconds times 1000 (30 seconds becomes 30000 ms), its callback and a
        /// start value, and is added to tenantThreads only after it has been started.
        /// </summary>
        public bool CreateSingleThreads(Tenant tenant, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateSingleThreads);
            try
            {
                tenant.processor = new ProcessorThread();
                tenant.processor.tenant = tenant;
                tenant.processor.processingPeriodMilliseconds = RuntimeOptions.threadIntervalSecondsProcessRawMail * 1000;
                tenant.processor.StartThread(processRawMail, startTimeGenerator.NextStart()/1000, ierror, context);
                lock (((ICollection)tenant.tenantThreads).SyncRoot)
                    tenant.tenantThreads.Add(tenant.processor);

                tenant.smtp = new SmtpThread();
                tenant.smtp.tenant = tenant;
                tenant.smtp.sendingPeriodMilliseconds = RuntimeOptions.threadIntervalSecondsSmtpSend * 1000;
                tenant.smtp.StartThread(smtpSend, startTimeGenerator.NextStart()/1000, ierror, context);
                lock (((ICollection)tenant.tenantThreads).SyncRoot)
                    tenant.tenantThreads.Add(tenant.smtp);

                tenant.mailing = new MassMailingThread();
                tenant.mailing.tenant = tenant;
                tenant.mailing.mailingPeriodMilliseconds = RuntimeOptions.threadIntervalSecondsMassMailing * 1000;
                tenant.mailing.StartThread(massMailing, startTimeGenerator.NextStart()/1000, ierror, context);
                lock (((ICollection)tenant.tenantThreads).SyncRoot)
                    tenant.tenantThreads.Add(tenant.mailing);

                tenant.campaigns = new CampaignsThread();
                tenant.campaigns.tenant = tenant;
                tenant.campaigns.mailingPeriodMilliseconds = RuntimeOptions.threadIntervalSecondsCampaigns * 1000;
                tenant.campaigns.StartThread(campaigns, startTimeGenerator.NextStart()/1000, ierror, context);
                lock (((ICollection)tenant.tenantThreads).SyncRoot)
                    tenant.tenantThreads.Add(tenant.campaigns);

                tenant.alerts = new AlertsThread();
                tenant.alerts.tenant = tenant;
                tenant.alerts.processingPeriodMilliseconds = RuntimeOptions.threadIntervalSecondsAlerts * 1000;
                tenant.alerts.StartThread(alerts, startTimeGenerator.NextStart()/1000, ierror, context);
                lock (((ICollection)tenant.tenantThreads).SyncRoot)
                    tenant.tenantThreads.Add(tenant.alerts);

                return true;
            }
            catch(Exception e) { return ierror.ExceptionError(context, e); }
        }
        static string nameCreateSingleThreads = nameof(CreateSingleThreads);

        /// <summary>
        /// The total is the range GetThread accepts, from 0 to the total minus one.
        /// </summary>
        public int ThreadCount()
        {
            int total = 0;
            lock (((ICollection)tenants).SyncRoot)
            {
                foreach (Tenant tenant in tenants)
                    total += tenant.tenantThreads.Count;
            }
            return total;
        }

        /// <summary>
        /// Maps a flat index across all tenants to one worker by subtracting each tenant's count
        /// until the index falls inside a list. With tenants holding 5 and 6 threads, index 7
        /// passes the first (7 - 5 = 2) and returns the second tenant's thread at position 2; a
        /// negative or too-large index ends with null.
        /// </summary>
        internal Thread GetThread(int threadNumber)
        {
            lock (((ICollection)tenants).SyncRoot)
            {
                foreach (Tenant tenant in tenants)
                {
                    lock (((ICollection)tenant.tenantThreads).SyncRoot)
                    {
                        if (threadNumber >= 0 && threadNumber < tenant.tenantThreads.Count)
                            return tenant.tenantThreads[threadNumber];
                        else
                            threadNumber -= tenant.tenantThreads.Count;
                    }
                }
            }
            return null;
        }

        private static string nameMainThreadInitFunc = nameof(MainThreadInitFunc);
        /// <summary>
        /// Runs once on the main thread before its loop; returning false, as when the config file
        /// cannot be read, skips the loop and goes straight to the quit callback. Tenants are not
        /// loaded here, only connection details.
        /// </summary>
        private bool MainThreadInitFunc(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMainThreadInitFunc);
            mainThreadStatus = "Reading configuration file.";
            MailPopper.Service.Config.Service settings = null;
            if (!MailPopper.Service.Config.Config.ReadConfig(@"iService.MailPopper.config", ref settings, ierror, context))
                return false;
            foreach (var database in settings.databases)
            {
                SolriVan.Shared.iService.Objects.Master master = new SolriVan.Shared.iService.Objects.Master(database.serverName, database.databaseName, database.userName, database.password);
                masterDatabases.Add(new Master(master));
            }
            return true;
        }

        private static string nameMainThreadQuitFunc = nameof(MainThreadQuitFunc);
        /// <summary>
        /// Signals every tenant's workers to stop and forgets the tenants without waiting for the
        /// threads to end.
        /// </summary>
        private bool MainThreadQuitFunc(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMainThreadQuitFunc);
            lock (((ICollection)tenants).SyncRoot)
            {
                foreach (Tenant tenant in tenants)
                    tenant.Quit();
                tenants.Clear();
            }
            return true;
        }

        private static string nameMainThreadWorkFunc = nameof(MainThreadWorkFunc);
        /// <summary>
        /// Each pass gathers the tenants still listed by any master, makes each one's mailbox
        /// worker match its current pop mode, then quits the threads of tenants missing from that
        /// set and replaces the shared list with it. A false from any reload or mode read ends the
        /// pass before the removal step; the thread loop ignores the result and runs again after
        /// its period.
        /// </summary>
        private bool MainThreadWorkFunc(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameMainThreadWorkFunc);
            mainThreadStatus = "Monitoring thread state.";
            try
            {
                Sample.Set<Tenant> tenantSet = new Sample.Set<Tenant>();

                mainThreadStatus = "Checking for new tenants...";
                foreach (Master master in masterDatabases)
                {
                    if (!master.LoadTenantList(this, ierror, context))
                        return false;
                    // Create set to include all active tenants.
                    foreach (Tenant tenant in master.tenants.Items)
                    {
                        tenantSet.Add(tenant);
                        // If MailPopperMode different, create or kill MailboxGetAll thread.
                        Tenant.MailPopperMode oldMode = tenant.mailPopperMode;
                        if (!tenant.GetMailPopMode(ierror, context))
                            return false;
                        // A mode change always stops an existing mailbox worker, and the check
                        // below starts a new one only for an enabled mode: Disabled to Serial
                        // finds no worker and creates one, while Serial to Disabled stops the
                        // worker and creates none.
                        if (oldMode != tenant.mailPopperMode)
                        {
                            if (tenant.mailboxGetAll != null)
                            {
                                // Kill MailboxGetAllThread.
                                tenant.mailboxGetAll.Quit();
                                lock (((ICollection)tenant.tenantThreads).SyncRoot)
                                    tenant.tenantThreads.Remove(tenant.mailboxGetAll);
                                tenant.mailboxGetAll = null;
                            }
                        }
                        if (tenant.mailPopperMode != Tenant.MailPopperMode.Disabled && tenant.mailboxGetAll == null)
                        {
                            // Create MailboxGetAll thread.
                            tenant.mailboxGetAll = new MailboxGetAllThread();
                            tenant.mailboxGetAll.tenant = tenant;
                            tenant.mailboxGetAll.mailingPeriodMilliseconds = RuntimeOptions.threadIntervalSecondsMailbox * 1000;
                            // The mailbox worker is the only one added after a tenant's first
                            // start, so it is also the only one removed from tenantThreads on its
                            // own.
                            tenant.mailboxGetAll.StartThread(mailboxGetAll, startTimeGenerator.NextStart()/1000, ierror, context);
                            lock (((ICollection)tenant.tenantThreads).SyncRoot)
                                tenant.tenantThreads.Add(tenant.mailboxGetAll);
                        }
                    }
                }
                // Remove threads for any no-longer-active tenant.

                lock (((ICollection)tenants).SyncRoot)
                {
                    foreach (Tenant tenant in tenants.ToArray())
                    {
                        if (!tenantSet.Has(tenant))
                        {
                            tenant.Quit();
                            tenants.Remove(tenant);
                        }
                    }
                    // After stale tenants are quit, the list is rebuilt from the set, which also
                    // brings in tenants first seen this pass.
                    tenants.Clear();
                    tenants.AddRange(tenantSet.Items);
                }
                return true;
            }
            catch(Exception e) { return ierror.ExceptionError(context, e); }
        }

        public override void GetDisplay(out string name, out string status, out string history)
        {
            name = "Main Thread";
            status = mainThreadStatus;
            history = "";
            return;
        }
    }
}
