/*
 * Represents one started transaction and, when disposed, restores the transaction id that was
 * current before it began.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    using System;
    using Serilog;
    using Serilog.Core.Enrichers;

    /// <summary>
    /// Class TransactionId.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public sealed class TransactionId : ITransactionId, IDisposable
    {
        public string Id { get; }

        private readonly ILogContext _logContext;
        private readonly string _prevId;

        internal TransactionId(ILogContext logContext, System.Tuple<string, string> ids)
        {
            this._logContext = logContext;
            Id = ids.Item1;
            this._prevId = ids.Item2;
        }

        public void Dispose()
        {
            var currId = (string)CallContext.GetData(TransactionContext.TransactionIdSlot);
            // Restoring happens only while this id is still current, so transactions must be
            // disposed in reverse order of starting. Example: start A, then B; disposing A first
            // finds B current, logs an error and leaves B in place.
            if (currId == Id)
            {
                // Restore last transaction id saved before the transaction started
                CallContext.SetData(TransactionContext.TransactionIdSlot, this._prevId);
            }
            else
            {
                this._logContext.Log.Error($"TransactionContext : Invalid operation disposing transaction id {Id}");
            }
        }
    }
}
