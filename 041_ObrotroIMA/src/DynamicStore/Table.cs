using System;
using Obrotro.IMA.SystemServices;

namespace Obrotro.IMA.DynamicStore
{
	/// <summary>
	/// Opens the native table by name on first use. Unless KeepHandleOpen is set, each operation
	/// closes it again, so every call pays for an open and a close.
	/// </summary>
	public sealed class Table : System.IDisposable
	{
		private DynamicStoreService svc;
		private System.IntPtr handle;
		private string name;
		private bool disposed;
		private bool keepHandleOpen;

		internal Table(DynamicStoreService svc, string name) {
			this.svc = svc;
			this.name = name;
			this.handle = System.IntPtr.Zero;
		}

		~Table() {
			this.Dispose(false);
		}

		private void Dispose(bool disposing) {
			// disposed is set even when no handle was open, so any later operation throws
			// ObjectDisposedException.
			if (!this.disposed && this.svc != null && this.handle != System.IntPtr.Zero) {
				DynamicStore2 impl = this.svc.Impl;
				if (impl != null) {
					try {
						this.svc.Impl.CloseTableHandle(this.handle);
					} catch {
						// suppress error
					}
				}
				this.handle = IntPtr.Zero;
			}
			this.disposed = true;
			if (disposing) {
				this.svc = null;
			}
		}

		public void Dispose() {
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Gets or sets a flag to indicate whether the native handle to the table
		/// should be kept open between operations
		/// </summary>
		public bool KeepHandleOpen {
			// Turning this off does not close a handle that is already open until the next
			// operation finishes.
			get { return this.keepHandleOpen; }
			set { this.keepHandleOpen = value; }
		}

		/// <summary>
		/// Gets the name of the dynamic store table
		/// </summary>
		public string Name {
			get { return this.name; }
		}

		/// <summary>
		/// Inserts (Adds) a record into the table
		/// </summary>
		public void Insert(Record record) {
			if (record == null) {
				throw new System.ArgumentNullException("record");
			}
			this.ValidateHandle();
			// The finally closes a per-operation handle even when the native call fails or throws.
			try {
				IMAResult retVal = this.svc.Impl.InsertRecord(this.handle, record.Handle);
				CheckAndThrow(retVal);
			} finally {
				this.CloseHandleAfterOperation();
			}
		}

		/// <summary>
		/// Deletes all records from the table, based on a given filter expression. To delete all records in the
		/// table, pass a filter of "*"
		/// </summary>
		public void RemoveRecords(Filter filter) {
			if (filter == null) {
				throw new System.ArgumentNullException("filter");
			}
			this.RemoveRecords(filter.ToString());
		}

		/// <summary>
		/// Deletes all records from the table, based on a given filter expression. To delete all records in the
		/// table, pass a filter of "*"
		/// </summary>
		public void RemoveRecords(string filter) {
			this.ValidateHandle();
			try {
				// This overload calls RemoveRecords rather than RemoveRecords2, so no remote-purge
				// choice is passed.
				IMAResult retVal = this.svc.Impl.RemoveRecords(this.handle, filter);
				CheckAndThrow(retVal);
			} finally {
				this.CloseHandleAfterOperation();
			}
		}

		/// <summary>
		/// Deletes all records from the table, based on a given filter expression. To delete all records in the
		/// table, pass a filter of "*"
		/// </summary>
		public void RemoveRecords(Filter filter, bool forceRemotePurge) {
			if (filter == null) {
				throw new System.ArgumentNullException("filter");
			}
			RemoveRecords(filter.ToString(), forceRemotePurge);
		}

		/// <summary>
		/// Deletes all records from the table, based on a given filter expression. To delete all records in the
		/// table, pass a filter of "*"
		/// </summary>
		public void RemoveRecords(string filter, bool forceRemotePurge) {
			if (filter == null) {
				throw new System.ArgumentNullException("filter");
			}
			this.ValidateHandle();
			try {
				IMAResult retVal = this.svc.Impl.RemoveRecords2(this.handle, filter.ToString(), forceRemotePurge);
				CheckAndThrow(retVal);
			} finally {
				this.CloseHandleAfterOperation();
			}
		}

		/// <summary>
		/// Removes a record by its unique name
		/// </summary>
		public bool Remove(string name) {
			this.ValidateHandle();
			try {
				IMAResult retVal = this.svc.Impl.RemoveRecordByName(this.handle, name);
				// A missing record returns false. Other errors throw.
				if (retVal == IMAResult.EntryNotFound) {
					return false;
				}
				CheckAndThrow(retVal);
				return true;
			} finally {
				this.CloseHandleAfterOperation();
			}
		}

		/// <summary>
		/// Returns a collection of all the records in the table. (includes folded records)
		/// </summary>
		public RecordCollection AllRecords {
			get {
				// "*" matches every record, and false selects the farm-wide store rather than the
				// local one.
				return this.Search("*", false);
			}
		}

		/// <summary>
		/// Returns a collection of all the records in the table from the local store
		/// </summary>
		public RecordCollection LocalRecords {
			get {
				return this.Search("*", true);
			}
		}

		/// <summary>
		/// Returns a record by its unique name
		/// </summary>
		public Record this[string name] {
			get {
				try {
					this.ValidateHandle();
					System.IntPtr position;
					IMAResult retVal = this.svc.Impl.QueryRecordByName(this.handle, name, out position);
					CheckAndThrow(retVal);
					// The returned record owns its native handle, so the caller should dispose it.
					return new Record(this.svc, position, true);
				} finally {
					this.CloseHandleAfterOperation();
				}
			}
		}

		/// <summary>
		/// Find a record by its unique name. Returns the Record unless an error occurs.
		/// </summary>
		/// <param name="name">Unique name of the record to retrieve</param>
		/// <param name="local">Indicates whether to query the local or global store</param>
		public Record GetRecord(string name, bool local) {
			this.ValidateHandle();
			try {
				System.IntPtr position;
				IMAResult retVal;
				if (local) {
					retVal = this.svc.Impl.QueryLocalRecordByName(this.handle, name, out position);
				} else {
					retVal = this.svc.Impl.QueryRecordByName(this.handle, name, out position);
				}
				CheckAndThrow(retVal);
				return new Record(this.svc, position, true);
			} finally {
				this.CloseHandleAfterOperation();
			}
		}


		/// <summary>
		/// Find a record by its unique name. Returns null if a failure was indicated.
		/// </summary>
		/// <param name="name">Unique name of the record to retrieve</param>
		/// <param name="local">Indicates whether to query the local or global store</param>
		public Record TryGetRecord(string name, bool local) {
			this.ValidateHandle();
			try {
				System.IntPtr position;
				IMAResult retVal;
				if (local) {
					retVal = this.svc.Impl.QueryLocalRecordByName(this.handle, name, out position);
				} else {
					retVal = this.svc.Impl.QueryRecordByName(this.handle, name, out position);
				}
				// Any error, not only a missing entry, yields null, so the caller sees failure and
				// absence the same way.
				if (retVal.IsError || position == IntPtr.Zero) {
					// assume not found
					return null;
				}
				return new Record(this.svc, position, true);
			} finally {
				this.CloseHandleAfterOperation();
			}
		}

		/// <summary>
		/// Searches the table using a filter
		/// </summary>
		/// <param name="filter">Filter string specifying the records to find</param>
		/// <param name="local">Whether to send to pass the query to the local (true) or global dynamic store</param>
		public RecordCollection Search(Filter filter, bool local) {
			if (filter == null) {
				throw new System.ArgumentNullException("filter");
			}
			return this.Search(filter.ToString(), local);
		}

		/// <summary>
		/// Searches the table using a filter
		/// </summary>
		/// <param name="filter">Filter string specifying the records to find</param>
		/// <param name="local">Whether to send to pass the query to the local (true) or global dynamic store</param>
		public RecordCollection Search(string filter, bool local) {
			this.ValidateHandle();
			try {
				uint count;
				System.IntPtr position;
				IMAResult retVal;
				if (local) {
					retVal = this.svc.Impl.QueryLocalRecords(this.handle, filter, out count, out position);
				} else {
					retVal = this.svc.Impl.QueryRecords(this.handle, filter, out count, out position);
				}
				CheckAndThrow(retVal);
				// The collection receives the native record-set handle and the match count
				// reported by the query.
				return new RecordCollection(this.svc, position, count);
			} finally {
				this.CloseHandleAfterOperation();
			}
		}

		/// <summary>
		/// Searches the table using a filter
		/// </summary>
		public RecordCollection Search(Filter filter) {
			if (filter == null) {
				throw new System.ArgumentNullException("filter");
			}
			return Search(filter.ToString(), false);
		}
		/// <summary>
		/// Searches the table using a filter
		/// </summary>
		public RecordCollection Search(string filter) {
			// Defaults to the farm-wide store.
			return Search(filter, false);
		}

		private static void CheckAndThrow(IMAResult result) {
			if (result.IsError) {
				throw new IMAException(result);
			}
		}

		private void ValidateHandle() {
			if (this.disposed) {
				throw new System.ObjectDisposedException(this.name);
			}
			if (this.handle == System.IntPtr.Zero) {
				// The handle is opened straight into the field, so all operations share it until
				// it is closed.
				IMAResult retVal = this.svc.Impl.OpenTable(this.name, out this.handle);
				if (retVal.IsError) {
					// A failed open marks the table disposed, so every later call throws
					// ObjectDisposedException instead of trying to open again.
					this.disposed = true;
					throw new IMAException(retVal);
				}
			}
		}

		private void CloseHandleAfterOperation() {
			// With KeepHandleOpen set this does nothing, leaving the handle for Dispose or the
			// finalizer to close.
			if (!this.keepHandleOpen && this.handle != System.IntPtr.Zero) {
				this.svc.Impl.CloseTableHandle(this.handle);
				this.handle = IntPtr.Zero;
			}
		}
	}
}
