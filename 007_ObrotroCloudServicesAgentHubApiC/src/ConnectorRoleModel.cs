namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    /// <summary>
    /// A connector role: a named set of provider manifests to run.
    /// </summary>
    public sealed class ConnectorRoleModel
    {
        public string Id { get; set; }
        public string RoleName { get; set; }
        public string Description { get; set; }
        public string ParentName { get; set; }
        public ProviderManifest[] Manifests { get; set; }
    }
}
