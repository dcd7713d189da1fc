/*
 * Describes one customer's canary participation: its connector manifest, canary state, hotfix and
 * critical flags, service profile, feature switches, and the manifest id, type, name and extended
 * data.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System.Collections.Generic;

public sealed class CanaryCustomer
{
    public string CustomerId { get; set; }

    public ConnectorManifest  ConnectorManifest { get; set; }
        
    public CanaryStates CanaryState { get; set; }
    
    /// <summary>
    /// Nullable, so null stays distinct from false.
    /// </summary>
    public bool? HotFix { get; set; }

    public bool? IsCritical { get; set; }

    public string ServiceProfileName { get; set; }

    public IEnumerable<ConnectorCustomerFeature> Features { get; set; }

    public string ManifestId { get; set; }

    public ManifestType ManifestType { get; set; }
    
    public string ManifestName { get; set; }
    
    public ProviderManifest ManifestExtendedData { get; set; }
}
