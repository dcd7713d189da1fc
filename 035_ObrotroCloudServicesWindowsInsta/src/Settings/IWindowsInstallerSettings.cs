/*
 * Read-only settings for the edge service version, WCF retry count and base delay, and machine
 * restart interval.
 */
namespace Obrotro.CloudServices.WindowsInstaller.Settings
{
    public interface IWindowsInstallerSettings
    {
        string EdgeServiceVersion { get; }
        int WcfRetries { get; }
        int WcfBaseDelaysInSecs { get; }
        int MachineRestartInterval { get; }
    }
}
