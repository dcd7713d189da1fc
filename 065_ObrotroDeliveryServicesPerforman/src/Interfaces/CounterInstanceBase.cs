/*
 * Holds the category, counter and instance names shared by the counters in this library, along
 * with the disposed flag that the derived Dispose overrides consult. The constructor rejects
 * missing names and sanitizes the instance name. Derived classes release their own resources in
 * Dispose(bool) and then call this one, which sets the flag.
 */
using System;

namespace Obrotro.DeliveryServices.PerformanceCounters.Interfaces
{
    /// <summary>
    /// Base performance counter class that conforms to <see cref="ICounterInstance"/> and supports <see cref="IDisposable"/>.
    /// When disposing remember to call <see cref="CounterInstanceBase.Dispose(bool)"/>
    /// </summary>
    public class CounterInstanceBase : ICounterInstance, IDisposable
    {
        /// <summary>
        /// Set only in Dispose(bool) here; derived overrides read it before cleaning up, so they
        /// must call the base after their own release.
        /// </summary>
        protected bool disposed;
        public const int MaxInstanceNameLength = 123;

        /// <summary>
        /// Parallel arrays: the character at each index is replaced by the one at the same index in
        /// ReplacementCharacters, so both arrays must keep equal length and order.
        /// </summary>
        private static readonly char[] IllegalCharacters = new[] {'(', ')', '#', '\\', '/'};
        private static readonly char[] ReplacementCharacters = new[] {'[', ']', '_', '_', '_'};

        public string CategoryName { get; private set; }

        public string CounterName { get; private set; }

        public string InstanceName { get; private set; }

        public CounterInstanceBase(string categoryName, string counterName, string instanceName)
        {
            // Empty strings are rejected too, and both cases throw ArgumentNullException.
            if (string.IsNullOrEmpty(categoryName))
                throw new ArgumentNullException("categoryName");
            if (string.IsNullOrEmpty(counterName))
                throw new ArgumentNullException("counterName");

            this.CategoryName = categoryName;
            this.CounterName = counterName;
            // Only the instance name is altered; the category and counter names are stored as
            // given.
            this.InstanceName = MakeSafeInstanceName(instanceName);
        }

        public virtual void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                this.disposed = true;
            }
        }

        /// <summary>
        /// For example, "Queue(1)#a/b" becomes "Queue[1]_a_b"; null stays null, and an empty string
        /// comes back unchanged, which the derived counters treat like null.
        /// </summary>
        public static string MakeSafeInstanceName(string instanceName)
        {
            if (instanceName == null)
                return null;

            // Skips the replacement loop when none of the listed characters occurs.
            if (instanceName.IndexOfAny(IllegalCharacters) >= 0)
            {
                for (int i = 0; i < IllegalCharacters.Length; i++)
                {
                    instanceName = instanceName.Replace(IllegalCharacters[i], ReplacementCharacters[i]);
                }
            }

            // Truncation happens after replacement, so the result never exceeds
            // MaxInstanceNameLength characters.
            if (instanceName.Length > MaxInstanceNameLength)
            {
                instanceName = instanceName.Substring(0, MaxInstanceNameLength);
            }

            return instanceName;
        }
    }
}
