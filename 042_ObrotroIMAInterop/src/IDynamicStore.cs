using System.Collections.Generic;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// Allows IMA objects to be enumerated in the IMA data store.
    /// </summary>
    public interface IDynamicStore
    {
        /// <summary>
        /// Enumerates over the database records.
        /// </summary>
        IEnumerable<DSRecord> EnumerateRecords(string table, string query);
    }
}
