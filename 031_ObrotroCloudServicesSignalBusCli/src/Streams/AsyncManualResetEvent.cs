using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client.Streams
{
    // A minimal-implementation of a ManualResetEvent, where awaiting is only able to be done
    // via a task.
    internal sealed class AsyncManualResetEvent
    {
        private TaskCompletionSource<object> _wait = new TaskCompletionSource<object>();

        /// <summary>
        /// A signalled event hands out an already completed task until Reset.
        /// </summary>
        public AsyncManualResetEvent(bool signaled = false)
        {
            if (signaled)
            {
                Set();
            }
        }

        public Task WaitAsync(CancellationToken cancel)
        {
            // The task belongs to the current completion source and completes only when Set is
            // called on it.
            return Volatile.Read(ref _wait).Task;
        }

        // Immediately will transition from empty to set, and synchronously transition the task from awaiting to continuing
        // Use this with caution; only when you are certain the work can be completed _immediately_ on resume, i.e. no I/O work.
        public void Set()
        {
            // Set leaves the source in place, so every later WaitAsync gets a completed task until
            // Reset.
            var current = Volatile.Read(ref _wait);

            // Set the completion source. If all awaiters choose to IO complete, this would be a safe transition.
            // We can be confident that no one will resume with Wait(), because all Wait() tasks are awaiting (they aren't allowed to block or contain IO)
            current.TrySetResult(null);

            // Block until all Task awaiters have transitioned to a new completion prior to refreshing the TCS.
            current.Task.Wait();
        }

        // Resets the completion source. All new callers of WaitAsync() will be awaiting until the manual reset event has resumed.
        public void Reset()
        {
            TaskCompletionSource<object> current;
            do
            {
                current = Volatile.Read(ref _wait);

                // Only a completed source is replaced, so Reset on an unsignalled event keeps its
                // waiters, and of two concurrent Resets only one swaps in a new source.
                if (!current.Task.IsCompleted)
                {
                    // Exit early, this as been concurrently refreshed.
                    return;
                }
            }
            while (Interlocked.CompareExchange(ref _wait, new TaskCompletionSource<object>(), current) != current);
        }
    }
}
