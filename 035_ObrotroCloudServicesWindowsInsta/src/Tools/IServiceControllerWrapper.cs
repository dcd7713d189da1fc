/*
 * Disposable abstraction over a service controller that exposes its name and status, starts and
 * stops it, and waits for a status within a timeout.
 */
using System;
using System.ServiceProcess;

namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
    public interface IServiceControllerWrapper : IDisposable
    {
        string ServiceName { get; }
        ServiceControllerStatus Status { get; }
        void Stop();
        void Start();
        void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout);
    }
}
