using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Obrotro.Cmp
{
    #region ILocation

    /// <summary>
    /// Guid and method order must match the native vtable exactly; reordering members calls the
    /// wrong slot.
    /// </summary>
    [ComImport, Guid("AB2ECE69-56D9-4F28-B525-DE1B0EE44237"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ILocation
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RegisterForReport([MarshalAs(UnmanagedType.Interface)][In] ILocationEvents pEvents, [In] ref Guid reportType, [In] UInt32 dwRequestedReportInterval);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnregisterForReport([In] ref Guid reportType);

        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        ILocationReportInternal GetReport([In] ref Guid reportType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        LocationReportStatus GetReportStatus([In] ref Guid reportType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        UInt32 GetReportInterval([In] ref Guid reportType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetReportInterval([In] ref Guid reportType, [In] UInt32 millisecondsRequested);

        [MethodImpl(MethodImplOptions.InternalCall)]
        LocationAccuracy GetDesiredAccuracy([In] ref Guid reportType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDesiredAccuracy([In] ref Guid reportType, [In] LocationAccuracy desiredAccuracy);

        /// <summary>
        /// fModal is an Int32 used as a Win32 BOOL, zero for false and nonzero for true.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RequestPermissions([In] IntPtr hParent, [In] ref Guid pReportTypes, [In] UInt32 count, [In] Int32 fModal);
    }


    #endregion

    #region Location State

    /// <summary>
    /// Holds the state of the Location engine.
    /// </summary>
    internal interface ILocationProvider
    {
        /// <summary>
        /// Fires off when ever the position changes.
        /// </summary>
        event EventHandler<LocationEventArgs> LocationChanged;

        /// <summary>
        /// Increment the COM ref count and retrieve a pointer.
        /// </summary>
        /// <returns>ILocation</returns>
        ILocation IncrementCom();

        /// <summary>
        /// Decrement the COM ref count and clean up if count is zero.
        /// </summary>
        /// <param name="location">ILocation returned from IncrementCom.</param>
        void DecrementCom(ILocation location);

        /// <summary>
        /// Allow an external thread to fire off COM interface method.
        /// </summary>
        /// <param name="action">The interface method to fire.</param>
        void ExternalDispatch(Action action);

        /// <summary>
        /// Returns the timeout period to wait for a state change.
        /// </summary>
        TimeSpan WaitTimeout {get;}

        /// <summary>
        /// Get an instance of the event consumer class for the internal thread.
        /// </summary>
        ILocationEvents EventConsumer { get; }
    }

    #endregion

    #region Location Events

    /// <summary>
    /// Guid and member order must match the native callback interface that the location platform
    /// calls into.
    /// </summary>
    [ComImport, Guid("CAE02BBF-798B-4508-A207-35A7906DC73D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ILocationEvents
    {
        void OnLocationChanged([In] ref Guid reportType, [MarshalAs(UnmanagedType.Interface)][In] ILocationReportInternal locationReport);

        void OnStatusChanged([In] ref Guid reportType, [In] LocationReportStatus newStatus);
    }

    #endregion
}
