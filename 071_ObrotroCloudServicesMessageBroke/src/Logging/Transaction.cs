/*
 * Start replaces the current id with the given one, or with a new GUID string when none is given,
 * and returns a handle carrying it.
 */
using System;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.MessageBroker.Logging
{
    internal class Transaction : ITransactionContext
    {
        public string Id { get; private set; }

        public ITransactionId Start(string id = null)
        {
            if (id == null)
            {
                Id = Guid.NewGuid().ToString();
            }
            else
            {
                Id = id;
            }

            return new TransactionId(Id);
        }
    }
}
