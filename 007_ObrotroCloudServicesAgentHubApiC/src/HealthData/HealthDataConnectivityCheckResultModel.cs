/*
 * Records one connectivity check: the provider that ran it, its name, description, target URI and
 * label, whether it passed, its severity, and messages per language tag.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

using System.Collections.Generic;
using Obrotro.CloudServices.AgentHub.ApiClient.Models;

public sealed class HealthDataConnectivityCheckResultModel
{
    public string ProviderName { get; set; }

    public string ProviderVersion { get; set; }

    public string Version { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// A string rather than a Uri, so no format is enforced here.
    /// </summary>
    public string TargetUri { get; set; }

    public string Label { get; set; }

    public bool IsSuccess { get; set; }

    public ConnectivityCheckSeverity Severity { get; set; }

    public IList<HealthDataConnectivityCheckContent> Content { get; set; }
}
