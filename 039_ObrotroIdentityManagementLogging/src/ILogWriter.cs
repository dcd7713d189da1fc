namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// Writes one finished, scrubbed log line.
    /// </summary>
    public interface ILogWriter
    {
        void Write(string content);
    }
}
