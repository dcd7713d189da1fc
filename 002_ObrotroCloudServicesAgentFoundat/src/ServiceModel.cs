namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold service data model
    /// </summary>
    public sealed class ServiceModel
    {
        /// <summary>
        /// Gets or sets serviceName of the service.
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets ServiceStatus of the service.
        /// </summary>
        public ServiceStatusType ServiceStatus { get; set; }

        /// <summary>
        /// Gets or sets Startuptype of the service.
        /// </summary>
        public ServiceStartupType Startuptype { get; set; }
    }
}
