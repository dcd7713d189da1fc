/*
 * A single live metric reading: a timestamp and a float value.
 */
using System;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class LiveDataPointModel
    {
        public DateTime TimeStamp { get; set; }
        public float Value { get; set; }
        internal static LiveDataPointModel Sample => new LiveDataPointModel
        {
            Value = 13.5F,
            TimeStamp = DateTime.UtcNow
        };
    }
}
