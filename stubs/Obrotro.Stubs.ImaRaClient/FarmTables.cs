// Stand-in for the dynamic store tables of the XenApp farm that the native remote access client
// reads and writes: in-memory tables of named records (names compared without case) holding
// numbered, typed string attributes.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Obrotro.IMA;

namespace Obrotro.Stubs.ImaRaClient
{
    internal sealed class FarmTables
    {
        private const int TableNameChars = 256;

        private readonly ImaFarm farm;
        private readonly Dictionary<string, Dictionary<string, FarmRecord>> tables = new Dictionary<string, Dictionary<string, FarmRecord>>(StringComparer.OrdinalIgnoreCase);

        public FarmTables(ImaFarm farm)
        {
            this.farm = farm;
        }

        public int OpenTable(string tableName, out IntPtr handle)
        {
            handle = IntPtr.Zero;
            if (String.IsNullOrEmpty(tableName))
                return IMAResult.InvalidArgument.Value;
            lock (this.tables)
            {
                // Tables come into being when first opened.
                if (!this.tables.ContainsKey(tableName))
                    this.tables[tableName] = new Dictionary<string, FarmRecord>(StringComparer.OrdinalIgnoreCase);
            }
            handle = this.farm.NewHandle(new TableHandle { Name = tableName });
            return IMAResult.Success.Value;
        }

        public int CreateRecord(string recordName, out IntPtr handle, uint flags, uint maxAttributes)
        {
            handle = IntPtr.Zero;
            if (String.IsNullOrEmpty(recordName))
                return IMAResult.InvalidArgument.Value;
            handle = this.farm.NewHandle(new FarmRecord { Name = recordName, Flags = flags, MaxAttributes = maxAttributes });
            return IMAResult.Success.Value;
        }

        public int AddAttribute(IntPtr recordHandle, uint type, uint name, string value)
        {
            FarmRecord record = this.farm.Handle<FarmRecord>(recordHandle);
            if (record == null)
                return IMAResult.InvalidArgument.Value;
            lock (record)
            {
                record.Attributes.RemoveAll(a => a.Name == name);
                if (record.Attributes.Count >= record.MaxAttributes)
                    return IMAResult.TooBusy.Value;
                record.Attributes.Add(new FarmAttribute { Name = name, Type = type, Value = value });
            }
            return IMAResult.Success.Value;
        }

        public int InsertRecord(IntPtr tableHandle, IntPtr recordHandle)
        {
            Dictionary<string, FarmRecord> table = Table(tableHandle);
            FarmRecord record = this.farm.Handle<FarmRecord>(recordHandle);
            if (table == null || record == null)
                return IMAResult.InvalidArgument.Value;
            lock (this.tables)
                table[record.Name] = record;
            return IMAResult.Success.Value;
        }

        public int QueryRecordByName(IntPtr tableHandle, string recordName, out IntPtr recordHandle)
        {
            recordHandle = IntPtr.Zero;
            Dictionary<string, FarmRecord> table = Table(tableHandle);
            if (table == null)
                return IMAResult.InvalidArgument.Value;
            FarmRecord record;
            lock (this.tables)
            {
                if (!table.TryGetValue(recordName ?? String.Empty, out record))
                    return IMAResult.EntryNotFound.Value;
            }
            recordHandle = this.farm.NewHandle(record);
            return IMAResult.Success.Value;
        }

        public int RemoveRecordByName(IntPtr tableHandle, string recordName)
        {
            Dictionary<string, FarmRecord> table = Table(tableHandle);
            if (table == null)
                return IMAResult.InvalidArgument.Value;
            lock (this.tables)
                return table.Remove(recordName ?? String.Empty) ? IMAResult.Success.Value : IMAResult.EntryNotFound.Value;
        }

        public int QueryAttributes(IntPtr recordHandle, out IntPtr setHandle)
        {
            setHandle = IntPtr.Zero;
            FarmRecord record = this.farm.Handle<FarmRecord>(recordHandle);
            if (record == null)
                return IMAResult.InvalidArgument.Value;
            AttributeSet set = new AttributeSet();
            lock (record)
                set.Attributes = record.Attributes.ToArray();
            setHandle = this.farm.NewHandle(set);
            return IMAResult.Success.Value;
        }

        public int NextAttribute(IntPtr setHandle, bool first, out uint name, out string value)
        {
            name = 0;
            value = null;
            AttributeSet set = this.farm.Handle<AttributeSet>(setHandle);
            if (set == null)
                return IMAResult.InvalidArgument.Value;
            set.Position = first ? 0 : set.Position + 1;
            if (set.Position >= set.Attributes.Length)
                return IMAResult.EntryNotFound.Value;
            name = set.Attributes[set.Position].Name;
            value = set.Attributes[set.Position].Value;
            return IMAResult.Success.Value;
        }

        public int CloseHandle(IntPtr handle)
        {
            return this.farm.Take<object>(handle) == null ? IMAResult.InvalidArgument.Value : IMAResult.Success.Value;
        }

        /// <summary>
        /// Table names in fixed fields of 256 UTF-16 characters, in native memory.
        /// </summary>
        public int EnumerateTables(out IntPtr buffer, out uint count)
        {
            List<string> names;
            lock (this.tables)
                names = new List<string>(this.tables.Keys);
            int fieldBytes = TableNameChars * 2;
            buffer = Marshal.AllocHGlobal(Math.Max(fieldBytes * names.Count, 1));
            for (int i = 0; i < names.Count; i++)
            {
                byte[] field = new byte[fieldBytes];
                byte[] text = Encoding.Unicode.GetBytes(names[i]);
                Array.Copy(text, field, Math.Min(text.Length, fieldBytes - 2));
                Marshal.Copy(field, 0, buffer + i * fieldBytes, fieldBytes);
            }
            count = (uint)names.Count;
            return IMAResult.Success.Value;
        }

        private Dictionary<string, FarmRecord> Table(IntPtr handle)
        {
            TableHandle table = this.farm.Handle<TableHandle>(handle);
            if (table == null)
                return null;
            lock (this.tables)
                return this.tables[table.Name];
        }

        private sealed class TableHandle
        {
            public string Name;
        }

        private sealed class AttributeSet
        {
            public FarmAttribute[] Attributes;
            public int Position;
        }
    }

    internal sealed class FarmRecord
    {
        public string Name;
        public uint Flags;
        public uint MaxAttributes;
        public readonly List<FarmAttribute> Attributes = new List<FarmAttribute>();
    }

    internal sealed class FarmAttribute
    {
        public uint Name;
        public uint Type;
        public string Value;
    }
}
