/*
 * A FIFO of pending waiters, each represented by a task. Enqueue hands out a task, and Dequeue
 * completes the oldest waiter that is still live. CancelAll cancels every pending task, and
 * DequeueAll completes them all. A waiter whose token fires cancels its own task but stays queued
 * until Dequeue skips past it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public class TaskWaitQueue
    {
        private readonly object _lock = new object();
        private readonly Queue<WaitQueueNode> _waiters = new Queue<WaitQueueNode>();

        /// <summary>
        /// Returns a task that finishes when a later Dequeue or DequeueAll reaches this waiter, or
        /// is cancelled by the token or CancelAll.
        /// </summary>
        public Task Enqueue(CancellationToken cancel)
        {
            var waiter = new WaitQueueNode(cancel);
            lock (_lock)
            {
                _waiters.Enqueue(waiter);
            }

            return waiter.Task;
        }

        public void Dequeue()
        {
            WaitQueueNode waiter;
            lock (_lock)
            {
                if (_waiters.Count == 0)
                {
                    return;
                }

                waiter = _waiters.Dequeue();
                // Skips canceled waiters. If every remaining waiter is canceled, the last one is
                // still taken, and its TrySetResult then has no effect, so no task is released.
                while (waiter.IsCanceled && _waiters.Count > 0)
                {
                    waiter = _waiters.Dequeue();
                }
            }

            // Runs after the lock is released, so continuations that execute synchronously on the
            // completed task don't run under the lock; DequeueAll is the exception, since it holds
            // the lock itself.
            waiter.Complete();
        }

        public void DequeueAll()
        {
            lock (_lock)
            {
                while (_waiters.Count > 0)
                {
                    // The lock is re-entrant for the same thread, so this nested Dequeue can take
                    // it again. Each pass removes at least one node, so the loop ends.
                    Dequeue();
                }
            }
        }

        public void CancelAll()
        {
            lock (_lock)
            {
                while (_waiters.Count > 0)
                {
                    var waiter = _waiters.Dequeue();
                    waiter.Cancel();
                }
            }
        }

        private class WaitQueueNode : IDisposable
        {
            private readonly bool _canCancel;
            private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();
            private CancellationTokenRegistration _registration;

            public WaitQueueNode(CancellationToken cancel)
            {
                if (cancel.CanBeCanceled)
                {
                    _canCancel = true;
                    // Only cancellable tokens get a registration. For CancellationToken.None the
                    // default registration stays, and disposing it does nothing.
                    _registration = cancel.Register(state => ((WaitQueueNode)state).Cancel(), this);
                }
            }

            public Task Task => _tcs.Task;

            /// <summary>
            /// Nodes without a cancellable token report false here, even after CancelAll has
            /// canceled their task.
            /// </summary>
            public bool IsCanceled => _canCancel && _tcs.Task.IsCanceled;

            public void Cancel()
            {
                _tcs.TrySetCanceled();
                Dispose();
            }

            public void Complete()
            {
                _tcs.TrySetResult(null);
                Dispose();
            }

            public void Dispose()
            {
                _registration.Dispose();
            }
        }
    }
}
