/*
 * One metric reported by a provider. It is identified by provider, identifier, type and subtype,
 * and carries an alert flag, the latest live point, a sampled average over a window and a maximum.
 */
using System;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class MetricDataModel
    {
        public bool Alert { get; set; }
        public string ProviderName { get; set; }
        public string ProviderVersion { get; set; }
        public string Identifier { get; set; }
        public string Type { get; set; }
        public string SubType{ get; set; }      
        public LiveDataPointModel LiveData { get; set; }
        public SampledAverageDataPointModel SampledAverageData { get; set; }
        public float MaxValue { get; set; }
        /// <summary>
        /// `Alert` is not set here, so it stays false.
        /// </summary>
        internal static MetricDataModel Sample => new MetricDataModel
        {
            ProviderName = "VM",
            ProviderVersion = "1.0.0.0",
            Identifier = "operations",
            MaxValue = 123,
            SampledAverageData = SampledAverageDataPointModel.Sample,
            SubType = "core1",
            Type = "Cpu",
            LiveData = LiveDataPointModel.Sample
        };
    }
}
