using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Obrotro.Cmp
{
    #region CivicAddress

    /// <summary>
    /// Contains civic address information
    /// </summary>
    public class CivicAddress
    {
        #region Construction

        /// <summary>
        /// This constructor promotes the wrapped COM type to a CMP civic address object.
        /// </summary>
        /// <remarks>
        /// Each wrapped object's property is converted and assigned to the corresponding CMP civic address object property.
        /// Throws ArgumentNullException if source is null.
        /// Otherwise if communication to the location provider is severed, InvalidComObjectException is caught and the remaining properties stay unset.
        /// </remarks>
        /// <param name="source"> The source object containing the wrapped COM type to convert. </param>
        internal CivicAddress(ICivicAddressReport source)
        {
            // A null source is rejected before any property is touched. A partially built object
            // exists only when the COM call fails partway through.
            if (null == source)
            {
                throw new ArgumentNullException("source");
            }

            // The InvalidComObjectException may occur when/if a LocationProvider is disposed then later attempts are made to query it.
            // This may occur during shutdown, connectivity loss, etc.
            try
            {
                // The properties are read in order. If the provider goes away partway through, the
                // fields already read keep their values and the rest stay null. The result can
                // then report IsUnknown as false even though it is incomplete.
                string value;
                source.GetAddressLine1(out value);
                AddressLine1 = value;

                source.GetAddressLine2(out value);
                AddressLine2 = value;

                source.GetCity(out value);
                City = value;

                source.GetCountryRegion(out value);
                CountryRegion = value;

                source.GetPostalCode(out value);
                PostalCode = value;

                source.GetStateProvince(out value);
                StateProvince = value;

                SYSTEMTIME getTimestamp;
                source.GetTimestamp(out getTimestamp);
                // The SYSTEMTIME fields are taken as UTC. An all-zero SYSTEMTIME, with year, month
                // and day at 0, makes this constructor throw ArgumentOutOfRangeException, which
                // the catch below does not handle.
                Timestamp = new DateTime(getTimestamp.wYear, getTimestamp.wMonth, getTimestamp.wDay, getTimestamp.wHour,
                                         getTimestamp.wMinute, getTimestamp.wSecond, getTimestamp.wMilliseconds, DateTimeKind.Utc);
            }
            catch (InvalidComObjectException)
            {
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Address line 1. This may contain a P.O. box.
        /// </summary>
        public string AddressLine1
        {
            get;
            private set;
        }

        /// <summary>
        /// Address line 2. Something other than P.O box, this is required if address line 1 is a P.O. box.
        /// </summary>
        public string AddressLine2
        {
            get;
            private set;
        }

        /// <summary>
        /// City.
        /// </summary>
        public string City
        {
            get;
            private set;
        }

        /// <summary>
        /// Country or region.
        /// </summary>
        public string CountryRegion
        {
            get;
            private set;
        }

        /// <summary>
        /// True if this instance of the class represents unknown location information.
        /// </summary>
        public bool IsUnknown
        {
            // An address counts as unknown only when all six text fields are null or empty.
            // Timestamp is not checked.
            get { return (string.IsNullOrEmpty(AddressLine1) && string.IsNullOrEmpty(AddressLine2) && string.IsNullOrEmpty(City) && string.IsNullOrEmpty(CountryRegion) && string.IsNullOrEmpty(PostalCode) && string.IsNullOrEmpty(StateProvince))
                                       ? true
                                       : false; }
        }

        /// <summary>
        /// Postal code or zip code.
        /// </summary>
        public string PostalCode
        {
            get;
            private set;
        }

        /// <summary>
        /// State or province.
        /// </summary>
        public string StateProvince
        {
            get;
            private set;
        }

        /// <summary>
        /// Timestamp for the current location.
        /// </summary>
        public DateTime Timestamp
        {
            get;
            private set;
        }

        /// <summary>
        /// Unknown represents unknown location information
        /// </summary>
        public static readonly CivicAddress Unknown = new CivicAddress();

        #endregion

        #region Construction

        /// <summary>
        /// Constructs an instance of the class intended to be used for the exposed Unknown singleton member function
        /// </summary>
        private CivicAddress()
        {
            // this empty date time structure is intended to represent CivicAddress.Unknown
            Timestamp = new DateTime();
        }

        #endregion
    }

    #endregion
}
