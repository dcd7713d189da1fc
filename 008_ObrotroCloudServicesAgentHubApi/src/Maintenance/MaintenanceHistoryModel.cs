/*
 * One maintenance run for a connector: when it was created, scheduled, started and ended, its
 * duration, the versions it moved from and to, an override, a status and a delay flag.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    public sealed class MaintenanceHistoryModel
    {
        public DateTime? CreatedOn { get; set; }
        public DateTime ScheduledStart { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public TimeSpan? Duration { get; set; }
        /// <summary>
        /// `From` and `To` hold version sets as JSON text. In the sample, `\\\"` in the C# literal
        /// yields a backslash and a quote, so the stored string keeps escaped quotes.
        /// </summary>
        public string From { get; set; }
        public string To { get; set; }
        /// <summary>
        /// A string here, while `UpdateMaintenanceHistoryOverrideModel` sends `Override` as a bool.
        /// </summary>
        public string Override { get; set; }
        public MaintenanceHistoryStatus Status { get; set; }
        public bool Delayed { get; set; }
        /// <summary>
        /// `Start` is set three minutes after `ScheduledStart`. `End`, `Duration` and `Override`
        /// stay null, and `Status` keeps its enum default.
        /// </summary>
        internal static MaintenanceHistoryModel Sample
        {
            get
            {
                return new MaintenanceHistoryModel
                {
                    CreatedOn = DateTime.UtcNow,
                    ScheduledStart = DateTime.UtcNow + TimeSpan.FromDays(1),
                    Start = DateTime.UtcNow + TimeSpan.FromDays(1) + TimeSpan.FromMinutes(3),
                    End = null,
                    From = "{\\\"Bootstrapper\\\":\\\"5.51.0.33\\\",\\\"Components\\\":\\\"4.51.0.33\\\"}",
                    To = "{\\\"Bootstrapper\\\":\\\"5.52.0.34\\\",\\\"Components\\\":\\\"4.52.0.34\\\"}",
                    Override = null,
                    Delayed = false
                };
            }
        }
    }
}
