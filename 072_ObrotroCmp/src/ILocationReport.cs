/*
 * Declares how to read and configure a location report of type T, with ReportUpdated raised when
 * the report changes. Every operation comes three ways: a Begin method that takes an
 * Action<IAsyncResult> callback, an End method that completes it, and a synchronous form.
 */
using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Access to a location report of the given type.
    /// </summary>
    /// <typeparam name="T">Type of the report.</typeparam>
    public interface ILocationReport<T>
    {
        /// <summary>
        /// Fires off when the report is updated.
        /// </summary>
        event EventHandler<LocationReportUpdatedArgs<T>> ReportUpdated;

        /// <summary>
        /// The IAsyncResult returned by a Begin method is the one to pass to the matching End
        /// method; EndGetReport turns it into the report as T.
        /// </summary>
        IAsyncResult BeginGetReport(Action<IAsyncResult> endCallback);
        T EndGetReport(IAsyncResult asyncResult);
        T GetReport();

        IAsyncResult BeginGetAccuracy(Action<IAsyncResult> endCallback);
        LocationAccuracy EndGetAccuracy(IAsyncResult asyncResult);
        LocationAccuracy GetAccuracy();

        IAsyncResult BeginGetStatus(Action<IAsyncResult> endCallback);
        LocationReportStatus EndGetStatus(IAsyncResult asyncResult);
        LocationReportStatus GetStatus();

        IAsyncResult BeginGetShortestInterval(Action<IAsyncResult> endCallback);
        TimeSpan EndGetShortestInterval(IAsyncResult asyncResult);
        TimeSpan GetShortestInterval();

        /// <summary>
        /// The setter pairs take their value in Begin, and their End methods return void.
        /// </summary>
        IAsyncResult BeginSetAccuracy(LocationAccuracy accuracy, Action<IAsyncResult> endCallback);
        void EndSetAccuracy(IAsyncResult asyncResult);
        void SetAccuracy(LocationAccuracy accuracy);

        IAsyncResult BeginSetShortestInterval(TimeSpan interval, Action<IAsyncResult> endCallback);
        void EndSetShortestInterval(IAsyncResult asyncResult);
        void SetShortestInterval(TimeSpan interval);

        /// <summary>
        /// The End methods for starting and stopping events also return void.
        /// </summary>
        IAsyncResult BeginStartEvents(Action<IAsyncResult> endCallback);
        void EndStartEvents(IAsyncResult asyncResult);
        void StartEvents();

        IAsyncResult BeginStopEvents(Action<IAsyncResult> endCallback);
        void EndStopEvents(IAsyncResult asyncResult);
        void StopEvents();
    }
}
