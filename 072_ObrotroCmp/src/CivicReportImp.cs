using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

namespace Obrotro.Cmp
{
    /// <summary>
    /// ICivicReport internal implementation
    /// </summary>
    internal class CivicReportImp : ILocationReport<CivicAddress>, IDisposable
    {
        #region Tags

        /// <summary>
        /// CMP's async pattern tag (ptrsing) for BeginGetReport
        /// </summary>
        private const string GetCivicReportAsyncTag = "getcivicreport";

        /// <summary>
        /// CMP's async pattern tag (ptrsing) for GetCivicAccuracy
        /// </summary>
        private const string GetCivicReportAccuracyAsyncTag = "GetCivicAccuracy";

        /// <summary>
        /// CMP's async pattern tag (ptrsing) for GetCivicReportStatus
        /// </summary>
        private const string GetCivicReportStatusAsyncTag = "GetCivicReportStatus";

        /// <summary>
        /// CMP's async pattern tag (ptrsing) for GetCivicInterval.
        /// </summary>
        private const string GetCivicIntervalAsyncTag = "GetCivicInterval";

        /// <summary>
        /// CMP's async pattern tag (ptrsing) for SetCivicAccuracy
        /// </summary>
        private const string SetCivicAccuracyAsyncTag = "SetCivicAccuracy";

        /// <summary>
        /// CMP's async pattern tag (ptrsing) for SetCivicInterval.
        /// </summary>
        private const string SetCivicIntervalAsyncTag = "SetCivicInterval";

        /// <summary>
        /// CMP's async pattern tag (ptrsing) for StartCivicEvents
        /// </summary>
        private const string StartCivicEventsAsyncTag = "StartCivic";

        /// <summary>
        /// CMP's async pattern tag (ptrsing) for StopCivicEvents
        /// </summary>
        private const string StopCivicEventsAsyncTag = "StopCivic";

        /// <summary>
        /// Report types are returned with reports sent to the consumer so this provides a fast compare
        /// </summary>
        private static readonly Guid ReportID = new Guid("C0B19F70-4ADF-445d-87F2-CAD8FD711792");

        #endregion

        #region Events

        /// <summary>
        /// Fires when the report has been updated with a new value.
        /// </summary>
        public event EventHandler<LocationReportUpdatedArgs<CivicAddress>> ReportUpdated;

        #endregion

        #region Instance Variables

        /// <summary>
        /// CivicReport state lock
        /// </summary>
        private object stateLock = new object();

        /// <summary>
        /// First Civic report available or error provided
        /// </summary>
        private ManualResetEvent firstCivicReportAvailable = new ManualResetEvent(false);

        /// <summary>
        /// Last civic report received
        /// </summary>
        private CivicAddress lastCivicReport;

        /// <summary>
        /// Events are enabled when Start/StopEvents are called.
        /// </summary>
        private bool civicEventsEnabled;

        /// <summary>
        /// The civic report has been registered with the <see cref="parent">parent location provider.</see>
        /// </summary>
        /// <remarks>
        /// Access to this variable is constrained to this derived type protected by <see cref="stateLock"/>
        /// </remarks>
        private bool civicReportsRegistered;
        
        /// <summary>
        /// This class will manage the registration and un-registration calls to the COM API.
        /// When this counter goes from 0 to 1, the report is registered.
        /// When this counter goes from 1 to 0, the report is un-registered.
        /// Additional, the last <see cref="parent">parent location provider</see> is automatically
        /// registered before the first GetReport call and un-registered after the last GetReport call.
        /// </summary>
        /// <remarks>
        /// Access to this variable is constrained to this derived type protected by <see cref="stateLock"/>
        /// </remarks>
        private long getCivicCallerCount;

        /// <summary>
        /// 0 to indicate not disposed yet, 1 indicates disposing
        /// </summary>
        private long disposed;

        /// <summary>
        /// The parent location provider
        /// </summary>
        private readonly ILocationProvider parent;

        #endregion

        #region Construction

        /// <summary>
        /// Makes an ICivicReport internal implementation
        /// </summary>
        /// <param name="provider">parent location provider</param>
        internal CivicReportImp(ILocationProvider provider)
        {
            if (null == provider)
            {
                throw new ArgumentNullException("provider");
            }

            parent = provider;
            parent.LocationChanged += OnLocationChanged;
        }
        
        #endregion

        #region ILocationReport Methods

        /// <summary>
        /// Begin a query for the last civic report.
        /// </summary>
        /// <remarks>The end callback is only called if the query was started successfully.</remarks>
        /// <param name="endCallback">callback when operation completes</param>
        /// <returns>return an async result that holds a CivicAddress object</returns>
        public IAsyncResult BeginGetReport(Action<IAsyncResult> endCallback)
        {
            // The COM work runs on a thread-pool thread. Every failure the worker catches is
            // stored in the async result rather than thrown here, and EndGetReport is expected to
            // surface it.
            CmpAsync async = new CmpAsync(GetCivicReportAsyncTag);
            ThreadPool.QueueUserWorkItem(delegate(object notUsed)
            {
                Exception error = null;
                // The result starts as Unknown and stays Unknown if both the direct query and the
                // wait fail, including when WaitForFirstCivicReport returns false.
                CivicAddress result = CivicAddress.Unknown;
                try
                {
                    // Query the civic address directly. It's possible this throws 
                    // because the location provider has not reported first location.
                    // If the query does not succeed, we wait for the first location to come in
                    // and use the last civic report.
                    IncrementGetCivic();
                    // IncrementGetCivic registers the report before the query. This keeps
                    // registration alive while the query runs, so DecrementGetCivic in finally may
                    // unregister it once no caller remains.
                    if (TryGetCivicAddress(out result))
                    {
                        LastCivicReport = result;
                    }
                    else if (WaitForFirstCivicReport())
                    {
                        result = LastCivicReport;
                    }
                }
                catch (COMException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (InvalidComObjectException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (LocationException exception)
                {
                    error = exception;
                }
                catch (UnauthorizedAccessException exception)
                {
                    error = exception;
                }
                catch (TimeoutException timeoutException)
                {
                    error = timeoutException;
                }
                finally
                {
                    // This runs even when IncrementGetCivic threw. The count was already raised
                    // inside the lock before the throw, so the counts stay balanced.
                    DecrementGetCivic();
                }
                
                async.SetCompleted(error, result);
                if (null != endCallback)
                {
                    // External dispatch for this class is always the parent class
                    parent.ExternalDispatch(() => endCallback(async));
                }
            });
            return async;
        }

        /// <summary>
        /// End a query for the last civic report.
        /// </summary>
        /// <param name="asyncResult">async result</param>
        /// <returns>Civic address</returns>
        public CivicAddress EndGetReport(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, GetCivicReportAsyncTag);
            // AsyncState holds the result passed to SetCompleted. The 'as' cast yields null
            // instead of throwing if the state is not a CivicAddress.
            return asyncResult.AsyncState as CivicAddress;
        }

        /// <summary>
        /// Get the last civic report.
        /// </summary>
        /// <returns>civic address</returns>
        public CivicAddress GetReport()
        {
            // The synchronous form blocks in EndGetReport until the worker completes.
            IAsyncResult async = BeginGetReport(null);
            return EndGetReport(async);
        }

        /// <summary>
        /// Begin a query for the desired accuracy for report consumption
        /// </summary>
        /// <remarks>The end callback is only called if the query was started successfully.</remarks>
        /// <param name="endCallback">callback when operation completes</param>
        /// <returns>return an async result that holds desired accuracy (as int)</returns>
        public IAsyncResult BeginGetAccuracy(Action<IAsyncResult> endCallback)
        {
            CmpAsync async = new CmpAsync(GetCivicReportAccuracyAsyncTag);
            ThreadPool.QueueUserWorkItem(delegate(object notUsed)
            {
                Exception error = null;
                LocationAccuracy accuracy = LocationAccuracy.Default;
                // Every IncrementCom is paired with DecrementCom in finally, including when it
                // returned null. A null ILocation means the provider is disposed.
                ILocation iLocation = parent.IncrementCom();
                try
                {
                    if (null != iLocation)
                    {
                        Guid id = ReportID;
                        // The desired accuracy is read for the civic report type only, which is
                        // identified by ReportID.
                        accuracy = iLocation.GetDesiredAccuracy(ref id);
                    }
                    else
                    {
                        error = new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                    }
                }
                catch (COMException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (InvalidComObjectException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    error = exception;
                }
                finally
                {
                    parent.DecrementCom(iLocation);
                }

                async.SetCompleted(error, accuracy);
                if (null != endCallback)
                {
                    // External dispatch for this class is always the parent class
                    parent.ExternalDispatch(() => endCallback(async));
                }
            });

            return async;
        }

        /// <summary>
        /// End a query for the desired accuracy for report consumption
        /// </summary>
        /// <param name="asyncResult">async result</param>
        /// <returns>actual Accuracy used</returns>
        public LocationAccuracy EndGetAccuracy(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, GetCivicReportAccuracyAsyncTag);
            // The type check guards the unboxing. When the state is not a LocationAccuracy, the
            // method falls back to Default.
            if (asyncResult.AsyncState is LocationAccuracy)
            {
                return (LocationAccuracy)asyncResult.AsyncState;
            }

            return LocationAccuracy.Default;
        }

        /// <summary>
        /// Get the desired accuracy for report consumption
        /// </summary>
        /// <returns>actual accuracy desired</returns>
        public LocationAccuracy GetAccuracy()
        {
            IAsyncResult async = BeginGetAccuracy(null);
            return EndGetAccuracy(async);
        }

        /// <summary>
        /// Begin a query for the civic report status.
        /// </summary>
        /// <remarks>The end callback is only called if the query was started successfully.</remarks>
        /// <param name="endCallback">callback when operation completes</param>
        /// <returns>return an async result that holds a location report status</returns>
        public IAsyncResult BeginGetStatus(Action<IAsyncResult> endCallback)
        {
            CmpAsync async = new CmpAsync(GetCivicReportStatusAsyncTag);
            ThreadPool.QueueUserWorkItem(delegate(object notUsed)
            {
                Exception error = null;
                // Error is the default status, so a disposed provider or a COM failure never
                // reports a good status.
                LocationReportStatus reportStatus = LocationReportStatus.Error;
                ILocation iLocation = parent.IncrementCom();
                try
                {
                    if (null != iLocation)
                    {
                        Guid id = ReportID;
                        reportStatus = iLocation.GetReportStatus(ref id);
                    }
                    else
                    {
                        error = new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                    }
                }
                catch (COMException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (InvalidComObjectException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (UnauthorizedAccessException)
                {
                    // Access denial becomes a status value instead of an error, so status queries
                    // return AccessDenied rather than throw.
                    reportStatus = LocationReportStatus.AccessDenied;
                }
                finally
                {
                    parent.DecrementCom(iLocation);
                }

                async.SetCompleted(error, reportStatus);
                if (null != endCallback)
                {
                    parent.ExternalDispatch(() => endCallback(async));
                }
            });

            return async;

        }

        /// <summary>
        /// End a query for the civic report status.
        /// </summary>
        /// <param name="asyncResult">async result</param>
        /// <returns>Location report status</returns>
        public LocationReportStatus EndGetStatus(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, GetCivicReportStatusAsyncTag);
            if (asyncResult.AsyncState is LocationReportStatus)
            {
                return (LocationReportStatus)asyncResult.AsyncState;
            }

            return LocationReportStatus.Error;
        }

        /// <summary>
        /// Get the civic report status.
        /// </summary>
        /// <returns>location report status</returns>
        public LocationReportStatus GetStatus()
        {
            IAsyncResult async = BeginGetStatus(null);
            return EndGetStatus(async);
        }

        /// <summary>
        /// Begin a query for the shortest interval between reports.
        /// </summary>
        /// <remarks>The end callback is only called if the query was started successfully.</remarks>
        /// <param name="endCallback">callback when operation completes</param>
        /// <returns>return an async result that holds a TimeSpan interval</returns>
        public IAsyncResult BeginGetShortestInterval(Action<IAsyncResult> endCallback)
        {
            CmpAsync async = new CmpAsync(GetCivicIntervalAsyncTag);
            ThreadPool.QueueUserWorkItem(delegate(object notUsed)
            {
                Exception error = null;
                // The interval stays zero unless the provider answers. Zero means unknown.
                TimeSpan interval = new TimeSpan(0);
                ILocation iLocation = parent.IncrementCom();
                try
                {
                    if (null != iLocation)
                    {
                        Guid id = ReportID;
                        uint reportInterval = iLocation.GetReportInterval(ref id);
                        interval = TimeSpan.FromMilliseconds(reportInterval);
                    }
                    else
                    {
                        error = new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                    }
                }
                catch (COMException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (InvalidComObjectException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    error = exception;
                }
                finally
                {
                    parent.DecrementCom(iLocation);
                }

                async.SetCompleted(error, interval);
                if (null != endCallback)
                {
                    // External dispatch for this class is always the parent class
                    parent.ExternalDispatch(() => endCallback(async));
                }
            });

            return async;
        }

        /// <summary>
        /// End a query for the shortest interval between reports.
        /// </summary>
        /// <remarks>If the result is TimeSpan interval of 0 then the minimum or time between reports is unknown.</remarks>
        /// <param name="asyncResult">async result</param>
        /// <returns>shortest interval</returns>
        public TimeSpan EndGetShortestInterval(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, GetCivicIntervalAsyncTag);
            if (asyncResult.AsyncState is TimeSpan)
            {
                return (TimeSpan)asyncResult.AsyncState;
            }

            return new TimeSpan(0);
        }

        /// <summary>
        /// Get the last shortest interval between civic reports.
        /// </summary>
        /// <returns>shortest interval</returns>
        public TimeSpan GetShortestInterval()
        {
            IAsyncResult async = BeginGetShortestInterval(null);
            return EndGetShortestInterval(async);
        }

        /// <summary>
        /// Begin to set the desired accuracy for report consumption
        /// </summary>
        /// <remarks>The request may or may not be honored and the end callback is only called if the request was started successfully.</remarks>
        /// <param name="accuracy">desired accuracy</param>
        /// <param name="endCallback">callback when operation completes</param>
        /// <returns>return an async result.</returns>
        public IAsyncResult BeginSetAccuracy(LocationAccuracy accuracy, Action<IAsyncResult> endCallback)
        {
            CmpAsync async = new CmpAsync(SetCivicAccuracyAsyncTag);
            ThreadPool.QueueUserWorkItem(delegate(object notUsed)
            {
                Exception error = null;
                ILocation iLocation = parent.IncrementCom();
                try
                {
                    if (null != iLocation)
                    {
                        Guid id = ReportID;
                        iLocation.SetDesiredAccuracy(ref id, accuracy);
                    }
                    else
                    {
                        error = new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                    }
                }
                catch (COMException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (InvalidComObjectException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    error = exception;
                }
                finally
                {
                    parent.DecrementCom(iLocation);
                }

                async.SetCompleted(error);
                if (null != endCallback)
                {
                    // External dispatch for this class is always the parent class
                    parent.ExternalDispatch(() => endCallback(async));
                }
            });

            return async;
        }

        /// <summary>
        /// End a request to set the desired accuracy for report consumption.
        /// </summary>
        /// <param name="asyncResult">async result</param>
        public void EndSetAccuracy(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, SetCivicAccuracyAsyncTag);
        }

        /// <summary>
        /// Set the desired accuracy for report consumption.
        /// </summary>
        /// <remarks>The request may or may not be honored in the end.</remarks>
        /// <param name="accuracy"></param>
        public void SetAccuracy(LocationAccuracy accuracy)
        {
            IAsyncResult async = BeginSetAccuracy(accuracy, null);
            EndSetAccuracy(async);
        }

        /// <summary>
        /// Begin to set the shortest interval between civic reports.
        /// </summary>
        /// <remarks>The request may or may not be honored and the end callback is only called if the request was started successfully.</remarks>
        /// <param name="interval">shortest interval</param>
        /// <param name="endCallback">callback when operation completes</param>
        /// <returns>return an async result</returns>
        public IAsyncResult BeginSetShortestInterval(TimeSpan interval, Action<IAsyncResult> endCallback)
        {
            CmpAsync async = new CmpAsync(SetCivicIntervalAsyncTag);
            ThreadPool.QueueUserWorkItem(delegate(object notUsed)
            {
                Exception error = null;
                ILocation iLocation = parent.IncrementCom();
                try
                {
                    if (null != iLocation)
                    {
                        Guid id = ReportID;
                        // Casting TotalMilliseconds to uint truncates fractions, for example 1.9
                        // ms becomes 1. Negative or very large spans are not clamped here.
                        iLocation.SetReportInterval(ref id, (uint)interval.TotalMilliseconds);
                    }
                    else
                    {
                        error = new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                    }
                }
                catch (COMException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (InvalidComObjectException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    error = exception;
                }
                finally
                {
                    parent.DecrementCom(iLocation);
                }

                async.SetCompleted(error);
                if (null != endCallback)
                {
                    // External dispatch for this class is always the parent class
                    parent.ExternalDispatch(() => endCallback(async));
                }
            });

            return async;
        }

        /// <summary>
        /// End a request to set the shortest interval between civic reports.
        /// </summary>
        /// <param name="asyncResult">async result</param>
        public void EndSetShortestInterval(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, SetCivicIntervalAsyncTag);
        }

        /// <summary>
        /// Set the shortest interval between civic report.
        /// TimeSpan interval of 0 sets the maximum possible interval.
        /// </summary>
        /// <remarks>The request may or may not be honored in the end.</remarks>
        /// <param name="interval">shortest interval</param>
        public void SetShortestInterval(TimeSpan interval)
        {
            IAsyncResult async = BeginSetShortestInterval(interval, null);
            EndSetShortestInterval(async);
        }

        /// <summary>
        /// Begin receiving civic report events. 
        /// </summary>
        /// <remarks>Additional calls to this method are ignored until StopEvents is called.</remarks>
        /// <param name="endCallback">callback when operation completes</param>
        /// <returns>return an async result</returns>
        public IAsyncResult BeginStartEvents(Action<IAsyncResult> endCallback)
        {
            CmpAsync async = new CmpAsync(StartCivicEventsAsyncTag);
            ThreadPool.QueueUserWorkItem(delegate(object notUsed)
            {
                Exception error = null;
                lock (stateLock)
                {
                    // The flag is set before registration, so a report arriving during
                    // registration may already raise ReportUpdated.
                    civicEventsEnabled = true;
                }

                ILocation iLocation = parent.IncrementCom();
                try
                {
                    if (null == iLocation)
                    {
                        error = new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                    }
                    else if (!CivicReportRegistered)
                    {
                        Guid id = ReportID;
                        // Registration happens only once. Repeated StartEvents calls find
                        // CivicReportRegistered true and skip this step.
                        iLocation.RegisterForReport(parent.EventConsumer, ref id, 0);
                        // The register call is synchronous.
                        // However the completeness of the operation implies the initial state.
                        Guid guid = ReportID;
                        LocationReportStatus status = iLocation.GetReportStatus(ref guid);
                        // Both Running and Initializing count as a successful registration. Any
                        // other status becomes an error, and CivicReportRegistered stays false.
                        if (LocationReportStatus.Running == status || LocationReportStatus.Initializing == status)
                        {
                            CivicReportRegistered = true;
                        }
                        else
                        {
                            error = LocationReportHelper.StatusToException(status);
                        }
                    }
                }
                catch (COMException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (InvalidComObjectException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    error = exception;
                }
                finally
                {
                    parent.DecrementCom(iLocation);
                }

                async.SetCompleted(error);
                if (null != endCallback)
                {
                    // External dispatch for this class is always the parent class
                    parent.ExternalDispatch(() => endCallback(async));
                }
            });

            return async;
        }

        /// <summary>
        /// End a request to start receiving civic report events.
        /// </summary>
        /// <param name="asyncResult">async result</param>
        public void EndStartEvents(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, StartCivicEventsAsyncTag);
        }

        /// <summary>
        /// Start receiving civic report events.
        /// </summary>
        /// <remarks>Additional calls to this method are ignored until StopEvents is called.</remarks>
        public void StartEvents()
        {
            IAsyncResult async = BeginStartEvents(null);
            EndStartEvents(async);
        }

        /// <summary>
        /// Begin stop receiving civic report events.
        /// </summary>
        /// <remarks>Additional calls to this method are ignored until StartEvents is called.  The end callback is always called.</remarks>
        /// <param name="endCallback">callback when operation completes</param>
        /// <returns>return an async result</returns>
        public IAsyncResult BeginStopEvents(Action<IAsyncResult> endCallback)
        {
            CmpAsync async = new CmpAsync(StopCivicEventsAsyncTag);
            ThreadPool.QueueUserWorkItem(delegate(object notUsed)
            {
                Exception error = null;
                bool doUnregister = false;
                lock (stateLock)
                {
                    civicEventsEnabled = false;
                    // Unregistering is deferred while a GetReport caller holds the count. The last
                    // DecrementGetCivic then unregisters, because events are now disabled.
                    if (0 == getCivicCallerCount && civicReportsRegistered )
                    {
                        doUnregister = true;
                        // The flag is cleared inside the lock, so only one thread will issue
                        // UnregisterForReport.
                        civicReportsRegistered = false;
                    }
                }

                ILocation iLocation = parent.IncrementCom();
                try
                {
                    if (doUnregister && null != iLocation)
                    {
                        Guid id = ReportID;
                        iLocation.UnregisterForReport(ref id);
                    }
                }
                catch (COMException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                catch (InvalidComObjectException exception)
                {
                    error = new LocationException(exception.Message, exception);
                }
                finally
                {
                    parent.DecrementCom(iLocation);
                }

                async.SetCompleted(error);
                if (null != endCallback)
                {
                    // External dispatch for this class is always the parent class
                    parent.ExternalDispatch(() => endCallback(async));
                }
            });

            return async;
        }

        /// <summary>
        /// End a request to stop receiving civic report events.
        /// </summary>
        /// <param name="asyncResult">async result</param>
        public void EndStopEvents(IAsyncResult asyncResult)
        {
            CmpAsync.EndAsyncOperation(asyncResult, StopCivicEventsAsyncTag);
        }

        /// <summary>
        /// Stop receiving civic report events.
        /// </summary>
        /// <remarks>Additional calls to this method are ignored until StartEvents is called.</remarks>
        public void StopEvents()
        {
            IAsyncResult async = BeginStopEvents(null);
            EndStopEvents(async);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// This property manages the state of the CivicReportRegistered flag/indicator which is intentionally private to this class.
        /// All access to this indicator have been migrated to this sole property and the <see cref="stateLock"/>.
        /// </summary>
        private bool CivicReportRegistered
        {
            get
            {
                bool result;
                lock (stateLock)
                {
                    result = civicReportsRegistered;
                }

                return result;
            }
            set
            {
                lock (stateLock)
                {
                    civicReportsRegistered = value;
                    // Clearing registration also resets the first-report signal and drops the
                    // cached report, so later queries wait for fresh data. The direct field writes
                    // elsewhere skip this reset.
                    if (!value)
                    {
                        if (null != firstCivicReportAvailable)
                        {
                            firstCivicReportAvailable.Reset();
                        }
                        lastCivicReport = null;
                    }
                }
            }
        }

        /// <summary>
        /// This function lowers the count of GetCivic operations.
        /// When the count reaches zero and OnLocationChanged operations are suppressed, unregister the Civic report mechanism.
        /// </summary>
        private void DecrementGetCivic()
        {
            bool unregisterCivic = false;
            lock (stateLock)
            {
                // The count never goes below zero, even if decrements outnumber increments.
                if (getCivicCallerCount > 0)
                {
                    --getCivicCallerCount;
                }

                // Unregistering happens only when no query is pending, the report is registered
                // and events are off. Active event subscribers keep the registration.
                if (0 == getCivicCallerCount && civicReportsRegistered && !civicEventsEnabled)
                {
                    unregisterCivic = true;
                    civicReportsRegistered = false;
                }
            }

            ILocation iLocation = parent.IncrementCom();
            try
            {
                // The COM call is made outside the lock so that stateLock is not held across an
                // out-of-process call.
                if (unregisterCivic && null != iLocation)
                {
                    Guid id = ReportID;
                    iLocation.UnregisterForReport(ref id);
                }
            }
            // There is race condition trying to decrement/unregister and the Location provider being disposed.
            // This may be prevalent during shutdown when Dispose is called vs. calling StopEvents.
            catch (COMException exception)
            {
                Diagnostics.TraceException(MethodBase.GetCurrentMethod( ), exception);
            }
            catch (InvalidComObjectException exception)
            {
                Diagnostics.TraceException(MethodBase.GetCurrentMethod(), exception);
            }
            finally
            {
                parent.DecrementCom(iLocation);
            }
        }

        /// <summary>
        /// Invoked by the report query and the location changed handler, this query is used to present the current civic address.
        /// </summary>
        /// <param name="source">The source civic address report</param>
        /// <returns>The civic address or an unknown class instance</returns>
        private CivicAddress DoCivicQuery(ILocationReportInternal source)
        {
            CivicAddress result = CivicAddress.Unknown;
            // Any report that is not an ICivicAddressReport, including null, yields the shared
            // Unknown instance.
            if (source is ICivicAddressReport)
            {
                ICivicAddressReport report = (ICivicAddressReport)source;
                result = new CivicAddress(report);
            }

            return result;
        }

        /// <summary>
        /// Access the last location report sent to OnLocationChanged or from GetReport. May be null.
        /// </summary>
        private CivicAddress LastCivicReport
        {
            get
            {
                CivicAddress result;
                lock (stateLock)
                {
                    result = lastCivicReport;
                }
                return result;
            }
            set
            {
                lock (stateLock)
                {
                    lastCivicReport = value;
                }
            }
        }

        /// <summary>
        /// This function raises the count of GetCivic operations and registers for report when not yet registered.
        /// </summary>
        private void IncrementGetCivic()
        {
            lock (stateLock)
            {
                // The count is raised before the null check, so the caller's DecrementGetCivic in
                // finally always balances it.
                ++getCivicCallerCount;
            }

            ILocation iLocation = parent.IncrementCom();
            try
            {
                if (null == iLocation)
                {
                    throw new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                }

                if (!CivicReportRegistered)
                {
                    Guid id = ReportID;
                    iLocation.RegisterForReport(parent.EventConsumer, ref id, 0);
                    // The register call is synchronous.
                    // However the completeness of the operation implies the initial state.
                    Guid guid = ReportID;
                    LocationReportStatus status = iLocation.GetReportStatus(ref guid);
                    if (LocationReportStatus.Running == status || LocationReportStatus.Initializing == status)
                    {
                        CivicReportRegistered = true;
                    }
                    else
                    {
                        throw LocationReportHelper.StatusToException(status);
                    }
                }
            }
            finally
            {
                parent.DecrementCom(iLocation);
            }
        }

        /// <summary>
        /// Handle the repor updated event and raise the CivicAddress ReportUpdated event when conditions are met
        /// </summary>
        /// <param name="sender">The sender of location event arguments, this should always be the parent location provider</param>
        /// <param name="e">The location event arguments containing the civic report iunstance and report type</param>
        private void OnLocationChanged(object sender, LocationEventArgs e)
        {
            // The provider raises this for every report type. Only civic reports, matched by
            // ReportID, are handled here.
            if (e.ReportType.Equals(ReportID))
            {
                // Template method pattern receiving info from the event receiver and raising event to the parent location provider
                {
                    CivicAddress result = DoCivicQuery(e.LocationReport);
                    LastCivicReport = result;

                    if (null != firstCivicReportAvailable)
                    {
                        // The signal is set even for an Unknown result, which releases waiting
                        // GetReport calls with that result.
                        firstCivicReportAvailable.Set();
                    }

                    // Raise event if subscribed to
                    bool eventsEnabled = false;
                    lock (stateLock)
                    {
                        eventsEnabled = civicEventsEnabled;
                    }

                    // Unknown results update the cache but are never raised to subscribers.
                    if (eventsEnabled && null != result && !result.IsUnknown)
                    {
                        // External dispatch for this class is always the parent class
                        parent.ExternalDispatch(() => ReportUpdated.Raise(this, new LocationReportUpdatedArgs<CivicAddress>()
                        {
                            NewReport = result
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Make a synchronous query for the last civic address report.
        /// </summary>
        /// <param name="result">The resulting civic address present in the current location</param>
        /// <returns>true if successful, false otherwise</returns>
        private bool TryGetCivicAddress(out CivicAddress result)
        {
            bool civicAddressResult = false;
            result = CivicAddress.Unknown;
            ILocation iLocation = parent.IncrementCom();
            try
            {
                if (null != iLocation)
                {
                    Guid id = ReportID;
                    LocationReportStatus status = iLocation.GetReportStatus(ref id);
                    // Only Running counts as a usable report. Initializing returns false, so the
                    // caller falls back to waiting for the first report; every other status throws.
                    if (status == LocationReportStatus.Running)
                    {
                        // Get report returns a variable of type ILocationReport but which is actually an ICivicAddress
                        // because it is in fact a Civic report.
                        Guid guid = ReportID;
                        ILocationReportInternal civicReport = iLocation.GetReport(ref guid);
                        result = DoCivicQuery(civicReport);
                        civicAddressResult = true;
                    }
                    else if (status != LocationReportStatus.Initializing)
                    {
                        throw LocationReportHelper.StatusToException(status);
                    }
                }
                else
                {
                    throw new LocationException(Obrotro.Cmp.Properties.Resources.LocationProviderDisposed);
                }
            }
            finally
            {
                parent.DecrementCom(iLocation);
            }
            return civicAddressResult;
        }

        /// <summary>
        /// Wait for the first report to come in.  This is useful because the operating system location system 
        /// may not have a location report when the very first query of the underlying location is made.  Many times
        /// it is possible/likely that this code is called before the first report is sent to the operating system.
        /// </summary>
        /// <exception cref="TimeoutException">Thrown if waiting for the first report timed out</exception>
        /// <returns>True if successful or false if unsuccessful</returns>
        private bool WaitForFirstCivicReport()
        {
            bool result = false;
            try
            {
                // The timeout comes from the parent provider. When the event has already been
                // disposed and set to null, the check is skipped and the method returns true, and
                // the caller then reads a null LastCivicReport.
                if (null != firstCivicReportAvailable && !firstCivicReportAvailable.WaitOne(parent.WaitTimeout))
                {
                    throw new TimeoutException();
                }
                result = true;
            }
            catch (ObjectDisposedException exception)
            {
                Diagnostics.TraceException(MethodBase.GetCurrentMethod(), exception);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                Diagnostics.TraceException(MethodBase.GetCurrentMethod(), exception);
            }
            catch (AbandonedMutexException exception)
            {
                Diagnostics.TraceException(MethodBase.GetCurrentMethod(), exception);
            }
            catch (InvalidOperationException exception)
            {
                Diagnostics.TraceException(MethodBase.GetCurrentMethod(), exception);
            }

            return result;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose of the resources used by this object
        /// </summary>
        public void Dispose()
        {
            OnDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unregister for all reports and dispose of the manual reset event
        /// </summary>
        private void OnDispose()
        {
            // CompareExchange makes disposal run only once, even when Dispose is called
            // concurrently or repeatedly.
            if (0 == Interlocked.CompareExchange(ref disposed, 1, 0))
            {
                bool doUnregister = false;
                lock (stateLock)
                {
                    // Registration is taken and cleared inside the lock, so a concurrent
                    // StopEvents or DecrementGetCivic cannot unregister a second time.
                    doUnregister = civicReportsRegistered;
                    civicReportsRegistered = false;
                }

                if (doUnregister)
                {
                    ILocation iLocation = parent.IncrementCom();
                    try
                    {
                        if (null != iLocation)
                        {
                            try
                            {
                                Guid id = ReportID;
                                iLocation.UnregisterForReport(ref id);
                            }
                            catch (COMException)
                            {
                            }
                            catch (InvalidComObjectException)
                            {
                            }
                        }
                    }
                    finally
                    {
                        parent.DecrementCom(iLocation);
                    }
                }

                // Manual reset event dispose
                if (null != firstCivicReportAvailable)
                {
                    // The field is set to null after Close, so other paths that check it for null
                    // skip the disposed handle rather than touching it.
                    firstCivicReportAvailable.Close();
                    firstCivicReportAvailable = null;
                }
            }
        }

        #endregion
    }
}
