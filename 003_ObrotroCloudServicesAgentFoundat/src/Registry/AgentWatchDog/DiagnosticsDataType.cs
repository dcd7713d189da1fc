/*
 * Lists the diagnostics data kinds selectable through the AgentWatchDogDiagnosticsDataType
 * setting; All is the default value.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Registry.AgentWatchDog
{
    public enum DiagnosticsDataType
    {
        All,
        Connectivity,
        HealthData
    }
}
