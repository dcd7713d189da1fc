using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{






    /// <summary>
    /// Holds the bootstrapper application used by the setup.
    /// </summary>
    public sealed class InstallationManagerSetup
    {

        /// <summary>
        /// Gets the <see cref="BootstrapperApplication" /> that hosts the Burn engine.
        /// </summary>
        public BootstrapperApplication Bootstrapper { get; set; }
    }
}
