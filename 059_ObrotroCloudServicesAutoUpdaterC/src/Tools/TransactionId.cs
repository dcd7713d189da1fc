/*
 * Carries a fixed transaction id. TransactionContext.Start returns one, and disposing it does
 * nothing, so the context keeps its id afterwards.
 */
using System;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AutoUpdater.Core.Tools
{
    public sealed class TransactionId : ITransactionId, IDisposable
    {
        public TransactionId(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public void Dispose()
        {
        }
    }
}
