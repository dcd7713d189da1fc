using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;

namespace Obrotro.Cmp
{
	#region LocationEventArgs

	/// <summary>
	/// Location event arguments.
	/// </summary>
	internal class LocationEventArgs : EventArgs
	{
		/// <summary>
		/// Guid of the report kind, telling the civic and geographic report consumers apart.
		/// </summary>
		public Guid ReportType { get; set; }

		public ILocationReportInternal LocationReport { get; set; }
	}

	#endregion

	#region IdGenerator

	/// <summary>
	/// Generate a message identifier to uniquely identify a method call.
	/// The CMP SDK SDK does not allow for asynchronous methods so generating the 
	/// identifies provides a simple mechanism to correlate the call to the method 
	/// </summary>
	internal class IdGenerator
	{
		/// <summary>
		/// RNGCryptoServiceProvider is used to generate a random value
		/// </summary>
		private System.Security.Cryptography.RNGCryptoServiceProvider generator = new System.Security.Cryptography.RNGCryptoServiceProvider();

		/// <summary>
		/// Initializes a new instance of the IdGenerator class.
		/// </summary>
		public IdGenerator()
		{
		}

		/// <summary>
		/// Generate a random id
		/// </summary>
		/// <returns>The generated Id</returns>
		public int Generate()
		{
			// Builds an int from four random bytes, big-endian. Any value is possible, including
			// zero and negatives: bytes 0x80,0,0,1 give -2147483647.
			int value = 0;

			byte[] bytes = new byte[4];

			generator.GetBytes(bytes);
			// The byte is promoted to int before shifting, so a top byte of 0x80 or more sets the
			// sign bit.
			value |= bytes[0] << 24;
			value |= bytes[1] << 16;
			value |= bytes[2] << 8;
			value |= bytes[3];

			return value;
		}
	}

	#endregion

	/// <summary>
	/// The LocationProvider class provides primary access the Location Manager functionality, namely
	/// the generation of location reports.
	/// </summary>
	/// <remarks>
	/// The high-level class contains two primary members, the civic location report and the geographic location report.
	/// To use this class register for an change events on one of the reports, then call the TriggerReport method on that 
	/// report to generate an event with the location data.
	/// </remarks>
	public class LocationProvider : IDisposable
	{
		#region Data Members

		/// <summary>
		/// Provider implementation.
		/// </summary>
		private readonly LocationProviderImp pimpl;

		/// <summary>
		/// Civic location report.
		/// </summary>
		private readonly CivicReportImp civicReport;

		/// <summary>
		/// Geographic location report.
		/// </summary>
		private readonly GeoReportImp geoReport;

		#endregion

		#region Public Methods
		/// <summary>
		/// Initializes a new instance of the LocationProvider class.
		/// </summary>
		public LocationProvider()
		{
			// The implementation must exist before the two reports, because both are built around
			// it.
			pimpl = new LocationProviderImp();
			civicReport = new CivicReportImp(pimpl);
			geoReport = new GeoReportImp(pimpl);
		}

		/// <summary>
		/// Provides a civic representation of the current location.
		/// </summary>
		/// <value>An instance of the civic ILocationReport object.</value>
		public ILocationReport<CivicAddress> CivicReport
		{
			get { return civicReport; }
		}

		/// <summary>
		/// Provides a geographic representation of the current location.
		/// </summary>
		/// <value>An instance of the geographic ILocationReport object.</value>
		public ILocationReport<GeoLocation> GeoReport
		{
			get { return geoReport; }
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Dispose of aquired resources
		/// </summary>
		public void Dispose()
		{
			// The reports are disposed before the implementation they use, so the COM object is
			// released last.
			civicReport.Dispose();
			geoReport.Dispose();
			pimpl.Dispose();

			GC.SuppressFinalize(this);
		}

		#endregion

		#region LocationProvider Private Class

		/// <summary>
		/// Provides access to the underlying COM implementation
		/// </summary>
		private class LocationProviderImp : ILocationProvider, ILocationEvents, IDisposable
		{
			#region ILocationEvents Members

			/// <summary>
			/// LocationChanged event source
			/// </summary>
			public event EventHandler<LocationEventArgs> LocationChanged;

			/// <summary>
			/// Object state lock
			/// </summary>
			private object stateLock = new object();

			#endregion

			#region ILocationProvider Members

			/// <summary>
			/// Initializes a new instance of LocationProviderImp class.
			/// </summary>
			internal LocationProviderImp()
			{
				// Captures the dispatcher of the constructing thread; later callbacks are
				// marshalled back to this thread.
				this.dispatcher = Dispatcher.CurrentDispatcher;

				// Check responsiveness of the dispatcher.
				if (this.dispatcher != null)
				{
					// The flag is set only once this thread's dispatcher actually runs the queued
					// item. Until then, ExternalDispatch runs actions inline so they are not
					// queued on a dispatcher that is never pumped.
					this.dispatcher.BeginInvoke((Action)(() => { lock (this.stateLock)
						{
							this.dispatcherResponsive = true;
						} }), DispatcherPriority.Send);
				}

				try
				{
					// Creating the COM object can fail with a cast or COM error; both are wrapped
					// in LocationException so callers see a single exception type.
					this.location = (ILocation)new COMLocation();
				}
				catch (InvalidCastException error)
				{
					Diagnostics.TraceException(System.Reflection.MethodBase.GetCurrentMethod(), error);
					throw new LocationException(error.Message, error);
				}
				catch (COMException error)
				{
					Diagnostics.TraceException(System.Reflection.MethodBase.GetCurrentMethod(), error);
					throw new LocationException(error.Message, error);
				}
			}

			/// <summary>
			/// Increment the COM call reference count
			/// </summary>
			/// <returns>The ILocation COM object</returns>
			public ILocation IncrementCom()
			{
				ILocation retLocation = null;

				lock (this.stateLock)
				{
					// Once disposed, it returns null and leaves the count unchanged, so callers
					// must check for null before making COM calls.
					if (0 == Interlocked.Read(ref disposed))
					{
						// Each non-null result must be paired with a DecrementCom; otherwise
						// OnDispose waits forever.
						this.comCallRefCount++;
						retLocation = this.location;
					}
				}

				return retLocation;
			}

			/// <summary>
			/// Decrement the COM call reference count
			/// </summary>
			/// <param name="location">the ILocation COM object obtained by the matching IncrementCom</param>
			public void DecrementCom(ILocation location)
			{
				lock (this.stateLock)
				{
					// A null location came from a refused IncrementCom that never raised the
					// count, so it must not be decremented.
					if (null != location && this.comCallRefCount > 0)
					{
						this.comCallRefCount--;
					}
				}
			}

			/// <summary>
			/// Gets the ILocationEvents interface
			/// </summary>
			public ILocationEvents EventConsumer
			{
				get { return this; }
			}

            /// <summary>
            /// Asynchronously executes the specified action
            /// </summary>
            /// <param name="action">The action to execute</param>
			public void ExternalDispatch(Action action)
			{
				if (null != action)
				{
					// If the dispatcher has not yet proven responsive, the action runs on the
					// calling thread instead.
					if (this.DispatchToUiThread)
					{
						this.dispatcher.BeginInvoke(action);
					}
					else
					{
						action.Invoke();
					}
				}
			}

			/// <summary>
			/// Gets the timeout for blocking calls
			/// 60 seconds
			/// </summary>
			public TimeSpan WaitTimeout
			{
				get { return TimeSpan.FromSeconds(60); }
			}

			/// <summary>
			/// Gets a value indicating whether the specified method can dispatch onto the main UI.
			/// </summary>
			/// <value>
			/// 	<c>true</c> if the specified method can dispatch onto the main UI thread and the given work
			/// would be better off there; otherwise, <c>false</c>.
			/// </value>
			private bool DispatchToUiThread
			{
				get
				{
					bool useDispatcher;
					lock (this.stateLock)
					{
						useDispatcher = (null != this.dispatcher && this.dispatcherResponsive);
					}
					return useDispatcher;
				}
			}

            /// <summary>
            /// Report callback function for location changed events
            /// </summary>
            /// <param name="reportType">The type of report</param>
            /// <param name="locationReport">the report object</param>
			public void OnLocationChanged(ref Guid reportType, ILocationReportInternal locationReport)
			{
				this.LocationChanged.Raise(this, new LocationEventArgs() { LocationReport = locationReport, ReportType = reportType});
			}

			/// <summary>
			/// Report callback function for location status events
			/// </summary>
			/// <param name="reportType">The type of report</param>
			/// <param name="newStatus">current status</param>
			public void OnStatusChanged(ref Guid reportType, LocationReportStatus newStatus)
			{
				// Not Implemented
			}

			/// <summary>
			/// Dispose of resources
			/// </summary>
			public void Dispose()
			{
				this.OnDispose();
				GC.SuppressFinalize(this);
			}

			#endregion

			#region Private Methods

			/// <summary>
			/// Disposes the internal COM object.
			/// </summary>
			private void OnDispose()
			{
				// CompareExchange makes only the first Dispose do the release; later calls return
				// immediately.
				if (0 == Interlocked.CompareExchange(ref this.disposed, 1, 0))
				{
					bool wait = true;
					// Polls every 5 ms until in-flight COM calls finish, so the object is never
					// released while one is still using it. New calls are already refused because
					// disposed is set.
					while (wait)
					{
						lock (this.stateLock)
						{
							wait = (this.comCallRefCount > 0);
						}

						if (wait)
						{
							Thread.Sleep(5);
						}
					}

					// Free back-end resources for LocationProvider class.
					if (null != this.location)
					{
						// Release happens only after the count reaches zero, which also keeps the
						// release from happening twice.
						Marshal.ReleaseComObject(this.location);
						this.location = null;
					}
				}
			}

			#endregion

			#region Data Members

			/// <summary>
			/// Non-zero once this instance has been disposed
			/// </summary>
			private long disposed;

			/// <summary>
			/// ILocation COM object
			/// </summary>
			private ILocation location = null;

			/// <summary>
			/// WPF dispatcher associated with the thread owning this LocationProviderImp.
			/// </summary>
			private readonly Dispatcher dispatcher;

			/// <summary>
			/// The number of outstanding process to the ILocation COM object
			/// </summary>
			private Int64 comCallRefCount = 0;

			/// <summary>
			/// Indicates if the dispatcher registered with this Location Provider instance
			/// is responsive.
			/// </summary>
			/// <remarks>
			/// This flag will be set to the responsive state (true) by the dispatcher itself
			/// so as to gaurantee proper functioning of the Location manager.
			/// </remarks>
			private bool dispatcherResponsive;

			#endregion
		}

		#endregion
	}
}
