/*
 * Turns a local ProcessData into the AgentHub ProcessDataModel, and only the name is carried over.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using HealthData = Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public static class ProcessDataModelConverter
    {
        public static HealthData.ProcessDataModel ToAgentHubProcessDataModel(this ProcessData processData)
        {
            // A null input gives a null result.
            if (processData == null)
            {
                return null;
            }
            
            return new HealthData.ProcessDataModel
            {
                Name = processData.Name
            };
        }
    }
}
