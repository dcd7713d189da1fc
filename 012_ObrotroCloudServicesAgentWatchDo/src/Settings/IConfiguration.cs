/*
 * Read-only configuration values: expected versions of the edge service parts and the watchdog,
 * switches that turn off newer upgrade, download and version-compare behaviour, BITS retry and
 * no-progress timeouts in seconds, WCF retry counts and base delays, restart settings and the
 * installers base path. GenerateServiceUri builds a service address from service, customer and
 * settings, optionally global.
 */
namespace Obrotro.CloudServices.AgentWatchDog.Settings
{
    public interface IConfiguration
    {
        string EdgeServiceVersion { get; }
        string EdgeServiceComponentsVersion { get; }
        string EdgeServicePrerequisitesVersion { get; }
        string AgentWatchDogVersion { get; }
        bool NewUpgradeDisabled { get; }
        bool NewDownloadDisabled { get; }
        bool DisableVersionCompare { get; }
        long BootMilliseconds { get; }
        int UpgradeDelayInSeconds { get; }
        uint BitsMinimumRetryDelayInSeconds { get; }
        uint BitsNoProgressTimeoutInSeconds { get; }
        uint ProvidersRegisteredForHealthChecksCount { get; }
        bool SupportLhcModeMaintenance { get; }
        bool DisableDeepBundleCheckOptimization { get; }
        int WcfRetries { get; }
        int WcfBaseDelaysInSecs { get; }
        string GenerateServiceUri(string service, string customer, IAgentWatchDogSettings settings, bool global = false);

        int MachineRestartInterval { get; }
        bool SafeRebootDisabled { get; }


        string InstallersBasePath { get; }
        bool AdvancedConnectivityChecks { get; }
    }
}
