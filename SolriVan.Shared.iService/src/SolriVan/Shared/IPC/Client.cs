using SolriVan.Shared.iService.Objects;
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace SolriVan.Shared.IPC
{
    public class Client
    {
        /// <summary>
        /// Static, so every Client instance shares this value; it is passed by ref to each Context
        /// built here.
        /// </summary>
        static string nameRegisterType;
        /// <summary>
        /// Make an *ERROR* if the type is already registered for this client infrastructure instance.
        /// Do not call this with the same "type" twice, even with different URLs - you will get an error but it is
        /// ignored by the Microsoft IPC Infrastructure.
        /// </summary>
        /// <param name="serverChannel">i.e. "iService.Services"</param>
        /// <param name="uri">i.e. "iServiceSession"</param>
        public bool RegisterType(Type type, string serverChannel, string uri, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRegisterType);
            try
            {
                string sessionUrl= string.Format("ipc://{0}/{1}", serverChannel, uri);
                RemotingConfiguration.RegisterWellKnownClientType(type, sessionUrl);
                return true;
            }
            catch (Exception e)
            {
                // Failures go to ierror, and its return value is passed back rather than a fixed
                // false.
                return ierror.ExceptionError(context, e);
            }
        }
    }
}
