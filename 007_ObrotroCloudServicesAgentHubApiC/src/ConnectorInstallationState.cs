namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    /// <summary>
    /// Version status of an installed connector and the lowest version the service still supports.
    /// VersionState holds a VersionState name as text.
    /// </summary>
    public sealed class ConnectorInstallationState
    {
        public string MinimumSupportedVersion { get; set; }
        public string VersionState { get; set; }
    }
}
