using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    /// <summary>
    /// List of the downloadable connector packages.
    /// </summary>
    public sealed class ConnectorPackagesModel
    {
        public IEnumerable<ConnectorPackageModel> Items { get; set; }
    }

    /// <summary>
    /// One downloadable connector installer package. IncludedPackages is a JSON object, as text,
    /// that maps package names to versions.
    /// </summary>
    public sealed class ConnectorPackageModel
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Signature { get; set; }
        public string IncludedPackages { get; set; }
        public string Location { get; set; }
    }
}
