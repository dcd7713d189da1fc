/*
 * Declares one logging call that takes a WiX log level, a format string and arguments.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{
    public interface IInstallationManagerDiagnostics
    {
        void Log(LogLevel level, string format, params object[] args);
    }
}
