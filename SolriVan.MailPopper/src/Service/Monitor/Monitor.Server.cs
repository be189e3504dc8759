/*
 * Publishes the monitor Proxy over IPC under the service name and "Monitor" object name that
 * Monitor.Client registers, and records the main thread so proxy calls can reach it.
 */
using SolriVan.MailPopper.Service;
using SolriVan.MailPopper.Service.Monitor;
using SolriVan.Shared;
using SolriVan.Shared.IPC;

namespace SolriVan.MailPopper.Service.Monitor
{
    public class Server
    {
        private static string nameSetupMonitorServer = nameof(SetupMonitorServer);
        private SolriVan.Shared.IPC.Server server = new SolriVan.Shared.IPC.Server();    // IPC server instance.
        public bool SetupMonitorServer(MainThread mainThread, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameSetupMonitorServer);
            // Set before the server exists, so even the first proxy call sees the instance.
            MainThread.instance = mainThread;
            if (!server.CreateServer("iService.MailPopper.Service", typeof(Proxy), "Monitor", ierror, context))
                return false;
            return true;
        }
    }
}
