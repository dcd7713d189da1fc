/*
 * Hands out one SemaphoreSlim(1,1) per topic, created on first request and kept for the object's
 * lifetime. Disposal disposes every semaphore and empties the map, and later requests throw
 * ObjectDisposedException.
 */
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.SignalBus.Galnozo;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Obrotro.CloudServices.MessageBroker.Services
{
    public class TopicLocks : ITopicLocks, IDisposable
    {
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _topicLocks;
        private bool _disposed;

        public TopicLocks()
        {
            // Key equality comes from NormalizeTopicComparer, so topics it treats as equal share
            // one lock.
            _topicLocks = new ConcurrentDictionary<string, SemaphoreSlim>(new NormalizeTopicComparer());
        }

        /// <summary>
        /// Dynamically create semaphore each topic when required
        /// </summary>
        public SemaphoreSlim GetTopicSemaphore(string topic)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(TopicLocks));
            }

            // Under a race the factory may run more than once, but every caller receives the
            // single stored semaphore.
            return _topicLocks.GetOrAdd(topic, _ => new SemaphoreSlim(1, 1));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                foreach (SemaphoreSlim semaphore in _topicLocks.Values)
                {
                    semaphore.Dispose();
                }

                _topicLocks.Clear();
            }

            _disposed = true;
        }

        /// <summary>
        /// Only marks the object disposed; the semaphores are disposed only when disposing is true.
        /// </summary>
        ~TopicLocks()
        {
            Dispose(false);
        }
    }
}
