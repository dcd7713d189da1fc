/*
 * Fetches the signing key from the secret service over a local named-pipe WCF channel. The factory
 * and proxy are created once in the constructor, with the log context attached as an endpoint
 * behaviour before the channel is created. SecretClientFactory builds a new client on each call.
 * Unlike RegistryClient, the binding keeps its default timeouts.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public sealed class SecretClient : ISecretClient, IDisposable
    {
        const string EndpointPath = "net.pipe://localhost/AgentSystem/Secret";
        readonly ChannelFactory<ISecretProvider> _channelFactory;
        readonly ISecretProvider _secretProvider;

        public SecretClient(ILogContext logContext)
        {
            _channelFactory = new ChannelFactory<ISecretProvider>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport), new EndpointAddress(EndpointPath));
            _channelFactory.Endpoint.EndpointBehaviors.Add(new TransactionEndpointBehavior(logContext));
            _secretProvider = _channelFactory.CreateChannel();
        }

        public CommunicationState CommunicationState => _channelFactory.State;

        public string GetSigningKey()
        {
            // Exceptions from the remote call are not caught here and reach the caller.
            return _secretProvider.GetSigningKey();
        }

        /// <summary>
        /// Disposes the proxy, then closes the factory, falling back to Abort if Close throws.
        /// </summary>
        public void Dispose()
        {
            _secretProvider.DisposeEx();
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

    public sealed class SecretClientFactory : ISecretClientFactory
    {
        public ISecretClient CreateSecretClient(ILogContext logContext)
        {
            return new SecretClient(logContext);
        }
    }
}
