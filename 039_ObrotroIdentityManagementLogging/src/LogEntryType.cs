namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// Written as EventType=&lt;name&gt; in each log line.
    /// </summary>
    public enum LogEntryType
    {
        Information,
        Warning,
        Error,
        Performance
    }
}
