/*
 * Stores endpoint strings under a claim type, and returns a list of endpoint strings for a given
 * account value.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    public interface IContractClaims
    {
        void Add(ContractClaimType type, string endpoint);

        IList<string> Get(string accountValue);
    }
}
