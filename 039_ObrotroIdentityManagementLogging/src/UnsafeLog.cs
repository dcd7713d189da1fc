namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// Log text that may hold user data or secrets (PII). It is kept as given, null included; the
    /// whole line is scrubbed when it is written.
    /// </summary>
    public sealed class UnsafeLog : ISafeLog
    {
        public UnsafeLog(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
