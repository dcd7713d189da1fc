/*
 * Identifies an agent process by a Name, an executable ProcessName and a Windows ServiceName. None
 * of them is validated, and the sample names the agent foundation process and its service.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class UpdateAgentProcessModel
    {
        // Process name.
        public string Name { get; set; }

        // executable name
        public string ProcessName { get; set; }

        // windows service name
        public string ServiceName { get; set; }
        internal static UpdateAgentProcessModel Sample => new UpdateAgentProcessModel
        {
            Name = "Agent",
            ProcessName = "Obrotro.CloudServices.AgentFoundation",
            ServiceName = "Obrotro_Csg_AgentFoundation"
        };
    }
}
