/*
 * Writes an enter line when constructed and an exit line with elapsed milliseconds when disposed,
 * so it is used in a using block. A per-thread nesting level sets the indent at four spaces per
 * level.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Obrotro.Diagnostics
{
    public sealed class ScopeTracer : IDisposable
    {
        /// <summary>
        /// ThreadStatic gives each thread its own counter, so scopes on different threads don't
        /// shift each other's indentation.
        /// </summary>
        [ThreadStatic]
        private static int _level;

        private const int CharsPerLevel = 4;

        public ScopeTracer(string name)
        {
            Name = name;
            Stopwatch = Stopwatch.StartNew();

            LocalTrace.WriteLine("[T:{0}] {1}>> {2}", Thread.CurrentThread.ManagedThreadId, GetIndentString(), name);
            // Raised after the enter line and lowered before the exit line, so both lines of a
            // scope share one indent. For example, a scope nested one deep writes both lines at 4
            // spaces.
            Level++;
        }

        public void Dispose()
        {
            Level--;
            Stopwatch.Stop();

            LocalTrace.WriteLine("[T:{0}] {1}<< {2} ({3} ms)", Thread.CurrentThread.ManagedThreadId, GetIndentString(), Name, ElapsedTime);
        }

        public string Name { get; private set; }

        public TimeSpan ElapsedTime
        {
            get
            {
                return Stopwatch.Elapsed;
            }
        }

        public static int Level
        {
            get
            {
                return _level;
            }
            private set
            {
                _level = value;
            }
        }

        private static string GetIndentString()
        {
            return new string(' ', Level * CharsPerLevel);
        }

        private Stopwatch Stopwatch { get; set; }
    }
}
