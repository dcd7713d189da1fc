/*
 * Results of connectivity checks: each entry names the provider, the check, its target and whether
 * it succeeded; the second type wraps them in a list.
 */
using Obrotro.CloudServices.ApiModels;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class HealthDataConnectivityCheckResultModel
    {
        public string ProviderName { get; set; }
        public string ProviderVersion { get; set; }
        /// <summary>
        /// Left null in the sample, which fills only the provider version.
        /// </summary>
        public string Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string TargetUri { get; set; }
        public string Label { get; set; }
        public bool IsSuccess { get; set; }
        internal static HealthDataConnectivityCheckResultModel Sample => new HealthDataConnectivityCheckResultModel
        {
            ProviderName = "AdAgent",
            ProviderVersion = "1.0.0.0",
            Name = "Messaging",
            Description = "Unable to talk to messaging",
            IsSuccess = false,
            Label = "Connectivity to messaging failed",
            TargetUri = "https://messaging.service.example"
        };
    }

    public sealed class HealthDataConnectivityCheckResultsModel
    {
        /// <summary>
        /// The sample holds one failed check, built from the single-result sample.
        /// </summary>
        public IList<HealthDataConnectivityCheckResultModel> Results { get; set; }

        internal static HealthDataConnectivityCheckResultsModel Sample => new HealthDataConnectivityCheckResultsModel
        {
            Results = new List<HealthDataConnectivityCheckResultModel>
            {
                HealthDataConnectivityCheckResultModel.Sample
            }
        };
    }
}
