/*
 * Defines a disposable manager that takes a cancellation token to start, stops without one, and
 * reports connection state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    public interface IConnectionManager : IDisposable
    {
        bool IsConnected { get; }
        Task StartAsync(CancellationToken cancellationToken);
        Task StopAsync();
    }
}
