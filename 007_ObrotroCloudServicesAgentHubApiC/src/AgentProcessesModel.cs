using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    /// <summary>
    /// List of agent processes, serialized as an "Items" array.
    /// </summary>
    public sealed class AgentProcessesModel
    {
        public IEnumerable<AgentProcessModel> Items { get; set; }
    }
}
