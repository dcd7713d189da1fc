/*
 * Forwards connectivity check requests over a local named pipe to a service that exposes the same
 * provider contract. The constructor builds one channel factory and one channel, and both calls
 * share them. Failures raised when a call starts are rethrown as the library's own exception type.
 * Disposal closes the factory and falls back to aborting it.
 */
using Obrotro.CloudServices.ConnectivityCheck.Contracts.Models;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ConnectivityCheck.Contracts
{
    public class RemoteConnectivityCheckClient : IConnectivityCheckClient, IConnectivityCheckProvider, IDisposable
    {
        /// <summary>
        /// A net.pipe address on localhost reaches only services on this machine.
        /// </summary>
        const string EndpointPath = "net.pipe://localhost/AgentWatchDog/ConnectivityCheck";

        private readonly ChannelFactory<IConnectivityCheckProvider> _channelFactory;
        private readonly IConnectivityCheckProvider _provider;

        public RemoteConnectivityCheckClient()
        {
            // Send and receive each wait up to ten minutes before timing out.
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport)
            {
                SendTimeout = TimeSpan.FromMinutes(10),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
            };

            _channelFactory = new ChannelFactory<IConnectivityCheckProvider>(binding, new EndpointAddress(EndpointPath));
            _provider = _channelFactory.CreateChannel();
        }

        public Task<List<ConnectivityCheckResultModel>> Check(CreateConnectivityCheckModel model)
        {
            // Only exceptions thrown while starting the call are wrapped; a fault inside the
            // returned task is not, since the task is returned without being awaited.
            try
            {
                return _provider.Check(model);
            }
            catch (Exception e)
            {
                throw new RemoteConnectivityCheckException(e.Message, e);
            }
        }

        public Task<bool> AreProvidersReady()
        {
            try
            {
                return _provider.AreProvidersReady();
            }
            catch (Exception e)
            {
                throw new RemoteConnectivityCheckException(e.Message, e);
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (_channelFactory != null && _channelFactory.State != CommunicationState.Closed)
            {
                try
                {
                    _channelFactory.Close();
                }
                catch (Exception)
                {
                    // In WCF, Close throws on a faulted factory, so Abort still releases it.
                    _channelFactory.Abort();
                }
            }
        }
    }
}
