using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.ManagementConsole;
using Console = System.Console;

namespace Obrotro.GroupPolicy.Install
{
    /// <summary>
    /// RunInstaller lets InstallUtil find this installer and run Install and Uninstall for the
    /// assembly.
    /// </summary>
    [RunInstaller(true)]
    public class InstallUtilSupport : SnapInInstaller
    {
        /// <summary>
        /// Override Install method from parent SnapInInstaller class
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(IDictionary stateSaver)
        {
            // The base installer runs first, then the assembly is registered for COM.
            base.Install(stateSaver);

            // Register the snapin-in via regasm.exe functionality
            RegistrationServices regSvcs = new RegistrationServices();
            // SetCodeBase records the assembly path, so COM can load it without the assembly being
            // in the GAC; registration also runs the ComRegisterFunction methods on visible types.
            regSvcs.RegisterAssembly(Assembly.GetExecutingAssembly(), AssemblyRegistrationFlags.SetCodeBase);
        }

        /// <summary>
        /// Override Uninstall method from parent SnapInInstaller class
        /// </summary>
        /// <param name="savedState"></param>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            // Unregister the snapin via regasm.exe functionality
            RegistrationServices regSvcs = new RegistrationServices();
            // Unregistering also runs the ComUnregisterFunction methods, which remove the console
            // registry keys.
            regSvcs.UnregisterAssembly(Assembly.GetExecutingAssembly());
        }
    }
}
