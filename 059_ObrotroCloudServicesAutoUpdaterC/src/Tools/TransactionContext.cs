using System;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AutoUpdater.Core.Tools
{
    /// <summary>
    /// Mutable holder of the current transaction id; Start overwrites it for everyone sharing this
    /// instance.
    /// </summary>
    public sealed class TransactionContext : ITransactionContext
    {
        public TransactionContext(string id = null)
        {
            Id = id;
        }

        /// <summary>
        ///     Start the transaction with a specific id.
        /// </summary>
        /// <param name="id">The transaction identifier.</param>
        /// <returns>The disposable transaction id object.</returns>
        public ITransactionId Start(string id = null)
        {
            // Null or empty ids are replaced with a new GUID so a started transaction always has a
            // non-empty id.
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
            }

            Id = id;

            return new TransactionId(Id);
        }

        public string Id { get; private set; }
    }
}
