/*
 * Declares the COM interop interfaces for location reports. A base interface provides the sensor
 * id, timestamp and a keyed property value, and two derived interfaces add civic-address fields or
 * latitude/longitude data. With PreserveSig, each method returns its HRESULT as an int instead of
 * throwing, so callers must check that result before they use the out values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Obrotro.Cmp
{
    #region Location Reports

    /// <summary>
    /// Base location report interface.
    /// </summary>
    [ComImport, Guid("C8B7F7EE-75D0-4DB9-B62D-7A0F369CA456"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ILocationReportInternal
    {
        /// <summary>
        /// The sensor id is written into the Guid passed by ref.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetSensorID(ref Guid sensorId);

        /// <summary>
        /// The timestamp comes back as a Win32 SYSTEMTIME structure.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetTimestamp(out SYSTEMTIME timestamp);

        /// <summary>
        /// The key is passed by ref, and the callee fills the PROPVARIANT marked [Out].
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetValue([In] ref PROPERTYKEY propertyKey, [Out] PROPVARIANT value);
    }

    /// <summary>
    /// Civic address location report.
    /// </summary>
    [ComImport, Guid("C0B19F70-4ADF-445D-87F2-CAD8FD711792"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICivicAddressReport : ILocationReportInternal
    {
        /// <summary>
        /// A ComImport interface does not inherit its base's vtable slots. The three base methods
        /// are therefore redeclared with new, first and in the base order, so that the later slots
        /// line up with the native vtable.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int GetSensorID(ref Guid sensorId);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int GetTimestamp(out SYSTEMTIME timestamp);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int GetValue([In] ref PROPERTYKEY propertyKey, [Out] PROPVARIANT value);

        /// <summary>
        /// The BStr marshaling turns the native BSTR into a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetAddressLine1([MarshalAs(UnmanagedType.BStr)] out string address);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetAddressLine2([MarshalAs(UnmanagedType.BStr)] out string address);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetCity([MarshalAs(UnmanagedType.BStr)] out string city);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetStateProvince([MarshalAs(UnmanagedType.BStr)] out string stateProvince);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetPostalCode([MarshalAs(UnmanagedType.BStr)] out string postalCode);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetCountryRegion([MarshalAs(UnmanagedType.BStr)] out string countryRegion);

        /// <summary>
        /// The detail level comes back as a raw uint.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDetailLevel(out uint detailLevel);
    }

    /// <summary>
    /// Latitude/longitude location report.
    /// </summary>
    [ComImport, Guid("7FED806D-0EF8-4F07-80AC-36A0BEAE3134"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ILatLongReport : ILocationReportInternal
    {
        /// <summary>
        /// The base slots are redeclared here in the same order, for the same vtable reason as in
        /// ICivicAddressReport.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int GetSensorID(ref Guid sensorId);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int GetTimestamp(out SYSTEMTIME timestamp);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        new int GetValue([In] ref PROPERTYKEY propertyKey, [Out] PROPVARIANT value);

        /// <summary>
        /// Each coordinate getter writes a double through its out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetLatitude(out double latitude);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetLongitude(out double longitude);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetErrorRadius(out double errorRadius);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetAltitude(out double altitude);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetAltitudeError(out double altitudeError);
    }

    #endregion
}
