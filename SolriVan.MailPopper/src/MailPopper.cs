/*
 * Holds process-wide runtime switches and polling intervals, a FibonacciSpan helper that hands out
 * start offsets, and five per-tenant worker classes built on the project's Thread base. Each
 * worker stores a FromWebService object in StartThread and registers its work, init and quit
 * methods with CreateAndStartThread, together with an initial delay, a repeat period and a log
 * file name. Each work pass passes the tenant's master database credentials, tenant ID, web
 * service URL and database name to Run. It also passes counters by ref, which HistoryString shows.
 * The tenant field must be set before StartThread, which reads tenant.databaseName to build the
 * thread name. Status text comes from the base class's waiting, waitStopTick and workStartTick
 * fields.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SolriVan.Shared;
using Sample;


namespace SolriVan.MailPopper
{
    /// <summary>
    /// Mutable static settings shared by the whole process. The interval values are in seconds.
    /// </summary>
    public static class RuntimeOptions
    {
        public static bool doMailPopping = true;
        public static bool spawnSeparateProcesses = true;

        /// <summary>
        /// MailboxGetAllThread multiplies this by 1000 in its field initializers, so a change
        /// affects only instances created afterwards.
        /// </summary>
        public static int threadIntervalSecondsMailbox = 60;
        public static int threadIntervalSecondsProcessRawMail = 30;
        public static int threadIntervalSecondsSmtpSend = 10;
        public static int threadIntervalSecondsMassMailing = 60;
        public static int threadIntervalSecondsAlerts = 60;
        public static int threadIntervalSecondsCampaigns = 300;

        public static GetMailbox.IDatabase poppedMessageCopy = null;
    }
}

namespace SolriVan.MailPopper.Service
{
    /// <summary>
    /// Produces a sequence of start values in the range 0 to maxValue-1 by repeatedly splitting
    /// ranges at Fibonacci sizes. After the first value, later values tend to land between values
    /// already returned. When every range has been used up, the sequence starts again from 0.
    /// </summary>
    public class FibonacciSpan
    {
        private int maxValue;
        private List<int> fibonacciNumbers = new List<int>();
        /// <summary>
        /// Holds the ranges still to be split. Span.CompareTo ranks larger sizes as smaller, so the
        /// order Remove returns them in follows span size.
        /// </summary>
        private Heap<Span> spans = new Heap<Span>();

        public FibonacciSpan(int maxValue)
        {
            // The clamp makes the initial span at least size 2, so the first NextStart call always
            // splits rather than taking the size-1 path.
            maxValue = Math.Max(maxValue, 2);
            this.maxValue = maxValue;

            // Calculate maxValue fibonacci series.
            fibonacciNumbers.Add(1);
            int a = 1;
            int b = 1;
            int n = 2;
            // For maxValue 10 this builds the list 1, 2, 3, 5, 8, 13. The list has a single 1,
            // unlike the classic series.
            while (true)
            {
                fibonacciNumbers.Add(n);
                // The value is added before this test, so the last entry is always greater than
                // maxValue. As a result, FindBiggestFibonacci meets an entry at least as large as
                // any span size up to maxValue.
                if (n > maxValue)
                {
                    break;
                }
                b = a;
                a = n;
                n = a + b;
            }

            // Add an initial span.
            CreateInitialSpan();
        }

        /// <summary>
        /// Creates one span covering 0 to maxValue-1 with usedStart false. It is used both at
        /// construction and to restart the cycle once the heap is empty.
        /// </summary>
        void CreateInitialSpan()
        {
            Span newSpan = new Span(0, maxValue);
            spans.Add(newSpan);
        }

        /// <summary>
        /// Takes the next span from the heap and splits it into a front part of the biggest
        /// Fibonacci size below its size plus a remainder, then pushes both parts back. It returns
        /// the front's start the first time; if the front start was already given out, it returns
        /// the remainder's start instead. For maxValue 10: (0,10) splits into (0,8) and (8,2), and
        /// the call returns 0. When (0,8) is taken later, it splits into (0,5) and (5,3), and the
        /// call returns 5.
        /// </summary>
        public int NextStart()
        {
            try
            {
                // The loop ends when Remove yields null. Spans that cannot give a value are
                // skipped here without being pushed back.
                for (Span span = spans.Remove(); span != null; span = spans.Remove())
                {
                    // If this span is size 1, one time only, return the start value.
                    if (span.size == 1)
                    {
                        // A size-1 span is never pushed back. Its single start is returned once if
                        // unused, otherwise the span is dropped.
                        if (span.usedStart == false)
                        {
                            return span.start;
                        }
                        continue;
                    }

                    // Add the restof this span ignoring the first fibonacci into smaller spans.
                    int fib = FindBiggestFibonacci(span.size);
                    // FindBiggestFibonacci returns a value below size, so the remainder size is at
                    // least 1. For example, size 3 gives fib 2 and the remainder (start+2, 1).
                    Span newSpan = new Span(span.start + fib, span.size - fib);
                    spans.Add(newSpan);

                    // Setup the current span for the remaining fibonacci.
                    span.size = fib;
                    // The front part keeps its usedStart flag, so its start is not handed out a
                    // second time.
                    spans.Add(span);

                    // Return the least fibonacci for the current span.
                    if (span.usedStart == true)
                    {
                        // The remainder is already in the heap, but it is held by reference, so
                        // this flag still applies to it. The heap order depends only on size.
                        newSpan.usedStart = true;
                        return newSpan.start;
                    }
                    span.usedStart = true;
                    return span.start;
                }

                // Reached once every span has been consumed. The cycle then restarts, so 0 is
                // returned again and the same sequence repeats.
                CreateInitialSpan();

                return NextStart();
            }
            catch
            {
                // Any exception while splitting results in 0 rather than an error.
                return 0;
            }
        }

        /// <summary>
        /// A half-open range [start, start+size).
        /// </summary>
        private class Span : IComparable<Span>
        {
            public int start;
            public int size;
            /// <summary>
            /// True once start has been returned; a size-1 span with this flag set is discarded.
            /// </summary>
            public bool usedStart;

            public Span(int start, int size)
            {
                this.start = start;
                this.size = size;
            }

            public int CompareTo(Span other)
            {
                // Sort descending.
                return -(this.size.CompareTo(other.size));
            }
        }

        /// <summary>
        /// Returns the largest list entry strictly below lessThanSize. For example: 10 gives 8, 8
        /// gives 5, 3 gives 2 and 2 gives 1. Sizes of 1 or less get 1, the starting value of last.
        /// </summary>
        int FindBiggestFibonacci(int lessThanSize)
        {
            int last = 1;

            foreach (int fib in this.fibonacciNumbers)
            {
                if (fib >= lessThanSize)
                {
                    return last;
                }
                last = fib;
            }

            return last;
        }
    }

    /// <summary>
    /// Periodically runs the tenant's alerts job and keeps a running count of alerts sent for
    /// display.
    /// </summary>
    public class AlertsThread : Thread
    {
        private static readonly string logFileName = "MailPopper.Service.AlertsThread.log";
        private static string nameStartThread;
        private static string nameAlertsThreadWorkFunc;

        /// <summary>
        /// The value is 30 seconds. It is read when StartThread passes it to CreateAndStartThread,
        /// so set it before that call.
        /// </summary>
        public int processingPeriodMilliseconds = 30000;

        // Object references.
        private Alerts.FromWebService alerts;

        /// <summary>
        /// Must be assigned before StartThread. Both the thread name and every Run call read from
        /// it.
        /// </summary>
        public MainThread.Tenant tenant;

        public int alertsSentCount;

        /// <summary>
        /// Cleared at the start of each pass, so a message left from an earlier pass is not logged
        /// again with a new failure.
        /// </summary>
        public string alertsErrorText;


        public AlertsThread() : base() { }

        /// <summary>
        /// Has no try block, so an exception such as an unset tenant propagates to the caller. The
        /// result of CreateAndStartThread is not returned.
        /// </summary>
        public void StartThread(Alerts.FromWebService alerts, int initialDelayMilliseconds, IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameStartThread);

            this.alerts = alerts;

            string name = String.Format("MailPopper.Service.AlertsThread: {0}", tenant.databaseName);
            CreateAndStartThread(AlertsThreadWorkFunc, AlertsThreadInitFunc, AlertsThreadQuitFunc, name, initialDelayMilliseconds, processingPeriodMilliseconds, logFileName, ierror, cx);
        }

        /// <summary>
        /// Init and quit report success without doing anything, so the base class goes straight to
        /// the work passes.
        /// </summary>
        private bool AlertsThreadInitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private bool AlertsThreadQuitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private bool AlertsThreadWorkFunc(IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameAlertsThreadWorkFunc);
            try
            {
                // Run the alerts.
                alertsErrorText = null;
                // alertsSentCount is passed by ref so Run can update the total that HistoryString
                // shows.
                if (!alerts.Run(tenant.master.master.serverName, tenant.master.master.masterDatabaseName, tenant.master.master.databaseUserName, tenant.master.master.databasePassword, tenant.tenantID, tenant.webServiceUrl, tenant.databaseName, ref alertsSentCount, ierror, cx))
                {
                    ierror.InternalError(cx, "Alerts failed.");
                    if (alertsErrorText != null)
                    {
                        ierror.InternalError(cx, "Alerts returned error:\r\n{0}", alertsErrorText);
                    }
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are reported through ierror, and the pass result is whatever
                // ExceptionError returns.
                return ierror.ExceptionError(cx, ex);
            }
        }

        /// <summary>
        /// While the base class is waiting, shows the time until waitStopTick. Otherwise it shows
        /// the time since the current pass began at workStartTick.
        /// </summary>
        public string StatusString()
        {
            try
            {
                int now = Time.TickCount();
                int waitRemaining = this.waitStopTick - now;
                if (this.waiting == true)
                {
                    return String.Format("Process alerts in {0}.", Time.DisplayTicks(waitRemaining));
                }

                return String.Format("Processing alerts now ({0} elapsed).", Time.DisplayTicks(now - this.workStartTick));
            }
            catch
            {
                // Any failure while formatting returns fixed text, so the display never throws.
                return "Unable to display.";
            }
        }

        public string HistoryString()
        {
            return String.Format("Alerts Sent: {0}", alertsSentCount);
        }

        /// <summary>
        /// The name carries the tenant's database name so that rows for different tenants can be
        /// told apart.
        /// </summary>
        public override void GetDisplay(out string name, out string status, out string history)
        {
            name = String.Format("{0}: Alerts", tenant.databaseName);
            history = HistoryString();
            status = StatusString();
        }
    }

    /// <summary>
    /// Periodically runs the tenant's campaign job and totals the messages it reports as generated
    /// or failed.
    /// </summary>
    public class CampaignsThread : Thread
    {
        private static readonly string logFileName = "MailPopper.Service.CampaignsThread.log";
        private static string nameStartThread;
        private static string nameCampaignsThreadWorkFunc;

        /// <summary>
        /// The value is 300000 ms, or five minutes. Change it before StartThread.
        /// </summary>
        public int mailingPeriodMilliseconds = 300000;

        // Object references.
        private Campaigns.FromWebService campaigns;

        public MainThread.Tenant tenant;

        public int messageCountSuccess;
        public int messageCountFailure;


        public CampaignsThread() : base() { }

        public void StartThread(Campaigns.FromWebService campaigns, int initialDelayMilliseconds, IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameStartThread);

            this.campaigns = campaigns;

            string name = String.Format("MailPopper.Service.CampaignsThread: {0}", tenant.databaseName);
            CreateAndStartThread(CampaignsThreadWorkFunc, CampaignsThreadInitFunc, CampaignsThreadQuitFunc, name, initialDelayMilliseconds, mailingPeriodMilliseconds, logFileName, ierror, cx);
        }

        private bool CampaignsThreadInitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private bool CampaignsThreadQuitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private bool CampaignsThreadWorkFunc(IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameCampaignsThreadWorkFunc);
            try
            {
                // Campaigns.
                if (!campaigns.Run(tenant.master.master.serverName, tenant.master.master.masterDatabaseName, tenant.master.master.databaseUserName, tenant.master.master.databasePassword, tenant.tenantID, tenant.webServiceUrl, tenant.databaseName, ref messageCountSuccess, ref messageCountFailure, ierror, cx))
                {
                    // Returns false without logging of its own; any detail has to come from Run
                    // through ierror.
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(cx, ex);
            }
        }

        public string StatusString()
        {
            try
            {
                int now = Time.TickCount();
                int waitRemaining = this.waitStopTick - now;
                if (this.waiting == true)
                {
                    return String.Format("Process campaigns in {0}.", Time.DisplayTicks(waitRemaining));
                }

                return String.Format("Processing campaigns now ({0} elapsed).", Time.DisplayTicks(now - this.workStartTick));
            }
            catch
            {
                return "Unable to display.";
            }
        }

        public string HistoryString()
        {
            return String.Format("Generated: {0} success, {1} failed.", messageCountSuccess, messageCountFailure);
        }

        public override void GetDisplay(out string name, out string status, out string history)
        {
            name = String.Format("{0}: Campaigns", tenant.databaseName);
            history = HistoryString();
            status = StatusString();
        }
    }

    /// <summary>
    /// Periodically retrieves mail for all of the tenant's mailboxes and keeps a count of messages
    /// retrieved.
    /// </summary>
    public class MailboxGetAllThread : Thread
    {
        private static readonly string logFileName = "MailPopper.Service.MailboxThread.log";
        private static string nameStartThread;
        private static string nameMailboxGetAllThreadWorkFunc;

        public class Parameters
        {
            /// <summary>
            /// Like the period below, this is taken from RuntimeOptions when the object is
            /// constructed. At the default of 60 it is 60000 ms.
            /// </summary>
            public int retryTimeMilliseconds = RuntimeOptions.threadIntervalSecondsMailbox * 1000;
        }

        /// <summary>
        /// Fixed at construction from RuntimeOptions.threadIntervalSecondsMailbox. The public field
        /// can still be overwritten before StartThread.
        /// </summary>
        public int mailingPeriodMilliseconds = RuntimeOptions.threadIntervalSecondsMailbox * 1000;

        // Object references.
        private MailboxGetAll.FromWebService mailboxGetAll;

        public MainThread.Tenant tenant;

        public int messageCount;

        public string mailboxGetAllErrorText;


        public MailboxGetAllThread() : base() { }

        /// <summary>
        /// Returns the result of CreateAndStartThread. An exception, for example from an unset
        /// tenant, becomes the result of ierror.ExceptionError.
        /// </summary>
        public bool StartThread(MailboxGetAll.FromWebService mailboxGetAll, int initialDelayMilliseconds, IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameStartThread);
            try
            {
                this.mailboxGetAll = mailboxGetAll;

                string name = String.Format("MailPopper.Service.MailboxGetAllThread: {0}", tenant.databaseName);
                if (!CreateAndStartThread(MailboxGetAllThreadWorkFunc, MailboxGetAllThreadInitFunc, MailboxGetAllThreadQuitFunc, name, initialDelayMilliseconds, mailingPeriodMilliseconds, logFileName, ierror, cx))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(cx, ex);
            }
        }

        private bool MailboxGetAllThreadInitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private bool MailboxGetAllThreadQuitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private bool MailboxGetAllThreadWorkFunc(IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameMailboxGetAllThreadWorkFunc);
            try
            {
                // Mailbox retrieval.
                mailboxGetAllErrorText = null;
                // messageCount is passed by ref so Run can update the retrieval total. A false
                // result is logged here, along with any error text that has been set.
                if (!mailboxGetAll.Run(tenant.master.master.serverName, tenant.master.master.masterDatabaseName, tenant.master.master.databaseUserName, tenant.master.master.databasePassword, tenant.tenantID, tenant.webServiceUrl, tenant.databaseName, ref messageCount, ierror, cx))
                {
                    ierror.InternalError(cx, "MailboxGetAll failed.");
                    if (mailboxGetAllErrorText != null)
                    {
                        ierror.InternalError(cx, "MailboxGetAll returned error:\r\n{0}", mailboxGetAllErrorText);
                    }
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(cx, ex);
            }
        }

        public string HistoryString()
        {
            // Text.Plural supplies the suffix that follows "message" for the current count.
            return String.Format("{0} message{1} retrieved.", messageCount, Text.Plural(messageCount));
        }

        public string StatusString()
        {
            try
            {
                int now = Time.TickCount();
                int waitRemaining = this.waitStopTick - now;
                if (this.waiting == true)
                {
                    return String.Format("Pop all mailboxes in {0}.", Time.DisplayTicks(waitRemaining));
                }

                return String.Format("Popping all mailboxes now ({0} elapsed).", Time.DisplayTicks(now - this.workStartTick));
            }
            catch
            {
                return "Unable to display.";
            }
        }

        public override void GetDisplay(out string name, out string status, out string history)
        {
            name = String.Format("{0}: All Mailboxes", tenant.databaseName);
            history = HistoryString();
            status = StatusString();
        }
    }

    /// <summary>
    /// Periodically runs the tenant's mass-mailing job and totals the messages generated
    /// successfully and those that failed.
    /// </summary>
    public class MassMailingThread : Thread
    {
        private static readonly string logFileName = "MailPopper.Service.MassMailingThread.log";
        private static string nameStartThread;
        private static string nameMassMailingThreadWorkFunc;

        /// <summary>
        /// The value is 10 seconds. It is passed to CreateAndStartThread as the repeat period.
        /// </summary>
        public int mailingPeriodMilliseconds = 10000;

        // Object references.
        private MassMailing.FromWebService massMailing;

        public MainThread.Tenant tenant;

        public int messageCountSuccess;
        public int messageCountFailure;


        public MassMailingThread() : base() { }

        public void StartThread(MassMailing.FromWebService massMailing, int initialDelayMilliseconds, IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameStartThread);
            this.massMailing = massMailing;

            string name = String.Format("MailPopper.Service.MassMailingThread: {0}", tenant.databaseName);
            CreateAndStartThread(MassMailingThreadWorkFunc, MassMailingThreadInitFunc, MassMailingThreadQuitFunc, name, initialDelayMilliseconds, mailingPeriodMilliseconds, logFileName, ierror, cx);
        }

        private bool MassMailingThreadInitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private bool MassMailingThreadQuitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private bool MassMailingThreadWorkFunc(IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameMassMailingThreadWorkFunc);
            try
            {
                // Mass mailing.
                if (!massMailing.Run(tenant.master.master.serverName, tenant.master.master.masterDatabaseName, tenant.master.master.databaseUserName, tenant.master.master.databasePassword, tenant.tenantID, tenant.webServiceUrl, tenant.databaseName, ref messageCountSuccess, ref messageCountFailure, ierror, cx))
                {
                    // Returns false without logging of its own, leaving any detail to Run through
                    // ierror.
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(cx, ex);
            }
        }

        public string StatusString()
        {
            try
            {
                int now = Time.TickCount();
                int waitRemaining = this.waitStopTick - now;
                if (this.waiting == true)
                {
                    return String.Format("Process mass mailings in {0}.", Time.DisplayTicks(waitRemaining));
                }

                return String.Format("Processing mass mailings now ({0} elapsed).", Time.DisplayTicks(now - this.workStartTick));
            }
            catch
            {
                return "Unable to display.";
            }
        }

        public string HistoryString()
        {
            return String.Format("Generated: {0} success, {1} failed.", messageCountSuccess, messageCountFailure);
        }

        public override void GetDisplay(out string name, out string status, out string history)
        {
            name = String.Format("{0}: Mass Mailing", tenant.databaseName);
            history = HistoryString();
            status = StatusString();
        }
    }

    /// <summary>
    /// Periodically sends the tenant's outgoing mail through the SMTP job and totals sends that
    /// succeeded and failed.
    /// </summary>
    public class SmtpThread : Thread
    {
        private static readonly string logFileName = "MailPopper.Service.SmtpSendThread.log";
        private static string nameStartThread;
        private static string nameSmtpSendThreadWorkFunc;

        /// <summary>
        /// The value is 10 seconds. Like the other periods, it is read only when StartThread runs.
        /// </summary>
        public int sendingPeriodMilliseconds = 10000;

        // Object references.
        private Smtp.FromWebService smtpSend;

        public MainThread.Tenant tenant;

        public int messageCountSuccess;
        public int messageCountFailure;


        public SmtpThread() : base() { }

        public void StartThread(Smtp.FromWebService smtpSend, int initialDelayMilliseconds, IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameStartThread);

            this.smtpSend = smtpSend;

            string name = String.Format("MailPopper.Service.SmtpSendThread: {0}", tenant.databaseName);
            CreateAndStartThread(SmtpSendThreadWorkFunc, SmtpSendThreadInitFunc, SmtpSendThreadQuitFunc, name, initialDelayMilliseconds, sendingPeriodMilliseconds, logFileName, ierror, cx);
        }

        private bool SmtpSendThreadInitFunc(IError ierror, Context caller)
        {
            return true;
        }

        private bool SmtpSendThreadQuitFunc(IError ierror, Context caller)
        {
            return true;
        }

        /// <summary>
        /// Both counters are passed by ref so Run can update the totals shown by HistoryString.
        /// </summary>
        private bool SmtpSendThreadWorkFunc(IError ierror, Context caller)
        {
            Context cx = new Context(caller, ref nameSmtpSendThreadWorkFunc);
            try
            {
                // SMTP sending.
                if (!smtpSend.Run(tenant.master.master.serverName, tenant.master.master.masterDatabaseName, tenant.master.master.databaseUserName, tenant.master.master.databasePassword, tenant.tenantID, tenant.webServiceUrl, tenant.databaseName, ref messageCountSuccess, ref messageCountFailure, ierror, cx))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return ierror.ExceptionError(cx, ex);
            }
        }

        public string StatusString()
        {
            try
            {
                int now = Time.TickCount();
                int waitRemaining = this.waitStopTick - now;
                if (this.waiting == true)
                {
                    return String.Format("Send outgoing messages in {0}.", Time.DisplayTicks(waitRemaining));
                }

                return String.Format("Sending messages now ({0} elapsed).", Time.DisplayTicks(now - this.workStartTick));
            }
            catch
            {
                return "Unable to display.";
            }
        }

        /// <summary>
        /// Shows the running totals of sends that succeeded and failed, as Run has left them in the
        /// two counters.
        /// </summary>
        public string HistoryString()
        {
            return String.Format("Sent: {0} success, {1} failed.", messageCountSuccess, messageCountFailure);
        }

        public override void GetDisplay(out string name, out string status, out string history)
        {
            name = String.Format("{0}: Smtp Out", tenant.databaseName);
            history = HistoryString();
            status = StatusString();
        }
    }
}
