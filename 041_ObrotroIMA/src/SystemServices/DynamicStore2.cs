/*
 * Declares the dynamic store as an abstract system service, and a disposable wrapper that holds a
 * subscription manager service. A caller opens a table and then either builds a record
 * (CreateRecord, AddAttribute, InsertRecord) or queries records and walks the returned record set
 * with GetFirstRecord and GetNextRecord. Attributes of a record are read one at a time by name, or
 * all together by walking an attribute set. Every method returns an IMAResult, and results such as
 * handles, names and counts come back through out parameters.
 */
using System;

namespace Obrotro.IMA.SystemServices
{
    /// <summary>
    /// The dynamic store as a system service: tables of named records holding numbered string
    /// attributes. Handles are native; a table, record, record set or attribute set handle is
    /// closed with the matching Close method. EntryNotFound ends the First/Next enumerations.
    /// </summary>
    [SystemService(SystemServiceId.DynamicStore2)]
    public abstract class DynamicStore2 : SystemService
    {
        /// <summary>
        /// The table handle returned here is what InsertRecord, the RemoveRecord methods and the
        /// QueryRecord methods take as their first argument.
        /// </summary>
        public abstract IMAResult OpenTable(string tableName, out IntPtr tableHandle);
        public abstract IMAResult CloseTableHandle(IntPtr tableHandle);
        public abstract IMAResult EnumerateTables(out string[] tableNames);
        /// <summary>
        /// CreateRecord takes no table handle, so the new record belongs to no table until
        /// InsertRecord places it in one; add its attributes before that.
        /// </summary>
        public abstract IMAResult CreateRecord(string recordName, out IntPtr recordHandle, uint flags, uint numberOfAttributes);
        public abstract IMAResult CloseRecordHandle(IntPtr recordHandle);
        public abstract IMAResult AddAttribute(IntPtr recordHandle, uint attributeType, uint attributeName, string attributeValue);
        public abstract IMAResult DeleteAttribute(IntPtr recordHandle, uint attributeName);
        public abstract IMAResult QueryAttributeByName(IntPtr recordHandle, uint attributeName, out string attributeValue);
        public abstract IMAResult QueryAttributes(IntPtr recordHandle, out IntPtr attributeSetHandle);
        public abstract IMAResult GetFirstAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue);
        public abstract IMAResult GetNextAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue);
        public abstract IMAResult CloseAttributeSetHandle(IntPtr attributeSetHandle);
        public abstract IMAResult InsertRecord(IntPtr tableHandle, IntPtr recordHandle);
        public abstract IMAResult RemoveRecords(IntPtr tableHandle, string filter);
        /// <summary>
        /// Takes the same table and filter as RemoveRecords, with forceRemotePurge as an extra
        /// choice.
        /// </summary>
        public abstract IMAResult RemoveRecords2(IntPtr tableHandle, string filter, bool forceRemotePurge);
        public abstract IMAResult RemoveRecordByName(IntPtr tableHandle, string recordName);
        public abstract IMAResult QueryRecordByName(IntPtr tableHandle, string recordName, out IntPtr recordHandle);
        public abstract IMAResult QueryLocalRecordByName(IntPtr tableHandle, string recordName, out IntPtr recordHandle);
        /// <summary>
        /// count reports the number of matching records at once; the records themselves are reached
        /// only through GetFirstRecord and GetNextRecord on the record set handle.
        /// </summary>
        public abstract IMAResult QueryRecords(IntPtr tableHandle, string filter, out uint count, out IntPtr recordSetHandle);
        public abstract IMAResult QueryLocalRecords(IntPtr tableHandle, string filter, out uint count, out IntPtr recordSetHandle);
        public abstract IMAResult GetFirstRecord(IntPtr recordSetHandle, out IntPtr recordHandle);
        public abstract IMAResult GetNextRecord(IntPtr recordSetHandle, out IntPtr recordHandle);
        public abstract IMAResult CloseRecordSetHandle(IntPtr recordSetHandle);
    }
}

namespace Obrotro.IMA.SubscriptionManager
{
    /// <summary>
    /// Connection to the subscription manager system service; disposing it releases the service.
    /// </summary>
    public sealed class SubscriptionManagerService : IDisposable
    {
        /// <summary>
        /// Dispose sets this to null, so a second Dispose call does nothing.
        /// </summary>
        private SystemServices.SubscriptionManager1 impl;

        internal SubscriptionManagerService(SystemServices.SubscriptionManager1 impl)
        {
            // Rejecting null here means Dispose always has a service to release the first time it
            // runs.
            if (impl == null)
                throw new ArgumentNullException("impl");
            this.impl = impl;
        }

        public void Dispose()
        {
            if (this.impl != null)
            {
                this.impl.Dispose();
                this.impl = null;
            }
        }
    }
}
