/*
 * Summarizes a connector manifest: every ConnectorManifest field plus a customer total and stable,
 * hotfix and critical flags, all of them non-nullable.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System.Collections.Generic;

public sealed class ConnectorManifestSummary
{
    public string Id { get; set; }

    public string ReleaseName { get; set; }

    public string Originator { get; set; }

    public string Description { get; set; }

    public string SourceBranchName { get; set; }

    public string PreRequisiteVersion { get; set; }

    public bool PreRequisiteMandatory { get; set; }

    public string BootstrapperVersion { get; set; }

    public string ComponentsVersion { get; set; }

    /// <summary>
    /// A plain int, so zero is both the default and a valid count.
    /// </summary>
    public int TotalCustomers { get; set; }

    public bool IsStable { get; set; }

    public bool IsHotFix { get; set; }

    public bool IsCritical { get; set; }

    public Dictionary<string, string> ConnectorApplianceBundle { get; set; }
}
