namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    /// <summary>
    /// An agent process of a connector package and its Windows service (same shape as the
    /// service-side AgentHub.Api model).
    /// </summary>
    public sealed class AgentProcessModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ProcessName { get; set; }
        public string ServiceName { get; set; }
    }
}
