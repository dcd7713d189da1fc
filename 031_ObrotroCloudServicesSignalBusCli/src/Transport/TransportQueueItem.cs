/*
 * Wraps one serialized outgoing message. The sending loop settles it exactly once as done,
 * cancelled or failed, through a completion source; later calls have no effect. Its Processed task
 * is what Send waits on, and Dispose releases the message stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client.Transport
{
    internal sealed class TransportQueueItem : IDisposable
    {
        private readonly TaskCompletionSource<object> _processedTcs;

        public TransportQueueItem(MemoryStream data)
        {
            Data = data;
            _processedTcs = new TaskCompletionSource<object>();
        }

        public MemoryStream Data { get; }

        public Task Processed => _processedTcs.Task;

        public void Done() => _processedTcs.TrySetResult(null);

        public void Cancel() => _processedTcs.TrySetCanceled();

        public void Fail(Exception exception) => _processedTcs.TrySetException(exception);

        public void Dispose() => Data?.Dispose();
    }
}
