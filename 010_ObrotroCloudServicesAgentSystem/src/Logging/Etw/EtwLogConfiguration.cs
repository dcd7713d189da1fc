namespace Obrotro.CloudServices.AgentSystem.Logging.Etw
{
    /// <summary>
    /// Configuration element for the EtwLog listener
    /// </summary>
    public class EtwLogConfiguration : IEtwLogConfiguration
    {
        /// <summary>
        /// The Filepath to the log file
        /// </summary>
        public string FilePath { get; set; }
    }
}
