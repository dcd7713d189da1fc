/*
 * Pairs a transaction context built from the given id with an event logger that writes to the
 * named log and source under that same context.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AutoUpdater.Core.Tools
{
    public sealed class EventLoggerManager : ILogContext
    {
        public EventLoggerManager(string logName, string source, string transactionId)
        {
            Transaction = new TransactionContext(transactionId);
            Log = new EventLogger(logName, source, Transaction);
        }

        public ILogger Log { get; }

        public ITransactionContext Transaction { get; }
    }
}
