namespace Obrotro.CloudServices.SetupTools.Common
{
    /// <summary>
    /// Kind of a setup log entry. None entries are written without a kind label.
    /// </summary>
    public enum LogEntryType
    {
        None = 0,
        Debug,
        Verbose,
        Information,
        Info = Information,
        Warning,
        Error,
        Progress
    }
}
