using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// A queue that can be awaited until there is an element available to dequeue.
    /// A queue maximum capacity can be set to throttle enqueuing when the queue is full.
    /// </summary>    
    public class MessageQueue<TMessage>
    {
        /// <summary>
        /// Waiters for an item, released one per enqueue.
        /// </summary>
        private readonly TaskWaitQueue _emptyWaiters = new TaskWaitQueue();
        /// <summary>
        /// Null when the queue is unbounded, which is how every method below tells the two modes
        /// apart; _maxCapacity then stays zero.
        /// </summary>
        private readonly TaskWaitQueue _fullWaiters;
        private readonly object _queueLock = new object();
        private readonly Queue<TMessage> _queue = new Queue<TMessage>();
        private readonly int _maxCapacity;

        public MessageQueue()
        {
        }

        public MessageQueue(int maxCapacity)
        {
            if (maxCapacity < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maxCapacity), "The maximum capacity must be at least 1.");
            }

            _maxCapacity = maxCapacity;
            _fullWaiters = new TaskWaitQueue();
        }

        /// <summary>Enqueues an element, waiting while the queue is at its maximum capacity.</summary>
        /// <param name="cancel">The token used to cancel waiting for free space in the queue.</param>
        /// <returns>A task to await using an "await" or "Task.Wait" method</returns>
        public async Task EnqueueAsync(TMessage message, CancellationToken cancel = default)
        {
            while (true)
            {
                cancel.ThrowIfCancellationRequested();
                Task waitTask;
                lock (_queueLock)
                {
                    // When bounded and full, wait for a dequeue and then loop to check again,
                    // because another producer may take the freed slot first.
                    if (_fullWaiters != null && _queue.Count >= _maxCapacity)
                    {
                        waitTask = _fullWaiters.Enqueue(cancel);
                    }
                    else
                    {
                        _queue.Enqueue(message);
                        // Fire appropriate events while still holding the queue lock.
                        _emptyWaiters.Dequeue();
                        break;
                    }
                }

                // Awaited outside the lock so that a dequeuer can take the lock and release this
                // waiter.
                await waitTask.ConfigureAwait(false);
            }
        }

        public bool TryEnqueue(TMessage message)
        {
            lock (_queueLock)
            {
                // A zero _maxCapacity means unbounded.
                if (_maxCapacity > 0 && _queue.Count >= _maxCapacity)
                {
                    return false;
                }

                // Enqueue the item and finish.
                _queue.Enqueue(message);

                // Fire appropriate events while still holding the queue lock.
                _emptyWaiters.Dequeue();

                return true;
            }
        }

        public bool TryPeek(out TMessage message)
        {
            message = default(TMessage);

            lock (_queueLock)
            {
                if (_queue.Count == 0)
                    return false;

                message = _queue.Peek();
            }
            return true;
        }

        public bool TryDequeue(out TMessage message)
        {
            message = default(TMessage);
            lock (_queueLock)
            {
                if (_queue.Count == 0)
                {
                    return false;
                }

                // Dequeue the item and finish.
                message = _queue.Dequeue();
            }
            // Wakes one blocked producer outside the lock; a no-op for unbounded queues.
            _fullWaiters?.Dequeue();

            return true;
        }

        /// <summary>Provides the ability to await for <see cref="MessageQueue{TMessage}"/> to have an element to dequeue.</summary>
        /// <param name="cancel">The token used to cancel waiting for an element in the queue. Canceling does not alter the read position of the queue.</param>
        /// <returns>A task to await using an "await" or "Task.Wait" method</returns>
        public Task Available(CancellationToken cancel = default)
        {
            cancel.ThrowIfCancellationRequested();

            Task waitTask;
            lock (_queueLock)
            {
                if (_queue.Count > 0)
                    return Task.FromResult(false);

                waitTask = _emptyWaiters.Enqueue(cancel);
            }
            return waitTask;
        }
    }
}
