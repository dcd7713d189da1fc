using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Obrotro.Cmp
{
   using Obrotro.Cmp.Properties;

   /// <summary>
   /// Implements one report type on top of a shared provider: each Begin method queues its work on
   /// the thread pool, completes a CmpAsync tagged for that operation, and hands the caller's
   /// callback to the provider's external dispatcher. The blocking methods are just Begin followed
   /// by End.
   /// </summary>
   internal class GeoReportImp : ILocationReport<GeoLocation>, IDisposable
   {
      /// <summary>
      /// Every COM call on this class passes this identifier by ref, so each call copies it into a
      /// local first; a static readonly field cannot be passed by ref.
      /// </summary>
      private static readonly Guid ReportID = new Guid("7FED806D-0EF8-4f07-80AC-36A0BEAE3134");

      /// <summary>
      /// Each tag is handed to CmpAsync at Begin and checked again at End, so a result from one
      /// operation cannot be ended by another operation's End method. The tags must stay distinct
      /// from one another.
      /// </summary>
      private const string GetGeoLocationReportAsyncTag = "getgeoreport";

      private const string GetGeoReportAccuracyAsyncTag = "GetGeoAccuracy";

      private const string GetGeoReportIntervalAsyncTag = "GetGeoInterval";

      private const string GetGeoReportStatusAsyncTag = "GetGeoStatus";

      private const string SetGeoReportAccuracyAsyncTag = "SetGeoAccuracy";

      private const string SetGeoReportIntervalAsyncTag = "SetGeoInterval";

      private const string StartGeoEventsAsyncTag = "StartGeo";

      private const string StopGeoEventsAsyncTag = "StopGeo";

      /// <summary>
      /// Guards the registration flag, the event-enabled flag, the caller count and the last
      /// report. The locks are only held for field access and never around COM calls or callbacks.
      /// </summary>
      private readonly object stateLock = new Object();

      /// <summary>
      /// Set when the first report of this type arrives after registering, and reset whenever
      /// registration is cleared. Disposal closes it and sets it to null, so every use checks for
      /// null first.
      /// </summary>
      private ManualResetEvent firstGeoLocationReportAvailable = new ManualResetEvent(false);

      /// <summary>
      /// Holds 0 or 1 and is changed only by Interlocked in OnDispose, so the teardown runs at most
      /// once.
      /// </summary>
      private long disposed;

      private GeoLocation lastGeoLocationReport;

      private bool latLongEventsEnabled = false;

      private bool geoLocationReportsRegistered;

      /// <summary>
      /// Counts GetReport calls that are in progress. Unregistering is held off while this is above
      /// zero, so a waiting reader still receives its first report.
      /// </summary>
      private long getLatLongCallerCount;

      private readonly ILocationProvider parent;

      /// <summary>
      /// Subscribes to the provider's LocationChanged event. Nothing shown here unsubscribes, so
      /// the provider keeps a reference to this object for as long as the provider lives.
      /// </summary>
      internal GeoReportImp(ILocationProvider provider)
      {
          if(provider == null)
		  {
			  throw new ArgumentNullException("provider");
		  }
          this.parent = provider;
		  this.parent.LocationChanged += OnLocationChanged;
      }

      /// <summary>
      /// Returns the current <see cref="GeoLocation"/> for the <see cref="Computer"/>.
      /// </summary>
      /// <param name="endCallback">Callback to invoke upon completion of the asynchronous operation.</param>
      /// <returns>An asynchronous result that can be inspected for completion.
      /// Pass this value to EndGetReport to retreive the result.</returns>
      /// <remarks>
      /// <para><see cref="EndGetReport"/> should be called to retrieve the result, even if using the endCallback.</para>
      /// <para>Errors are reported when calling the <see cref="EndGetReport"/> method.</para>
      /// </remarks>  
      /// <seealso cref="GetReport()"/>
	  public IAsyncResult BeginGetReport(Action<IAsyncResult> endCallback)
	  {
		  // Reading a report registers for the report if needed and tries a direct query. If that
		  // query reports false, it falls back to waiting on the first-report event.
		  var ar = new CmpAsync(GetGeoLocationReportAsyncTag);
		  ThreadPool.QueueUserWorkItem(delegate(Object notUsed)
	  		                                 {
                                               Exception exceptionResult = null;

                                               var result = GeoLocation.Unknown;

		                                       try
		                                       {
		                                           try
	                                               {
                                                       // The count is raised before anything can throw, and
                                                       // the finally block always lowers it. Only these
                                                       // calls are wrapped in the try/finally, so the count
                                                       // stays balanced even when registration throws.
                                                       IncrementGetLatLong();
                 
                                                    // TryGetGeoLocation returns false while the status is
                                                    // Initializing, and the else branch then waits for
                                                    // the first report. A status other than Running or Initializing
                                                    // reaches the catch blocks below as a
                                                    // LocationException and does not fall through to the
                                                    // wait.
                                                    if (this.TryGetGeoLocation(out result))
	                    	                        {
		                    	                        LastGeoLocationReport = result;   
	                    	                        }
                                                    else if (WaitForFirstLatLongReport())
		                    	                    {
			                                            // If the wait fails without a timeout, for example
			                                            // because the event was disposed, the method still
			                                            // returns true from that path. In that case the last
			                                            // report may be null.
			                                            result = LastGeoLocationReport;
		                                    	    }
                    	                        }
		                    	                catch(COMException ex)
		                    	                {
		                    	                	// COM and interop failures are wrapped in
		                    	                	// LocationException so callers deal with a single
		                    	                	// error type. Exceptions already of the right kind
		                    	                	// are passed through unchanged.
		                    	                	exceptionResult = new LocationException(ex.Message, ex);
                                      	        }
		                    	                catch (InvalidComObjectException com)
		                    	                {
		                    	                	exceptionResult = new LocationException(com.Message, com);
		                    	                }
                                              catch (LocationException ex)
                                              {
                                                  exceptionResult = ex;
                                              }
                                              catch (TimeoutException ex)
                                              {
                                                  exceptionResult = ex;
                                              }
                                              catch(UnauthorizedAccessException ex)
                                              {
                                                  exceptionResult = ex;
                                          }
                    	                } 
		                              finally
		                              {
		                                 // Lowering the count may unregister the report when
		                                 // events are off and no other reader is active. That
		                                 // happens here, before completion is signalled.
		                                 DecrementGetLatLong();
		                              }

	                                      // The result is set even on failure. It stays
	                                      // GeoLocation.Unknown unless a report was obtained.
	                                      ar.SetCompleted(exceptionResult, result);

	                                      if (endCallback != null)
	                                      {
                                              // invoking the caller's endCallback notification within
                                              // the context of GPSLib can cause us to deadlock
                                              // under heavy test load because of our non-reentrant locking strategy.
                                              // dispatching the endCallback asynchronously prevents this issue.
                                              parent.ExternalDispatch(() => endCallback(ar));
                                          }
	                                  });
	       // The handle is returned at once; the work runs later on a thread-pool thread.
	       return ar;
      }

      /// <summary>
      /// Waits for the completion of an Asynchronous started Async method.
      /// </summary>
      /// <param name="asyncResult">An instance of <see cref="IAsyncResult"/> returned by <see cref="BeginGetReport(System.Action{IAsyncResult})"/></param>
      /// <returns>
      /// An instance of <see cref="GeoLocation"/>
      /// </returns> 
	  public GeoLocation EndGetReport(IAsyncResult asyncResult)
	  {
		  // Rethrows any error captured by the worker and checks the tag before the result is
		  // read.
		  CmpAsync.EndAsyncOperation(asyncResult, GetGeoLocationReportAsyncTag);
		  // The `as` cast yields null if the stored state is not a GeoLocation.
		  return asyncResult.AsyncState as GeoLocation;
	  }

      /// <summary>
      /// Returns the current <see cref="GeoLocation"/> for the <see cref="Computer"/>.
      /// </summary>
      /// <returns>
      /// An instance of <see cref="GeoLocation"/>
      /// </returns> 
      /// <exception cref="LocationException">An error occurred getting the location.</exception>
      /// <exception cref="TimeoutException">The operation timed out.</exception>
      /// <seealso cref="BeginGetReport(System.Action{IAsyncResult})"/>
	  public GeoLocation GetReport()
	  {
          // Blocks the calling thread until the thread-pool work has finished. If this is called
          // from inside an endCallback that is running on the pool, it occupies a further pool
          // thread.
          IAsyncResult result = BeginGetReport(null);
          return EndGetReport(result);
	  }

      /// <summary>
      /// Retrieves the configured <see cref="LocationAccuracy"/> completing the Async operation.
      /// </summary>
      /// <param name="endCallback">Callback to invoke upon completion of the asynchronous operation.</param>
      /// <returns>An asynchronous result that can be inspected for completion.
      /// Pass this value to EndGetAccuracy to retreive the result.</returns>
      /// <remarks>
      /// <para><see cref="EndGetAccuracy"/> should be called to retrieve the result, even if using the endCallback.</para>
      /// <para>Errors are reported when calling the <see cref="EndGetAccuracy"/> method.</para>
      /// </remarks>  
      /// <seealso cref="GetAccuracy()"/>
      /// <seealso cref="SetAccuracy"/>
      public IAsyncResult BeginGetAccuracy(Action<IAsyncResult> endCallback)
      {
          var ar = new CmpAsync(GetGeoReportAccuracyAsyncTag);
          ThreadPool.QueueUserWorkItem(delegate (Object notUsed)
          {
              Exception exceptionResult = null;
              var result = LocationAccuracy.Default;
              // The provider hands out its COM interface with a usage count, and every
              // IncrementCom here is paired with DecrementCom in a finally block. A null return
              // means the provider has been disposed, and it is reported as such rather than
              // thrown.
              var com = parent.IncrementCom();
              try
              {
                  if (com != null)
                  {
                      Guid id = ReportID;
                      result = com.GetDesiredAccuracy(ref id);
                  }
                  else
                  {
                      exceptionResult =
                          new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                  }

              }
              catch (COMException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (InvalidComObjectException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (UnauthorizedAccessException ex)
              {
                  exceptionResult = ex;
              }
              finally
              {
                  parent.DecrementCom(com);
              }

              ar.SetCompleted(exceptionResult, result);

              if (endCallback != null)
              {
                  // this endCallback is actually invoking app-level notifications of this event
                  // if said notifications end up invoking the GeoReport.Values property, which
                  // has the possibility of deadlocking because
                  // in this case GeoReport.Values uses blocking synchronous
                  // GPSLib calls.  Dispatching this endCallback externally prevents this issue.
                  parent.ExternalDispatch(() => endCallback(ar));
              }
           
          });
          return ar;
      }

      /// <summary>
      /// Waits for the completion of an Asynchronous started Async method.
      /// </summary>
      /// <param name="asyncResult">An instance of <see cref="IAsyncResult"/> returned by <see cref="BeginGetAccuracy(System.Action{IAsyncResult})"/></param>
      /// <returns>
      /// An instance of <see cref="LocationAccuracy"/>
      /// </returns> 
      public LocationAccuracy EndGetAccuracy(IAsyncResult asyncResult)
      {
          CmpAsync.EndAsyncOperation(asyncResult, GetGeoReportAccuracyAsyncTag);
          // Falls back to Default if the stored state is not a LocationAccuracy.
          if(asyncResult.AsyncState is LocationAccuracy)
          {
              return (LocationAccuracy)asyncResult.AsyncState;
          }
          else
          {
              return LocationAccuracy.Default;
          }
      }

      /// <summary>
      /// Retrieves the desired accuracy of the underlying location provider for reports of this type.
      /// </summary>
      /// <returns>An instance of <see cref="LocationAccuracy"/></returns>
      /// <seealso cref="BeginGetAccuracy(System.Action{IAsyncResult})"/>
      /// <seealso cref="SetAccuracy"/>
      public LocationAccuracy GetAccuracy()
      {
          IAsyncResult result = BeginGetAccuracy(null);
          return EndGetAccuracy(result);
      }

      /// <summary>
      /// Retrieves the status completing the Async operation.
      /// </summary>
      /// <param name="endCallback">Callback to invoke upon completion of the asynchronous operation.</param>
      /// <returns>An asynchronous result that can be inspected for completion.
      /// Pass this value to EndGetStatus to retreive the result.</returns>
      /// <remarks>
      /// <para><see cref="EndGetStatus"/> should be called to retrieve the result, even if using the endCallback.</para>
      /// <para>Errors are reported when calling the <see cref="EndGetStatus"/> method.</para>
      /// </remarks>  
      /// <seealso cref="GetStatus()"/>
      public IAsyncResult BeginGetStatus(Action<IAsyncResult> endCallback)
      {
          var ar = new CmpAsync(GetGeoReportStatusAsyncTag);
          ThreadPool.QueueUserWorkItem(delegate (Object notUsed)
          {
              Exception exceptionResult = null;
              // Starts as Error so that a disposed provider or a COM failure leaves Error as the
              // value stored.
              var result = LocationReportStatus.Error;

              var com = parent.IncrementCom();
              try
              {
                  if (com != null)
                  {
                      Guid id = ReportID;
                      result = com.GetReportStatus(ref id);
                  }
                  else
                  {
                      exceptionResult =
                          new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                  }
              }
              catch (COMException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (InvalidComObjectException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (UnauthorizedAccessException)
              {
                  // Denied access is not raised as an error here; it is returned as the
                  // AccessDenied status, unlike the other getters, which pass the exception on.
                  result = LocationReportStatus.AccessDenied;
              }
              finally
              {
                  parent.DecrementCom(com);
              }

              ar.SetCompleted(exceptionResult, result);

              if (endCallback != null)
              {
                  // this endCallback is actually invoking app-level notifications of this event
                  // if said notifications end up invoking the GeoReport.Values property, which
                  // has the possibility of deadlocking because
                  // in this case GeoReport.Values uses blocking synchronous
                  // GPSLib calls.  Dispatching this endCallback externally prevents this issue.
                  parent.ExternalDispatch(() => endCallback(ar));
              }
           
          });
          return ar;
      }

      /// <summary>
      /// Waits for the completion of an Asynchronous started Async method.
      /// </summary>
      /// <param name="asyncResult">An instance of <see cref="IAsyncResult"/> returned by <see cref="BeginGetStatus(System.Action{IAsyncResult})"/></param>
      /// <returns>
      /// An instance of <see cref="LocationReportStatus"/>
      /// </returns> 
      public LocationReportStatus EndGetStatus(IAsyncResult asyncResult)
      {
          CmpAsync.EndAsyncOperation(asyncResult, GetGeoReportStatusAsyncTag);
          // Falls back to Error if no status was stored.
          if (asyncResult.AsyncState is LocationReportStatus)
          {
              return (LocationReportStatus)asyncResult.AsyncState;
          }
          else
          {
              return LocationReportStatus.Error;
          }
      }

      /// <summary>
      /// Retrieves the current status of the location report.
      /// </summary>
      /// <returns>An instance of <see cref="LocationReportStatus"/></returns>
      /// <seealso cref="BeginGetStatus(System.Action{IAsyncResult})"/>
      public LocationReportStatus GetStatus()
      {
          IAsyncResult result = BeginGetStatus(null);
          return EndGetStatus(result);
      }

      /// <summary>
      /// Retrieves the shortest allowed update interval completing the Async operation.
      /// </summary>
      /// <param name="endCallback">Callback to invoke upon completion of the asynchronous operation.</param>
      /// <returns>An asynchronous result that can be inspected for completion.
      /// Pass this value to EndGetShortestInterval to retreive the result.</returns>
      /// <remarks>
      /// <para><see cref="EndGetShortestInterval"/> should be called to retrieve the result, even if using the endCallback.</para>
      /// <para>Errors are reported when calling the <see cref="EndGetShortestInterval"/> method.</para>
      /// </remarks>  
      /// <seealso cref="GetShortestInterval()"/>
      /// <seealso cref="SetShortestInterval"/>
      public IAsyncResult BeginGetShortestInterval(Action<IAsyncResult> endCallback)
      {
          var ar = new CmpAsync(GetGeoReportIntervalAsyncTag);
          ThreadPool.QueueUserWorkItem(delegate (Object notUsed)
          {
              Exception exceptionResult = null;
              var result = new TimeSpan(0);
              var com = parent.IncrementCom();
              try
              {
                  if (com != null)
                  {
                      Guid id = ReportID;
                      // The provider reports milliseconds; for example, a value of 1000 becomes a
                      // TimeSpan of one second.
                      UInt32 msecs = com.GetReportInterval(ref id);
                      result = TimeSpan.FromMilliseconds(msecs);
                  }
                  else
                  {
                      exceptionResult =
                          new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                  }
              }
              catch (COMException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (InvalidComObjectException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (UnauthorizedAccessException ex)
              {
                  exceptionResult = ex;
              }
              finally
              {
                  parent.DecrementCom(com);
              }

              ar.SetCompleted(exceptionResult, result);

              if (endCallback != null)
              {
                  // this endCallback is actually invoking app-level notifications of this event
                  // if said notifications end up invoking the GeoReport.Values property, which
                  // has the possibility of deadlocking because
                  // in this case GeoReport.Values uses blocking synchronous
                  // GPSLib calls.  Dispatching this endCallback externally prevents this issue.
                  parent.ExternalDispatch(() => endCallback(ar));
              }
           
          });
          return ar;
      }

      /// <summary>
      /// Waits for the completion of an Asynchronous started Async method.
      /// </summary>
      /// <param name="asyncResult">An instance of <see cref="IAsyncResult"/> returned by <see cref="BeginGetShortestInterval(System.Action{IAsyncResult})"/></param>
      /// <returns>A <see cref="TimeSpan"/> value indicating the minimum update interval.</returns> 
      public TimeSpan EndGetShortestInterval(IAsyncResult asyncResult)
      {
          CmpAsync.EndAsyncOperation(asyncResult, GetGeoReportIntervalAsyncTag);
          // Falls back to a zero interval if no TimeSpan was stored.
          if(asyncResult.AsyncState is TimeSpan)
          {
              return (TimeSpan)asyncResult.AsyncState;
          }
          else
          {
              return new TimeSpan(0);
          }
      }

      /// <summary>
      /// Retrieves the shortest allowed update interval.
      /// </summary>
      /// <returns>A <see cref="TimeSpan"/> value indicating the minimum update interval.</returns>
      /// <seealso cref="BeginGetShortestInterval(System.Action{IAsyncResult})"/>
      /// <seealso cref="SetShortestInterval"/>
      public TimeSpan GetShortestInterval()
      {
          IAsyncResult result = BeginGetShortestInterval(null);
          return EndGetShortestInterval(result);
      }

      /// <summary>
      /// Begins an asynchronous sets the requested <see cref="LocationAccuracy"/> for the associated report.
      /// </summary>
      /// <param name="accuracy">An instance of <see cref="LocationAccuracy"/></param>
      /// <param name="endCallback">Callback to invoke upon completion of the asynchronous operation.</param>
      /// <returns>An asynchronous result that can be inspected for completion.
      /// Pass this value to EndSetAccuracy to confirm successful completion.</returns>
      /// <remarks>
      /// <para><see cref="EndSetAccuracy"/> should be called to confirm completion, even if using the endCallback.</para>
      /// <para>Errors are reported when calling the <see cref="EndSetAccuracy"/> method.</para>
      /// </remarks>  
      /// <seealso cref="SetAccuracy"/>
      /// <seealso cref="GetAccuracy()"/>
      public IAsyncResult BeginSetAccuracy(LocationAccuracy accuracy, Action<IAsyncResult> endCallback)
      {
          var ar = new CmpAsync(SetGeoReportAccuracyAsyncTag);
          ThreadPool.QueueUserWorkItem(delegate (Object notUsed)
          {
              Exception exceptionResult = null;
              
              var com = parent.IncrementCom();
              try
              {
                  if (com != null)
                  {
                      Guid id = ReportID;
                      com.SetDesiredAccuracy(ref id, accuracy);
                  }
                  else
                  {
                      exceptionResult =
                          new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                  }
              }
              catch (COMException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (InvalidComObjectException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (UnauthorizedAccessException ex)
              {
                  exceptionResult = ex;
              }
              finally
              {
                  parent.DecrementCom(com);
              }

              // A set operation has no value, so only the exception is recorded.
              ar.SetCompleted(exceptionResult);

              if (endCallback != null)
              {
                  // this endCallback is actually invoking app-level notifications of this event
                  // if said notifications end up invoking the GeoReport.Values property, which
                  // has the possibility of deadlocking because
                  // in this case GeoReport.Values uses blocking synchronous
                  // GPSLib calls.  Dispatching this endCallback externally prevents this issue.
                  parent.ExternalDispatch(() => endCallback(ar));
              }
           
          });
          return ar;
      }

      /// <summary>
      /// Waits for the completion of an Asynchronous started Async method.
      /// </summary>
      /// <param name="asyncResult">An instance of <see cref="IAsyncResult"/> returned by <see cref="BeginSetAccuracy(LocationAccuracy, System.Action&lt;IAsyncResult&gt;)"/></param>
      /// <remarks>Check <see cref="Exception"/> after calling this method for any errors that occurred during the method call.</remarks> 
      public void EndSetAccuracy(IAsyncResult asyncResult)
      {
          CmpAsync.EndAsyncOperation(asyncResult, SetGeoReportAccuracyAsyncTag);
      }

      /// <summary>
      /// Sets the requested <see cref="LocationAccuracy"/> for the associated report.
      /// </summary>
      /// <param name="accuracy">An instance of <see cref="LocationAccuracy"/></param>
      /// <exception cref="ArgumentException">The requested accuracy is invalid.</exception> 
      /// <seealso cref="BeginSetAccuracy(LocationAccuracy, System.Action{IAsyncResult})"/>
      /// <seealso cref="GetAccuracy()"/>
      public void SetAccuracy(LocationAccuracy accuracy)
      {
          IAsyncResult result = BeginSetAccuracy(accuracy, null);
          EndSetAccuracy(result);
      }

      /// <summary>
      /// Begins an to set the shortest allowed update interval.
      /// </summary>
      /// <param name="interval">A TimeSpan value  that specifies how frequenty to update</param>
      /// <param name="endCallback">Callback to invoke upon completion of the asynchronous operation.</param>
      /// <returns>An asynchronous result that can be inspected for completion.
      /// Pass this value to EndSetShortestInterval to confirm successful completion.</returns>
      /// <remarks>
      /// <para><see cref="EndSetShortestInterval"/> should be called to confirm completion, even if using the endCallback.</para>
      /// <para>Errors are reported when calling the <see cref="EndSetShortestInterval"/> method.</para>
      /// </remarks> 
      /// <seealso cref="SetShortestInterval"/>
      /// <seealso cref="GetShortestInterval()"/>
      public IAsyncResult BeginSetShortestInterval(TimeSpan interval, Action<IAsyncResult> endCallback)
      {
          var ar = new CmpAsync(SetGeoReportIntervalAsyncTag);
          ThreadPool.QueueUserWorkItem(delegate (Object notUsed)
          {
              Exception exceptionResult = null;
              var com = parent.IncrementCom();
              try
              {
                  if (com != null)
                  {
                      Guid id = ReportID;
                      // The cast keeps only whole milliseconds: 1.9 ms becomes 1. Negative or very
                      // large spans are not checked before the cast.
                      com.SetReportInterval(ref id, (uint)interval.TotalMilliseconds);
                  }
                  else
                  {
                      exceptionResult =
                          new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                  }
              }
              catch (COMException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (InvalidComObjectException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (UnauthorizedAccessException ex)
              {
                  exceptionResult = ex;
              }
              finally
              {
                  parent.DecrementCom(com);
              }

              ar.SetCompleted(exceptionResult);
              if (endCallback != null)
              {
                  // this endCallback is actually invoking app-level notifications of this event
                  // if said notifications end up invoking the GeoReport.Values property, which
                  // has the possibility of deadlocking because
                  // in this case GeoReport.Values uses blocking synchronous
                  // GPSLib calls.  Dispatching this endCallback externally prevents this issue.
                  parent.ExternalDispatch(() => endCallback(ar));
              }
           
          });
          return ar;
      }

      /// <summary>
      /// Waits for the completion of an Asynchronous started Async method.
      /// </summary>
      /// <param name="asyncResult">An instance of <see cref="IAsyncResult"/> returned by <see cref="BeginSetShortestInterval(TimeSpan, System.Action&lt;IAsyncResult&gt;)"/></param>
      /// <remarks>Check <see cref="Exception"/> after calling this method for any errors that occurred during the method call.</remarks>
      /// <exception cref="ArgumentOutOfRangeException">The <paramref name="interval"/> could not be converted to milliseconds.</exception> 
      public void EndSetShortestInterval(IAsyncResult asyncResult)
      {
          CmpAsync.EndAsyncOperation(asyncResult, SetGeoReportIntervalAsyncTag);
      }

      /// <summary>
      /// Sets the shortest allowed update interval.
      /// </summary>
      /// <param name="interval">A TimeSpan value  that specifies how frequenty to update</param>
      /// <remarks>Check <see cref="Exception"/> after calling this method for any errors that occurred during the method call.</remarks>
      /// <exception cref="ArgumentOutOfRangeException">The <paramref name="interval"/> could not be converted to milliseconds.</exception>
      /// <seealso cref="BeginSetShortestInterval(TimeSpan, System.Action{IAsyncResult})"/>
      /// <seealso cref="GetShortestInterval()"/>
      public void SetShortestInterval(TimeSpan interval)
      {
          IAsyncResult result = BeginSetShortestInterval(interval, null);
          EndSetShortestInterval(result);
      }

      /// <summary>
      /// Begins an asynchronous registration for all reports events.
      /// </summary>
      /// <returns>An asynchronous result that can be inspected for completion.
      /// Pass this value to <see cref="EndStartEvents"/> to confirm successful completion.</returns>
      /// <remarks>
      /// <para><see cref="EndStartEvents"/> should be called to confirm completion, even if using the endCallback.</para>
      /// <para>Errors are reported when calling the <see cref="EndStartEvents"/> method.</para>
      /// </remarks> 
      /// <seealso cref="StartEvents"/>
      public IAsyncResult BeginStartEvents(Action<IAsyncResult> endCallback)
      {
          var ar = new CmpAsync(StartGeoEventsAsyncTag);
          ThreadPool.QueueUserWorkItem(delegate (Object notUsed)
          {
              Exception exceptionResult = null;

        	  // The enabled flag is set before registration is tried, so it stays true even if
        	  // registration fails. Later notifications will be raised as soon as any registration
        	  // succeeds.
        	  lock (stateLock)
              {
                  latLongEventsEnabled = true;
              }

              var com = parent.IncrementCom();
              try
              {
                  if (com == null)
                  {
                      exceptionResult =
                          new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                  }
                  else if(!GeoReportRegistered) 
                  {
                      // register for the GeoLocation report
                      Guid id = ReportID;
                      // The last argument is passed as 0.
                      com.RegisterForReport(parent.EventConsumer, ref id, 0);

                      // verify that the provider has registered our report for events
                      Guid idStatus = ReportID;
                      // Registration is only counted as successful once the provider reports
                      // Running or Initializing. Any other status becomes an exception and the
                      // flag stays false.
                      LocationReportStatus repStatus = com.GetReportStatus(ref idStatus);

                      // if we were successful, then note that we are registered
                      if (LocationReportStatus.Running == repStatus ||
                          LocationReportStatus.Initializing == repStatus)
                      {
                          GeoReportRegistered = true;
                      }

                      else // there is an error we need to report on
                      {
                          exceptionResult = LocationReportHelper.StatusToException(repStatus);
                      }
                  }
              }
              catch (COMException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (InvalidComObjectException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (UnauthorizedAccessException ex)
              {
                  exceptionResult = ex;
              }
              finally
              {
                  parent.DecrementCom(com);
              }

              ar.SetCompleted(exceptionResult);
              if (endCallback != null)
              {
                  // this endCallback is actually invoking app-level notifications of this event
                  // if said notifications end up invoking the GeoReport.Values property, which
                  // has the possibility of deadlocking because
                  // in this case GeoReport.Values uses blocking synchronous
                  // GPSLib calls.  Dispatching this endCallback externally prevents this issue.
                  parent.ExternalDispatch(() => endCallback(ar));
              }
           
          });
          return ar;
      }

      /// <summary>
      /// Waits for the completion of an Asynchronous started Async method.
      /// </summary>
      /// <param name="asyncResult">An instance of <see cref="IAsyncResult"/> returned by <see cref="BeginStartEvents(System.Action&lt;IAsyncResult&gt;)"/></param>
      /// <remarks>Check <see cref="Exception"/> after calling this method for any errors that occurred during the method call.</remarks> 
      public void EndStartEvents(IAsyncResult asyncResult)
      {
          CmpAsync.EndAsyncOperation(asyncResult, StartGeoEventsAsyncTag);
      }

      /// <summary>
      /// Registers the LocationControl object to receive asynchronous location notifications for all registered reports.
      /// </summary>
      /// <seealso cref="BeginStartEvents(System.Action{IAsyncResult})"/>
      /// <seealso cref="NotifyLocationChanged()"/>
      public void StartEvents()
      {
          IAsyncResult result = BeginStartEvents(null);
          EndStartEvents(result);
      }

      /// <summary>
      /// Begins an asynchronous registration for all reports events.
      /// </summary>
      /// <param name="endCallback">Callback to invoke upon completion of the asynchronous operation.</param>
      /// <returns>An asynchronous result that can be inspected for completion.
      /// Pass this value to EndStopEvents to confirm successful completion.</returns>
      /// <remarks>
      /// <para><see cref="EndStopEvents"/> should be called to confirm completion, even if using the endCallback.</para>
      /// <para>Errors are reported when calling the <see cref="EndStopEvents"/> method.</para>
      /// </remarks>
      /// <seealso cref="StopEvents"/>
      public IAsyncResult BeginStopEvents(Action<IAsyncResult> endCallback)
      {
          var ar = new CmpAsync(StopGeoEventsAsyncTag);
          ThreadPool.QueueUserWorkItem(delegate (Object notUsed)
          {
              Exception exceptionResult = null;

              bool unregisterForLatLong = false;

              // Turning events off only unregisters if no GetReport call is in progress. Otherwise
              // the last reader to finish does it in DecrementGetLatLong.
              lock(stateLock)
              {
                  latLongEventsEnabled = false;

				  if(getLatLongCallerCount == 0 && geoLocationReportsRegistered)
				  {
					  unregisterForLatLong = true;
				      // The flag is cleared directly, not through the property, so the
				      // first-report event and the cached report are not reset on this path.
				      geoLocationReportsRegistered = false;
				  }
              }

              // The COM count is taken even when nothing needs unregistering, to keep the finally
              // block unconditional.
              var com = parent.IncrementCom();

              try
              {
                  if (unregisterForLatLong && com != null)
                  {
                      // unregister for the GeoLocation report
                      Guid id = ReportID;
                      com.UnregisterForReport(ref id);
                  }
              }
              catch (COMException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              catch (InvalidComObjectException ex)
              {
                  exceptionResult = new LocationException(ex.Message, ex);
              }
              finally
              {
                  parent.DecrementCom(com);
              }

              ar.SetCompleted(exceptionResult);
              if (endCallback != null)
              {
                  // this endCallback is actually invoking app-level notifications of this event
                  // if said notifications end up invoking the GeoReport.Values property, which
                  // has the possibility of deadlocking because
                  // in this case GeoReport.Values uses blocking synchronous
                  // GPSLib calls.  Dispatching this endCallback externally prevents this issue.
                  parent.ExternalDispatch(()=>endCallback(ar));
              }
           
          });
          return ar;
      }

      /// <summary>
      /// Waits for the completion of an Asynchronous started Async method.
      /// </summary>
      /// <param name="asyncResult">An instance of <see cref="IAsyncResult"/> returned by <see cref="BeginStopEvents(System.Action&lt;IAsyncResult&gt;)"/></param>
      /// <remarks>Check <see cref="Exception"/> after calling this method for any errors that occurred during the method call.</remarks> 
      public void EndStopEvents(IAsyncResult asyncResult)
      {
          CmpAsync.EndAsyncOperation(asyncResult, StopGeoEventsAsyncTag);
      }

      /// <summary>
      /// Deregisters the LocationControl object to receive asynchronous location notifications for all registered reports.
      /// </summary>
      /// <seealso cref="BeginStopEvents(System.Action{IAsyncResult})"/>
      public void StopEvents()
      {
          IAsyncResult result = BeginStopEvents(null);
          EndStopEvents(result);
      }

      public event EventHandler<LocationReportUpdatedArgs<GeoLocation>> ReportUpdated;

      public void Dispose()
      {
          OnDispose();
		  // prevent finalization to cleanup native resources
          GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Unregisters at most once and then closes the first-report event. Errors while
      /// unregistering are ignored so that disposal cannot throw.
      /// </summary>
      private void OnDispose()
      {
          // ensure we are only disposed of once
          if (0 == Interlocked.CompareExchange(ref disposed, 1, 0))
          {
              bool unregisterForLatLong = false;

              lock (stateLock)
              {
                  // The flag is read and cleared under the lock, so a concurrent StopEvents or
                  // DecrementGetLatLong cannot unregister a second time.
                  unregisterForLatLong = geoLocationReportsRegistered;
                  geoLocationReportsRegistered = false;
              }

              if (unregisterForLatLong)
              {
                  var com = parent.IncrementCom();

                  try
                  {
                      if(com != null)
                      {
                          try
                          {
                              // unregister for the GeoLocation report
                              Guid id = ReportID;
                              com.UnregisterForReport(ref id);
                          }
                          catch (COMException)
                          {
                              // nop
                          }
                          catch (InvalidComObjectException)
                          {
                              // nop
                          }
                      }
                  }
                  finally
                  {
                      parent.DecrementCom(com);
                  }
              }

              if (firstGeoLocationReportAvailable != null)
              {
                  firstGeoLocationReportAvailable.Close();
                  // Set to null after Close, which tells the null checks elsewhere that the event
                  // is gone; a call that has already passed the check may still hit
                  // ObjectDisposedException.
                  firstGeoLocationReportAvailable = null;
              }
          }
      }

      private void DecrementGetLatLong()
      {
          bool shouldUnregisterForLocationEvents = false;

          lock (stateLock)
          {
              // The count never goes below zero, even if a decrement has no matching increment.
              if (getLatLongCallerCount > 0)
              {
                  getLatLongCallerCount--;
              }

              if (geoLocationReportsRegistered)
              {
                  // Unregisters only when this was the last reader and the client has not enabled
                  // events. The unregister call runs outside the lock.
                  if (0 == getLatLongCallerCount && !latLongEventsEnabled)
                  {
                      shouldUnregisterForLocationEvents = true;
                      geoLocationReportsRegistered = false;
                  }
              }
          }

          var com = parent.IncrementCom();

          try
          {
              if (shouldUnregisterForLocationEvents && com != null)
              {
                  // unregister for the GeoLocation report
                  var id = ReportID;
                  com.UnregisterForReport(ref id);
              }
          }
          catch (COMException ex)
          {
              // Failures here are traced and not raised, because this runs in a finally block and
              // must not replace the reader's own outcome.
              Diagnostics.TraceException(MethodInfo.GetCurrentMethod(), ex);
          }
          catch(InvalidComObjectException ex)
          {
              Diagnostics.TraceException(MethodInfo.GetCurrentMethod(), ex);
          }
          finally
          {
              parent.DecrementCom(com);
          }
      }

      /// <summary>
      /// Returns Unknown when the report does not expose ILatLongReport, and also when source is
      /// null.
      /// </summary>
      private GeoLocation DoGeoLocationQuery(ILocationReportInternal source)
      {
          var result = GeoLocation.Unknown;

          // get the query interface to the lat long report
          if (source is ILatLongReport)
          {
              var latLongReport = (ILatLongReport)source;

              result = new GeoLocation(latLongReport);

          }

          return result;
      }

      private void IncrementGetLatLong()
      {
          lock (stateLock)
          {
              getLatLongCallerCount++;
          }

          var com = parent.IncrementCom();

          try
          {
              if (com == null)
              {
                  // Thrown after the count was raised; the caller's finally block still lowers it.
                  throw new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
              }

              if (!GeoReportRegistered) 
              {
                  // register for the GeoLocation report
                  var id = ReportID;
                  // Same sequence as in BeginStartEvents, except that a bad status is thrown here
                  // instead of recorded, so the caller's catch blocks wrap it.
                  com.RegisterForReport(parent.EventConsumer, ref id, 0);

                  // verify that the provider has registered our report for events
                  var idStatus = ReportID;
                  LocationReportStatus repStatus = com.GetReportStatus(ref idStatus);

                  if (LocationReportStatus.Running == repStatus ||
                      LocationReportStatus.Initializing == repStatus)
                  {
                      GeoReportRegistered = true;
                  }
                  else // there is an error we need to report on
                  {
                      throw LocationReportHelper.StatusToException(repStatus);
                  }
              }
          }
          finally
          {
              parent.DecrementCom(com);
          }
      }

      /// <summary>
      /// Locked accessors so the report written by the event thread is seen by readers on pool
      /// threads.
      /// </summary>
      private GeoLocation LastGeoLocationReport
      {
          get
          {
              GeoLocation result;

              lock (stateLock)
              {
                  result = lastGeoLocationReport;
              }

              return result;
          }

          set
          {
              lock (stateLock)
              {
                  lastGeoLocationReport = value;
              }
          }
      }

      private bool GeoReportRegistered
      {
          get
          {
              bool result;

              lock (stateLock)
              {
                  result = geoLocationReportsRegistered;
              }

              return result;
          }

          // Clearing registration also resets the first-report event and the cached report, so a
          // later reader waits for a fresh report and does not get a stale one.
          set
          {
              lock (stateLock)
              {
                  geoLocationReportsRegistered = value;

                  // if we are unregistering, then reset the first report state
                  if (!value)
                  {
                  	if(firstGeoLocationReportAvailable != null)
					{
                    	firstGeoLocationReportAvailable.Reset();
					}
                    lastGeoLocationReport = null;
                  }
              }
          }
      }

      private void OnLocationChanged(object sender, LocationEventArgs e)
      {
          // The provider raises this event for every report type; only reports with this class's
          // identifier are handled.
          if (ReportID.Equals(e.ReportType))
          {
              var result = DoGeoLocationQuery(e.LocationReport);

              // The cache is updated and waiters are released even when events are disabled, so a
              // GetReport that is waiting still completes.
              LastGeoLocationReport = result;

              if (firstGeoLocationReportAvailable != null)
              {
                  firstGeoLocationReportAvailable.Set();
              }

              var eventsEnabled = false;

              lock (stateLock)
              {
                  eventsEnabled = latLongEventsEnabled;
              }

              // throw location changed event
              // if the client has enabled events
              // and we have some valid results to send
              if (eventsEnabled && result != null && !result.IsUnknown)
              {
                  // Raised through the provider's dispatcher and not on the notification thread.
                  // Raise is an extension method whose behaviour with no subscribers is not
                  // visible here.
                  parent.ExternalDispatch(() => ReportUpdated.Raise(this, new LocationReportUpdatedArgs<GeoLocation>
                  {
                      NewReport = result
                  }));

              }
          }
      }

      /// <summary>
      /// Returns true with a result when the status is Running, false when it is Initializing, and
      /// throws for any other status. A
      /// report without lat-long data yields Unknown and still returns true.
      /// </summary>
      private bool TryGetGeoLocation(out GeoLocation result)
      {
          bool operationTerminated = false;
          result = GeoLocation.Unknown;

          ILocation com = parent.IncrementCom();

          try
          {
              if (com != null)
              {
                  var id = ReportID;
                  LocationReportStatus repStatus = com.GetReportStatus(ref id);

                  if (LocationReportStatus.Running == repStatus)
                  {
                      var idReport = ReportID;
                      var report = com.GetReport(ref idReport);

                      result = DoGeoLocationQuery(report);
                      operationTerminated = true;
                  }
                  else if (LocationReportStatus.Initializing == repStatus)
                  {
                      // No report yet; the caller waits for the first one.
                      operationTerminated = false;
                  }
                  else // there is an error we need to report on
                  {
                      throw LocationReportHelper.StatusToException(repStatus);
                  }
              }
              else
              {
                  throw new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
              }
          }
          finally
          {
              parent.DecrementCom(com);
          }

          return operationTerminated;
      }

      /// <summary>
      /// Waits up to the provider's timeout for the first report after registering. On timeout it
      /// throws TimeoutException; a disposed or misused wait handle is traced and makes it return
      /// false. When the event is already null, it returns true without waiting.
      /// </summary>
      private bool WaitForFirstLatLongReport()
      {
          var bOperationTerminated = false;
          try
          {
              if (firstGeoLocationReportAvailable != null && !firstGeoLocationReportAvailable.WaitOne(
                  parent.WaitTimeout))
              {
                  throw new TimeoutException();
              }
              bOperationTerminated = true;
          }
          catch (ObjectDisposedException ex)
          {
              Diagnostics.TraceException(MethodInfo.GetCurrentMethod(), ex);
          }
          catch (ArgumentOutOfRangeException ex)
          {
              Diagnostics.TraceException(MethodInfo.GetCurrentMethod(), ex);
          }
          catch (AbandonedMutexException ex)
          {
              Diagnostics.TraceException(MethodInfo.GetCurrentMethod(), ex);
          }
          catch (InvalidOperationException ex)
          {
              Diagnostics.TraceException(MethodInfo.GetCurrentMethod(), ex);
          }
          return bOperationTerminated;
      }
	}
}
