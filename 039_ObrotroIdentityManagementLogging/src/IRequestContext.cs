namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// The request a log entry belongs to; its Message is written after the service context, e.g.
    /// "TransactionId=… SessionId=…".
    /// </summary>
    public interface IRequestContext : ISafeLog
    {
    }
}
