/*
 * Canary state values with fixed numbers; Test is 0, the default.
 */
namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public enum CanaryStates
    {
        Test = 0,
        OptIn = 1,
        Normal = 2,
        OptOut = 3
    }
}
