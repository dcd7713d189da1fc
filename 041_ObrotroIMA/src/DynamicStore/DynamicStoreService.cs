using System;
using System.Linq;
using Obrotro.IMA.SystemServices;

namespace Obrotro.IMA.DynamicStore
{
    /// <summary>
    /// Represents a connection to the local Dynamic Store service, which provides access to dynamic tables
    /// of data about the current state of the XenApp machine.
    /// </summary>
    /// <right>Anonymous/everyone</right>
    public sealed class DynamicStoreService : IDisposable
    {
        private DynamicStore2 impl;

        /// <summary>
        /// Only code inside the assembly can build a service, and it must always wrap a non-null
        /// implementation.
        /// </summary>
        internal DynamicStoreService(DynamicStore2 impl)
        {
            if (impl == null)
            {
                throw new ArgumentNullException("impl");
            }
            this.impl = impl;
        }

        /// <summary>
        /// Creates a new record in the Global Table with the specified name, flags, and number of attributes.
        /// </summary>
        /// <param name="name">The new record name.</param>
        /// <param name="flags">Flags used to configure the record, for example whether it will be local.</param>
        /// <param name="numAttributes">The maximum number of attributes the record may have.</param>
        /// <returns>A Record object representing the new record.</returns>
        /// <exception cref="IMAException">Thrown if the service returns an error.</exception>
        public Record CreateRecord(string name, RecordOptions flags, uint numAttributes)
        {
            IntPtr hRecord;
            // Flags are passed as their raw uint value, so the numbers in RecordOptions must match
            // what the service expects.
            IMAResult res = impl.CreateRecord(name, out hRecord, (uint)flags, numAttributes);
            if (res.IsError)
                throw new IMAException(res);
            // The true argument goes to Record together with the new handle; Record is built from
            // this service and that handle.
            return new Record(this, hRecord, true);
        }

        /// <summary>
        /// Gets the collection of tables accessible from this DynamicStoreService.
        /// </summary>
        public TableCollection Tables
        {
            get
            {
                // A new collection is built on each access; it only holds a reference to this
                // service and keeps no state of its own.
                return new TableCollection(this);
            }
        }

        /// <summary>
        /// Calling Dispose more than once is allowed: the second call finds impl null and does
        /// nothing. After disposal Impl returns null.
        /// </summary>
        public void Dispose()
        {
            if (impl != null)
            {
                impl.Dispose();
                impl = null;
            }
        }

        internal DynamicStore2 Impl
        {
            get { return impl; }
        }
    }
}
