using System;
using System.Collections.Concurrent;
using System.Threading;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// This class implements the IRealtimeQueueProcessor interface
    /// </summary>
    public class RealtimeQueueProcessor : IRealtimeQueueProcessor
    {
        /// <summary>
        /// This queue contains the low priority elements.
        /// </summary>
        private readonly ConcurrentQueue<string> _lowPriorityQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// This queue contains the high priority elements.
        /// </summary>
        private readonly ConcurrentQueue<string> _highPriorityQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// This map contains the elements already removed from queues and still being processed.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _inProcessElements = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// We keep track of last elemenht from low priority obtained.
        /// Used to force a move if execution is on-going for long timespan.
        /// </summary>
        private long _lastGetOnLowPriorityQueue = long.MinValue;

        /// <summary>
        /// The log context.
        /// </summary>
        private readonly ILogContext _logContext;

        /// <summary>
        /// Settings.
        /// </summary>
        private readonly ILoggerSettings _settings;

        /// <summary>
        /// Constructor for this class.
        /// </summary>
        /// <param name="settings">Logger settings object</param>
        /// <param name="logContext">The log context</param>
        public RealtimeQueueProcessor(ILoggerSettings settings, ILogContext logContext)
        {
            _logContext = logContext;
            _settings = settings;
        }

        /// <summary>
        /// Retrieves the size of the queue based on the priority.
        /// </summary>
        /// <param name="processingPriority">Priority level</param>
        public int QueueSize(ProcessingPriority processingPriority)
        {
            switch (processingPriority)
            {
                case ProcessingPriority.Low:
                    return _lowPriorityQueue.Count;
                case ProcessingPriority.High:
                    return _highPriorityQueue.Count;
                default:
                    throw new ArgumentOutOfRangeException(nameof(processingPriority), processingPriority, null);
            }
        }

        /// <summary>
        /// Adds an element into the queue based on its priority.
        /// </summary>
        /// <param name="fileName">File name to add</param>
        /// <param name="processingPriority">Queue priority</param>
        public void Add(string fileName, ProcessingPriority processingPriority)
        {
            try
            {
                switch (processingPriority)
                {
                    case ProcessingPriority.Low:
                        _lowPriorityQueue.Enqueue(fileName);
                        break;
                    case ProcessingPriority.High:
                        _highPriorityQueue.Enqueue(fileName);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(processingPriority), processingPriority, null);
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"RealtimeQueueProcessor: Error adding file {fileName} to realtime queue, message {ex}");
            }
        }

        /// <summary>
        /// Gets an element from the queue and mark it as in process, which is removed once the file has been processed.
        /// </summary>
        public string Get()
        {
            // Always serve from high priority queue first
            if (_highPriorityQueue.TryDequeue(out string element))
            {
                // Keeps an existing entry when a file is dequeued twice.
                _inProcessElements.AddOrUpdate(element, element, (key, oldValue) => oldValue);
                return element;
            }

            if (_lowPriorityQueue.TryDequeue(out element))
            {
                // Records the time of this dequeue so CheckQueuesLoad can tell whether the
                // low-priority queue is stalled.
                Interlocked.Exchange(ref _lastGetOnLowPriorityQueue, DateTime.UtcNow.Ticks);
                _inProcessElements.AddOrUpdate(element, element, (key, oldValue) => oldValue);
                return element;
            }

            // With both queues empty this returns null.
            return element;
        }

        /// <summary>
        /// Sets the uplpad result for the file processed.
        /// </summary>
        /// <param name="fileName">File processed</param>
        /// <param name="result">Processing result</param>
        public void SetUploadResult(string fileName, FileUploadResult result)
        {
            _inProcessElements.TryRemove(fileName, out string element);
            // If its failed we want to retry as soon as posible.
            if (result == FileUploadResult.Failed)
            {
                // A failed file is queued at high priority again with no limit on retries.
                _highPriorityQueue.Enqueue(fileName);
                _logContext.Log.Error("RealtimeQueueProcessor: File " + fileName + " failed to upload, retrying");
            }

            if (result == FileUploadResult.FileNotFound)
            {
                _logContext.Log.Error("RealtimeQueueProcessor: File " + fileName + " failed to upload, deleted");
            }
        }

        /// <summary>
        /// Checks if the file is currently in process.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>Returns true if file is in the queue.</returns>
        public bool CheckIfFileIsInProcess(string fileName)
        {
            return _inProcessElements.ContainsKey(fileName);
        }

        /// <summary>
        /// This method verifies if low priority queue has not been touched too long and there
        /// are elements waiting.
        /// 
        /// Having low priority items without not being process for a long time enforces to move
        /// that item to high priority item for normal operations.
        /// </summary>
        public void CheckQueuesLoad()
        {
            var cnt = _lowPriorityQueue.Count;
            var now = DateTime.UtcNow;
            var lastGet = Interlocked.Read(ref _lastGetOnLowPriorityQueue);
            // Starting point.
            if (cnt == 0 || lastGet == long.MinValue)
            {
                // Resets the timer while the queue is empty, so the wait is measured from when
                // work first appears, not from the last dequeue.
                Interlocked.Exchange(ref _lastGetOnLowPriorityQueue, now.Ticks);
                return;
            }

            // If not ready to redistribute 
            if ((now - new DateTime(lastGet)).TotalSeconds < _settings.RegistrySettings.MaxSecondsWithoutAccessingLowPriorityQueue)
            {
                // Wait more.
                return;
            }

            // Data to move.
            if (_lowPriorityQueue.TryDequeue(out string outString))
            {
                _highPriorityQueue.Enqueue(outString);
                Interlocked.Exchange(ref _lastGetOnLowPriorityQueue, now.Ticks);
                _logContext.Log.Warning("RealtimeQueueProcessor: Moving file " + outString + " from the low priority queue to the high priority queue");
            }
        }
    }
}
