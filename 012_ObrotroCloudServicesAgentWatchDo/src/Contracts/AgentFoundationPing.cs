/*
 * Answers every ping with true at once, without checking anything.
 */
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;

namespace Obrotro.CloudServices.AgentWatchDog.Contracts
{
    public sealed class AgentFoundationPing : IPing
    {
        public bool Ping()
        {
            return true;
        }
    }
}
