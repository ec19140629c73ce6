/*
 * Sets up and tears down an IPC remoting endpoint. RegisterRemotingChannel builds a channel with
 * binary formatters, registers it and publishes one singleton service at the given URI. It returns
 * the channel so the caller can later pass it to UnRegisterRemotingChannel, and
 * IsRemotingChannelRegistered lets the caller check a name beforehand.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Collections;
using SyteVia.Common.Security;

namespace SyteVia.Common
{
    /// <summary>
    /// Performs remoting operations, such as creating/registering and destroying/unregistering ipc channels
    /// </summary>
    public static class RemotingUtility
    {
        public static bool IsRemotingChannelRegistered(string name)
        {
            if (ChannelServices.GetChannel(name) == null)
                return false;

            return true;
        }

        public static IpcChannel RegisterRemotingChannel(string name, string portName, string remotingObjectUri, Type serviceType)
        {
            var serverProvider = new BinaryServerFormatterSinkProvider();
            var clientProvider = new BinaryClientFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Low;

            var properties = new Hashtable();
            properties["name"] = name;
            properties["portName"] = portName;
            properties["exclusiveAddressUse"] = false;

            var sid = String.Empty;
            try
            {
                SidTranslator.GetSid("Everyone");
                // If resolving the name "Everyone" throws, the authorized group name is taken from
                // the well-known world SID instead, so the group is set either way.
                properties["authorizedGroup"] = "Everyone";
            }
            catch
            {
                properties["authorizedGroup"] = SidTranslator.GetName(System.Security.Principal.WellKnownSidType.WorldSid);
            }

            var channel = new IpcChannel(properties, clientProvider, serverProvider);
            ChannelServices.RegisterChannel(channel, false);

            // In singleton mode one server instance answers every client call at this URI.
            RemotingConfiguration.RegisterWellKnownServiceType(serviceType, remotingObjectUri, WellKnownObjectMode.Singleton);

            return channel;
        }

        public static void UnRegisterRemotingChannel(IpcChannel channel)
        {
            if (channel == null)
                return;

            // Each step catches its own errors, so a failure to stop listening does not prevent
            // unregistering.
            try
            {
                channel.StopListening(null);
            }
            catch { }

            try
            {
                ChannelServices.UnregisterChannel(channel);
            }
            catch { }
        }
    }
}
