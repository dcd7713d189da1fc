using System;
using System.Collections.Generic;
using System.Collections;

namespace Obrotro.IMA.DynamicStore
{
    /// <summary>
    /// Represents the result of a dynamic store Query operation. Can only be enumerated once.
    /// </summary>
    public sealed class RecordCollection : IDisposable, IEnumerable<Record>
    {
        uint count;
        RecordEnumerator records;

        /// <summary>
        /// Constructs a RecordCollection.
        /// </summary>
        /// <param name="svc">The DynamicStoreService on which to perform queries.</param>
        /// <param name="handle">Handle to the underlying record set returned by the query.</param>
        /// <param name="count">The number of records returned by the query.</param>
        internal RecordCollection(DynamicStoreService svc, IntPtr handle, uint count)
        {
            // The enumerator is created here and owns the query handle; whoever takes it over also
            // takes over disposing it.
            records = new RecordEnumerator(svc, handle);
            this.count = count;
        }

        /// <summary>
        /// Gets the number of records returned by the original query.
        /// </summary>
        public uint Count
        {
            get { return count; }
        }

        /// <summary>
        /// Once the enumerator has been handed out, records is null, so disposing the enumerator
        /// then falls to the caller.
        /// </summary>
        public void Dispose()
        {
            if (records != null)
                records.Dispose();
        }

        /// <summary>
        /// Returns an enumerator over the records of this collection.
        /// </summary>
        /// <returns>An enumerator of Records.</returns>
        public IEnumerator <Record> GetEnumerator()
        {
            return GetRecordEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetRecordEnumerator();
        }

        private IEnumerator <Record> GetRecordEnumerator()
        {
            if (records == null)
                throw new InvalidOperationException("The enumeration can only be retrieved once");
            
            // Passing the enumerator out and clearing the field makes any second call throw
            // instead of sharing a stream that has already moved.
            RecordEnumerator re = records;
            records = null;
            return re;
        }
    }
}
