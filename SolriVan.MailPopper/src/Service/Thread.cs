/*
 * Base class for the service's periodic worker threads. CreateAndStartThread stores init, work and
 * quit callbacks and starts an OS thread that runs init once, waits the initial delay, then calls
 * work once per period until Quit, and finally runs quit. The object passes itself as the IError
 * to every callback, so their errors collect in its own report, which is written to the log file
 * and cleared after init and after each iteration. Subclasses supply only GetDisplay for the
 * monitor.
 */
using System;
using System.Threading;

using SolriVan.Shared;
using Sample;

namespace SolriVan.MailPopper.Service
{
    public abstract class Thread : IError
    {
        private System.Threading.Thread thread = null;
        /// <summary>
        /// Set by Quit from another thread and checked between iterations.
        /// </summary>
        private bool quit = false;
        public Report threadErrors = null;
        public string userErrorMessage = null;		// Current user error, for example, while loading settings.
        private Context threadStarterContext = null;

        private string errorLogFileName = null;
        public delegate bool ThreadCallbackFunc(IError ierror, Context caller);
        private ThreadCallbackFunc doWorkFunc = null;
        private ThreadCallbackFunc doInitFunc = null;
        private ThreadCallbackFunc doQuitFunc = null;
        /// <summary>
        /// Auto-reset: a Set from Quit releases one wait and then clears itself, and a Set made
        /// before a wait still makes that wait return at once.
        /// </summary>
        private readonly EventWaitHandle waitEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
        private int iterationPeriodMilliseconds;
        /// <summary>
        /// These record where the loop is, so subclasses can show it in GetDisplay.
        /// </summary>
        protected bool waiting = false;
        protected int waitStopTick = 0;
        protected int workStartTick = 0;

        public abstract void GetDisplay(out string name, out string status, out string history);

        public Thread()
        {
        }

        public bool CreateAndStartThread
            (
                ThreadCallbackFunc workFunc
                , ThreadCallbackFunc initFunc
                , ThreadCallbackFunc quitFunc
                , string threadName
                , int initialDelayMilliseconds
                , int iterationPeriodMilliseconds
                , string errorLogFileName
                , IError ierror, Context caller
            )
        {
            Context context = new Context(caller, ref nameCreateAndStartThread);
            try
            {
                doWorkFunc = workFunc;
                doInitFunc = initFunc;
                doQuitFunc = quitFunc;
                this.errorLogFileName = errorLogFileName;
                this.iterationPeriodMilliseconds = iterationPeriodMilliseconds;
                // The report must exist before the thread starts, since every callback error is
                // written into it.
                threadErrors = Report.CreateReport(caller.GetRoot());
                threadStarterContext = context;

                thread = new System.Threading.Thread(ThreadProc);
                thread.Name = threadName;
                // The delay travels as the boxed start argument and is unboxed in ThreadProc.
                thread.Start(initialDelayMilliseconds);
                return true;
            }
            catch(Exception e) { return ierror.ExceptionError(context, e); }
        }
        static string nameCreateAndStartThread = nameof(CreateAndStartThread);


        // This entry function from ManagedThread.ThreadStart has no containing context.
        private void ThreadProc(object initialDelayMillisecondsObject)
        {
            // The starter's context is kept so errors on the new thread still chain back to
            // whoever created it.
            Context context = new Context(threadStarterContext, ref nameThreadProc);

            try
            {
                ThreadMain((int)initialDelayMillisecondsObject, this, context);
            }
            catch(Exception e)
            {
                threadErrors.Error(context, e, "Exception in ThreadMain");
            }

            // The quit callback runs whether ThreadMain ended normally, after init failed or after
            // an exception.
            try
            { doQuitFunc(this, context); }
            catch (Exception e)
            {
                threadErrors.Error(context, e, "Exception while running Quit function");
            }

            if (errorLogFileName != null && threadErrors.HasError())
            {
                threadErrors.Trace(context, "Thread name: {0}", thread.Name);
                Log.LogToFile(threadErrors, errorLogFileName);
                threadErrors.ClearMessages();
            }

            // Clearing the field is what makes Running return false.
            thread = null;
        }
        static string nameThreadProc = nameof(ThreadProc);

        private void ThreadMain(int initialDelayMilliseconds, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameThreadMain);

            // Do init.
            try
            {
                // A false result or an exception from init skips the loop entirely; ThreadProc
                // still runs the quit callback.
                if (!doInitFunc(ierror, context))
                    return;
            }
            catch (Exception e)
            {
                ierror.ExceptionError(context, e);
                return;
            }
            if (errorLogFileName != null && threadErrors.HasError())
            {
                threadErrors.Trace(context, "Thread name: {0}", thread.Name);
                Log.LogToFile(threadErrors, errorLogFileName);
                threadErrors.ClearMessages();
                ClearUserError();
            }

            int waitMilliseconds = initialDelayMilliseconds;

            // Now loop until signaled to stop.
            waiting = true;
            waitStopTick = Time.TickCount() + waitMilliseconds;
            // A Quit during this first wait wakes the thread and the loop body never runs.
            waitEvent.WaitOne(waitMilliseconds, false);
            while (!quit)
            {
                // Process messages.
                waiting = false;
                workStartTick = Time.TickCount();
                try
                {
                    // The result is ignored; failures show only through errors the callback
                    // reported.
                    doWorkFunc(ierror, context);
                }
                catch (Exception ex)
                {
                    ierror.ExceptionError(context, ex);
                    ierror.InternalError(context, "Exception doing thread iteration work");
                }
                if (errorLogFileName != null && threadErrors.HasError())
                {
                    threadErrors.Trace(context, "Thread name: {0}", thread.Name);
                    Log.LogToFile(threadErrors, errorLogFileName);
                    threadErrors.ClearMessages();
                    ClearUserError();
                }

                // Checked again so a Quit during work ends the loop without a final wait.
                if (quit)
                    break;

                int workEnd = Time.TickCount();
                // Time left in the period, counted from when work started: with a 1000 ms period,
                // work from tick 5000 to 5300 leaves a 700 ms wait, while work longer than the
                // period leaves zero or less and the next iteration starts at once.
                int workMilliseconds = workStartTick + iterationPeriodMilliseconds - workEnd;
                if (workMilliseconds > 0)
                {
                    waiting = true;
                    waitStopTick = workEnd + workMilliseconds;
                    waitEvent.WaitOne(workMilliseconds, false);
                }
            }
        }
        private static string nameThreadMain = nameof(ThreadMain);

        public void Quit()
        {
            quit = true;
            // Wakes a waiting loop at once instead of letting it sleep out the period.
            waitEvent.Set();
        }

        public bool Running()
        {
            return thread != null;
        }

        public bool UserError(Context context, string messageFormat, params object[] messageParams)
        {
            // If formatting throws, such as for a format string that does not fit its arguments,
            // the raw format is kept; the method always returns true.
            try { userErrorMessage = string.Format(messageFormat, messageParams); }
            catch { userErrorMessage = messageFormat; }
            return true;
        }

        public bool HaveUserError()
        {
            return userErrorMessage != null;
        }

        public void ClearUserError()
        {
            userErrorMessage = null;
        }

        public bool HaveDeadlockError()
        {
            return threadErrors.isDeadlockError;
        }

        // These error functions alert the thread itself.
        //		Some error handlers call other error-handlers.
        //		A few want to keep their behavior private from the object.
        public bool InternalError(Context context, string messageFormat, params object[] messageParams)
        {
            return threadErrors.Error(context, messageFormat, messageParams);
        }

        // These error functions alert the thread itself.
        //		Some error handlers call other error-handlers.
        //		A few want to keep their behavior private from the object.
        public bool ExceptionError(Context context, Exception e)
        {
            return threadErrors.Error(context, e);
        }

        // Trace what is happening in the thread.
        public void Trace(Context context, string messageFormat, params object[] messageParams)
        {
            threadErrors.Trace(context, messageFormat, messageParams);
        }
    }
}
