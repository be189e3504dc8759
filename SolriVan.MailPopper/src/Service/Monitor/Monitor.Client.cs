/*
 * Connects to the service's monitor Proxy over IPC and forwards status requests to it. OpenClient
 * registers the Proxy type once, under the same service and object names the server uses, then
 * creates the proxy and pings it. Every status method turns any exception, including one from
 * calling before a proxy exists, into a fallback value.
 */
using SolriVan.Shared.IPC;

namespace SolriVan.MailPopper.Service.Monitor
{
    public class Client
    {
        private SolriVan.Shared.IPC.Client client = new SolriVan.Shared.IPC.Client();
        /// <summary>
        /// Registration happens only once, so a later retry of OpenClient skips it.
        /// </summary>
        private bool typeRegistered = false;
        private Proxy proxy = null;

        public bool IsConnected()
        {
            if (proxy == null)
                return false;
            try
            {
                // A ping that throws, for example because the service has stopped, counts as not
                // connected.
                proxy.Ping();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool OpenClient(SolriVan.Shared.IError ierror, SolriVan.Shared.Context caller)
        {
            SolriVan.Shared.Context context = new SolriVan.Shared.Context(caller, ref nameOpenClient);
            if (!typeRegistered)
            {
                if (!client.RegisterType(typeof(Proxy), "iService.MailPopper.Service", "Monitor", ierror, context))
                    return false;
                typeRegistered = true;
            }
            try
            {
                if (proxy == null)
                    proxy = new Proxy();
                proxy.Ping();
                return true;
            }
            catch
            {
                return false;
            }
        }
        private static string nameOpenClient = nameof(OpenClient);

        // Operating operations.
        public string GetMainThreadStatus()
        {
            try
            {
                return proxy.GetMainThreadStatus();
            }
            catch
            {
                // Also returned before OpenClient has created a proxy, since the call on null
                // throws inside the try.
                return "Unknown.";
            }
        }

        public int ThreadCount()
        {
            try
            {
                return proxy.ThreadCount();
            }
            catch { return 0; }
        }

        public bool GetThreadStatus(int threadNumber, out string threadName, out string status, out string history)
        {
            try
            {
                return proxy.GetThreadStatus(threadNumber, out threadName, out status, out history);
            }
            catch
            {
                // The out values must be set before returning, so a failed call reports empty
                // strings and false.
                threadName = "";
                status = "";
                history = "";
                return false;
            }
        }
    }
}
