using Obrotro.CloudServices.AgentFoundation.Common.Contracts;

namespace Obrotro.CloudServices.AgentSystem.Wcf
{
    public class BootstrapProviderClaims : ContractClaimsBase
    {
        public BootstrapProviderClaims()
        {
            // only trusted sources are allowed to set the epa session token signing key
            this.Add(ContractClaimType.LocalSystem, "/AgentSystem/Bootstrap/SetSigningKey");
        }
    }
}
