using System;
using System.ServiceProcess;
using System.Threading;

using SolriVan.Shared;

namespace SolriVan.MailPopper.Service
{
    /// <summary>
    /// Entry point. Without -console it runs as the service "iService.MailPopper" (on Linux under
    /// mono-service). With -console it runs the same threads in the foreground until Ctrl+C or the
    /// end of standard input. -dir path sets the working directory, which holds
    /// iService.MailPopper.config and the logs, instead of the registry's InstallPath.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool console = false;
            string workingDir = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-console")
                    console = true;
                else if (args[i] == "-dir" && i + 1 < args.Length)
                    workingDir = args[++i];
            }

            MailPopperService service = new MailPopperService(workingDir);
            if (!console)
            {
                ServiceBase.Run(service);
                return 0;
            }

            if (!service.Start())
            {
                Console.Error.WriteLine(service.report.Display());
                return 1;
            }
            Console.WriteLine("iService.MailPopper is running. Press Ctrl+C or close standard input to stop.");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            System.Threading.Thread input = new System.Threading.Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); });
            input.IsBackground = true;
            input.Start();
            stop.WaitOne();
            service.Quit();
            return 0;
        }
    }

    public class MailPopperService : ServiceBase
    {
        private static readonly string logFileName = "MailPopper.Service.log";
        private string workingDir;
        private MainThread mainThread = null;
        public Report report = null;

        public MailPopperService(string workingDir)
        {
            ServiceName = "iService.MailPopper";
            this.workingDir = workingDir;
        }

        private static string nameStart = nameof(Start);
        /// <summary>
        /// Sets the working directory and starts the main thread with the monitor server. Errors
        /// are kept in report.
        /// </summary>
        public bool Start()
        {
            Context context = new Context(null, ref nameStart);
            report = Report.CreateReport(context);
            IError ierror = new UserErrorImpl(report);
            try
            {
                if (!SolriVan.Shared.iService.Install.Directory.SetWorking(workingDir, ierror, context))
                    return false;
                return MainThread.CreateMainThread(
                    new ProcessRawMail.FromWebService()
                    , new Alerts.FromWebService()
                    , new Smtp.FromWebService()
                    , new MassMailing.FromWebService()
                    , new Campaigns.FromWebService()
                    , new MailboxGetAll.FromWebService()
                    , ref mainThread
                    , ierror, context);
            }
            catch (Exception e) { return ierror.ExceptionError(context, e); }
        }

        /// <summary>
        /// Asks the main thread to stop; it stops the tenant threads on its way out.
        /// </summary>
        public void Quit()
        {
            if (mainThread != null)
                mainThread.Quit();
        }

        protected override void OnStart(string[] args)
        {
            if (!Start())
            {
                Log.LogToFile(report, logFileName);
                throw new InvalidOperationException("iService.MailPopper failed to start, see " + logFileName + ".");
            }
        }

        protected override void OnStop()
        {
            Quit();
        }
    }
}
