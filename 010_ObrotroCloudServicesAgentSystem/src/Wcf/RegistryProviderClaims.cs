using Obrotro.CloudServices.AgentFoundation.Common.Contracts;

namespace Obrotro.CloudServices.AgentSystem.Wcf
{
    /// <summary>
    /// Who may write to the registry: the local system account, the administrators and the agent's own services.
    /// </summary>
    public class RegistryProviderClaims : ContractClaimsBase
    {
        public RegistryProviderClaims()
        {
            foreach (var endpoint in new[]
            {
                "/AgentSystem/Registry/CreateRegistryKey",
                "/AgentSystem/Registry/SetRegistryKeyValue",
                "/AgentSystem/Registry/DeleteRegistryKey",
                "/AgentSystem/Registry/DeleteRegistryValue",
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
