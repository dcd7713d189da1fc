/*
 * Holds a use case name, its type, and an array of provider strings that stays null unless
 * assigned.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient.UseCases
{
    public sealed class ConnectorUseCaseModel
    {
        public string Name { get; set; }

        public ConnectorUseCaseType Type { get; set; }

        public string[] Providers { get; set; }
    }
}
