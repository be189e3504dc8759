using SolriVan.Shared.iService.Objects;
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SolriVan.Shared.IPC
{
    public class Server
    {
        IChannel channel;

        #region CreateServerPort

        static string nameCreateServer;
        /// <summary>
        /// Make an *ERROR* if the type is already registered for this server infrastructure instance.
        /// Do not call this with the same "type" twice, even with different URLs - you will get an error but it is
        /// ignored by the Microsoft IPC Infrastructure.
        /// </summary>
        /// <param name="portName">i.e. "iService.Services"</param>
        public bool CreateServer(string portName, Type type, string uri, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameCreateServer);
            try
            {
                if (!RegisterServerPort(portName, ierror, context))
                    return false;

                RemotingConfiguration.RegisterWellKnownServiceType(type, uri, WellKnownObjectMode.Singleton);
                return true;
            }
            catch (Exception e)
            {
                ierror.ExceptionError(context, e);
                channel = null;
                return false;
            }
        }

        static string nameRegisterServerPort;
        bool RegisterServerPort(string portName, IError ierror, Context caller)
        {
            Context context = new Context(caller, ref nameRegisterServerPort);
            try
            {
                // If we already have the channel, get out.
                channel = ChannelServices.GetChannel(portName);
                if (channel != null)
                    return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }

            try
            {
                // Always specify the channel's name and port name.

                IDictionary properties = new Hashtable();
                properties["name"] = portName;
                properties["portName"] = portName;
                properties["exclusiveAddressUse"] = false;

                BinaryServerFormatterSinkProvider sink = new BinaryServerFormatterSinkProvider();

                // Mono has no IpcServerChannel constructor taking a security descriptor.
                if (Type.GetType("Mono.Runtime") != null)
                    channel = new IpcServerChannel(properties, sink);
                else
                    channel = CreateChannelWithAcl(properties, sink);
                ChannelServices.RegisterChannel(channel, false);
                return true;
            }
            catch (Exception e)
            {
                return ierror.ExceptionError(context, e);
            }
        }

        /// <summary>
        /// The channel, open to everyone. Kept in its own method, so that Mono, which lacks this
        /// constructor, never compiles it.
        /// </summary>
        static IChannel CreateChannelWithAcl(IDictionary properties, BinaryServerFormatterSinkProvider sink)
        {
                CommonSecurityDescriptor sd = new CommonSecurityDescriptor(false, false, "");
                sd.DiscretionaryAcl.AddAccess(
                            AccessControlType.Allow,
                            new SecurityIdentifier(
                                        WellKnownSidType.WorldSid,
                                        null),
                            0x0FFFFFFF,
                            InheritanceFlags.None,
                            PropagationFlags.None);

                return new IpcServerChannel(properties, sink, sd);
        }
        #endregion
    }
}
