/*
 * Describes one package: name, upgrade code, expected version, location, signature, kind, type and
 * agent process models.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

using System.Collections.Generic;

public sealed class PackageInformation
{
    public string Name { get; set; }
        
    public string UpgradeCode { get; set; }
        
    public string ExpectedVersion { get; set; }

    public string Location { get; set; }

    public string Signature { get; set; }

    public PackageKind Kind { get; set; }

    public PackageType Type { get; set; }

    public List<AgentProcessModel> AgentProcessModels { get; set; }

    /// <summary>
    /// Defaults to true, so a new instance is mandatory unless it is set to false.
    /// </summary>
    public bool Mandatory { get; set; } = true;
}
