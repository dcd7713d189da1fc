/*
 * Decides whether a service uses the branch-integration address format: true only when the format
 * string is non-blank and the service list is non-null and contains the name, compared ignoring
 * case.
 */
using System;
using System.Linq;
using Obrotro.CloudServices.AgentWatchDog.Settings;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public static class BranchIntegrationUtils
    {
        public static bool UseBranchIntegrationFormat(string service, IAgentWatchDogSettings settings)
        {
            return !string.IsNullOrWhiteSpace(settings.RegistrySettings.BranchIntegrationServiceAddressFormat) &&
                   settings.RegistrySettings.BranchIntegrationServices != null &&
                   settings.RegistrySettings.BranchIntegrationServices.Any(
                       s => s.Equals(service, StringComparison.OrdinalIgnoreCase));
        }
    }
}
