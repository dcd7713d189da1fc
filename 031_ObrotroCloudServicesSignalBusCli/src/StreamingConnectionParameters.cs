/*
 * Extends the connection parameters with a stream session timeout and fills in defaults when
 * arguments are null. For example, passing null for both gives a two-minute session timeout and 30
 * seconds of reconnect jitter.
 */
using System;
using Obrotro.CloudServices.SignalBus.Client.Auth;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public sealed class StreamingConnectionParameters : ConnectionParameters
    {
        private static readonly TimeSpan DefaultStreamTimeout = TimeSpan.FromMinutes(2);
        private static readonly TimeSpan DefaultReconnectExtraJitter = TimeSpan.FromSeconds(30);

        public StreamingConnectionParameters(
            Uri connectionUri,
            IAuthentication authentication,
            string connectionNamespace,
            TimeSpan? sessionTimeout = null,
            TimeSpan? reconnectExtraJitter = null)
            : base(connectionUri, authentication, connectionNamespace, reconnectExtraJitter ?? DefaultReconnectExtraJitter)
        {
            SessionTimeout = sessionTimeout ?? DefaultStreamTimeout;
        }

        public TimeSpan SessionTimeout { get; }
    }
}
