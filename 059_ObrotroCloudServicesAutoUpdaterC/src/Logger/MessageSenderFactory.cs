/*
 * Builds a Service Bus sender for the log queue named in the logger settings and wraps it in
 * MessageSenderImpl, which exposes only SendAsync. CreateAsync returns null instead of throwing
 * when the connection string or queue name is blank, or when construction fails.
 * AutoUpdaterCloudLogManager turns that null into a failed attempt that it retries.
 */
using Azure.Messaging.ServiceBus;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;

using System;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.Agent.Retry;
using Obrotro.CloudServices.AgentLogger.Common.Retry;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

namespace Obrotro.CloudServices.AutoUpdater.Core.Logger
{
    /// <summary>
    ///     Creates a Message Sender instance
    /// </summary>
    public static class MessageSenderFactory
    {
        /// <summary>
        /// Backoff bounds of one minute and one hour for the creation retry, both given in seconds.
        /// </summary>
        private const int MinimumSecondsBeforeRebuildMessageSender = 60;
        private const int MaximumSecondsBeforeRebuildMessageSender = 60 * 60;

        public static async Task<IMessageSender> CreateAsync(ILoggerSettings settings, ILogContext logContext, CancellationToken cancellationToken)
        {
            logContext.Log.Verbose("MessageSenderFactory.CreateAsync Enter");
            string logQueueConnectionString = settings.LogQueueConnectionString();
            string logQueueName = settings.LogQueueName();

            if(string.IsNullOrWhiteSpace(logQueueConnectionString) || string.IsNullOrWhiteSpace(logQueueName))
            {
                return null;
            }

            try
            {
                ServiceBusSender messageSender = null;
                // Used only in the log text; it increases on each run of the delegate, so the log
                // shows how many tries have been made.
                int attempt = 1;

                await Transient.RunAsync(() =>
                                         {
                                             logContext.Log.Verbose($"CloudLogManager: Attempting to connect to {logQueueName} try {attempt++}");
                                             // Each run creates a new client, and only the sender
                                             // from the last successful run is kept for the
                                             // wrapper.
                                             ServiceBusClient serviceBusClient = new ServiceBusClient(logQueueConnectionString);
                                             messageSender = serviceBusClient.CreateSender(logQueueName);
                                             return Task.FromResult(0);
                                         },
                                         MessagingFactoryTransientErrorDetector.Default.Exponential(
                                                                                                    TimeSpan.FromSeconds(MinimumSecondsBeforeRebuildMessageSender),
                                                                                                    TimeSpan.FromSeconds(MaximumSecondsBeforeRebuildMessageSender),
                                                                                                    0),
                                         cancellationToken).ConfigureAwait(false);

                return new MessageSenderImpl(messageSender);
            }
            catch(Exception ex)
            {
                // Only the exception message is logged here; the caller receives null.
                logContext.Log.Error($"CloudLogManager : Error constructing the logger service bus information {ex.Message}");
                return null;
            }
        }
    }

    /// <summary>
    ///     Wrapper around MessageSender
    /// </summary>
    public class MessageSenderImpl : IMessageSender // pqlint-disabled-line NullabilityCheckRule - Internal workflow ensures does not accept null
    {
        /// <summary>
        /// SendAsync returns the library task without awaiting it, so any send failure surfaces
        /// where the caller awaits it.
        /// </summary>
        private readonly ServiceBusSender _messageSender;

        public MessageSenderImpl(ServiceBusSender messageSender) // pqlint-disabled-line DirectParameterReassignmentRule - Ensures prototype compatability with existing library
        {
            _messageSender = messageSender;
        }

        public Task SendAsync(ServiceBusMessage message)
        {
            return _messageSender.SendMessageAsync(message);
        }
    }
}
