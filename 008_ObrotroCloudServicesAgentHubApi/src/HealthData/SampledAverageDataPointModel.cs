/*
 * An averaged metric value over a time window.
 */
using System;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class SampledAverageDataPointModel
    {
        public DateTime StartTimeStamp { get; set; }
        public DateTime EndTimeStamp { get; set; }
        public float Value { get; set; }
        /// <summary>
        /// `StartTimeStamp` and `EndTimeStamp` come from two separate `UtcNow` reads, so the window
        /// is about five minutes long.
        /// </summary>
        internal static SampledAverageDataPointModel Sample => new SampledAverageDataPointModel
        {
            EndTimeStamp = DateTime.UtcNow + TimeSpan.FromMinutes(5),
            Value = 5455.65F,
            StartTimeStamp = DateTime.UtcNow
        };
    }
}
