/*
 * Describes a new connector manifest in a canary release: its canary state, hotfix and critical
 * flags, and the same release fields as ConnectorManifest.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System.Collections.Generic;

public sealed class ConnectorNewManifest : IManifestReleaseInfo
{
    public CanaryStateInfo CanaryStateInfo { get; set; }

    public bool IsHotfix { get; set; }

    public bool IsCritical { get; set; }

    public string Id { get; set; }

    public string ReleaseName { get; set; }

    public string Originator { get; set; }

    public string Description { get; set; }

    public string SourceBranchName { get; set; }

    public string PreRequisiteVersion { get; set; }

    public bool PreRequisiteMandatory { get; set; }

    /// <summary>
    /// ManifestConverter picks this type whenever the incoming JSON has a BootstrapperVersion
    /// property, in any letter case.
    /// </summary>
    public string BootstrapperVersion { get; set; }

    public string ComponentsVersion { get; set; }

    public Dictionary<string, string> ConnectorApplianceBundle { get; set; } 
}
