using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace Obrotro.IMA.DynamicStore
{
    /// <summary>
    /// Represents the collection of tables accessible through a DynamicStoreService.
    /// </summary>
    public class TableCollection : IEnumerable<Table>
    {
        DynamicStoreService svc;

        internal TableCollection(DynamicStoreService svc)
        {
            this.svc = svc;
        }

        /// <summary>
        /// Gets a table from this collection of tables.
        /// </summary>
        /// <param name="name">The name of the table to get.</param>
        /// <returns>The Table object with the specified name.</returns>
        /// <remarks>If the collection does not contain a table with the specified name, this method will still return 
        /// a valid Table object, however any operations on that table will fail until the the name is valid.</remarks>
        public Table this[string name]
        {
            // Never fails for unknown names; an invalid name shows up only when the returned Table
            // is used.
            get
            {
                return new Table(svc, name);
            }
        }

        /// <summary>
        /// Returns an enumerator over the collection of tables.
        /// </summary>
        /// <returns>An enumerator of Tables.</returns>
        public IEnumerator<Table> GetEnumerator()
        {
            // Each enumeration asks the service for the current table names again.
            return new TableEnumerator(svc);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new TableEnumerator(svc);
        }
    }

    /// <summary>
    /// Iterates over the set of Tables accessible by a connection to the DynamicStore2 facility.
    /// </summary>
    internal class TableEnumerator : IEnumerator<Table>
    {
        string[] names;
        int index;
        Table currentTable;
        DynamicStoreService svc;

        internal TableEnumerator(DynamicStoreService svc)
        {
            index = -1;
            this.svc = svc;
            // Table names are taken once, when the enumerator is built, and errors are thrown
            // right here; later changes to the store are not seen.
            IMAResult res = svc.Impl.EnumerateTables(out names);
            IMAException.ThrowIfError(res);
        }

        public Table Current
        {
            get
            {
                if (currentTable == null) {
                    throw new InvalidOperationException("No current table");
                }
                return currentTable;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && currentTable != null)
            {
                // The current Table was handed to the caller like the earlier ones, so it is
                // only dropped here and stays the caller's to dispose.
                currentTable = null;
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                if (currentTable == null)
                {
                    throw new InvalidOperationException("No current table");
                }
                return currentTable;
            }
        }

        public bool MoveNext()
        {
            // Stops at the last name; an empty names array returns false on the first call.
            if (index < names.Length - 1)
            {
                index++;
                // The previous currentTable is replaced without being disposed.
                currentTable = new Table(svc, names[index]);
                return true;
            }
            return false;
        }

        public void Reset()
        {
            index = -1;
            // After Reset, Current throws until MoveNext is called again.
            currentTable = null;
        }
    }
}
