/*
 * Runs raw mail processing for one tenant on a periodic worker thread. StartThread stores the
 * processing callback and passes the work, init and quit functions to the base Thread's
 * CreateAndStartThread, together with a name built from the tenant's database name and the period.
 * The base loop then calls ProcessorThreadWorkFunc once per period. That function hands the
 * tenant's master connection details, tenant ID, web service URL and database name to
 * FromWebService.Run. Success and failure counts build up across passes, and GetDisplay turns them
 * and the base class's tick fields into monitor text.
 */
using System;

using SolriVan.MailPopper.ProcessRawMail;

using SolriVan.Shared;
using Sample;
using SolriVan.Shared.Database;

namespace SolriVan.MailPopper.Service
{
    public class ProcessorThread : Thread
    {
        /// <summary>
        /// Read only by StartThread, so a change after the thread has started has no effect.
        /// </summary>
        public int processingPeriodMilliseconds = 30000;

        private FromWebService runProcessor = null;
        public MainThread.Tenant tenant = null;
        /// <summary>
        /// These totals are never reset, so they cover every pass since the thread was created.
        /// </summary>
        public int messageCountSuccess = 0;
        public int messageCountFailure = 0;

        private static readonly string logFileName = "MailPopper.Service.ProcessorThread.log";

        /// <summary>
        /// initialDelayMilliseconds delays only the first run. processingPeriodMilliseconds must be
        /// set before this call, because it is read here.
        /// </summary>
        public void StartThread(FromWebService runProcessor, int initialDelayMilliseconds, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameStartThread);
            this.runProcessor = runProcessor;
            // tenant must be assigned before this call, because its databaseName goes into the
            // thread name.
            string name = $"MailPopper.Service.ProcessorThread: {tenant.databaseName}";
            CreateAndStartThread(ProcessorThreadWorkFunc, ProcessorThreadInitFunc, ProcessorThreadQuitFunc, name, initialDelayMilliseconds, processingPeriodMilliseconds, logFileName, ierror, context); ;
        }
        private static string nameStartThread = nameof(StartThread);

        private bool ProcessorThreadInitFunc(IError ierror, Context caller)
        {
            // Init and quit return true, so the base loop moves straight on to the initial delay.
            return true;
        }

        private bool ProcessorThreadQuitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private static string nameProcessorThreadWorkFunc = nameof(ProcessorThreadWorkFunc);
        /// <summary>
        /// One processing pass. The counters are passed by ref so the worker can add to them, and
        /// the monitor reads the running totals.
        /// </summary>
        private bool ProcessorThreadWorkFunc(IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameProcessorThreadWorkFunc);
            try
            {
                if (!runProcessor.Run
                    (
                        tenant.master.master.serverName
                        , tenant.master.master.masterDatabaseName
                        , tenant.master.master.databaseUserName
                        , tenant.master.master.databasePassword
                        , tenant.tenantID
                        , tenant.webServiceUrl
                        , tenant.databaseName
                        , ref messageCountSuccess
                        , ref messageCountFailure
                        , ierror, context
                    ))
                    return false;
                return true;
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        public string StatusString()
        {
            try
            {
                // For example, if waitStopTick is 5000 ticks ahead of now while waiting, the
                // status shows the next run 5000 ticks away.
                int now = Time.TickCount();
                // Ticks are ints, so subtraction stays valid across tick wraparound.
                int workIn = waitStopTick - now;
                if (waiting)
                    return string.Format("Process new messages in {0}.", Time.DisplayTicks(workIn));
                return string.Format("Processing messages now ({0} elapsed).", Time.DisplayTicks(now - workStartTick));
            }
            catch
            {
                // Any failure while formatting gives this fixed text instead of an exception to
                // the monitor.
                return "Unable to display.";
            }
        }

        public string HistoryString()
        {
            return string.Format("Processed: {0} success, {1} failed.", messageCountSuccess, messageCountFailure);
        }

        public override void GetDisplay(out string name, out string status, out string history)
        {
            name = $"{tenant.databaseName}: Processor";
            history = HistoryString();
            status = StatusString();
        }
    }
}
