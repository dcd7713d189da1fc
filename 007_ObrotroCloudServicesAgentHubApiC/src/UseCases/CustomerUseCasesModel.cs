/*
 * Wraps a sequence of strings under Items that stays null unless assigned.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient.UseCases
{
    public sealed class CustomerUseCasesModel
    {
        public IEnumerable<string> Items { get; set; }
    }
}
