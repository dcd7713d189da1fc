/*
 * Record wraps a native dynamic store record handle and reads, adds and deletes its attributes
 * through the service's Impl object. Error results become IMAException, and EntryNotFound becomes
 * null or false. RecordEnumerator walks a native record set, handing out Record objects that
 * borrow the set's position handles, and closes the set handle on disposal.
 */
using System.Collections.Generic;
using Obrotro.IMA.SystemServices;

namespace Obrotro.IMA.DynamicStore
{
	// class to represent a DynamicStore record
	public sealed class Record : System.IDisposable
	{
		private DynamicStoreService svc;
		private System.IntPtr handle;
		/// <summary>
		/// When false, the handle belongs to something else, such as a record set, and disposal
		/// leaves it open.
		/// </summary>
		private bool ownsHandle;

		internal Record(DynamicStoreService svc, System.IntPtr handle, bool ownsHandle) {
			this.svc = svc;
			this.handle = handle;
			this.ownsHandle = ownsHandle;
		}

		~Record() {
			this.Dispose(false);
		}

		private void Dispose(bool disposing) {
			// Only owned, non-zero handles are closed, and only while the service and its Impl
			// still exist; a failing close is swallowed so it does not escape disposal or
			// finalization.
			if (this.ownsHandle && this.handle != System.IntPtr.Zero && this.svc != null) {
				DynamicStore2 impl = this.svc.Impl;
				if (impl != null) {
					try {
						impl.CloseRecordHandle(this.handle);
					} catch {
						// suppress
					}
				}
				this.handle = System.IntPtr.Zero;
			}
			if (disposing) {
				this.svc = null;
			}
			System.GC.SuppressFinalize(this);
		}

		public void Dispose() {
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Gets the native handle of the record. For internal use only.
		/// </summary>
		internal System.IntPtr Handle {
			get { return this.handle; }
		}

		/// <summary>
		/// Adds an attribute name/value to the record
		/// </summary>
		public void Add(AttributeName name, AttributeType type, string value) {
			IMAResult retVal = this.svc.Impl.AddAttribute(this.handle, (uint)type, name.Value, value);
			if (retVal.IsError) {
				throw new IMAException(retVal);
			}
		}

		/// <summary>
		/// Deletes an attribute by name from the record
		/// </summary>
		public bool Delete(AttributeName name) {
			IMAResult retVal = this.svc.Impl.DeleteAttribute(this.handle, name.Value);
			if (retVal == IMAResult.EntryNotFound) {
				return false;
			}
			if (retVal.IsError) {
				throw new IMAException(retVal);
			}
			return true;
		}

		/// <summary>
		/// Returns the value for a given attribute name
		/// </summary>
		public string this[AttributeName name] {
			get {
				string value;
				IMAResult retVal = this.svc.Impl.QueryAttributeByName(this.handle, name.Value, out value);
				if (retVal == IMAResult.EntryNotFound) {
					return null;
				}
				if (retVal.IsError) {
					throw new IMAException(retVal);
				}
				return value;
			}
		}

		/// <summary>
		/// Returns an enumeration of all attributes in the record
		/// </summary>
		public IEnumerable<AttributeRecord> Attributes {
			get {
				System.IntPtr hAttrSet;
				// Because this getter is an iterator, nothing runs, not even this query, until
				// enumeration starts, and the query repeats for each new enumeration.
				IMAResult retVal = this.svc.Impl.QueryAttributes(this.handle, out hAttrSet);
				IMAException.ThrowIfError(retVal);
				try {
					uint name;
					string value;
					retVal = this.svc.Impl.GetFirstAttribute(hAttrSet, out name, out value);
					IMAException.ThrowIfError(retVal);
					yield return new AttributeRecord(new AttributeName(name), value);
					// EntryNotFound ends the loop normally; any other error result throws, which
					// still runs the finally block.
					while ((retVal = this.svc.Impl.GetNextAttribute(hAttrSet, out name, out value)) != IMAResult.EntryNotFound) {
						IMAException.ThrowIfError(retVal);
						yield return new AttributeRecord(new AttributeName(name), value);
					}
				} finally {
					// Runs when the loop ends, when an error throws, or when the caller stops
					// early and disposes the enumerator.
					this.svc.Impl.CloseAttributeSetHandle(hAttrSet);
				}
			}
		}
	}

	// used internally for an enumeration
	internal sealed class RecordEnumerator : System.Collections.Generic.IEnumerator<Record>
	{
		private DynamicStoreService svc;
		private System.IntPtr handle;
		private Record currentRecord;

		internal RecordEnumerator(DynamicStoreService svc, System.IntPtr handle) {
			this.svc = svc;
			this.handle = handle;
		}

		~RecordEnumerator() {
			this.Dispose(false);
		}

		private void Dispose(bool disposing) {
			// The current Record is disposed only on explicit disposal; because it does not own
			// its handle, that frees no native resource.
			if (this.handle != System.IntPtr.Zero && this.svc != null) {
				DynamicStore2 impl = this.svc.Impl;
				if (impl != null) {
					try {
						impl.CloseRecordSetHandle(this.handle);
					} catch {
						// suppress
					}
				}
				this.handle = System.IntPtr.Zero;
			}
			if (disposing) {
				this.svc = null;
				if (this.currentRecord != null) {
					this.currentRecord.Dispose();
					this.currentRecord = null;
				}
			}
		}

		public void Dispose() {
			this.Dispose(true);
		}

		public Record Current {
			get {
				if (this.currentRecord == null) {
					throw new System.InvalidOperationException("No currentAttribute record");
				}
				return this.currentRecord;
			}
		}

		System.Object System.Collections.IEnumerator.Current {
			get {
				if (this.currentRecord == null) {
					throw new System.InvalidOperationException("No currentAttribute record");
				}
				return this.currentRecord;
			}
		}

		public bool MoveNext() {
			System.IntPtr position;
			IMAResult retVal;
			// A null current record means nothing has been returned since construction or Reset,
			// so reading starts from the set's first record.
			if (this.currentRecord == null) {
				retVal = this.svc.Impl.GetFirstRecord(this.handle, out position);
			} else {
				retVal = this.svc.Impl.GetNextRecord(this.handle, out position);
			}
			if (retVal == IMAResult.EntryNotFound) {
				return false;
			}
			if (retVal.IsError) {
				throw new IMAException(retVal, "Can't retrieve record");
			}
			// ownsHandle is false because the position handle belongs to the record set, which
			// this enumerator closes.
			this.currentRecord = new Record(this.svc, position, false);
			return true;
		}

		public void Reset() {
			// Clearing the current record makes the next MoveNext start again with GetFirstRecord.
			this.currentRecord = null;
		}
	}
}
