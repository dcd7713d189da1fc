namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    /// <summary>
    /// Registration payload sent when a connector machine is created; the service echoes it back.
    /// </summary>
    public sealed class EdgeServerCreateModel
    {
        public string Id { get; set; }
        public string Fqdn { get; set; }
        public string Role { get; set; }
        public string WindowsSid { get; set; }
        public string Location { get; set; }
        public string CurrentVersion { get; set; }
        public bool AutomatedInstall { get; set; }
        public ConnectorType ConnectorType { get; set; }
        public bool? DisableUpgrade { get; set; }
    }
}
