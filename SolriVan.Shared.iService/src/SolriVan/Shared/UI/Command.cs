/*
 * Runs a user-supplied worker on a background thread as a GUI command and serves as that worker's
 * IError. Each run collects errors into a fresh Report. User errors only set a message, which is
 * shown on the status label. A worker that returns false, or throws, opens an ErrorBox on the
 * owner's control with that run's report.
 */
using SolriVan.Shared.iService.Objects;
using Sample.GUI;
using System;
using System.Threading;
using System.Windows.Forms;

namespace SolriVan.Shared.UI
{
    /// <summary>
    /// A Command is a GUI component that has a thread of execution (i.e. when invoked, it runs the callback you 
    /// provide in a background thread) and it may be displayed in response to events (owner).
    /// </summary>
    public class Command : Sample.GUI.Command, IError
    {
        #region Types

        /// <returns>false means stop working (failed) else true</returns>
        public delegate bool WorkerFunc(IError ierror, Context caller);
        /// <summary>
        /// Signature used to hand ShowError to Invoke.Go together with the report and owner.
        /// </summary>
        private delegate void ShowErrorFunc(Report error, ICommandUI owner);

        #endregion

        private WorkerFunc workerFunc;
        private Context caller;
        public string userErrorMessage; // = null, or user error message to show to user 
        private Report error;
        public IStatusLabel statusLabel;

        public Command(WorkerFunc workerFunc, ICommandUI owner, IStatusLabel statusLabel, Context caller)
        {
            this.workerFunc = workerFunc;
            this.caller = caller;
            this.statusLabel = statusLabel;
            this.owner = owner;
            commandFunc = new ThreadStart(CommandMain);
            // The worker method's signature text serves as the thread name.
            threadName = workerFunc.Method.ToString();
            // Created here so the IError members have a Report before the first run.
            error = Report.CreateReport(caller);
        }

        private void CommandMain()
        {
            // A new Report per run keeps earlier runs' messages out, and the local holds this
            // run's report for the error box and the clearing below.
            var label = error = Report.CreateReport(caller);

            var result = false;
            try
            {
                result = workerFunc(this, caller);
            }
            catch (Exception e)
            {
                // An exception leaves result false, so it is reported in the error box.
                ExceptionError(caller, e);
            }

            if (HaveUserError() && statusLabel != null)
                statusLabel.Failure(userErrorMessage);

            if (result == false)
                Invoke.Go(owner.Control, new ShowErrorFunc(ShowError), new object[] { label, owner });

            // Resets this run's messages and user error so the next run starts empty.
            label.ClearMessages();
            userErrorMessage = null;
        }

        void ShowError(Report error, ICommandUI owner)
        {
            ErrorBox errorBox = new ErrorBox(error);
            errorBox.Show(owner.Control);
        }

        #region IError members

        public bool UserError(Context context, string messageFormat, params object[] messageParams)
        {
            try
            {
                userErrorMessage = string.Format(messageFormat, messageParams);
            }
            catch
            {
                userErrorMessage = messageFormat;
            }
            // Returns true, so a user error does not count as failure and opens no error box
            // unless the worker itself returns false.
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
            return error.isDeadlockError;
        }

        public bool InternalError(Context context, string messageFormat, params object[] messageParams)
        {
            return error.Error(context, messageFormat, messageParams);
        }

        public bool ExceptionError(Context context, Exception e)
        {
            return error.Error(context, e);
        }

        public void Trace(Context context, string messageFormat, params object[] messageParams)
        {
            error.Trace(context, messageFormat, messageParams);
        }

        #endregion
    }
}
