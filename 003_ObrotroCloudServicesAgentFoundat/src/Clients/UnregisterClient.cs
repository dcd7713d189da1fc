/*
 * Sends the unregister request to the AgentWatchDog named-pipe endpoint through a WCF proxy built
 * once in the constructor. Unlike the registry and secret clients, it takes no log context, so no
 * transaction behaviour is attached to the endpoint.
 */
using System;
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public sealed class UnregisterClient : IUnregisterClient, IDisposable
    {
        private const string EndpointPath = "net.pipe://localhost/AgentWatchDog/Unregister";
        private readonly ChannelFactory<IUnregisterProvider> _channelFactory;
        private readonly IUnregisterProvider _unregisterProvider;

        public UnregisterClient()
        {
            _channelFactory = new ChannelFactory<IUnregisterProvider>(
                new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport),
                new EndpointAddress(EndpointPath));

            _unregisterProvider =
                _channelFactory.CreateChannel();
        }

        public CommunicationState CommunicationState => _channelFactory.State;

        public bool UnregisterConnector()
        {
            // The service contract demands an authenticated caller in BUILTIN\Administrators, so
            // this call fails for callers outside that group.
            return _unregisterProvider.UnregisterConnector();
        }

        public void Dispose()
        {
            _unregisterProvider.DisposeEx();
            if (_channelFactory != null
                && _channelFactory.State != CommunicationState.Closed)
            {
                try
                {
                    _channelFactory.Close();
                }
                catch (Exception)
                {
                    _channelFactory.Abort();
                }
            }
        }
    }
}
