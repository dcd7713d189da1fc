/*
 * Holds a transaction id that never changes. Dispose does nothing, so disposing the handle does
 * not clear anything.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.MessageBroker.Logging
{
    internal sealed class TransactionId : ITransactionId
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
