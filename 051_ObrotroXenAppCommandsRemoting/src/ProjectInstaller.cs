/*
 * Registers the Windows service for installation: the RunInstaller attribute lets the install tool
 * find this class, whose constructor adds a LocalSystem process installer and a named service
 * installer.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;

namespace Obrotro.XenApp.Commands.Remoting
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller process;
        private ServiceInstaller service;

        public ProjectInstaller()
        {
            process = new ServiceProcessInstaller();
            // LocalSystem needs no account credentials during installation.
            process.Account = ServiceAccount.LocalSystem;
            service = new ServiceInstaller();
            service.ServiceName = "ObrotroXenAppCommandsRemoting";
            Installers.Add(process);
            Installers.Add(service);
        }
    }
}
