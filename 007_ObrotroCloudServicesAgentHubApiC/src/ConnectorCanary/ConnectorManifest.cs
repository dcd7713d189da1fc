/*
 * Describes a connector release manifest: release metadata, prerequisite, bootstrapper and
 * components versions, and an appliance bundle dictionary, and it is the concrete form of
 * IStableManifest.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System.Collections.Generic;

public class ConnectorManifest : IStableManifest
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
    /// A string-to-string map that stays null unless it is set.
    /// </summary>
    public Dictionary<string, string> ConnectorApplianceBundle { get; set; }
}
