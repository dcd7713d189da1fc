namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// Receives log entries. LogExtensions builds entries and wraps logs on top of this.
    /// </summary>
    public interface ILog
    {
        void Write(LogEntry entry);
    }
}
