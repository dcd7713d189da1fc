/*
 * Carries one health-data request as settable properties with no logic: request and transaction
 * ids, a health model, a minutes count and a job type.
 */
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public sealed class HealthDataRequestJob
    {
        public string RequestId { get; set; }

        public string TransactionId { get; set; }

        public HealthDataTypeModel HealthModel { get; set; }

        public int InLastMinutes { get; set; }

        public HealthDataJobType JobType { get; set; }
    }
}
