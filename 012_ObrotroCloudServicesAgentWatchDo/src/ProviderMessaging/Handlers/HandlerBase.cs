/*
 * Runs one request type against every registered provider and turns the replies into typed
 * results. ExecuteAsync broadcasts a message that carries only the type name and waits at most one
 * minute. It drops replies with empty payloads and passes each remaining payload, with its elapsed
 * time, to the subclass's ProcessResult. Null results are discarded and the rest are flattened
 * into one sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentWatchDog.Settings;

namespace Obrotro.CloudServices.AgentWatchDog.ProviderMessaging.Handlers
{
    internal abstract class HandlerBase<T>
    {
        protected readonly ILogContext LogContext;
        private readonly IProviderMessaging _providerMessaging;
        private readonly IAgentWatchDogSettings _settings;
        private readonly TimeSpan _timeout = TimeSpan.FromMinutes(1);

        protected HandlerBase(ILogContext logContext, IProviderMessaging providerMessaging, IAgentWatchDogSettings settings)
        {
            LogContext = logContext;
            _providerMessaging = providerMessaging;
            _settings = settings;
        }

        public async Task<IEnumerable<T>> ExecuteAsync(AgentMessageType messageType, CancellationToken cancellationToken)
        {
            try
            {
                var agentMessageRequest = new AgentMessage { Type = messageType.ToString() };
                // The query is deferred: ProcessResult runs when the caller enumerates the result,
                // after this method has returned, so its exceptions are not caught or logged here.
                return (await _providerMessaging.Broadcast(agentMessageRequest, _timeout, cancellationToken).ConfigureAwait(false))
                    .Where(m => !string.IsNullOrEmpty(m.AgentMessage.Payload))
                    .Select(message => ProcessResult(message.AgentMessage.Payload, message.TimeTaken))
                    .Where(result => result != null)
                    .SelectMany(r => r);
            }
            catch (OperationCanceledException)
            {
                LogContext.Log.Information("Remote operation cancelled by cancellation token.");
                throw;
            }
            catch (Exception ex)
            {
                // An AggregateException is logged as its inner messages joined by newline and tab;
                // the exception is rethrown unchanged either way.
                string msg;
                var aggreagateException = ex as AggregateException;
                if (aggreagateException != null)
                    msg = string.Join("\r\n\t", aggreagateException.InnerExceptions.Select(x => x.Message));
                else
                    msg = ex.Message;
                LogContext.Log.Error("Remote operation for EdgeServer id {0} failed: {1}", _settings.RegistrySettings.EdgeServerId, msg);
                throw;
            }
        }

        protected abstract IEnumerable<T> ProcessResult(string payLoad, TimeSpan timeTaken);
    }
}
