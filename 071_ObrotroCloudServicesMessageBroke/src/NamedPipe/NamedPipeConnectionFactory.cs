/*
 * Creates one message broker named pipe connection per call. The topic, connection id and the
 * receive and stop callbacks are passed through unchanged, and every connection shares the log
 * context given at construction.
 */
using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.MessageBroker.NamedPipe
{
    public class NamedPipeConnectionFactory : IClientConnectionFactory
    {
        private readonly ILogContext _logContext;

        public NamedPipeConnectionFactory(ILogContext logContext)
        {
            // A null log context is rejected here, so every connection created later receives one.
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
        }

        public IClientConnection CreateClientConnection(string topic, string connectionId, Func<ProtocolMessage, Task> onReceived, Func<Task> onStop)
        {
            return new MessageBrokerNamedPipeConnection(
                    topic,
                    connectionId,
                    onReceived,
                    onStop,
                    _logContext);
        }
    }
}
