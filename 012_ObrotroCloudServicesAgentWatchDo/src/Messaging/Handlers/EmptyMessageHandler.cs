/*
 * Handles a message that carries nothing to act on. After the null and cancellation checks it logs
 * an error and reports Succeeded, so such a message does not end in a Failed status.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Handlers
{
    public sealed class EmptyMessageHandler : IMessageHandler
    {
        #region FIELDS

        private readonly ILogContext _logContext;

        #endregion
        #region CONSTRUCTOR

        public EmptyMessageHandler(ILogContext logContext)
        {
            _logContext = logContext ?? throw new ArgumentNullException("logContext");
        }

        #endregion
        #region METHODS

        /// <summary>
        /// Runs synchronously and returns an already completed task. The error-level log records
        /// the event even though the returned status is Succeeded.
        /// </summary>
        public Task<EdgeServerMessageStatus> ProcessMessage(EdgeServerMessage edgeServerMessage, CancellationToken cancellationToken)
        {
            if (edgeServerMessage == null)
            {
                throw new ArgumentNullException("edgeServerMessage");
            }

            cancellationToken.ThrowIfCancellationRequested();
            _logContext.Log.Error("Received an empty message.");
            return Task.FromResult(EdgeServerMessageStatus.Succeeded);
        }

        #endregion
    }
}
