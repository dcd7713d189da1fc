/*
 * Lifecycle of a host kernel: start, add or remove namespaces, and stop with a timeout or abort.
 * It exposes started and connected flags and an asynchronous Polling event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public interface ISignalBusHostKernel :IDisposable
    {
       event Func <object, EventArgs, Task> Polling;
        bool IsStarted { get; }

        bool IsConnected { get; }

        Task StartAsync(CancellationToken cancellationToken);

        Task AddNamespace(string @namespace, CancellationToken cancellationToken);

        Task RemoveNamespace(string @namespace, CancellationToken cancellationToken);

        void Stop(TimeSpan timeout);

        void Abort();
    }
}
