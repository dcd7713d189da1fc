namespace Obrotro.IMA
{
    using System;
    using System.Globalization;

    /// <summary>
    /// This type cannot be removed because it is used as the host ID
    /// varies from product to product.
    /// </summary>
    public struct HostId : IComparable, IComparable<HostId>, IEquatable<HostId>
    {
        /// <summary>
        /// This is the underlying host ID value.
        /// </summary>
        private uint value;

        /// <summary>
        /// ID of the local host. Every host can always find the local host as "itself".
        /// Having a special ID for the local host means that the application does not
        /// have to store the real id of the local host, the IMA will translate it on
        /// the fly.
        /// </summary>
        public static readonly HostId Local = new HostId(0x80000001);

        /// <summary>
        /// Send to the entire network.
        /// </summary>
        public static readonly HostId Broadcast = new HostId(0x80000003);

        /// <summary>
        /// Send to all hosts in the local zone.
        /// </summary>
        public static readonly HostId BroadcastZone = new HostId(0x80000004);

        /// <summary>
        /// Send to "best host".
        /// </summary>
        public static readonly HostId Best = new HostId(0x80000006);

        /// <summary>
        /// HostId of the Zone Master of this host's Zone.
        /// </summary>
        public static readonly HostId ZoneMaster = new HostId(0x80000008);

        /// <summary>
        /// HostId of all Zone Master.
        /// </summary>
        public static readonly HostId AllZoneMasters = new HostId(0x80000009);

        /// <summary>
        /// HostId of all Zone Master except the local Zone.
        /// </summary>
        public static readonly HostId RemoteZoneMasters = new HostId(0x8000000a);

        /// <summary>
        /// HostId of an uninitialized (nullish) host id.
        /// </summary>
        public static readonly HostId Unknown = new HostId(0);

        /// <summary>
        /// Initializes a new instance of the HostId struct.
        /// </summary>
        public HostId(uint value)
        {
            // A default-constructed HostId has value 0 and therefore equals Unknown.
            this.value = value;
        }

        /// <summary>
        /// Determines whether the underlying host ID value is special.
        /// </summary>
        public bool IsSpecial
        {
            get
            {
                // Every reserved identifier has the top bit set, so any value of 0x80000000 or
                // above counts as special. Unknown (0) has the bit clear and is not special.
                return (this.value & 0x80000000U) != 0;
            }
        }

        /// <summary>
        /// Gets the underlying host ID value.
        /// </summary>
        public uint Value
        {
            get
            {
                return this.value;
            }
        }

        /// <summary>
        /// Returns a string representation of the underlying value.
        /// </summary>
        /// <returns>A string that displays the uint version of the value.</returns>
        public override string ToString()
        {
            // The invariant culture keeps the text the same on every machine, for example
            // "2147483649" for Local.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Compares this instance to another object.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A uint boxed as an object is not a HostId, so Equals returns false for it even when
            // its number matches. The implicit conversion applies only at compile time.
            return obj is HostId && this.value.Equals(((HostId)obj).value);
        }

        /// <summary>
        /// Gets the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashing the uint directly keeps the hash code consistent with Equals, because two
            // identifiers are equal exactly when their values are equal.
            return this.value.GetHashCode();
        }

        /// <summary>
        /// Compares this instance to another object.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is HostId)
            {
                return this.value.CompareTo(((HostId)obj).value);
            }
            // Only HostId boxes can be compared. Null and other types both throw here rather than
            // sorting first as many CompareTo implementations do.
            throw new ArgumentException("Cannot compare to obj");
        }

        /// <summary>
        /// Compares this instance to another HostId.
        /// </summary>
        public int CompareTo(HostId other)
        {
            return this.value.CompareTo(other.value);
        }

        /// <summary>
        /// Determines whether this instance is equal to another HostId.
        /// </summary>
        public bool Equals(HostId other)
        {
            return this.value.Equals(other.value);
        }

        /// <summary>
        /// Compares two HostId values for equality.
        /// </summary>
        /// <returns>true if a and b are equal, otherwise false.</returns>
        public static bool operator ==(HostId a, HostId b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// Compares two HostId values for inequality.
        /// </summary>
        /// <returns>true if a and b are not equal, otherwise false.</returns>
        public static bool operator !=(HostId a, HostId b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// Less-than comparison operator.
        /// </summary>
        /// <returns>true if a is less than b, otherwise false.</returns>
        public static bool operator <(HostId a, HostId b)
        {
            // Ordering follows the raw unsigned value, so all special identifiers sort after every
            // ordinary one, since they are at least 0x80000000.
            return a.value < b.value;
        }

        /// <summary>
        /// Greater-than comparison operator.
        /// </summary>
        /// <returns>true if a is greater than b, otherwise false.</returns>
        public static bool operator >(HostId a, HostId b)
        {
            // Defined through the less-than operator so that both directions always agree on the
            // unsigned value.
            return b < a;
        }

        /// <summary>
        /// Converts a uint to a HostId instance.
        /// </summary>
        /// <param name="hostId">uint value.</param>
        /// <returns>HostId instance.</returns>
        public static implicit operator HostId(uint hostId)
        {
            // Any uint converts without a check, so a literal such as 0x80000003 becomes Broadcast
            // implicitly, and 0 becomes Unknown.
            return new HostId(hostId);
        }

        /// <summary>
        /// Converts a HostId to a uint.
        /// </summary>
        /// <param name="hostId">HostId.</param>
        /// <returns>uint.</returns>
        public static implicit operator uint(HostId hostId)
        {
            return hostId.Value;
        }
    }
}
