namespace Obrotro.CloudServices.AgentSystem.Logging.Etw
{
    /// <summary>
    /// Where the agent system writes its local log.
    /// </summary>
    public interface IEtwLogConfiguration
    {
        /// <summary>
        /// The current log file; files rolled from it lie beside it and start with its name.
        /// </summary>
        string FilePath { get; set; }
    }
}
