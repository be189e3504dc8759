/*
 * Answers monitor requests inside the service process: as a MarshalByRefObject its methods run
 * where MainThread lives and read its static status and instance directly. Before the instance is
 * set, ThreadCount gives 0 and GetThreadStatus gives false with empty strings.
 */
using System;

using SolriVan.MailPopper.Service.Monitor;

namespace SolriVan.MailPopper.Service.Monitor
{
    public class Proxy : MarshalByRefObject
    {
        // Test the connection from the client.
        public bool Ping()
        {
            return true;
        }

        public string GetMainThreadStatus()
        {
            return MainThread.mainThreadStatus;
        }

        public int ThreadCount()
        {
            if (MainThread.instance == null)
                return 0;
            return MainThread.instance.ThreadCount();
        }

        public bool GetThreadStatus(int threadNumber, out string threadName, out string status, out string history)
        {
            threadName = "";
            status = "";
            history = "";
            if (MainThread.instance == null)
                return false;
            try
            {
                // The index runs across all tenants' workers; out of range gives null and a false
                // result.
                Thread thr = MainThread.instance.GetThread(threadNumber);
                if (thr != null)
                {
                    thr.GetDisplay(out threadName, out status, out history);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
