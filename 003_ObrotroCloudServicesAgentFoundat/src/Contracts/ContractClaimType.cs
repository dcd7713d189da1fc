/*
 * Names the built-in accounts and agent services that IContractClaims.Add links to an endpoint.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    public enum ContractClaimType
    {
        NetworkService,
        LocalSystem,
        BuiltInAdministrators,
        Everyone,
        AgentWatchDog,
        AgentSystem,
        AgentLogger,
        StaMessagingPlugin,
    }
}
