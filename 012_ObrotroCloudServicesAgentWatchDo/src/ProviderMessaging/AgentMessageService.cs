/*
 * Keeps a registry of provider callback channels and fans requests out to them. Providers call
 * SendMessage over a WCF duplex channel, and the message type decides whether the caller's channel
 * is stored, removed or re-added in a concurrent dictionary keyed by lowercased service name.
 * Broadcast sends one message to every stored channel at once. It collects replies until all have
 * answered, a timeout task finishes or the token is canceled. A provider whose callback throws is
 * removed, so it gets nothing more until it registers or heartbeats again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData;
using Obrotro.CloudServices.AgentFoundation.Contracts;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentWatchDog.ProviderMessaging
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "RedundantDefaultMemberInitializer")]
    internal class AgentMessageService : IAgentMessageService, IMessaging, IProviderMessaging
    {
        private readonly ILogContext _logContext;
        /// <summary>
        /// Written by incoming calls while Broadcast enumerates it; the concurrent dictionary
        /// allows both at once.
        /// </summary>
        private readonly IDictionary<string, IMessagingCallback> _providerCallbacks;
        private const string Timeout = "Timeout";

        public AgentMessageService(ILogContext logContext)
        {
            _logContext = logContext;
            _providerCallbacks = new ConcurrentDictionary<string, IMessagingCallback>();
        }

        public async Task SendMessage(AgentMessage message)
        {
            try
            {
                // The channel of the current WCF call is the one stored for the provider, so later
                // broadcasts reach the provider over this connection.
                var messageCallback = OperationContext.Current.GetCallbackChannel<IMessagingCallback>();
                await ProcessMessage(messageCallback, message).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Unknown types and bad payloads end here, so the caller sees the call succeed and
                // only the log records the failure.
                _logContext.Log.Error(ex.ToString());
            }
        }

        public IList<string> ProvidersRegistered
        {
            get
            {
                return _providerCallbacks.Keys.ToList();
            }
        }

        private Task ProcessMessage(IMessagingCallback callback, AgentMessage message)
        {
            // Types that fail to parse become Unknown, which no case handles, so they reach the
            // throw below.
            var messageType = ToAgentMessageType(message.Type);
            switch (messageType)
            {

                case AgentMessageType.Registration:
                    return Registration(callback, message);

                case AgentMessageType.Deregistration:
                    return Deregistration(message);

                case AgentMessageType.Heartbeat:
                    return Heartbeat(callback, message);

            }
            throw new NotSupportedException("Unsupported message type " + message.Type);
        }

        private Task Registration(IMessagingCallback callback, AgentMessage receivedMessage)
        {
            var consumer = JsonConvert.DeserializeObject<RegistrationMessage>(receivedMessage.Payload);
            _logContext.Log.Information("Processing a Registration operation for " + consumer.ServiceName);
            // A payload without a service name is logged but stores nothing.
            if (!string.IsNullOrEmpty(consumer.ServiceName))
            {
                // Keys are lowercased, so "Backup" and "backup" share one entry; a repeat
                // registration replaces the earlier channel.
                if (_providerCallbacks.Keys.Contains(consumer.ServiceName.ToLowerInvariant()))
                {
                    _providerCallbacks.Remove(consumer.ServiceName.ToLowerInvariant());

                }
                _providerCallbacks[consumer.ServiceName.ToLowerInvariant()] = callback;
            }
            _logContext.Log.Information("Processed a Registration operation for " + consumer.ServiceName);
            return Task.CompletedTask;
        }

        private Task Deregistration(AgentMessage receivedMessage)
        {
            var consumer = JsonConvert.DeserializeObject<DeregistrationMessage>(receivedMessage.Payload);
            _logContext.Log.Information("Processing a Deregistration operation for " + consumer.ServiceName);
            if (!string.IsNullOrEmpty(consumer.ServiceName) && _providerCallbacks.Keys.Contains(consumer.ServiceName.ToLowerInvariant()))
            {
                _providerCallbacks.Remove(consumer.ServiceName.ToLowerInvariant());
            }
            _logContext.Log.Information("Processed a Deregistration operation for " + consumer.ServiceName);
            return Task.CompletedTask;
        }

        private Task Heartbeat(IMessagingCallback callback, AgentMessage receivedMessage)
        {
            // Uses the registration payload shape; a provider removed after a failed callback is
            // re-added with its current channel, while a known one keeps its stored channel.
            var consumer = JsonConvert.DeserializeObject<RegistrationMessage>(receivedMessage.Payload);
            if (!_providerCallbacks.Keys.Contains(consumer.ServiceName.ToLowerInvariant())) Registration(callback, receivedMessage);
            return Task.CompletedTask;
        }

        public async Task<IEnumerable<ProviderMessage>> Broadcast(AgentMessage message, TimeSpan timeoutInMinutes, CancellationToken token)
        {
            // All calls start at once; SendMessageToProvider catches failures, so these tasks end
            // with a message rather than a fault.
            var outstandingCalls = _providerCallbacks.Select(pc => SendMessageToProvider(pc.Key, pc.Value, message)).ToList();
            if (!outstandingCalls.Any()) return Enumerable.Empty<ProviderMessage>();
            var completedTasks = new List<ProviderMessage>();
            var allTasks = new List<Task<AgentMessage>>();
            // Racing the timeout task in the same list lets Task.WhenAny end the wait; canceling
            // the token also ends its delay.
            var timeout = GetTimeout(timeoutInMinutes, token);
            allTasks.Add(timeout);
            allTasks.AddRange(outstandingCalls);
            var startTime = DateTime.UtcNow;

            while (!token.IsCancellationRequested)
            {
                // Example: with a one-minute timeout, three providers answer after 5 s, after 8 s
                // and never; at one minute the sentinel arrives and only the first two are
                // returned, with those times. On cancellation the timeout task ends Canceled
                // rather than RanToCompletion, and the loop condition stops the wait.
                Task<AgentMessage> waitingTask = await Task.WhenAny(allTasks).ConfigureAwait(false);
                if (waitingTask.Status == TaskStatus.RanToCompletion)
                {
                    if (waitingTask.Result?.Type == Timeout) break;
                    allTasks.Remove(waitingTask);
                    completedTasks.Add(new ProviderMessage{AgentMessage = waitingTask.Result, TimeTaken = DateTime.UtcNow.Subtract(startTime)});
                    if (completedTasks.Count == outstandingCalls.Count) break;
                }
            }
            // Null replies are dropped; a failed provider's placeholder carries a null payload and
            // still passes, for HandlerBase to discard.
            return completedTasks.Where(task => task.AgentMessage != null);
        }

        private static AgentMessageType ToAgentMessageType(string type)
        {
            return string.IsNullOrEmpty(type) || !Enum.TryParse<AgentMessageType>(type, out var messageType)
                ? AgentMessageType.Unknown
                : messageType;
        }

        private static async Task<AgentMessage> GetTimeout(TimeSpan timeoutInMinutes, CancellationToken token)
        {
            await Task.Delay(timeoutInMinutes, token).ConfigureAwait(false);
            return new AgentMessage { Type = Timeout };
        }

        private async Task<AgentMessage> SendMessageToProvider(string serviceName, IMessagingCallback callback, AgentMessage message)
        {
            try
            {
                return await callback.SendMessageCallBack(message).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logContext.Log.Error("Sending message to " + serviceName + " resulted in exception " + e.Message);
                _logContext.Log.Error("Removing " + serviceName + " from dictionary");
                // serviceName is the lowercased key from Broadcast, so the provider is skipped by
                // later broadcasts until it registers again.
                _providerCallbacks.Remove(serviceName);
                return new AgentMessage { Type = message.Type, Payload = null};
            }
        }
    }

    /// <summary>
    /// Pairs a provider reply with the time from the start of Broadcast until the wait loop picked
    /// it up.
    /// </summary>
    public sealed class ProviderMessage
    {
        public AgentMessage AgentMessage { get; set; }
        public TimeSpan TimeTaken { get; set; }
    }
}
