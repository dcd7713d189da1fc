/*
 * Sends a signing key to the agent's Bootstrap service over a local named pipe. The constructor
 * builds a transport-secured channel factory, attaches a TransactionEndpointBehavior carrying the
 * log context, and opens one proxy that every SetSigningKey call then reuses. Dispose releases
 * that proxy first and only then closes the factory.
 */
using System;
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public sealed class BootstrapClient : IBootstrapClient
    {
        private const string EndpointPath = "net.pipe://localhost/AgentSystem/Bootstrap";
        private readonly ChannelFactory<IBootstrapProvider> _channelFactory;

        private readonly IBootstrapProvider _bootstrapProvider;

        public BootstrapClient(ILogContext logContext)
        {
            _channelFactory = new ChannelFactory<IBootstrapProvider>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport), new EndpointAddress(EndpointPath));
            _channelFactory.Endpoint.EndpointBehaviors.Add(new TransactionEndpointBehavior(logContext));
            _bootstrapProvider = _channelFactory.CreateChannel();
        }

        public void SetSigningKey(string signingKey)
        {
            // The proxy is called directly, with no wrapper around it, so any communication
            // exception from the pipe reaches the caller.
            _bootstrapProvider.SetSigningKey(signingKey);
        }

        public void Dispose()
        {
            _bootstrapProvider.DisposeEx();

            if (_channelFactory != null && _channelFactory.State != CommunicationState.Closed)
            {
                try
                {
                    _channelFactory.Close();
                }
                catch (Exception)
                {
                    // Close throws if the factory is faulted or cannot shut down cleanly. Abort
                    // then tears it down at once, so Dispose does not pass that exception on.
                    _channelFactory.Abort();
                }
            }
        }
    }
}
