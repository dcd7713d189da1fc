/*
 * Lists the two installer actions, install (0) and uninstall (1).
 */
namespace Obrotro.CloudServices.WindowsInstaller.AutoUpdate.Install
{
    public enum WindowsInstallerOperation
    {
        Install = 0,
        Uninstall = 1
    }
}
