namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    /// <summary>
    /// Represents the type of maintenance.
    /// In CEIP this information is obtained via progress.aspx.
    /// </summary>
    public enum MaintenanceRolloutCategory
    {
        /// <summary>
        /// Explicit values, so members can be reordered without changing them.
        /// </summary>
        Expected = 0,
        Upgraded = 1,
        Upgrading = 2,
        Waiting = 3,
        Failed = 4,
        Scheduled = 5, // eg waiting for outdated connector
        Unknown = 6  // something that arrives for some other reason
    }
}
