/*
 * Holds the search parameters (context id, DN, scope, filter and a cache flag) and gives them to a
 * new DirectorySearchResultsEnumerator each time the collection is enumerated. The constructor
 * only stores values, so each enumeration gets a fresh enumerator built from the settings current
 * at that moment. DirectoryEntry.Search builds it from the entry's context id and DN.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.IMA.PersistentStore
{
	public sealed class
		DirectorySearchCollection : IEnumerable<DirectoryEntry>
	{
		private DirectoryContext directoryContext;
        private UInt32 contextId;
		private string distinguishedName;
		private DirectorySearchScope scope;
		private string filter;
        private bool readFromCache;

        internal DirectorySearchCollection (DirectoryContext directoryContext, UInt32 contextId,
            string distinguishedName, DirectorySearchScope scope, string filter)
		{
			this.directoryContext = directoryContext;
			this.contextId = contextId;
			this.distinguishedName = distinguishedName;
			this.scope = scope;
			this.filter = filter;
            // Defaults to true. Set ReadFromCache before enumerating, because GetEnumerator passes
            // the flag's current value into each new enumerator.
            this.readFromCache = true;
		}

        public bool ReadFromCache
        {
            get {
                return readFromCache;
            }
            set {
                readFromCache = value;
            }
        }

        public IEnumerator<DirectoryEntry> GetEnumerator()
        {
			return new DirectorySearchResultsEnumerator (directoryContext, contextId, distinguishedName, scope, filter, readFromCache);
        }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
            return new DirectorySearchResultsEnumerator (directoryContext, contextId, distinguishedName, scope, filter, readFromCache);
		}
    }
}
