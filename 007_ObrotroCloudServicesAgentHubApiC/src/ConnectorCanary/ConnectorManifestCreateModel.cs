/*
 * Holds the fields for creating a connector manifest: the release metadata and versions of
 * ConnectorManifest without an Id, plus hotfix and critical flags and an appliance bundle id.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System.Collections.Generic;

public sealed class ConnectorManifestCreateModel
{
    public string ReleaseName { get; set; }

    public string Originator { get; set; }

    public string Description { get; set; }

    public string SourceBranchName { get; set; }

    public string PreRequisiteVersion { get; set; }

    public bool PreRequisiteMandatory { get; set; }

    public string BootstrapperVersion { get; set; }

    public string ComponentsVersion { get; set; }

    /// <summary>
    /// Non-nullable, so an unset flag is false.
    /// </summary>
    public bool IsHotFix { get; set; }

    public bool IsCritical { get; set; }

    public string ConnectorApplianceBundleId { get; set; }

    public Dictionary<string, string> ConnectorApplianceBundle { get; set; }
}
