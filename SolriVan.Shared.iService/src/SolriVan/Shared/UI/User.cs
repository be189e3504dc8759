using SolriVan.Shared.iService.Objects;
using System;
using System.Windows.Forms;
using Form = System.Windows.Forms.Form;

namespace SolriVan.Shared.UI
{
    public interface IUserInterface
    {
        /// <summary>
        /// Call this just before you become the UI state that previously had IsResponding==false.
        /// </summary>
        void RespondingToUser();
        /// <summary>
        /// When false, user is allowed to cause UI events; when true, we are already responding to a UI event.
        /// This does not mean a Thread is runner; it means an Event Worker is running.
        /// </summary>
        bool IsResponding();
        /// <summary>
        /// Call this after you enter the UI mode in which you are waiting again for user events, i.e. after switching
        /// back to the normal ready for user mode.
        /// </summary>
        void DoneResponding();

        /// <summary>
        /// Should be called ONLY by UILock.
        /// Returns the object which manages where the user interface errors come from.
        /// This can frequently be an account of errors that occur in worker threads or Commands.
        /// Return null if you don't support it.
        /// </summary>
        IError GetErrors();

        /// <summary>
        /// Should be called ONLY by UILock.
        /// Called AFTER the defined workerFunc returns from a UI event, to give the user interface a chance to clean
        /// up its efforts.
        /// </summary>
        void DumpError();
    }

    public class UserInterfaceForm : Form, IUserInterface
    {
        private bool respondingToUserInteraction;

        public void RespondingToUser()
        {
            respondingToUserInteraction = true;
        }
        public virtual bool IsResponding()
        {
            return respondingToUserInteraction;
        }
        public void DoneResponding()
        {
            respondingToUserInteraction = false;
        }
        public virtual IError GetErrors()
        {
            return null;
        }
        public virtual void DumpError()
        {
            // Do nothing
        }
    }

    /// <summary>
    /// Within a UI event handling function, this is exactly how to use this class:
    /// 
    ///UILock.DoEventWorker<EventArgs>(this, ButtonSave_WorkerFunc, sender, e, this, null);
    ///
    ///public bool ButtonSave_WorkerFunc(
    ///    object sender,
    ///    EventArgs args,
    ///    IError ierror,
    ///    Context caller)
    ///{
    ///    Context context = new Context(caller, ref nameButtonSave_WorkerFunc);
    ///
    ///    Nothing to do here.
    ///
    /// }
    /// </summary>
    public class UILock : IDisposable
    {
        public delegate bool EventWorkerFunc<T>(object sender, T args, IError ierror, Context context);
        public delegate bool PostUIEventHandler(object sender, EventArgs args, IError ierror, Context caller);

        IUserInterface lockedUI;

        #region Common

        /// <summary>
        /// Do not call directly - called by DoEventWorker
        /// </summary>
        public UILock(IUserInterface ui)
        {
            lockedUI = ui;
            ui.RespondingToUser();
        }

        /// <summary>
        /// Called automatically upon exiting a using(){} statement in DoEventWorker().
        /// </summary>
        public void Dispose()
        {
            // Unlock the user interface.
            lockedUI.DoneResponding();
        }

        public static void DoEventWorker<T>(
            IUserInterface ui, 
            EventWorkerFunc<T> workerFunc,
            object sender,
            T args,
            IError ierror, 
            Context context)
        {
            if (ui.IsResponding())
                return;

            using (UILock uiLock = new UILock(ui))
            {
                // Do it.
                try
                {
                    workerFunc(sender, args, ierror, context);
                }
                catch (Exception e)
                {
                    ierror.ExceptionError(context, e);
                }

                // Show any odd cases.
                ui.DumpError();
            }
        }

        /// <summary>
        /// With DoEventWorkerNoLock, the worker runs even if the user interface is already responding.
        /// </summary>
        public static void DoEventWorkerNoLock<T>(
            IUserInterface ui, 
            EventWorkerFunc<T> workerFunc,
            object sender,
            T args,
            IError ierror, 
            Context context)
        {
            using (UILock uiLock = new UILock(ui))
            {
                // Do it.
                try
                {
                    workerFunc(sender, args, ierror, context);
                }
                catch (Exception e)
                {
                    ierror.ExceptionError(context, e);
                }

                // Show any odd cases.
                ui.DumpError();
            }
        }
        #endregion
    }
}
