using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

namespace Obrotro.CloudServices.AgentLogger.Core.Utilities
{
    /// <summary>
    /// Log lines waiting to be written to the log file, taken from any thread. It holds at most LogLinesBufferSize
    /// lines; a line posted while it is full is dropped.
    /// </summary>
    public sealed class LogBufferBlock
    {
        private readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();
        private readonly int _capacity;
        private int _count;

        public LogBufferBlock(ILoggerSettings settings)
        {
            var capacity = settings.RegistrySettings.LogLinesBufferSize;
            _capacity = capacity == 0 || capacity > int.MaxValue ? int.MaxValue : (int)capacity;
        }

        /// <summary>
        /// False when the line was dropped because the buffer is full.
        /// </summary>
        public bool Post(string line)
        {
            if (Interlocked.Increment(ref _count) > _capacity)
            {
                Interlocked.Decrement(ref _count);
                return false;
            }

            _lines.Enqueue(line);
            return true;
        }

        /// <summary>
        /// Takes every line buffered now, in the order posted; false when there is none.
        /// </summary>
        public bool TryReceiveAll(out IList<string> items)
        {
            var lines = new List<string>();
            while (_lines.TryDequeue(out var line))
            {
                Interlocked.Decrement(ref _count);
                lines.Add(line);
            }

            items = lines;
            return lines.Count > 0;
        }
    }
}
