namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    /// <summary>
    /// A per-transaction log context. This gets information that can only be found through the cloud agent
    /// </summary>
    public interface ILogContext
    {
        /// <summary>
        /// The logger
        /// </summary>
        ILogger Log { get; }

        /// <summary>
        /// Transaction information
        /// </summary>
        ITransactionContext Transaction { get; }
    }

    /// <summary>
    /// Holds the current transaction id and starts a new scope.
    /// </summary>
    public interface ITransactionContext
    {
        /// <summary>
        /// Returns the current transaction id
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Starts the transaction and returns the IDisposable to end the transaction.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ITransactionId Start(string id = null);
    }

    /// <summary>
    /// Disposing ends the transaction.
    /// </summary>
    public interface ITransactionId : System.IDisposable
    {
        /// <summary>
        /// The Transaction id
        /// </summary>
        string Id { get; }
    }
}
