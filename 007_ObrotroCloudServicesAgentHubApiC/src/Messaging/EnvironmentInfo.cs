/*
 * Holds a single environment flag, LhcEnabled, false by default.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

public sealed class EnvironmentInfo
{
    public bool LhcEnabled { get; set; }
}
