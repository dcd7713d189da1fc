/*
 * Settable inputs for the UninstallViewModel constructor, which reads InstallationManager and
 * WindowHandle from them.
 */
using System;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Uninstall
{
    public sealed class UninstallViewModelSetup
    {        
        public BootstrapperApplication Bootstrapper { get; set; }

        public InstallationManager InstallationManager { get; set; }

        public IntPtr WindowHandle { get; set; }
    }
}
