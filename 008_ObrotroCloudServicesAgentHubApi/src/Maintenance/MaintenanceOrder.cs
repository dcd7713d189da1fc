namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    /// <summary>
    /// The overall ordering of releases. While the scheduler may have different ordering policies depending
    /// upon e.g. beta, prod-test, normal, upgrading the majority of customers use the <see cref="Normal"/>.
    /// </summary>
    /// <remarks>
    /// Early - reserved for pre-production runs before FF.
    /// Late - external to Obrotro, possibly in the case of Azure MP integration.
    /// </remarks>
    public enum MaintenanceOrder
    {
        /// <summary>
        /// Implicit values 0 to 2, with Normal in the middle.
        /// </summary>
        Early, 
        Normal,
        Late,
    }
}
