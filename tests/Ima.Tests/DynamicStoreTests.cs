/*
 * Tests that DynamicStoreService, built through its non-public constructor over a stub store,
 * keeps the last table of an enumeration of its tables usable. TwoTables answers the table calls
 * with Success: enumerating two names, opening, closing and removing records. Its record,
 * attribute and record-set calls throw NotSupportedException, so any use of them during the test
 * shows up as a failure.
 */
using System;
using System.Linq;
using System.Reflection;
using Obrotro.IMA;
using Obrotro.IMA.DynamicStore;
using Obrotro.IMA.SystemServices;
using Xunit;

namespace Ima.Tests
{
    public class DynamicStoreTests
    {
        [Fact]
        public void LastTableOfAnEnumerationStaysUsable()
        {
            // The constructor is not public, so Activator reaches it with NonPublic instance
            // binding flags; its single argument is the stub store that the service calls into.
            DynamicStoreService svc = (DynamicStoreService)Activator.CreateInstance(typeof(DynamicStoreService),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { new TwoTables() }, null);

            // ToList drains the whole enumeration before Last picks the final table, so the table
            // under test is the one left after enumerating has finished. With the stub's order,
            // that table is "Servers".
            Table last = svc.Tables.ToList().Last();

            // The stub answers RemoveRecords with Success for any handle and filter, so this call
            // on the last table is expected to complete without throwing.
            last.RemoveRecords("*");
            Assert.Equal("Servers", last.Name);
        }
    }

    /// <summary>
    /// Stateless stub store: it returns a fixed list of two table names and the same handle for
    /// every table it opens.
    /// </summary>
    public sealed class TwoTables : DynamicStore2
    {
        /// <summary>
        /// The order matters: "Servers" is second, so it is the table the test takes with Last.
        /// </summary>
        public override IMAResult EnumerateTables(out string[] tableNames) { tableNames = new[] { "Sessions", "Servers" }; return IMAResult.Success; }
        /// <summary>
        /// Every table gets the same non-zero handle, 1; the stub keeps no per-table state, so
        /// opening it again or closing it always succeeds.
        /// </summary>
        public override IMAResult OpenTable(string tableName, out IntPtr tableHandle) { tableHandle = new IntPtr(1); return IMAResult.Success; }
        public override IMAResult CloseTableHandle(IntPtr tableHandle) { return IMAResult.Success; }
        public override IMAResult RemoveRecords(IntPtr tableHandle, string filter) { return IMAResult.Success; }
        /// <summary>
        /// Every call from here on throws NotSupportedException, so none of them can be reached by
        /// the table test without failing it.
        /// </summary>
        public override IMAResult CreateRecord(string recordName, out IntPtr recordHandle, uint flags, uint numberOfAttributes) { throw new NotSupportedException(); }
        public override IMAResult CloseRecordHandle(IntPtr recordHandle) { throw new NotSupportedException(); }
        public override IMAResult AddAttribute(IntPtr recordHandle, uint attributeType, uint attributeName, string attributeValue) { throw new NotSupportedException(); }
        public override IMAResult DeleteAttribute(IntPtr recordHandle, uint attributeName) { throw new NotSupportedException(); }
        public override IMAResult QueryAttributeByName(IntPtr recordHandle, uint attributeName, out string attributeValue) { throw new NotSupportedException(); }
        public override IMAResult QueryAttributes(IntPtr recordHandle, out IntPtr attributeSetHandle) { throw new NotSupportedException(); }
        public override IMAResult GetFirstAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue) { throw new NotSupportedException(); }
        public override IMAResult GetNextAttribute(IntPtr attributeSetHandle, out uint attributeName, out string attributeValue) { throw new NotSupportedException(); }
        public override IMAResult CloseAttributeSetHandle(IntPtr attributeSetHandle) { throw new NotSupportedException(); }
        public override IMAResult InsertRecord(IntPtr tableHandle, IntPtr recordHandle) { throw new NotSupportedException(); }
        public override IMAResult RemoveRecords2(IntPtr tableHandle, string filter, bool forceRemotePurge) { throw new NotSupportedException(); }
        public override IMAResult RemoveRecordByName(IntPtr tableHandle, string recordName) { throw new NotSupportedException(); }
        public override IMAResult QueryRecordByName(IntPtr tableHandle, string recordName, out IntPtr recordHandle) { throw new NotSupportedException(); }
        public override IMAResult QueryLocalRecordByName(IntPtr tableHandle, string recordName, out IntPtr recordHandle) { throw new NotSupportedException(); }
        public override IMAResult QueryRecords(IntPtr tableHandle, string filter, out uint count, out IntPtr recordSetHandle) { throw new NotSupportedException(); }
        public override IMAResult QueryLocalRecords(IntPtr tableHandle, string filter, out uint count, out IntPtr recordSetHandle) { throw new NotSupportedException(); }
        public override IMAResult GetFirstRecord(IntPtr recordSetHandle, out IntPtr recordHandle) { throw new NotSupportedException(); }
        public override IMAResult GetNextRecord(IntPtr recordSetHandle, out IntPtr recordHandle) { throw new NotSupportedException(); }
        public override IMAResult CloseRecordSetHandle(IntPtr recordSetHandle) { throw new NotSupportedException(); }
    }
}
