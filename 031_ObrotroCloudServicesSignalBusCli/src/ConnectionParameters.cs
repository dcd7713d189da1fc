/*
 * Holds the settings needed to open a connection: the endpoint address, an authentication object,
 * a namespace and extra reconnect jitter. All are fixed at construction. The multiplexing variant
 * adds a geo and a subscriber id.
 */
using Obrotro.CloudServices.SignalBus.Client.Auth;
using System;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public class ConnectionParameters
    {
        public ConnectionParameters(
            Uri connectionUri,
            IAuthentication authentication,
            string connectionNamespace,
            TimeSpan reconnectExtraJitter)
        {
            Address = connectionUri;
            Namespace = connectionNamespace;
            Authentication = authentication;
            ReconnectExtraJitter = reconnectExtraJitter;
        }

        public Uri Address { get; }
        public string Namespace { get; }
        public IAuthentication Authentication { get; }
        public TimeSpan ReconnectExtraJitter { get; }
    }

    public class MultiplexingConnectionParameters : ConnectionParameters
    {
        public MultiplexingConnectionParameters(
            Uri connectionUri,
            IAuthentication authentication,
            TimeSpan reconnectExtraJitter,
            string geo,
            string subscriberId) : base(connectionUri, authentication, string.Empty, reconnectExtraJitter)
        {
            Geo = geo;
            SubscriberId = subscriberId;
        }

        public string SubscriberId { get; }
        public string Geo { get; }
    }
}
