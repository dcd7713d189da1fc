/*
 * Holds a name, a process name and a service name as plain strings.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class UpdateAgentProcessModel
    {
        public string Name { get; set; }
        public string ProcessName { get; set; }
        public string ServiceName { get; set; }
    }
}
