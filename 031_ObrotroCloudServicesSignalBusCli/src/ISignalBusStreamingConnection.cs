/*
 * A signal bus connection that also exposes Received, an asynchronous callback that takes a
 * streamed message.
 */
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Streams;
using System;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public interface ISignalBusStreamingConnection : ISignalBusConnection, IDisposable
    {
        Func<StreamedMessage, Task> Received { get; }
    }
}
