/*
 * Version states with fixed values; Unknown (0) is the default.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public enum VersionState
    {
        Unknown = 0,
        Outdated = 1,
        Hotfix = 2,
        Normal = 3,
        NotInstalled = 4
    }
}
