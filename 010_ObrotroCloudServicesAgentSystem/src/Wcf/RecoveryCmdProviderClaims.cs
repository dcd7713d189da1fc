using Obrotro.CloudServices.AgentFoundation.Common.Contracts;

namespace Obrotro.CloudServices.AgentSystem.Wcf
{
    /// <summary>
    /// Who may run the recovery commands: the local system account, the administrators and the agent's own services.
    /// </summary>
    public class RecoveryCmdProviderClaims : ContractClaimsBase
    {
        public RecoveryCmdProviderClaims()
        {
            foreach (var endpoint in new[]
            {
                "/AgentSystem/RecoveryCmd/RestartCommand",
                "/AgentSystem/RecoveryCmd/RecreateServiceHost",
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
