/*
 * Upgrade timing for a connector: when the current upgrade began, if any, and when the last one
 * finished.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class HealthDataEvergreenModel
    {
        public DateTime? UpgradingSince { get; set; }
        public DateTime LastUpgradedOn { get; set; }
        /// <summary>
        /// The two `UtcNow` reads are separate clock reads; `LastUpgradedOn` is about one day
        /// before `UpgradingSince`.
        /// </summary>
        internal static HealthDataEvergreenModel Sample => new HealthDataEvergreenModel
        {
            LastUpgradedOn = DateTime.UtcNow - TimeSpan.FromDays(1),
            UpgradingSince = DateTime.UtcNow
        };
    }
}
