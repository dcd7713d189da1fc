namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary
{
    /// <summary>
    /// This class contain release information of current/stable connector manifest
    /// </summary>
    public sealed class StableManifestReleaseInfo : IStableManifest
    {
        /// <summary>
        /// Only an Id is carried; any other properties in the payload are ignored when this type is
        /// chosen.
        /// </summary>
        public string Id { get; set; }
    }
}
