/*
 * Declares delegate signatures for unmanaged IMA data store functions, all but the free-memory one
 * returning an Int32 status. Handles pass from call to call: OpenTable yields a table handle,
 * QueryRecords turns it and a filter into a record set walked by GetFirstRecord and GetNextRecord,
 * and QueryAttributes turns a record into an attribute set walked the same way. Each handle kind
 * has its own Close delegate.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.IMA.Interop
{
    #region Unmanaged Interface Function Delegates

    internal delegate Int32 IMA_CloseAttributeSetHandleDelegate(IntPtr attributeSetHandle);

    internal delegate Int32 IMA_CloseRecordHandleDelegate(IntPtr recordHandle);

    internal delegate Int32 IMA_CloseRecordSetHandleDelegate(IntPtr recordSetHandle);

    internal delegate Int32 IMA_CloseTableHandleDelegate(IntPtr tableHandle);

    internal delegate Int32 IMA_EnumerateTablesDelegate([ Out ] out IntPtr/*IMA_TABLE_NAME ** */ tableNames, [Out] out UInt32 /* IMA_UI32_ORDINAL * */ count);

    internal delegate Int32 IMA_GetFirstAttributeDelegate(IntPtr attributeSetHandle, [Out] out UInt32 attributeName , [Out] out IntPtr/*IMA_REPLICATION_VALUE ** */ attributeValue);

    internal delegate Int32 IMA_GetFirstRecordDelegate(IntPtr recordSetHandle, [ Out ] out IntPtr/* SLRecordHandle * */ recordHandle);

    internal delegate Int32 IMA_GetNextAttributeDelegate(IntPtr attributeSetHandle, [Out] out UInt32 attributeName, [Out] out IntPtr/*IMA_REPLICATION_VALUE ** */ attributeValue);

    internal delegate Int32 IMA_GetNextRecordDelegate(IntPtr recordSetHandle, [ Out ] out IntPtr/* SLRecordHandle * */ recordHandle);

    /// <summary>
    /// Table names here and filters in QueryRecords are marshalled as LPWStr, UTF-16 strings.
    /// </summary>
    internal delegate Int32 IMA_OpenTableDelegate([MarshalAs(UnmanagedType.LPWStr)]String tableName, [ Out ] out IntPtr/* IMA_TABLE_HANDLE * */ tableHandle);

    internal delegate Int32 IMA_QueryAttributesDelegate(IntPtr recordHandle, [Out] out IntPtr/*IMA_ATTRIBUTE_SET_HANDLE **/ attributeSetHandle);

    internal delegate Int32 IMA_QueryRecordsDelegate(IntPtr tableHandle, [MarshalAs(UnmanagedType.LPWStr)]String filter, [ Out ] out UInt32/* IMA_RECORDS_COUNT * */ count, [Out] out IntPtr/*IMA_RECORD_SET_HANDLE ** */ recordSetHandle);

    internal delegate void IMA_SLFreeMemoryDelegate(IntPtr ptr);

    #endregion
}
