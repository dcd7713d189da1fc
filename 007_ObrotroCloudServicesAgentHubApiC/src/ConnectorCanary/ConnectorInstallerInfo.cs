/*
 * Groups three installer version strings: prerequisite, bootstrapper and components.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class ConnectorInstallerInfo
{
    public string PreRequisiteVersion { get; set; }

    public string BootstrapperVersion { get; set; }

    public string ComponentsVersion { get; set; }
}
