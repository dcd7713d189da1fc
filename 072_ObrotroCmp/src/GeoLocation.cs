namespace Obrotro.Cmp {
    #region Using Directives
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>Represents the client's physical location</summary>
    public class GeoLocation : IEquatable<GeoLocation> {
        #region Constants
        /// <summary>One knot, in metres per second</summary>
        private const double KnotsToMetresPerSec = 0.5144444444444445;
        #endregion

        #region Static Fields
        /// <summary>A property key to use to query the location provider for the speed property</summary>
        private static readonly PROPERTYKEY SpeedKey = new PROPERTYKEY( (int)LOCATION.PERSIST_MOBILE_SPEED );

        /// <summary>A property key to use to query the location provider for the heading property</summary>
        private static readonly PROPERTYKEY HeadingKey = new PROPERTYKEY( (int)LOCATION.PERSIST_MOBILE_HEADING );

        /// <summary>Represents unknown location information</summary>
        public static readonly GeoLocation Unknown = new GeoLocation();
        #endregion

        #region Fields
        /// <summary>The altitude</summary>
        private readonly double altitude;
        /// <summary>The course (heading)</summary>
        private readonly double course;
        /// <summary>The latitude</summary>
        private readonly double latitude;
        /// <summary>The longitude</summary>
        private readonly double longitude;
        /// <summary>The speed</summary>
        private readonly double speed;
        /// <summary>When the geo location value was updated</summary>
        private readonly DateTime timestamp;
        #endregion

        #region Properties
        /// <summary>Altitude</summary>
        public double Altitude { get { return altitude; } }

        /// <summary>Course</summary>
        public double Course { get { return course; } }

        /// <summary>Indicates if the location information is unknown</summary>
        public bool IsUnknown { get { return Equals(Unknown); } }

        /// <summary>Latitude</summary>
        public double Latitude { get { return latitude; } }

        /// <summary>Longitude</summary>
        public double Longitude { get { return longitude; } }

        /// <summary>Timestamp</summary>
        public DateTime Timestamp { get { return timestamp; } }

        /// <summary>Speed (in metres per second)</summary>
        public double Speed { get { return speed; } }
        #endregion

        #region Methods
        /// <summary>Copy constructor</summary>
        /// <param name="source">The source ILatLongReport Object</param>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> is <see langword="null"/>.</exception>
        internal GeoLocation(ILatLongReport source) {
            if (source == null) {
                throw new ArgumentNullException("source");
            }
            try {
                // Any of these reads may throw InvalidComObjectException. That exception is caught
                // below, where every value is set to NaN so the location reads as unknown.
                source.GetAltitude(out altitude);
                source.GetLatitude(out latitude);
                // Out-of-range coordinates are logged and replaced with NaN. NaN.Equals(NaN) is
                // true, so a report with both coordinates bad compares equal to Unknown.
                if (latitude > 90.0 || latitude < -90.0) {
                    Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "Latitude out of range: {0}", latitude);
                    latitude = double.NaN;
                }
                source.GetLongitude(out longitude);
                if (longitude > 180.0 || longitude < -180.0) {
                    Diagnostics.TraceInternalError(MethodBase.GetCurrentMethod(), "Longitude out of range: {0}", longitude);
                    longitude = double.NaN;
                }
                SYSTEMTIME time;
                source.GetTimestamp(out time);
                // SYSTEMTIME fields map directly to a UTC DateTime. If the provider returns an
                // invalid date, such as month 0, this throws ArgumentOutOfRangeException, which
                // the catch below does not handle.
                timestamp = new DateTime( time.wYear, time.wMonth, time.wDay,
                                      time.wHour, time.wMinute, time.wSecond, time.wMilliseconds,
                                      DateTimeKind.Utc );

                // Try to get speed and heading, which are not available on all devices
                speed = LocationReportHelper.GetDoubleProperty(source, SpeedKey) * KnotsToMetresPerSec;
                course = LocationReportHelper.GetDoubleProperty(source, HeadingKey);
            } 
            catch (InvalidComObjectException) {
                // this exception (can/does possibly?) get thrown when the GeoLocation service is disabled on the laptop
                altitude = double.NaN;
                course = double.NaN;
                latitude = double.NaN;
                longitude = double.NaN;
                speed = double.NaN;
            }
        }

        /// <summary>Default constructor - provides a handle to the unknown geo location state</summary>
        private GeoLocation() {
            // Every value in the Unknown instance is NaN, while its timestamp stays
            // DateTime.MinValue.
            altitude = double.NaN;
            course = double.NaN;
            latitude = double.NaN;
            longitude = double.NaN;
            speed = double.NaN;
        }

        /// <summary>Equality operator (with another GeoLocation object)</summary>
        /// <param name="other">The GeoLocation to compare</param>
        /// <returns><see langref="true" /> if the values are equal</returns>
        public bool Equals(GeoLocation other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            // Equality considers only latitude and longitude, so two reports at the same point but
            // with different speed or time are equal. GetHashCode has to use the same two fields.
            return Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        /// <summary>Equality operator</summary>
        public override bool Equals(object obj) {
            if (obj is GeoLocation) {
                // Any object that is not a GeoLocation falls through to reference equality, which
                // cannot match, so the result is false.
                return Equals(obj as GeoLocation);
            }
            // ReSharper disable once BaseObjectEqualsIsObjectEquals
            return base.Equals(obj);
        }

        /// <summary>Custom hash code based on latitude and longitude</summary>
        public override int GetHashCode() {
            // The hash is taken from the formatted text of the two values. Equal doubles,
            // including two NaNs, format the same way, so the hash stays consistent with Equals.
            return string.Format("{0}:{1}", latitude, longitude).GetHashCode();
        }
        #endregion
    }

    /// <summary>Represents a property of an object</summary>
    [StructLayout( LayoutKind.Sequential, Pack = 4 )]
    internal struct PROPERTYKEY {
        #region Fields
        /// <summary>The format identifier</summary>
        public readonly Guid fmtid;
        /// <summary>The property identifier</summary>
        public readonly int pid;
        #endregion

        #region Methods
        /// <summary>Constructor (for our usage) - only the PID is variable</summary>
        /// <param name="propertyId">The property ID (<a href="http://msdn.microsoft.com/en-us/library/bb204563(v=vs.85).aspx">see
        /// Location Property Keys documentation</a>)</param>
        public PROPERTYKEY(int propertyId) {
            pid = propertyId;
            // Every location property key shares this format ID; only the property ID passed in
            // varies.
            fmtid = new Guid("055C74D8-CA6F-47D6-95C6-1ED3637A0FF4");
        }
        #endregion
    }

    /// <summary>Represents the exchange format for passing property values</summary>
    [StructLayout( LayoutKind.Explicit, Size = 24 )]
    internal class PROPVARIANT : IDisposable {
        #region Fields
        /// <summary>A double precision number</summary>
        [FieldOffset( 8 )]
        private double dblVal;
        /// <summary>A pointer value, such as a string</summary>
        [FieldOffset( 8 )]
        private IntPtr other;
        /// <summary>The variant type</summary>
        [FieldOffset( 0 )]
        public VarEnum vt;
        #endregion

        #region Methods
        /// <summary>Destructor</summary>
        ~PROPVARIANT() {
            // The finalizer also clears the value, so native memory held by a string variant is
            // released even if Dispose is never called.
            Dispose(false);
        }

        /// <summary>Releases memory</summary>
        [DllImport("Ole32")]
        private static extern void PropVariantClear(PROPVARIANT pvar);

        /// <summary>Clears the property</summary>
        [System.Security.SecuritySafeCritical]
        public void Clear() {
            if (vt != VarEnum.VT_EMPTY) {
                // PropVariantClear releases whatever the variant owns. vt is then reset to
                // VT_EMPTY so that a second Clear or Dispose does not free the same memory twice.
                PropVariantClear(this);
                vt = VarEnum.VT_EMPTY;
            }
        }

        /// <summary><see cref="IDisposable.Dispose()"/> implementation</summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Clears the property value</summary>
        private void Dispose(bool disposing) {
            Clear();
        }

        /// <summary>Returns the property's value</summary>
        [System.Security.SecuritySafeCritical] // accesses unsafe member
        public object GetValue() {
            // Only double and wide-string variants are decoded; any other type returns null.
            switch (vt) {
                case VarEnum.VT_R8:
                    return dblVal;
                case VarEnum.VT_LPWSTR:
                    return Marshal.PtrToStringUni(other);
                default:
                    return null;
            }
        }
        #endregion
    }
}
