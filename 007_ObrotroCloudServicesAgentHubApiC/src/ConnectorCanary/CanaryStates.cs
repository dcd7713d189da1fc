/*
 * Canary rollout states with fixed values, from Test = 0 to OptOut = 3.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary
{
    public enum CanaryStates
    {
        Test = 0,
        OptIn = 1,
        Normal = 2,
        OptOut = 3
    }
}
