namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    /// <summary>
    /// Represents the day of week that the maintenance was scheduled for.
    /// </summary>
    public enum MaintenanceDayOfWeek
    {
        /// <summary>
        /// Undefined takes 0, so Sunday is 1, one more than System.DayOfWeek.Sunday.
        /// </summary>
        Undefined,
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }
}
