using System;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    /// <summary>
    /// Supplies the X-Cws-TransactionId of an outgoing request that has none.
    /// </summary>
    public interface ITransactionIdGenerator
    {
        string GetTransactionId();
    }

    public sealed class TransactionIdGenerator : ITransactionIdGenerator
    {
        public string GetTransactionId()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
