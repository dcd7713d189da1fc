namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Represents an Agent process.
    /// </summary>
    public sealed class AgentProcess
    {
        /// <summary>
        /// Id of the process
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Name of the process
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Process Name
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// Service Name of the process
        /// </summary>
        public string ServiceName { get; set; }
    }
}
