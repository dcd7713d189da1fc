/*
 * Hosts the watchdog's endpoint on the SignalBus messaging layer. The constructor builds a kernel
 * subscribed to one topic for this edge server and authenticated with the customer, service and
 * edge server identity. The kernel is given a factory that opens connections whose incoming
 * messages go to OnReceivedAsync. Each payload is decoded from UTF-8 JSON into a contract message
 * and handed to the agent service with its transaction ID; the reply, or an ERROR/FAULT message,
 * is encoded back. HostEndpointAsync waits briefly for a messaging address and then starts the
 * kernel; CloseEndpoint stops it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Contracts;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Galnozo;
using Obrotro.CloudServices.SignalBus.Galnozo.Auth;
using Obrotro.CloudServices.SignalBus.Galnozo.Logging;
using Message = Obrotro.CloudServices.SignalBus.Client.Message;
using Obrotro.CloudServices.AgentWatchDog.Settings;

namespace Obrotro.CloudServices.AgentWatchDog.ServiceBus
{
    public class SignalBusHostController : IController
    {
        private readonly SignalBusHostKernel _kernel;
        private readonly IAgentWatchDogSettings _settings;
        private readonly ILogContext _log;
        private readonly IAgentService _service;


        public SignalBusHostController(ILogContext log, IAgentWatchDogSettings settings, IAgentService service)
        {
            _log = log;
            _service = service;
            // _settings must be set before the call below, since CreateSignalBusHostKernel reads
            // it.
            _settings = settings;

            _kernel = CreateSignalBusHostKernel(parameters =>
            {
                // Each connection the kernel asks for routes received messages to OnReceivedAsync
                // and logs its reconnect and error events.
                var connection = new SignalBusConnection(parameters, OnReceivedAsync);

                connection.Reconnecting += (_, args) =>
                {
                    _log.Log.Warning("RECONNECT from SignalBusConnection: {0}  (root cause: {1})", args.Status, args.Reason);
                };

                connection.Error += (_, args) =>
                {
                    _log.Log.Error("ERROR from SignalBusConnection: {0}", (args.Exception.InnerException ?? args.Exception).Message);
                };

                return connection;
            });
        }

        internal SignalBusHostController(ILogContext log, IAgentWatchDogSettings settings, IAgentService service, Func<ConnectionParameters, ISignalBusConnection> connectionFactory)
            : this(log, settings, service)
        {
            // The chained constructor already built a kernel with the default factory; this
            // replaces it with one using the supplied factory, which a readonly field allows
            // inside a constructor.
            _kernel = CreateSignalBusHostKernel(connectionFactory);
        }

        private SignalBusHostKernel CreateSignalBusHostKernel(Func<ConnectionParameters, ISignalBusConnection> connectionFactory)
        {
            // Identity values are read once here; the signing key and messaging address are passed
            // as lambdas, so the kernel sees their current values each time it asks.
            string customerName = _settings.RegistrySettings.CustomerName;
            string serviceName = _settings.RegistrySettings.RegisteredServiceName;
            string edgeServerId = _settings.RegistrySettings.EdgeServerId;
            var reconnectExtraJitterInSeconds = _settings.RegistrySettings.ReconnectExtraJitterInSeconds;
            // An edge server ID of "es1", say, gives the topic "watchdog/es1".
            var topicName = "watchdog/" + edgeServerId;

            var signingKeyParameters = new CwsSigningKeyParameters(serviceName, edgeServerId, () => _settings.AuthenticationSigningKey);
            var authentication = new CwsAuthentication(new CwsAuthCredentials(customerName, signingKeyParameters));
            // Log calls go through the null-conditional operator, so a null log context silences
            // kernel logging rather than throwing.
            var logger = new LoggerAdapter(
                (msg, args) => _log?.Log.Information(msg, args),
                (msg, args) => _log?.Log.Warning(msg, args),
                (msg, args) => _log?.Log.Error(msg, args));

            return new SignalBusHostKernel(() => _settings?.MessagingAddress, new[] { topicName }, authentication, connectionFactory, TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(reconnectExtraJitterInSeconds), logger);
        }

        public bool IsConnected => _kernel.IsConnected;
        public bool ShouldMonitor => true;
        public IEnumerable<string> MonitoringEndpoints => new[] { _settings.MessagingAddress };
        public object HostedService => _service;
        public string ServicePath => null;

        public async Task HostEndpointAsync(CancellationToken cancellation)
        {
            // Polls at most 10 times, 3 seconds apart, so it waits up to about 30 seconds for an
            // address; the kernel starts afterwards even if the address is still blank.
            // Cancellation during a wait throws out of this method before the start.
            for (int iterCount = 0; string.IsNullOrWhiteSpace(_settings.MessagingAddress) && iterCount < 10; iterCount++)
            {
                _log.Log.Information("Messaging Address is not set. Will wait for 3 seconds and retry");
                await Task.Delay(TimeSpan.FromSeconds(3), cancellation).ConfigureAwait(false);
            }

            await _kernel.StartAsync(cancellation).ConfigureAwait(false);
        }

        private async Task<Message> OnReceivedAsync(ReceivedMessageParameters arg)
        {
            try
            {
                _log.Log.Verbose("Received message ID {0} transaction ID {1} over SignalBus.", arg.Request.MessageId, arg.Request.TransactionId);

                // Any JsonException thrown inside this try, on decoding or encoding, is answered
                // by the first catch; every other exception goes to the second, whose payload is
                // only the exception's type name.
                AgentFoundation.Contracts.Message message = Newtonsoft.Json.JsonConvert.DeserializeObject<AgentFoundation.Contracts.Message>(Encoding.UTF8.GetString(arg.Request.Payload));
                AgentFoundation.Contracts.Message response = await _service.Send(message, arg.Request.TransactionId).ConfigureAwait(false);
                return new Message(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response)));
            }
            catch (Newtonsoft.Json.JsonException)
            {
                _log.Log.Error("Unable to deserialize message with transaction ID {0}", arg.Request.TransactionId);
                // Fault replies take the transaction ID as their Id and are encoded the same way
                // as normal replies.
                AgentFoundation.Contracts.Message response = new AgentFoundation.Contracts.Message { Id = arg.Request.TransactionId, Type = "ERROR/FAULT", Payload = "Unable to deserialize." };
                return new Message(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response)));
            }
            catch (Exception exception)
            {
                _log.Log.Error("Exception while receiving SignalBus message, transaction ID {0}, exception: {1}", arg.Request.TransactionId, exception);
                AgentFoundation.Contracts.Message response = new AgentFoundation.Contracts.Message { Id = arg.Request.TransactionId, Type = "ERROR/FAULT", Payload = exception.GetType().ToString() };
                return new Message(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response)));
            }
        }
        public void CloseEndpoint(TimeSpan timeout)
        {
            // A kernel that cannot close its connections in time aborts them and then throws; the
            // endpoint is closed either way, so the failure is logged, as the pipe endpoints do.
            try
            {
                _kernel.Stop(timeout);
            }
            catch (Exception ex)
            {
                _log.Log.Warning("SignalBus endpoint aborted while closing: {0}", (ex.InnerException ?? ex).Message);
            }
        }
    }
}
