/*
 * Names one process in the health data.
 */
namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class ProcessDataModel
    {
        public string Name { get; set; }
        internal static ProcessDataModel Sample => new ProcessDataModel
        {
            Name = "Obrotro.CloudServices.AgentHub"
        };
    }
}
