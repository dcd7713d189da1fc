/*
 * Whether a connector use case is Base (0, default) or Optional.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient.UseCases
{
    public enum ConnectorUseCaseType
    {
        Base,
        Optional
    }
}
