/*
 * Wraps a sequence of ConnectorUseCaseModel items that stays null unless assigned.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient.UseCases
{
    public sealed class ConnectorUseCasesModel
    {
        public IEnumerable<ConnectorUseCaseModel> Items { get; set; }
    }
}
