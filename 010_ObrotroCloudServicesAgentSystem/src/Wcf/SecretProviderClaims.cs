using Obrotro.CloudServices.AgentFoundation.Common.Contracts;

namespace Obrotro.CloudServices.AgentSystem.Wcf
{
    /// <summary>
    /// Who may read the signing key: the local system account, the administrators and the agent's own services.
    /// </summary>
    public class SecretProviderClaims : ContractClaimsBase
    {
        public SecretProviderClaims()
        {
            foreach (var endpoint in new[]
            {
                "/AgentSystem/Secret/GetSigningKey",
            })
            {
                Add(ContractClaimType.LocalSystem, endpoint);
                Add(ContractClaimType.BuiltInAdministrators, endpoint);
                Add(ContractClaimType.AgentWatchDog, endpoint);
                Add(ContractClaimType.AgentLogger, endpoint);
            }
        }
    }
}
