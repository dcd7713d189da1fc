namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// A piece of log text. SafeLog keeps only literal text; UnsafeLog carries any string, which is
    /// scrubbed before it is written.
    /// </summary>
    public interface ISafeLog
    {
        string Message { get; }
    }
}
