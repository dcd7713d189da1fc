/*
 * Keeps one service registered with a local watchdog over a duplex WCF named-pipe channel by
 * sending registration, heartbeat and deregistration messages that carry the service name. The
 * constructor builds the channel factory, opens the first channel and prepares a 30-second
 * heartbeat executor. Connect starts that executor and Disconnect stops it. Every send goes
 * through InternalCall, which swaps the shared _messagingChannel for a new one after a
 * faulted-channel, pipe or endpoint-not-found error, so the next send uses a fresh channel.
 * Dispose shuts things down in order: heartbeat, deregistration, channel, then factory.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Messaging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public sealed class AgentMessagingClient : IAgentMessagingClient
    {
        private const string Uri = @"net.pipe://localhost/AgentWatchDog/Messaging";
        private readonly IChannelFactory<IMessaging> _messagingChannelFactory;
        /// <summary>
        /// Not readonly because CreateChannel replaces it after communication failures, and every
        /// send lambda reads it at call time.
        /// </summary>
        private IMessaging _messagingChannel;
        private readonly string _serviceName;
        private readonly PeriodicalTaskExecutor _periodicalHeartbeatExecutor;
        private readonly EndpointAddress _endpointAddress;
        private readonly CancellationToken _cancellation;
        private readonly ILogger _logger;

        public AgentMessagingClient(string serviceName, MessageNotifier messageNotifier, CancellationToken cancellation, IChannelFactory<IMessaging> channelFactory = null, ILogger logger = null)
        {
            _serviceName = serviceName;
            _logger = logger;

            // The callback object receives calls that the watchdog sends back over the duplex
            // channel and hands them to the given MessageNotifier.
            var serviceCallback = new ServiceCallBack(serviceName, messageNotifier, cancellation);
            var instanceContext = new InstanceContext(serviceCallback);
            // Sends may take up to 10 minutes and the receive timeout allows 120 minutes before
            // WCF gives up on the channel.
            var namedPipeBinding = new NetNamedPipeBinding
                                {
                                    SendTimeout = TimeSpan.FromMinutes(10),
                                    ReceiveTimeout = TimeSpan.FromMinutes(120),                                    
                               };

            _endpointAddress = new EndpointAddress(Uri);
            // An injected factory is used as it is, so the callback instance context above is only
            // wired in when the default duplex factory is built here.
            _messagingChannelFactory = channelFactory ?? new DuplexChannelFactory<IMessaging>(instanceContext, namedPipeBinding);
            _cancellation = cancellation;

            // Must come after _endpointAddress and _messagingChannelFactory are assigned, since
            // CreateChannel reads both.
            CreateChannel();

            // The executor is created stopped; nothing is sent until Connect starts it.
            _periodicalHeartbeatExecutor = new PeriodicalTaskExecutor(Heartbeat, TimeSpan.FromSeconds(30), cancellation);
        }

        /// <summary>
        /// Registration errors are logged, not thrown, and the finally block still starts
        /// heartbeats. If registration fails on a dead pipe, the channel has already been rebuilt
        /// and the first heartbeat 30 seconds later tries again on it.
        /// </summary>
        public async Task Connect() 
        {
            try 
            {
                  await InternalCall(() =>_messagingChannel.SendMessage(new AgentMessage { Type = AgentMessageType.Registration.ToString(),
                Payload = JsonConvert.SerializeObject(new RegistrationMessage {ServiceName = _serviceName}) })).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger?.Error($"Exception thrown during AgentMessagingClient Connect operation, {ex.GetBaseException()}");
            }
            finally
            {
                _periodicalHeartbeatExecutor.Start();               
            }
          
        }

        public async Task Disconnect()
        {
            try
            {
                // Stopped before deregistering so no heartbeat is sent for a service that has just
                // deregistered.
                _periodicalHeartbeatExecutor.Stop();

                await InternalCall(() => _messagingChannel.SendMessage(new AgentMessage
                 {
                     Type = AgentMessageType.Deregistration.ToString(), 
                     Payload = JsonConvert.SerializeObject(new DeregistrationMessage { ServiceName = _serviceName })
                 })).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger?.Error($"Exception thrown during AgentMessagingClient Disconnect operation, {ex.GetBaseException()}");
            }
        }


        private async Task Heartbeat(CancellationToken cancellation)
        {
            try
            {
                // The heartbeat payload reuses RegistrationMessage with the service name. Failures
                // are logged and swallowed, so nothing propagates back into the executor.
                await InternalCall(() => _messagingChannel.SendMessage(new AgentMessage
                {
                    Type = AgentMessageType.Heartbeat.ToString(),
                    Payload = JsonConvert.SerializeObject(new RegistrationMessage { ServiceName = _serviceName })
                })).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger?.Error($"Exception thrown during AgentMessagingClient Heartbeat operation, {ex.GetBaseException()}");
            }
        }

        /// <summary>
        /// The channel is rebuilt only for these three exception types, and the exception is still
        /// rethrown so callers log it. Any other exception propagates without touching the channel.
        /// </summary>
        private async Task InternalCall(Func<Task> action)
        {
            try
            {
                await action().ConfigureAwait(false);
            }
            catch (CommunicationObjectFaultedException) // service is in the Faulted state.                                                

            {
                CreateChannel();
                throw;
            }
            catch  (System.IO.PipeException)
            {
                CreateChannel();
                throw;
            }
            catch (EndpointNotFoundException)
            {
                CreateChannel();
                throw;
            }
        }

        private void CreateChannel()
        { 
            // The old channel is released before its replacement is created.
            _messagingChannel.DisposeEx();
            _messagingChannel = _messagingChannelFactory.CreateChannel(_endpointAddress);
        }

        public void Dispose()
        {
            try
            {
                _periodicalHeartbeatExecutor.Dispose();
                // Waits for deregistration, but only until the cancellation token fires; any
                // exception from the wait, including cancellation, is swallowed so the channel and
                // factory below are still released.
                Disconnect().Wait(_cancellation);
            }
            catch (Exception)
            {
            }

            _messagingChannel.DisposeEx();
            
            // Close can throw on a faulted factory, and Abort then tears it down without a
            // graceful close.
            if(_messagingChannelFactory !=null && _messagingChannelFactory.State != CommunicationState.Closed)
            {
                try
                {
                    _messagingChannelFactory.Close();
                }
             
                catch (Exception)
                {
                    _messagingChannelFactory.Abort();
                }
            }

        }

    }

}
