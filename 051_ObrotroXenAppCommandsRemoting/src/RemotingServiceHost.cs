/*
 * Runs the remoting and commands service hosts, either under the service control manager or, given
 * any command-line argument, interactively until a message box closes. OnStart first calls OnStop,
 * so hosts from an earlier start are closed and cleared before new ones join the shared list.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.ServiceProcess;
using System.ServiceModel;
using System.Windows.Forms;

using Obrotro.XenApp.Commands.Remoting;

namespace Obrotro.XenApp.Commands.Remoting
{
    public class RemotingServiceHost : ServiceBase
    {
        /// <summary>
        /// Holds every host OnStart opens so that OnStop can close each one.
        /// </summary>
        private List<ServiceHost> hosts = new List<ServiceHost>();

        protected override void OnStart(string[] args)
        {
            LocalTrace.Instance.TraceMsg("Starting remoting service");
            OnStop();
            LocalTrace.Instance.TraceMsg("Adding remoting service endpoints");
            hosts.Add(RemotingService.CreateRemotingServiceHost());
            // Mono's net.tcp opens one socket per listen address and cannot share port 2513 with the
            // remoting host, so there the commands service endpoints are left out.
            if (Type.GetType("Mono.Runtime") == null)
                hosts.Add(RemotingService.CreateCommandsServiceHost());
            else
                LocalTrace.Instance.TraceMsg("Commands service endpoints not added: the port cannot be shared on Mono");
            LocalTrace.Instance.TraceMsg("Remoting service started");
        }

        protected override void OnStop()
        {
            LocalTrace.Instance.TraceMsg("Stopping remoting service");
            foreach (ServiceHost host in hosts)
            {
                host.Close();
            }
            // Clearing after closing keeps a later OnStop or OnStart from closing the same hosts
            // again.
            hosts.Clear();
            LocalTrace.Instance.TraceMsg("Remoting service stopped");
        }

        private static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                RemotingServiceHost host = new RemotingServiceHost();
                // OnStart never reads its arguments, so null is enough here.
                host.OnStart(null);
                // The message box blocks until dismissed, and the hosts keep listening until then.
                MessageBox.Show("Service started, press enter to exit", "Obrotro XenApp Commands Remoting");
                host.OnStop();
            }
            else
            {
                ServiceBase.Run(new RemotingServiceHost());
            }
        }
    }
}
